using UnityEngine;
using System.Collections;

/// <summary>
/// Коробка с монстрами
/// </summary>
public class MonsterBoxController : StaticMovieClip
{
    /// <summary>
    /// Звук при разрушении
    /// </summary>
    public AudioSource crackSound;

    /// <summary>
    /// Картинка коробки
    /// </summary>
    public SpriteRenderer monsterBoxImage;

	/// <summary>
	/// Задержка смерти от шипа для монстров из коробки
	/// </summary>
	public float delayBeforeSharpKill;

    #region прочие объектики

    #region Куски
    /// <summary>
    /// Куски коробки, разлетающиеся после уничтожения
    /// </summary>
    private PieceController[] _pieceControllers;
    private IEnumerator _piecesInit;

    /// <summary>
    /// Силушка, с которой расфигаривает куски коробки
    /// </summary>
    public float pushPiecesForce = 3.5f;
    #endregion

    #region Монстры
    /// <summary>
    /// Префабы возможных монстров
    /// </summary>
    public GameObject[] monstersPrefabs;

    /// <summary>
    /// Контроллеры созданных монстров
    /// </summary>
    private MonstrController[] _monstersControllers;

    /// <summary>
    /// Сила для толчка монстров
    /// </summary>
    public float pushMonstersForce = 0.5f;

    /// <summary>
    /// скока требуется монстру жизней
    /// </summary>
    public int monstersLives = 35;
    #endregion

    #endregion

    /// <summary>
    /// Разрушена ли коробка?
    /// </summary>
    private bool _isDead;

    /// <summary>
    /// Место хранения трансформа кусков, для дальнейшей инициализации
    /// </summary>
    private Transform tempPieceT;

    /// <summary>
    /// Высота, ниже которой коробка взрывается
    /// </summary>
    public float yForDie = -20f;

	// перед началом
	void Start()
	{
		// Forced re-initialisation of the base, so animation and physics are rebuilt even if the
		// base was initialised earlier.
		InitStaticMovieClip(true);

		// найдем все куски
		tempPieceT = transform.Find("pieces");
		// The array is sized now, but its slots fill one per frame in InitPieces, so it holds
		// nulls for the first frames after Start, until Explode sets up the rest.
		_pieceControllers = new PieceController[tempPieceT.childCount];
		StartCoroutine(_piecesInit = InitPieces());

		// а теперь нолю монстрей
		Transform monsters = transform.Find ("mnstrs");
		// Sized by child count, then cut to the monsters made, since a child whose name matches no
		// prefab makes none.
		_monstersControllers = new MonstrController[monsters.childCount];

		int increment = 0;
		// перебираем все дочерние объекты
		for (int t = 0; t < monsters.childCount; t++) {
			string child = monsters.GetChild(t).name;
			Vector3 position = monsters.GetChild(t).position;

			// сопоставим с префабом
			for (int i = 0; i < monstersPrefabs.Length; i++) {
				if(monstersPrefabs[i].name == child)
				{
					// Monsters are created and initialised up front and kept inactive, so Explode
					// only has to reparent and enable them.
					GameObject createdPersonGO = Instantiate(monstersPrefabs[i]);
					createdPersonGO.transform.position = position;
					createdPersonGO.transform.parent = transform;

					MonstrController monster = createdPersonGO.GetComponent<MonstrController>();
					monster.Init ();
					_monstersControllers[increment] = monster;

					createdPersonGO.SetActive(false);

					increment++;

					break;
				}
			}
		}

		System.Array.Resize(ref _monstersControllers, increment);

		// The repeat interval is drawn once, so each box checks at its own fixed rate of 2 to 4
		// seconds.
		InvokeRepeating("CheckBoxRoutines", 2f, Random.Range(2f, 4f));
	}

