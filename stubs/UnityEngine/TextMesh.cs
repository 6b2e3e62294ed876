// Stand-in for Unity 5's UnityEngine.TextMesh: 3D text; its settings are only remembered.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        /// <summary>
        /// Setting text here only stores the string, while Unity also rebuilds the text's displayed
        /// mesh.
        /// </summary>
        public string text { get; set; }

        public TextAnchor anchor { get; set; }

        public TextAlignment alignment { get; set; }

        public int fontSize { get; set; }

        public float characterSize { get; set; } = 1f;

        public Font font { get; set; }

        public FontStyle fontStyle { get; set; }

        public float lineSpacing { get; set; } = 1f;

        public float offsetZ { get; set; }

        public bool richText { get; set; } = true;

        public float tabSize { get; set; } = 4f;
    }
}
