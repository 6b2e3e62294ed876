/*
 * Ping reply carrying version, host name and MAC address strings.
 */
using Agatha.Common;

namespace QuaviTix.Network
{
	public class PingResponse : Response
	{
        public string version { get; set; }
		public string hostname { get; set; }
		public string mac_address { get; set; }
	}
}
