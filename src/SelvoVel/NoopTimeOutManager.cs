using System;
using System.Collections.Generic;
using Lanvania.Automation;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Timeout manager that never times out: TimedOut and TimeOutScreenClicked are never raised,
    /// and IsStarted and IsPaused report false whatever was called.
    /// </summary>
    public class NoopTimeOutManager : IDisposable, ITimeOutManager, ISpritesUsed
    {
        private List<IDownloadable> _spritesUsed;

        public NoopTimeOutManager()
        {
        }

        public event EventHandler TimeOutScreenClicked;
        public event EventHandler<TimedOutEventArgs> TimedOut;

        public void Dispose()
        {
        }

        /// <summary>
        /// Get all the sprites that were used on this manager.
        /// </summary>
        /// <remarks>Used to download sprites with the SpriteDownloader.</remarks>
        public List<IDownloadable> GetSpritesUsed()
        {
            // Created on the first call and the same list returned afterwards; nothing adds to it,
            // so it stays empty.
            return _spritesUsed ?? (_spritesUsed = new List<IDownloadable>());
        }

        /// <summary>
        /// The interval, 15000 ms by default, is ignored.
        /// </summary>
        public void Start(int timeOutIntervalMs = 15000)
        {
        }

        public void Stop()
        {
        }

        public void Restart()
        {
        }

        public void Resume()
        {
        }

        /// <summary>
        /// Determine if the timeout has been activated.
        /// </summary>
        /// <returns>True if it has been started. False otherwise.</returns>
        public bool IsStarted()
        {
            return false;
        }

        public bool IsPaused()
        {
            return false;
        }

        public void ChangeInterval(int timeOutIntervalMs)
        {
        }

        public void ShowTeacherTimeOutScreen(ContentLevel contentLevel)
        {
        }

        public void FakeTimeOut()
        {
        }
    }
}
