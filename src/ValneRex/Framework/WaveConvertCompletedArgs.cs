using System;

namespace ValneRex.Framework
{
    /// <summary>
    /// The result of one conversion: the converted bytes and the format they are in.
    /// </summary>
    public class WaveConvertCompletedArgs : EventArgs
    {
        public byte[] Bytes { get; set; }

        public string Format { get; set; }
    }
}
