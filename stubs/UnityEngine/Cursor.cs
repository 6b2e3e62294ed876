// Stand-in for Unity 5's UnityEngine.Cursor: the mouse pointer's visibility and lock, only remembered.
namespace UnityEngine
{
    public sealed class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }
}
