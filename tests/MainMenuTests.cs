/*
 * Drives the main menu through the shared GameTest helpers. Each test presses handlers by object
 * and method name, waits, and then checks the scene, game state, PlayerPrefs keys, mixer
 * snapshots, and the recorded URLs, social reports and native calls. Restart runs the game again
 * over the same PlayerPrefs, so tests can check what survives a second run. Most UI tests end by
 * asserting that EngineLoop.Errors is empty, so any error logged along the way fails them. The
 * last tests call GameManager and Utils directly to check the bomb sum and the saves string
 * format.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// Throws instead of returning null when the path finds nothing or the object has no Text, so a
    /// missing label fails the test at this call.
    /// </summary>
    private static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }

    /// <summary>
    /// The one-second wait lets the options panel appear, because callers press handlers on
    /// OptionsPanel(Clone) right after.
    /// </summary>
    private static void OpenOptions()
    {
        Press("MainMenu", "OpenOptions");
        Wait(1);
    }

    [Fact]
    public void SecondRunContinuesTheSavesAndTheMusicSetting()
    {
        OpenOptions();
        Press("OptionsPanel(Clone)", "MusicSwitch");
        Wait(1);
        // Restart keeps PlayerPrefs. The music setting switched off above must still be 0, and the
        // second run must again pick the music-off snapshot and leave the music source silent.
        Restart();
        Assert.Equal("_mainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("GAME_WAS_STARTED_SECOND_TIME_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("MUSIC_SETTING_KEY"));
        // This key holds the bomb count, which the shop label also shows as 150 on a fresh save.
        // The restart must not change it.
        Assert.Equal(150, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.Equal("UIOnGameOnMusicOff", AudioMixerSnapshot.current.name);
        Assert.False(InitGame.Instance.musicAS.isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void OptionsSwitchTheSettingsAndClose()
    {
        OpenOptions();
        // Every switch below starts on, so one press each turns its key to 0.
        Assert.Equal(GameState.OPTIONS, GameManager.Instance.gameState);
        Press("OptionsPanel(Clone)", "MusicSwitch");
        Press("OptionsPanel(Clone)", "SoundSwitch");
        Press("redBloodToggle", "PressToggleBloodColor");
        Press("OptionsPanel(Clone)", "iCloudSwitch");
        Press("OptionsPanel(Clone)", "OpenPrivatePolicyPage");
        Assert.Equal(0, PlayerPrefs.GetInt("MUSIC_SETTING_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND_SETTING_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("RED_BLOOD_STATE_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY"));
        // The musicButton/off child is found while music is off.
        Assert.NotNull(Find("OptionsPanel(Clone)/back/musicButton/off"));
        Assert.Equal((Color)Constants.NO_BLOOD_COLOR, Find("redBloodLabel").GetComponent<Text>().color);
        // Last() takes the most recent URL, which is the one opened by the privacy policy handler.
        Assert.Contains("privacy-policy", Application.openedURLs.Last());
        Press("OptionsPanel(Clone)", "CloseOptionsPanel");
        Wait(1);
        Assert.Null(Find("OptionsPanel(Clone)"));
        // The panel is reopened to test Escape as a second way to close it. The quit message must
        // not appear, so Escape closes only the panel.
        OpenOptions();
        Do("key Escape");
        Wait(1);
        Assert.Null(Find("OptionsPanel(Clone)"));
        Assert.Null(Find("QuitMessage(Clone)"));
        Assert.Equal(GameState.MAIN_MENU, GameManager.Instance.gameState);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void CreditsOpenFromOptionsWithTheirLinesAndCloseOnEscape()
    {
        OpenOptions();
        Press("OptionsPanel(Clone)", "OpenInfoPanel");
        Wait(1);
        Assert.Equal(GameState.INFO_PANEL, GameManager.Instance.gameState);
        // GetComponentsInChildren returns the Text components in hierarchy order, so the expected
        // array follows the order of the children under lines.
        Text[] lines = Find("InfoPanel(Clone)/lines").GetComponentsInChildren<Text>();
        Assert.Equal(new[] { "Credits", "A physics puzzle game", "Team", "Thanks for playing!", "www.example.com", "v. 1.0" }, lines.Select(t => t.text));
        // While the info panel is open, the options buttons are disabled. Escape must close only
        // the info panel and enable them again.
        Assert.False(Find("OptionsPanel(Clone)/back/musicButton").GetComponent<Button>().enabled);
        Do("key Escape");
        Wait(1);
        Assert.Null(Find("InfoPanel(Clone)"));
        Assert.NotNull(Find("OptionsPanel(Clone)"));
        Assert.True(Find("OptionsPanel(Clone)/back/musicButton").GetComponent<Button>().enabled);
        Assert.Equal(GameState.OPTIONS, GameManager.Instance.gameState);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EscapeAsksToQuitAndTheMessageClosesOrQuits()
    {
        // On the main menu, Escape opens the quit message. CloseMessageBox removes it with no
        // wait, and a second Escape followed by QuitGame sets Application.isQuitting.
        Do("key Escape");
        Assert.NotNull(Find("QuitMessage(Clone)"));
        Assert.Equal("Quit the game?", TextOf("QuitMessage(Clone)/message"));
        Press("QuitMessage(Clone)", "CloseMessageBox");
        Assert.Null(Find("QuitMessage(Clone)"));
        Do("key Escape");
        Press("QuitMessage(Clone)", "QuitGame");
        Assert.True(Application.isQuitting);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ShareGivesFiftyBombsTheFirstTimeOnly()
    {
        // The first share adds 50 bombs at once (150 to 200) and removes the badge that offers
        // bombs for sharing.
        Press("MainMenu", "ShareButtonPressed");
        Assert.Equal(200, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.Null(Find("MainMenu/shareButton/bombsForSharing"));
        // After 1.5 seconds the handler has opened exactly two links: the app link first, then the
        // web page.
        Wait(1.5f);
        Assert.Equal(new[] { "fb://page/100000000000", "http://www.facebook.com/100000000000" }, Application.openedURLs);
        Press("MainMenu", "ShareButtonPressed");
        Wait(1);
        // The second press adds nothing. The income key holds only the first share's 50, and the
        // count is still 200 after a restart.
        Assert.Equal(50, PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY"));
        Assert.Equal(200, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Restart();
        Assert.Equal(200, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ReachedAchievementsAreReportedOnceAndTheListOpens()
    {
        Press("MainMenu", "ShareButtonPressed");
        Press("MainMenu", "ShareButtonPressed");
        Wait(1);
        // Two shares reach achievement_shared, but only one report is recorded. The prefs flag for
        // it is set to 1.
        Assert.Single(StandInSocial.ReportedProgress, p => p.Key == "achievement_shared");
        Assert.Equal(1, PlayerPrefs.GetInt("achaacha_achievement_shared"));
        Press("MainMenu", "AchievementsButtonPressed");
        Assert.Equal(1, StandInSocial.AchievementsUIShown);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AchievementReachedBeforeSignInIsReportedWhenTheListSignsIn()
    {
        // Reaching 100 kills qualifies for monster_hunter. With the login key at 0 the restart
        // stays signed out, so the report is held back.
        PlayerPrefs.SetInt("TOTAL_MONSTERS_KILLED_KEY", 100);
        PlayerPrefs.SetInt("SHOULD_TO_LOGIN_IN_SOCIAL_KEY", 0);
        Restart();
        Assert.False(Social.localUser.authenticated);
        Assert.Empty(StandInSocial.ReportedProgress);
        // Pressing the achievements button signs in. Within half a second the held report goes out
        // as the only one, and the list is shown once.
        Press("MainMenu", "AchievementsButtonPressed");
        Wait(0.5f);
        Assert.Equal("achievement_monster_hunter", StandInSocial.ReportedProgress.Single().Key);
        Assert.Equal(1, StandInSocial.AchievementsUIShown);
    }

    [Fact]
    public void ShopShowsPricesAndAnswersEveryBuyUnpaid()
    {
        Press("MainMenu", "OpenShop");
        Wait(1);
        Assert.Equal(GameState.SHOP, GameManager.Instance.gameState);
        Assert.Equal("$0.99", TextOf("ShopPanel(Clone)/back/buttons/smallPackButton/price"));
        Assert.Equal("$0.99", TextOf("ShopPanel(Clone)/back/buttons/adsRemovingButton/price"));
        Assert.Equal("150", TextOf("ShopPanel(Clone)/back/bombCount/bombCountLabel"));
        // Opening the shop also shows two message boxes, and both are closed before any buy is
        // pressed.
        Press("ShopMessage(Clone)", "CloseMessageBox");
        Press("ShopMessage2(Clone)", "CloseMessageBox");
        // Every purchase handler must clear isBuying within 0.1 seconds, so each buy is answered
        // without a payment going through.
        foreach (string buy in new[] { "BuySmallPackHandler", "BuyBigPackHandler", "BuyUnlimitedBombsPackHandler", "BuyAdsRemovingPackHandler" })
        {
            Press("ShopPanel(Clone)", buy);
            Wait(0.1f);
            Assert.False(ShopPanelController.isBuying);
        }
        Press("ShopPanel(Clone)", "RestorePurchasesHandler");
        // Restoring and the unpaid buys leave the count at 150, and both keys summed here stay 0.
        Assert.Equal(150, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("HAS_ERROR_BUG_KEY") + PlayerPrefs.GetInt("HAS_ERROR_REMOVING_KEY"));
        Press("ShopPanel(Clone)", "ShowRewardedVideo");
        Wait(1);
        Assert.Equal(0, PlayerPrefs.GetInt("CAN_WATCH_REWARDED_VIDEO_KEY"));
        Press("ShopPanel(Clone)", "CloseShopPanel");
        Wait(1);
        Assert.Null(Find("ShopPanel(Clone)"));
        Assert.Equal(GameState.MAIN_MENU, GameManager.Instance.gameState);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TextsAreLocalizedAndAnUnknownKeyShowsItself()
    {
        Assert.Equal("Play", TextOf("MainMenu/playButton/label"));
        Assert.Equal("Loading...", TextOf("InitGame/LoadingScreen/label"));
        // An unknown key comes back with the key itself as its text, so a missing entry shows the
        // key instead of a blank label.
        Assert.Equal("_loc_unknown", Utils.GetLocalizedString("_loc_unknown").text);
        LocalizationItem item = Utils.GetLocalizedString("_loc_cloudFoundChangesText");
        Assert.Equal("Your saved game has progress from another device.\nUse it?", item.text);
        Assert.Equal(1.2f, item.lineSpacing);
    }

    [Fact]
    public void UnderACommaDecimalLocaleTheDotDecimalTextsAndClipsReadTheSame()
    {
        // The culture is saved here and restored in finally, so a failing assert cannot leave
        // de-DE in place for later tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // de-DE reads a comma as the decimal separator. Restarting under it makes the game
            // load its texts and level data with that culture, and the values written with a dot
            // must still come out as 1.2 and -0.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Restart();
            Assert.Equal(1.2f, Utils.GetLocalizedString("_loc_cloudFoundChangesText").lineSpacing);
            StartLevel(1, 1);
            Wait(3);
            Assert.Equal(-0.5f, Find("hands/hand/hand/0").transform.localPosition.y);
            Assert.Empty(EngineLoop.Errors);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MusicAndSnapshotFollowTheSettings()
    {
        // At start both settings are on: the menu music plays, the fire clip animates, the cloud
        // moves to a larger x within a second, and the mixer is in allEnable.
        Assert.Equal("mainMenuMusic", InitGame.Instance.musicAS.clip.name);
        Assert.True(InitGame.Instance.musicAS.isPlaying);
        Assert.True(Find("decor/menuFire1").GetComponent<MainMenuFireMovieClip>().GetAnimationOfMovieClip().isPlaying);
        float cloudX = Find("decor/cloud").transform.position.x;
        Wait(1);
        Assert.True(Find("decor/cloud").transform.position.x > cloudX);
        Assert.Equal("allEnable", AudioMixerSnapshot.current.name);
        OpenOptions();
        // The snapshot follows both settings. Music off with sound on gives UIOnGameOnMusicOff,
        // both off give AllOff, and music back on with sound still off gives UIOnGameOffMusicOn.
        Press("OptionsPanel(Clone)", "MusicSwitch");
        Assert.False(InitGame.Instance.musicAS.isPlaying);
        Assert.Equal("UIOnGameOnMusicOff", AudioMixerSnapshot.current.name);
        Press("OptionsPanel(Clone)", "SoundSwitch");
        Assert.Equal("AllOff", AudioMixerSnapshot.current.name);
        Press("OptionsPanel(Clone)", "MusicSwitch");
        Assert.True(InitGame.Instance.musicAS.isPlaying);
        Assert.Equal("UIOnGameOffMusicOn", AudioMixerSnapshot.current.name);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheMenuFireClipPlayedAgainRunsOnceFiresItsLastFrameActionAndStaysEndedOnADelayChange()
    {
        AnimationMovieClipController fire = Find("decor/menuFire1").GetComponent<MainMenuFireMovieClip>().GetAnimationOfMovieClip();
        int frames = fire.GetFrameCountOfAnimation("onlyOneAnimation");
        int lastFrameActions = 0;
        bool ended = false;
        // A startTrigger equal to the frame count runs action on the last frame. With a 0.1 s
        // delay and, say, 10 frames the clip ends at 1.0 s, so the wait to 0.85 s is before the
        // end and the next 0.2 s passes it.
        fire.PlayAnimation("onlyOneAnimation", () => ended = true, delay: 0.1f, startTrigger: frames, action: () => lastFrameActions++);
        Wait(frames * 0.1f - 0.15f);
        Assert.False(ended);
        Wait(0.2f);
        Assert.True(ended);
        Assert.Equal(1, lastFrameActions);
        // Changing the delay after the clip has ended must not start it again.
        fire.ChangeDelayBetweenFrames(0.05f);
        Wait(0.5f);
        Assert.False(fire.isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MenuMusicStartedWhileTheSelectorsFadeRunsPlaysAtFullVolume()
    {
        // Goes from the menu to the eliminator selector, into level 1, to pause, and back to the
        // selector. It then returns to the menu part-way through the selector's fade, and the menu
        // music must still end at volume 1.
        Press("MainMenu", "EliminatorButtonPressed");
        Wait(2);
        Press("EliminatorSelector", "LevelButtonPressed", "1");
        Wait(3);
        Press("pauseButton", "PausePressed");
        Wait(1);
        Press("PauseMenu(Clone)", "BackToLevelSelector");
        Wait(0.5f); // the selector fades the level music out towards the menu's
        Press("EliminatorSelector", "BackButtonPressed");
        Wait(3);
        Assert.Equal("_mainMenu", Scene());
        Assert.Equal("mainMenuMusic", InitGame.Instance.musicAS.clip.name);
        Assert.Equal(1f, InitGame.Instance.musicAS.volume);
    }

    /// <summary>
    /// Presses the debug enabler count times with no wait in between, since a one-second pause
    /// drops the sequence.
    /// </summary>
    private static void DebugPresses(int count)
    {
        for (int i = 0; i < count; i++) Press("MainMenu", "pressDebugEnablerHandler");
    }

    [Fact]
    public void DebugSequenceTurnsDebugOnAndTheDebugHandlersAct()
    {
        // This is the order that turns debug on: 31 enabler presses, opening the shop, opening the
        // options, then one more press.
        DebugPresses(31);
        Press("MainMenu", "OpenShop");
        OpenOptions();
        DebugPresses(1);
        Assert.True(InitGame.DEBUG);
        // Debug adds 10 bombs (150 to 160) and tints the logo red.
        Press("ShopPanel(Clone)", "DEBUG_Add10Bombs");
        Assert.Equal("160", TextOf("ShopPanel(Clone)/back/bombCount/bombCountLabel"));
        Assert.Equal(Color.red, Find("MainMenu/logoGame").GetComponent<Image>().color);
        Press("MainMenu", "ShareButtonPressed");
        Wait(1);
        // In debug, reaching an achievement also shows a debug box with the achievement's name.
        Assert.Equal("Sharing", TextOf("achievementDebug(Clone)/name"));
        Press("MainMenu", "DEBUG_ShowMessageFreeBombs");
        Assert.Equal("You got 0 free bombs!", TextOf("FreeBombsBox(Clone)/message"));
        // Every native call recorded after the first must be exactly these four, in this order.
        Press("MainMenu", "DEBUG_ScheduleNotify");
        Press("MainMenu", "DEBUG_ShowCloudMessage");
        Assert.Equal(new[] { "ClearNotifys", "SetNotification", "currentActivity", "ShowNotifyAboutCloud" },
            AndroidJavaObject.Calls.Skip(1).Select(c => c.member));
        // A saved game file exists at this path, and DEBUG_ClearProgress deletes it within half a
        // second.
        string saved = Path.Combine(dataPath, "SavedGames", "rpmsave");
        Assert.True(File.Exists(saved));
        Press("MainMenu", "DEBUG_ClearProgress");
        Wait(0.5f);
        Assert.False(File.Exists(saved));
        // DEBUG_ClearGameProgress resets ERROR_404_KEY to 0 and removes the flag for the reached
        // achievement.
        Press("MainMenu", "DEBUG_ClearGameProgress");
        Assert.Equal(0, PlayerPrefs.GetInt("ERROR_404_KEY"));
        Assert.False(PlayerPrefs.HasKey("achaacha_achievement_shared"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void DebugSequenceIsDroppedBySlowPressesOrAWrongOrder()
    {
        // The one-second pause after 30 presses drops the count. The single press after it starts
        // a new count, so the shop, options and last press do not turn debug on.
        DebugPresses(30);
        Wait(1);
        DebugPresses(1);
        Press("MainMenu", "OpenShop");
        OpenOptions();
        DebugPresses(1);
        Assert.False(InitGame.DEBUG);
        // Here 31 presses are followed by options without the shop, which is the wrong order, so
        // debug stays off.
        DebugPresses(31);
        OpenOptions();
        DebugPresses(1);
        Assert.False(InitGame.DEBUG);
    }

    [Fact]
    public void BombsAreTheSumOfEveryDevicesIncomeLessSpendingAndNeverNegative()
    {
        // deviceDataSaves holds the other device's figures under prihod_other and rashod_other,
        // which this test sets directly before each sync.
        Dictionary<string, int> saves = GameManager.Instance.deviceDataSaves;
        saves["prihod_other"] = 0;
        saves["rashod_other"] = 200;
        PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", 100);
        PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 30);
        // The expected 20 fits 150 (the count on a fresh save) + 100 local income - 30 spent + 0 -
        // 200 from the other device. With 500 the sum is -280, and the count is held at 0.
        GameManager.Instance.HandleCloudBombsSync(false);
        Assert.Equal(20, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        saves["rashod_other"] = 500;
        GameManager.Instance.HandleCloudBombsSync(false);
        Assert.Equal(0, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
    }

    [Fact]
    public void SavesDictionaryRoundTripsThroughItsString()
    {
        // Each entry is written as key#value followed by $.
        string s = Utils.GetStringFromDict(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } });
        Assert.Equal("a#1$b#2$", s);
        Assert.Equal(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, Utils.GetDictFromString(s));
        // An empty string gives an empty dictionary. With a repeated key the later value wins,
        // here 3, and a missing final $ still parses.
        Assert.Empty(Utils.GetDictFromString(""));
        Assert.Equal(3, Utils.GetDictFromString("a#1$a#3")["a"]);
    }
}
