/*
 * Gives a long latency value over a settable list of network monitors, with HTTPS and browser
 * flags, and is disposable.
 */
using System;
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public interface ILatencyMonitor : IDisposable
    {
        List<INetworkMonitor> Networks { get; set; }

        long GetLatency();

        bool IsHTTPs { get; }

        bool IsBrowser { get; }
    }
}
