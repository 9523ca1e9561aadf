/*
 * Checks what a fresh start leaves: the main menu scene and state, the saved starting values (room
 * 1 and level 1-1 set to 1, a stock of 150 bombs) and the loading indicator's speed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void FirstRunOpensTheMainMenuWithTheStartingSaves()
    {
        Assert.Equal("_mainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(GameState.MAIN_MENU, GameManager.Instance.gameState);
        Assert.Equal(1, PlayerPrefs.GetInt("inited201"));
        Assert.Equal(1, PlayerPrefs.GetInt("room_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("c1-1"));
        Assert.Equal(150, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Assert.InRange(Find("InitGame/LoadingScreen/loadingIndicator").GetComponent<loadingIndicatorRotating>().speed, 6.1f, 6.6f);
        Assert.Empty(EngineLoop.Errors);
    }
}
