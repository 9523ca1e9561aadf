using UnityEngine;

/// <summary>Registers the builder of each scene that the game's code loads.</summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("_init", BootScene.Build);
        EngineLoop.RegisterScene("_mainMenu", MainMenuScene.Build);
        EngineLoop.BuilderFallback = LevelScene.Builder;
    }
}
