/*
 * Runs a session's sequence of activities, deciding what to load after each one ends. The
 * constructor wires the current activity's end and save events and the pause screen's exit. When
 * an activity ends, sequenced activities are first reported to the server. Then the session is
 * either ended or the next activity is loaded: the review-menu choice, a due reward, or what the
 * server picks. Failures load "Initial" with an error message. Update forcibly ends overdue
 * sessions and runs actions queued with a due time, such as the delayed return to the default
 * activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using SelvoVel.SpanishUnityReviewMenu;
using SelvoVel.UnityReviewMenu;
using QuaviTix;
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Static;
using Uniject.Impl;

namespace Lanvania.Framework
{
	public class SequencedOrchestrator : ActivityOrchestrator
	{
        protected readonly IServerCommunication ServerCommunication;
		protected readonly IAuthenticationInfo AuthenticationInfo;

		readonly IPauseScreen _pauseScreen;
		protected readonly IRewardInterceptor _rewardInterceptor;
		protected readonly OverlayScreen _overlayScreen;
		private readonly IDateTime _dateTime;
		private readonly ISessionData _sessionData;
		private readonly ICloudDetector _cloudDetector;
		private IErrorMessage _errorMessage;

		/// <summary>
		/// The next three fields hold the choice made in a review menu. HandleActivityEnding stores
		/// them, and GetNextSequencedActivity reads them when the previous activity was a review
		/// menu.
		/// </summary>
		private string _nextActivityForReviewMenu;
		private int _nextDatasetForReviewMenu;
		private Dictionary<string, string> _nextActivitySpecificForReviewMenu;

		/// <summary>
		/// Set when Update forces the session to end, so the forced ending happens once. Nothing in
		/// this class clears it.
		/// </summary>
		private bool _logoutInProgress;

		/// <summary>
		/// Time of the previous Update call, used to measure gaps between calls.
		/// </summary>
		private DateTime _lastDateTime;

	    /// <summary>
	    /// Pairs of due time and action. Update invokes each entry once its time is reached, then
	    /// removes it.
	    /// </summary>
	    private List<Tuple<DateTime, Action>> _delayedActions = new List<Tuple<DateTime, Action>>();

		public SequencedOrchestrator(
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
			ISessionData sessionData,
			ICloudDetector cloudDetector,
			IErrorMessage errorMessage)
			: base(gameObject, activity, logger, preferences, activityLoader, sessionTimes, events)
		{
			this.ServerCommunication = serverCommunication;
			AuthenticationInfo = authenticationInfo;
			_pauseScreen = pauseScreen;
			_rewardInterceptor = rewardInterceptor;
			_overlayScreen = overlayScreen;
			_dateTime = dateTime;
			_sessionData = sessionData;
			// Dispose removes this handler again.
			_pauseScreen.ExitPressed += PauseScreenOnExitPressed;
			_cloudDetector = cloudDetector;
			_errorMessage = errorMessage;

			// Without a current activity there is nothing to sequence, so construction fails with
			// the name of the activity that was requested.
			if(CurrentActivity != null) {
				CurrentActivity.Ended += HandleActivityEnding;
				CurrentActivity.OnSaveActivityProgress += HandleSaveActivityProgress;
				StartActivityProcessing();
			} else {
				throw new ArgumentException(string.Format("Activity {0} does not exist.", Persistent.NextActivity));
			}
		}

		protected virtual void HandleSaveActivityProgress(object sender, SaveActivityProgressEventArgs args) {
			ServerCommunication.SaveActivityProgress(args.SavedData);
		}

		private void PauseScreenOnExitPressed(object sender, PauseScreenClickedEventArgs pauseScreenClickedEventArgs)
		{
			// The default activity loads once termination finishes, whatever the termination
			// result was. ExecuteSynchronously runs the continuation on the thread that completes
			// the task.
			ServerCommunication.TerminateSession(SessionEndingStatus.PauseExitToLogin).ContinueWith(task => {
				LoadDefaultActivity();
			}, TaskContinuationOptions.ExecuteSynchronously);
		}

		private void LoadDefaultActivity()
		{
			// Dataset 0 is played immediately; the failure paths below load the same activity.
			ActivityLoader.GetNextActivity("Initial", 0, playImmediately: true);
		}

		protected virtual void HandleActivityEnding(object sender, ActivityEndedEventArgs e)
		{
			_overlayScreen.Show();
			
			// Only sequenced activities are reported to the server; non-sequenced ones go straight
			// to the session check.
			if( e.NonSequencedActivity == false )
			{
				// send off the activity-completed message then decide what to start next
                ServerCommunication.SendActivityCompleted(e).ContinueWith(task => {
                    // If the server did not confirm the save, an error message is set and the
                    // player is sent back to "Initial" instead of continuing.
                    if(task.Result.Success) {
                        CheckIfOurSessionIsComplete(sender as Activity);
                    } else {
                        Logger.Warning("SendActivityCompleted failed, going back to login screen");
                        _errorMessage.Error = "Sizzling circuits! We had trouble saving your activity. Please log in again.";
                        LoadDefaultActivity();
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
			}
			else
			{
				CheckIfOurSessionIsComplete(sender as Activity);
			}

			// store the activity chosen in the review menu so it can be started next
			var previousActivity = sender as Activity;
			// Only a review menu's end event carries the player's selection worth keeping.
			if( previousActivity is SpanishUnityReviewMenu || previousActivity is UnityReviewMenu )
			{
				_nextActivityForReviewMenu = e.Activity;
				_nextDatasetForReviewMenu = e.DataSet;
				_nextActivitySpecificForReviewMenu = e.ActivitySpecific;
			}
		}

		protected virtual void CheckIfOurSessionIsComplete(Activity previousActivity)
		{
			// The session ends only when there is no time for another activity and no reward is
			// due, so a due reward keeps the session going.
			if(!SessionTimes.ShouldStartNextActivity && !_rewardInterceptor.TimeForRewards()) {
				// Our session has ended, so we're done.
				Logger.DebugFormat("ActivityContainer: ShouldStartNextActivity: session within {0}s of ending so terminating session without starting next activity.", 60);
				
				EndSessionAndLoadDefaultActivity(SessionEndingStatus.Completed);
			} else {
				GetNextSequencedActivity(previousActivity);
			}
		}

		protected void EndSessionAndLoadDefaultActivity(SessionEndingStatus reason)
		{
			// With the cloud in use, the reason is recorded in the session data and the
			// "EndOfSession" activity is loaded instead of terminating here.
			if(_cloudDetector.UseCloud) {
				_sessionData.EndOfSessionInfo.EndReason = reason;
				ActivityLoader.GetNextActivity("EndOfSession");
				return;
			}
			
			_overlayScreen.SetOverlayScreen(OverlayScreenType.Hide);

			// Off the cloud, the overlay is hidden and the session terminated. The default
			// activity is queued for five seconds after termination completes: a continuation at
			// time T loads it on the first Update at or after T+5s.
			ServerCommunication.TerminateSession(reason).ContinueWith(subTask =>
			{
                // load the default activity after a short delay so the session can finish ending
			    _delayedActions.Add(new Tuple<DateTime, Action>(_dateTime.Now.AddSeconds(5), LoadDefaultActivity)); 
            }, TaskContinuationOptions.ExecuteSynchronously);
		}
		
		public virtual void GetNextSequencedActivity(Activity previousActivity)
		{
			// Without a logged-in student, the loader's parameterless request is used and no
			// server call is made.
			if (AuthenticationInfo.IsStudentLoggedIn == false)
			{
				ActivityLoader.GetNextActivity();
				return;
			}

			if (previousActivity is SpanishUnityReviewMenu || previousActivity is UnityReviewMenu)
			{	// if our last activity was the review menu then start the chosen activity
                // The engine's answer is ignored here; the stored review-menu selection is loaded
                // once the request completes.
                ServerCommunication.RequestActivityFromEngine().ContinueWith(task => {
				    ActivityLoader.GetNextActivity(_nextActivityForReviewMenu, _nextDatasetForReviewMenu, playImmediately: true, activitySpecificData: _nextActivitySpecificForReviewMenu);
                }, TaskContinuationOptions.ExecuteSynchronously);
				return;
			}

			// A due reward takes precedence over the server; the reward's string form is used as
			// the activity name.
			if(_rewardInterceptor.TimeForRewards()) {
                ActivityLoader.GetNextActivity(_rewardInterceptor.SelectedReward().ToString());
			} else {
                // ask the server what we should do next, then start the next activity
                ServerCommunication.RequestActivityFromEngine().ContinueWith(LoadRequestedActivity, TaskContinuationOptions.ExecuteSynchronously);
			}
		}

		protected virtual void LoadRequestedActivity(Task<RequestResult> result) {
			// The "as" cast yields null for any other result type, and that case is handled the
			// same as an unsuccessful result.
			var activityResult = result.Result as ActivityRequestResult;
			if (activityResult == null || !activityResult.Success) {
				Logger.ErrorFormat("Invalid response from the server, going back to the login screen");

                _errorMessage.Error = "Sizzling circuits! We had trouble loading the next activity. Please log in again.";

			    ActivityLoader.GetNextActivity("Initial", 0, playImmediately: true);
			    return;
			}

            // The dataset is narrowed to short only for logging; the loader receives the full
            // value.
            LogActivityStart(activityResult.NextActivity, (short)activityResult.NextDataset, activityResult.ActivitySpecificData);
		    ActivityLoader.GetNextActivity(activityResult.NextActivity, activityResult.NextDataset, playImmediately: true, activitySpecificData: activityResult.ActivitySpecificData, timesThrough: activityResult.TimesThrough);
		}

	    protected void LogActivityStart(string activityName, short dataSet = 0, Dictionary<string, string> activitySpecificData = null) {
	        if (activitySpecificData != null) {
	            // Pairs are formatted like "{a,1}; {b,2}".
	            var activitySpecificString = string.Join("; ", activitySpecificData.Select(x => "{" + x.Key + "," + x.Value + "}").ToArray());
	            Logger.InfoFormat("ActivityContainer: Starting sequenced activity {0}, data set {1}, activity specific: {2}", activityName, dataSet, activitySpecificString);
	        } else {
                Logger.InfoFormat("ActivityContainer: Starting sequenced activity {0}, data set {1}", activityName, dataSet);
	        }
	    }

		protected override void Update()
		{
			// Reward activities and "EndOfSession" are exempt from forced ending.
			if (SessionTimes.ShouldForcefullyEndCurrentActivity &&
				!_logoutInProgress &&
				!_rewardInterceptor.IsRewardActivity(CurrentActivity.ActivityName) &&
				CurrentActivity.ActivityName != "EndOfSession")
			{
				_logoutInProgress = true;
				Logger.Debug("Session terminated because it is over the grace period time.");

				// if more than a minute passed since the last update, count it as pause time
				var timePassed = TimeSpan.FromTicks(_dateTime.Now.Ticks - _lastDateTime.Ticks);
				if(timePassed.TotalMinutes > 1)
				{
					SessionTimes.AddPauseTime(timePassed);
				}

				EndSessionAndLoadDefaultActivity(SessionEndingStatus.UserInactive);
			}

			_lastDateTime = _dateTime.Now;

		    // RemoveAt shifts later entries down, so i-- re-checks the same index. Actions queued
		    // during an invoke are appended and checked in the same pass.
		    for (int i = 0; i < _delayedActions.Count; i++) {
		        var value = _delayedActions[i];
		        if (_dateTime.Now >= value.Item1) {
		            value.Item2.Invoke();
		            _delayedActions.RemoveAt(i--);
		        }
		    }
		}

        public override void Dispose() {
            _pauseScreen.ExitPressed -= PauseScreenOnExitPressed;
            base.Dispose();
        }

    }
}
