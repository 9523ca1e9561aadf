/*
 * Decides, when this scene loads, whether to request an interstitial ad before going on to
 * sceneToLoadAfter. On Android or the iPhone player it asks GameManager to show one; otherwise it
 * loads the target scene at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InterstitialAdsController : MonoBehaviour {
    public static InterstitialAdsController Instance;
    public static bool canShowAds = true;
    public static string sceneToLoadAfter;

    void Awake()
    {
        Instance = this;
        if (PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY") == 1) {
            CloseController();
            return;
            
        }

        // sceneToLoadAfter must be non-empty, since its first character is read. Names starting
        // with 'E' skip the GameManager check, names containing "-20" get no ad, and every branch
        // resets canShowAds to true, so false skips one ad only.
        if (GameManager.Instance.CanShowInterstitialLevelAd() || sceneToLoadAfter[0] == 'E') {
            if (!sceneToLoadAfter.Contains("-20") && canShowAds) {
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                    Debug.Log("Send request to show interstitial ad");
                    canShowAds = true;
                    GameManager.Instance.ShowInterstitialAd(AdType.INTERSTICIAL);
                } else {
                    canShowAds = true;
                    CloseController();
                }
            } else {
                canShowAds = true;
                CloseController();
            }
        } else {
            canShowAds = true;
            CloseController();
        }
    }

    public void CloseController()
    {
        Instance = null;
        Debug.Log("Close ad scene");
        SceneManager.LoadScene(sceneToLoadAfter);
    }

}
