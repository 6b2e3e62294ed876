using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Raises events for play and stop button presses.
    /// </summary>
    public interface IPlayTrigger
    {
        event Action PlayButtonPressed;
        event Action StopButtonPressed;
    }
}
