using UnityEngine;
using System.Collections;

/// <summary>
/// Это структура для понимания того, какая анимация какой бывает в процессе. И сколько раз проиграется
/// </summary>
[System.Serializable]
public struct JKAnim
{
	/// <summary>
	/// Имя анимации
	/// </summary>
	public string name;
	/// <summary>
	/// Сколько раз проиграется
	/// </summary>
	public int times;
	
	// конструктор
	public JKAnim(string __name, int __times)
	{
		// Plain value type, so copies taken from the array can be edited without changing the
		// array.
		name = __name;
		times = __times;
	}
}

/// <summary>
/// Контроллер чувака (монстра)
/// </summary>
public class MonstrController : MovieClipBase
{
	/// <summary>
	/// Кровь повсюду в богадельне...
	/// </summary>
	public GameObject[] bloodPrefabs;

	/// <summary>
	/// Звуки смерти монстров
	/// </summary>
	public AudioClip[] deathSounds2;
	/// <summary>
	/// Звук испуга монстра
	/// </summary>
	public AudioClip scareSound;

	/// <summary>
	/// Звуки монстров
	/// </summary>
	public AudioClip[] actionClips;

	/// <summary>
	/// Имена анимаций, с которыми связываются определённые звуки
	/// </summary>
	public string[] actionNames;

	#region Тестовый прогон Особой анимации
	[Header ("Monster action AS")]
	/// <summary>
	/// AS для воспроизведения звуков работы с монстром
	/// </summary>
	public AudioSource actionMonsterAS;

	/// <summary>
	/// Эта анимация и запускать надо
	/// </summary>
	public string onlyThisAnimation;

	/// <summary>
	/// Сколько раз анимацию запустить
	/// </summary>
	public int timesForThisAnimation;

	/// <summary>
	/// Запустить?
	/// </summary>
	public bool testAnim = false;

	/// <summary>
	/// Уветичить при тестовой анимации?
	/// </summary>
	public bool scaleWhenTestAnim = false;

	/// <summary>
	/// Тестовая суечта
	/// </summary>
	private int _testPointerIdle;
	#endregion

	/// <summary>
	/// Список анимаций и сколько раз повторится
	/// </summary>
	public JKAnim[] _idleAnimations = new JKAnim[]
	{
		new JKAnim("idle", 3),
		new JKAnim("wink", 2),
		new JKAnim ("action1", 1),
		new JKAnim ("action2", 1),
		new JKAnim ("laugh", 2),
		new JKAnim ("jump", 3)
	};

	/// <summary>
	/// Можно ли ваще делать анимации, даже если монстр не спит?
	/// </summary>
	public bool canAnimateWhenNotSleeping = false;

	/// <summary>
	/// Кусочки, которые генерятся при разрушении
	/// </summary>
	public GameObject[] pieces;

	/// <summary>
	/// Напуган ли монстр?
	/// </summary>
	private bool _isScare;

	/// <summary>
	/// Высота, ниже которой монстр уничтожается
	/// </summary>
	public float yForDie = -20f;

	/// <summary>
	/// НАсколько часто пытаться искать бомбу рядом с монстром
	/// </summary>
	public float freqCheckingBomb = 0.4f;

	/// <summary>
	/// Радиус, на котором надо искать потенциальную бомбу для взрыва
	/// </summary>
	public float radiusBombTrigger = 2.1f;

	/// <summary>
	/// Задержка м/у смертью монстра от того шипа, который хууякнул (чтобы шип ушел чуть дальше)
	/// </summary>
	public float delayBeforeSharpKill = 0.07f;

	/// <summary>
	/// Задержка по спаму крови
	/// </summary>
	public float delayBeforeBlood = 0.05f;

	/// <summary>
	/// Первоначальный скейл (хуету с анимами в старый скейл)
	/// </summary>
	private float _oldScale;

	/// <summary>
	/// Милый звук верещания монстра
	/// </summary>
	public bool canScream = true;

	/// <summary>
	/// Писку-пукать?
	/// </summary>
	public bool canIdleSound = true;

	/// <summary>
	/// НАтравить красную кровь на мангола
	/// </summary>
	private BloodController bloodController;

