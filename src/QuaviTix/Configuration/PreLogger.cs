using System;
using QuaviTix.Logging;
using LogLevel = ValneRex.Framework.LogLevel;

namespace QuaviTix.Configuration
{
    /// <summary>
    /// Logs to a Log. Due to the way the server is configured,
    /// the Log can not be set at initialization, so it has to be delegated.
    /// Usually it can use the LogManager but
    /// if the Log needs to be attached to a Logger instance the Log can be set
    /// via the getLogObjectDelegate.
    /// </summary>
    public class PreLogger : IPreLogger
    {
        /// <summary>
        /// The delegate is called on every log call because the log may not exist yet when this
        /// object is built.
        /// </summary>
        private readonly Func<ILog> _getLogDelegate;

        /// <summary>
        /// A null delegate is allowed. Every logging call then does nothing.
        /// </summary>
        public PreLogger(Func<ILog> getLogDelegate)
        {
            _getLogDelegate = getLogDelegate;
        }

        /// <summary>
        /// All these wrappers pass the message to string.Format. Literal braces must be doubled,
        /// and a placeholder with no matching parameter throws FormatException.
        /// </summary>
        public void LogInfo(string message, params object[] parameters)
        {
            Log(LogLevel.Info, message, parameters);
        }

        public void LogDebug(string message, params object[] parameters)
        {
            Log(LogLevel.Debug, message, parameters);
        }

        public void LogWarn(string message, params object[] parameters)
        {
            Log(LogLevel.Warn, message, parameters);
        }

        public void LogError(string message, params object[] parameters)
        {
            Log(LogLevel.Error, message, parameters);
        }

        public void LogVerbose(string message, params object[] parameters)
        {
            Log(LogLevel.Verbose, message, parameters);
        }

        /// <summary>
        /// Logs to the underlying ILog if it supports extended logging and the level is enabled.
        /// Extended LogType logging may not be supported by the underlying logging framework.
        /// </summary>
        public void Exception(LogLevel level, Exception e, object message = null)
        {
			var log = _getLogDelegate == null ? null : _getLogDelegate();
			// With no log yet, the entry is dropped rather than queued.
			if (log == null) return;

			// If the log has no extended support, the exception is dropped; it does not fall back
			// to plain Log.
			if (log.SupportsExtendedLogging && log.IsLevelEnabled(level))
				log.LogExtended(level, LogType.Exception, message, e);
        }

        /// <summary>
        /// Logs to the underlying ILog if the level is enabled.
        /// </summary>
        public void Log(LogLevel level, string message, params object[] parameters)
        {
            // There might be a nicer way to do this with closures, but this is cleaner to understand
            var log = _getLogDelegate == null ? null : _getLogDelegate();
            // There is no level check here, so the string is formatted even for levels the log
            // then discards.
            if (log == null) return;

            // Reluctantly not using message templates (e.g. log.Log(level, "Blah {@variable}", variable)), so as to
            // not tie this class to a particular logging library. Maybe there are logging libraries that don't
            // support message templates?
            log.Log(level, string.Format(message, parameters));
        }
    }
}
