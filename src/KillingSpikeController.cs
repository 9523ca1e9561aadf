/*
 * Passes each collider entering this trigger to the damaging component found on objectToMessage,
 * so this collider can kill on that object's behalf.
 */
using UnityEngine;

public class KillingSpikeController : MonoBehaviour
{
    public GameObject objectToMessage;

    private DamagingAndKillingWithTriggerObject _damagingObjectWithTrigger;
    private DamagingAndKillingObject _damagingObjectWithoutTrigger;

    void Start()
    {
        // Both component types are looked up; if objectToMessage has both, each gets Killing for
        // the same collider.
        if (objectToMessage.GetComponent<DamagingAndKillingWithTriggerObject>())
        {
            _damagingObjectWithTrigger = objectToMessage.GetComponent<DamagingAndKillingWithTriggerObject>();
        }
        if (objectToMessage.GetComponent<DamagingAndKillingObject>())
        {
            _damagingObjectWithoutTrigger = objectToMessage.GetComponent<DamagingAndKillingObject>();
        }
    }

    void OnTriggerEnter2D(Collider2D __colliderObj)
    {
        if(_damagingObjectWithTrigger)
        {
            _damagingObjectWithTrigger.Killing(__colliderObj);
        }
        if (_damagingObjectWithoutTrigger)
        {
            _damagingObjectWithoutTrigger.Killing(__colliderObj);
        }
    }
}
