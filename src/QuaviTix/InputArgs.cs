/*
 * Carries a text-input event: the whole input text, the last key pressed and whether caps lock was
 * on.
 */
using System;

namespace QuaviTix
{
    public class InputArgs : EventArgs
    {
        public InputArgs(string input, KeyCode lastInput, bool isCapsLockOn = false)
        {
            this.InputText = input;
            this.LastInput = lastInput;
            this.IsCapsLockOn = isCapsLockOn;
        }

        public string InputText { get; private set; }
        public KeyCode LastInput { get; private set; }
        public bool IsCapsLockOn { get; private set; }

        public char LastInputChar
        {
            get
            {
                // Gives the final character of InputText, or '\0' when it is empty; InputText must
                // not be null.
                char lastChar = '\0';

                if (this.InputText != string.Empty)
                {
                    lastChar = this.InputText[this.InputText.Length - 1];
                }

                return lastChar;
            }
        }
    }
}
