// Stand-in for Unity 5's UnityEngine.Screen: a fixed 800x600 window with no reported DPI.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width
        {
            get { return 800; }
        }

        public static int height
        {
            get { return 600; }
        }

        public static float dpi
        {
            get { return 0f; }
        }

        public static bool fullScreen
        {
            get { return false; }
        }

        public static ScreenOrientation orientation
        {
            get { return ScreenOrientation.LandscapeLeft; }
        }
    }
}
