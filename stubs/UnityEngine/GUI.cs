// Stand-in for Unity 5's UnityEngine.GUI: the immediate-mode GUI; nothing is drawn and there is no keyboard, so a text area gives back its text unchanged.
namespace UnityEngine
{
    public sealed class GUI
    {
        private static readonly GUISkin _skin = new GUISkin();

        public static GUISkin skin
        {
            get { return _skin; }
        }

        public static bool enabled { get; set; } = true;

        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
        {
            return text;
        }
    }
}
