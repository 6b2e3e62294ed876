// Stand-in for Unity 5's UnityEngine.MeshFilter: holds the mesh a MeshRenderer draws.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
