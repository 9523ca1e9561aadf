using UnityEngine;

public class KillingSpikeController : MonoBehaviour
{
    public GameObject objectToMessage;

    private DamagingAndKillingWithTriggerObject _damagingObjectObject;
    private DamagingAndKillingObject _damagingObjectWithoutTrigger;

    void Start()
    {
        // The target may carry either kind of damaging component, or both; each one present gets
        // the hit.
        if (objectToMessage.GetComponent<DamagingAndKillingWithTriggerObject>())
        {
            _damagingObjectObject = objectToMessage.GetComponent<DamagingAndKillingWithTriggerObject>();
        }
        if (objectToMessage.GetComponent<DamagingAndKillingObject>())
        {
            _damagingObjectWithoutTrigger = objectToMessage.GetComponent<DamagingAndKillingObject>();
        }
    }

    /// <summary>
    /// The spike only forwards the touching collider; the killing itself is left to the components
    /// found at Start.
    /// </summary>
    void OnTriggerEnter2D(Collider2D __colliderObj)
    {
        if(_damagingObjectObject)
        {
            _damagingObjectObject.Killing(__colliderObj);
        }
        if (_damagingObjectWithoutTrigger)
        {
            _damagingObjectWithoutTrigger.Killing(__colliderObj);
        }
    }
}
