/*
 * Sends a batch of log entries as a task; ReadyToSend tells callers whether sending can start.
 */
using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex.WireEntities;

namespace Lanvania.Framework
{
    public interface ILogTransmitter
    {
        Task TransmitLogEntries(IEnumerable<LogEntry> logEntries);

        bool ReadyToSend { get; }
    }
}
