using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Reads the left mouse button and the pointer from IInput each frame and raises the input
    /// events with the pointer in screen units (800 by 600, from the top left). The protected key
    /// combinations are not read here.
    /// </summary>
    public class UnityInputController : ComponentBase, IInputController
    {
        private readonly IInput _input;
        private Point _lastPosition;
        private bool _wasPressed;
        private bool _pressMoved;

        public UnityInputController(GameObjectBase gameObject, IInput input)
            : base(gameObject)
        {
            _input = input;
            gameObject.Name = "InputController";
            _lastPosition = GetPosition();
        }

        public event EventHandler<InputControllerEventArgs> InputBegan;
        public event EventHandler<InputControllerEventArgs> InputPressMoved;
        public event EventHandler<InputControllerEventArgs> InputEnded;
        public event EventHandler<InputControllerEventArgs> InputMoved;
        public event EventHandler<ProtectedKeysEventArgs> ProtectedKeys;

        /// <summary>
        /// Presses are found from the held state, frame to frame, so input that reports the button
        /// as held (as automation does) gives one begin and one end per press.
        /// </summary>
        protected override void Update()
        {
            var position = GetPosition();
            var moved = position != _lastPosition;
            var pressed = _input.GetMouseButton(0);
            var args = new InputControllerEventArgs(position);
            // A touch begun anew while the button stays held: the automation let go of its press
            // and pressed again within one frame. It is reported as a press begun, after the move;
            // the input manager tells whether it is a new press.
            var touch = _input.TouchCount > 0 ? _input.Touches[0] : null;
            var pressedAgain = touch != null && touch.Phase == TouchPhase.Began && pressed && _wasPressed;

            if (pressed && !_wasPressed)
            {
                _pressMoved = false;
                InputBegan.RaiseEvent(this, args);
            }
            else if (!pressed && _wasPressed)
            {
                // A release where the pointer has just moved ends a drag there: the dragged sprite
                // follows to the release point first. A press held still is a tap wherever the
                // pointer is let go (SpellBall's tutorial ball, tapped by its test).
                if (moved && _pressMoved)
                {
                    InputPressMoved.RaiseEvent(this, args);
                }
                InputEnded.RaiseEvent(this, args);
            }
            else if (moved)
            {
                if (pressed)
                {
                    _pressMoved = true;
                    InputPressMoved.RaiseEvent(this, args);
                }
                else
                {
                    InputMoved.RaiseEvent(this, args);
                }
            }

            if (pressedAgain)
            {
                InputBegan.RaiseEvent(this, args);
            }
            // A touch has begun for one frame only, as Unity moves a touch on after its first frame.
            if (touch != null && touch.Phase == TouchPhase.Began)
            {
                touch.Phase = TouchPhase.Stationary;
            }
            _lastPosition = position;
            _wasPressed = pressed;
        }

        private Point GetPosition()
        {
            var mousePosition = _input.MousePosition;

            return new Point(800.0 * mousePosition.x / Screen.width, 600.0 * (Screen.height - mousePosition.y) / Screen.height);
        }
    }
}
