/*
 * Reacts to 2D trigger entries by the collider's tag: monsters and monster boxes are killed
 * through KillWithSharp, cannon balls and glass are made to explode with this object passed in,
 * and any other tag is ignored.
 */
using UnityEngine;

public class PressKillTrigger : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D __colliderObj)
    {
        if(__colliderObj.tag == "Monster")
        {
            MonstrController monstrController = __colliderObj.GetComponent<MonstrController>();
            monstrController.delayBeforeSharpKill = 0;
            monstrController.KillWithSharp();
        }
        else if(__colliderObj.tag == "MonstersBox")
        {
            // Boxes get no delay change, unlike monsters above.
            MonsterBoxController boxController = __colliderObj.GetComponent<MonsterBoxController>();
            boxController.KillWithSharp();
        }
        else if(__colliderObj.tag == "CannonBall")
        {
            CannonBallController ballController = __colliderObj.GetComponent<CannonBallController>();
            ballController.Explode(gameObject);
        }
        else if(__colliderObj.tag == "Glass")
        {
            DestroyingDynamicObjectController dynamicObjController = __colliderObj.GetComponent<DestroyingDynamicObjectController>();
            dynamicObjController.Explode(gameObject);
        }
    }
}
