/*
 * Fakes rain by jumping the sprites under the first child between precomputed random positions.
 * InitRain must run first: it registers with LevelController, caches the parts, builds the frame
 * table and starts the update timer. DisappearRain fades all parts out and then destroys the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RainController : MonoBehaviour {
	SpriteRenderer _firstAnimationChild;
	Transform[] parts;
	List<Vector2[]> rainData = new List<Vector2[]>();
	int pointData;
	/// <summary>
	/// The table length and the wrap point of UpdateRain; 30 on low devices.
	/// </summary>
	int maxFrames = 100;

	public void InitRain() {
		// Without a LevelController nothing is set up, so UpdateRain never starts.
		if(!LevelController.levelController) {
			return;
		}
		LevelController.levelController.SetRainObject( gameObject );
		
		parts = new Transform[transform.GetChild(0).childCount];
		
		for(int i = 0; i< parts.Length; i++) {
			parts[i] = transform.GetChild(0).GetChild(i);
		}

		if(GameManager.Instance.isLowDevice) {
			maxFrames = 30;
		}

		for(int d = 0; d < maxFrames; d++) {
			Vector2[] newFrame = new Vector2[parts.Length];
			for(int f = 0; f < newFrame.Length; f++) {
				// Random position with x in [-8, 8] and y in [-6, 6]; it becomes a world position
				// with z set to 0.
				newFrame[f] = new Vector2( Random.Range( -8f, 8f ), Random.Range( -6f, 6f ) );
			}
			rainData.Add( newFrame );
		}

		// Ticks every 0.044 s (about 23 per second), so 100 frames loop in about 4.4 s and 30
		// frames in about 1.3 s.
		InvokeRepeating( "UpdateRain", 0.044f, 0.044f );
	}

	public void DisappearRain() {
		_firstAnimationChild = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
		StartCoroutine( _DownAlpha() );
	}

	IEnumerator _DownAlpha() {
		// Only the first part's alpha ends the loop. Starting from 1, it reaches zero after about
		// 20 frames at 0.05 each.
		while(_firstAnimationChild.color.a > 0) {
			int _childCount = transform.GetChild(0).childCount;
			for(int _i = 0; _i < _childCount; _i++) {
				SpriteRenderer __sr = transform.GetChild(0).GetChild(_i).GetComponent<SpriteRenderer>();
				Color __color = __sr.color;
				__color.a -= 0.05f;
				__sr.color = __color;
			}

			yield return new WaitForEndOfFrame();
		}

		Destroy( this.gameObject );
	}

	void UpdateRain() {
		for(int i = 0; i < parts.Length; i++) {
			// pointData selects the frame and i selects the part, so each part uses its own column
			// of the table.
			parts[i].position = rainData[pointData][i];
		}

		pointData++;
		if(pointData == maxFrames) {
			pointData = 0;
		}
	}
}
