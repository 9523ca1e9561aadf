/*
 * Keeps its main child hidden until Effect shows it and plays its one animation, passing the
 * caller's action on as the callback.
 */
using System;
using UnityEngine;

public class CollectedBombDisappearingEffect : MovieClipBase
{
	
	private void Start()
	{
		InitMovieClipBase(0, false);
		
		GetMainChild().gameObject.SetActive(false);
	}
	
	public void Effect(Action pAction)
	{
		GetMainChild().gameObject.SetActive(true);
		_animation.PlayAnimation("onlyOneAnimation", pAction, false, false, 1, delayBetweenFrames, 0);
	}
}
