/*
 * Wraps a single web request in a retry loop and exposes the result through the same web-client
 * interface. Each attempt asks the factory for a fresh inner client on the base URL with a "try"
 * query parameter, and its completion feeds CheckIfShouldRetry. That method decides between
 * success, a delayed retry scheduled on the delay handler, or failure, and raises the matching
 * event. Both success and failure resolve CompletionTask with the last inner client, so callers
 * inspect Error rather than waiting for a fault. Most data properties read through to whichever
 * inner client is current.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Assets.Plugins.Uniject.Implementation
{
    public class UnityRetryingWebClient : IDisposable, IWebClient, IRetryingWebClient
    {
        /// <summary>
        /// Counts attempts, not extra retries: _tryCount is 1 on the first attempt, so at most
        /// three requests are made (try=1, 2, 3).
        /// </summary>
        private const int MaxRetries = 3;

        private readonly IWebClientFactory _webClientFactory;

        /// <summary>
        /// Holds the URL of the current attempt, including its try parameter, and is reported in
        /// event args.
        /// </summary>
        private string _url;
        private readonly string _baseUrl;
        private readonly byte[] _postData;
        private readonly Dictionary<string, string> _headers;
        private IWebClient _webClient;

        private readonly TaskCompletionSource<IWebClient> _tcs;
        private readonly CallFlags _callFlags;

        /// <summary>
        /// Incremented at the start of each attempt; also scales the retry delay and stops retries
        /// at MaxRetries.
        /// </summary>
        private int _tryCount;
        /// <summary>
        /// Base delay in seconds, multiplied by the attempt number: 5 after the first failure and
        /// 10 after the second.
        /// </summary>
        private float _retryDelay = 5;

        private readonly IDelayHandler _delayHandler;

        /// <summary>
        /// Null until the first attempt completes, after which it holds that attempt's error (empty
        /// on success); Error falls back to the inner client only while it is null.
        /// </summary>
        private string _lastError;

        public UnityRetryingWebClient(IWebClientFactory webClientFactory, IDelayHandler delayHandler, string url, byte[] postData, Dictionary<string, string> headers, CallFlags callFlags)
        {
            _webClientFactory = webClientFactory;
            _delayHandler = delayHandler;
            _url = _baseUrl = url;
            _postData = postData;
            _headers = headers;
            _callFlags = callFlags;
            _tcs = new TaskCompletionSource<IWebClient>();

            // The first request is started from the constructor, so construction alone begins
            // network activity.
            TryConnection();
        }

        public Task<IWebClient> CompletionTask { get { return _tcs.Task; } }

        public event EventHandler<WebClientArgs> OnSuccess;
        public event EventHandler<WebClientArgs> OnRetry;
        public event EventHandler<WebClientArgs> OnFailure;
        public event EventHandler<WebClientArgs> OnStart;

        private void TryConnection()
        {
            _tryCount++;

            // Rebuilt from _baseUrl each time so only one try parameter is present, e.g. try=2 on
            // the second attempt.
            _url = _baseUrl.AddQueryParameter("try", _tryCount.ToString());
            _webClient = _webClientFactory.Create(_url, _postData, _headers, _callFlags);
            // Each new inner client gets its own handler, and OnStart is re-raised with this
            // wrapper as sender so subscribers see one client across retries.
            _webClient.OnStart += (sender, args) => OnStart.RaiseEvent(this, args);
            _webClient.CompletionTask.ContinueWith(CheckIfShouldRetry, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private void CheckIfShouldRetry(Task<IWebClient> task)
        {
            // A non-empty transport error here means the request failed before any body check;
            // GetResponseCode takes the status from its leading digits, or 0.
            _lastError = task.Result.Error;
            var responseCode = GetResponseCode(_lastError);

            // JSON-wrapped responses can report failure inside a transport-level success, so the
            // body is unwrapped to get the real status code and error.
            if (string.IsNullOrEmpty(_lastError) && _url.ToLowerInvariant().Contains("wrapinjson"))
            {
                var restResponse = JsonWrapperDeserialization.ToUnwrappedRestResponse(task.Result.Text);

                if (restResponse != null)
                {
                    responseCode = restResponse.StatusCode;

                    if (!restResponse.IsSuccess)
                    {
                        // Falls back to the numeric status as text, e.g. "404", so _lastError is
                        // never left empty for a failed wrapped response.
                        _lastError = string.IsNullOrEmpty(restResponse.ErrorDetails) ? responseCode.ToString() : restResponse.ErrorDetails;
                    }
                }
            }            

            if (string.IsNullOrEmpty(_lastError))
            {
                OnSuccess.RaiseEvent(this, GetRetryingArgs(string.Empty));
                _tcs.SetResult(task.Result);
            }
            else if (_tryCount < MaxRetries && IsWorthRetrying(responseCode))
            {
                // Retries only when attempts remain and the code isn't a client error, e.g. "503
                // Service Unavailable" after attempt 1 waits 5 seconds then tries again.
                _delayHandler.EnqueueAction(RetryConnection, _retryDelay * _tryCount);
            }
            else
            {
                //We don't want to retry if the error is client error NOR if we hit our max of retries.
                OnFailure.RaiseEvent(this, GetRetryingArgs(_lastError));
                _tcs.SetResult(task.Result);
            }
        }

        /// <summary>
        /// Runs after the delay; OnRetry reports the failed attempt's error and URL before the old
        /// client is disposed and replaced.
        /// </summary>
        private void RetryConnection()
        {
            OnRetry.RaiseEvent(this, GetRetryingArgs(_lastError));

            if (_webClient != null)
            {
                _webClient.Dispose();
                _webClient = null;
            }

            TryConnection();
        }

        private WebClientArgs GetRetryingArgs(string error)
        {
            return new WebClientArgs
            {
                Error = error,
                Url = _url,
            };
        }

        /// <summary>
        /// Reads leading digits only: "500 Internal Server Error" gives 500, while "Timeout" or an
        /// empty string gives 0.
        /// </summary>
        private int GetResponseCode(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Match match = Regex.Match(error, @"^(\d+)");
                if (match.Success)
                {
                    return int.Parse(match.Groups[1].Value);
                }
            }

            return 0;
        }

        /// <summary>
        /// 4xx codes are final except 408; anything below 400, including 0 for errors without a
        /// code, and all 5xx codes are retried.
        /// </summary>
        private bool IsWorthRetrying(int statusCode)
        {
            return ((statusCode < 400) || (statusCode >= 500) || (statusCode == 408));
        }

        #region IWebClient stuff
        public bool IsDone
        {
            // Stays false while a retry delay is pending, even though the failed inner client is
            // already done.
            get { return !_delayHandler.WaitingOnDelay && _webClient.IsDone; }
        }

        public string Error
        {
            get { return _lastError ?? _webClient.Error; }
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

        /// <summary>
        /// Disposes the current inner client and the delay handler passed to the constructor, so
        /// that handler can't be reused afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_webClient != null)
            {
                _webClient.Dispose();
                _webClient = null;
            }

            if (_delayHandler != null)
            {
                _delayHandler.Dispose();
            }
        }
        #endregion
    }
}
