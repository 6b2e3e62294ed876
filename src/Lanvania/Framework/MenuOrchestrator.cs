/*
 * Drives a menu-mode activity session. The constructor restores the student's first language and
 * language-support options from saved preferences and sets the second language from a saved
 * product setting. It then hooks the current activity's end event and the pause screen's exit
 * event, and starts processing. When an activity ends, the next one is chosen in this order: a
 * reward if the reward interceptor says it is time, then the head of the persistent queue, then
 * the activity named in the end event, then the loader's own choice. Exiting from the pause screen
 * always asks the loader for its own choice.
 */
using System;
using QuaviTix;
using QuaviTix.Support;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Static;
using QuaviTix.Extensions;

namespace Lanvania.Framework
{
    public class MenuOrchestrator : ActivityOrchestrator
    {
        private readonly IPauseScreen _pauseScreen;
        private IRewardInterceptor _rewardInterceptor;

        public MenuOrchestrator(GameObjectBase gameObject, IActivity activity, ILogger logger,
            IPreferences preferences, IActivityLoader activityLoader, IPauseScreen pauseScreen, ISessionTimes sessionTimes,
            ApplicationGeneralEvents events, IRewardInterceptor rewardInterceptor)
            : base(gameObject, activity, logger, preferences, activityLoader, sessionTimes, events)
        {
            _rewardInterceptor = rewardInterceptor;
            _pauseScreen = pauseScreen;
            // All setup needs a loaded activity; with none, construction fails with an
            // ArgumentException naming Persistent.NextActivity.
            if (CurrentActivity != null)
            {
                // A saved value is applied only when its key exists and its string parses to the
                // enum; otherwise Student keeps the value it already had.
                if (Preferences.HasKey("MenuModeStudentL1"))
                {
                    string savedL1 = Preferences.GetString("MenuModeStudentL1");
                    Language l1;
                    if (savedL1.ToEnum(out l1))
                    {
                        Student.L1 = l1;
                    }
                }

                if (Preferences.HasKey("MenuModeStudentLanguageSupportOptions"))
                {
                    string savedLanguageSupportOptions = Preferences.GetString("MenuModeStudentLanguageSupportOptions");
                    LanguageSupportOptions options;
                    if (savedLanguageSupportOptions.ToEnum(out options))
                    {
                        Student.LanguageSupportOptions = options;
                    }
                }

                Product languageTarget;
                // A missing or unparsable ProductFeature string falls back to the enum default,
                // which has the same effect as saving the default.
                if (!preferences.GetString("ProductFeature").ToEnum(out languageTarget))
                {
                    languageTarget = default(Product);
                }

                // Only the default Product gives ArSa; any other parsed product gives
                // AmericanEnglish.
                Student.L2 = languageTarget == default(Product) ? Language.ArSa : Language.AmericanEnglish;
                CurrentActivity.Ended += HandleActivityEnding;

                _pauseScreen.ExitPressed += PauseScreenOnExitPressed;

                StartActivityProcessing();
            }
            else
            {
                throw new ArgumentException(string.Format("Activity {0} does not exist.", Persistent.NextActivity));
            }
        }

        private void HandleActivityEnding(object sender, ActivityEndedEventArgs e)
        {
            // Rewards take precedence over queued and requested activities; the reward's
            // ToString() is passed to the loader as the activity name.
            if (_rewardInterceptor.TimeForRewards())
            {
                ActivityLoader.GetNextActivity(_rewardInterceptor.SelectedReward().ToString());
                return;
            }
            
            // A null queue is treated like an empty one. Each ending removes at most one entry, so
            // three queued entries play out over three endings unless a reward comes first.
            if (Persistent.QueuedActivites != null &&
                Persistent.QueuedActivites.Count > 0)
            {
                ActivityInstance queued = Persistent.QueuedActivites.Dequeue();
                ActivityLoader.GetNextActivity(queued.Activity, queued.Dataset, true, queued.ActivitySpecificData);
                return;
            }

            // With no activity named in the event args, the parameterless overload lets the loader
            // pick the next activity.
            if (e.Activity == null)
            {
                ActivityLoader.GetNextActivity();
            }
            else
            {
                ActivityLoader.GetNextActivity(e.Activity, e.DataSet, true, e.ActivitySpecific);
            }
        }

        private void PauseScreenOnExitPressed(object sender, PauseScreenClickedEventArgs pauseScreenClickedEventArgs)
        {
            ActivityLoader.GetNextActivity();
        }

        public override void Dispose()
        {
            // Removes the exit handler that the constructor added, before base cleanup runs.
            if (_pauseScreen != null)
            {
                _pauseScreen.ExitPressed -= PauseScreenOnExitPressed;
            }
            base.Dispose();
        }
    }
}
