/*
 * Extends Uniject.IKeyboard with calls that inject a string or a key under a KeyboardEvent kind
 * and that raise the changed, complete and next-input events directly.
 */
using QuaviTix;
using ValneRex.Enum.Automation;

namespace Lanvania.Automation.TestAutomation
{
    public interface IAutomationKeyboard : Uniject.IKeyboard
    {
        void SetString(string str, KeyboardEvent eventType = KeyboardEvent.Changed);
        void PressKey(KeyCode keyCode, KeyboardEvent eventType = KeyboardEvent.Changed);
        void DisableAutomaton();
        void RaiseChangedEvent(object o, InputArgs args);
        void RaiseCompleteEvent(object o, InputArgs args);
        void RaiseNextInputEvent(object o, InputArgs args);
    }
}
