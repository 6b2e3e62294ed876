/*
 * Buffers log entries in a static queue shared by every instance and sends them through a log
 * transmitter from Update while the network is reachable. Messages are filtered by a level
 * threshold (Warning by default, Debug when the DebugLogging preference is set), capped at 500
 * entries, and stamped with session, user, site, engine, device and platform details. A failed
 * send stores a start time and step in preferences, and later Update calls wait for a delay
 * computed by RetryBackoff before sending again. Outside the web player, Dispose writes unsent
 * entries to Log.xml in persistent storage and the constructor reads them back and deletes the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.ServerCommunication;
using QuaviTix;
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using Lanvania.WordGen.Utilities;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.WireEntities;
using UnityEngine;
using ILogger = ValneRex.Framework.ILogger;
using NetworkReachability = ValneRex.Enum.NetworkReachability;

namespace Lanvania.Framework
{
    public class UploadLogger : ComponentBase, ILogger
    {
        /// <summary>
        /// Dirty flag, set whenever entries are queued or reloaded; an upload or save clears it
        /// only when it removed every queued entry, and SaveToPersistentStorage writes nothing
        /// while it is false.
        /// </summary>
        protected static bool UploadQueueNeedsSaving;
        /// <summary>
        /// Static, so all instances share one queue; the list itself is the lock object for every
        /// read-modify step.
        /// </summary>
        protected static List<LogEntry> UploadQueue = new List<LogEntry>();
        
        private const string LogName = "Unity";
        private const string LogFileName = "Log.xml";
        private const int DefaultMaxCacheEntries = 500;
        /// <summary>
        /// With 0, Upload sends as soon as at least one entry is queued, because the guard returns
        /// only when Count &lt;= 0.
        /// </summary>
        private const int DefaultNumEntriesToHoldBeforeSending = 0;
        private const string DefaultAppName = "IL.Unity";
        private const int RandomSeedMs = 5000;
        private const int MinWaitBeforeSendMs = 0;
        /// <summary>
        /// Messages whose level compares greater than this threshold are dropped unless forced.
        /// </summary>
        protected LogLevel _logLevelThreshold = LogLevel.Warning;
        protected string _appname = String.Empty;
        private readonly int _numEntriesToHoldBeforeSending;
        private readonly int _maxCacheEntries;
        private readonly double _waitBeforeSendPeriodMs;
        private readonly ILogger _logger;
        private readonly IPreferences _preferences;
        private readonly IApplication _application;
        private readonly IFile _file;
        private readonly IAuthenticationInfo _authenticationInfo; 
        private readonly ISessionData _sessionData;
        private readonly ILogTransmitter _logTransmitter;
        /// <summary>
        /// True only when an engine address or cloud site code preference existed at construction;
        /// without either, entries still queue but Upload never sends them.
        /// </summary>
        private readonly bool _readyToLog;
        /// <summary>
        /// Once the stored step exceeds this, the wait is fixed at RetryBackoffEndTimeMs instead of
        /// being computed.
        /// </summary>
        public const int RetryBackoffSteps = 13;
        public const int RetryBackoffEndTimeMs = 10 * 60 * 1000; // 10 minutes  
        
        public UploadLogger(GameObjectBase gameObject, IRandomFactory rand, IPreferences preferences, ILogTransmitter logTransmitter, IApplication application, ISessionData sessionData, ILogger logger,IFile file, IAuthenticationInfo authenticationInfo)
            : base(gameObject)
        {
            // Each instance gets its own base delay, MinWaitBeforeSendMs plus
            // rand.Next(RandomSeedMs), which is passed to RetryBackoff.
            _waitBeforeSendPeriodMs = MinWaitBeforeSendMs + rand.Next(RandomSeedMs);
            _numEntriesToHoldBeforeSending = DefaultNumEntriesToHoldBeforeSending;
            _maxCacheEntries = DefaultMaxCacheEntries;
            _appname = DefaultAppName;
            _application = application;
            _preferences = preferences;
            _sessionData = sessionData;
            _logger = logger;
            _file = file;
            _authenticationInfo = authenticationInfo;
            _logTransmitter = logTransmitter;

            if (_application.IsWebPlayer)
            {
                var appUrl = _application.AbsoluteUrl;
                _logger.DebugFormat("UploadLogger: SrcValue: {0}, AbsoluteUrl: '{1}'", _application.SrcValue, appUrl);

                // On the web player this only adds a debug trace; the later HasKey check sets the
                // same threshold on every platform.
                if (_preferences.GetBoolean("DebugLogging"))
                {
                    _logLevelThreshold = LogLevel.Debug;
                    _logger.Debug("UploadLogger: Setting log level threshold to debug.");
                }
            }

            // Readiness is decided once here; setting these preferences later does not enable
            // uploading for this instance.
            if (!string.IsNullOrEmpty(_preferences.GetString("EngineAddress_sync")) || !string.IsNullOrEmpty(_preferences.GetString("CloudSiteCode_sync")))
            {
                _readyToLog = true;
            }

            if (_preferences.HasKey("DebugLogging") && _preferences.GetBoolean("DebugLogging"))
            {
                _logLevelThreshold = LogLevel.Debug;
            }

            // Entries saved by a previous run are queued before any new logging.
            LoadFromPersistentStorage();
        }

        public static void ClearUploadQueue()
        {
            // Shared queue, so this empties it for every instance.
            UploadQueue.Clear();
        }

        public static int UploadQueueCount
        {
            get { return UploadQueue.Count; }
        }


        public int MaxCacheEntries
        {
            get { return _maxCacheEntries; }
        }

        public string AppName
        {
            get { return _appname; }
        }

        private bool IsDisposed { get; set; }

        public override void Dispose()
        {
            Dispose(true);
           GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            try
            {
                // IsDisposed is set in finally, so a repeated Dispose does nothing even if saving
                // threw.
                if (!IsDisposed)
                {
                    if (isDisposing)
                    {
                        SaveToPersistentStorage();
                    }
                }
            }
            finally
            {
                IsDisposed = true;
            }
        }

        protected override void Update()
        {
            base.Update();

            // Called every frame while reachable; the guards in Upload make most calls return at
            // once.
            if (_application.InternetReachability != NetworkReachability.NotReachable)
            {
                Upload();
            }
        }
         
        private void Upload()
        {
            // Skips when logging is not ready, the queue is empty or not above the hold count, or
            // the transmitter is busy.
            if (!_readyToLog || !UploadQueue.Any() || UploadQueue.Count <= _numEntriesToHoldBeforeSending ||
                !_logTransmitter.ReadyToSend)
            {
                return;
            }

            int retryWaitPeriodStep = 0;

            // Retry state lives in preferences, so a pending backoff survives until
            // OnApplicationQuit or a successful send resets it.
            var retryWaitPeriodStart = _preferences.GetString("LogUploadRetryWaitStart");
            DateTime retryStart;
            // Parsed with the invariant culture to match how the failure paths below write the
            // start time.
            if (!String.IsNullOrEmpty(retryWaitPeriodStart) && DateTime.TryParse(retryWaitPeriodStart, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out retryStart))
            {
                retryWaitPeriodStep = _preferences.GetInt("LogUploadRetryStep");
                TimeSpan wait;
                // Only wait for the cap time
                if (retryWaitPeriodStep > RetryBackoffSteps)
                    wait = new TimeSpan(0, 0, 0, 0, RetryBackoffEndTimeMs);
                else
                {
                    // For steps 0 through 13 the delay comes from RetryBackoff, given the base
                    // wait, 13 steps, the 10-minute end time, the current step and 6; its Next
                    // value is cast to whole milliseconds.
                    var retryBackoff =
                        new RetryBackoff(_waitBeforeSendPeriodMs, RetryBackoffSteps, RetryBackoffEndTimeMs,
                            retryWaitPeriodStep, 6);


                    wait = new TimeSpan(0, 0, 0, 0, (int) retryBackoff.Next);
                }

                var passed = DateTime.Now.Subtract(retryStart);
                // Returning early leaves the stored step and start time untouched, so the next
                // Update repeats this check.
                if (passed < wait)
                {
                    // We need to wait at least this much to retry                    
                    return;
                }

                _logger.DebugFormat("UploadLogger: Waited {0}m, {1}s, {2}ms to retry upload.", wait.Minutes, wait.Seconds,
                    wait.Milliseconds);
                // The step grows only once a wait has elapsed and is saved only if this attempt
                // fails: stored 13 becomes 14, and from then on every wait is the fixed 10 minutes
                // with the step no longer increasing.
                if (retryWaitPeriodStep <= RetryBackoffSteps)
                    retryWaitPeriodStep++;
            }

            _logger.DebugFormat("UploadLogger: Upload: Starting log upload at {0}", DateTime.Now);
            LogEntry[] entries;
            // A snapshot is sent so entries added during transmission stay queued.
            lock (UploadQueue)
            {
                entries = UploadQueue.ToArray();
            }
            try
            {
                _logTransmitter.TransmitLogEntries(entries)
                    .ContinueWith(task =>
                    {
                        if (!task.IsFaulted)
                        {
                            lock (UploadQueue)
                            {
                                // If only the snapshot entries are still queued the dirty flag is
                                // cleared; entries added meanwhile keep it set.
                                if (UploadQueue.Count() == entries.Length)
                                {
                                    UploadQueueNeedsSaving = false;
                                }
                                // Removes from the front, the position of the snapshot, since new
                                // entries are appended at the end.
                                UploadQueue.RemoveRange(0, entries.Length);
                            }
                            _logger.DebugFormat("UploadLogger: Finished log upload successfully at {0}", DateTime.Now);
                            // Reset the retry-backoff period.                          
                            SaveRetryWaitPeriodInfo(String.Empty, 0);
                        }
                        else
                        {
                            _logger.ErrorFormat(
                                "UploadLogger: UploadEntries: ProcessRequest failed: Error: {0}, stack trace: {1}",
                                task.Exception.Message, task.Exception.StackTrace);
                            // The first failure has no stored start time, so step 0 is saved;
                            // after its wait the step becomes 1, and another failure saves 1.
                            SaveRetryWaitPeriodInfo(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture), retryWaitPeriodStep);
                        }

                    }, TaskContinuationOptions.ExecuteSynchronously);
            }
            catch (Exception x)
            {
                _logger.ErrorFormat("UploadLogger: UploadEntries: Unhandled exception: Error: {0}, stack trace: {1}",
                    x.Message, x.StackTrace);
                // A synchronous throw from the transmitter is treated like a failed send and
                // starts or continues the backoff.
                SaveRetryWaitPeriodInfo(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture), retryWaitPeriodStep);
            }
        }

        private void SaveRetryWaitPeriodInfo(String waitStartTime, int retryWaitPeriodStep)
        {
            // An empty start time is what Upload reads as no backoff pending.
            _preferences.SetString("LogUploadRetryWaitStart", waitStartTime);
            _preferences.SetInt("LogUploadRetryStep", retryWaitPeriodStep);
        }

        public override void OnApplicationQuit()
        {
            _logger.Debug("UploadLogger: OnApplicationQuit: Resetting retry-backoff period.");
            // Clearing the retry state lets the next launch send without waiting.
            SaveRetryWaitPeriodInfo(String.Empty, 0);
            base.OnApplicationQuit();
        }

        protected void SaveToPersistentStorage()
        {
            // we shouldn't save to persistent storage in webplayer
            if (_application.IsWebPlayer)
            {
                return;
            }

            LogEntry[] nonUploadedEntries;
            lock (UploadQueue)
            {
                nonUploadedEntries = UploadQueue.ToArray();
            }
            // Writes only when entries exist and something changed since the last upload or save.
            if (nonUploadedEntries.Any() && UploadQueueNeedsSaving)
            {
                try
                {
                    string path = System.IO.Path.Combine(_application.PersistentDataPath, LogFileName);
                    
                    using (var s = _file.OpenWrite(path))
                    {
                        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof (LogEntry[]));
                        xmlSerializer.Serialize(s, nonUploadedEntries);
                    }

                    lock (UploadQueue)
                    {
                        if(UploadQueue.Count() == nonUploadedEntries.Length)
                        {
                            UploadQueueNeedsSaving = false;
                        }
                        // Saved entries leave memory, so until the next load they exist only in
                        // the file.
                        UploadQueue.RemoveRange(0, nonUploadedEntries.Length);
                    }
                    _logger.DebugFormat("UploadLogger: Saved {0} entries to persistent storage {1} at {2}.", nonUploadedEntries.Length, path, DateTime.Now);
                }
                catch (Exception x)
                {
                    _logger.ErrorFormat("UploadLogger: Unable to save logs to local storage. Exception: {0}, stack : {1}", x.Message, x.StackTrace);
                }
            }
        }

        protected void LoadFromPersistentStorage()
        {
            // we shouldn't read from persistent storage in webplayer
            if (_application.IsWebPlayer)
            {
                return;
            }

            try
            {
                string path = System.IO.Path.Combine(_application.PersistentDataPath, LogFileName);
                if (_file.Exists(path))
                {
                    LogEntry[] records;
                    using (var s = _file.OpenRead(path))
                    {
                        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof (LogEntry[]));
                        // A null XmlResolver stops the reader from resolving external resources
                        // while reading the file.
                        records = (LogEntry[]) xmlSerializer.Deserialize(new System.Xml.XmlTextReader(s) { XmlResolver = null });
                    }
                    // The file is deleted once read, before entries are queued, so each saved set
                    // is loaded at most once.
                    _file.Delete(path);

                    lock (UploadQueue)
                    {
                        // Only entries passing the current threshold are reused, and only as many
                        // as free slots: with 480 queued and a cap of 500, at most 20 are taken.
                        var resueEntries = records.Where(PassesThreshold).Take(_maxCacheEntries - UploadQueue.Count).ToList();
                        UploadQueue.AddRange(resueEntries);
                        _logger.DebugFormat("UploadLogger: Loaded {0} entries from persistent storage {1}.", resueEntries.Count, path);
                        // Marked dirty so reloaded entries are written out again at dispose if
                        // they are not sent first.
                        UploadQueueNeedsSaving = true;
                    }
                }
            }
            catch (Exception x)
            {
                // Not really a problem if this fails, it just means don't load the old log records
                if (!x.Message.ToLower().Contains("value cannot be null"))
                {
                    // For any failure whose message lacks "value cannot be null" the file is
                    // deleted, so the same file is not read again on the next launch.
                    string path = System.IO.Path.Combine(_application.PersistentDataPath, LogFileName);
                    _logger.DebugFormat("UploadLogger: Deleting old log file {0} from persistent storage.", path);
                    _file.Delete(path);
                }
                _logger.ErrorFormat("UploadLogger: Unable to read logs from local storage. Exception: {0}, stack : {1}", x.Message, x.StackTrace);
            }
        }

        internal virtual void AddEntry(LogEntry entry)
        {
            lock (UploadQueue)
            {
                // A full queue drops the new entry and keeps the older ones.
                if (UploadQueue.Count >= _maxCacheEntries)
                {
                    return;
                }
                UploadQueue.Add(entry);
                UploadQueueNeedsSaving = true;
            }
        }

        internal void AddEntry(string message, LogLevel level, bool force = false, int? measurement = null)
        {
            // force bypasses the threshold; the 500-entry cap still applies.
            if ((!force && _logLevelThreshold < level))
            {
                return;
            }

            // LogLevel maps to Severity; Info and any level not listed, such as Trace, become
            // Severity.Info.
            var severity = level == LogLevel.Debug ? Severity.Debug : (level == LogLevel.Warning ? Severity.Warning : (level == LogLevel.Error ? Severity.Error : (level == LogLevel.Fatal ? Severity.FatalError : Severity.Info)));
            AddEntry(new LogEntry
            {
                Message = message,
                SessionId = GetSessionId(),
                ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
                TimeStamp = DateTime.UtcNow,
                Username = GetUser(),
                SiteCode = GetSiteCode(),
                EngineAddress = GetEngineAddress(),
                Severity = severity,
                Platform = GetPlatform(),
                OperatingSystem = _application.OperatingSystem,
                DeviceModel = _application.DeviceModel,
                Measurement = measurement,
                Version = _preferences.GetString("AppVersion").Trim(),
                DeviceId = GetDeviceId()
            });

        }

        private string GetSessionId()
        {
            // Only a null session object gives the placeholder; otherwise SessionId is converted
            // to text.
            return _sessionData == null ? "NotInSession" : _sessionData.SessionId.ToString();
        }

        private string GetDeviceId()
        {
            return string.IsNullOrEmpty(_preferences.GetString("DeviceIdentifier"))
                ? "DeviceIdNotSet"
                : _preferences.GetString("DeviceIdentifier");
        }

        private string GetUser()
        {
            return string.IsNullOrEmpty(_authenticationInfo.LoggedInUser) ? "NotLoggedIn" : _authenticationInfo.LoggedInUser;
        }

        private string GetSiteCode()
        {
            var siteCode = _preferences.GetString("CloudSiteCode_sync");
            // Empty values become null, so entries carry no site code rather than an empty one.
            return string.IsNullOrEmpty(siteCode) ? null : siteCode;
        }

        private string GetEngineAddress()
        {
            var engineAddress = _preferences.GetString("EngineAddress_sync");
            return string.IsNullOrEmpty(engineAddress) ? null : engineAddress; 
        }

        private Platform? GetPlatform()
        {
            // The first matching flag wins, in this order, so a device reporting several flags
            // gets the earliest; Unknown is returned when none match.
            if (_application.IsIPad)
            {
                return Platform.Ios;
            }
            if (_application.IsWebPlayer)
            {
                return Platform.Web;
            }
            if (_application.IsChromeBook)
            {
                return Platform.Chromebook;
            }
            if (_application.IsAndroid)
            {
                return Platform.Android;
            }
            if (_application.IsStandaloneWindows)
            {
                return Platform.Standalone;
            }
            if (_application.IsEditor)
            {
                return Platform.Editor;
            }
            if (_application.IsWebGL)
            {
                return Platform.WebGL;
            }
            if (_application.IsMetro)
            {
                return Platform.Metro;
            }
            if (_application.IsStandaloneOSX)
            {
                return Platform.Osx;
            }



            return Platform.Unknown;
        }

        public void Exception(Exception e)
        {
            // Recorded only if Error passes the threshold; the entry carries no Message,
            // SessionId, OperatingSystem or DeviceModel, and uses local time rather than UTC.
            if (_logLevelThreshold < LogLevel.Error)
            {
                return;
            }

            AddEntry(new LogEntry
            {
                Platform = GetPlatform(),
                Exception = e.ToString(),
                Severity = Severity.Error,
                ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
                TimeStamp = DateTime.Now,
                Username = GetUser(),
                SiteCode = GetSiteCode(),
                EngineAddress = GetEngineAddress(),
                Version = _preferences.GetString("AppVersion").Trim(),
                DeviceId = GetDeviceId()
            });
        }

        public void Error(string message)
        {
            AddEntry(message, LogLevel.Error);
        }

        public void ErrorMeasurement(string message, int measurement)
        {
            // The Error, Warning and Info measurement variants force the entry past the threshold;
            // DebugMeasurement does not.
            AddEntry(message, LogLevel.Error, true, measurement);
        }

        public void ErrorFormat(string message, params object[] args)
        {
            Error(String.Format(message, args));
        }

        public void Warning(string message)
        {
            AddEntry(message, LogLevel.Warning);
        }

        public void WarningMeasurement(string message, int measurement)
        {
            AddEntry(message, LogLevel.Warning, true, measurement);
        }

        public void WarnFormat(string message, params object[] args)
        {
            Warning(String.Format(message, args));
        }

        /// <summary>
        /// forceUpload is passed through as force, so it bypasses the threshold for this message.
        /// </summary>
        public void Info(string message, bool forceUpload = false)
        {
            AddEntry(message, LogLevel.Info, forceUpload);
        }

        public void InfoMeasurement(string message, int measurement)
        {
            AddEntry(message, LogLevel.Info, true, measurement);
        }

        public void InfoFormat(string message, params object[] args)
        {
            Info(String.Format(message, args));
        }

        public void Debug(string message)
        {
            AddEntry(message, LogLevel.Debug);
        }

        public void DebugMeasurement(string message, int measurement)
        {
            AddEntry(message, LogLevel.Debug, false, measurement);
        }

        public void DebugFormat(string message, params object[] args)
        {
            Debug(String.Format(message, args));
        }

        public void ForceLogToEngine(LogLevel logLevel, string message, int? measurement = null)
        {
            // Fatal is logged as Error, and Trace is renamed Debug so the forced entry below uses
            // Debug severity.
            switch (logLevel)
            {
                case LogLevel.Fatal:
                case LogLevel.Error:
                    if (measurement == null)
                        Error(message);
                    else
                        ErrorMeasurement(message, (int) measurement);
                    break;
                case LogLevel.Warning:
                    if (measurement == null)
                        Warning(message);
                    else
                        WarningMeasurement(message, (int) measurement);
                    break;
                case LogLevel.Info:
                    if (measurement == null)
                        Info(message);
                    else
                        InfoMeasurement(message, (int) measurement);
                    break;
                case LogLevel.Trace:
                case LogLevel.Debug:
                    logLevel = LogLevel.Debug;
                    if (measurement == null)
                        Debug(message);
                    else
                        DebugMeasurement(message, (int) measurement);
                    break;
            }

            // When the level is filtered and no measurement was given, the message is added again
            // with force; with threshold Warning, ForceLogToEngine(Info, msg) is dropped by Info
            // and then queued here once. Levels that pass the threshold are recorded only by the
            // call above.
            if (_logLevelThreshold < logLevel && measurement == null)
            {
                AddEntry(message, logLevel, true);
            }
        }

        public void LogSystemInfo()
        {
            // Sent straight to the entry overload, so it ignores the threshold and is limited only
            // by the cap; hardware details come from Unity's SystemInfo and Application.platform.
            AddEntry(new LogEntry
            {
                Severity = Severity.Info,
                Message = "System Info",
                TimeStamp = DateTime.UtcNow,
                Username = GetUser(),
                SiteCode = GetSiteCode(),
                EngineAddress = GetEngineAddress(),
                Version = _preferences.GetString("AppVersion").Trim(),
                Ram = SystemInfo.systemMemorySize,
                CpuModel = SystemInfo.processorType,
                CpuSpeed = SystemInfo.processorFrequency,
                CpuCores = SystemInfo.processorCount,
                GpuVendor = SystemInfo.graphicsDeviceVendor,
                GpuVersion = SystemInfo.graphicsDeviceVersion,
                ShaderGenerations = SystemInfo.graphicsShaderLevel,
                OsArchitecture = Application.platform                
            });
        }
        private bool PassesThreshold(LogEntry e)
        {
            // Compares the entry's Severity as an integer with the threshold's LogLevel integer,
            // so the result depends on both enums using the same numbering.
            return (int) e.Severity <= (int) _logLevelThreshold;
        }
    }
}
