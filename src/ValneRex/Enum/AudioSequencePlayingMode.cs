namespace ValneRex.Enum
{
    /// <summary>
    /// The playing mode the audio sequency is in.
    /// </summary>
    public enum AudioSequencePlayingMode
    {
        /// <summary>
        /// Normal gameplay mode.
        /// </summary>
        Normal,

        /// <summary>
        /// The "Repeat" button has been pressed in an interaction designed to repeat only L1.
        /// </summary>
        Repeat,

        /// <summary>
        /// The "Listen" button has been pressed.
        /// </summary>
        /// <remarks>
        /// This mode is visualized with an H2.
        /// </remarks>
        L1,

        /// <summary>
        /// The interaction has timed out.
        /// </summary>
        TimeOut
    }
}