	/// <summary>
	/// Проинициализирован ли монстр
	/// </summary>
	private bool inited;

	/// <summary>
	/// Проигрывать ли звук смерти
	/// </summary>
	public bool canDeathSound = true;

	/// <summary>
	/// Подождем перед горонгом
	/// </summary>
	private float currentSoundDelay;

	/// <summary>
	/// Порядок отрисовки для следующего монстра
	/// </summary>
	public static int order = 0;

	/// <summary>
	/// Вращается ли сейчас монстр обратно
	/// </summary>
	private bool isRotating;

	/// <summary>
	/// Интервал проверки бомбы рядом
	/// </summary>
	private float randomDeltaTimeForCheckBomb;

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	private int idle;

	/// <summary>
	/// Кусочки, разлетающиеся при смерти
	/// </summary>
	private PieceController[] piecesControllers;

	/// <summary>
	/// Called by the box before the monster is activated, and by Start for standalone monsters;
	/// inited stops it running twice.
	/// </summary>
	public void Init()
	{
		inited = true;

		#region Init движковых штук
		// кэшируем начальный скейл
		_oldScale = transform.localScale.x;
		
		// пытаемся забрать движок от дочерних элов
		InitMovieClipBase(order, true);
		// шкала порядка говняка на рендере
		order+=100;
		
		// Ставим рандомный интервал гарантированно же
		randomDeltaTimeForCheckBomb = freqCheckingBomb + Random.Range (0.1f, 0.5f);
		#endregion

		#region Init графаны
		// Blood and pieces are parked off-screen at (50, 50) and (50, 60) and disabled, so death
		// only has to move and enable them.
		GameObject bloodsObject = Instantiate (bloodPrefabs[Random.Range(0, bloodPrefabs.Length)]);
		
		bloodsObject.transform.position = new Vector3 (50, 50f, 0f);
		this.bloodController = bloodsObject.GetComponent<BloodController>();
		this.bloodController.InitBlood();
		this.bloodController.gameObject.SetActive (false);
		
		// Случайное количество кусков
		int _piecesLength = Random.Range (3, this.pieces.Length);
		this.piecesControllers = new PieceController[_piecesLength];
		InitPieces();
		#endregion
	}

	private void InitPieces()
	{
		for(int i=0; i<this.piecesControllers.Length; i++)
		{
			GameObject pieceObj = Instantiate (this.pieces[i]);
			pieceObj.transform.position = new Vector3(50f, 60f, 0f);
			pieceObj.transform.eulerAngles = new Vector3(0f, 0f, (float)Random.Range (0, 360));
			
			PieceController _piece = pieceObj.GetComponent<PieceController>();
			_piece.InitPiece();
			
			// Force, torque and offset are drawn once now, so each monster's death burst is fixed
			// from the moment it is initialised.
			_piece.preBakedVectorOfForce = new Vector2(
				Random.Range(-6f, 6f),
				Random.Range(6f, 7f));
			_piece.prebakedTorque = Random.Range (-0.2f, 0.2f);
			
			_piece.prebakedDeltaPosition = new Vector3(
				Random.Range(-0.1f, 0.1f),
				Random.Range(-0.1f, 0.1f));
			
			this.piecesControllers[i] = _piece;
			
			pieceObj.SetActive (false);
		}
	}

	private void Start()
	{
		// Monsters spawned by a box are already inited and are only made live later, by Explode.
		if (!inited) {
			Init();
			MakeLive();
		}
	}
	
	/// <summary>
	/// Живой монстр! Оживляем
	/// </summary>
	public void MakeLive()
	{	
		// запуск проверок ситуаций
		InvokeRepeating("_CheckBomb", randomDeltaTimeForCheckBomb, randomDeltaTimeForCheckBomb);

		// запуск мигания + сложных движений
		InvokeRepeating("_PlayIdle", Random.Range(2f, 5f), Random.Range(2f, 4f));

		// устанавливаем начальный кадр
		_animation.SetConcreteFrame("first");

		// И начинаем периодически проверять положение и поворот монстра
		InvokeRepeating("CheckMonsterRoutines", Random.Range (1f, 2.05f), Random.Range (1f, 2.05f));
	}

