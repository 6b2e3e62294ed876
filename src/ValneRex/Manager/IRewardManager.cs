/*
 * Counts booster bits in total and for the current activity, adds them by color or as an orange
 * value, and sets the purple chance. It also saves rewards and shows the reward screen or the
 * museum menu.
 */
using System;
using ValneRex.Enum;

namespace ValneRex.Manager
{
    public interface IRewardManager : IDisposable
    {
        bool NeedToDisplayRewards { get; }

        bool RewardScreenIsShowing { get; }

        void ShowRewardScreen();

        void ShowMuseumMenu();

        int BoosterBitCount { get; }

        int BoosterBitsEarnedInThisActivity { get; }

        void AddBoosterBit(BoosterBitColor boosterBitColor);

        void AddOrangeBoosterBit(int value);

        void SetPurpleBoosterBitChance(float percent);

        void SaveRewards();

        void RewardScreenState();
    }
}
