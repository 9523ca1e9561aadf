/*
 * Plays room 1's boss level and the eliminator levels through taps and presses, and checks the
 * countdown, the boss's lives and health bar, the saved level and room states, the bombs earned
 * and the scenes that follow. StartBossLevel writes pass states for levels 1-19 into the prefs
 * before it goes through the menus, so level 20 is open without playing them. ShootTheBoss waits
 * for the boss to hide and then show again before each shot, so the tap lands while the boss is
 * out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossAndEliminatorTests : GameTest
{
    /// <summary>Room 1's levels 1-19 passed, then level 20 pressed in its level selector.</summary>
    private static void StartBossLevel()
    {
        for (int i = 1; i < 20; i++) PlayerPrefs.SetInt("c1-" + i, (int)LevelState.PASSED_4);
        PlayerPrefs.SetInt("c1-20", (int)LevelState.OPENED);
        Press("MainMenu", "PlayButtonPressed");
        Wait(2);
        // The room selector tap is expected to open room 1's level selector; each two-second wait
        // covers a scene load.
        Do("tap 0 1");
        Wait(2);
        Press("LevelSelector", "LevelButtonPressed", "20");
        Wait(2);
    }

    /// <summary>
    /// The boss is reached through Transform.Find, which also returns inactive children, unlike
    /// GameObject.Find, so this works while the boss is hidden.
    /// </summary>
    private static GameObject Boss() { return GameObject.Find("bosses").transform.Find("boss").gameObject; }

    private static int BossLives() { return BossLevelController.bossLevelController.bossLives; }

    private static float HealthBar() { return GameObject.Find("healthBar").transform.localScale.x; }

    /// <summary>Waits until the boss shows again out of its cloud, then shoots a ball at it.</summary>
    private static void ShootTheBoss()
    {
        // Each loop stops after at most 200 steps of 0.1 seconds, so a boss that never hides or
        // returns makes the helper go on after 20 seconds, and the shot is fired anyway.
        for (int i = 0; i < 200 && Boss().activeSelf; i++) Wait(0.1f);
        for (int i = 0; i < 200 && !Boss().activeSelf; i++) Wait(0.1f);
        Wait(0.2f);
        Do("tap 3 0.2");
        Wait(0.5f);
    }

    private static void StartEliminatorLevel(int level)
    {
        Press("MainMenu", "EliminatorButtonPressed");
        Wait(2);
        Press("EliminatorSelector", "LevelButtonPressed", level.ToString());
        Wait(3);
    }

    [Fact]
    public void BossLevelCountsDownThenBallsKillTheBossPassTheRoomAndNextShowsTheVideoThenTheNextRoom()
    {
        StartBossLevel();
        Assert.Equal(GameState.BOSS_LEVEL, GameManager.Instance.gameState);
        List<string> counts = new List<string>();
        // The countdown label is sampled every quarter second for up to 10 seconds, keeping only
        // changes and skipping empty text, so each shown number is recorded once.
        for (int i = 0; i < 40 && !Boss().activeSelf; i++)
        {
            Wait(0.25f);
            string t = GameObject.Find("timerOfStartBossLevel").GetComponent<Text>().text;
            if (t != "" && (counts.Count == 0 || counts[counts.Count - 1] != t)) counts.Add(t);
        }
        Assert.Equal(new[] { "5", "4", "3", "2", "1", "0" }, counts);
        Assert.True(Boss().activeSelf);

        ShootTheBoss();
        // One shot takes 75 lives from the start, and the bar shows 0.75, the lives over 100.
        Assert.Equal(75, BossLives());
        Assert.Equal(0.75f, HealthBar(), 3);
        // Up to five more shots are fired, which leaves room for the lives the boss recovers
        // between shots.
        for (int i = 0; i < 5 && BossLives() > 0; i++) ShootTheBoss();
        Assert.True(BossLives() <= 0, "lives " + BossLives());
        // Twelve seconds cover the boss's end and the win sequence before the panel and the saved
        // room states are checked.
        Wait(12);
        Assert.NotNull(GameObject.Find("WinPanel(Clone)"));
        Assert.Equal((int)RoomState.PASSED, PlayerPrefs.GetInt("room_1"));
        Assert.Equal((int)RoomState.OPENED, PlayerPrefs.GetInt("room_2"));
        Assert.True(PlayerPrefs.GetInt("c1-20") >= (int)LevelState.PASSED_1);

        Press("nextLevelButton", "NextLevelPressed");
        List<string> scenes = new List<string>();
        // Scenes are recorded in the order they first appear over 15 seconds; the video scene
        // comes first, then the room selector with room 2 current.
        for (int i = 0; i < 60; i++)
        {
            Wait(0.25f);
            if (!scenes.Contains(Scene())) scenes.Add(Scene());
        }
        Assert.Equal(new[] { "_videoBoss", "_roomSelector" }, scenes);
        Assert.Equal(2, GameObject.Find("pager").GetComponent<ScrollSnapRect>().GetCurrentRoom());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AWoundedBossRecoversLivesWhenItComesBackAndTheBarFollows()
    {
        StartBossLevel();
        ShootTheBoss();
        Assert.Equal(75, BossLives());
        // The loop waits in 0.1-second steps, for up to 10 seconds, until the lives change; the
        // returning boss has 3 more, 78, and the bar reads 0.78.
        for (int i = 0; i < 100 && BossLives() == 75; i++) Wait(0.1f);
        Assert.Equal(78, BossLives());
        Assert.Equal(0.78f, HealthBar(), 3);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AResetOfAnUnbeatenBossLevelSkipsTheCountdown()
    {
        StartBossLevel();
        // Ten seconds let the countdown end before the pause and the reset. After the reset the
        // flag is set, the timer label stays off and empty, and the boss is already in its cloud
        // or out.
        Wait(10);
        Press("pauseButton", "PausePressed");
        Wait(1);
        Press("resetButton", "ResetLevel");
        Wait(3);
        Assert.Equal("1-20", Scene());
        Assert.True(GameManager.Instance.bossLevelWasReseted);
        Assert.True(GameObject.Find("bossCloud(Clone)") != null || Boss().activeSelf);
        Assert.False(GameObject.Find("timerOfStartBossLevel").GetComponent<Text>().enabled);
        Assert.Equal("", GameObject.Find("timerOfStartBossLevel").GetComponent<Text>().text);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EliminatorBrickTapDropsTheMonsterThroughTheBonusAndPlateGradesTheLevelAndNextOpensTheNext()
    {
        StartEliminatorLevel(1);
        Assert.Equal("E1", Scene());
        // The first tap is expected to bring a brick and its hand hint; the second drops the
        // monster, after which the hint moves to the bonus.
        Do("tap 4 -3");
        Wait(1);
        Assert.NotNull(GameObject.Find("brick"));
        Assert.NotNull(GameObject.Find("handBrick"));

        Do("tap 0 1");
        Wait(4);
        Assert.Null(GameObject.Find("handBrick"));
        Assert.NotNull(GameObject.Find("handBonus"));
        Assert.True(GameObject.Find("kolyaBlood").GetComponent<SpriteRenderer>().enabled);
        // Five bombs collected grade E1 as PASSED_2 and open E2, and they add 5 to the first run's
        // 150, giving 155.
        Assert.Equal(5, LevelController.levelController.GetCollectedBombs());
        Assert.Equal((int)LevelState.PASSED_2, PlayerPrefs.GetInt("e1"));
        Assert.Equal((int)LevelState.OPENED, PlayerPrefs.GetInt("e2"));
        Assert.Equal(155, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));

        Wait(12);
        Assert.Equal("155", GameObject.Find("eliminatorBombs").GetComponent<Text>().text);
        Press("nextLevelButton", "NextLevelPressed");
        Wait(3);
        Assert.Equal("E2", Scene());
        // Next saves 2 as the current eliminator level.
        Assert.Equal(2, PlayerPrefs.GetInt("currentLevelEliminatorKey"));
        Wait(10);
        Assert.Null(GameObject.Find("bonus")); // left alone, it has faded and gone
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EliminatorBlobBurstPushesTheMonsterDownAllBombsEarnTheMedalAndBackGoesToTheSelector()
    {
        PlayerPrefs.SetInt("e2", (int)LevelState.OPENED);
        StartEliminatorLevel(2);
        // Four bombs are collected by a direct call before the burst; the level then grades
        // PASSED_4, and the saved total of collected eliminator bombs becomes 9.
        LevelController.levelController.CollectEliminatorBomb(4);
        Do("tap 0 2");
        Wait(4);
        Assert.True(LevelController.levelController.IsLevelPassed());
        Assert.Equal((int)LevelState.PASSED_4, PlayerPrefs.GetInt("e2"));
        Assert.Equal(9, PlayerPrefs.GetInt("COLLECTED_ELIMINATOR_BOMBS_KEY"));

        Wait(12);
        Press("WinPanel(Clone)", "BackToTheLevelsPressed");
        Wait(3);
        Assert.Equal("_levelsEliminatorSelector", Scene());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EliminatorWinWithTheFewestBombsShowsOneSkull()
    {
        StartEliminatorLevel(1);
        // With the one-skull threshold set to 4, the same win that gives PASSED_2 above grades
        // PASSED_1 and shows a single skull.
        LevelController.levelController.bombs1Sculls = 4;
        Do("tap 0 1");
        Wait(16);
        Assert.Equal((int)LevelState.PASSED_1, PlayerPrefs.GetInt("e1"));
        Assert.NotNull(GameObject.Find("scull1"));
        Assert.Null(GameObject.Find("scull2"));
    }
}
