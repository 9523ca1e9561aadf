/*
 * A background flier that crosses the level horizontally between a start point and its mirror
 * across x = 0. Each pass begins after a random delay, at a random height offset, and reverses
 * direction. A sound plays at a random point on each pass. On "GOAWAY_FLY_NOTIFY" the flier fades
 * out and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class FlyingThingController : MovieClipBase
{
    public static int order = 0;
    public float delay = 80, speed = 1f;
    public Transform endPoint;
    Vector3 _initPoint, _endPoint, _toWhereFly, _initPointTemp, _endPointTemp;
    bool _inTheFirstPoint = true;

    public float minYInterval, maxYInterval;
    public bool flyBehindbackground;

    bool _isFlying, _wasScreamed;
    float _whenToScream, _totalWay;
    SpriteRenderer _firstAnimationChild;
    public AudioSource flyingThingAS;

    void Start()
    {
        InitMovieClipBase(order, true);
        NotificationCenter.getI.addCallback("GOAWAY_FLY_NOTIFY", _DisappearFlying);
        order += 100;
        // The start moves 3 units further from the centre, and the end is its mirror: a start at x
        // = -5 becomes -8, with the end at 8.
        if (transform.position.x < 0)       
            transform.position = new Vector3(transform.position.x - 3f, transform.position.y, 1);
        else
            transform.position = new Vector3(transform.position.x + 3f, transform.position.y, 1);
        endPoint.position = new Vector3( - transform.position.x, transform.position.y, 1);
        
        _initPoint = transform.position;
        _endPoint = endPoint.position;
        // Only the position is needed, so the marker object is removed.
        Destroy(endPoint.gameObject);
        Invoke("_Fly", Random.Range(delay / 3, delay));

        if (flyBehindbackground)
        {
            for (int i = 0; i < GetMainChild().childCount; i++)
            {
                var sr = GetMainChild().GetChild(i).GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "Moon";
            }
        }

        Vector3 __localScale = transform.localScale;
        // The sprite is flipped here and again on every pass, so it faces the other way on each
        // crossing.
        __localScale.x *= -1;
        transform.localScale = __localScale;
    }

    void _Fly()
    {
        if (!LevelController.levelController)
            return;
        // Once the level is passed, no pass starts and none is scheduled again, so the flier stays
        // still.
        if (LevelController.levelController.IsLevelPassed())
            return;
        _animation.PlayAnimation("onlyOneAnimation", null, true, true, 1, delayBetweenFrames);
        // The same offset goes to both ends, so each path stays level.
        Vector3 y = new Vector3(0, Random.Range(minYInterval, maxYInterval), 0);
       
        _initPointTemp = _initPoint + y;
        _endPointTemp = _endPoint + y;

        _toWhereFly = Vector3.zero;

        if (_inTheFirstPoint)
        {
            _toWhereFly = _endPointTemp;
            transform.position = _initPointTemp;
        }
        else
        {
            _toWhereFly = _initPointTemp;
            transform.position = _endPointTemp;
        }

        Vector3 __localScale = transform.localScale;
        __localScale.x *= -1;
        transform.localScale = __localScale;

        // Linear movement at a fixed speed, after which _EndFly schedules the next pass.
        iTween.MoveTo(gameObject, iTween.Hash(
           "name", "flyingThingTween",
           "easetype", iTween.EaseType.linear,
           "islocal", false,
           "position", _toWhereFly,
           "speed", speed,
                "oncompletetraget", gameObject,
                "oncomplete", "_EndFly"
                ));


        _inTheFirstPoint = !_inTheFirstPoint;
        _totalWay = (transform.position - _toWhereFly).magnitude;
        // The sound plays when the distance left drops below a random part of the path: for a 16
        // unit path and a pick of 10, it plays with 10 units left.
        _whenToScream = Random.Range(0, _totalWay);
        _wasScreamed = false;
        _isFlying = true;
    }

    void _EndFly()
    {
        Invoke("_Fly", Random.Range(delay / 2, delay));
        _animation.StopAnimation();
        _isFlying = false;
    }

    void _DisappearFlying(object sender)
    {
        _animation.UseAlphaChangingInAnimation(false);
        _firstAnimationChild = GetMainChild().GetChild(0).GetComponent<SpriteRenderer>();
        StartCoroutine(_DownAlpha());
    }

    IEnumerator _DownAlpha()
    {
        // Only the first child's alpha is checked, and each frame lowers every child's alpha by
        // 0.1, so a fully opaque flier is gone in about ten frames.
        while (_firstAnimationChild.color.a > 0)
        {
            int _childCount = GetMainChild().childCount;
            for (int i = 0; i < _childCount; i++)
            {
                SpriteRenderer __sr = GetMainChild().GetChild(i).GetComponent<SpriteRenderer>();
                Color __col = __sr.color;

                __col.a -= 0.1f;

                __sr.color = __col;
            }
            yield return new WaitForEndOfFrame();
        }
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // The _wasScreamed flag limits the sound to once per pass.
        if (_isFlying && !_wasScreamed)
        {
            float __myWay = (transform.position - _toWhereFly).magnitude;

            if (__myWay < _whenToScream)
            {
                _wasScreamed = true;
                GameManager.Instance.PlaySound(flyingThingAS);
            }
        }
    }

    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("GOAWAY_FLY_NOTIFY", _DisappearFlying);
    }
}
