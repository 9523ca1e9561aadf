/*
 * Loops a window animation. After a start delay of 3 to 4 seconds and a further 3 to 10, it plays
 * the start clip once, the cycle clip with a random count, and the end clip once. Each clip's end
 * callback starts the next, and after the end clip it waits 3 to 7 seconds and repeats.
 */
using UnityEngine;

public class MainMenuWindows : MovieClipBase
{
    public string StartAnimationName;
    public string CycleAnimationName;
    public string EndAnimationName;

    int _randomCycleDuration;

    void Start()
    {
        InitMovieClipBase(0, false);
        _randomCycleDuration = Random.Range(2, 10);
        Invoke("_StartAll", Random.Range(3, 5));
    }

    void _StartAll()
    {
        Invoke("_StartWindow", Random.Range(3, 11));
    }

    void _StartWindow()
    {
        _animation.PlayAnimation(StartAnimationName, _EndStart, false, false, 1, delayBetweenFrames);
    }

    void _EndStart()
    {
        _animation.PlayAnimation(CycleAnimationName, _EndCycle, false, false, _randomCycleDuration, delayBetweenFrames);
    }
    void _EndCycle()
    {
        _animation.PlayAnimation(EndAnimationName, _EndEnd, false, false, 1, delayBetweenFrames);
    }
    void _EndEnd()
    {
        // Later cycles use a count of 2 to 5, shorter than the first cycle's 2 to 9.
        _randomCycleDuration = Random.Range(2, 6);
        Invoke("_StartWindow", Random.Range(3, 8));
    }
}
