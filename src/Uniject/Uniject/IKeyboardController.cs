using System;
using QuaviTix;
using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Takes typed input for a text input: from the physical keyboard, or from the device's
    /// on-screen keyboard where there is one.
    /// </summary>
    public interface IKeyboardController : ISpriteController
    {
        /// <summary>
        /// The user finished the input (return).
        /// </summary>
        event EventHandler<InputArgs> InputComplete;

        event EventHandler<InputArgs> InputChanged;

        /// <summary>
        /// The user asked for the next input (tab).
        /// </summary>
        event EventHandler<InputArgs> NextInput;

        event EventHandler<EventArgs> OnScreenKeyboardShown;

        event EventHandler<EventArgs> OnScreenKeyboardHidden;

        bool IsOnScreenKeyboard { get; }

        void PrepareForKeyboardInput(KeyboardType keyboardType, string startingText);

        void SetFocus(bool hasFocus);

        void Reset(string text);

        /// <summary>
        /// The sprites whose presses give focus and that show the typed text.
        /// </summary>
        void SetPressAreaController(ISpriteController pressAreaController);

        void SetTextController(ISpriteController textController);

        void Enable();

        void Disable();
    }
}
