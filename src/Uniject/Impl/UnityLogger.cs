using System;
using ValneRex.Framework;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Writes log entries to Unity's console: errors through Debug.LogError, warnings through
    /// Debug.LogWarning and the rest through Debug.Log, led by their level. Entries above the
    /// level given are left out, unless forced.
    /// </summary>
    public class UnityLogger : LoggerBase
    {
        private readonly LogLevel _logLevel;

        public UnityLogger(LogLevel logLevel = LogLevel.All)
        {
            _logLevel = logLevel;
        }

        public override void Exception(Exception exception)
        {
            UnityEngine.Debug.LogError(exception.ToString());
        }

        public override void Log(LogLevel level, string message, bool forceToEngine, int? measurement = null)
        {
            if (_logLevel < level && !forceToEngine)
            {
                return;
            }

            if (measurement.HasValue)
            {
                message += " (" + measurement.Value + ")";
            }

            if (level <= LogLevel.Error)
            {
                UnityEngine.Debug.LogError(message);
            }
            else if (level == LogLevel.Warn)
            {
                UnityEngine.Debug.LogWarning(message);
            }
            else
            {
                UnityEngine.Debug.Log(level + ": " + message);
            }
        }

        /// <summary>
        /// The console gets no system information.
        /// </summary>
        public override void UploadSystemInfo()
        {
        }
    }
}
