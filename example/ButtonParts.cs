using UnityEngine;

/// <summary>
/// The button and what it drives, on a level that carries them (level 10 of a room): a pressure button that a
/// ball or a falling thing sets off, dropping a press (not cycled) onto the monster under it and starting a
/// saw's motor, with the saw's sound trigger; a pool of two trampolines; a scream zone under the brick that
/// the falling monster is scared in; sunbeams that fade in at sunrise; a back scaled on wide screens and a
/// part that low devices drop. The level's special achievements: few press drops, and the press set off by
/// its button.
/// </summary>
public static class ButtonParts
{
    public static void Add(LevelController lc)
    {
        PressController press = LevelParts.Press(new Vector3(6f, 4f, 0f), 1.5f);
        press.cycled = false;
        press.pressObject.transform.localPosition = new Vector3(0f, -1f, 0f);
        press.pressObject.AddComponent<BoxCollider2D>().isTrigger = true;
        press.pressObject.AddComponent<PressKillTrigger>();
        press.dustArray = new PressDustController[0];
        LevelParts.Monster("monsterPress", new Vector3(6f, 1f, 0f));

        Vector3 sawAt = new Vector3(0f, 3.5f, 0f);
        GameObject saw = B.Go("saw");
        saw.transform.position = sawAt;
        MotorJointController motor = LevelParts.MovieClip<MotorJointController>(saw, "saw");
        motor.cycled = false;
        AudioSource sawLoop = B.Audio(saw);
        sawLoop.clip = B.Clip("sawLoop", 60f);
        saw.AddComponent<LoopSoundScript>().audioSourceLoop = sawLoop;
        motor.firstBody = Body("sawDisc", sawAt).AddComponent<CircleCollider2D>();
        motor.secondBody = Body("sawMount", sawAt).AddComponent<BoxCollider2D>();
        // Around the disc (its first entry, at the start, is skipped); on the layer that motors and blasts leave out.
        SpriteRenderer zone = B.Renderer("sawSoundTrigger", null);
        zone.transform.position = sawAt;
        zone.gameObject.layer = LayerMask.NameToLayer("SawTrigger");
        zone.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        SawSoundTrigger sawSound = zone.gameObject.AddComponent<SawSoundTrigger>();
        sawSound.maxSpeed = 10f;
        sawSound.whoNeedToListen = motor.firstBody;
        sawSound.spriteRenderer = zone;
        sawSound.sawSoundTriggerAS = B.Audio(zone.gameObject, "sawWhoosh");

        GameObject button = LevelParts.Button("button", new Vector3(3f, -4f, 0f), press.gameObject, saw).gameObject;

        BatutPool pool = B.Go("batuts").AddComponent<BatutPool>();
        Batut("batut1", pool.transform, new Vector3(6.5f, -4.2f, 0f));
        Batut("batut2", pool.transform, new Vector3(7.6f, -4.2f, 0f));

        // Under the brick holding monster2: the monster falls through it when the brick breaks.
        SpriteRenderer scream = B.Renderer("screamTrigger", null);
        scream.transform.position = new Vector3(-7f, -4.75f, 0f);
        scream.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        scream.gameObject.AddComponent<ScreamTriggerController>();

        // Hidden until the sunrise's notification shows them and fades them in.
        FadeContainerScript beams = B.Go("sunbeams").AddComponent<FadeContainerScript>();
        beams.fadeType = FadeType.APPEAR;
        for (int i = 1; i <= 2; i++)
        {
            GameObject beam = B.Go("sunbeam" + i, beams.transform);
            B.Renderer("sunbeamSprite", beam.transform);
            beam.SetActive(false);
        }

        B.Renderer("backFar", null).gameObject.AddComponent<BackScaler>();
        B.Renderer("hdGlow", null).gameObject.AddComponent<LowDevicesDisabler>();

        lc.isPCEnable = true;
        lc.countForAchievmentPC = 1;
        lc.achievementKeyPC = "achievement_few_presses";
        lc.isCPEnable = true;
        lc.actionObjectCPTrue = new[] { button };
        lc.achievementKeyCP = "achievement_level_trick";
    }

    private static void Batut(string name, Transform pool, Vector3 at)
    {
        GameObject batut = B.Go(name, pool);
        batut.transform.position = at;
        batut.AddComponent<BoxCollider2D>();
        LevelParts.MovieClip<BatutController>(batut, "batut").batutSound = B.Audio(batut, "batutJump");
    }

    private static GameObject Body(string name, Vector3 position)
    {
        GameObject go = B.Go(name);
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        return go;
    }
}