	/// <summary>
	/// Initialises one piece per frame to spread the cost; an Explode in the first frames sets up
	/// the pieces not reached yet.
	/// </summary>
	private IEnumerator InitPieces()
	{
		for(int i=0; i<_pieceControllers.Length; i++)
		{
			_pieceControllers[i] = tempPieceT.GetChild(i).GetComponent<PieceController>();
			_pieceControllers[i].InitPiece();

			_pieceControllers[i].gameObject.SetActive(false);

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Проверяем на то, что коробка теперь не в мире
	/// </summary>
	private void CheckBoxRoutines()
	{
		// This threshold sits above yForDie (default -20), so a falling box is normally exploded
		// by this check before Update's.
		if(transform.position.y < -10f)
		{
			Explode();
		}
	}

	public override void NoLives ()
	{
		Explode();
	}

	/// <summary>
	/// Направили шарп, чтобы разбить коробку
	/// </summary>
	public void KillWithSharp()
	{
		Explode(this.gameObject);
	}

	public override void Explode(GameObject __explosionObj = null)
	{
		// Does nothing when no level controller exists, so the dialog bookkeeping below always has
		// a target.
		if(!LevelController.levelController) return;

		// Explode is reached from Update, the periodic check, NoLives and the spike, so this guard
		// keeps the burst to a single run.
		if(_isDead) return;
		_isDead = true;

		// выключим коллайдер
		_collider.enabled = false;
		// Kinematic keeps the now-invisible box from being moved by physics during the two seconds
		// before it is destroyed.
		_rigidBody.bodyType = RigidbodyType2D.Kinematic;
		// и отключим саму картинку
		monsterBoxImage.enabled = false;

		// взарвем!
		GameManager.Instance.PlaySound(crackSound);
		
		// привязка диалогов
		if(Utils.IsArrayContainsGameObject(this.gameObject, LevelController.levelController.dyingObjectCPTrue))
			LevelController.levelController.propertyCP = true;
		
		// Checked after the true list, so a box in both lists leaves propertyCP false.
		if(Utils.IsArrayContainsGameObject(this.gameObject, LevelController.levelController.dyingObjectCPFalse))
			LevelController.levelController.propertyCP = false;

		Utils.NullObjectInArray(this.gameObject, LevelController.levelController.liveAfterCompleteObjectCPTrue);

		// Создадим куски
		while(_piecesInit.MoveNext()) { }
		for(int i=0; i<_pieceControllers.Length; i++)
		{
			var _piece = _pieceControllers[i];
			
			// ставим в один с боксом папаша
			_piece.transform.parent = transform.parent;
			// включаем (все кешированно, вырубленно по умолчанию)
			_piece.gameObject.SetActive(true);

			// Pieces are reparented to the box's parent first, so they survive the box's Destroy
			// two seconds later.
			_piece.LivePiece();
		}
		StartCoroutine(PushPieces());

		// Создадим монстриков
		for(int i=0; i<_monstersControllers.Length; i++)
		{
			var _monstr = _monstersControllers[i];
			
			// ставим в один с боксом папаша
			_monstr.transform.parent = transform.parent;
			// включаем (все кешированно, вырубленно по умолчанию)
			_monstr.gameObject.SetActive(true);

			_monstersControllers[i].MakeLive();
			_monstersControllers[i].lives = monstersLives;

			_monstersControllers[i].delayBeforeSharpKill = delayBeforeSharpKill;
		}
		StartCoroutine(PushMonsters());

		// удалить все рефы, и после паузы убиться
		DestroyJointsReferences();
		
		// Two seconds leaves time for the per-frame push coroutines to reach every piece and
		// monster before the box is removed.
		Invoke("_DestroyMonsterBoxAfterPause", 2f);
	}

	/// <summary>
	/// Раскидываем кусочки по кадрам
	/// </summary>
	private IEnumerator PushPieces()
	{
		for(int i=0; i<_pieceControllers.Length; i++)
		{
			var _piece = _pieceControllers[i];

			Vector3 _direction = new Vector3(
				Random.Range(-6f, 6f),
				Random.Range(6f, 8f),
				0f);
			
			_direction *= pushPiecesForce;
			
			_piece.rb.AddForce(_direction, ForceMode2D.Impulse);
			_piece.rb.AddTorque(Random.Range(-0.2f, 0.2f), ForceMode2D.Impulse);

			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator PushMonsters()
	{
		for(int i=0; i<_monstersControllers.Length; i++)
		{
			var __monster = _monstersControllers[i];
			// A monster let out below the level has already died and gone.
			if(!__monster) continue;

			// Reparented again here, although Explode has already done it.
			__monster.transform.parent = transform.parent;
			__monster.GetComponent<DropSoundController>().preventArrangeSound = false;
			
			Vector3 _direction = new Vector3(
				Random.Range(-6f, 6f),
				Random.Range(6f, 8f),
				0f);

			_direction *= pushMonstersForce;
			
			// The body is checked because a monster's Rigidbody2D can be destroyed by its own
			// death paths.
			if(__monster._rigidBody)
			{
				__monster._rigidBody.AddForce(_direction, ForceMode2D.Impulse);
				__monster._rigidBody.AddTorque(Random.Range(-0.2f, 0.2f), ForceMode2D.Impulse);
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	private void _DestroyMonsterBoxAfterPause()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Если коробка упала за пределы уровня — взрываем
	/// </summary>
	void Update()
	{
		// Per-frame fallback for boxes that fall past yForDie between periodic checks.
		if(transform.position.y < yForDie)
		{
			Explode();
		}
	}
}
