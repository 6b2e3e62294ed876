// Stand-in for Unity 5's UnityEngine.UI.Navigation: how keyboard navigation moves between controls.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None,
            Automatic
        }

        public Mode mode { get; set; }
    }
}
