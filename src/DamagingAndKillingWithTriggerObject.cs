/*
 * Hazard that, like DamagingAndKillingObject, sharp-kills monsters and breaks glass through
 * Killing, but can also detonate cannon balls and reacts to hard impacts. A collision faster than
 * minForceToShakeBackground shakes the background or sky, plays its sound and raises dust, using
 * the running LevelController. Animation setup and damage-frame setup are both optional.
 */
using UnityEngine;

public class DamagingAndKillingWithTriggerObject : DamagingObject {

	public bool isNotDamaging;

	public bool ignoreMonsterDeadDelay;

	public bool shakeScreenWhenDown;
	public bool shakeBackground;
	public bool shakeSky;

	public PressDustController[] dustArray;

	public AudioSource audioSourceO;


	// Для декораций, в меню нельзя рушить шарики.
	public bool canExplodeBombs = true;

	public bool movieClip = true;


	public float minForceToShakeBackground = 5.0f;

	// Use this for initialization
	void Start () {
		// With movieClip off, neither the animation nor the damage frames are set up.
		if (movieClip) 
			{
			InitMovieClipBase(0);

				if (!isNotDamaging)
				{
				InitDamagingObject();
				}
		}
	}

	void OnCollisionEnter2D (Collision2D pCollision) 
		{
			// Without a running level controller there is nothing to shake, so collisions are
			// ignored.
			if (!LevelController.levelController) {
				return;
			}

		
			// This compares relative speed, not force. With the default 5, an impact at 6 units/s
			// triggers the effects and one at 4 does not. Cannon ball hits never trigger them.
			if (minForceToShakeBackground < pCollision.relativeVelocity.magnitude && pCollision.collider.tag != "CannonBall") 
		{

			if(shakeBackground) {
				LevelController.levelController.ShakeBackground();
			}
			if(shakeSky) {
				LevelController.levelController.ShakeSky();
			}

			if(audioSourceO != null)
			GameManager.Instance.PlaySound(audioSourceO);

			// Null entries in dustArray are skipped, so the array may contain gaps.
			foreach (PressDustController dust in dustArray) {
				if(dust != null) {
					dust.Dust();
				}
			}
		}
	}

	public void Killing(Collider2D __collider)
	{
	if(__collider.tag == "Monster")
		{
		MonstrController monstrController =  __collider.GetComponent<MonstrController>();

		// Sets this monster's delayBeforeSharpKill to 0 before the kill; the value stays changed
		// on that monster.
		if(ignoreMonsterDeadDelay)
			{
			monstrController.delayBeforeSharpKill = 0.0f;
			}

		monstrController.KillWithSharp();
		return ;
		}

	if(__collider.tag == "MonstersBox")
		{
		__collider.GetComponent<MonsterBoxController>().KillWithSharp();
		return ;
		}


	// When canExplodeBombs is off, a cannon ball falls through to the glass check, which does not
	// match, so nothing happens.
	if (__collider.tag == "CannonBall" && canExplodeBombs) {
		__collider.GetComponent<CannonBallController>().Explode(gameObject);
		return ;
	}

	// Unlike DamagingAndKillingObject, there is no flag here to stop glass from breaking.
	if(__collider.tag == "Glass")
		{
		__collider.GetComponent<DestroyingDynamicObjectController>().InstantBreaking(gameObject);
		return ;
		}
	}



}
