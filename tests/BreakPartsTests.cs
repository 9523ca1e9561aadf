using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BreakPartsTests : GameTest
{
    [Fact]
    public void HingesJoinTheBarrelsBlastKillsItsMonsterWallsGlassAndPoolBreakAndTheLevelIsWon()
    {
        List<string> dead = new List<string>();
        int blasts = 0;
        StartLevel(1, 9);
        Wait(3);
        NotificationCenter.getI.addCallback("EXPLOSION_NOTIFY", s => blasts++);
        NotificationCenter.getI.addCallback("MONSTER_DEAD_NOTIFY", s => dead.Add(((GameObject)s).name + "@" + blasts));
        Assert.Equal(4, LevelController.levelController.totalMonstersOnTheLevel);
        // The markers are gone: the pool's bricks hinged, the walls welded, the stone's block merged into the stone.
        Assert.Null(Find("hingeDynamic") ?? Find("hingeStatic") ?? Find("hingeHard"));
        Transform pool = Find("bricksPool").transform;
        Assert.Equal(pool.GetChild(1).GetComponent<Rigidbody2D>(), pool.GetChild(0).GetComponent<HingeJoint2D>().connectedBody);
        Assert.Equal(Find("brickWall2").GetComponent<Rigidbody2D>(), Find("brickWall1").GetComponent<FixedJoint2D>().connectedBody);
        Assert.Equal(2, Find("stone").GetComponents<BoxCollider2D>().Length);
        // The block's box keeps its size in the world: its scale and turn are carried into the stone's.
        Vector2 merged = Find("stone").GetComponents<BoxCollider2D>()[1].size;
        Assert.Equal(1f, merged.x, 3);
        Assert.Equal(0.5f, merged.y, 3);
        Assert.Equal("stone", Find("stoneBlock").transform.parent.name);

        Do("tap -5.5 -4.4");
        Wait(1);
        // A tap on one brick of the pool broke both: they fall.
        Assert.All(pool.GetComponentsInChildren<DestroyingBrickController>(), b => Assert.True(b.transform.position.y < -5f));

        Do("tap 4.5 0.5");
        Wait(1);
        // The ball's blast set the barrel off; the barrel's own blast (the second) killed the monster beside it.
        Assert.Equal(new[] { "monsterBarrel@2" }, dead);
        Assert.NotNull(Find("fireBarrel(Clone)"));

        Do("tap 1 3");
        Wait(1);
        Assert.Null(Find("brickWall1").GetComponent<FixedJoint2D>());
        // The stone falls with its brick, breaks the glass at once, and its spikes kill the monster under it.
        Do("tap -8.1 3");
        Wait(2);
        Assert.NotNull(Find("wallPiece"));
        Assert.NotNull(Find("glassPiece"));
        Wait(3);
        Assert.Null(Find("brickWall1") ?? Find("brickWall2") ?? Find("glass"));

        Do("tap 1 -1.3");
        Wait(1);
        Do("tap -7 -3.5");
        Wait(3);
        Assert.Equal(new[] { "monsterBarrel@2", "monsterGlass@3", "monster1@4", "monster2@4" }, dead);
        Assert.Equal(GameState.WINNING, GameManager.Instance.gameState);
        Assert.Equal(4, Pref("TOTAL_MONSTERS_KILLED_KEY"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AGlassBrokenInItsFirstFramesSendsOutAllItsPieces()
    {
        StartLevel(1, 9);
        Wait(3);
        // A new glass: one frame sets up two of its three pieces, then the heavy stone breaks it.
        GameObject glass = Object.Instantiate(Find("glass"));
        EngineLoop.Frame();
        glass.transform.position = Find("stone").transform.position;
        EngineLoop.Frame();
        Assert.Equal(3, Object.FindObjectsOfType<PieceController>().Count(p => p.name == "glassPiece" && p.transform.parent == null));
        Assert.Empty(EngineLoop.Errors);
    }
}
