/*
 * A breakable blob that idles with random animations until a tap or click lands within touchArea
 * of it, or it runs out of lives, and then bursts once. When it bursts it updates the level's
 * checkpoint flags, freezes its body, and plays a burst animation whose trigger frame pushes
 * nearby actors away. It removes itself five seconds after that animation's callback. Each blob
 * reads input in its own Update, so one tap can burst every blob it reaches.
 */
using System.Collections;
using UnityEngine;

public class BlobController : MovieClipBase {

    private JKAnim[] _idleAnimations = new JKAnim[] {
        new JKAnim("stand", 3),
        new JKAnim("signal", 1)
    };

    public TutorialHandController tutorialHand;
    private bool _blobed;
    public Collider2D _hardCollider,_trigger;

    public AudioClip explodeClip;
    public AudioSource blobAS;

    public float radiusBlow = 100f, powerOfPush = 30f;
    public float touchArea = 0.7f;

    void Start () {
        InitMovieClipBase();
        // The first delay (2 to 5 s) and the repeat interval (2 to 4 s) are drawn once per blob,
        // so blobs idle out of step but each keeps a fixed rhythm.
        InvokeRepeating ("_PlayIdle", Random.Range (2f, 5f), Random.Range (2f, 4f));
    }
    private void _PlayIdle () {
        if (_animation.isPlaying)
            return;
        // Random.Range with ints excludes the upper bound, so this is a one-in-three chance;
        // "stand" then plays three times, "signal" once.
        if (Random.Range (1, 4) == 1) {
            JKAnim _anim =  _idleAnimations [Random.Range (0, _idleAnimations.Length)];
            _animation.PlayAnimation (_anim.name, null, true, times: _anim.times, delay: delayBetweenFrames);
        }
    }
    private void _Touch (Vector3 __pos) {
        Collider2D[] _hitColliders;
        __pos = Camera.main.ScreenToWorldPoint (__pos);
        // Every collider within touchArea world units of the touch point is tested, so a tap near
        // the blob's edge still counts.
        _hitColliders = Physics2D.OverlapCircleAll ((Vector2)__pos, touchArea);
        foreach (Collider2D _col in _hitColliders)
            if (_col.gameObject == gameObject) {
                _Break();
                break;
            }
    }

    private void _Break () {
        // _blobed makes the burst happen only once, whether it comes from input or from NoLives.
        if (_blobed || !LevelController.levelController)
            return;

        CancelInvoke ("_PlayIdle");
        _blobed = true;

        blobAS.clip = explodeClip;
        blobAS.Play ();

        // If the blob is listed in both arrays, the second check wins and propertyCP ends false.
        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPTrue))
            LevelController.levelController.propertyCP = true;
        
        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPFalse))
            LevelController.levelController.propertyCP = false;
        
        Utils.NullObjectInArray(gameObject, LevelController.levelController.liveAfterCompleteObjectCPTrue);
        _hardCollider.enabled = false;
        // A static body stops falling or being pushed while the burst plays in place.
        _rigidBody.bodyType = RigidbodyType2D.Static;

        if (tutorialHand)
            tutorialHand.BrickOfEliminatorHandExposed();

        // _Push is handed in as the action with startTrigger 5, and FullDestroyBlob as the
        // callback argument.
        _animation.PlayAnimation ("burst_start", FullDestroyBlob, delay: delayBetweenFrames, startTrigger: 5, action: _Push);
    }

    private void FullDestroyBlob () {
        Invoke ("DestroyMovieClip", 5);
    }

    private void _Push () {
        int mask;
        Collider2D[] _bodies;
        ArrayList __addedForces = new ArrayList ();
        transform.rotation = Quaternion.identity;

        // The mask is inverted, so line-of-sight rays pass through these four layers and stop at
        // anything else.
        mask = (1 << LayerMask.NameToLayer ("Monster"))
            | (1 << LayerMask.NameToLayer ("PieceLayer"))
            | (1 << LayerMask.NameToLayer ("NoRaycast"))
            | (1 << LayerMask.NameToLayer ("SawTrigger"));
        mask = ~mask;

        _bodies = Physics2D.OverlapCircleAll (transform.position, radiusBlow);
        foreach (Collider2D _body in _bodies) {
            bool _point = false;
            Vector2 _fv = Vector3.zero;
            BaseActor _actor;
            ArrayList _points;
            _actor = _body.GetComponent<BaseActor> ();
            if (_actor == null)
                continue;
            _points = _actor.GetPointsForExplosion ();
            // An actor is pushed if the ray to any of its explosion points hits nothing or hits
            // the actor's own collider first.
            foreach (Vector3 _p in _points) {
                RaycastHit2D _hit;
                _fv = _actor.transform.TransformPoint (_p) - transform.position;
                _hit = Physics2D.Raycast (transform.position, _fv, _fv.magnitude, mask);
                if (_hit && _hit.collider != _body)
                    _point = false;
                else {
                    _point = true;
                    break;
                }
            }
            if (!_point)
                continue;
            if (_body) {
                Rigidbody2D _rigidBody = _body.GetComponent<Rigidbody2D> ();
                // The impulse grows with distance because the offset is not normalized: a body 2
                // units away with powerOfPush 30 gets an impulse of 60.
                if (_rigidBody)
                    _rigidBody.AddForce ((_body.transform.position - transform.position) * powerOfPush, ForceMode2D.Impulse);
            }
        }
    }

    public override void NoLives () {
        _Break();
    }

    public override void Explode(GameObject __explosion)
    {
        
    }

    void Update () {
        if (GameManager.Instance.gameState == GameState.PAUSE ||
            GameManager.Instance.gameState == GameState.AD_SHOWING)
            return;

        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer) {
            if (Input.touchCount > 0 && Input.touches [0].phase == TouchPhase.Began)
                _Touch (Input.touches [0].position);
        } else {
            if (Input.GetMouseButtonDown (0))
                _Touch (Input.mousePosition);
        }
    }
}
