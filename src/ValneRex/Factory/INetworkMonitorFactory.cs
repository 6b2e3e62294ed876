/*
 * Creates a network monitor that uses either a given URI or a captive-portal detection method.
 * Both forms take preferences, a service type and a logger.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using System;

namespace ValneRex.Factory
{
	public interface INetworkMonitorFactory
	{
		INetworkMonitor Create(Uri uri, IPreferences prefs, ServiceType serviceType, ILogger logger);
		INetworkMonitor Create(CaptivePortalDetectionMethod method, IPreferences prefs, ServiceType serviceType, ILogger logger);
	}
}
