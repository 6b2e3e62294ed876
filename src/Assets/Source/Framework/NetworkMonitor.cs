using System;
using System.Text.RegularExpressions;
using ValneRex.Framework;
using UnityEngine;
using ILogger = ValneRex.Framework.ILogger;
using Object = UnityEngine.Object;

namespace Assets.Source.Framework
{
    /// <summary>
    /// To use this part of the API you can subscribe to the events in the INetworkMonitor interface, these events will fire and notify you when the sate of the network changes, and when the network latency changes.
    /// You can create an instance of this class in 2 ways:
    /// CaptivePortalDetectionMethod e = CaptivePortalDetectionMethod.GooglesHTTPS;
    /// INetworkMonitor _monitor = this._activityFramework.NewNetworkMonitor(e);
    /// _monitor.StatusChangedDelegate += new StatusChangedDelegate(OnStatusChange);
    /// _monitor.TimeChangedDelegate += new TimeChangedDelegate(OnLatencyChange);
    /// With this method we just use one of the methods of the CaptivePortalDetectionMethod enum 
    /// which will then be translated into a URL that we will use to verify the network state and latency.
    /// OR 
    /// INetworkMonitor _monitor = this._activityFramework.NewNetworkMonitor(\"http://www.mydomain.example\");
    /// _monitor.StatusChangedDelegate += new StatusChangedDelegate(OnStatusChange);
    /// _monitor.TimeChangedDelegate += new TimeChangedDelegate(OnLatencyChange);
    /// With this method we use our own URL to check for the network.
    /// if you have used the first option and would like to change after creating an instance of this class you can still do this:
    /// _monitor.CaptivePortalDetectionMethod = CaptivePortalDetectionMethod.Microsoft;
    /// 
    /// This class can also help you to check for the network latency and if there haven't been any internet connection you can get the time that the internet has been off by doing this:
    /// INetworkMonitor _monitor;
    /// _monitor.getTimeWithoutInternetConnection();
    /// To stop the monitor you call:
    /// _monitor.Stop();
    /// and to restart it again you call:
    /// _monitor.Start();
    /// </summary>
    internal class NetworkMonitor : IDisposable, INetworkMonitor
    {
        // Class to monitor (ping) a given server to check on the status of the connection: open, restricted, or offline.
        // Server must have either a known status page and uptime to use exisiting methods, or must give a flag when everything is okay.

        private readonly InternetReachabilityVerifier _irv;
        private readonly ILogger _logger;

        private readonly GameObject me;

        //This one is for when we just want to use our own URL as the custom monitor
        public NetworkMonitor(Uri uri, ILogger logger)
        {
            _logger = logger;
            Uri = uri;
            // The prefab must be a Resources asset at this path and must carry an
            // InternetReachabilityVerifier. Each monitor instantiates its own copy.
            var networkMonitorGameObject = Resources.Load("Prefabs/NetworkMonitor", typeof(GameObject));
            me = (GameObject)Object.Instantiate(networkMonitorGameObject);
            _irv = me.GetComponent<InternetReachabilityVerifier>();

            // The verifier is chosen by substring of the lowercased full URL. "version" is tested
            // first, so a URL containing both words gets the version check. A URL containing
            // neither gets no delegate here.
            if (Uri.AbsoluteUri.ToLower().Contains("version"))
            {
                _irv.customMethodVerifierDelegate = CustomMethodVerifierDelegate;
            }
            else if (Uri.AbsoluteUri.ToLower().Contains("info"))
            {
                _irv.customMethodVerifierDelegate = CustomMethodVerifierDelegate2;
            }

            // The mode is forced to CustomMethod so the verifier checks customMethodURL, not a
            // built-in detection URL.
            CaptivePortalDetectionMethod = CaptivePortalDetectionMethod.CustomMethod;

            _irv.customMethodURL = Uri.AbsoluteUri;

            // The URL is put in the object name so several monitors can be told apart in the scene
            // hierarchy.
            me.name = "Network Monitor - " + _irv.customMethodURL;

            // The verifier's events are re-raised through this class's own events. Only the time
            // and status handlers are removed in Dispose.
            _irv.timeChangedDelegate += NetworkMonitor_TimeChangedDelegate;
            _irv.statusChangedDelegate += _irv_statusChangedDelegate;
            _irv.longestTimeChangedDelegate += _irv_longestTimeChangedDelegate;
            _irv.ErrorChangedDelegate += _irv_ErrorChangedDelegate;

            _logger.Debug("Setting up Monitor on " + _irv.customMethodURL);
        }

        /// <summary>
        /// Uri is built from the verifier's URL for the method. That string must be an absolute
        /// URI, or the Uri constructor throws.
        /// </summary>
        public NetworkMonitor(CaptivePortalDetectionMethod method, ILogger logger)
        {
            _logger = logger;
            var networkMonitorGameObject = Resources.Load("Prefabs/NetworkMonitor", typeof(GameObject));
            me = (GameObject)Object.Instantiate(networkMonitorGameObject);
            _irv = me.GetComponent<InternetReachabilityVerifier>();

            CaptivePortalDetectionMethod = method;

            Uri = new Uri(_irv.getCaptivePortalDetectionURL(method));
            me.name = "Network Monitor - " + _irv.getCaptivePortalDetectionURL(method);
            _irv.timeChangedDelegate += NetworkMonitor_TimeChangedDelegate;
            _irv.statusChangedDelegate += _irv_statusChangedDelegate;
            _irv.longestTimeChangedDelegate += _irv_longestTimeChangedDelegate;
            _irv.ErrorChangedDelegate += _irv_ErrorChangedDelegate;

            _logger.Debug("Setting up Monitor on " + _irv.getCaptivePortalDetectionURL(method));
        }

