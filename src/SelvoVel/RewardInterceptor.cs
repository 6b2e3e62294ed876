/*
 * Decides whether the student should be sent to a reward visit. It records the student's choice,
 * then combines that choice with the student's earned visit and a platform check. It also maps
 * each reward selection to a level requirement and tells whether an activity name is one of the
 * reward selections.
 */
using Lanvania.Framework;
using ValneRex.Framework;

namespace SelvoVel
{
    public class RewardInterceptor : IRewardInterceptor
    {
        private RewardSelection _selectedReward;
        private readonly global::IStudentData _studentData;
        /// <summary>
        /// Stays false until StudentChoseToVisitRewards is called; nothing here sets it back.
        /// </summary>
        private bool _studentChoseRewards;
        private readonly IApplication _application;
        private readonly ICloudDetector _cloudDetector;

        public RewardInterceptor(global::IStudentData studentData, IApplication application, ICloudDetector cloudDetector)
        {
            _studentData = studentData;
            _application = application;
            _cloudDetector = cloudDetector;
        }

        public bool DidStudentChooseRewards { get { return _studentChoseRewards; } }

        public void StudentChoseToVisitRewards(RewardSelection selection)
        {
            _studentChoseRewards = true;
            _selectedReward = selection;
        }

        public bool TimeForRewards()
        {
            // All three must hold: the visit was earned, the student chose rewards, and rewards
            // are active for this user.
            return _studentData.EarnedRewardVisit && _studentChoseRewards && RewardsActiveForThisUser();
        }

        public bool RewardsActiveForThisUser()
        {
            // Active only when the cloud is in use and the application is not running on a
            // Chromebook.
            return _cloudDetector.UseCloud && !_application.IsChromeBook;
        }

        public int LevelRequirement(RewardSelection selection)
        {
            switch (selection)
            {
                case RewardSelection.Rocket:
                    return 23;

                case RewardSelection.StarField:
                    return 16;

                case RewardSelection.FishTank:
                    return 9;

                case RewardSelection.Aquarium:
                    return 6;

                case RewardSelection.NoReward:
                    return 0;
            }
            // Any value not listed above also gets 0, the same as NoReward.
            return 0;
        }

        public bool IsRewardActivity(string activityName)
        {
            var selections = RewardSelection.GetValues(typeof(RewardSelection));

            foreach (var selection in selections)
            {
                // Compares against every enum member name, exactly and case-sensitively, so
                // "NoReward" also counts as a reward activity.
                if(activityName == selection.ToString())
                    return true;
            }
            return false;
        }

        public RewardSelection SelectedReward()
        {
            return _selectedReward;
        }
    }
}
