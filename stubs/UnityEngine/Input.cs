// Stand-in for Unity 5's UnityEngine.Input: the mouse and the typed text as the host sets them through StandIn.PlayerLoop; no key is ever held or pressed.
namespace UnityEngine
{
    public sealed class Input
    {
        internal static readonly bool[] _held = new bool[3];
        private static readonly bool[] _heldLastFrame = new bool[3];
        private static readonly bool[] _down = new bool[3];
        private static readonly bool[] _up = new bool[3];
        internal static string _typed = string.Empty;
        private static string _inputString = string.Empty;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button)
        {
            return _held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return _up[button];
        }

        /// <summary>
        /// The text typed in this frame ('\n' is Enter).
        /// </summary>
        public static string inputString
        {
            get { return _inputString; }
        }

        public static bool anyKey
        {
            get { return false; }
        }

        public static bool anyKeyDown
        {
            get { return false; }
        }

        /// <summary>
        /// There is no accelerometer or touch screen: no acceleration, events or touches.
        /// </summary>
        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        public static AccelerationEvent[] accelerationEvents
        {
            get { return new AccelerationEvent[0]; }
        }

        public static int accelerationEventCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool multiTouchEnabled { get; set; }

        public static AccelerationEvent GetAccelerationEvent(int index)
        {
            return accelerationEvents[index];
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>
        /// There are no axes, buttons or joysticks: every axis reads 0 and no button is pressed.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return false;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return false;
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }

        public static void ResetInputAxes()
        {
        }

        public static bool GetKey(string name)
        {
            return false;
        }

        public static bool GetKeyDown(string name)
        {
            return false;
        }

        public static bool GetKeyUp(string name)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        /// <summary>
        /// A button is down (or up) in the first frame in which it is held (or released).
        /// </summary>
        internal static void NextFrame()
        {
            for (var i = 0; i < _held.Length; i++)
            {
                _down[i] = _held[i] && !_heldLastFrame[i];
                _up[i] = !_held[i] && _heldLastFrame[i];
                _heldLastFrame[i] = _held[i];
            }
            _inputString = _typed;
            _typed = string.Empty;
        }
    }
}
