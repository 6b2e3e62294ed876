// Stand-in for Unity 5's UnityEngine.GUIStyle: how a GUI control looks; only remembered.
namespace UnityEngine
{
    public sealed class GUIStyle
    {
        public GUIStyle()
        {
            normal = new GUIStyleState();
        }

        public GUIStyle(GUIStyle other)
        {
            font = other.font;
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public Font font { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; }
    }
}
