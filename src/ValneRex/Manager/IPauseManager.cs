/*
 * Holds pausable objects that callers add and remove, pauses and resumes, and raises the Paused
 * and Resumed events.
 */
using System;

using ValneRex.Framework;

namespace ValneRex.Manager
{
    public interface IPauseManager : IDisposable
    {
        bool IsPaused { get; }

        void Pause();

        void Resume();

        void Add(IPausable pausable);

        void Remove(IPausable pausable);

        event EventHandler Paused;

        event EventHandler Resumed;
    }
}
