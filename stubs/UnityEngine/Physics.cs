// Stand-in for Unity's physics: colliders as world boxes (or spheres), Rigidbody state, ray and sphere queries over the
// active colliders, and Physics.Simulate (rigidbodies move by their velocity, fall onto the ground plane y = 0;
// OnTriggerEnter/OnCollisionEnter on new overlaps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bodies move only in Simulate, which adds velocity and gravity and stops at the ground plane.
    /// Simulate then compares this step's overlapping pairs with the previous step's touching set
    /// to decide which enter messages to send. Ray and sphere queries work on the world bounds that
    /// each collider reports.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // World box of a local box (center, size) under this transform's position, rotation and scale.
        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            var t = transform;
            var e = Vector3.Scale(size, t.lossyScale) * 0.5f;
            var q = t.rotation;
            Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
            var ext = new Vector3(
                Math.Abs(ax.x * e.x) + Math.Abs(ay.x * e.y) + Math.Abs(az.x * e.z),
                Math.Abs(ax.y * e.x) + Math.Abs(ay.y * e.y) + Math.Abs(az.y * e.z),
                Math.Abs(ax.z * e.x) + Math.Abs(ay.z * e.y) + Math.Abs(az.z * e.z));
            return new Bounds(t.TransformPoint(center), ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => WorldBox(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float worldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * worldRadius));
    }

    public class Rigidbody : Component
    {
        internal bool sleeping;
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = mass > 0 ? mass : 1f, dt = Time.fixedDeltaTime;
            velocity += mode switch { ForceMode.Impulse => force / m, ForceMode.VelocityChange => force, ForceMode.Acceleration => force * dt, _ => force / m * dt };
            sleeping = false;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public bool IsSleeping() => sleeping;
        public void WakeUp() => sleeping = false;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = ~0, IgnoreRaycastLayer = 4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Active(int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            // Each collider is tested by its axis-aligned world bounds, so a ray can hit the
            // corner of a sphere's box or of a rotated box's enlarged box. Unity tests the exact
            // shape.
            foreach (var c in Active(layerMask))
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>
        /// Boxes are measured by their axis-aligned world bounds, so a rotated box reaches farther
        /// here than in Unity, which uses the real oriented box.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Active(layerMask).Where(c => c is SphereCollider s
                ? (s.transform.TransformPoint(s.center) - position).magnitude <= radius + s.worldRadius
                : c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        // One physics step: bodies move by their velocity; pairs that start to overlap get OnTriggerEnter (either is a
        // trigger) or OnCollisionEnter, on both sides, as Unity sends them when at least one carries a Rigidbody.
        public static void Simulate(float step)
        {
            // Unlike Unity, bodies here never push one another apart, rotate or lose speed to
            // drag, and the only enter messages are sent: no Stay or Exit messages ever follow.
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic || (rb.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition) continue;
                var p = rb.transform.position;
                if (rb.useGravity && (p.y > 0 || rb.velocity.y > 0)) rb.velocity += gravity * step;
                var v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                if (v == Vector3.zero) { rb.sleeping = p.y <= 0 || !rb.useGravity; continue; }
                var np = p + v * step;
                if (p.y >= 0 && np.y < 0) { np.y = 0; rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z); }
                rb.transform.position = np;
                rb.sleeping = false;
            }
            var cols = Active(AllLayers).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null) || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                        b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a }, SendMessageOptions.DontRequireReceiver);
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
