/*
 * Runs the room picker screen. On start it reads each active room's saved state from PlayerPrefs,
 * styles the room image to match, and sets up the snapping scroller once. A tap or click near the
 * centre, made while the scroller is still and input is on, opens the current room if it is opened
 * or passed. Static fields carry state across scene loads: after a boss video the scroller starts
 * on that video's room, and needShiftToNextRoom runs a timed scroll to the next room with input
 * blocked. Room states are read again whenever the cloud-change notification fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class RoomSelectorController : MonoBehaviour
{
    public ScrollSnapRect _scrollSnapRect;
    public GameObject containerWithMonsters;
    public GameObject buttonVideoBoss;
    public AudioSource roomControllerAS;
    public static bool openingRoomSelectorFromMenu = true;
    /// <summary>
    /// Set true by _CanEnterARoom 0.37 s after Start; until then _CheckTouch ignores taps.
    /// </summary>
    private bool __canEnterARoom = false;

    /// <summary>
    /// True from Start until _NextScreen runs; while set, Update skips touch handling.
    /// </summary>
    private bool __selfMoving = false;

    /// <summary>
    /// Static, so a value set before this scene loads is still seen in Start.
    /// </summary>
    public static bool needShiftToNextRoom = false;
    public static bool openingFromVideo = false;
    /// <summary>
    /// Set by PlayBossVideo and consumed and reset by InitRoomsHandler, so only the next load
    /// starts on the video's room.
    /// </summary>
    public static int roomNeedToOpenFromVideo = 0;

	/// <summary>
	/// Stops a second back press from posting the notification again before Destroy takes effect.
	/// </summary>
	private bool _isBackingToMainMenu = false;

	// Use this for initialization
	void Start ()
    {
        GameManager.Instance.bossLevelWasReseted = false;
        InitRoomsHandler(null);
        InitGame.Instance.dontStartMusicWhenValidation = false;
        PlayerPrefs.Save();
        // Delay before taps may open a room, so a touch still ending from the previous screen is
        // not taken as a room tap.
        Invoke("_CanEnterARoom", 0.37f);

        if (needShiftToNextRoom)
        {
            InitGame.Instance.dontStartMusicWhenValidation = true;
            __selfMoving = true;
            _scrollSnapRect.selfMoving = true;
            // Timed sequence: change sound at 0.55 s, scroll to the next page at 2 s, input back
            // at 4 s.
            Invoke("_NextScreen", 2f);
            Invoke("enableDrag", 4f);
            Invoke("_PlayChangingRoomSound", 0.55f);
            // With the raycaster off, UI buttons stop, and every handler here that checks
            // rc.enabled returns early until enableDrag runs.
            rc.enabled = false;
        }

        GameManager.Instance.needToShowAboutBombsWasAdded = false;
        GameManager.Instance.gameState = GameState.ROOM_SELECTOR;

        // Removed again in OnDestroy.
        NotificationCenter.getI.addCallback("ICLOUD_CHANGED_NOTIFY", InitRoomsHandler);
        GameManager.Instance.SyncOrInitGP();

        GameManager.Instance.LoadInterstitialAd(AdType.VIDEO);
    }


    void enableDrag()
    {
        rc.enabled = true;
    }

    public GraphicRaycaster rc;
    /// <summary>
    /// Each active child of containerWithMonsters other than "newLevelsComing" stands for a room
    /// with key "room_" + its name. A missing key is written as CLOSED, so every counted room has a
    /// key afterwards. This also runs on the cloud notification, so it must stay safe to repeat.
    /// </summary>
    void InitRoomsHandler(System.Object sender)
    {
        bool __wasOpenedAndDontFinishedNowLevel = false;
        int startingPage = 0;

        int realLevelsRoomCount = 0;

        for (int i = 0, count = containerWithMonsters.transform.childCount; i < count; i++)
        {
            GameObject __room = containerWithMonsters.transform.GetChild(i).gameObject;

            if (!__room.activeSelf)
            {
                continue;
            }

            string __roomString = __room.name;

            if (__roomString != "newLevelsComing")
            {
                realLevelsRoomCount++;
                __roomString = "room_" + __roomString;

                if (PlayerPrefs.HasKey(__roomString))
                {
                    RoomState __roomState = (RoomState)PlayerPrefs.GetInt(__roomString);

                    SetRoomState(__room, __roomState);
                    if (__roomState == RoomState.OPENED)
                    {
                        __wasOpenedAndDontFinishedNowLevel = true;
                        startingPage = i;
                    }
                }
                else
                {
                    PlayerPrefs.SetInt(__roomString, (int)RoomState.CLOSED);
                    SetRoomState(__room, RoomState.CLOSED);
                }
            }
        }

        // Counts only active, non-placeholder children.
        GameManager.Instance.totalRoomsCount = realLevelsRoomCount;
        // The page is the saved "currentRoom" minus 1, matching the minus 1 in PlayBossVideo: a
        // saved 3 starts on page 2. With no key, GetInt returns 0, giving -1.
        _scrollSnapRect.startingPage = PlayerPrefs.GetInt("currentRoom") - 1;

        if (openingFromVideo) {
            _scrollSnapRect.startingPage = roomNeedToOpenFromVideo;
            openingFromVideo = false;
            roomNeedToOpenFromVideo = 0;
        }

        // Only the first run sets up the scroller, with one page more than the counted rooms;
        // later cloud-triggered runs only restyle the rooms.
        if (!snapInited)
        {
            _scrollSnapRect.Init(realLevelsRoomCount + 1);
            snapInited = true;
        }
	}

    private void _NextScreen()
    {
        __selfMoving = false;
        _scrollSnapRect.NextScreen();
    }

    private void _PlayChangingRoomSound()
    {
        GameManager.Instance.PlaySound(roomControllerAS);
        // The flag reset and the menu music resume both wait the same 5.55 s, so music does not
        // restart before the sound ends.
        Invoke("RestoreRomSelectorAfterChangingRoom", 5.55f);
        InitGame.Instance.PlayMenuMusicAfterPause(5.55f);
    }

    private void RestoreRomSelectorAfterChangingRoom()
    {
        InitGame.Instance.dontStartMusicWhenValidation = false;
    }

    private void _ResumeMenuMusic()
    {
        InitGame.Instance.PlayMusic(MusicType.MainMenu, false);
    }

    private void _CanEnterARoom()
    {
        __canEnterARoom = true;
    }

    private void SetRoomState(GameObject __room, RoomState __roomState)
    {
        Image __roomImage = __room.GetComponent<Image>();

        // Starts from the opened look; the CLOSED and PASSED branches swap the sprite.
        Sprite __roomSprite = __room.GetComponent<RoomPictureHolder>().openedSprite;
        // Set back first: a pack shown closed may have opened since (the cloud notification runs
        // this again).
        __roomImage.color = Color.white;

        if (__roomState == RoomState.CLOSED)
        {
            __roomSprite = __room.GetComponent<RoomPictureHolder>().closedSprite;
            __roomImage.color = Color.grey;

            // Keeps grey's RGB and sets alpha to 0.51, so closed rooms look faded.
            __roomImage.color = new Color(__roomImage.color.r, __roomImage.color.g, __roomImage.color.b, 0.51f);
        }
        else if (__roomState == RoomState.PASSED)
        {
            __roomSprite = __room.GetComponent<RoomPictureHolder>().completedSprite;
        }

        // Sizes the rect to the sprite's texture rect, so each state's art shows at its own pixel
        // size.
        __roomImage.rectTransform.sizeDelta = new Vector2(__roomSprite.textureRect.width, __roomSprite.textureRect.height);
        __roomImage.sprite = __roomSprite;

        // The child "medal" shows only when Utils reports the room's levels at PASSED_4.
        __roomImage.gameObject.transform.Find("medal").GetComponent<Image>().enabled = Utils.CheckStateLevelsOfRoom(__room.name, LevelState.PASSED_4);
    }

    public void BackButtonPressed()
    {
        if (!rc.enabled)
            return;

		if (_isBackingToMainMenu)
		{
			return;
		}

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		_isBackingToMainMenu = true;
        NotificationCenter.getI.postNotification("BACK_TO_MAIN_MENU_NOTIFY", gameObject);
		// Destroys only this component, not its GameObject; OnDestroy then clears the music flag
		// and unregisters the callback.
		Destroy(this);
    }

    public void RoomPressed()
    {
        if (!rc.enabled)
            return;

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        // Saved before the notification, so listeners can read the chosen room.
        PlayerPrefs.SetInt("currentRoom", _scrollSnapRect.GetCurrentRoom());

        NotificationCenter.getI.postNotification("ROOM_OPENED_NOTIFY", gameObject);

        PlayerPrefs.Save();

        Analytics.CustomEvent("Open Level Pack", new System.Collections.Generic.Dictionary<string, object> {
            { "pack", _scrollSnapRect.GetCurrentRoom() }
        });

		Destroy(this);
    }

    public void DEBUG_1(){
        GameManager.Instance.ShowInterstitialAd(AdType.REWARDED, null);
    }
    public void DEBUG_2(){
        GameManager.Instance.ShowInterstitialAd(AdType.VIDEO, null);
    }
    public void DEBUG_3(){
        GameManager.Instance.ShowInterstitialAd(AdType.INTERSTICIAL, null);
    }

    /// <summary>
    /// __pos is in world units; only x in (-4, 4) and y in (-2, 4) counts, so (0, 1) hits and (5,
    /// 0) does not.
    /// </summary>
    void _CheckTouch(Vector3 __pos)
    {
        if (!rc.enabled)
            return;

        if (!__canEnterARoom)
            return;
        
        if (__pos.x > -4 && __pos.x < 4 && __pos.y > -2 && __pos.y < 4)
        {
            int __currentRoom = _scrollSnapRect.GetCurrentRoom();

            // childCount includes inactive and placeholder children.
            if (__currentRoom == containerWithMonsters.transform.childCount) // if final scene
            {
                return;
            }

            RoomState __currentRoomState = (RoomState)PlayerPrefs.GetInt("room_" + _scrollSnapRect.GetCurrentRoom().ToString());

            if (__currentRoomState == RoomState.OPENED || __currentRoomState == RoomState.PASSED)
            {
                RoomPressed();
            }
        }
    }

    public void PlayBossVideo() {
        if (!rc.enabled)
            return;
        
        InitGame.Instance.dontStartMusicWhenValidation = true;

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        GameManager.Instance.gameState = GameState.VIDEO_BOSS;

        InitGame.Instance.musicAS.Stop();
        InitGame.Instance.StopMusicDelay();

        VideoBossController.currentBoss = _scrollSnapRect.GetCurrentRoom();
        VideoBossController.fromLevel = false;
        openingFromVideo = true;
        // Stored zero-based because InitRoomsHandler uses it directly as the scroller's starting
        // page.
        roomNeedToOpenFromVideo = _scrollSnapRect.GetCurrentRoom() - 1;
        needShiftToNextRoom = false;

        Analytics.CustomEvent("Play Boss Video", new System.Collections.Generic.Dictionary<string, object> {
            { "boss", _scrollSnapRect.GetCurrentRoom() }
        });

        InitGame.Instance.FadeInFadeOutAndLoadScene("_videoBoss", null);
    }

    void Update() 
    {
		// Input is read only when the scroller has settled, no scripted move is pending and the
		// raycaster is on.
		if (_scrollSnapRect.IsNotMoving() && !__selfMoving && rc.enabled)
		{
			// Desktop and editor builds use the left mouse button release; iOS and Android use the
			// end of the first touch.
			if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				if (Input.GetMouseButtonUp(0))
				{
					_CheckTouch(Camera.main.ScreenToWorldPoint(Input.mousePosition));
				}
			}
			else
			{
				if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended)
				{
					_CheckTouch(Camera.main.ScreenToWorldPoint(Input.touches[0].position));
				}
			}
		}

        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.gameState == GameState.ROOM_SELECTOR && rc.enabled)
        {
            BackButtonPressed();
        }

        // Read from PlayerPrefs every frame, so the boss video button follows the room under the
        // scroller and shows only for passed rooms.
        RoomState __currentRoomState = (RoomState)PlayerPrefs.GetInt("room_" + _scrollSnapRect.GetCurrentRoom().ToString());

        if (__currentRoomState == RoomState.PASSED)
        {
            buttonVideoBoss.SetActive(true);
        }
        else
        {
            buttonVideoBoss.SetActive(false);
        }

	}
    bool snapInited = false;

    void OnDestroy() {
        InitGame.Instance.dontStartMusicWhenValidation = false;
        // Releases assets no longer referenced, such as room sprites, once the picker is gone.
        Resources.UnloadUnusedAssets();

        NotificationCenter.getI.removeCallback("ICLOUD_CHANGED_NOTIFY", InitRoomsHandler);
    }
}
