using UnityEngine;
using UnityEngine.UI;

/// <summary>The main menu: MainMenuController with the objects it looks up and the panels it opens.</summary>
public static class MainMenuScene
{
    public static void Build()
    {
        GameObject canvas = B.Ui("MainMenu");
        canvas.AddComponent<Canvas>();
        MainMenuController mm = canvas.AddComponent<MainMenuController>();
        mm.shopButton = B.Button("shopButton", canvas.transform);
        mm.eliminatorButton = B.Button("eliminatorButton", canvas.transform);
        mm.bombsForSharing = B.Text("bombsForSharing", B.Button("shareButton", canvas.transform).transform);
        mm.logoRolyPoly = B.Image("logoRolyPoly", canvas.transform).gameObject;
        mm.logoMonsters = B.Image("logoMonsters", canvas.transform).gameObject;
        mm.logoGameIMG = B.Image("logoGame", canvas.transform);
        B.Button("playButton", canvas.transform);
        B.Button("optionsButton", canvas.transform);
        B.Button("achievementsButton", canvas.transform);
    }
}
