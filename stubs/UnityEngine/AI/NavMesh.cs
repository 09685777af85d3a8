// Stand-in for the Unity engine's navigation (UnityEngine.AI). There is no navmesh: an enabled
// agent walks straight toward its destination at its speed each frame, stopping within its
// stopping distance; an obstacle keeps the state code sets; the triangulation is empty.
namespace UnityEngine.AI
{
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 destination_;
        bool hasPath;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 destination { get { return hasPath ? destination_ : transform.position; } set { SetDestination(value); } }
        float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination_) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            if (!enabled) return false;
            destination_ = target;
            hasPath = true;
            return true;
        }

        void Update()
        {
            if (!hasPath || remainingDistance <= stoppingDistance) { velocity = Vector3.zero; return; }
            Vector3 next = Vector3.MoveTowards(transform.position, destination_, speed * Time.deltaTime);
            velocity = (next - transform.position) / Time.deltaTime;
            transform.position = next;
        }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public static class NavMesh
    {
        /// <summary>There is no baked navmesh: no triangles.</summary>
        public static NavMeshTriangulation CalculateTriangulation() { return new NavMeshTriangulation { vertices = new Vector3[0], indices = new int[0] }; }
    }

    public class NavMeshObstacle : Behaviour
    {
        public float radius { get; set; } = 0.5f;
    }
}
