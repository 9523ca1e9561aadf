/*
 * Plays a saw sound when one chosen collider enters this trigger. The volume scales with that
 * body's speed, capped at maxSpeed.
 */
using UnityEngine;

public class SawSoundTrigger : MonoBehaviour {
	public float maxSpeed;
	public Collider2D whoNeedToListen;
	private Rigidbody2D whoNeedToListenRigidBody;
	[Header("Msc", order = 1)]
	public SpriteRenderer spriteRenderer;
	public AudioSource sawSoundTriggerAS;
	float maxVolume;
	public bool skipFirstEnter = true;
	
	void Start () {
		spriteRenderer.enabled = false;
		whoNeedToListenRigidBody = whoNeedToListen.GetComponent<Rigidbody2D>();
		// The AudioSource's inspector volume is the full-speed volume.
		maxVolume = sawSoundTriggerAS.volume;
	}
	
	void OnTriggerEnter2D( Collider2D pCollider ) {
		if(!LevelController.levelController) {
			return;
		}
		if(whoNeedToListen != pCollider || LevelController.levelController.isSunriseStarted) {
			return;
		}
		// Ignores the first qualifying entry once.
		if(skipFirstEnter) {
			skipFirstEnter = false;
			return;
		}
		// A sound already playing is not restarted.
		if(!sawSoundTriggerAS.isPlaying) {
			float __magnitude = whoNeedToListenRigidBody.velocity.magnitude;
			if(__magnitude > maxSpeed) {
				__magnitude = maxSpeed;
			}
			// Linear scale: with maxSpeed 10, a speed of 5 and maxVolume 0.8, the volume is 5 *
			// 0.8 / 10 = 0.4.
			sawSoundTriggerAS.volume = __magnitude * maxVolume / maxSpeed;
			sawSoundTriggerAS.Play();
		}
	}
}
