// Stand-in for Unity's 2D physics (UnityEngine): own code, written from the game's calls. Circle, box and
// edge colliders with layers; bodies moved by velocity and gravity in the fixed steps; casts, overlaps and
// trigger/collision messages. A plain model: no friction, no torque from contacts, no joints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    /// <summary>
    /// A body. Dynamic: gravity, forces, drag, pushed out of the colliders it meets. Kinematic: moved by its
    /// velocity and MoveRotation only (becoming kinematic stops it). Static: never moves.
    /// </summary>
    public class Rigidbody2D : MonoBehaviour
    {
        [SerializeField] RigidbodyType2D m_bodyType;
        public bool simulated = true;
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        /// <summary>
        /// Nothing here reads this value, so both modes go through the same substeps in Step, while
        /// Unity sweeps Continuous bodies between steps so that they do not pass through thin
        /// colliders.
        /// </summary>
        public CollisionDetectionMode2D collisionDetectionMode;
        /// <summary>Kinematic bodies also meet kinematic and static colliders (trigger and collision messages).</summary>
        public bool useFullKinematicContacts;

        float m_rotation;
        Vector2 m_force;
        float m_moveRotation;
        bool m_hasMoveRotation;

        public RigidbodyType2D bodyType
        {
            get => m_bodyType;
            set
            {
                if (value != RigidbodyType2D.Dynamic && m_bodyType == RigidbodyType2D.Dynamic) { velocity = Vector2.zero; angularVelocity = 0f; }
                m_bodyType = value;
            }
        }
        public bool isKinematic
        {
            get => m_bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        /// <summary>The body's angle in degrees, kept continuous (not wrapped) while the transform follows it.</summary>
        public float rotation
        {
            get
            {
                float diff = Mathf.Repeat(transform.eulerAngles.z - m_rotation + 180f, 360f) - 180f;
                if (Mathf.Abs(diff) > 1e-3f) m_rotation += diff;
                return m_rotation;
            }
            set { m_rotation = value; transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void MoveRotation(float angle) { m_moveRotation = angle; m_hasMoveRotation = true; }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / SafeMass;
            else m_force += force;
        }
        public void AddRelativeForce(Vector2 relativeForce) => AddRelativeForce(relativeForce, ForceMode2D.Force);
        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode)
            => AddForce((Vector2)(Quaternion.Euler(0f, 0f, rotation) * (Vector3)relativeForce), mode);

        float SafeMass => mass > 1e-4f ? mass : 1e-4f;
        internal float InverseMass => m_bodyType == RigidbodyType2D.Dynamic ? 1f / SafeMass : 0f;
        internal bool InWorld => simulated && !m_destroyed && isActiveAndEnabled;
        internal bool MeetsAll => m_bodyType == RigidbodyType2D.Dynamic || (m_bodyType == RigidbodyType2D.Kinematic && useFullKinematicContacts);

        void OnEnable() => Physics2D.Register(this);
        void OnDisable() => Physics2D.Unregister(this);

        /// <summary>One (sub)step of motion; the pending moves are taken at the first.</summary>
        internal void Integrate(float h, bool first)
        {
            if (m_bodyType == RigidbodyType2D.Static) return;
            Transform t = transform;
            Vector3 p3 = t.position;
            Vector2 p = p3;
            bool moved = false, turned = false;
            float angle = rotation;
            if (first && m_hasMoveRotation) { angle = m_moveRotation; turned = true; }
            if (m_bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (Physics2D.gravity * gravityScale + m_force / SafeMass) * h;
                velocity *= 1f / (1f + h * drag);
                angularVelocity *= 1f / (1f + h * angularDrag);
            }
            if (velocity.x != 0f || velocity.y != 0f) { p += velocity * h; moved = true; }
            if (angularVelocity != 0f) { angle += angularVelocity * h; turned = true; }
            if (moved) t.position = new Vector3(p.x, p.y, p3.z);
            if (turned) { m_rotation = angle; t.rotation = Quaternion.Euler(0f, 0f, angle); }
        }

        internal void EndStep()
        {
            m_force = Vector2.zero;
            m_hasMoveRotation = false;
        }
    }

    /// <summary>A collider's shape in world space: a circle, a convex polygon (box) or an open chain (edge).</summary>
    internal struct Shape2D
    {
        public bool circle, closed;
        public Vector2 center;
        public float radius;
        public Vector2[] points;
        public Vector2 min, max;

        public static Shape2D Circle(Vector2 c, float r) => new Shape2D { circle = true, center = c, radius = r, min = c - new Vector2(r, r), max = c + new Vector2(r, r) };
        public static Shape2D Poly(Vector2[] pts, bool closed)
        {
            var s = new Shape2D { points = pts, closed = closed, min = pts.Length > 0 ? pts[0] : Vector2.zero };
            s.max = s.min;
            Vector2 sum = Vector2.zero;
            foreach (var p in pts) { s.min = Vector2.Min(s.min, p); s.max = Vector2.Max(s.max, p); sum += p; }
            s.center = pts.Length > 0 ? sum / pts.Length : Vector2.zero;
            return s;
        }
        public int SegmentCount => points == null || points.Length < 2 ? 0 : closed ? points.Length : points.Length - 1;
        public Vector2 A(int i) => points[i];
        public Vector2 B(int i) => points[(i + 1) % points.Length];
    }

    public abstract class Collider2D : MonoBehaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal int m_physicsId;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var s = WorldShape();
                var b = new Bounds();
                b.SetMinMax(new Vector3(s.min.x, s.min.y, transform.position.z), new Vector3(s.max.x, s.max.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && Physics2D.Contains(WorldShape(), point);

        internal abstract Shape2D WorldShape();
        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + offset);

        void OnEnable() => Physics2D.Register(this);
        void OnDisable() => Physics2D.Unregister(this);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(World(Vector2.zero), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape2D WorldShape()
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            return Shape2D.Poly(new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) }, true);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        internal override Shape2D WorldShape() => Shape2D.Poly(Array.ConvertAll(points ?? new Vector2[0], World), false);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
    }

    /// <summary>What a collision message carries, seen from the receiver: collider is the other one.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;

        static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
        static readonly int[] s_ignoredLayers = new int[32];
        static Dictionary<(int, int), Contact> s_previous = new Dictionary<(int, int), Contact>();
        static Dictionary<(int, int), Contact> s_current = new Dictionary<(int, int), Contact>();
        static int s_nextId = 1;

        class Contact
        {
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
            public bool trigger;
        }

        struct Entry
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public Shape2D shape;
            public bool mover;
        }

        static Physics2D()
        {
            Engine.AddFixedStepper(Step);
        }

        internal static void Register(Collider2D c) { c.m_physicsId = s_nextId++; if (!s_colliders.Contains(c)) s_colliders.Add(c); }
        internal static void Unregister(Collider2D c) => s_colliders.Remove(c);
        internal static void Register(Rigidbody2D b) { if (!s_bodies.Contains(b)) s_bodies.Add(b); }
        internal static void Unregister(Rigidbody2D b) => s_bodies.Remove(b);

        /// <summary>
        /// There is no ignore flag and nothing clears a bit, so a pair of layers once ignored stays
        /// ignored for the run, unlike Unity, whose overload with ignore set to false restores the
        /// pair; the table also starts empty, so only pairs passed here are ignored, whereas Unity
        /// starts from the project's layer collision matrix.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_ignoredLayers[layer1] |= 1 << layer2;
            s_ignoredLayers[layer2] |= 1 << layer1;
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_ignoredLayers[layer1] & (1 << layer2)) != 0;

        // ---- queries ----

        static bool InWorld(Collider2D c, out Rigidbody2D body)
        {
            body = null;
            if (c.m_destroyed || c.m_isAsset || !c.isActiveAndEnabled) return false;
            body = c.attachedRigidbody;
            return body == null || body.InWorld;
        }

        static IEnumerable<Collider2D> Queryable(int layerMask)
        {
            foreach (var c in s_colliders.ToArray())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger) && InWorld(c, out _)) yield return c;
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, Mathf.Max(radius, 0f), direction, distance, results, layerMask);

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
            => Cast(start, 0f, end - start, (end - start).magnitude, results, layerMask);

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            var probe = Shape2D.Circle(point, radius);
            foreach (var c in Queryable(layerMask))
            {
                if (n >= results.Length) break;
                if (Overlap(probe, c.WorldShape(), out _, out _)) results[n++] = c;
            }
            return n;
        }

        /// <summary>Sweeps a circle (a point when radius is 0); hits sorted by distance, those overlapping the start at 0.</summary>
        static int Cast(Vector2 origin, float radius, Vector2 direction, float distance, RaycastHit2D[] results, int layerMask)
        {
            Vector2 d = direction.normalized;
            if (d == Vector2.zero) d = Vector2.right;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Queryable(layerMask))
            {
                var s = c.WorldShape();
                if (!SweepHit(s, origin, radius, d, distance, out float t, out Vector2 point, out Vector2 normal)) continue;
                hits.Add(new RaycastHit2D
                {
                    collider = c, point = point, normal = normal, centroid = origin + d * t, distance = t
                });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // ---- geometry ----

        static Vector2 Perp(Vector2 v) => new Vector2(-v.y, v.x);
        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float u = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2) : 0f;
            return a + ab * u;
        }

        internal static bool Contains(Shape2D s, Vector2 p)
        {
            if (s.circle) return (p - s.center).sqrMagnitude <= s.radius * s.radius;
            if (!s.closed || s.points.Length < 3) return false;
            bool inside = false;
            for (int i = 0, j = s.points.Length - 1; i < s.points.Length; j = i++)
            {
                Vector2 a = s.points[i], b = s.points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        /// <summary>The nearest point of the shape's outline to p, and whether p is inside the shape.</summary>
        static Vector2 ClosestPoint(Shape2D s, Vector2 p, out bool inside)
        {
            if (s.circle)
            {
                Vector2 v = p - s.center;
                inside = v.sqrMagnitude < s.radius * s.radius;
                return s.center + (v.sqrMagnitude > 1e-12f ? v.normalized : Vector2.up) * s.radius;
            }
            inside = Contains(s, p);
            Vector2 best = s.points.Length > 0 ? s.points[0] : p;
            float bestD = float.MaxValue;
            for (int i = 0; i < s.SegmentCount; i++)
            {
                Vector2 q = ClosestOnSegment(p, s.A(i), s.B(i));
                float dd = (q - p).sqrMagnitude;
                if (dd < bestD) { bestD = dd; best = q; }
            }
            return best;
        }

        /// <summary>Whether a and b overlap; normal points from b towards a, depth is how far a must move along it.</summary>
        internal static bool Overlap(Shape2D a, Shape2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.up; depth = 0f;
            if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y) return false;
            if (a.circle && b.circle)
            {
                Vector2 v = a.center - b.center;
                float dist = v.magnitude, r = a.radius + b.radius;
                if (dist >= r) return false;
                normal = dist > 1e-6f ? v / dist : Vector2.up;
                depth = r - dist;
                return true;
            }
            if (a.circle) return CircleOverlap(a, b, out normal, out depth);
            if (b.circle)
            {
                bool hit = CircleOverlap(b, a, out normal, out depth);
                normal = -normal;
                return hit;
            }
            return PolyOverlap(a, b, out normal, out depth);
        }

        static bool CircleOverlap(Shape2D c, Shape2D s, out Vector2 normal, out float depth)
        {
            Vector2 q = ClosestPoint(s, c.center, out bool inside);
            Vector2 v = c.center - q;
            float dist = v.magnitude;
            normal = dist > 1e-6f ? (inside ? -v : v) / dist : Vector2.up;
            depth = inside ? c.radius + dist : c.radius - dist;
            return inside || dist < c.radius;
        }

        /// <summary>Separating axes between convex polygons; an open chain is taken a segment at a time.</summary>
        static bool PolyOverlap(Shape2D a, Shape2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.up; depth = 0f;
            if (!a.closed && !b.closed) return false;
            if (!b.closed) { bool hit = PolyOverlap(b, a, out normal, out depth); normal = -normal; return hit; }
            if (!a.closed)
            {
                bool any = false;
                for (int i = 0; i < a.SegmentCount; i++)
                    if (Sat(new[] { a.A(i), a.B(i) }, b.points, out Vector2 n, out float dep) && (!any || dep < depth)) { any = true; normal = n; depth = dep; }
                return any;
            }
            return Sat(a.points, b.points, out normal, out depth);
        }

        static bool Sat(Vector2[] pa, Vector2[] pb, out Vector2 normal, out float depth)
        {
            normal = Vector2.up; depth = float.MaxValue;
            foreach (var poly in new[] { pa, pb })
                for (int i = 0; i < poly.Length; i++)
                {
                    Vector2 edge = poly[(i + 1) % poly.Length] - poly[i];
                    if (edge.sqrMagnitude < 1e-12f) continue;
                    Vector2 axis = Perp(edge).normalized;
                    Project(pa, axis, out float minA, out float maxA);
                    Project(pb, axis, out float minB, out float maxB);
                    float o = Mathf.Min(maxA, maxB) - Mathf.Max(minA, minB);
                    if (o <= 0f) return false;
                    if (o < depth) { depth = o; normal = (minA + maxA) >= (minB + maxB) ? axis : -axis; }
                }
            return true;
        }

        static void Project(Vector2[] pts, Vector2 axis, out float min, out float max)
        {
            min = max = Vector2.Dot(pts[0], axis);
            foreach (var p in pts) { float d = Vector2.Dot(p, axis); if (d < min) min = d; if (d > max) max = d; }
        }

        /// <summary>First time t in [0, distance] at which a circle of radius r moving from o along d touches s.</summary>
        static bool SweepHit(Shape2D s, Vector2 o, float r, Vector2 d, float distance, out float t, out Vector2 point, out Vector2 normal)
        {
            t = 0f; point = o; normal = -d;
            Vector2 q = ClosestPoint(s, o, out bool inside);
            if (inside || (o - q).sqrMagnitude < r * r)
            {
                point = q;
                Vector2 away = o - q;
                normal = away.sqrMagnitude > 1e-12f && !inside ? away.normalized : -d;
                return true;
            }
            float best = float.MaxValue;
            if (s.circle)
            {
                if (RayCircle(o, d, s.center, s.radius + r, out float tc)) { best = tc; }
            }
            else
            {
                for (int i = 0; i < s.SegmentCount; i++)
                {
                    Vector2 a = s.A(i), b = s.B(i);
                    Vector2 n = Perp(b - a).normalized;
                    for (int side = -1; side <= 1; side += 2)
                    {
                        Vector2 off = n * (side * r);
                        if (RaySegment(o, d, a + off, b + off, out float ts) && ts < best) best = ts;
                    }
                    if (r > 0f)
                    {
                        if (RayCircle(o, d, a, r, out float ta) && ta < best) best = ta;
                        if (RayCircle(o, d, b, r, out float tb) && tb < best) best = tb;
                    }
                }
            }
            if (best > distance || best == float.MaxValue) return false;
            t = best;
            Vector2 centroid = o + d * t;
            point = ClosestPoint(s, centroid, out _);
            Vector2 v = centroid - point;
            normal = v.sqrMagnitude > 1e-10f ? v.normalized : -d;
            if (r <= 0f && !s.circle)
            {
                // A line meets the outline itself: the normal is the face's, turned against the ray.
                for (int i = 0; i < s.SegmentCount; i++)
                    if ((ClosestOnSegment(point, s.A(i), s.B(i)) - point).sqrMagnitude < 1e-10f)
                    {
                        Vector2 n = Perp(s.B(i) - s.A(i)).normalized;
                        normal = Vector2.Dot(n, d) > 0f ? -n : n;
                        break;
                    }
            }
            else if (r <= 0f) normal = (point - s.center).normalized;
            return true;
        }

        static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            t = 0f;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            return true;
        }

        static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 e = b - a;
            float denom = Cross(d, e);
            if (Mathf.Abs(denom) < 1e-9f) return false;
            Vector2 ao = a - o;
            t = Cross(ao, e) / denom;
            float u = Cross(ao, d) / denom;
            return t >= 0f && u >= 0f && u <= 1f;
        }

        // ---- the fixed step ----

        static void Step()
        {
            if (s_colliders.Count == 0 && s_bodies.Count == 0) return;
            float dt = Time.fixedDeltaTime;
            var bodies = s_bodies.FindAll(b => b.InWorld);

            // Substeps so that no body moves more than a tenth of a unit at once (no tunnelling through edges).
            float fastest = 0f;
            foreach (var b in bodies)
                if (b.bodyType != RigidbodyType2D.Static)
                    fastest = Mathf.Max(fastest, (b.velocity + gravity * (b.gravityScale * dt)).magnitude * dt);
            int steps = Mathf.Clamp(Mathf.CeilToInt(fastest / 0.1f), 1, 8);

            bool meets = bodies.Exists(b => b.MeetsAll);
            s_current.Clear();
            for (int i = 0; i < steps; i++)
            {
                foreach (var b in bodies) if (b.InWorld) b.Integrate(dt / steps, i == 0);
                if (meets) FindContacts();
            }
            foreach (var b in bodies) b.EndStep();

            // Only these messages are built: a trigger pair gets OnTriggerEnter2D in the step it
            // first appears and nothing afterwards, a solid pair gets OnCollisionEnter2D and then
            // OnCollisionStay2D each step, and a pair that stops meeting gets nothing, unlike
            // Unity, which also sends OnTriggerStay2D, OnTriggerExit2D and OnCollisionExit2D.
            var events = new List<(Contact c, bool enter)>();
            foreach (var pair in s_current)
            {
                bool enter = !s_previous.ContainsKey(pair.Key);
                if (enter || !pair.Value.trigger) events.Add((pair.Value, enter));
            }
            var swap = s_previous; s_previous = s_current; s_current = swap;
            s_current.Clear();
            foreach (var (c, enter) in events) Dispatch(c, enter);
        }

        /// <summary>Pairs that meet: one side dynamic (or kinematic with full contacts), overlapping; swept along x.</summary>
        static void FindContacts()
        {
            var all = new List<Entry>();
            bool anyMover = false;
            foreach (var c in s_colliders.ToArray())
            {
                if (!InWorld(c, out var body)) continue;
                var e = new Entry { collider = c, body = body, shape = c.WorldShape(), mover = body != null && body.MeetsAll };
                anyMover |= e.mover;
                all.Add(e);
            }
            if (!anyMover) return;
            all.Sort((x, y) => x.shape.min.x.CompareTo(y.shape.min.x));
            for (int i = 0; i < all.Count; i++)
            {
                var a = all[i];
                for (int j = i + 1; j < all.Count && all[j].shape.min.x <= a.shape.max.x; j++)
                {
                    var b = all[j];
                    if (!a.mover && !b.mover) continue;
                    if (b.body != null && b.body == a.body) continue;
                    if (GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
                    if (!Overlap(a.shape, b.shape, out Vector2 normal, out float depth)) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger) Resolve(a, b, normal, depth);
                    var key = a.collider.m_physicsId < b.collider.m_physicsId
                        ? (a.collider.m_physicsId, b.collider.m_physicsId) : (b.collider.m_physicsId, a.collider.m_physicsId);
                    if (!s_current.ContainsKey(key))
                        s_current[key] = new Contact { a = a.collider, b = b.collider, ra = a.body, rb = b.body, trigger = trigger };
                }
            }
        }

        /// <summary>Pushes the dynamic side(s) apart and takes away the closing speed (no bounce: no collider has a material).</summary>
        static void Resolve(Entry a, Entry b, Vector2 normal, float depth)
        {
            float ia = a.body != null ? a.body.InverseMass : 0f, ib = b.body != null ? b.body.InverseMass : 0f;
            float sum = ia + ib;
            if (sum <= 0f) return;
            Vector2 corr = normal * (depth / sum);
            if (ia > 0f) a.body.transform.position += (Vector3)(corr * ia);
            if (ib > 0f) b.body.transform.position -= (Vector3)(corr * ib);
            Vector2 va = a.body != null ? a.body.velocity : Vector2.zero, vb = b.body != null ? b.body.velocity : Vector2.zero;
            float closing = Vector2.Dot(va - vb, normal);
            if (closing >= 0f) return;
            float j = -closing / sum;
            if (ia > 0f) a.body.velocity += normal * (j * ia);
            if (ib > 0f) b.body.velocity -= normal * (j * ib);
        }

        static void Dispatch(Contact c, bool enter)
        {
            if (c.trigger)
            {
                Send(c.a, c.ra, "OnTriggerEnter2D", c.b);
                Send(c.b, c.rb, "OnTriggerEnter2D", c.a);
                return;
            }
            string message = enter ? "OnCollisionEnter2D" : "OnCollisionStay2D";
            Send(c.a, c.ra, message, new Collision2D { collider = c.b, rigidbody = c.rb });
            Send(c.b, c.rb, message, new Collision2D { collider = c.a, rigidbody = c.ra });
        }

        /// <summary>To the collider's object and, when it is elsewhere, to its body's object.</summary>
        static void Send(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            if (self.m_destroyed || !self.gameObject.activeInHierarchy) return;
            Engine.SendMessageTo(self.gameObject, message, arg);
            if (body != null && !body.m_destroyed && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                Engine.SendMessageTo(body.gameObject, message, arg);
        }
    }
}
