/*
 * A one-shot cloud animation that calls one action at a given frame and, at its end, an optional
 * end action before destroying itself; DisableEndAction suppresses only the end action.
 */
using UnityEngine;

public class BossCloud : MovieClipBase {

    private System.Action _endAction;
    private bool _shouldPlayEndAction;

    public void InitCloud()
    {
        InitMovieClipBase();
    }

    public void InitAndStartCloudAndShowOrDisappearBoss(int __frameForBossShowing,System.Action  __actionToBossAppear,System.Action __actionWhenEnd)
    {
        _shouldPlayEndAction = true;
        _endAction = __actionWhenEnd;
        _animation.PlayAnimation("onlyOneAnimation", _EndAnimation,false,false,1, delayBetweenFrames, __frameForBossShowing, __actionToBossAppear);
    }

    public void DisableEndAction()
    {
        _shouldPlayEndAction = false;
    }

    /// <summary>
    /// The cloud destroys itself even when the end action is disabled.
    /// </summary>
    private void _EndAnimation()
    {
        if(_shouldPlayEndAction)
        _endAction();
        DestroyBossCloud();
    }

    public void DestroyBossCloud()
    {
        DestroyMovieClip();
    }

}
