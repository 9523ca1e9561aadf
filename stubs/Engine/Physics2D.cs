// Stand-in for the Unity engine: plain 2D physics. Each fixed step moves bodies by velocity and gravity and
// reports new overlaps of circle and box shapes as trigger or collision messages; queries answer from the
// same shapes. There is no collision response; joints and materials only hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public class Rigidbody2D : Component
    {
        private bool sleeping;

        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool useAutoMass;
        public bool simulated = true;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public CollisionDetectionMode2D collisionDetectionMode;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position { get { return transform.position; } }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            sleeping = false;
            float m = mass > 0 ? mass : 1f;
            velocity += mode == ForceMode2D.Impulse ? force / m : force / m * Time.fixedDeltaTime;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            sleeping = false;
            float m = mass > 0 ? mass : 1f;
            // Divides the torque by mass, where Unity divides it by the body's rotational inertia.
            angularVelocity += (mode == ForceMode2D.Impulse ? torque / m : torque / m * Time.fixedDeltaTime) * Mathf.Rad2Deg;
        }

        public void Sleep() { sleeping = true; }

        public bool IsSleeping() { return sleeping; }

        internal void Integrate(float dt)
        {
            if (!simulated || sleeping || bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic) velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0) transform.Rotate(0, 0, angularVelocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb) return rb;
                }
                return null;
            }
        }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        /// <summary>Half extents of the shape's box in world units (circles: the radius both ways).</summary>
        internal abstract Vector2 HalfExtents { get; }

        internal virtual bool IsCircle { get { return false; } }

        public Bounds bounds { get { return new Bounds(Center, (Vector3)(HalfExtents * 2f)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 HalfExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Vector2(r, r);
            }
        }

        internal override bool IsCircle { get { return true; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        /// <summary>
        /// The polygon is handled as a box around the offset that reaches the farthest point on
        /// each axis, where Unity tests the polygon itself: points (1,0) and (-3,2) give half
        /// extents of 3 by 2 before scaling, and no points give a zero-size box.
        /// </summary>
        internal override Vector2 HalfExtents
        {
            get
            {
                float x = 0, y = 0;
                foreach (Vector2 p in points) { x = Math.Max(x, Math.Abs(p.x)); y = Math.Max(y, Math.Abs(p.y)); }
                Vector3 s = transform.lossyScale;
                return new Vector2(x * Math.Abs(s.x), y * Math.Abs(s.y));
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public bool enableCollision;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public JointMotor2D motor;
        public bool useLimits;
    }

    public class FixedJoint2D : AnchoredJoint2D { }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity = new Vector2(0, -9.81f);

        private static HashSet<string> touching = new HashSet<string>();

        internal static void Reset() { touching = new HashSet<string>(); }

        private static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider2D col && col.enabled && !col.destroyed) list.Add(col);
                }
            }
            return list;
        }

        /// <summary>Distance from the point to the shape's edge; 0 or less inside.</summary>
        internal static float Distance(Collider2D c, Vector2 p)
        {
            Vector2 d = p - c.Center;
            Vector2 h = c.HalfExtents;
            if (c.IsCircle) return d.magnitude - h.x;
            // Boxes are tested as axis-aligned, ignoring the transform's rotation, while Unity
            // rotates box and polygon shapes with their object.
            float dx = Math.Abs(d.x) - h.x, dy = Math.Abs(d.y) - h.y;
            if (dx <= 0 && dy <= 0) return Math.Max(dx, dy);
            return new Vector2(Math.Max(dx, 0), Math.Max(dy, 0)).magnitude;
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.IsCircle) return Distance(b, a.Center) < a.HalfExtents.x;
            if (b.IsCircle) return Distance(a, b.Center) < b.HalfExtents.x;
            Vector2 d = a.Center - b.Center, ha = a.HalfExtents, hb = b.HalfExtents;
            return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
                if (rb) rb.Integrate(dt);
            }
            List<Collider2D> all = Colliders(~0);
            HashSet<string> now = new HashSet<string>();
            List<Action> messages = new List<Action>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    if (ra != null && ra == rbb) continue;
                    bool aMoves = ra != null && ra.bodyType != RigidbodyType2D.Static && ra.simulated;
                    bool bMoves = rbb != null && rbb.bodyType != RigidbodyType2D.Static && rbb.simulated;
                    if (!aMoves && !bMoves) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(aMoves && ra.bodyType == RigidbodyType2D.Dynamic) && !(bMoves && rbb.bodyType == RigidbodyType2D.Dynamic)) continue;
                    if (!Overlap(a, b)) continue;
                    string key = a.GetHashCode() + ":" + b.GetHashCode();
                    now.Add(key);
                    if (touching.Contains(key)) continue;
                    if (trigger)
                    {
                        messages.Add(() => Send(a, "OnTriggerEnter2D", b));
                        messages.Add(() => Send(b, "OnTriggerEnter2D", a));
                    }
                    else
                    {
                        Vector2 rv = (rbb != null ? rbb.velocity : Vector2.zero) - (ra != null ? ra.velocity : Vector2.zero);
                        messages.Add(() => Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a, relativeVelocity = rv }));
                        messages.Add(() => Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b, relativeVelocity = -rv }));
                    }
                }
            }
            // Exits are sent only for trigger pairs, and only while both colliders are still
            // enabled on active objects; unlike Unity, OnCollisionExit2D and the Stay messages are
            // never sent.
            foreach (string key in touching)
            {
                if (now.Contains(key)) continue;
                string[] ids = key.Split(':');
                Collider2D a = all.Find(c => c.GetHashCode().ToString() == ids[0]);
                Collider2D b = all.Find(c => c.GetHashCode().ToString() == ids[1]);
                if (a != null && b != null && (a.isTrigger || b.isTrigger))
                {
                    messages.Add(() => Send(a, "OnTriggerExit2D", b));
                    messages.Add(() => Send(b, "OnTriggerExit2D", a));
                }
            }
            touching = now;
            foreach (Action m in messages) m();
        }

        private static void Send(Collider2D to, string message, object arg)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            List<GameObject> targets = new List<GameObject> { to.gameObject };
            Rigidbody2D rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.components.ToArray())
                {
                    // Unity also sends collision and trigger messages to disabled behaviours; this
                    // stub skips them, as well as ones not yet awoken.
                    if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed) Messages.Call(mb, message, arg, true);
                }
            }
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).FindAll(c => Distance(c, point) < radius).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).FindAll(c => Distance(c, point) <= 0).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleCast(origin, 0f, direction, distance, layerMask);
        }

        /// <summary>Marches along the ray and returns the first shape within the radius of it.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<Collider2D> cols = Colliders(layerMask);
            // Casts stop after 1000 units whatever distance is asked, which Unity does not do, and
            // a shape counts as hit once the march comes within 1e-3 of it.
            float limit = Math.Min(distance, 1000f);
            float travelled = 0;
            while (travelled <= limit)
            {
                Vector2 p = origin + dir * travelled;
                float nearest = float.PositiveInfinity;
                foreach (Collider2D c in cols)
                {
                    float d = Distance(c, p) - radius;
                    // The point is the cast's centre where the march reached the shape, not the
                    // contact point on the surface that Unity gives for circle casts; for Raycast,
                    // with radius 0, the two lie within 1e-3 of each other.
                    if (d <= 1e-3f) return new RaycastHit2D { collider = c, point = p, distance = travelled };
                    nearest = Math.Min(nearest, d);
                }
                travelled += Math.Max(nearest, 1e-3f);
            }
            return new RaycastHit2D();
        }
    }
}
