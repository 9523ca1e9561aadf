/*
 * Drives a bomb that ignites on its first solid contact, plays a fuse animation with ExplodeBomb
 * as its callback, and on exploding blows a pre-built explosion object at its position and
 * destroys itself. Each bomb makes its own explosion object in InitBomb and keeps it inactive
 * until Explode moves and activates it. Bombs placed in a scene set themselves up in Start and may
 * ignite one second later. Bombs built by a cannon get InitBomb and CanBeIgnited called first, so
 * Start skips its setup.
 */
using UnityEngine;

public class CannonBallController : MovieClipBase
{
	public GameObject explosionPrefab;
	public bool sleepWhenStart = true;
	
	/// <summary>
	/// Shared by every bomb: each InitBomb passes the current value to InitMovieClipBase and then
	/// adds 50, so bombs get 0, 50, 100 and so on in creation order.
	/// </summary>
	public static int order = 0;
	public float cannonBallMass = 1f;
	public float radiusExplosion = 1.5f;
	public float pushPower = 200f;
	public float koeffForAnimation = 1f;
	public bool explosionByContact;
	public AudioSource bombAS;
	
	private bool _isIgnited;
	private bool _isInited;
	private bool _canBeIgnited;
	private ExplosionController _explosionController;
	
	// Use this for initialization
	private void Start()
	{
		if (!_isInited){
			InitBomb();
			MakeBombLive();

			if (sleepWhenStart) {
				_rigidBody.Sleep();
			}
			Invoke ("CanBeIgnited", 1f); 
		}
	}
	
	public void CanBeIgnited() {
		_canBeIgnited = true;
	}
	
	public bool IsIgnited()
	{
		return _isIgnited;	
	}
	
	public void InitBomb()
	{
		_isInited = true;
		InitMovieClipBase(order,true);
		order = order + 50;
		_rigidBody.mass = cannonBallMass;
		
		GameObject explosionObject = Instantiate(explosionPrefab);
		_explosionController = explosionObject.GetComponent<ExplosionController>();
		
		// The explosion object waits off to the side, inactive, until Explode moves it onto the
		// bomb.
		explosionObject.transform.position = new Vector3(50f, 50f, 0f);
		_explosionController.explosionRadius = radiusExplosion;
		_explosionController.pushPower = pushPower;
		
		_explosionController.InitExplosion();
		explosionObject.SetActive(false);
	}
	
	public void MakeBombLive()
	{
		// The check interval is drawn once per call, between 2 and 4 seconds, after a first wait
		// of 2 seconds.
		InvokeRepeating ("CheckBombRoutines", 2f, Random.Range(2f,4f));
	}
	
	private void CheckBombRoutines()
	{
		if (!_isIgnited) {
			// An unignited bomb that has fallen below y -10 is removed; an ignited one is left for
			// its fuse to finish.
			if (transform.position.y < -10f) {
				DestroyMovieClip();	
			}	
		}
	}
	
	public Rigidbody2D GetBombRigidBody()
	{
		return _rigidBody;	
	}
	
	// HACK: also check for boss killing cannon ball
	private void OnCollisionEnter2D(Collision2D __collision)
	{
		if (__collision.collider && __collision.transform.tag == "BossMonster") {
			_isIgnited = true;
			ExplodeBomb();
		} else if (__collision.collider && explosionByContact) {
			_isIgnited = true;
			ExplodeBomb();
		} else {
			// Ordinary contacts ignite only once, and not before CanBeIgnited has run; trigger
			// colliders never ignite.
			if (_isIgnited || !_canBeIgnited) {
				return;
			}
			
			if (__collision.collider && !__collision.collider.isTrigger)
			{
				Ignite ();
			}
		}
	}
	
	public override void NoLives()
	{
		Explode(null);
	}
	
	public void Ignite()
	{
		if (!LevelController.levelController) {
			return;
		}		
		if (LevelController.levelController && LevelController.levelController.IsLevelPassed()) {
			return;
		}

		_isIgnited = true;
		
		#region anim
	
		// The fuse frame delay is the base delay scaled by koeffForAnimation.
		_animation.PlayAnimation ("start", ExplodeBomb, false, false, 1, delayBetweenFrames * koeffForAnimation, 0);
		#endregion anim
		// Each fuse sound gets a random pitch between 0.4 and 2.4.
		bombAS.pitch = UnityEngine.Random.Range (0.4f, 2.4f);
		bombAS.Play ();
	}
	
	private void ExplodeBomb()
	{
		if (!LevelController.levelController) {
			return;
		}
		// As in Ignite, no blast once the level is passed: the fuse is set back and the bomb stays.
		if (LevelController.levelController && LevelController.levelController.IsLevelPassed()) {
			_animation.SetConcreteFrame ("first", 0);
			return;
		}

		Explode(null);
	}
	
	public override void Explode(GameObject __explosionObj)
	{
		// _isDying lets the blast happen once, whichever path (contact, fuse or NoLives) reaches
		// here first.
		if (_isDying) {
			return;	
		}
		
		_isDying = true;
		// The dying bomb is made kinematic and its collider disabled, so it stops colliding and is
		// no longer pushed by forces.
		_rigidBody.bodyType = RigidbodyType2D.Kinematic;
		_collider.enabled = false;
		
		_explosionController.transform.position = transform.position;
		_explosionController.gameObject.SetActive(true);
		_explosionController.Blow();
		DestroyMovieClip();
	}
}
