/*
 * Declares a keyboard input source that raises KeyDown and KeyUp with InputArgs and has enable and
 * disable switches.
 */
using System;
using QuaviTix;

namespace ValneRex.Components
{
    public interface IGameKeyboardComponent
    {
        event EventHandler<InputArgs> KeyDown;

        event EventHandler<InputArgs> KeyUp;

        void Enable();

        void Disable();
    }
}
