/*
 * Runs the main menu scene. Start clears a leftover object, registers four notification callbacks
 * and sets the game state. The button handlers then open panels, load scenes and send analytics
 * events. Each open panel is kept in a private field, which blocks a second copy and is cleared by
 * the matching close path. The static uiOverManuPresent tells other menu objects that a panel
 * covers the menu. OnDestroy removes the same four callbacks that Start adds, so the two lists
 * must stay paired. A hidden sequence of logo presses, a shop open and an options open turns on
 * InitGame.DEBUG.
 */
using UnityEngine.Analytics;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across scene loads within one run. Start sets it only after
	/// its check, so the free-bombs message can appear on the first menu visit only.
	/// </summary>
	public static bool menuWasShowed;

    public GameObject shopButton;
    public GameObject SawObject;
	public GameObject OptionsPrefab;
    public GameObject ShopPrefab;
    public GameObject InfoPanel;
    public GameObject CloseGamePanelPrefab;
    public GameObject messageBoxAboutFreeBombsPrefab;
    public GameObject messageBoxAboutFreeBombs;
    public MessageBoxController messageBoxAboutFreeBombsCotroller;

    public Text bombsForSharing;

    public GameObject eliminatorButton;

    public GameObject logoRolyPoly;
    public GameObject logoMonsters;
    public Image logoGameIMG;

	/// <summary>
	/// Each of these is null while its panel is closed. The open methods use it to refuse a
	/// duplicate, and Update needs all four null before Escape shows the quit panel.
	/// </summary>
	GameObject _optionsPanel;
    GameObject _shopPanel;
    GameObject _infoPanel;
    GameObject _closeGamePanel;

	/// <summary>
	/// Counts rapid presses; dropDebugPresses resets it if 0.5 seconds pass without another press.
	/// </summary>
	int debugEnablerPressCount;
	/// <summary>
	/// The three flags form a sequence. More than 30 rapid presses set flag1, then opening the shop
	/// sets flag2, then opening options sets flag3, and one more press sets InitGame.DEBUG.
	/// </summary>
	bool debugFlag1;
	bool debugFlag2;
	bool debugFlag3;

	/// <summary>
	/// OnApplicationPause sets leftApp only while corutineFlag shows that OpenFacebookPage is
	/// running. The coroutine reads it to decide whether to skip its web fallback.
	/// </summary>
	bool leftApp;
	bool corutineFlag;


	/// <summary>
	/// MainMenuSawMovieClip reads this to skip the saw rotation while options or shop is open.
	/// Opening either panel sets it and closing either clears it.
	/// </summary>
	public static bool uiOverManuPresent = false;
	// Use this for initialization
	void Start ()
	{
		GameObject __work_back = GameObject.Find("work_back");
		
		if(__work_back)
		{
			GameObject.Destroy(__work_back);
		}

        // The shop button is hidden only when both keys hold 1.
        if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1 && PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") == 1)
        {
            shopButton.SetActive(false);
        }

		NotificationCenter.getI.addCallback("CLOSE_OPTIONS_NOTIFY", _CloseOptions);
        NotificationCenter.getI.addCallback("CLOSE_SHOP_NOTIFY", _CloseShop);
        NotificationCenter.getI.addCallback("OPEN_INFO_PANEL_NOTIFY", OpenInfoPanel);
        NotificationCenter.getI.addCallback("CLOSE_INFO_PANEL_NOTIFY", CloseInfoPanel);
        
		InitGame.Instance.PlayMusic (MusicType.MainMenu, true);
        GameManager.Instance.gameState = GameState.MAIN_MENU;

        PlayerPrefs.Save();

        bombsForSharing.text = "+" + 50;

        _ValidateBombsForSharing();

        // The eliminator button shakes in a loop from the second launch until the eliminator
        // levels are first opened. EliminatorButtonPressed writes OPENED_ELIMINATOR_LEVELS_KEY,
        // which ends the shaking.
        if (!PlayerPrefs.HasKey("OPENED_ELIMINATOR_LEVELS_KEY") && PlayerPrefs.HasKey("GAME_WAS_STARTED_SECOND_TIME_KEY"))
        {
            iTween.ShakeRotation(eliminatorButton, iTween.Hash("name", "shakePlusTween","amount", new Vector3(0, 0, 3), "islocal", true, "looptype", iTween.LoopType.loop, "time", 1, "ignoretimescale", true));
        }

        // Needs a pending flag, a positive bombWasAdded, HAS_ERROR_BUG_KEY not equal to 1, and no
        // earlier menu visit in this run. ShowMessageAboutFreeBombsHandler clears the pending
        // flag.
        if (GameManager.Instance.needToShowAboutBombsWasAdded && PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") != 1 && !menuWasShowed && GameManager.Instance.bombWasAdded > 0)
        {
            ShowMessageAboutFreeBombsHandler();
        }

        menuWasShowed = true;
        Resources.UnloadUnusedAssets();

        Debug.Log("main menu memory  " + System.GC.GetTotalMemory(true));

        // Re-checks every 0.5 seconds, so the sharing label hides soon after ERROR_404_KEY becomes
        // 1.
        InvokeRepeating("_ValidateBombsForSharing", 0.5f, 0.5f);
    }

	public void pressDebugEnablerHandler()
	{
		if(!InitGame.debugEnabled) { return; }

		// The reset is cancelled and rescheduled on each press, so the count grows only while
		// presses come less than 0.5 seconds apart. The 31st such press sets debugFlag1.
		CancelInvoke("dropDebugPresses");
		debugEnablerPressCount ++;

		if(debugEnablerPressCount > 30)
		{
			logoGameIMG.color = Color.black;
			debugFlag1 = true;
		}

        // Checked on every press, so once OpenOptions has set debugFlag3, a single press turns the
        // logo red and enables debug mode.
        if (debugFlag3)
        {
            logoGameIMG.color = Color.red;
            InitGame.DEBUG = true;
        }

		Invoke("dropDebugPresses",0.5f);
	}

	void dropDebugPresses()
	{
		debugEnablerPressCount = 0;
	}

    void ShowMessageAboutFreeBombsHandler()
    {
        messageBoxAboutFreeBombs = Instantiate(messageBoxAboutFreeBombsPrefab);
        messageBoxAboutFreeBombsCotroller = messageBoxAboutFreeBombs.GetComponent<MessageBoxController>();
        // The text joins the first localized part, the count and the second part with spaces; for
        // example, a count of 50 sits between the two parts.
        messageBoxAboutFreeBombsCotroller.SetText(Utils.GetLocalizedString("_loc_freeBombsAddedText1").text + " " + GameManager.Instance.bombWasAdded.ToString() + " " + Utils.GetLocalizedString("_loc_freeBombsAddedText2").text);
        // MessageBoxController runs this callback on close, which clears the reference kept here.
        messageBoxAboutFreeBombsCotroller.actionByClose = CloseMessageBoxAboutFreeBombHandler;

        GameManager.Instance.needToShowAboutBombsWasAdded = false;
    }

    void CloseMessageBoxAboutFreeBombHandler()
    {
        messageBoxAboutFreeBombsCotroller = null;
    }

    void ShakeLogoRolyPolyRepeat()
    {
        iTween.ShakeScale(logoRolyPoly, iTween.Hash("name", "shakeMonstersTween", "amount", new Vector3(0.01f,0.01f,0), "islocal", true, "time", 1, "ignoretimescale", false));

        // Reschedules itself after 7 to 9 whole seconds, because the integer Random.Range excludes
        // its upper bound.
        Invoke("ShakeLogoRolyPolyRepeat", Random.Range(7,10));
    }

    void ShakeLogoMonstersRepeat()
    {
        iTween.ShakeScale(logoMonsters, iTween.Hash("name", "shakeRolyPolyTween","amount", new Vector3(0.01f, 0.01f, 0), "islocal", true, "time", 1, "ignoretimescale", false));
        // Same self-rescheduling, here after 12 to 15 seconds.
        Invoke("ShakeLogoMonstersRepeat", Random.Range(12,16));
    }

    void _ValidateBombsForSharing()
    {
        // Only hides the label; nothing in this controller shows it again once ERROR_404_KEY is 1.
        if (PlayerPrefs.GetInt("ERROR_404_KEY") == 1)
        {
            bombsForSharing.gameObject.SetActive(false);
        }
    }

    public void PlayButtonPressed()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        Debug.Log("total memory in main meny: " + System.GC.GetTotalMemory(true));

        // This handler only plays a sound, logs and posts; whoever listens for PLAY_GAME_NOTIFY
        // starts the game.
        NotificationCenter.getI.postNotification("PLAY_GAME_NOTIFY", gameObject);

        Analytics.CustomEvent("Play Cannon Game");
    }

    public void AchievementsButtonPressed()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        Analytics.CustomEvent("Achievements");

        GameManager.Instance.ShowAchievements();
    }

    public void DEBUG_ShowCloudMessage()
    {
        InitGame.Instance.isShowingIcloudMessage = true;

        InitGame.ShowMessageAboutDataInCloud(
            Utils.GetLocalizedString("_loc_cloudFoundChangesTitle").text,
            Utils.GetLocalizedString("_loc_cloudFoundChangesText").text,
            Utils.GetLocalizedString("_loc_cloudFoundChangesYesButton").text,
            Utils.GetLocalizedString("_loc_cloudFoundChangesNoButton").text,
            "EmptyMethod",
            "EmptyMethod"
        );
    }


    public void DEBUG_ScheduleNotify()
    {
        // Cancelling first leaves only this one notification pending.
        InitGame.CancelAllLocalNotify();

        InitGame.SetShceduledNotify(
            Utils.GetLocalizedString("_loc_notifyTitle").text,
            Utils.GetLocalizedString("_loc_notifyText").text,
            20
        );
    }



    public void DEBUG_ClearGameProgress()
    {
        GameManager.Instance.ClearProgress();
    }


    public void DEBUG_ClearProgress()
    {
        GameManager.Instance.ClearCloudProgress();
    }


    public void DEBUG_ShowMessageFreeBombs()
    {
        ShowMessageAboutFreeBombsHandler();
    }

    public void EliminatorButtonPressed()
    {
        Debug.Log("Eliminator button pressed");

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        EliminatorLevelSelector.openedFromMainMenu = true;

        // Saved at once, so the eliminator button stops shaking on later menu visits.
        PlayerPrefs.SetInt("OPENED_ELIMINATOR_LEVELS_KEY", 1);
        PlayerPrefs.Save();

        InitGame.Instance.FadeInFadeOutAndLoadScene("_levelsEliminatorSelector", null);

        Analytics.CustomEvent("Play Eliminator Game");
        
        // Removes only this component, not its GameObject. OnDestroy then unregisters the
        // notification callbacks as the scene changes.
        Destroy(this);
    }

	//Show options panel
	public void OpenOptions()
	{
		// A press while the panel already exists does nothing, and that includes the debug flag
		// steps below.
		if (_optionsPanel)
		{
			return;
		}

		uiOverManuPresent = true;

		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        _optionsPanel = Instantiate(OptionsPrefab);

        Analytics.CustomEvent("Options");
		
        GameManager.Instance.gameState = GameState.OPTIONS;

		// The reset runs before the flag2 check. With flag3 set, this open clears all three flags,
		// and because flag2 is now false, flag3 is not set again.
		if (debugFlag3)
		{
			debugFlag1 = false;
			debugFlag2 = false;
			debugFlag3 = false;
		}

		if (debugFlag2)
		{
			debugFlag3 = true;
		}
	}
	
    void _CloseOptions(object sender)
	{
		if (_optionsPanel == null)
		{
			return;
		}
        
		uiOverManuPresent = false;

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		// The panel is not destroyed here, only told to move out. Clearing the field lets
		// OpenOptions create a new instance.
		_optionsPanel.GetComponent<OptionsPanelController>().MovePanel(false);
		_optionsPanel = null;
		
        GameManager.Instance.gameState = GameState.MAIN_MENU;
	}

    public void OpenShop()
	{
        if (_shopPanel)
		{
			return;
		}

		uiOverManuPresent = true;

		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        _shopPanel = Instantiate(ShopPrefab);

        Analytics.CustomEvent("Shop");
		
        GameManager.Instance.gameState = GameState.SHOP;

		// As in OpenOptions, the reset runs before the advance. A second shop open while flag2 is
		// set clears flags 1 and 2, so the sequence restarts from the 31 presses.
		if (debugFlag2)
		{
			debugFlag1 = false;
			debugFlag2 = false;
		}

		if (debugFlag1)
		{
			debugFlag2 = true;
		}
	}
	
    void _CloseShop(object sender)
	{
        if (_shopPanel == null)
		{
			return;
		}
        
		uiOverManuPresent = false;

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        // Both fields are set before MovePanel(false) starts the move.
        _shopPanel.GetComponent<ShopPanelController>().tempActionAfterDrop = null;
        _shopPanel.GetComponent<ShopPanelController>().shouldBeDestroyedWhenDropUp = true;
		_shopPanel.GetComponent<ShopPanelController>().MovePanel(false);
		_shopPanel = null;
		
        GameManager.Instance.gameState = GameState.MAIN_MENU;
	}

    public void OpenInfoPanel(object sender)
    {
        if (_infoPanel)
		{
			return;
		}

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		// Needs the options panel open, because the next line uses _optionsPanel. The info panel
		// itself is created only after the fade closes, in _OpenInfoPanelAfterFade.
		InitGame.Instance.loadingScreenController.FadeClose(_OpenInfoPanelAfterFade);
		_optionsPanel.GetComponent<OptionsPanelController>().SetActiveButtons(false);

        Analytics.CustomEvent("Credits");

        GameManager.Instance.gameState = GameState.INFO_PANEL;
    }
	
	void _OpenInfoPanelAfterFade()
	{
        _infoPanel = Instantiate(InfoPanel);
        InitGame.Instance.loadingScreenController.FadeOpen(null);
	}

    public void CloseInfoPanel(object sender)
	{
        if (_infoPanel == null)
		{
			return;
		}

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        // The options buttons are re-enabled at once. The info panel is destroyed and the state
        // returns to OPTIONS only after the fade closes.
        InitGame.Instance.loadingScreenController.FadeClose(_CloseInfoPanelAfterFade);
		_optionsPanel.GetComponent<OptionsPanelController>().SetActiveButtons(true);
	}
	
	void _CloseInfoPanelAfterFade()
	{
        Destroy(_infoPanel);
        _infoPanel = null;

		InitGame.Instance.loadingScreenController.FadeOpen(null);
        GameManager.Instance.gameState = GameState.OPTIONS;
	}

	public void ShareButtonPressed()
	{
        // Only the first share, while ERROR_404_KEY is still 0, adds the 50 the label shows; for
        // example, ERR_ERR_99112_SYS_KEY goes from 120 to 170. ERROR_404_KEY is set to 1 below, so
        // later presses skip this block.
        if (PlayerPrefs.GetInt("ERROR_404_KEY") == 0)
        {
            //give bombs for 404 sharing
            PlayerPrefs.SetInt("ERROR_404_LOCAL_KEY", 1);
            PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY") + 50);
            GameManager.Instance.HandleCloudBombsSync(true);
        }

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        // The flag goes into PlayerPrefs and into deviceDataSaves. The serialized form of
        // deviceDataSaves is stored under ICLOUD_SAVES_KEY before the cloud sync.
        PlayerPrefs.SetInt("ERROR_404_KEY", 1);
        GameManager.Instance.deviceDataSaves["ERROR_404_KEY"] = 1;
        PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
        PlayerPrefs.Save();
        InitGame.SyncCloud();

        _ValidateBombsForSharing();
        AchievementsController.Instance.CheckAchievements();

        Analytics.CustomEvent("Facebook");
        // Stopping by name first keeps only one OpenFacebookPage running. A stop by name only
        // matches a coroutine that was started by name.
        StopCoroutine("OpenFacebookPage");
        StartCoroutine("OpenFacebookPage");
	}

    IEnumerator OpenFacebookPage()
    {
        corutineFlag = true;
        // Tries the app-scheme address on iPhone or Android. On other platforms nothing opens
        // here, and the web address follows after one second.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("fb://profile/100000000000");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("fb://page/100000000000");
        }

        // If opening the app paused this one during the wait, OnApplicationPause has set leftApp
        // and the web address is skipped.
        yield return new WaitForSeconds(1);

        if (!leftApp)
        {
            Application.OpenURL("http://www.facebook.com/100000000000");
        }

        leftApp = false;
        corutineFlag = false;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && corutineFlag)
        {
            leftApp = true;
        }
    }

    //called each frame by update to handle input
    void Update()
    {
        // Android handle back button
        if (Input.GetKeyDown(KeyCode.Escape) &&
            GameManager.Instance.gameState == GameState.MAIN_MENU &&
            _infoPanel == null &&
            _shopPanel == null &&
            _optionsPanel == null &&
            _closeGamePanel == null
            )
        {
            _ShowQuitGameMessage();
        }

        // check if the user already authenticated
        if (Social.localUser != null && !Social.localUser.authenticated)
        {
            PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 0);
        }
        else
        {
            PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 1);
        }
    }

    void _ShowQuitGameMessage()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        _closeGamePanel = Instantiate(CloseGamePanelPrefab);
        // Gives the quit panel a way back to CloseQuitGameMessage, which destroys the panel and
        // clears the field so Escape works again.
        _closeGamePanel.GetComponent<QuitGameMessage>()._mainMenuController = this;
    }

    public void CloseQuitGameMessage()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        Destroy(_closeGamePanel);
        _closeGamePanel = null;
    }

    void OnDestroy()
    {
        Resources.UnloadUnusedAssets();

        NotificationCenter.getI.removeCallback("CLOSE_OPTIONS_NOTIFY", _CloseOptions);
        NotificationCenter.getI.removeCallback("CLOSE_SHOP_NOTIFY", _CloseShop);
        NotificationCenter.getI.removeCallback("OPEN_INFO_PANEL_NOTIFY", OpenInfoPanel);
        NotificationCenter.getI.removeCallback("CLOSE_INFO_PANEL_NOTIFY", CloseInfoPanel);
    }
}
