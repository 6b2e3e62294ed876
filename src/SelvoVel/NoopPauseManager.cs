/*
 * Satisfies the pause manager interface without pausing anything. IsPaused stays false, neither
 * event is raised, and pausables passed to Add are not kept.
 */
using System;
using ValneRex.Framework;
using ValneRex.Manager;

namespace SelvoVel
{
    public class NoopPauseManager : IDisposable, IPauseManager
    {
        public NoopPauseManager()
        {
        }

        public event EventHandler Paused;

        public event EventHandler Resumed;

        public void Dispose()
        {
        }

        public bool IsPaused { get; private set; }

        public void Pause() 
        { 
        }

        public void Resume() 
        { 
        }

        public void Add(IPausable pausable)
        {
        }

        public void Remove(IPausable pausable)
        {
        }
    }
}
