/*
 * Exposes Unity's static Screen values (DPI, width, height, full-screen flag and orientation)
 * through the IScreen interface, reading each live on every call with nothing cached.
 */
using UnityEngine;

namespace Assets.Plugins.Uniject.Implementation
{
    public class UnityScreen : global::Uniject.IScreen
    {
        public float DPI
        {
            get { return Screen.dpi; }
        }

        public int Width
        {
            get { return Screen.width; }
        }

        public int Height
        {
            get { return Screen.height; }
        }

        public bool FullScreen
        {
            get { return Screen.fullScreen; }
        }
        
        public ScreenOrientation Orientation
        {
            get { return Screen.orientation; }
        }
    }
}
