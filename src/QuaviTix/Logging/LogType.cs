namespace QuaviTix.Logging
{
    /// <summary>
    /// What an extended log entry carries: a plain message, or an exception with its details.
    /// </summary>
    public enum LogType
    {
        Message,
        Exception
    }
}
