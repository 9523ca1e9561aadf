/*
 * Shows the first frame as a still at start and plays the lightning animation when StartLightning
 * is called.
 */
using UnityEngine;

public class LightningController : MovieClipBase
{
	void Start()
	{
		InitMovieClipBase(0, false);
		
		_animation.SetConcreteFrame("first", 0);
	}
	
	public void StartLightning()
	{
		_animation.PlayAnimation("onlyOneAnimation", null, true, false, 1, delayBetweenFrames, 0, null, 0, null, null);
	}
}
