using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// One channel that plays sounds through its audio source.
    /// </summary>
    public interface ISoundChannel : IDisposable
    {
        /// <summary>
        /// The audio source the channel plays through.
        /// </summary>
        IAudioSource AudioSource { get; }
    }
}
