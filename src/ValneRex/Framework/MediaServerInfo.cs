using System.Collections.Generic;

namespace ValneRex.Framework
{
	/// <summary>
	/// Holds the list of media servers plus the chosen best one and whether a local server exists.
	/// </summary>
	public class MediaServerInfo
	{
		public List<MediaServer> MediaServers { get; set; }
		public string BestMediaServer { get; set; }
		public bool HasLocalMediaServer { get; set; }

		//stored here to preserve override against external changes to entire structure.
		public string MediaServerOverride = string.Empty;
		public MediaServerInfo()
		{
			Reset();
		}
		/// <summary>
		/// Clears the list and best choice but keeps MediaServerOverride, which is re-added with
		/// priority 1 whenever it is non-empty.
		/// </summary>
		public void Reset()
		{
			MediaServers = new List<MediaServer>();
			BestMediaServer = null;
			HasLocalMediaServer = false;

			//if we have a serverURL override reinsert it in MediaServers list at highest priority.
			if (MediaServerOverride != string.Empty)
			{
				MediaServers.Add(new MediaServer() { Priority = 1, Url = MediaServerOverride });
			}
		}
	}
}
