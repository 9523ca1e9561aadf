/*
 * A fire area that damages the actors inside it at a fixed interval. It starts only when a level
 * controller exists. The shared static order gives each fire a value 200 above the one before.
 * StartFire plays the looping animation, schedules _CheckFire and seeds the list with the actors
 * near the fire. Trigger enter adds actors and trigger exit nulls their entries, which _CheckFire
 * removes before it calls DecreaseLive on the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireController : MovieClipBase
{
    public int powerOfFire = 10;
    public float freqOfCheckingWhoIsInFire = 1f;
    public float firstTriggerRadius = 1f;
    Transform _bottomPoint;
    int _staticMask;
    bool _inited = false;
    /// <summary>
    /// Exit nulls an entry instead of removing it, and _CheckFire later removes those null entries.
    /// </summary>
    List<BaseActor> __collidersInFire = new List<BaseActor>(); // objects in fire zone
    public static int order = 0;

    void Start()
    {
        if (!_inited)
        {
            InitFire();
            // Without a level controller the fire is not inited, and it does not start.
            if (_inited)
                StartFire();
        }
    }

    public void InitFire()
    {       
        if (!LevelController.levelController)
            return;
        order += 200;
        _inited = true;
        InitMovieClipBase(order, true);
    }

    public void StartFire()
    {
        _staticMask = 1 << LayerMask.NameToLayer("Static");
        _bottomPoint = transform.Find("bottomPoint");
        LevelController.levelController.SetLevelHasFire();
        // The random first delay spreads the damage ticks of different fires over time.
        InvokeRepeating("_CheckFire", UnityEngine.Random.Range(0f, freqOfCheckingWhoIsInFire), freqOfCheckingWhoIsInFire);

        _animation.PlayAnimation("onlyOneAnimation", null, false , true , 1, delayBetweenFrames, 0);
        _animation.ChangeDelayBetweenFrames(UnityEngine.Random.Range(0.029f, 0.031f));
        Collider2D[] __collidersAround = Physics2D.OverlapCircleAll(transform.position, firstTriggerRadius);
        foreach (Collider2D __collider in __collidersAround)
        {
            BaseActor __actor = __collider.GetComponent<BaseActor>();
            // Only actors that count lives are added when the fire starts, while actors added by
            // triggers are checked later in _CheckFire.
            if (__actor && __actor.canCountLives)
            {
                __collidersInFire.Add(__actor);
            }
        }
    }

    /// <summary>
    /// Uses _staticMask and _bottomPoint, so it must run after StartFire. It first drops the fire
    /// onto Static ground below: with a hit at y = 2, a bottom point at local y -0.5 and a scale of
    /// 1, the fire ends at y = 2.5.
    /// </summary>
    public void AjustFireWithCoords(Vector3 __pos)
    {
        transform.position = __pos;
        RaycastHit2D hit = Physics2D.CircleCast(__pos, 0.11f, Vector2.down, float.PositiveInfinity, _staticMask);
        if (hit)
        {
            Vector3 __position = transform.position;
            __position.y = hit.point.y - _bottomPoint.localPosition.y * transform.localScale.x;
            transform.position = __position;
        }

        // rigth
        hit = Physics2D.Raycast(transform.position, Vector2.right, _collider.bounds.size.x / 2.8f, _staticMask);

        if (hit)
        {
            Vector3 __position = transform.position;
            __position.x = hit.point.x - _collider.bounds.size.x / 2.8f;
            transform.position = __position;
        }

        // left
        hit = Physics2D.Raycast(transform.position, Vector2.left, _collider.bounds.size.x / 2.8f, _staticMask);

        if (hit)
        {
            Vector3 __position = transform.position;
            __position.x = hit.point.x + _collider.bounds.size.x / 2.8f;
            transform.position = __position;
        }
    }

    void OnTriggerEnter2D(Collider2D __collider)
    {
        BaseActor __actor = __collider.GetComponent<BaseActor>();
        // The check blocks duplicate entries, so an actor takes one hit per tick.
        if (__actor && !__collidersInFire.Contains(__actor))
        {
            __collidersInFire.Add(__actor);
        }
    }

    void OnTriggerExit2D(Collider2D __collider)
    {        
        BaseActor __actor = __collider.GetComponent<BaseActor>();
        if (__actor)
        {
            int __index = __collidersInFire.IndexOf(__actor);
            if(__index > -1)
            __collidersInFire[__index] = null;
        }
    }

    void _CheckFire()
    {
        // drop the entries of actors that left the fire
        while(__collidersInFire.Remove(null))
        {            
        }
        // The count is taken after the cleanup, so the loop only sees actors still in the fire.
        int _countOfActors = __collidersInFire.Count;
        for (int i = 0; i < _countOfActors; i++)
        {
            BaseActor __actor = __collidersInFire[i];
            if(__actor && __actor.canCountLives)
            __actor.DecreaseLive(powerOfFire);
        }        
    }
}
