// Stand-in for Unity 5's UnityEngine.Bounds: an axis-aligned box; only passed around.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 size { get; set; }
    }
}
