using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Uniject;

using Activity = SelvoVel.Activity;

namespace Lanvania.Automation
{
    /// <summary>
    /// The lab client's side of an automation run. It registers this device with the automation
    /// lab, takes a job (test activity, dataset, test modes, script) from it, keeps the checkpoints,
    /// errors and time-out of the test that runs, and posts its result. The lab is reached over
    /// REST at the address in the AutomationLab preference. One instance serves the whole program,
    /// so the job outlives the activities: the client menu, then the test, then the menu again.
    /// A sequence test (TestSequence) runs a whole session as one job: each test activity of the
    /// session goes on with the session at its end, its result goes into GetHistory, and the job's
    /// one result is posted at TestSequence's end.
    /// </summary>
    public class Automation : IAutomation
    {
        /// <summary>
        /// The steps of a click that a test takes through State: press, release, then what comes
        /// after.
        /// </summary>
        public enum InteractionState
        {
            ClickSprite,
            ReleaseMouseButton,
            Extra1
        }

        private const string ClientMenu = "AutomationClientMenu";

        private readonly IRestClientFactory _restClientFactory;
        private readonly IPreferences _preferences;
        private readonly IApplication _application;
        private readonly IDateTime _dateTime;
        private readonly ILogger _logger;
        private readonly AutomationTestLogger _testLogger;

        private readonly List<string> _history = new List<string>();
        private readonly List<string> _errors = new List<string>();
        private readonly List<string> _unreached = new List<string>();
        private readonly Dictionary<string, string> _activitySpecific = new Dictionary<string, string>();
        private string[] _test;
        private TestModes[] _testOrder = { TestModes.Default };
        private int _pendingRequests;
        private bool _posted;
        private string _machineName;
        private string _lab;
        private int _state;
        private int _previousState;
        private long _lastMemoryUsed;
        private Activity _activity;
        private Activity _endedActivity;
        private IActivityTimer _timeOutTimer;
        private Activity _sequenceActivity;
        private bool _passedAtStart;

        public Automation(IRestClientFactory restClientFactory, IPreferences preferences, IApplication application,
            IDateTime dateTime, ILogger logger, AutomationTestLogger testLogger, IAutomationControl controller)
        {
            _restClientFactory = restClientFactory;
            _preferences = preferences;
            _application = application;
            _dateTime = dateTime;
            _logger = logger;
            _testLogger = testLogger;
            Controller = controller;
            Flow = new Dictionary<string, bool>();
            ActivityTimeout = 10;
            Passed = true;
            Registered = AutomationRegistering.Waiting;
        }

        public bool IsActive { get; set; }
        public int TestCaseID { get; set; }
        public string ProductModeJob { get; set; }
        public TestTypes TestType { get; set; }
        public bool TimedOut { get; set; }
        public DateTime TestStarted { get; set; }
        public string LogFileName { get; set; }
        public bool TestPassed { get; set; }
        public Dictionary<string, bool> Flow { get; set; }
        public Dictionary<string, object> Script { get; set; }
        public string PreviousEngine { get; set; }
        public TestModes[] SequenceTestMode { get; set; }

        /// <summary>
        /// In minutes, counted from SetupAutomation.
        /// </summary>
        public int ActivityTimeout { get; set; }

        public bool Passed { get; set; }
        public bool EndTest { get; set; }
        public IAutomationControl Controller { get; set; }
        public AutomationScoring ScoringLimiter { get; set; }
        public bool Verbose { get; set; }

        /// <summary>
        /// The last job text the lab sent; empty while a job is being asked for.
        /// </summary>
        public string Xml { get; set; }

        /// <summary>
        /// The test's own step counter. Each change keeps the value it replaces for PreviousState.
        /// </summary>
        public int State
        {
            get { return _state; }
            set
            {
                _previousState = _state;
                _state = value;
            }
        }

        public List<string> GetHistory
        {
            get { return _history; }
        }

        public long MemoryHeapSizeSS { get; private set; }
        public long MemoryHeapUsedSS { get; private set; }
        public AutomationRegistering Registered { get; private set; }

        public long MemoryHeapSize
        {
            get { return Process.GetCurrentProcess().WorkingSet64; }
        }

        public long MemoryHeapUsed
        {
            get { return GC.GetTotalMemory(false); }
        }

