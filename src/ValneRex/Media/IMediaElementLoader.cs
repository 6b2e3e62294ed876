/*
 * Loads one media element, reports its download status and size, and can mark it for redownload.
 * It raises LoadCompleted, has ClearLoadCompleted and is disposable.
 */
using System;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Primitives;

namespace ValneRex.Media
{
    public interface IMediaElementLoader : IDisposable
    {
        void Load();

        void MarkForRedownload();

        bool CheckDownloadStatus();

        MediaElement MediaElement { get; }

        event EventHandler<MediaLoadCompletedEventArgs> LoadCompleted;

        void ClearLoadCompleted();

        int DownloadedSize { get; }

        bool Disposed { get; }
    }
}
