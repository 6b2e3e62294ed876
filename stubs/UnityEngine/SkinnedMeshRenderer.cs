// Stand-in for Unity 5's UnityEngine.SkinnedMeshRenderer: the renderer of an animated mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
