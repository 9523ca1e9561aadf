/*
 * Tests for play in room 1's levels: loading a level from the selector, shots that spend bombs,
 * and monsters dying by blast or by fall. They also cover the sunrise and win panel with skulls
 * and saved grades, the buttons of the win panel and pause menu, running out of bombs, and the
 * tutorial hand. Most tests open level 1-2 and win it with the same two taps, first at monster1
 * and then at the brick under monster2. They read the counts and states from PlayerPrefs,
 * GameManager and the level's LevelController.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// These are the tap points in the level: at monster1, at the brick under monster2, and a spot
    /// where a shot hits no monster.
    /// </summary>
    private const string Monster1 = "tap 1 -1.3", Brick = "tap -7 -3.5", Miss = "tap 8 4";

    /// <summary>Opens level 1-n and lets it load.</summary>
    private static void Open(int level)
    {
        // Sets the room and level prefs and starts the level as its selector button does, and the
        // 3 seconds let the scene load.
        StartLevel(1, level);
        Wait(3);
    }

    /// <summary>Shoots the first monster, breaks the brick under the second, then taps to skip the sunrise and the skulls.</summary>
    private static void WinSkippingSunrise()
    {
        Do(Monster1);
        Wait(1);
        Do(Brick);
        // 3.5 seconds after the brick breaks, monster2 has fallen out and the sunrise runs. Each
        // tap at the centre then skips a stage, so the win panel appears without the long wait.
        Wait(3.5f);
        Do("tap 0 0");
        Wait(1.5f);
        Do("tap 0 0");
    }

    [Fact]
    public void LevelButtonOnAnOpenLevelLoadsTheLevelWithItsUiAndMusic()
    {
        Press("MainMenu", "PlayButtonPressed");
        Wait(2);
        // This tap brings up the level selector, whose button 1 is pressed next.
        Do("tap 0 1");
        Wait(2);
        Press("LevelSelector", "LevelButtonPressed", "1");
        Wait(3);

        Assert.Equal("1-1", Scene());
        Assert.Equal(GameState.LEVEL, GameManager.Instance.gameState);
        Assert.NotNull(Find("LevelUI(Clone)"));
        Assert.Equal("commonLevelMusic", InitGame.Instance.musicAS.clip.name);
        Assert.True(InitGame.Instance.musicAS.isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ATapFiresABallThatFliesHitsAndExplodesSpendingABomb()
    {
        Open(2);
        Do(Monster1);
        Wait(0.1f);
        Assert.NotNull(Find("cannonBall(Clone)"));
        // There are 150 bombs at start, so after one shot 149 are held and 1 is spent.
        Assert.Equal(1, LevelController.levelController.GetShotedBombs());
        Assert.Equal(1, Pref("TOTAL_BOMBS_SPENT_KEY"));
        Assert.Equal(149, Pref("SYSTEM_ORAND_ARRAY_KEY"));

        Wait(0.5f);
        // Within 0.6 seconds the ball has hit and been replaced by its explosion.
        Assert.Null(Find("cannonBall(Clone)"));
        Assert.NotNull(Find("explode(Clone)"));
        Press("LevelUI(Clone)", "PausePressed");
        Assert.Equal("149", Find("bombCountLabel").GetComponent<Text>().text);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MonstersDieInTheBlastAndByFallingOutOfTheLevelOnceEach()
    {
        List<string> dead = new List<string>();
        Open(2);
        NotificationCenter.getI.addCallback("MONSTER_DEAD_NOTIFY", s => dead.Add(((GameObject)s).name));
        // A miss must kill nobody, so any later death comes from the shot or the fall.
        Do(Miss);
        Wait(1);
        Assert.Empty(dead);

        Do(Monster1);
        Wait(1);
        Assert.Equal(new[] { "monster1" }, dead);
        Assert.Equal(1, GameManager.Instance.totalMonstersKilled);

        Do(Brick);
        Wait(3);
        // monster2 dies by falling out of the level with its brick and is then removed.
        Assert.Equal(new[] { "monster1", "monster2" }, dead);
        Assert.Null(Find("monster2"));
        Assert.Equal(2, Pref("TOTAL_MONSTERS_KILLED_KEY"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheLastDeathBringsSunriseThenTheWinPanelWithSkullsAndOpensTheNextLevel()
    {
        Open(2);
        Do(Monster1);
        Wait(1);
        Do(Brick);
        // After 6 seconds the level is won and the sunrise shows, but the win panel comes only
        // about ten seconds later.
        Wait(6);
        Assert.Equal(GameState.WINNING, GameManager.Instance.gameState);
        Assert.True(Find("theSun") != null);
        Assert.True(Find("backDay").GetComponent<SpriteRenderer>().enabled);
        Assert.Null(Find("WinPanel(Clone)"));

        Wait(10);
        Assert.NotNull(Find("WinPanel(Clone)"));
        foreach (string s in new[] { "scull1", "scull2", "scull3", "medal" }) Assert.NotNull(Find(s));
        // A fresh win at level 2 saves grade PASSED_4 and opens level 3.
        Assert.Equal((int)LevelState.PASSED_4, Pref("c1-2"));
        Assert.Equal((int)LevelState.OPENED, Pref("c1-3"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SkullsGoByShotsAndASavedGradeIsNeverLowered()
    {
        PlayerPrefs.SetInt("c1-2", (int)LevelState.PASSED_3);
        Open(2);
        // Three misses plus the two winning shots make five shots, which earn two skulls rather
        // than three.
        for (int i = 0; i < 3; i++)
        {
            Do(Miss);
            Wait(0.6f);
        }
        // The saved PASSED_3 stays and resultWasImproved is false, because this win's grade is no
        // higher.
        WinSkippingSunrise();

        Assert.NotNull(Find("scull2"));
        Assert.Null(Find("scull3"));
        Assert.False(GameManager.Instance.resultWasImproved);
        Assert.Equal((int)LevelState.PASSED_3, Pref("c1-2"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void PassingLevelTwentyPassesTheRoomAndOpensTheNext()
    {
        Open(19);
        // Level 19's scene is played but the key says 20, so the win is recorded as the room's
        // last level.
        PlayerPrefs.SetInt("currentLevelKey", 20);
        WinSkippingSunrise();

        Assert.Equal((int)RoomState.PASSED, Pref("room_1"));
        Assert.Equal((int)RoomState.OPENED, Pref("room_2"));
        Assert.Equal((int)LevelState.PASSED_4, Pref("c1-20"));
        // No level past twenty is created.
        Assert.False(PlayerPrefs.HasKey("c1-21"));
    }

    [Fact]
    public void FromTheWinPanelNextReplayAndBackLoadTheirScenes()
    {
        Open(2);
        WinSkippingSunrise();
        Press("WinPanel(Clone)", "NextLevelPressed");
        Wait(3);
        Assert.Equal("1-3", Scene());
        Assert.Equal(3, Pref("currentLevelKey"));

        WinSkippingSunrise();
        LevelController won = LevelController.levelController;
        Press("WinPanel(Clone)", "ResetPressed");
        Wait(3);
        Assert.Equal("1-3", Scene());
        // A new LevelController shows that the scene was loaded again rather than kept.
        Assert.NotSame(won, LevelController.levelController);
        Assert.NotNull(Find("monster1"));

        WinSkippingSunrise();
        Press("WinPanel(Clone)", "BackToTheLevelsPressed");
        Wait(3);
        Assert.Equal("_levelSelector", Scene());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void PauseStopsTimeAndItsMenuSwitchesSoundsOpensTheShopResetsAndLeaves()
    {
        Open(2);
        Press("LevelUI(Clone)", "PausePressed");
        // Pause stops time by setting timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(GameState.PAUSE, GameManager.Instance.gameState);
        Press("PauseMenu(Clone)", "MusicSwitch");
        Press("PauseMenu(Clone)", "SoundSwitch");
        Assert.Equal(0, Pref("MUSIC_SETTING_KEY"));
        Assert.Equal(0, Pref("SOUND_SETTING_KEY"));

        Press("PauseMenu(Clone)", "OpenShop");
        Assert.NotNull(Find("ShopPanel(Clone)"));
        Assert.Equal(GameState.SHOP, GameManager.Instance.gameState);
        Press("ShopPanel(Clone)", "CloseShopPanel");
        // Closing the shop opened from the pause menu returns to PAUSE, not to LEVEL.
        Assert.Equal(GameState.PAUSE, GameManager.Instance.gameState);

        Press("PauseMenu(Clone)", "ClosePauseMenu");
        // The menu takes time to close, so the wait must come before time and state are back.
        Wait(1.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("PauseMenu(Clone)"));
        Assert.Equal(GameState.LEVEL, GameManager.Instance.gameState);

        Do("key Escape");
        Assert.Equal(0f, Time.timeScale);
        LevelController paused = LevelController.levelController;
        // Reset from the pause menu loads the level again and puts time back to 1.
        Press("PauseMenu(Clone)", "ResetLevel");
        Wait(3);
        Assert.NotSame(paused, LevelController.levelController);
        Assert.Equal(1f, Time.timeScale);

        Do("key Escape");
        Press("PauseMenu(Clone)", "BackToLevelSelector");
        Wait(3);
        Assert.Equal("_levelSelector", Scene());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void OutOfBombsTheLevelShowsTheTextAndShopButtonAndATapOnlyRecoils()
    {
        // 149 spent of 150 leaves one bomb, which the miss uses.
        PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 149);
        Open(2);
        Do(Miss);
        Wait(3);
        Assert.Equal(0, Pref("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.True(Find("noMoreBombsText").GetComponent<Text>().enabled);
        Assert.NotNull(Find("levelShopButton"));

        Do(Monster1);
        Wait(0.2f);
        // With no bombs left, the tap still counts as a shot and as spent, raising spent to 150,
        // but only the empty cannon's sound plays.
        Assert.Equal(1, LevelController.levelController.GetShotedBombs());
        Assert.True(Find("emptyCannon").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(150, Pref("TOTAL_BOMBS_SPENT_KEY"));

        AnimationMovieClipController baza = Find("cannonBaza").GetComponentInChildren<AnimationMovieClipController>();
        Do("tap -4 5");
        // The cannon base's current animation is read from its private field to check that the
        // no-bombs animation is the one set playing.
        Array played = (Array)typeof(AnimationMovieClipController).GetField("animationFrameArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(baza);
        Assert.Equal(baza.GetFrameCountOfAnimation("deformatNoBombs"), played.Length);

        Press("LevelUI(Clone)", "ShopButtonHandler");
        Assert.NotNull(Find("ShopPanel(Clone)"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void BombsSpentPastTheIncomeCountAsNoneNotBelowZero()
    {
        // 150 less 200 would be -50, but the count is held at 0 and the out-of-bombs text shows.
        PlayerPrefs.SetInt("TOTAL_BOMBS_SPENT_KEY", 200);
        Open(2);
        Assert.Equal(0, Pref("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.True(Find("noMoreBombsText").GetComponent<Text>().enabled);
    }

    [Fact]
    public void TheTutorialHandShootsOnlyWhenTappedAtItsPoint()
    {
        Open(1);
        Assert.NotNull(Find("hand"));
        // While the hand is shown, a tap away from its point fires nothing. A tap at its point
        // fires, kills monster1 and removes the hand.
        Do(Miss);
        Wait(1);
        Assert.Equal(0, LevelController.levelController.GetShotedBombs());

        Do(Monster1);
        Wait(1);
        Assert.Equal(1, LevelController.levelController.GetShotedBombs());
        Assert.Equal(1, GameManager.Instance.totalMonstersKilled);
        Assert.Null(Find("hand"));
        Assert.Empty(EngineLoop.Errors);
    }
}
