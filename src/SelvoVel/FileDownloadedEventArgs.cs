using System;

namespace SelvoVel
{
    /// <summary>
    /// A file the download queue has written to disk; the receiver checks it against the size
    /// expected.
    /// </summary>
    public class FileDownloadedEventArgs : EventArgs
    {
        public string Url { get; set; }

        public string Path { get; set; }

        public string MediaSetName { get; set; }

        public int ExpectedSize { get; set; }

        public int BytesDownloaded { get; set; }

        /// <summary>
        /// How many more times the file may be downloaded should it prove corrupt.
        /// </summary>
        public int RemainingAttempts { get; set; }
    }
}
