/*
 * Creates a new IFileDownloader; it is IDisposable, so callers dispose it.
 */
namespace SelvoVel
{
	public interface IFileDownloaderFactory
	{
		IFileDownloader Create();
	}
}
