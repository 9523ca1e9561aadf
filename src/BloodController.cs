/*
 * A blood splash that plays one animation slightly below its origin and then destroys itself;
 * InitBlood must run before Splash.
 */
using UnityEngine;

public class BloodController : MovieClipBase {

    public void InitBlood ()
    {
        InitMovieClipBase();
    }

    public void Splash() {
        _animation.transform.localPosition = new Vector3 (0, -0.4f, 0);
        _animation.PlayAnimation ("onlyOneAnimation", DestroyMovieClip, delay : delayBetweenFrames + Random.Range (-0.009f, 0.009f));
	}
	
}
