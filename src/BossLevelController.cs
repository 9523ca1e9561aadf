/*
 * Runs a boss fight as a timed loop: a cloud shows a randomly chosen boss, and the boss plays an
 * idle animation or, when hurt, a recovery animation. A second cloud then hides it, and after a
 * pause the next boss appears. This class owns lives, armor and the fight state; bosses call back
 * into it from their animation frames, and most steps are chained through Invoke delays. A hit
 * cancels the pending steps and the refill coroutine, subtracts armor, and either kills the boss
 * or plays damage that ends in the hiding cloud.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossLevelController : MonoBehaviour {

    /// <summary>
    /// Parallel lists: entry i of both belongs to the same child boss.
    /// </summary>
    private ArrayList _bossesMovieClips = new ArrayList();
    private ArrayList _bossesInitialPositions = new ArrayList();
    private BossController _currentBoss;
    private BossCloud __bossCloudController;
    private BossStates _bossState;
    private int _currentBossMovieClipIndex;
    private int _initLives;
    private int _livesToRecover;

    public GameObject bossCloudPrefab;

    public static BossLevelController bossLevelController;

    public float pauseBeforeBoss = 3f;
    public float pauseBeforeIdleAnimation = 2f;
    public float pauseAfterIdleAnimation = 2f;
    public float pauseBeforeRecoveryAnimation = 1f;
    public bool isPaused;

    public int bossLives = 100;
    public int bossArmor = 10;
    public int recoverLivesInOneCycle = 30;
    public int onePieceOfLife = 3;
    public float delayBefreRecoverOnePieceOfLive = 0.1f;

    public AudioSource bossAS;
    public AudioClip bossDeadSounds,bossWoundSound;
    public AudioSource bossAppearingAS;

    /// <summary>
    /// Every child must carry a BossController; all start hidden, and IN_CLOUD makes hits ignored
    /// until a boss is shown.
    /// </summary>
    void Start () {
        bossLevelController = this;
        _initLives = bossLives;
        // parse children to arrays
        for (int i = transform.childCount, j = 0; j < i; j++) {
            BossController _boss = transform.GetChild(j).GetComponent<BossController>();
            _boss.InitBoss();
            _boss.SetBossLevelController(this);
            _boss.PreloadSounds();
            _bossesMovieClips.Add(_boss);
            _bossesInitialPositions.Add(_boss.transform.position);
            _boss.gameObject.SetActive(false);
        }
        

        _bossState = BossStates.IN_CLOUD;
	}

    public void StartBoss()
    {
        _ShowCloudThenBoss();
    }

    private int GetNextBossIndex()
    {
        // A repeat of the current index steps back one, wrapping: with 3 bosses and current 0, a
        // draw of 0 gives 2. Since the index starts at 0, the first boss is never boss 0 when
        // there are several, and a lone boss always repeats.
        int _nextNum = Random.Range(0, _bossesMovieClips.Count);
        if (_nextNum == _currentBossMovieClipIndex){
            _nextNum = _currentBossMovieClipIndex - 1;
            if (_nextNum < 0)
                _nextNum = _bossesMovieClips.Count - 1;
        }
        return _nextNum;
    }

    private void _ShowCloudThenBoss ()
    {
        _currentBossMovieClipIndex = GetNextBossIndex();
        _currentBoss = _bossesMovieClips[_currentBossMovieClipIndex] as BossController;
        _currentBoss.gameObject.transform.position = (Vector3)_bossesInitialPositions[_currentBossMovieClipIndex];
        GameObject _newCloud = Instantiate(bossCloudPrefab);
        _newCloud.transform.position = _currentBoss.GetCloudPosition();
        __bossCloudController = _newCloud.GetComponent<BossCloud>();
        __bossCloudController.InitCloud();
        // At cloud frame 35 the boss is shown; the cloud's end leads to _EndOfCloud.
        __bossCloudController.InitAndStartCloudAndShowOrDisappearBoss(35, _ShowBossAfterCloud, _EndOfCloud);
        _bossState = BossStates.IN_CLOUD;
        bossAppearingAS.Play();
    }

    private void _ShowBossAfterCloud ()
    {
        _bossState = BossStates.IDLE;
        _currentBoss.gameObject.SetActive (true);
    }

    private void _EndOfCloud()
    {
        __bossCloudController = null;
        // After a death, the cloud's end starts nothing further.
        if (_bossState == BossStates.DYING)
            return;
        // A paused fight always idles; otherwise a boss below its starting lives recovers first.
        if (isPaused == false) {
            if (bossLives < _initLives) {
                _bossState = BossStates.IDLE;
                Invoke ("_RecoveryAnimation", pauseBeforeRecoveryAnimation);
            } else {
                _bossState = BossStates.IDLE;
                Invoke ("_IdleAnimation", pauseBeforeIdleAnimation);
            }
        } else {
            _bossState = BossStates.IDLE;
            Invoke ("_IdleAnimation", pauseBeforeIdleAnimation);
        }
    }



    private void _RecoveryAnimation ()
    {
        _currentBoss.PlayRecovery ();
    }

    public void PlayRecoverSound(AudioClip pClip)
    {
        if (pClip)
        {
            bossAS.clip = pClip;
            bossAS.Play();
        }
    }

    public void StartLivesRecovering ()
    {
        if (_bossState == BossStates.RECOVERING)
            return;
        _bossState = BossStates.RECOVERING;
        // The target is current lives plus one cycle, capped at the start value: 50 lives, 30 per
        // cycle and 100 at start aim for 80.
        _livesToRecover = bossLives + recoverLivesInOneCycle;
        _livesToRecover = Mathf.Clamp(_livesToRecover, 0, _initLives);
        StartCoroutine(_LivesRecovering ());
    }

    private IEnumerator _LivesRecovering ()
    {
        // Steps of onePieceOfLife may overshoot the target: 50 up to 80 in steps of 3 ends at 83;
        // never past the start value: 90 up to 100 ends at 100.
        while (bossLives < _livesToRecover) {
            bossLives = Mathf.Clamp(bossLives + onePieceOfLife, 0, _initLives);
            NotificationCenter.getI.postNotification("UPDATE_ONE_PIECE_OF_LIVE_NOTIFY", gameObject);
            yield return new WaitForSeconds (delayBefreRecoverOnePieceOfLive);
        }
    }

    public void _StopLivesRecovering()
    {
        // No coroutine is stopped while the boss is in the cloud.
        if (_bossState == BossStates.IN_CLOUD)
            return;
        // Only the refill coroutine is started in this class, so this ends it; the state stays
        // RECOVERING until the hiding cloud sets IN_CLOUD.
        StopAllCoroutines();
    }

    public void EndOfRecoveryAnimation ()
    {
        // Recovery and idle both end by hiding the boss after pauseAfterIdleAnimation.
        Invoke ("_DisappearInCloud",pauseAfterIdleAnimation);
    }

    private void _IdleAnimation ()
    {
        _currentBoss.PlayIdle ();
    }

    public void EndOfIdleAnimation ()
    {
        Invoke ("_DisappearInCloud",pauseAfterIdleAnimation);
    }

    private void _DisappearInCloud ()
    {
        // The guard keeps to one hiding cloud at a time.
        if (_bossState == BossStates.IN_CLOUD)
            return;
        _bossState = BossStates.IN_CLOUD;
        GameObject _newCloud = Instantiate(bossCloudPrefab);
        _newCloud.transform.position = _currentBoss.GetCloudPosition();
        __bossCloudController = _newCloud.GetComponent<BossCloud>();
        __bossCloudController.InitCloud();
        // At frame 35 the boss is hidden; the cloud's end waits pauseBeforeBoss and then shows the
        // next boss.
        __bossCloudController.InitAndStartCloudAndShowOrDisappearBoss(35, _BossDisappearedInCloud, _DisappearingCloudIsDone);
        bossAppearingAS.Play();
    }

    private void _BossDisappearedInCloud()
    {
        _currentBoss.StopAllAnimations();
        _currentBoss.gameObject.SetActive(false);
    }

    private void _DisappearingCloudIsDone()
    {
        __bossCloudController = null;
        Invoke("_ShowCloudThenBoss", pauseBeforeBoss);
    }



    public void BossGetsHit (AudioClip pClipDead,AudioClip pClipWound)
    {
        // Hits count only while the boss is shown and not already hurt, so there is one hit per
        // damage cycle.
        if (_bossState == BossStates.IN_CLOUD || _bossState == BossStates.DYING || _bossState == BossStates.DAMAGING)
            return;
        if (!LevelController.levelController)
            return;
        _currentBoss.StopAllAnimations();
        // A cloud still playing after showing the boss has its end action turned off, so
        // _EndOfCloud cannot schedule an idle or recovery after the hit.
        if (__bossCloudController)
            __bossCloudController.DisableEndAction();
        StopAllCoroutines();
        CancelInvoke("_DisappearAfterPauseAfterIdle");
        CancelInvoke("_IdleAnimation");
        CancelInvoke("_RecoveryAnimation");
        CancelInvoke("_DisappearInCloud");
        // With 100 lives and armor 10, the tenth hit brings lives to 0 and kills the boss; lives
        // may go below zero.
        bossLives -= bossArmor;
        NotificationCenter.getI.postNotification("UPDATE_ONE_PIECE_OF_LIVE_NOTIFY", gameObject);
        LevelController.levelController.ShakeHealthBar();
        if (bossLives <= 0) {
            _bossState = BossStates.DYING;
            _currentBoss.KillBoss();
            if (pClipDead)
            {
                bossAS.clip = pClipDead;
                bossAS.Play();
            }
        } else {
            _bossState = BossStates.DAMAGING;
            // DAMAGING blocks further hits until the damage animation's action calls
            // _DisappearInCloud and sets IN_CLOUD.
            _currentBoss.PlayDamageAnimation (_DisappearInCloud);
            if (pClipWound)
            {
                bossAS.clip = pClipWound;
                bossAS.Play();
            }
        }
    }
}
