/*
 * Hides its own renderer at start; when a collider with a MonstrController enters the trigger, it
 * logs this and calls Scare.
 */
using UnityEngine;

public class ScreamTriggerController : MonoBehaviour
{
    void Start()
    {
        GetComponent<Renderer>().enabled = false;
    }
    void OnTriggerEnter2D(Collider2D __collider)
    {
        MonstrController __monstrController = __collider.GetComponent<MonstrController>();
        if (__monstrController)
        {
            Debug.Log("Monstr entered in trigger");
            __monstrController.Scare();
        }
    }
}
