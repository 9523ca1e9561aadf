/*
 * Groups its child pads and plays one shared sound for their hits, at most once per pause, using
 * the first pad's audio source.
 */
using UnityEngine;

public class BatutPool : MonoBehaviour {
	AudioSource batutAS;
	BatutController[] _batuts;
	public float pausebetweenSounds = 0.1f;
	bool canSound = true;

	void Start () {
		_batuts = new BatutController[transform.childCount];
		for (int i = 0; i < _batuts.Length; i++) {
			_batuts[i] = transform.GetChild(i).GetComponent<BatutController>();
			_batuts[i].isPartOfPool = true;
			_batuts[i].batutPoolController = this;
			if (batutAS == null) {
				batutAS = _batuts[i].batutSound;
			}
		}
	}
	
	/// <summary>
	/// Hits that come within the pause play no sound.
	/// </summary>
	public void BatutJump() {
		if (canSound) {
			batutAS.Play();
			Invoke("CanSound", pausebetweenSounds);
			canSound = false;
		}
	}

	void CanSound() {
		canSound = true;
	}
}
