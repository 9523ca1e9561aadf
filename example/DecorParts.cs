/*
 * Fills one level with decor, given its LevelController: it sets the rain ambient and the
 * controller's fire loop clip, then builds each piece as its own scene root. Each controller is
 * wired to child points, audio sources with silent placeholder clips, and prefabs. Loop, Point and
 * Body are small helpers that make a 60-second audio source, a placed child transform and a
 * kinematic body. lc.fireAS must already be set before the call.
 */
using UnityEngine;

/// <summary>
/// The decor of a level that carries it (level 7 of a room): rain with its ambient, lightning and thunder,
/// meteors, a leaf and leaf particles, a flying bat, rags in the wind, fire, a trampoline, a press with its
/// dust, a motor saw with its loop sound, a torch and an owl with their sounds.
/// </summary>
public static class DecorParts
{
    public static void Add(LevelController lc)
    {
        lc.ambientType = AmbientType.RAIN;
        // Throws if lc.fireAS has not been assigned; this method only sets its clip.
        lc.fireAS.clip = B.Clip("fireLoop", 60f);

        GameObject rain = B.Go("rain");
        rain.tag = "Rain";
        rain.AddComponent<RainController>();
        Transform drops = B.Go("drops", rain.transform).transform;
        for (int i = 0; i < 3; i++) B.Renderer("drop", drops);
        // Deactivated after its drops are built, so the rain stays off until something activates
        // it.
        rain.SetActive(false);

        LightningThunderController thunder = B.Go("lightnings").AddComponent<LightningThunderController>();
        thunder.lightningAS = B.Audio(thunder.gameObject);
        thunder.audioClips = new[] { B.Clip("thunder", 3f) };
        LevelParts.MovieClip<LightningController>(B.Go("lightning1", thunder.transform), "lightning");

        MeteorsCreatorController meteors = B.Go("meteors").AddComponent<MeteorsCreatorController>();
        // The top corners are at x -6 and 6, y 6, and the bottom point is at y -6.
        meteors.posTopLeft = Point("meteorsTopLeft", -6f, 6f, meteors.transform);
        meteors.posTopRight = Point("meteorsTopRight", 6f, 6f, meteors.transform);
        meteors.posBottomY = Point("meteorsBottom", 0f, -6f, meteors.transform);
        meteors.meteoritControllerAS = Loop(meteors.gameObject, "meteorsLoop");
        GameObject meteor = B.Prefab("meteor");
        MeteorController mc = LevelParts.MovieClip<MeteorController>(meteor, "meteor");
        mc.corePosition = B.Go("core", meteor.transform).transform;
        mc.tailPosition = B.Go("tail", meteor.transform).transform;
        // One prefab serves as both the small and the big meteor.
        meteors.smallMeteorPrefab = meteors.bigMeteorPrefab = meteor;

        LeafController leaf = B.Go("leaf").AddComponent<LeafController>();
        leaf.badLeaf = B.Go("badLeaf", leaf.transform);
        B.Renderer("badLeafSprite", leaf.badLeaf.transform);
        leaf.goodLeaf = B.Go("goodLeaf", leaf.transform);
        B.Renderer("goodLeafSprite", leaf.goodLeaf.transform);
        GameObject leaves = B.Go("leavesParticles");
        leaves.AddComponent<LeavesPerticlesController>().particleSystemController = leaves.AddComponent<ParticleSystem>();

        GameObject bat = B.Go("bat");
        bat.transform.position = new Vector3(-5f, 3f, 0f);
        FlyingThingController fly = LevelParts.MovieClip<FlyingThingController>(bat, "bat");
        // Find looks for a child named bat; if there is none, it returns null and the wing sprite
        // is left at the scene root.
        SpriteRenderer wing = B.Renderer("0", bat.transform.Find("bat"));
        wing.gameObject.AddComponent<ReattachSpriteForObject>().sr = wing;
        fly.endPoint = B.Go("batEnd").transform;
        fly.flyingThingAS = B.Audio(bat, "batScream");
        fly.delay = 6f;
        fly.speed = 4f;
        fly.maxYInterval = 1f;

        GameObject rags = B.Go("rags");
        rags.AddComponent<RagAnimatorScript>();
        LevelParts.MovieClip<RagController>(B.Go("rag1", rags.transform), "rag");
        LevelParts.MovieClip<RagController>(B.Go("rag2", rags.transform), "rag");

        LevelParts.Fire(new Vector3(7f, -3f, 0f));

        GameObject batut = B.Go("batut");
        batut.transform.position = new Vector3(7f, -4.5f, 0f);
        batut.AddComponent<BoxCollider2D>();
        LevelParts.MovieClip<BatutController>(batut, "batut").batutSound = B.Audio(batut, "batutJump");

        PressController press = LevelParts.Press(new Vector3(5f, 3f, 0f), 1f);
        // A single dust effect, placed as a child of the press.
        press.dustArray = new[] { LevelParts.MovieClip<PressDustController>(B.Go("pressDust1", press.transform), "pressDust") };

        GameObject saw = B.Go("saw");
        saw.transform.position = new Vector3(7f, 4f, 0f);
        MotorJointController motor = LevelParts.MovieClip<MotorJointController>(saw, "saw");
        saw.AddComponent<LoopSoundScript>().audioSourceLoop = Loop(saw, "sawLoop");
        // The mount is not assigned: the motor finds it at its point, listed there before the disc.
        Body("sawMount", saw.transform.position).AddComponent<BoxCollider2D>();
        // The disc and the mount share the saw's position.
        motor.firstBody = Body("sawDisc", saw.transform.position).AddComponent<CircleCollider2D>();

        GameObject torch = B.Go("torch");
        torch.tag = "Torch";
        DecorAnimationController t = LevelParts.MovieClip<DecorAnimationController>(torch, "torch");
        // The torch animates without end and has its own 60-second loop source.
        t.infinite = true;
        t.audioSourceDecor = Loop(torch, "torchLoop");

        DecorAnimationController owl = LevelParts.MovieClip<DecorAnimationController>(B.Go("owl"), "owl");
        // The three owl arrays run in parallel: index 0 pairs the blink animation with the hoot
        // clip and false in soundsRepeating.
        owl.maxDelay = 4f;
        owl.animationNames = new[] { "blink" };
        owl.soundsOfAnimations = new[] { B.Clip("hoot") };
        owl.soundsRepeating = new[] { false };
        owl.audioSourceDecor = B.Audio(owl.gameObject);
    }

    /// <summary>
    /// The clip is 60 seconds long; the source's loop flag is left as it is.
    /// </summary>
    private static AudioSource Loop(GameObject go, string clip)
    {
        AudioSource a = B.Audio(go);
        a.clip = B.Clip(clip, 60f);
        return a;
    }

    /// <summary>
    /// Sets the world position after parenting, so x and y are world coordinates wherever the
    /// parent is placed.
    /// </summary>
    private static Transform Point(string name, float x, float y, Transform parent)
    {
        Transform t = B.Go(name, parent).transform;
        t.position = new Vector3(x, y, 0f);
        return t;
    }

    /// <summary>
    /// Kinematic, so gravity and collisions do not move it.
    /// </summary>
    private static GameObject Body(string name, Vector3 position)
    {
        GameObject go = B.Go(name);
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        return go;
    }
}
