/*
 * Aims a cannon and fires bombs with a velocity proportional to the offset from the barrel to a
 * target point. A player cannon is driven from LateUpdate: while the finger or mouse is held, the
 * barrel turns in 4-degree steps toward the point, and on release ShootToPoint snaps it and starts
 * the shot. An eliminator cannon instead fires at its aim object on a timer or when a button sends
 * ButtonPressedMessage. ShootCannon plays the recoil animations and hands ShootCannonBall to the
 * base animation. That method launches the ball and starts a pause of delayBetweenShoot during
 * which player input is ignored.
 */
using UnityEngine;
using System.Collections;

public class CannonController : MonoBehaviour {
	public bool eliminatorCannon;
	public bool canControl;
	public bool noBombs;
	
	public GameObject cannonBallPrefab;
	public GameObject boss_cannonBallPrefab;
	public float power = 25f;
	public float cannonBallMass = 1f;
	public float radiusExplosion = 1.5f;
	public float pushPower = 200f;
	public float koeffForAnimation = 1f;
	public float shotFrequency;
	public Transform aimObject;
	public float frictionBomb;
	public float bouncinessBomb;
	public bool explosionByContact;
	
	/// <summary>
	/// Length of the input lock that starts when a ball leaves the barrel.
	/// </summary>
	public float delayBetweenShoot = 0.5f;
	
	/// <summary>
	/// A shot is dropped only when both velocity components fall below these values; see
	/// ShootToPoint.
	/// </summary>
	public Vector2 minSpeedForShoot = new Vector2 (2f, 3f);
	
	public AudioSource emptyCannonAS;
	public AudioClip[] shootingSounds;
	
	private Transform _baza;
	private Transform _dulo;
	
	private MovieClipBase _bazaMovieClip;
	private MovieClipBase _duloMovieClip;
	
	private Transform _cannonBallPoint;
	private float _duloRotation;
	
	private bool _isPauseBeforeShoot;
	
	/// <summary>
	/// Balls waiting to be reused; ShootCannonBall takes from the front before building a new one.
	/// </summary>
	private ArrayList bombArray;
	
	private bool _levelPassed;
	
	private Vector3 _aimPosition;
	/// <summary>
	/// The raw target of the last ShootToPoint, before clamping; the last-touch marker is placed
	/// here.
	/// </summary>
	public Vector3 _fingerPosition;
	
	private Vector3 _gravity;
	private Vector3 _oldFingerPosition;

	private LayerMask _ignoreLayer;

	private Vector3 _bottomLeftScreenPoint;
	private Vector3 _topRightScreenPoint;

	private AudioSource _audioSource;

