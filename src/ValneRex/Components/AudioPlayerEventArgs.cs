using System;

namespace ValneRex.Components
{
    /// <summary>
    /// Tells whether the audio player stopped because its audio reached the end.
    /// </summary>
    public class AudioPlayerEventArgs : EventArgs
    {
        public bool EndReached;

        public AudioPlayerEventArgs(bool endReached)
        {
            EndReached = endReached;
        }
    }
}
