/*
 * Central registry of preference key strings and their default values. DefaultValues maps each
 * listed key to a boxed default, and callers must unbox it as the same type: string for most keys,
 * bool for flags, int for LogUploadRetryStep and LatencyMonitorRefreshInterval, and float for the
 * network timings. Its initializer can use the constants declared below it because const values
 * are fixed at compile time. The collection initializer calls Add, so two constants sharing one
 * string would throw during type initialization. AllKeys and GetDefault both read DefaultValues,
 * so a constant left out of it is missing from AllKeys and gets the fallback in GetDefault.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Interface class to hold all of the PlayerPref keys used throughout the app. Helps prevent using duplicate keys.
    /// </summary>
    public class PreferenceKeys
    {
        // Maps key name to default value
        public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
                                                                          {
                                                                              {EngineAddress, ""},
                                                                              {LoggedInUser, ""},
                                                                              {StudentNumber, ""},
                                                                              {AppVersion, ""},
                                                                              {MediaVersion, ""},
                                                                              {LastAuthenticationTime, ""},
                                                                              {LaunchUrl, ""},
                                                                              {CachedLanguages, ""},
                                                                              {DebugLogging, false},
                                                                              {SimpleSequence, false},
                                                                              {LogUploadRetryStep, -1},
                                                                              {LogUploadRetryWaitStart, ""},
                                                                              {CachingMode, ""},
                                                                              {MenuModeStudentL1, ""},
                                                                              {MenuModeStudentLanguageSupportOptions, ""},
                                                                              {HttpsEnabled, false},
                                                                              {ProductFeature, ""},
                                                                              {DomainId, ""},
                                                                              {OnScreenLog, false},
                                                                              {AlternateProduct, ""},
                                                                              {AutomationId, ""},
                                                                              {AutomationLab, "qa-automation1.qa-lab.example"},
                                                                              {DebugSetDate, ""},
                                                                              {CloudSiteCode, ""}, 
                                                                              {DemoActivated, false},
                                                                              {NetworkReportThrobberTime, 2f},
                                                                              {NetworkReportErrorTime, 30f},
                                                                              {NetworkRequestShortTimeout, 15f},
                                                                              {NetworkRequestTimeout, 60f},
                                                                              {NetworkRequestLongTimeout, 90f},
                                                                              {HeartbeatInterval, "60"},
                                                                              {CustomBrowser, ""},
                                                                              {WebProxy, ""},
                                                                              {ProxyUser, ""},
                                                                              {ProxyPassword, ""},
                                                                              {PreviewMode, false},
                                                                              {UseUnitBasedSequence, false},
                                                                              {LatencySetDate, ""},
                                                                              {LatencyMonitorEnabled, false},
                                                                              {LatencyMonitorRefreshInterval, 30},
                                                                              {AdaptiveStreamingEnabled, false},
                                                                              {Sequence, ""}
                                                                          };

        /// <summary>
        /// Ordered list of all of the keys so they can be iterated.  
        /// </summary>
        public static List<string> AllKeys
        {
            // Copies the keys into a new list on each call, so adding to or removing from the
            // result leaves DefaultValues unchanged.
            get { return DefaultValues.Keys.ToList(); }
        }

        // PlayerPref keys

        public const string EngineAddress = "EngineAddress_sync";
        /// <summary>
        /// Lookups match the string value, not the constant's name, so renaming a constant keeps
        /// the key while editing its string changes it.
        /// </summary>
        public const string LoggedInUser = "LoggedInUser";
        public const string StudentNumber = "StudentNumber";
        public const string AppVersion = "AppVersion";
        public const string MediaVersion = "MediaVersion";
        /// <summary>
        /// Has no entry in DefaultValues, so GetDefault returns the caller's fallback for it and
        /// AllKeys leaves it out.
        /// </summary>
        public const string MediaVersionSpanish = "MediaVersionSpanish";
        public const string LastAuthenticationTime = "LastAuthenticationTime";
        /// <summary>
        /// The default comparer is case-sensitive, so this lowercase "launchUrl" does not match
        /// "LaunchUrl".
        /// </summary>
        public const string LaunchUrl = "launchUrl";
        public const string CachedLanguages = "CachedLanguages";
        public const string DebugLogging = "DebugLogging";
        /// <summary>
        /// The stored string is "SimpleSequenceEnabled", not the constant's name, so always look it
        /// up through the constant.
        /// </summary>
        public const string SimpleSequence = "SimpleSequenceEnabled";
        /// <summary>
        /// Its default is the boxed int -1, so it must be unboxed as int; casting that object to
        /// long or float throws InvalidCastException.
        /// </summary>
        public const string LogUploadRetryStep = "LogUploadRetryStep";
        public const string LogUploadRetryWaitStart = "LogUploadRetryWaitStart";
        public const string CachingMode = "CachingMode";
        public const string MenuModeStudentL1 = "MenuModeStudentL1";
        public const string MenuModeStudentLanguageSupportOptions = "MenuModeStudentLanguageSupportOptions";
        /// <summary>
        /// Stored as "EnableHttps", with the words reversed from the constant's name; its default
        /// is false.
        /// </summary>
        public const string HttpsEnabled = "EnableHttps";
        public const string ProductFeature = "ProductFeature";
        public const string DomainId = "DomainId";
        public const string PreviewMode = "PreviewMode";
        /// <summary>
        /// Stored as "LogOnScreen", which differs from the constant's name; its default is false.
        /// </summary>
        public const string OnScreenLog = "LogOnScreen";
        public const string AlternateProduct = "AlternateProduct";
        public const string DebugSetDate = "DebugLoggingSetDate";
        public const string CloudSiteCode = "CloudSiteCode_sync";
        public const string DemoActivated = "DemoActivated";

        /// <summary>
        /// The stored string ends in a capital "ID", which a case-sensitive lookup treats as
        /// distinct from "AutomationId".
        /// </summary>
        public const string AutomationId = "AutomationID";
        /// <summary>
        /// The automation lab's host (and port), which the lab client and its logger call.
        /// </summary>
        public const string AutomationLab = "AutomationLab";
        /// <summary>
        /// Not listed in DefaultValues, so GetDefault returns the caller's fallback for it.
        /// </summary>
        public const string MediaServerString = "MediaServers";
        
        /// <summary>
        /// Its default 2f is a boxed float: (float)GetDefault(NetworkReportThrobberTime, 0f) yields
        /// 2, while a direct (double) or (int) cast of the object throws.
        /// </summary>
        public const string NetworkReportThrobberTime = "Network.Report.ThrobberTime";
        public const string NetworkReportErrorTime    = "Network.Report.ErrorTime";

        /// <summary>
        /// The three request timeouts default to 15f, 60f and 90f, in that rising order, and each
        /// must be unboxed as float.
        /// </summary>
        public const string NetworkRequestShortTimeout = "Network.Request.ShortTimeout";
        public const string NetworkRequestTimeout      = "Network.Request.Timeout";
        public const string NetworkRequestLongTimeout  = "Network.Request.LongTimeout";

        /// <summary>
        /// Unlike the other numeric settings its default is the string "60", so it must be read as
        /// a string and parsed: int.Parse((string)GetDefault(HeartbeatInterval, "0")) gives 60.
        /// </summary>
        public const string HeartbeatInterval = "HeartbeatInterval";

        public const string UseUnitBasedSequence = "UseUnitBasedSequence";

        /// <summary>
        /// Has no DefaultValues entry, so it is absent from AllKeys and resolves to the fallback in
        /// GetDefault.
        /// </summary>
        public const string DeviceIdentifier = "DeviceIdentifier";

        /// <summary>
        /// Lookups must go through this constant, since its stored string differs from the
        /// constant's name.
        /// </summary>
        public const string LatencySetDate = "LatencySetData";
        public const string LatencyMonitorEnabled = "LatencyMonitorEnabled";
        /// <summary>
        /// Defaults to the boxed int 30, not a float like the network timings, and is stored under
        /// "LatencyMonitorRefreshMonitor".
        /// </summary>
        public const string LatencyMonitorRefreshInterval = "LatencyMonitorRefreshMonitor";

        /// <summary>
        /// Defaults to false and is stored under the string with the "_sync" suffix.
        /// </summary>
        public const string AdaptiveStreamingEnabled = "AdaptiveStreamingEnabled_sync";

        // Sequence
        public const string Sequence = "Sequence";

        // Debugging
        public const string CustomBrowser = "CustomBrowser";
        /// <summary>
        /// The proxy settings each default to an empty string.
        /// </summary>
        public const string WebProxy = "WebProxy";
        public const string ProxyUser = "ProxyUser";
        public const string ProxyPassword = "ProxyPassword";

        /// <summary>
        /// Returns the boxed default for key, or unknownKeyFallback unchanged when DefaultValues
        /// has no entry; GetDefault(DeviceIdentifier, "none") returns "none".
        /// </summary>
        public static object GetDefault(string key, object unknownKeyFallback)
        {
            object val;
            // A null key makes TryGetValue throw ArgumentNullException instead of returning the
            // fallback.
            return DefaultValues.TryGetValue(key, out val) ? val : unknownKeyFallback;
        }
    }
}
