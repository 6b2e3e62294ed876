/*
 * Times a session and its activities. Callers mark when sessions and activities start and end and
 * add pause time, then read the elapsed times and whether to start the next activity or force the
 * current one to end.
 */
using System;

using Lanvania.Framework.ServerCommunication;

namespace ValneRex.Framework
{
    public interface ISessionTimes : IDisposable
    {
        /// <summary>
        /// Gets or sets the prescribed time for the session.
        /// </summary>
        TimeSpan SessionPrescribedTime { get; set; }

        TimeSpan SessionElapsedTime { get; }

        TimeSpan ActivityElapsedTime { get; }

        bool ShouldStartNextActivity { get; }

        bool ShouldForcefullyEndCurrentActivity { get; }

        void SessionStarted(bool shouldSendHeartbeat);

        /// <summary>
        /// Leaving out status passes null, which the nullable parameter accepts in place of a
        /// SessionEndingStatus value.
        /// </summary>
        void SessionEnded(SessionEndingStatus? status = null);

        void ActivityStarted();

        void ActivityEnded();

        void AddPauseTime(TimeSpan timespan);
    }
}
