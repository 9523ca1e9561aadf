/*
 * Drives the in-level pause panel: it shows the level number, reflects music and sound settings,
 * and keeps a bomb counter, refill timer and shaking plus button current by re-running
 * _UpdateCounter on every UPDATE_GLOBAL_TIME_COUNTER notification. Start reads the stored count
 * and the label's original scale before registering that callback, and OnDestroy unregisters it.
 * Button handlers play a click, post notifications or call LevelController and InitGame, and log
 * Unity Analytics custom events. Reset, back-to-selector and the hardware back button share the
 * canInteract guard, which nothing here sets back to true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PauseMenuController : PanelBase {
	public GameObject bombAddingImage;
	public GameObject bombSmallImage;
	public GameObject plusButton;
	public Image soundButton;
	public Image musicButton;
	public Text _numLevel;
	public Text bombCountLabel;
	public Text timerBombs;
	public Text bombsWillBeAdded;
	public Button shopButton;
	public Image shopButtonImage;
	
	public RectTransform soundButtonRect;
	public RectTransform musicButtonRect;
	public RectTransform shopButtonRect;
	public RectTransform resetButtonRest;
	public RectTransform backLevelSelectorButtonRect;
	
	public float scaleForUpdateBomb = 1.3f;
	/// <summary>
	/// Label scale captured in Start; each pulse shrinks back to this size.
	/// </summary>
	private float _oldBombCountLabelScale;

	private bool _isDownSizing;
	
	public float soundYspec;
	public float musicYspec;
	public float shopYspec;
	public float resetYspec;
	public float backLevelsYspec;	
	public float numYspec;
	
	private int _bombsCount;
	
	/// <summary>
	/// One-shot guard for exit actions; once false, reset, back and back-button presses are
	/// ignored.
	/// </summary>
	private bool canInteract = true;
	/// <summary>
	/// Tracks whether the looping shake tween is running so it is not restarted on every counter
	/// tick.
	/// </summary>
	private bool plusIhShaking;
	
	void Start() {
		InitPanel();
		
		GameManager.Instance.HandleCloudBombsSync(true);
		// Captured before the first _UpdateCounter so any pulse has the unscaled size to return
		// to.
		_oldBombCountLabelScale = bombCountLabel.rectTransform.localScale.x;
		
		// Without a LevelController the panel skips level number, settings and counter setup and
		// never registers the timer callback.
		if (!LevelController.levelController) {
			return;
		}
		
		if (LevelController.levelController.eliminatorLevel) {
			_numLevel.text = "- " + PlayerPrefs.GetInt("currentLevelEliminatorKey").ToString () + " -";
		} else {
			_numLevel.text = PlayerPrefs.GetInt("currentRoom") + "-" + PlayerPrefs.GetInt("currentLevelKey");
		}
		
		bombsWillBeAdded.text = "+" + 1;
				
		InitGame.Instance.SetMusicAndSoundFromSettings();
		GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);
		
		// Seeding _bombsCount here means only later increases trigger the label pulse.
		_bombsCount = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");
		
		// At 50 or more the refill timer is hidden.
		if (_bombsCount >= 50) {
			timerBombs.enabled = false;			
		}
		
		_UpdateCounter(null);
				
		NotificationCenter.getI.addCallback("UPDATE_GLOBAL_TIME_COUNTER", this._UpdateCounter);	
	}

	/// <summary>
	/// anchoredPosition is a struct property, so it is copied, changed and written back; assigning
	/// .y on it directly would not compile.
	/// </summary>
	private void _SetYForRect(RectTransform __rect, float __y){
		Vector2 tempPos = __rect.anchoredPosition;		
		tempPos.y = __y;
		
		__rect.anchoredPosition = tempPos;
	}
	
	private void _UpdateCounter(System.Object sender) {
		GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);
				
		if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1 && PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") == 1) {
			shopButton.enabled = false;			
			shopButtonImage.color = Constants.DISABLED_COLOR;
		}
		
		// When this pref equals 1 the bomb widgets are hidden and the remaining controls move to
		// the alternate Y values, and the method returns before any count or timer work.
		if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1) {
			bombAddingImage.SetActive(false);
			bombSmallImage.SetActive(false);
			plusButton.SetActive(false);			
			bombCountLabel.enabled = false;	
			timerBombs.enabled = false;
			bombsWillBeAdded.enabled = false;
			
			_SetYForRect(soundButtonRect, soundYspec);
			_SetYForRect(musicButtonRect, musicYspec);
			_SetYForRect(shopButtonRect, shopYspec);
			_SetYForRect(resetButtonRest, resetYspec);
			_SetYForRect(backLevelSelectorButtonRect, backLevelsYspec);			
			_SetYForRect(_numLevel.rectTransform, numYspec);
			
			return;
		}
		
		GameManager.Instance.HandleCloudBombsSync(false);
		
		int currentBombCount = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");
		
		bombCountLabel.text = currentBombCount.ToString();
		
		// Example: with an original scale of 1 and scaleForUpdateBomb 1.3, the label jumps to 1.3
		// and tweens back to 1 over one second; ignoretimescale keeps it running regardless of
		// Time.timeScale.
		if (currentBombCount > _bombsCount) {
			_bombsCount = currentBombCount;
			
			Vector3 tempScale = bombCountLabel.rectTransform.localScale;			
			tempScale.x = scaleForUpdateBomb * _oldBombCountLabelScale;
			tempScale.y = scaleForUpdateBomb * _oldBombCountLabelScale;
			
			bombCountLabel.rectTransform.localScale = tempScale;
			
			iTween.ScaleTo (
				bombCountLabel.gameObject,
				iTween.Hash(
					"name", "scaleToLabel",
					"scale", new Vector3(_oldBombCountLabelScale, _oldBombCountLabelScale, _oldBombCountLabelScale),
					"time", 1,
					"ignoretimescale", true
				)
			);
			
			// Stops every iTween on the plus button, including the shake, when the count rises.
			iTween.Stop(plusButton);
		}
		
		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1 || currentBombCount >= 50) {
			timerBombs.enabled = false;
			bombSmallImage.SetActive(false);
			bombsWillBeAdded.enabled = false;
		}
		
		// The shake starts only when the count is zero or less and is not already running; any
		// positive count stops it.
		if (currentBombCount <= 0 && !plusIhShaking) {
			_ShakePlusButton();
		}
		
		if (currentBombCount > 0) {
			StopPlusButtonShaking();
		}
				
		// Counts down from 90 seconds since the last stored time; with 25 seconds elapsed, 65
		// remain, giving 0 hours, 1 minute, 5 seconds and the text "01:05".
		int seconds = 90 - GameManager.Instance.GetSecondsSinceLastStoreTimeForBombs();
		int hours = Mathf.FloorToInt(seconds / 3600f);
		int minutes = Mathf.FloorToInt((seconds - (hours * 3600)) / 60);
		int addingSeconds = seconds - (hours * 3600) - (minutes * 60);
		
		timerBombs.text = string.Format(
			"{0:00}:{1:00}",
			minutes,
			addingSeconds
		);
		
	}
	
	private void _ShakePlusButton() {
		// Loops a 9-degree local Z shake each second, ignoring time scale, until
		// StopPlusButtonShaking calls iTween.Stop.
		iTween.ShakeRotation (
			plusButton,
			iTween.Hash (
				"name", "shakePlusTween",
				"amount", new Vector3 (0, 0, 9f),
				"islocal", true,
				"looptype", iTween.LoopType.loop,
				"time", 1,
				"ignoretimescale", true
			)
		);
		
		plusIhShaking = true;
	}
	
	public void StopPlusButtonShaking() {		
		iTween.Stop(plusButton);
		
		plusIhShaking = false;
	}
	
	public void ClosePauseMenu() {
		NotificationCenter.getI.postNotification ("LEVEL_RESUME_NOTIFY", gameObject);
	}
	
	public void ResetLevel() {
		if (!LevelController.levelController) {
			return;
		}
		
		if (!canInteract) {
			return;
		}
		// Cleared before any work so a second tap during the reset does nothing.
		canInteract = false;
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		
		// The analytics label names the room and level, or only the eliminator level number on an
		// eliminator level.
		String tempState = "reset cannon level " + PlayerPrefs.GetInt ("currentRoom") + "-" + PlayerPrefs.GetInt ("currentLevelKey");
		if (LevelController.levelController.eliminatorLevel) {
			tempState = "reset eliminator level " + PlayerPrefs.GetInt("currentLevelEliminatorKey");
		}		
		String tempEvent = "Reset Level in pause";
		
		Analytics.CustomEvent(tempEvent, new Dictionary<string, object>
	    {
			{ "level", tempState }
	    });
		
		LevelController.levelController.ResetLevelHandler();
		Destroy(this);
	}
	
	public void BackToLevelSelector() {
		
		if (!canInteract) {
			return;
		}
		canInteract = false;
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		
		NotificationCenter.getI.postNotification ("BACK_TO_LEVEL_SELECTOR_FROM_LEVEL", gameObject);
		
		Destroy(this);
	}
	
	public void MusicSwitch() {		
		// Returns without toggling, click sound or analytics when InitGame.IsIpodMusicPlaying() is
		// true.
		if (InitGame.IsIpodMusicPlaying()) {
			return;
		}
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
				
		InitGame.Instance.MusicSwitchHandler();
		
		GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);
		
		// The pref is read after the toggle, so the event records the new state.
		String tempState = "off";
		if (PlayerPrefs.GetInt("MUSIC_SETTING_KEY") == 1) {
			tempState = "on";
		}
		
		String tempEvent = "Music Turn";

		Analytics.CustomEvent(tempEvent, new Dictionary<string, object>
	    {
			{ "state", tempState }
	    });
	}
	
	public void SoundSwitch() {		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		
		InitGame.Instance.SoundSwitchHandler();
		
		GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);
		
		String tempState = "off";
		if (PlayerPrefs.GetInt("SOUND_SETTING_KEY") == 1) {
			tempState = "on";
		}
		
		String tempEvent = "Sound Turn";
		
		Analytics.CustomEvent(tempEvent, new Dictionary<string, object>
	    {
			{ "state", tempState }
	    });
	}
	
	public override void BackPuttonPressed () {
		if (!canInteract) {
			return;
		}
		canInteract = false;
		
		if (GameManager.Instance.gameState != GameState.PAUSE) {
			return;
		}
				
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		
		ClosePauseMenu ();
	}
	
	public void OpenShop() {		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		
		OpenShopActual ();
	}
	
	/// <summary>
	/// Posts the shop notification and logs the event without the click sound that OpenShop plays
	/// first.
	/// </summary>
	public void OpenShopActual() {		
		NotificationCenter.getI.postNotification ("OPEN_SHOP_NOTIFY", gameObject);
		
		Analytics.CustomEvent("Shop");
	}
	
	/// <summary>
	/// Unregisters the callback added in Start so later UPDATE_GLOBAL_TIME_COUNTER posts no longer
	/// reach this panel.
	/// </summary>
	void OnDestroy() {		
		NotificationCenter.getI.removeCallback("UPDATE_GLOBAL_TIME_COUNTER", this._UpdateCounter);	
	}
}
