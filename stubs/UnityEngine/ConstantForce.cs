// Stand-in for Unity 5's UnityEngine.ConstantForce: a steady force on a rigidbody, only remembered.
namespace UnityEngine
{
    public sealed class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
    }
}
