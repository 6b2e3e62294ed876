/*
 * Waits a fixed number of milliseconds, measured by a timer made and started in the constructor.
 * The delay therefore counts from construction, not from the first check. Interrupt always sets
 * the flag, but IsFinished honours it only when the event was built as interruptible. A delay of 0
 * finishes on the first check.
 */
using ValneRex.Factory;
using ValneRex.Framework;

namespace ValneRex.Event
{
    public class TimerWaitEvent : WaitEvent
    {
        private readonly IActivityTimer _timer;
        private readonly int _delayMs;
        private readonly bool _interruptible;
        private bool _interrupted;

        public TimerWaitEvent(IActivityTimerFactory activityTimerFactory, int milliseconds, bool interruptible = true)
        {
            _delayMs = milliseconds;
            _interrupted = false;
            _interruptible = interruptible;
            _timer = activityTimerFactory.Create();
            _timer.Start();
        }

        public override bool IsFinished
        {
            get
            {
                // When interruptible is false, the full delay must elapse whatever Interrupt did.
                return (_interruptible && _interrupted) ||
                       _timer.ElapsedMsSinceStart.TotalMilliseconds >= _delayMs;
            }
        }

        public override void Interrupt()
        {
            _interrupted = true;
        }
    }
}
