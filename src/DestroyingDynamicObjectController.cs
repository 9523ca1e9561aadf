/*
 * A breakable object that shows one more crack frame on each moderate hit, and on a hard hit, a
 * heavy actor, a sharp actor or its last crack frame swaps itself for physics pieces. Start sets
 * up the children under "pieces" one per frame through a coroutine, and a break drains that
 * coroutine so that every piece is ready. Hits from OnCollisionEnter2D go through InstantBreak,
 * which delays the break by delayBeforeBrokeFromHit and ignores further collisions meanwhile.
 * _ExplodeWithPiece runs at most once: it updates the level's checkpoint flag, releases and pushes
 * the pieces, and destroys the object four seconds later.
 */
using UnityEngine;
using System.Collections;

public class DestroyingDynamicObjectController : MovieClipBase
{
    /// <summary>
    /// piecesRandomDirection makes PushPieces ignore the explosion point and throw pieces upward at
    /// random, while breakFromSharp lets a hit from an actor tagged "Sharp" break at once and makes
    /// InstantBreaking do nothing.
    /// </summary>
    public bool piecesRandomDirection, breakFromSharp;
    public AudioSource audioSource;
    public AudioClip[] crackSounds, breakSounds;
    PieceController[] _pieceControllers;
    /// <summary>
    /// Holds the InitPieces enumerator, so that _ExplodeWithPiece can run it to the end.
    /// </summary>
    IEnumerator _piecesInit;
    Transform tempTR;
    /// <summary>
    /// Relative speed thresholds: above sensitivity a hit cracks, above sensitivity2 it breaks.
    /// With 300 and 500, a hit at 400 cracks and a hit at 600 breaks.
    /// </summary>
    public float sensitivity = 300, sensitivity2 = 500, pushPiecesForce = 3.5f;
    /// <summary>
    /// When set, InstantBreaking ignores its first call and clears the flag.
    /// </summary>
    public bool canCrackFromHit = true, skipFirstSharpHit;
    public float delayBeforeBrokeFromHit = 0.07f;
    public bool canCrackSound = true, canBreakSound = true;
    bool _exploded;
    /// <summary>
    /// _currentFrame counts the cracks so far, and the object breaks when it reaches _totalFrames.
    /// </summary>
    int _totalFrames, _currentFrame;
    Vector3 _explosionPosition;
    /// <summary>
    /// Set between InstantBreak and the delayed break, so that collisions and _ExplodeWithPiece are
    /// ignored in that interval.
    /// </summary>
    bool _isDelayingBeforeBrokeFromHit;
	void Start ()
    {
        InitMovieClipBase(0, false);
        tempTR = transform.Find("pieces");
        _pieceControllers = new PieceController[tempTR.childCount];
        // Pieces are set up one per frame, so for the first frames some entries of the array are
        // still null; a break in those frames sets up the rest at once.
        StartCoroutine(_piecesInit = InitPieces());

        // Each crack advances this animation by one frame, so the frame count is the number of
        // cracks the object can take.
        _totalFrames = _animation.GetFrameCountOfAnimation("onlyOneAnimation");

        _animation.SetConcreteFrame("parts", _currentFrame);
        _animation.SetConcreteFrame("onlyOneAnimation", _currentFrame);
	}
	
