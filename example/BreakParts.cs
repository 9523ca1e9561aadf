using UnityEngine;

/// <summary>
/// The parts that break on a level that carries them (level 9 of a room): an exploding barrel that a
/// cannon ball's blast sets off, its own blast killing the monster beside it and leaving fire and pieces;
/// a pool of two brick walls welded by a static hinge marker, that a blast breaks into their pieces; a pool
/// of two bricks joined by a dynamic hinge marker, that a tap on one breaks together; a glass shelf (tag
/// Glass) over a monster, under a brick that holds a heavy stone (two blocks merged by a hard hinge marker)
/// with spikes beneath: tap the brick, the stone breaks the glass at once and its spikes kill the monster.
/// </summary>
public static class BreakParts
{
    public static void Add()
    {
        Barrel(new Vector3(4.5f, 0.5f, 0f));
        LevelParts.Monster("monsterBarrel", new Vector3(3.9f, -1.2f, 0f));

        GameObject walls = B.Go("brickWalls");
        walls.AddComponent<BrickWallPoolController>();
        Wall("brickWall1", new Vector3(1f, 3f, 0f), walls.transform);
        Wall("brickWall2", new Vector3(1f, 4f, 0f), walls.transform);
        Marker<HingeStaticJoint>("hingeStatic", new Vector3(1f, 3.5f, 0f));

        GameObject bricks = B.Go("bricksPool");
        bricks.AddComponent<DestroyingBricksPool>().brickAS = B.Audio(bricks, "brick");
        foreach (float x in new[] { -5.5f, -4.5f })
        {
            DestroyingBrickController brick = LevelParts.Brick("brickPool", new Vector3(x, -4.4f, 0f));
            brick.brickForPool = true;
            brick.transform.SetParent(bricks.transform);
        }
        Marker<HingeDynamicJoint>("hingeDynamic", new Vector3(-5f, -4.4f, 0f));

        Glass(new Vector3(-8.1f, 0.5f, 0f));
        LevelParts.Monster("monsterGlass", new Vector3(-8.1f, -0.5f, 0f));
        DestroyingBrickController stoneBrick = LevelParts.Brick("brickStone", new Vector3(-8.1f, 3f, 0f));
        GameObject stone = Block("stone", new Vector3(-8.1f, 4f, 0f), stoneBrick.transform);
        stone.AddComponent<MovieClipProp>();
        stone.AddComponent<HeavyBody>().storedIsKinematicOption = true;
        GameObject spikes = B.Go("spikesStone", stone.transform);
        spikes.tag = "Sharp";
        spikes.transform.position = new Vector3(-8.1f, 3.625f, 0f);
        BoxCollider2D edge = spikes.AddComponent<BoxCollider2D>();
        edge.size = new Vector2(1f, 0.25f);
        edge.isTrigger = true;
        LevelParts.MovieClip<DamagingAndKillingObject>(spikes, "spikes");
        spikes.AddComponent<KillingSpikeController>().objectToMessage = spikes;
        HingeStaticJointHard hard = Marker<HingeStaticJointHard>("hingeHard", new Vector3(-8.1f, 4.75f, 0f));
        hard.mainBody = stone;
        hard.secondBodies = new[] { Block("stoneBlock", hard.transform.position, null) };
        // Half as wide and turned upright: a block 0.5 high and 1 wide.
        hard.secondBodies[0].transform.localScale = new Vector3(0.5f, 1f, 1f);
        hard.secondBodies[0].transform.localEulerAngles = new Vector3(0f, 0f, 90f);
    }

    /// <summary>A kinematic barrel (tag Barrel) with its explosion and fire prefabs and seven pieces (one piece prefab).</summary>
    private static void Barrel(Vector3 position)
    {
        GameObject go = B.Go("barrel");
        go.tag = "Barrel";
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<MovieClipProp>();
        B.Renderer("barrel", go.transform);
        BarrelController barrel = go.AddComponent<BarrelController>();
        barrel.storedIsKinematicOption = true;
        barrel.explosionPrefab = B.Prefab("explodeBarrel");
        ExplosionController ex = LevelParts.MovieClip<ExplosionController>(barrel.explosionPrefab, "explode");
        ex.audioSource = B.Audio(barrel.explosionPrefab);
        ex.explosionSounds = new[] { B.Clip("explosion") };
        barrel.firePrefab = B.Prefab("fireBarrel");
        barrel.firePrefab.layer = LayerMask.NameToLayer("Fire");
        barrel.firePrefab.AddComponent<BoxCollider2D>().isTrigger = true;
        LevelParts.MovieClip<FireController>(barrel.firePrefab, "fire");
        B.Go("bottomPoint", barrel.firePrefab.transform);
        GameObject piece = LevelParts.Piece("barrelPiece");
        barrel.pieces = new[] { piece, piece, piece, piece, piece, piece, piece };
    }

    /// <summary>A brick wall of the pool: a static collider, its sprite and sound, and three pieces under "pieces".</summary>
    private static void Wall(string name, Vector3 position, Transform pool)
    {
        GameObject go = B.Go(name, pool);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<MovieClipProp>();
        B.Renderer("brickWall", go.transform);
        go.AddComponent<DestroyingBrickWallController>().brickWallAS = B.Audio(go, "brickWall");
        LevelParts.Pieces(go.transform, "wallPiece");
    }

    /// <summary>A kinematic glass shelf (tag Glass) with its crack clip, pieces and sounds.</summary>
    private static void Glass(Vector3 position)
    {
        GameObject go = B.Go("glass");
        go.tag = "Glass";
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.25f);
        DestroyingDynamicObjectController glass = LevelParts.MovieClip<DestroyingDynamicObjectController>(go, "glass");
        glass.storedIsKinematicOption = true;
        glass.audioSource = B.Audio(go);
        glass.crackSounds = new[] { B.Clip("glassCrack") };
        glass.breakSounds = new[] { B.Clip("glassBreak") };
        LevelParts.Pieces(go.transform, "glassPiece");
    }

    /// <summary>A kinematic block with a trigger box and its sprite.</summary>
    private static GameObject Block(string name, Vector3 position, Transform parent)
    {
        GameObject go = B.Go(name, parent);
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        B.Renderer(name, go.transform);
        return go;
    }

    /// <summary>A hinge marker at that point.</summary>
    private static T Marker<T>(string name, Vector3 position) where T : MonoBehaviour
    {
        GameObject go = B.Go(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }
}
