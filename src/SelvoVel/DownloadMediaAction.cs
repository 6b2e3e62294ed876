/*
 * Synchronises the local media cache with the media sets the cache list provider names, removing
 * orphaned files and downloading, unpacking and deleting the rest. Start builds the work lists and
 * begins loading the common media set. CacheMediaAndGetStatus then does a bounded slice of work
 * per call and returns true only once every list, queue, diff and unarchive job has drained.
 * Download-queue events report each finished, skipped or failed file back into per-set counters,
 * and archives are unpacked on pool threads. Lists touched from those threads (_unarchiveThreads,
 * _imlsToProcess) are locked, and _pendingDiffs is changed with Interlocked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using System.Linq;
using SelvoVel.Media;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;
using Lanvania.Services.RequestsAndResponses;
using QuaviTix.Enums;

namespace SelvoVel
{
    /// <summary>
    /// Affects View: DownLoadMediaView
    /// </summary>
    public class DownloadMediaAction : IPreGameAction
    {
        #region Fields and standard property
        /// <summary>
        /// Most unarchive jobs StartNextUnarchiveThreads lets count as active at once; jobs marked
        /// as failed do not count towards this limit.
        /// </summary>
        private const int SimultaneousUnarchiveThreads = 4;
        /// <summary>
        /// Used in two ways: PreExistingLanguageMedia reports the language as cached once more
        /// valid files than this were found, and CacheMediaAndGetStatus queues at most this many
        /// downloads per call.
        /// </summary>
        protected const int ExistingLanguageThreshold = 20;

        private readonly IMediaLocator _mediaLocator;
        private readonly IFile _file;
        private readonly ILogger _logger;
        protected readonly IDeviceUtilities DeviceUtilities;
        private readonly ICacheListProvider _cacheListProvider;
        private readonly IDirectory _directory;
        private readonly IMediaUnarchiver _mediaUnarchiver;
        private readonly Queue<string> _activityNames;
        /// <summary>
        /// Key is the IML file name with its last two extensions removed, value is the full path;
        /// whatever is left after Start removes the provider's sets is deleted one entry per call.
        /// </summary>
        private readonly Dictionary<string, string> _orphanedImls;
        /// <summary>
        /// Names of media sets whose bundled IML is ready to copy; pool threads and download
        /// handlers add to it, so every access locks the set itself.
        /// </summary>
        private readonly HashSet<string> _imlsToProcess;
        /// <summary>
        /// Entries from diffs that are not common media, drained at most ten per call.
        /// </summary>
        private readonly Queue<ImlEntry> _filesToDelete;
        /// <summary>
        /// False means the entry is needed but not yet queued, true means it has been queued; an
        /// entry shared by several sets appears once and is downloaded once.
        /// </summary>
        private readonly Dictionary<ImlEntry, bool> _requiredMedia = new Dictionary<ImlEntry, bool>();
        /// <summary>
        /// Filled by Start with the local media directory and emptied by Restart.
        /// </summary>
        private readonly Queue<string> _mediaDirectorySearchPaths = new Queue<string>();
        private readonly Dictionary<string, ActivityMediaDownloadProgress> _activityMediaDownloadProgresses = new Dictionary<string, ActivityMediaDownloadProgress>();
        /// <summary>
        /// Pending and running unarchive jobs in order of arrival, locked on the list itself;
        /// successful jobs remove themselves, failed ones are removed by the next poll.
        /// </summary>
        private readonly List<UnarchiveThread> _unarchiveThreads = new List<UnarchiveThread>();
        /// <summary>
        /// Sets whose archive failed to download or unpack; their next diff is requested with
        /// hasValidArchive false.
        /// </summary>
        private readonly HashSet<string> _badArchives = new HashSet<string>();
        private readonly DownloadHash _downloadHash;
        private readonly MediaPathResolver _mediaPathResolver;
        private readonly DownloadQueue _downloadQueue;
        /// <summary>
        /// Stays null until the task started in Start completes, and the diff and orphan steps wait
        /// for it.
        /// </summary>
        private HashSet<ImlEntry> _commonMedia;
        /// <summary>
        /// Denominator of the extraction percentage; incremented when an archive is queued or found
        /// on disk, decremented when one fails.
        /// </summary>
        private int _archiveTotalCount;
        private int _archivesExtracted;
        /// <summary>
        /// Number of diff continuations still running; it must read zero before the loop can report
        /// completion.
        /// </summary>
        private int _pendingDiffs;
        /// <summary>
        /// Set by Restart so the following polls wait for old downloads to drain before the queue
        /// is reset.
        /// </summary>
        private bool _restarting;
        private IDirectory _dirUtility;
        /// <summary>
        /// Valid files already found on disk while NewLanguage is set.
        /// </summary>
        private int _existingLanguageAudio;
        /// <summary>
        /// Once true, later media sets are skipped instead of diffed.
        /// </summary>
        private bool _languageMediaAlreadyCached;
        /// <summary>
        /// Allows only one failure dialog at a time; cleared by Restart.
        /// </summary>
        private bool _showingDownloadError;        
        protected readonly IDownloadMediaView DownloadMediaView;
        protected bool SomeFilesFailed;
        /// <summary>
        /// Zeroed by Restart and reduced in OnFileDownloaded only after a file passes validation.
        /// </summary>
        protected long BytesToDownload;
        /// <summary>
        /// Denominator of the download percentage; counts only files enqueued while the disk-space
        /// check passed.
        /// </summary>
        private int _totalFilesToDownload;

        public bool NewLanguage { get; set; }
        public int TotalFilesToDownload { get { return _totalFilesToDownload; } }
        #endregion

        /// <summary>
        /// The three queue events are subscribed here, so the handlers can run as soon as the queue
        /// is started.
        /// </summary>
        public DownloadMediaAction(IDownloadMediaView downloadMediaView, IMediaLocator mediaLocator, IFile file, MediaPathResolver mediaPathResolver, DownloadQueue downloadQueue, ILogger logger, IDeviceUtilities deviceUtilities, ICacheListProvider cacheListProvider, IDirectory directory, IMediaUnarchiver mediaUnarchiver, DownloadHash downloadHash)
        {
            _mediaLocator = mediaLocator;
            _file = file;
            _mediaPathResolver = mediaPathResolver;
            _downloadQueue = downloadQueue;
            _logger = logger;
            DeviceUtilities = deviceUtilities;
            _cacheListProvider = cacheListProvider;
            _directory = directory;
            _mediaUnarchiver = mediaUnarchiver;
            _downloadHash = downloadHash;
            DownloadMediaView = downloadMediaView;

            _downloadQueue.FileDownloaded += OnFileDownloaded;
            _downloadQueue.DownloadError += OnDownloadError;
            _downloadQueue.DownloadSkipped += OnDownloadSkipped;

            _activityNames = new Queue<string>();
            _filesToDelete = new Queue<ImlEntry>();
            _orphanedImls = new Dictionary<string, string>();
            _imlsToProcess = new HashSet<string>();
        }

        /// <summary>
        /// Archive failures go straight to the per-file fallback without a dialog; any other error
        /// shows one dialog whose retry button runs Restart, then stops the queue.
        /// </summary>
        protected virtual void OnDownloadError(object sender, DownloadErrorEventArgs e)
        {
            if (e != null && e.IsArchive)
            {
                FailedArchiveDownload(e.MediaSetName);
                return;
            }

            if (!_showingDownloadError)
            {
                _showingDownloadError = true;
                var error = string.Empty;
                // Detail text is built only when both the URL and the error are present; otherwise
                // the dialog gets an empty detail string.
                if(e != null && e.Url != null && !string.IsNullOrEmpty(e.Error))
                {
                    error = string.Format("Failed to download: {0}.\nError: {1}", e.Url, e.Error);
                    _logger.Debug(error);
                }
                DownloadMediaView.ShowFailure(Restart, "An error occured while downloading media. Please check your internet connection, then try again.", error);
                _downloadQueue.Stop();
            }
        }

        /// <summary>
        /// Resets counters and work collections, then runs Start again to rebuild them;
        /// _badArchives, _archivesExtracted and queued unarchive jobs are kept, so sets whose
        /// archive failed still get hasValidArchive false.
        /// </summary>
        protected void Restart()
        {
            _showingDownloadError = false;
            DownloadMediaView.DownloadProgress = null;
            BytesToDownload = 0;
            _totalFilesToDownload = 0;
            _archiveTotalCount = 0;

            _downloadQueue.Clear();
            _requiredMedia.Clear();
            _mediaDirectorySearchPaths.Clear();
            _commonMedia.Clear();
            _activityNames.Clear();
            _activityMediaDownloadProgresses.Clear();
            _filesToDelete.Clear();
            _orphanedImls.Clear();
            _downloadHash.Clear();
            // Start replaces _commonMedia with a new set when its task completes; until then the
            // cleared set has Count zero, so the restart branch in CacheMediaAndGetStatus does not
            // run yet.
            _restarting = true;
            Start();
        }          

        /// <summary>
        /// Fills the orphan list and the media-set queue and shows the view; the returned task
        /// finishes when the common media has been stored in _commonMedia.
        /// </summary>
        public virtual Task Start()
        {
            // prepare orphaned IML list
            foreach (var iml in _directory.GetFiles(_mediaPathResolver.GetImlsPath()).ToList())
            {
                // Example: a path ending "set.a.b" becomes "set.a" and then "set", which matches
                // the media-set names used elsewhere.
                _orphanedImls.Add(Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(iml)), iml);
            }

            // remove media used by Spanish/English, so we don't accidently delete anything while we're getting ready to download
            var spanishAndEnglish = _cacheListProvider.GetSpanishAndEnglishMediaSets();
            // The ContainsKey check keeps Remove from being called for names with no IML on disk.
            foreach (var se in spanishAndEnglish)
            {
                if (_orphanedImls.ContainsKey(se))
                {
                    _orphanedImls.Remove(se);
                }
            }

            // prepare media sets list
            var mediaSets = _cacheListProvider.GetMediaSets();
            // CacheMediaAndGetStatus dequeues one name per call, and FailedArchiveDownload can add
            // a name back.
            foreach (var mediaSet in mediaSets)
            {
                _activityNames.Enqueue(mediaSet);
            }
            //Now the first directory we search will always be the main media folder.
            _mediaDirectorySearchPaths.Enqueue(_mediaPathResolver.LocalMediaDirectory);

            // show media downloader
            DownloadMediaView.Show();

            // get common media
            var task = _mediaLocator.GetCommonMediaEntries().ContinueWith(x =>
            {
                // The assignment also returns the set as the continuation's result;
                // AttachedToParent links it to any parent task.
                return _commonMedia = x.Result;
            }, TaskContinuationOptions.AttachedToParent);
            return task;
        }

        private void OnFileDownloaded(object sender, FileDownloadedEventArgs args)
        {
            // Files whose compression type is ZipLzma are archives to unpack; every other type is
            // a single media file stored as is.
            var isArchive = CompressionTypeUtil.GetCompressionType(args.Path) == CompressionType.ZipLzma;

            // For archives the expected size passed in is the byte count received, so only
            // existence and size on disk are checked. Single files must also match the advertised
            // size: expected 5000 but received 4000 fails.
            if (!SingleFileMediaIsValid(isArchive ? args.BytesDownloaded : args.ExpectedSize, args.Path, args.BytesDownloaded))
            {
                // corrupt archive
                if (isArchive)
                {
                    FailedArchiveDownload(args.MediaSetName);
                }
                else // corrupt single media
                {
                    _logger.WarnFormat("Media was corrupt on download: {0}", args.Path);

                    // The bad file and its hash entry are removed before the retry so the new
                    // download starts clean.
                    _file.Delete(args.Path);
                    _downloadHash.Remove(args.Path);

                    RequeueCorruptSingleFileDownload(args, 
                        "Download of file '{0}' failed verification test. Retrying...",
                        "Download of file '{0}' failed verification test after maximum download attempts.");
                }
                return;
            }

            BytesToDownload -= args.BytesDownloaded;

            // Unpacking happens in the background; the set's IML is queued when that job succeeds,
            // not here.
            if (isArchive)
            {
                // spawn one file's specific unarchiver thread
                SpawnUnarchiveThread(args.MediaSetName, args.Path);
            }

            // Archives are counted as completed adds too, so a set's add count reaches its total
            // even when some of its entries arrived inside archives.
            CountAddComplete(args.MediaSetName);
            // Single files queue the IML only once every add for the set is counted; ContainsKey
            // guards against sets whose record FailedArchiveDownload removed.
            if (!isArchive && _activityMediaDownloadProgresses.ContainsKey(args.MediaSetName) && _activityMediaDownloadProgresses[args.MediaSetName].AddsAreFinished)
            {
                QueueImlForProcessing(args.MediaSetName);
            }
        }

        /// <summary>
        /// A skipped download counts as a completed add, exactly like a finished one.
        /// </summary>
        private void OnDownloadSkipped(object sender, DownloadedSkippedEventArgs args)
        { 
            CountAddComplete(args.MediaSetName);
            if (_activityMediaDownloadProgresses[args.MediaSetName].AddsAreFinished)
            {
                QueueImlForProcessing(args.MediaSetName);
            }
        }

        /// <summary>
        /// Records the job and tries to start it under the lock, so the list and the active count
        /// stay consistent with the pool threads.
        /// </summary>
        private void SpawnUnarchiveThread(string mediaSetName, string path)
        {
            var unarchiveThread = new UnarchiveThread{ MediaSetName = mediaSetName, Path = path, IsFailure = false };

            lock (_unarchiveThreads)
            {
                _unarchiveThreads.Add(unarchiveThread);
                StartNextUnarchiveThreads();
            }
        }

        /// <summary>
        /// Callers must hold the _unarchiveThreads lock. Walks the jobs in order, counting started
        /// jobs that have not failed and starting unstarted ones until four are active. Example:
        /// three running and two waiting starts one more, then stops at the next.
        /// </summary>
        private void StartNextUnarchiveThreads()
        {
            var count = _unarchiveThreads.Count;
            int activeCount = 0;
            // fire up a few threads
            for (int i = 0; i < count; i++)
            {
                var thread = _unarchiveThreads[i];
                if (thread.HasStarted)
                {
                    if(!thread.IsFailure)
                    {
                        activeCount++;
                    }
                }
                else
                {
                    if (activeCount < SimultaneousUnarchiveThreads)
                    {
                        // thread is declared inside the loop, so each work item gets its own job.
                        ThreadPool.QueueUserWorkItem(ignored => DoUnarchiveThread(thread));
                        thread.HasStarted = true;
                        activeCount++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. On success the job removes itself, queues its set's IML, counts
        /// the extraction and starts the next job; on failure it stays in the list marked IsFailure
        /// for the poll to handle. The archive file is deleted either way.
        /// </summary>
        private void DoUnarchiveThread(object state)
        {
            var thread = (UnarchiveThread)state;
            _logger.DebugFormat("Unarchiving {0}: {1}", thread.MediaSetName, thread.Path);
            try
            {
                _mediaUnarchiver.UnarchiveMedia(thread.Path);
                _logger.DebugFormat("Done unarchiving {0}: {1}", thread.MediaSetName, thread.Path);
                lock (_unarchiveThreads)
                {
                    _unarchiveThreads.Remove(thread);
                    QueueImlForProcessing(thread.MediaSetName);
                    _archivesExtracted++;
                    StartNextUnarchiveThreads();
                }
            }
            catch(Exception)
            {
                thread.IsFailure = true;
            }
            finally
            {
                _file.Delete(thread.Path);
            }
        }

        /// <summary>
        /// Falls back to per-file downloads for a set: its archive no longer counts towards
        /// extraction, and its progress record is removed so the fresh diff can create a new one,
        /// since QueueNewAndDeprecatedMediaFromDiff returns early when a record exists.
        /// </summary>
        private void FailedArchiveDownload(string mediaSet)
        {
            _archiveTotalCount--;
            _logger.WarnFormat("FailedArchiveDownload {0}. Adding individual entries.", mediaSet);

            if(!_badArchives.Contains(mediaSet))
            {
                _badArchives.Add(mediaSet);
            }

            if (_activityMediaDownloadProgresses.ContainsKey(mediaSet))
            {
                _activityMediaDownloadProgresses.Remove(mediaSet);
            }
            _activityNames.Enqueue(mediaSet);
        }

        /// <summary>
        /// Completion events can name a set with no record (for example after FailedArchiveDownload
        /// removed it); these are only logged.
        /// </summary>
        private void CountAddComplete(string mediaSetName)
        {
            if (_activityMediaDownloadProgresses.ContainsKey(mediaSetName))
            {
                _activityMediaDownloadProgresses[mediaSetName].CurrentAdds++;
            }
            else
            {
                _logger.WarnFormat("Got download progress from an unknown media set: {0}", mediaSetName);
            }
        }

        private void QueueImlForProcessing(string mediaSetName)
        {
            lock (_imlsToProcess)
            {
                _imlsToProcess.Add(mediaSetName);
            }
        }

        /// <summary>
        /// Called repeatedly; each call handles at most one diff, one orphaned IML, twenty
        /// downloads and ten deletes, updates the view, and returns true once all work has drained,
        /// at which point it also hides the view.
        /// </summary>
        public virtual bool CacheMediaAndGetStatus(HashSet<Language> cachableLanguages, HashSet<Language> newLanguages)
        {
			// wait until our common media is populated
            if (_restarting && _commonMedia != null && _commonMedia.Count > 0)
            {
                // During a restart the old downloads must finish before the queue is reset, so the
                // method returns false until they do.
                if (_downloadQueue.HasActiveDownloads)
                {
                    return false;
                }

                _downloadQueue.Reset();
                _restarting = false;
            }

            if (_downloadQueue.IsRunning && !DownloadMediaView.IsShowingError)
            {
                _downloadQueue.RefreshQueueAndCheckForCompletion();
				DownloadMediaView.LastQueued = _downloadQueue.LastQueued;
            }

            // figure out required media
            if (_activityNames.Count > 0 && _commonMedia != null)
            {
                // One media set is diffed per call; while _commonMedia is null the names stay
                // queued.
                var activityName = _activityNames.Dequeue();
                var hasValidArchive = !_badArchives.Contains(activityName);

				// A skipped set is not queued again, so it never gets a progress record or an IML
				// copy from this loop.
				if (_languageMediaAlreadyCached)
				{
					_logger.Debug("Skipping " + activityName + " due to the language media already being cached by another user");
				}
				else
				{
                // Incremented before the diff starts so the completion check cannot see zero while
                // a continuation is still due.
                Interlocked.Increment(ref _pendingDiffs);
                _mediaLocator.GetDiffForMediaSet(activityName, cachableLanguages, newLanguages, hasValidArchive)
                .ContinueWith(x =>
                {
                    try
                    {
                    if (x.IsFaulted)
                    {
                        _logger.WarnFormat("Unable to get the media diff for {0}: {1}", activityName, x.Exception.Message);
                        return;
                    }
                    var diff = x.Result;

					if (diff == null)
					{
						return;
					}
					// Measured before local archives are removed. Example: a diff whose only adds
					// are archives already on disk ends with empty lists but is not unchanged, so
					// it is not queued and its IML comes from the unarchive job. A diff that was
					// empty from the start is still queued so its IML gets processed.
					var unchanged = !diff.Adds.Any() && !diff.Deletes.Any();
					var languageMedia = diff.Adds.Where(t => t.CompressionType == CompressionType.ZipLzma).ToList();
                    // An archive already present with a nonzero size is unpacked directly instead
                    // of downloaded; languageMedia is a separate list, so removing from diff.Adds
                    // inside the loop is allowed.
                    foreach (var media in languageMedia)
                    {
                        var filepath = _mediaPathResolver.GetLocalPath(media.MD5 + CompressionType.ZipLzma.FileExtension());
                        if (media.CompressionType == CompressionType.ZipLzma && _file.Exists(filepath) && _file.GetSize(filepath) > 0)
                        {
                            _archiveTotalCount++;
                            SpawnUnarchiveThread(media.MediaSetName, filepath);
                            diff.Adds.Remove(media);
                        }
                    }
                    if (diff.Adds.Any() || diff.Deletes.Any() || unchanged)
                    {
                        QueueNewAndDeprecatedMediaFromDiff(activityName, diff);
                    }
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _pendingDiffs);
                    }
                }, TaskContinuationOptions.AttachedToParent);
				}
            }
            // delete media associated with deleted activities
            if (_orphanedImls.Count > 0 && (_commonMedia != null))
            {
                // One orphaned set per call; entries still in common media or required by another
                // set are kept, everything else in its IML is deleted, then the IML itself.
                var orphanedImfKeyPair = _orphanedImls.First();
                var mediaSetName = orphanedImfKeyPair.Key;
                var imlPath = orphanedImfKeyPair.Value;
                // The IML is read fully into memory before its entries are parsed.
                using (var iml = new MemoryStream(_file.ReadAllBytes(imlPath)))
                {
                    foreach (var entry in _mediaLocator.GetEntriesFromIMLFile(iml, cachableLanguages, mediaSetName).ToList())
                    {
                        if (!_commonMedia.Contains(entry) && !_requiredMedia.ContainsKey(entry))
                        {
                            _logger.DebugFormat("Deleting orphaned media: {0}", entry.MD5 + "." + entry.CompressionType);
                            _file.Delete(_mediaPathResolver.GetLocalPath(GetFilenameWithExtension(entry)));
                        }
                    }
                }

                DownloadMediaView.HelpText = "There are a few Brightpath Academy media files that you no longer need. We're doing a brief cleanup for you now.";

                _logger.DebugFormat("Deleting orphaned IML: {0}", imlPath);
                _file.Delete(imlPath);
                _orphanedImls.Remove(mediaSetName);
            }

            // queue media for download
            var mediaToDownload = _requiredMedia.Where(x => x.Value == false).Select(k => k.Key).ToList();
            if (mediaToDownload.Count > 0)
            {
                DownloadMediaView.HelpText = "Brightpath Academy is getting ready to download new media files.";
                // queue only enough downloads for a reasonable about of work
                for(int i = 0, count = Math.Min(ExistingLanguageThreshold, mediaToDownload.Count); i < count; i++)
                {
                    var media = mediaToDownload[i];
                    _requiredMedia[media] = true;

                    var filename = GetFilenameWithExtension(media);
                    // A running total of queued bytes not yet saved, compared against free space.
                    BytesToDownload += media.FileSize;
                    
                    if(media.CompressionType == CompressionType.ZipLzma)
                    {
                        _archiveTotalCount++;
                    }
                    // The file may not be enqueued if PreExistingLanguageMedia finds language
                    // media already present.
                    QueueFileForDownload(filename, _mediaPathResolver.GetLocalPath(filename), media.MediaSetName, media.FileSize);
                }
            }

            // queue media for deletion
            var totalDeletes = _filesToDelete.Count;
            if (totalDeletes > 0)
            {
                DownloadMediaView.HelpText = "There are a few Brightpath Academy media files that you no longer need. We're doing a brief cleanup for you now.";
                // queue only enough deletes for a reasonable about of work
                for(int i = 0, count = Math.Min(10, totalDeletes); i < count; i++)
                {
                    var entry = _filesToDelete.Dequeue();
                    var filename = GetFilenameWithExtension(entry);
                    // Files sit in a subfolder named after the first two characters of the file
                    // name: a name starting "3f" goes to LocalMediaDirectory/3f.
                    var path = Path.Combine(Path.Combine(_mediaPathResolver.LocalMediaDirectory, filename.Substring(0, 2)), filename);
                    if (!_file.Delete(path))
                        _logger.InfoFormat("Tried to delete {0} from cache but it does not exist.", filename);
                    else
                        _logger.DebugFormat("Deleting obsolete file: {0}", filename);

                    CountDeleteComplete(entry.MediaSetName);
                    // Only sets with no adds left to wait for queue their IML here; sets with adds
                    // get it from the download or unarchive handlers.
                    if (_activityMediaDownloadProgresses[entry.MediaSetName].DeletesAreFinished && _activityMediaDownloadProgresses[entry.MediaSetName].TotalAdds <= 0)
                    {
                        QueueImlForProcessing(entry.MediaSetName);
                    }
                }
            }

            if (!DownloadMediaView.IsShowingError)
            {
                // unpack any files downloaded ...
                bool unarchiveThreadsActive;
                int totalArchivesExtracted;
                lock(_unarchiveThreads)
                {
                    // ToList takes a snapshot, so failed jobs can be removed from the live list
                    // inside the loop; each removal frees a slot for the next pending job.
                    _unarchiveThreads.Where(x => x.IsFailure).ToList().ForEach(x => 
                    {
                        // failed at unarchiving, if an error occured, attempt to download it again
                        FailedArchiveDownload(x.MediaSetName);
                        _unarchiveThreads.Remove(x);
                        StartNextUnarchiveThreads();
                    });
                    // check if it has completed
                    unarchiveThreadsActive = _unarchiveThreads.Count > 0;
                    totalArchivesExtracted = _archivesExtracted;
                }
                // Extraction progress appears only after every required file has been queued, so
                // the total is no longer growing.
                if (_archiveTotalCount > 0 && !_requiredMedia.ContainsValue(false))
                {
                    // Example: 3 of 8 archives extracted gives Floor(37.5) = 37.
                    var percentage = (int)Math.Floor(100.0 * totalArchivesExtracted / _archiveTotalCount);
                    DownloadMediaView.ExtractionProgress = Mathf.Clamp(percentage, 0, 100);
                }
                else
                {
                    DownloadMediaView.ExtractionProgress = null;
                }

                // process any imls for completed activities
                bool hasImlsToProcess = HasImlsToProcess();
                if (hasImlsToProcess)
                {
                    List<string> imlsToProcess;
                    // The names are copied and the set cleared under the lock; names added by pool
                    // threads while the copies run are handled on a later call.
                    lock (_imlsToProcess)
                    {
                        imlsToProcess = _imlsToProcess.ToList();
                        _imlsToProcess.Clear();
                    }
                    foreach (var iml in imlsToProcess)
                    {
                        _mediaLocator.CopyBundledIMLToProcessedDirectory(iml).ContinueWith(x =>
                        {
                            if (!x.Result)
                            {
                                _logger.WarnFormat("Unable to copy bundled IML to processed directory after downloading all media: {0}", iml);
                            }
                            else _logger.DebugFormat("Copied the bundled IML to processed directory: {0}", iml);
                        }, TaskContinuationOptions.AttachedToParent);
                    }
                }

                // update download progress
                if (_downloadQueue.IsRunning || unarchiveThreadsActive)
                {
                    // Example: 40 files queued with 10 still in the queue gives Floor(100 * 30 /
                    // 40) = 75.
                    var percentage = (int)Math.Floor(100.0 * (_totalFilesToDownload - _downloadQueue.Count) / _totalFilesToDownload);
                    DownloadMediaView.DownloadProgress = Mathf.Clamp(percentage, 0, 100);
                    DownloadMediaView.Update();
                }

                // check if IML has been transfered, meaning the loop is done!
                var retVal = (!_downloadQueue.IsRunning || _downloadQueue.Count == 0) && !unarchiveThreadsActive && !hasImlsToProcess && !_activityNames.Any() && !_orphanedImls.Any() && _filesToDelete.Count == 0 && !_requiredMedia.ContainsValue(false) && Interlocked.CompareExchange(ref _pendingDiffs, 0, 0) == 0;
                if (retVal)
                {
                    // Clears the hash store kept for this pass and closes the view.
                    _downloadHash.Clear();
                    DownloadMediaView.Hide();
                }
                return retVal;
            }
            else
            {
                // While the error dialog shows, only the download bar is cleared and false is
                // returned.
                DownloadMediaView.DownloadProgress = null;
                DownloadMediaView.Update();
            }
            return false;
        }

        public void ClearCachedMedia()
        {
            DeleteFiles(_mediaPathResolver.LocalMediaDirectory);
        }
        public void ClearCachedIMLs()
        {
            DeleteFiles(_mediaPathResolver.GetImlsPath());
        }
        
        /// <summary>
        /// Uses its own DirectoryWrapper, created on first use, not the injected _directory; the
        /// directory is deleted recursively only if it exists.
        /// </summary>
        private void DeleteFiles(string dir)
        {
            if (_dirUtility == null)
            {
                _dirUtility = new DirectoryWrapper();
            }
            if (_dirUtility.Exists(dir))
            {
                _dirUtility.Delete(dir, true);
            }
        }

        private bool HasImlsToProcess()
        {
            lock (_imlsToProcess)
            {
                return _imlsToProcess.Any();
            }
        }

        private void CountDeleteComplete(string mediaSetName)
        {
            if (_activityMediaDownloadProgresses.ContainsKey(mediaSetName))
            {
                _activityMediaDownloadProgresses[mediaSetName].CurrentDeletes++;
            }
            else
            {
                _logger.WarnFormat("Tried to delete from an unknown media set: {0}", mediaSetName);
            }
        }

        /// <summary>
        /// Creates the set's progress record once; a second diff for a set that already has one is
        /// ignored. Adds already required by another set are subtracted from TotalAdds, and
        /// common-media deletes from TotalDeletes. Example: 5 adds with 2 already required gives
        /// TotalAdds 3.
        /// </summary>
        private void QueueNewAndDeprecatedMediaFromDiff(string activityName, IMLEntryDiff diff)
        {
            if(!_activityMediaDownloadProgresses.ContainsKey(activityName))
            {
                _activityMediaDownloadProgresses.Add(activityName, new ActivityMediaDownloadProgress
                {
                    TotalAdds = diff.Adds.Count,
                    TotalDeletes = diff.Deletes.Count
                });
            }
			else
			{
				return;
			}

            var hasAdds = false;
            foreach (var add in diff.Adds)
            {
                if (!_requiredMedia.ContainsKey(add))
                {
                    hasAdds = true;
                    _requiredMedia.Add(add, false);
                }
                else
                {
                    _activityMediaDownloadProgresses[activityName].TotalAdds--;
                }
            }

            var hasDeletes = false;
            foreach (var delete in diff.Deletes)
            {
                if (!_commonMedia.Contains(delete))
                {
                    _filesToDelete.Enqueue(delete);
                    hasDeletes = true;
                }
                else
                {
                    _activityMediaDownloadProgresses[activityName].TotalDeletes--;
                }
            }

            // With nothing to download or delete, no event will ever queue this set's IML, so it
            // is queued here.
            if (!hasDeletes && !hasAdds)
            {
                // no adds or deletes for this media set so process iml now
                QueueImlForProcessing(activityName);
            }
        }

        /// <summary>
        /// Builds file names as the MD5, a dot, then the compression type's ToString text; this
        /// name is both the URL passed to the queue and the local file name.
        /// </summary>
        private string GetFilenameWithExtension(ImlEntry entry)
        {
            return entry.MD5 + "." + entry.CompressionType;
        }

        protected bool SufficientDiskSpace()
        {
            var diskSpace = (long)DeviceUtilities.GetTotalFreeSpace();
            if(diskSpace == -1)
            {
                // OS doesnt support getting this information so assume that there are no issues
                return true;
            }

            _logger.DebugFormat("Bytes Available: {0}, Bytes Needed: {1}", diskSpace, BytesToDownload);
            if(diskSpace < BytesToDownload)
            {
                // Example: a shortfall of 300,000 bytes is about 0.29 MB, which rounds to 0, so
                // the dialog asks for 1 MB.
                const float BytesInMB = 1024 * 1024;
                var megabytes = Math.Round((BytesToDownload - diskSpace) / BytesInMB);
                DownloadMediaView.ShowFailure(Restart, 
                                              "You do not have enough available space on your device. Please free up " + 
                                              (megabytes < 1 ? 1 : megabytes) + 
                                              " MB.", string.Empty);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The file is enqueued before free space is checked. If space is short the queue is
        /// stopped and the file is not counted in _totalFilesToDownload. The last argument takes
        /// the place that RequeueFileForDownload fills with the remaining-attempt count.
        /// </summary>
        private void QueueFileForDownload(string url, string path, string mediaSetName, int size)
        {
            if (PreExistingLanguageMedia(size, path)) return;

            _downloadQueue.EnqueueEnd(url, path, mediaSetName, size, 2);
            if (SufficientDiskSpace())
            {
                if (!_downloadQueue.IsRunning)
                {
                    _downloadQueue.Start();
                }
            }
            else
            {
                _downloadQueue.Stop();
                return;
            }

            _totalFilesToDownload++;
        }

		/// <summary>
		/// Only active with NewLanguage. Each valid file already on disk adds one; once the count
		/// exceeds 20, this and later calls return true and the flag stops further diffs. Example:
		/// after 21 valid files, the 22nd call returns true. A single missing or mismatched file
		/// subtracts 100000, which keeps the count far below the threshold. Files are still
		/// enqueued whenever false is returned.
		/// </summary>
		private bool PreExistingLanguageMedia(int expectedSize, string path)
		{
			if (!NewLanguage)
			{
				return false;
			}

			_languageMediaAlreadyCached = _existingLanguageAudio > ExistingLanguageThreshold;
			if (_languageMediaAlreadyCached)
			{
				return true;
			}

			// Passing expectedSize twice makes the check just existence plus size on disk.
			if (SingleFileMediaIsValid(expectedSize, path, expectedSize))
			{
				_existingLanguageAudio++;
			}
			else
			{
				_existingLanguageAudio -= 100000;
			}

			return false;
		}

        /// <summary>
        /// Retries go to the front of the queue so they are not stuck behind remaining downloads.
        /// </summary>
        private void RequeueFileForDownload(string url, string path, string mediaSetName, int size, int remaminingDownloads = 3)
        {
            _downloadQueue.EnqueueFront(url, path, mediaSetName, size, remaminingDownloads);
        }

        /// <summary>
        /// Requeues with one less attempt while any remain; at zero marks SomeFilesFailed and
        /// reports through OnDownloadError, which shows the failure dialog and stops the queue.
        /// </summary>
        private void RequeueCorruptSingleFileDownload(FileDownloadedEventArgs args, 
            string retryMessage = "Download of file '{0}' failed verification test. Retrying...",
            string failureMessage = "Download of file '{0}' failed verification test after maximum download attempts.")
        {
            var fileName = Path.GetFileName(args.Path);
            if (args.RemainingAttempts > 0)
            {
                _logger.WarnFormat(retryMessage, fileName);
                RequeueFileForDownload(args.Url, args.Path, args.MediaSetName, args.ExpectedSize, remaminingDownloads: args.RemainingAttempts - 1);

                return;
            }
            
            SomeFilesFailed = true;
            _logger.ErrorFormat(failureMessage, fileName);
            OnDownloadError(null, new DownloadErrorEventArgs(url: args.Url, mediaSetName: args.MediaSetName));
        }

        /// <summary>
        /// All three must hold: the file exists, its size on disk equals the expected size, and the
        /// expected size equals the bytes received.
        /// </summary>
        private bool SingleFileMediaIsValid(int expectedSize, string path, int bytesDownloaded)
        {
            return _file.Exists(path) && expectedSize == _file.GetSize(path) && expectedSize == bytesDownloaded;
        }

        /// <summary>
        /// Per-set counters; the totals can drop to zero after shared entries are removed, in which
        /// case the set's IML is queued without waiting for any event.
        /// </summary>
        private class ActivityMediaDownloadProgress
        {
            public int TotalAdds {get;set;}
            public int CurrentAdds {get;set;}
            public bool AddsAreFinished { get { return TotalAdds == CurrentAdds; } }
            public int TotalDeletes {get;set;}
            public int CurrentDeletes {get;set;}
            public bool DeletesAreFinished { get { return TotalDeletes == CurrentDeletes; } }
        }

        /// <summary>
        /// Unarchive job record; the work itself runs on a pool thread, and HasStarted is changed
        /// only under the _unarchiveThreads lock.
        /// </summary>
        private class UnarchiveThread
        {
            public string MediaSetName {get;set;}
            public string Path { get; set; }
            public bool HasStarted { get; set; }
            public bool IsFailure { get; set; }
        }
    }
}
