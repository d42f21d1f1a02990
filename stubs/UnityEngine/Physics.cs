// Stand-in for Unity's 2D and 3D physics: colliders with world bounds, ray picking, Rigidbody2D/Rigidbody
// integration (no contact solver) and collision/trigger messages when bounds begin or end overlapping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual Bounds LocalBounds => new Bounds(offset, Vector3.zero);
        public Bounds bounds
        {
            get
            {
                var b = transform.TransformBounds(LocalBounds);
                // 2D colliders are flat: they reach through every depth, as 2D physics ignores z.
                b.extents = new Vector3(b.extents.x, b.extents.y, float.MaxValue / 4);
                b.center = new Vector3(b.center.x, b.center.y, 0);
                return b;
            }
        }
        internal virtual bool ContainsPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
        public bool OverlapPoint(Vector2 p) => ContainsPoint(p);
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
    }
    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Bounds LocalBounds => new Bounds(offset, size);
    }
    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Bounds LocalBounds => new Bounds(offset, new Vector3(radius * 2, radius * 2, 0));
        internal override bool ContainsPoint(Vector2 p)
        {
            var s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Vector2.Distance(p, transform.TransformPoint(offset)) <= r;
        }
    }
    public partial class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        /// <summary>
        /// ContainsPoint is not overridden, so point tests, 2D raycasts and overlap all use this
        /// bounding box of the points. Unity tests the polygon's actual shape.
        /// </summary>
        internal override Bounds LocalBounds
        {
            get { var b = new Bounds(points[0] + offset, Vector3.zero); foreach (var p in points) b.Encapsulate(p + offset); return b; }
        }
    }
    public partial class PhysicsMaterial2D : Object { public float bounciness, friction; }

    public enum ForceMode2D { Force, Impulse }
    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag, angularDrag;
        public bool isKinematic;
        public bool simulated = true;
        public bool freezeRotation;
        Vector2 force;
        public void AddForce(Vector2 f) => force += f;
        public void AddForce(Vector2 f, ForceMode2D mode) { if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        internal void Integrate(float dt)
        {
            if (!simulated || !gameObject.activeInHierarchy) return;
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                if (drag > 0) velocity *= 1f / (1f + drag * dt);
            }
            force = Vector2.zero;
            // angularVelocity, angularDrag and freezeRotation never change the rotation here; a
            // Unity body turns by its angular velocity.
            if (velocity != Vector2.zero) transform.position += (Vector3)(velocity * dt);
        }
    }
    public partial class Joint2D : Behaviour { public Rigidbody2D connectedBody; }
    public partial class SpringJoint2D : Joint2D { public float distance = 1f, frequency, dampingRatio; }

    public partial class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public Vector2 relativeVelocity { get; internal set; }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static partial class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static IEnumerable<Collider2D> Colliders() => Engine.Active<Collider2D>().Where(c => c.Live);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders())
            {
                // A ray with no length in the plane (the camera's forward) hits what lies under its origin.
                if (direction.sqrMagnitude < 1e-12f) { if (c.ContainsPoint(origin)) hits.Add(new RaycastHit2D { collider = c, point = origin }); continue; }
                var d = direction.normalized;
                if (c.ContainsPoint(origin)) { hits.Add(new RaycastHit2D { collider = c, point = origin }); continue; }
                var b = c.bounds;
                if (Physics.Slab(new Vector3(origin.x, origin.y, 0), new Vector3(d.x, d.y, 0), new Bounds(b.center, new Vector3(b.size.x, b.size.y, 1)), out float t) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance).FirstOrDefault();
        public static Collider2D OverlapPoint(Vector2 p) => Colliders().FirstOrDefault(c => c.ContainsPoint(p));
        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) { if (ignore) ignored.Add((a, b)); else ignored.Remove((a, b)); }
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        internal static void Reset() { touching.Clear(); ignored.Clear(); ignoredLayers.Clear(); }
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.Active<Rigidbody2D>()) rb.Integrate(dt);
            foreach (var rb in Engine.Active<Rigidbody>()) rb.Integrate(dt);
            var cols = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    // As Unity: bodies that do not move by physics (static or kinematic) touch nothing but triggers.
                    if (!a.isTrigger && !b.isTrigger && !Dynamic(a) && !Dynamic(b)) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (ignored.Contains((a, b)) || ignored.Contains((b, a))) continue;
                    if (Physics2D.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    var ba = a.bounds; var bb = b.bounds;
                    // Overlap compares axis-aligned boxes, so circles and polygons touch by their
                    // bounding boxes; Unity tests the colliders' actual shapes.
                    if (ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y) now.Add((a, b));
                }
            foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Pair(p, "Enter");
            foreach (var p in touching.Where(p => !now.Contains(p) || !p.Item1.Live || !p.Item2.Live).ToList()) Pair(p, "Exit");
            foreach (var p in now.Where(p => touching.Contains(p)).ToList()) Pair(p, "Stay");
            touching.Clear();
            foreach (var p in now) touching.Add(p);
            ParticleSystem.AdvanceAll(dt);
        }
        static bool Dynamic(Collider2D c) => c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic;
        static void Pair((Collider2D a, Collider2D b) p, string phase)
        {
            if (p.a.isTrigger || p.b.isTrigger)
            {
                Engine.SendToObject(p.a.gameObject, "OnTrigger" + phase + "2D", p.b);
                if (!p.b.destroyed) Engine.SendToObject(p.b.gameObject, "OnTrigger" + phase + "2D", p.a);
            }
            else
            {
                var rv = (p.a.attachedRigidbody?.velocity ?? Vector2.zero) - (p.b.attachedRigidbody?.velocity ?? Vector2.zero);
                Engine.SendToObject(p.a.gameObject, "OnCollision" + phase + "2D", new Collision2D { collider = p.b, otherCollider = p.a, relativeVelocity = rv });
                if (!p.b.destroyed) Engine.SendToObject(p.b.gameObject, "OnCollision" + phase + "2D", new Collision2D { collider = p.a, otherCollider = p.b, relativeVelocity = -rv });
            }
        }
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { if (ignore) { ignoredLayers.Add((a, b)); ignoredLayers.Add((b, a)); } else { ignoredLayers.Remove((a, b)); ignoredLayers.Remove((b, a)); } }
        public static bool GetIgnoreLayerCollision(int a, int b) => ignoredLayers.Contains((a, b));
    }

    // ---- 3D -------------------------------------------------------------------------------
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds => transform.TransformBounds(LocalBounds);
    }
    public partial class BoxCollider : Collider { public Vector3 center, size = Vector3.one; internal override Bounds LocalBounds => new Bounds(center, size); }
    public partial class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2); }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public partial class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true, freezeRotation;
        Vector3 force;
        public void AddForce(Vector3 f) => force += f;
        /// <summary>
        /// Acceleration falls into the Force branch and is divided by mass at integration; in
        /// Unity, Acceleration ignores mass.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode m) { if (m == ForceMode.Impulse) velocity += f / mass; else if (m == ForceMode.VelocityChange) velocity += f; else force += f; }
        /// <summary>
        /// The position is ignored, so no torque results in either overload; Unity adds torque when
        /// the point is off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 p) => force += f;
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode m) => AddForce(f, m);
        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += ((useGravity ? Physics.gravity : Vector3.zero) + force / mass) * dt;
                if (drag > 0) velocity *= 1f / (1f + drag * dt);
                transform.position += velocity * dt;
            }
            force = Vector3.zero;
        }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }
    public partial struct Ray { public Vector3 origin, direction; public Ray(Vector3 o, Vector3 d) { origin = o; direction = d.normalized; } }

    public static partial class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static bool Slab(Vector3 o, Vector3 d, Bounds b, out float t)
        {
            float tmin = 0, tmax = float.PositiveInfinity; t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < b.min[i] || o[i] > b.max[i]) return false; continue; }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin; return true;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) => RaycastAll(origin, direction, float.PositiveInfinity);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Engine.Active<Collider>().Where(c => c.enabled))
                if (Slab(origin, d, c.bounds, out float t) && t <= maxDistance) hits.Add(new RaycastHit { collider = c, point = origin + d * t, distance = t });
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray.origin, ray.direction);
    }

    public static partial class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Touch" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
    }
}
