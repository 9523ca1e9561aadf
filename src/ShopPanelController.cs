using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using UnityEngine.Analytics;

#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_5
using UnityEngine.SceneManagement;
#endif

public class ShopPanelController : PanelBase {

	public static bool	isBuying = false;

	public GameObject messageBoxPrefab;
	public GameObject messageBox2Prefab;
	public RectTransform[] soldLabels;
	public GameObject messageBoxSmallPrefab;
	public GameObject messageBox2SmallPrefab;
	public string[] languagesForSmallMessage;
	public	Text	smallPackPriceText;
	public	Text	smallPackSoldText;
	public	Text	bigPackPriceText;
	public	Text	bigPackSoldText;
	public	Text	unlimitedBombsPriceText;
	public	Text	unlimitedBombsSoldText;
	public	Text	adsRemovingPriceText;
	public	Text	adsRemovingSoldText;
	public	Text	rewardedVideoSoldText;

	public	Image	tvForRewardedVideo;

	public	Text	timerForRewardedVideo;
	
	public	Button smallPackButton;
	public	Button bigPackButton;
	public	Button unlimitedBombsButton;
	public	Button adsRemovingButton;
	public	Button rewardedVideoButton;
	public	Button	restorePurchasesButton;
	public	GameObject smallPackIndicator;
	public	GameObject bigPackIndicator;
	public	GameObject unlimitedBombsIndicator;
	public	GameObject adsRemovingIndicator;
	public	GameObject rewardedVideoIndicator;
	public	Image smallPackButtonImage;
	public	Image bigPackButtonImage;
	public	Image unlimitedBombsButtonImage;
	public	Image adsRemoveButtonImage;
	public	Text	addBombsSmallPack;
	public	Text	addBombsBigPack;
	public	Text	addBombsRewardedVideo;

	public	Image	bombCountImage;
	public	Text	bombCountLabel;
	public	RectTransform	panelWithButtons;
	public	float	noBombCountYForButtonsPanel;
	
	MessageBoxController	_messageAboutShopController = null;

	public	static	ShopPanelController	Instance;


	public	float	scaleForUpdateBomb = 1.3f;

	float	_oldScaleOfDombCountLabel;

	// Use this for initialization
	void Start () {
		Instance = this;
		_oldScaleOfDombCountLabel = bombCountLabel.rectTransform.localScale.x;

		InitPanel(()=>{
			ContinueLoadShop();
		});

		this._SetPrices();
		this._ValidateSolds();

		this._bombsCount = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");

		this._UpdateCounter(null);

		addBombsSmallPack.text = "+" + 100.ToString();
		addBombsBigPack.text = "+" + 300.ToString();
		addBombsRewardedVideo.text = "+" + 50.ToString();
	}

	void ContinueLoadShop()
	{
		Purchaser.purchaserObject.InitializePurchasing ();

		NotificationCenter.getI.addCallback("UPDATE_GLOBAL_TIME_COUNTER", _UpdateCounter);

		if ((PlayerPrefs.GetInt("SHOULD_SHOW_SHOP_MESSAGE_BOX_KEY") == 1) &&
		    	(GameManager.Instance.shopMessageWasShowed == false))
		{
        	this.ShowShopMessage ();
		}

		if (Utils.ObjectIndexInArray (languagesForSmallMessage, Utils.appLanguage) >= 0) {
			foreach (RectTransform t in soldLabels)
			{
	            Vector3 euler = t.transform.eulerAngles;
	            euler.z = 0;                    
	            t.transform.eulerAngles = euler;
			}
		}

		if ((Application.platform != RuntimePlatform.IPhonePlayer) && (InitGame.DEBUG == false))
		{
			Destroy (restorePurchasesButton.gameObject);
		}
		else
		{
			if (Utils.IsAppLanguageAsian())
			{
				restorePurchasesButton.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 1.0f);
			}
		}

