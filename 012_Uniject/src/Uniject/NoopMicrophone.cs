using System;
using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// A microphone for a device without one: it is never authorized and records nothing, so
    /// RecordingReadyToPlay is never raised.
    /// </summary>
    public class NoopMicrophone : IMicrophone
    {
        public event EventHandler RecordingReadyToPlay;

        public bool IsAuthorized
        {
            get { return false; }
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
