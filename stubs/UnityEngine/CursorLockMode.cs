// Stand-in for Unity 5's UnityEngine.CursorLockMode: whether the pointer is held in the window.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked
    }
}
