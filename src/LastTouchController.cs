using UnityEngine;

public class LastTouchController : MonoBehaviour
{
	public void Init()
	{
		SetActive(false);
	}

	public void ChangePosition(Vector3 pPosition)
	{
		transform.position = new Vector3(pPosition.x, pPosition.y, transform.position.z);
		SetActive(true);
	}

	public void SetActive(bool pActive)
	{
		gameObject.SetActive(pActive);
	}
}
