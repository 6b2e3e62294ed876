using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// The display the application runs on.
    /// </summary>
    public interface IScreen
    {
        float DPI { get; }

        int Width { get; }

        int Height { get; }

        bool FullScreen { get; }

        ScreenOrientation Orientation { get; }
    }
}
