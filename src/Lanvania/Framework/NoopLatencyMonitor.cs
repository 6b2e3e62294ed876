using System.Collections.Generic;
using ValneRex.Framework;

namespace Lanvania.Framework
{
    /// <summary>
    /// Watches no network: the list of networks is empty and no latency is ever measured (-1).
    /// </summary>
    public class NoopLatencyMonitor : ILatencyMonitor
    {
        public NoopLatencyMonitor()
        {
            Networks = new List<INetworkMonitor>();
        }

        public List<INetworkMonitor> Networks { get; set; }

        public long GetLatency()
        {
            return -1;
        }

        public bool IsHTTPs
        {
            get { return false; }
        }

        public bool IsBrowser
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}
