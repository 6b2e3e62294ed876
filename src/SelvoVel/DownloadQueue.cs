/*
 * Runs a download queue that is driven by polling. Files wait in a linked list and move into an
 * active list of at most four as they start, and each active entry holds a downloader once a media
 * server has been chosen for it. Each RefreshQueueAndCheckForCompletion call first takes finished
 * downloads out and reports them, retrying failures at the front of the queue, then fills the free
 * slots while the queue is running. The DownloadHash is asked before each start and has a path's
 * entry removed whenever that path's download fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Enums;
using ValneRex.Media;

namespace SelvoVel
{
    /// <summary>
    /// Downloads queued media files from the chosen media server, a few at a time. The owner
    /// polls RefreshQueueAndCheckForCompletion, which reports finished files through
    /// FileDownloaded, failed ones (after their last attempt) through DownloadError, and files
    /// another media set is already writing through DownloadSkipped, then starts the next ones.
    /// </summary>
    public class DownloadQueue
    {
        /// <summary>
        /// Limits the size of _active. Downloads still waiting for their server count against this
        /// limit.
        /// </summary>
        private const int SimultaneousDownloads = 4;

        private readonly IFileDownloaderFactory _fileDownloaderFactory;
        private readonly IMediaServerChooser _mediaServerChooser;
        private readonly DownloadHash _downloadHash;
        private readonly LinkedList<QueuedDownload> _queue = new LinkedList<QueuedDownload>();
        private readonly List<QueuedDownload> _active = new List<QueuedDownload>();

        public event EventHandler<FileDownloadedEventArgs> FileDownloaded;
        public event EventHandler<DownloadErrorEventArgs> DownloadError;
        public event EventHandler<DownloadedSkippedEventArgs> DownloadSkipped;

        public DownloadQueue(IFileDownloaderFactory fileDownloaderFactory, IMediaServerChooser mediaServerChooser, DownloadHash downloadHash)
        {
            _fileDownloaderFactory = fileDownloaderFactory;
            _mediaServerChooser = mediaServerChooser;
            _downloadHash = downloadHash;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Files queued or downloading.
        /// </summary>
        public int Count
        {
            // Includes active downloads, so Clear alone does not bring this to zero while files
            // are still downloading.
            get { return _queue.Count + _active.Count; }
        }

        public bool HasActiveDownloads
        {
            get { return _active.Count > 0; }
        }

        /// <summary>
        /// The file started last.
        /// </summary>
        public string LastQueued { get; private set; }

        /// <summary>
        /// url is the media file's name, e.g. "ab12cd.PNG"; the file is fetched from the media
        /// server's folder of its first two characters.
        /// </summary>
        public void EnqueueEnd(string url, string path, string mediaSetName, int size, int attempts)
        {
            _queue.AddLast(new QueuedDownload { Url = url, Path = path, MediaSetName = mediaSetName, Size = size, RemainingAttempts = attempts });
        }

        public void EnqueueFront(string url, string path, string mediaSetName, int size, int remainingAttempts)
        {
            _queue.AddFirst(new QueuedDownload { Url = url, Path = path, MediaSetName = mediaSetName, Size = size, RemainingAttempts = remainingAttempts });
        }

        public void Start()
        {
            IsRunning = true;
        }

        /// <summary>
        /// No more downloads start; those running finish.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
        }

        public void Clear()
        {
            // Only the waiting files are dropped. Active downloads keep going, and IsRunning is
            // not changed.
            _queue.Clear();
        }

        /// <summary>
        /// Forgets the queue and the downloads running.
        /// </summary>
        public void Reset()
        {
            foreach (var download in _active)
            {
                download.Downloader.Dispose();
            }
            _active.Clear();
            _queue.Clear();
            IsRunning = false;
        }

        public void RefreshQueueAndCheckForCompletion()
        {
            // Entries whose server callback has not run yet have no Downloader and are passed over
            // until a later call. ToList takes a snapshot so that _active can be changed inside
            // the loop.
            foreach (var download in _active.Where(d => d.Downloader != null && d.Downloader.IsDone).ToList())
            {
                _active.Remove(download);
                download.Downloader.Dispose();
                Finish(download);
            }

            // Skipped files do not take a slot, so one call can skip several files and still start
            // up to four.
            while (IsRunning && _queue.Count > 0 && _active.Count < SimultaneousDownloads)
            {
                // Always taken from the front, so retries put back by EnqueueFront start before
                // older entries.
                var download = _queue.First.Value;
                _queue.RemoveFirst();

                if (!_downloadHash.ShouldWriteToDisk(download.Path))
                {
                    if (DownloadSkipped != null) DownloadSkipped(this, new DownloadedSkippedEventArgs { MediaSetName = download.MediaSetName });
                    continue;
                }

                LastQueued = download.Url;
                // Added to _active before the server is chosen, so the slot is held even if the
                // callback runs later.
                _active.Add(download);
                // For example, the Url "ab12cd.PNG" gives the server path "ab/ab12cd.PNG", which
                // is resolved against the chosen server's base Uri.
                var serverPath = download.Url.Substring(0, 2) + "/" + download.Url;
                _mediaServerChooser.GetBestMediaServer(serverPath, server =>
                {
                    download.FullUrl = new Uri(server, serverPath);
                    download.Downloader = _fileDownloaderFactory.Create();
                    download.Downloader.BeginFileDownload(download.FullUrl, download.Path);
                });
            }
        }

        private void Finish(QueuedDownload download)
        {
            // Finish is only reached for downloads whose Downloader is done. A null Error means
            // success.
            var error = download.Downloader.Error;
            if (error == null)
            {
                if (FileDownloaded != null)
                {
                    FileDownloaded(this, new FileDownloadedEventArgs
                    {
                        Url = download.Url,
                        Path = download.Path,
                        MediaSetName = download.MediaSetName,
                        ExpectedSize = download.Size,
                        BytesDownloaded = download.Downloader.BytesDownloaded,
                        RemainingAttempts = download.RemainingAttempts
                    });
                }
                return;
            }

            // Only a failure drops the path's hash entry; a successful file keeps it.
            _downloadHash.Remove(download.Path);
            // The count includes the try that just ran. A file enqueued with 3 attempts is tried
            // three times, and after the third failure DownloadError is raised. With 1 or 0
            // attempts it is tried once.
            if (download.RemainingAttempts > 1)
            {
                EnqueueFront(download.Url, download.Path, download.MediaSetName, download.Size, download.RemainingAttempts - 1);
                return;
            }

            if (DownloadError != null)
            {
                // Tells listeners whether the failed file was a ZipLzma archive, judged from its
                // path.
                var isArchive = CompressionTypeUtil.GetCompressionType(download.Path) == CompressionType.ZipLzma;
                DownloadError(this, new DownloadErrorEventArgs(download.FullUrl.AbsoluteUri, download.MediaSetName, error.ToString(), isArchive));
            }
        }

        private class QueuedDownload
        {
            public string Url { get; set; }
            public Uri FullUrl { get; set; }
            public string Path { get; set; }
            public string MediaSetName { get; set; }
            public int Size { get; set; }
            public int RemainingAttempts { get; set; }
            public IFileDownloader Downloader { get; set; }
        }
    }
}
