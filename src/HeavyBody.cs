/*
 * Animated static clip that, while instantBreak is set, at once breaks any object tagged Glass
 * that enters its trigger.
 */
using UnityEngine;

[RequireComponent(typeof(StaticMovieClip))]
public class HeavyBody : StaticMovieClip
{
    public bool instantBreak = true;

    private void Start()
    {
        InitStaticMovieClip(true);
    }

    public void OnTriggerEnter2D(Collider2D pCollider)
    {
        if (instantBreak == false)
            return;

        if (pCollider.tag == "Glass")
        {
            pCollider.GetComponent<DestroyingDynamicObjectController>().InstantBreaking(this.gameObject);
        }
    }
}