	/// <summary>
	/// Периодическая проверка положения и поворота монстра
	/// </summary>
	protected void CheckMonsterRoutines()
	{
		if(!_isDying)
		{
			// Если упал за пределы мира — взрываем
			if(transform.position.y < -10f)
				Explode();
		}
		
		// теперь проверим, аффектим ли мы внешне. Если нет, то не нужно нам вращать
		if (_isDying || this._isScare || this._animation.isPlaying || 
		    this.isRotating || !_rigidBody.IsSleeping() || 
		    Mathf.Abs (Mathf.Abs(this.GetMainChild().gameObject.transform.localEulerAngles.z) - Mathf.Abs (360 -  this.transform.eulerAngles.z)) % 360f == 0) {
			return;
		}
		
		// в противном случае - анимируем поворот обратно
		this.isRotating = true;
		// Counter-rotates the child by the body's tilt so the sprite looks upright, but only while
		// the body is asleep.
		iTween.RotateTo(this.GetMainChild().gameObject, iTween.Hash("name", "monsterRotation", 
		                                                            "z", 360 - this.transform.eulerAngles.z, "islocal", true,
		                                                            "time", 1.5f, "onupdatetarget", gameObject, 
		                                                            "onupdate", "UpdateMonsterRotating", "oncompletetarget", gameObject,
		                                                            "oncomplete", "CompleteRotatingMonster"));
	}

	/// <summary>
	/// Если тело снова начало двигаться — прерываем вращение
	/// </summary>
	private void UpdateMonsterRotating()
	{
		// Any movement cancels the tween, so the next check can start again from the new tilt.
		if (!this._rigidBody.IsSleeping ()) {
			iTween.StopByName(this.GetMainChild().gameObject, "monsterRotation"); 
			this.isRotating = false;
		}
	}

	private void CompleteRotatingMonster()
	{
		this.isRotating = false;
	}

	/// <summary>
	/// Проигрываем холостую анимацию
	/// </summary>
	private void _PlayIdle()
	{
		if (_isDying || _isScare || _animation.isPlaying) return;
		
		if(!canAnimateWhenNotSleeping && !_rigidBody.IsSleeping()) return;
		
		// Это 50/50, проигрывать ли вообще в таком кадрике, чтобы не напрягало это
		int randomNumber = Random.Range(1, 3);
		if(testAnim) randomNumber = 1;
		
		// в случае, склонности к анимированию
		// такми образом, если мы в тесте анимации, то нам стоит проиграть её сразу же
		if(randomNumber == 1)
		{
			JKAnim anim = _idleAnimations[Random.Range(0, _idleAnimations.Length)];
			
			System.Action callback = null;
			// в тестовом случае у нас особый упор переиграть анимацию в каждом тике
			if(testAnim)
			{
				// Test mode walks the list in order, one entry per tick, and wraps back to the
				// first.
				callback = _testActionAfter;
					
				anim = _idleAnimations[_testPointerIdle];
				// Copies of the struct are edited, so the serialized list is left unchanged.
				anim.times = 1;
				
				_testPointerIdle++;
				if(_testPointerIdle == _idleAnimations.Length)
					_testPointerIdle = 0;
				
				if(scaleWhenTestAnim)
				{
					transform.localScale = new Vector3(
						_oldScale*1.5f,
						_oldScale*1.5f,
						_oldScale*1.5f);
				}
				
				// если задана конкретная анимация — играем именно её
				if(onlyThisAnimation.Length > 0)
				{
					anim.name = onlyThisAnimation;
					anim.times = timesForThisAnimation;
				}
			}
			
			// играем звуковые эффекты, соответствующие анимациям
			int actionIndex = -1;
			for (int i = 0; i < actionNames.Length; i++) {
				if(actionNames[i] == anim.name)
				{
					actionIndex = i;
					break;
				}
			}

			// Clears the clip when no sound matches, so a sound left from an earlier scare or
			// death is not replayed by PlayActionSound.
			if(actionIndex > -1)
				actionMonsterAS.clip = actionClips[actionIndex];
			else
				actionMonsterAS.clip = null;

			// играем анимацию, звук запускается из неё
			_animation.PlayAnimation(anim.name, callback, true, false, anim.times, delayBetweenFrames, 0, null, 0, null, PlayActionSound);
		}
	}

