using System;
using ValneRex.Framework;

namespace ValneRex.Event
{
    /// <summary>
    /// Events fired when the timer goes off.
    /// </summary>
    public class ActivityTimerEventArgs : EventArgs
    {
        IActivityTimer _activityTimer;
        /// <summary>
        /// The Timer Object for this event.
        /// </summary>
        public IActivityTimer ActivityTimer
        {
            get { return _activityTimer; } set { _activityTimer = value; }
        }
        /// <summary>
        /// Get the active timer.
        /// </summary>
        /// <param name="activityTimer">Timer to act on.</param>
        public ActivityTimerEventArgs(IActivityTimer activityTimer)
        {
            ActivityTimer = activityTimer;
        }
    }
}
