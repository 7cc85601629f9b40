// Stand-in for UnityEngine physics (Physics, RaycastHit, LayerMask, colliders, Rigidbody, Collision, the batched cast commands) and Gizmos:
// queries never hit and nothing collides; at the physics step (after FixedUpdate) each non-kinematic body falls with gravity, slows with
// its drag and moves by its velocity (constraints hold). Trigger and collision messages are delivered when a caller raises them
// (StandIn.Engine.RaiseTrigger / RaiseCollision).
using System;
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

    public struct RaycastHit
    {
        public Vector3 point => default;
        public Vector3 normal => default;
        public float distance => 0f;
        public Collider collider => null;
        public Transform transform => null;
        public Rigidbody rigidbody => null;
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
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

    // Batched casts (run when their handle is completed): no hit, so each result is an empty RaycastHit.
    public struct SpherecastCommand
    {
        public Vector3 origin { get; set; }
        public float radius { get; set; }
        public Vector3 direction { get; set; }
        public float distance { get; set; }
        public int layerMask { get; set; }
        public SpherecastCommand(Vector3 origin, float radius, Vector3 direction, float distance = float.MaxValue, int layerMask = -5)
        { this.origin = origin; this.radius = radius; this.direction = direction; this.distance = distance; this.layerMask = layerMask; }
        public static JobHandle ScheduleBatch(NativeArray<SpherecastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
            => Physics.NoHits(results, dependsOn);
    }
    public struct CapsulecastCommand
    {
        internal Vector3 point1, point2;
        internal float radius;
        public Vector3 direction { get; set; }
        public float distance { get; set; }
        public int layerMask { get; set; }
        public CapsulecastCommand(Vector3 p1, Vector3 p2, float radius, Vector3 direction, float distance = float.MaxValue, int layerMask = -5)
        { point1 = p1; point2 = p2; this.radius = radius; this.direction = direction; this.distance = distance; this.layerMask = layerMask; }
        public static JobHandle ScheduleBatch(NativeArray<CapsulecastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
            => Physics.NoHits(results, dependsOn);
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // One physics step of dt seconds for every non-kinematic body of an active object.
        internal static void Step(float dt)
        {
            foreach (var o in Object.FindObjectsOfType<Rigidbody>()) o.Step(dt);
        }
        internal static JobHandle NoHits(NativeArray<RaycastHit> results, JobHandle dependsOn)
            => IJobParallelForExtensions.Schedule(new NoHitJob { results = results }, results.Length, 1, dependsOn);
        struct NoHitJob : IJobParallelFor { public NativeArray<RaycastHit> results; public void Execute(int i) => results[i] = default; }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => 0;
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius) => new Collider[0];
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => 0;
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => 0;
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => 0;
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
