using System;
using ValneRex.Media;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Event data of an audio that started or stopped: the audio and the record it was made from.
    /// </summary>
    public class AudioEventArgs : EventArgs
    {
        public AudioEventArgs(IAudio audio, AudioRecord audioRecord)
        {
            Audio = audio;
            AudioRecord = audioRecord;
        }

        public IAudio Audio { get; private set; }

        public AudioRecord AudioRecord { get; private set; }
    }
}
