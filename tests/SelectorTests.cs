/*
 * Walks the room, level and eliminator selectors. Tests seed PlayerPrefs with room states under
 * room_N and level states under cN-M, then open a selector from the main menu. They check sprites,
 * lock, skull and medal signs, saved keys, and the scene changes caused by presses, taps, swipes
 * and Escape. Seeding comes before the selector opens, since the selector reads the saves as it
 * opens. The last test calls Utils.CheckStateLevelsOfRoom directly.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectorTests : GameTest
{
    /// <summary>
    /// Looks up the child by name under the first object named parent. It throws when no such
    /// parent exists and returns null when the child is missing.
    /// </summary>
    private static Transform Find(string parent, string child) { return GameObject.Find(parent).transform.Find(child); }

    private static void SetLevels(string prefix, int state)
    {
        // Writes one state for levels 1 to 20 of a room, all the levels the medal check needs.
        for (int i = 1; i <= 20; i++) PlayerPrefs.SetInt(prefix + i, state);
    }

    private static void OpenRoomSelector()
    {
        // Two seconds let the change to the room selector scene finish before callers check it.
        Press("MainMenu", "PlayButtonPressed");
        Wait(2);
    }

    [Fact]
    public void PlayShowsTheRoomsFromTheSavesAndEscapeGoesBack()
    {
        // With room 1 passed, room 2 open and every level of room 1 at PASSED_4, room 1 shows its
        // passed sprite and the only medal.
        PlayerPrefs.SetInt("room_1", (int)RoomState.PASSED);
        PlayerPrefs.SetInt("room_2", (int)RoomState.OPENED);
        SetLevels("c1-", (int)LevelState.PASSED_4);
        OpenRoomSelector();

        Assert.Equal("_roomSelector", Scene());
        Assert.Equal(GameState.ROOM_SELECTOR, GameManager.Instance.gameState);
        string[] sprites = { "room1Passed", "room2Opened", "room3Closed" };
        for (int i = 1; i <= 3; i++)
        {
            Transform room = Find("rooms", i.ToString());
            Assert.Equal(sprites[i - 1], room.GetComponent<Image>().sprite.name);
            Assert.Equal(i == 1, room.Find("medal").GetComponent<Image>().enabled);
        }
        // Reading room_3 with a -1 default returns 0, so opening the selector writes a value for
        // the unseeded room.
        Assert.Equal(0, PlayerPrefs.GetInt("room_3", -1));
        Assert.True(GameObject.Find("bossVideoButton") != null);

        // After paging to room 2 the boss video button is gone, because it is shown with the
        // passed room 1.
        Press("pager", "NextScreen");
        Wait(1);
        Assert.Equal(2, GameObject.Find("pager").GetComponent<ScrollSnapRect>().GetCurrentRoom());
        Assert.Null(GameObject.Find("bossVideoButton"));

        Do("key Escape");
        Wait(2);
        Assert.Equal("_mainMenu", Scene());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SwipesTurnThePagesUpToTheEndsWithoutTappingAndATapOpensTheRoomInView()
    {
        PlayerPrefs.SetInt("room_2", (int)RoomState.OPENED);
        PlayerPrefs.SetInt("room_3", (int)RoomState.OPENED);
        PlayerPrefs.SetInt("currentRoom", 3);
        OpenRoomSelector();
        // The selector opens on room 3 from currentRoom. Three swipes from x -2 to x 2 page back
        // through room 2 to room 1, with the third meeting the end, and none of them opens a room.
        for (int i = 0; i < 3; i++)
        {
            Do("swipe -2 1 2 1");
            Wait(1);
        }
        Assert.Equal("_roomSelector", Scene());
        // The tap opens the room on view and records it in currentRoom.
        Do("tap 0 1");
        Wait(2);
        Assert.Equal("_levelSelector", Scene());
        Assert.Equal(1, PlayerPrefs.GetInt("currentRoom"));

        // Two Escapes return to the menu. The eliminator selector is then paged with the opposite
        // swipe, from x 2 to x -2.
        Do("key Escape");
        Wait(2);
        Do("key Escape");
        Wait(2);
        Press("MainMenu", "EliminatorButtonPressed");
        Wait(2);
        for (int i = 0; i < 2; i++)
        {
            Do("swipe 2 1 -2 1");
            Wait(1);
        }
        Assert.Equal(2, GameObject.Find("pager").GetComponent<ScrollSnapRect>().GetCurrentRoom());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TapOnAnOpenRoomOpensItsLevelsWhereAClosedLevelIsRefusedAndBackReturns()
    {
        OpenRoomSelector();
        // Room 1 is open even with empty saves, so the tap opens its level selector, where only
        // level 1 is unlocked.
        Do("tap 0 1");
        Wait(2);

        Assert.Equal("_levelSelector", Scene());
        Assert.Equal(GameState.LEVEL_SELECTOR, GameManager.Instance.gameState);
        Assert.Equal("selectorBack1", Find("LevelSelector", "background").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("1-1", Find("1", "levelNum").GetComponent<Text>().text);
        Assert.False(Find("1", "lockSign").gameObject.activeSelf);
        Assert.True(Find("2", "lockSign").gameObject.activeSelf);

        // Run returns the command's output text, and the locked level's button refuses the press
        // with this message.
        Assert.Equal("button 2 is disabled\n", Run("press LevelSelector LevelButtonPressed 2"));
        Do("key Escape");
        Wait(2);
        Assert.Equal("_roomSelector", Scene());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ATapOnAClosedRoomIsRefused()
    {
        OpenRoomSelector();
        Press("pager", "NextScreen");
        Wait(1);
        // Room 2 has no saved state here, so the tap is refused and currentRoom stays 1.
        Do("tap 0 1");
        Wait(2);

        Assert.Equal("_roomSelector", Scene());
        Assert.Equal(1, PlayerPrefs.GetInt("currentRoom"));
    }

    [Fact]
    public void LevelButtonsShowTheirSavedStateAndAnOpenOneStartsItsLevel()
    {
        PlayerPrefs.SetInt("room_2", (int)RoomState.OPENED);
        for (int i = 2; i <= 5; i++) PlayerPrefs.SetInt("c2-" + i, i); // PASSED_1 .. PASSED_4
        OpenRoomSelector();
        Press("pager", "NextScreen");
        Wait(1);
        // RoomPressed on room 2 opens its level selector and sets currentRoom to 2. The unseeded
        // c2-1 reads OPENED afterwards.
        Press("RoomSelector", "RoomPressed");
        Wait(2);

        Assert.Equal("_levelSelector", Scene());
        Assert.Equal(2, PlayerPrefs.GetInt("currentRoom"));
        Assert.Equal("selectorBack2", Find("LevelSelector", "background").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal((int)LevelState.OPENED, PlayerPrefs.GetInt("c2-1"));
        // Each passed level shows its completed sign. PASSED_2 and above add scull2, PASSED_3 and
        // above add scull3, and only PASSED_4 (level 5 here) shows the medal.
        for (int i = 2; i <= 5; i++)
        {
            Transform b = GameObject.Find(i.ToString()).transform;
            Assert.Equal("2-" + i, b.Find("levelNum").GetComponent<Text>().text);
            Assert.True(b.Find("completedSign").gameObject.activeSelf);
            Assert.Equal(i >= 3, b.Find("scull2").gameObject.activeSelf);
            Assert.Equal(i >= 4, b.Find("scull3").gameObject.activeSelf);
            Assert.Equal(i == 5, b.Find("medal").gameObject.activeSelf);
        }
        Assert.True(Find("6", "lockSign").gameObject.activeSelf);
        Assert.Null(GameObject.Find("poster"));

        // Pressing level 3 stores it in currentLevelKey and loads scene 2-3. The same room-level
        // name is handed to the interstitial ads controller.
        Press("LevelSelector", "LevelButtonPressed", "3");
        Wait(1);
        Assert.Equal(3, PlayerPrefs.GetInt("currentLevelKey"));
        Assert.Equal("2-3", InterstitialAdsController.sceneToLoadAfter);
        Assert.Equal("2-3", Scene());
    }

    [Fact]
    public void LevelSelectorDebugHandlersPassAndCloseTheRoom()
    {
        OpenRoomSelector();
        Do("tap 0 1");
        Wait(2);

        // Passing every level of room 1 sets each to PASSED_4, marks the room passed and opens
        // room 2. The level 20 medal and the first boss poster then show.
        Press("LevelSelector", "DEBUG_passAllLevelsInTheRoom");
        Wait(1);
        Assert.Equal((int)LevelState.PASSED_4, PlayerPrefs.GetInt("c1-20"));
        Assert.Equal((int)RoomState.PASSED, PlayerPrefs.GetInt("room_1"));
        Assert.Equal((int)RoomState.OPENED, PlayerPrefs.GetInt("room_2"));
        Assert.True(Find("20", "medal").gameObject.activeSelf);
        Assert.True(GameObject.Find("bossPoster1").GetComponent<Image>().enabled);

        // Asserted before the reloaded selector's cloud sync merges the higher cloud values back.
        Press("LevelSelector", "DEBUG_closeAllLevelsExceptFirst");
        Assert.Equal((int)LevelState.OPENED, PlayerPrefs.GetInt("c1-1"));
        Assert.Equal((int)LevelState.CLOSED, PlayerPrefs.GetInt("c1-20"));
        Assert.Equal((int)RoomState.OPENED, PlayerPrefs.GetInt("room_1"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void BossVideoOfAPassedRoomEndsBackInTheRoomSelectorByItsEndItsStopButtonOrEscape()
    {
        PlayerPrefs.SetInt("room_1", (int)RoomState.PASSED);
        OpenRoomSelector();
        // Each round opens the room 1 boss video and leaves it one way: letting it end within two
        // seconds, pressing stop, or Escape. All three return to the room selector, and one more
        // second passes before the next round.
        foreach (string way in new[] { "end", "stop", "escape" })
        {
            Press("RoomSelector", "PlayBossVideo");
            Wait(1);
            Assert.Equal("_videoBoss", Scene());
            Assert.Equal("boss_1.mp4", GameObject.Find("video").GetComponent<MediaPlayerCtrl>().m_strFileName);
            if (way == "stop") Press("VideoBoss", "StopVideoButtonPress");
            if (way == "escape") Do("key Escape");
            Wait(way == "end" ? 2 : 0.5f);
            Assert.Equal("_roomSelector", Scene());
            Wait(1);
        }
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EliminatorSelectorOpensE1AndGoesBackToTheMenu()
    {
        // Opening the eliminator selector saves e1 as 1 and e2 as 0, showing level 1 open and
        // level 2 locked out of 20 levels.
        Press("MainMenu", "EliminatorButtonPressed");
        Wait(2);

        Assert.Equal("_levelsEliminatorSelector", Scene());
        Assert.Equal(1, PlayerPrefs.GetInt("e1"));
        Assert.Equal(0, PlayerPrefs.GetInt("e2", -1));
        Assert.Equal("1", Find("1", "levelNum").GetComponent<Text>().text);
        Assert.True(Find("2", "lockSign").gameObject.activeSelf);
        Assert.Equal(20, GameManager.Instance.totalEliminstorLevels);

        Do("key Escape");
        Wait(2);
        Assert.Equal("_mainMenu", Scene());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void RoomMedalNeedsAllTwentyLevelsSavedAtTheGrade()
    {
        SetLevels("c2-", (int)LevelState.PASSED_4);
        Assert.True(Utils.CheckStateLevelsOfRoom("2", LevelState.PASSED_4));
        PlayerPrefs.SetInt("c2-7", (int)LevelState.PASSED_3);
        Assert.False(Utils.CheckStateLevelsOfRoom("2", LevelState.PASSED_4));
        Assert.True(Utils.CheckStateLevelsOfRoom("2", LevelState.PASSED_3));
        PlayerPrefs.DeleteKey("c2-20");
        Assert.False(Utils.CheckStateLevelsOfRoom("2", LevelState.PASSED_1));
    }
}
