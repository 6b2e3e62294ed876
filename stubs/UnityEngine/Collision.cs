// Stand-in for Unity 5's UnityEngine.Collision: what OnCollision messages receive; none is sent in the stand-in.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
    }
}
