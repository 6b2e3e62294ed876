// Stand-in for Unity 5's UnityEngine.BoxCollider: a box-shaped collider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
    }
}
