// Stand-in for UnityEngine.AI (NavMesh, NavMeshAgent, NavMeshPath, NavMeshHit, NavMeshSurface): there is no navigation mesh, so
// queries find nothing, paths come back invalid with no corners and an agent is never on the mesh; the agent holds its values.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        public NavMeshPathStatus status => NavMeshPathStatus.PathInvalid;
        public int GetCornersNonAlloc(Vector3[] results) => 0;
    }

    public struct NavMeshHit
    {
        public Vector3 position => default;
        public float distance => 0f;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) { hit = default; return false; }
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask) { hit = default; return false; }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path) => false;
    }

    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] bool m_UpdatePosition = true, m_UpdateRotation = true;
        public bool isOnNavMesh => false;
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathInvalid;
        public NavMeshPath path => new NavMeshPath();
        public bool isStopped { get; set; }
        public bool updatePosition { get => m_UpdatePosition; set => m_UpdatePosition = value; }
        public bool updateRotation { get => m_UpdateRotation; set => m_UpdateRotation = value; }
        public Vector3 nextPosition { get; set; }
        public bool SetDestination(Vector3 target) => false;
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => false;
        public bool Warp(Vector3 newPosition) => false;
        public void ResetPath() { }
    }

    // Builds no mesh.
    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}
