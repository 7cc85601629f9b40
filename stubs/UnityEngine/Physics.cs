// Stand-in for UnityEngine physics (Physics, RaycastHit, LayerMask, colliders, Rigidbody, Collision, the batched cast commands) and Gizmos:
// the queries (raycasts, sphere and capsule casts, their batch commands, overlaps) answer from the enabled box, sphere and capsule
// colliders of active objects in the loaded scenes, as plain geometry; no contacts are computed and nothing collides. At the physics
// step (after FixedUpdate) each non-kinematic body falls with gravity, slows with its drag and moves by its velocity (constraints hold).
// Trigger and collision messages are delivered when a caller raises them (StandIn.Engine.RaiseTrigger / RaiseCollision).
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        // The engine's built-in layers; the game's own layers are named by number in its code.
        static readonly string[] s_builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { var i = Array.IndexOf(s_builtIn, n); if (n != null && i >= 0) mask |= 1 << i; }
            return mask;
        }
    }

    // Unmanaged, as the engine's (the batch commands write it into native memory): the collider is held by its instance id.
    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal int m_Collider;
        public Vector3 point { get => m_Point; internal set => m_Point = value; }
        public Vector3 normal { get => m_Normal; internal set => m_Normal = value; }
        public float distance { get => m_Distance; internal set => m_Distance = value; }
        public Collider collider { get => Physics.ColliderById(m_Collider); internal set => m_Collider = Physics.IdOf(value); }
        // The collider's body (on its object or the nearest parent); the transform is the body's when there is one, as in the engine.
        public Rigidbody rigidbody => collider != null ? collider.Body : null;
        public Transform transform { get { var b = rigidbody; return b != null ? b.transform : collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        internal Rigidbody Body { get { for (var t = transform; t != null; t = t.parent) { var b = t.GetComponent<Rigidbody>(); if (b != null) return b; } return null; } }
        // The world-space box around the shape (the shape's local box, turned and scaled with the transform).
        internal virtual void LocalBox(out Vector3 center, out Vector3 extents) { center = Vector3.zero; extents = Vector3.zero; }
        // The nearest point of the shape to the position (the position itself when inside).
        public Vector3 ClosestPoint(Vector3 position)
        {
            var t = transform;
            var local = t.InverseTransformPoint(position);
            return t.TransformPoint(LocalClosest(local));
        }
        internal virtual Vector3 LocalClosest(Vector3 p) { LocalBox(out var c, out var e); return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z)); }
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            LocalBox(out var c, out var e);
            var t = transform; var s = t.lossyScale; var r = t.rotation;
            e = new Vector3(Mathf.Abs(e.x * s.x), Mathf.Abs(e.y * s.y), Mathf.Abs(e.z * s.z));
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var ext = new Vector3(
                Mathf.Abs(ax.x) * e.x + Mathf.Abs(ay.x) * e.y + Mathf.Abs(az.x) * e.z,
                Mathf.Abs(ax.y) * e.x + Mathf.Abs(ay.y) * e.y + Mathf.Abs(az.y) * e.z,
                Mathf.Abs(ax.z) * e.x + Mathf.Abs(ay.z) * e.y + Mathf.Abs(az.z) * e.z);
            var wc = t.TransformPoint(c);
            return new Vector3(Mathf.Clamp(position.x, wc.x - ext.x, wc.x + ext.x), Mathf.Clamp(position.y, wc.y - ext.y, wc.y + ext.y), Mathf.Clamp(position.z, wc.z - ext.z, wc.z + ext.z));
        }
    }
    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = m_Center; e = Vector3.one * m_Radius; }
    }
    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }
        internal override void LocalBox(out Vector3 c, out Vector3 e)
        {
            c = m_Center; e = Vector3.one * m_Radius;
            var half = Mathf.Max(m_Height * 0.5f, m_Radius);
            if (m_Direction == 0) e.x = half; else if (m_Direction == 2) e.z = half; else e.y = half;
        }
    }
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = m_Center; e = m_Size * 0.5f; }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    // Its position and rotation are its transform's; the physics step moves it (no contact stops it).
    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true, m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;
        [SerializeField] CollisionDetectionMode m_CollisionDetection;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public CollisionDetectionMode collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        internal void Step(float dt)
        {
            if (m_IsKinematic || dt <= 0f) return;
            var v = velocity;
            if (m_UseGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - m_Drag * dt);
            var c = m_Constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            transform.position += v * dt;
            var w = angularVelocity * Mathf.Clamp01(1f - m_AngularDrag * dt);
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            angularVelocity = w;
            if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        // A force changes the velocity as the engine's next step would (Force and Acceleration over one fixed step).
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / m_Mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m_Mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        // Its share in moving the body (no torque: the stand-in keeps no inertia).
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
    }

    // What a raised collision message carries: the other object and the contact points the caller gives.
    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];
        public Collider collider => m_Collider;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public ContactPoint[] contacts => m_Contacts;
    }

    // Batched casts, run when their handle is completed: result i is command i's nearest hit (as a single cast: not a collider
    // the shape starts in), or an empty RaycastHit (null collider) where it hits nothing.
    public struct SpherecastCommand
    {
        public Vector3 origin { get; set; }
        public float radius { get; set; }
        public Vector3 direction { get; set; }
        public float distance { get; set; }
        public int layerMask { get; set; }
        public SpherecastCommand(Vector3 origin, float radius, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers)
        { this.origin = origin; this.radius = radius; this.direction = direction; this.distance = distance; this.layerMask = layerMask; }
        public static JobHandle ScheduleBatch(NativeArray<SpherecastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
            => Physics.Batch(results, commands.Length, i => { var c = commands[i]; return Physics.Nearest(c.origin, c.origin, c.radius, c.direction, c.distance, c.layerMask); }, dependsOn);
    }
    public struct CapsulecastCommand
    {
        internal Vector3 point1, point2;
        internal float radius;
        public Vector3 direction { get; set; }
        public float distance { get; set; }
        public int layerMask { get; set; }
        public CapsulecastCommand(Vector3 p1, Vector3 p2, float radius, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers)
        { point1 = p1; point2 = p2; this.radius = radius; this.direction = direction; this.distance = distance; this.layerMask = layerMask; }
        public static JobHandle ScheduleBatch(NativeArray<CapsulecastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
            => Physics.Batch(results, commands.Length, i => { var c = commands[i]; return Physics.Nearest(c.point1, c.point2, c.radius, c.direction, c.distance, c.layerMask); }, dependsOn);
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        internal const int DefaultRaycastLayers = ~(1 << 2);

        // One physics step of dt seconds for every non-kinematic body of an active object.
        internal static void Step(float dt)
        {
            foreach (var o in Object.FindObjectsOfType<Rigidbody>()) o.Step(dt);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = Nearest(origin, origin, 0f, direction, maxDistance, layerMask);
            return hitInfo.m_Collider != 0;
        }
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Fill(results, Casts(origin, origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, true));
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Fill(results, Casts(origin, origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true));
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Fill(results, Casts(point1, point2, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true));
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var found = Overlaps(position, position, radius, layerMask, queryTriggerInteraction);
            int n = Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, n);
            return n;
        }
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius)
            => Overlaps(point0, point1, radius, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray();

        // ---- the queries, as plain geometry ----
        // The colliders a query sees: enabled, of an active object in a loaded scene, on a layer of the mask, and not a trigger when
        // the query ignores them (UseGlobal hits triggers, the engine's default).
        static List<Shape> Shapes(int layerMask, QueryTriggerInteraction q)
        {
            var list = new List<Shape>();
            foreach (var c in s_batchColliders ?? Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)
                    && (c is BoxCollider || c is SphereCollider || c is CapsuleCollider))
                    list.Add(new Shape(c));
            return list;
        }
        static List<Collider> Overlaps(Vector3 p, Vector3 q, float radius, int layerMask, QueryTriggerInteraction qti)
        {
            var found = new List<Collider>();
            foreach (var s in Shapes(layerMask, qti))
                if (s.Gap(p, q, out _, out _) - s.r <= radius) found.Add(s.c);
            return found;
        }
        // Every collider the shape (the segment p-q grown by radius; a ray when radius is 0) meets along its path, nearest first.
        // A cast that starts overlapping a collider reports it (atStart) at distance 0, point zero and normal against the path, as
        // the engine's all-hits casts do; a ray never hits a collider it starts in.
        static List<RaycastHit> Casts(Vector3 p, Vector3 q, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction qti, bool atStart)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f || maxDistance < 0f) return hits;
            var dir = direction.normalized;
            foreach (var s in Shapes(layerMask, qti))
                if (s.Sweep(p, q, radius, dir, maxDistance, out var hit, out bool inside) && (!inside || atStart && radius > 0f)) { hit.collider = s.c; hits.Add(hit); }
            hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
            return hits;
        }
        // A single cast's answer: the nearest collider met on the path (not one the shape starts in), or an empty hit.
        internal static RaycastHit Nearest(Vector3 p, Vector3 q, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = Casts(p, q, radius, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false);
            return hits.Count > 0 ? hits[0] : default;
        }
        static int Fill(RaycastHit[] results, List<RaycastHit> hits)
        {
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }
        // A batch's casts share the colliders found once as it runs.
        static Collider[] s_batchColliders;
        internal static JobHandle Batch(NativeArray<RaycastHit> results, int count, Func<int, RaycastHit> cast, JobHandle dependsOn)
            => JobHandle.Schedule(() =>
            {
                s_batchColliders = Object.FindObjectsOfType<Collider>();
                try { for (int i = 0; i < results.Length; i++) results[i] = i < count ? cast(i) : default; }
                finally { s_batchColliders = null; }
            }, dependsOn);

        // A hit names its collider by instance id; the colliders hits have named are kept to be found again.
        static readonly Dictionary<int, Collider> s_hitColliders = new Dictionary<int, Collider>();
        static int s_pruneAt = 1024;
        internal static int IdOf(Collider c)
        {
            if (Object.IsNull(c)) return 0;
            if (s_hitColliders.Count >= s_pruneAt)
            {
                foreach (var id in new List<int>(s_hitColliders.Keys)) if (Object.IsNull(s_hitColliders[id])) s_hitColliders.Remove(id);
                s_pruneAt = Math.Max(1024, s_hitColliders.Count * 2);
            }
            s_hitColliders[c.m_id] = c;
            return c.m_id;
        }
        internal static Collider ColliderById(int id) => id != 0 && s_hitColliders.TryGetValue(id, out var c) ? c : null;

        // A collider's shape in world space: a box (center a, rotation, half extents), or a capsule (the segment a-b grown by r;
        // a sphere when a == b), placed, turned and scaled by its transform (the radius scaled by the largest scale across the axis).
        readonly struct Shape
        {
            public readonly Collider c;
            readonly bool box;
            readonly Vector3 a, b, ext;
            readonly Quaternion rot;
            public readonly float r;
            public Shape(Collider c)
            {
                this.c = c;
                c.LocalBox(out var center, out var e);
                var t = c.transform; var ls = t.lossyScale;
                var s = new Vector3(Mathf.Abs(ls.x), Mathf.Abs(ls.y), Mathf.Abs(ls.z));
                a = b = t.TransformPoint(center); rot = t.rotation; ext = Vector3.zero; r = 0f;
                box = c is BoxCollider;
                if (box) ext = Vector3.Scale(e, s);
                else if (c is SphereCollider) r = e.x * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
                else
                {
                    int d = ((CapsuleCollider)c).direction;
                    r = ((CapsuleCollider)c).radius * Mathf.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
                    var axis = Vector3.zero; axis[d] = 1f;
                    var half = (rot * axis) * Mathf.Max(Mathf.Max(e[d] * s[d], r) - r, 0f);
                    b = a + half; a -= half;
                }
            }
            // The nearest point of the box, or of the segment, to p.
            Vector3 Closest(Vector3 p)
            {
                if (box)
                {
                    var l = Quaternion.Inverse(rot) * (p - a);
                    return a + rot * new Vector3(Mathf.Clamp(l.x, -ext.x, ext.x), Mathf.Clamp(l.y, -ext.y, ext.y), Mathf.Clamp(l.z, -ext.z, ext.z));
                }
                var ab = b - a; var len2 = ab.sqrMagnitude;
                return len2 == 0f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            }
            // The distance from the segment p-q to the box or segment, with the two nearest points (a golden-section search along
            // p-q: the distance is convex along it).
            public float Gap(Vector3 p, Vector3 q, out Vector3 onPath, out Vector3 onShape)
            {
                float lo = 0f, hi = 1f;
                if (p != q)
                    for (int i = 0; i < 32; i++)
                    {
                        float m1 = hi - (hi - lo) * 0.618034f, m2 = lo + (hi - lo) * 0.618034f;
                        var p1 = Vector3.Lerp(p, q, m1); var p2 = Vector3.Lerp(p, q, m2);
                        if ((p1 - Closest(p1)).sqrMagnitude <= (p2 - Closest(p2)).sqrMagnitude) hi = m2; else lo = m1;
                    }
                onPath = Vector3.Lerp(p, q, (lo + hi) * 0.5f);
                onShape = Closest(onPath);
                return (onPath - onShape).magnitude;
            }
            // The first touch of the segment p-q grown by radius, moved along dir up to max, with this shape. The clearance along
            // the path is convex, so Newton's steps toward its root start short of the touch and stay short of it. inside: the
            // shape starts overlapping it (hit then at distance 0, point zero, normal against the path).
            public bool Sweep(Vector3 p, Vector3 q, float radius, Vector3 dir, float max, out RaycastHit hit, out bool inside)
            {
                hit = default;
                inside = false;
                if (radius == 0f && box) return Ray(p, dir, max, ref hit, out inside);
                float t = 0f;
                var n = Vector3.zero;
                for (int i = 0; i < 64; i++)
                {
                    float gap = Gap(p + dir * t, q + dir * t, out var onPath, out var onShape);
                    float clearance = gap - r - radius;
                    if (i == 0 && clearance <= 0f) { inside = true; hit.m_Normal = -dir; return true; }
                    if (gap > 0f) n = (onPath - onShape) / gap;
                    if (clearance <= 1e-4f) { hit.m_Distance = t; hit.m_Normal = n; hit.m_Point = onShape + n * r; return true; }
                    float approach = -Vector3.Dot(dir, n);
                    if (approach <= 1e-6f) return false;
                    t += clearance / approach;
                    if (t > max) return false;
                }
                return false;
            }
            // A ray against the box: its slabs, in the box's own axes.
            bool Ray(Vector3 o, Vector3 dir, float max, ref RaycastHit hit, out bool inside)
            {
                var inv = Quaternion.Inverse(rot);
                Vector3 lo = inv * (o - a), ld = inv * dir;
                inside = Mathf.Abs(lo.x) <= ext.x && Mathf.Abs(lo.y) <= ext.y && Mathf.Abs(lo.z) <= ext.z;
                if (inside) { hit.m_Normal = -dir; return true; }
                float near = float.NegativeInfinity, far = float.PositiveInfinity; int axis = -1;
                for (int k = 0; k < 3; k++)
                {
                    if (ld[k] == 0f) { if (Mathf.Abs(lo[k]) > ext[k]) return false; continue; }
                    float t1 = (-ext[k] - lo[k]) / ld[k], t2 = (ext[k] - lo[k]) / ld[k];
                    if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                    if (t1 > near) { near = t1; axis = k; }
                    far = Mathf.Min(far, t2);
                }
                if (axis < 0 || near > far || near < 0f || near > max) return false;
                var n = Vector3.zero; n[axis] = ld[axis] > 0f ? -1f : 1f;
                hit.m_Distance = near; hit.m_Point = o + dir * near; hit.m_Normal = rot * n;
                return true;
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Assertions
{
    // Only the namespace is named by the parts (no member is called).
    public static class Assert { }
}
