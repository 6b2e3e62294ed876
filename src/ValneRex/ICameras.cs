/*
 * Exposes the main, 2D, UI and overlay-screen cameras as read-only properties.
 */
using ValneRex.Primitives;

namespace ValneRex
{
    public interface ICameras
    {
        ICamera Main { get; }
        ICamera Camera2D { get; }
        ICamera CameraUI { get; }
        ICamera CameraOverlayScreen { get; }
    }

}