	// Use this for initialization
	private void Start () {
		bombArray = new ArrayList();

		_audioSource = GetComponent<AudioSource> ();
		
		_gravity = new Vector3(Physics2D.gravity.x, Physics2D.gravity.y, 0);
		// Expects children named cannonBaza and dulo, with dulo holding cannonDulo and
		// cannonBallPoint; a missing child stops Start with a null reference.
		_baza = transform.Find("cannonBaza");
		_bazaMovieClip = _baza.GetComponent<MovieClipBase>();
		_bazaMovieClip.InitMovieClipBase(0, false);
		
		_dulo = transform.Find("dulo");
		_duloMovieClip = _dulo.Find("cannonDulo").GetComponent<MovieClipBase>();
		_duloMovieClip.InitMovieClipBase(0, false);
		
		_cannonBallPoint = transform.Find("dulo").transform.Find("cannonBallPoint");

		_ignoreLayer = (1 << LayerMask.NameToLayer ("PieceLayer") | 1 << LayerMask.NameToLayer ("Bomb") | 1 << LayerMask.NameToLayer ("Fire"));
		
		_ignoreLayer = ~_ignoreLayer;

		_bottomLeftScreenPoint = Camera.main.ScreenToWorldPoint (Vector3.zero);
		_topRightScreenPoint = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0));

		// The aim marker serves only as a target position and is never drawn.
		aimObject.GetComponent<SpriteRenderer> ().enabled = false;

		// An eliminator cannon points at its aim object at once and, with a positive
		// shotFrequency, fires every shotFrequency seconds starting after one interval.
		if (eliminatorCannon) {
			_RotateDulo(aimObject.position);

			if (shotFrequency > 0) {
				InvokeRepeating ("_ShootEliminatorCannon", shotFrequency, shotFrequency);
			}
		}
	}
	
	/// <summary>
	/// Received from buttons through SendMessage, such as ButtonLevelController presses, and fires
	/// at the aim object just as the timer does.
	/// </summary>
	public void ButtonPressedMessage() {
		_ShootEliminatorCannon ();
	}
	
	private void _ShootEliminatorCannon() {
		if (!LevelController.levelController) {
			return;
		}		
		// No eliminator shots once the level's sunrise has started.
		if (LevelController.levelController.isSunriseStarted) {
			return;
		}
		
		ShootToPoint(aimObject.position);
	}
	
	public void LevelPassed() {
		_levelPassed = true;
	}
	
	private void _FirstTouch(Vector3 __pos) {
		_oldFingerPosition = Camera.main.ScreenToWorldPoint(__pos);
	}
	
	public void ShootToPoint(Vector3 __pos)	{
		if (!LevelController.levelController) {
			return;
		}
		
		_fingerPosition = __pos;
		_aimPosition = __pos;

		// Player aims are clamped so the target is never left of or below the barrel pivot; e.g. a
		// tap at (-3, -1) with the pivot at (0, 0) becomes (0, 0).
		if (!eliminatorCannon) {
			_aimPosition = new Vector3 (Mathf.Clamp (_aimPosition.x, _dulo.position.x, float.PositiveInfinity), Mathf.Clamp (_aimPosition.y, _dulo.position.y, float.PositiveInfinity), 0);
		}
		Vector2 pofForce = GetForceFrom(_cannonBallPoint.position, _aimPosition);
		// With power 25 the factor is 5, so an offset of (1, 0.5) from the ball point gives (5,
		// 2.5) and fires because x reaches 2, while an offset of (0.3, 0.5) gives (1.5, 2.5) and
		// is dropped.
		if (pofForce.x < minSpeedForShoot.x && pofForce.y < minSpeedForShoot.y) {
			return;
		}
		
		// A cannon listed in both arrays ends with propertyCP false, as the false check runs last.
		if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.actionObjectCPTrue)) {
			LevelController.levelController.propertyCP = true;	
		}
		
		if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.actionObjectCPFalse)) {
			LevelController.levelController.propertyCP = false;	
		}
		
		// The barrel snaps to the target before ShootCannon reads _duloRotation to pick the base
		// animation.
		_RotateDulo(_aimPosition);
		ShootCannon();
	}
	
	private void RotateWhenTapped(Vector3 pPos) {
		// Same clamp and threshold as ShootToPoint, so the barrel only turns toward points that
		// could be fired at.
		pPos = new Vector3 (Mathf.Clamp (pPos.x, _dulo.position.x, float.PositiveInfinity), Mathf.Clamp (pPos.y, _dulo.position.y, float.PositiveInfinity), 0);
		Vector2 pofForce = GetForceFrom(_cannonBallPoint.position, pPos);
		if (pofForce.x < minSpeedForShoot.x && pofForce.y < minSpeedForShoot.y) {
			return;
		}
		// Turns by at most one 4-degree step per call instead of snapping.
		_RotateDulo(pPos, false);
	}
	
	public void StopAnimationOfCannon() {
		_duloMovieClip._animation.StopAnimation ();
		_bazaMovieClip._animation.StopAnimation ();
	}

	private void UpdateControl () {
		if (!LevelController.levelController) {
			return;
		}
		if (GameManager.Instance.gameState == GameState.AD_SHOWING) {
			return;
		}

		// Player input needs a controllable non-eliminator cannon with bombs, outside the shot
		// pause, before the level is passed and outside tutorial levels.
		if (!eliminatorCannon && canControl && !_isPauseBeforeShoot && !noBombs  && !_levelPassed && LevelController.levelController != null && !LevelController.levelController.tutorialLevel) {
			// Only the first touch is read on iOS and Android, and the left mouse button on other
			// platforms.
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android) {
				if (Input.touches.Length > 0) {
					if (Input.touches [0].phase == TouchPhase.Began || Input.touches [0].phase == TouchPhase.Moved || Input.touches [0].phase == TouchPhase.Stationary) {
						
						Vector3 pos = Camera.main.ScreenToWorldPoint (Input.touches [0].position);
					
						RotateWhenTapped (pos);
					}
				}
				
				// The frame where a touch ends fires but does not rotate, since the check above
				// excludes Ended.
				if (Input.touches.Length > 0 && Input.touches [0].phase == TouchPhase.Ended) {
					Vector3 pos = Camera.main.ScreenToWorldPoint (Input.touches [0].position);
					
					ShootToPoint (pos);
				}
			} else { //addition for PC
				if (Input.GetMouseButton(0)) {
					Vector3 pPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					pPos = new Vector3 (Mathf.Clamp (pPos.x, _dulo.position.x, float.PositiveInfinity), Mathf.Clamp (pPos.y, _dulo.position.y, float.PositiveInfinity), 0);
					RotateWhenTapped(pPos);
				}
				
				if (Input.GetMouseButtonUp(0)) {
					Vector3 pPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					ShootToPoint(pPos);
				}
			}
		}

		// With noBombs a release still aims the barrel, but only the empty sound and a no-bomb
		// animation play and no ball is made.
		if (noBombs && !_levelPassed && !eliminatorCannon  && canControl && LevelController.levelController != null && !LevelController.levelController.tutorialLevel) {
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android) {
				if (Input.touches.Length > 0 && Input.touches [0].phase == TouchPhase.Ended) {
					GameManager.Instance.PlaySound (emptyCannonAS);
					
					Vector3 pos = Camera.main.ScreenToWorldPoint (Input.touches [0].position);
					_aimPosition = pos;
					_aimPosition = new Vector3 (Mathf.Clamp (_aimPosition.x, _dulo.position.x, float.PositiveInfinity), Mathf.Clamp (_aimPosition.y, _dulo.position.y, float.PositiveInfinity), 0);
					_RotateDulo (_aimPosition);
					string noBombScenario = "deformatNoBombs";
					// Below 30 degrees the base plays noBombs, otherwise deformatNoBombs, matching
					// the otkat or deformat choice in ShootCannon.
					if (_duloRotation < 30f) {
						noBombScenario = "noBombs";	
					}
					_bazaMovieClip.GetAnimationOfMovieClip ().PlayAnimation (noBombScenario, null, true, false, 1, _bazaMovieClip.delayBetweenFrames, 0);
					_duloMovieClip.GetAnimationOfMovieClip ().PlayAnimation ("noBombs", null, true, false, 1, _duloMovieClip.delayBetweenFrames, 0);
				}
			} else { //addition for PC
				if (Input.GetMouseButtonUp(0)) {
					GameManager.Instance.PlaySound (emptyCannonAS);
					
					Vector3 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					_aimPosition = pos;
					_aimPosition = new Vector3 (Mathf.Clamp (_aimPosition.x, _dulo.position.x, float.PositiveInfinity), Mathf.Clamp (_aimPosition.y, _dulo.position.y, float.PositiveInfinity), 0);
					_RotateDulo (_aimPosition);
					string noBombScenario = "deformatNoBombs";
					if (_duloRotation < 30f) {
						noBombScenario = "noBombs";	
					}
					_bazaMovieClip.GetAnimationOfMovieClip ().PlayAnimation (noBombScenario, null, true, false, 1, _bazaMovieClip.delayBetweenFrames, 0);
					_duloMovieClip.GetAnimationOfMovieClip ().PlayAnimation ("noBombs", null, true, false, 1, _duloMovieClip.delayBetweenFrames, 0);
				}
			}
		}
	}
	
	private bool _CheckPosition(Vector3 __pos) {
		bool returnBool = true;
		
		if (__pos.x < 0.1f && __pos.y > 0.9f) {
			returnBool = false;
		}
		
		if (__pos.x < 0.1f && __pos.y < 0.1f) {
			returnBool = false;
		}
		
		return returnBool;
	}
	
	private void ShootCannon() {
		if (!LevelController.levelController) {
			return;
		}
		string baza_scenario = "deformat";
		// Barrel angles under 30 degrees use the otkat base animation and steeper ones use
		// deformat.
		if (_duloRotation < 30f) {
			baza_scenario = "otkat";	
		}
		// ShootCannonBall is passed to the base animation, so the ball is launched from that
		// animation rather than here.
		_bazaMovieClip.GetAnimationOfMovieClip().PlayAnimation(baza_scenario, null, true, false, 1, _bazaMovieClip.delayBetweenFrames, 3, ShootCannonBall);
		_duloMovieClip.GetAnimationOfMovieClip().PlayAnimation("onlyOneAnimation", null, true, false, 1, _duloMovieClip.delayBetweenFrames, 0);
		_audioSource.clip = shootingSounds[Random.Range(0,shootingSounds.Length)]; 
		GameManager.Instance.PlaySound (_audioSource);
	}
	
	private void ShootCannonBall() {
		if (!LevelController.levelController) {
			return;
		}
		
		CannonBallController cannonBallObj = null;
		// A queued ball is reused first; otherwise boss levels get the boss prefab and others the
		// regular one.
		if (bombArray.Count > 0) {
			cannonBallObj = (CannonBallController)bombArray[0];
			bombArray.RemoveAt(0);
		} else if (LevelController.levelController.bossLevel) {
			cannonBallObj = createBomb(boss_cannonBallPrefab);
		} else {
			cannonBallObj = createBomb(cannonBallPrefab);	
		}
		
		Vector3 aimPos = _aimPosition;
		// An eliminator reads its aim object again at launch, so the ball heads to where the
		// marker is then.
		if (eliminatorCannon) {
			aimPos = aimObject.position;	
		}
		
		cannonBallObj.gameObject.SetActive(true);
		cannonBallObj.transform.position = _cannonBallPoint.position;
		cannonBallObj.MakeBombLive();
		
		// The ball is thrown by setting its velocity directly, so its mass does not change the
		// launch speed.
		cannonBallObj.GetBombRigidBody ().velocity = GetForceFrom (_cannonBallPoint.position, aimPos);

		if (!eliminatorCannon) {
			// Only player shots post SHOOT_CANNON_NOTIFY and, outside tutorials, move the
			// last-touch marker, which is created here on first use.
			NotificationCenter.getI.postNotification("SHOOT_CANNON_NOTIFY", gameObject);

			if (!LevelController.levelController.tutorialLevel) {		
				if (LevelController.levelController.lastTouchController == null) {
					LevelController.levelController.lastTouchController = Instantiate(LevelController.levelController.lastTouchPrefab).GetComponent<LastTouchController>();
					LevelController.levelController.lastTouchController.Init();
				}
				LevelController.levelController.lastTouchController.ChangePosition(_fingerPosition);
			}
		}
		
		_isPauseBeforeShoot = true;
		Invoke ("_EndPauseBeforeShoot", delayBetweenShoot);
	}
	
	private CannonBallController createBomb(GameObject prefabB) {
		GameObject cannonBallObj = Instantiate(prefabB);
		CannonBallController cannonBallController = cannonBallObj.GetComponent<CannonBallController>();
		cannonBallController.radiusExplosion = radiusExplosion;
		cannonBallController.pushPower = pushPower;
		cannonBallController.koeffForAnimation = koeffForAnimation;
		cannonBallController.friction = frictionBomb;
		cannonBallController.bounciness = bouncinessBomb;
		// Balls from a cannon must be awake at launch, and InitBomb runs here so the ball's own
		// Start skips its setup.
		cannonBallController.sleepWhenStart = false;
		cannonBallController.cannonBallMass = cannonBallMass;
		cannonBallController.InitBomb();
		cannonBallController.GetBombRigidBody().useAutoMass = false;
		// Ignition is allowed at once instead of after the ball's one-second delay.
		cannonBallController.CanBeIgnited();
		cannonBallController.explosionByContact = explosionByContact;
		cannonBallObj.GetComponent<DropSoundController>().preventArrangeSound = false;
		return cannonBallController;
	}
	
	private void _EndPauseBeforeShoot() {
		_isPauseBeforeShoot = false;
	}
	
	private Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
	{
		// Velocity is the offset times power times 0.2; with power 25 an offset of (2, 1) gives
		// (10, 5).
		return (toPos - fromPos) * power * 0.2f;
	}
	
	private void _RotateDulo(Vector3 pPos, bool pInstant = true) {
		Vector3 vector = pPos - _dulo.position;
		vector.Normalize();
		
		// The x part is flipped by the sign of the cannon's x scale, so a mirrored cannon aiming
		// up-left at (-1, 1) gets 45 degrees, as an unmirrored one aiming up-right does.
		_duloRotation = Mathf.Atan2(vector.y, vector.x * Mathf.Sign(transform.localScale.x)) * Mathf.Rad2Deg;
		if (pInstant) {
			_dulo.localRotation = Quaternion.Euler(0f, 0f, _duloRotation);
		} else {
			float currentAngle = _dulo.localRotation.eulerAngles.z;
			// The gradual path moves 4 degrees toward the target and clamps so it cannot pass it:
			// from 28 toward 30, 32 is clamped back to 30.
			float stepAngle = Mathf.Sign(_duloRotation - currentAngle) * 4f;
			float nextAngle = currentAngle + stepAngle;
			float minAngle = nextAngle;
			float maxAngle = _duloRotation;
			if (stepAngle > 0f) {
				maxAngle = _duloRotation;
				minAngle = nextAngle;	
			} else {
				maxAngle = nextAngle;
				minAngle = _duloRotation;	
			}
			nextAngle = Mathf.Clamp(nextAngle, minAngle, maxAngle);
			_dulo.localRotation = Quaternion.Euler(0f, 0f, nextAngle);
		}
	}
	
	/// <summary>
	/// Input is handled in LateUpdate, after every Update of the frame.
	/// </summary>
	private void LateUpdate () {
		UpdateControl ();
	}
}
