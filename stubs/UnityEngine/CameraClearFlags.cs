// Stand-in for Unity 5's UnityEngine.CameraClearFlags: what a camera clears before drawing.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox,
        Depth
    }
}
