using ValneRex.Event;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Something whose media loads in the background; Download gives the wait event that finishes
    /// once IsDownloaded is true.
    /// </summary>
    public interface IDownloadable
    {
        bool IsDownloaded { get; }

        DownloadWaitEvent Download();
    }
}