        public long MemoryChange
        {
            get { return MemoryHeapUsed - _lastMemoryUsed; }
        }

        public long GetMemoryChangeSinceSnapSot
        {
            get { return MemoryHeapUsed - MemoryHeapUsedSS; }
        }

        public string MachineName
        {
            get { return _machineName ?? GetDeviceIdentifier(); }
        }

        public string OperatingSystem
        {
            get { return _application.OperatingSystem; }
        }

        public string Platform
        {
            get { return _application.Platform; }
        }

        public string Version
        {
            get { return _preferences.GetString(PreferenceKeys.AppVersion); }
        }

        public bool IsSequenceMode
        {
            get { return (TestType & TestTypes.Sequence) == TestTypes.Sequence; }
        }

        public TestModes[] TestOrder
        {
            get { return _testOrder; }
        }

        /// <summary>
        /// The first mode of the job's order: a job runs one test in one mode. In a sequence run the
        /// session's activities run in the sequence's mode (SequenceTestMode).
        /// </summary>
        public TestModes TestMode
        {
            get
            {
                var order = IsSequenceMode && SequenceTestMode != null ? SequenceTestMode : _testOrder;
                return order.Length > 0 ? order[0] : TestModes.Default;
            }
        }

        public bool HaveJob
        {
            get { return _test != null && !string.IsNullOrEmpty(_test[0]); }
        }

        public bool HaveMachineName
        {
            get { return _machineName != null; }
        }

        public string Lab
        {
            get { return _lab; }
        }

        public bool IsHTTPProcessing
        {
            get { return _pendingRequests > 0 || !_testLogger.IsLoggingDone; }
        }

        private string LabService
        {
            get { return "http://" + _preferences.GetString(PreferenceKeys.AutomationLab) + "/api/"; }
        }

        /// <summary>
        /// There is no renderer: the picture is a blank RGBA image of the rect, or of the screen.
        /// </summary>
        public void TakeScreenshot(Action<byte[]> completeAction, UnityEngine.Rect? rect = null, ICamera camera = null)
        {
            var width = rect.HasValue ? (int)rect.Value.width : UnityEngine.Screen.width;
            var height = rect.HasValue ? (int)rect.Value.height : UnityEngine.Screen.height;
            completeAction(new byte[Math.Max(0, width) * Math.Max(0, height) * 4]);
        }

        public void SnapshotMemory()
        {
            MemoryHeapSizeSS = MemoryHeapSize;
            MemoryHeapUsedSS = MemoryHeapUsed;
        }

        /// <summary>
        /// The job the lab sent: { test activity, dataset, test case id }, or { "", "" } when the
        /// lab had none. Reading it takes over the job's modes, script, time-out and product.
        /// </summary>
        public string[] GetAutomation()
        {
            _test = new[] { string.Empty, string.Empty };
            if (string.IsNullOrEmpty(Xml))
            {
                return _test;
            }

            var job = XElement.Parse(Xml);
            var activity = (string)job.Element("Activity");
            if (string.IsNullOrEmpty(activity))
            {
                return _test;
            }

            TestCaseID = (int?)job.Element("TestCaseID") ?? 0;
            ProductModeJob = (string)job.Element("ProductMode") ?? string.Empty;
            ActivityTimeout = (int?)job.Element("Timeout") ?? ActivityTimeout;
            _testOrder = ((string)job.Element("Mode") ?? TestModes.Default.ToString())
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => (TestModes)Enum.Parse(typeof(TestModes), x.Trim(), true)).ToArray();
            var script = (string)job.Element("Script");
            Script = string.IsNullOrEmpty(script) ? null : ParseScriptText(script);
            TestType = TestTypes.Activity;
            TestPassed = true;
            _posted = false;
            _test = new[] { activity, (string)job.Element("Dataset") ?? "0", TestCaseID.ToString(CultureInfo.InvariantCulture) };
            _history.Add(string.Format("{0},{1},{2}", activity, _test[1], TestMode));
            return _test;
        }

        public void GetMachineName(string platform)
        {
            Send(HttpVerb.Get, "MachineName/" + Uri.EscapeDataString(GetDeviceIdentifier()) + "?platform=" + Uri.EscapeDataString(platform), null,
                response => ReadRegistration(response, false));
        }

        public string GetMachineName()
        {
            return MachineName;
        }

