// Stand-in for Unity 5's UnityEngine.RaycastHit: what a ray hit; the stand-in's rays hit nothing.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Transform transform
        {
            get { return null; }
        }
    }
}
