/*
 * Wall that shatters when an explosion reaches it. Its pieces sit as inactive children of a pieces
 * object until Explode hides the wall, detaches and activates the pieces and pushes them out one
 * per frame. It notifies a BrickWallPoolController on its parent if one exists, updates
 * LevelController's propertyCP, plays its sound and invokes DestroyMovieClip after 4 seconds.
 * Later explosions are ignored.
 */
using UnityEngine;
using System.Collections;

public class DestroyingBrickWallController : StaticMovieClip {

	public bool piecesRandomDirection;

	private bool _exploded;

	PieceController[] _pieceControllers;

	public float pushPiecesForce = 3.5f;

	public bool canSound = true;

	public AudioSource brickWallAS;
	// Use this for initialization
	void Start () {

		InitStaticMovieClip(true);

		// Every child of pieces must carry a PieceController, because each one is initialised and
		// hidden here.
		Transform parentOfPieces = transform.Find("pieces");

		_pieceControllers = new PieceController[transform.Find("pieces").childCount];
	
		for (int iter = 0; iter < parentOfPieces.childCount; iter++) {
			_pieceControllers [iter] = parentOfPieces.GetChild (iter).GetComponent<PieceController> ();
			_pieceControllers [iter].InitPiece ();
			_pieceControllers [iter].gameObject.SetActive (false);
		}

	}

	Vector3 _explosionPos;

	public override void Explode(GameObject __explosion)
	{	
		if (!LevelController.levelController) {
			return;
		}

		if (_exploded) {
			return;
		}


		_exploded = true;
		// Collider and sprite go off at once, so the wall stops blocking and disappears while its
		// pieces take over.
		_collider.enabled = false;
		spriteRenderer.enabled = false;

		_explosionPos = __explosion.transform.position;

		for(int iter = 0 ; iter < _pieceControllers.Length; iter++)
			{
			PieceController _pc = _pieceControllers[iter];

			// Pieces move to the wall's parent, so they are no longer children of this wall.
			_pc.transform.parent =	transform.parent;

			_pc.gameObject.SetActive(true);
			_pc.LivePiece();
			}

		StartCoroutine(_SpreadPieces());

		if (transform.parent != null) 
			{
			BrickWallPoolController brickWallPoolController = transform.parent.GetComponent<BrickWallPoolController>()  ;

			if(brickWallPoolController)
				brickWallPoolController.OneWallWasDestroyed(__explosion);
			}

		// As with bricks, a wall listed in both arrays ends with propertyCP false, because the
		// later check wins.
		if(Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPTrue)) 
			{
			LevelController.levelController.propertyCP = true;
			}

		if(Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPFalse)) 
			{
			LevelController.levelController.propertyCP = false;
			}
		
		// Любой объект разрушается, для проверки на нахождение панели.
		Utils.NullObjectInArray(gameObject, LevelController.levelController.liveAfterCompleteObjectCPTrue);

		if (canSound) {
			brickWallAS.Play();
		}
		DestroyJointsReferences();

		Invoke("DestroyMovieClip", 4f);
		}

	private System.Collections.IEnumerator _SpreadPieces()
	{
		for(int iter = 0 ; iter < _pieceControllers.Length; iter++)
			{
			PieceController pc = _pieceControllers[iter];

			// The push grows with distance from the explosion. With the default force, a piece 1
			// unit to the right gets an impulse of (3.5, 0), and one 2 units away gets (7, 0).
			Vector3 direction = (pc.transform.position - _explosionPos) * pushPiecesForce;

			if (piecesRandomDirection) {
				// Random mode ignores the explosion position. X runs from -6 to 6 and y from 6 to
				// 7; scaled by 3.5, y becomes an upward 21 to 24.5.
				direction = new Vector3 (Random.Range (-6f, 6f), Random.Range (6f, 7f), 0);
				direction = direction * pushPiecesForce;
			}

				pc.rb.AddForce(	direction,	ForceMode2D.Impulse);
				pc.rb.AddTorque(Random.Range(-0.2f, 0.2f),ForceMode2D.Impulse);
			yield return new WaitForEndOfFrame();
			}
	}
}
