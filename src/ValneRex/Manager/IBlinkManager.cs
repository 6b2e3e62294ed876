/*
 * Starts and stops blinking for individual blinkable objects, and is disposable.
 */
using System;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace ValneRex.Manager
{
    public interface IBlinkManager : IDisposable
    {
        void StartBlinking(IBlinkable blinkable);

        void StopBlinking(IBlinkable blinkable);
    }
}
