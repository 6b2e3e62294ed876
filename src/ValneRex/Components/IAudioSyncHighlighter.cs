/*
 * Declares a disposable highlighter with enable and disable switches, a Stopped event and a
 * cue-point index reset.
 */
using System;
using ValneRex.Event;

namespace ValneRex.Components
{
    public interface IAudioSyncHighlighter : IDisposable
    {
        void Enable();

        event AudioSequenceEventHandler Stopped;

        void Disable();

        void ResetCuePointIndex();
    }
}
