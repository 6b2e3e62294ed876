/*
 * Creates a timer from an action and an interval; repeating defaults off and pauseable defaults
 * on.
 */
using System;

namespace Lanvania.Mercury
{
    public interface ITimerFactory
    {
        ITimer Create(Action action, float timeInterval, bool repeat = false, bool pauseable = true);
    }
}
