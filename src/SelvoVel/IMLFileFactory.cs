/*
 * Builds IML files for activities by finding each activity's entry in the IML file list and
 * fetching its bytes from the first source that has them: an embedded resource, the local cache,
 * or a media server. CreateBytes drives the lookup, and CreateImlFile and CreateCommon wrap its
 * bytes in an IMLFile or read them as common entries. The preview path skips the list and goes
 * straight to download. Failures are reported through the problem notifier as program-stopping
 * problems rather than by faulting the returned tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Helpers;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using Lanvania.Framework;

namespace SelvoVel
{
    public class IMLFileFactory
    {
        private readonly ILogger _logger;
        private readonly IStub _stub;
        private readonly IWebClientFactory _webClientFactory;
        private readonly IImlFileList _imlFileList;
        private readonly IMediaServerChooser _mediaServerChooser;
        private readonly CommonFileReader _commonFileReader;
        private readonly ICacheContainer _cacheContainer;
        private readonly IFile _file;
        private readonly IProblemNotifier _problemNotifier;
        private readonly IResourceLoader _resourceLoader;
        private readonly IActivityNameMap _activityNameMap;
        private readonly IPreferences _preferences;

        public IMLFileFactory(
            ILogger logger,
            IStub stub,
            IWebClientFactory webClientFactory,
            IImlFileList imlFileList,
            IMediaServerChooser mediaServerChooser,
            CommonFileReader commonFileReader,
            ICacheContainer cacheContainer,
            IFile file,
            IProblemNotifier problemNotifier,
            IResourceLoader resourceLoader,
            IActivityNameMap activityNameMap,
            IPreferences preferences)
        {
            _logger = logger;
            _stub = stub;
            _webClientFactory = webClientFactory;
            _imlFileList = imlFileList;
            _mediaServerChooser = mediaServerChooser;
            _commonFileReader = commonFileReader;
            _cacheContainer = cacheContainer;
            _file = file;
            _problemNotifier = problemNotifier;
            _resourceLoader = resourceLoader;
            _activityNameMap = activityNameMap;
            _preferences = preferences;
        }

        public Task<IMLFile> CreateImlFile(string activityName, bool lookupActivityType = true, string imlFileListFilename = null)
        {
            // The name passed to IMLFile is worked out with the same rules used to find the list
            // entry.
            var tcs = new TaskCompletionSource<IMLFile>();

            CreateBytes(activityName, lookupActivityType, imlFileListFilename).ContinueWith(x =>
                {
                    var fixedActivityName = GetFixedActivityName(activityName, lookupActivityType, _activityNameMap);

                    var imlFile = new IMLFile(x.Result, _logger, new IMLFileReader(IMLFile.AudioCompressionType, IMLFile.VideoCompressionType, IMLFile.AssetBundleCompressionType), _stub, _preferences, fixedActivityName);
                    tcs.SetResult(imlFile);
                },
                TaskContinuationOptions.OnlyOnRanToCompletion);

            return tcs.Task;
        }

        public Task<IMLFile> CreatePreviewImlFileFromUrl(string imlName, string mediaSetName)
        {
            var imlFileTcs = new TaskCompletionSource<IMLFile>();
            var tcs = new TaskCompletionSource<byte[]>();
            // Builds an entry by hand: ActivityName is the media-set name and Md5 holds a
            // "previewer" relative path, which AttemptDownload resolves against the chosen media
            // server. No embedded resource or cache lookup is made.
            var pathObject = new IMLPath()
            {
                ActivityName = mediaSetName,
                Md5 = "previewer" + "\\" + imlName
            };
            AttemptDownload(mediaSetName, tcs, pathObject);
            tcs.Task.ContinueWith(x => imlFileTcs.SetResult( new IMLFile(tcs.Task.Result, _logger, new IMLFileReader(IMLFile.AudioCompressionType, IMLFile.VideoCompressionType, IMLFile.AssetBundleCompressionType), _stub, _preferences, mediaSetName)), TaskContinuationOptions.OnlyOnRanToCompletion);
            return imlFileTcs.Task;
        }

        public Task<IEnumerable<ImlEntry>> CreateCommon()
        {
            var tcs = new TaskCompletionSource<IEnumerable<ImlEntry>>();

            // CommonMedia goes through the same list lookup with activity-type lookup on, and
            // CommonFileReader parses its bytes from a memory stream.
            CreateBytes("CommonMedia").ContinueWith(x =>
                {
                    tcs.SetResult(_commonFileReader.Read(new System.IO.MemoryStream(x.Result)));
                },
                TaskContinuationOptions.OnlyOnRanToCompletion);

            return tcs.Task;
        }

        /// <summary>
        /// This method is overridable, and both CreateImlFile and CreateCommon go through it, so an
        /// override changes both.
        /// </summary>
        public virtual Task<byte[]> CreateBytes(string activityName, bool lookupActivityType = true, string imlFileListFilename = null)
        {
            var tcs = new TaskCompletionSource<byte[]>();

            // tcs is completed only by StartIMLRetrieval or AttemptDownload; the paths that report
            // a problem leave it unset.
            _imlFileList.GetIMLFileList(imlFileListFilename).ContinueWith(x =>
            {
                if (x.IsFaulted)
                {
                    _logger.Error(x.Exception.Message);
                    _problemNotifier.ProblemHappening("IML:IMLFileList", ProblemType.ProgramStop, new StaticTroubleshootingInfo("Unable to retrieve IML file list.\n" + x.Exception.Message));
                }
                else
                {
                    StartIMLRetrieval(activityName, lookupActivityType, x.Result, tcs);
                }
            },
            TaskContinuationOptions.OnlyOnRanToCompletion);

            return tcs.Task;
        }

        private void StartIMLRetrieval(string activityName, bool lookupActivityType, IEnumerable<IMLPath> imlPaths, TaskCompletionSource<byte[]> tcs)
        {
            var fixedActivityName = GetFixedActivityName(activityName, lookupActivityType, _activityNameMap);

            // Names are compared in lower case on both sides, since GetFixedActivityName always
            // lowercases. More than one matching entry makes SingleOrDefault throw inside the
            // continuation.
            var pathObject = imlPaths.SingleOrDefault(x => x.ActivityName.ToLower() == fixedActivityName);
            if (pathObject == null)
            {
                var errorTxt = "There is no known IML for the activity or the activity isn't included in this product: " + activityName;
                _logger.Error(errorTxt);
                _problemNotifier.ProblemHappening("IML:NoIML", ProblemType.ProgramStop, new StaticTroubleshootingInfo(errorTxt));
                return;
            }

            string path;

            // Sources are tried in order: the embedded resource, then the cache keyed by the Md5
            // value, then a media-server download.
            var textAsset = LoadEmbeddedIml(pathObject);
            if (textAsset != null)
            {
                _logger.DebugFormat("Using embedded media for activity {0} from: {1}", activityName, pathObject.Md5);
                tcs.SetResult(textAsset.Bytes);
            }
            else if (_cacheContainer.TryGetFilePath(pathObject.Md5, out path))
            {
                _logger.DebugFormat("Successfully pulled IML for activity {0} from cache: {1}", activityName, path);
                tcs.SetResult(_file.ReadAllBytes(path));
            }
            else
            {
                // Reached only when neither the embedded resource nor the cache has the entry; tcs
                // is set when a download succeeds.
                AttemptDownload(activityName, tcs, pathObject);
            }
        }

        /// <summary>
        /// Whether the list ships with the program (embedded in its resources), so no media server
        /// is needed to read it.
        /// </summary>
        public bool IsEmbedded(IMLPath pathObject)
        {
            return LoadEmbeddedIml(pathObject) != null;
        }

        private ITextAsset LoadEmbeddedIml(IMLPath pathObject)
        {
            // The Md5 value is a relative path, and backslashes become slashes to form a resource
            // path under MediaLookups.
            var textAsset = _resourceLoader.LoadTextAsset("MediaLookups/" + pathObject.Md5.Replace("\\", "/"));
            // An asset with null bytes, or with one byte or fewer, counts as not embedded.
            return textAsset != null && textAsset.Bytes != null && textAsset.Bytes.Length > 1 ? textAsset : null;
        }

        private void AttemptDownload(string activityName, TaskCompletionSource<byte[]> tcs, IMLPath pathObject)
        {
            // The server is supplied through a callback, and Md5 is resolved against it as a
            // relative URI.
            _mediaServerChooser.GetBestMediaServer(pathObject.Md5, mediaServerUri =>
            {
                var url = new Uri(mediaServerUri, pathObject.Md5).AbsoluteUri;
                var wc = _webClientFactory.Create(url, CallFlags.Retry | CallFlags.WebCache | CallFlags.OnlineCache).CompletionTask;
                wc.ContinueWith(x =>
                {
                    if (x.Result.Error != null)
                    {
                        // Each failed attempt logs a warning with the URL before deciding whether
                        // to retry.
                        _logger.WarnFormat("Failed downloading IML for activity {0} due to error: {1} downloading {2}", activityName, x.Result.Error, url);
                        // A failure from a URL on the fixed content-server host checked here is
                        // final and is reported as a problem. For any other server, the choice is
                        // cleared and the download starts over with a newly chosen server; this
                        // method sets no retry count.
                        if (url.Contains("media.contentserver.example"))
                        {
                            _problemNotifier.ProblemHappening(string.Format("IML:{0}", pathObject.Md5), ProblemType.ProgramStop, new StaticTroubleshootingInfo("Unable to retrieve IML file located at\n  " + url + "\n  Error: " + x.Result.Error));
                        }
                        else
                        {
                            _mediaServerChooser.ClearBestMediaServer();
                            AttemptDownload(activityName, tcs, pathObject);
                        }
                    }
                    else
                    {
                        _logger.DebugFormat("Successfully downloaded IML for activity {0} from: {1}", activityName, url);
                        tcs.SetResult(x.Result.Bytes);
                    }
                },
                    TaskContinuationOptions.OnlyOnRanToCompletion);
            });
        }

        public static string GetFixedActivityName(string activityName, bool lookupActivityType, IActivityNameMap activityNameMap)
        {
            // Replace removes every "test_", not just a leading one, and the name is then cut at
            // the first "__", so "Test_Maze__2" gives "maze".
            var fixedActivityName = activityName.ToLower().Replace("test_", string.Empty);
            var index = fixedActivityName.IndexOf("__");
            if (index != -1)
            {
                fixedActivityName = fixedActivityName.Substring(0, index);
            }

            // When lookupActivityType is true the name above is not used and the map-based name is
            // lowercased instead. An activity missing from the map comes back whole, so
            // "Test_Maze__2" gives "test_maze__2".
            return lookupActivityType ? ActivityFilenameHelpers.GetActivityFilename(activityName, activityNameMap).ToLower() : fixedActivityName;
        }
    }
}
