/*
 * Turns a barrel into an explosion, a fire and flying debris when it runs out of lives or is blown
 * up. Init prepares everything in advance: it creates and configures the explosion and fire
 * objects and parks them inactive far from the level, while a coroutine creates the debris pieces
 * one per frame. Explode moves the explosion and fire to the barrel and finishes any pieces not
 * yet created. It then launches the pieces one per frame with forces chosen at creation, hides the
 * main child and destroys the barrel five seconds later.
 */
using UnityEngine;
using System.Collections;

public class BarrelController : StaticMovieClip {

	public float radiusExplosion = 1.5f;
	public float pushPower = 200f;

	public GameObject firePrefab;
	public GameObject explosionPrefab;

	public AudioClip explosionSound;

	public int powerOfFire = 10;
	public float freqOfCheckingWhoIsInFire = 1f;
	public float firstTriggerRadius = 1f;

	public GameObject[] pieces;
	PieceController[] piecesReady;
	IEnumerator piecesInit;

	bool inited;

	ExplosionController __explosionController;
	FireController __fireController;

	void Start () {
		if (!inited) {
			Init();
		}
	}

    public void Init() {
        inited = true;
        InitStaticMovieClip(true);

        // The int overload excludes the maximum, so with 10 prefabs the count is 6 to 9. A low
        // device halves it with integer division, so 7 becomes 3. The first countOfPieces prefabs
        // are used, in order.
        int countOfPieces = UnityEngine.Random.Range(6, pieces.Length);
        if (GameManager.Instance.isLowDevice) {
            countOfPieces /= 2;
        }
        piecesReady = new PieceController[countOfPieces];
        // Spread over frames, one piece per frame, to avoid a spike. If Explode runs before this
        // finishes, it sets up the rest at once.
        StartCoroutine(piecesInit = InitPieces());

        GameObject __newExplosion = Object.Instantiate(explosionPrefab);
        __newExplosion.transform.position = new Vector3(0, 50, 0);
        __explosionController = __newExplosion.GetComponent<ExplosionController>();
        __explosionController.explosionRadius = radiusExplosion;
        __explosionController.pushPower = pushPower;
        __explosionController.InitExplosion();
        __newExplosion.SetActive(false);

        GameObject __newFire = Object.Instantiate(firePrefab);
        __fireController = __newFire.GetComponent<FireController>();
        __fireController.transform.position = new Vector3(80, 50, 0);
        __fireController.InitFire();
        __fireController.firstTriggerRadius = firstTriggerRadius;
        __fireController.powerOfFire = powerOfFire;
        __fireController.freqOfCheckingWhoIsInFire = freqOfCheckingWhoIsInFire;
        __newFire.SetActive(false);
    }


    IEnumerator InitPieces() {
        for (int r = 0; r < piecesReady.Length; r++) {
            GameObject __newPiece = Object.Instantiate(pieces[r]);
            PieceController __pieceController = __newPiece.GetComponent<PieceController>();
            __pieceController.InitPiece();
            __pieceController.preBakedVectorOfForce = new Vector2(Random.Range(-5f, 5f), Random.Range(4f, 7f));
            // A value in -1..1 is divided by one in 5..15, so the torque stays below 0.2 in size;
            // for example, 0.6 / 10 gives 0.06.
            __pieceController.prebakedTorque = Random.Range(-1f, 1f) / Random.Range(5, 15f);
            __pieceController.prebakedDeltaPosition = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
            __newPiece.transform.position = new Vector3(0, 50, 0);
            __newPiece.SetActive(false);
            piecesReady[r] = __pieceController;
            yield return new WaitForEndOfFrame();
        }
    }

    public override void NoLives() {
        Explode(null);
    }

    public override void Explode(GameObject __explosionObj) {
        // Explode runs only once, and it is skipped when no level controller exists.
        if (_isDying || !LevelController.levelController) {
            return;
        }
        _isDying = true;

        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPTrue)) {
            LevelController.levelController.propertyCP = true;
        }
        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPFalse)) {
            LevelController.levelController.propertyCP = false;
        }
        Utils.NullObjectInArray(gameObject, LevelController.levelController.liveAfterCompleteObjectCPTrue);

        // With the body kinematic and the collider off, the barrel stops colliding and falling
        // while its effects play.
        _rigidBody.bodyType = RigidbodyType2D.Kinematic;
        _collider.enabled = false;

        __explosionController.transform.position = transform.position;
        __explosionController.gameObject.SetActive(true);
        __explosionController.Blow();

        __fireController.gameObject.SetActive(true);
        __fireController.StartFire();
        __fireController.AjustFireWithCoords(transform.position);


        // Drains the same enumerator the coroutine is stepping, so every remaining piece is
        // created now. Each MoveNext builds one piece and its yielded wait is ignored; the
        // coroutine then finds nothing left.
        while (piecesInit.MoveNext()) { }
        StartCoroutine(_SpreadPieces());

        // The pieces are separate objects and are not parented to the barrel, so only the barrel
        // itself is destroyed.
        Invoke("DestroyMovieClip", 5f);
        GetMainChild().gameObject.SetActive(false);
    }

    IEnumerator _SpreadPieces() {
        foreach (PieceController __pieceController in piecesReady) {
            __pieceController.transform.position = transform.position + __pieceController.prebakedDeltaPosition;
            __pieceController.gameObject.SetActive(true);
            __pieceController.LivePiece();
            __pieceController.rb.AddForce(__pieceController.preBakedVectorOfForce, ForceMode2D.Impulse);
            __pieceController.rb.AddTorque(__pieceController.prebakedTorque, ForceMode2D.Impulse);
            yield return new WaitForEndOfFrame();
        }
    }
}
