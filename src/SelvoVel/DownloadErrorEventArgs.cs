using System;

namespace SelvoVel
{
    /// <summary>
    /// A download that failed after its last attempt.
    /// </summary>
    public class DownloadErrorEventArgs : EventArgs
    {
        public DownloadErrorEventArgs(string url = null, string mediaSetName = null, string error = null, bool isArchive = false)
        {
            Url = url;
            MediaSetName = mediaSetName;
            Error = error;
            IsArchive = isArchive;
        }

        public string Url { get; private set; }

        public string MediaSetName { get; private set; }

        public string Error { get; private set; }

        /// <summary>
        /// True for a media set's archive, which can be replaced by its single files.
        /// </summary>
        public bool IsArchive { get; private set; }
    }
}
