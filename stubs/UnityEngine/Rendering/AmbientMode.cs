// Stand-in for Unity 5's UnityEngine.Rendering.AmbientMode: where a scene's ambient light comes from.
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Flat
    }
}
