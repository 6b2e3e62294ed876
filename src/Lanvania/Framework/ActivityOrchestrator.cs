using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Lanvania.Framework
{
    /// <summary>
    /// Runs one activity on a game object and hands the choice of the next one to its subclass.
    /// It times the activity and raises the application's activity started and finished events.
    /// </summary>
    public abstract class ActivityOrchestrator : ComponentBase
    {
        protected readonly ILogger Logger;
        protected readonly IPreferences Preferences;
        protected readonly IActivityLoader ActivityLoader;
        protected readonly ISessionTimes SessionTimes;

        private readonly ApplicationGeneralEvents _events;

        protected ActivityOrchestrator(GameObjectBase gameObject, IActivity activity, ILogger logger,
            IPreferences preferences, IActivityLoader activityLoader, ISessionTimes sessionTimes,
            ApplicationGeneralEvents events)
            : base(gameObject)
        {
            CurrentActivity = activity;
            Logger = logger;
            Preferences = preferences;
            ActivityLoader = activityLoader;
            SessionTimes = sessionTimes;
            _events = events;

            // Attached before any subclass handler, so the activity is counted as finished before
            // the next one is asked for.
            if (CurrentActivity != null)
            {
                CurrentActivity.Ended += ActivityOnEnded;
            }
        }

        /// <summary>
        /// The activity this orchestrator runs.
        /// </summary>
        public IActivity CurrentActivity { get; private set; }

        /// <summary>
        /// Starts the current activity; subclasses call it once they have attached their handlers.
        /// </summary>
        protected void StartActivityProcessing()
        {
            SessionTimes.ActivityStarted();
            _events.FireActivityStarted(CurrentActivity.ActivityName, CurrentActivity.DataSet, CurrentActivity.ActivitySpecific);
            CurrentActivity.StartActivityProcessing();
        }

        private void ActivityOnEnded(object sender, ActivityEndedEventArgs e)
        {
            SessionTimes.ActivityEnded();
            _events.FireActivityFinished(CurrentActivity.ActivityName, CurrentActivity.DataSet, CurrentActivity.ActivitySpecific);
        }

        public override void Dispose()
        {
            if (CurrentActivity != null)
            {
                CurrentActivity.Ended -= ActivityOnEnded;
            }
            base.Dispose();
        }
    }
}
