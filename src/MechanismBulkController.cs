/*
 * Plays one animation once and destroys itself at the end. Init must be called after
 * instantiation.
 */
using UnityEngine;

public class MechanismBulkController : MovieClipBase
{

	public void Init()
    {
        InitMovieClipBase(0, false);
        _animation.PlayAnimation("onlyOneAnimation", DestroyMovieClip, false, false, 1, delayBetweenFrames);
    }
}
