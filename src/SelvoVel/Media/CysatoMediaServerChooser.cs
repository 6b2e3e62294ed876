/*
 * Picks one media server for downloads and hands it to every waiting caller. A request queues its
 * callback and, if the session lists servers, starts a test download of the given file from each
 * one. Update then polls those downloads under a shared lock. It chooses the lowest priority
 * number among servers that have responded without error, or falls back to the resolver's default
 * prefix once every request has failed or passed ten seconds. If the session lists no servers, a
 * built-in one is added and chosen at once. The choice is cached, written to session data, and
 * delivered to the queued callbacks. ClearBestMediaServer drops the cache so the next request
 * searches again.
 */
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelvoVel.Media
{
    public class CysatoMediaServerChooser : ComponentBase, IMediaServerChooser
    {
        private const string CysatoMediaServerUri = "http://203.0.113.28/media/";

        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;
        private readonly ISessionData _sessionData;
        private readonly IWebClientFactory _webClientFactory;
        private readonly CustomDimensionsProvider _customDimensionsProvider;
        private readonly IMediaPathResolver _mediaPathResolver;

        /// <summary>
        /// The per-request time limit, measured in Update from each request's StartTime to
        /// _dateTime.Now.
        /// </summary>
        private readonly TimeSpan MaxRequestDuration = new TimeSpan(0, 0, 10);

        /// <summary>
        /// _callbacks, _requests and _bestMediaServer are changed only while _lock is held: from
        /// GetBestMediaServer, Update and ClearBestMediaServer.
        /// </summary>
        private readonly List<Action<Uri>> _callbacks;
        private readonly List<Request> _requests;
        protected Uri _bestMediaServer;
        private readonly object _lock;
        private readonly VolatileFlag _findingBestServer;

        public CysatoMediaServerChooser(ILogger logger, IDateTime dateTime, ISessionData sessionData,
            IWebClientFactory webClientFactory, CustomDimensionsProvider customDimensionsProvider, GameObjectBase gameObject, IMediaPathResolver mediaPathResolver)
            : base(gameObject)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (dateTime == null)
            {
                throw new ArgumentNullException("dateTime");
            }
            if (sessionData == null)
            {
                throw new ArgumentNullException("sessionData");
            }
            if (webClientFactory == null)
            {
                throw new ArgumentNullException("webClientFactory");
            }
            if (customDimensionsProvider == null)
            {
                throw new ArgumentNullException("customDimensionsProvider");
            }
            if (mediaPathResolver == null)
            {
                throw new ArgumentNullException("mediaPathResolver");
            }

            gameObject.Name = "CysatoMediaServerChooser";
            _logger = logger;
            _dateTime = dateTime;
            _sessionData = sessionData;
            _webClientFactory = webClientFactory;
            _customDimensionsProvider = customDimensionsProvider;
            _mediaPathResolver = mediaPathResolver;
            _callbacks = new List<Action<Uri>>();
            _requests = new List<Request>();
            _findingBestServer = new VolatileFlag();
            _lock = new object();
        }

        public void GetBestMediaServer(string fileToDownload, Action<Uri> callback)
        {
            lock (_lock)
            {
                // Once a server is cached, the callback runs synchronously on the calling thread
                // before this method returns.
                if (_bestMediaServer != null) // fast-path when we already know the best media server
                {
                    callback(_bestMediaServer);
                    return;
                }

                // Callbacks wait here until a server is chosen. A second call during a search also
                // reaches MakeServerRequests, which disposes the in-flight requests and restarts
                // them using the new file name.
                _callbacks.Add(callback);

                if (_sessionData.MediaServerInfo.MediaServers.Any())
                {
                    MakeServerRequests(fileToDownload);
                }
                else
                {
                    // Entering _lock again while already holding it is allowed, because C#
                    // monitors are reentrant.
                    lock (_lock)
                    {
                        // The built-in server is stored in the session list with priority 254, so
                        // a search after ClearBestMediaServer tests it like any other server.
                        _sessionData.MediaServerInfo.MediaServers.Add(new MediaServer
                        {
                            Url = CysatoMediaServerUri,
                            Priority = byte.MaxValue - 1
                        });
                        // Delivers the server at once to every queued callback, including the one
                        // just added.
                        SetBestMediaServer(new Uri(CysatoMediaServerUri));
                        DoneFindingBestMediaServer();
                    }
                }
            }
        }

        private void SetBestMediaServer(Uri bestMediaServer)
        {
            // Passing null clears the cache and stores an empty string in session data; only a
            // non-null server is logged. Both cases refresh the custom dimensions provider.
            _bestMediaServer = bestMediaServer;
            string bestMediaServerString;
            if (bestMediaServer == null)
            {
                bestMediaServerString = string.Empty;
            }
            else
            {
                bestMediaServerString = bestMediaServer.ToString();
                _logger.DebugFormat("Using media server: {0}", bestMediaServerString);
            }
            _sessionData.MediaServerInfo.BestMediaServer = bestMediaServerString;
            _customDimensionsProvider.PopulateDimensions();
        }

        private void MakeServerRequests(string fileToDownload)
        {
            _logger.Info("Searching for best media server");
            // Disposes and discards the requests of any earlier search before starting new ones.
            foreach (var oldRequest in _requests)
            {
                oldRequest.WebClient.Dispose();
            }
            _requests.Clear();

            // All requests share one start time, so they reach the ten-second limit together.
            var now = _dateTime.Now;

            // Request each server
            foreach (var mediaServer in _sessionData.MediaServerInfo.MediaServers)
            {
                // No separator is inserted, so a Url ending in "/media/" plus "clip.mp3" gives
                // ".../media/clip.mp3".
                var serverTestUri = mediaServer.Url + fileToDownload;
                _logger.DebugFormat("Testing media server with URL: {0}", serverTestUri);
                var webClient = _webClientFactory.Create(serverTestUri, Interface.Primitives.CallFlags.CacheBuster);
                // For a malformed Url, new Uri throws UriFormatException, which is a
                // FormatException; that server is logged and left out of _requests.
                try
                {
                    var request = new Request
                    {
                        StartTime = now,
                        WebClient = webClient,
                        Uri = new Uri(mediaServer.Url),
                        Priority = mediaServer.Priority
                    };
                    _requests.Add(request);
                }
                catch (FormatException)
                {
                    _logger.WarnFormat("Invalid media server returned: {0} -- ignoring", mediaServer.Url);
                }
            }
        }

        protected override void Update()
        {
            base.Update();
            lock (_lock)
            {
                if (_bestMediaServer != null)
                {
                    return; // A media server has already been found, no need to continue
                }

                // With no requests and no waiting callbacks, no search is running.
                if (!_requests.Any() && !_callbacks.Any())
                {
                    return;
                }

                // Remove ones that have not yet gotten a response
                var requestsThatHaveGottenAResponse = _requests
                    .Where(r => (r.WebClient.IsDone || r.WebClient.Progress > 0) && r.WebClient.Error == null)
                    .ToList();

                // A lower number means a higher priority. The value starts at 255, so responders
                // with priorities 3 and 1 bring it down to 1.
                byte highestPriority = byte.MaxValue;

                foreach (var request in requestsThatHaveGottenAResponse)
                {
                    if (request.Priority < highestPriority)
                    {
                        highestPriority = request.Priority;
                    }
                }

                // A request counts as answered once it has any progress and no error, even if it
                // has not finished. Ties at the best priority go to the request with the most
                // progress. If nothing has answered, the list is empty and bestRequest is null.
                var bestRequest = requestsThatHaveGottenAResponse
                    .Where(x => x.Priority == highestPriority)
                    .OrderByDescending(r => r.WebClient.Progress)
                    .FirstOrDefault();

                if (bestRequest != null)
                {
                    SetBestMediaServer(bestRequest.Uri);
                    DoneFindingBestMediaServer();
                    return;
                }

                var now = _dateTime.Now;

                // Check if all servers have errored out
                if (_requests.All(r => r.WebClient.IsDone && r.WebClient.Error != null
                                       || now - r.StartTime > MaxRequestDuration))
                {
                    // All is true for an empty list. So when callbacks are waiting but every Url
                    // was malformed, the next Update falls straight back to the default prefix.
                    var sb = new StringBuilder();
                    // The warning lists every configured URL, comma-separated, including any that
                    // were skipped as malformed.
                    for (int i = 0; i < _sessionData.MediaServerInfo.MediaServers.Count; i++)
                    {
                        sb.Append(_sessionData.MediaServerInfo.MediaServers[i].Url);
                        if (i < _sessionData.MediaServerInfo.MediaServers.Count - 1)
                        {
                            sb.Append(", ");
                        }
                    }

                    _logger.WarnFormat("All media servers errored or timed out, using default media server. Media servers tried: [{0}]", sb.ToString());
                    SetBestMediaServer(new Uri(_mediaPathResolver.DefaultRemoteMediaPrefix));
                    DoneFindingBestMediaServer();
                }
            }
        }

        private void DoneFindingBestMediaServer()
        {
            // Runs with _lock held by the caller, so the callbacks also run inside the lock. Every
            // request is disposed, and any that failed are logged first.
            foreach (var request in _requests)
            {
                if (request.WebClient.Error != null)
                {
                    _logger.Warning("Not using " + request.Uri + " because it failed: " + request.WebClient.Error);
                }
                request.WebClient.Dispose();
            }

            _requests.Clear();
            foreach (var callback in _callbacks)
            {
                callback(_bestMediaServer);
            }
            _callbacks.Clear();

            // Resets the search flag once the callbacks have been delivered and cleared.
            _findingBestServer.Reset();
        }

        public void ClearBestMediaServer()
        {
            lock (_lock)
            {
                // After this, Update no longer returns early on a cached server, and the next
                // GetBestMediaServer starts a new search.
                SetBestMediaServer(null);
            }
        }

        public override void Dispose()
        {
            // Noop
        }

        /// <summary>
        /// Pairs a test download with the server's base Uri, its priority and the time the search
        /// began.
        /// </summary>
        private class Request
        {
            public IWebClient WebClient { get; set; }
            public Uri Uri { get; set; }
            public byte Priority { get; set; }
            public DateTime StartTime;
        }
    }
}
