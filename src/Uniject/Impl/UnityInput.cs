/*
 * Passes Unity's static Input API through the IInput interface so game code reads input from an
 * injected object. Each member reads the live engine state at the moment it is called, so values
 * follow Unity's frame rules, such as the Down and Up queries being true only in the frame the
 * change happened. Touches copies Unity touches into InputTouch values, while GetTouch returns the
 * engine Touch as it is. The automation members have empty bodies, so calling them on this type
 * has no effect.
 */
using System.Linq;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// The live input, read from Unity's Input. Automation is done by AutomationInput, which wraps
    /// this one, so the automation members here do nothing.
    /// </summary>
    public class UnityInput : IInput
    {
        /// <summary>
        /// Screen pixel position as Unity gives it, with the origin at the bottom left.
        /// </summary>
        public Vector3 MousePosition
        {
            get { return Input.mousePosition; }
        }

        public bool AnyKey
        {
            get { return Input.anyKey; }
        }

        public bool AnyKeyDown
        {
            get { return Input.anyKeyDown; }
        }

        public string InputString
        {
            get { return Input.inputString; }
        }

        public Vector3 Acceleration
        {
            get { return Input.acceleration; }
        }

        public AccelerationEvent[] AccelerationEvents
        {
            get { return Input.accelerationEvents; }
        }

        public int AccelerationEventCount
        {
            get { return Input.accelerationEventCount; }
        }

        public InputTouch[] Touches
        {
            get
            {
                // A new array is built on every read, so callers should keep the result instead of
                // reading the property inside a loop.
                return Input.touches.Select(t => new InputTouch
                {
                    DeltaPosition = t.deltaPosition,
                    DeltaTime = t.deltaTime,
                    FingerId = t.fingerId,
                    Phase = t.phase,
                    Position = t.position,
                    TapCount = t.tapCount
                }).ToArray();
            }
        }

        public int TouchCount
        {
            get { return Input.touchCount; }
        }

        public bool MultiTouchEnabled
        {
            get { return Input.multiTouchEnabled; }
        }

        /// <summary>
        /// Unity's smoothed axis value, usually in -1 to 1. GetAxisRaw gives the value without
        /// smoothing.
        /// </summary>
        public float GetAxis(string name)
        {
            return Input.GetAxis(name);
        }

        public float GetAxisRaw(string name)
        {
            return Input.GetAxisRaw(name);
        }

        public bool GetButton(string name)
        {
            return Input.GetButton(name);
        }

        public bool GetButtonDown(string name)
        {
            return Input.GetButtonDown(name);
        }

        public bool GetButtonUp(string name)
        {
            return Input.GetButtonUp(name);
        }

        /// <summary>
        /// Takes a key name string instead of a key code, as Unity's string overload does.
        /// </summary>
        public bool GetKey(string name)
        {
            return Input.GetKey(name);
        }

        public bool GetKeyDown(string name)
        {
            return Input.GetKeyDown(name);
        }

        public bool GetKeyUp(string name)
        {
            return Input.GetKeyUp(name);
        }

        public string[] GetJoystickNames()
        {
            return Input.GetJoystickNames();
        }

        public bool GetMouseButton(int button)
        {
            return Input.GetMouseButton(button);
        }

        public bool GetMouseButtonDown(int button)
        {
            return Input.GetMouseButtonDown(button);
        }

        public bool GetMouseButtonUp(int button)
        {
            return Input.GetMouseButtonUp(button);
        }

        public AccelerationEvent GetAccelerationEvent(int index)
        {
            return Input.GetAccelerationEvent(index);
        }

        public Touch GetTouch(int index)
        {
            return Input.GetTouch(index);
        }

        public void ResetInputAxes()
        {
            Input.ResetInputAxes();
        }

        /// <summary>
        /// EnableAutomation, DisableAutomaton and the mouse simulation methods below have empty
        /// bodies, so the live input stays unchanged.
        /// </summary>
        public void EnableAutomation()
        {
        }

        public void DisableAutomaton()
        {
        }

        public void SetMousePosition(QuaviTix.Point position)
        {
        }

        public void PressMouseButton(int button)
        {
        }

        public void ReleaseMouseButton(int button)
        {
        }
    }
}
