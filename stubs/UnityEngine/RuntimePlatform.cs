// Stand-in for Unity 5's UnityEngine.RuntimePlatform: the platforms the player can run on.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer,
        MetroPlayerX64
    }
}
