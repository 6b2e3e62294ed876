// Stand-in for Unity 5's UnityEngine.FilterMode: how a texture is sampled between pixels.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }
}
