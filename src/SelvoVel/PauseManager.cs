/*
 * Keeps a set of pausables and pauses or resumes them all together, raising Paused or Resumed
 * afterwards. Pause works as a toggle: if called while already paused, it resumes instead. Resume
 * goes through every pausable and raises Resumed even when nothing is paused. Dispose only empties
 * the set.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using ValneRex.Manager;
using QuaviTix.Extensions;

namespace SelvoVel
{
    public class PauseManager : IDisposable, IPauseManager
    {
        private readonly ILogger _logger;
        /// <summary>
        /// A HashSet, so adding the same pausable twice keeps a single entry and it is paused once.
        /// </summary>
        protected readonly HashSet<IPausable> _pausables;
        protected bool _isPaused;

        public PauseManager(ILogger logger)
        {
            _logger = logger;
            _pausables = new HashSet<IPausable>();
        }

        /// <summary>
        /// Occurs when game is paused.
        /// </summary>
        public event EventHandler Paused;

        /// <summary>
        /// Occurs when game is resumed.
        /// </summary>
        public event EventHandler Resumed;

        /// <summary>
        /// Determines if game is Paused.
        /// </summary>
        public bool IsPaused { get { return _isPaused; } }

        public void Add(IPausable pausable)
        {
            _pausables.Add(pausable);
        }

        public void Remove(IPausable pausable)
        {
            _pausables.Remove(pausable);
        }

        public void Pause()
        {
            if (_isPaused)
            {
                _logger.Info("PauseManager: Resuming (Pause Toggle)");
                // A second Pause call lands here, so every pausable is resumed and Resumed is
                // raised, not Paused.
                Resume();
                _isPaused = false;
            }
            else //pause.
            {
                _logger.Info("PauseManager: Pausing");
                // The flag is set before the loop, so a pausable that reads IsPaused during its
                // own Pause already sees true.
                _isPaused = true;
                foreach (var pausable in _pausables)
                {
                    pausable.Pause();
                }

                // Raised only for a pause, once _isPaused is true; a toggle back raises Resumed.
                Paused.RaiseEvent(this, EventArgs.Empty);
            }
        }

        public void Resume()
        {
            _logger.Info("PauseManager: Resuming");

            // Every registered pausable is resumed, including one that was added after Pause and
            // was never paused.
            foreach (var pausable in _pausables)
            {
                pausable.Resume();
            }

            _isPaused = false;

            Resumed.RaiseEvent(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _pausables.Clear();
        }
    }
}
