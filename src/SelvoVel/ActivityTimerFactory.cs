/*
 * Creates ActivityTimer instances that all share the injected clock, state manager and pause
 * manager, so every timer reads time and state from the same sources.
 */
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel
{
    public class ActivityTimerFactory : IActivityTimerFactory
    {
        private readonly IDateTime _dateTime;
        private readonly StateManager _stateManager;
        private readonly PauseManager _pauseManager;

        public ActivityTimerFactory(IDateTime dateTime, StateManager stateManager, PauseManager pauseManager)
        {
            _dateTime = dateTime;
            _stateManager = stateManager;
            _pauseManager = pauseManager;
        }

        public IActivityTimer Create()
        {
            return new ActivityTimer(_dateTime, _stateManager, _pauseManager);
        }

        /// <summary>
        /// Passes interval, handler and repeats (false unless given) on to ActivityTimer; the pause
        /// manager goes last in this constructor call, unlike in the first overload.
        /// </summary>
        public IActivityTimer Create(int interval, ActivityTimerEventHandler activityTimerEventHandler, bool repeats = false)
        {
            return new ActivityTimer(_dateTime, _stateManager, interval, activityTimerEventHandler, repeats, _pauseManager);
        }
    }
}
