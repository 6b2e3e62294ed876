using System;
using System.Collections.Generic;
using Lanvania.Framework.Rest;
using Lanvania.Services.RequestsAndResponses;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.WireEntities;
using ValneRex.WireEntities.ActivityCompleted;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// The engine's session client: the calls of a logged-in student's session, posted as JSON to
    /// http://(engine address)/engine/session/... with the session's token (the StartStudentResponse
    /// that EngineLogin keeps) in the X-Session-Token header. The next activity is asked for
    /// together with the completed one (a ProcessCompletedActivityRequest) and comes back as
    /// SelectedContent.
    /// </summary>
    public class EngineFunctions
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly IPreferences _preferences;
        private readonly ISessionTimes _sessionTimes;
        private readonly ILogger _logger;

        public EngineFunctions(IRestClientFactory restClientFactory, IDynamicDataProvider dynamicDataProvider, IPreferences preferences,
            ISessionTimes sessionTimes, ILogger logger)
        {
            _restClientFactory = restClientFactory;
            _dynamicDataProvider = dynamicDataProvider;
            _preferences = preferences;
            _sessionTimes = sessionTimes;
            _logger = logger;
        }

        public event EventHandler<ActivityRequestResult> RequestNextActivityComplete;
        public event EventHandler TerminateSessionComplete;

        private static StartStudentResponse Session
        {
            get
            {
                object session;
                return Persistent.SessionVariables.TryGetValue("StartStudentResponse", out session) ? session as StartStudentResponse : null;
            }
        }

        /// <summary>
        /// Reports the activity that was completed, if any (null when none is to be reported), and
        /// asks for the next one; RequestNextActivityComplete tells what the engine chose.
        /// </summary>
        public void RequestActivityFromEngine(ActivityEndedEventArgs completedActivity)
        {
            var request = new ProcessCompletedActivityRequest { Product = _preferences.GetString("ProductFeature") };
            if (completedActivity != null)
            {
                // The loader names the activity that runs until the next one is loaded.
                request.CompletedActivityData = new CompletedActivityData
                {
                    Activity = Persistent.NextActivity,
                    DataSetNum = completedActivity.DataSet,
                    ClientVersion = _preferences.GetString("AppVersion")
                };
            }

            if (!Post("session/next", request, response => RequestNextActivityComplete.RaiseEvent(this, ToActivityRequestResult(response))))
            {
                RequestNextActivityComplete.RaiseEvent(this, new ActivityRequestResult(false, null, 0, null));
            }
        }

        public void SaveActivityProgress(ActivitySavedData[] activitySavedData)
        {
            Post("session/progress", new SaveActivityProgressRequest { Activity = Persistent.NextActivity, ActivitySavedDataCollection = activitySavedData }, null);
        }

        public void StoreRecordings(RecordingData[] recordingData)
        {
            Post("session/recordings", recordingData, null);
        }

        /// <summary>
        /// Ends the student's session on the engine, then here, whatever the engine answered;
        /// without a session there is nothing to end. TerminateSessionComplete follows either way.
        /// </summary>
        public void EndTheCurrentSession(SessionEndingStatus status)
        {
            Action ended = () =>
            {
                Persistent.SessionVariables.Remove("StartStudentResponse");
                _preferences.DeleteKey("StudentNumber");
                _sessionTimes.SessionEnded(status);
                TerminateSessionComplete.RaiseEvent(this, EventArgs.Empty);
            };

            if (!Post("session/end", new Dictionary<string, string> { { "Status", status.ToString() } }, response => ended()))
            {
                TerminateSessionComplete.RaiseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Posts the body as JSON in the session; false, and nothing sent, when no student's session
        /// is open.
        /// </summary>
        private bool Post(string call, object body, Action<RestResponse> answered)
        {
            var session = Session;
            if (session == null)
            {
                _logger.Warning("EngineFunctions: no session for " + call);
                return false;
            }

            var headers = new Dictionary<string, string>
            {
                { "Content-Type", "application/json" },
                { "X-Session-Token", Convert.ToBase64String(session.Token) }
            };
            _restClientFactory.Create(HttpVerb.Post, EngineLogin.EngineUrl(_preferences.GetString("EngineAddress_sync"), call), _dynamicDataProvider.GetJson(body), headers)
                .Execute(CallFlags.Async | CallFlags.EnableLogging)
                .ContinueWith(task =>
                {
                    if (answered != null)
                    {
                        answered(task.Result);
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
            return true;
        }

        private ActivityRequestResult ToActivityRequestResult(RestResponse response)
        {
            var next = response.IsSuccess ? _dynamicDataProvider.GetFromJson<SelectedContent>(response.Content) : null;
            if (next == null || string.IsNullOrEmpty(next.Activity))
            {
                return new ActivityRequestResult(false, null, 0, null);
            }

            return new ActivityRequestResult(true, next.Activity, next.DataSetNum, next.ActivitySpecificDatas.ToActivitySpecificDictionary(), next.TimesPlayed);
        }
    }
}
