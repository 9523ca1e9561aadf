using System;
using UnityEngine;

/// <summary>The boss level "&lt;room&gt;-20": the level controller, the night back, the cannon and BossLevelController with one boss.</summary>
public static class BossLevelScene
{
    /// <summary>The builder of a boss level's scene name, or null for any other name.</summary>
    public static Action Builder(string scene)
    {
        string[] parts = scene.Split('-');
        int room;
        return parts.Length == 2 && int.TryParse(parts[0], out room) && room >= 1 && parts[1] == "20" ? Build : (Action)null;
    }

    public static void Build()
    {
        LevelParts.Controller().bossLevel = true;
        B.Renderer("backNight", null).gameObject.tag = "BackNight";
        LevelParts.Cannon(new Vector3(-5f, -2f, 0f)).boss_cannonBallPrefab = LevelParts.CannonBallPrefab();

        GameObject root = B.Go("bosses");
        BossLevelController bl = root.AddComponent<BossLevelController>();
        bl.bossArmor = 25;
        bl.bossAS = B.Audio(root);
        bl.bossAppearingAS = B.Audio(root, "bossAppearing");
        bl.bossCloudPrefab = B.Prefab("bossCloud");
        LevelParts.MovieClip<BossCloud>(bl.bossCloudPrefab, "bossCloud");

        GameObject go = B.Go("boss", root.transform);
        go.transform.position = new Vector3(3f, 0f, 0f);
        go.tag = "BossMonster";
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        BossController b = LevelParts.MovieClip<BossController>(go, "boss");
        B.Go("pointForCloud", go.transform);
        b.idleAnimations = new[] { "idle" };
        b.soundsIdleAnimations = new AudioClip[0];
        b.recoveryAnimation = "recovery";
        b.hitAnimation = "damage";
        b.deadAnimation = "death";
        // The frames of the short clips where the boss jumps into its cloud and recovers lives.
        b.frameToJumpIntoCloudAfterDamage = 3;
        b.frameToStartRecover = 1;
        b.frameToStopRecover = 3;
        b.recoveryClip = B.Clip("bossRecovery");
        b.deathSounds = new[] { B.Clip("bossDeath") };
        b.hitClips = new[] { B.Clip("bossHit") };
        b.bossAS = B.Audio(go);
        b.bloodPrefabs = new[] { LevelParts.MovieClip<BloodController>(B.Prefab("blood"), "blood").gameObject };
        GameObject piece = LevelParts.Piece("bossPiece");
        b.pieces = b.piecesForExplosion = new[] { piece, piece, piece };
    }
}
