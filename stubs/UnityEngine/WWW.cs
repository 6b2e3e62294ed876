// Stand-in for Unity 5's UnityEngine.WWW: an HTTP request run in the background with System.Net.Http (a file:// URL reads the
// file); text and bytes as received, media as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly Task _request;
        private byte[] _bytes;
        private string _error;
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();

        /// <summary>
        /// Starts a GET request.
        /// </summary>
        public WWW(string url)
            : this(url, null, null)
        {
        }

        /// <summary>
        /// Starts a POST request with the body and headers (a GET with the headers when the body is null).
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                _request = Task.Run(() => Read(new Uri(url).LocalPath));
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            _request = Send(request);
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    _responseHeaders = response.Headers.Concat(response.Content.Headers)
                        .ToDictionary(x => x.Key.ToUpperInvariant(), x => string.Join(", ", x.Value));
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        private void Read(string path)
        {
            try
            {
                _bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                _error = "Couldn't open file " + path + ": " + e.Message;
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached in this stub, unlike Unity, which keeps
        /// downloaded asset bundles in its cache by version and loads them from there.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _request.IsCompleted; }
        }

        /// <summary>
        /// 0 until the response is in, then 1.
        /// </summary>
        public float progress
        {
            // In this stub, progress jumps straight from 0 to 1, unlike Unity, which raises it
            // step by step as the download comes in.
            get { return isDone ? 1f : 0f; }
        }

        /// <summary>
        /// Null while running and on success; else what went wrong, e.g. "404 Not Found".
        /// </summary>
        public string error
        {
            get { return isDone ? _error : null; }
        }

        /// <summary>
        /// The response's headers, names in upper case; read after isDone.
        /// </summary>
        public Dictionary<string, string> responseHeaders
        {
            get { return _responseHeaders; }
        }

        /// <summary>
        /// The response's body; waits for it when asked too early.
        /// </summary>
        public byte[] bytes
        {
            get
            {
                _request.Wait();
                return _bytes ?? new byte[0];
            }
        }

        public string text
        {
            get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); }
        }

        public Texture2D texture
        {
            get { return Texture2D.Placeholder(bytes); }
        }

        public Texture2D textureNonReadable
        {
            get { return texture; }
        }

        public MovieTexture movie
        {
            get { return MovieTexture.Placeholder(); }
        }

        public AssetBundle assetBundle
        {
            get { return new AssetBundle(); }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return AudioClip.Placeholder();
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return AudioClip.Placeholder();
        }

        /// <summary>
        /// The body is empty, so a running request keeps going, unlike Unity, where Dispose stops
        /// the download and frees its resources.
        /// </summary>
        public void Dispose()
        {
        }

        public static string EscapeURL(string s, Encoding e)
        {
            return HttpUtility.UrlEncode(s, e);
        }

        public static string UnEscapeURL(string s, Encoding e)
        {
            return HttpUtility.UrlDecode(s, e);
        }
    }
}
