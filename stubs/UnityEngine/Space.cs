// Stand-in for Unity 5's UnityEngine.Space: whether a transform moves in its own axes or the world's.
namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }
}
