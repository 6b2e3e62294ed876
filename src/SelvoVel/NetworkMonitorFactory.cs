/*
 * Creates network monitors, sets their activity times and service type, and starts them before
 * returning them. The two overloads differ only in how the monitor is built: one from a URI with
 * half-open TCP captive-portal detection, the other from a detection method the caller chooses.
 */
using System;

using Assets.Source.Framework;

using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel
{
    public class NetworkMonitorFactory : INetworkMonitorFactory
    {
        public INetworkMonitor Create(Uri uri, IPreferences prefs, ServiceType serviceType, ILogger logger)
        {
            var networkMonitor = new NetworkMonitor(uri, logger);
            // The single preference value is used for all three activity times.
            int refreshMonitor = prefs.GetInt("LatencyMonitorRefreshMonitor");
            networkMonitor.SetNetActivityTimes(refreshMonitor, refreshMonitor, refreshMonitor);
            networkMonitor.CaptivePortalDetectionMethod = CaptivePortalDetectionMethod.HalfOpenTcp;
            networkMonitor.ServiceType = serviceType;
            // The monitor is started here, so callers receive one that is already running.
            networkMonitor.Start();
            return networkMonitor;
        }

        public INetworkMonitor Create(CaptivePortalDetectionMethod method, IPreferences prefs, ServiceType serviceType, ILogger logger)
        {
            var networkMonitor = new NetworkMonitor(method, logger);
            int refreshMonitor = prefs.GetInt("LatencyMonitorRefreshMonitor");
            networkMonitor.SetNetActivityTimes(refreshMonitor, refreshMonitor, refreshMonitor);
            networkMonitor.CaptivePortalDetectionMethod = method;
            networkMonitor.ServiceType = serviceType;
            networkMonitor.Start();
            return networkMonitor;
        }
    }
}
