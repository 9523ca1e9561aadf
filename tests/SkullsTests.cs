/*
 * Checks that Utils.HowMuchScullsEarned counts skulls only for passed room 1 levels, stopping at
 * the first level with no saved state.
 */
using UnityEngine;
using Xunit;

public class SkullsTests : GameTest
{
    [Fact]
    public void OnlyPassedLevelsScoreSkullsUntilTheFirstMissingLevel()
    {
        PlayerPrefs.SetInt("c1-1", (int)LevelState.PASSED_1);
        PlayerPrefs.SetInt("c1-2", (int)LevelState.PASSED_2);
        PlayerPrefs.SetInt("c1-3", (int)LevelState.PASSED_4);
        PlayerPrefs.SetInt("c1-4", (int)LevelState.OPENED);
        PlayerPrefs.SetInt("c1-6", (int)LevelState.PASSED_4);

        // Levels 1 to 3 add 1, 2 and 3, and the OPENED level 4 adds none. Level 6 is left out
        // because level 5 has no key.
        Assert.Equal(1 + 2 + 3, Utils.HowMuchScullsEarned());
    }
}
