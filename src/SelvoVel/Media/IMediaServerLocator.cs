/*
 * Finds the available media servers, returning them asynchronously as a task.
 */
using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex.Framework;

namespace SelvoVel.Media
{
	public interface IMediaServerLocator
	{
		Task<IEnumerable<MediaServer>> GetMediaServers();
	}
}
