/*
 * Sends one HTTP request through a web client from an injected factory and turns the outcome into
 * a RestResponse delivered through a task. Callers set Url, HttpVerb, an optional RequestBody and
 * headers, then call Execute once. Execute picks the body and method-override header for the verb,
 * creates the web client, and registers ProcessResponse to run when the client's completion task
 * finishes. ProcessResponse fills the response, logs failures through LogError and parses a status
 * code from the error text. It then completes the task and disposes the web client.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;
using Assets.Plugins.Uniject.Primitives;

namespace Assets.Plugins.Uniject.Cloud
{
    public class UnityRestClient : IRestClient
    {
        private readonly IWebClientFactory _unityWebClientFactory;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Request headers, keyed by exact, case-sensitive name. AddHeader fills it, and so does
        /// Execute for Put and Delete; it is then handed to the web client factory as is.
        /// </summary>
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        private string _url;
        private HttpVerb? _httpVerb;
        private IWebClient _webClient;
        /// <summary>
        /// Non-null once Execute has started. It both marks the client as used and carries the
        /// result back to the caller.
        /// </summary>
        private TaskCompletionSource<RestResponse> _tcs;

        public UnityRestClient(IWebClientFactory unityWebClientFactory, ILogger logger, IDateTime dateTime)
        {
            _unityWebClientFactory = unityWebClientFactory;
            _logger = logger;
            _dateTime = dateTime;
        }

        public string Url
        {
            get
            {
                // Each read builds a fresh stamp from the current tick count, unless the stored
                // URL already contains "stamp" anywhere. Two reads a moment apart, such as the
                // request and the error log, can therefore yield different URLs. A null stored URL
                // makes the Contains call throw.
                return _url.Contains("stamp")
                    ? _url
                    : _url.AddQueryParameter("stamp", _dateTime.Now.Ticks.ToString());
            }
            set
            {
                _url = value;
            }
        }

        public HttpVerb HttpVerb
        {
            get
            {
                // Reading the verb before it has been set throws rather than falling back to a
                // default.
                if (_httpVerb == null)
                {
                    throw new ArgumentNullException("HttpVerb");
                }

                return _httpVerb.Value;
            }
            set
            {
                _httpVerb = value;
            }
        }

        public byte[] RequestBody { get; set; }

        public void AddHeader(string name, string value)
        {
            // Inserts a new header or overwrites the value already stored under the same name, so
            // the last call for a name wins.
            if (_headers.ContainsKey(name))
            {
                _headers[name] = value;
            }
            else
            {
                _headers.Add(name, value);
            }
        }

        public Task<RestResponse> Execute(
            [Optional, DefaultParameterValue(CallFlags.Background | CallFlags.Important | CallFlags.Interactive)]
            CallFlags callFlags)
        {
            // One request per instance: a second Execute throws.
            if (_tcs != null)
            {
                throw new ApplicationException("Cannot re-use UnityRestClient once it has been executed.");
            }

            // This is assigned before the verb checks below. Even an Execute that throws, for
            // example Get with a body, leaves this client marked as used.
            _tcs = new TaskCompletionSource<RestResponse>();

            switch (HttpVerb)
            {
                case HttpVerb.Get:
                    // Get sends no body. A non-empty body is rejected, while an empty array is
                    // accepted and passed on as null.
                    if (RequestBody != null && RequestBody.Length > 0)
                    {
                        throw new ArgumentException("RequestBody should be null or empty when the HttpVerb is Get", "RequestBody");
                    }

                    _webClient = _unityWebClientFactory.Create(Url, null, _headers, callFlags);
                    break;

                case HttpVerb.Post:
                    _webClient = _unityWebClientFactory.Create(Url, RequestBody, _headers, callFlags);
                    break;

                case HttpVerb.Put:
                    // http://stackoverflow.com/questions/2426450/how-to-pass-http-verbs-that-are-not-post-or-get-to-unity-wwwform
                    AddHeader("X-HTTP-Method-Override", "PUT");
                    _webClient = _unityWebClientFactory.Create(Url, RequestBody, _headers, callFlags);
                    break;

                case HttpVerb.Delete:
                    AddHeader("X-HTTP-Method-Override", "DELETE");
                    _webClient = _unityWebClientFactory.Create(Url, RequestBody, _headers, callFlags);
                    break;

                default:
                    // Any verb without a case above ends here.
                    throw new NotSupportedException("There's no support for verb " + HttpVerb);
            }

            // ProcessResponse is what completes _tcs, so the returned task finishes only after the
            // web client's completion task does.
            _webClient.CompletionTask.ContinueWith(ProcessResponse, TaskContinuationOptions.ExecuteSynchronously);

            return _tcs.Task;
        }

        private void ProcessResponse(Task<IWebClient> webTask)
        {
            var webClient = webTask.Result;
            var response = new RestResponse();

            // A non-empty Error string is the only failure signal. Its text supplies both
            // ErrorDetails and the parsed StatusCode, and Content stays unset.
            if (!string.IsNullOrEmpty(webClient.Error))
            {
                LogError(webClient.Error);

                response.IsSuccess = false;
                response.StatusCode = GetResponseCode(webClient.Error);
                response.ErrorDetails = webClient.Error;
            }
            else
            {
                response.IsSuccess = true;
                // On success the whole byte payload is decoded as UTF-8.
                response.Content = Encoding.UTF8.GetString(webClient.Bytes, 0, webClient.Bytes.Length);
            }

            // Response headers are copied in both the success and the failure case.
            response.Headers = webClient.ResponseHeaders;

            // The caller's task is completed before the web client is disposed.
            _tcs.SetResult(response);
            webClient.Dispose();
        }

        private void LogError(string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                return;
            }

            var logMessage = new StringBuilder("UnityRestClient error occurred:\n" + error + "\n");
            logMessage.AppendLine("HTTP verb was: " + HttpVerb);
            logMessage.AppendLine("URL: " + Url);

            const string jsonContent = "application/json";
            // The body is logged only when Content-Type was added under exactly that name with
            // exactly the value application/json. A value with a charset suffix does not match.
            if (_headers.ContainsKey("Content-Type") && _headers["Content-Type"] == jsonContent && RequestBody != null)
            {
                logMessage.AppendLine("Request Body:");
                logMessage.AppendLine(Encoding.UTF8.GetString(RequestBody, 0, RequestBody.Length));
            }

            _logger.Warning(logMessage.ToString());
        }

        private int GetResponseCode(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                // Unity outputs the HTTP error code and message all together (E.G. “Error: 404 NOT FOUND”) 
                // so parse the string for any numbers and return the first one found  - this is the only number
                // in the message
                var match = Regex.Match(error, @"(\d+)");
                if (match.Success)
                {
                    int statusCode;
                    // If TryParse fails, for example on a digit run too large for an int,
                    // statusCode stays 0. An error with no digits at all also ends up returning 0.
                    Int32.TryParse(match.Groups[1].Value, out statusCode);
                    return statusCode;
                }
            }

            return 0;
        }

        public void Dispose()
        {
            // Only disposes a web client that Execute created, then drops the reference, so a
            // second call does nothing.
            if (_webClient != null)
            {
                _webClient.Dispose();
                _webClient = null;
            }
        }
    }
}
