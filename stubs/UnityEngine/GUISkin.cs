// Stand-in for Unity 5's UnityEngine.GUISkin: the styles of the GUI controls.
namespace UnityEngine
{
    public sealed class GUISkin : Object
    {
        public GUIStyle textArea { get; set; } = new GUIStyle();
    }
}
