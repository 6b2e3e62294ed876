using System;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel
{
    /// <summary>
    /// A timer on the activity's clock. Once started it measures the time since the start, less the
    /// time spent paused, and every frame (through the state manager) fires ActivityTimerEventHandler
    /// when NextFire is reached: once, or every Interval milliseconds when it repeats. A timer with
    /// no interval never fires and only measures. It takes part in global pausing until disposed.
    /// </summary>
    public class ActivityTimer : IActivityTimer
    {
        private readonly IDateTime _dateTime;
        private readonly StateManager _stateManager;
        private readonly PauseManager _pauseManager;
        private DateTime _startTime;
        private DateTime _pausedAt;
        private TimeSpan _pausedTime;
        private bool _ticking;

        public ActivityTimer(IDateTime dateTime, StateManager stateManager, PauseManager pauseManager)
            : this(dateTime, stateManager, 0, null, false, pauseManager)
        {
        }

        public ActivityTimer(IDateTime dateTime, StateManager stateManager, int interval, ActivityTimerEventHandler activityTimerEventHandler, bool repeats, PauseManager pauseManager)
        {
            _dateTime = dateTime;
            _stateManager = stateManager;
            _pauseManager = pauseManager;
            Interval = interval;
            Repeats = repeats;
            if (activityTimerEventHandler != null)
            {
                ActivityTimerEventHandler += activityTimerEventHandler;
            }
            _pauseManager.Add(this);
        }

        public event ActivityTimerEventHandler ActivityTimerEventHandler;

        public int Interval { get; set; }

        public bool Repeats { get; set; }

        public string Name { get; set; }

        public DateTime NextFire { get; set; }

        /// <summary>
        /// Zero until started; stands still while paused.
        /// </summary>
        public TimeSpan ElapsedMsSinceStart
        {
            get
            {
                if (!HasStartBeenCalled)
                {
                    return TimeSpan.Zero;
                }

                var now = IsPaused ? _pausedAt : _dateTime.Now;
                return now - _startTime - _pausedTime;
            }
        }

        public bool HasStartBeenCalled { get; set; }

        public bool HasOnStartedBeenCalled { get; set; }

        public int PauseCount { get; set; }

        public bool IsPaused
        {
            get { return PauseCount > 0; }
        }

        public bool IsPlaying
        {
            get { return HasStartBeenCalled && !IsPaused; }
        }

        /// <summary>
        /// Starts the timer; while the game is paused the start waits for the resume.
        /// </summary>
        public bool Start()
        {
            return this._internal_Start();
        }

        /// <summary>
        /// Starts again from zero.
        /// </summary>
        public void Restart()
        {
            this.Stop();
            Start();
        }

        public void OnStart()
        {
            _startTime = _dateTime.Now;
            _pausedTime = TimeSpan.Zero;
            NextFire = _startTime.AddMilliseconds(Interval);
            if (!_ticking)
            {
                _stateManager.RegisterAction(Tick);
                _ticking = true;
            }
        }

        public void OnStop()
        {
            StopTicking();
        }

        public void OnPause()
        {
            _pausedAt = _dateTime.Now;
        }

        public void OnResume()
        {
            var paused = _dateTime.Now - _pausedAt;
            _pausedTime += paused;
            NextFire += paused;
        }

        private void Tick()
        {
            if (!IsPlaying || Interval <= 0 || _dateTime.Now < NextFire)
            {
                return;
            }

            if (Repeats)
            {
                NextFire = _dateTime.Now.AddMilliseconds(Interval);
            }
            else
            {
                StopTicking();
                this.Completed();
            }

            var handler = ActivityTimerEventHandler;
            if (handler != null)
            {
                handler(this, new ActivityTimerEventArgs(this));
            }
        }

        private void StopTicking()
        {
            if (_ticking)
            {
                _stateManager.UnRegisterAction(Tick);
                _ticking = false;
            }
        }

        public void Dispose()
        {
            StopTicking();
            _pauseManager.Remove(this);
            ActivityTimerEventHandler = null;
        }
    }
}
