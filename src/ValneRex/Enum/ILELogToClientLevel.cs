namespace ValneRex.Enum
{
    /// <summary>
    /// Indicates the level of logging from the ILE that should go to the client log.
    /// </summary>
    /// <remarks>
    /// This enum has the same numeric values as Lanvania.Logging.LogLevel. This allows
    /// simple casting between the two types.
    /// </remarks>
    public enum ILELogToClientLevel
    {
        /// <summary>
        /// All messages will go to the client log.
        /// </summary>
        DEBUG,
        /// <summary>
        /// Only informational messages and above will go to the client log.
        /// </summary>
        INFO,
        /// <summary>
        /// Only warnings and above will go to the client log.
        /// </summary>
        WARN,
        /// <summary>
        /// Only errors and above will go to the client log.
        /// </summary>
        ERROR,
        /// <summary>
        /// Only fatal errors will go to the client log.
        /// </summary>
        FATAL
    }
}
