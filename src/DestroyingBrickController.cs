/*
 * Brick that breaks apart when touched. Its pieces are instantiated and kept inactive at start. On
 * Break, the brick drops its hard collider, turns dynamic, plays a crush animation and throws the
 * pieces out one per frame. A DestroyingBricksPool can take over bricks flagged brickForPool: it
 * then plays their idle animation and breaks all of them when any one is touched. Breaking also
 * sets LevelController's propertyCP for bricks listed as affecting it.
 */
using UnityEngine;

public class DestroyingBrickController : MovieClipBase {
	public bool brickForPool;
	private bool _isPartOfAllBricksDestroyingPool;

	public TutorialHandController tutorialHand;

	public Collider2D _hardCollider;
	public Collider2D _trigger; // Типо для клика.

	public GameObject[] piecesForBrick;

	PieceController[] _pieceControllers;

	bool _breaked;

	public float touchArea = 0.7f;

	private bool _canBeTouched;


	DestroyingBricksPool _poolController;

	public AudioSource brickAS;




	/// <summary>
	/// Idle animations with their repeat counts; IdleAnimation picks one at random.
	/// </summary>
	JKAnim[] _idleAnimations = new JKAnim[]{
			new  JKAnim("signal", 1),
		};

	// Use this for initialization
	void Start () {
		InitMovieClipBase(0);
		if (!brickForPool) {
			// Pool bricks get no idle timer of their own; their pool plays idle animations for all
			// of them together.
			InvokeRepeating("_PlayIdle", Random.Range (3f, 5f), Random.Range (2f, 4f));
		}

		// Integer Random.Range excludes the maximum, so with 6 prefabs this gives 3 to 5 pieces.
		// Low devices halve the count with integer division, so 5 becomes 2.
		int totalLenghtOfPieces =  Random.Range(3, piecesForBrick.Length);

		if (GameManager.Instance.isLowDevice) {
			totalLenghtOfPieces /= 2;
		}

		_pieceControllers = new PieceController[totalLenghtOfPieces];

		for(int iterPiece = 0; iterPiece < _pieceControllers.Length ; iterPiece++) 
		{
			GameObject piece = Instantiate(piecesForBrick[iterPiece]);

			piece.transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));

