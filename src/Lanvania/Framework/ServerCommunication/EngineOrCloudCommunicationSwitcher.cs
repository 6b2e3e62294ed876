using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// Implements the server communication interface by passing every member to either the cloud or
    /// the engine implementation. UseCloud is read anew on each call, so the choice follows the
    /// detector's current state. A call already made stays with the backend it went to, and the
    /// returned task is that backend's own.
    /// </summary>
    internal class EngineOrCloudCommunicationSwitcher : IServerCommunication
    {
        private readonly ICloudDetector _cloudDetector;
        private readonly IServerCommunication _engine;
        private readonly IServerCommunication _cloud;

        /// <summary>
        /// Because the detector is consulted per call, both engine and cloud may be used over this
        /// object's lifetime.
        /// </summary>
        public EngineOrCloudCommunicationSwitcher(ICloudDetector cloudDetector, IServerCommunication engine, IServerCommunication cloud)
        {
            _cloudDetector = cloudDetector;
            _engine = engine;
            _cloud = cloud;
        }

        public Task StoreRecordingsAsync(RecordingInfo[] recordingData)
        {
            return _cloudDetector.UseCloud ? _cloud.StoreRecordingsAsync(recordingData) : _engine.StoreRecordingsAsync(recordingData);
        }

        /// <summary>
        /// The only member with no result; it still goes to exactly one backend.
        /// </summary>
        public void SaveActivityProgress(Dictionary<string, string> activitySavedData)
        {
            if (_cloudDetector.UseCloud)
            {
                _cloud.SaveActivityProgress(activitySavedData);
            }
            else
            {
                _engine.SaveActivityProgress(activitySavedData);
            }
        }

        /// <summary>
        /// When UseCloud is true, the cloud backend serves this request as well, despite the name.
        /// </summary>
        public Task<RequestResult> RequestActivityFromEngine()
        {
            return _cloudDetector.UseCloud ? _cloud.RequestActivityFromEngine() : _engine.RequestActivityFromEngine();
        }

        public Task<RequestResult> SendActivityCompleted(ActivityEndedEventArgs activityEndedEventArgs)
        {
            return _cloudDetector.UseCloud ? _cloud.SendActivityCompleted(activityEndedEventArgs) : _engine.SendActivityCompleted(activityEndedEventArgs);
        }

        public Task TerminateSession(SessionEndingStatus sessionEndingStatus)
        {
            return _cloudDetector.UseCloud ? _cloud.TerminateSession(sessionEndingStatus) : _engine.TerminateSession(sessionEndingStatus);
        }

        public Task<SettingsRequestResult> GetSettingsBundle()
        {
            return _cloudDetector.UseCloud ? _cloud.GetSettingsBundle() : _engine.GetSettingsBundle();
        }

        public Task<RequestResult> GetSequenceAssignments(int productRevision)
        {
            return _cloudDetector.UseCloud ? _cloud.GetSequenceAssignments(productRevision) : _engine.GetSequenceAssignments(productRevision);
        }

        public Task<RequestResult> ReportCompletedSequenceAssignments(int productRevision, bool levelCompleted, Dictionary<string, string> saveData, bool omitNextAssignment)
        {
            // The arguments pass through unchanged to whichever backend is chosen.
            return _cloudDetector.UseCloud ? _cloud.ReportCompletedSequenceAssignments(productRevision, levelCompleted, saveData, omitNextAssignment) : _engine.ReportCompletedSequenceAssignments(productRevision, levelCompleted, saveData, omitNextAssignment);
        }
    }
}
