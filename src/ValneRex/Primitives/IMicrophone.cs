using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Records the student's voice.
    /// </summary>
    public interface IMicrophone : IDisposable
    {
        /// <summary>
        /// Raised when a finished recording can be played back.
        /// </summary>
        event EventHandler RecordingReadyToPlay;

        /// <summary>
        /// Whether the user allowed the program to use the microphone.
        /// </summary>
        bool IsAuthorized { get; }

        /// <summary>
        /// The last recording; null before anything was recorded.
        /// </summary>
        IAudioClip Recording { get; }

        void Initialize();

        /// <summary>
        /// Asks the user to allow the microphone.
        /// </summary>
        void AuthorizeMicrophone();

        /// <summary>
        /// Starts recording under the given name.
        /// </summary>
        void Start(string recordingName);

        void Stop();
    }
}
