/*
 * Gives each indicator a random speed between 6.1 and 6.6 on Awake, replacing any inspector value.
 */
using UnityEngine;

public class loadingIndicatorRotating : MonoBehaviour 
{
	public float speed;
	
	void Awake()
	{
		speed = Random.Range(6.1f,6.6f);
	}
}
