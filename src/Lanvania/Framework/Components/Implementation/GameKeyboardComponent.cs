using System;
using QuaviTix;
using QuaviTix.Extensions;
using Uniject;
using ValneRex.Components;
using ValneRex.Framework;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// Passes on the key presses and releases of the physical keyboard while enabled. It starts
    /// disabled, and Enable has no effect on a device without a physical keyboard.
    /// </summary>
    public class GameKeyboardComponent : IGameKeyboardComponent
    {
        private readonly IGameKeyboardController _gameKeyboardController;
        private readonly IApplication _application;
        private bool _isEnabled;

        public event EventHandler<InputArgs> KeyDown;

        public event EventHandler<InputArgs> KeyUp;

        /// <summary>
        /// The controller may be shared with other components; each passes on its events only
        /// while it is enabled itself.
        /// </summary>
        public GameKeyboardComponent(IGameKeyboardController gameKeyboardController, IApplication application)
        {
            _gameKeyboardController = gameKeyboardController;
            _application = application;
            _gameKeyboardController.KeyDown += ControllerKeyDown;
            _gameKeyboardController.KeyUp += ControllerKeyUp;
        }

        public void Enable()
        {
            if (!_application.HasPhysicalKeyboard)
            {
                return;
            }

            _isEnabled = true;
            _gameKeyboardController.Enable();
        }

        public void Disable()
        {
            _isEnabled = false;
            _gameKeyboardController.Disable();
        }

        private void ControllerKeyDown(object sender, InputArgs args)
        {
            if (_isEnabled)
            {
                KeyDown.RaiseEvent(this, args);
            }
        }

        private void ControllerKeyUp(object sender, InputArgs args)
        {
            if (_isEnabled)
            {
                KeyUp.RaiseEvent(this, args);
            }
        }
    }
}
