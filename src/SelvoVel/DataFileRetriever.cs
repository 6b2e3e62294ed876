using System;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel
{
    /// <summary>
    /// Fetches the previewer's activity and dataset files, which lie under "previewer/" on the best
    /// media server, the same place the preview IML files come from.
    /// </summary>
    public class DataFileRetriever : IDataFileRetriever
    {
        private const string PreviewerFolder = "previewer/";

        private readonly IMediaServerChooser _mediaServerChooser;
        private readonly IWebClientFactory _webClientFactory;

        public DataFileRetriever(IMediaServerChooser mediaServerChooser, IWebClientFactory webClientFactory)
        {
            _mediaServerChooser = mediaServerChooser;
            _webClientFactory = webClientFactory;
        }

        /// <summary>
        /// Completes with the file's text, or faults when the file cannot be fetched.
        /// </summary>
        public Task<string> RetrievePreviewData(string filenameWithExtension)
        {
            var tcs = new TaskCompletionSource<string>();
            var path = PreviewerFolder + filenameWithExtension;

            _mediaServerChooser.GetBestMediaServer(path, mediaServer =>
            {
                if (mediaServer == null)
                {
                    tcs.SetException(new InvalidOperationException("No media server to retrieve " + path + " from."));
                    return;
                }

                var webClient = _webClientFactory.Create(new Uri(mediaServer, path).ToString(), CallFlags.CacheBuster);
                webClient.CompletionTask.ContinueWith(task =>
                {
                    if (string.IsNullOrEmpty(webClient.Error))
                    {
                        tcs.SetResult(webClient.Text);
                    }
                    else
                    {
                        tcs.SetException(new InvalidOperationException("Retrieving " + path + " failed: " + webClient.Error));
                    }
                    webClient.Dispose();
                }, TaskContinuationOptions.ExecuteSynchronously);
            });

            return tcs.Task;
        }
    }
}
