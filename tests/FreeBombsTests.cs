/*
 * Tests for free bombs: while fewer than 50 are held, one bomb comes per 90 seconds since the time
 * stored under LAST_TIME_BOMBS_KEY. The top-up runs at start, with a menu message, and on return
 * from pause. An open shop's counter adds one bomb at a time, and pausing schedules an Android
 * reminder. Owners of unlimited bombs get none of this, and the shop's rewarded video adds 50
 * bombs and then waits six hours.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FreeBombsTests : GameTest
{
    private const string Counter = "ShopPanel(Clone)/back/bombCount/bombCountLabel";

    /// <summary>
    /// The game keeps the bomb count under this key, and with nothing spent it is 150.
    /// </summary>
    private static int Bombs() { return PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"); }

    private static Text TextOf(string path) { return GameObject.Find(path).GetComponent<Text>(); }

    /// <summary>Stores a time that many seconds ago, as if the clock had run on.</summary>
    private static void Back(string key, int seconds)
    {
        // The game stores its time keys as a DateTime.ToBinary value written as a string, so
        // moving the stored time back acts as time having passed.
        PlayerPrefs.SetString(key, DateTime.Now.AddSeconds(-seconds).ToBinary().ToString());
    }

    /// <summary>150 starting bombs less 120 spent: 30 left.</summary>
    private static void SpendTo30() { PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 120); }

    private static void OpenShop()
    {
        Press("MainMenu", "OpenShop");
        Wait(1);
        Press("ShopMessage(Clone)", "CloseMessageBox");
        Press("ShopMessage2(Clone)", "CloseMessageBox");
    }

    [Fact]
    public void RestartTopsUpWithTheMenuMessageOnceThenTheShopCounterAddsAndPauseSchedulesTheReminder()
    {
        SpendTo30();
        Back("LAST_TIME_BOMBS_KEY", 1000);
        Restart();
        // 1000 seconds holds 11 whole 90-second steps (990 seconds), so 30 plus 11 gives 41.
        Assert.Equal(41, Bombs());
        Assert.Equal("You got 11 free bombs!", TextOf("FreeBombsBox(Clone)/message").text);
        Press("FreeBombsBox(Clone)", "CloseMessageBox");
        Press("MainMenu", "PlayButtonPressed");
        Wait(2);
        // Escape from the level goes back to the menu, where the message must not appear again.
        Do("key Escape");
        Wait(2);
        Assert.Null(GameObject.Find("FreeBombsBox(Clone)"));

        OpenShop();
        Assert.Equal("41", TextOf(Counter).text);
        // Another 90 seconds is one more step, so the open shop's counter shows 42.
        Back("LAST_TIME_BOMBS_KEY", 90);
        Wait(1);
        Assert.Equal("42", TextOf(Counter).text);

        EngineLoop.ApplicationPause(true);
        var call = AndroidJavaObject.Calls.Last();
        Assert.Equal("SetNotification", call.member);
        // 50 less 42 leaves 8 missing bombs at 90 seconds each, so the reminder is set 720 seconds
        // ahead.
        Assert.Equal(8 * 90L, call.args[2]);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ReturningToTheGameAddsABombPerNinetySecondsUpToFifty()
    {
        SpendTo30();
        Back("LAST_TIME_BOMBS_KEY", 1000);
        EngineLoop.ApplicationPause(false);
        Assert.Equal(41, Bombs());
        // 3600 seconds would be 40 steps, but the count stops at 50, so only 9 are added to 41. A
        // further hour at 50 adds nothing.
        Back("LAST_TIME_BOMBS_KEY", 3600);
        EngineLoop.ApplicationPause(false);
        Assert.Equal(50, Bombs());
        Assert.Equal(9, GameManager.Instance.bombWasAdded);
        Back("LAST_TIME_BOMBS_KEY", 3600);
        EngineLoop.ApplicationPause(false);
        Assert.Equal(50, Bombs());
    }

    [Fact]
    public void TheCounterAddsOneBombPerCallOnlyBelowFifty()
    {
        SpendTo30();
        GameManager.Instance.HandleCloudBombsSync(false);
        Wait(1);
        Assert.Equal(1, PlayerPrefs.GetInt("TIMER_TO_GIVE_BOMBS_STARTED"));
        // 85 seconds is short of one step, so nothing is added. 1000 seconds then adds only one
        // bomb, because the counter gives one per tick.
        Back("LAST_TIME_BOMBS_KEY", 85);
        Wait(1);
        Assert.Equal(30, Bombs());
        Back("LAST_TIME_BOMBS_KEY", 1000);
        Wait(1);
        Assert.Equal(31, Bombs());
        // With nothing spent the count is 150, above fifty, and the test expects 151 and the timer
        // flag cleared.
        PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 0);
        GameManager.Instance.HandleCloudBombsSync(false);
        Back("LAST_TIME_BOMBS_KEY", 1000);
        Wait(1);
        Assert.Equal(151, Bombs());
        Assert.Equal(0, PlayerPrefs.GetInt("TIMER_TO_GIVE_BOMBS_STARTED"));
    }

    [Fact]
    public void UnlimitedBombOwnersGetNoTopUpReminderCounterOrMessage()
    {
        Assert.True(UnityEngine.Purchasing.StandInStore.CompletePurchaseForTest(Purchaser.kProductUnlimitedBombs));
        SpendTo30();
        Back("LAST_TIME_BOMBS_KEY", 1000);
        EngineLoop.ApplicationPause(false);
        EngineLoop.ApplicationPause(true);
        // This key stays 0 on return and after a restart, since no free bombs are given.
        Assert.Equal(0, PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY"));
        Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.member == "SetNotification");
        Press("MainMenu", "OpenShop");
        Wait(2);
        Assert.False(TextOf(Counter).enabled);
        Restart();
        Assert.Equal(0, PlayerPrefs.GetInt("ERR_ERR_99112_SYS_KEY"));
        Assert.Null(GameObject.Find("FreeBombsBox(Clone)"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void RewardedVideoInTheShopAddsFiftyBombsAndTheNextWaitsSixHours()
    {
        OpenShop();
        Press("ShopPanel(Clone)", "ShowRewardedVideo");
        Wait(1.5f);
        Assert.Equal(200, Bombs());
        Assert.Equal("200", TextOf(Counter).text);
        Text timer = TextOf("ShopPanel(Clone)/back/buttons/rewardedVideoButton/timer");
        Assert.True(timer.enabled);
        // Either text may show, depending on whether a second has passed since the video ended.
        Assert.Contains(timer.text, new[] { "06:00:00", "05:59:59" });
        Button video = GameObject.Find("rewardedVideoButton").GetComponent<Button>();
        Assert.False(video.enabled);

        // 21600 seconds is six hours, after which the button is enabled again and the timer
        // hidden.
        Back("LAST_TIME_REWARDED_VIDEO_KEY", 21600);
        Wait(2);
        Assert.True(video.enabled);
        Assert.False(timer.enabled);
        Press("ShopPanel(Clone)", "ShowRewardedVideo");
        Wait(1.5f);
        Assert.Equal(250, Bombs());
        Assert.Empty(EngineLoop.Errors);
    }
}
