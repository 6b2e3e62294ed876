/*
 * Opens an IReader over an archive stream.
 */
using System.IO;

namespace SelvoVel.Media
{
	public interface IReaderFactory
	{
		IReader Create(Stream archive);
	}
}
