/*
 * Wraps an array of log entries in a single public field.
 */
using ValneRex.WireEntities;

namespace ValneRex.WireEntities
{
    public class LogsBundle
    {
        public LogEntry[] LogEntries;
    }
}
