/*
 * Moves a cloud rightward at constant speed to maxX, then places it back at minX and repeats with
 * a new random speed; y and z never change.
 */
using UnityEngine;

public class MainMenuCloudController : MonoBehaviour 
{
	public float minX = -15;
	public float maxX = 15;

	private float _speed = 5;
	
	private float _minSpeed = 0.3f;
	private float _maxSpeed = 1.2f;
	
	void Start()
	{
		// The speed is picked between 0.3 and 1.2 and halved when passed to iTween.
		_speed = Random.Range(_minSpeed,_maxSpeed);
		
		_StartPath();
	}
	
	void _StartPath()
	{
		iTween.MoveTo(gameObject, iTween.Hash("name","cloudMovingTween","easetype", iTween.EaseType.linear, "islocal", false, "position", new Vector3(maxX, transform.position.y, transform.position.z), "speed", _speed * 0.5f,"oncompletetarget",this.gameObject, "oncomplete","_EndPath"));
	}
	
	void _EndPath()
	{
		// Jumps back to the left edge before the next pass starts.
		transform.position = new Vector3(minX, transform.position.y, transform.position.z);
		
		_speed = Random.Range(_minSpeed,_maxSpeed);
		
		_StartPath();
	}
}
