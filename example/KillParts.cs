using UnityEngine;

/// <summary>
/// The other ways to die on a level that carries them (level 8 of a room): spikes that fall with the brick
/// holding them onto a monster, a cycled press over a monster, a fire with a monster standing in it, a
/// mechanism that a monster falls into with its brick, and a crate of four monsters that a blast breaks,
/// pushing them out to fall out of the level.
/// </summary>
public static class KillParts
{
    public static void Add()
    {
        DestroyingBrickController spikesBrick = LevelParts.Brick("brickSpikes", new Vector3(3.5f, 4f, 0f));
        GameObject spikes = B.Go("spikes", spikesBrick.transform);
        spikes.tag = "Sharp";
        spikes.transform.position = new Vector3(3.5f, 3f, 0f);
        spikes.AddComponent<BoxCollider2D>().isTrigger = true;
        LevelParts.MovieClip<DamagingAndKillingWithTriggerObject>(spikes, "spikes");
        spikes.AddComponent<KillingSpikeController>().objectToMessage = spikes;
        LevelParts.Monster("monsterSpikes", new Vector3(3.5f, 1f, 0f));

        PressController press = LevelParts.Press(new Vector3(-6.5f, 4f, 0f), 1.5f);
        press.pressObject.transform.localPosition = new Vector3(0f, -1f, 0f);
        press.pressObject.AddComponent<BoxCollider2D>().isTrigger = true;
        press.pressObject.AddComponent<PressKillTrigger>();
        press.dustArray = new PressDustController[0];
        LevelParts.Monster("monsterPress", new Vector3(-6.5f, 1f, 0f));

        LevelParts.Monster("monsterFire", LevelParts.Fire(new Vector3(-7.5f, -0.5f, 0f)).transform.position).canCountLives = true;

        DestroyingBrickController mechanismBrick = LevelParts.Brick("brickMechanism", new Vector3(6f, 1f, 0f));
        LevelParts.Monster("monsterMechanism", new Vector3(6f, 2f, 0f), mechanismBrick.transform);
        GameObject mechanism = B.Go("mechanism");
        mechanism.transform.position = new Vector3(6f, -3.5f, 0f);
        MechanismController mc = LevelParts.MovieClip<MechanismController>(mechanism, "mechanism");
        B.Go("bulkPoint", mechanism.transform);
        mc.bulkPrefab = B.Prefab("mechanismBulk");
        LevelParts.MovieClip<MechanismBulkController>(mc.bulkPrefab, "mechanismBulk");
        mc.bulkAS = B.Audio(mechanism);
        mc.sawAS = B.Audio(mechanism, "mechanismSaw");
        mc.exitBonesAS = B.Audio(mechanism, "exitBones");
        mc.bulkAudioClips = new[] { B.Clip("bulk") };
        GameObject trigger = B.Go("mechanismTrigger", mechanism.transform);
        trigger.AddComponent<BoxCollider2D>().isTrigger = true;
        trigger.AddComponent<MechanismTrigger>().mechanismController = mc;

        Crate(new Vector3(-2.5f, 3f, 0f));
    }

    /// <summary>A kinematic crate (tag MonstersBox) with three pieces and four places for the monster prefab.</summary>
    private static void Crate(Vector3 position)
    {
        GameObject go = B.Go("crate");
        go.tag = "MonstersBox";
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<MovieClipProp>();
        MonsterBoxController box = go.AddComponent<MonsterBoxController>();
        box.storedIsKinematicOption = true;
        box.monsterBoxImage = B.Renderer("crate", go.transform);
        box.crackSound = B.Audio(go, "crack");
        LevelParts.Pieces(go.transform, "cratePiece");
        Transform places = B.Go("mnstrs", go.transform).transform;
        for (int i = 0; i < 4; i++) B.Go("monsterCrate", places);
        MonstrController m = LevelParts.Monster("monsterCrate", Vector3.zero, B.Prefab("crateMonsters").transform);
        m.storedIsKinematicOption = false;
        DropSoundController drop = m.gameObject.AddComponent<DropSoundController>();
        drop.dropAS = B.Audio(m.gameObject);
        drop.dropSounds = new[] { B.Clip("drop") };
        box.monstersPrefabs = new[] { m.gameObject };
    }
}
