/*
 * Measures session and activity durations with pauses subtracted, decides whether to start another
 * activity or force the current one to end, and sends periodic heartbeats. Session start,
 * prescribed time, session pause total and the heartbeat flags are static, so every instance
 * shares them. Activity timing is kept per instance. Pause and resume events from the pause
 * manager move the current pause into both totals. SessionStarted begins a heartbeat chain that
 * re-queues itself through the delay handler until SessionEnded clears the start time.
 */
using System;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace Lanvania.Framework.ServerCommunication
{
    public class SessionTimes : IDisposable, ISessionTimes
    {
        /// <summary>
        /// Both windows are in seconds and are compared against the prescribed and elapsed session
        /// times.
        /// </summary>
        public const int WindowInSecondsToStartNextActivity = 60;
        public const int WindowInSecondsToForcefullyEndCurrentActivity = 180;

        /// <summary>
        /// MaxValue means no prescribed length is set, and SessionEnded restores this value.
        /// </summary>
        private static TimeSpan _sessionPrescribedTime = TimeSpan.MaxValue;
        private static DateTime _sessionStartTime = default(DateTime);
        private static TimeSpan _totalSessionPausedTime = TimeSpan.Zero;
        private readonly IDateTime _dateTime;
        private readonly string _productTag = "ILE";
        private IPauseManager _pauseManager;
        private readonly ILogger _logger;
        private readonly IHeartbeat _heartbeat;
        private readonly IPreferences _preferences;
        private readonly IDelayHandler _delayHandler;
        private readonly ISessionData _sessionData;
        /// <summary>
        /// A default value means no activity is running, and ActivityElapsedTime then returns zero.
        /// </summary>
        private DateTime _activityStartTime = default(DateTime);
        private TimeSpan _totalActivityPausedTime = TimeSpan.Zero;
        /// <summary>
        /// A default value means the app is not paused at the moment.
        /// </summary>
        private DateTime _pausedAt = default(DateTime);
        private readonly float _heartbeatInterval;
        private static bool _shouldSendHeartbeat;
        private static bool _heartbeatQueued;

        public SessionTimes(
            IDateTime dateTime,
            IPauseManager pauseManager,
            ILogger logger,
            IHeartbeat heartbeat,
            IPreferences preferences,
            IDelayHandler delayHandler,
            ISessionData sessionData)
        {
            _dateTime = dateTime;
            _pauseManager = pauseManager;
            _logger = logger;
            _heartbeat = heartbeat;
            _preferences = preferences;
            _delayHandler = delayHandler;
            _sessionData = sessionData;

            // The "HeartbeatInterval" preference must be a string that float.Parse accepts, or the
            // constructor throws.
            _heartbeatInterval = float.Parse(_preferences.GetString("HeartbeatInterval"));
            // The product tag becomes "Spanish" when the "ProductFeature" preference equals
            // "spanish" in any letter case. Otherwise it stays "ILE".
            _productTag = _preferences.GetString("ProductFeature").ToLower() == "spanish" ? "Spanish" : _productTag;

            _pauseManager.Paused += PauseManagerOnPaused;
            _pauseManager.Resumed += PauseManagerOnResumed;
        }

        /// <summary>
        /// The recommended length of the session.
        /// </summary>
        public TimeSpan SessionPrescribedTime
        {
            get { return _sessionPrescribedTime; }
            set { _sessionPrescribedTime = value; }
        }

        /// <summary>
        /// The amount of time elapsed since the session has started.
        /// </summary>
        public TimeSpan SessionElapsedTime
        {
            get
            {
                var zero = TimeSpan.Zero;
                // Example: started at 10:00, now 10:30, 5 minutes of finished pauses and a pause
                // running for 2 minutes, so elapsed is 23 minutes. A negative result is clamped to
                // zero.
                var elapsed = _dateTime.Now - _sessionStartTime - _totalSessionPausedTime - GetCurrentPauseTime();
                return TimeSpan.FromTicks(Math.Max(zero.Ticks, elapsed.Ticks));
            }
        }

        /// <summary>
        /// The amount of time elapsed since the current activity has started.
        /// </summary>
        public TimeSpan ActivityElapsedTime
        {
            get
            {
                if (_activityStartTime != default(DateTime))
                {
                    var zero = TimeSpan.Zero;
                    var elapsed = _dateTime.Now - _activityStartTime - _totalActivityPausedTime - GetCurrentPauseTime();
                    var elapsedTimeSpan = TimeSpan.FromTicks(Math.Max(zero.Ticks, elapsed.Ticks));
                    // The warning is only logged, and the value is still returned unchanged.
                    if (elapsedTimeSpan.TotalMinutes > 30)
                    {
                        _logger.WarnFormat(
                            "ActivityElapsedTime is longer than it should be ({0}). DateTime.Now: {1}, ActivityStartTime: {2}, TotalActivityPauseTime: {3}, CurrentPauseTime: {4}",
                            elapsedTimeSpan, _dateTime.Now, _activityStartTime, _totalActivityPausedTime, GetCurrentPauseTime());
                    }

                    return elapsedTimeSpan;
                }

                return TimeSpan.FromTicks(0);
            }
        }

        /// <summary>
        /// Determines if we should start a new activity.
        /// </summary>
        public bool ShouldStartNextActivity
        {
            // With a prescribed time of 1200 s, this is true up to an elapsed time of 1140 s.
            // While the prescribed time is MaxValue, it stays true.
            get { return ((SessionPrescribedTime.TotalSeconds - SessionElapsedTime.TotalSeconds) >= WindowInSecondsToStartNextActivity); }
        }

        /// <summary>
        /// Determines if we should force an activity to end prematurely.
        /// </summary>
        public bool ShouldForcefullyEndCurrentActivity
        {
            // With a prescribed time of 1200 s, this becomes true once the elapsed time passes
            // 1380 s.
            get { return (SessionElapsedTime.TotalSeconds > SessionPrescribedTime.TotalSeconds + WindowInSecondsToForcefullyEndCurrentActivity); }
        }

        private void PauseManagerOnPaused(object sender, EventArgs eventArgs)
        {
            _pausedAt = _dateTime.Now;
        }

        private void PauseManagerOnResumed(object sender, EventArgs eventArgs)
        {
            // The measured pause is added to both the activity total and the session total before
            // the pause marker is cleared. A resume without a pause adds zero.
            var pauseTime = GetCurrentPauseTime();
            _totalActivityPausedTime += pauseTime;
            _totalSessionPausedTime += pauseTime;
            _pausedAt = default(DateTime);
        }

        private TimeSpan GetCurrentPauseTime()
        {
            if (_pausedAt == default(DateTime))
            {
                return TimeSpan.Zero;
            }

            return _dateTime.Now - _pausedAt;
        }

        public void AddPauseTime(TimeSpan timespan)
        {
            // Only the activity total changes here, so the extra pause does not shorten
            // SessionElapsedTime.
            _totalActivityPausedTime += timespan;
        }

        public void SessionStarted(bool shouldSendHeartbeat)
        {
            _sessionStartTime = _dateTime.Now;
            _totalSessionPausedTime = TimeSpan.Zero;
            // Each session start writes a new id into the shared session data.
            _sessionData.SessionId = Guid.NewGuid();
            _shouldSendHeartbeat = shouldSendHeartbeat;

            if (_shouldSendHeartbeat)
            {
                // The first heartbeat is sent immediately, and SendHeartbeat queues the next one,
                // which starts the periodic chain.
                SendHeartbeat();
            }
        }

        public void SessionEnded(SessionEndingStatus? status = null)
        {
            if (_shouldSendHeartbeat)
            {
                // The final heartbeat carries the ending status and the real end time, which
                // periodic heartbeats leave at default.
                _heartbeat.SendHeartbeat((int)SessionElapsedTime.TotalSeconds, status, _sessionStartTime, _dateTime.Now);
            }

            // Clearing the start time makes any heartbeat that is still queued stop at
            // SendHeartbeat's first check.
            _sessionStartTime = default(DateTime);
            _totalSessionPausedTime = TimeSpan.Zero;
            _sessionPrescribedTime = TimeSpan.MaxValue;
        }

        public void ActivityStarted()
        {
            _activityStartTime = _dateTime.Now;
            _totalActivityPausedTime = TimeSpan.Zero;

            // Heartbeats are queued here only while a session is running with heartbeats on. The
            // queued flag keeps this from adding a second pending heartbeat.
            if (_sessionStartTime != default(DateTime) && _shouldSendHeartbeat)
            {
                EnqueueHeartbeatAction();
            }
        }

        public void ActivityEnded()
        {
            _activityStartTime = default(DateTime);
            _totalActivityPausedTime = TimeSpan.Zero;
        }

        private void EnqueueHeartbeatAction(int interval = -1)
        {
            // -1 stands for the configured HeartbeatInterval. At most one heartbeat is pending at a time.
            if (_heartbeatQueued)
            {
                return;
            }

            _heartbeatQueued = true;
            // The flag is cleared inside the action before sending, so SendHeartbeat can queue the
            // next heartbeat.
            _delayHandler.EnqueueAction(() => { _heartbeatQueued = false; SendHeartbeat(); }, interval == -1 ? _heartbeatInterval : interval);
        }

        private void SendHeartbeat()
        {
            // The next heartbeat is queued before sending, so the chain continues even if this
            // send throws. Periodic heartbeats pass a default end time. The chain stops once no
            // session with heartbeats is running.
            if (_sessionStartTime == default(DateTime) || !_shouldSendHeartbeat)
            {
                return;
            }

            EnqueueHeartbeatAction();
            _heartbeat.SendHeartbeat((int)SessionElapsedTime.TotalSeconds, null, _sessionStartTime, default(DateTime), (int)_sessionPrescribedTime.TotalSeconds, _productTag);
        }

        public void Dispose()
        {
            // Setting the field to null makes a second Dispose skip unsubscribing.
            if (_pauseManager != null)
            {
                _pauseManager.Paused -= PauseManagerOnPaused;
                _pauseManager.Resumed -= PauseManagerOnResumed;
                _pauseManager = null;
            }
        }
    }
}
