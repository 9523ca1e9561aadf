/*
 * Drives the game through taps, button presses and waited frames and checks when interstitial and
 * video ads stop the time, which levels skip them, the rating flow after a rate-me level with its
 * free bombs, and the pause-menu bomb counter. The helpers at the top start a level and then run
 * frames long enough for a scene load and an ad to finish, checking on each frame whether an ad
 * holds the game. The tests then read PlayerPrefs keys, the active scene and the game state to see
 * the outcome.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AdsAndRatingTests : GameTest
{
    /// <summary>
    /// An ad counts as showing only when the AD_SHOWING state and a zero time scale hold together,
    /// so a paused level alone does not count.
    /// </summary>
    private static bool AdShowing() { return GameManager.Instance.gameState == GameState.AD_SHOWING && Time.timeScale == 0; }

    /// <summary>Starts level room-level as its selector button does; true when an ad stopped the time on the way.</summary>
    private static bool OpenSeesAd(int room, int level)
    {
        StartLevel(room, level);
        return SeesAd();
    }

    /// <summary>Runs frames for the next scene to load and its ad to close; true when an ad stopped the time.</summary>
    private static bool SeesAd()
    {
        // The flag is ORed on each of the 240 frames, so an ad that opens and closes within them
        // still counts; the result says only that one appeared, not that it is still showing.
        bool ad = false;
        for (int i = 0; i < 240; i++)
        {
            EngineLoop.Frame();
            ad |= AdShowing();
        }
        return ad;
    }

    /// <summary>Kills both monsters, then taps to skip the sunrise and the skulls.</summary>
    private static void Win()
    {
        // The taps go at fixed points, so this helper fits only levels laid out as the tests
        // expect; the waits let each kill and the win animations play out before the next tap.
        Do("tap 1 -1.3");
        Wait(1);
        Do("tap -7 -3.5");
        Wait(3.5f);
        Do("tap 0 0");
        Wait(1.5f);
        Do("tap 0 0");
    }

    [Fact]
    public void AnInterstitialAtALevelStartStopsTimeAndTheLevelGoesOnWhenItCloses()
    {
        StartLevel(1, 4);
        // Frames run only until the ad shows, at most 60, so the checks below see the ad while it
        // still holds the level.
        for (int i = 0; i < 60 && !AdShowing(); i++) EngineLoop.Frame();
        Assert.Equal("1-4", SceneManager.GetActiveScene().name);
        Assert.True(AdShowing());
        // While the ad shows, the mixer is expected on its AllOff snapshot; 2.5 seconds later the
        // ad has closed, time runs at 1 again and the music plays.
        Assert.Equal("AllOff", UnityEngine.Audio.AudioMixerSnapshot.current.name);

        Wait(2.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameState.LEVEL, GameManager.Instance.gameState);
        Assert.True(InitGame.Instance.musicAS.isPlaying);
        Do("tap 1 -1.3");
        Wait(1);
        Assert.Equal(1, GameManager.Instance.totalMonstersKilled);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AfterARoomIsPassedTheLevelSelectorShowsTheVideoAdOnceAndTheNextLevelNoInterstitial()
    {
        Press("MainMenu", "PlayButtonPressed");
        Wait(2);
        OpenSeesAd(1, 19);
        // The current level key is set to 20 before the win, so the win counts as the room's last
        // level and ADS_FLAG_1_KEY is expected at 1.
        PlayerPrefs.SetInt("currentLevelKey", 20);
        Win();
        Assert.Equal(1, Pref("ADS_FLAG_1_KEY"));
        Press("WinPanel(Clone)", "BackToTheLevelsPressed");
        // Going back to the levels shows the video ad once, and that clears the flag to 0.
        Assert.True(SeesAd());
        Assert.Equal("_levelSelector", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameState.LEVEL_SELECTOR, GameManager.Instance.gameState);
        Assert.Equal(0, Pref("ADS_FLAG_1_KEY"));

        // The first level start after the video shows no interstitial and leaves ADS_FLAG_2_KEY at
        // 0; the second start of the same level does show one.
        Assert.False(OpenSeesAd(1, 4));
        Assert.Equal(0, Pref("ADS_FLAG_2_KEY"));
        Assert.True(OpenSeesAd(1, 4));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FirstLevelsOfRoomsAndTheFirstThreeSkipTheInterstitial()
    {
        foreach (string name in new[] { "1-1", "1-2", "1-3", "1-4", "2-1", "2-2", "6-1", "7-1" })
        {
            PlayerPrefs.SetInt("currentRoom", int.Parse(name.Split('-')[0]));
            PlayerPrefs.SetInt("currentLevelKey", int.Parse(name.Split('-')[1]));
            // The level is set only through the prefs, without loading it;
            // CanShowInterstitialLevelAd must be true just for 1-4, 2-2 and 7-1 of this list.
            Assert.Equal(Array.IndexOf(new[] { "1-4", "2-2", "7-1" }, name) >= 0, GameManager.Instance.CanShowInterstitialLevelAd());
        }
    }

    [Fact]
    public void NoInterstitialOnTheRateMeLevelNorWithAdsRemoved()
    {
        Assert.False(OpenSeesAd(1, 5));
        // With HAS_ERROR_REMOVING_KEY at 1, level 1-6 shows no ad either, and the level runs in
        // the LEVEL state.
        PlayerPrefs.SetInt("HAS_ERROR_REMOVING_KEY", 1);
        Assert.False(OpenSeesAd(1, 6));
        Assert.Equal(GameState.LEVEL, GameManager.Instance.gameState);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void NextAfterARateMeLevelGivesFiftyBombsThenStarsAndThanksThenTheNextLevel()
    {
        OpenSeesAd(1, 5);
        Assert.Equal(1, Pref("SHOULD_SHOW_RATING_KEY"));
        Win();
        // The bomb stock lives under SYSTEM_ORAND_ARRAY_KEY; it is read after the win, so the 50
        // free bombs can be checked as an exact difference.
        int bombs = Pref("SYSTEM_ORAND_ARRAY_KEY");
        Press("WinPanel(Clone)", "NextLevelPressed");
        Assert.Equal("You got 50 free bombs!", Find("FreeBombsBox(Clone)").GetComponent<MessageBoxController>().messageText.text);
        Assert.Equal(bombs + 50, Pref("SYSTEM_ORAND_ARRAY_KEY"));
        // This key turns to 1 at the same step as the bonus and the switch to the RATING state.
        Assert.Equal(1, Pref("207_ERROR_WAS_SHOWED_KEY"));
        Assert.Equal(GameState.RATING, GameManager.Instance.gameState);

        Press("FreeBombsBox(Clone)", "CloseMessageBox");
        // The rate button stays disabled until a star is chosen, and pressing star 2 lights the
        // stars up to the second only.
        Assert.False(Find("rateMeButton").GetComponent<Button>().enabled);
        Press("RatingPanel(Clone)", "PressStar2");
        Assert.NotNull(Find("star2"));
        Assert.Null(Find("star3"));
        Assert.True(Find("rateMeButton").GetComponent<Button>().enabled);
        // With two stars, rating opens no URL and goes straight to the thanks box; closing that
        // box leads to 1-6 with no interstitial, and the stock keeps its +50.
        Press("RatingPanel(Clone)", "RateMeNowHandler");
        Assert.Null(Find("RatingPanel(Clone)"));
        Assert.Empty(Application.openedURLs);

        Press("ThanksForRating(Clone)", "CloseMessageBox");
        Assert.False(SeesAd());
        Assert.Equal("1-6", SceneManager.GetActiveScene().name);
        Wait(1);
        Assert.Equal(bombs + 50, Pref("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FourStarsOpenTheStorePageAndThanksOnReturnAndTheBonusComesOnce()
    {
        OpenSeesAd(1, 5);
        Win();
        Press("WinPanel(Clone)", "NextLevelPressed");
        Press("FreeBombsBox(Clone)", "CloseMessageBox");
        Press("RatingPanel(Clone)", "PressStar4");
        Press("RatingPanel(Clone)", "RateMeNowHandler");
        // Four stars open one URL, and the thanks box appears only once the app resumes:
        // ApplicationPause(false) and one frame bring it up.
        Assert.Single(Application.openedURLs);
        Assert.Null(Find("ThanksForRating(Clone)"));
        EngineLoop.ApplicationPause(false);
        EngineLoop.Frame();
        Assert.NotNull(Find("ThanksForRating(Clone)"));
        Assert.Null(Find("RatingPanel(Clone)"));

        // A second pass through 1-5 gives no bombs and no rating box; Next goes straight to 1-6.
        OpenSeesAd(1, 5);
        Win();
        int bombs = Pref("SYSTEM_ORAND_ARRAY_KEY");
        Press("WinPanel(Clone)", "NextLevelPressed");
        SeesAd();
        Assert.Equal("1-6", SceneManager.GetActiveScene().name);
        Assert.Equal(bombs, Pref("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ThePauseMenuCounterShowsBombsAndTheTimeToTheNextAndAddsOneWhenItRunsOut()
    {
        // The label reads 30 with 120 spent, which fits the 150 of a first run less 120; the timer
        // counts down to the next bomb, 01:30 or 01:29 depending on whether a second has ticked.
        PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 120);
        OpenSeesAd(1, 2);
        Press("LevelUI(Clone)", "PausePressed");
        Text count = Find("bombCountLabel").GetComponent<Text>(), timer = Find("timerBombs").GetComponent<Text>();
        Assert.Equal("30", count.text);
        Assert.True(timer.enabled);
        Assert.Contains(timer.text, new[] { "01:30", "01:29" });
        Assert.Equal("+1", Find("bombsWillBeAdded").GetComponent<Text>().text);

        // The last-bomb time is moved 91 seconds back, stored as DateTime.ToBinary text; within a
        // second the counter adds one while time stays stopped, and the timer restarts.
        PlayerPrefs.SetString("LAST_TIME_BOMBS_KEY", DateTime.Now.AddSeconds(-91).ToBinary().ToString());
        Wait(1.1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("31", count.text);
        Assert.Contains(timer.text, new[] { "01:30", "01:29" });

        // With the spent count at 101, the counter reaches 50 and the timer is hidden.
        PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 101);
        Wait(1.1f);
        Assert.Equal("50", count.text);
        Assert.False(timer.enabled);
        Assert.Empty(EngineLoop.Errors);
    }
}
