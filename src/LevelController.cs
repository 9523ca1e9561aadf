/*
 * Runs one level scene from loading to the win panel. Awake gathers scene objects, counts the
 * monsters, and prepares the night and day backdrops and the sun and moon end points. Start builds
 * the level UI, subscribes handlers on NotificationCenter, checks the bomb supply, and may show an
 * interstitial ad before ambient sound and music begin. During play, notifications for shots,
 * deaths, explosions, pause, shop and navigation drive the handlers. When the monster count
 * reaches zero, _LevelPassed starts the sunrise (or, on boss levels, a camera reset) that ends in
 * the win panel; OnDestroy removes each callback Start added.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

/// <summary>
/// One instance sits in each level scene. Inspector flags choose the level kind (boss, eliminator,
/// tutorial, rate-me) and the timing of the win sequence, and the static levelController field
/// points at the live instance.
/// </summary>
public class LevelController : MonoBehaviour {
	public AmbientType ambientType;
	public bool rateMeLevel;
	public GameObject levelUIPrefab;
	public GameObject pauseMenuPrefabAll;
	public GameObject shopPanelPrefabAlls;
	public GameObject winPanelPrefab;
	public GameObject panelFreeBombsGivenPrefab;
	public GameObject panelThanksForRatingPrefab;
	public GameObject panelRatingPrefab;
	public MessageBoxController ratingSubPanelsController;
	public RatingPanelController ratingPanelController;
	public float moonTime;
	public float sunTime;
	public float delayBeforeBackLight;
	public float backLightTime;
	/// <summary>
	/// Seconds from the last death to _Sunrise. With the defaults, the skip window (1.5 s) opens
	/// before the sun moves (3.0 s), and the win panel follows at 3.0 + delayBeforeBackLight + 4.0
	/// s.
	/// </summary>
	public float pauseAfterlastDeadBeforeSunrise = 3.0f;
	public float pauseBeforeCanSkipWinningProcess = 1.5f;
	public float pauseAfterStartBackLightBeforeWinPanel = 4.0f;
	public float scaleForPauseButtonArea = 1.0f;
	public bool tutorialLevel =false;
	public GameObject lastTouchPrefab;
	public LastTouchController lastTouchController;
	public bool bossLevel =false;
	public bool eliminatorLevel = false;
	/// <summary>
	/// These statics outlive a scene load. Start reads both in its ad check and then resets them to
	/// canShowAds = true and doNotShowAds = false, so a value set during one level only affects the
	/// next level's start.
	/// </summary>
	public static bool doNotShowAds = false;
	public static bool canShowAds = true;
	//===
	private LevelUIController _levelUIController;
	//===
	public bool canInteractWithObject {
		get;
		set;
	}
	/// <summary>
	/// Public snapshot of the starting count. _totalMonsters is the working copy that _DeadMonster
	/// counts down to zero.
	/// </summary>
	public int totalMonstersOnTheLevel;
	private int _totalMonsters;
	private int _shotedBombs;
	//===
	private SpriteRenderer _backNightRenderer;
	private SpriteRenderer _backDayRenderer;
	private SpriteRenderer _skyDayRenderer;
	private SpriteRenderer _skyNightRenderer;
	private GameObject _theMoon;
	private GameObject _theSun;
	public GameObject fpsCounterPrefab;
	private CannonController _cannonScript;
	//===
	private GameObject _levelUI;
	public GameObject _pauseMenu;
	private RectTransform _pauseMenuChild;
	private GameObject _shopPanel;
	private GameObject _winPanel;
	/// <summary>
	/// Set in Awake and cleared on reset, navigation and destroy. _DeadMonster and _ClosePauseMenu
	/// return early while it is null, so notifications arriving during teardown change nothing.
	/// </summary>
	public static LevelController levelController;
	private GameObject _rainObject;
	//===
	private Vector3 _endPointOfSun;
	private Vector3 _endPointOfMoon;
	/// <summary>
	/// While true, Update fades the night background and night sky toward transparent.
	/// _SkipWinProcess clears it, which freezes the fade at its current alpha.
	/// </summary>
	private bool _isSunrising;
	private bool _levelPassed;
	private bool _canSkipWinProcess;
	private bool _winProcessWasSkipped;
	//===
	private bool _canResetByBackButton = true;
	//===
	private bool _levelHasFire;
	//===
	public int bombs1Sculls;
	public int bombs2Sculls = 5;
	public int bombs3Sculls = 3;
	public int bombsMedal = 1;
	//===
	private bool _isBossLevelStarted;
	private int _secondsPassedFromTheBegginningTheLevel;
	private int _collectedBombs;
	//===
	public bool isSunriseStarted {
		get;
		set;
	}
	/// <summary>
	/// Seconds between countdown numbers in _StartBossLevelTimer.
	/// </summary>
	private float _delayForTimerSeconds = 1.0f;
	/// <summary>
	/// Set once the boss countdown ends. LateUpdate ignores the back button on a boss level until
	/// then.
	/// </summary>
	private bool _timerBeforeBossFinished;
	//===
	public LevelState earnedLevelState;
	//===
	public AudioSource levelControllerAS;
	public AudioSource ambientAS;
	public AudioSource preBossMusicAS;
	public AudioSource fireAS;
	public AudioSource eliminatorTapAS;
	
	public AudioClip winKoko;
	public AudioClip night_1_ambient_clip;
	public AudioClip night_2_ambient_clip;
	public AudioClip wind_ambient_clip;
	public AudioClip rain_ambient_clip;
	public AudioClip volcano_ambient_clip;

	/// <summary>
	/// Volume removed per 0.03 s tick by the three fade coroutines. At 0.05 a source at volume 1.0
	/// fades out in 20 ticks (about 0.6 s). StopAmbient raises it to 0.3 on boss levels, and from
	/// then on all three fades of this instance finish in 4 ticks.
	/// </summary>
	private float speedOfStopAS = 0.05f;
	//====
	[Header("Press Count Achievement")]
	public bool isPCEnable = false;
	public int countForAchievmentPC;
	public string achievementKeyPC;

	public int forPressChangingPC;
	//=====
	[Header("Changing Property Achievement")]
	public bool isCPEnable = false;
	public GameObject [] actionObjectCPTrue;
	public GameObject [] actionObjectCPFalse;
	public GameObject [] liveAfterCompleteObjectCPTrue;
	public GameObject [] dyingObjectCPTrue;
	public GameObject [] dyingObjectCPFalse;
	public string nameMonsterToCheck = "";

	public string achievementKeyCP;

	public bool propertyCP;
	private string _monsterWhoDeadFirst = "";

	/// <summary>
	/// Captured in Awake so that PlayAmbientAS, PlayFireAS and PlayLevelAS can restore the volume
	/// that a fade coroutine had lowered to zero.
	/// </summary>
	private float oldAmbientAsVolume;
	private float oldLevelAsVolume;
	private float oldFireAsVolume;
	//===
	private bool canUseBackButtonAfterLoading = false;
	private Vector3 oldBackPosition;
	private Vector3 _tempPosForFocus;
	private float _tempcameraFocusSize;
	public bool returnInGameToShowThanksForRating = false;
	/// <summary>
	/// Runs before Start. It records the level, resets shared counters, counts the monsters, locks
	/// the cannon briefly and prepares the backdrops.
	/// </summary>
	private void Awake () {
		GameManager gm = GameManager.Instance;
		if (eliminatorLevel) {
			Debug.Log ("Started eliminator level: " + PlayerPrefs.GetInt ("currentLevelEliminatorKey"));
		} else {
			Debug.Log ("Started cannon level: " + PlayerPrefs.GetInt ("currentRoom") + "-" + PlayerPrefs.GetInt ("currentLevelKey"));
		}
		InitGame.ValidateBlood ();
		levelController = this;
		if (PlayerPrefs.HasKey ("LAST_TIME_BOMBS_KEY")) {
			GameManager.Instance.CheckTimeForBombs ();
		}
		// On boss levels InitGame is told not to start music during validation, because boss music
		// begins only after the countdown.
		if (InitGame.Instance != null) {
			if (bossLevel) {
				InitGame.Instance.dontStartMusicWhenValidation = true;
			} else {
				InitGame.Instance.dontStartMusicWhenValidation = false;
			}
		}
		// Debug builds derive the level from the scene name. An eliminator scene drops its first
		// character, so "x12" becomes 12; a cannon scene "3-7" becomes room 3, level 7.
		// Convert.ToInt16 throws on parts that are not numeric.
		if (InitGame.DEBUG) {
			string levelName = SceneManager.GetActiveScene ().name;
			if (eliminatorLevel) {
				PlayerPrefs.SetInt ("currentLevelEliminatorKey", System.Convert.ToInt16 (levelName.Substring (1)));
				Debug.Log ("Current eliminator level: " + PlayerPrefs.GetInt ("currentLevelEliminatorKey"));
			} else {
				var levelArray = levelName.Split ('-');
				
				PlayerPrefs.SetInt ("currentRoom", System.Convert.ToInt16 (levelArray [0]));
				PlayerPrefs.SetInt ("currentLevelKey", System.Convert.ToInt16 (levelArray [1]));
				Debug.Log ("Current cannon level: " + PlayerPrefs.GetInt ("currentRoom") + "-" + PlayerPrefs.GetInt ("currentLevelKey"));
			}
			PlayerPrefs.Save ();
		}
		
		isSunriseStarted = false;
		canInteractWithObject = true;
		// Resets static ordering counters of other classes, so that each level load starts them
		// from the same values.
		FlyingThingController.order = 10000;
		StaticMovieClip.orderStatic = -30000;
		FireController.order = -30000;
		PieceController.order = -30000;
		MonstrController.order = -30000;
		CannonBallController.order = -30000;
		GameObject cannonGameObject = GameObject.FindGameObjectWithTag ("Cannon");
		// The cannon stays locked for 0.3 s after load. Pause, boss start and the win cancel this
		// pending "_CanControlCannon" so that it cannot unlock the cannon during them.
		if (cannonGameObject) {
			_cannonScript = cannonGameObject.GetComponent<CannonController> ();
			_cannonScript.canControl = false;
			Invoke ("_CanControlCannon", 0.3f);
		}
		
		// Each "Monster" object counts 1 and each "MonstersBox" counts 4. For example, 3 monsters
		// and 2 boxes give 3 + 8 = 11 deaths needed to win.
		_totalMonsters = GameObject.FindGameObjectsWithTag ("Monster").Length + GameObject.FindGameObjectsWithTag ("MonstersBox").Length * 4;
		totalMonstersOnTheLevel = _totalMonsters;
		Debug.Log ("total monsters on level: " + _totalMonsters);
		Debug.Log ("Screen size: " + Screen.width + ", " + Screen.height);
		if (InitGame.DEBUG) {
			Instantiate (fpsCounterPrefab);
		}
		// The time scale is restored here because BigBossDead and the debug stepping in LateUpdate
		// leave it changed.
		Time.timeScale = 1.0f;
		// On normal levels the night layers start visible and the day layers hidden; the day
		// layers are revealed when the night ones fade in Update. The night sky is enlarged by 5%.
		if (!bossLevel &&  GameObject.FindGameObjectWithTag ("BackNight")) {
			_backNightRenderer = GameObject.FindGameObjectWithTag ("BackNight").GetComponent<SpriteRenderer> ();
			_backDayRenderer = GameObject.FindGameObjectWithTag ("BackDay").GetComponent<SpriteRenderer> ();
			_skyDayRenderer = GameObject.Find ("Sky_day").GetComponent<SpriteRenderer> ();
			_skyNightRenderer = GameObject.Find ("Sky_night").GetComponent<SpriteRenderer> ();
			_backNightRenderer.enabled = true;
			_skyNightRenderer.enabled = true;
			_backDayRenderer.enabled = false;
			_skyDayRenderer.enabled = false;
			if (_skyNightRenderer) {
				_skyNightRenderer.gameObject.transform.localScale *= 1.05f;
			}
			_theMoon = GameObject.Find ("theMoon");
			_theSun = GameObject.Find ("theSun");
			// The sun stays inactive until _Sunrise. The end-point markers are read into fields
			// and destroyed, so the sunrise needs no scene lookup later.
			if (_theMoon != null && _theSun != null) {
				_theMoon.GetComponent<SpriteRenderer> ().sortingLayerName = "Moon";
				_theSun.GetComponent<SpriteRenderer> ().sortingLayerName = "Moon";
				_theSun.SetActive (false);
				Transform endPointOfSunTransform = GameObject.Find ("EndPointForTheSun").transform;
				_endPointOfSun = endPointOfSunTransform.position;
				Transform endPointOfMoonTransform = GameObject.Find ("EndPointForTheMoon").transform;
				_endPointOfMoon = endPointOfMoonTransform.position;
				Destroy (endPointOfSunTransform.gameObject);
				Destroy (endPointOfMoonTransform.gameObject);
			}
		}
		// Boss levels need only the night background, which ShakeSky moves.
		if (bossLevel) {
			_backNightRenderer = GameObject.FindGameObjectWithTag ("BackNight").GetComponent<SpriteRenderer> ();
		}
		oldAmbientAsVolume = ambientAS.volume;
		oldFireAsVolume = fireAS.volume;
		oldLevelAsVolume = levelControllerAS.volume;
	}
	/// <summary>
	/// The bomb check runs before the boss check, because a boss level starts only when the cannon
	/// has bombs.
	/// </summary>
	private void Start () {
		GameObject syncronizedObject = GameObject.Find ("work_back");
		if (syncronizedObject) {
			Destroy (syncronizedObject);
		}
		_levelUI = Instantiate (levelUIPrefab);
		_levelUIController = _levelUI.GetComponent<LevelUIController> ();
		_levelUIController.InitUILevel ();
		
		// Each subscription here has a matching removeCallback in OnDestroy.
		NotificationCenter.getI.addCallback ("LEVEL_PAUSE_NOTIFY", _OpenPauseMenu);
		NotificationCenter.getI.addCallback ("LEVEL_RESUME_NOTIFY", _ClosePauseMenu);
		NotificationCenter.getI.addCallback ("NEXT_LEVEL_NOTIFY", _NextLevelHandler);
		NotificationCenter.getI.addCallback ("BACK_TO_LEVEL_SELECTOR_FROM_LEVEL", _BackToLevelSelectorHandler);
		NotificationCenter.getI.addCallback ("OPEN_SHOP_NOTIFY", _OpenShopPanel);
		NotificationCenter.getI.addCallback ("CLOSE_SHOP_NOTIFY", _CloseShopPanel);
		NotificationCenter.getI.addCallback ("SHOOT_CANNON_NOTIFY", _ShootCannonHandler);
		NotificationCenter.getI.addCallback ("MONSTER_DEAD_NOTIFY", _DeadMonster);
		NotificationCenter.getI.addCallback ("EXPLOSION_NOTIFY", _ExplosionOfBomb);
		
		NotificationCenter.getI.addCallback ("UPDATE_ONE_PIECE_OF_LIVE_NOTIFY", UpdateLifeOfBoss);
		
		_ValidateBombs ();
		_CheckBossLevelIfCanBeStarted ();
		Resources.UnloadUnusedAssets ();
		
		//===
		Invoke ("CanUseBackButtonAfterLoading", 0.5f);
		
		
		Camera.main.orthographicSize = Utils.GetSizeForCamera ();
		// An interstitial is shown only when both stored ad flags are 0, GameManager allows one,
		// and this is not a rate-me or boss level, canShowAds is true and doNotShowAds is false.
		// On mobile, ambient sound and music start from the ad's callback; elsewhere they start at
		// once and an ad is only preloaded.
		if (PlayerPrefs.GetInt ("ADS_FLAG_1_KEY") == 0 
			&& PlayerPrefs.GetInt ("ADS_FLAG_2_KEY") == 0 
			&& GameManager.Instance.CanShowInterstitialLevelAd() 
			&& !rateMeLevel && canShowAds && !bossLevel && !doNotShowAds) {
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				Debug.Log ("Send request to show interstitial ad");
				GameManager.Instance.ShowInterstitialAd (AdType.INTERSTICIAL, new System.Action (PlayMusicAmbientInvoke));
			} else {
				PlayMusicAmbientInvoke ();
				GameManager.Instance.LoadInterstitialAd (AdType.INTERSTICIAL);
			}
		} else {
			PlayMusicAmbientInvoke ();
			GameManager.Instance.LoadInterstitialAd (AdType.INTERSTICIAL);
		}
		// The flags are reset after every load, so a request to suppress ads lasts for one level
		// start only.
		canShowAds = true;
		doNotShowAds = false;
		PlayerPrefs.SetInt ("ADS_FLAG_1_KEY", 0);
		PlayerPrefs.SetInt ("ADS_FLAG_2_KEY", 0);
		// A rate-me level arms the rating prompt that _NextLevelHandler shows once.
		if (rateMeLevel ) {
			PlayerPrefs.SetInt ("SHOULD_SHOW_RATING_KEY", 1);
		}
		PlayerPrefs.Save ();
		// The shakes bring the background back to this position before each shake, so shakes that
		// overlap do not make it drift. A level with no night background has none to shake.
		if (_backNightRenderer) {
			oldBackPosition = _backNightRenderer.transform.position;
		}
	}
	/// <summary>
	/// Ambient sound and music start one second after this call.
	/// </summary>
	void PlayMusicAmbientInvoke () {
		Invoke ("PlayAmbientAndMusic", 1.0f);
	}
	/// <summary>
	/// Picks the ambient clip for ambientType; any other type keeps the clip already on ambientAS.
	/// Rain is looked up among the scene's root objects, because FindGameObjectsWithTag only
	/// returns active objects and the rain object is enabled here.
	/// </summary>
	void PlayAmbientAndMusic () {
		if (ambientType == AmbientType.NIGHT_1) {
			ambientAS.clip = night_1_ambient_clip;
		} else if (ambientType == AmbientType.NIGHT_2) {
			ambientAS.clip = night_2_ambient_clip;
		} else if (ambientType == AmbientType.WIND) {
			ambientAS.clip = wind_ambient_clip;
		} else if (ambientType == AmbientType.RAIN) {
			ambientAS.clip = rain_ambient_clip;
			GameObject[] rootObjects = SceneManager.GetActiveScene().GetRootGameObjects();

			for (int i=0; i<rootObjects.Length; i++) {
				GameObject go = rootObjects[i];
				if (go.tag=="Rain") {
					go.SetActive(true);
					go.gameObject.GetComponent<RainController>().InitRain();
					break;
				}
			}
		} else if (ambientType == AmbientType.VOLCANO) {
			ambientAS.clip = volcano_ambient_clip;
		}
		PlayAmbientAS ();
		// Only the first torch found plays the looping torch sound.
		GameObject[] torches = GameObject.FindGameObjectsWithTag ("Torch");
		if (torches.Length > 0) {
			torches [0].GetComponent<DecorAnimationController> ().PlayInfiniteSound ();
		}
		// Normal levels start the common music now. Boss levels only preload the boss music and
		// stop the current track, unless the level was reset; boss music starts after the
		// countdown.
		if (!bossLevel) {
			InitGame.Instance.PlayMusic (MusicType.CommonLevel, true);
			GameManager.Instance.gameState = GameState.LEVEL;
		} else {
			if (!GameManager.Instance.bossLevelWasReseted) {
				InitGame.Instance.PreloadMusic (MusicType.BossLevel);
				InitGame.Instance.musicAS.Stop ();
			}
			GameManager.Instance.gameState = GameState.BOSS_LEVEL;
		}
	}
	public void ActionAfterLevelOpens () {
	}
	private void CanUseBackButtonAfterLoading () {
		canUseBackButtonAfterLoading = true;
	}
	//==========
	private void PlayAmbientAS () {
		StopCoroutine ("StopAmbientAsCoRutine");
		ambientAS.volume = oldAmbientAsVolume;
		ambientAS.Play ();
	}
	private void PlayFireAS () {
		StopCoroutine ("StopFireAsCoRutine");
		fireAS.volume = oldFireAsVolume;
		fireAS.Play ();
	}
	private void PlayLevelAS () {
		StopCoroutine ("StopLevelAsCoRutine");
		levelControllerAS.volume = oldLevelAsVolume;
		levelControllerAS.Play ();
	}
	/// <summary>
	/// The coroutine is started by name so that StopCoroutine with the same string can cancel it.
	/// Restarting it avoids two fades running on one source.
	/// </summary>
	private void StopAmbientAs () {
		StopCoroutine ("StopAmbientAsCoRutine");
		StartCoroutine ("StopAmbientAsCoRutine");
	}

	/// <summary>
	/// Lowers the volume by speedOfStopAS every 0.03 s, and stops the source once the volume is no
	/// longer above zero.
	/// </summary>
	IEnumerator StopAmbientAsCoRutine () {
		while (ambientAS.volume > 0) {
			ambientAS.volume -= speedOfStopAS;
			yield return new WaitForSeconds (0.03f);
		}
		ambientAS.Stop ();
	}

	private void StopFireAs () {
		StopCoroutine ("StopFireAsCoRutine");
		StartCoroutine ("StopFireAsCoRutine");
	}
	
	IEnumerator StopFireAsCoRutine () {
		while (fireAS.volume > 0) {
			fireAS.volume -= speedOfStopAS;
			yield return new WaitForSeconds (0.03f);
		}
		fireAS.Stop ();
	}	
	private void StopLevelAs () {
		StopCoroutine ("StopLevelAsCoRutine");
		StartCoroutine ("StopLevelAsCoRutine");
	}
	
	IEnumerator StopLevelAsCoRutine () {
		while (levelControllerAS.volume > 0) {
			levelControllerAS.volume -= speedOfStopAS;
			yield return new WaitForSeconds (0.03f);
		}
		levelControllerAS.Stop ();
	}
	//==================
	public void CollectEliminatorBomb (int pBombs) {
		_collectedBombs += pBombs;
	}
	public int GetCollectedBombs () {
		return _collectedBombs;
	}
	public int GetSecondsPassedFromTheBegginningOfTheLevel () {
		return _secondsPassedFromTheBegginningTheLevel;
	}
	/// <summary>
	/// The registered rain object is told to disappear in _BacksDay.
	/// </summary>
	public void SetRainObject (GameObject __rain) {
		_rainObject = __rain;
	}
	/// <summary>
	/// Only the first call starts the fire loop. The flag also lets CheckSoundsFireAndAmbient
	/// resume the fire sound after pause.
	/// </summary>
	public void SetLevelHasFire () {
		if (_levelHasFire) {
			return;
		}
		_levelHasFire = true;
		PlayFireAS ();
	}
	/// <summary>
	/// Eliminator levels have no cannon. On other levels the tap is ignored while the cannon is
	/// locked.
	/// </summary>
	public void ShootFromHandTap (Vector3 __pos, Vector3 __posVisual) {
		if (!eliminatorLevel) {
			if (_cannonScript.canControl) {
				_cannonScript.ShootToPoint (__pos);
			}
		}
	}
	
	/// <summary>
	/// Starts a boss level at most once, and only when a cannon exists and has bombs. It is called
	/// from Start and from _ClosePauseMenu, so a boss level opened without bombs begins once bombs
	/// are bought and the pause menu closes. A reset boss skips the 2 s delay and the countdown.
	/// </summary>
	private void _CheckBossLevelIfCanBeStarted () {
		if (_isBossLevelStarted) {
			return;
		}
		if (_cannonScript != null && !_cannonScript.noBombs && bossLevel) {
			_levelUIController.SetActiveButtons (false);
			_levelUIController.DisableButtonPauseHandler ();
			CancelInvoke ("_CanControlCannon");
			_cannonScript.canControl = false;
			_isBossLevelStarted = true;
			
			if (GameManager.Instance.bossLevelWasReseted) {
				Invoke ("_StartBossAfterTimer", 0.0f);
			} else {
				Invoke ("_StartBossLevel", 2);
			}
		}
	}
	private void _StartBossLevel () {
		_levelUIController.timerOfStartBossLevel.enabled = true;
		StartCoroutine (_StartBossLevelTimer ());
	}
	/// <summary>
	/// Shows 5, 4, 3, 2, 1, 0 with _delayForTimerSeconds between them. After 0 the counter reaches
	/// -1 and the boss starts, so with the default delay there are 5 s of waiting, 7 s counting the
	/// 2 s Invoke.
	/// </summary>
	private IEnumerator _StartBossLevelTimer () {
		int __timesToStartBossLevel = 5;
		while (true) {
			_levelUIController.SetTimerNumer (__timesToStartBossLevel); 
			__timesToStartBossLevel--;
			if (__timesToStartBossLevel == -1) {
				StopCoroutine (_StartBossLevelTimer ());
				_StartBossAfterTimer ();
				break;
			}
			yield return new WaitForSeconds (_delayForTimerSeconds);
		}
	}
	/// <summary>
	/// On the first attempt the pre-boss clip plays and the boss music follows after the clip's
	/// length. After a reset the music and the fight start at once.
	/// </summary>
	private void _StartBossAfterTimer () {
		_timerBeforeBossFinished = true;
		InitGame.Instance.dontStartMusicWhenValidation = false;
		if (!GameManager.Instance.bossLevelWasReseted) {
			preBossMusicAS.Play ();
			Invoke ("_StartBossLevelMusic", preBossMusicAS.clip.length);
		} else {
			_StartBossLevelMusic ();
		}
	}
	/// <summary>
	/// Hides the countdown, unlocks the cannon, starts the boss and shows its health bar. It is
	/// reached only through _StartBossLevelMusic.
	/// </summary>
	private void _StartCannonAndHealthBarOfBossLevel () {
		_levelUIController.timerOfStartBossLevel.enabled = false;
		_cannonScript.canControl = true;
		BossLevelController.bossLevelController.StartBoss ();
		_levelUIController.ActiveHealthBar (true);
	}
	private void _StartBossLevelMusic () {
		_levelUIController.SetActiveButtons (true);
		_levelUIController.EnableButtonPauseHandler ();
		_StartCannonAndHealthBarOfBossLevel ();

		InitGame.Instance.PlayMusic (MusicType.BossLevel, true);
	}
	public void ShakeHealthBar () {
		_levelUIController.ShakeHealthBar ();
	}
	private void UpdateLifeOfBoss (object sender) {
		_levelUIController.UpdateLivesofBoss ();
	}
	/// <summary>
	/// A stored sound setting of 1 restarts ambient sound, and fire sound if the level has fire.
	/// Any other value fades both out.
	/// </summary>
	public void CheckSoundsFireAndAmbient () {
		
		if (PlayerPrefs.GetInt ("SOUND_SETTING_KEY") == 1) {
			PlayAmbientAS ();
			if (_levelHasFire) {
				PlayFireAS ();
			}
		} else {
			StopAmbientAs ();
			StopFireAs ();
		}
	}
	
	private void _ExplosionOfBomb (object sender) {
		ShakeSky ();
	}
	//===
	public void ShakeBackground () {
		if (_skyNightRenderer && !bossLevel) {
			_backNightRenderer.transform.position = oldBackPosition;
			iTween.ShakePosition (_backNightRenderer.gameObject, new Vector3 (0.052f, 0.052f, 0), 0.4f);
		}
	}
	//========
	public void ShakeSky () {
		if (_skyNightRenderer && !bossLevel) {
			_backNightRenderer.transform.position = oldBackPosition;
			iTween.ShakePosition (_backNightRenderer.gameObject, new Vector3 (0.052f, 0.052f, 0), 0.4f);
		}
		if (bossLevel) {
			_backNightRenderer.transform.position = oldBackPosition;
			iTween.ShakePosition (_backNightRenderer.gameObject, new Vector3 (0.052f, 0.052f, 0), 0.4f);
		}
	}
	/// <summary>
	/// The sender must be the dead monster's GameObject, because it is cast directly. Boss levels
	/// ignore these deaths; their win comes through BigBossDead.
	/// </summary>
	private void _DeadMonster (object sender) {
		if (!levelController) {
			return;
		}
		//===
		if (bossLevel) {
			return;
		}
		GameObject deadMonster = (GameObject) sender;
		
		// A monster listed in both arrays leaves propertyCP false, because the false check runs
		// second.
		if (Utils.IsArrayContainsGameObject (deadMonster, levelController.dyingObjectCPTrue)) {
			levelController.propertyCP = true;
		}
		if (Utils.IsArrayContainsGameObject (deadMonster, levelController.dyingObjectCPFalse)) {
			levelController.propertyCP = false;
		}
		// Only the first death's name is kept, for the name check in CheckSpecialAchievements.
		if (_monsterWhoDeadFirst.Length == 0) {
			_monsterWhoDeadFirst = deadMonster.name;
		}
		
		
		GameManager.Instance.totalMonstersKilled ++;
		_totalMonsters--;
		// The test is <= 0 rather than == 0, so extra deaths after the count reaches zero still
		// pass; _LevelPassed ignores the repeats through its flag.
		if (_totalMonsters <= 0) {
			if (_cannonScript) {
				_cannonScript.LevelPassed ();
			}
			_levelUIController.ClearNoMoreBombText ();
			_LevelPassed ();
		}
	}
	
	
	/// <summary>
	/// When liveAfterCompleteObjectCPTrue is non-empty, it overrides propertyCP: true only if every
	/// listed object still exists. Destroyed Unity objects compare equal to null, so with two
	/// listed objects and one destroyed the result is false, and only the first-death name check
	/// can still grant the achievement.
	/// </summary>
	public void CheckSpecialAchievements () {
		if (isPCEnable) {
			if (forPressChangingPC <= countForAchievmentPC) {
				PlayerPrefs.SetInt (achievementKeyPC, 1);
			}
		}
		if(isCPEnable){
			if (liveAfterCompleteObjectCPTrue.Length > 0) {
				propertyCP = true;
				for (int i = 0; i < liveAfterCompleteObjectCPTrue.Length; i++) {
					if (liveAfterCompleteObjectCPTrue [i] == null) {
						propertyCP = false;
						break;
					}
				}
			}
			if (propertyCP || (nameMonsterToCheck.Length > 0 && _monsterWhoDeadFirst == nameMonsterToCheck)) {
				PlayerPrefs.SetInt (achievementKeyCP, 1);
			}
		}
	}
	/// <summary>
	/// Runs once per level. It locks input and the cannon, reports the pass, banks eliminator bombs
	/// and syncs them to the cloud. Normal levels then schedule the sunrise and the skip window;
	/// boss levels recenter the camera, restore its size and show the win panel 2 s later.
	/// </summary>
	private void _LevelPassed () {
		if (_levelPassed) {
			return;
		}
		InitGame.Instance.dontStartMusicWhenValidation = true;
		GameManager.Instance.gameState = GameState.WINNING;
		if (lastTouchController != null) {
			lastTouchController.SetActive (false);
		}
		GameManager.Instance.bossLevelWasReseted = false;
		
		
		_levelUIController.LevelCompletedHandler ();
		GameManager.Instance.LevelPassed ();
		if (eliminatorLevel) {
			PlayerPrefs.SetInt ("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt ("ERR_ERR_99112_SYS_KEY") + _collectedBombs);
		}
		GameManager.Instance.HandleCloudBombsSync (false);
		if (_cannonScript) {
			CancelInvoke ("_CanControlCannon");
			_cannonScript.canControl = false;
		}
		
		_levelPassed = true;
		if (!bossLevel) {
			
			
			
			Invoke ("_Sunrise", pauseAfterlastDeadBeforeSunrise);
			Invoke ("_CanSkipWinProcess", pauseBeforeCanSkipWinningProcess);
		} else {
			Camera.main.gameObject.transform.position = new Vector2(0, 0);
			
			Camera.main.orthographicSize = Utils.GetSizeForCamera ();			
			Invoke ("_ShowWinPanel", 2.0f);
		}
		NotificationCenter.getI.postNotification ("PAUSE_DECOR_SOUND_NOTIFY", gameObject);
		NotificationCenter.getI.postNotification ("LEVEL_COMPLETED_NOTIFY", gameObject);
	}
	/// <summary>
	/// Debug shortcut that marks the level passed and shows the win panel at once, without the
	/// sunrise.
	/// </summary>
	public void DEBUG_LevelPassed () {
		InitGame.Instance.musicAS.Stop ();
		isSunriseStarted = true;
		_levelPassed = true;
		if (_cannonScript) {
			_cannonScript.canControl = false;
		}
		
		_levelUIController.LevelCompletedHandler ();
		NotificationCenter.getI.postNotification ("LEVEL_COMPLETED_NOTIFY", gameObject);
		GameManager.Instance.LevelPassed ();
		_ShowWinPanel ();
	}
	public bool IsLevelPassed () {
		return _levelPassed;
	}
	//==Big BOSS
	public void BigBossDead (Vector3 __pos, float __duration) {
		GameManager.Instance.gameState = GameState.WINNING;
		InitGame.Instance.dontStartMusicWhenValidation = true;
		if (lastTouchController != null) {
			lastTouchController.SetActive (false);
		}
		CancelInvoke ("_CanControlCannon");
		_cannonScript.canControl = false;
		_levelUIController.fader.gameObject.SetActive (true);
		_levelUIController.ActiveHealthBar (false);
		_cannonScript.LevelPassed ();
		_levelUIController.ClearNoMoreBombText ();
		_levelUIController.LevelCompletedHandler ();
		
		
		StopFireAs ();
		_tempPosForFocus = __pos;
		
		_tempcameraFocusSize = Utils.GetSizeForCamera () / 2;
		Time.timeScale = 0.1f;
		iTween.MoveTo (Camera.main.gameObject, iTween.Hash ("name", "cameraFocusingMoveTween", "easetype", iTween.EaseType.easeOutQuart, "position", Camera.main.gameObject.transform.position + __pos, "ignoretimescale", true, "time", 2.61f));
		iTween.ValueTo (Camera.main.gameObject, iTween.Hash ("name", "cameraFocusingSizeTween", "easetype", iTween.EaseType.linear, "from", Camera.main.orthographicSize, "to", Utils.GetSizeForCamera () / 2.5f, "ignoretimescale", true, "onupdatetarget", gameObject, "onupdate", "_UpdateCameraFocus", "time", 2.61f));
		iTween.ValueTo (Camera.main.gameObject, iTween.Hash ("name", "cameraFocusingTimeScaleTween", "easetype", iTween.EaseType.linear, "from", 0.1f, "to", 1.0f, "ignoretimescale", true, "onupdatetarget", gameObject, "onupdate", "_UpdateTimeScale", "time", 3.61f));
		InitGame.Instance.musicAS.Stop ();
		if (MeteorsCreatorController.Instance) {
			MeteorsCreatorController.Instance.canCreate = false;
		}
		Invoke ("_MaskFadeIn", 2.5f);
	}
	/// <summary>
	/// Per-frame callback of the zoom tween.
	/// </summary>
	private void _UpdateCameraFocus (float __value) {
		Camera.main.orthographicSize = __value;
	}
	/// <summary>
	/// Per-frame callback of the time-scale tween. Time.timeScale follows the tween from 0.1 up to
	/// 1.0.
	/// </summary>
	private void _UpdateTimeScale (float __value) {
		Time.timeScale = __value;
	}
	
	private void _MaskFadeIn () {
		_levelUIController.FadeOutFader (_LevelPassed);
	}
	
	
	//===============================
	private void _CanSkipWinProcess () {
		_canSkipWinProcess = true;
	}
	/// <summary>
	/// Counts the shots for this level. The lifetime total is updated only while
	/// "HAS_ERROR_BUG_KEY" is 0. Revalidating afterwards lets the last bomb switch the UI to its
	/// no-bombs state at once.
	/// </summary>
	private void _ShootCannonHandler (object sender) {
		_shotedBombs++;
		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 0) {
			int totalBombsSpent = PlayerPrefs.GetInt ("TOTAL_BOMBS_SPENT_KEY");
			totalBombsSpent++;
			PlayerPrefs.SetInt ("TOTAL_BOMBS_SPENT_KEY", totalBombsSpent);
		}
		if (PlayerPrefs.HasKey ("LAST_TIME_BOMBS_KEY")) {
			GameManager.Instance.CheckTimeForBombs ();
		}

		_ValidateBombs ();
	}
	public int GetShotedBombs () {
		return _shotedBombs;
	}
	/// <summary>
	/// Eliminator levels have no cannon and skip this. A stored value at or below zero while
	/// "HAS_ERROR_BUG_KEY" is 0 is clamped to 0 (a stored -2 becomes 0), marks the cannon empty and
	/// pauses a running boss. Otherwise the cannon is marked ready and the boss resumes; while that
	/// flag is non-zero, this else branch is always taken.
	/// </summary>
	private void _ValidateBombs () {
		if (!_cannonScript) {
			return;
		}
		GameManager.Instance.HandleCloudBombsSync (false);
		if (PlayerPrefs.GetInt ("SYSTEM_ORAND_ARRAY_KEY") <= 0 && PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 0) {
			PlayerPrefs.SetInt ("SYSTEM_ORAND_ARRAY_KEY", 0);
			_cannonScript.noBombs = true;
			_NoMoreBombs ();
			if (bossLevel && _isBossLevelStarted) {
				BossLevelController.bossLevelController.isPaused = true;
			}
		} else {
			_cannonScript.noBombs = false;
			_HaveEnoughBombs ();
			if (bossLevel && _isBossLevelStarted) {
				BossLevelController.bossLevelController.isPaused = false;
			}
		}
	}
	private void _NoMoreBombs () {
		_levelUIController.NoMoreBombHandler ();
	}
	private void _HaveEnoughBombs () {
		_levelUIController.EnoughBombHandler ();
	}
	/// <summary>
	/// Opens at most one shop. It uses the pause menu, so the pause menu must already be open.
	/// </summary>
	private void _OpenShopPanel (object sender) {
		if (_shopPanel) {
			return;
		}
		_pauseMenu.GetComponent<PauseMenuController>().StopPlusButtonShaking();
		_pauseMenu.GetComponent<PauseMenuController>().SetActiveButtons(false);
		_shopPanel = Instantiate (shopPanelPrefabAlls);
		GameManager.Instance.gameState = GameState.SHOP;
	}
	/// <summary>
	/// Bombs are revalidated before the shop closes, so a purchase made in it clears the no-bombs
	/// state. The state returns to PAUSE because the pause menu is still open.
	/// </summary>
	private void _CloseShopPanel (object sender) {
		if (_shopPanel == null) {
			return;
		}
		_ValidateBombs ();
		Destroy (_shopPanel);
		_shopPanel = null;
		_pauseMenu.GetComponent<PauseMenuController>().SetActiveButtons (true);
		GameManager.Instance.gameState = GameState.PAUSE;
	}
	private void _CanResetByBackButton () {
		_canResetByBackButton = true;
	}	
	/// <summary>
	/// Shown once after a rate-me level. It keeps the next level from showing an interstitial,
	/// records in three places that the prompt was shown, adds 50 to the stored total and forces a
	/// cloud sync. It then hides the win panel and puts 50 into the message's placeholder; closing
	/// the message opens the rating panel.
	/// </summary>
	private void OpenFirstRatingMessage () {
		doNotShowAds = true;
		GameManager.Instance.deviceDataSaves ["207_ERROR_WAS_SHOWED_KEY"] = 1;
		PlayerPrefs.SetInt ("207_ERROR_WAS_SHOWED_LOCAL_KEY", 1);
		PlayerPrefs.SetInt ("207_ERROR_WAS_SHOWED_KEY", 1);
		PlayerPrefs.SetInt ("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt ("ERR_ERR_99112_SYS_KEY") + 50);	
		GameManager.Instance.HandleCloudBombsSync (true);
		GameManager.Instance.gameState = GameState.RATING;
		_winPanel.SetActive (false);
		ratingSubPanelsController = Instantiate (panelFreeBombsGivenPrefab).GetComponent<MessageBoxController>();
		ratingSubPanelsController.actionByClose = OpenRatingPanel;
		ratingSubPanelsController.SetText (ratingSubPanelsController.messageText.text.Replace ("jopaX", 50.ToString ()));
		Analytics.CustomEvent("Rating popup");
	}
	/// <summary>
	/// Closing the rating panel goes straight to the next level. Rating first shows a thanks box
	/// whose close also leads to the next level.
	/// </summary>
	private void OpenRatingPanel () {
		ratingPanelController = Instantiate (panelRatingPrefab).GetComponent<RatingPanelController>();
		ratingPanelController.actionByClose = CloseRating;
		ratingPanelController.actionByRate = ThanksForRating;
	}
	public void ThanksForRating () {
		returnInGameToShowThanksForRating = false;
		Destroy (ratingPanelController.gameObject);
		ratingPanelController = null;
		ratingSubPanelsController = Instantiate (panelThanksForRatingPrefab).GetComponent<MessageBoxController>();
		ratingSubPanelsController.actionByClose = CloseRating;
		ratingSubPanelsController.destroyBoxWhenClose = false;
	}
	private void CloseRating () {
		GameManager.Instance.gameState = GameState.LEVEL;
		ActualNextLevel ();
	}
	
	//=====
	private void _OpenPauseMenu (object sender) {
		if (_pauseMenu) {
			return;
		}
		GameManager.Instance.gameState = GameState.PAUSE;
		_pauseMenu = Instantiate (pauseMenuPrefabAll);
		_pauseMenuChild = _pauseMenu.transform.GetChild (0).GetComponent<RectTransform> ();
		if (!eliminatorLevel) {
			CancelInvoke ("_CanControlCannon");
			_cannonScript.canControl = false;
		}
		InitGame.Instance.GamePause (true, false);
		InitGame.Instance.SetAudioState (true);
        NotificationCenter.getI.postNotification ("PAUSE_COUNTER_NOTIFY", gameObject);
		CancelInvoke ("_CanResetByBackButton");
		_canResetByBackButton = false;
		Analytics.CustomEvent("Pause");
	}
	/// <summary>
	/// Opens the pause menu under the same conditions as the back button, but without the drop-down
	/// animation, and disables the pause button.
	/// </summary>
	public void SleepPauseMenu () {
		if (canUseBackButtonAfterLoading && _pauseMenu == null && _canResetByBackButton) {
			if (GameManager.Instance.gameState == GameState.LEVEL || GameManager.Instance.gameState == GameState.BOSS_LEVEL) {
				if (_levelUIController.pauseButton.enabled) {
					_OpenPauseMenu (null);
					_levelUIController.DisableButtonPauseHandler ();
					_pauseMenu.GetComponent<PauseMenuController> ().shouldDropDown = false;
				}
			}
		}
	}
	/// <summary>
	/// Bombs are validated before the boss check, so a boss level that was waiting for bombs starts
	/// as soon as the menu closes. The cannon unlocks 0.3 s later, and the state ends as BOSS_LEVEL
	/// on boss levels and LEVEL otherwise.
	/// </summary>
	private void _ClosePauseMenu (object sender) {
		if (!levelController) {
			return;
		}
		if (_pauseMenu == null) {
			return;
		}
		_ValidateBombs ();
		_pauseMenu.GetComponent<PauseMenuController>().MovePanel (false);
		_pauseMenu = null;
		Invoke ("_CanControlCannon", 0.3f);
		InitGame.Instance.GamePause(false, false);
		InitGame.Instance.SetAudioState (false);
        NotificationCenter.getI.postNotification ("RESUME_COUNTER_NOTIFY", gameObject);
		_levelUIController.EnableButtonPauseHandler ();
		Invoke ("_CanResetByBackButton", 1.1f);
		_CheckBossLevelIfCanBeStarted ();
		CheckSoundsFireAndAmbient ();
		GameManager.Instance.gameState = GameState.LEVEL;
		if (bossLevel) {
			GameManager.Instance.gameState = GameState.BOSS_LEVEL;
		}
	}
	/// <summary>
	/// Eliminator levels load their selector scene directly; others post a notification for other
	/// code to handle. Destroying this component runs OnDestroy, which removes the callbacks.
	/// </summary>
	private void _BackToLevelSelectorHandler (object sender) {
		InitGame.Instance.ResumeGameFunc ();
		if (levelController.eliminatorLevel) {
			InitGame.Instance.FadeInFadeOutAndLoadScene ("_levelsEliminatorSelector", null);
		} else {
			NotificationCenter.getI.postNotification ("BACK_TO_LEVEL_SELECTOR_NOTIFY", gameObject);
		}
		levelController = null;
		Destroy (this);
	}
	/// <summary>
	/// The rating prompt appears only if it was never shown and a rate-me level has armed it.
	/// </summary>
	private void _NextLevelHandler (object sender) {
		if (PlayerPrefs.GetInt ("207_ERROR_WAS_SHOWED_KEY") == 0 
			&& PlayerPrefs.GetInt ("SHOULD_SHOW_RATING_KEY") == 1) {
			OpenFirstRatingMessage ();
		} else {
			ActualNextLevel ();
		}
	}
	private void ActualNextLevel () {
		if (eliminatorLevel) {
			GameManager.Instance.StartNextEliminatorLevel ();
		} else {
			GameManager.Instance.StartNextLevel ();
		}
	}
	/// <summary>
	/// Restarts the current level. An unfinished boss level is flagged as reset, so its next load
	/// skips the countdown and the pre-boss music.
	/// </summary>
	public void ResetLevelHandler () {
		InitGame.Instance.ResumeGameFunc ();
		if (bossLevel && !_levelPassed) {
			GameManager.Instance.bossLevelWasReseted = true;
		}
		if (!eliminatorLevel) {
			_cannonScript.canControl = false;
			_cannonScript.StopAnimationOfCannon ();
		}
		levelController = null;
		canShowAds = true;
		InitGame.Instance.GamePause (false, false);
		InitGame.Instance.SetAudioState (false);
		
		if (eliminatorLevel) {
			GameManager.Instance._StartCurrentEliminatorLevel ();
		} else {
			GameManager.Instance._StartCurrentLevel ();
		}
	}
	/// <summary>
	/// Same restart as ResetLevelHandler, except that it leaves canShowAds, the game pause and the
	/// audio state unchanged.
	/// </summary>
	public void ResetLevelHandlerFromWinScreen () {
		InitGame.Instance.ResumeGameFunc ();
		if (bossLevel && !_levelPassed) {
			GameManager.Instance.bossLevelWasReseted = true;
		}
		if (!eliminatorLevel) {
			_cannonScript.canControl = false;
			_cannonScript.StopAnimationOfCannon ();
		}
		levelController = null;
		if (eliminatorLevel) {
			GameManager.Instance._StartCurrentEliminatorLevel ();
		} else {
			GameManager.Instance._StartCurrentLevel ();
		}
	}
	/// <summary>
	/// Pending target of Invoke, cancelled by name whenever the cannon must stay locked. Eliminator
	/// levels have no cannon to unlock.
	/// </summary>
	private void _CanControlCannon () {
		if (!eliminatorLevel) {
			_cannonScript.canControl = true;
		}
	}
	//=========
	//=========
	//=========
	private void _Sunrise () {
		_theSun.SetActive (true);
		iTween.MoveTo (_theSun.gameObject, iTween.Hash ("name", "sunUpTween", "delay", moonTime, "easetype", iTween.EaseType.easeOutCirc, "islocal", false, "position", _endPointOfSun, "time", sunTime));
		iTween.MoveTo (_theMoon.gameObject, iTween.Hash ("name", "moonDownTween", "easetype", iTween.EaseType.easeInCirc, "islocal", false, "position", _endPointOfMoon, "time", moonTime));
		Invoke ("_BacksDay", delayBeforeBackLight);
		InitGame.Instance.musicAS.Stop ();
		levelControllerAS.clip = winKoko;
		PlayLevelAS ();
		StopAmbientAs ();
		StopFireAs ();
		isSunriseStarted = true;
		NotificationCenter.getI.postNotification ("FadeLeavesNotify", gameObject);
	}
	/// <summary>
	/// The day layers are enabled under the night layers, and Update then fades the night layers'
	/// alpha to reveal them.
	/// </summary>
	private void _BacksDay () {
		NotificationCenter.getI.postNotification ("FADE_MESSAGE_NOTIFY", gameObject);
		NotificationCenter.getI.postNotification ("GOAWAY_FLY_NOTIFY", gameObject);
		_isSunrising = true;
		_backDayRenderer.enabled = true;
		_skyDayRenderer.enabled = true;
		if (_rainObject) {
			_rainObject.GetComponent<RainController> ().DisappearRain ();
		}
		Invoke ("_ShowWinPanel", pauseAfterStartBackLightBeforeWinPanel);
	}
	/// <summary>
	/// Restores normal time and camera size, checks achievements and creates the win panel. On boss
	/// levels a fast ambient fade follows 0.1 s later.
	/// </summary>
	private void _ShowWinPanel () {
		Time.timeScale = 1.0f;
		AchievementsController.Instance.CheckAchievements ();
		Camera.main.orthographicSize = Utils.GetSizeForCamera ();

		Invoke ("StopAmbient", 0.1f);

		_winPanel = Instantiate (winPanelPrefab);
	}
	/// <summary>
	/// Only boss levels fade the ambient sound here; on normal levels the sunrise or the skip has
	/// already faded it.
	/// </summary>
	void StopAmbient () {
		if (bossLevel) {
			speedOfStopAS = 0.3f;
			StopAmbientAs ();
		}
	}
	void Update () {
		if (Input.GetKeyDown (KeyCode.Space) && InitGame.DEBUG) {
			ResetLevelHandler ();
		}
		if (eliminatorLevel &&  !_levelPassed && GameManager.Instance.gameState == GameState.LEVEL) {
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				if (Input.touches.Length > 0 && Input.touches [0].phase == TouchPhase.Ended) {
					eliminatorTapAS.Play ();
				}
			} else {
				if (Input.GetMouseButtonUp (0)) {
					eliminatorTapAS.Play ();
				}
			}
		}
		if (!_isSunrising && Input.GetKeyDown (KeyCode.S) && !bossLevel && InitGame.DEBUG) {
			_Sunrise ();
		}
		// Each frame moves alpha toward 0 by the fraction deltaTime * 3 / backLightTime, which
		// decays roughly as e^(-3t / backLightTime). With backLightTime = 1, about 5% of the alpha
		// remains after one second.
		if (_isSunrising) {
			Color c = _backNightRenderer.color;
			c.a = Mathf.Lerp (c.a, 0.0f, Time.deltaTime * 3 / backLightTime);
			_backNightRenderer.color = c;
			
			Color cSky = _skyNightRenderer.color;
			cSky.a = Mathf.Lerp (cSky.a, 0.0f, Time.deltaTime * 3 / backLightTime);
			_skyNightRenderer.color = cSky;
			
		}
		// Once skipping is allowed and before the win panel exists, a finished touch or a
		// mouse-button release skips the win sequence.
		if (_canSkipWinProcess && !_winPanel && !bossLevel) {
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				if (Input.touches.Length > 0 && Input.touches [0].phase == TouchPhase.Ended) {
					_SkipWinProcess ();
				}
			} else {
				if (Input.GetMouseButtonUp (0)) {
					_SkipWinProcess ();
				}
			}
		}
	}
	/// <summary>
	/// The back key maps to KeyCode.Escape. It opens the pause menu only during play, after the
	/// load delay, while no menu is open and while the pause button is enabled.
	/// </summary>
	private void LateUpdate () {
		if (Input.GetKeyDown (KeyCode.Escape) && canUseBackButtonAfterLoading && _pauseMenu == null && _canResetByBackButton) {
			if (GameManager.Instance.gameState == GameState.LEVEL || GameManager.Instance.gameState == GameState.BOSS_LEVEL) {
				if (_levelUIController.pauseButton.enabled) {
					Debug.Log ("back android button pressed");
					if (bossLevel && !_timerBeforeBossFinished) {
						return;
					}
					InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
					
					_OpenPauseMenu (null);
				}
			}
		}

		//DEBUG STEP:============
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			if (stepping) {
				stepping = false;
				Time.timeScale = 0;	
			}
			if (Input.GetKeyDown (KeyCode.J)) {
				Time.timeScale = Time.timeScale == 0 ? 1 : 0;
			}
			if (Input.GetKeyDown (KeyCode.K)) {
				if (Time.timeScale == 0 && !stepping) {
					stepping = true;
					Time.timeScale = 1;		
				}
			}
		}
		//===========
	}
	private bool stepping;
	/// <summary>
	/// Cancels every pending step of the win sequence and both sun and moon tweens, fades all three
	/// sound sources, and shows the win panel at once.
	/// </summary>
	private void _SkipWinProcess () {
		_isSunrising = false;
		_canSkipWinProcess = false;
		_winProcessWasSkipped = true;
		CancelInvoke ("_ShowWinPanel");
		CancelInvoke ("_BacksDay");
		CancelInvoke ("_Sunrise");
		iTween.Stop (_theSun.gameObject);
		iTween.Stop (_theMoon.gameObject);
		InitGame.Instance.musicAS.Stop ();
		StopAmbientAs ();
		StopFireAs ();
		StopLevelAs ();
		_ShowWinPanel ();
		Analytics.CustomEvent("Skip Sunrise");
	}
	public bool GetWinProcessWasSkipped () {
		return _winProcessWasSkipped;
	}
	
	/// <summary>
	/// Adds a component of the original's runtime type to destination and copies its public fields
	/// by reflection. Properties and non-public fields are not copied.
	/// </summary>
	public static T CopyComponent<T> (T original, GameObject destination) where T : Component {
		System.Type type = original.GetType ();
		Component copy = destination.AddComponent (type);
		FieldInfo[] fields = type.GetFields ();
		foreach (FieldInfo field in fields) {
			field.SetValue (copy, field.GetValue (original));
		}
		return copy as T;
	}
	
	/// <summary>
	/// Clears the static pointer, unpauses through InitGame if it still exists, and removes each
	/// callback that Start added, so NotificationCenter no longer calls into a destroyed component.
	/// </summary>
	void OnDestroy () {
		levelController = null;
		if (InitGame.Instance) {
			InitGame.Instance.GamePause (false, true);
			InitGame.Instance.SetAudioState (true);
		}
		NotificationCenter.getI.removeCallback ("LEVEL_PAUSE_NOTIFY", _OpenPauseMenu);
		NotificationCenter.getI.removeCallback ("LEVEL_RESUME_NOTIFY", _ClosePauseMenu);
		NotificationCenter.getI.removeCallback ("OPEN_SHOP_NOTIFY", _OpenShopPanel);
		NotificationCenter.getI.removeCallback ("CLOSE_SHOP_NOTIFY", _CloseShopPanel);
		NotificationCenter.getI.removeCallback ("SHOOT_CANNON_NOTIFY", _ShootCannonHandler);
		NotificationCenter.getI.removeCallback ("MONSTER_DEAD_NOTIFY", _DeadMonster);
		NotificationCenter.getI.removeCallback ("BACK_TO_LEVEL_SELECTOR_FROM_LEVEL", _BackToLevelSelectorHandler);
		NotificationCenter.getI.removeCallback ("EXPLOSION_NOTIFY", _ExplosionOfBomb);
		NotificationCenter.getI.removeCallback ("NEXT_LEVEL_NOTIFY", _NextLevelHandler);
		NotificationCenter.getI.removeCallback ("UPDATE_ONE_PIECE_OF_LIVE_NOTIFY", UpdateLifeOfBoss);
		
	}
}
