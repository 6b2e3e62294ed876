/*
 * Fans log calls out to a list of registered loggers after filtering by a minimum level and
 * passing the text through a chain of registered transforms. Level helpers inherited from
 * LoggerBase all end in Log, which picks the matching method on each target logger. Exceptions are
 * rebuilt only when transforms exist: the transformed message and stack trace become a new
 * exception that wraps the original. Loggers and transforms are added and removed through the
 * public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValneRex.Framework
{
    public class LoggerProxy : LoggerBase
    {
        /// <summary>
        /// Applied in insertion order to exception text but in reverse insertion order to Log
        /// messages.
        /// </summary>
        protected readonly List<ILogTransformer> _transforms = new List<ILogTransformer>();
        protected readonly List<ILogger> _loggers = new List<ILogger>();
        /// <summary>
        /// A message passes when its level is at or below this value, so the enum ordering decides
        /// how much gets through.
        /// </summary>
        public LogLevel LogLevel { get; set; }
        public LoggerProxy(LogLevel logLevel = LogLevel.All)
        {
            this.LogLevel = logLevel;
        }

        public void AddTransform(ILogTransformer transformer)
        {
            _transforms.Add(transformer);
        }

        public void RemoveTransform(ILogTransformer transformer)
        {
            _transforms.Remove(transformer);
        }

        public void AddLogger(ILogger logger)
        {
            _loggers.Add(logger);
        }

        public void RemoveLogger(ILogger logger)
        {
            _loggers.Remove(logger);
        }

        public override void Exception(Exception exception)
        {
            // Exceptions are filtered as Error level and cannot be forced past the threshold.
            if (this.LogLevel < LogLevel.Error) return;
            // With no transforms, the original exception object reaches the loggers unchanged and
            // keeps its own type and trace.
            if (_transforms.Any())
            {
                //trivially cant transform the type or stack trace so we'll rebuild it with the message and stack trace
                var str = exception.Message + "\nStackTracke:\n" + exception.StackTrace;
                str = _transforms.Aggregate(str, (current, transformer) => transformer.Transform(LogLevel.Error, current));
                // The original becomes the inner exception, so its type and stack trace are still
                // reachable.
                exception = new Exception(str, exception);
            }

            foreach (var logger in _loggers)
            {
                logger.Exception(exception);
            }
        }

        public override void Log(LogLevel level, string message, bool forceToEngine, int? measurement = null)
        {
            // forceToEngine skips the level filter entirely.
            if (this.LogLevel < level && !forceToEngine) return;
            // With A then B added, the result is A(B(message)); an empty list returns the message
            // unchanged.
            message = _transforms.AsEnumerable().Reverse().Aggregate(message, (current, transformer) => transformer.Transform(level, current));

            // Forced messages go to each logger's ForceLogToEngine with the measurement, whatever
            // the level.
            if (forceToEngine)
            {
                foreach (var logger in _loggers)
                {
                    logger.ForceLogToEngine(level, message, measurement);
                }
            }
            else
            {
                // A measurement selects the ...Measurement variant of each level method.
                switch (level)
                {
                    case LogLevel.Error:
                        foreach (var logger in _loggers)
                        {
                            if (!measurement.HasValue) logger.Error(message);
                            else logger.ErrorMeasurement(message, measurement.Value);
                        }
                        break;
                    case LogLevel.Warn:
                        foreach (var logger in _loggers)
                        {
                            if (!measurement.HasValue) logger.Warning(message);
                            else logger.WarningMeasurement(message, measurement.Value);
                        }
                        break;
                    case LogLevel.Info:
                        foreach (var logger in _loggers)
                        {
                            if (!measurement.HasValue) logger.Info(message);
                            else logger.InfoMeasurement(message, measurement.Value);
                        }
                        break;
                    // Any level not matched above is sent to Debug.
                    default:
                        foreach (var logger in _loggers)
                        {
                            if (!measurement.HasValue) logger.Debug(message);
                            else logger.DebugMeasurement(message, measurement.Value);
                        }
                        break;
                }
            }
        }



        /// <summary>
        /// On loggers derived from LoggerBase, LogSystemInfo calls their UploadSystemInfo.
        /// </summary>
        public override void UploadSystemInfo()
        {
            foreach (var logger in this._loggers)
            {
                logger.LogSystemInfo();
            }
        }
    }
}
