// Stand-in for Unity 5's UnityEngine.Collider: an object's shape for collisions; nothing collides in the stand-in.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
