/*
 * Produces the list of IML paths, first from JSON files loaded into the dynamic data provider and,
 * when those yield no "IMLS" entry, from a JSON file downloaded from the DAM. Both routes end by
 * reading the same "IMLS" key through GetPaths, so the downloaded text must be loaded into the
 * provider before that key is read. The returned task gets the list, or a WebException when
 * neither route yields one.
 */
using System.Collections.Generic;
using System.Net;
using QuaviTix.Tasks;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;

namespace Assets.Source.Framework.Factories
{
    public class IMLFileList : IImlFileList
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;
        private readonly IWebClientFactory _webClientFactory;
        private readonly IProductFeatureInfo _productFeatureInfo;

        public IMLFileList(IDynamicDataProvider dynamicDataProvider, ILogger logger, IWebClientFactory webClientFactory, IProductFeatureInfo productFeatureInfo)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
            _webClientFactory = webClientFactory;
            _productFeatureInfo = productFeatureInfo;
        }

        public Task<List<IMLPath>> GetIMLFileList(string imlFileListFilename = null)
        {
            var tcs = new TaskCompletionSource<List<IMLPath>>();

            // The base list is always loaded, and a caller-supplied file is loaded after it into
            // the same provider.
            _dynamicDataProvider.LoadJsonFile("IMLFileList/IMLFileList.json");
            if (imlFileListFilename != null)
                _dynamicDataProvider.LoadJsonFile(imlFileListFilename);

            var paths = GetPaths();
            // Null means no "IMLS" list was found locally. On the local branch the task is already
            // completed when it is returned.
            if (paths == null)
            {
                _logger.Debug("Could not retrieve an embedded IMLFileList locally, attempting DAM retrieval");
                GetFromTheDam(tcs);
            }
            else
            {
                tcs.SetResult(paths);
            }
            return tcs.Task;
        }

        private List<IMLPath> GetPaths()
        {
            return _dynamicDataProvider.Get<List<IMLPath>>("IMLS");
        }

        private void GetFromTheDam(TaskCompletionSource<List<IMLPath>> tcs)
        {
            var fileName = "imlfilelist.json";
            var baseUrl = "http://dam.assets.example/imlfilelist/";
            // Product.Espanol switches to a separate base URL, and every other product uses the
            // default one.
            if (_productFeatureInfo.ProductFeature == Product.Espanol)
            {
                baseUrl = "http://espdam.assets.example/imlfilelist-spanish/";
            }
            var wc = _webClientFactory.Create(baseUrl + fileName, CallFlags.WebCache | CallFlags.OnlineCache).CompletionTask;
            // This only runs if the web call's task completes normally; otherwise tcs is never set
            // and the returned task stays pending.
            wc.ContinueWith(x =>
            {
                if (x.Result.Error != null)
                {
                    NoIMLError(tcs, x.Result.Error);
                    return;
                }
                _dynamicDataProvider.LoadJson(x.Result.Text);

                var paths = GetPaths();
                if(paths == null)
                {
                    NoIMLError(tcs, x.Result.Error);
                    return;
                }
                else 
                {
                    _logger.Debug("Retrieved IMLFileList from the DAM");
                    tcs.SetResult(paths);
                }
            },
            TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Logs the reason and faults the caller's task with a WebException that carries it.
        /// </summary>
        private void NoIMLError(TaskCompletionSource<List<IMLPath>> task, string reason)
        {
            _logger.Error("Could not retrieve IMLFileList locally or from the DAM: " + reason);
            task.SetException(new WebException("Could not retrieve IMLFileList locally or from the DAM:\n" + reason));
        }
    }
}
