namespace ValneRex.Enum
{
    /// <summary>
    /// Controls how to interact with the
    /// <see cref="ISoundChannel"/>.
    /// </summary>
    public enum AudioType
    {
        /// <summary>
        /// Uninterruptible.
        /// </summary>
        L1Fade,
        /// <summary>
        /// Interruptible.
        /// </summary>
        L1,
        /// <summary>
        /// Non-modifiable.
        /// </summary>
        L2,
        /// <summary>
        /// Non-modifiable.
        /// </summary>
        Sfx
    }
}
