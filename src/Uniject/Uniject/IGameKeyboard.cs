using System;
using QuaviTix;

namespace Uniject
{
    /// <summary>
    /// The component on a game object that reads the keyboard each frame while enabled.
    /// </summary>
    public interface IGameKeyboard
    {
        event EventHandler<InputArgs> KeyUp;

        event EventHandler<InputArgs> KeyDown;

        void Enable();

        void Disable();
    }
}
