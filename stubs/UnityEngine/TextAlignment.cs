// Stand-in for Unity 5's UnityEngine.TextAlignment: how lines of text line up.
namespace UnityEngine
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
