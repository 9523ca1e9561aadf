/*
 * Forwards any 2D trigger entry by an object with a MonstrController to the assigned
 * mechanismController; other colliders are ignored.
 */
using UnityEngine;

public class MechanismTrigger : MonoBehaviour {
    public MechanismController mechanismController;

	void OnTriggerEnter2D (Collider2D __colliderObj)
    {
        MonstrController __monstr = __colliderObj.GetComponent<MonstrController>();

        if (__monstr)
        {
            mechanismController.MonstrInMeahcnism(__monstr);
        }
	}
}
