/*
 * Rag animation driven either alone on its own delayed timer or in sync by a parent
 * RagAnimatorScript.
 */
using UnityEngine;

public class RagController : DecorAnimationController
{
	public bool isPartOfAnimator;
	public RagAnimatorScript ragAnimator;

	void Start () {
		InitMovieClipBase (0, false);
		if(!isPartOfAnimator) {
			// Only rags not claimed by an animator schedule a solo play.
			Invoke( "_PlayRag", Random.Range( 1, maxDelay ) );
		}
	}

	public void PlayWind( int __times, string __nameAnimation ) {
		// _StopAnimationOfRag is passed as the finish callback.
		_animation.PlayAnimation(__nameAnimation, _StopAnimationOfRag, true, false, __times, delayBetweenFrames);
	}

	void _StopAnimationOfRag() {
		// Set only on the animator's first child, so the other rags' callbacks do nothing.
		if(ragAnimator) {
			ragAnimator.FirstRagAnimationStopped();
		}
	}
}
