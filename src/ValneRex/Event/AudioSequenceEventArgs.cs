using System;
using ValneRex.Enum;
using ValneRex.Media;

namespace ValneRex.Event
{
    /// <summary>
    /// Event called when the audio sequence is occurring.
    /// </summary>
    public class AudioSequenceEventArgs : EventArgs
    {
        AudioSequence _audioSequence;
        /// <summary>
        /// Group of audio files to play.
        /// </summary>
        public AudioSequence AudioSequence
        {
            get { return _audioSequence; } set { _audioSequence = value; }
        }

        AudioSequencePlayingMode _audioSequencePlayingMode;

        /// <summary>
        /// How is the audio sequence playing.
        /// </summary>
        public AudioSequencePlayingMode AudioSequencePlayingMode
        {
            get { return _audioSequencePlayingMode; } set { _audioSequencePlayingMode = value; }
        }

        bool _interrupted;

        /// <summary>
        /// Has the audio sequence been interrupted.
        /// </summary>
        public bool Interrupted
        {
            get { return _interrupted; } set { _interrupted = value; }
        }

        /// <summary>
        /// initapded the audio sequence eventargs with the passed values.
        /// </summary>
        /// <param name="audioSequence">Group of audio to play while this is occurring.</param>
        /// <param name="audioSequencePlayingMode">How the audio is playing, ex. queued and looping.</param>
        /// <param name="interrupted">Is the sequence interrupted./</param>
        public AudioSequenceEventArgs(AudioSequence audioSequence, AudioSequencePlayingMode audioSequencePlayingMode, bool interrupted)
        {
            AudioSequence = audioSequence;
            AudioSequencePlayingMode = audioSequencePlayingMode;
            Interrupted = interrupted;
        }
    }
}
