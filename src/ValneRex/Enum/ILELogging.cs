namespace ValneRex.Enum
{
    /// <summary>
    /// Defines possible ILE logging levels
    /// </summary>
    public enum ILELogging
    {
        /// <summary>ILE logging is turned on; only error messages will be logged</summary>
        ON,

        /// <summary>ILE logging is turned off</summary>
        OFF,

        /// <summary>ILE logging is turned on; all messages will be logged</summary>
        VERBOSE
    }
}
