using System;
using UnityEngine;

/// <summary>
/// The cannon levels "&lt;room&gt;-&lt;level&gt;" (levels 1 to 19): the cannon, a monster in the open, a
/// monster resting on a destroying brick, the backs and sky. Level 1 of a room is a tutorial level
/// with a hand over the first monster; level 5 is a rate-me level; level 8 carries the other
/// ways to die (KillParts), level 7 the decor (DecorParts), level 9 the parts that break and the
/// hinge markers (BreakParts), level 10 a button that drives a press and a saw's motor, with more
/// parts and the level's special achievements (ButtonParts).
/// </summary>
public static class LevelScene
{
    /// <summary>The builder of a cannon level's scene name, or null for any other name.</summary>
    public static Action Builder(string scene)
    {
        string[] parts = scene.Split('-');
        int room, level;
        if (parts.Length != 2 || !int.TryParse(parts[0], out room) || !int.TryParse(parts[1], out level)) return null;
        if (room < 1 || level < 1 || level > 19) return null;
        return () => Build(level);
    }

    public static void Build(int level)
    {
        LevelController lc = LevelParts.Controller();
        lc.tutorialLevel = level == 1;
        lc.rateMeLevel = level == 5;
        LevelParts.Backs();
        LevelParts.Cannon(new Vector3(-5f, -2f, 0f));
        LevelParts.Monster("monster1", new Vector3(1f, -1.5f, 0f));
        DestroyingBrickController brick = LevelParts.Brick("brick1", new Vector3(-7f, -3.5f, 0f));
        // Held up by the brick: it falls with it when the brick breaks, and dies out of the level.
        LevelParts.Monster("monster2", new Vector3(-7f, -2.5f, 0f), brick.transform).yForDie = -10f;
        if (lc.tutorialLevel) Hand(new Vector3(1f, -1.3f, 0f));
        if (level == 8) KillParts.Add();
        if (level == 7) DecorParts.Add(lc);
        if (level == 9) BreakParts.Add();
        if (level == 10) ButtonParts.Add(lc);
    }

    /// <summary>The tutorial hands with one hand tapping at the point.</summary>
    private static void Hand(Vector3 point)
    {
        GameObject go = B.Go("hands");
        HandsTutorialController hands = go.AddComponent<HandsTutorialController>();
        GameObject h = B.Go("hand", go.transform);
        h.transform.position = point;
        TutorialHandController hand = LevelParts.MovieClip<TutorialHandController>(h, "hand");
        SpriteRenderer part = B.Renderer("0", hand.transform.Find("hand"));
        part.gameObject.AddComponent<ReattachSpriteForObject>().sr = part;
        hand.pointForTap = hand.pointForVisualTap = h.transform;
        hands._hands = new[] { hand };
    }
}
