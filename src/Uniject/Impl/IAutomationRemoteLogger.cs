/*
 * Logs error, info, warning, debug and client messages, where logtohttp and logtounity default to
 * true on all five calls, and exposes a port, a connection flag, two log-order counters, a log
 * file name and an HTTP count.
 */
using System.Net.Sockets;

namespace Uniject.Impl
{
    public interface IAutomationRemoteLogger
    {
        int Port { get; set; }
        bool Connected { get; set; }
        long ClientLogOrder { get; set; }
        long LogOrder { get; set; }
        string LogFileName { get; set; }
        int HttpCount { get; }

        void Error(string message, bool logtohttp = true, bool logtounity = true);
        void Info(string message, bool logtohttp = true, bool logtounity = true);
        void Warning(string message, bool logtohttp = true, bool logtounity = true);
        void Debug(string message, bool logtohttp = true, bool logtounity = true);
        void LogToClient(string message, string machineName, bool logtohttp = true, bool logtounity = true);
    }
}
