/*
 * Drives the level-selection screen for the room stored under the "currentRoom" preference. Awake
 * picks that room's background, and Start marks each level button with its saved state and opens
 * input after a short delay. An accepted press records the chosen level, logs an analytics event
 * and posts a start notification carrying the button. Level states live in PlayerPrefs under keys
 * built as "c" + room + "-" + button name. Both exit paths destroy this component, and OnDestroy
 * removes the cloud-change callback registered in Start; Update turns the Escape key into a back
 * request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class LevelSelectorController : MonoBehaviour 
{
	public GameObject loadingScreenPrefab = null;
	public GameObject background;
	public GameObject[] levelButtons;
	
	private SpriteRenderer _backgroundSpriteRenderer;
	/// <summary>
	/// Read from preferences on each InitButtonsHandler call, so a cloud change re-reads the room
	/// too.
	/// </summary>
	private int _currentRoom;
	
	/// <summary>
	/// Set on the first accepted level press; blocks any later press in this scene.
	/// </summary>
	private bool _levelStarted;
	
	/// <summary>
	/// Stays false until _CanEnterALevel runs 0.37 s after Start, so taps made while the screen
	/// appears are ignored.
	/// </summary>
	private bool _canEnterALevel;
	
	/// <summary>
	/// The pressed button, later sent as the sender of START_LEVEL_NOTIFY.
	/// </summary>
	private GameObject _tempButton;
	
	/// <summary>
	/// Guards against a second back request, e.g. Escape arriving after the back button was tapped.
	/// </summary>
	private bool _isBackingToRooms;
	
	/// <summary>
	/// Set once a level press is accepted; keeps Escape from starting back navigation while a level
	/// loads.
	/// </summary>
	private bool _isLoadingLevel;
	
	#region MonoBehaviour.
	
	void Awake()
	{
		GameManager gm = GameManager.Instance;
		gm.bossLevelWasReseted = false;
		InitGame.Instance.dontStartMusicWhenValidation = false;
		
		_backgroundSpriteRenderer = background.GetComponent<SpriteRenderer>();
		// The path is the folder plus the room number, so room 3 gives
		// "levelSelectorBacks/selectorBack3"; GetInt returns 0 when the key was never stored.
		_backgroundSpriteRenderer.sprite = Resources.Load<Sprite>("levelSelectorBacks/selectorBack" + PlayerPrefs.GetInt("currentRoom"));
	}
	
	void Start()
	{
		// Called here with a null sender, and registered below as the ICLOUD_CHANGED_NOTIFY
		// callback so buttons redraw when saved data changes.
		InitButtonsHandler(null);
		
		PlayerPrefs.Save();
		
		// Opens level presses after a short delay.
		Invoke("_CanEnterALevel", 0.37f);
		
		InitGame.Instance.PlayMusic(MusicType.MainMenu, true);
		InitGame.Instance.SetMusicAndSoundFromSettings();
		
		GameManager.Instance.gameState = GameState.LEVEL_SELECTOR;
		
		NotificationCenter.getI.addCallback("ICLOUD_CHANGED_NOTIFY", InitButtonsHandler);
		
		GameManager.Instance.SyncOrInitGP();
		
		
		// A value of 1 requests one video interstitial on this screen; the flag is reset to 0
		// right after, so it fires only once per setting.
		if(PlayerPrefs.GetInt("ADS_FLAG_1_KEY") == 1)
		{
			GameManager.Instance.ShowInterstitialAd(AdType.VIDEO,null);
		}
		
		PlayerPrefs.SetInt("ADS_FLAG_1_KEY", 0);
		PlayerPrefs.Save();
	}
	
	#endregion
	
	#region LevelButtons.
	
	/// <summary>
	/// Seeds missing states (level 1 opened, any other unseen level closed), then passes room,
	/// level number and stored state to each button's LevelButtonController.
	/// </summary>
	void InitButtonsHandler(object sender)
	{
		_currentRoom = PlayerPrefs.GetInt("currentRoom");
		
		// Level 1 defaults to opened so every room has a playable entry; a stored value is left
		// untouched.
		if(!PlayerPrefs.HasKey("c" + _currentRoom + "-1")) PlayerPrefs.SetInt("c" + _currentRoom + "-1",(int)LevelState.LEVEL_STATE_OPENED);
	
		foreach(GameObject o in levelButtons)
		{
			string key = "c" + _currentRoom + "-" + o.name;
			
			if(!PlayerPrefs.HasKey(key)) PlayerPrefs.SetInt(key,(int)LevelState.LEVEL_STATE_CLOSED);
			
			// Button names must be numeric: Convert.ToInt16 throws FormatException for a
			// non-numeric name and OverflowException above 32767.
			o.GetComponent<LevelButtonController>().SetLevelButton(_currentRoom,Convert.ToInt16(o.name), (LevelState)PlayerPrefs.GetInt("c" + _currentRoom + "-" + o.name), false);
		}
	}
	
	#endregion
	
	void _CanEnterALevel()
	{
		_canEnterALevel = true;
	}
	
	public void LevelButtonPressed(GameObject __leveButton)
	{
		// A press counts only once per scene, only after the entry delay, and only while the game
		// state is LEVEL_SELECTOR.
		if(_levelStarted || !_canEnterALevel || GameManager.Instance.gameState != GameState.LEVEL_SELECTOR) return;
		
		Debug.Log("level " + __leveButton.name + " pressed");
		
		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		
		_levelStarted = true;
		
		// For example, button "7" in room 2 stores 7 here and sends the analytics level "2-7".
		PlayerPrefs.SetInt("currentLevelKey",Convert.ToInt16(__leveButton.name));
		
		_tempButton = __leveButton;
		
		_isLoadingLevel = true;

		string levelName = PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey");
		string eventName = "Cannon Level Button";
		var inEventParameters = new Dictionary<string, object>();
		inEventParameters.Add("level", levelName);
		Analytics.CustomEvent(eventName, inEventParameters);

		// Saved before handing off so the chosen level survives the scene change.
		PlayerPrefs.Save();

		_StartLevelAfterPause();
	}
	
	/// <summary>
	/// Runs immediately when called. It posts the start notification with the pressed button, then
	/// removes this component, which stops further presses and Escape handling.
	/// </summary>
	void _StartLevelAfterPause()
	{
		Debug.Log("start level after pause");
		
		NotificationCenter.getI.postNotification("START_LEVEL_NOTIFY", _tempButton);
		
		// Destroying the component triggers OnDestroy, which unregisters the cloud callback.
		Destroy(this);
	}
	
	public void BackToTheRoomSelectorButtonPressed()
	{
		if(_isBackingToRooms) return;
		
		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		
		_isBackingToRooms = true;
		
		// Sends this GameObject as the sender.
		NotificationCenter.getI.postNotification("BACK_TO_ROOM_SELECTOR_NOTIFY", gameObject);
		
		Destroy(this);
	}
	
	// DEBUG METHODS.
	#region Methods of the level selector. 

	public void DEBUG_passAllLevelsInTheRoom()
	{
		// Covers levels 1 through 20 only, marking each with the super state.
		for(int i = 1; i < 21; i++)
		{
			string key = "c" + PlayerPrefs.GetInt("currentRoom") + "-" + i.ToString();
			
			PlayerPrefs.SetInt(key, (int)LevelState.LEVEL_STATE_SUPER);
			
			// Mirrored into deviceDataSaves so the serialized copy written under ICLOUD_SAVES_KEY
			// matches PlayerPrefs.
			GameManager.Instance.deviceDataSaves[key] = (int)LevelState.LEVEL_STATE_SUPER;
		}
		
		PlayerPrefs.SetInt("room_" + PlayerPrefs.GetInt("currentRoom").ToString(), (int)RoomState.ROOM_STATE_FULL_COMPLETED);
		
		GameManager.Instance.deviceDataSaves["room_" + PlayerPrefs.GetInt("currentRoom").ToString()] = (int)RoomState.ROOM_STATE_FULL_COMPLETED;
		
		string nextRoomKey = "room_" + (PlayerPrefs.GetInt("currentRoom") + 1).ToString();
		
		// The next room opens when it is closed or was never stored; a room already opened or
		// completed keeps its state.
		if(PlayerPrefs.GetInt(nextRoomKey) == (int)RoomState.ROOM_STATE_CLOSED || !PlayerPrefs.HasKey(nextRoomKey))
		{
			PlayerPrefs.SetInt(nextRoomKey, (int)RoomState.ROOM_STATE_OPENED);
			
			GameManager.Instance.deviceDataSaves[nextRoomKey] = (int)RoomState.ROOM_STATE_OPENED;
		}
		
		
		PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
		
		PlayerPrefs.Save();
		
		// Reloads the selector scene so the buttons show the new states.
		SceneManager.LoadScene("_levelSelector");
	}
	
	public void DEBUG_closeAllLevelsExceptFirst()
	{
		// Resets the current room: level 1 opened, levels 2 to 20 closed, and the room itself
		// marked opened.
		PlayerPrefs.SetInt("c" + PlayerPrefs.GetInt("currentRoom") + "-" + 1, (int)LevelState.LEVEL_STATE_OPENED);
		
		GameManager.Instance.deviceDataSaves["c" + PlayerPrefs.GetInt("currentRoom") + "-" + 1] = (int)LevelState.LEVEL_STATE_OPENED;
		
		for(int i = 2; i < 21; i++)
		{
			string key = "c" + PlayerPrefs.GetInt("currentRoom") + "-" + i.ToString();
			
			PlayerPrefs.SetInt(key, (int)LevelState.LEVEL_STATE_CLOSED);
			
			GameManager.Instance.deviceDataSaves[key] = (int)LevelState.LEVEL_STATE_CLOSED;
		}
		
		PlayerPrefs.SetInt("room_" + PlayerPrefs.GetInt("currentRoom").ToString(), (int)RoomState.ROOM_STATE_OPENED);
		
		GameManager.Instance.deviceDataSaves["room_" + PlayerPrefs.GetInt("currentRoom").ToString()] = (int)RoomState.ROOM_STATE_OPENED;
		
		PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
		
		PlayerPrefs.Save();
		
		SceneManager.LoadScene("_levelSelector");
	}

	#endregion

	void Update()
	{
		// Escape is ignored while a level is loading or once the game state has left
		// LEVEL_SELECTOR.
		if(Input.GetKeyDown(KeyCode.Escape) && !_isLoadingLevel && GameManager.Instance.gameState == GameState.LEVEL_SELECTOR)
		{
			BackToTheRoomSelectorButtonPressed();
		}
	}
	
	void OnDestroy()
	{
		CancelInvoke("_StartLevelAfterPause");
		
		// Releases assets no longer referenced, such as the background sprite loaded through
		// Resources.
		Resources.UnloadUnusedAssets();
		
		// Matches the registration in Start.
		NotificationCenter.getI.removeCallback("ICLOUD_CHANGED_NOTIFY", InitButtonsHandler);
	}	
}
