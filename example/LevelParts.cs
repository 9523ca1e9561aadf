/*
 * Builds in code the object trees every level shares, attaching the game's controllers and filling
 * their fields with audio sources, clips, child objects and prefabs. Controller links the level
 * controller to the UI, pause, win and rating prefabs made further down and to the shop and
 * message boxes from Panels. Cannon pulls in CannonBallPrefab, which nests the explosion prefab.
 * Monster, Brick and WinPanelPrefab share Piece for their fragments, and most animated parts go
 * through MovieClip, which sets up the clip's child before adding the root's controller. The class
 * keeps no state between calls.
 */
using RandomchaosLtd.SAUIM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts that every level shares: the LevelController with the prefabs it instantiates (level UI,
/// pause menu, win panel, rating and thanks panels, last-touch marker), the backs and sky, the cannon
/// with its ball and explosion, monsters with blood and pieces, the destroying brick.
/// </summary>
public static class LevelParts
{
    /// <summary>The LevelController object with its audio, clips and prefabs; its fields hold the serialized defaults.</summary>
    public static LevelController Controller()
    {
        GameObject go = B.Go("LevelController");
        LevelController lc = go.AddComponent<LevelController>();
        lc.moonTime = 2f;
        lc.sunTime = 2f;
        lc.delayBeforeBackLight = 1f;
        lc.backLightTime = 1f;
        // The main source sits on the root itself. Ambient, fire, pre-boss music and the
        // eliminator tap each get a child of their own named after them, and the last two pass an
        // extra name.
        lc.levelControllerAS = B.Audio(go);
        lc.ambientAS = B.Audio(B.Go("ambient", go.transform));
        lc.fireAS = B.Audio(B.Go("fire", go.transform));
        lc.preBossMusicAS = B.Audio(B.Go("preBossMusic", go.transform), "preBossMusic");
        lc.eliminatorTapAS = B.Audio(B.Go("eliminatorTap", go.transform), "eliminatorTap");
        lc.winKoko = B.Clip("winKoko", 3f);
        lc.night_1_ambient_clip = B.Clip("night1Ambient", 60f);
        lc.night_2_ambient_clip = B.Clip("night2Ambient", 60f);
        lc.wind_ambient_clip = B.Clip("windAmbient", 60f);
        lc.rain_ambient_clip = B.Clip("rainAmbient", 60f);
        lc.volcano_ambient_clip = B.Clip("volcanoAmbient", 60f);
        // Empty arrays instead of null, so code that walks these lists finds no objects rather
        // than a null reference. The chained assignment makes each True/False pair share one
        // zero-length array, which is harmless because such an array can hold nothing.
        lc.actionObjectCPTrue = lc.actionObjectCPFalse = new GameObject[0];
        lc.liveAfterCompleteObjectCPTrue = new GameObject[0];
        lc.dyingObjectCPTrue = lc.dyingObjectCPFalse = new GameObject[0];
        // Each prefab field gets its own tree from the builders below or from Panels. The shop
        // comes from its own Panels.Shop call, apart from the one the main menu scene makes.
        lc.levelUIPrefab = LevelUIPrefab();
        lc.pauseMenuPrefabAll = PauseMenuPrefab();
        lc.winPanelPrefab = WinPanelPrefab();
        lc.panelRatingPrefab = RatingPanelPrefab();
        // Both boxes go through Panels.MessageBox and differ only in name and localization key.
        // The free-bombs box here has a fixed key, unlike Panels.FreeBombsBox, which passes an
        // empty one.
        lc.panelThanksForRatingPrefab = Panels.MessageBox("ThanksForRating", "_loc_thanksForRating");
        lc.panelFreeBombsGivenPrefab = Panels.MessageBox("FreeBombsBox", "_loc_freeBombsForRating");
        lc.shopPanelPrefabAlls = Panels.Shop();
        // The last-touch marker keeps its sprite on a child named lastTouchMark, so the prefab
        // root carries only LastTouchController.
        lc.lastTouchPrefab = B.Prefab("lastTouch");
        B.Renderer("lastTouchMark", lc.lastTouchPrefab.transform);
        lc.lastTouchPrefab.AddComponent<LastTouchController>();
        lc.fpsCounterPrefab = B.Prefab("fpsCounter");
        lc.fpsCounterPrefab.AddComponent<FpsCounter>();
        return lc;
    }

    /// <summary>The night and day backs, the skies, the moon and the sun with their end points, a back loaded from a PNG.</summary>
    public static void Backs()
    {
        // The two backs are tagged BackNight and BackDay so they can be found by tag; the skies
        // are only named.
        B.Renderer("backNight", null).gameObject.tag = "BackNight";
        B.Renderer("backDay", null).gameObject.tag = "BackDay";
        B.Renderer("Sky_day", null);
        B.Renderer("Sky_night", null);
        // The moon starts at (5, 3) with its end point at (5, -6), and the sun starts at (-5, -6)
        // with its end point at (-5, 3). Each start-to-end span is 9 units vertical, on opposite
        // sides at x 5 and -5, one downward and one upward.
        B.Renderer("theMoon", null).transform.position = new Vector3(5f, 3f, 0f);
        B.Renderer("theSun", null).transform.position = new Vector3(-5f, -6f, 0f);
        B.Go("EndPointForTheSun").transform.position = new Vector3(-5f, 3f, 0f);
        B.Go("EndPointForTheMoon").transform.position = new Vector3(5f, -6f, 0f);
        // The level back gets a SpriteRenderer on the same object as its PNG loader; nameObject
        // repeats the object's name.
        GameObject levelBack = B.Go("levelBack");
        levelBack.AddComponent<SpriteRenderer>();
        SpriteToSpriteRendererPngLoader back = levelBack.AddComponent<SpriteToSpriteRendererPngLoader>();
        back.nameObject = "levelBack";
        back.width = back.height = 4;
    }

    /// <summary>The cannon (tag Cannon): base and barrel movie clips, the ball point, the aim and its sounds.</summary>
    public static CannonController Cannon(Vector3 position)
    {
        GameObject go = B.Go("cannon");
        // The cannon is tagged so it can be found by tag. The position is set on the root, and
        // every part below is its child, so they all move with it.
        go.tag = "Cannon";
        go.transform.position = position;
        B.Audio(go);
        CannonController c = go.AddComponent<CannonController>();
        // Each cannon gets its own ball prefab from CannonBallPrefab, together with that ball's
        // explosion.
        c.cannonBallPrefab = CannonBallPrefab();
        c.emptyCannonAS = B.Audio(B.Go("emptyCannon", go.transform), "emptyCannon");
        c.shootingSounds = new[] { B.Clip("shoot") };
        c.aimObject = B.Renderer("aim", go.transform).transform;
        // Base and barrel are separate movie clips. The base sits straight under the root, while
        // the barrel's clip and the ball point sit under the dulo child, so turning dulo turns
        // both.
        MovieClip<MovieClipBase>(B.Go("cannonBaza", go.transform), "cannonBaza");
        Transform dulo = B.Go("dulo", go.transform).transform;
        MovieClip<MovieClipBase>(B.Go("cannonDulo", dulo), "cannonDulo");
        // The ball point is 1 unit along dulo's local x axis. With dulo rotated 90 degrees about z
        // and unit scale, it lies 1 unit above dulo in world space.
        B.Go("cannonBallPoint", dulo).transform.localPosition = new Vector3(1f, 0f, 0f);
        return c;
    }

    /// <summary>The cannon ball (tag CannonBall, layer Bomb) with its explosion prefab.</summary>
    public static GameObject CannonBallPrefab()
    {
        GameObject p = B.Prefab("cannonBall");
        // Tag CannonBall and layer Bomb mark the ball. Unlike monsters and bricks, its body is
        // left dynamic, so physics moves it.
        p.tag = "CannonBall";
        p.layer = LayerMask.NameToLayer("Bomb");
        p.AddComponent<Rigidbody2D>();
        p.AddComponent<CircleCollider2D>().radius = 0.2f;
        // MovieClip puts the ball's controller on the root, and the fuse source is on the root
        // too. The drop sound below sits on its own child.
        CannonBallController ball = MovieClip<CannonBallController>(p, "cannonBall");
        ball.bombAS = B.Audio(p, "fuse");
        // The explosion is a second prefab held in a field rather than a child of the ball. It has
        // its own controller, its own source and a one-clip sound list.
        ball.explosionPrefab = B.Prefab("explode");
        ExplosionController ex = MovieClip<ExplosionController>(ball.explosionPrefab, "explode");
        ex.audioSource = B.Audio(ball.explosionPrefab);
        ex.explosionSounds = new[] { B.Clip("explosion") };
        DropSoundController drop = p.AddComponent<DropSoundController>();
        drop.dropAS = B.Audio(B.Go("drop", p.transform));
        drop.dropSounds = new[] { B.Clip("drop") };
        return p;
    }

    /// <summary>A monster (tag and layer Monster) held up by the scene: kinematic, with blood and pieces.</summary>
    public static MonstrController Monster(string name, Vector3 position, Transform parent = null)
    {
        // The position is set after the parent is passed, and transform.position is in world
        // space, so the given point holds whatever the parent is. For example, monster2 at (-7,
        // -2.5) with brick1 at (-7, -3.5) as parent ends up 1 unit above an unrotated, unscaled
        // brick.
        GameObject go = B.Go(name, parent);
        go.tag = "Monster";
        go.layer = LayerMask.NameToLayer("Monster");
        go.transform.position = position;
        // A kinematic body is not moved by gravity or forces. storedIsKinematicOption mirrors that
        // setting on the controller.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<CircleCollider2D>();
        MonstrController m = MovieClip<MonstrController>(go, "monster");
        m.storedIsKinematicOption = true;
        m.actionMonsterAS = B.Audio(go);
        m.scareSound = B.Clip("scare");
        m.deathSounds2 = new[] { B.Clip("death") };
        // The action lists are empty arrays, so the monster has no action clips or names.
        m.actionClips = new AudioClip[0];
        m.actionNames = new string[0];
        // Blood is a one-element array whose prefab is built through MovieClip, with
        // BloodController on its root.
        m.bloodPrefabs = new[] { MovieClip<BloodController>(B.Prefab("blood"), "blood").gameObject };
        // One piece prefab fills all three slots, so every slot refers to the same object.
        GameObject piece = Piece("pieceMonster");
        m.pieces = new[] { piece, piece, piece };
        return m;
    }

    /// <summary>A destroying brick: kinematic, a hard collider and a touch trigger, pieces and a sound.</summary>
    public static DestroyingBrickController Brick(string name, Vector3 position)
    {
        GameObject go = B.Go(name);
        go.transform.position = position;
        // Kinematic like the monster, with storedIsKinematicOption recording the choice.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        DestroyingBrickController b = MovieClip<DestroyingBrickController>(go, "brick");
        b.storedIsKinematicOption = true;
        // Two box colliders share one object. The first stays solid, while the second is a
        // trigger, so contacts with it are reported without a physical push.
        b._hardCollider = go.AddComponent<BoxCollider2D>();
        b._trigger = go.AddComponent<BoxCollider2D>();
        b._trigger.isTrigger = true;
        b.brickAS = B.Audio(go, "brick");
        // As with monsters, one piece prefab fills all three slots.
        GameObject piece = Piece("brick1piece");
        b.piecesForBrick = new[] { piece, piece, piece };
        return b;
    }

    /// <summary>A piece prefab (layer PieceLayer): a static clip with a body that falls when it lives.</summary>
    public static GameObject Piece(string name)
    {
        // Unlike Monster and Brick, the body is left dynamic, so gravity acts on a piece once it
        // is in a scene. The sprite child takes the piece's own name, for example pieceMonster
        // under pieceMonster.
        GameObject p = B.Prefab(name);
        p.layer = LayerMask.NameToLayer("PieceLayer");
        p.AddComponent<Rigidbody2D>();
        p.AddComponent<MovieClipProp>();
        B.Renderer(name, p.transform);
        p.AddComponent<PieceController>();
        return p;
    }

    /// <summary>Three pieces (layer PieceLayer) under a "pieces" child, as a breaking object holds them.</summary>
    public static void Pieces(Transform parent, string name)
    {
        // Repeats Piece's setup for three children that share one name under a new pieces object.
        // It returns nothing, so the caller reaches them only through parent.
        Transform pieces = B.Go("pieces", parent).transform;
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = B.Go(name, pieces);
            piece.layer = LayerMask.NameToLayer("PieceLayer");
            piece.AddComponent<Rigidbody2D>();
            piece.AddComponent<MovieClipProp>();
            B.Renderer(name, piece.transform);
            piece.AddComponent<PieceController>();
        }
    }

    /// <summary>Adds the clip's component to a root and its main child (named as the clip file) with the animation controller.</summary>
    /// <summary>A press at that point, its head moving by distance, with its sounds.</summary>
    public static PressController Press(Vector3 at, float distance)
    {
        // Mount and head are sibling renderers under the press root. The moving and punch sounds
        // each have their own child source.
        PressController press = B.Go("press").AddComponent<PressController>();
        press.transform.position = at;
        press.mountObject = B.Renderer("pressMount", press.transform).gameObject;
        press.pressObject = B.Renderer("pressHead", press.transform).gameObject;
        press.pressMovingAudioSource = B.Audio(B.Go("pressMoving", press.transform));
        press.pressPunchAudioSource = B.Audio(B.Go("pressPunch", press.transform));
        press.pressDownSound = B.Clip("pressDown");
        press.pressUpSound = B.Clip("pressUp");
        press.pressPunchSound = B.Clip("pressPunch");
        // distance is passed through unchecked, so zero or negative values reach PressController
        // as they are.
        press.distance = distance;
        return press;
    }

    /// <summary>A fire at that point, with the bottom point it settles by.</summary>
    public static FireController Fire(Vector3 at)
    {
        GameObject fire = B.Go("fire1");
        fire.transform.position = at;
        FireController controller = MovieClip<FireController>(fire, "fire");
        B.Go("bottomPoint", fire.transform);
        return controller;
    }

    /// <summary>A button that a ball or a falling thing presses (a trigger), with its moving top and click, sending its message to the targets.</summary>
    public static ButtonLevelController Button(string name, Vector3 at, params GameObject[] targets)
    {
        GameObject go = B.Go(name);
        go.transform.position = at;
        // The button's own collider is a trigger, so things entering it are reported rather than
        // stopped.
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        ButtonLevelController b = go.AddComponent<ButtonLevelController>();
        // Child names derive from name: for button1, the sprite button1Top sits under
        // button1Mover, and the click source gets button1Click. movingpart is the sprite's object,
        // not the mover.
        b.movingpart = B.Renderer(name + "Top", B.Go(name + "Mover", go.transform).transform).gameObject;
        b.audioSourceButton = B.Audio(go, name + "Click");
        // targets is stored as given; called with no targets, params yields an empty array, not
        // null.
        b.objectForButtonMessage = targets;
        return b;
    }

    /// <summary>
    /// The child named after the clip gets AnimationMovieClipController before T is added to the
    /// root. The child therefore already exists when Unity runs T's Awake, which on an active
    /// object happens at once inside AddComponent. The method returns the new T.
    /// </summary>
    public static T MovieClip<T>(GameObject root, string clip) where T : MovieClipBase
    {
        B.Go(clip, root.transform).AddComponent<AnimationMovieClipController>();
        return root.AddComponent<T>();
    }

    /// <summary>
    /// The level UI does not slide, so its parts hang straight off the panel root. The fader starts
    /// deactivated, and the pause touch area is a child of the pause button.
    /// </summary>
    public static GameObject LevelUIPrefab()
    {
        LevelUIController ui = Panels.Panel<LevelUIController>("LevelUI");
        GameObject p = ui.gameObject;
        ui.fader = B.Image("fader", p.transform).gameObject.AddComponent<SoftMaskScript>();
        ui.fader.gameObject.SetActive(false);
        ui.noMoreBombsText = Panels.Loc("noMoreBombsText", p.transform, "_loc_noMoreBombs");
        ui.pauseButton = B.Button("pauseButton", p.transform).GetComponent<Image>();
        // The explicit RectTransform casts throw InvalidCastException if the transform is a plain
        // Transform.
        ui.touchAreaOfPauseButton = (RectTransform)B.Ui("pauseTouchArea", ui.pauseButton.transform).transform;
        ui.timerOfStartBossLevel = B.Text("timerOfStartBossLevel", p.transform);
        ui.healthBarParent = (RectTransform)B.Ui("healthBarParent", p.transform).transform;
        ui.healthBar = B.Image("healthBar", ui.healthBarParent);
        ui.audioSourceLevelUI = B.Audio(p);
        ui.countdownUsual = B.Clip("countdownUsual");
        ui.countdownFinal = B.Clip("countdownFinal");
        // The Button component is kept for the shop button, while only the Image is kept for the
        // pause button.
        ui.shopButton = B.Button("levelShopButton", p.transform).GetComponent<Button>();
        ui.semiTransparent = B.Image("semiTransparent", p.transform).gameObject;
        return p;
    }

    public static GameObject PauseMenuPrefab()
    {
        // A sliding panel: everything below goes under parentForMove, the back rect that
        // Panels.Panel makes, so it all moves with it.
        PauseMenuController pm = Panels.Panel<PauseMenuController>("PauseMenu", true);
        pm.shouldBeDestroyedWhenDropUp = true;
        Transform panel = pm.parentForMove;
        pm.soundButton = Panels.Switch("soundButton", panel);
        pm.musicButton = Panels.Switch("musicButton", panel);
        pm.shopButtonImage = B.Button("pauseShopButton", panel).GetComponent<Image>();
        pm.shopButton = pm.shopButtonImage.GetComponent<Button>();
        pm.plusButton = B.Button("plusButton", panel);
        pm.bombAddingImage = B.Image("bombAddingImage", panel).gameObject;
        pm.bombSmallImage = B.Image("bombSmallImage", panel).gameObject;
        pm._numLevel = B.Text("numLevel", panel);
        pm.bombCountLabel = B.Text("bombCountLabel", panel);
        pm.timerBombs = B.Text("timerBombs", panel);
        pm.bombsWillBeAdded = B.Text("bombsWillBeAdded", panel);
        // These rects come from the same objects as the buttons above, so each button's
        // RectTransform and graphic refer to one object.
        pm.soundButtonRect = pm.soundButton.rectTransform;
        pm.musicButtonRect = pm.musicButton.rectTransform;
        pm.shopButtonRect = pm.shopButtonImage.rectTransform;
        pm.resetButtonRest = (RectTransform)B.Button("resetButton", panel).transform;
        pm.backLevelSelectorButtonRect = (RectTransform)B.Button("levelsButton", panel).transform;
        return pm.gameObject;
    }

    public static GameObject WinPanelPrefab()
    {
        // Also sliding. The skulls go through Skull, so each image carries a
        // ReattachSpriteForObject pointing back at it.
        WinPanelController w = Panels.Panel<WinPanelController>("WinPanel", true);
        Transform panel = w.parentForMove;
        w.scull1 = Skull("scull1", panel);
        w.scull2 = Skull("scull2", panel);
        w.scull3 = Skull("scull3", panel);
        w.medal = B.Image("medal", panel).rectTransform;
        w.medalEliminator = B.Image("medalEliminator", panel).rectTransform;
        // The bone fragments reuse Piece, so this UI panel holds a one-element array of a physics
        // piece prefab.
        w.pieces = new[] { Piece("pieceBone") };
        w.commonBorder = B.Image("commonBorder", panel).gameObject;
        w.bossBorder = B.Image("bossBorder", panel).gameObject;
        w.eliminatorBorder = B.Image("eliminatorBorder", panel).gameObject;
        w.posterPanel = B.Ui("posterPanel", panel);
        // Six posters, poster1 to poster6, are each made and deactivated in the loop, and then
        // their panel is deactivated too.
        w.posters = new GameObject[6];
        for (int i = 0; i < w.posters.Length; i++)
        {
            w.posters[i] = B.Image("poster" + (i + 1), w.posterPanel.transform).gameObject;
            w.posters[i].SetActive(false);
        }
        w.posterPanel.SetActive(false);
        w.numLevel = B.Text("numLevel", panel);
        w.eliminatorBombs = B.Text("eliminatorBombs", panel);
        w.eliminatorBombsIMG = B.Image("eliminatorBombsIMG", panel);
        w.nextLevelButton = B.Button("nextLevelButton", panel);
        w.audioSourceForSounds = B.Audio(w.gameObject);
        // Common and boss fields share one clip for each skull and for the medal.
        w.common_scull1_clip = w.boss_scull1_clip = B.Clip("scull1");
        w.common_scull2_clip = w.boss_scull2_clip = B.Clip("scull2");
        w.common_scull3_clip = w.boss_scull3_clip = B.Clip("scull3");
        w.common_medal_clip = w.boss_medal_clip = B.Clip("medal");
        return w.gameObject;
    }

    public static GameObject RatingPanelPrefab()
    {
        // The rating panel does not slide, so the stars and the button sit under its root.
        RatingPanelController r = Panels.Panel<RatingPanelController>("RatingPanel");
        Transform stars = B.Ui("stars", r.transform).transform;
        r.starsArray = new GameObject[5];
        // Five stars named star1 to star5 sit under a shared stars container.
        for (int i = 0; i < 5; i++) r.starsArray[i] = B.Image("star" + (i + 1), stars).gameObject;
        r.reteMeButtonImage = B.Button("rateMeButton", r.transform).GetComponent<Image>();
        r.rateMeButton = r.reteMeButtonImage.GetComponent<Button>();
        r.rateMeText = Panels.Loc("rateMeText", r.rateMeButton.transform, "_loc_rateMe");
        // Deactivating either object takes its children with it, rateMeText included.
        r.objectsToHide = new[] { stars.gameObject, r.rateMeButton.gameObject };
        return r.gameObject;
    }

    /// <summary>
    /// Returns the image's RectTransform, while the added ReattachSpriteForObject keeps the Image
    /// itself in im.
    /// </summary>
    private static RectTransform Skull(string name, Transform parent)
    {
        Image i = B.Image(name, parent);
        i.gameObject.AddComponent<ReattachSpriteForObject>().im = i;
        return i.rectTransform;
    }
}
