/*
 * A disposable, pauseable timer ticked with unscaled delta time, with time subtraction and a
 * remaining-time query.
 */
using System;

namespace Lanvania.Mercury
{
    public interface ITimer : IDisposable, IPauseable
    {
        void SubtractTime(float time);
        void Tick(float unscaledDeltaTime);
        float TimeRemaining();

        void TogglePauseableState();
    }
}