	/// <summary>
	/// Играем подходящий звук из набора
	/// </summary>
	private void PlayActionSound()
	{
		if (actionMonsterAS.clip != null && this.canIdleSound) {
			actionMonsterAS.Play ();
		}
	}
	
	private void _testActionAfter()
	{
		transform.localScale = new Vector3(
			_oldScale*1f,
			_oldScale*1f,
			_oldScale*1f);
	}
	
	/// <summary>
	/// Ищем рядом летящий шип или бомбу, чтобы испугаться
	/// </summary>
	private void _CheckBomb()
	{
		if(_isDying || _isScare) return;
		
		Collider2D[] __objectsAroundMonster = Physics2D.OverlapCircleAll(transform.position, radiusBombTrigger);
		
		foreach(Collider2D __col in __objectsAroundMonster)
		{
			// A spike only counts while moving faster than 0.2.
			bool isSharp = (__col.tag == "Sharp" && 
			                __col.GetComponent<Rigidbody2D>() &&
			                __col.GetComponent<Rigidbody2D>().velocity.magnitude > 0.2f);
			
			// Assumes every CannonBall has both a CannonBallController and a Rigidbody2D; a ball
			// counts while lit or moving.
			bool isBomb = (__col.tag == "CannonBall" &&
			               (__col.GetComponent<CannonBallController>().IsIgnited() ||
			               __col.GetComponent<Rigidbody2D>().velocity.magnitude > 0.2f));
			
			if(isSharp || isBomb)
			{
				Scare ();
				break;
			}
		}
	}
	
	public void Scare()
	{
		if(_isDying || _isScare) return;
		
		_isScare = true;
		
		// _isScare stays set until the scare animation calls back _EndScare.
		_animation.PlayAnimation("scare", _EndScare, true);
		
		// звучание визга
		if(this.canScream)
		{
			actionMonsterAS.clip = scareSound;
			actionMonsterAS.Play ();
		}
	}
	
	private void _EndScare()
	{
		_isScare = false;
	}

	/// <summary>
	/// Смерть в механизме, без обычных ежиков
	/// </summary>
	public void MonstrInMechanism()
	{
		// благодаря этому нам стоит только один раз обработать это, и все
		if(_isDying) return;
		_isDying = true;
		_isScare = false;

		// оповещаем о смерти монстра
		NotificationCenter.getI.postNotification("MONSTER_DEAD_NOTIFY", gameObject);
		
		// к ебени матери все вращения
		iTween.StopByName (this.GetMainChild().gameObject, "monsterRotation");
		isRotating = false;
		
		// пытаемся отрубить мигания
		CancelInvoke("_PlayIdle");
		
		// удалить все жоинты
		DestroyJointsReferences();
		
		// гравитация нахер
		Destroy(_rigidBody);
		
		// без коллайдера
		_collider.enabled = false;
		
		// отыгрываем пфард и его смерть
		DestroyMovieClip();
	}
	
	public override void Explode(GameObject __explosion = null)
	{
		if(_isDying) return;
		_isDying = true;
		_isScare = false;
		
		// пытаемся отрубить мигания
		CancelInvoke("_PlayIdle");	
		
		// к ебени матери все вращения
		iTween.StopByName (this.GetMainChild().gameObject, "monsterRotation");
		isRotating = false;
		
		// удалить все жоинты
		DestroyJointsReferences();
		
		// гравитация нахер
		Destroy(_rigidBody);
		
		// без коллайдера
		_collider.enabled = false;

		// A short random delay staggers the deaths of several monsters killed in the same frame.
		Invoke("_DeathAfterRandomDelay", Random.Range(0.05f, 0.1f));
	}
	
