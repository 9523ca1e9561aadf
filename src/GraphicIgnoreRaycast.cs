/*
 * Lets a UI element pass or block pointer raycasts by one inspector flag; when AcceptMouse is
 * false, clicks go through it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/SoftAlphaUIMask/UI/Demo/GraphicIgnoreRaycast")]
public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter {
	public bool AcceptMouse;
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
		return AcceptMouse;
	}
}