		GameManager.Instance.LoadInterstitialAd(AdType.REWARDED);

		StartCoroutine ("loadingIndicatorsUpdate");

		GameManager.Instance.HandleCloudBombsSync (true);
	}

	IEnumerator	loadingIndicatorsUpdate()
	{
		float value = -5.0f; //speed
		
		while (true)
		{
			smallPackIndicator.transform.Rotate (0,0,value, Space.World);
			bigPackIndicator.transform.Rotate (0,0,value, Space.World);
			unlimitedBombsIndicator.transform.Rotate (0,0,value, Space.World);
			adsRemovingIndicator.transform.Rotate (0,0,value, Space.World);
			rewardedVideoIndicator.transform.Rotate (0,0,value, Space.World);
		
			yield return null;
		}
	}

	void ShowShopMessage()
	{
		GameManager.Instance.shopMessageWasShowed = true;

		GameObject b;
		
		if (Utils.ObjectIndexInArray (languagesForSmallMessage, Utils.appLanguage) >= 0)
		{
			b = GameObject.Instantiate (messageBoxSmallPrefab);
		} else {
			
			b = GameObject.Instantiate (messageBoxPrefab);
		}
        _messageAboutShopController = b.GetComponent<MessageBoxController>();
        _messageAboutShopController.actionByClose = _CloseMessageBox;
	}

	int		_bombsCount;
	void _UpdateCounter(System.Object sender)
	{
		if (GameManager.Instance.gameState == GameState.AD_SHOWING)
		{
			return;
		}

		this._ValidateSolds ();

		rewardedVideoIndicator.SetActive(false);

		if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1)
		{
			timerForRewardedVideo.enabled = false;
			tvForRewardedVideo.enabled = false;
			rewardedVideoSoldText.enabled = true;
			rewardedVideoButton.enabled = false;
			
			bombCountImage.enabled = false;
			bombCountLabel.enabled = false;
			
			Vector2	pos = panelWithButtons.anchoredPosition;
			pos.y = noBombCountYForButtonsPanel;
			panelWithButtons.anchoredPosition = pos;
			
		return;}


		GameManager.Instance.HandleCloudBombsSync (false);

		int new_bombs_count = PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY");
		bombCountLabel.text = new_bombs_count.ToString ();
		Debug.Log(bombCountLabel.text);
		if (new_bombs_count > this._bombsCount)
		{
			Vector3	scale = bombCountLabel.rectTransform.localScale;
			scale.x = scaleForUpdateBomb;
			scale.y = scaleForUpdateBomb;
			
			bombCountLabel.rectTransform.localScale = scale * this._oldScaleOfDombCountLabel;
			iTween.ScaleTo(bombCountLabel.gameObject, iTween.Hash("name", "scaleToLabel", "scale", new Vector3(this._oldScaleOfDombCountLabel,this._oldScaleOfDombCountLabel,this._oldScaleOfDombCountLabel), "time", 1, "ignoretimescale", true));
		}
		this._bombsCount = new_bombs_count;
		
		if (PlayerPrefs.GetInt("CAN_WATCH_REWARDED_VIDEO_KEY") == 1)
		{
			timerForRewardedVideo.enabled = false;
			tvForRewardedVideo.enabled = true;
			rewardedVideoSoldText.enabled = false;
			rewardedVideoButton.enabled = true;
			rewardedVideoButton.GetComponent<Image>().color = Constants.ENABLED_COLOR;
			
			if (GameManager.Instance.IsRewardedVideoLoaded() == false)
			{
				tvForRewardedVideo.enabled = false;
				rewardedVideoButton.GetComponent<Image>().color = Constants.DISABLED_COLOR;
				rewardedVideoButton.enabled = false;
				rewardedVideoIndicator.SetActive(true);
			}
			
			return;
		}
		
		
		rewardedVideoButton.enabled = false;
		rewardedVideoSoldText.enabled = false;
		
		
		int value = 21600 - GameManager.Instance.GetSecondsSinceLastStoreTimeForRewardedVideo();
		int hours = Mathf.FloorToInt(value/3600f);
		int minuts = Mathf.FloorToInt((value - hours*3600)/60);
		int seconds = value - hours*3600 - minuts * 60;
		
		if (GameManager.Instance.CheckTimeForRewardedVideo())
		{
			timerForRewardedVideo.enabled = false;
			tvForRewardedVideo.enabled = true;
		}
		else
		{
			timerForRewardedVideo.enabled = true;
			timerForRewardedVideo.text = String.Format("{0:00}:{1:00}:{2:00}", hours, minuts, seconds);
			
			if (Screen.width < 500)
			{
				timerForRewardedVideo.text = String.Format("{0:00}:{1:00}", hours, minuts);
				timerForRewardedVideo.alignment = TextAnchor.MiddleCenter;
				timerForRewardedVideo.resizeTextForBestFit = true;
			}
			else
			{
				timerForRewardedVideo.alignment = TextAnchor.MiddleLeft;
				timerForRewardedVideo.resizeTextForBestFit = false;
				timerForRewardedVideo.rectTransform.anchoredPosition = new Vector2(14, timerForRewardedVideo.rectTransform.anchoredPosition.y);
			}
			
			tvForRewardedVideo.enabled = false;
		}

	}


    void _CloseMessageBox()
    {
        GameObject b;
        
        if (Utils.ObjectIndexInArray (languagesForSmallMessage, Utils.appLanguage) >= 0)
        {
            b = GameObject.Instantiate (messageBox2SmallPrefab);
        } else {
            
            b = GameObject.Instantiate (messageBox2Prefab);
        }
        _messageAboutShopController = b.GetComponent<MessageBoxController>();
        _messageAboutShopController.actionByClose = _CloseMessageBox2;
    }
	
	void _CloseMessageBox2()
	{
		_messageAboutShopController = null;
	}
	
	void _ValidateSolds()
	{
		if (PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") == 1)
		{
			unlimitedBombsSoldText.enabled = true;
			unlimitedBombsPriceText.enabled = false;
			unlimitedBombsButton.enabled = false;
			
			smallPackSoldText.enabled = true;
			smallPackPriceText.enabled = false;
			smallPackButton.enabled = false;
			
			bigPackSoldText.enabled = true;
			bigPackPriceText.enabled = false;
			bigPackButton.enabled = false;
		}
		else
		{
			unlimitedBombsSoldText.enabled = false;
			unlimitedBombsPriceText.enabled = true;
			unlimitedBombsButton.enabled = true;
			
			smallPackSoldText.enabled = false;
			smallPackPriceText.enabled = true;
			smallPackButton.enabled = true;
			
			bigPackSoldText.enabled = false;
			bigPackPriceText.enabled = true;
			bigPackButton.enabled = true;
		}

		if (PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") == 1)
		{
			adsRemovingSoldText.enabled = true;
			adsRemovingPriceText.enabled = false;
			adsRemovingButton.enabled = false;
		}
		else
		{
			adsRemovingSoldText.enabled = false;
			adsRemovingPriceText.enabled = true;
			adsRemovingButton.enabled = true;
		}
		
		this._SetPrices ();
	}

	void _SetPrices()
	{
		smallPackIndicator.SetActive(false);
		bigPackIndicator.SetActive(false);
		unlimitedBombsIndicator.SetActive(false);
		adsRemovingIndicator.SetActive(false);

		if ((Purchaser.purchaserObject == null) || (Purchaser.pricesGotten == false))
		{
			smallPackButton.enabled = false;
			bigPackButton.enabled = false;
			unlimitedBombsButton.enabled = false;
			adsRemovingButton.enabled = false;
			
			this.smallPackPriceText.text = string.Empty;
			this.smallPackButtonImage.color = Constants.DISABLED_COLOR;
			this.bigPackPriceText.text = string.Empty;
			bigPackButtonImage.color = Constants.DISABLED_COLOR;
			this.unlimitedBombsPriceText.text = string.Empty;
			this.unlimitedBombsButtonImage.color = Constants.DISABLED_COLOR;

			unlimitedBombsIndicator.SetActive(true);
			smallPackIndicator.SetActive(true);
			bigPackIndicator.SetActive(true);

			if (PlayerPrefs.GetInt ("HAS_ERROR_REMOVING_KEY") != 1)
			{
				this.adsRemovingPriceText.text = string.Empty;
				this.adsRemoveButtonImage.color = Constants.DISABLED_COLOR;
				adsRemovingIndicator.SetActive(true);
			}
			else
			{
				this.adsRemoveButtonImage.color = Constants.ENABLED_COLOR;
				adsRemovingSoldText.enabled = true;
				adsRemovingPriceText.enabled = false;
				adsRemovingIndicator.SetActive(false);
			}

			if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1)
			{
				unlimitedBombsIndicator.SetActive(false);
				smallPackIndicator.SetActive(false);
				bigPackIndicator.SetActive(false);

				unlimitedBombsSoldText.enabled = true;
				unlimitedBombsPriceText.enabled = false;
				unlimitedBombsButton.enabled = false;
				this.unlimitedBombsButtonImage.color = Constants.ENABLED_COLOR;
				
				smallPackSoldText.enabled = true;
				smallPackPriceText.enabled = false;
				smallPackButton.enabled = false;
				this.smallPackButtonImage.color = Constants.ENABLED_COLOR;
				
				bigPackSoldText.enabled = true;
				bigPackPriceText.enabled = false;
				bigPackButton.enabled = false;
				bigPackButtonImage.color = Constants.ENABLED_COLOR;
			}

			return;
		}
		
		smallPackButton.enabled = true;
		bigPackButton.enabled = true;
		unlimitedBombsButton.enabled = true;
		adsRemovingButton.enabled = PlayerPrefs.GetInt ("HAS_ERROR_REMOVING_KEY") != 1;
		this.smallPackPriceText.text = Purchaser.purchaserObject.smallPackPrice;
		this.smallPackButtonImage.color = Constants.ENABLED_COLOR;
		this.bigPackPriceText.text = Purchaser.purchaserObject.bigPackPrice;
		bigPackButtonImage.color = Constants.ENABLED_COLOR;
		this.unlimitedBombsPriceText.text = Purchaser.purchaserObject.unlimitedBombsPrice;
		this.unlimitedBombsButtonImage.color = Constants.ENABLED_COLOR;
		this.adsRemovingPriceText.text = Purchaser.purchaserObject.adsRemovingPrice;
		this.adsRemoveButtonImage.color = Constants.ENABLED_COLOR;

		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1)
		{
			unlimitedBombsIndicator.SetActive(false);
			smallPackIndicator.SetActive(false);
			bigPackIndicator.SetActive(false);

			unlimitedBombsSoldText.enabled = true;
			unlimitedBombsPriceText.enabled = false;
			unlimitedBombsButton.enabled = false;
			this.unlimitedBombsButtonImage.color = Constants.ENABLED_COLOR;

			smallPackSoldText.enabled = true;
			smallPackPriceText.enabled = false;
			smallPackButton.enabled = false;
			this.smallPackButtonImage.color = Constants.ENABLED_COLOR;
			
			bigPackSoldText.enabled = true;
			bigPackPriceText.enabled = false;
			bigPackButton.enabled = false;
			bigPackButtonImage.color = Constants.ENABLED_COLOR;
		}
	}

	public void RestorePurchasesHandler()
	{
		Purchaser.purchaserObject.RestorePurchases ();
		
	}
	
	public void BuySmallPackHandler()
	{
		if (ShopPanelController.isBuying) return;

		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1) return;

		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		Purchaser.purchaserObject.BuyProductID (Purchaser.kProductSmallPackBombs);

		Analytics.CustomEvent ("Buy Small Pack");

		ShopPanelController.isBuying = true;
	}
	
	public void BuyBigPackHandler()
	{
		if (ShopPanelController.isBuying) return;
		
		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1) return;
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		Purchaser.purchaserObject.BuyProductID (Purchaser.kProductBigPackBombs);

		Analytics.CustomEvent ("But Big Pack");

		ShopPanelController.isBuying = true;
	}
	
	public void BuyUnlimitedBombsPackHandler()
	{
		if (ShopPanelController.isBuying) return;
		
		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1) return;
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		Purchaser.purchaserObject.BuyProductID (Purchaser.kProductUnlimitedBombs);

		Analytics.CustomEvent ("Buy Unlimited Bombs");

		ShopPanelController.isBuying = true;
	}

	public void BuyAdsRemovingPackHandler()
	{
		if (ShopPanelController.isBuying) return;
		
		if (PlayerPrefs.GetInt ("HAS_ERROR_REMOVING_KEY") == 1) return;
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		Purchaser.purchaserObject.BuyProductID (Purchaser.kProductAdsRemoving);

		Analytics.CustomEvent ("Buy Remove Ads");

		ShopPanelController.isBuying = true;
	}

	public void ShowRewardedVideo()
	{
		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1) return;

		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		
		Analytics.CustomEvent ("Show Rewarded Video");
		
		this.timerForRewardedVideo.enabled = false;
		this.tvForRewardedVideo.enabled = false;
		this.rewardedVideoSoldText.enabled = false;
		this.rewardedVideoButton.GetComponent<Image>().color = Constants.DISABLED_COLOR;
		this.rewardedVideoButton.enabled = false;
		
		GameManager.Instance.ShowInterstitialAd (AdType.REWARDED, null);
	}	
	
	public void CloseShopPanel()
	{
		NotificationCenter.getI.postNotification ("CLOSE_SHOP_NOTIFY", this.gameObject);
	}
	
	public override void BackPuttonPressed ()
	{
		if (_messageAboutShopController != null)
		{
			return;
		}
		
		InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
		this.CloseShopPanel();
	}



	void OnDestroy()
	{
		Instance = null;
		
		StopCoroutine("loadingIndicatorsUpdate");
		
		NotificationCenter.getI.removeCallback("UPDATE_GLOBAL_TIME_COUNTER", _UpdateCounter);
	}

