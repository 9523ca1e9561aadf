/*
 * Maps the fixed scene names to builders. Any other name goes through the fallback, where
 * LevelScene takes names such as 2-7 and the boss and eliminator builders are tried in turn when
 * the one before returns null.
 */
using UnityEngine;

/// <summary>Registers the builder of each scene that the game's code loads.</summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("_init", BootScene.Build);
        EngineLoop.RegisterScene("_mainMenu", MainMenuScene.Build);
        EngineLoop.RegisterScene("_roomSelector", SelectorScenes.BuildRoomSelector);
        EngineLoop.RegisterScene("_levelSelector", SelectorScenes.BuildLevelSelector);
        EngineLoop.RegisterScene("_levelsEliminatorSelector", SelectorScenes.BuildEliminatorSelector);
        EngineLoop.RegisterScene("_videoBoss", SelectorScenes.BuildVideoBoss);
        EngineLoop.BuilderFallback = n => LevelScene.Builder(n) ?? BossLevelScene.Builder(n) ?? EliminatorLevelScene.Builder(n);
    }
}
