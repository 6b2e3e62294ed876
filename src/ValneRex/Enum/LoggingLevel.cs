namespace ValneRex.Enum
{
    public enum LoggingLevel
    {
        /// <summary>
        /// Severity rises with the value, from VERBOSE at 0 up to FATAL at 5.
        /// </summary>
        VERBOSE, // Only for deep debugging
        DEBUG,   // Provides information for diagnosing problems in development
        INFO,  // Less detailed than verbose, a good choice for a deployed system.
        NOTICE, // Indicates normal but significant conditions
        WARN,   // Warnings that something might be going wrong
        FATAL,   // Serious problems (Limitation: serious problems are written to screen regardless of enabled status of logging module.)
        Error,
        Info = INFO,
        Debug = DEBUG,
        Warning = WARN
    };
}
