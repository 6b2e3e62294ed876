// Stand-in for Unity 5's UnityEngine.NavMeshAgent: path-finding movement; with no navigation mesh, Warp places the object and the agent never moves.
namespace UnityEngine
{
    public sealed class NavMeshAgent : Behaviour
    {
        public Vector3 desiredVelocity
        {
            get { return Vector3.zero; }
        }

        public bool SetDestination(Vector3 target)
        {
            return false;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }
    }
}
