// Stand-in for the Unity engine: 2D physics enough to play. Rigidbody2D (velocity, angular velocity,
// forces, torque, drag, gravity, body type) integrated each fixed step, moving its transform;
// CircleCollider2D / BoxCollider2D (offset, size with the transform's scale and
// rotation, trigger, enabled, bounds); OnTriggerEnter2D / Stay2D / Exit2D and OnCollisionEnter2D /
// Stay2D / Exit2D between overlapping colliders (no collision response); Physics2D.Raycast; LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static readonly string[] s_Names = new string[32];
        /// <summary>
        /// Layer names come from this fixed table in the stub rather than from the project's layer
        /// settings, as they do in Unity; a name missing from the table gives -1 from NameToLayer
        /// in both.
        /// </summary>
        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
            // the game's layers
            s_Names[8] = "Player"; s_Names[9] = "Target"; s_Names[10] = "Track"; s_Names[11] = "GunUI";
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 centroid { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
    }

    public class Rigidbody2D : Component
    {
        internal Vector2 m_Velocity;
        internal float m_AngularVelocity;   // degrees per second
        internal Vector2 m_Force;
        internal float m_Torque;
        internal float m_Inertia = -1f;     // < 0: from the colliders
        internal bool m_HasMovePosition, m_HasMoveRotation;
        internal Vector2 m_MovePosition;
        internal float m_MoveRotation;
        RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get => m_BodyType; set { m_BodyType = value; if (value == RigidbodyType2D.Static) { m_Velocity = Vector2.zero; m_AngularVelocity = 0f; } } }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }
        public bool useFullKinematicContacts { get; set; }
        public float inertia
        {
            get
            {
                if (m_Inertia >= 0f) return m_Inertia;
                float i = 0f;
                foreach (var c in m_GameObject.GetComponentsInChildren<Collider2D>(true))
                    if (c.attachedRigidbody == this) i += c.ShapeInertia(mass);
                return i > 1e-6f ? i : mass * 0.5f;
            }
            set => m_Inertia = value;
        }

        public float rotation { get => transform.eulerAngles.z; set { var e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); } }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force / Math.Max(mass, 1e-4f);
            else m_Force += force;
        }
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_AngularVelocity += torque / Math.Max(inertia, 1e-6f) * Mathf.Rad2Deg;
            else m_Torque += torque;
        }

        bool m_Sleeping;

        internal void Integrate(float dt)
        {
            if (!simulated || m_BodyType == RigidbodyType2D.Static) return;
            var t = transform;
            if (m_BodyType == RigidbodyType2D.Dynamic && !m_Sleeping)
            {
                float m = Math.Max(mass, 1e-4f);
                m_Velocity += (Physics2D.gravity * gravityScale + m_Force / m) * dt;
                m_Velocity *= 1f / (1f + dt * drag);
                m_AngularVelocity += m_Torque / Math.Max(inertia, 1e-6f) * Mathf.Rad2Deg * dt;
                m_AngularVelocity *= 1f / (1f + dt * angularDrag);
            }
            m_Force = Vector2.zero; m_Torque = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) m_Velocity.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) m_Velocity.y = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) m_AngularVelocity = 0f;

            if (m_HasMovePosition)
            {
                var p = t.position; t.position = new Vector3(m_MovePosition.x, m_MovePosition.y, p.z);
                m_HasMovePosition = false;
            }
            else if (m_Velocity.x != 0f || m_Velocity.y != 0f)
            {
                t.position += new Vector3(m_Velocity.x * dt, m_Velocity.y * dt, 0f);
            }
            if (m_HasMoveRotation)
            {
                rotation = m_MoveRotation;
                m_HasMoveRotation = false;
            }
            else if (m_AngularVelocity != 0f)
            {
                t.rotation = Quaternion.AngleAxis(m_AngularVelocity * dt, Vector3.forward) * t.rotation;
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody => m_GameObject != null ? m_GameObject.GetComponentInParent<Rigidbody2D>(true) : null;

        internal bool IsSimulated => m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.IsLive
                                     && (attachedRigidbody is var rb && (rb == null || rb.simulated));

        // world shape: a circle (center, radius) or a convex polygon (world corners)
        internal abstract bool IsCircle { get; }
        internal abstract void WorldCircle(out Vector2 center, out float radius);
        internal abstract Vector2[] WorldPolygon();
        internal abstract float ShapeInertia(float mass);

        public Bounds bounds
        {
            get
            {
                if (IsCircle) { WorldCircle(out var c, out var r); return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2 * r, 2 * r, 0f)); }
                var pts = WorldPolygon();
                if (pts.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var min = pts[0]; var max = pts[0];
                foreach (var p in pts) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
                var b = new Bounds();
                b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
                return b;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override bool IsCircle => true;
        internal override void WorldCircle(out Vector2 center, out float r)
        {
            center = transform.TransformPoint(offset);
            var s = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
        internal override Vector2[] WorldPolygon() => new Vector2[0];
        internal override float ShapeInertia(float mass)
        {
            WorldCircle(out var c, out var r);
            var rb = attachedRigidbody;
            float d2 = rb != null ? (c - (Vector2)rb.transform.position).sqrMagnitude : 0f;
            return mass * (0.5f * r * r + d2);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override bool IsCircle => false;
        internal override void WorldCircle(out Vector2 center, out float radius) { center = default; radius = 0; }
        internal override Vector2[] WorldPolygon()
        {
            var h = size * 0.5f;
            var t = transform;
            return new Vector2[]
            {
                t.TransformPoint(offset + new Vector2(-h.x, -h.y)), t.TransformPoint(offset + new Vector2(-h.x, h.y)),
                t.TransformPoint(offset + new Vector2(h.x, h.y)), t.TransformPoint(offset + new Vector2(h.x, -h.y)),
            };
        }
        internal override float ShapeInertia(float mass)
        {
            var s = Vector2.Scale(size, (Vector2)transform.lossyScale);
            return mass * (s.x * s.x + s.y * s.y) / 12f;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool autoSimulation { get; set; } = true;

        static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
        static readonly HashSet<(Collider2D, Collider2D)> s_Contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<int> s_IgnoredLayerPairs = new HashSet<int>();

        internal static void ResetState()
        {
            s_Colliders.Clear(); s_Bodies.Clear(); s_Contacts.Clear(); s_IgnoredLayerPairs.Clear();
            gravity = new Vector2(0f, -9.81f); queriesHitTriggers = true; queriesStartInColliders = true; autoSimulation = true;
        }

        internal static void Register(Component c)
        {
            if (c is Collider2D col && !s_Colliders.Contains(col)) s_Colliders.Add(col);
            else if (c is Rigidbody2D rb && !s_Bodies.Contains(rb)) s_Bodies.Add(rb);
        }
        internal static void Unregister(Component c)
        {
            if (c is Collider2D col) s_Colliders.Remove(col);
            else if (c is Rigidbody2D rb) s_Bodies.Remove(rb);
        }

        /// <summary>
        /// The ignored-pair set is only ever cleared in this stub, so this gives false for every
        /// pair of layers, whereas Unity reads the project's layer collision matrix.
        /// </summary>
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_IgnoredLayerPairs.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));

        /// <summary>Called by the loop each fixed step (also callable by hand when autoSimulation is off).</summary>
        public static bool Simulate(float step)
        {
            foreach (var rb in s_Bodies.ToArray())
                if (!rb.m_Destroyed && rb.m_GameObject.IsLive) rb.Integrate(step);
            UpdateContacts();
            return true;
        }

        static bool CanContact(Collider2D a, Collider2D b)
        {
            if (ReferenceEquals(a.m_GameObject, b.m_GameObject)) return false;
            var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            if (GetIgnoreLayerCollision(a.m_GameObject.layer, b.m_GameObject.layer)) return false;
            bool da = ra != null && ra.bodyType == RigidbodyType2D.Dynamic;
            bool db = rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
            if (da || db) return true;
            // kinematic with full kinematic contacts
            return (ra != null && ra.isKinematic && ra.useFullKinematicContacts && rb != null) || (rb != null && rb.isKinematic && rb.useFullKinematicContacts && ra != null);
        }

        /// <summary>
        /// Overlapping pairs only raise the Enter, Stay and Exit messages; bodies are never pushed
        /// apart or bounced, unlike Unity, which resolves non-trigger contacts involving dynamic
        /// bodies.
        /// </summary>
        static void UpdateContacts()
        {
            var cols = new List<Collider2D>();
            foreach (var c in s_Colliders) if (c.IsSimulated) cols.Add(c);
            var now = new HashSet<(Collider2D, Collider2D)>();
            var boundsCache = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) boundsCache[i] = cols[i].bounds;
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    if (!Intersects2D(boundsCache[i], boundsCache[j])) continue;
                    if (!CanContact(a, b)) continue;
                    if (!Overlap(a, b)) continue;
                    now.Add(Key(a, b));
                }
            // exits first (pairs no longer touching, disabled, or destroyed)
            foreach (var pair in new List<(Collider2D, Collider2D)>(s_Contacts))
                if (!now.Contains(pair))
                {
                    s_Contacts.Remove(pair);
                    Notify(pair.Item1, pair.Item2, false, true);
                }
            foreach (var pair in now)
            {
                if (pair.Item1.m_Destroyed || pair.Item2.m_Destroyed) continue;
                if (!pair.Item1.IsSimulated || !pair.Item2.IsSimulated) continue;
                if (s_Contacts.Add(pair)) Notify(pair.Item1, pair.Item2, true, false);
                else Notify(pair.Item1, pair.Item2, false, false);
            }
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        static void Notify(Collider2D a, Collider2D b, bool enter, bool exit)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string msg = trigger ? (enter ? "OnTriggerEnter2D" : exit ? "OnTriggerExit2D" : "OnTriggerStay2D")
                                 : (enter ? "OnCollisionEnter2D" : exit ? "OnCollisionExit2D" : "OnCollisionStay2D");
            SendTo(a, b, msg, trigger);
            SendTo(b, a, msg, trigger);
        }

        // to the MonoBehaviours of the collider's object, and of its rigidbody's object
        static void SendTo(Collider2D self, Collider2D other, string msg, bool trigger)
        {
            if (self.m_Destroyed || self.m_GameObject == null || !self.m_GameObject.IsLive) return;
            object arg;
            if (trigger) arg = other;
            else
            {
                var rv = (other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector2.zero) - (self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector2.zero);
                // The single contact point is the midpoint of the two colliders' bounds centers,
                // not the actual touching points that Unity reports in Collision2D.contacts.
                var cp = new ContactPoint2D { collider = other, otherCollider = self, point = (Vector2)(self.bounds.center + other.bounds.center) * 0.5f, relativeVelocity = rv };
                arg = new Collision2D { collider = other, otherCollider = self, relativeVelocity = rv, contacts = new[] { cp } };
            }
            var targets = new List<GameObject> { self.m_GameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.m_GameObject, self.m_GameObject)) targets.Add(rb.m_GameObject);
            foreach (var go in targets)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && go.IsLive)
                    {
                        var m = EngineLoop.FindMethod(mb.GetType(), msg);
                        if (m != null) EngineLoop.Send(mb, msg, arg);
                    }
        }

        // ---------------------------------------------------------------- geometry
        static bool Intersects2D(Bounds a, Bounds b)
        {
            var a0 = a.min; var a1 = a.max; var b0 = b.min; var b1 = b.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y;
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.IsCircle && b.IsCircle)
            {
                a.WorldCircle(out var ca, out var ra); b.WorldCircle(out var cb, out var rb);
                return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            }
            if (a.IsCircle || b.IsCircle)
            {
                var circle = a.IsCircle ? a : b; var poly = a.IsCircle ? b : a;
                circle.WorldCircle(out var c, out var r);
                var pts = poly.WorldPolygon();
                if (PolygonContains(pts, c)) return true;
                for (int i = 0; i < pts.Length; i++)
                    if (SegmentDistanceSq(c, pts[i], pts[(i + 1) % pts.Length]) <= r * r) return true;
                return false;
            }
            return PolygonsOverlap(a.WorldPolygon(), b.WorldPolygon());
        }

        internal static bool ShapeContains(Collider2D c, Vector2 p)
        {
            if (c.IsCircle) { c.WorldCircle(out var center, out var r); return (p - center).sqrMagnitude <= r * r; }
            return PolygonContains(c.WorldPolygon(), p);
        }

        static float SegmentDistanceSq(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a; float len = ab.sqrMagnitude;
            float t = len > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return (a + ab * t - p).sqrMagnitude;
        }

        static bool PolygonContains(Vector2[] pts, Vector2 p)
        {
            if (pts.Length < 3) return false;
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
                if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            if (inside) return true;
            for (int i = 0; i < pts.Length; i++) if (SegmentDistanceSq(p, pts[i], pts[(i + 1) % pts.Length]) < 1e-10f) return true;
            return false;
        }

        static bool PolygonsOverlap(Vector2[] a, Vector2[] b)
        {
            if (a.Length < 2 || b.Length < 2) return false;
            return !HasSeparatingAxis(a, b) && !HasSeparatingAxis(b, a);
        }
        static bool HasSeparatingAxis(Vector2[] a, Vector2[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                var e = a[(i + 1) % a.Length] - a[i];
                var n = new Vector2(-e.y, e.x);
                if (n.sqrMagnitude < 1e-12f) continue;
                float amin = float.MaxValue, amax = float.MinValue, bmin = float.MaxValue, bmax = float.MinValue;
                foreach (var p in a) { float d = Vector2.Dot(p, n); amin = Math.Min(amin, d); amax = Math.Max(amax, d); }
                foreach (var p in b) { float d = Vector2.Dot(p, n); bmin = Math.Min(bmin, d); bmax = Math.Max(bmax, d); }
                if (amax < bmin || bmax < amin) return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- queries
        static IEnumerable<Collider2D> Queryable(int layerMask)
        {
            foreach (var c in s_Colliders.ToArray())
                if (c.IsSimulated && (!c.isTrigger || queriesHitTriggers) && ((1 << c.m_GameObject.layer) & layerMask) != 0) yield return c;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => Raycast(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity);
        /// <summary>
        /// minDepth and maxDepth are ignored in this stub, so colliders at any Z are hit; Unity
        /// only returns colliders whose Z position lies between the two values.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f) direction = Vector2.zero; else direction = direction.normalized;
            foreach (var c in Queryable(layerMask))
                if (RayHit(c, origin, direction, distance, out var hit)) hits.Add(hit);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        static bool RayHit(Collider2D c, Vector2 o, Vector2 d, float maxDist, out RaycastHit2D hit)
        {
            hit = default;
            if (ShapeContains(c, o))
            {
                if (!queriesStartInColliders) return false;
                hit = new RaycastHit2D { collider = c, point = o, normal = -d, distance = 0f, fraction = 0f, centroid = o };
                return true;
            }
            if (d == Vector2.zero) return false;
            float best = float.PositiveInfinity; Vector2 normal = default;
            if (c.IsCircle)
            {
                c.WorldCircle(out var center, out var r);
                var m = o - center;
                float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
                float disc = b * b - cc;
                if (disc < 0f) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f) return false;
                best = t; normal = (o + d * t - center).normalized;
            }
            else
            {
                var pts = c.WorldPolygon();
                for (int i = 0; i < pts.Length; i++)
                {
                    var a = pts[i]; var e = pts[(i + 1) % pts.Length] - a;
                    float denom = d.x * e.y - d.y * e.x;
                    if (Math.Abs(denom) < 1e-12f) continue;
                    var ao = a - o;
                    float t = (ao.x * e.y - ao.y * e.x) / denom;
                    float u = (ao.x * d.y - ao.y * d.x) / denom;
                    if (t >= 0f && u >= 0f && u <= 1f && t < best)
                    {
                        best = t;
                        var n = new Vector2(e.y, -e.x).normalized;
                        normal = Vector2.Dot(n, d) > 0 ? -n : n;
                    }
                }
                if (float.IsPositiveInfinity(best)) return false;
            }
            if (best > maxDist) return false;
            var p = o + d * best;
            hit = new RaycastHit2D { collider = c, point = p, normal = normal, distance = best, fraction = float.IsInfinity(maxDist) ? 0f : best / Math.Max(maxDist, 1e-6f), centroid = p };
            return true;
        }
    }
}
