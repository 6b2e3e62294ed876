/*
 * Lists the reward choices and answers reward questions: whether the student chose rewards,
 * whether it is time for them and whether they are active, the level requirement of each choice,
 * whether an activity name is a reward activity, and which reward was selected.
 */
namespace ValneRex.Framework
{
    /// <summary>
    /// AvatarCustomization is value 0, so an unset RewardSelection reads as AvatarCustomization,
    /// not NoReward (8).
    /// </summary>
    public enum RewardSelection
    {
        AvatarCustomization,
        JungleHabitat,
        MouseTutorial,
        MazelCannon,
        MazelCoaster,
        Aquarium,
        FishTank,
        Ist,
        NoReward,
        Rocket,
        Shake,
        Stack,
        StarField,
        Tap
    }

    public interface IRewardInterceptor
    {
        bool DidStudentChooseRewards { get; }

        void StudentChoseToVisitRewards(RewardSelection selection);

        bool TimeForRewards();

        bool RewardsActiveForThisUser();

        int LevelRequirement(RewardSelection selection);

        bool IsRewardActivity(string activityName);

        RewardSelection SelectedReward();
    }
}
