/*
 * Builds the level buttons of each active page tagged "EliminatorLevelPage" from states kept in
 * PlayerPrefs under "e" plus the button name, opens level 1 on first run, and picks the starting
 * page. The last level pressed is kept under "currentLevelEliminatorKey" and selects the page on
 * the next visit, unless the screen was opened from the main menu, which shows the last page with
 * an opened level. A short delay, a started flag and a scroll check keep presses from being taken
 * while the screen opens, while it scrolls or after one level was chosen.
 */
using UnityEngine;
using System;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class EliminatorLevelSelector : MonoBehaviour
{
    /// <summary>
    /// Static flags set from other screens, read once in Start and cleared there.
    /// </summary>
    public static bool needToOpenNewLevelsComingSoon = false;
    public static bool openedFromMainMenu = false;
    public static bool openingRoomSelectorFromMenu = true;
    public ScrollSnapRect _scrollSnapRect;
    public GameObject containerWithPages;
    public static bool needShiftToNextRoom = false;
    public GameObject loadingScreenPrefab;
    public AudioSource lsAS;
    /// <summary>
    /// Child index of the last page that has an opened level, or -1 if no page has one.
    /// </summary>
    int _firstOpened = -1;
    bool _isBackingToMainMenu, _levelStarted, _canEnterALevel, _isLoadingLevel;
    int _pages = 0;
    void Awake()
    {
        // The value is discarded; the line only reads GameManager.Instance before Start runs.
        GameManager __instance = GameManager.Instance;        
    }


    // Use this for initialization
    void Start ()
	{
        if (!PlayerPrefs.HasKey("e1"))
            PlayerPrefs.SetInt("e1", (int)LevelState.OPENED);
        InitButtonsHandler(null);

		// With no opened level, the last page is used.
		if (_firstOpened == -1)
			_firstOpened = _pages - 1;
        GameManager.Instance.gameState = GameState.LEVEL_SELECTOR;
        // Pages hold 20 levels each: level 21 gives ceil(1.05) - 1 = 1, level 20 gives 0, and no
        // saved level gives -1.
        int __currentPage = Mathf.CeilToInt(PlayerPrefs.GetInt("currentLevelEliminatorKey") / 20f) - 1;
        if (openedFromMainMenu)
        {
            openedFromMainMenu = false;
            __currentPage = _firstOpened;
        }
        _scrollSnapRect.startingPage = __currentPage;
        _scrollSnapRect.Init(_pages + 1);
        // The screen moves to the next page after 2 seconds, with the room change sound at 0.55
        // seconds.
        if (needToOpenNewLevelsComingSoon)
        {
            needToOpenNewLevelsComingSoon = false;           

            _scrollSnapRect.selfMoving = true;
            Invoke("_NextScreen", 2f);
            Invoke("_PlayChangingRoomSound", .55f);
        }
        else
        {           
            InitGame.Instance.PlayMusic(MusicType.MainMenu, false);
        }

        // Assumes every counted page holds 20 levels.
        GameManager.Instance.totalEliminstorLevels = _pages * 20;

        Invoke("_CanEnterALevel", .37f);

        // The buttons are set up again when this notification is posted.
        NotificationCenter.getI.addCallback("ICLOUD_CHANGED_NOTIFY", InitButtonsHandler);
        GameManager.Instance.SyncOrInitGP();
    }

    void InitButtonsHandler(object sender)
    {       
        // Each button's name is its level number, and Convert.ToInt16 throws if the name is not a
        // number in short range. A missing state is stored as CLOSED, and a later page with an
        // opened level overwrites _firstOpened.
        for (int childCount = containerWithPages.transform.childCount, pageChild = 0; pageChild < childCount; pageChild++)
        {
           
            var _page = containerWithPages.transform.GetChild(pageChild);
            if (_page.tag == "EliminatorLevelPage"  && _page.gameObject.activeSelf)
            {
                _pages++;

                var containerWithLevels = _page.GetChild(0);
                for (int i = 0; i < containerWithLevels.childCount; i++)
                {
                    var o = containerWithLevels.GetChild(i).gameObject;
                    var num = o.name;
                    var key = "e" + num;
                    if (!PlayerPrefs.HasKey(key))
                        PlayerPrefs.SetInt(key, (int)LevelState.CLOSED);
                    var state = (LevelState)PlayerPrefs.GetInt("e" + num);
                    o.GetComponent<LevelButtonController>().SetLevelButton(0, Convert.ToInt16(num), state, true);
                    if (state == LevelState.OPENED)
                        _firstOpened = pageChild;
                }
            }
        }
    }

    void _NextScreen()
    {        
        _scrollSnapRect.NextScreen();                         
    }

    void _PlayChangingRoomSound()
    {
        GameManager.Instance.PlaySound(lsAS);
        InitGame.Instance.PlayMenuMusicAfterPause(5.55f);
    }

    void _CanEnterALevel()
    {
        _canEnterALevel = true;
    }

    public void LevelButtonPressed(GameObject pLevelButton)
    {
        // Presses are ignored during the short delay after opening, once a level has started, and
        // while the pages are still scrolling.
        if (_levelStarted || !_canEnterALevel || !_scrollSnapRect.IsNotMoving())
        {            
            return;            
        }

        Debug.Log("level eliminator " + pLevelButton.name + " pressed");

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        // Set at once, so presses during the 0.2 second pause are ignored.
        _levelStarted = true;
        PlayerPrefs.SetInt("currentLevelEliminatorKey", System.Convert.ToInt16(pLevelButton.name));
        Invoke("_StartLevelAfterPause", 0.2f);
        _isLoadingLevel = true;

        Analytics.CustomEvent("Eliminator Level Button", new Dictionary<string, object>
        {
            { "level", PlayerPrefs.GetInt("currentLevelEliminatorKey")}
        });
        PlayerPrefs.Save();
    }

    void _StartLevelAfterPause()
    {
        Debug.Log("start level after pause");
        GameManager.Instance.StartEliminatorLevel();
        // Removes only this component, and its OnDestroy unregisters the notification callback.
        Destroy(this);
    }

    public void BackButtonPressed()
    {
        if (_isBackingToMainMenu)
            return;
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        _isBackingToMainMenu = true;
        InitGame.Instance.FadeInFadeOutAndLoadScene("_mainMenu", null);        
        Destroy(this);
    }

    void Update()
    {
        // Escape goes back only while no level is loading and the game is still in the level
        // selector state.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!_isLoadingLevel)
            {
                if ((GameManager.Instance.gameState == GameState.LEVEL_SELECTOR))
                    BackButtonPressed();
            }
        }
    }

    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("ICLOUD_CHANGED_NOTIFY", InitButtonsHandler);
    }
}
