/*
 * Defines log levels, a hook that rewrites a message for a given level, and the logger used across
 * the program. The logger has plain, measurement and format variants at the error, warning, info
 * and debug levels.
 */
using System;

namespace ValneRex.Framework
{
    /// <summary>
    /// Values run from Off = 0 to Trace = 8, so Trace is numerically above All (7). Warning and
    /// ERROR are aliases that equal Warn (3) and Error (2).
    /// </summary>
    public enum LogLevel
    {
        Off,
        Fatal,
        Error,
        Warn,
        Info,
        Verbose,
        Debug,
        All,
        Trace,
        Warning = Warn,
        ERROR = Error
    }

    public interface ILogTransformer
    {
        string Transform(LogLevel logLevel, string message);
    }

    public interface ILogger
    {
        void Exception(Exception exception);

        void Error(string message);

        void ErrorMeasurement(string message, int measurement);

        void ErrorFormat(string message, params object[] args);

        void Warning(string message);

        void WarningMeasurement(string message, int measurement);

        void WarnFormat(string message, params object[] args);

        /// <summary>
        /// A caller that leaves out forceUpload passes false.
        /// </summary>
        void Info(string message, bool forceUpload = false);

        void InfoMeasurement(string message, int measurement);

        void InfoFormat(string message, params object[] args);

        void Debug(string message);

        void DebugMeasurement(string message, int measurement);

        void DebugFormat(string message, params object[] args);

        /// <summary>
        /// Leaving out measurement passes null, which is distinct from a measurement of 0.
        /// </summary>
        void ForceLogToEngine(LogLevel logLevel, string message, int? measurement = null);

        void LogSystemInfo();
    }
}
