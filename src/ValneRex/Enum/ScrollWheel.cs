namespace ValneRex.Enum
{
    /// <summary>
    /// Different options for the yes/no scroll wheel.
    /// </summary>
    public enum ScrollWheel
    {
        /// <summary>
        /// No scroll wheel.
        /// </summary>
        None = 0,
        /// <summary>
        /// A vertical scrollwheel.
        /// </summary>
        Vertical,
        /// <summary>
        /// A horizontal scrollwheel.
        /// </summary>
        Horizontal
    }
}
