// Stand-in for Unity 5's UnityEngine.Physics: no physics simulation; rays hit nothing.
namespace UnityEngine
{
    public sealed class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
