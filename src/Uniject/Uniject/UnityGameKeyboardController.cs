/*
 * Wraps an IGameKeyboard component found on a game object it creates. It forwards Enable and
 * Disable and re-raises the component's KeyUp and KeyDown with the original sender and arguments.
 * Dispose unhooks from the component and drops this controller's own subscribers.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;

using ValneRex.Primitives;
using UnityEngine;

namespace Uniject
{
    public class UnityGameKeyboardController : IDisposable, IGameKeyboardController
    {
        protected readonly IGameKeyboard Keyboard;

        public UnityGameKeyboardController(IGameObjectFactory gameObjectFactory)
        {
            // The component is taken from a fresh game object made with Create(true); the handlers
            // are attached once here and removed only in Dispose.
            Keyboard = gameObjectFactory.Create(true).Component<IGameKeyboard>();
            Keyboard.KeyUp += KeyboardKeyUp;
            Keyboard.KeyDown += KeyboardKeyDown;
        }

        public event EventHandler<InputArgs> KeyUp;
        public event EventHandler<InputArgs> KeyDown;

        public void Enable()
        {
            Keyboard.Enable();
        }

        public void Disable()
        {
            Keyboard.Disable();
        }

        private void KeyboardKeyUp(object sender, InputArgs args)
        {
            KeyUp.RaiseEvent(sender, args);
        }

        private void KeyboardKeyDown(object sender, InputArgs args)
        {
            KeyDown.RaiseEvent(sender, args);
        }

        public void Dispose()
        {
            if (Keyboard == null)
            {
                return;
            }

            Keyboard.KeyUp -= KeyboardKeyUp;
            Keyboard.KeyDown -= KeyboardKeyDown;
            KeyUp = KeyDown = null;
        }
    }
}
