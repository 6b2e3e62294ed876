/*
 * Chooses the next activity either through the base sequencer or, when the "UseUnitBasedSequence"
 * preference is on, through sequence assignments sent by the server. In unit mode, assignment
 * requests and completion reports carry the product revision, and their replies go to
 * HandleNewSequenceAssignment. That handler then loads an assigned activity, a mission selection,
 * or a zone menu, or it ends the session. The product revision is parsed once in the constructor
 * and reused by every request. The preference is read again on each call, so changing it takes
 * effect on the next call.
 */
namespace Assets.Source.Framework
{
    using ValneRex;
    using ValneRex.Framework;
    using ValneRex.Primitives;
    using ValneRex.Manager;
    using ValneRex.Static;
    using Lanvania.Framework.ServerCommunication;
    using ServerCommunication;
    using SelvoVel;
    using System;
    using System.Collections.Generic;
    using ValneRex.WireEntities.UnitBasedSequencer;
    using SelvoVel.Framework;
    using Lanvania.Framework;
    using QuaviTix.Tasks;
    using Uniject.Impl;

    public class UnitSequenceOrchestrator : SequencedOrchestrator
    {
        /// <summary>
        /// Builds the dictionary handed to the loaded activity from the server's raw
        /// activity-specific data, then merges the saved data into it.
        /// </summary>
        private readonly IActivitySpecificDataBuilder _activitySpecificDataBuilder;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// Last numeric part of the app version, sent with every sequence request; it stays 0 when
        /// the version has no dot after its first character or that part is not a number.
        /// </summary>
        private readonly int _productRevision = 0;

        public UnitSequenceOrchestrator(
                GameObjectBase gameObject,
                IActivity activity,
                ILogger logger,
                IPreferences preferences,
                IServerCommunication serverCommunication,
                IActivityLoader activityLoader,
                IAuthenticationInfo authenticationInfo,
                IPauseScreen pauseScreen,
                ISessionTimes sessionTimes,
                IRewardInterceptor rewardInterceptor,
                OverlayScreen overlayScreen,
                IDateTime dateTime,
                ApplicationGeneralEvents events,
                IActivitySpecificDataBuilder activitySpecificDataBuilder,
                ISessionData sessionData,
                ICloudDetector cloudDetector,
                IDynamicDataProvider dynamicDataProvider,
                IErrorMessage errorMessage
            ) :
            base(
                gameObject,
                activity,
                logger,
                preferences,
                serverCommunication,
                activityLoader,
                authenticationInfo,
                pauseScreen,
                sessionTimes,
                rewardInterceptor,
                overlayScreen,
                dateTime,
                events,
                sessionData,
                cloudDetector,
                errorMessage
            )
        {
            if (dynamicDataProvider == null)
            {
                throw new ArgumentNullException("dynamicDataProvider");
            }

            _activitySpecificDataBuilder = activitySpecificDataBuilder;
            _dynamicDataProvider = dynamicDataProvider;

            var version = preferences.GetString("AppVersion");

            // Example: in "2.4.317" the first dot is past index 0, so the text after the last dot,
            // "317", parses to 317. A version of "317" with no dot leaves the revision at 0.
            if (version.IndexOf(".") > 0)
            {
                version = version.Substring(version.LastIndexOf(".") + 1);
                Int32.TryParse(version, out _productRevision);
            }
        }

        /// <summary>
        /// In unit mode previousActivity is ignored, and what comes next is decided by the server's
        /// reply.
        /// </summary>
        public override void GetNextSequencedActivity(Activity previousActivity)
        {
            if (Preferences.GetBoolean("UseUnitBasedSequence"))
            {
                GetSequenceAssignment();
            }
            else
            {
                base.GetNextSequencedActivity(previousActivity);
            }
        }

