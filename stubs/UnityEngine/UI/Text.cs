// Stand-in for Unity 5's UnityEngine.UI.Text: a UI element showing a string.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text { get; set; }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;
    }
}
