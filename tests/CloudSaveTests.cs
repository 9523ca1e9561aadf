/*
 * Tests for the saved game kept as a file of key#value$ pairs under the data folder, which the
 * game writes, reads back and merges into PlayerPrefs. A fresh install that finds another device's
 * file asks through an Android prompt, answered here by pressing its Ok or No handler on InitGame.
 * The options switch turns sending off and on again. The merge keeps the higher value per key,
 * except a setting just switched here, and takes back share or rating bonuses already taken
 * elsewhere.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CloudSaveTests : GameTest
{
    /// <summary>
    /// The path lies under this test's own data folder, so each test starts with only the file the
    /// boot wrote.
    /// </summary>
    private string CloudFile { get { return Path.Combine(dataPath, "SavedGames", "rpmsave"); } }

    private string Cloud() { return File.ReadAllText(CloudFile); }

    private static string RoomSprite(int room) { return GameObject.Find("rooms").transform.Find(room.ToString()).GetComponent<Image>().sprite.name; }

    /// <summary>Another device's saved game in the cloud, and this device a fresh install.</summary>
    private void SecondDeviceOnAFreshInstall(string saved)
    {
        File.WriteAllText(CloudFile, saved);
        PlayerPrefs.DeleteAll();
        Restart();
        // The prompt goes out as an Android call, and its arguments after the fourth name the
        // handlers of its two buttons.
        Assert.Equal("ShowNotifyAboutCloud", AndroidJavaObject.Calls.Last().member);
        Assert.Equal(new object[] { "iCloudMessageOk", "iCloudMessageNo" }, AndroidJavaObject.Calls.Last().args.Skip(4));
    }

    [Fact]
    public void SignInWritesTheSavedGameAndAnotherDevicesProgressIsMergedOnYesWithTheRoomsRefreshed()
    {
        // The boot in the constructor has already written the file, and its text matches what is
        // kept under ICLOUD_SAVES_KEY.
        Assert.Equal(PlayerPrefs.GetString("ICLOUD_SAVES_KEY"), Cloud());
        Assert.Contains("prihod_lostDevice#150$", Cloud());

        SecondDeviceOnAFreshInstall("room_2#1$c1-1#4$prihod_phone2#100$rashod_phone2#40$");
        Press("MainMenu", "PlayButtonPressed");
        Wait(2);
        // The room picture is checked before and after Ok to show that the merge refreshes the
        // rooms screen that is already open.
        Assert.Equal("room2Closed", RoomSprite(2));
        Press("InitGame", "iCloudMessageOk");
        Wait(0.5f);
        Assert.Equal("room2Opened", RoomSprite(2));
        Assert.Equal(4, PlayerPrefs.GetInt("c1-1"));
        Assert.Contains("room_2#1$c1-1#4$prihod_phone2#100$rashod_phone2#40$", Cloud());
        // Besides the merged pairs, the file gets this device's own entry with the value 0.
        Assert.Contains("prihod_" + Utils.getNumOfThis() + "#0$", Cloud());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void NoOrTheOptionsSwitchStopSendingAndTheSwitchTurnsItBackOn()
    {
        SecondDeviceOnAFreshInstall("room_2#1$");
        Press("InitGame", "iCloudMessageNo");
        Wait(0.5f);
        // No turns sending off and merges nothing, so room_2 stays unset.
        Assert.Equal(0, PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("room_2"));

        Press("MainMenu", "OpenOptions");
        Wait(1);
        Press("OptionsPanel(Clone)", "iCloudSwitch");
        Wait(0.5f);
        Press("InitGame", "iCloudMessageOk");
        Wait(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("room_2"));

        Press("OptionsPanel(Clone)", "iCloudSwitch");
        Assert.Equal(0, PlayerPrefs.GetInt("CAN_SEND_ICLOUD_KEY"));
        Press("MainMenu", "ShareButtonPressed");
        Wait(0.5f);
        // With sending off, the share does not reach the file, which still holds 0 for this key.
        Assert.Contains("ERROR_404_KEY#0$", Cloud());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MergeKeepsTheHigherValuePerKeyAndTheSettingJustSwitchedHere()
    {
        File.WriteAllText(CloudFile, "c1-1#4$room_1#0$c1-2#2$MUSIC_SETTING_KEY#1$");
        Press("MainMenu", "OpenOptions");
        Wait(1);
        Press("OptionsPanel(Clone)", "MusicSwitch");
        Wait(0.5f);
        // These values come from the file's c1-1#4 and c1-2#2. room_1 stays 1 because 1 beats the
        // file's 0. Music stays 0 although the file has 1, because it was just switched here, and
        // that 0 is written back to the file.
        Assert.Equal(4, PlayerPrefs.GetInt("c1-1"));
        Assert.Equal(2, PlayerPrefs.GetInt("c1-2"));
        Assert.Equal(1, PlayerPrefs.GetInt("room_1"));
        Assert.Equal(0, PlayerPrefs.GetInt("MUSIC_SETTING_KEY"));
        Assert.Contains("MUSIC_SETTING_KEY#0$", Cloud());
    }

    [Fact]
    public void AShareOrRatingBonusAlreadyTakenOnAnotherDeviceIsTakenBackHere()
    {
        File.WriteAllText(CloudFile, "ERROR_404_KEY#1$207_ERROR_WAS_SHOWED_KEY#1$");
        PlayerPrefs.SetInt("207_ERROR_WAS_SHOWED_LOCAL_KEY", 1);
        PlayerPrefs.SetInt("ERR_ERR_99112_SYS_KEY", 50);
        Press("MainMenu", "ShareButtonPressed");
        // The count is 250 right after the share. Once the merge finds both bonuses taken in the
        // file, it clears the local flags and counts 100 bombs as spent, which brings the count to
        // 150.
        Assert.Equal(250, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
        Wait(0.5f);
        Assert.Equal(100, PlayerPrefs.GetInt("TOTAL_BOMBS_SPENT_KEY"));
        Assert.Equal(0, PlayerPrefs.GetInt("ERROR_404_LOCAL_KEY") + PlayerPrefs.GetInt("207_ERROR_WAS_SHOWED_LOCAL_KEY"));
        Assert.Equal(150, PlayerPrefs.GetInt("SYSTEM_ORAND_ARRAY_KEY"));
    }
}
