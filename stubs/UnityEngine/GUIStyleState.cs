// Stand-in for Unity 5's UnityEngine.GUIStyleState: the look of a GUI control in one state.
namespace UnityEngine
{
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }
}
