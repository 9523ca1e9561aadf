/*
 * Marker that joins the two distinct non-trigger objects found at its position with a free hinge,
 * then destroys itself. An object without a Rigidbody2D gets a kinematic one, and its BaseActor's
 * noNeedRestoreKinematicOption is set. The joint is added to the first object and registered with
 * the second object's BaseActor.
 */
using UnityEngine;
using System.Collections.Generic;

public class HingeDynamicJoint : MonoBehaviour
{
    public bool sleepBodies = false;

    void Start()
    {
        // Queries every layer except SawTrigger: the bit for that layer is set, then inverted.
        LayerMask Mask = 1 << LayerMask.NameToLayer("SawTrigger");
        Mask = ~Mask;
        Collider2D[] _triggersFon = Physics2D.OverlapPointAll(transform.position, Mask);

        Collider2D colliderFon1 = null;
        Collider2D colliderFon2 = null;

        Rigidbody2D body1 = null;
        Rigidbody2D body2 = null;

        List<Collider2D> _listCollider = new List<Collider2D>();
        List<GameObject> _listGO = new List<GameObject>();

        for (int i = 0; i < _triggersFon.Length; i++)
        {
            Collider2D c = _triggersFon[i];

            if (c.isTrigger)
                continue;

            // Several colliders on one object count only once, so a body built from several shapes
            // is not taken for two bodies.
            if (_listGO.Contains(c.gameObject))
                continue;

            _listCollider.Add(c);
            _listGO.Add(c.gameObject);
        }

        // Any other count, such as zero, one or three objects, creates no joint, but the marker is
        // still destroyed.
        if (_listCollider.Count == 2)
        {
            colliderFon1 = _listCollider[0];
            colliderFon2 = _listCollider[1];


            if (colliderFon1.GetComponent<Rigidbody2D>() == null)
            {
                body1 = colliderFon1.gameObject.AddComponent<Rigidbody2D>();
                colliderFon1.gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
                body1.bodyType = RigidbodyType2D.Kinematic;
            }
            else
            {
                body1 = colliderFon1.gameObject.GetComponent<Rigidbody2D>();
            }

            if (colliderFon2.GetComponent<Rigidbody2D>() == null)
            {
                body2 = colliderFon2.gameObject.AddComponent<Rigidbody2D>();
                colliderFon2.gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
                body2.bodyType = RigidbodyType2D.Kinematic;
            }
            else
            {
                body2 = colliderFon2.gameObject.GetComponent<Rigidbody2D>();
            }

            HingeJoint2D _joint = colliderFon1.gameObject.AddComponent<HingeJoint2D>();
            _joint.enableCollision = false;
            _joint.connectedBody = body2;
            colliderFon2.GetComponent<BaseActor>().AddJoint(_joint);

            // Both anchors are the marker's world position expressed in each body's local space,
            // so the pivot sits exactly on the marker.
            _joint.anchor = body1.transform.InverseTransformPoint(this.transform.position);
            _joint.connectedAnchor = colliderFon2.gameObject.transform.InverseTransformPoint(this.transform.position);

            _joint.useLimits = false;
            _joint.autoConfigureConnectedAnchor = false;

            // Zeroing the velocities and sleeping both bodies leaves the newly joined pair at rest
            // until something wakes it.
            if (sleepBodies == true)
            {
                body1.velocity = Vector2.zero;
                body1.angularVelocity = 0;
                body1.Sleep();
                body2.velocity = Vector2.zero;
                body2.angularVelocity = 0;
                body2.Sleep();
            }
        }
        Destroy(this.gameObject);
    }
}
