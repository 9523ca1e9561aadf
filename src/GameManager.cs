/*
 * Acts as the game's lazily built singleton: it starts platform services, then runs the rest of
 * play through PlayerPrefs. The first Instance access runs InitGameManager, which activates Google
 * Play Games and calls ContinueLoadGameManager to restore saves, register NotificationCenter
 * handlers for navigation and purchases, sign in and preload ads. Bomb timers, rewarded video and
 * bomb packs credit per-device counters in deviceDataSaves, which HandleCloudBombsSync sums into
 * one balance before any cloud push. Cloud saves go open, read and merge in InitGame, and
 * SendToCloudBack then writes into the metadata kept from the open. Showing an ad freezes time and
 * game state until _CloseAd restores both.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GoogleMobileAds.Api;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.Native;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using System.Text;
using System.Xml;

public class GameManager {
	public static string animationsFile = "RolyPolyAnim";
	/// <summary>
	/// Set to true on the first Instance access, just before the manager is constructed.
	/// </summary>
	public static bool inited;
	public bool bossLevelWasReseted;
	public bool isLowDevice;
	public Color bloodColor = Constants.NO_BLOOD_COLOR;
	#region singleton
	private static GameManager instance;
	public bool shouldShowBootAd = true;
	
	public int totalRoomsCount;

	/// <summary>
	/// Kill counter for the level being played; LevelPassed adds it to TOTAL_MONSTERS_KILLED_KEY
	/// and resets it to 0.
	/// </summary>
	public int totalMonstersKilled;
	/// <summary>
	/// StartNextEliminatorLevel treats 0 as 60 levels.
	/// </summary>
	public int totalEliminstorLevels;
	public Hashtable scullDataCannon;
	public Hashtable scullDataEliminator;
	public bool shopMessageWasShowed;

	public bool needToShowAboutBombsWasAdded;
	/// <summary>
	/// Number of bombs granted by CheckIfNeedToAddBombsAfterRestartGame, set together with
	/// needToShowAboutBombsWasAdded; that flag is cleared on the way back to the main menu.
	/// </summary>
	public int bombWasAdded;
	/// <summary>
	/// Set by LevelPassed when the stored star state for the level goes up.
	/// </summary>
	public bool resultWasImproved;
	
	private GameManager() {
	}

	public static GameManager Instance {
		get {
			if (instance == null) {
				inited = true;
				// instance is assigned before InitGameManager runs because the init chain reads
				// Instance and instance again (Instance.CheckIfNeedToAddBombsAfterRestartGame,
				// instance.InitProgress, HandleCloudBombsSync). With the field still null, the
				// getter would re-enter itself and the instance reads would throw.
				instance = new GameManager();
				instance.InitGameManager();
				Utils.getNumOfThis();
			}
			
			return instance;
		}
	}
	#endregion
	
	public GameState gameState;
	public ArrayList infoPageData = new ArrayList();
	/// <summary>
	/// Holds gameState while an ad is up; _CloseAd copies it back.
	/// </summary>
	private GameState gameStateTemp;

	private InterstitialAd interstitialAd;
	private InterstitialAd videoAd;
	private RewardBasedVideoAd rewardedAd;
	public bool iCloudAvailable;

	private PlayGamesClientConfiguration GPConfig;
	public bool nativeCloudAvailabilityFlag;
	
	private AdRequest _adRequestInterstitial;
	private AdRequest _adRequestVideo;
	private AdRequest _adRequestRewarded;
	
	private string _interstitialAdID;
	private string _videoAdID;
	private string _rewardVideoAdID;

	/// <summary>
	/// Settings and counters that go with cloud saves, serialized into ICLOUD_SAVES_KEY.
	/// HandleCloudBombsSync sums the entries whose keys contain prihod_ or rashod_.
	/// </summary>
	public Dictionary<string,int> deviceDataSaves;//for icloud save
	
	#region For save data
	/// <summary>
	/// Blocks a second SyncCloudAndroid while an open request is pending; cleared in
	/// OnSavedGameOpened or when the client is unsupported.
	/// </summary>
	private bool isSyncing;
	/// <summary>
	/// Metadata from the last successful open. SendToCloudBack commits into it, so a push needs an
	/// earlier successful OnSavedGameOpened in the same run.
	/// </summary>
	private ISavedGameMetadata gameTemp;
	#endregion

	private Action _tempActionAfterAd;
	private bool interFlag;
	private bool videoFlag;
	private bool rewardedFlag;

	/// <summary>
	/// Inits the game manager.
	/// </summary>
	public void InitGameManager() {
		// Saved games must be enabled in the configuration for
		// PlayGamesPlatform.Instance.SavedGame to work in the cloud methods below.
		GPConfig = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		
		// The configuration has to be set before Activate makes Play Games the Social platform.
		PlayGamesPlatform.InitializeInstance(GPConfig);
		
		PlayGamesPlatform.Activate();
		
		Debug.Log("Screen width: " + Screen.width + ", height: " + Screen.height);

		// With no InitGame object present, scene 0 is loaded and then the scene that was active is
		// requested again.
		if (InitGame.Instance == null) {
			string _sceneName = SceneManager.GetActiveScene().name;

			SceneManager.LoadScene(0);
			SceneManager.LoadScene(_sceneName);
		}

		ContinueLoadGameManager();
	}

	/// <summary>
	/// Continues the load game manager.
	/// </summary>
	public void ContinueLoadGameManager() {
		Debug.Log("max texture size: " + SystemInfo.maxTextureSize);

		Debug.Log("Quality before change " + QualitySettings.GetQualityLevel());

		Application.targetFrameRate = 60;

		Utils.LoadLocalizationData();
		Debug.Log("Language: " + Application.systemLanguage);

		// Runs before anything else that reads prefs. On a fresh install it writes the defaults,
		// including LAST_TIME_BOMBS_KEY, and on every path it loads deviceDataSaves, which
		// HandleCloudBombsSync needs.
		_InitSaves();

		InitGame.RegisterLocalNotifications();
		// Pending local notifications are cleared at start-up; SetNotifycationForBombs schedules a
		// new reminder when one is needed.
		InitGame.CancelAllLocalNotify();

		// The offline bomb refill is skipped when no refill time was ever stored or when unlimited
		// bombs were bought (HAS_ERROR_BUG_KEY, set to 1 by _UnlimitedBombsBouthsHandler).
		if (PlayerPrefs.HasKey("LAST_TIME_BOMBS_KEY") && PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") != 1) {
			Instance.CheckIfNeedToAddBombsAfterRestartGame();
		}

		InitGame.ValidateBlood();

		Debug.Log("Memory size: " + SystemInfo.systemMemorySize);
		Debug.Log("total memory before load load big resources: " + GC.GetTotalMemory(true));

		// Devices limited to textures of 2048 or less, or with both screen sides under 960, skip
		// the HD atlas.
		if (SystemInfo.maxTextureSize <= 2048 || (Screen.width < Constants.LOW_DEVICE_FRONTIER && Screen.height < Constants.LOW_DEVICE_FRONTIER)) {
			Instance.isLowDevice = true;
		} else {
			Instance.isLowDevice = false;
			AnimationsStorage.InitSpritesArray("atlasHD");
		}

		Debug.Log("total memory after load load big resources: " + GC.GetTotalMemory(true));

		_PrepareInfoPage();
		// Navigation and purchase events arrive as named notifications, and these handlers route
		// them into the scene-loading and bomb code below.
		NotificationCenter.getI.addCallback("PLAY_GAME_NOTIFY", _PlayGameHandler);
		NotificationCenter.getI.addCallback("BACK_TO_MAIN_MENU_NOTIFY", _BackToTheMainMenuFromRoomSelector);
		NotificationCenter.getI.addCallback("BACK_TO_ROOM_SELECTOR_NOTIFY", _BackToRoomSelectorFromLevelSelector);
		NotificationCenter.getI.addCallback("ROOM_OPENED_NOTIFY", _RoomOpened);
		NotificationCenter.getI.addCallback("START_LEVEL_NOTIFY", _StartLevel);
		NotificationCenter.getI.addCallback("BACK_TO_LEVEL_SELECTOR_NOTIFY", _BackToLevelSelectorFromLevel);
		
		NotificationCenter.getI.addCallback("SMALL_PACK_BOUGHT_NOTIFY", _SmallPackBouthsHandler);
		NotificationCenter.getI.addCallback("BIG_PACK_BOUGHT_NOTIFY", _BigPackBouthsHandler);
		NotificationCenter.getI.addCallback("UNLIMITED_BOMBS_BOUGHT_NOTIFY", _UnlimitedBombsBouthsHandler);
		NotificationCenter.getI.addCallback("ADS_REMOVING_BOUGHT_NOTIFY", _AdsRemovingBouthsHandler);
		
		_interstitialAdID = "ca-app-pub-0000000000000000/0000000001";
		_videoAdID = "ca-app-pub-0000000000000000/0000000002";
		_rewardVideoAdID = "ca-app-pub-0000000000000000/0000000003";

		// The rewarded ad is one shared instance, so its handlers are attached once here, while
		// interstitial handlers are attached on each show. Reward and close are separate events:
		// bombs are credited in the reward handler and the game resumes in the close handler.
		rewardedAd = RewardBasedVideoAd.Instance;
		rewardedAd.OnAdRewarded += _HandleRewardBasedVideoRewarded;
		rewardedAd.OnAdStarted += _AdOpeningHandler;
		rewardedAd.OnAdClosed += _AdClosedHandlerRewarded;

		if (PlayerPrefs.HasKey("WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY2")) {
			Debug.Log("has key WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY and this is first start of the game");
		}

		// On the first launch the attempt is recorded and sign-in starts. On later launches
		// sign-in runs only if an earlier sign-in succeeded and stored
		// SHOULD_TO_LOGIN_IN_SOCIAL_KEY = 1.
		if (!PlayerPrefs.HasKey("WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY2")) {  //первый вход
			Debug.Log("login to google play");
			PlayerPrefs.SetInt("WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY2", 1);
			Instance.AutenticateInSocial();
		} else if (PlayerPrefs.HasKey("SHOULD_TO_LOGIN_IN_SOCIAL_KEY") && PlayerPrefs.GetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY") == 1) {
			Debug.Log("login to google play (not first start of the game)");
			Instance.AutenticateInSocial();
		} else {
			Debug.Log("has key WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY and no key SHOULD_TO_LOGIN_IN_SOCIAL_KEY");
		}

		AchievementsController.Instance.CheckAchievements();
		
		// Only the interstitial and rewarded ads are requested here. The video ad is first
		// requested through _AdClosedHandlerVideo, which ShowInterstitialAd also calls when no
		// video is loaded.
		Instance.LoadInterstitialAd(AdType.INTERSTICIAL);
		Instance.LoadInterstitialAd(AdType.REWARDED);

		// Writes the login flag and any defaults set above to disk.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Shows the achievements.
	/// </summary>
	public void ShowAchievements() {
		// When signed in, the UI opens at once. Otherwise sign-in runs first, and on success the
		// login flag is stored, the cloud synced and achievements rechecked before the UI opens. A
		// failed sign-in shows nothing.
		if (Social.localUser.authenticated) {
			Social.ShowAchievementsUI();
		} else {
			Social.localUser.Authenticate((bool success) => {
				if (success) {
					//save flag that i was logged in
					PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 1);
				
					SyncOrInitGP();
					AchievementsController.Instance.CheckAchievements();

					Social.ShowAchievementsUI();
				}
			});
		}
	}

	public void SyncOrInitGP() {
		InitGame.SyncCloud();
	}

	/// <summary>
	/// A successful sign-in stores the flag that ContinueLoadGameManager reads on later launches
	/// and starts a cloud sync; a failure leaves prefs unchanged.
	/// </summary>
	public void AutenticateInSocial() {
		Social.localUser.Authenticate((bool success) => {
			if (success) {
				PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 1);
				Debug.Log("synced in gp synced " + System.DateTime.Now);
			
				SyncOrInitGP();
			}
		});
	}

	/// <summary>
	/// Clears the cloud progress.
	/// </summary>
	public void ClearCloudProgress() {
		Debug.Log("clear cloud");

		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			return;
		}

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// Opens the same rpmsave slot that SyncCloudAndroid uses; the delete happens in
		// OnSavedGameOpenedForClear. Local prefs are not touched.
		savedGameClient.OpenWithAutomaticConflictResolution("rpmsave", DataSource.ReadCacheOrNetwork, 
			ConflictResolutionStrategy.UseOriginal, OnSavedGameOpenedForClear);
	}

	public void OnSavedGameOpenedForClear(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			Debug.Log("success read file from cloud cloud for clear. CLEAR!");

			if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
				return;
			}
			
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.Delete(game);
		}
	}

	/// <summary>
	/// Syncs the cloud.
	/// For save data
	/// </summary>
	public void SyncCloudAndroid() {
		// Drops repeated calls while an open request is still pending.
		if (isSyncing) {
			return;
		}
		
		if (!Social.localUser.authenticated) {
			Debug.Log("stop sync cloud");
			return;
		}

		Debug.Log("sync cloud");

		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		// Set before the client check, so the unsupported branch has to clear it again; left at
		// true it would block every later sync.
		isSyncing = true;
		
		if (savedGameClient == null || savedGameClient.GetType() == typeof(UnsupportedSavedGamesClient)) {
			isSyncing = false;
			Debug.Log("unsupported game client");
			return;
		}

		Debug.Log("sync cloud 2");
		// UseOriginal settles any conflict automatically, so OnSavedGameOpened gets a single
		// metadata object.
		savedGameClient.OpenWithAutomaticConflictResolution("rpmsave", DataSource.ReadCacheOrNetwork, 
			ConflictResolutionStrategy.UseOriginal, OnSavedGameOpened);
		Debug.Log("sync cloud 3");
	}

	public void OnSavedGameOpened (SavedGameRequestStatus status, ISavedGameMetadata game) {
		// Cleared first, so a failed open still lets the next sync run.
		isSyncing = false;

		if (status == SavedGameRequestStatus.Success) {
			Debug.Log("success read file from cloud cloud");

			// Kept for SendToCloudBack, which commits the merged data into this same metadata.
			gameTemp = game;	//download data after

			if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
				return;
			}

			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			// The read continues in OnSavedGameDataRead.
			savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
		} else {
			Debug.Log("error reading save file from cloud");
		}
	}

	/// <summary>
	/// Raises the saved game data read event.
	/// System save game
	/// </summary>
	/// <param name="status">Status.</param>
	/// <param name="data">Data.</param>
	public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data) {
		if (status == SavedGameRequestStatus.Success) {
			Debug.Log("success reading save file from data from cloud");
			Debug.Log("data lenght " + data.Length);

			// The bytes are decoded as UTF-8, the same encoding SendToCloudBack writes, and passed
			// to InitGame to merge with local progress.
			string savedString = Encoding.UTF8.GetString(data, 0, data.Length);

			InitGame.Instance.GetCombinedWithLocalStringWithCloudString(savedString);
		} else {
			Debug.Log("error reading save file from data from cloud");
		}
	}
	
	public void SendToCloudBack(string pString) {
		Debug.Log("send to cloud");
		
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			return;
		}

		SavedGameMetadataUpdate.Builder updateBuilder = new SavedGameMetadataUpdate.Builder ();
		updateBuilder.WithUpdatedDescription ("Saved game at " + DateTime.Now);
		SavedGameMetadataUpdate update = updateBuilder.Build ();

		// Replaces the blob in gameTemp with the UTF-8 bytes of pString; gameTemp must come from
		// an earlier successful open.
		savedGameClient.CommitUpdate(gameTemp, update, Encoding.UTF8.GetBytes(pString), OnSavedGameWritten);
	}

	public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			Debug.Log("success writing save file");
		} else {
			Debug.Log("error writing save file");
		}
	}

	public bool IsRewardedVideoLoaded() {
		// Stays false until ContinueLoadGameManager has fetched the shared rewarded instance.
		return rewardedAd != null && rewardedAd.IsLoaded();
	}

	/// <summary>
	/// Destroys the ads.
	/// </summary>
	public void Destroyads() {
		// The shared rewarded ad is left alone here.
		if (interstitialAd != null) {
			interstitialAd.Destroy();
		}

		if (videoAd != null) {
			videoAd.Destroy();
		}
	}

	/// <summary>
	/// Requests a fresh ad of the given type unless one is already loaded; a stale interstitial or
	/// video object is destroyed and replaced. Buying ad removal stops interstitial and video
	/// requests, and buying unlimited bombs stops rewarded requests unless InitGame.DEBUG is set.
	/// </summary>
	public void LoadInterstitialAd(AdType __adType) {
		//interstisial
		if (__adType == AdType.INTERSTICIAL && PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") != 1) {
			if (interstitialAd == null || !interstitialAd.IsLoaded()) {
				if (interstitialAd != null) {
					interstitialAd.Destroy();
				}
				
				interstitialAd = new InterstitialAd(_interstitialAdID);
				_adRequestInterstitial = new AdRequest.Builder().Build();
				interstitialAd.LoadAd(_adRequestInterstitial);
			}
		}

		//boot video
		if (__adType == AdType.VIDEO && PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") != 1 && SystemInfo.systemMemorySize >= 512) {
			// Video ads are also skipped on devices that report under 512 MB of system memory,
			// since systemMemorySize is in megabytes.
			if (videoAd == null || !videoAd.IsLoaded()) {
				if (videoAd != null) {
					videoAd.Destroy();
				}

				videoAd = new InterstitialAd(_videoAdID);
				_adRequestVideo = new AdRequest.Builder().Build();
				videoAd.LoadAd(_adRequestVideo);
			}
		}

		//rewarded
		if (__adType == AdType.REWARDED && (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") != 1 || InitGame.DEBUG)) {
			// The shared rewarded object is reused and gets only a new request.
			if (!rewardedAd.IsLoaded()) {
				_adRequestRewarded = new AdRequest.Builder().Build();
				rewardedAd.LoadAd(_adRequestRewarded, _rewardVideoAdID);
			}
		}
	}

	/// <summary>
	/// Every path, including the early exits, ends in _CloseAd, which restores time scale, audio
	/// and gameState and runs pAction once. When no ad is loaded, the matching closed handler is
	/// called directly, so the caller's action still runs and a new load is requested.
	/// </summary>
	public void ShowInterstitialAd(AdType __adType, Action pAction = null) {
		_adClosed = false;
		actionAfterAd = pAction;

		// Captured before switching to AD_SHOWING so that _CloseAd can restore it.
		gameStateTemp = gameState;
		
		InitGame.Instance.dontStartMusicWhenValidation = true;
		gameState = GameState.AD_SHOWING;
		
		InitGame.Instance.PauseAudio();
		
		// Gameplay stays frozen until _CloseAd sets timeScale back to 1.
		Time.timeScale = 0;
		
		// Outside iOS and Android no ad is shown and the pause is undone at once.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
			_CloseAd();
			
			return;
		}

		// After ad removal was bought, interstitial and video requests close straight away;
		// rewarded ads still show.
		if ((__adType == AdType.INTERSTICIAL || __adType == AdType.VIDEO) && PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") == 1) {
			_CloseAd();

			return;
		}

		// Rewarded ads are refused after the unlimited-bombs purchase unless InitGame.DEBUG is
		// set.
		if ((__adType == AdType.REWARDED && PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1) && !InitGame.DEBUG) {
			_CloseAd();
			
			return;
		}
		
		if (__adType == AdType.VIDEO && SystemInfo.systemMemorySize < 512) {
			_CloseAd();

			return;
		}

		//interstisial
		if (__adType == AdType.INTERSTICIAL) {
			if (interstitialAd != null && interstitialAd.IsLoaded()) {
				Debug.Log("show interstitial type: " + interstitialAd.GetType());

				// Handlers attach to the current ad object, which LoadInterstitialAd replaces once
				// an ad is no longer loaded.
				interstitialAd.OnAdOpening += _AdOpeningHandler;
				interstitialAd.OnAdClosed += _AdClosedHandlerInterstitial;

				interstitialAd.Show();
			} else {
				_AdClosedHandlerInterstitial(null, null);
			}
		}

		//boot video
		if (__adType == AdType.VIDEO) {
			if (videoAd != null && videoAd.IsLoaded()) {
				Debug.Log("show video type: " + videoAd.GetType());

				videoAd.OnAdOpening += _AdOpeningHandler;
				videoAd.OnAdClosed += _AdClosedHandlerVideo;
				
				videoAd.Show();
			} else {
				_AdClosedHandlerVideo(null, null);
			}
		}

		//rewarded
		if (__adType == AdType.REWARDED) {
			if (rewardedAd.IsLoaded()) {
				Debug.Log("show reward video type: " + rewardedAd.GetType());
				rewardedAd.Show();
			} else {
				_AdClosedHandlerRewarded(null, null);
			}
		}
	}
	
	private void _AdOpeningHandler(object sender, EventArgs args) {
		Debug.Log("ad opening!");
	}
	
	/// <summary>
	/// Each closed handler resumes the game and queues the next ad of the same type.
	/// </summary>
	private void _AdClosedHandlerInterstitial(object sender, EventArgs args) {
		_CloseAd();
		LoadInterstitialAd(AdType.INTERSTICIAL);
	}
	
	private void _AdClosedHandlerVideo(object sender, EventArgs args) {
		_CloseAd();
		LoadInterstitialAd(AdType.VIDEO);
	}

	private void _AdClosedHandlerRewarded(object sender, EventArgs args) {
		Debug.Log("player closed rewarded video");
		
		_CloseAd();
		LoadInterstitialAd(AdType.REWARDED);
	}

	private bool _adClosed;
	private Action actionAfterAd;

	/// <summary>
	/// Runs once per show: ShowInterstitialAd clears _adClosed and the first close sets it, so a
	/// second close for the same show is ignored.
	/// </summary>
	private void _CloseAd() {
		if (_adClosed) {
			return;
		}

		_adClosed = true;
		Debug.Log("ad closed!");
		
		Time.timeScale = 1f;

		// The action runs after timeScale is back to 1 but while gameState is still AD_SHOWING,
		// and it is cleared after one call.
		if (actionAfterAd != null) {
			actionAfterAd();
			actionAfterAd = null;
		}

		InitGame.Instance.SetMusicAndSoundFromSettingsWithDelay(0.1f);
		// Restores the state captured in ShowInterstitialAd.
		gameState = gameStateTemp;
		InitGame.Instance.dontStartMusicWhenValidation = false;
	}

	/// <summary>
	/// Handles the cloud bombs sync.
	/// бомбы считаются на устройстве + облако
	/// </summary>
	/// <param name="sync">If set to <c>true</c> sync.</param>
	public void HandleCloudBombsSync(bool sync = true) {
		//init lost device
		if (!PlayerPrefs.HasKey("prihod_lostDevice")) {
			// Seeds a fixed device entry of 150 received and 0 spent. The check is on PlayerPrefs
			// rather than the dictionary, so the seed is written again after prefs are wiped.
			PlayerPrefs.SetInt("prihod_lostDevice", 150);
			PlayerPrefs.SetInt("rashod_lostDevice", 0);

			instance.deviceDataSaves["prihod_lostDevice"] = 150;
			instance.deviceDataSaves["rashod_lostDevice"] = 0;

			Debug.Log("init prihod of lost device ");
		}
		
		//если есть в базе
		if (PlayerPrefs.HasKey("prihod_" + Utils.getNumOfThis())) {
			//обновить приход и расход
			PlayerPrefs.SetInt("prihod_" + Utils.getNumOfThis(), PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY"));
			// This device's entries mirror its running totals: ERR_ERR_99112_SYS_KEY, which
			// timers, rewards and packs increase, and TOTAL_BOMBS_SPENT_KEY.
			PlayerPrefs.SetInt("rashod_" + Utils.getNumOfThis(), PlayerPrefs.GetInt("TOTAL_BOMBS_SPENT_KEY"));
		
			instance.deviceDataSaves["prihod_" + Utils.getNumOfThis()] = PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY");
			instance.deviceDataSaves["rashod_" + Utils.getNumOfThis()] = PlayerPrefs.GetInt("TOTAL_BOMBS_SPENT_KEY");
		} else {
		//если нет в базе
			//создать
			PlayerPrefs.SetInt("prihod_" + Utils.getNumOfThis(), 0);
			// A device seen for the first time starts at zero even when its running totals are
			// higher; those totals are copied on the next call.
			PlayerPrefs.SetInt("rashod_" + Utils.getNumOfThis(), 0);
			
			instance.deviceDataSaves["prihod_" + Utils.getNumOfThis()] = 0;
			instance.deviceDataSaves["rashod_" + Utils.getNumOfThis()] = 0;
		}
		
		//обновление бомб
		int totalIncome = 0;
		int totalOutcome = 0;
		
		// Sums every entry whose key contains prihod_ as income and every one containing rashod_
		// as outcome, across the seeded entry, this device and any other device entries in the
		// dictionary. Example: seeded 150/0, this device 100/30 and another 50/20 give 300 - 50 =
		// 250.
		foreach (KeyValuePair<string, int> pair in instance.deviceDataSaves) {
			if (pair.Key.Contains("prihod_")) {
				totalIncome = totalIncome + pair.Value;
			} else if (pair.Key.Contains("rashod_")) {
				totalOutcome = totalOutcome + pair.Value;
			}
		}
		
		int r = totalIncome - totalOutcome;
		
		// A negative balance is stored as 0.
		if (r < 0) {
			r = 0;
		}
		
		// The bomb timers read this derived balance as the current bomb count.
		PlayerPrefs.SetInt("SYSTEM_ORAND_ARRAY_KEY", r);		
		
		// Serialized back to prefs before the optional sync; callers pass false when they only
		// need the balance recomputed.
		PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(deviceDataSaves));
		if (sync) {
			InitGame.SyncCloud();
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Handles the rewarded video rewarded.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="args">Arguments.</param>
	public void _HandleRewardBasedVideoRewarded(object sender, Reward args) {
		// Blocks the rewarded offer for now (CheckTimeForRewardedVideo unblocks it six hours after
		// the stored time), credits 50 bombs and rebalances with a cloud sync.
		Debug.Log("player watched video!!!");

		//all in one
		PlayerPrefs.SetInt("CAN_WATCH_REWARDED_VIDEO_KEY", 0);
		PlayerPrefs.SetString("LAST_TIME_REWARDED_VIDEO_KEY", DateTime.Now.ToBinary().ToString());
		
		PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY") + 50);
		PlayerPrefs.SetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY", 0);
		
		Instance.HandleCloudBombsSync();
	}

	/// <summary>
	/// Credits 100 to this device's running total, then rebalances and syncs. The sale sound plays
	/// only while the shop panel exists.
	/// </summary>
	private void _SmallPackBouthsHandler(object sender) {
		PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY") + 100);
		PlayerPrefs.SetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY", 0);

		Instance.HandleCloudBombsSync();

		if (ShopPanelController.Instance != null) {
			InitGame.Instance.PlayUISound(UISoundType.SuccessfulSale);
		}
	}
	
	/// <summary>
	/// Works like the small pack, crediting 300.
	/// </summary>
	private void _BigPackBouthsHandler(object sender) {
		PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY") + 300);
		PlayerPrefs.SetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY", 0);

		Instance.HandleCloudBombsSync();

		if (ShopPanelController.Instance != null) {
			InitGame.Instance.PlayUISound(UISoundType.SuccessfulSale);
		}
	}

	/// <summary>
	/// Handles the unlimited bombs bouths.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void _UnlimitedBombsBouthsHandler(object sender) {
		// No bombs are credited. The flag stops the refill timer checks and reminders, and
		// rewarded ads outside DEBUG.
		PlayerPrefs.SetInt("HAS_ERROR_BUG_KEY", 1);
		PlayerPrefs.SetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY", 0);
		
		PlayerPrefs.Save();

		InitGame.SyncCloud();

		if (ShopPanelController.Instance != null) {
			InitGame.Instance.PlayUISound(UISoundType.SuccessfulSale);
		}
	}

	/// <summary>
	/// Handles the ads removing bouths.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void _AdsRemovingBouthsHandler(object sender) {
		// The flag stops interstitial and video loads and shows; rewarded ads are not affected.
		PlayerPrefs.SetInt("HAS_ERROR_REMOVING_KEY", 1);
		PlayerPrefs.SetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY", 0);
		
		PlayerPrefs.Save();

		InitGame.SyncCloud();

		if (ShopPanelController.Instance != null) {
			InitGame.Instance.PlayUISound(UISoundType.SuccessfulSale);
		}
	}

	#region Info Page
	/// <summary>
	/// Builds infoPageData from Resources/infoText. Each text element needs a text attribute, used
	/// as a localization key, and a type attribute; without either, Attributes[...] returns null
	/// and reading .Value throws.
	/// </summary>
	private void _PrepareInfoPage() {
		TextAsset _textAsset = (TextAsset) Resources.Load("infoText", typeof(TextAsset));

		XmlDocument _infoXMLDoc = new XmlDocument();
		_infoXMLDoc.LoadXml(_textAsset.text);

		XmlNodeList _textsList = _infoXMLDoc.GetElementsByTagName("text");

		foreach (XmlNode _textNode in _textsList) {
			string _text = _textNode.Attributes["text"].Value;
			LocalizationItem _localizationItem = Utils.GetLocalizedString(_text);

			_text = _localizationItem.text;

			string _type = _textNode.Attributes["type"].Value;

			// A version entry becomes plain text showing Application.version.
			if (_type.Equals("version")) {
				_type = "text";
				_text = "v. " + Application.version;
			}

			infoPageData.Add(new InfoData(_type, _text, _localizationItem.arial));
		}
	}
	#endregion
	///////////////////////////Bombs
	public void CheckTimeForBombs() {
		int curBombs = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");

		// At 50 or above the timer is stopped and nothing is added.
		if (curBombs >= 50) {
			if (PlayerPrefs.GetInt("TIMER_TO_GIVE_BOMBS_STARTED") == 1) {
				PlayerPrefs.SetInt("TIMER_TO_GIVE_BOMBS_STARTED", 0);
			}

			return;
		} else {
			// Starts the timer by stamping the current time, but only when it is not already
			// running.
			if (PlayerPrefs.GetInt("TIMER_TO_GIVE_BOMBS_STARTED") != 1) {
				PlayerPrefs.SetString("LAST_TIME_BOMBS_KEY", System.DateTime.Now.ToBinary().ToString());
				PlayerPrefs.SetInt("TIMER_TO_GIVE_BOMBS_STARTED", 1);
			}
		}

		// Counts whole 90-second steps since the stamp, yet adds at most one bomb: 200 s gives r =
		// 2 and still +1.
		int r = GetSecondsSinceLastStoreTimeForBombs()/90;

		if (r >= 1) {//добавить бомб
			PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY") + 1);
			PlayerPrefs.SetString("LAST_TIME_BOMBS_KEY", System.DateTime.Now.ToBinary().ToString());
			
			// With the flag cleared, the next call under 50 stamps again and starts a new
			// 90-second wait.
			PlayerPrefs.SetInt("TIMER_TO_GIVE_BOMBS_STARTED", 0);
			#region Sync
			// SYSTEM_ORAND_ARRAY_KEY only changes through this recompute, so the check at the top
			// sees the new bomb only after it.
			Instance.HandleCloudBombsSync();
			#endregion
		}
	}

	/// <summary>
	/// Gets the seconds since last store time for bombs.
	/// </summary>
	/// <returns>The seconds since last store time for bombs.</returns>
	public int GetSecondsSinceLastStoreTimeForBombs() {
		DateTime _dateTimeNow = System.DateTime.Now;
		// The key must hold a number written by DateTime.ToBinary, as InitProgress writes;
		// Convert.ToInt64 throws on a string that is not a number.
		long longDateAndTime = System.Convert.ToInt64(PlayerPrefs.GetString("LAST_TIME_BOMBS_KEY"));
		DateTime _dateStored = DateTime.FromBinary(longDateAndTime);
		
		TimeSpan _timeSpan = _dateTimeNow.Subtract(_dateStored);

		// TotalSeconds is truncated toward zero, and a clock set back gives a negative result.
		return (int)(_dateTimeNow.Subtract(_dateStored)).TotalSeconds;
	}

	/// <summary>
	/// Checks if need to add bombs after restart game.
	/// </summary>
	public void CheckIfNeedToAddBombsAfterRestartGame() {
		#region Sync
		// Recomputes the balance without a cloud push so the check below sees current counters.
		HandleCloudBombsSync(false);
		#endregion

		int curBombs = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");

		// Nothing is added when the balance is full or unlimited bombs were bought.
		if (curBombs >= 50 || PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1) {
			return;
		}
		
		int lastSecovdsPassed = GetSecondsSinceLastStoreTimeForBombs();
		// Example: a balance of 45 and 700 s elapsed give 7 steps, clamped to 50 - 45 = 5. A
		// negative elapsed time clamps to 0.
		int ticksPassed = lastSecovdsPassed/90;

		int _needToAdd = ticksPassed;

		_needToAdd = Mathf.Clamp(_needToAdd, 0, 50 - curBombs);
		
		curBombs = curBombs + _needToAdd;
		bombWasAdded = _needToAdd;

		if (_needToAdd > 0) {
			needToShowAboutBombsWasAdded = true;

			PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY") + _needToAdd);
			// Stamping the current time drops the unused time: both the partial step and any steps
			// beyond the cap.
			PlayerPrefs.SetString("LAST_TIME_BOMBS_KEY", System.DateTime.Now.ToBinary().ToString());
			
			#region Sync
			HandleCloudBombsSync();
			#endregion
		}
	}

	/// <summary>
	/// Sets the notifycation for bombs.
	/// </summary>
	public void SetNotifycationForBombs() {
		// No reminder is set when unlimited bombs were bought.
		if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1) {
			return;
		}
		
		#region Sync
		// Recomputes the balance without a cloud push.
		Instance.HandleCloudBombsSync(false);
		#endregion

		int curBombs = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");

		if (curBombs >= 50) {
			return;
		}

		// The delay grows by 90 per missing bomb, the same step CheckTimeForBombs uses, with a
		// floor of 540. A balance of 47 gives 270, raised to 540; a balance of 10 gives 3600.
		int timeToNotify = (50 - curBombs) * 90;

		if (timeToNotify < 540) {
			timeToNotify = 540;
		}

		// Existing notifications are cancelled first, so this reminder replaces any earlier one.
		InitGame.CancelAllLocalNotify();
		InitGame.SetShceduledNotify(Utils.GetLocalizedString("_loc_notifyTitle").text, Utils.GetLocalizedString("_loc_notifyText").text, timeToNotify);
	}

	/// <summary>
	/// Checks the time for rewarded video.
	/// </summary>
	/// <returns><c>true</c>, if time for rewarded video was checked, <c>false</c> otherwise.</returns>
	public bool CheckTimeForRewardedVideo() {
		// 21600 s is six hours. Once that much time has passed, the flag is set and saved;
		// _HandleRewardBasedVideoRewarded is what sets it back to 0.
		int _n = GetSecondsSinceLastStoreTimeForRewardedVideo()/21600;
		
		if (_n >= 1) {
			PlayerPrefs.SetInt("CAN_WATCH_REWARDED_VIDEO_KEY", 1);	
			PlayerPrefs.Save();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Gets the seconds since last store time for rewarded video.
	/// </summary>
	/// <returns>The seconds since last store time for rewarded video.</returns>
	public int GetSecondsSinceLastStoreTimeForRewardedVideo() {
		DateTime _dateTimeNow = System.DateTime.Now;
		// Uses the same parsing rule as GetSecondsSinceLastStoreTimeForBombs, on
		// LAST_TIME_REWARDED_VIDEO_KEY.
		long _longDateAndTime = System.Convert.ToInt64(PlayerPrefs.GetString("LAST_TIME_REWARDED_VIDEO_KEY"));
		DateTime _dateStored = DateTime.FromBinary(_longDateAndTime);
		
		TimeSpan _timeSpan = _dateTimeNow.Subtract(_dateStored);
		
		return (int)(_dateTimeNow.Subtract(_dateStored)).TotalSeconds;
	}

	/// <summary>
	/// Cleanes init saves. need
	/// </summary>
	private void _InitSaves() {
		// The marker key inited201 decides on a full reset: any install without it has all prefs
		// wiped and rewritten. Changing the suffix would therefore reset every existing player.
		if (!PlayerPrefs.HasKey("inited" + 201)) {
			Debug.Log("need to clear saves");
			
			instance.InitProgress();

			PlayerPrefs.SetInt("inited" + 201, 1);
		} else {
			// Marks a repeat start, which LevelPassed turns into
			// LEVEL_PASSED_WHEN_GAME_WAS_STARTED_SECOND_TIME_KEY. On both branches deviceDataSaves
			// is then rebuilt from ICLOUD_SAVES_KEY.
			PlayerPrefs.SetInt("GAME_WAS_STARTED_SECOND_TIME_KEY", 1);
		}

		//for icloudGame
		deviceDataSaves = Utils.GetDictFromString(PlayerPrefs.GetString("ICLOUD_SAVES_KEY"));

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Wipes every pref and writes starting values: room_1 and c1-1 set to 1, sound and music on,
	/// zero bombs and counters, and fresh time stamps for the bomb and rewarded-video timers. Some
	/// values are also put in deviceDataSaves, which is serialized at the end.
	/// </summary>
	private void InitProgress() {
		Debug.Log("deleting all prefs");
		
		// DeleteAll also removes the login flags, the prihod_/rashod_ entries and the inited201
		// marker, which _InitSaves writes back after this returns.
		PlayerPrefs.DeleteAll();

		// Starts from an empty dictionary, so entries from earlier syncs are dropped.
		deviceDataSaves = Utils.GetDictFromString(String.Empty);
		PlayerPrefs.SetInt("HAS_ERROR_BUG_KEY", 0);
		PlayerPrefs.SetInt("HAS_ERROR_REMOVING_KEY", 0);
        
		PlayerPrefs.SetInt("room_1", 1);
		
		// init current room
		PlayerPrefs.SetInt("currentRoom", 1); 
		
		// init current level
		PlayerPrefs.SetInt("currentLevelKey", 1);
		PlayerPrefs.SetInt("currentLevelEliminatorKey", 1);
		
		PlayerPrefs.SetInt("c1-1", 1);

		PlayerPrefs.SetInt("RED_BLOOD_STATE_KEY", 1);
		instance.deviceDataSaves["RED_BLOOD_STATE_KEY"] = 1;

		//init settings
		PlayerPrefs.SetInt("SOUND_SETTING_KEY", 1);
		instance.deviceDataSaves["SOUND_SETTING_KEY"] = 1;

		PlayerPrefs.SetInt("MUSIC_SETTING_KEY", 1);
		instance.deviceDataSaves["MUSIC_SETTING_KEY"] = 1;

		//reward video part
		PlayerPrefs.SetInt("CAN_WATCH_REWARDED_VIDEO_KEY", 1);
		PlayerPrefs.SetInt("SYSTEM_ORAND_ARRAY_KEY", 0);
		PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", 0);

		//for bombs to show notify
		PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 0);
		PlayerPrefs.SetString("LAST_TIME_BOMBS_KEY", System.DateTime.Now.ToBinary().ToString());
		PlayerPrefs.SetString("LAST_TIME_REWARDED_VIDEO_KEY", System.DateTime.Now.ToBinary().ToString());
		PlayerPrefs.SetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY", 1);
		PlayerPrefs.SetInt("TOTAL_MONSTERS_KILLED_KEY", 0);
		PlayerPrefs.SetInt("COLLECTED_ELIMINATOR_BOMBS_KEY", 0);
		PlayerPrefs.SetInt("TIMER_TO_GIVE_BOMBS_STARTED", 0);
		// Cleared here and overwritten at the end with the serialized dictionary.
		PlayerPrefs.SetString("ICLOUD_SAVES_KEY", String.Empty);

		PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", -1);
		
		PlayerPrefs.SetInt("SPECIAL_ICLOUD_KEY", 0);
		
		//show error
		PlayerPrefs.SetInt("207_ERROR_WAS_SHOWED_KEY", 0);
		instance.deviceDataSaves["207_ERROR_WAS_SHOWED_KEY"] = 0;
		
		PlayerPrefs.SetInt("207_ERROR_WAS_SHOWED_LOCAL_KEY", 0);
		
		PlayerPrefs.SetInt("SHOULD_SHOW_RATING_KEY", 0);
		
		PlayerPrefs.SetInt("ERROR_404_KEY", 0);
		instance.deviceDataSaves["ERROR_404_KEY"] = 0;
		PlayerPrefs.SetInt("ERROR_404_LOCAL_KEY", 0);
		PlayerPrefs.SetInt("ADS_FLAG_1_KEY", 0);
		PlayerPrefs.SetInt("ADS_FLAG_2_KEY", 0);

		//save for iCLoud
		PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(deviceDataSaves));
	}

	/// <summary>
	/// Clears the progress.
	/// </summary>
	public void ClearProgress() {
		// clear all room
		PlayerPrefs.DeleteAll();
		
		// init progress
		_InitSaves();
	}

	private void _PlayGameHandler(object sender) {
		_OpenRoomSelectorFromMainMenu();
	}

	private void _OpenRoomSelectorFromMainMenu() {
		// These static flags outlive the scene load, so they are set before it starts.
		RoomSelectorController.openingRoomSelectorFromMenu = true;
		RoomSelectorController.needShiftToNextRoom = false;

		InitGame.Instance.FadeInFadeOutAndLoadScene("_roomSelector");
	}

	private void _BackToTheMainMenuFromRoomSelector(object sender) {
		// Clears the refill notice flag set by CheckIfNeedToAddBombsAfterRestartGame.
		needToShowAboutBombsWasAdded = false;
		
		InitGame.Instance.FadeInFadeOutAndLoadScene("_mainMenu");
	}

	private void _BackToRoomSelectorFromLevelSelector(object sender) {
		RoomSelectorController.needShiftToNextRoom = false;
		RoomSelectorController.openingRoomSelectorFromMenu = false;

		InitGame.Instance.FadeInFadeOutAndLoadScene("_roomSelector");
	}

	private void _RoomOpened(object sender) {
		// InitGame's bool conversion is false when it is missing or destroyed; the scene then
		// loads at once without a fade.
		if (InitGame.Instance) {
			InitGame.Instance.InvokeCall(_LoadLevelSelector, 0.1f);
		} else {	//because method can be invoke only from enabled objects
			SceneManager.LoadScene("_levelSelector");
		}
	}
	
	private void _LoadLevelSelector() {
		InitGame.Instance.FadeInFadeOutAndLoadScene("_levelSelector");
	}

	private void _BackToLevelSelectorFromLevel(object sender) {
		InitGame.Instance.FadeInFadeOutAndLoadScene("_levelSelector");
	}

	private void _StartLevel(object sender) {
		Debug.Log("Start level");

		// The current music is stopped and its clip dropped before the level scene loads.
		InitGame.Instance.musicAS.Stop();
		InitGame.Instance.musicAS.clip = null;
		
		// Scene names are room-level, so room 2, level 5 gives 2-5. LevelPassed uses the same
		// string with a c prefix as the progress key.
		string _levelName = PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey");

        // The target scene is also given to InterstitialAdsController before the fade starts.
        InterstitialAdsController.sceneToLoadAfter = _levelName;
        InitGame.Instance.FadeInFadeOutAndLoadScene(_levelName, ActionAfterOpenLevel);
	}

	public void StartEliminatorLevel() {
		Debug.Log("Start eliminator level");

		InitGame.Instance.musicAS.Stop();
		InitGame.Instance.musicAS.clip = null;
		
		// Eliminator scenes use a capital E (E3), while LevelPassed stores their progress under
		// lower-case e keys (e3).
		string _levelName = "E" + PlayerPrefs.GetInt("currentLevelEliminatorKey");

		InterstitialAdsController.sceneToLoadAfter = _levelName;
		InitGame.Instance.FadeInFadeOutAndLoadScene(_levelName);
	}

	/// <summary>
	/// Starts the level stored in prefs without stopping the music; StartNextLevel calls it.
	/// </summary>
	public void _StartCurrentLevel() {
		string _levelName = PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey");

        InterstitialAdsController.sceneToLoadAfter = _levelName;
		InitGame.Instance.FadeInFadeOutAndLoadScene(_levelName, ActionAfterOpenLevel);
	}

	public void _StartCurrentEliminatorLevel() {
		string _levelName = "E" + PlayerPrefs.GetInt("currentLevelEliminatorKey");

		InterstitialAdsController.sceneToLoadAfter = _levelName;
		InitGame.Instance.FadeInFadeOutAndLoadScene(_levelName);
	}

	/// <summary>
	/// Runs after the fade has loaded the level, and does nothing if that scene has no
	/// LevelController.
	/// </summary>
	private void ActionAfterOpenLevel() {
		if (LevelController.levelController) {
			LevelController.levelController.ActionAfterLevelOpens();
		}
	}

	public void LevelPassed() {
		// Returns without saving anything when no level is active.
		if (!LevelController.levelController) return;
		resultWasImproved = false;
		string _levelName = string.Empty;

		if (!LevelController.levelController.eliminatorLevel) {
			int _levelRoomNum = PlayerPrefs.GetInt("currentRoom");
			_levelName = _levelRoomNum + "-" + PlayerPrefs.GetInt("currentLevelKey");
			// GetInt returns 0 for a level with no stored state.
			LevelState _currentLevelState = (LevelState)PlayerPrefs.GetInt("c" + _levelName);
			LevelState _earnedLevelState = LevelState.PASSED_1;
			int _bombsShoted = LevelController.levelController.GetShotedBombs();

			// The thresholds are checked in nested order. Example: with bombs2Sculls 10,
			// bombs3Sculls 7 and bombsMedal 5, six shots earn PASSED_3 and eleven stay at
			// PASSED_1.
			if (_bombsShoted <= LevelController.levelController.bombs2Sculls) {
				_earnedLevelState = LevelState.PASSED_2;
				
				if (_bombsShoted <= LevelController.levelController.bombs3Sculls) {
					_earnedLevelState = LevelState.PASSED_3;
					
					if (_bombsShoted <= LevelController.levelController.bombsMedal) {
						_earnedLevelState = LevelState.PASSED_4;
					}
				}
			}

			// Stored only when the new state compares higher, so a weaker replay keeps the old
			// record.
			if (_earnedLevelState > _currentLevelState) {
				resultWasImproved = true;

				PlayerPrefs.SetInt("c" + _levelName, (int)_earnedLevelState);
				
				//for sick
				instance.deviceDataSaves["c" + _levelName] = (int)_earnedLevelState;
			}

			// Level 20 ends a room: the room is marked passed, the next room is opened if it is
			// closed or missing, and both ad flags are set.
			if (PlayerPrefs.GetInt("currentLevelKey") == 20) {
				string _r = "room_" + _levelRoomNum;
				PlayerPrefs.SetInt(_r, (int)RoomState.PASSED);
				instance.deviceDataSaves[_r] = (int)RoomState.PASSED;

				// GetInt gives 0 for a missing key, so the HasKey test covers a next room that was
				// never written, whatever value CLOSED has.
				string k = "room_" + (_levelRoomNum + 1);
				
				//open next
				if (PlayerPrefs.GetInt(k) == (int)RoomState.CLOSED || !PlayerPrefs.HasKey(k)) {
					PlayerPrefs.SetInt(k, (int)RoomState.OPENED);
					instance.deviceDataSaves[k] = (int)RoomState.OPENED;
				}
            
                PlayerPrefs.SetInt("ADS_FLAG_1_KEY", 1);
                PlayerPrefs.SetInt("ADS_FLAG_2_KEY", 1);
			} else {
				//open next
				string _l = "c" + _levelRoomNum + "-" + (PlayerPrefs.GetInt("currentLevelKey") + 1);

				// Otherwise the next level in the room is opened unless it already has a state;
				// after 3-7, for example, the key is c3-8.
				if (PlayerPrefs.GetInt(_l) == (int)LevelState.NOT_OPENED || !PlayerPrefs.HasKey(_l)) {
					PlayerPrefs.SetInt(_l, (int)LevelState.OPENED);
					instance.deviceDataSaves[_l] = (int)LevelState.OPENED;
				}
			}

			// The best time keeps the lower value; the first clear stores its time as it is.
			if (PlayerPrefs.HasKey("levelTime_" + _levelName)) {
				int _bestTime = PlayerPrefs.GetInt("levelTime_" + _levelName);

				if (_bestTime > LevelController.levelController.GetSecondsPassedFromTheBegginningOfTheLevel()) {
					PlayerPrefs.SetInt("levelTime_" + _levelName, LevelController.levelController.GetSecondsPassedFromTheBegginningOfTheLevel());
				}
			} else {
				PlayerPrefs.SetInt("levelTime_" + _levelName, LevelController.levelController.GetSecondsPassedFromTheBegginningOfTheLevel());
			}
		} else {
			int _currentLevelEliminatorNumber = PlayerPrefs.GetInt("currentLevelEliminatorKey");

			_levelName = "e" + _currentLevelEliminatorNumber;

			int _bombCollected = LevelController.levelController.GetCollectedBombs();
			LevelState _currentLevelState = (LevelState)PlayerPrefs.GetInt(_levelName);

			LevelState _earnedLevelState = LevelState.PASSED_1;
			// The four thresholds add up to the full count. Example: 5, 4, 3 and 2 give 14.
			// Collecting at least 14 - 5 = 9 earns PASSED_2, at least 12 earns PASSED_3, exactly
			// 14 earns PASSED_4, and fewer than 9 stays PASSED_1.
			int _max1StarBombs = LevelController.levelController.bombs1Sculls + LevelController.levelController.bombs2Sculls + 
				LevelController.levelController.bombs3Sculls + LevelController.levelController.bombsMedal;

			if (_bombCollected >= _max1StarBombs - (LevelController.levelController.bombs3Sculls + LevelController.levelController.bombsMedal)) {
				_earnedLevelState = LevelState.PASSED_2;
				
				if (_bombCollected >= _max1StarBombs - LevelController.levelController.bombsMedal) {
					_earnedLevelState = LevelState.PASSED_3;
					
					if (_bombCollected == _max1StarBombs) {
						_earnedLevelState = LevelState.PASSED_4;
					}
				}
			}

			//for level win script
			LevelController.levelController.earnedLevelState = _earnedLevelState;

			// The earned state is given to LevelController above even when it does not beat the
			// stored one.
			if (_earnedLevelState > _currentLevelState) {
				resultWasImproved = true;

				PlayerPrefs.SetInt(_levelName, (int)_earnedLevelState);

				//for sick
				instance.deviceDataSaves[_levelName] = (int)_earnedLevelState;
			}
			
			//open next			
			string _e = "e" + (_currentLevelEliminatorNumber + 1);
			LevelState _curState = (LevelState)PlayerPrefs.GetInt(_e);
			
			// The next eliminator level opens after any clear, whatever the result.
			if (!PlayerPrefs.HasKey(_e) || _curState == LevelState.NOT_OPENED) {
				PlayerPrefs.SetInt(_e, (int)LevelState.OPENED);
				
				//for sick
				instance.deviceDataSaves[_e] = (int)LevelState.OPENED;
			}
			
			// Bombs collected in each clear are added to a lifetime total.
			int _totalCollectedBombs = PlayerPrefs.GetInt("COLLECTED_ELIMINATOR_BOMBS_KEY");
			_totalCollectedBombs = _totalCollectedBombs + _bombCollected;
			
			PlayerPrefs.SetInt("COLLECTED_ELIMINATOR_BOMBS_KEY", _totalCollectedBombs);

			//for save time
			if (PlayerPrefs.HasKey("levelEliminTime_" + _currentLevelEliminatorNumber)) {
				int _bestTime = PlayerPrefs.GetInt("levelEliminTime_" + _currentLevelEliminatorNumber);
				
				if (_bestTime > LevelController.levelController.GetSecondsPassedFromTheBegginningOfTheLevel()) {
					PlayerPrefs.SetInt("levelEliminTime_" + _currentLevelEliminatorNumber, LevelController.levelController.GetSecondsPassedFromTheBegginningOfTheLevel());
				}
			} else {
				PlayerPrefs.SetInt("levelEliminTime_" + _currentLevelEliminatorNumber, LevelController.levelController.GetSecondsPassedFromTheBegginningOfTheLevel());
			}
		}

		//for sick
		int _totalMonstersKilled = PlayerPrefs.GetInt("TOTAL_MONSTERS_KILLED_KEY");
		// Kills from the finished level join the lifetime total, and the field is reset for the
		// next level.
		_totalMonstersKilled = _totalMonstersKilled + totalMonstersKilled;
		
		PlayerPrefs.SetInt("TOTAL_MONSTERS_KILLED_KEY", _totalMonstersKilled);
		totalMonstersKilled = 0;
		
		#region For updating content after new iCloud start (need not for iOS, because icloud updates right after start app)
		// Set only on runs after the first launch of this install.
		if (PlayerPrefs.HasKey("GAME_WAS_STARTED_SECOND_TIME_KEY")) {
			PlayerPrefs.SetInt("LEVEL_PASSED_WHEN_GAME_WAS_STARTED_SECOND_TIME_KEY", 1);
		}
		#endregion
		
		PlayerPrefs.Save();
	}
	
	public void StartNextLevel() {
		Debug.Log("Next level");

		int _num = PlayerPrefs.GetInt("currentLevelKey") + 1;

		// Past level 20 the boss video for the current room plays instead, and currentLevelKey is
		// not advanced. Example: finishing 4-20 gives 21 and loads _videoBoss with currentBoss 4.
		if (_num > 20) {
			InitGame.Instance.dontStartMusicWhenValidation = true;


			RoomSelectorController.openingRoomSelectorFromMenu = false;
			RoomSelectorController.needShiftToNextRoom = true;

			VideoBossController.fromLevel = true;
			VideoBossController.currentBoss = PlayerPrefs.GetInt("currentRoom");

			InitGame.Instance.FadeInFadeOutAndLoadScene("_videoBoss");
		} else {
			// Saved before loading, so the new level index is on disk before the fade begins.
			PlayerPrefs.SetInt("currentLevelKey", _num);
            PlayerPrefs.Save();
			_StartCurrentLevel();
		}
	}
	
	public void StartNextEliminatorLevel() {
		Debug.Log("Next eliminstor level");

		int _num = PlayerPrefs.GetInt("currentLevelEliminatorKey") + 1;
		
		// 0 means unset and falls back to 60 levels.
		if (totalEliminstorLevels == 0) {
			totalEliminstorLevels = 60;
		}
		
		// Past the last level, the eliminator selector opens with the coming-soon flag set.
		if (_num > totalEliminstorLevels) {
			EliminatorLevelSelector.needToOpenNewLevelsComingSoon = true;
			
			InitGame.Instance.FadeInFadeOutAndLoadScene("_levelsEliminatorSelector");
		} else {
			PlayerPrefs.SetInt("currentLevelEliminatorKey", _num);
			PlayerPrefs.Save();
			
			_StartCurrentEliminatorLevel();
		}
	}
	
	#region Check if need to show interstitial ad when open level (not for lvl 1-1,1-2,1-3,2-1,3-1,4-1,5-1,6-1,)
	public bool CanShowInterstitialLevelAd() {
		string _levelName = PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey");
		
		// Builds the name from the stored current room and level and compares it with a fixed list
		// of names.
		if (_levelName.Equals("1-1") || _levelName.Equals("1-2") || _levelName.Equals("1-3") || _levelName.Equals("2-1") || _levelName.Equals("3-1") || _levelName.Equals("4-1")
			|| _levelName.Equals("5-1") || _levelName.Equals("6-1")) {
			return false;
		} else {
			return true;
		}
	}
	#endregion
	
	#region Situation in MainMenu
	/// <summary>
	/// Validates the music sound buttons.
	/// </summary>
	/// <param name="__musicButton">Music button.</param>
	/// <param name="__soundButton">Sound button.</param>
	public void ValidateMusicSoundButtons(Image __musicButton, Image __soundButton) {
		// A setting of 1 means on; any other value dims the button and shows its off child. Each
		// button needs a child named off, because Find returns null otherwise.
		if (PlayerPrefs.GetInt("MUSIC_SETTING_KEY") == 1) {
			__musicButton.color = Constants.ENABLED_COLOR;
			__musicButton.gameObject.transform.Find("off").gameObject.SetActive(false);
		} else {
			__musicButton.color = Constants.HALF_ENABLED_COLOR;
			__musicButton.gameObject.transform.Find("off").gameObject.SetActive(true);
		}
		
		if (PlayerPrefs.GetInt("SOUND_SETTING_KEY") == 1) {
			__soundButton.color = Constants.ENABLED_COLOR;
			__soundButton.gameObject.transform.Find("off").gameObject.SetActive(false);
		} else {
			__soundButton.color = Constants.HALF_ENABLED_COLOR;
			__soundButton.gameObject.transform.Find("off").gameObject.SetActive(true);
		}
	}
	#endregion
	
	/// <summary>
	/// Plays the sound.
	/// </summary>
	/// <param name="pAS">P as.</param>
	public void PlaySound(AudioSource pAS) {
		// Unity's bool conversion skips both null and destroyed sources.
		if (pAS) {
			pAS.Play();
		}
	}

	#region Quit app
	/// <summary>
	/// Quits the game handler.
	/// </summary>
	public void QuitGameHandler() {
		// Prefs are written to disk before quitting; Application.Quit has no effect in the Editor.
		PlayerPrefs.Save();
		Application.Quit();
	}
	#endregion
}