    /// <summary>
    /// Each piece is set up and then hidden until the break turns it on again.
    /// </summary>
    IEnumerator InitPieces()
    {
        for (int i = 0; i < _pieceControllers.Length; i++)
        {
            _pieceControllers[i] = tempTR.GetChild(i).GetComponent<PieceController>();
            _pieceControllers[i].InitPiece();
            _pieceControllers[i].gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The sharp check comes before canCrackFromHit, so a sharp actor still breaks the object when
    /// cracking from hits is off.
    /// </summary>
    void OnCollisionEnter2D(Collision2D __collision)
    {
        if (_isDelayingBeforeBrokeFromHit) 
            return;

        if (_exploded)
            return;

        BaseActor __actor = __collision.collider.GetComponent<BaseActor>();
        if (__actor && __actor.tag == "Sharp" && breakFromSharp)
        {
            InstantBreak(__collision.collider);
            return;
        }

        if (!canCrackFromHit)
            return;
        if (__actor)
        {
            // A heavy actor or a speed above sensitivity2 breaks the object, and a speed between
            // the two thresholds cracks it. Colliders without a BaseActor are ignored.
            if (__actor.isHeavy || __collision.relativeVelocity.magnitude > sensitivity2)
            {
                InstantBreak(__collision.collider);
            }
            else
                if (__collision.relativeVelocity.magnitude > sensitivity)
                {
                    Crack(__collision.collider.gameObject);
                }
        }
    }

    /// <summary>
    /// The hitter's position becomes the origin for pushing the pieces, and the flag makes any
    /// earlier _ExplodeWithPiece call return until the delayed call clears it.
    /// </summary>
    public void InstantBreak(Collider2D pCollider)
    {
        _explosionPosition = pCollider.gameObject.transform.position;
        _isDelayingBeforeBrokeFromHit = true;
        Invoke("_BrokeWithDelayFromHit", delayBeforeBrokeFromHit);
    }

    void _BrokeWithDelayFromHit()
    {
        // Cleared first, because _ExplodeWithPiece returns early while the flag is set.
        _isDelayingBeforeBrokeFromHit = false;
        _ExplodeWithPiece();
    }


    public void InstantBreaking(GameObject __obj)
    {
        if (breakFromSharp)
            return;
        if (skipFirstSharpHit)
        {
            skipFirstSharpHit = false;
            return;
        }
        // Clearing the delay flag and setting canCrackFromHit makes Explode break at once instead
        // of adding a crack frame.
        _isDelayingBeforeBrokeFromHit = false;
        canCrackFromHit = true;
        Explode(__obj);
    }

    void Crack(GameObject __obj)
    {
        if (crackSounds.Length > 0 && canCrackSound)
        {
            audioSource.clip = crackSounds[Random.Range(0, crackSounds.Length)];
            audioSource.Play();
        }

        _AddCheckFrames(__obj);
    }

    /// <summary>
    /// Adds a crack, and if that is the last frame the pieces are pushed away from the object's own
    /// position.
    /// </summary>
    public override void DecreaseLiveMovieClip()
    {
        _AddCheckFrames(gameObject);
    }

    public override void Explode(GameObject _obj)
    {        
        if (_exploded)
            return;

        // A null object keeps the explosion position stored last.
        if (_obj != null)
        {
            _explosionPosition = _obj.transform.position;
        }

        // When cracking from hits is off, an explosion only adds a crack frame.
        if (!canCrackFromHit)
            _AddCheckFrames(_obj);
        else
            _ExplodeWithPiece();
    }

    void _AddCheckFrames(GameObject __obj)
    {
        // With _totalFrames 4, the first three calls show frames 1 to 3 and the fourth breaks the
        // object.
        _currentFrame++;
        if (_currentFrame == _totalFrames)
        {          
            // The pieces are pushed away from the object's position; without one, from the
            // position last kept.
            if (__obj != null)
                _explosionPosition = __obj.transform.position;
            _ExplodeWithPiece();
        }
        else
            _animation.SetConcreteFrame("onlyOneAnimation", _currentFrame);
    }

    void _ExplodeWithPiece()
    {
        // These early returns leave _exploded false, so a later call can still break the object.
        if (!LevelController.levelController)
            return;

        if (_isDelayingBeforeBrokeFromHit)
            return;

        if (_exploded)
            return;
        _exploded = true;
        // The CPFalse list is checked second, so an object in both lists leaves propertyCP false.
        if (Utils.IsArrayContainsGameObject(gameObject ,LevelController.levelController.dyingObjectCPTrue))
        {
            LevelController.levelController.propertyCP = true;
        }

        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPFalse))
        {
            LevelController.levelController.propertyCP = false;
        }
        Utils.NullObjectInArray(gameObject, LevelController.levelController.liveAfterCompleteObjectCPTrue);

        if (breakSounds.Length > 0 && canBreakSound)
        {
            audioSource.clip = breakSounds[Random.Range(0, breakSounds.Length)];
            audioSource.Play();
        }

        _collider.enabled = false;
        _animation.gameObject.SetActive(false);

        // Pieces that InitPieces has not reached yet are set up now.
        while (_piecesInit.MoveNext()) { }
        for (int i = 0; i < _pieceControllers.Length; i++)
        {
            PieceController __piece = _pieceControllers[i];
            // Reparenting the pieces keeps them alive when this object is destroyed after the
            // pause.
            __piece.transform.parent = transform.parent;
            __piece.gameObject.SetActive(true);
            __piece.LivePiece();            
        }

        // One piece is pushed per frame.
        StartCoroutine(PushPieces());

        DestroyJointsReferences();

        Object.Destroy(_rigidBody);
        Object.Destroy(_collider);

        GetMainChild().gameObject.SetActive(false);
        Invoke("_DestroyObjectAfterPause", 4f);
    }

    IEnumerator PushPieces()
    {
        for (int i = 0; i < _pieceControllers.Length; i++)
        {
            PieceController __piece = _pieceControllers[i];
            // The impulse grows with the piece's offset from the explosion point: one unit to the
            // right with force 3.5 gives (3.5, 0, 0).
            Vector3 _direction = (__piece.transform.position - _explosionPosition) * pushPiecesForce;

            if (piecesRandomDirection)
            {
                // In random mode, for example (2, 6.5) times 3.5 gives an impulse of (7, 22.75).
                _direction = new Vector3(Random.Range(-6f, 6f), Random.Range(6f, 7f), 0);
                _direction *= pushPiecesForce;
            }
            __piece.rb.AddForce(_direction, ForceMode2D.Impulse);
            __piece.rb.AddTorque(Random.Range(-0.2f, 0.2f), ForceMode2D.Impulse);
            yield return new WaitForEndOfFrame();
        }
    }

    void _DestroyObjectAfterPause()
    {
        Object.Destroy(gameObject);
    }
}
