using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The eliminator levels "E&lt;n&gt;": a monster over a bonus (it fades when left 10 seconds), a plate and a stake;
/// the plate also fires an eliminator cannon. In odd levels the monster rests on a brick (E1 adds the tutorial
/// hands), in even ones a blob holds it.
/// </summary>
public static class EliminatorLevelScene
{
    /// <summary>The builder of an eliminator level's scene name, or null for any other name.</summary>
    public static Action Builder(string scene)
    {
        int n;
        if (!scene.StartsWith("E") || !int.TryParse(scene.Substring(1), out n) || n < 1) return null;
        return () => Build(n);
    }

    public static void Build(int number)
    {
        LevelParts.Controller().eliminatorLevel = true;
        LevelParts.Backs();
        if (number % 2 == 1)
        {
            DestroyingBrickController brick = LevelParts.Brick("brick", new Vector3(0f, 1f, 0f));
            LevelParts.Monster("monster", new Vector3(0f, 2f, 0f), brick.transform);
            if (number == 1) Hands(brick);
        }
        else
        {
            // Asleep on the blob until its burst pushes it down.
            MonstrController m = LevelParts.Monster("monster", new Vector3(0f, 1f, 0f));
            m.storedIsKinematicOption = false;
            m.GetComponent<Rigidbody2D>().Sleep();
            Blob(new Vector3(0f, 2f, 0f));
        }
        Bonus(new Vector3(0f, -1f, 0f));

        CannonController cannon = LevelParts.Cannon(new Vector3(-5f, -2f, 0f));
        cannon.tag = "Untagged";
        cannon.eliminatorCannon = true;
        cannon.aimObject.position = new Vector3(5f, 2f, 0f);

        GameObject stake = B.Go("stake");
        stake.transform.position = new Vector3(0f, -4f, 0f);
        KolyaController k = stake.AddComponent<KolyaController>();
        k.kolya = B.Go("kolya", stake.transform);
        k.kolya.AddComponent<BoxCollider2D>().isTrigger = true;
        k.kolya.AddComponent<KolyaTriggerController>().forMessage = stake;
        k.srKolya = B.Renderer("kolyaBlood", k.kolya.transform);
        k.audioSourceKolyaUp = B.Audio(stake, "kolyaUp");
        k.audioSourceKolyaDown = B.Audio(stake, "kolyaDown");

        LevelParts.Button("plate", new Vector3(0f, -2.5f, 0f), cannon.gameObject, stake);
    }

    private static void Blob(Vector3 position)
    {
        GameObject go = B.Go("blob");
        go.transform.position = position;
        // Its own shapes do not hide the monster from the push.
        go.layer = LayerMask.NameToLayer("NoRaycast");
        go.AddComponent<Rigidbody2D>();
        BlobController b = LevelParts.MovieClip<BlobController>(go, "blob");
        b.storedIsKinematicOption = true;
        b._hardCollider = go.AddComponent<CircleCollider2D>();
        b._trigger = go.AddComponent<CircleCollider2D>();
        b._trigger.isTrigger = true;
        b.blobAS = B.Audio(go);
        b.explodeClip = B.Clip("blobBurst");
        b.powerOfPush = 3f;
    }

    private static void Bonus(Vector3 position)
    {
        GameObject go = B.Go("bonus");
        go.transform.position = position;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        BonusController b = LevelParts.MovieClip<BonusController>(go, "bonus");
        b.bombsToAdd = 5;
        b.triggerRadius = 0.5f;
        b.bonusAS = B.Audio(go, "bonusGet");
        // Left uncollected, it fades (its part's alpha) and goes with its vanishing effect, a child hidden till then.
        b.disappearing = true;
        b.delayBeforeStartDisappearing = 10f;
        b.speedOfDisappearing = 0.1f;
        b.disappearClip = B.Clip("bonusDisappear");
        SpriteRenderer part = B.Renderer("0", go.transform.Find("bonus"));
        part.gameObject.AddComponent<ReattachSpriteForObject>().sr = part;
        GameObject cloud = B.Go("collectedBombCloud", go.transform);
        b.bombDisappearingEffect = LevelParts.MovieClip<CollectedBombDisappearingEffect>(cloud, "collectedBombCloud");
        GameObject canvas = B.Ui("bombsLabel", go.transform);
        canvas.AddComponent<Canvas>();
        Text t = B.Text("bombsText", canvas.transform);
        b.bombsCanvas = t.gameObject.AddComponent<BombsLabelAfterBonusCollectScript>();
        b.bombsCanvas.bombsText = t;
    }

    /// <summary>The tutorial hands: one over the brick, which its breaking moves on to the next, over the bonus.</summary>
    private static void Hands(DestroyingBrickController brick)
    {
        HandsTutorialController hands = B.Go("hands").AddComponent<HandsTutorialController>();
        hands._hands = new[] { Hand("handBrick", hands.transform, brick.transform.position), Hand("handBonus", hands.transform, new Vector3(0f, -1f, 0f)) };
        brick.tutorialHand = hands._hands[0];
    }

    private static TutorialHandController Hand(string name, Transform parent, Vector3 position)
    {
        GameObject go = B.Go(name, parent);
        go.transform.position = position;
        TutorialHandController hand = LevelParts.MovieClip<TutorialHandController>(go, "hand");
        SpriteRenderer part = B.Renderer("0", hand.transform.Find("hand"));
        part.gameObject.AddComponent<ReattachSpriteForObject>().sr = part;
        hand.eliminatorHand = true;
        return hand;
    }
}
