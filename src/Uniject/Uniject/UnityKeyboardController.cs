using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using UnityEngine;
using KeyCode = QuaviTix.KeyCode;

namespace Uniject
{
    /// <summary>
    /// Takes typed text from the physical keyboard while enabled and focused. A press inside the
    /// press area gives the focus, a press elsewhere takes it away. Return completes the input and
    /// tab asks for the next one. The keyboard bound for key input (the automation's keyboard in an
    /// automation run) also types here: it is enabled while the input has the focus, and its text
    /// becomes the input's. It takes no room on the screen.
    /// </summary>
    public class UnityKeyboardController : UnitySpriteController, IKeyboardController
    {
        private const float StageWidth = 800f;
        private const float StageHeight = 600f;

        private string _text = string.Empty;
        private bool _enabled;
        private bool _hasFocus;
        private UnitySpriteController _pressAreaController;
        private readonly IKeyboard _keyboard;

        public UnityKeyboardController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, IKeyboard keyboard)
            : base(gameObjectFactory.Create(true), tween, logger)
        {
            GameObject.Name = "Keyboard";
            new KeyboardReader(GameObject, this);
            _keyboard = keyboard;
            _keyboard.InputChanged += (sender, args) => Relay(InputChanged, args);
            _keyboard.InputComplete += (sender, args) => Relay(InputComplete, args);
            _keyboard.NextInput += (sender, args) => Relay(NextInput, args);
        }

        public event EventHandler<InputArgs> InputComplete;
        public event EventHandler<InputArgs> InputChanged;
        public event EventHandler<InputArgs> NextInput;
        public event EventHandler<EventArgs> OnScreenKeyboardShown;
        public event EventHandler<EventArgs> OnScreenKeyboardHidden;

        /// <summary>
        /// Only the physical keyboard is read.
        /// </summary>
        public bool IsOnScreenKeyboard
        {
            get { return false; }
        }

        public override float ActualWidth
        {
            get { return 0; }
        }

        public override float ActualHeight
        {
            get { return 0; }
        }

        public void PrepareForKeyboardInput(KeyboardType keyboardType, string startingText)
        {
            _text = startingText ?? string.Empty;
        }

        public void SetFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                _keyboard.Enable();
            }
            else if (_hasFocus)
            {
                _keyboard.Disable();
            }
            _hasFocus = hasFocus;
        }

        public void Reset(string text)
        {
            _text = text ?? string.Empty;
        }

        public void SetPressAreaController(ISpriteController pressAreaController)
        {
            _pressAreaController = pressAreaController as UnitySpriteController;
        }

        /// <summary>
        /// The text sprite shows what InputChanged reports, so nothing is kept of it here.
        /// </summary>
        public void SetTextController(ISpriteController textController)
        {
        }

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            _enabled = false;
            SetFocus(false);
        }

        private void Relay(EventHandler<InputArgs> handler, InputArgs args)
        {
            if (!_enabled || !_hasFocus)
            {
                return;
            }

            _text = args.InputText ?? string.Empty;
            handler.RaiseEvent(this, args);
        }

        private void ReadInput()
        {
            if (!_enabled)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0) && _pressAreaController != null)
            {
                _hasFocus = IsPointerOver(_pressAreaController);
            }

            if (!_hasFocus)
            {
                return;
            }

            foreach (var character in Input.inputString)
            {
                switch (character)
                {
                    case '\b':
                        if (_text.Length > 0)
                        {
                            _text = _text.Substring(0, _text.Length - 1);
                        }

                        InputChanged.RaiseEvent(this, new InputArgs(_text, KeyCode.Backspace));
                        break;
                    case '\n':
                    case '\r':
                        InputComplete.RaiseEvent(this, new InputArgs(_text, KeyCode.Return));
                        break;
                    case '\t':
                        NextInput.RaiseEvent(this, new InputArgs(_text, KeyCode.None));
                        break;
                    default:
                        _text += character;
                        InputChanged.RaiseEvent(this, new InputArgs(_text, ToKeyCode(character)));
                        break;
                }
            }
        }

        /// <summary>
        /// The pointer is taken to the world as the stage is: one unit a stage pixel, the origin
        /// in the middle; a sprite's position is its top left corner.
        /// </summary>
        private static bool IsPointerOver(UnitySpriteController sprite)
        {
            var pointer = Input.mousePosition;
            var x = pointer.x * StageWidth / Screen.width - StageWidth / 2;
            var y = pointer.y * StageHeight / Screen.height - StageHeight / 2;
            var position = sprite.GameObject.Transform.Position;

            return x >= position.x && x <= position.x + sprite.ActualWidth &&
                   y <= position.y && y >= position.y - sprite.ActualHeight;
        }

        private static KeyCode ToKeyCode(char character)
        {
            var lower = char.ToLowerInvariant(character);

            if (lower >= 'a' && lower <= 'z')
            {
                return (KeyCode)lower;
            }

            return character == ' ' ? KeyCode.Space : KeyCode.None;
        }

        /// <summary>
        /// Reads the keyboard for the controller every frame.
        /// </summary>
        private class KeyboardReader : ComponentBase
        {
            private readonly UnityKeyboardController _controller;

            public KeyboardReader(GameObjectBase gameObject, UnityKeyboardController controller)
                : base(gameObject)
            {
                _controller = controller;
            }

            protected override void Update()
            {
                _controller.ReadInput();
            }
        }
    }
}
