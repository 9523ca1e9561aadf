/*
 * Plays a shared wind animation on all child rags at random intervals. Awake registers the
 * children and starts a repeating timer. Each tick starts one animation on every rag, and the
 * first rag's stop callback reopens the gate three seconds later.
 */
using UnityEngine;
using System.Collections;

public class RagAnimatorScript : MonoBehaviour
{
	/// <summary>
	/// One entry is chosen at random on each tick; the array must not be empty.
	/// </summary>
	public string[] animationNames = new string[] { "wind" };
	public float frequency = 10.0f;
	public int maxTimes = 3;
	/// <summary>
	/// Filled in Awake with the RagController of every child. Each child must have that component,
	/// or Awake throws.
	/// </summary>
	ArrayList _rags = new ArrayList();
	bool _isPlaying;

	void Awake ()
	{
		int __childCount = transform.childCount;
		if (__childCount == 0) {
			return;
		}
		// Only the first child gets the back-reference, so only its stop callback reports back
		// here.
		transform.GetChild(0).GetComponent<RagController>().ragAnimator = this;
		for(int _i = 0; _i < __childCount; _i++) {
			RagController __controller = transform.GetChild(_i).GetComponent<RagController>();
			// Tells the rag not to schedule its own solo animation in Start.
			__controller.isPartOfAnimator = true;
			_rags.Add(__controller);
		}

		// The start delay and the repeat rate are each drawn once in [frequency/2, frequency]. For
		// example, a frequency of 10 gives a fixed period somewhere between 5 and 10 seconds.
		InvokeRepeating( "_AnimateRags", Random.Range( frequency / 2f, frequency), Random.Range( frequency / 2f, frequency) );
	}

	/// <summary>
	/// Skips a tick while a previous wind is still in progress.
	/// </summary>
	void _AnimateRags() {
		if(_isPlaying) {
			return;
		}
		_isPlaying = true;
		string __nameAnimation = animationNames[Random.Range(0, animationNames.Length)];
		// The integer Range excludes its upper bound, so the repeat count is 1 to maxTimes.
		int __times = Random.Range(1, maxTimes + 1);
		foreach(RagController __controller in _rags) {
			__controller.PlayWind( __times, __nameAnimation);
		}
	}

	public void FirstRagAnimationStopped() {
		Invoke( "_CanPlayAnimations", 3 );
	}

	void _CanPlayAnimations() {
		_isPlaying = false;
	}
}
