/*
 * Acts as a pressure plate. Any collider other than its own moving part that enters the trigger
 * sinks that part's parent by distance, notifies the listed objects and may set the level's
 * propertyCP. Entries and exits keep a list of colliders on the plate, and _Check runs every 0.35
 * seconds to prune destroyed ones and raise the plate once the list is empty. A press locks
 * release for one second, so the plate rises at the first _Check after that second that finds
 * nothing on it.
 */
using UnityEngine;
using System.Collections;

public class ButtonLevelController : MonoBehaviour {
	public GameObject[] objectForButtonMessage;

	public GameObject movingpart;	
	public AudioSource audioSourceButton;
	
	private Vector3 _initMovingPartPosition;
	private Vector3 _endMovingPartPosition;
	
	private bool _isPressed;
	private bool _canbeUnpressed;

	public float distance = 0.2f;
	
	/// <summary>
	/// One entry is added per trigger entry and Remove drops only the first match, so the list
	/// counts overlaps rather than distinct colliders.
	/// </summary>
	private ArrayList _collidersOnTheButton = new ArrayList();
	
	// Use this for initialization
	private void Start () {
		_initMovingPartPosition = movingpart.transform.parent.localPosition;
		_endMovingPartPosition = movingpart.transform.parent.localPosition;
		// The pressed pose is the rest pose lowered by distance on local y; e.g. rest y 1.0 with
		// distance 0.2 gives 0.8.
		_endMovingPartPosition.y = _endMovingPartPosition.y - distance;
		
		InvokeRepeating ("_Check", 0.05f, 0.35f);
	}
	
	private void _PressButton() {
		// With no level controller the press is skipped and _isPressed stays false, so the next
		// entering collider tries again.
		if (!LevelController.levelController) {
			return;
		}
		
 		iTween.MoveTo(movingpart.transform.parent.gameObject, iTween.Hash("name", "buttonDownTween", "easetype", iTween.EaseType.easeOutExpo, "islocal", true, "position", _endMovingPartPosition, "time", 0.5f));
		
		_isPressed = true;
		
		_canbeUnpressed = false;
		Invoke ("_CanBeUnpress", 1f);
			
		foreach (GameObject obj in objectForButtonMessage) {
			obj.SendMessage("ButtonPressedMessage", SendMessageOptions.DontRequireReceiver);	
		}
		
		// Both checks run in order, so a button listed in both arrays leaves propertyCP false.
		if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.actionObjectCPTrue)) {
			LevelController.levelController.propertyCP = true;	
		}
		
		if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.actionObjectCPFalse)) {
			LevelController.levelController.propertyCP = false;	
		}



		GameManager.Instance.PlaySound (audioSourceButton);
	}
	
	private void _CanBeUnpress() {
		_canbeUnpressed = true;
	}
	
	private void _UnPressButton() {
 		iTween.MoveTo(movingpart.transform.parent.gameObject, iTween.Hash("name", "buttonUpTween", "easetype", iTween.EaseType.easeInExpo, "islocal", true, "position", _initMovingPartPosition, "time", 0.5f));
		
		_isPressed = false;
		_canbeUnpressed = false;
	}
	
	private void OnTriggerEnter2D(Collider2D __colliderObj) {
		if (__colliderObj.gameObject == movingpart) {
			return;
		}
		
		_collidersOnTheButton.Add(__colliderObj);
		
		if (!_isPressed) {
			_PressButton ();
		}
	}
	
	private void OnTriggerExit2D(Collider2D __colliderObj) {		
		if (__colliderObj.gameObject == movingpart) {
			return;
		}
		
		_collidersOnTheButton.Remove(__colliderObj);
	}
	
	private void _Check() {
		// Destroyed colliders compare equal to null without being null references, so each is
		// removed by that comparison.
		for (int i = _collidersOnTheButton.Count - 1; i >= 0; i--) {
			if ((Collider2D)_collidersOnTheButton[i] == null) {
				_collidersOnTheButton.RemoveAt(i);
			}
		}
		if (_collidersOnTheButton.Count == 0) {
			if (_isPressed && _canbeUnpressed) {
				_UnPressButton ();
			}
		}
	}
}
