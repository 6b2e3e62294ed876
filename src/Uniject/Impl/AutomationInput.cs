/*
 * Stands in for a real IInput so that automation can script input. While UseAutomation is false,
 * every query goes to the wrapped input; once it is true, most queries answer from values stored
 * here. Every property setter and public Set* method switches automation on. The constructor
 * prepares mouse buttons 0 to 15 and ten touch slots, and the press and release methods change a
 * mouse button and the touch slot at the same index together. Button-down and button-up edges are
 * queued when the held state changes and become one-frame results when first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    public class AutomationInput : IInput
    {
        /// <summary>
        /// Real input. It answers every query while automation is off, and GetTouch and
        /// ResetInputAxes always go to it.
        /// </summary>
        private readonly IInput _input;
        private readonly ILogger _logger;

        /// <summary>
        /// Public switch read by the getters. Setters and Set* methods turn it on; within this
        /// class, only DisableAutomaton turns it off.
        /// </summary>
        public bool UseAutomation = false;

        private Vector3 _mousePosition;
        private bool _anyKey;
        private bool _anyKeyDown;
        private string _inputString;
        private Vector3 _acceleration;
        private AccelerationEvent[] _accelerationEvents;
        private int _accelerationEventCount;
        /// <summary>
        /// Ten touch slots created in the constructor and never replaced. In automation mode,
        /// Touches hands out this array itself.
        /// </summary>
        private readonly InputTouch[] _touches;
        private bool _multiTouchEnabled;
        private string[] _joystickNames;
        private readonly Dictionary<string, float> _axis = new Dictionary<string, float>();
        private readonly Dictionary<string, float> _axisRaw = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> _button = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _buttonDown = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _buttonUp = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _key = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _keyDown = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _keyUp = new Dictionary<string, bool>();
        /// <summary>
        /// Held state for buttons 0 to 15, seeded false. In automation mode GetMouseButton reads it
        /// directly, so a button number outside that range throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, bool> _mouseButton;
        /// <summary>
        /// Buttons whose down edge has been set but not yet read. The matching up set works the
        /// same way for releases.
        /// </summary>
        private readonly HashSet<int> _pendingMouseDown = new HashSet<int>();
        private readonly HashSet<int> _pendingMouseUp = new HashSet<int>();
        /// <summary>
        /// Frame in which each button's latest down edge was first read; ReadMouseEdge compares it
        /// with the current frame.
        /// </summary>
        private readonly Dictionary<int, int> _mouseDownFrame = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _mouseUpFrame = new Dictionary<int, int>();
        private readonly Dictionary<int, AccelerationEvent> _accelerationEvent = new Dictionary<int, AccelerationEvent>();

        public AutomationInput(IInput input, ILogger logger)
        {
            _input = input;
            _logger = logger;

            // The dictionary is new, so every ContainsKey check below is false and all sixteen
            // keys, 0 to 15, are added with false.
            _mouseButton = new Dictionary<int, bool>();

            if (!_mouseButton.ContainsKey(0))
                _mouseButton.Add(0, false);

            if (!_mouseButton.ContainsKey(1))
                _mouseButton.Add(1, false);

            if (!_mouseButton.ContainsKey(2))
                _mouseButton.Add(2, false);

            if (!_mouseButton.ContainsKey(3))
                _mouseButton.Add(3, false);

            if (!_mouseButton.ContainsKey(4))
                _mouseButton.Add(4, false);

            if (!_mouseButton.ContainsKey(5))
                _mouseButton.Add(5, false);

            if (!_mouseButton.ContainsKey(6))
                _mouseButton.Add(6, false);

            if (!_mouseButton.ContainsKey(7))
                _mouseButton.Add(7, false);

            if (!_mouseButton.ContainsKey(8))
                _mouseButton.Add(8, false);

            if (!_mouseButton.ContainsKey(9))
                _mouseButton.Add(9, false);

            if (!_mouseButton.ContainsKey(10))
                _mouseButton.Add(10, false);

            if (!_mouseButton.ContainsKey(11))
                _mouseButton.Add(11, false);

            if (!_mouseButton.ContainsKey(12))
                _mouseButton.Add(12, false);

            if (!_mouseButton.ContainsKey(13))
                _mouseButton.Add(13, false);

            if (!_mouseButton.ContainsKey(14))
                _mouseButton.Add(14, false);

            if (!_mouseButton.ContainsKey(15))
                _mouseButton.Add(15, false);

            // A new array holds only nulls, so each slot gets its own InputTouch in the Canceled
            // phase, which TouchCount does not count.
            _touches = new InputTouch[10];
            for (int i = 0; i < _touches.Length; i++)
            {
                if (_touches[i] != null) continue;
                _touches[i] = new InputTouch { Phase = TouchPhase.Canceled };
            }
        }

        public Vector3 MousePosition
        {
            get
            {
                if (!UseAutomation) return _input.MousePosition;
                return _mousePosition;
            }
            set
            {
                // Writing any scripted value turns automation on, so from then on the other
                // getters also answer from stored values, not just this one.
                if (!UseAutomation)
                    UseAutomation = true;
                _mousePosition = value;
            }
        }

        public bool AnyKey
        {
            get
            {
                if (UseAutomation) return _anyKey;
                return _input.AnyKey;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _anyKey = value;
            }
        }

        public bool AnyKeyDown
        {
            get
            {
                if (UseAutomation) return _anyKeyDown;
                return _input.AnyKeyDown;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _anyKeyDown = value;
            }
        }

        public string InputString
        {
            get
            {
                if (UseAutomation) return _inputString;
                return _input.InputString;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _inputString = value;
            }
        }

        public Vector3 Acceleration
        {
            get
            {
                if (UseAutomation) return _acceleration;
                return _input.Acceleration;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _acceleration = value;
            }
        }

        public AccelerationEvent[] AccelerationEvents
        {
            get
            {
                if (UseAutomation) return _accelerationEvents;
                return _input.AccelerationEvents;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _accelerationEvents = value;
            }
        }

        public int AccelerationEventCount
        {
            get
            {
                if (UseAutomation) return _accelerationEventCount;
                return _input.AccelerationEventCount;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _accelerationEventCount = value;
            }
        }

        public InputTouch[] Touches
        {
            get
            {
                if (UseAutomation)
                {
                    return _touches;
                }
                // Copies each real Touch into a new InputTouch on every call, so changes to the
                // result do not reach the real input. In automation mode, the live internal array
                // is returned instead.
                return _input.Touches.Select(t=>new InputTouch
                    {
                        DeltaPosition = t.DeltaPosition,
                        DeltaTime = t.DeltaTime,
                        FingerId = t.FingerId,
                        Phase = t.Phase,
                        Position = t.Position,
                        TapCount = t.TapCount
                    }
                    ).ToArray();

            }
        }

        public int TouchCount
        {
            get
            {
                if (UseAutomation)
                {
                    // Counts the slots still active: Began, Moved and Stationary count, while
                    // Canceled and Ended do not. After SetPressDown(0) and SetPressDown(1) this is
                    // 2, and SetPressUp(0) drops it to 1.
                    return _touches.Count(t => t != null && t.Phase != TouchPhase.Canceled && t.Phase != TouchPhase.Ended);
                }
                return _input.TouchCount;
            }
        }

        public bool MultiTouchEnabled
        {
            get
            {
                if (UseAutomation) return _multiTouchEnabled;
                return _input.MultiTouchEnabled;
            }
            set
            {
                if (!UseAutomation)
                    UseAutomation = true;
                _multiTouchEnabled = value;
            }
        }

        public float GetAxis(string name)
        {
            if (UseAutomation)
            {
                // An unset axis reads as 0 here. The raw-axis, button and key-down getters below
                // fall back to the real input for a name that was never set.
                return _axis.ContainsKey(name) ? _axis[name] : 0;
            }
            return _input.GetAxis(name);
        }

        public float GetAxisRaw(string name)
        {
            float result;
            // A name never set through SetAxisRaw falls through to the real input even while
            // automation is on.
            if (UseAutomation && _axisRaw.TryGetValue(name, out result)) return result;
            return _input.GetAxisRaw(name);
        }

        public bool GetButton(string name)
        {
            bool result;
            if (UseAutomation && _button.TryGetValue(name, out result)) return result;
            return _input.GetButton(name);
        }

        public bool GetButtonDown(string name)
        {
            bool result;
            if (UseAutomation && _buttonDown.TryGetValue(name, out result)) return result;
            return _input.GetButtonDown(name);
        }

        public bool GetButtonUp(string name)
        {
            bool result;
            if (UseAutomation && _buttonUp.TryGetValue(name, out result)) return result;
            return _input.GetButtonUp(name);
        }

        public bool GetKey(string name)
        {
            bool result;
            if (UseAutomation && _key.TryGetValue(name, out result))
            {
                return result;
            }

            return _input.GetKey(name);
        }

        public bool GetKey(KeyCode key)
        {
            // Scripted keys must be stored under the enum's name; for example, KeyCode.Space reads
            // the entry "Space".
            return GetKey(key.ToString());
        }

        public bool GetKeyDown(string name)
        {
            bool result;
            if (UseAutomation && _keyDown.TryGetValue(name, out result))
            {
                return result;
            }
            return _input.GetKeyDown(name);
        }

        public bool GetKeyDown(KeyCode key)
        {
            return GetKeyDown(key.ToString());
        }

        public bool GetKeyUp(string name)
        {
            bool result;
            if (UseAutomation && _keyUp.TryGetValue(name, out result))
            {
                return _keyUp[name];
            }
            return _input.GetKeyUp(name);
        }

        public bool GetKeyUp(KeyCode key)
        {
            return GetKeyUp(key.ToString());
        }

        public string[] GetJoystickNames()
        {
            // Null until SetJoystickNames has been called.
            if (UseAutomation) return _joystickNames;
            return _input.GetJoystickNames();
        }

        public bool GetMouseButton(int button)
        {
            // Reads the held state as set; no edge logic applies here.
            if (UseAutomation) return _mouseButton[button];
            return _input.GetMouseButton(button);
        }

        public bool GetMouseButtonDown(int button)
        {
            // Down reports a transition: it is true only in the frame a scripted press is first read.
            if (UseAutomation) return ReadMouseEdge(_pendingMouseDown, _mouseDownFrame, button);
            return _input.GetMouseButtonDown(button);
        }

        public bool GetMouseButtonUp(int button)
        {
            // Up is true only in the frame a scripted release is first read.
            if (UseAutomation) return ReadMouseEdge(_pendingMouseUp, _mouseUpFrame, button);
            return _input.GetMouseButtonUp(button);
        }

        public AccelerationEvent GetAccelerationEvent(int index)
        {
            if (UseAutomation) return _accelerationEvent[index];
            return _input.GetAccelerationEvent(index);
        }

        public Touch GetTouch(int index)
        {
            // Always returns the real input's touch, whatever UseAutomation says; scripted touches
            // are reachable only through Touches.
            return _input.GetTouch(index);
        }

        public void ResetInputAxes()
        {
            // Resets the real input only. The scripted axis, button and key tables keep their
            // values.
            _input.ResetInputAxes();
        }

        public void EnableAutomation()
        {
            UseAutomation = true;
        }

        public void DisableAutomaton()
        {
            // Stored scripted values are kept, so they answer again as soon as automation is
            // switched back on.
            UseAutomation = false;
        }

        public void SetAxis(string name, float value)
        {
            // Adds or overwrites the entry, so a later SetAxis with the same name replaces the
            // earlier value.
            _axis[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetAxisRaw(string name, float value)
        {
            _axisRaw[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetButton(string name, bool value)
        {
            _button[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetButtonDown(string name, bool pressed)
        {
            _buttonDown[name] = pressed;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetButtonUp(string name, bool value)
        {
            _buttonUp[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetKey(string name, bool value)
        {
            _key[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetKeyDown(string name, bool value)
        {
            _keyDown[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetKeyUp(string name, bool value)
        {
            _keyUp[name] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        public void SetJoystickNames(string[] names)
        {
            _joystickNames = names;
            if (!UseAutomation) UseAutomation = true;
        }

        /// <summary>
        /// Turns a queued edge into a result that lasts one frame. The first read after a change
        /// removes the button from the pending set and stamps the current frame; reads in that same
        /// frame return true, and reads in later frames return false. For example, a press set
        /// during frame 100 and first read in frame 103 gives true for every read in frame 103 and
        /// false in frame 104. Because stamping happens on read, an edge that nobody reads for
        /// several frames is still delivered.
        /// </summary>
        private bool ReadMouseEdge(HashSet<int> pending, Dictionary<int, int> frames, int button)
        {
            if (pending.Remove(button)) frames[button] = UnityEngine.Time.frameCount;
            int frame;
            return frames.TryGetValue(button, out frame) && frame == UnityEngine.Time.frameCount;
        }

        /// <summary>
        /// Queues an edge only when the held state changes, so pressing an already held button adds
        /// no new down edge. A press and a release made before any read leave both edges queued, so
        /// Down and Up both read true in the same later frame.
        /// </summary>
        private void SetMouseButton(int button, bool value)
        {
            bool previous;
            _mouseButton.TryGetValue(button, out previous);
            if (previous != value) (value ? _pendingMouseDown : _pendingMouseUp).Add(button);
            _mouseButton[button] = value;
            if (!UseAutomation) UseAutomation = true;
        }

        private void SetMouseButtonDown(int button)
        {
            SetMouseButton(button, true);
        }

        private void SetMouseButtonUp(int button)
        {
            SetMouseButton(button, false);
        }

        private void SetTouchPhase(int index, TouchPhase touchPhase)
        {
            // The index must be 0 to 9 for the ten touch slots. SetPressDown and SetPressUp call
            // this after the mouse state has changed, so an index of 10 to 15 throws
            // IndexOutOfRangeException with the mouse edge already queued.
            _touches[index].Phase = touchPhase;
        }

        private void SetTouchBegan(int index)
        {
            SetTouchPhase(index, TouchPhase.Began);
        }

        private void SetTouchEnded(int index)
        {
            SetTouchPhase(index, TouchPhase.Ended);
        }

        public void SetMousePosition(QuaviTix.Point position)
        {
            // Also switches automation on through the MousePosition setter.
            MousePosition = new Vector3((float)position.X, (float)position.Y, -2000);

            //Set single touch position
            var touch = _touches[0];
            // InputTouch is an object held in the array, so setting Position on the local moves
            // slot 0 itself; its phase is left unchanged.
            touch.Position = new Vector2((float)position.X, (float)position.Y);
        }

        public void PressMouseButton(int button)
        {
            _logger.Debug("Pressing mouse button");

            // The warning does not stop the press. For an already held button, the held state is
            // unchanged and no down edge is queued, but touch slot button is set to Began again.
            if (_mouseButton[button])
            {
                _logger.Warning("Mouse button was already pressed.");
            }
            SetPressDown(button);
        }

        public void ReleaseMouseButton(int button)
        {
            _logger.Debug("Releasing mouse button");

            // The warning does not stop the release. For an already released button, no up edge is
            // queued, but touch slot button is set to Ended again.
            if (!_mouseButton[button])
            {
                _logger.Warning("Mouse button was already released.");
            }
            SetPressUp(button);
        }

        /// <summary>
        /// Public path without the already-held warnings; index serves as both the mouse button
        /// number and the touch slot.
        /// </summary>
        public void SetPressDown(int index)
        {
            SetMouseButtonDown(index);
            SetTouchBegan(index);
        }

        public void SetPressUp(int index)
        {
            SetMouseButtonUp(index);
            SetTouchEnded(index);
        }
    }
}
