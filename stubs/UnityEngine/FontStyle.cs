// Stand-in for Unity 5's UnityEngine.FontStyle: plain, bold or italic text.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic
    }
}
