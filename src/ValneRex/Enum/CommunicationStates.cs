namespace ValneRex.Enum
{
    /// <summary>
    /// Intermediate means the link may have changed and the state is not yet known.
    /// </summary>
    public enum CommunicationStates
    {
        /// <summary>
        /// Normal state
        /// </summary>
        Connected,
        /// <summary>
        /// Something may have changed
        /// </summary>
        Intermediate,
        /// <summary>
        /// No Connection
        /// </summary>
        Disconnected
    };
}