        /// <summary>
        /// Asks the lab for this device's next job; Xml holds it once the lab answers.
        /// </summary>
        public void GetAutomationScript()
        {
            Xml = string.Empty;
            Send(HttpVerb.Get, "Job/" + Uri.EscapeDataString(MachineName), null, response => Xml = response.Content);
        }

        /// <summary>
        /// Posts the verdict of the job's test once: it passes only when the test says so, no
        /// error was logged, every checkpoint was reached and it did not time out. Later calls
        /// for the same job are logged and dropped. The test is then asked to end. In a sequence
        /// run nothing is posted: the activity's verdict goes into the history and the sequence's.
        /// </summary>
        public void PostFinalResult(bool passed)
        {
            if (IsSequenceMode)
            {
                AddToHistory(passed);
                EndTest = true;
                return;
            }

            if (_posted)
            {
                _logger.Warning(string.Format("Automation: result {0} for {1} ignored, one was posted already", passed, CurrentTestName));
                EndTest = true;
                return;
            }

            _posted = true;
            TestPassed = passed && Passed && !TimedOut && _errors.Count == 0 && _unreached.Count == 0;
            EndTest = true;
            _logger.Info(string.Format("Automation: {0} dataset {1} {2} {3}", CurrentTestName, CurrentDataset, TestMode, TestPassed ? "PASS" : "FAIL"));

            var result = new XElement("Result",
                new XElement("TestCaseID", TestCaseID),
                new XElement("MachineName", MachineName),
                new XElement("Activity", CurrentTestName),
                new XElement("Dataset", CurrentDataset),
                new XElement("Mode", TestMode),
                new XElement("Passed", TestPassed),
                new XElement("TimedOut", TimedOut),
                new XElement("Unreached", string.Join(",", _unreached)),
                new XElement("Errors", string.Join("\n", _errors)));
            Send(HttpVerb.Post, "Result", result.ToString(), null);
        }

        /// <summary>
        /// Starts a run for the activity: a fresh flow, verdict and clock. With setupTimeOutEvent
        /// the activity is ended once ActivityTimeout minutes have passed. TimedOut stays until the
        /// client menu has cleaned up after the test that timed out.
        /// </summary>
        public void SetupAutomation(Activity activity, bool setupTimeOutEvent = true)
        {
            // Back at the client menu, a test that ended without posting its result has failed.
            if (activity.ActivityName == ClientMenu && HaveJob && !_posted)
            {
                LogError(CurrentTestName + " ended without posting a result");
                PostFinalResult(false);
            }

            // In a sequence run the activity before is done: its result goes into the history, as a
            // failure if it turned the sequence's verdict to one.
            AddToHistory(!_passedAtStart || TestPassed);

            UnwireTimeOutEvent(_activity);
            _activity = activity;
            _endedActivity = null;
            _sequenceActivity = IsSequenceMode ? activity : null;
            _passedAtStart = TestPassed;
            Flow = new Dictionary<string, bool>();
            // The test's own step counter starts again with each test.
            State = 0;
            _errors.Clear();
            _unreached.Clear();
            Passed = true;
            EndTest = false;
            IsActive = true;
            // A sequence's clock runs from its start (TestSequence's state 2) to its end.
            if (!IsSequenceMode)
            {
                TestStarted = _dateTime.Now;
            }
            // As a new level's controls would, each run starts with the pointer up and no click
            // under way, whatever the last test left held.
            if (Controller.IsProcessingClick || Controller.IsMouseButtonPressed(0))
            {
                Controller.ReleaseMouseButton(0, true);
            }

            if (setupTimeOutEvent)
            {
                _timeOutTimer = activity.InitializeActivityTimer(Math.Max(1, ActivityTimeout * 60000), ActivityTimedOut, false);
                _timeOutTimer.Start();
            }
        }

        public void UnwireTimeOutEvent(Activity activity)
        {
            if (_timeOutTimer != null && activity == _activity)
            {
                _timeOutTimer.ActivityTimerEventHandler -= ActivityTimedOut;
                _timeOutTimer = null;
            }
        }

        /// <summary>
        /// After a test timed out: its result, a failure, is posted if the test never posted one.
        /// </summary>
        public void CleanUpPreviousTest(bool result = false)
        {
            if (HaveJob && !_posted)
            {
                PostFinalResult(result);
            }
        }