        public void GetSequenceAssignment()
        {
            // Student not logged in, go to default activity
            if (!AuthenticationInfo.IsStudentLoggedIn)
            {
                ActivityLoader.GetNextActivity();
            }
            else
            {
                // Nothing is loaded here; the reply passed to HandleNewSequenceAssignment decides
                // which activity comes next.
                ServerCommunication.GetSequenceAssignments(_productRevision)
                    .ContinueWith(HandleNewSequenceAssignment, TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>
        /// In unit mode progress is reported together with the saved data, passing false as the
        /// second argument (ReportCurrentLevelCompleted passes true) and true as the last. No
        /// continuation is attached, so saving never changes the current activity.
        /// </summary>
        protected override void HandleSaveActivityProgress(object sender, SaveActivityProgressEventArgs args)
        {
            if (Preferences.GetBoolean("UseUnitBasedSequence"))
            {
                ServerCommunication.ReportCompletedSequenceAssignments(_productRevision, false, args.SavedData, true);
            }
            else
            {
                base.HandleSaveActivityProgress(sender, args);
            }
        }

        protected override void HandleActivityEnding(object sender, ActivityEndedEventArgs e)
        {
            if (Preferences.GetBoolean("UseUnitBasedSequence"))
            {
                // The overlay is shown first, before the reward check and before any server
                // request.
                _overlayScreen.Show();
                // A due reward takes priority: the selected reward's name is loaded as the next
                // activity, and the server is not contacted.
                if (_rewardInterceptor.TimeForRewards())
                {
                    ActivityLoader.GetNextActivity(_rewardInterceptor.SelectedReward().ToString());
                }
                else
                {

                    // When the next activity is the "Initial" one, a fresh assignment is requested
                    // instead of reporting the finished activity.
                    if (Persistent.NextActivity == "Initial")
                    {
                        GetSequenceAssignment();
                    }
                    else
                    {
                        // When session time says not to start a new activity yet, true is sent as
                        // backToPreviousSequenceActivity; otherwise false is sent.
                        var backToPreviousSequenceActivity = !SessionTimes.ShouldStartNextActivity;
                        ServerCommunication.ReportCompletedSequenceAssignments(_productRevision, false, null, backToPreviousSequenceActivity)
                            .ContinueWith(HandleNewSequenceAssignment, TaskContinuationOptions.ExecuteSynchronously);
                    }
                }
            }
            else
            {
                base.HandleActivityEnding(sender, e);
            }
        }

        /// <summary>
        /// Cases are checked in this order: a failed or missing reply, an assigned activity, a
        /// mission selection, a zone menu selection, and otherwise ending the session. Only the
        /// first match runs, so a reply carrying both an activity and a mission selection loads the
        /// activity.
        /// </summary>
        private void HandleNewSequenceAssignment(Task<RequestResult> result)
        {
            // The as-cast gives null when the result is some other RequestResult type, and that is
            // then handled like a failed reply.
            var sequenceAssignment = result.Result as SequenceAssignmentResult;

            if (sequenceAssignment == null || !sequenceAssignment.Success)
            {
                Logger.ErrorFormat("Invalid response from the server, going back to the login screen");
                // Any invalid reply sends the user to "Initial" with dataset 0; no retry is made.
                ActivityLoader.GetNextActivity("Initial", 0, true);
            }
            else if (sequenceAssignment.Success)
            {
                if (sequenceAssignment.Activity != null)
                {
                    var activitySpecificData = _activitySpecificDataBuilder.BuildActivitySpecificDictionary(
                        sequenceAssignment.Activity.ActivitySpecificData
                    );

                    // The conversion takes the dictionary built just above as its input, so this
                    // step must follow it.
                    activitySpecificData = _activitySpecificDataBuilder.ConvertSavedDataToActivitySpecific(
                        activitySpecificData,
                        sequenceAssignment.Activity.ActivitySavedData
                    );

                    // The start is logged with the same name, dataset and data that the activity
                    // is loaded with.
                    LogActivityStart(sequenceAssignment.Activity.Activity, sequenceAssignment.Activity.Dataset, activitySpecificData);

                    ActivityLoader.GetNextActivity(
                        sequenceAssignment.Activity.Activity,
                        sequenceAssignment.Activity.Dataset,
                        true,
                        activitySpecificData,
                        timesPlayed: sequenceAssignment.Activity.TimesPlayed
                    );
                }
                else if (sequenceAssignment.MakeMissionSelection != null)
                {
                    // The missions are serialized to JSON and passed under the single key
                    // "missionData" to the lesson selection activity, which is loaded with dataset
                    // 0.
                    var missionData = new Dictionary<string, string>()
                    {
                        { "missionData", _dynamicDataProvider.GetJson(sequenceAssignment.MakeMissionSelection.Missions) }
                    };
                    LogActivityStart("DeLoreanLessonSelection", 0, missionData);
                    ActivityLoader.GetNextActivity("DeLoreanLessonSelection", 0, false, missionData);
                }
                else if (sequenceAssignment.MakeZoneMenuSelection != null)
                {
                    // The mission's UI metadata JSON is parsed, and its Zone value is used
                    // directly as the name of the activity to load.
                    var activitySpecificData = _dynamicDataProvider.GetFromJson<MissionUiMetadata>(
                        sequenceAssignment.MakeZoneMenuSelection.Mission.UiMetadata
                    );
                    if (activitySpecificData.Zone == null)
                    {
                        // don't crash because the uimetadata from helix is not present. launch with default value
                        activitySpecificData.Zone = "FishermansWharf";
                        Logger.WarnFormat("There was no Zone given in the UIMetadata. Launching with FishermansWarf. Please add a Zone to the Lesson properties in helix.");
                    }
                    LogActivityStart(activitySpecificData.Zone);
                    ActivityLoader.GetNextActivity(activitySpecificData.Zone);

                }
                else
                {
                    // A successful reply with no activity, no mission selection and no zone
                    // selection ends the session with the time-out screen status.
                    EndSessionAndLoadDefaultActivity(SessionEndingStatus.GoToTimeOutScreen);
                }
            }
        }

        /// <summary>
        /// Reports the current level as completed by passing true as the second argument, then
        /// loads whatever the reply assigns. It does nothing when unit mode is off.
        /// </summary>
        public void ReportCurrentLevelCompleted()
        {
            if (Preferences.GetBoolean("UseUnitBasedSequence"))
            {
                _overlayScreen.Show();
                var backToPreviousSequenceActivity = !SessionTimes.ShouldStartNextActivity;
                ServerCommunication.ReportCompletedSequenceAssignments(_productRevision, true, null, backToPreviousSequenceActivity)
                            .ContinueWith(HandleNewSequenceAssignment, TaskContinuationOptions.ExecuteSynchronously);
            }
        }
    }
}
