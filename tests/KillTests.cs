using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class KillTests : GameTest
{
    [Fact]
    public void PressSpikesMechanismCrateFireBlastAndFallEachKillTheirMonstersOnceAndTheLastDeathPassesTheLevel()
    {
        List<string> dead = new List<string>();
        StartLevel(1, 8);
        Wait(1);
        NotificationCenter.getI.addCallback("MONSTER_DEAD_NOTIFY", s => dead.Add(((GameObject)s).name));
        Wait(2.5f);
        // A crate counts as four monsters; the cycled press has come down on the monster under it.
        Assert.Equal(6 + 4, LevelController.levelController.totalMonstersOnTheLevel);
        Assert.Equal(new[] { "monsterPress" }, dead);

        // Spikes fall with the brick holding them; the mechanism takes the monster falling with its brick.
        Do("tap 3.5 4.4");
        Wait(1);
        Assert.Equal("monsterSpikes", dead[1]);
        Do("tap 6.5 0.8");
        Wait(1.5f);
        Assert.Equal("monsterMechanism", dead[2]);
        Assert.Null(Find("monsterMechanism"));

        Do("tap -2.5 3");
        Wait(0.5f);
        // The blast broke the crate: its four monsters are out, falling out of the level.
        Assert.Equal(4, Object.FindObjectsOfType<MonstrController>().Count(m => m.name == "monsterCrate(Clone)" && m.transform.parent == null));
        Wait(3);
        Assert.Equal(new[] { "monsterCrate(Clone)", "monsterCrate(Clone)", "monsterCrate(Clone)", "monsterCrate(Clone)" }, dead.GetRange(3, 4));
        Assert.Null(Find("crate"));

        Wait(3);
        // The fire has taken the 100 lives of the monster standing in it, 10 a second.
        Assert.Equal("monsterFire", dead[7]);
        Do("tap 1 -1.3");
        Wait(1);
        Assert.Equal(GameState.LEVEL, GameManager.Instance.gameState);
        Do("tap -7 -3.5");
        Wait(3);
        Assert.Equal(new[] { "monster1", "monster2" }, dead.Skip(8));
        Assert.Equal(GameState.WINNING, GameManager.Instance.gameState);
        Assert.Equal(10, Pref("TOTAL_MONSTERS_KILLED_KEY"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ACycledPressSetOffByAButtonGoesOnWithItsCycle()
    {
        StartLevel(1, 8);
        Wait(2);
        Find("press").SendMessage("ButtonPressedMessage");
        int drops = LevelController.levelController.forPressChangingPC;
        Wait(6);
        Assert.Equal(drops + 2, LevelController.levelController.forPressChangingPC);
    }

    [Fact]
    public void ADeadMonsterCarriedBelowTheLevelIsNotCountedDeadAgain()
    {
        List<string> dead = new List<string>();
        StartLevel(1, 8);
        Wait(1);
        NotificationCenter.getI.addCallback("MONSTER_DEAD_NOTIFY", s => dead.Add(((GameObject)s).name));
        Wait(2.5f);
        // A shot kills the monster on the mechanism's brick; the brick, tapped, carries it below the level.
        Do("tap 6 2.4");
        Wait(2);
        Do("tap 6.5 0.8");
        Wait(4);
        Assert.Single(dead, n => n == "monsterMechanism");
    }

    [Fact]
    public void ACrateThatSpawnsBelowTheLevelWithAStrangerAmongItsMonstersBreaksAndLetsThemOut()
    {
        StartLevel(1, 8);
        Wait(3);
        GameObject crate = Find("crate");
        B.Go("plank", crate.transform.Find("mnstrs"));
        // Its first Update, with one of its three pieces set up, finds it below the level.
        GameObject box = Object.Instantiate(crate);
        box.transform.position = new Vector3(0f, -25f, 0f);
        EngineLoop.Frame();
        Assert.Equal(3, Object.FindObjectsOfType<PieceController>().Count(p => p.name == "cratePiece" && p.transform.parent == null));
        Assert.Equal(4, Object.FindObjectsOfType<MonstrController>().Count(m => m.name == "monsterCrate(Clone)" && m.transform.parent == null));
        Wait(1);
        Assert.Empty(EngineLoop.Errors);
    }
}