        public void LogMemory(string post)
        {
            _logger.Info(string.Format("Automation memory {0}: size {1}, used {2}, change {3}", post, MemoryHeapSize, MemoryHeapUsed, MemoryChange));
            _lastMemoryUsed = MemoryHeapUsed;
        }

        /// <summary>
        /// Sends the image to the lab, which compares it with its saved image of the first
        /// expected name; the lab's answer ("Pass", "Fail", ...) goes to customProcessor.
        /// </summary>
        public void CompareImage(byte[] image, List<string> expectedList, string activity, int dataset, Action<string> customProcessor = null, int coloertolerance = 5, float pixeltolerance = 0)
        {
            var model = new CompareImageModel
            {
                Expected = expectedList != null ? expectedList.FirstOrDefault() : null,
                Activity = activity,
                Platform = Platform,
                Dataset = dataset,
                ColorTolerance = coloertolerance,
                PixelTolerance = pixeltolerance,
                Type = "Compare",
                ImageBytes = image
            };
            var writer = new StringWriter();
            new XmlSerializer(typeof(CompareImageModel)).Serialize(writer, model);
            Send(HttpVerb.Post, "CompareImage", writer.ToString(), response =>
            {
                if (customProcessor != null)
                {
                    customProcessor(response.IsSuccess ? response.Content : "not connected to automation server");
                }
            }, response => customProcessor != null);
        }

        public void TakeAndUploadFailureScreenshot()
        {
            TakeScreenshot(image => CompareImage(image, new List<string> { CurrentTestName + "_Failure" }, CurrentTestName, CurrentDataset));
        }

        public void SetActivitySpecificData(string key, string value)
        {
            _activitySpecific[key] = value;
        }

