/*
 * Serves server-communication calls from engine functions instead of a remote server. Recordings
 * and saved progress are copied into engine data types and handed over directly. Activity
 * completion is only stored, and its arguments are passed on by the next
 * RequestActivityFromEngine. TerminateSession and RequestActivityFromEngine share one completion
 * source and each waits on an engine event, so their calls should not overlap. Settings yield a
 * failed result, and sequence assignment calls throw.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvania.Business.Model;
using QuaviTix.Tasks;
using Lanvania.Framework.Rest;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Static;
using ValneRex.WireEntities.ActivityCompleted;


namespace Lanvania.Framework.ServerCommunication
{
    public class EngineCommunicationAdapter : IServerCommunication
    {
        private readonly EngineFunctions _engineFunctions;
        /// <summary>
        /// This is the single pending completion source. Each new call replaces it, and the engine
        /// event handler completes whichever one is current.
        /// </summary>
        private TaskCompletionSource<RequestResult> _tcs;
        /// <summary>
        /// This holds the arguments from SendActivityCompleted until the next activity request. It
        /// is null when none are pending.
        /// </summary>
        private ActivityEndedEventArgs _savedActivityEndedEventArgs;

        public EngineCommunicationAdapter(EngineFunctions engineFunctions)
        {
            _engineFunctions = engineFunctions;
        }

        public Task StoreRecordingsAsync(RecordingInfo[] recordingInfo)
        {
            // Recordings with null or empty audio are dropped. If none are left, the engine is not
            // called at all.
            recordingInfo = recordingInfo.Where(x => x.RawAudioData != null && x.RawAudioData.Length > 0).ToArray();
            if (recordingInfo.Length == 0)
            {
                return Task.FromResult(false);
            }

            var recordingDatas = new List<RecordingData>();
            foreach (var t in recordingInfo)
            {
                recordingDatas.Add(new RecordingData
                {
                    RawAudioData = t.RawAudioData,
                    RecordingName = t.RecordingName,
                    Url = t.Url
                });
            }

            _engineFunctions.StoreRecordings(recordingDatas.ToArray());
            return Task.FromResult(false);
        }

        public void SaveActivityProgress(Dictionary<string, string> activitySavedDictionary)
        {
            var activitySaveDatas = new List<ActivitySavedData>();
            foreach (var item in activitySavedDictionary)
            {
                activitySaveDatas.Add(new ActivitySavedData
                {
                    Key = item.Key,
                    Value = item.Value
                });
            }

            _engineFunctions.SaveActivityProgress(activitySaveDatas.ToArray());
        }

        public Task<RequestResult> SendActivityCompleted(ActivityEndedEventArgs activityEndedEventArgs)
        {
            // Nothing is sent here, so success is reported regardless of the arguments.
            _savedActivityEndedEventArgs = activityEndedEventArgs;
            return Task.FromResult(new RequestResult(true));
        }

        public Task TerminateSession(SessionEndingStatus status)
        {
            _tcs = new TaskCompletionSource<RequestResult>();
            // The handler is attached before ending the session, so a completion raised during
            // EndTheCurrentSession is still caught.
            _engineFunctions.TerminateSessionComplete += EngineFunctionsOnTerminateSessionComplete;
            _engineFunctions.EndTheCurrentSession(status);

            return _tcs.Task;
        }

        public Task<SettingsRequestResult> GetSettingsBundle()
        {
            // The engine has no settings bundle, so callers always get a failed result.
            var settingsRequestResult = new SettingsRequestResult(false);
            return Task.FromResult(settingsRequestResult);
        }

        public Task<RequestResult> GetSequenceAssignments(int productRevision)
        {
            throw new System.NotImplementedException("Unit based sequencer not supported on engine");
        }

        public Task<RequestResult> ReportCompletedSequenceAssignments(int productRevision, bool levelCompleted,
                                                                      Dictionary<string, string> saveData,
                                                                      bool omitNextAssignment)
        {
            throw new System.NotImplementedException("Unit based sequencer not supported on engine");
        }

        private void EngineFunctionsOnTerminateSessionComplete(object sender, System.EventArgs e)
        {
            // The task is completed first and the handler detached after, so each subscription
            // completes at most one task.
            _tcs.SetResult(new RequestResult(true));
            _engineFunctions.TerminateSessionComplete -= EngineFunctionsOnTerminateSessionComplete;
        }

        public bool IsStudentLoggedIn()
        {
            return Persistent.SessionVariables.ContainsKey("StartStudentResponse");
        }

        public Task<RequestResult> RequestActivityFromEngine()
         {
            _tcs = new TaskCompletionSource<RequestResult>();
            _engineFunctions.RequestNextActivityComplete += EngineFunctionsOnRequestNextActivityComplete;
            _engineFunctions.RequestActivityFromEngine(_savedActivityEndedEventArgs);
            // The saved arguments are cleared so they are forwarded once. A later request without
            // a new completion passes null.
            _savedActivityEndedEventArgs = null;
            return _tcs.Task;
        }

        private void EngineFunctionsOnRequestNextActivityComplete(object sender, ActivityRequestResult activityRequestResult)
        {
            _tcs.SetResult(activityRequestResult);
            _engineFunctions.RequestNextActivityComplete -= EngineFunctionsOnRequestNextActivityComplete;
        }
    }
}
