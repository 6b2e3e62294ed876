using System;
using LogLevel = ValneRex.Framework.LogLevel;

namespace QuaviTix.Logging
{
    /// <summary>
    /// Logging for code that runs before, or without, a configured log; see PreLogger. The
    /// message is a string.Format format filled from the parameters.
    /// </summary>
    public interface IPreLogger
    {
        void LogInfo(string message, params object[] parameters);

        void LogDebug(string message, params object[] parameters);

        void LogWarn(string message, params object[] parameters);

        void LogError(string message, params object[] parameters);

        void LogVerbose(string message, params object[] parameters);

        void Exception(LogLevel level, Exception e, object message = null);

        void Log(LogLevel level, string message, params object[] parameters);
    }
}
