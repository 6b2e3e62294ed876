/*
 * Logger in which every method has an empty body, so messages, measurements, exceptions and format
 * arguments are all discarded.
 */
using ValneRex.Framework;

public class NoopLogger : ILogger
{
	public NoopLogger()
	{
	}

	public void Exception(System.Exception exception)
	{
	}

	public void Error(string message)
	{
	}

	public void ErrorMeasurement(string message, int measurement)
	{
	}

	/// <summary>
	/// No formatting is done, so arguments that don't fit the format string raise no error here.
	/// </summary>
	public void ErrorFormat(string message, params object[] args)
	{
	}

	public void Warning(string message)
	{
	}

	public void WarningMeasurement(string message, int measurement)
	{
	}

	public void WarnFormat(string message, params object[] args)
	{
	}

	/// <summary>
	/// forceUpload is ignored along with the message.
	/// </summary>
	public void Info(string message, bool forceUpload = false)
	{
	}

	public void InfoMeasurement(string message, int measurement)
	{
	}

	public void InfoFormat(string message, params object[] args)
	{
	}

	public void Debug(string message)
	{
	}

	public void DebugMeasurement(string message, int measurement)
	{
	}

	public void DebugFormat(string message, params object[] args)
	{
	}

	/// <summary>
	/// Even the forced engine log writes nothing.
	/// </summary>
	public void ForceLogToEngine(LogLevel logLevel, string message, int? measurement = null)
	{
	}

	public void LogSystemInfo()
	{
	}
}
