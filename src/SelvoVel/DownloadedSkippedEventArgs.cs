using System;

namespace SelvoVel
{
    /// <summary>
    /// A file of the media set that was not downloaded because another media set's download of
    /// the same file writes it.
    /// </summary>
    public class DownloadedSkippedEventArgs : EventArgs
    {
        public string MediaSetName { get; set; }
    }
}
