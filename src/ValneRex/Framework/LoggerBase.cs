using System;

namespace ValneRex.Framework
{
    /// <summary>
    /// Base logger: each convenience method funnels into the abstract Log with a fixed level and a
    /// fixed force flag.
    /// </summary>
    public abstract class LoggerBase : ILogger
    {
        /// <summary>
        /// Logs an exception which could come from a catch block, or from the firing of an error event within a web browser, for example. Should include the stack trace if available.
        /// </summary>
        public abstract void Exception(Exception exception);


        public abstract void Log(LogLevel level, string message, bool forceToEngine, int? measurement = null);


        public abstract void UploadSystemInfo();

        /// <summary>
        /// Logs an message which represents an unrecoverable, although not fatal error. Perhaps this could noted in an error report created by the user. Should be fairly rare.
        /// </summary>
        public void Error(string message)
        {
            Log(LogLevel.Error, message, false);
        }

        /// <summary>
        /// Measurement variants for Error, Info and Warn pass forceToEngine true, so they are sent
        /// even when the level filter would drop them.
        /// </summary>
        public void ErrorMeasurement(string message, int measurement)
        {
            Log(LogLevel.Error, message, true, measurement);
        }

        /// <summary>
        /// Logs an message which is not related to any current error or nonstandard action. Some quirks are expected, but shouldn't be common. 
        /// Frequent warnings, or particularly serious warnings should be classified as errors. Very infrequent actions known to be correct should be recorded as info.
        /// </summary>
        public void Info(string message, bool forceUpload = false)
        {
            // Info is the only plain method whose caller can force the entry through.
            Log(LogLevel.Info, message, forceUpload);
        }

        public void InfoMeasurement(string message, int measurement)
        {
            Log(LogLevel.Info, message, true, measurement);
        }

        /// <summary>
        /// Logs an information which is not related to any current error or nonstandard action. Some quirks are expected, but shouldn't be common. Given that debug would only be logged for a developer, information should be an achievable goal.
        /// Very infrequent actions known to be correct should be debugs.
        /// </summary>
        public void Debug(string message)
        {
            Log(LogLevel.Debug, message, false);
        }

        /// <summary>
        /// Unlike the other measurement variants, this one is not forced, so the level filter still
        /// applies.
        /// </summary>
        public void DebugMeasurement(string message, int measurement)
        {
            Log(LogLevel.Debug, message, false, measurement);
        }

        /// <summary>
        /// Logs an information which is not related to any current error or nonstandard action. Some quirks are expected, but shouldn't be common. Given that debug would only be logged for a developer, information should be an achievable goal.
        /// </summary>
        public void Warning(string message)
        {
            Log(LogLevel.Warn, message, false);
        }

        public void WarningMeasurement(string message, int measurement)
        {
            Log(LogLevel.Warn, message, true, measurement);
        }

        /// <summary>
        /// Arguments go through string.Format, so a stray brace in the message throws
        /// FormatException.
        /// </summary>
        public void ErrorFormat(string message, params object[] args)
        {
            this.Error(string.Format(message, args));
        }

        public void WarnFormat(string message, params object[] args)
        {
            this.Warning(string.Format(message, args));
        }

        public void InfoFormat(string message, params object[] args)
        {
            this.Info(string.Format(message, args));
        }

        public void DebugFormat(string message, params object[] args)
        {
            this.Debug(string.Format(message, args));
        }

        /// <summary>
        /// Bypasses level filtering in implementations that honour forceToEngine.
        /// </summary>
        public void ForceLogToEngine(LogLevel level, string message, int? measurement = null)
        {
            Log(level, message, true, measurement);
        }



        /// <summary>
        /// Public entry point that simply delegates to the abstract upload.
        /// </summary>
        public void LogSystemInfo()
        {
            this.UploadSystemInfo();
        }
    }
}
