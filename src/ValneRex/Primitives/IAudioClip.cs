using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// A loaded piece of audio.
    /// </summary>
    public interface IAudioClip : IDisposable
    {
        /// <summary>
        /// Samples per second.
        /// </summary>
        int Frequency { get; }

        /// <summary>
        /// Number of channels.
        /// </summary>
        int Channels { get; }

        /// <summary>
        /// Number of samples per channel.
        /// </summary>
        int Samples { get; }

        /// <summary>
        /// The sample data, all channels interleaved.
        /// </summary>
        float[] GetData();
    }
}
