using System;
using QuaviTix;

namespace Uniject
{
    /// <summary>
    /// Reports the keys of the physical keyboard while enabled.
    /// </summary>
    public interface IGameKeyboardController : IDisposable
    {
        event EventHandler<InputArgs> KeyUp;

        event EventHandler<InputArgs> KeyDown;

        void Enable();

        void Disable();
    }
}
