using System;
using QuaviTix;

namespace Uniject
{
    /// <summary>
    /// The physical keyboard as a source of key input, while enabled.
    /// </summary>
    public interface IKeyboard
    {
        event EventHandler<InputArgs> InputChanged;

        event EventHandler<InputArgs> InputComplete;

        event EventHandler<InputArgs> NextInput;

        void Enable();

        void Disable();
    }
}
