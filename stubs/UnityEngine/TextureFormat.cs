// Stand-in for Unity 5's UnityEngine.TextureFormat: how a texture's pixels are stored.
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32,
        BGRA32
    }
}
