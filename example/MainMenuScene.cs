/*
 * Builds the main menu: a canvas root holds MainMenuController, whose fields receive the menu's
 * buttons, logos and the prefabs for the options, shop, info, quit and free-bombs boxes. The decor
 * goes on a separate root outside the canvas. Build calls Options, Info and Decor, and the options
 * and achievements buttons are made without a controller field.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu: MainMenuController with the objects it looks up and the panels it opens, its back loaded
/// from a PNG, and the decor: a drifting cloud, a fire, a saw that spins now and then, a window that lights.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        GameObject canvas = B.Ui("MainMenu");
        canvas.AddComponent<Canvas>();
        MainMenuController mm = canvas.AddComponent<MainMenuController>();
        // The back is a UI Image filled through ImageLoadFromPng, with the same 4 by 4 size as the
        // level back's loader.
        GameObject menuBack = B.Ui("mainMenuBack", canvas.transform);
        menuBack.AddComponent<Image>();
        ImageLoadFromPng back = menuBack.AddComponent<ImageLoadFromPng>();
        back.nameObject = "mainMenuBack";
        back.width = back.height = 4;
        mm.shopButton = B.Button("shopButton", canvas.transform);
        mm.eliminatorButton = B.Button("eliminatorButton", canvas.transform);
        // The share button itself is not kept; only its bombsForSharing text child is.
        mm.bombsForSharing = B.Text("bombsForSharing", B.Button("shareButton", canvas.transform).transform);
        mm.logoRolyPoly = B.Image("logoRolyPoly", canvas.transform).gameObject;
        mm.logoMonsters = B.Image("logoMonsters", canvas.transform).gameObject;
        mm.logoGameIMG = B.Image("logoGame", canvas.transform);
        Panels.Loc("label", B.Button("playButton", canvas.transform).transform, "_loc_play");
        B.Button("optionsButton", canvas.transform);
        B.Button("achievementsButton", canvas.transform);
        mm.OptionsPrefab = Options();
        mm.ShopPrefab = Panels.Shop();
        mm.InfoPanel = Info();
        // The quit box is a plain non-sliding panel, and its localized message is added to the
        // prefab afterwards.
        mm.CloseGamePanelPrefab = Panels.Panel<QuitGameMessage>("QuitMessage").gameObject;
        Panels.Loc("message", mm.CloseGamePanelPrefab.transform, "_loc_quitQuestion");
        mm.messageBoxAboutFreeBombsPrefab = Panels.FreeBombsBox();
        Decor();
    }

    private static void Decor()
    {
        // Decor is a plain root, not under the canvas, so its parts stand apart from the UI.
        Transform decor = B.Go("decor").transform;
        B.Go("cloud", decor).AddComponent<MainMenuCloudController>();
        LevelParts.MovieClip<MainMenuFireMovieClip>(B.Go("menuFire1", decor), "menuFire");
        GameObject saw = B.Go("saw", decor);
        saw.AddComponent<MainMenuSawMovieClip>().sawAS = B.Audio(saw, "sawSpin");
        MainMenuWindows window = LevelParts.MovieClip<MainMenuWindows>(B.Go("menuWindow1", decor), "menuWindow");
        window.StartAnimationName = "open";
        window.CycleAnimationName = "cycle";
        window.EndAnimationName = "close";
    }

    private static GameObject Options()
    {
        // Options slides like the pause menu: its three switches and the red-blood toggle go under
        // parentForMove, and the label is a child of the toggle.
        OptionsPanelController o = Panels.Panel<OptionsPanelController>("OptionsPanel", true);
        o.shouldBeDestroyedWhenDropUp = true;
        Transform t = o.parentForMove;
        o.musicButton = Panels.Switch("musicButton", t);
        o.soundButton = Panels.Switch("soundButton", t);
        o.icloudButton = Panels.Switch("icloudButton", t);
        o.redBloodToggle = B.Ui("redBloodToggle", t).AddComponent<Toggle>();
        o.redBloodLabel = Panels.Loc("redBloodLabel", o.redBloodToggle.transform, "_loc_redBlood");
        return o.gameObject;
    }

    /// <summary>A settings button whose "off" child shows when its setting is off.</summary>
    /// <summary>The credits: a Text prefab per line type and the parent that scrolls them.</summary>
    private static GameObject Info()
    {
        InfoPanelController i = Panels.Panel<InfoPanelController>("InfoPanel");
        i.parentForText = (RectTransform)B.Ui("lines", i.transform).transform;
        i.titleBigPrefab = Line("titleBig");
        i.titlePrefab = Line("title");
        i.subTitlePrefab = Line("subTitle");
        i.textPrefab = Line("text");
        i.linkPrefab = Line("link");
        return i.gameObject;
    }

    /// <summary>
    /// Each line kind is a prefab holding only a Text, handed to InfoPanelController with the lines
    /// parent.
    /// </summary>
    private static Text Line(string name) { return B.Prefab(name, true).AddComponent<Text>(); }
}
