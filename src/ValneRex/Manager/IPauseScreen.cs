/*
 * Shows a pause screen in one of four modes and reports its No, Retry, Continue and Exit buttons,
 * each with one event when a press begins and another when the press completes.
 */
using System;

namespace ValneRex.Manager
{
    /// <summary>
    /// Pause is value 0, the value an unset PauseScreenMode holds.
    /// </summary>
    public enum PauseScreenMode
    {
        Pause,
        Retry,
        Activity,
        Error
    }

    public interface IPauseScreen : ISpritesUsed
    {
        event EventHandler<PauseScreenClickedEventArgs> NoPressBegan;
        event EventHandler<PauseScreenClickedEventArgs> NoPressed;
        event EventHandler<PauseScreenClickedEventArgs> RetryPressBegan;
        event EventHandler<PauseScreenClickedEventArgs> RetryPressed;
        event EventHandler<PauseScreenClickedEventArgs> ContinuePressBegan;
        event EventHandler<PauseScreenClickedEventArgs> ContinuePressed;
        event EventHandler<PauseScreenClickedEventArgs> ExitPressBegan;
        event EventHandler<PauseScreenClickedEventArgs> ExitPressed;

        void Show(PauseScreenMode mode);
    }
}
