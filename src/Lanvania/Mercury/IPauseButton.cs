/*
 * Raises an event when the pause button is pressed.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IPauseButton
    {
        event Action PauseButtonPressed;
    }
}
