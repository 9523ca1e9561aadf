/*
 * Plays a one-shot dust animation: the main child is hidden at Start, shown by Dust, and hidden
 * again by the end callback.
 */
using UnityEngine;

public class PressDustController : MovieClipBase {
	void Start() {
		InitMovieClipBase(0, false);
		
		GetMainChild().gameObject.SetActive(false);
	}
	
	public void Dust() {
		GetMainChild().gameObject.SetActive(true);
		
		_animation.PlayAnimation(
			"onlyOneAnimation",
			EndAnimation,
			false,
			false,
			1,
			delayBetweenFrames
		);
	}
	
	private void EndAnimation() {
		GetMainChild().gameObject.SetActive(false);
	}
}
