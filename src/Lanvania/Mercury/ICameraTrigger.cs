/*
 * Raises CameraButtonPressed, with no arguments, when the camera button is pressed.
 */
using System;

namespace Lanvania.Mercury
{
    public interface ICameraTrigger
    {
        event Action CameraButtonPressed;
    }
}
