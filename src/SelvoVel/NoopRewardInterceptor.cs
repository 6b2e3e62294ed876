/*
 * Reward interceptor that reports rewards as never active or chosen. Checks return false, the
 * level requirement is 0, the scene is None, the chosen selection is ignored, and the selected
 * reward is always Ist.
 */
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;

namespace SelvoVel
{
    public class NoopRewardInterceptor : IRewardInterceptor
    {
        public NoopRewardInterceptor()
        {
        }

        public bool DidStudentChooseRewards
        {
            get { return false; }
        }

        public void StudentChoseToVisitRewards(RewardSelection selection)
        {
        }

        public bool TimeForRewards()
        {
            return false;
        }

        public UnityScene GetRewardsScene()
        {
            return UnityScene.None;
        }

        public bool RewardsActiveForThisUser()
        {
            return false;
        }

        public int LevelRequirement(RewardSelection selection)
        {
            return 0;
        }

        public bool IsRewardActivity(string activityName)
        {
            return false;
        }

        public RewardSelection SelectedReward()
        {
            return RewardSelection.Ist;
        }
    }
}