        #region INetworkMonitor Members

        public event StatusChangedDelegate StatusChangedDelegate;

        public event TimeChangedDelegate TimeChangedDelegate;

        public event ErrorChangedDelegate ErrorChangedDelegate;

        public event LongestTimeChangedDelegate LongestTimeChangedDelegate;

        /// <summary>
        /// These members read the verifier directly; nothing is cached here.
        /// </summary>
        public double ReplyTimeInMilliseconds
        {
            get { return _irv.TimeInMilliseconds; }
        }

        public NetStatus Status
        {
            get { return _irv.status; }
        }

        public Uri Uri { get; private set; }

        public string LastError
        {
            get { return _irv.lastError; }
        }

        public DateTime WhenErrorHappened
        {
            get { return _irv.lastErrorTime; }
        }

        public double LongestLatency
        {
            get { return _irv.LongestTimeInMilliseconds; }
        }

        public DateTime WhenLongestLatencyHappened
        {
            get { return _irv.WhenLongestTimeHappened; }
        }

        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// Changing this after construction changes what the verifier checks. Uri and the
        /// GameObject name keep the URL chosen at construction.
        /// </summary>
        public CaptivePortalDetectionMethod CaptivePortalDetectionMethod
        {
            get { return _irv.captivePortalDetectionMethod; }
            set { _irv.captivePortalDetectionMethod = value; }
        }

        public bool IsRunning
        {
            get { return _irv.IsRunning; }
        }

        private void _irv_ErrorChangedDelegate(string error, DateTime when)
        {
            if (ErrorChangedDelegate != null)
            {
                ErrorChangedDelegate(error, when);
            }
        }

        private void _irv_longestTimeChangedDelegate(double newTime, DateTime when)
        {
            if (LongestTimeChangedDelegate != null)
            {
                LongestTimeChangedDelegate(newTime, when);
            }
        }

        /// <summary>
        /// Only statuses other than OK and RESTRICTED are logged. Subscribers receive every status
        /// change.
        /// </summary>
        private void _irv_statusChangedDelegate(NetStatus newStatus)
        {
            if (newStatus != NetStatus.OK && newStatus != NetStatus.RESTRICTED)
            {
                _logger.Info(
                    string.Format(
                        "Network Status Change: {0} - {1} - {2}",
                        _irv.customMethodURL,
                        newStatus,
                        CaptivePortalDetectionMethod
                        ),
                    false
                    );
            }
            if (StatusChangedDelegate != null)
            {
                StatusChangedDelegate(newStatus);
            }
        }

        /// <summary>
        /// The log names the URL actually in use: the custom URL under CustomMethod, otherwise the
        /// detection URL of the current method.
        /// </summary>
        private void NetworkMonitor_TimeChangedDelegate(double newTime)
        {
            if (_irv.captivePortalDetectionMethod != CaptivePortalDetectionMethod.CustomMethod)
            {
                _logger.Info(
                    string.Format(
                        "Latency in milliseconds: {0} - {1}",
                        _irv.getCaptivePortalDetectionURL(_irv.captivePortalDetectionMethod),
                        newTime
                        ),
                    false
                    );
            }
            else
            {
                _logger.Info(
                    string.Format(
                        "Latency in milliseconds: {0} - {1}",
                        _irv.customMethodURL,
                        newTime
                        ),
                    false
                    );
            }
            if (TimeChangedDelegate != null)
            {
                TimeChangedDelegate(newTime);
            }
        }

        private bool CustomMethodVerifierDelegate(WWW www, string customMethodExpectedData)
        {
            var regExp = @"^(?:(\d+)\.)?(?:(\d+)\.)?(?:(\d+)\.)?(\*|\d+)$";
            var ourMatch = Regex.Match(www.text, regExp);

            if (!(ourMatch.Success) && (www.text.Trim().ToLower() == customMethodExpectedData.ToLower()))
            {
                return true;
            }
            return (ourMatch.Success);
        }

        /// <summary>
        /// Passes when the body contains both "name" and "version" anywhere. The match is
        /// case-sensitive.
        /// </summary>
        private bool CustomMethodVerifierDelegate2(WWW www, string customMethodExpectedData)
        {
            if (www.text.Contains("name") && www.text.Contains("version"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop tolerates a missing verifier; Start does not.
        /// </summary>
        public void Stop()
        {
            if (_irv != null)
            {
                _irv.Stop();
            }
        }

        public void Start()
        {
            _irv.Start();
        }

        public float GetTimeWithoutInternetConnection()
        {
            return _irv.getTimeWithoutInternetConnection();
        }

        public void SetNetActivityTimes(float defaultReachabilityCheckPeriodSeconds,
            float netVerificationErrorRetryTimeSeconds, float netVerificationMismatchRetryTimeSeconds)
        {
            _irv.setNetActivityTimes(defaultReachabilityCheckPeriodSeconds, netVerificationErrorRetryTimeSeconds,
                netVerificationMismatchRetryTimeSeconds);
        }

        #endregion

        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, so the verifier may still run until
        /// then.
        /// </summary>
        public void Dispose()
        {
            _irv.timeChangedDelegate -= NetworkMonitor_TimeChangedDelegate;
            _irv.statusChangedDelegate -= _irv_statusChangedDelegate;
            Object.Destroy(me);
        }
    }
}
