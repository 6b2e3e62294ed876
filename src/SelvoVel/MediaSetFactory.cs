using System.Collections.Generic;
using System.Linq;
using SelvoVel.Media;
using QuaviTix.Tasks;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;

namespace SelvoVel
{
    /// <summary>
    /// Builds media sets from their media lists (IMLs), which come, as their media do, from the
    /// media server that the program's settings set. A media set the IML file list does not name,
    /// or any set while no media server is set, is empty, so every name looked up in it gives the
    /// stub records. A list that ships with the program (embedded in its resources) needs no
    /// server; its media do not ship here, and load as blank placeholders.
    /// </summary>
    public class MediaSetFactory : IMediaSetFactory
    {
        private readonly IMLFileFactory _imlFileFactory;
        private readonly IImlFileList _imlFileList;
        private readonly IActivityNameMap _activityNameMap;
        private readonly IStub _stub;
        private readonly ILogger _logger;
        private readonly ISessionData _sessionData;

        public MediaSetFactory(IMLFileFactory imlFileFactory, IImlFileList imlFileList, IActivityNameMap activityNameMap, IStub stub, ILogger logger, ISessionData sessionData)
        {
            _sessionData = sessionData;
            _imlFileFactory = imlFileFactory;
            _imlFileList = imlFileList;
            _activityNameMap = activityNameMap;
            _stub = stub;
            _logger = logger;
        }

        /// <summary>
        /// The records of the data set and the media all data sets share.
        /// </summary>
        public Task<IMediaSet> LookupMedia(string activityName, int dataSet, bool lookupActivityType = true)
        {
            return Lookup(activityName, dataSet, lookupActivityType);
        }

        /// <summary>
        /// A media set that is not an activity's, such as "MediaSetGlobal", with all its records.
        /// Only the English product's host (EL1) serves media sets, from the default file list.
        /// </summary>
        public Task<IMediaSet> LookupMedia(string mediaSetName, HostProduct hostProduct = HostProduct.EL1)
        {
            return Lookup(mediaSetName, null, false);
        }

        private Task<IMediaSet> Lookup(string mediaSetName, int? dataSet, bool lookupActivityType)
        {
            var tcs = new TaskCompletionSource<IMediaSet>();
            var fixedName = IMLFileFactory.GetFixedActivityName(mediaSetName, lookupActivityType, _activityNameMap);

            _imlFileList.GetIMLFileList().ContinueWith(list =>
            {
                var imlPath = list.IsFaulted ? null : list.Result.FirstOrDefault(path => path.ActivityName.ToLower() == fixedName);
                if (imlPath == null)
                {
                    _logger.Warning(string.Format("No media list for {0}; its media are stubs", mediaSetName));
                    tcs.SetResult(CreateMediaSet(dataSet, new MediaRecord[0]));
                    return;
                }

                var embedded = _imlFileFactory.IsEmbedded(imlPath);
                if (!embedded && !_sessionData.MediaServerInfo.MediaServers.Any())
                {
                    _logger.Warning(string.Format("No media server is set for the media of {0}; they are stubs", mediaSetName));
                    tcs.SetResult(CreateMediaSet(dataSet, new MediaRecord[0]));
                    return;
                }

                _imlFileFactory.CreateImlFile(mediaSetName, lookupActivityType).ContinueWith(iml =>
                    tcs.SetResult(CreateMediaSet(dataSet, iml.Result.GetMediaRecords(dataSet, !embedded))));
            });

            return tcs.Task;
        }

        public Task<IMediaSet> CreateMediaSetFromPreviewIml(string imlName, string mediaSetName, int dataSet)
        {
            var tcs = new TaskCompletionSource<IMediaSet>();
            _imlFileFactory.CreatePreviewImlFileFromUrl(imlName, mediaSetName).ContinueWith(iml =>
                tcs.SetResult(CreateMediaSet(dataSet, iml.Result.GetMediaRecords(dataSet))));
            return tcs.Task;
        }

        private IMediaSet CreateMediaSet(int? dataSet, IEnumerable<MediaRecord> mediaRecords)
        {
            var mediaSet = new MediaSet(_logger, _stub);
            mediaSet.Dataset = dataSet ?? 0;
            mediaSet.AddMediaRecords(mediaRecords);
            return mediaSet;
        }
    }
}
