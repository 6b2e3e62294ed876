/*
 * Makes activity timers, either bare or with an interval, a handler and an optional repeat that is
 * off by default.
 */
using ValneRex.Framework;

namespace ValneRex.Factory
{
    public interface IActivityTimerFactory
    {
        IActivityTimer Create();

        IActivityTimer Create(int interval, ActivityTimerEventHandler activityTimerEventHandler, bool repeats = false);
    }
}
