using System;
using LogLevel = ValneRex.Framework.LogLevel;

namespace QuaviTix.Logging
{
    /// <summary>
    /// A log that PreLogger writes to once the logging framework behind it exists.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// True when LogExtended is supported; otherwise only Log may be called.
        /// </summary>
        bool SupportsExtendedLogging { get; }

        bool IsLevelEnabled(LogLevel level);

        void Log(LogLevel level, string message);

        /// <summary>
        /// Logs an entry of the given type, such as an exception with an optional message.
        /// </summary>
        void LogExtended(LogLevel level, LogType logType, object message, Exception exception);
    }
}
