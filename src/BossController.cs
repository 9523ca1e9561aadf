/*
 * One boss character in a boss level: it plays idle, recovery, hit and death animations and
 * reports their key frames and ends to BossLevelController, which holds lives and state. The
 * controller calls InitBoss, SetBossLevelController and PreloadSounds, then PlayIdle or
 * PlayRecovery. A cannonball or sharp trigger reaches Explode, and the BossGetsHit call there is
 * answered with PlayDamageAnimation or KillBoss. One blood splash is made in InitBoss and used at
 * death, and pieces are thrown out one per frame on a hit and on death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossController : MovieClipBase {

    public string[] idleAnimations;
    public AudioClip[] soundsIdleAnimations;
    public string recoveryAnimation;
    public string hitAnimation;
    public string deadAnimation;

    public GameObject[] bloodPrefabs;
    public AudioClip[] deathSounds;
    public GameObject[] pieces;
    public GameObject[] piecesForExplosion;
    public AudioClip recoveryClip;
    public AudioClip[] hitClips;

    /// <summary>
    /// Index into idleAnimations that is forced while the body is not static; -1 turns this off.
    /// </summary>
    public int animationWhenHasVelocity = -1;
    public float idleFreqFramesAnim = 0.03f, recoveryFreqFramesAnim = 0.03f;
    public int frameToJumpIntoCloudAfterDamage = 30;
    /// <summary>
    /// Frames of the recovery animation at which lives start and stop refilling.
    /// </summary>
    public int frameToStartRecover = 43,frameToStopRecover = 240;

    public bool testAnim;

    private int _testPointerIdle;
    public AudioSource bossAS;

    private BossLevelController _bossLevelControllerScript;
    private Rigidbody2D _bossRigidBody;
    private Vector3 _hitPosition;
    private Transform _cloudPosition;
    private float _livesToRecover;

    private float _oldScale;

    private BloodController bloodController;

    public static int idleCounter = 0;

    public void PreloadSounds()
    {
        foreach (var item in soundsIdleAnimations)
        {
            item.LoadAudioData();
        }
        foreach (var item in deathSounds)
        {
            item.LoadAudioData();
        }
        foreach (var item in hitClips)
        {
            item.LoadAudioData();
        }
        recoveryClip.LoadAudioData();
    }

    /// <summary>
    /// The first blood prefab is instantiated once, parked at (30, 70) and hidden; bloodPrefabs
    /// must not be empty.
    /// </summary>
    public void InitBoss ()
    {
        InitMovieClipBase();
        _oldScale = transform.localScale.x;
        if (testAnim)
            Invoke("PlayIdle", 3f);
        _bossRigidBody = GetComponent<Rigidbody2D>();

        GameObject newBlood = GameObject.Instantiate(bloodPrefabs[0]);
        newBlood.transform.position = new Vector3(30f, 70f, 0);
        bloodController = newBlood.GetComponent<BloodController>();
        bloodController.InitBlood();
        newBlood.SetActive(false);
    }

    /// <summary>
    /// This is static, so the last idle index is shared by all bosses and the next boss also avoids
    /// it.
    /// </summary>
    public static int oldAnimationNum = 0;

    public Vector3 GetCloudPosition()
    {
        // The child named "pointForCloud" is looked up once and cached.
        if (_cloudPosition == null)
            _cloudPosition = transform.Find("pointForCloud");
        return _cloudPosition.position;
    }

    public void SetBossLevelController(BossLevelController __script)
    {
        _bossLevelControllerScript = __script;
    }

    public void PlayIdle ()
    {
        int times = 1;
        int currentValue = Random.Range(0, idleAnimations.Length);

        // The moving-body override bypasses the repeat check; otherwise a repeat steps to the next
        // index, e.g. with 3 animations and last index 2, a new draw of 2 wraps to 0.
        if (animationWhenHasVelocity > -1 && _bossRigidBody.bodyType != RigidbodyType2D.Static)
        {
            currentValue = animationWhenHasVelocity;
        }
        else if (oldAnimationNum == currentValue)
        {
            currentValue++;
            if (currentValue == idleAnimations.Length)
            {
                currentValue = 0;
            }
        }

        idleCounter++;
        if (idleCounter == 4)
            idleCounter = 0;

        // This is recorded before the test override, so in test mode it holds the random pick, not
        // the one played.
        oldAnimationNum = currentValue;

        if (testAnim) {
            currentValue = _testPointerIdle;
            _testPointerIdle++;
            if (_testPointerIdle == idleAnimations.Length)
                _testPointerIdle = 0;

            transform.localScale = new Vector3(_oldScale * 1.5f, _oldScale * 1.5f,
                _oldScale * 1.5f);
        }
            
        string _currentAnim = idleAnimations [currentValue];

        if (_currentAnim == "wink")
            times = 2;

        // When soundsIdleAnimations is not empty it must be at least as long as idleAnimations; a
        // null entry plays no sound.
        if (soundsIdleAnimations.Length > 0 && soundsIdleAnimations[currentValue] != null)
        {
            bossAS.clip = soundsIdleAnimations[currentValue];
            bossAS.Play();
        }

            

        _animation.PlayAnimation(_currentAnim, _EndOfIdleAnimation, false, false, times, idleFreqFramesAnim);
    }

    private void _EndOfIdleAnimation ()
    {
        // In test mode the boss loops idles itself every 3 s at normal scale, while the level
        // controller still gets the end call.
        if (testAnim) {
            transform.localScale = new Vector3 (_oldScale, _oldScale, _oldScale);
            Invoke("PlayIdle", 3f);
        }
        _bossLevelControllerScript.EndOfIdleAnimation ();
    }

    public void PlayRecovery ()
    {
        _bossLevelControllerScript.PlayRecoverSound(recoveryClip);
        // frameToStartRecover starts and frameToStopRecover stops the level's lives refill, both
        // partway through the animation.
        _animation.PlayAnimation(recoveryAnimation, _EndOfRecoveryAnimation,
            false, false, 1, recoveryFreqFramesAnim, frameToStartRecover, _StartLivesRecovering,frameToStopRecover,_EndOfRecoveryLives);
    }

    private void _StartLivesRecovering ()
    {
        _bossLevelControllerScript.StartLivesRecovering();
    }

    private void _EndOfRecoveryAnimation()
    {
        _bossLevelControllerScript.EndOfRecoveryAnimation();
    }

    private void _EndOfRecoveryLives ()
    {
        _bossLevelControllerScript._StopLivesRecovering();
    }

    public void StopAllAnimations ()
    {
        _animation.StopAnimation ();
        _animation.SetConcreteFrame ("first");
    }

    void OnTriggerEnter2D(Collider2D __other)
    {
        // A cannonball is exploded against the boss as well as hitting it; a Sharp object only
        // hits.
        if (__other.tag == "CannonBall")
        {
            __other.GetComponent<CannonBallController>().Explode(gameObject);
            Explode(__other.gameObject);
        }
        else if(__other.tag == "Sharp")
        {
            Explode(__other.gameObject);
        }
    }

    public override void Explode(GameObject __explosion)
    {
        if (__explosion)
            _hitPosition = __explosion.transform.position;
        else
            _hitPosition = gameObject.transform.position;
        bossAS.Stop();
        // The idle sound stops, and one death clip and one hit clip are picked at random for the
        // level controller to choose from; both arrays must be non-empty.
        _bossLevelControllerScript.BossGetsHit(deathSounds[Random.Range(0,deathSounds.Length)],hitClips[Random.Range(0,hitClips.Length)]);
    }

    public void PlayDamageAnimation (System.Action _actionToDisappearInCloud)
    {
        StartCoroutine(_SpreadPiecesForExplosion());
            // The action, a disappear-into-cloud request from the level controller, fires at frame
            // frameToJumpIntoCloudAfterDamage; the hit animation has no end callback.
            _animation.PlayAnimation (hitAnimation, null, false, false, delay : delayBetweenFrames,
            startTrigger: frameToJumpIntoCloudAfterDamage,action: _actionToDisappearInCloud);
    }

    public void KillBoss ()
    {
        // The rigidbody is removed so the dying boss no longer moves under physics.
        DestroyJointsReferences();
        Destroy(_rigidBody);
        // At frame 7, _SlowTimeAndFocus passes the boss position and 3 to BigBossDead;
        // DestroyMovieClip is the callback argument.
        _animation.PlayAnimation(deadAnimation, DestroyMovieClip, false, false, delay: delayBetweenFrames,
            startTrigger: 7, action: _SlowTimeAndFocus);
        _SplashBlood(null);
    }

    private void _SlowTimeAndFocus()
    {
        if (!LevelController.levelController)
            return;
        LevelController.levelController.BigBossDead(gameObject.transform.position, 3f);
    }

    private void _SplashBlood(GameObject __clip)
    {
        // The single blood object is moved to the boss and shown; Splash hands DestroyMovieClip to
        // its animation as the callback.
        bloodController.transform.position = transform.position;
        bloodController.gameObject.SetActive(true);
        bloodController.Splash();
        transform.rotation = Quaternion.identity;
        StartCoroutine (_SpreadPieces ());
    }

    private IEnumerator _SpreadPieces()
    {
        GameObject __newPiece;
        PieceController __pieceController;
        // One piece per frame spreads the cost.
        for (int i = 0; i < pieces.Length; i++)
        {
            __newPiece = Instantiate(pieces[i]);
            __newPiece.transform.position = transform.position;
            __newPiece.transform.eulerAngles = new Vector3(0, 0, Random.Range(0,360));
            __pieceController = __newPiece.GetComponent<PieceController>();
            __pieceController.InitPiece();
            __pieceController.LivePiece();
            // Each piece gets an upward impulse of 6 to 7, a sideways one of -6 to 6 and a small
            // random spin.
            __pieceController.rb.AddForce(new Vector2(Random.Range(-6f, 6f), Random.Range(6f, 7f)), ForceMode2D.Impulse);
            __pieceController.rb.AddTorque(Random.Range(-0.2f, 0.2f), ForceMode2D.Impulse);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator _SpreadPiecesForExplosion()
    {
        GameObject __newPiece;
        PieceController __pieceController;
        for (int i = 0; i < piecesForExplosion.Length; i++)
        {
            __newPiece = Instantiate(piecesForExplosion[i]);
            // Hit pieces start within 0.8 units of the boss on each axis, while death pieces start
            // at its centre.
            __newPiece.transform.position = transform.position + new Vector3(Random.Range(-0.8f,0.8f),Random.Range(-0.8f, 0.8f));
            __newPiece.transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
            __pieceController = __newPiece.GetComponent<PieceController>();
            __pieceController.InitPiece();
            __pieceController.LivePiece();
            __pieceController.rb.AddForce(new Vector2(Random.Range(-6f, 6f), Random.Range(6f, 7f)), ForceMode2D.Impulse);
            __pieceController.rb.AddTorque(Random.Range(-0.2f, 0.2f), ForceMode2D.Impulse);
            yield return new WaitForEndOfFrame();
        }
    }
}
