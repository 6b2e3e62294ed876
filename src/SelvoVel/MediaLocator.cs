/*
 * Works out which media entries an activity needs by comparing IML entry lists. GetDiffForMediaSet
 * checks for a processed IML file. Without one, it reports either a single archive entry (plus
 * language-only entries for extra languages) or every entry in the bundled IML. With one, it
 * compares processed and bundled entries, and gives null when their MD5s match and no new
 * languages were passed. Results are delivered through chained task continuations that complete a
 * TaskCompletionSource. CopyBundledIMLToProcessedDirectory writes the bundled bytes to the
 * processed path, so later calls take the comparison branch.
 */
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using Lanvania.Framework;
using ValneRex.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelvoVel
{
    public class MediaLocator : IMediaLocator
    {
        private readonly IMLFileReader _imlFileReader;
        private readonly ILogger _logger;
        private readonly IMd5Utility _md5Utility;
        private readonly IMLLocator _imlLocator;
        private readonly IFile _file;
        private readonly IMLFileFactory _imlFileFactory;
        private readonly IDirectory _directory;

        public MediaLocator(IMLFileReader imlFileReader, ILogger logger,
            IMd5Utility md5Utility, IMLLocator imlLocator, IFile file, IMLFileFactory imlFileFactory, IDirectory directory)
        {

            _imlFileReader = imlFileReader;
            _logger = logger;
            _md5Utility = md5Utility;
            _imlLocator = imlLocator;
            _file = file;
            _imlFileFactory = imlFileFactory;
            _directory = directory;
        }

        /// <summary>
        /// Returns the difference between the current processed activity IML and the newly bundled IML's
        /// </summary>
        /// <param name="cachableLanguages">Any language pack that is already downloaded to the client</param>
        /// <param name="newLanguages">Any language pack that is added with this change</param>
        public Task<IMLEntryDiff> GetDiffForMediaSet(string activityName, HashSet<Language> cachableLanguages, HashSet<Language> newLanguages, bool allowArchive = true)
        {
            // The returned task completes only when a continuation sets its result or its fault.
            var tcs = new TaskCompletionSource<IMLEntryDiff>();


            // New languages are merged into the caller's cachableLanguages set in place, so the
            // caller sees the added languages afterwards.
            if (newLanguages != null)
            {
                //maintain an up to date continuously set of languages that exist on the client
                foreach (var lang in newLanguages)
                {
                    cachableLanguages.Add(lang);
                }
            }

            var processedFile = _imlLocator.GetProcessedImlPath(activityName);

            try
            {
                if (!_file.Exists(processedFile))
                {
                    // The activity does not exist on the client
                    GetActivityArchive(activityName)
                        .ContinueWith(archiveTask =>
                        {
                            // archiveTask.Result is null only when the MD5 of the bundled bytes is
                            // null. When allowArchive is false, the full entry list is reported
                            // instead.
                            if (allowArchive && archiveTask.Result != null)
                            {
                                //this is a new archive

                                var diff = new IMLEntryDiff
                                {
                                    Adds = new List<ImlEntry> { archiveTask.Result }
                                };

                                // Every language other than AmericanEnglish and ArSa counts as
                                // additional. For example, {AmericanEnglish, X} gives {X}.
                                var additionalLanguages = cachableLanguages.Except(new[] { Language.AmericanEnglish, Language.ArSa }).ToHashSet();

                                if (additionalLanguages.Any())
                                {
                                    _imlFileFactory.CreateBytes(activityName, true)
                                        .ContinueWith(x =>
                                        {
                                            using (var bundledMs = new MemoryStream(x.Result))
                                            {
                                                // The final true limits these entries to language
                                                // media, so they sit alongside the archive entry
                                                // without repeating its general content.
                                                diff.Adds.AddRange(GetEntriesFromIMLFile(bundledMs, additionalLanguages, activityName, true));
                                            }
                                            tcs.SetResult(diff);
                                        }, TaskContinuationOptions.NotOnFaulted);
                                }
                                else
                                {
                                    tcs.SetResult(diff);
                                }
                            }
                            else
                            {
                                _imlFileFactory.CreateBytes(activityName, true)
                                    .ContinueWith(x =>
                                    {
                                        // Define the entire IML as the difference (because the activity was not found on the client)
                                        IMLEntryDiff diff;
                                        using (var bundledMs = new MemoryStream(x.Result))
                                        {
                                            diff = new IMLEntryDiff
                                            {
                                                Adds = new List<ImlEntry>(GetEntriesFromIMLFile(bundledMs, cachableLanguages, activityName))
                                            };
                                        }
                                        tcs.SetResult(diff);
                                    }, TaskContinuationOptions.NotOnFaulted);
                            }
                        }, TaskContinuationOptions.NotOnFaulted);
                }
                else
                {
                    // The activity already exists on the client and we only need the IML diff
                    _imlFileFactory.CreateBytes(activityName, true)
                        .ContinueWith(x =>
                        {
                            // When the MD5s match and newLanguages is null, the result is null:
                            // nothing to add or delete. A processed file that cannot be read
                            // faults the returned task.
                            byte[] processedBytes;
                            try
                            {
                                processedBytes = _file.ReadAllBytes(processedFile);
                            }
                            catch (Exception e)
                            {
                                tcs.SetException(e);
                                return;
                            }

                            // Check that the processed IML does not have the same MD5 as the bundled IML
                            if (_md5Utility.Bytes(processedBytes) != _md5Utility.Bytes(x.Result) || newLanguages != null)
                            {
                                // Get IML diff
                                IMLEntryDiff imlDiff;

                                // A non-null newLanguages forces a comparison even when the MD5s
                                // match, so entries for newly added languages can be reported
                                // again.
                                using (var bundledMs = new MemoryStream(x.Result))
                                using (var processedMs = new MemoryStream(processedBytes))
                                {
                                    imlDiff = GetImlDiff(processedMs, bundledMs, activityName, cachableLanguages, newLanguages);
                                }
                                tcs.SetResult(imlDiff);
                            }
                            else
                            {
                                tcs.SetResult(null);
                            }
                        }, TaskContinuationOptions.NotOnFaulted);
                }
            }
            catch
            {
            }
            // The task is returned at once; its result is set later by one of the continuations.
            return tcs.Task;
        }

        private Task<ImlEntry> GetActivityArchive(string activityName)
        {
            return _imlFileFactory.CreateBytes(activityName, true)
                .ContinueWith(x =>
                {
                    // The MD5 of the whole bundled IML becomes the archive entry's MD5. The entry
                    // has no language, no data set and a FileSize of -1.
                    var md5 = _md5Utility.Bytes(x.Result);

                    if (md5 == null)
                    {
                        return null;
                    }
                    return new ImlEntry
                    {
                        MediaSetName = activityName,
                        DataSet = null,
                        CompressionType = CompressionType.Archive,
                        MediaName = activityName,
                        Priority = 0,
                        MD5 = md5,
                        Language = null,
                        FileSize = -1
                    };
                }, TaskContinuationOptions.NotOnFaulted);
        }

        public virtual Task<HashSet<ImlEntry>> GetCommonMediaEntries()
        {
            // Duplicate entries collapse according to ImlEntry's equality.
            return _imlFileFactory.CreateCommon().ContinueWith(x => new HashSet<ImlEntry>(x.Result), TaskContinuationOptions.NotOnFaulted);
        }

        public IMLEntryDiff GetImlDiff(Stream processedStream, Stream bundledStream, string mediaSetName, HashSet<Language> cachableLanguages, HashSet<Language> newLanguages)
        {
            // Both sides are parsed with the same language set, so the comparison relies entirely
            // on ImlEntry equality.
            var processedEntries = new HashSet<ImlEntry>(GetEntriesFromIMLFile(processedStream, cachableLanguages, mediaSetName));
            var bundledEntries = new HashSet<ImlEntry>(GetEntriesFromIMLFile(bundledStream, cachableLanguages, mediaSetName));

            // Deletes are processed entries absent from the bundled set. Adds are bundled entries
            // absent from the processed set, plus matching entries whose language is in
            // newLanguages.
            var imlDiff = new IMLEntryDiff
            {
                Adds = bundledEntries.Where(bundledEntry =>
                {
                    if (processedEntries.Contains(bundledEntry))
                    {
                        // Example: an entry on both sides with Language X is added again only when
                        // X is in newLanguages. The same entry with no language, or a language
                        // that is not new, is skipped.
                        return (newLanguages != null && bundledEntry.Language.HasValue && newLanguages.Contains(bundledEntry.Language.Value));
                    }

                    return true;
                }).ToList(),
                Deletes = processedEntries.Where(processedEntry => !bundledEntries.Contains(processedEntry)).ToList(),
                ProcessedIMLExists = true
            };

            return imlDiff;
        }

        public virtual List<ImlEntry> GetEntriesFromIMLFile(Stream stream, HashSet<Language> languages, string mediaSetName, bool onlyReturnLanguageMedia = false)
        {
            try
            {
                _logger.Debug("Loading IML: " + mediaSetName);
                // The stream is rewound, so one that has already been read can be passed in again.
                stream.Position = 0;
                var entryList = _imlFileReader.ReadIMLFile(stream,
                    languages, false, mediaSetName, onlyReturnLanguageMedia);
                // Stub-file entries are dropped. Any read error is logged and gives an empty list,
                // so in GetImlDiff a processed file that fails to parse makes every bundled entry
                // an add.
                return entryList.Where(entry => entry.CompressionType != CompressionType.StubFile).ToList();
            }
            catch (Exception e)
            {
                _logger.Exception(e);
                return new List<ImlEntry>();
            }
        }

        public Task<bool> CopyBundledIMLToProcessedDirectory(string activityName)
        {
            return _imlFileFactory.CreateBytes(activityName, true)
                .ContinueWith(x =>
                {
                    // Get info
                    try
                    {
                        // Creates the folder if needed, removes any old file, then writes the
                        // bundled bytes. Only an IOException is caught and turned into false; any
                        // other exception faults the task.
                        var imlFilename = _imlLocator.GetProcessedImlPath(activityName);
                        var folder = Path.GetDirectoryName(imlFilename);

                        // Make sure folder exists
                        if (!_directory.Exists(folder))
                        {
                            _directory.Create(folder);
                        }

                        // Delete the old file
                        if (_file.Exists(imlFilename))
                        {
                            _file.Delete(imlFilename);
                        }

                        // Copy the file to the processed directory
                        _file.WriteAllBytes(imlFilename, x.Result);
                    }
                    catch (IOException e)
                    {
                        _logger.Exception(e);
                        return false;
                    }

                    return true;

                }, TaskContinuationOptions.NotOnFaulted);
        }
    }
}
