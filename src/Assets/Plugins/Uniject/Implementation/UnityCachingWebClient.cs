/*
 * Gives callers one IWebClient for a URL, with the result served from the cache whenever it can
 * be. The constructor looks the URL up in the cache container. On a hit it opens a bundle client
 * on the cached file. On a miss it starts a download whose completion runs Downloaded, which
 * stores the bytes and then opens the cached file the same way. UseClient makes whichever inner
 * client is current the target of every forwarding property and routes its events out as this
 * object's. _tcs is completed once, by the last client in that chain.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using Uniject.Impl;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Assets.Plugins.Uniject.Implementation
{
    /// <summary>
    /// Fetches an asset bundle through the cache: a cached bundle is loaded from its file; any other
    /// is downloaded, cached, and then loaded from the cached file (or, when it could not be cached,
    /// read from the download). CompletionTask completes once, with the client the bundle is read
    /// from, or with the failed download.
    /// </summary>
    public class UnityCachingWebClient : IDisposable, IWebClient
    {
        private readonly WebClientFactoryBase _webClientFactory;
        private readonly ICacheContainer _cacheContainer;
        private readonly string _url;
        private readonly TaskCompletionSource<IWebClient> _tcs = new TaskCompletionSource<IWebClient>();
        /// <summary>
        /// The inner client now in use. It is replaced when a finished download gives way to the
        /// cached file, and set to null by Dispose.
        /// </summary>
        private IWebClient _webClient;

        public UnityCachingWebClient(WebClientFactoryBase webClientFactory, ICacheContainer cacheContainer, string url, CallFlags callFlags)
        {
            _webClientFactory = webClientFactory;
            _cacheContainer = cacheContainer;
            _url = url;

            string cachedPath;
            if (_cacheContainer.TryGetFilePath(url, out cachedPath))
            {
                LoadFromCache(cachedPath);
            }
            else
            {
                UseClient(_webClientFactory.Create(url, null, null, callFlags));
                // ExecuteSynchronously asks that Downloaded run on the thread that completes the
                // download, so caching and the switch to the file client happen in that same step.
                _webClient.CompletionTask.ContinueWith(Downloaded, TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        public event EventHandler<WebClientArgs> OnStart;
        public event EventHandler<WebClientArgs> OnSuccess;
        public event EventHandler<WebClientArgs> OnFailure;

        public Task<IWebClient> CompletionTask
        {
            get { return _tcs.Task; }
        }

        private void Downloaded(Task<IWebClient> task)
        {
            var download = task.Result;
            string cachedPath;

            // All three must hold before switching to the file: the download has no error, the
            // Cache call succeeds, and a path is found for the URL afterwards. If any of them
            // fails, the download itself becomes the result, so Error and Bytes are read from it.
            if (string.IsNullOrEmpty(download.Error) && _cacheContainer.Cache(_url, download.Bytes) &&
                _cacheContainer.TryGetFilePath(_url, out cachedPath))
            {
                // The download is disposed only here, once its bytes are in the cache and the file
                // client takes over.
                download.Dispose();
                LoadFromCache(cachedPath);
                return;
            }

            _tcs.SetResult(download);
        }

        private void LoadFromCache(string cachedPath)
        {
            UseClient(_webClientFactory.CreateBundleClient("file:///" + cachedPath.Replace("\\", "/")));
            _webClient.CompletionTask.ContinueWith(task => _tcs.SetResult(task.Result), TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// The inner client's events are passed on as this client's.
        /// </summary>
        private void UseClient(IWebClient webClient)
        {
            _webClient = webClient;
            _webClient.OnStart += (sender, args) => OnStart.RaiseEvent(this, args);
            _webClient.OnSuccess += (sender, args) => OnSuccess.RaiseEvent(this, args);
            _webClient.OnFailure += (sender, args) => OnFailure.RaiseEvent(this, args);
        }

        #region IWebClient stuff
        public bool IsDone
        {
            // Follows the outer task, not the inner client, so IsDone stays false while a finished
            // download is still being reloaded from the cache.
            get { return _tcs.Task.IsCompleted; }
        }

        public string Error
        {
            // Every forwarding property reads whichever client UseClient set last.
            get { return _webClient.Error; }
        }

        public ITexture2D Texture
        {
            get { return _webClient.Texture; }
        }

        public ITexture2D NonReadableTexture
        {
            get { return _webClient.NonReadableTexture; }
        }

        public IAudioClip AudioClip
        {
            get { return _webClient.AudioClip; }
        }

        public string Text
        {
            get { return _webClient.Text; }
        }

        public IMovieTexture Movie
        {
            get { return _webClient.Movie; }
        }

        public IAssetBundle AssetBundle
        {
            get { return _webClient.AssetBundle; }
        }

        public byte[] Bytes
        {
            get { return _webClient.Bytes; }
        }

        public float Progress
        {
            get { return _webClient.Progress; }
        }

        public Dictionary<string, string> ResponseHeaders
        {
            get { return _webClient.ResponseHeaders; }
        }

        public void Dispose()
        {
            if (_webClient != null)
            {
                _webClient.Dispose();
                _webClient = null;
            }
        }
        #endregion
    }
}
