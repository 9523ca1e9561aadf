/*
 * Drives the in-level HUD: a fader mask, the pause button, the boss health bar and countdown, and
 * a "no more bombs" prompt with a shop shortcut. InitUILevel must run first, because it caches the
 * pause Button component that the enable and disable helpers use. It also hides the prompt, shop
 * button and health bar, and sets the fader fully covered. Those helpers switch interaction at
 * once and set a flag, and Update then eases the button image's alpha toward 0 or 1. While the
 * bombs prompt is shown, Update pulses it, and the shop button becomes clickable and starts
 * shaking 2.4 s after it appears.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using RandomchaosLtd.SAUIM;

public class LevelUIController : PanelBase
{
	public SoftMaskScript fader;
	
	public Text noMoreBombsText;
	
	public Image pauseButton;
	public RectTransform touchAreaOfPauseButton;
	
	public Text timerOfStartBossLevel; 
	
	public RectTransform healthBarParent;
	public Image healthBar;
	
	public AudioSource audioSourceLevelUI;
	public AudioClip countdownUsual;
	public AudioClip countdownFinal;
	
	public Button shopButton;

	public GameObject semiTransparent;
	
	private Button _pauseButtonC;
	
	/// <summary>
	/// Callback run once the fade-out coroutine brings CutOff to zero.
	/// </summary>
	private System.Action _actionAfterFadeOut;
	
	/// <summary>
	/// After either helper runs, exactly one of these two flags is true, and Update lerps alpha
	/// toward the matching target.
	/// </summary>
	private bool _isDisablingPauseButton;
	private bool _isEnablingPauseButton;
	/// <summary>
	/// Pulse direction for noMoreBombsText: true fades down toward 0.7, false rises toward 1.
	/// </summary>
	private bool _isFadeNoMoreBombsText;
	
	public void InitUILevel()
	{
		InitPanel(null);
		
		// Without a LevelController only InitPanel runs, and _pauseButtonC stays unassigned.
		if(!LevelController.levelController) return;
		
		// The touch area is scaled by the level-supplied factor on x and y; z stays 1.
		touchAreaOfPauseButton.localScale = new Vector3(LevelController.levelController.scaleForPauseButtonArea,LevelController.levelController.scaleForPauseButtonArea,1.0f);
		_pauseButtonC = pauseButton.gameObject.GetComponent<Button>();
		noMoreBombsText.enabled = false;
		
		timerOfStartBossLevel.enabled = false;
		
		shopButton.gameObject.SetActive(false);
		semiTransparent.SetActive(false);
		
		ActiveHealthBar(false);
		
		// CutOff 1 is the fully covered start value that _FadingOut lowers.
		fader.CutOff = 1.0f;
	}
	
	public void FadeOutFader(System.Action pActionAfterFadeOut)
	{
		_actionAfterFadeOut = pActionAfterFadeOut;
		
		StartCoroutine(_FadingOut());
	}
	
	/// <summary>
	/// Lowers CutOff by 0.01 per step with a 0.01 s wait, about 100 steps; each wait lasts at least
	/// one frame, so the fade usually takes longer than one second. The callback is invoked without
	/// a null check.
	/// </summary>
	IEnumerator _FadingOut()
	{
		while(fader.CutOff > 0.0f)
		{
			fader.CutOff -= 0.01f;
			
			yield return new WaitForSeconds(0.01f);
		}
		
		_actionAfterFadeOut();
	}
	
	public void ActiveHealthBar(bool __isActive)
	{
		healthBarParent.gameObject.SetActive(__isActive);
	}
	
	public void SetTimerNumer(int __numer)
	{
		// A count of 0 plays the final clip and any other number plays the usual one, e.g. 3, 2, 1
		// usual, then 0 final.
		if(__numer == 0) audioSourceLevelUI.clip = countdownFinal;
		else audioSourceLevelUI.clip = countdownUsual;
		
		GameManager.Instance.PlaySound(audioSourceLevelUI);
		
		timerOfStartBossLevel.text = __numer.ToString();
	}
	
	public void ShakeHealthBar()
	{
		iTween.ShakeRotation(healthBarParent.gameObject, new Vector3(0.0f,0.0f,4.5f), 0.32f);
	}
	
	public void UpdateLivesofBoss()
	{
		// Lives map to bar width as a percentage, so 75 gives an x scale of 0.75; at zero or
		// below, the bar collapses to scale zero.
		if(BossLevelController.bossLevelController.bossLives > 0)
		{
			healthBar.rectTransform.localScale = new Vector3(BossLevelController.bossLevelController.bossLives/100.0f, 1.0f,1.0f);
			
			iTween.ShakeRotation(healthBarParent.gameObject, new Vector3(0.0f,0.0f,0.4f), 0.01f);
		}
		else healthBar.rectTransform.localScale = new Vector3(0.0f,0.0f,0.0f);
	}

	void _ShakeShopButton()
	{
		// A named looping shake that ignores time scale, so it keeps moving while the game is
		// paused; iTween.Stop in the clear handlers ends it.
		iTween.ShakeRotation(shopButton.gameObject,iTween.Hash("name", "shakePlusTween", "amount", new Vector3(0.0f,0.0f,5.0f), "islocal", true, "looptype", iTween.LoopType.loop, "time", 1, "ignoretimescale", true));
	}

	public void ShopButtonHandler()
	{
		// Posts the pause notification first, then opens the shop through the level's pause menu
		// controller.
		PausePressed();

		LevelController.levelController._pauseMenu.GetComponent<PauseMenuController>().OpenShopActual();
	}

	public void EnoughBombHandler()
	{
		// Acts only while the prompt is visible: it hides the prompt, overlay and shop button,
		// stops the shake and cancels any pending enable.
		if(!noMoreBombsText.enabled) return;

		_isFadeNoMoreBombsText = true;

		noMoreBombsText.enabled = false;
		iTween.Stop(shopButton.gameObject);
		shopButton.gameObject.SetActive(false);
		semiTransparent.SetActive(false);
		CancelInvoke("SetShopButtonEnable");
	}

	public void NoMoreBombHandler()
	{
		// Repeated calls while the prompt is shown do nothing.
		if(noMoreBombsText.enabled) return;
		
		noMoreBombsText.enabled = true;
		semiTransparent.SetActive(true);
		shopButton.gameObject.SetActive(true);
		// The shop button is visible but not clickable until SetShopButtonEnable fires 2.4 s
		// later; cancelling first keeps only one pending call.
		shopButton.enabled = false;
		CancelInvoke("SetShopButtonEnable");
		Invoke("SetShopButtonEnable",2.4f);
	}
	
	void SetShopButtonEnable()
	{
		shopButton.enabled = true;
		_ShakeShopButton();
	}
	
	public void ClearNoMoreBombText()
	{
		// Same cleanup as EnoughBombHandler, but without checking whether the prompt is shown.
		noMoreBombsText.enabled = false;
		iTween.Stop(shopButton.gameObject);
		shopButton.gameObject.SetActive(false);
		semiTransparent.SetActive(false);
		CancelInvoke("SetShopButtonEnable");
	}
	
	public void EnableButtonPauseHandler()
	{
		_EnablePauseButton();
	}
	
	public void DisableButtonPauseHandler()
	{
		_DisablePauseButton();
	}
	
	public void PausePressed()
	{
		Debug.Log("pause");
		
		InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
		
		NotificationCenter.getI.postNotification("LEVEL_PAUSE_NOTIFY",gameObject);
		
		// The button stays hidden after pausing until EnableButtonPauseHandler is called.
		_DisablePauseButton();
	}
	
	public void DEBUG_NextLevelPressed()
	{
		LevelController.levelController.DEBUG_LevelPassed();
	}
	
	public void LevelCompletedHandler()
	{
		_DisablePauseButton();
	}
	
	void _EnablePauseButton()
	{
		pauseButton.enabled = true;
		_pauseButtonC.enabled = true;
		
		_isDisablingPauseButton = false;
		_isEnablingPauseButton = true;
	}
	
	void _DisablePauseButton()
	{
		pauseButton.enabled = false;
		_pauseButtonC.enabled = false;
		
		_isDisablingPauseButton = true;
		_isEnablingPauseButton = false;
	}
	
	void Update()
	{
		if(_isDisablingPauseButton)
		{
			Color c = pauseButton.color;
			// A lerp factor of deltaTime*10 closes about a sixth of the remaining gap per frame at
			// 60 fps, so alpha approaches its target smoothly.
			c.a = Mathf.Lerp(c.a,0.0f,Time.deltaTime * 10.0f);
			pauseButton.color = c;
		}
		
		if(_isEnablingPauseButton)
		{
			Color c = pauseButton.color;
			c.a = Mathf.Lerp(c.a,1.0f,Time.deltaTime * 10.0f);
			pauseButton.color = c;
		}

		// Pulses between 0.7 and 1. Fading down, alpha snaps to 0.7 once the next 0.01 step would
		// fall below it, and the direction flips. Rising, it snaps to 1 once within 0.1 of it, and
		// the direction flips back.
		if(noMoreBombsText.enabled)
		{
			Color c = noMoreBombsText.color;
			
			float targetA = 0.0f;
			
			if(_isFadeNoMoreBombsText)
			{
				if(c.a - 0.01f < 0.7f)
				{
					c.a = 0.7f;
					
					_isFadeNoMoreBombsText = false;
				}
				targetA = 0.0f;
			}
			else
			{
				if(c.a + 0.1f > 1.0f)
				{
					c.a = 1.0f;
					
					_isFadeNoMoreBombsText = true;
				}
				
				targetA = 1.0f;
			}
			
			c.a = Mathf.Lerp(c.a,targetA, Time.deltaTime * 2.0f);
			noMoreBombsText.color = c;
		}
	}
}
