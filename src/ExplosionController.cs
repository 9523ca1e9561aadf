/*
 * An explosion clip: Blow runs once, with a random rotation, an animation and a random sound. It
 * passes _KillAround and _DestroyExplosionClip to the animation as callbacks. _KillAround posts
 * "EXPLOSION_NOTIFY", finds every actor within explosionRadius that has a clear line to at least
 * one of its explosion points, and pushes the rigidbodies of most of them. Explode is called on
 * the gathered actors only after the scan ends.
 */
using UnityEngine;
using System.Collections;
using System;


public class ExplosionController : MovieClipBase
{
    /// <summary>
    /// These are properties, so the Inspector does not show them, and they stay 0 until a caller
    /// sets them.
    /// </summary>
    public float explosionRadius
    {
        get;
        set;
    }

    public float pushPower
    {
        get;
        set;
    }
    public AudioClip[] explosionSounds;
    public AudioSource audioSource;
    /// <summary>
    /// Makes later Blow calls return, so the animation and the sound start only once.
    /// </summary>
    bool blowing;


    public void InitExplosion()
    {
        InitMovieClipBase(0, false);
    }

    public void Blow()
    {
        if (blowing)
            return;
        blowing = true;
        transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
        _animation.PlayAnimation("onlyOneAnimation", _DestroyExplosionClip, false , false , 1, delayBetweenFrames, 5, _KillAround);
        audioSource.clip = explosionSounds[UnityEngine.Random.Range(0, explosionSounds.Length)];
        audioSource.Play();
    }

    void _DestroyExplosionClip()
    {
        GetMainChild().gameObject.SetActive(false);
        // The clip is hidden at once and destroyed three seconds later.
        Invoke("DestroyMovieClip", 3f);
    }

    void _KillAround()
    {
        NotificationCenter.getI.postNotification("EXPLOSION_NOTIFY", gameObject);

        LayerMask _pieceMask = (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("PieceLayer")) | (1 << LayerMask.NameToLayer("NoRaycast")) |
                             (1 << LayerMask.NameToLayer("SawTrigger") | (1 << LayerMask.NameToLayer("Fire")));
        // Inverted, so the rays ignore monsters, pieces and these other layers, and only the
        // remaining layers can block the line of sight.
        _pieceMask = ~_pieceMask;

        Collider2D[] _colliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

        ArrayList _actors = new ArrayList();

        foreach (Collider2D c in _colliders)
        {
            BaseActor __actor = c.GetComponent<BaseActor>();
            if (__actor == null)
                continue;            

            Vector2 _dir = Vector3.zero;
            
            bool __raycastToPoint = false;
            // An actor that returns no points is skipped.
            ArrayList __points = __actor.GetPointsForExplosion();  // point that should stay visible for rays when explode
            if (__points == null)
                continue;
            foreach(Vector3 __point in __points)
            {
                _dir = __actor.transform.TransformPoint(__point) - transform.position;
                RaycastHit2D hit = Physics2D.Raycast(transform.position, _dir, _dir.magnitude, _pieceMask);

                // A hit on another collider blocks this point. No hit, or a hit on the actor's own
                // collider, makes the actor visible, and one visible point is enough.
                if (hit && hit.collider != c) // end watching at this point
                {
                    __raycastToPoint = false;                                     
                }
                else
                {
                    __raycastToPoint = true;                    
                    break;
                }                
            }
            if (!__raycastToPoint)
                continue;
            // Colliders tagged "Sharp" can be pushed but are not exploded.
            if (__actor && c.tag != "Sharp")
            {
                _actors.Add(__actor);             
            }
            if (c)
            {
                Rigidbody2D _rigBody = c.GetComponent<Rigidbody2D>();
                if (_rigBody && c.tag != "Monster" && c.tag != "CannonBall" && c.tag != "Barrel" && c.tag != "ChainLink"
                    && c.tag != "MonstersBox" && c.tag != "BossMonster")
                {
                    // The impulse grows with distance from the centre: two units away with
                    // pushPower 3 gives an impulse of 6. Monsters, cannonballs, barrels, chain
                    // links, monster boxes and bosses are not pushed.
                    _rigBody.AddForce((c.transform.position - transform.position) * pushPower, ForceMode2D.Impulse);
                }
            }            
        }

        foreach(BaseActor __actor in _actors)
        {
            __actor.Explode(transform.gameObject);
        }
    }
}
