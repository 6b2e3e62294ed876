/*
 * Sends one HTTP request with HttpClient and exposes the reply through the IWebClient surface. The
 * constructor builds the request and sends it at once, and Finish runs as the continuation. Finish
 * fills in the bytes, headers and error, sets IsDone, raises the events and finally completes
 * CompletionTask. Bytes, Text and Texture read the buffer Finish writes, so callers should wait
 * for IsDone or CompletionTask before reading them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// One request on the .NET web stack, sent through the proxy named by the WebProxy preference.
    /// The request starts at construction and completes on a worker thread, where all three events
    /// are raised. Only text, bytes and pictures can be read from the reply.
    /// </summary>
    public class NetWebClient : IWebClient
    {
        private readonly string _url;
        private readonly ILogger _logger;
        private readonly TaskCompletionSource<IWebClient> _tcs = new TaskCompletionSource<IWebClient>();
        private HttpClient _httpClient;
        private byte[] _bytes;
        /// <summary>
        /// Starts empty rather than null, so ResponseHeaders never returns null, even before
        /// completion or after a transport failure.
        /// </summary>
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();

        public NetWebClient(string url, byte[] postData, Dictionary<string, string> headers, IPreferences preferences, ILogger logger)
        {
            _url = url;
            _logger = logger;

            var handler = new HttpClientHandler
            {
                Proxy = new WebProxy(preferences.GetString("WebProxy")),
                UseProxy = true
            };
            _httpClient = new HttpClient(handler);

            // As with Unity's WWW, a body or headers make the request a POST.
            var request = new HttpRequestMessage(postData == null && headers == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // HttpRequestMessage.Headers refuses content headers such as Content-Type.
                    // Those go on the content instead, and an empty body is created for them when
                    // no body was given.
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        if (request.Content == null)
                        {
                            request.Content = new ByteArrayContent(new byte[0]);
                        }

                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }

            // ContinueWith runs Finish whatever the outcome, on a thread-pool thread by default.
            _httpClient.SendAsync(request).ContinueWith(task => Finish(task));
        }

        public event EventHandler<WebClientArgs> OnStart;
        public event EventHandler<WebClientArgs> OnSuccess;
        public event EventHandler<WebClientArgs> OnFailure;

        public bool IsDone { get; private set; }

        public Task<IWebClient> CompletionTask
        {
            get { return _tcs.Task; }
        }

        public string Error { get; private set; }

        public float Progress
        {
            // No partial progress is tracked: this reads 0 until Finish has run, then 1.
            get { return IsDone ? 1f : 0f; }
        }

        public ITexture2D Texture
        {
            get
            {
                // Builds a new engine texture on each read, so this must run on the engine's main
                // thread. LoadImage replaces the 2x2 starting size with the decoded image's size.
                var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                texture.LoadImage(_bytes);
                return new UnityTexture2D(texture);
            }
        }

        public ITexture2D NonReadableTexture
        {
            // Same as Texture: a new texture on each read.
            get { return Texture; }
        }

        public IAudioClip AudioClip
        {
            get { throw new NotSupportedException(); }
        }

        public IMovieTexture Movie
        {
            get { throw new NotSupportedException(); }
        }

        public string Text
        {
            // Always decodes as UTF-8, whatever charset the response headers name.
            get { return _bytes == null ? null : Encoding.UTF8.GetString(_bytes, 0, _bytes.Length); }
        }

        public IAssetBundle AssetBundle
        {
            get { throw new NotSupportedException(); }
        }

        public byte[] Bytes
        {
            get { return _bytes; }
        }

        public Dictionary<string, string> ResponseHeaders
        {
            get { return _responseHeaders; }
        }

        /// <summary>
        /// The error text starts with the status code and its reason, as Unity's does.
        /// </summary>
        private void Finish(System.Threading.Tasks.Task<HttpResponseMessage> task)
        {
            if (task.IsFaulted)
            {
                // GetBaseException unwraps the AggregateException, so Error holds the innermost
                // exception's message.
                Error = task.Exception.GetBaseException().Message;
            }
            else
            {
                var response = task.Result;
                // Blocking on Result happens on the continuation's worker thread, not the
                // caller's.
                _bytes = response.Content.ReadAsByteArrayAsync().Result;
                // Multi-valued headers are joined with commas, so a header with values "a" and "b"
                // reads as "a,b".
                _responseHeaders = response.Headers.Concat(response.Content.Headers)
                    .ToDictionary(x => x.Key, x => string.Join(",", x.Value.ToArray()));

                if (!response.IsSuccessStatusCode)
                {
                    // A 404 reply gives "404 Not Found"; the body and headers read above are still
                    // kept.
                    Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }

            // IsDone is set before any event, so handlers already see the finished state.
            IsDone = true;

            // Start is reported here too, as the listeners subscribe only after construction.
            OnStart.RaiseEvent(this, GetEventArgs());

            // A non-success status counts as failure, the same as a transport error.
            if (Error != null)
            {
                _logger.Warning("NetWebClient: " + _url + " failed: " + Error);
                OnFailure.RaiseEvent(this, GetEventArgs());
            }
            else
            {
                OnSuccess.RaiseEvent(this, GetEventArgs());
            }

            // Completed last, after every handler has returned, and with this client even on
            // failure, so callers check Error.
            _tcs.SetResult(this);
        }

        private WebClientArgs GetEventArgs()
        {
            return new WebClientArgs
            {
                Error = Error,
                Url = _url
            };
        }

        /// <summary>
        /// The null check makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_httpClient != null)
            {
                _httpClient.Dispose();
                _httpClient = null;
            }
        }
    }
}
