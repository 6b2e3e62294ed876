// Stand-in for Unity 5's UnityEngine.TextAnchor: where text sits relative to its position.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        MiddleCenter
    }
}
