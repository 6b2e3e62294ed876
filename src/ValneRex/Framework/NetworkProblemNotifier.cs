/*
 * Watches outstanding network requests and raises or clears user-facing problems for slow ones.
 * Requests are keyed by their URL with any try=N parameter removed, so retries share one entry.
 * StartedFetching records a start time, and Success or Failure drop the entry and clear its
 * problems. Each Update sends analytics for long-running requests and sorts each request into
 * Okay, Slow or VerySlow by age and the current WaitState. PhaseDamage then softens those states
 * for a while after the wait state changes, and NotifyState pushes the result. That order matters,
 * because NotifyState must see the softened states.
 */
using System.Collections.Generic;
using ValneRex.Framework;
using SelvoVel;
using UnityEngine;
using System.Text.RegularExpressions;
using ValneRex.Primitives;
using Math = System.Math;
using Object = UnityEngine.Object;
using System;
using System.Linq;
using System.Text;

namespace ValneRex.Framework
{
    /// <summary>
    /// Tracks state of number of lingering requests, and display to user that they are waiting or something is screwed up.
    /// Couples in a bidirectional direction with NetworkLayer,
    /// so NetworkLayer probably wants to delegate the Fetch method implementation to this guy.
    /// SoC = 0, unfortunately.
    /// </summary>
    public class NetworkProblemNotifier : ComponentBase, INetworkEvents
    {
        /// <summary>
        /// Okay clears both problems for a request, Slow raises only the loading problem, and
        /// VerySlow raises both.
        /// </summary>
        protected enum State
        {
            Okay,
            Slow,
            VerySlow,
        }

        /// <summary>
        /// Per-request record, also handed to the notifier as troubleshooting detail. Info is built
        /// when read: with StartTime 10, a current time of 52.4 and Progress 0.5, it shows 50%
        /// done, running for 42 seconds.
        /// </summary>
        protected class RequestTracking : ITroubleshootingInfo
        {
            public RequestInfo RequestInfo;
            public float StartTime;
            public bool ReportedSlow;
            public State State;

            private ITime _time;

            public RequestTracking(ITime time)
            {
                _time = time;
            }

            string ITroubleshootingInfo.Info
            {
                get
                {
                    float outstanding = _time.RealtimeSinceStartup - StartTime;
                    var builder = new StringBuilder();
                    builder.Append("<b>Outstanding request:</b>\n")
                        .Append(" URL: ").Append(RequestInfo.Url).Append("\n")
                        .Append(" ").Append(Math.Round(RequestInfo.Progress * 100, 5)).Append("% done, running for ").Append(Math.Round(outstanding)).Append(" seconds\n");
                    return builder.ToString();
                }
            }
        }

        /// <summary>
        /// Each request gets two problem ids, "l:"+key and "b:"+key, so the loading and bad
        /// problems can be raised and cleared independently.
        /// </summary>
        private const string LoadingPrefix = "l:";
        private const string BadPrefix = "b:";

        protected IProblemNotifier _notifier;
        protected ITime _time;
        protected SelvoVel.OverlayScreen _overlayScreen;
        private ILogger _logger;
        private ICanWait _canWait;
        private IAnalytics _analytics;

        /// <summary>
        /// Remembers the last wait state and when it changed, for PhaseDamage.
        /// </summary>
        private WaitState _lastWaitState;
        private float _lastWaitStateChange;

        private IPreferences _preferences;

        protected Dictionary<string, RequestTracking> _requests = new Dictionary<string, RequestTracking>();

        public NetworkProblemNotifier(
            GameObjectBase gameObject,
            IProblemNotifier notifier,
            ITime time,
            ICanWait expectingWait,
            IAnalytics analytics,
            ILogger logger,
            IPreferences preferences
            ) : base(gameObject)
        {
            gameObject.Name = "NetworkProblemNotifier";
            _notifier = notifier;
            _time = time;
            _canWait = expectingWait;
            _logger = logger;
            _analytics = analytics;
            _preferences = preferences;
        }

