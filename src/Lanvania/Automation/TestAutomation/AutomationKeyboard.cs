/*
 * Stands in for a keyboard under test control. SetString and PressKey edit the held text and then
 * send one event, chosen by the KeyboardEvent flags, through a private dispatcher that stays
 * silent until Enable is called. The public Raise*Event methods let a test fire any of the three
 * events directly, without the enabled check.
 */
using System;
using QuaviTix;
using ValneRex.Enum.Automation;

namespace Lanvania.Automation.TestAutomation
{
    /// <summary>
    /// The keyboard a test types on: the text it holds changes as the test sets strings or presses
    /// keys, and each change is raised as the event its KeyboardEvent names.
    /// </summary>
    public class AutomationKeyboard : IAutomationKeyboard
    {
        private string _text = string.Empty;
        /// <summary>
        /// Starts false, so a new keyboard raises nothing until Enable is called.
        /// </summary>
        private bool _enabled;

        public event EventHandler<InputArgs> InputChanged;
        public event EventHandler<InputArgs> InputComplete;
        public event EventHandler<InputArgs> NextInput;

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            _enabled = false;
        }

        public void SetString(string str, KeyboardEvent eventType = KeyboardEvent.Changed)
        {
            _text = str;
            // The args carry the last character, lowercased, as the key: "Cat" gives (KeyCode)'t',
            // and an empty string gives KeyCode.None.
            Raise(eventType, new InputArgs(_text, str.Length > 0 ? (KeyCode)char.ToLowerInvariant(str[str.Length - 1]) : KeyCode.None));
        }

        /// <summary>
        /// Backspace takes the last character off; a key of a character adds it.
        /// </summary>
        public void PressKey(KeyCode keyCode, KeyboardEvent eventType = KeyboardEvent.Changed)
        {
            if (keyCode == KeyCode.Backspace)
            {
                // On empty text Backspace leaves it empty; "ab" becomes "a".
                _text = _text.Length > 0 ? _text.Substring(0, _text.Length - 1) : _text;
            }
            else if ((int)keyCode >= 32 && (int)keyCode < 127)
            {
                // Only codes 32 to 126, the printable ASCII range, add a character. Other keys
                // leave the text as it is but still raise the event.
                _text += (char)keyCode;
            }
            Raise(eventType, new InputArgs(_text, keyCode));
        }

        public void DisableAutomaton()
        {
            // Clears the text without raising any event and leaves the enabled flag as it was.
            _text = string.Empty;
        }

        public void RaiseChangedEvent(object o, InputArgs args)
        {
            Raise(InputChanged, o, args);
        }

        public void RaiseCompleteEvent(object o, InputArgs args)
        {
            Raise(InputComplete, o, args);
        }

        public void RaiseNextInputEvent(object o, InputArgs args)
        {
            Raise(NextInput, o, args);
        }

        private void Raise(KeyboardEvent eventType, InputArgs args)
        {
            // While disabled, the text still changes; only the event is skipped.
            if (!_enabled)
            {
                return;
            }

            // Completed is tested first, so a value with both flags raises only InputComplete.
            // With neither flag, InputChanged is raised.
            if ((eventType & KeyboardEvent.Completed) != 0)
            {
                RaiseCompleteEvent(this, args);
            }
            else if ((eventType & KeyboardEvent.Next) != 0)
            {
                RaiseNextInputEvent(this, args);
            }
            else
            {
                RaiseChangedEvent(this, args);
            }
        }

        private static void Raise(EventHandler<InputArgs> handler, object o, InputArgs args)
        {
            if (handler != null)
            {
                handler(o, args);
            }
        }
    }
}
