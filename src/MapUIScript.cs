using UnityEngine;

[AddComponentMenu("Scripts/SoftAlphaUIMask/UI/Demo/MapUIScript")]
public class MapUIScript : MonoBehaviour {
	public RectTransform maskPointer;
	public GameObject Map;

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
		// The mask follows the mouse in screen pixels every frame.
		maskPointer.position = Input.mousePosition;
		// The map toggles when M is released, not when it is pressed.
		if(Input.GetKeyUp(KeyCode.M)) {
			Map.SetActive(!Map.gameObject.activeInHierarchy);
		}
	}
}
