using System;
using QuaviTix.Extensions;
using ValneRex.Primitives;
using Uniject.Impl;
using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// Stands in for the device's microphone. It hears nothing: a recording, started by Start and
    /// ended by Stop, is a silent clip of the recorded length, held as Recording once
    /// RecordingReadyToPlay is raised, as a microphone does. It is authorized once asked, as the
    /// platform answers (a desktop player grants it).
    /// </summary>
    public class NoopMicrophone : IMicrophone
    {
        /// <summary>
        /// Samples a second of a recording (mono).
        /// </summary>
        private const int Frequency = 44100;

        private bool _authorized;
        private bool _recording;
        private float _startTime;
        private IAudioClip _recordingClip;

        public event EventHandler RecordingReadyToPlay;

        public bool IsAuthorized
        {
            get { return _authorized; }
        }

        public IAudioClip Recording
        {
            get { return _recordingClip; }
        }

        public void Initialize()
        {
        }

        public void AuthorizeMicrophone()
        {
            _authorized = Application.HasUserAuthorization(UserAuthorization.Microphone);
        }

        public void Start(string recordingName)
        {
            _recording = true;
            _startTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Ends the recording that Start began; a Stop with no recording running does nothing. Each
        /// recording is a new clip, since RecordingManager keeps the one before and disposes it.
        /// </summary>
        public void Stop()
        {
            if (!_recording)
            {
                return;
            }

            _recording = false;
            var samples = (int)((Time.realtimeSinceStartup - _startTime) * Frequency);
            _recordingClip = new UnityAudioClip(AudioClip.Create("Recording", samples, 1, Frequency, false), false);
            RecordingReadyToPlay.RaiseEvent(this, EventArgs.Empty);
        }

        public void Dispose()
        {
        }
    }
}