#region DEBUG
	
	public	void	DEBUG_ShowFirstShopMessage()
	{
		this.ShowShopMessage ();
	}
	
	public	void	DEBUG_SwitchUnlimitedBombsFlag()
	{
		if (PlayerPrefs.GetInt ("HAS_ERROR_BUG_KEY") == 1)
		{
			PlayerPrefs.SetInt ("HAS_ERROR_BUG_KEY", 0);
		}
		else
		{
			GameManager.Instance._UnlimitedBombsBouthsHandler(null);
		}
		this._UpdateCounter (null);
	}
	
	public	void	DEBUG_SwitchRemoveAdsFlag()
	{
		if (PlayerPrefs.GetInt ("HAS_ERROR_REMOVING_KEY") == 1)
		{
			PlayerPrefs.SetInt ("HAS_ERROR_REMOVING_KEY", 0);
		}
		else
		{
			GameManager.Instance._AdsRemovingBouthsHandler(null);
		}
		this._UpdateCounter (null);
	}
	
	public	void	DEBUG_Add10Bombs()
	{
		PlayerPrefs.SetInt ("ERR_ERR_99112_SYS_KEY", PlayerPrefs.GetInt ("ERR_ERR_99112_SYS_KEY") + 10);
		PlayerPrefs.Save();
		this._UpdateCounter (null);
	}
	
	
#endregion
	
}
