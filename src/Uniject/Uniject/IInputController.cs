using System;
using ValneRex.Manager;

namespace Uniject
{
    /// <summary>
    /// Reports presses of the mouse or a finger, where they go, and the protected key
    /// combinations.
    /// </summary>
    public interface IInputController
    {
        event EventHandler<InputControllerEventArgs> InputBegan;

        event EventHandler<InputControllerEventArgs> InputPressMoved;

        event EventHandler<InputControllerEventArgs> InputEnded;

        /// <summary>
        /// The pointer moved with nothing pressed.
        /// </summary>
        event EventHandler<InputControllerEventArgs> InputMoved;

        event EventHandler<ProtectedKeysEventArgs> ProtectedKeys;
    }
}
