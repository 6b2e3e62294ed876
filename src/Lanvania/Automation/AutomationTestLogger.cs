/*
 * Sends automation test log lines to a remote lab service over HTTP while also serving as the
 * program's ILogger. The Error, Warning, Info and Debug methods feed a Post* helper, which drops
 * the text when Connected is false or when it matches the last text sent, adds a millisecond
 * timestamp and passes it to PostToLog. LogToClient and LogToClientDb post to a client endpoint
 * instead and skip the Connected check. Each request raises HttpCount and PostDoneTask lowers it
 * on completion, so IsLoggingDone tells a caller when all posts have finished. Failed posts go to
 * the wrapped logger, not back over HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using UnityEngine;

namespace Lanvania.Automation
{
    public class AutomationTestLogger : ILogger
    {
        /// <summary>
        /// Wrapped logger, used for local output: failed-post reports from PostError and the Debug
        /// echo in LogToClient and LogToClientDb.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IRestClientFactory _restClientFactory;
        private readonly IPreferences _preferences;

        /// <summary>
        /// Injected clock used for the timestamp prefix; _knownPoint and DeviceLog.RunDateTime use
        /// the system clock instead.
        /// </summary>
        private IDateTime _dateTime;

        private string _logFileName = string.Empty;
        /// <summary>
        /// Starts as http. On a MetroPlayerX64 platform, the first read of RestService switches it
        /// to https, and it stays that way.
        /// </summary>
        private string _protocal = "http://";
        /// <summary>
        /// Last text posted, shared by every level and by LogToClient and LogToClientDb. Error("x")
        /// followed by Warning("x") posts only once, while "x", "y", "x" posts three times.
        /// </summary>
        private string _prevoiusMessage = string.Empty;

        public bool IsLoggingDone
        {
            get
            {
                // True when no post is in flight. After two posts are sent, HttpCount is 2, and
                // this reads true again only after both completions have run PostDoneTask.
                return HttpCount == 0;
            }
        }

        /// <summary>
        /// Midnight at the start of the day the logger is built, taken from the system clock;
        /// LogOrderFormat measures from this point.
        /// </summary>
        public DateTime _knownPoint = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        /// <summary>
        /// Starts disconnected and non-verbose, then applies any "auto-logfile" and
        /// "auto-connected" entries from Persistent.ActivitySpecific; every other key is ignored.
        /// Boolean.Parse accepts only "true" or "false" in any letter case and throws
        /// FormatException for anything else, and that exception leaves the constructor.
        /// </summary>
        public AutomationTestLogger(ILogger logger, IRestClientFactory restClientFactory, IDateTime dateTime,IApplication app, IPreferences preferences)
        {
            _logger = logger;
            _preferences = preferences;
            _dateTime = dateTime;

            HttpCount = 0;
            _restClientFactory = restClientFactory;
            Connected = false;
            Verbose = false;

            if (Persistent.ActivitySpecific != null) {
                foreach (var item in Persistent.ActivitySpecific) {
                    if (item.Key.StartsWith ("auto-")) {
                        switch (item.Key) {
                        case "auto-logfile":
                            LogFileName = item.Value;
                            break;

                        case "auto-connected":
                            Connected = Boolean.Parse (item.Value);
                            break;
                        }
                    }
                }
            }
        }

        private string RestService
        {
            get
            {
                if (Application.platform == RuntimePlatform.MetroPlayerX64)
                    _protocal = "https://";

                return string.Format("{0}{1}/api",
                                     _protocal,
                                     _preferences.GetString(PreferenceKeys.AutomationLab));
            }
        }

        public string LogFileName
        {
            // A null or empty value falls back to the fixed name, so every post carries some file
            // name.
            get { return string.IsNullOrEmpty(_logFileName) ? "DebuggingLogFile" : _logFileName; }
            set { _logFileName = value; }
        }

        public bool Connected { get; set; }

        /// <summary>
        /// Number of requests sent whose completion has not yet run; outside code sees it only
        /// through IsLoggingDone.
        /// </summary>
        private int HttpCount { get; set; }

        public bool Verbose { get; private set; }

        private string LogOrderFormat
        {
            get
            {
                // Whole milliseconds since _knownPoint, with no decimals. At 01:00:00.250 on the
                // same day this gives "3600250". The count keeps growing past the next midnight
                // rather than starting over.
                return string.Format("{0:F0}", (_dateTime.Now - _knownPoint).TotalMilliseconds);
            }
        }

        /// <summary>
        /// Posts the message and the stack trace as two separate error lines, and each one goes
        /// through the Connected and repeat checks on its own.
        /// </summary>
        public void Exception(Exception exception)
        {
            Error(string.Format("Exception: {0}", exception.Message));
            Error(string.Format("Stack Trace: {0}", exception.StackTrace));
        }

        public void Error(string message)
        {
            PostError(message);
        }

        public void ErrorMeasurement(string message, Int32 measurement)
        {
            Error(message + " Measurement: " + measurement);
        }

        public void ErrorFormat(string message, params object[] args)
        {
            // Formatting happens before the Connected check, so a format string that does not
            // match its arguments throws FormatException even when nothing would be posted.
            PostError(String.Format(message, args));
        }

        public void Warning(string message)
        {
            PostWarning(message);
        }

        public void WarningMeasurement(string message, Int32 measurement)
        {
            Warning(message + " Measurement: " + measurement);
        }

        public void WarnFormat(string message, params object[] args)
        {
            PostWarning(String.Format(message, args));
        }

        public void Info(string message, bool forceUpload = false)
        {
            PostInfo(message);
        }

        public void InfoMeasurement(string message, Int32 measurement)
        {
            Info(message + " Measurement: " + measurement);
        }

        public void InfoFormat(string message, params object[] args)
        {
            PostInfo(String.Format(message, args));
        }

        public void Debug(string message)
        {
            if (Verbose)
                PostDebug(message);
        }

        public void DebugMeasurement(string message, Int32 measurement)
        {
            Debug(message + " Measurement: " + measurement);
        }

        public void DebugFormat(string message, params object[] args)
        {
            if (Verbose)
                PostDebug(String.Format(message, args));
        }

        public void ForceLogToEngine(LogLevel logLevel, string message, int? measurement = null)
        {

        }

        public void LogSystemInfo()
        {

        }

        /// <summary>
        /// Posts only when logtohttp is true. Debug and DebugFormat call it with the default false,
        /// so their text is not sent.
        /// </summary>
        private void PostDebug(string message, bool logtohttp = false)
        {
            if (Connected && logtohttp && _prevoiusMessage != message)
            {
                PostToLog(string.Format("{0} - Debug: {1}", LogOrderFormat, message), LogFileName);
                _prevoiusMessage = message;
            }
        }

        private void PostInfo(string message, bool logtohttp = true)
        {
            if (Connected && logtohttp && _prevoiusMessage != message)
            {
                PostToLog(string.Format("{0} - {1}", LogOrderFormat, message), LogFileName);
                _prevoiusMessage = message;
            }
        }

        private void PostWarning(string message, bool logtohttp = true)
        {
            if (Connected && logtohttp && _prevoiusMessage != message)
            {
                PostToLog(string.Format("{0} - Warning: {1}", LogOrderFormat, message), LogFileName);
                _prevoiusMessage = message;
            }
        }

        /// <summary>
        /// With logtohttp false, the text goes to the wrapped logger's Error instead. PostDoneTask
        /// relies on this so that a failed post is not answered with another post. With logtohttp
        /// true but disconnected, or with a repeated text, nothing happens.
        /// </summary>
        private void PostError(string message, bool logtohttp = true)
        {
            if (Connected && logtohttp && _prevoiusMessage != message)
            {
                PostToLog(string.Format("{0} - Error: {1}", LogOrderFormat, message), LogFileName);
                _prevoiusMessage = message;
            }
            else if (!logtohttp)
            {
                _logger.Error(message);
            }
        }

        private void PostToLog(string message, string logFileName)
        {
            // Escapes the whole URL string; the message itself travels in the body, not in the
            // URL.
            var uri = Uri.EscapeUriString(RestService + "/ToLog");
            // Only the message passes through EscapeXML; the file name goes into the body as
            // given.
            var content = "<LogModel><LogFile>" + logFileName + "</LogFile>" + "<Content>" + EscapeXML(message) +
                          "</Content></LogModel>";
            var headers = new Dictionary<string, string> { { "Content-Type", "application/xml; charset=utf-8" } };
            var request = _restClientFactory.Create(HttpVerb.POST, uri, content, headers);
            request.AddHeader("Accept", "application/xml");

            // Counted before Execute so IsLoggingDone reads false from the moment the request
            // exists; the catch below undoes the increment.
            HttpCount += 1;

            try
            {
                // When the request completes, PostDoneTask lowers HttpCount again.
                request.Execute().ContinueWith(PostDoneTask,
                                               QuaviTix.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            }
            catch (Exception)
            {
                // Only a throw from Execute itself lands here. The count is restored, and the
                // caught exception is replaced by a new one that reports the current count, so the
                // caught exception's type and stack do not reach the caller.
                HttpCount -= 1;
                throw new Exception(string.Format("@@@ Exception thrown executing PostDoneTask; HttpCount: {0}", HttpCount));
            }
        }

        private string EscapeXML(string content)
        {
            // Ampersands are replaced first. If they were replaced later, they would re-escape the
            // entities just added, turning "<" into "&amp;lt;".
            content = content.Replace("&", "&amp;");
            content = content.Replace("<", "&lt;");
            content = content.Replace(">", "&gt;");
            content = content.Replace("\"", "&quot;");
            content = content.Replace("'", "&apos;");

            return content;
        }

        private void PostToClientLog(string message, string machineName)
        {
            var headers = new Dictionary<string, string> { { "Content-Type", "application/xml; charset=utf-8" } };
            // The machine name becomes the last path segment, for example
            // ".../api/ToClientLog/PC1".
            var uri = Uri.EscapeUriString(string.Format(RestService + "/ToClientLog/{0}", machineName));
            var content = "<LogModel><Content>" + EscapeXML(message) + "</Content></LogModel>";

            var request = _restClientFactory.Create(HttpVerb.POST, uri, content, headers);
            request.AddHeader("Accept", "application/xml");

            HttpCount += 1;

            try
            {
                request.Execute().ContinueWith(PostDoneTask,
                                               QuaviTix.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            }
            catch (Exception)
            {
                HttpCount -= 1;
                throw new Exception(string.Format("@@@ Exception thrown executing PostDoneTask; HttpCount: {0}", HttpCount));
            }
        }

        public void LogToClient(string message, string machineName, bool logtohttp = true, bool logtounity = true)
        {
            // Always echoed to the wrapped logger. Posting does not depend on Connected, only on
            // logtohttp and the shared repeat check.
            _logger.Debug(string.Format("ToClientLog {0} - {1}", machineName, message));

            if (logtohttp && _prevoiusMessage != message)
            {
                PostToClientLog(string.Format("{0} - {1}", LogOrderFormat, message), machineName);
                _prevoiusMessage = message;
            }
        }

        public struct DeviceLog
        {
            public int DeviceLogId { get; set; }
            public string DeviceName { get; set; }
            public string ActivityName { get; set; }
            public int Dataset { get; set; }
            public string TestMode { get; set; }
            public DateTime RunDateTime { get; set; }
            public string ClientVersion { get; set; }
            public bool FirstActivity { get; set; }
            public bool ManualRun { get; set; }
            public string Text { get; set; }
            public string TestType { get; set; }
        }

        /// <summary>
        /// Packs the arguments into a DeviceLog and posts it as serialized XML to ToClientLog, with
        /// no machine segment in the URL. Like LogToClient, it ignores Connected and shares the
        /// repeat check with every other post.
        /// </summary>
        public void LogToClientDb(string machineName,
                                  string activityName,
                                  int dataset,
                                  string testMode,
                                  string clientVersion,
                                  bool first,
                                  bool manual,
                                  string message,
                                  string testtype,
                                  bool logtohttp = true,
                                  bool logtounity = true)
        {
            _logger.Debug(string.Format("ToClientLogDb {0} - {1}", machineName, message));

            if (logtohttp && _prevoiusMessage != message)
            {
                var headers = new Dictionary<string, string> { { "Content-Type", "application/xml; charset=utf-8" } };
                var uri = Uri.EscapeUriString(string.Format("{0}/ToClientLog/", RestService));

                // DeviceLogId is left at 0, and RunDateTime comes from the system clock rather
                // than the injected one.
                var deviceLog = new DeviceLog
                    {
                        ActivityName = activityName,
                        ManualRun = manual,
                        ClientVersion = clientVersion,
                        Dataset = dataset,
                        RunDateTime = DateTime.Now,
                        TestMode = testMode,
                        FirstActivity = first,
                        DeviceName = machineName,
                        Text = message,
                        TestType = testtype
                    };

                // When XmlSerializer writes to a StringWriter, the XML header declares utf-16
                // because StringWriter reports UTF-16 encoding. The Replace below makes the header
                // match the utf-8 Content-Type.
                var sw = new StringWriter();

                var ser = new XmlSerializer(typeof (DeviceLog));
                ser.Serialize(sw, deviceLog);
                var content = sw.ToString();
                content = content.Replace("utf-16", "utf-8");

                var request = _restClientFactory.Create(HttpVerb.POST, uri, content, headers);
                request.AddHeader("Accept", "application/xml");

                HttpCount += 1;

                request.Execute().ContinueWith(PostDoneTask,
                                               QuaviTix.Tasks.TaskContinuationOptions.ExecuteSynchronously);
                _prevoiusMessage = message;
            }
        }

        /// <summary>
        /// Runs when a request completes. It lowers HttpCount and, on an unsuccessful response,
        /// reports ErrorDetails through PostError with logtohttp false, so the report goes to the
        /// wrapped logger rather than over HTTP.
        /// </summary>
        private void PostDoneTask(QuaviTix.Tasks.Task<RestResponse> task)
        {
            HttpCount -= 1;

            if (!task.Result.IsSuccess)
            {
                PostError(string.Format("Error posting log data: {0}", task.Result.ErrorDetails), false);
            }
        }
    }
}