	/// <summary>
	/// Убийство шипом
	/// </summary>
	public void KillWithSharp()
	{
		if(_isDying) return;
		_isDying = true;
		_isScare = false;
		
		CancelInvoke("_PlayIdle");
		iTween.StopByName (this.GetMainChild().gameObject, "monsterRotation");
		isRotating = false;

		// Zero runs the kill at once, since Invoke would otherwise wait until the next frame.
		if (this.delayBeforeSharpKill != 0) {
			Invoke ("_KillWithSharpAfterDelay", delayBeforeSharpKill);
		} else {
			_KillWithSharpAfterDelay();
		}
	}
	/// <summary>
	/// Дермос ослаблен, теперь убиваем его окончательно
	/// </summary>
	private void _KillWithSharpAfterDelay()
	{
		// As a trigger, the spike can pass on through the body during the blood delay.
		_collider.isTrigger = true;
		
		// смерть после задержки для крови
		Invoke("_DedMonsterDead", this.delayBeforeBlood);
	}
	
	private void _DedMonsterDead()
	{
		DestroyJointsReferences();
		
		Destroy(_rigidBody);
		
		_DeathAfterRandomDelay();
		
		// проверим окружающие объекты на шипы
		Collider2D[] __objectsAroundMonster = Physics2D.OverlapCircleAll(transform.position, (_collider as CircleCollider2D).radius * transform.localScale.x * 1.1f);
		
		foreach(Collider2D __col in __objectsAroundMonster)
		{
			if(__col.tag == "Sharp")
			{
				if(__col.GetComponent<DamagingObject>())
				{
					__col.GetComponent<DamagingObject>().Explode(this.gameObject);
				}
			}
		}
	}
	
	private void _DeathAfterRandomDelay()
	{
		_animation.PlayAnimation("death", _DestroyMonsterAfterPause, false);
		_SplashBlood();

		if(deathSounds2.Length > 0 && this.canDeathSound)
		{
			actionMonsterAS.clip = deathSounds2[Random.Range(0, deathSounds2.Length)];
			actionMonsterAS.Play();
		}
		
		// оповещаем о смерти монстра
		NotificationCenter.getI.postNotification("MONSTER_DEAD_NOTIFY", gameObject);
	}
	
	/// <summary>
	/// Уничтожаем монстра через паузу
	/// </summary>
	private void _DestroyMonsterAfterPause()
	{
		// The body is kept five seconds after the death animation ends, so the blood and pieces
		// stay on screen.
		Invoke("DestroyMovieClip", 5f);
	}
	
	/// <summary>
	/// При потере жизни монстр только пугается
	/// </summary>
	public override void DecreaseLiveMovieClip()
	{
		Scare();
	}
	
	public override void NoLives()
	{
		Explode();
	}
	//////////////////////
	#region Взрыв кровью
	/// <summary>
	/// Одеть монстра в кровь и спаржи
	/// </summary>
	/// <param name="__clip">не используется</param>
	private void _SplashBlood(GameObject __clip = null)
	{
		bloodController.gameObject.transform.position = this.transform.position;
		bloodController.gameObject.SetActive(true);
		bloodController.Splash();
		
		// сбрасываем вращения у монстра для эффективного расчета вылетающих кусков
		this.GetMainChild().transform.rotation = Quaternion.identity;
		
		StartCoroutine(_SpreadPieces());
	}
	
	private IEnumerator _SpreadPieces()
	{
		// One piece per frame; the position is taken each frame, so later pieces follow the
		// monster as it moves.
		foreach(PieceController __pieceController in piecesControllers)
		{
			__pieceController.transform.eulerAngles = new Vector3(0f, 0f, (float)Random.Range (0, 360));
			__pieceController.transform.position = transform.position + __pieceController.prebakedDeltaPosition;
			
			__pieceController.gameObject.SetActive(true);
			__pieceController.LivePiece();
			
			__pieceController.rb.AddForce(__pieceController.preBakedVectorOfForce, ForceMode2D.Impulse);
			// случайное вращение куска
			__pieceController.rb.AddTorque(__pieceController.prebakedTorque, ForceMode2D.Impulse);
			
			yield return new WaitForEndOfFrame();
		}
	}
	#endregion
	
	/// <summary>
	/// Если монстр упал за пределы уровня — уничтожаем его
	/// </summary>
	private void Update()
	{
		// A dying monster has its own death notice, so only a live one is counted dead here, once.
		if(!_isDying && transform.position.y < yForDie)
		{
			_isDying = true;
			// оповещаем о смерти монстра
			NotificationCenter.getI.postNotification("MONSTER_DEAD_NOTIFY", gameObject);
			
			DestroyMovieClip();
		}
	}
}
