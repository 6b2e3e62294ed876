// Stand-in for Unity 5's UnityEngine.ScreenOrientation: how the screen is turned.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        LandscapeLeft
    }
}
