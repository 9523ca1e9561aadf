/*
 * Star rating panel. Starting with no stars, the rate button is dimmed and inert. Choosing stars
 * lights that many icons and activates a shaking button. Rating logs an analytics event, then
 * either opens an external page (more than three stars) or shows thanks right away.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class RatingPanelController : PanelBase {
	public GameObject[] starsArray;
	public GameObject[] objectsToHide;

	public Button rateMeButton;
	public Text rateMeText;
	public Image reteMeButtonImage;

	public System.Action actionByClose;
	public System.Action actionByRate;

	int currentStars;

	/// <summary>
	/// Static flag, so it survives after this panel is destroyed.
	/// </summary>
	public static bool shouldShowThanksForRating = false;

	void Start () {
		InitPanel();
		SetRateMeNowButton(false);
		ChangeStars(0);
	}

	void SetRateMeNowButton(bool active) {
		rateMeButton.enabled = active;
		Color __color = rateMeText.color;
		if(active) {
			reteMeButtonImage.color = Color.white;
			__color.a = 1;
			// A looping rotation shake that ignores time scale, so it keeps running while the game
			// is paused.
			iTween.ShakeRotation( rateMeButton.gameObject, iTween.Hash( 
		                                "name", "shakePlusTween",
		                                "amount", new Vector3(0, 0, 2),
		                                "islocal", true,
		                                "looptype", iTween.LoopType.loop,
		                                "time", 1,
		                                "ignoretimescale", true)
			);
		} else {
			// Dimmed to 30% alpha to look disabled, while enabled = false blocks clicks.
			reteMeButtonImage.color = new Color(1f, 1f, 1f, 0.3f);
			__color.a = 0.3f;
		}
		rateMeText.color = __color;
	}

	public void PressStar1() {
		SetRateMeNowButton(true);
		ChangeStars(1);
	}

	public void PressStar2() {
		SetRateMeNowButton(true);
		ChangeStars(2);
	}
	
	public void PressStar3() {
		SetRateMeNowButton(true);
		ChangeStars(3);
	}
	
	public void PressStar4() {
		SetRateMeNowButton(true);
		ChangeStars(4);
	}
	
	public void PressStar5() {
		SetRateMeNowButton(true);
		ChangeStars(5);
	}

	/// <summary>
	/// Hides all star icons, then shows the first stars of them. stars must not exceed
	/// starsArray.Length.
	/// </summary>
	void ChangeStars(int stars) {
		currentStars = stars;
		foreach(GameObject _go in starsArray) {
			_go.SetActive(false);
		}
		for(int _i = 0; _i < stars; _i++) {
			starsArray[_i].SetActive(true);
		}
	}

	public void CloseHandler() {
		// Expects actionByClose to be assigned before the panel closes.
		actionByClose();
		Destroy(gameObject);
	}

	public override void BackPuttonPressed() {
		CloseHandler();
	}

	public void RateMeNowHandler () {
		shouldShowThanksForRating = true;
		foreach(GameObject _go in objectsToHide) {
			_go.SetActive(false);
		}

		// The star count is part of the event name, so each rating appears as a separate event.
		Analytics.CustomEvent("Rated with " + currentStars + " stars");
		if(currentStars > 3) {
			// Ratings of 4 or 5 leave the app. The flag tells LevelController to show thanks on
			// return, instead of calling ThanksForRating now.
			LevelController.levelController.returnInGameToShowThanksForRating = true;
			Application.OpenURL( "http://redirect.example/redirect/rolypolymonsters_redirect.php" );
		} else {
			LevelController.levelController.ThanksForRating();
		}
	}
}
