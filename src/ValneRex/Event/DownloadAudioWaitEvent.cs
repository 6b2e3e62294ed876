using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Event
{
    /// <summary>
    /// WaitEvent to wait for the audio to be loaded.
    /// </summary>
    public class DownloadAudioWaitEvent : DownloadWaitEvent
    {
        private readonly AudioSequence _audioSequence;

        /// <summary>
        /// Wait until the audio sequence has been loaded.
        /// </summary>
        /// <param name="audioSequence">Group of audio files to wait to be loaded.</param>
        public DownloadAudioWaitEvent(AudioSequence audioSequence): base(audioSequence)
        {
            _audioSequence = audioSequence;
        }

        /// <summary>
        /// Checks the audio's isDownloaded flag to see if it has all be fully loaded into the app.
        /// </summary>
        public override bool IsFinished
        {
            get
            {
                // Finishes only when every audio in the sequence is downloaded. An empty sequence
                // counts as finished at once.
                foreach (IAudio audio in _audioSequence.Audios)
                {
                    if(!audio.IsDownloaded) return false;
                }
                return true;
            }
        }

        public override void Interrupt()
        {
        }
    }
}
