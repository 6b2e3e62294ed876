/*
 * Records, plays and removes audio recordings by name. It checks microphone permission and returns
 * raw audio bytes and playback wait events. It can also be paused and disposed.
 */
using System;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace ValneRex.Manager
{
    public interface IRecordingManager : IPausable, IDisposable
    {
        void Start(string recordingName);

        bool Contains(string recordingName);

        void Remove(string recordingName);

        AudioWaitEvent PlayRecording(string recordingName);

        byte[] GetRawAudioData(string recordingName);

        /// <summary>
        /// RequestPermission returns a wait event, while HasPermission returns a bool.
        /// </summary>
        MicrophoneAuthorizationWaitEvent RequestPermission();

        WaitEvent GetRecordingPlaybackWaitEvent(string recordingName);

        bool HasPermission();
    }
}
