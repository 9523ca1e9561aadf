/*
 * Drives the options panel: the music and sound switches, the cloud save switch and the red/green
 * blood toggle. Each setting is stored as a 0/1 int in PlayerPrefs and reported to Unity
 * Analytics. Start publishes the panel through the static Instance, runs PanelBase.InitPanel and
 * then redraws every control from the stored settings; OnDestroy clears Instance. Closing is done
 * by posting CLOSE_OPTIONS_NOTIFY through NotificationCenter, and PanelBase's Escape handling
 * routes to the same close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class OptionsPanelController : PanelBase
{
    public GameObject button1, button2, button3;
    public GameObject buttonPlatform;

    public Image soundButton;
    public Image musicButton;
    public Image icloudButton;
    public Button iCloudButtonUI;

    public Toggle redBloodToggle;
    public Text redBloodLabel; 
    /// <summary>
    /// This stays false until the first PressToggleBloodColor call, so that call skips the click
    /// sound and analytics; every later call plays both.
    /// </summary>
    private bool _isBloodToggleWasChanged;

    public static OptionsPanelController Instance = null;

    void Start()
    {
        Instance = this;

        InitPanel();

        InitGame.Instance.SetMusicAndSoundFromSettings();
        ValidateSoundMusicButtons();

        ValidateICloudButton();
        ValidateBloodButton();
    }

    public void ValidateBloodButton()
    {
        InitGame.ValidateBlood();

        // если 1, то красная кровь
        redBloodToggle.isOn = PlayerPrefs.GetInt("RED_BLOOD_STATE_KEY") == 1 ? true : false;
        redBloodLabel.color = GameManager.Instance.bloodColor;
    }

    public void CloseOptionsPanel()
    {
        // Settings are reapplied before the close notification is posted; whoever listens for
        // CLOSE_OPTIONS_NOTIFY does the actual closing.
        InitGame.Instance.SetMusicAndSoundFromSettings();

        NotificationCenter.getI.postNotification( "CLOSE_OPTIONS_NOTIFY", gameObject );
    }

    public void ValidateSoundMusicButtons()
    {
        GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);
    }

    /*
     * 
     * 
     * 
     *  ICLOUD    
     * 
     */
    public void ValidateICloudButton()
    {
        // Unity's overloaded == reports a destroyed component as null, so a call arriving after
        // the panel is gone returns before touching its images.
        if (this == null)
        {
            return;
        }

        // Cloud available and opted in gives full colour with the "off" mark hidden; available but
        // opted out gives half colour with the mark shown; unavailable gives grey with no mark.
        // "off" must be a direct child of the icon.
        if (GameManager.Instance.nativeCloudAvailabilityFlag)
        {
            if (PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY") == 1)
            {
                icloudButton.color = Constants.ENABLED_COLOR;
                icloudButton.gameObject.transform.Find("off").gameObject.SetActive(false);
            }
            else
            {
                icloudButton.color = Constants.HALF_ENABLED_COLOR;
                icloudButton.gameObject.transform.Find("off").gameObject.SetActive(true);
            }
        }
        else
        {
            icloudButton.gameObject.transform.Find("off").gameObject.SetActive(false);
            icloudButton.color = Constants.DISABLED_COLOR;
        }

        // This is always true on iPhone, needs a signed-in social user on Android and is false
        // elsewhere; when false it greys the button whatever was set above.
        bool playGamesAuth = (Social.localUser.authenticated && Application.platform == RuntimePlatform.Android) || Application.platform == RuntimePlatform.IPhonePlayer;

        if (!playGamesAuth)
        {
            icloudButton.gameObject.transform.Find("off").gameObject.SetActive(false);
            icloudButton.color = Constants.DISABLED_COLOR;
        }
    }

    public void iCloudSwitch()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        bool playGamesAuth = (Social.localUser.authenticated && Application.platform == RuntimePlatform.Android)
                             || Application.platform == RuntimePlatform.IPhonePlayer;
        // When cloud is usable, the press toggles opt-in: switching off also clears
        // SPECIAL_ICLOUD_KEY, and switching on starts a sync.
        if (GameManager.Instance.nativeCloudAvailabilityFlag && playGamesAuth)
        {
            if (PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY") == 1)
            {
                PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", 0);
                PlayerPrefs.SetInt("SPECIAL_ICLOUD_KEY", 0);
            }
            else
            {
                PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", 1);

                GameManager.Instance.SyncOrInitGP();
            }
        }
        else
        {
            // Otherwise the press tries to gain access. On Android it signs in, and the callback
            // sets the flags and syncs only on success; the Save and redraw below do not wait for
            // that callback. On iPhone it opts in and syncs at once.
            if (Application.platform == RuntimePlatform.Android)
            {

                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 1);

                        PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", 1);

                        GameManager.Instance.SyncOrInitGP();
                    }
                }

                );
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {

                PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 1);

                PlayerPrefs.SetInt("CAN_SEND_ICLOUD_KEY", 1);

                GameManager.Instance.SyncOrInitGP();
            }
        }

        PlayerPrefs.Save();
        ValidateICloudButton();
    }

    /*
     * 
     * 
     *  MUSIC & SOUND
     * 
     */

    public void MusicSwitch()
    {
        // While external music is playing the switch does nothing at all, not even the click sound
        // or analytics.
        if (InitGame.IsIpodMusicPlaying())
        {
            return;
        }

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        InitGame.Instance.MusicSwitchHandler();

        GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);

        //analytics
        string onOrOff = "off";
        // The setting is read after the handler has flipped it, so analytics reports the new
        // state.
        if (PlayerPrefs.GetInt("MUSIC_SETTING_KEY") == 1)
        {
            onOrOff = "on";
        }

        Analytics.CustomEvent("Music Turn", new Dictionary<string, object> {{"state", onOrOff}});
    }

    public void SoundSwitch()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        InitGame.Instance.SoundSwitchHandler();

        GameManager.Instance.ValidateMusicSoundButtons(musicButton, soundButton);

        //analytics
        string onOrOff = "off";
        if (PlayerPrefs.GetInt("SOUND_SETTING_KEY") == 1)
        {
            onOrOff = "on";
        }

        Analytics.CustomEvent("Sound Turn", new Dictionary<string, object> {{"state", onOrOff}});
    }

    public void OpenInfoPanel()
    {
        NotificationCenter.getI.postNotification( "OPEN_INFO_PANEL_NOTIFY", gameObject );
    }

    /*
     * 
     * 
     *  BLOOD COLOR
     * 
     */

    public void PressToggleBloodColor()
    {
        string color = "green";
        if (redBloodToggle.isOn)
        {
            color = "red";
        }

        if (_isBloodToggleWasChanged)
        {
            InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

            //analytics
            Analytics.CustomEvent("Blood Turn", new Dictionary<string, object> {{"state", color}});
        }

        _isBloodToggleWasChanged = true;

        ChangeRedBloodToggle();
    }

    /// <summary>
    /// The choice goes into both PlayerPrefs and the deviceDataSaves dictionary. The whole
    /// dictionary is then written as one string under ICLOUD_SAVES_KEY and saved before
    /// combineSettingsCloudFlags is cleared and a sync starts.
    /// </summary>
    public void ChangeRedBloodToggle()
    {
        if (redBloodToggle.isOn)
        {
            Debug.Log("red blood on");
            PlayerPrefs.SetInt("RED_BLOOD_STATE_KEY", 1);
            GameManager.Instance.deviceDataSaves["RED_BLOOD_STATE_KEY"] = 1;
        }
        else
        {
            Debug.Log("red blood off");
            PlayerPrefs.SetInt("RED_BLOOD_STATE_KEY", 0);
            GameManager.Instance.deviceDataSaves["RED_BLOOD_STATE_KEY"] = 0;
        }

        InitGame.ValidateBlood();

        redBloodLabel.color = GameManager.Instance.bloodColor;
        PlayerPrefs.SetString("ICLOUD_SAVES_KEY", Utils.GetStringFromDict(GameManager.Instance.deviceDataSaves));
        PlayerPrefs.Save();

        InitGame.Instance.combineSettingsCloudFlags = false;
        GameManager.Instance.SyncOrInitGP();
    }

    public void OpenPrivatePolicyPage()
    {
        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);
        Application.OpenURL("http://publisher.example/en/privacy-policy.html");
        Analytics.CustomEvent("Private Policy");
    }

    /// <summary>
    /// Called from PanelBase.Update on Escape, and closes the panel the same way the close button
    /// does.
    /// </summary>
    public override void BackPuttonPressed()
    {
        CloseOptionsPanel();
    }

    void OnDestroy()
    {
        // Instance is set to null on destroy, whether or not it still points at this panel.
        Instance = null;
    }
}
