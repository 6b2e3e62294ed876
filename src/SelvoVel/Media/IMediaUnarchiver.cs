/*
 * Extracts the media archive found at the given path.
 */
namespace SelvoVel.Media
{
	public interface IMediaUnarchiver
	{
		void UnarchiveMedia(string pathToArchive);
	}
}
