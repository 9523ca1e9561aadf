/*
 * Loops one animation from a random frame between 0 and 6, with a frame delay jittered by up to
 * 0.005 seconds, so copies drift out of step.
 */
using UnityEngine;

public class MainMenuFireMovieClip : MovieClipBase 
{
	// Use this for initialization
	void Start ()
    {
		InitMovieClipBase(0,false);

        int __randomStartFrame = Random.Range(0, 7);
        float __delay = delayBetweenFrames + Random.Range(-0.005f, 0.005f);

		_animation.PlayAnimation("onlyOneAnimation", null, false, true, 0, __delay);
        _animation.SetConcreteFrame("onlyOneAnimation", __randomStartFrame);
	}
}
