using System;

namespace ValneRex.Media
{
    /// <summary>
    /// Picks the media server to download from and hands it to each caller once chosen.
    /// </summary>
    public interface IMediaServerChooser
    {
        void GetBestMediaServer(string fileToDownload, Action<Uri> callback);

        /// <summary>
        /// Forgets the chosen server, so the next call picks again.
        /// </summary>
        void ClearBestMediaServer();
    }
}
