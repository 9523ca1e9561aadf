/*
 * Acts as the lasting root object of the game. On Awake it registers itself as the single instance
 * and survives scene loads. It also boots GameManager and the main menu, loads animations and
 * starts a once-per-second tick that keeps running in real time during a pause. It owns the audio:
 * a music source with fade-out clip changes, a shared UI source, and mixer snapshots chosen from
 * music, sound and pause flags read from PlayerPrefs. The rest merges settings and progress with a
 * cloud copy: a native string is parsed, optionally confirmed by a dialog, merged into PlayerPrefs
 * and GameManager.deviceDataSaves, and sent back.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;

public class InitGame : MonoBehaviour
{
    public static bool debugEnabled = true;
    /// <summary>
    /// Gates DEBUG_ShowDebugAchievement; while false, debug achievement popups are never queued.
    /// </summary>
    public static bool DEBUG = false;
    public static InitGame Instance;
    public LanguagesList languageDebug;

    /// <summary>
    /// The attribute applies to musicAS, the next declaration, so that public field is hidden in
    /// the Inspector.
    /// </summary>
    [HideInInspector]

    public AudioSource musicAS; //music source for game
    public AudioSource uiSoundsAS; //def sound source for ui
    public LoadingScreenController loadingScreenController;

    // Audio Mixer Snapshots
    public AudioMixerSnapshot allEnableSnapshot;
    public AudioMixerSnapshot allEnablePausedSnapshot;
    public AudioMixerSnapshot UIOnGameOnMusicOffSnapshot;
    public AudioMixerSnapshot UIOnGameOffMusicOnSnapshot;
    public AudioMixerSnapshot UIOnGameOnMusicOffPausedSnapshot;
    public AudioMixerSnapshot UIOnGameOffMusicOnPausedSnapshot;
    public AudioMixerSnapshot AllOffSnapshot;

    public UIAudioClip[] uiAudioClips;
    public MusicAudioClip[] musicAudioClips;
    public TextAsset[] animFiles;
    public Font commonFont;
    public Font arialFont;
    public GameObject DEBUG_achievementPrefab;

    /// <summary>
    /// FIFO queue of DebugAchievementData; ShowAchievmentDebug always takes index 0.
    /// </summary>
    private ArrayList _debugAchievementsTableForShow = new ArrayList();
    /// <summary>
    /// The music source's Inspector volume as read by InitAudio; every fade ends by restoring it.
    /// </summary>
    private float maxMusicVolume;
    /// <summary>
    /// Target clip shared by PlayMusic and ChangeMusic, so a fade plays whatever this holds when it
    /// finishes.
    /// </summary>
    private AudioClip tempAudioClip;
    private GameObject _tempAchievement;
    /// <summary>
    /// These flags produce no sound themselves; SetAudioState turns their combination into a mixer
    /// snapshot.
    /// </summary>
    private bool musicOn;
    private bool uiSoundsOn;
    private bool gameSoundsOn;
    private bool levelPaused;
    [HideInInspector]
    public string loadedBackOfLevelName; //имя загруженного бэка на данном уровне , чтобы вернуть в инспекторе назад
    [HideInInspector]
    public string loadedBackOfLevelDayName;
    [HideInInspector]
    public Texture2D loadedTextureBackOfLevel;
    [HideInInspector]
    public Texture2D loadedTextureBackOfLevelDay;
    [HideInInspector]
    public bool dontStartMusicWhenValidation; //dont start music when VALIDATE was called
    [HideInInspector]
    private Camera cameraGame;

    /// <summary>
    /// A local settings toggle clears this, and ApplyFromCloudSettingsFlags sets it back to true,
    /// so one toggle skips one cloud merge of the settings keys.
    /// </summary>
    public bool combineSettingsCloudFlags=true;
    /// <summary>
    /// Blocks a second cloud dialog while one is open; iCloudMessageOk, iCloudMessageNo and
    /// EmptyMethod clear it.
    /// </summary>
    public bool isShowingIcloudMessage;
    private string tempFromCloud;
    /// <summary>
    /// Cloud values parsed from the native string; the change check and the merge both read it.
    /// </summary>
    private Dictionary<string, int> tempHtableFromCloud;

    /// <summary>
    /// __Internal resolves to native functions linked into the app binary; IsIpodMusicPlaying calls
    /// this one only on the iPhone player.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool _IsIpodMusicPlaying();

    [DllImport("__Internal")]
    private static extern void _SyncCloud();

    [DllImport("__Internal")]
    private static extern void _SetShceduledNotify(string pTitle, string pText, int pSeconds);

    [DllImport("__Internal")]
    private static extern void _CancelAllLocalNotify();

    [DllImport("__Internal")]
    private static extern void _RegisterLocalNotifications();

    [DllImport("__Internal")]
    private static extern void _ShowMessageAboutDataInCloud(string pTitle, string pText, string okText, string noText, string pMethodOk, string pMethodNo);

    [DllImport("__Internal")]
    private static extern void _GorFromUnityCombinedLocalAndCloudStrings(string pString);

    [DllImport("__Internal")]
    private static extern void _CleariOSCloud();

    private void Awake()
    {
        Init();
    }

    private void Start()
    {
        // Runs before InitAudio so that, with outside music playing, MUSIC_SETTING_KEY is already
        // 0 when InitAudio reads it.
        SetMusicSettingByIpodMusic();

        InitAudio();
    }

    //init game and set belongs for main objects
    public void Init()
    {
        // Any later instance returns here, leaving the first one's fields and callbacks in place.
        if (Instance != null)
        {
            return;
        }

        Instance = this;

        cameraGame = transform.Find("Camera").GetComponent<Camera>();

        cameraGame.orthographicSize = Utils.GetSizeForCamera();

        //do not destroy on load init object
        DontDestroyOnLoad(gameObject);

        //init game manager
        if (!GameManager.inited)
        {
            // Reading GameManager.Instance creates the manager; this and the _mainMenu load happen
            // only while GameManager.inited is false.
            GameManager GM = GameManager.Instance; //singleton
            SceneManager.LoadScene("_mainMenu");
        }

        //init animations
        foreach (TextAsset TA in animFiles)
        {
            AnimationsStorage.InitAnimation(TA);
        }

        //initialization for main what right working after all other
        InvokeRepeating("_CounterUpdate", 0, 1);

        NativeCodeCanUseCloud();

        // The handlers for these notifications switch the counter tick between scaled and real
        // time and set Time.timeScale.
        NotificationCenter.getI.addCallback("PAUSE_COUNTER_NOTIFY", _PauseGame);
        NotificationCenter.getI.addCallback("RESUME_COUNTER_NOTIFY", _ResumeGame);

    }

    private void InitAudio()
    {
        Debug.Log("music " + PlayerPrefs.GetInt("MUSIC_SETTING_KEY"));
        Debug.Log("sound " + PlayerPrefs.GetInt("SOUND_SETTING_KEY"));

        // A missing settings key reads as 0, so the checks below mute music and sounds unless the
        // stored value is 1.
        maxMusicVolume = musicAS.volume;

        if (PlayerPrefs.GetInt("MUSIC_SETTING_KEY") == 1)
        {

            MuteMusic(false);

        }
        else
        {
            MuteMusic(true);
        }

        if (PlayerPrefs.GetInt("SOUND_SETTING_KEY") == 1)
        {
            Debug.Log("sound on");
            MuteGameSounds(false);
            MuteUISounds(false);

        }
        else
        {
            MuteGameSounds(true);
            MuteUISounds(true);
        }

        SetAudioState(true);
    }

    public void PreloadMusic(MusicType pMusicType)
    {
        foreach (MusicAudioClip pClip in musicAudioClips)
        {
            if (pClip.name == pMusicType)
            {
                pClip.audioClip.LoadAudioData();
                break;
            }
        }
    }

    public void PlayMusic(MusicType pMusicType, bool pInstant = false)
    {
        //stop if planned to play main menu music
        CancelInvoke("PlayMainMenuMusiaAfterPause");

        // If no entry matches, tempAudioClip keeps the clip from the previous call, and that clip
        // is played.
        foreach (MusicAudioClip pClip in musicAudioClips)
        {
            if (pClip.name == pMusicType)
            {
                tempAudioClip = pClip.audioClip;
                break;
            }
        }

        // Asking for the track already playing does nothing; it is neither restarted nor faded.
        if (musicAS.clip == tempAudioClip && musicAS.isPlaying)
        {
            return;
        }

        // Stops a fade left from an earlier call, so only one fade lowers the volume and the
        // newest target clip wins.
        StopCoroutine("FadeInMusic");

        //when pInstant false change music source inside FadeIn coroutine
        if (!pInstant)
        {
            StartCoroutine("FadeInMusic");
        }
        else
        {
            // A fade stopped above may have left the volume lowered, so it is set back first.
            musicAS.volume = maxMusicVolume;
            ChangeMusic();
        }
    }

    //debug feature to show some debug messages like achievements
    public void DEBUG_ShowDebugAchievement(string pName, string pDescription)
    {
        if (DEBUG)
        {
            _debugAchievementsTableForShow.Add(new DebugAchievementData(pName, pDescription));

            // Restarting the timer means a burst of calls begins the display half a second after
            // the last call.
            CancelInvoke("ShowAchievmentDebug");
            Invoke("ShowAchievmentDebug", 0.5f);
        }
    }

    //debug feature
    private void ShowAchievmentDebug()
    {
        if (_tempAchievement)
        {
            Destroy(_tempAchievement);
            _tempAchievement = null;
        }

        if (_debugAchievementsTableForShow.Count > 0)
        {
            string pName = ((DebugAchievementData)_debugAchievementsTableForShow[0]).name;
            string pDesc = ((DebugAchievementData)_debugAchievementsTableForShow[0]).desc;
            _tempAchievement = Instantiate(DEBUG_achievementPrefab);
            AchievementDebugController achievementDebugController = _tempAchievement.GetComponent<AchievementDebugController>();
            achievementDebugController.nameAchievement.text = pName;
            achievementDebugController.descriptionAchievement.text = pDesc;

            _debugAchievementsTableForShow.RemoveAt(0);
            // Each popup stays 7.5 s. For three queued entries, they appear at 0.5, 8 and 15.5 s,
            // and the last goes away at 23 s, when the empty queue ends the cycle.
            Invoke("ShowAchievmentDebug", 7.5f);
        }
        else
        {
            CancelInvoke("ShowAchievmentDebug");
        }
    }

    //coroutine for simply fade modifications with music
    IEnumerator FadeInMusic()
    {
        // Lowers volume by 0.02 per frame until it is 0 or below; from 1.0 that takes 50 frames,
        // so the duration depends on frame rate.
        while (musicAS.volume > 0)
        {
            musicAS.volume -= 0.02f;
            yield return new WaitForEndOfFrame();
        }

        musicAS.volume = maxMusicVolume;
        // The clip comes from tempAudioClip now, when the fade ends, not when it began.
        ChangeMusic();
    }

    //call change music
    private void ChangeMusic()
    {
        musicAS.clip = tempAudioClip;
        musicAS.Play();
    }

    public void PlayUISound(UISoundType pUISoundName)
    {
        foreach (UIAudioClip pClip in uiAudioClips)
        {
            if (pClip.name == pUISoundName)
            {
                // All UI sounds share one source, so a new sound cuts off the previous one; an
                // unknown name plays nothing.
                uiSoundsAS.clip = pClip.audioClip;
                uiSoundsAS.Play();
                break;
            }
        }
    }

    public void PlayMenuMusicAfterPause(float pPause)
    {
        CancelInvoke("PlayMainMenuMusiaAfterPause");
        // A new call replaces any pending start instead of adding one; PlayMusic and
        // StopMusicDelay also cancel it.
        Invoke("PlayMainMenuMusiaAfterPause", pPause);
    }

    public void StopMusicDelay()
    {
        CancelInvoke("PlayMainMenuMusiaAfterPause");
    }

    private void PlayMainMenuMusiaAfterPause()
    {
        PlayMusic(MusicType.MainMenu);
    }

    /// <summary>
    /// These setters only record flags; nothing is audible until SetAudioState runs.
    /// </summary>
    public void MuteUISounds(bool pMuteOn)
    {
        uiSoundsOn = !pMuteOn;
    }

    public void MuteGameSounds(bool pMuteOn)
    {
        gameSoundsOn = !pMuteOn;
    }

    public void MuteMusic(bool pMuteOn)
    {
        musicOn = !pMuteOn;
    }


    //currently set audio
    public void GamePause(bool pPaused, bool pInstant = false)
    {
        // Takes effect only at the next SetAudioState call.
        levelPaused = pPaused;
    }

    public void SetAudioState(bool pInstant = false)
    {
        float _transitionTime = 0.5f;

        if (pInstant)
        {
            _transitionTime = 0;
        }

        // Every call in this class sets the UI and game flags together. Seven combinations have a
        // snapshot, all-off regardless of pause; any other mix, such as UI on and game off, leaves
        // the mixer unchanged.
        if (uiSoundsOn && gameSoundsOn && musicOn && !levelPaused)
        {
            //enable all
            allEnableSnapshot.TransitionTo(_transitionTime);
        }
        else if (uiSoundsOn && gameSoundsOn && musicOn && levelPaused)
        {
            //enable all paused
            allEnablePausedSnapshot.TransitionTo(_transitionTime);
        }
        else if (uiSoundsOn && gameSoundsOn && !musicOn && !levelPaused)
        {
            //ui on game on music off
            UIOnGameOnMusicOffSnapshot.TransitionTo(_transitionTime);
        }
        else if (!uiSoundsOn && !gameSoundsOn && musicOn && !levelPaused)
        {

            //ui off game off music on
            UIOnGameOffMusicOnSnapshot.TransitionTo(_transitionTime);
        }
        else if (uiSoundsOn && gameSoundsOn && !musicOn && levelPaused)
        {

            //ui on game on music off paused
            UIOnGameOnMusicOffPausedSnapshot.TransitionTo(_transitionTime);
        }
        else if (!uiSoundsOn && !gameSoundsOn && musicOn && levelPaused)
        {

            //ui off game off music on paused
            UIOnGameOffMusicOnPausedSnapshot.TransitionTo(_transitionTime);
        }
        else if (!uiSoundsOn && !gameSoundsOn && !musicOn)
        {
            //all off
            AllOffSnapshot.TransitionTo(_transitionTime);
        }
    }

    public void PauseAudio()
    {
        // The flags are left untouched, so ResumeAudio can rebuild the previous mix from them.
        AllOffSnapshot.TransitionTo(0);
    }

    public void ResumeAudio()
    {
        // The 0.1 s delay runs on scaled time and does not fire while Time.timeScale is 0.
        Invoke("ResumeAudioAfterPause", 0.1f);
    }

    private void ResumeAudioAfterPause()
    {
        SetAudioState(true);
    }

    //call after options menu on/off  music
    public void MusicSwitchHandler()
    {
        // Any value but 1, a missing key included, counts as off and becomes 1.
        if (PlayerPrefs.GetInt("MUSIC_SETTING_KEY") == 1)
        {
            PlayerPrefs.SetInt("MUSIC_SETTING_KEY", 0);
            // The dictionary is mirrored because it, not PlayerPrefs, is what gets serialized for
            // the cloud.
            GameManager.Instance.deviceDataSaves["MUSIC_SETTING_KEY"] = 0;
        }
        else
        {
            PlayerPrefs.SetInt("MUSIC_SETTING_KEY", 1);
            GameManager.Instance.deviceDataSaves["MUSIC_SETTING_KEY"] = 1;
        }

        ProcessMusicSwitch();

    }

    public void ProcessMusicSwitch()
    {
        PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
        SetMusicAndSoundFromSettings();
        PlayerPrefs.Save();
        // Makes the next settings merge from the cloud skip once, so the value just chosen here is
        // not overwritten by the cloud copy.
        InitGame.Instance.combineSettingsCloudFlags = false;
        GameManager.Instance.SyncOrInitGP();
    }

    //call after options menu on/off rsounds
    public void SoundSwitchHandler()
    {
        if (PlayerPrefs.GetInt("SOUND_SETTING_KEY") == 1)
        {
            PlayerPrefs.SetInt("SOUND_SETTING_KEY", 0);
            GameManager.Instance.deviceDataSaves["SOUND_SETTING_KEY"] = 0;
        }
        else
        {
            PlayerPrefs.SetInt("SOUND_SETTING_KEY", 1);
            GameManager.Instance.deviceDataSaves["SOUND_SETTING_KEY"] = 1;
        }
        PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
        SetMusicAndSoundFromSettings();
        PlayerPrefs.Save();
        InitGame.Instance.combineSettingsCloudFlags = false;
        GameManager.Instance.SyncOrInitGP();
    }

    public void SetMusicAndSoundFromSettingsWithDelay(float delay=0.1f){
        // Nothing cancels an earlier pending call, so several calls within the delay each run
        // once.
        Invoke("SetMusicAndSoundFromSettings", delay);
    }

    //call after get focus to validate audio status
    public void SetMusicAndSoundFromSettings()
    {
        // While an ad is showing, nothing is applied and the mixer and music source stay as they
        // are.
        if (GameManager.Instance.gameState == GameState.AD_SHOWING) {
            return;
        }
        // Called without withSetState, so outside music only rewrites MUSIC_SETTING_KEY to 0,
        // which the check below then reads.
        SetMusicSettingByIpodMusic();
        if (PlayerPrefs.GetInt("SOUND_SETTING_KEY") == 1)
        {

            MuteGameSounds(false);
            MuteUISounds(false);

        }
        else
        {
            MuteGameSounds(true);
            MuteUISounds(true);
        }

        if (PlayerPrefs.GetInt("MUSIC_SETTING_KEY") == 1)
        {
            MuteMusic(false);
            // Music restarts only if a clip was assigned earlier, it is not already playing and
            // dontStartMusicWhenValidation is false.
            if (musicAS.clip != null && !musicAS.isPlaying && !dontStartMusicWhenValidation)
            {
                musicAS.Play();
            }

        }
        else
        {

            MuteMusic(true);
            // Stopping rather than pausing means the next start plays the clip from the beginning.
            musicAS.Stop();

        }

        SetAudioState(true);
    }

    //get blood flag
    public static void ValidateBlood()
    {
        // A missing key reads as 0 and picks NO_BLOOD_COLOR.
        GameManager.Instance.bloodColor = (PlayerPrefs.GetInt("RED_BLOOD_STATE_KEY") == 1) ? Constants.BLOOD_COLOR : Constants.NO_BLOOD_COLOR;
    }

    //perform after delay
    public void InvokeCall(System.Action pAction, float pDelay)
    {
        // Each call waits on its own, so a second call before the first delay ends keeps both
        // actions, each run once after its own delay.
        StartCoroutine(_InvokeCallFunc(pAction, pDelay));
    }

    private IEnumerator _InvokeCallFunc(System.Action pAction, float pDelay)
    {
        // WaitForSeconds counts scaled time, so with Time.timeScale 0 the action waits until the
        // game resumes.
        yield return new WaitForSeconds(pDelay);
        pAction();
    }

    public void PlayCommonLevelMusic()
    {
    }

    private void _PauseGame(object sender)
    {
        // Stopping both tickers first keeps exactly one running, even if pause is posted twice.
        _StopAllCounters();
        Time.timeScale = 0;
        StartCoroutine("waitOneSecond");//due timeScale not work with Invokes need to coroutine untill resume
    }

    private IEnumerator waitOneSecond()
    {
        // Each pass waits one real second, ticks, then starts a new copy of itself by name, which
        // is what lets StopCoroutine("waitOneSecond") end the chain.
        yield return new WaitForSecondsRealtime(1);
        _CounterUpdate();
        StartCoroutine("waitOneSecond");
    }

    public void ResumeGameFunc()
    {
        _ResumeGame(null);
    }

    //возобнавливаем игру
    private void _ResumeGame(object sender)
    {
        // Without this stop, a resume with no prior pause would add a second repeating tick; the
        // zero delay makes the first tick immediate.
        _StopAllCounters();
        InvokeRepeating("_CounterUpdate", 0, 1);
        Time.timeScale = 1;
    }

    private void _StopAllCounters()
    {
        StopCoroutine("waitOneSecond");
        CancelInvoke("_CounterUpdate");
    }

    //counter update trigger
    private void _CounterUpdate()
    {
        // Runs once per second on scaled time while playing and on real time while paused, so bomb
        // timers and UPDATE_GLOBAL_TIME_COUNTER listeners keep advancing.
        GameManager.Instance.CheckTimeForBombs();
		NotificationCenter.getI.postNotification("UPDATE_GLOBAL_TIME_COUNTER", gameObject);
        if (OptionsPanelController.Instance != null)
        {
            OptionsPanelController.Instance.ValidateICloudButton();
        }
    }

    public void FadeInFadeOutAndLoadScene(string sceneName, System.Action pAfter = null) {
        loadingScreenController.FadeCloseOpenScene(sceneName, pAfter);
    }

    public void TestFromAndroid(string pText)
    {
    }

    public static void CleariOSCloud()
    {
    }

    public void SetMusicSettingByIpodMusic(bool withSetState=false)
    {
        // IsIpodMusicPlaying is false on every platform except the iPhone player, so elsewhere
        // this changes nothing.
        if (InitGame.IsIpodMusicPlaying()) {
            PlayerPrefs.SetInt("MUSIC_SETTING_KEY", 0);
            GameManager.Instance.deviceDataSaves["MUSIC_SETTING_KEY"] = 0;
            // Only with withSetState is the change saved, applied and shown on the options
            // buttons. ProcessMusicSwitch comes back here with false, so there is no loop.
            if (withSetState){
                ProcessMusicSwitch();
                if (OptionsPanelController.Instance != null)
                {
                    OptionsPanelController.Instance.ValidateSoundMusicButtons();
                }
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        //set if it true
        if (!pauseStatus)
        {
            Debug.Log("Unpause");
            GameManager.Instance.CheckIfNeedToAddBombsAfterRestartGame();
            if (LevelController.levelController != null &&  LevelController.levelController.returnInGameToShowThanksForRating) {
                LevelController.levelController.ThanksForRating();
            }
            SetMusicSettingByIpodMusic(true);
        }
        //set notifications
        else
        {
            Debug.Log("Pause");
            GameManager.Instance.SetNotifycationForBombs();
            if (LevelController.levelController != null)
            {
                LevelController.levelController.SleepPauseMenu();
            }
        }
        // Saving on both transitions writes pending PlayerPrefs changes to disk.
        PlayerPrefs.Save();
    }

    private void OnApplicationQuit()
    {
        GameManager.Instance.Destroyads();
        GameManager.Instance.SetNotifycationForBombs();
    }

    public static bool IsIpodMusicPlaying()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return _IsIpodMusicPlaying();
        }
        return false;
    }

    public static void SyncCloud()
    {
        GameManager.Instance.SyncCloudAndroid();
    }

    public static void SetShceduledNotify(string pTitle, string pText, int pSeconds)
    {
		// Calls the Android plugin's static SetNotification, widening the delay in seconds to
		// long.
		AndroidJavaClass _Pluginclass = new AndroidJavaClass("com.TalbeVel.RolyPolyMonsters.gp.jkextension.RPMExtension");
		if (_Pluginclass != null)
		{
			_Pluginclass.CallStatic("SetNotification", pTitle, pText, (long) pSeconds);
		}
    }

    public static void CancelAllLocalNotify()
    {
		AndroidJavaClass _Pluginclass = new AndroidJavaClass("com.TalbeVel.RolyPolyMonsters.gp.jkextension.RPMExtension");
		if (_Pluginclass != null)
		{
			_Pluginclass.CallStatic("ClearNotifys");
		}
    }

    public static void RegisterLocalNotifications()
    {
    }

    public static void ShowMessageAboutDataInCloud(string pTitle, string pText, string okText, string noText, string pMethodOk, string pMethodNo)
    {
		AndroidJavaClass _Jniclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject _Unityactivity = _Jniclass.GetStatic<AndroidJavaObject>("currentActivity"); 
		AndroidJavaClass _Pluginclass = new AndroidJavaClass("com.TalbeVel.RolyPolyMonsters.gp.jkextension.RPMExtension"); 
		if (_Pluginclass != null) 
		{
			 // pMethodOk and pMethodNo are method names passed as strings; GotSomethingFromCloud
			 // passes this object's iCloudMessageOk and iCloudMessageNo.
			 _Pluginclass.CallStatic("ShowNotifyAboutCloud", pTitle, pText, okText, noText, pMethodOk, pMethodNo); 
		}
    }

    public static void GorFromUnityCombinedLocalAndCloudStrings(string pString) {
		GameManager.Instance.SendToCloudBack(pString);
    }

    public void NativeCodeCanUseCloud()
    {
        Debug.Log("can use cloud");
        GameManager.Instance.nativeCloudAvailabilityFlag = true;
        // Only an explicitly stored -1 is raised to 1. A missing key reads as 0, and
        // iCloudMessageNo also stores 0, so a refusal is kept.
        if (PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY") == -1) {
             PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", 1);
        }
        if (OptionsPanelController.Instance) {
            OptionsPanelController.Instance.ValidateICloudButton();
        }
        PlayerPrefs.Save();
    }

    public void NativeCodeCanTUseCloud()
    {
        // While false, GetCombinedWithLocalStringWithCloudString and the merge in
        // GotSomethingFromCloud do nothing.
        GameManager.Instance.nativeCloudAvailabilityFlag = false;
        if (OptionsPanelController.Instance) {
            OptionsPanelController.Instance.ValidateICloudButton();
        }
    }

    public void EmptyMethod() {
        isShowingIcloudMessage = false;
    }
        
    public void iCloudMessageOk() {
        Debug.Log("icloud Ok pressed");
        isShowingIcloudMessage=false;
        // Marking the dialog answered makes the re-entry below skip it and go straight to the
        // merge; later cloud strings merge without asking.
        PlayerPrefs.SetInt("SPECIAL_ICLOUD_KEY", 1);
        GotSomethingFromCloud();
    }

    public void iCloudMessageNo() {
        Debug.Log("icloud No pressed");
        isShowingIcloudMessage=false;
        // With sending off, no merge happens now or on later cloud strings while the key stays 0.
        PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", 0);
        if (OptionsPanelController.Instance) {
            OptionsPanelController.Instance.ValidateICloudButton();
        }
    }

    public void GotSomethingFromCloud() {
        // Needs a signed-in social user, and tempHtableFromCloud already filled by
        // GetCombinedWithLocalStringWithCloudString.
        if (!Social.localUser.authenticated){
            return;
        }
        Debug.Log("func got something from cloud");
        // With SPECIAL_ICLOUD_KEY 0 and a cloud value differing locally, the dialog shows and the
        // merge waits for iCloudMessageOk. An empty or matching table marks the key 1 without a
        // dialog. If changes exist but the dialog's conditions fail, control falls through to the
        // merge check.
        if (tempHtableFromCloud.Count != 0 && CheckIfThereIsChangesInCloud()) {
            if (!isShowingIcloudMessage && PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY") == 1 && PlayerPrefs.GetInt("SPECIAL_ICLOUD_KEY") == 0 && GameManager.Instance.nativeCloudAvailabilityFlag) {
                isShowingIcloudMessage = true;
                ShowMessageAboutDataInCloud(Utils.GetLocalizedString("_loc_cloudFoundChangesTitle").text,
                    Utils.GetLocalizedString("_loc_cloudFoundChangesText").text,
                    Utils.GetLocalizedString("_loc_cloudFoundChangesYesButton").text,
                    Utils.GetLocalizedString("_loc_cloudFoundChangesNoButton").text,
                    "iCloudMessageOk",
                    "iCloudMessageNo");
                return;
            }
        } else {
            isShowingIcloudMessage=false;
            PlayerPrefs.SetInt("SPECIAL_ICLOUD_KEY", 1);
        }

        if (PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY") == 1 && PlayerPrefs.GetInt("SPECIAL_ICLOUD_KEY") == 1 && GameManager.Instance.nativeCloudAvailabilityFlag) {
            UseCloudSendInCloud();
            NotificationCenter.getI.postNotification("ICLOUD_CHANGED_NOTIFY", null);
        }
        PlayerPrefs.Save();

    }

    private  bool CheckIfThereIsChangesInCloud() {
        // Returns true at the first cloud key that is missing locally or holds a different int; an
        // empty table gives false.
        foreach (KeyValuePair<string, int> item in tempHtableFromCloud) {
            if (!PlayerPrefs.HasKey (item.Key) || item.Value != PlayerPrefs.GetInt (item.Key)) {
                return true;
            }
        }
        return false;
    }

    public void GetCombinedWithLocalStringWithCloudString(string pString) {
        bool someoneLogged = Social.localUser.authenticated && ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer));
        if (PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY") == 1 && GameManager.Instance.nativeCloudAvailabilityFlag && someoneLogged) {
            // The table is kept in a field because GotSomethingFromCloud may stop for the dialog
            // and be re-entered later from iCloudMessageOk.
            tempHtableFromCloud = Utils.GetDictFromString (pString);
            tempFromCloud = pString;
            GotSomethingFromCloud();
        }
    }

    private void ApplyFromCloudSettingsFlags() {
        // Cloud values replace the local music, sound and blood settings in either direction.
        // After a local toggle this is skipped once: music switched off here stays off even if the
        // cloud holds 1.
        if (combineSettingsCloudFlags) {
            ApplyFlagFromCloud("MUSIC_SETTING_KEY");
            ApplyFlagFromCloud("SOUND_SETTING_KEY");
            ApplyFlagFromCloud("RED_BLOOD_STATE_KEY");
        }
        combineSettingsCloudFlags = true;
    }

    private void ApplyFlagFromCloud(string flag) {
        if (tempHtableFromCloud.ContainsKey(flag)) {
            PlayerPrefs.SetInt(flag, tempHtableFromCloud[flag]);
            GameManager.Instance.deviceDataSaves[flag] = tempHtableFromCloud[flag];
        }
    }

    private void UseCloudSendInCloud() {
        Debug.Log("use cloud data with compare");
        foreach (KeyValuePair<string, int> item in tempHtableFromCloud) {
            // When the cloud value and the local flag are both 1, the flag is cleared, spent bombs
            // rise by 50 and HandleCloudBombsSync(false) runs. The key still goes through the
            // merge below.
            if (item.Key == "ERROR_404_KEY" && item.Value == 1 && PlayerPrefs.GetInt("ERROR_404_LOCAL_KEY") == 1) {
                PlayerPrefs.SetInt("ERROR_404_LOCAL_KEY", 0);
                Minus50Bombs();
                GameManager.Instance.HandleCloudBombsSync(false);
            } else if (item.Key == "207_ERROR_WAS_SHOWED_KEY" && item.Value == 1 && PlayerPrefs.GetInt("207_ERROR_WAS_SHOWED_LOCAL_KEY") == 1) {
                PlayerPrefs.SetInt("207_ERROR_WAS_SHOWED_LOCAL_KEY", 0);
                Minus50Bombs();
                GameManager.Instance.HandleCloudBombsSync(false);
            }

            // Keys merge by the larger value: local 3 and cloud 5 gives 5, local 7 and cloud 5
            // stays 7, and a key missing locally takes the cloud value.
            if (!PlayerPrefs.HasKey (item.Key) || item.Value > PlayerPrefs.GetInt (item.Key)) {
                // The three settings keys are left to ApplyFromCloudSettingsFlags.
                if (item.Key != "MUSIC_SETTING_KEY" && item.Key != "SOUND_SETTING_KEY" && item.Key != "RED_BLOOD_STATE_KEY") {
                    PlayerPrefs.SetInt (item.Key, item.Value);
                    GameManager.Instance.deviceDataSaves[item.Key] = item.Value;
                } else {
                    // music, sounds and red blood stays as it is
                }
            }
        }
        // Merged before SetMusicAndSoundFromSettings so the audio follows the merged music and
        // sound values.
        ApplyFromCloudSettingsFlags();
        SetMusicAndSoundFromSettings();
        if (OptionsPanelController.Instance) {
            OptionsPanelController.Instance.ValidateSoundMusicButtons();
            OptionsPanelController.Instance.ValidateBloodButton();
        }
        // The merged dictionary goes back to the cloud, so both sides hold the same combined
        // state; this device's own claims now stand there, so its local flags are cleared.
        ApplyStringForCloudSaves(true);
        PlayerPrefs.SetInt("ERROR_404_LOCAL_KEY", 0);
        PlayerPrefs.SetInt("207_ERROR_WAS_SHOWED_LOCAL_KEY", 0);

    }

    private void Minus50Bombs() {
        // A missing total reads as 0, so the first call stores 50; a sum below zero is stored as
        // 0.
        int tbs = PlayerPrefs.GetInt ("TOTAL_BOMBS_SPENT_KEY");
        tbs += 50;
        if (tbs < 0) {
            tbs = 0;
        }
        PlayerPrefs.SetInt ("TOTAL_BOMBS_SPENT_KEY", tbs);
    }

    private void ApplyStringForCloudSaves(bool sendInCloud) {
        Debug.Log("make string for cloud");
        // Only keys mirrored into deviceDataSaves reach ICLOUD_SAVES_KEY and the cloud.
        string str = Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves);
        PlayerPrefs.SetString("ICLOUD_SAVES_KEY", str);
        if (sendInCloud){
            Debug.Log("and send it to cloud");
            GorFromUnityCombinedLocalAndCloudStrings(str);
        }
        PlayerPrefs.Save();
    }

}