        /// <summary>
        /// Thresholds are read from preferences on every access, so changed values apply on the
        /// next frame. _phaseTime is _shortWait plus 3 seconds, for example 2 → 5.
        /// </summary>
        private float _longWait
        {
            get { return _preferences.GetFloat("Network.Report.ErrorTime"); }
        }

        private float _shortWait
        {
            get { return _preferences.GetFloat("Network.Report.ThrobberTime"); }
        }

        private float _phaseTime
        {
            get { return _shortWait + 3; }
        }

        // For debugging only
        private string SoftGetUrl(string key)
        {
            // Returns the tracked request's URL, or the stripped key if the request isn't tracked.
            key = RemoveRetryParam(key);
            RequestTracking req;
            if (_requests.TryGetValue(key, out req))
            {
                return req.RequestInfo.Url;
            }
            else
            {
                return key;
            }
        }

        public void StartedFetching(string key, RequestInfo info)
        {
            // Both "?try=N" and "&try=N" segments are removed. A repeated start replaces the entry
            // and restarts its clock and its ReportedSlow flag.
            key = RemoveRetryParam(key);
            _requests[key] = new RequestTracking(_time) { StartTime = _time.RealtimeSinceStartup, RequestInfo = info };
        }

        private Regex _tryParamRegex = new Regex(@"[\?&]try=\d+");

        public void Retrying(string key)
        {
            _logger.Debug("Network retrying: " + SoftGetUrl(key));
            key = RemoveRetryParam(key);
            RequestTracking track;
            if (_requests.TryGetValue(key, out track))
            {
                // StartTime is left alone, so a request's age keeps counting across retries.
                _analytics.Event("Network", "Retrying", track.RequestInfo.Url, 0, true);
            }
        }

        public void Success(string key)
        {
            // Keys containing "/logs" are not logged on success.
            if (!key.Contains("/logs"))
            {
                _logger.Debug("Network success: " + SoftGetUrl(key));
            }
            key = RemoveRetryParam(key);
            _requests.Remove(key);
            // Both problem ids are cleared even if the key was never tracked.
            _notifier.ProblemResolved(LoadingPrefix + key);
            _notifier.ProblemResolved(BadPrefix + key);
        }

        public void Failure(string key)
        {
            _logger.Debug("Network failed: " + SoftGetUrl(key));
            key = RemoveRetryParam(key);
            RequestTracking track;
            if (_requests.TryGetValue(key, out track))
            {
                _analytics.Event("Network", "LoadFailure", track.RequestInfo.Url, 0, true);
            }
            _requests.Remove(key);
            _notifier.ProblemResolved(LoadingPrefix + key);
            _notifier.ProblemResolved(BadPrefix + key);
        }

