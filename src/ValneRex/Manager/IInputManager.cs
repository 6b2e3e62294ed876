/*
 * Tracks pointer input: the current point, whether a sprite is under it, events for press begin,
 * move, end, double-tap and plain movement, and a reset.
 */
using System;
using QuaviTix;
using ValneRex.Sprites;

namespace ValneRex.Manager
{
    public interface IInputManager : IDisposable
    {
        bool IsSpriteUnderInput(ISprite sprite);

        Point InputPoint { get; }

        event EventHandler<PressEventArgs> PressBegan;

        event EventHandler<PressEventArgs> PressMoved;

        event EventHandler<PressEventArgs> DoubleTapped;

        event EventHandler<PressEventArgs> PressEnded;

        event EventHandler<PressEventArgs> InputMoved;

        void ResetInput();
    }
}
