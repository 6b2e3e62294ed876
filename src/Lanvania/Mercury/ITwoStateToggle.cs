/*
 * Flips between states A and B, exposing the current and default state and raising an event when
 * the state changes.
 */
using System;

namespace Lanvania.Mercury
{
    public enum ToggleState
    {
        A,
        B
    }
    
    public interface ITwoStateToggle
    {
        event EventHandler<TwoStateToggleEventArgs> OnToggleStateChanged;

        ToggleState GetDefaultState();
        ToggleState State { get; }
        void Toggle();
    }
}
