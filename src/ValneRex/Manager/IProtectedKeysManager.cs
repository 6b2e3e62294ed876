/*
 * Exposes an enable flag and events for toggling, skipping or replaying an activity, interruption,
 * time-out and debug-status toggling.
 */
using System;

namespace ValneRex.Manager
{
    public interface IProtectedKeysManager
    {
        bool IsEnabled { get; set; }

        event EventHandler<ProtectedKeysToggledEventArgs> Toggled;

        event EventHandler<ProtectedKeysEventArgs> ActivitySkipped;

        event EventHandler<ProtectedKeysEventArgs> ReplayActivity;

        event EventHandler Interrupted;

        event EventHandler TimedOut;

        event EventHandler DebugStatusToggled;
    }
}
