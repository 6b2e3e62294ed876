/*
 * Runs a time-out timer with default intervals and raises TimedOut and a click event for its
 * screen. It can be started, stopped, restarted, resumed, given a new interval or faked, and it
 * can show a teacher time-out screen.
 */
using System;
using ValneRex.Enum;

namespace ValneRex.Manager
{
    public static class TimeOutManagerConstants
    {
        /// <summary>
        /// 15000 ms is 15 seconds and 8000 ms is 8 seconds. As const values they are copied into
        /// calling code, so the default for Start is fixed when the caller compiles.
        /// </summary>
        public const int DEFAULT_TIMEOUT_INTERVAL_MS = 15000;
        public const int NAVBAR_TIMEOUT_INTERVAL_MS = 8000;
    }

    public interface ITimeOutManager : IDisposable, ISpritesUsed
    {
        event EventHandler TimeOutScreenClicked;

        event EventHandler<TimedOutEventArgs> TimedOut;

        void Start(int timeOutIntervalMs = TimeOutManagerConstants.DEFAULT_TIMEOUT_INTERVAL_MS);

        void Stop();

        void Restart();

        void Resume();

        bool IsStarted();

        bool IsPaused();

        void ChangeInterval(int timeOutIntervalMs);

        void ShowTeacherTimeOutScreen(ContentLevel contentLevel);

        void FakeTimeOut();
    }
}
