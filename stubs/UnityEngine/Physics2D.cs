// Stand-in for the Unity engine: 2D physics enough to play. Rigidbody2D (velocity, angular velocity,
// forces, torque, drag, gravity, body type) integrated each fixed step, moving its transform;
// CircleCollider2D / BoxCollider2D / PolygonCollider2D (offset, size with the transform's scale and
// rotation, trigger, enabled, bounds); OnTriggerEnter2D / Stay2D / Exit2D and OnCollisionEnter2D /
// Stay2D / Exit2D between overlapping colliders (no collision response); Physics2D.Raycast; LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
    public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
            // the game's layers
            s_Names[8] = "Player"; s_Names[9] = "Target"; s_Names[10] = "Track"; s_Names[11] = "GunUI";
        }

        /// <summary>Host: name a user layer (8..31); the game's Player, Target, Track and GunUI are 8, 9, 10, 11.</summary>
        public static void DefineLayer(int layer, string name) { s_Names[layer] = name; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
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
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
        public Vector2 relativeVelocity { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; internal set; }
        public bool enabled => true;
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public int contactCount => contacts.Length;
        public ContactPoint2D GetContact(int index) => contacts[index];
        public int GetContacts(ContactPoint2D[] buffer) { int n = Math.Min(buffer.Length, contacts.Length); Array.Copy(contacts, buffer, n); return n; }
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
        public bool useAutoMass { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get => m_BodyType; set { m_BodyType = value; if (value == RigidbodyType2D.Static) { m_Velocity = Vector2.zero; m_AngularVelocity = 0f; } } }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        public RigidbodyConstraints2D constraints { get; set; }
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        public bool useFullKinematicContacts { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Vector2 centerOfMass { get; set; }
        public Vector2 worldCenterOfMass => position + centerOfMass;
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

        public Vector2 position { get => transform.position; set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); } }
        public float rotation { get => transform.eulerAngles.z; set { var e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); } }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force / Math.Max(mass, 1e-4f);
            else m_Force += force;
        }
        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(relativeForce), mode);
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            var r = position - worldCenterOfMass;
            AddTorque((r.x * force.y - r.y * force.x), mode);
        }
        public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_AngularVelocity += torque / Math.Max(inertia, 1e-6f) * Mathf.Rad2Deg;
            else m_Torque += torque;
        }
        public void MovePosition(Vector2 position) { m_HasMovePosition = true; m_MovePosition = position; }
        public void MoveRotation(float angle) { m_HasMoveRotation = true; m_MoveRotation = angle; }
        public void MoveRotation(Quaternion rotation) => MoveRotation(rotation.eulerAngles.z);
        public Vector2 GetPoint(Vector2 point) => transform.InverseTransformPoint(point);
        public Vector2 GetRelativePoint(Vector2 relativePoint) => transform.TransformPoint(relativePoint);
        public Vector2 GetPointVelocity(Vector2 point) => m_Velocity;

        bool m_Sleeping;
        public bool IsSleeping() => m_Sleeping;
        public bool IsAwake() => !m_Sleeping;
        public void Sleep() { m_Sleeping = true; }
        public void WakeUp() { m_Sleeping = false; }

        public bool IsTouching(Collider2D collider) => Physics2D.AreTouching(this, collider);
        public bool OverlapPoint(Vector2 point)
        {
            foreach (var c in m_GameObject.GetComponentsInChildren<Collider2D>()) if (c.attachedRigidbody == this && c.OverlapPoint(point)) return true;
            return false;
        }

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
        public bool usedByEffector { get; set; }
        public bool usedByComposite { get; set; }
        public float density { get; set; } = 1f;
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public float friction => sharedMaterial != null ? sharedMaterial.friction : 0.4f;
        public float bounciness => sharedMaterial != null ? sharedMaterial.bounciness : 0f;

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

        public bool OverlapPoint(Vector2 point) => Physics2D.ShapeContains(this, point);
        public bool IsTouching(Collider2D collider) => Physics2D.AreTouching(this, collider);
        public bool IsTouchingLayers() => IsTouchingLayers(Physics2D.AllLayers);
        public bool IsTouchingLayers(int layerMask) => Physics2D.IsTouchingLayers(this, layerMask);
        public Vector2 ClosestPoint(Vector2 position) => bounds.ClosestPoint(position);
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
        public float edgeRadius { get; set; }
        public bool autoTiling { get; set; }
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

    /// <summary>Its points' convex hull is used for overlaps.</summary>
    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> m_Paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) } };
        public Vector2[] points { get => m_Paths.Count > 0 ? m_Paths[0] : new Vector2[0]; set { if (m_Paths.Count == 0) m_Paths.Add(value); else m_Paths[0] = value; } }
        public int pathCount { get => m_Paths.Count; set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); while (m_Paths.Count > value) m_Paths.RemoveAt(m_Paths.Count - 1); } }
        public Vector2[] GetPath(int index) => m_Paths[index];
        public void SetPath(int index, Vector2[] points) { pathCount = Math.Max(pathCount, index + 1); m_Paths[index] = points; }
        internal override bool IsCircle => false;
        internal override void WorldCircle(out Vector2 center, out float radius) { center = default; radius = 0; }
        internal override Vector2[] WorldPolygon()
        {
            var all = new List<Vector2>();
            foreach (var path in m_Paths) foreach (var p in path) all.Add(transform.TransformPoint(offset + p));
            return Physics2D.ConvexHull(all);
        }
        internal override float ShapeInertia(float mass) { var b = bounds.size; return mass * (b.x * b.x + b.y * b.y) / 12f; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool callbacksOnDisable { get; set; } = true;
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

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) s_IgnoredLayerPairs.Add(key); else s_IgnoredLayerPairs.Remove(key);
        }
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

        internal static bool AreTouching(Collider2D a, Collider2D b) => a != null && b != null && s_Contacts.Contains(Key(a, b));
        internal static bool AreTouching(Rigidbody2D body, Collider2D b)
        {
            foreach (var pair in s_Contacts)
                if ((pair.Item1 == b && pair.Item2.attachedRigidbody == body) || (pair.Item2 == b && pair.Item1.attachedRigidbody == body)) return true;
            return false;
        }
        internal static bool IsTouchingLayers(Collider2D c, int mask)
        {
            foreach (var pair in s_Contacts)
            {
                if (pair.Item1 == c && ((1 << pair.Item2.gameObject.layer) & mask) != 0) return true;
                if (pair.Item2 == c && ((1 << pair.Item1.gameObject.layer) & mask) != 0) return true;
            }
            return false;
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

        internal static Vector2[] ConvexHull(List<Vector2> points)
        {
            if (points.Count < 3) return points.ToArray();
            points.Sort((p, q) => p.x != q.x ? p.x.CompareTo(q.x) : p.y.CompareTo(q.y));
            var hull = new Vector2[points.Count * 2]; int k = 0;
            float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
            for (int i = 0; i < points.Count; i++) { while (k >= 2 && Cross(hull[k - 2], hull[k - 1], points[i]) <= 0) k--; hull[k++] = points[i]; }
            for (int i = points.Count - 2, t = k + 1; i >= 0; i--) { while (k >= t && Cross(hull[k - 2], hull[k - 1], points[i]) <= 0) k--; hull[k++] = points[i]; }
            Array.Resize(ref hull, Math.Max(0, k - 1));
            return hull;
        }

        // ---------------------------------------------------------------- queries
        static IEnumerable<Collider2D> Queryable(int layerMask)
        {
            foreach (var c in s_Colliders.ToArray())
                if (c.IsSimulated && (!c.isTrigger || queriesHitTriggers) && ((1 << c.m_GameObject.layer) & layerMask) != 0) yield return c;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => Raycast(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity);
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

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in Queryable(layerMask)) if (ShapeContains(c, point)) return c;
            return null;
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<Collider2D>();
            foreach (var c in Queryable(layerMask)) if (ShapeContains(c, point)) list.Add(c);
            return list.ToArray();
        }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<Collider2D>();
            foreach (var c in Queryable(layerMask))
            {
                if (c.IsCircle) { c.WorldCircle(out var cc, out var r); if ((cc - point).sqrMagnitude <= (r + radius) * (r + radius)) list.Add(c); continue; }
                var pts = c.WorldPolygon();
                bool hit = PolygonContains(pts, point);
                for (int i = 0; !hit && i < pts.Length; i++) hit = SegmentDistanceSq(point, pts[i], pts[(i + 1) % pts.Length]) <= radius * radius;
                if (hit) list.Add(c);
            }
            return list.ToArray();
        }
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            var q = Quaternion.Euler(0, 0, angle); var h = size * 0.5f;
            var box = new Vector2[] { point + (Vector2)(q * new Vector2(-h.x, -h.y)), point + (Vector2)(q * new Vector2(-h.x, h.y)), point + (Vector2)(q * new Vector2(h.x, h.y)), point + (Vector2)(q * new Vector2(h.x, -h.y)) };
            foreach (var c in Queryable(layerMask))
            {
                if (c.IsCircle)
                {
                    c.WorldCircle(out var cc, out var r);
                    bool hit = PolygonContains(box, cc);
                    for (int i = 0; !hit && i < 4; i++) hit = SegmentDistanceSq(cc, box[i], box[(i + 1) % 4]) <= r * r;
                    if (hit) return c;
                }
                else if (PolygonsOverlap(box, c.WorldPolygon())) return c;
            }
            return null;
        }
    }
}
