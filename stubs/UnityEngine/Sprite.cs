// Stand-in for Unity 5's UnityEngine.Sprite: a 2D image; only referenced.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