        protected override void Update()
        {
            // With nothing outstanding there is nothing to classify; problems were already cleared
            // when entries were removed.
            if (_requests.Count == 0)
            {
                return;
            }

            // Probably overkill since if we have anything in _requests, the activity framework's Update method already calls this, but hey.
            InstrumentSlowRequests();

            float currentTime = _time.RealtimeSinceStartup;

            WaitState waitState = _canWait.WaitState;

            // Any GetWww request in flight upgrades PreferWaiting to ExpectingWait, which
            // suppresses the Slow tier.
            if (_requests.Any(x => x.Value.RequestInfo.FetchType == NetworkFetchType.GetWww))
            {
                // When we have any text files on the go, we exaggerate the network latency a bit
                if (waitState == WaitState.PreferWaiting)
                {
                    waitState = WaitState.ExpectingWait;
                }
            }

            // Based on start time alone, determine basic status of each outstanding request.
            foreach (var request in _requests)
            {
                // When Impatient, every request counts as Okay, so no problem is raised.
                if (waitState == WaitState.Impatient)
                {
                    // on desktop, if we are totally impatient (no wait dialogs anywhere), we always show everything continuously
                    request.Value.State = State.Okay;
                    continue;
                }
                float howLong = currentTime - request.Value.StartTime;

                // While expecting a wait, only requests older than _longWait are flagged, and Slow
                // is skipped.
                if (waitState == WaitState.ExpectingWait)
                {
                    // While expecting wait, err on the side of certainty
                    if (howLong > _longWait)
                    {
                        request.Value.State = State.VerySlow;
                    }
                    else
                    {
                        request.Value.State = State.Okay;
                    }
                }
                else
                {
                    // With _shortWait 2 and _longWait 10, ages 1, 5 and 12 give Okay, Slow and
                    // VerySlow.
                    if (howLong > _longWait)
                    {
                        request.Value.State = State.VerySlow;
                    }
                    else if (howLong > _shortWait)
                    {
                        request.Value.State = State.Slow;
                    }
                    else
                    {
                        request.Value.State = State.Okay;
                    }
                }
            }

            // Override states based on phasing
            PhaseDamage(waitState);

            // Notify overlay of current state.
            NotifyState();
        }

        protected void InstrumentSlowRequests()
        {
            float currentTime = _time.RealtimeSinceStartup;

            // Requests older than 30 seconds are reported once each; the ReportedSlow flag keeps
            // later frames from repeating the event.
            foreach (var track in _requests.Where(x => currentTime - x.Value.StartTime > 30 && !x.Value.ReportedSlow))
            {
                _analytics.Event("Network", "SlowRequest", track.Value.RequestInfo.Url, 0, false);
                track.Value.ReportedSlow = true;
            }
        }

        /// <summary>
        /// Runs every frame for every request, so the notifier receives the same ids repeatedly,
        /// whether or not a request's state changed.
        /// </summary>
        protected void NotifyState()
        {
            foreach (var pair in _requests)
            {
                switch (pair.Value.State)
                {
                    case State.Okay:
                        _notifier.ProblemResolved(LoadingPrefix + pair.Key);
                        _notifier.ProblemResolved(BadPrefix + pair.Key);
                        break;
                    case State.Slow:
                        _notifier.ProblemHappening(LoadingPrefix + pair.Key, ProblemType.Loading, pair.Value);
                        _notifier.ProblemResolved(BadPrefix + pair.Key);
                        break;
                    case State.VerySlow:
                        _notifier.ProblemHappening(LoadingPrefix + pair.Key, ProblemType.Loading, pair.Value);
                        _notifier.ProblemHappening(BadPrefix + pair.Key, ProblemType.Bad, pair.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the wait state after the GetWww upgrade. For example, with _shortWait 2 and a
        /// change at t = 100, everything shows Okay until 102, and VerySlow is shown as Slow until
        /// 105. After that the age-based states stand.
        /// </summary>
        protected void PhaseDamage(WaitState waitState)
        {
            if (_lastWaitState != waitState)
            {
                _lastWaitStateChange = _time.RealtimeSinceStartup;
                _lastWaitState = waitState;
            }

            float sinceEpoch = _time.RealtimeSinceStartup - _lastWaitStateChange;

            if (sinceEpoch < _shortWait)
            {
                foreach (var req in _requests)
                {
                    req.Value.State = State.Okay;
                }
            }
            else if (sinceEpoch < _phaseTime)
            {
                foreach (var req in _requests.Where(x => x.Value.State == State.VerySlow))
                {
                    req.Value.State = State.Slow;
                }
            }
        }

        /// <summary>
        /// Removes "?try=N" or "&amp;try=N" from a key, so "x.json?a=1&amp;try=3" becomes
        /// "x.json?a=1".
        /// </summary>
        private string RemoveRetryParam(string key)
        {
            return _tryParamRegex.Replace(key, string.Empty);
        }
    }
}
