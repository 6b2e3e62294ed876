/*
 * A keyboard controller that accepts no input. Setup, focus, reset, enable, disable and the
 * press-area and text setters do nothing, IsOnScreenKeyboard is false and the reported size is
 * zero. Its events fire only when the Fire methods or InputCompleteStarted are called, each with
 * null arguments. As a sprite controller it still needs a game object, which it asks the factory
 * for on construction.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;



namespace Uniject
{
    public class NoopKeyboardController : UnitySpriteController, IKeyboardController
    {
        /// <summary>
        /// Each instance makes its own game object through gameObjectFactory.Create(true).
        /// </summary>
        public NoopKeyboardController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger)
            : base(gameObjectFactory.Create(true), tween, logger)
        {
        }

        #region rake_hide

        public event EventHandler<InputArgs> InputComplete;

        public event EventHandler<InputArgs> InputChanged;
        public event EventHandler<InputArgs> NextInput;

        public event EventHandler<EventArgs> OnScreenKeyboardShown;
        public event EventHandler<EventArgs> OnScreenKeyboardHidden;

        #endregion rake_hide

        public void PrepareForKeyboardInput(KeyboardType keyboardType, string startingText)
        {
        }

        public void SetFocus(bool hasFocus)
        {
        }

        public void Reset(string text)
        {
        }

        public void InputCompleteStarted()
        {
            // Handlers receive null rather than an InputArgs, so they must not read it.
            InputComplete.RaiseEvent(this, null);
        }

        public void FireInputChanged()
        {
            InputChanged.RaiseEvent(this, null);
        }

        public void FireNextInput()
        {
            NextInput.RaiseEvent(this, null);
        }

        public void FireOnScreenKeyboardShown()
        {
            OnScreenKeyboardShown.RaiseEvent(this, null);
        }

        public void FireOnScreenKeyboardHidden()
        {
            OnScreenKeyboardHidden.RaiseEvent(this, null);
        }

        public void SetPressAreaController(ISpriteController pressAreaController)
        {
        }

        public void SetTextController(ISpriteController textController)
        {
        }

        public bool IsOnScreenKeyboard
        {
            get { return false; }
        }

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        /// <summary>
        /// Overrides the base size so this controller always measures 0 by 0.
        /// </summary>
        public override float ActualWidth
        {
            get
            {
                return 0;
            }
        }

        public override float ActualHeight
        {
            get
            {
                return 0;
            }
        }
    }
}
