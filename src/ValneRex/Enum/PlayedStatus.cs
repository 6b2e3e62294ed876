namespace ValneRex.Enum
{
    /// <summary>
    /// Defines the current state of media playback.
    /// </summary>
    public enum PlayedStatus
    {
        /// <summary>
        /// The media is not currently being playing.
        /// </summary>
        No = 0,

        /// <summary>
        /// The media is currently being played.
        /// </summary>
        Playing,

        /// <summary>
        /// The media has finished playing a loop
        /// </summary>
        Played
    }
}
