using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// A microphone for a device without one: it records nothing, so RecordingReadyToPlay is never
    /// raised. It is authorized once asked, as the platform answers (a desktop player grants it).
    /// </summary>
    public class NoopMicrophone : IMicrophone
    {
        private bool _authorized;

        public event EventHandler RecordingReadyToPlay;

        public bool IsAuthorized
        {
            get { return _authorized; }
        }

        public IAudioClip Recording
        {
            get { return null; }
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
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
