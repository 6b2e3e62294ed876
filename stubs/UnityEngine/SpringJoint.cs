// Stand-in for Unity 5's UnityEngine.SpringJoint: a spring between rigidbodies, only remembered.
namespace UnityEngine
{
    public sealed class SpringJoint : Component
    {
        public float spring { get; set; }
    }
}
