/*
 * Declares polled input for mouse, keys, axes, buttons, joysticks, touches and the accelerometer
 * in Unity's types. Keys, axes and buttons are named by strings, and mouse buttons by index. A
 * second group of members turns automation on and off and moves, presses and releases the mouse.
 */
using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Mouse, keyboard, touch and accelerometer input. The automation members let test runs press
    /// and move the mouse in place of the user.
    /// </summary>
    public interface IInput
    {
        Vector3 MousePosition { get; }

        bool AnyKey { get; }

        bool AnyKeyDown { get; }

        string InputString { get; }

        Vector3 Acceleration { get; }

        AccelerationEvent[] AccelerationEvents { get; }

        int AccelerationEventCount { get; }

        /// <summary>
        /// Touches holds InputTouch values while GetTouch returns Unity's Touch, so the two do not
        /// share a type.
        /// </summary>
        InputTouch[] Touches { get; }

        int TouchCount { get; }

        bool MultiTouchEnabled { get; }

        float GetAxis(string name);

        float GetAxisRaw(string name);

        bool GetButton(string name);

        bool GetButtonDown(string name);

        bool GetButtonUp(string name);

        bool GetKey(string name);

        bool GetKeyDown(string name);

        bool GetKeyUp(string name);

        string[] GetJoystickNames();

        bool GetMouseButton(int button);

        bool GetMouseButtonDown(int button);

        bool GetMouseButtonUp(int button);

        AccelerationEvent GetAccelerationEvent(int index);

        Touch GetTouch(int index);

        void ResetInputAxes();

        void EnableAutomation();

        void DisableAutomaton();

        /// <summary>
        /// Takes a QuaviTix Point, not the Vector3 that MousePosition reports.
        /// </summary>
        void SetMousePosition(QuaviTix.Point position);

        void PressMouseButton(int button);

        void ReleaseMouseButton(int button);
    }
}
