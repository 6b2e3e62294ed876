// Stand-in for Unity 5's UnityEngine.TextureWrapMode: how a texture is sampled past its edges.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }
}