			PieceController pc =	piece.GetComponent<PieceController>();
			pc.InitPiece();
			// The vertical impulse is always 4 because both bounds are equal; only the sideways
			// part, -4 to 4, varies.
			pc.preBakedVectorOfForce = new Vector2(Random.Range(-4.0f,4.0f) , Random.Range(4.0f, 4.0f) );
			pc.prebakedTorque = Random.Range(-0.1f, 0.1f);
			pc.prebakedDeltaPosition = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));

			// Pieces are created and tuned now and kept inactive, so breaking only has to place
			// and activate them.
			piece.SetActive(false);

			_pieceControllers[iterPiece] = pc;
		}

		// Touches are ignored for the first 0.7 seconds.
		Invoke("_CanBeTOuched", 0.7f);
	}

	void _CanBeTOuched() {
		_canBeTouched = true;
	}

	void _PlayIdle() {
		// Skips this tick while any animation, such as crush, is playing.
		if (_animation.isPlaying) {
			return ;
		}

		IdleAnimation();
	}

	public void SetBrickAsPartOfPool(DestroyingBricksPool _poolScript)
	{
		// Only bricks flagged brickForPool join a pool; others keep their own idle timer and break
		// on their own.
		if (!brickForPool) {
			return ;
		}

		CancelInvoke("_PlayIdle");

		_isPartOfAllBricksDestroyingPool = true;
		_poolController = _poolScript;
	}

	public void IdleAnimation()
	{

		JKAnim anim = _idleAnimations [Random.Range (0, _idleAnimations.Length)];

		_animation.PlayAnimation(anim.name, null, true, false, anim.times, delayBetweenFrames);
	}

	void _Touch(Vector3 __pos)
	{
		if (!_canBeTouched || _breaked) {
			return;
		}

		// The touch circle, of radius touchArea around the world point, must include this brick's
		// own collider. When several bricks lie under one touch, each one checks for itself.
		__pos = Camera.main.ScreenToWorldPoint(__pos);

		Collider2D[] hitColliders = Physics2D.OverlapCircleAll(__pos, touchArea);

		for (int i = 0; i < hitColliders.Length; i++)
			{
				if (hitColliders [i].gameObject == gameObject) {

					// A pooled brick hands the touch to its pool, which breaks every brick in it.
					if (_isPartOfAllBricksDestroyingPool) {
						_poolController.BrickTouched ();
					} else {
						Break ();
					}

					break;
				}

			}

		return ;
	}

	public void Break()
	{
		if (!LevelController.levelController) {
			return;
		}

		// Repeat calls, such as a pool breaking bricks that are already broken, stop here.
		if (_breaked) {
			return;	
		}

		CancelInvoke("_PlayIdle");

		_breaked = true;
		// The hard collider goes off and the body turns dynamic, so physics now moves the brick
		// instead of holding it in place.
		_hardCollider.enabled = false;


		_rigidBody.bodyType = RigidbodyType2D.Dynamic;


		// A brick listed in dyingObjectCPTrue or dyingObjectCPFalse sets propertyCP to that value
		// when it breaks. If it is listed in both, the later check wins and the result is false.
		if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPTrue)) {
			LevelController.levelController.propertyCP = true;
		}

		if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.dyingObjectCPFalse)) {
			LevelController.levelController.propertyCP = false;

		}

		// Любой объект разрушается, для проверки на нахождение панели.
		Utils.NullObjectInArray(gameObject, LevelController.levelController.liveAfterCompleteObjectCPTrue);


		if (tutorialHand != null) {
			tutorialHand.BrickOfEliminatorHandExposed ();
		}



		if (brickAS != null) {
			brickAS.Play ();
		}
				
		// PauseBeforeFullDestroy is the finish callback, and _Pieces is a further callback that
		// starts spreading the pieces.
		_animation.PlayAnimation("crush", PauseBeforeFullDestroy, false, false, 1, delayBetweenFrames, 1, _Pieces);
	}

	void PauseBeforeFullDestroy()
		{
		// Hides the visuals at once, then invokes DestroyMovieClip after 5 seconds.
		GetMainChild().gameObject.SetActive(false);

		Invoke("DestroyMovieClip", 5.0f);
		}

	void _Pieces()
		{
		StartCoroutine(SpreadPieces());
		}

	private System.Collections.IEnumerator SpreadPieces()
	{
		// One piece per frame: each piece is revived, moved to the brick's position plus its
		// offset, activated, and given its prebaked impulse and spin.
		for(int iterPiece = 0; iterPiece < _pieceControllers.Length ; iterPiece++) 
		{
			PieceController pc = _pieceControllers[iterPiece];


			pc.LivePiece();


			pc.transform.position = transform.position + pc.prebakedDeltaPosition;

			pc.gameObject.SetActive(true);
			pc.rb.AddForce(pc.preBakedVectorOfForce,ForceMode2D.Impulse);
			pc.rb.AddTorque(pc.prebakedTorque,ForceMode2D.Impulse);


			yield return new WaitForEndOfFrame();
		}
	}

	// Update is called once per frame
	void Update () {

		// Touches are ignored while the game is paused or an ad is showing.
		if (GameManager.Instance.gameState == GameState.PAUSE || GameManager.Instance.gameState == GameState.AD_SHOWING) {
			return ;
		}





		// Mobile builds read only the first touch, and only as it begins; other platforms use a
		// left mouse press. Both pass screen coordinates, which _Touch converts to world space.
		if(Application.platform == RuntimePlatform.Android 
			|| Application.platform == RuntimePlatform.IPhonePlayer
			)
			{
				if(Input.touchCount > 0 
					&&  Input.touches[0].phase == TouchPhase.Began)
				{
					_Touch(Input.touches[0].position);
				}
			}
		else
			{
			if (Input.GetMouseButtonDown(0)){

				_Touch(Input.mousePosition);
				}

			}		
	}
}
