using System;

namespace ValneRex.Framework
{
    /// <summary>
    /// Converts recorded audio into the format uploaded to the server, one recording at a time.
    /// </summary>
    public interface IWaveConverter
    {
        /// <summary>
        /// Raised once for each finished conversion, with its bytes and format.
        /// </summary>
        event EventHandler<WaveConvertCompletedArgs> ConversionComplete;

        /// <summary>
        /// Starts converting the raw recorded bytes; the result arrives through ConversionComplete.
        /// </summary>
        void ConvertFromBytesAsync(byte[] bytes);

        /// <summary>
        /// Drops what the converter holds once a batch is done.
        /// </summary>
        void Reset();
    }
}
