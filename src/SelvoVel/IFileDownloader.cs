/*
 * Starts a download from a URI to a file path; then read IsDone, Error and the byte counts.
 */
using System;

namespace SelvoVel
{
	public interface IFileDownloader : IDisposable
	{
		void BeginFileDownload(Uri url, string destination);

		bool IsDone { get; }

		object Error { get; }

		int BytesDownloaded { get; }

		int TotalBytes { get; }
	}
}
