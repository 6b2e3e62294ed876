namespace ValneRex.Enum
{
    /// <summary>
    /// Defines Monitor Commands
    /// </summary>
    public enum MonitorCommands
    {
        /// <summary>No command specified</summary>
        None = 0,

        /// <summary>Start the engine</summary>
        StartEngine = 1,

        /// <summary>Stop the engine</summary>
        StopEngine = 2
    }
}