        /// <summary>
        /// Whether the script answers the question correctly: its entry for the key is true,
        /// "correct", "yes" or 1. A question the script does not name is answered correctly.
        /// </summary>
        public bool GetAnswer(string str)
        {
            object answer;
            if (Script == null || !Script.TryGetValue(str, out answer))
            {
                return true;
            }

            var text = Convert.ToString(answer, CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
            return text == "true" || text == "correct" || text == "yes" || text == "1";
        }

        /// <summary>
        /// True once the run is to end: a test or the result asked for it, or the time-out passed.
        /// </summary>
        public bool CheckToEndActivity()
        {
            if (_dateTime.Now - TestStarted >= TimeSpan.FromMinutes(ActivityTimeout))
            {
                TimeOut();
            }
            return EndTest || TimedOut;
        }

        /// <summary>
        /// Ends the activity and goes back to the client menu, telling it how the test went; in a
        /// sequence run the session goes on instead. An activity is ended once, however often this
        /// is called.
        /// </summary>
        public void LetsGo(Activity activity)
        {
            if (activity == null || activity == _endedActivity)
            {
                return;
            }

            _endedActivity = activity;
            UnwireTimeOutEvent(activity);
            if (IsSequenceMode)
            {
                // The activity ends as its own LetsGo ends it, naming no next activity, so the
                // orchestrator asks the server for the session's next. (A test's LetsGo override
                // comes back here.)
                activity.LetsGo(null, activity.DataSet, activity.ActivitySpecific);
                return;
            }

            var activitySpecific = GetAutomationData();
            if (HaveJob)
            {
                activitySpecific["previous"] = string.Format("{0},{1} {2}", CurrentTestName, CurrentDataset, TestPassed ? "Passed" : "Failed");
            }
            activity.LetsGo(ClientMenu, 0, activitySpecific);
        }

        public void PreviousState()
        {
            State = _previousState;
        }

        /// <summary>
        /// What an automated launch passes to the activity: the logging switches of
        /// AutomationTestLogger and the values set through SetActivitySpecificData.
        /// </summary>
        public Dictionary<string, string> GetAutomationData()
        {
            var data = new Dictionary<string, string>(_activitySpecific);
            data["auto-connected"] = "true";
            if (!string.IsNullOrEmpty(LogFileName))
            {
                data["auto-logfile"] = LogFileName;
            }
            return data;
        }

        /// <summary>
        /// Marks the checkpoint "state.interaction" reached; false for one the test did not declare.
        /// </summary>
        public bool VerifyFlow(int state, int interaction)
        {
            var key = string.Format("{0}.{1}", state, interaction);
            if (!Flow.ContainsKey(key))
            {
                _logger.Warning("Automation: checkpoint " + key + " reached but not declared");
                return false;
            }

            Flow[key] = true;
            return true;
        }

        /// <summary>
        /// The run's verdict at its end: the test's own, and every declared checkpoint reached.
        /// The ones never reached are logged and go into the result.
        /// </summary>
        public bool VerifyFlowAtEnd(bool passed)
        {
            _unreached.Clear();
            _unreached.AddRange(Flow.Where(x => !x.Value).Select(x => x.Key));
            foreach (var key in _unreached)
            {
                _logger.Error("Automation: checkpoint " + key + " was never reached");
            }
            return passed && _unreached.Count == 0;
        }

        public void AutomationInfo(string message)
        {
            _logger.Info("Automation: " + message);
        }

        public void ClearCurrentActivity()
        {
            UnwireTimeOutEvent(_activity);
            _activity = null;
        }

        /// <summary>
        /// Goes back to the client menu once the lab has everything that was sent; until then the
        /// test calls again.
        /// </summary>
        public void AutomationLetsGo(Activity activity)
        {
            if (!IsHTTPProcessing)
            {
                LetsGo(activity);
            }
        }

        /// <summary>
        /// The device's identifier, kept in the preferences; a new one is made when there is none.
        /// </summary>
        public string GetDeviceIdentifier()
        {
            var identifier = _preferences.GetString(PreferenceKeys.AutomationId);
            if (string.IsNullOrEmpty(identifier))
            {
                identifier = Guid.NewGuid().ToString("N");
                _preferences.SetString(PreferenceKeys.AutomationId, identifier);
            }
            return identifier;
        }

        public void RegisterDevice()
        {
            Registered = AutomationRegistering.Waiting;
            var device = new XElement("Device",
                new XElement("DeviceIdentifier", GetDeviceIdentifier()),
                new XElement("Platform", Platform),
                new XElement("OperatingSystem", OperatingSystem),
                new XElement("Version", Version));
            Send(HttpVerb.Post, "RegisterDevice", device.ToString(), response => ReadRegistration(response, true),
                response =>
                {
                    Registered = AutomationRegistering.Failed;
                    return false;
                });
        }

        public void LogSystemToClientDb()
        {
            _testLogger.LogToClientDb(MachineName, ClientMenu, 0, TestMode.ToString(), Version, true, false,
                string.Format("{0} on {1}, memory {2}", Platform, OperatingSystem, MemoryHeapSize), TestType.ToString());
        }

        /// <summary>
        /// A script is "key=value" pairs, one a line or separated by ';'.
        /// </summary>
        public Dictionary<string, object> ParseScriptText(string script)
        {
            var result = new Dictionary<string, object>();
            foreach (var pair in script.Split(new[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var split = pair.IndexOf('=');
                if (split > 0)
                {
                    result[pair.Substring(0, split).Trim()] = pair.Substring(split + 1).Trim();
                }
            }
            return result;
        }

        /// <summary>
        /// A state the test has nothing to check in: the activity's own state runs, its checkpoint
        /// is marked on the state's first interaction, and the test ends when it is to.
        /// </summary>
        public void EmptyAutomationState(Action activityCall, int state, int interaction)
        {
            if (CheckToEndActivity())
            {
                if (_activity != null)
                {
                    _activity.LetsGo();
                }
                return;
            }

            try
            {
                activityCall();
            }
            catch (Exception e)
            {
                LogActivityError(e, state, interaction);
            }

            if (interaction == 0 && Flow.ContainsKey(string.Format("{0}.0", state)))
            {
                VerifyFlow(state, interaction);
            }
        }

        public void LogActivityError(Exception e, int state, int interaction)
        {
            LogError(string.Format("activity exception in {0}.{1}: {2}", state, interaction, e));
        }

        public void LogAutomationError(Exception e, int state, int interaction)
        {
            LogError(string.Format("test script exception in {0}.{1}: {2}", state, interaction, e));
        }

        public Point GetCenterOfFirstWordWithin(IText mainText, string textToFind, int occurrence = 1)
        {
            var rects = mainText.GetTextRects(textToFind, occurrence);
            return rects.Length == 0 ? Point.Zero : CenterOf(rects[0]);
        }

        public Point GetCenterOfLastWordWithin(IText mainText, string textToFind, int occurrence = 1)
        {
            var rects = mainText.GetTextRects(textToFind, occurrence);
            return rects.Length == 0 ? Point.Zero : CenterOf(rects[rects.Length - 1]);
        }

        private string CurrentTestName
        {
            get { return HaveJob ? _test[0] : (_activity != null ? _activity.ActivityName : string.Empty); }
        }

        private int CurrentDataset
        {
            get
            {
                int dataset;
                return HaveJob && int.TryParse(_test[1], out dataset) ? dataset : (_activity != null ? _activity.DataSet : 0);
            }
        }

        /// <summary>
        /// In a sequence run, the result of the session's activity that runs, once: "name,dataset,mode
        /// Passed" or "Failed", in the history and in the sequence's verdict (TestPassed).
        /// </summary>
        private void AddToHistory(bool passed)
        {
            if (_sequenceActivity == null || !IsSequenceMode)
            {
                return;
            }

            var activityPassed = passed && Passed && !TimedOut && _errors.Count == 0 && _unreached.Count == 0;
            _history.Add(string.Format("{0},{1},{2} {3}", _sequenceActivity.ActivityName, _sequenceActivity.DataSet, TestMode, activityPassed ? "Passed" : "Failed"));
            _logger.Info(string.Format("Automation: {0} dataset {1} {2} {3} in the sequence", _sequenceActivity.ActivityName, _sequenceActivity.DataSet, TestMode, activityPassed ? "PASS" : "FAIL"));
            TestPassed = TestPassed && activityPassed;
            _sequenceActivity = null;
        }

        private static Point CenterOf(Rect rect)
        {
            return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        private void LogError(string message)
        {
            Passed = false;
            _errors.Add(message);
            _logger.Error("Automation: " + message);
        }

        /// <summary>
        /// The run took longer than ActivityTimeout: the test is ended and fails.
        /// </summary>
        private void ActivityTimedOut(object sender, ActivityTimerEventArgs e)
        {
            var activity = _activity;
            if (activity != null && activity.ActivityName != ClientMenu)
            {
                TimeOut();
                LetsGo(activity);
            }
        }

        /// <summary>
        /// The test ran out of time: it fails, and its failure is posted at once.
        /// </summary>
        private void TimeOut()
        {
            if (TimedOut || _activity == null || _activity.ActivityName == ClientMenu)
            {
                return;
            }

            TimedOut = true;
            LogError(string.Format("{0} timed out after {1} minutes", CurrentTestName, ActivityTimeout));
            if (HaveJob && !_posted)
            {
                PostFinalResult(false);
            }
        }

        private void ReadRegistration(RestResponse response, bool registering)
        {
            var registration = XElement.Parse(response.Content);
            var status = (string)registration.Element("Status");
            _machineName = (string)registration.Element("MachineName") ?? _machineName;
            _lab = (string)registration.Element("Lab") ?? _lab;
            if (registering)
            {
                Registered = status == "Disabled" ? AutomationRegistering.Disabled
                    : status == "Success" ? AutomationRegistering.Success : AutomationRegistering.Failed;
            }
        }

        /// <summary>
        /// Sends a request to the lab; onSuccess gets the answer of one that succeeded. A failed one
        /// is logged, unless onFailure takes it (and returns true to pass it to onSuccess too).
        /// </summary>
        private void Send(HttpVerb verb, string path, string content, Action<RestResponse> onSuccess, Func<RestResponse, bool> onFailure = null)
        {
            var headers = new Dictionary<string, string> { { "Content-Type", "application/xml; charset=utf-8" } };
            var request = content == null
                ? _restClientFactory.Create(verb, LabService + path, headers)
                : _restClientFactory.Create(verb, LabService + path, content, headers);
            _pendingRequests++;
            request.Execute().ContinueWith(task =>
            {
                _pendingRequests--;
                var response = task.Result;
                if (!response.IsSuccess && !(onFailure != null && onFailure(response)))
                {
                    if (onFailure == null)
                    {
                        _logger.Error(string.Format("Automation: {0} {1} failed: {2}", verb, path, response.ErrorDetails));
                    }
                    return;
                }
                if (onSuccess != null)
                {
                    onSuccess(response);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
