/*
 * Destroys its whole GameObject at start when the game manager flags a low-end device.
 */
using UnityEngine;

public class LowDevicesDisabler : MonoBehaviour 
{
	void Start()
	{
		if(GameManager.Instance.isLowDevice)
		{
			Destroy(gameObject);
		}
	}
}
