/*
 * A pausable, disposable timer that raises an event, with a settable interval, a repeat flag, a
 * name and a next fire time, plus the elapsed time since it started.
 */
using System;
using ValneRex.Factory;

namespace ValneRex.Framework
{
    public interface IActivityTimer : IPausable, IDisposable
    {
        event ActivityTimerEventHandler ActivityTimerEventHandler;

        bool Start();
        void Restart();

        int Interval { get; set; }
        bool Repeats { get; set; }
        string Name { get; set; }
        DateTime NextFire { get; set; }
        TimeSpan ElapsedMsSinceStart { get; }

    }

}
