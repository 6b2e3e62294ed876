// Stand-in for Unity 5's UnityEngine.MeshRenderer: the renderer of a mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
