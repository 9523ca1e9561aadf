/*
 * Merges each listed second body into mainBody. The second body's circle, box or polygon collider
 * is copied onto mainBody, with its geometry converted into mainBody's local space. The second
 * body is then reparented under mainBody and loses its own Rigidbody2D and collider. Any body
 * without a Rigidbody2D first gets a kinematic one, and the marker destroys itself at the end.
 */
using UnityEngine;


public class HingeStaticJointHard : MonoBehaviour
{
    public GameObject mainBody;
    public GameObject[] secondBodies;

    void Start()
    {
        if (mainBody.GetComponent<Rigidbody2D>() == null)
        {
            Rigidbody2D body = mainBody.gameObject.AddComponent<Rigidbody2D>();
            mainBody.gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
            body.bodyType = RigidbodyType2D.Kinematic;
        }

        for (int i = 0; i < secondBodies.Length; i++)
        {
            GameObject sb = secondBodies[i];
            if (sb.GetComponent<Rigidbody2D>() == null)
            {
                Rigidbody2D body = sb.gameObject.AddComponent<Rigidbody2D>();
                sb.gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
                body.bodyType = RigidbodyType2D.Kinematic;
            }

            Vector3 pos = mainBody.transform.position;
            Quaternion rot = mainBody.transform.rotation;
            // Radius, size and points are local values, so they are carried from the second body's
            // scale and rotation into mainBody's.
            Vector3 sbScale = sb.transform.lossyScale, mainScale = mainBody.transform.lossyScale;
            // Only the first matching collider type is copied, checked in the order circle, box,
            // polygon.
            if (sb.GetComponent<CircleCollider2D>() != null)
            {
                CircleCollider2D collider = LevelController.CopyComponent(sb.GetComponent<CircleCollider2D>(), mainBody);
                // The radius is scaled by the larger absolute axis of each lossy scale. For
                // example, radius 1 on a body scaled (2,1), moved to a main body scaled (0.5,0.5),
                // becomes 1*2/0.5 = 4.
                collider.radius = sb.GetComponent<CircleCollider2D>().radius * Mathf.Max(Mathf.Abs(sbScale.x), Mathf.Abs(sbScale.y)) / Mathf.Max(Mathf.Abs(mainScale.x), Mathf.Abs(mainScale.y));
                collider.offset = mainBody.transform.InverseTransformPoint(sb.transform.position);
            }
            else if (sb.GetComponent<BoxCollider2D>() != null)
            {
                BoxCollider2D collider = LevelController.CopyComponent(sb.GetComponent<BoxCollider2D>(), mainBody);
                // The size goes to world space through the second body's transform and back
                // through mainBody's; taking absolute values removes any sign flip from mirroring
                // or rotation.
                Vector3 size = mainBody.transform.InverseTransformVector(sb.transform.TransformVector(sb.GetComponent<BoxCollider2D>().size));
                collider.size = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));
                collider.offset = mainBody.transform.InverseTransformPoint(sb.transform.position);
            }
            else if (sb.GetComponent<PolygonCollider2D>() != null)
            {
                PolygonCollider2D collider = LevelController.CopyComponent(sb.GetComponent<PolygonCollider2D>(), mainBody);
                Vector2[] points = sb.GetComponent<PolygonCollider2D>().points;
                // Points are converted as vectors rather than positions, because the offset set
                // below carries the second body's position.
                for (int p = 0; p < points.Length; p++)
                    points[p] = mainBody.transform.InverseTransformVector(sb.transform.TransformVector(points[p]));
                collider.points = points;
                collider.offset = mainBody.transform.InverseTransformPoint(sb.transform.position);
            }
            sb.transform.parent = mainBody.transform;


            // Only one collider is removed from the second body: whichever one GetComponent
            // returns.
            Destroy(sb.GetComponent<Rigidbody2D>());
            Destroy(sb.GetComponent<Collider2D>());
        }
        Destroy(this.gameObject);
    }
}
