/*
 * Declares the server contracts for a session: who is logged in, why a session ends, and the
 * asynchronous calls that fetch activities and settings, report completions, save progress, store
 * recordings and end the session. The two sequence assignment calls both take a product revision.
 */
using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public interface IAuthenticationInfo
    {
        bool IsStudentLoggedIn { get; }
        string LoggedInUser { get; }
    }

    /// <summary>
    /// Reasons passed to TerminateSession. They cover timeouts, user or forced exits, crashes, user
    /// switches, inactivity and normal completion.
    /// </summary>
    public enum SessionEndingStatus
    {
        SessionTimeNearlyExpired,
        SessionTimeOverGracePeriod,
        ForcedExit,
        AppCrashed,
        Cancel,
        Completed,
        GoToTimeOutScreen,
        PauseExitToLogin,
        SwitchedUser,
        UserInactive,
        Normal,
        Forced,
        UserForced
    }

    public interface IServerCommunication
    {
        Task StoreRecordingsAsync(RecordingInfo[] recordingData);
        /// <summary>
        /// This call is synchronous, unlike the others, and takes a flat name-value dictionary.
        /// </summary>
        void SaveActivityProgress(Dictionary<string, string> activitySavedData );

        Task<RequestResult> RequestActivityFromEngine();
        Task<RequestResult> SendActivityCompleted(ActivityEndedEventArgs activityEndedEventArgs);
        Task TerminateSession(SessionEndingStatus sessionEndingStatus);
        Task<SettingsRequestResult> GetSettingsBundle();

        Task<RequestResult> GetSequenceAssignments(int productRevision);

        /// <summary>
        /// Sends the level-completed flag and saved data in the same call as the omitNextAssignment
        /// flag.
        /// </summary>
        Task<RequestResult> ReportCompletedSequenceAssignments(
            int productRevision,
            bool levelCompleted, 
            Dictionary<string,string> saveData, 
            bool omitNextAssignment);
    }
}
