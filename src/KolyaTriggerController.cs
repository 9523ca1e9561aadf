/*
 * Passes each collider entering this trigger to forMessage's KolyaController.Kill.
 */
using UnityEngine;


public class KolyaTriggerController : MonoBehaviour
{
    public GameObject forMessage;

    void OnTriggerEnter2D(Collider2D __colliderObj)
    {
        forMessage.GetComponent<KolyaController>().Kill(__colliderObj);
    }
}
