/*
 * Builds scene 0 as one InitGame root object holding a camera, a looping music source, a UI-sound
 * source and a loading-screen canvas as children, plus the InitGame component (all its fields are
 * filled here) and a Purchaser. Every asset is a placeholder from B: snapshots carry only a name,
 * clips are silent, and the achievement popup is a UI prefab made outside the scene. The loading
 * screen is fully built before it is handed to InitGame.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>Scene 0: InitGame with its camera, audio, snapshots, clips, loading screen (with its indicator) and Purchaser.</summary>
public static class BootScene
{
    public static void Build()
    {
        GameObject root = B.Go("InitGame");
        GameObject camera = B.Go("Camera", root.transform);
        // The MainCamera tag is what Camera.main looks up.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // Ten units back on z, so anything at z 0 lies in front of it.
        camera.transform.localPosition = new Vector3(0, 0, -10);

        InitGame init = root.AddComponent<InitGame>();
        init.musicAS = B.Audio(B.Go("music", root.transform));
        // Only the music source loops; the UI-sound source keeps the default.
        init.musicAS.loop = true;
        init.uiSoundsAS = B.Audio(B.Go("uiSounds", root.transform));
        init.allEnableSnapshot = Snapshot("allEnable");
        init.allEnablePausedSnapshot = Snapshot("allEnablePaused");
        init.UIOnGameOnMusicOffSnapshot = Snapshot("UIOnGameOnMusicOff");
        init.UIOnGameOffMusicOnSnapshot = Snapshot("UIOnGameOffMusicOn");
        init.UIOnGameOnMusicOffPausedSnapshot = Snapshot("UIOnGameOnMusicOffPaused");
        init.UIOnGameOffMusicOnPausedSnapshot = Snapshot("UIOnGameOffMusicOnPaused");
        init.AllOffSnapshot = Snapshot("AllOff");
        // One silent clip per UI sound type: 0.2 s for a click and 1 s for a sale.
        init.uiAudioClips = new[]
        {
            new UIAudioClip { name = UISoundType.ButtonClick, audioClip = B.Clip("buttonClick", 0.2f) },
            new UIAudioClip { name = UISoundType.SuccessfulSale, audioClip = B.Clip("successfulSale", 1f) },
        };
        init.musicAudioClips = new[]
        {
            new MusicAudioClip { name = MusicType.MainMenu, audioClip = B.Clip("mainMenuMusic", 120f) },
            new MusicAudioClip { name = MusicType.CommonLevel, audioClip = B.Clip("commonLevelMusic", 120f) },
            new MusicAudioClip { name = MusicType.BossLevel, audioClip = B.Clip("bossLevelMusic", 120f) },
        };
        // An empty array rather than null.
        init.animFiles = new TextAsset[0];
        init.commonFont = new Font("common");
        init.arialFont = new Font("arial");
        init.DEBUG_achievementPrefab = AchievementPopup();

        GameObject loading = B.Ui("LoadingScreen", root.transform);
        loading.AddComponent<Canvas>();
        LoadingScreenController lsc = loading.AddComponent<LoadingScreenController>();
        lsc.background = B.Image("background", loading.transform);
        lsc.label = B.Text("label", loading.transform, "_loc_loading");
        lsc.label.gameObject.AddComponent<UITextLocalizator>();
        // The indicator is only parented to the screen; no field of the controller points at it.
        B.Ui("loadingIndicator", loading.transform).AddComponent<loadingIndicatorRotating>();
        init.loadingScreenController = lsc;

        root.AddComponent<Purchaser>();
    }

    private static AudioMixerSnapshot Snapshot(string name) { return new AudioMixerSnapshot { name = name }; }

    private static GameObject AchievementPopup()
    {
        // ui is true, so the prefab gets a RectTransform for its Canvas and its two texts.
        GameObject p = B.Prefab("achievementDebug", true);
        p.AddComponent<Canvas>();
        AchievementDebugController c = p.AddComponent<AchievementDebugController>();
        c.nameAchievement = B.Text("name", p.transform);
        c.descriptionAchievement = B.Text("description", p.transform);
        return p;
    }
}
