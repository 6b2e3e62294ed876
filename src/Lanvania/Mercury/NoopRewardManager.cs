/*
 * Implements the reward manager interface without doing anything. The reward-display queries
 * answer false, and the show, add, save and state methods are empty. The two booster bit counts
 * stay at zero because nothing sets them. Only the earned-bits list and the two flags hold state,
 * and they keep whatever the constructor or a caller assigns.
 */
using System;
using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;

namespace Lanvania.Mercury
{
    public class NoopRewardManager : IDisposable, IRewardManager
    {
        private List<IBoosterBit> _earnedBits;

        public NoopRewardManager(List<IBoosterBit> earnedBits)
        {
            // The caller's list reference is stored as is, with no null check, so changes to that
            // list are seen through EarnedBits.
            EarnedBits = earnedBits;
            EarnedRewardVisit = false;
        }

        public bool NeedToDisplayRewards { get { return false; } }
        public bool RewardScreenIsShowing { get { return false; } }
        public void ShowRewardScreen()
        {
        }

        public void ShowMuseumMenu()
        {
        }

        public int BoosterBitCount { get; private set; }
        public int BoosterBitsEarnedInThisActivity { get; private set; }

        public void AddBoosterBit(BoosterBitColor boosterBitColor)
        {
            
        }

        public void AddOrangeBoosterBit(int value)
        {
         
        }

        public void SetPurpleBoosterBitChance(float percent)
        {
            
        }

        public void SaveRewards()
        {
            
        }

        public void RewardScreenState()
        {
            
        }


        public List<IBoosterBit> EarnedBits
        {
            get { return _earnedBits; }
            set { _earnedBits = value; }
        }


        public bool RewardsPresented { get; set; }
        public bool EarnedRewardVisit { get; set; }


        public void Dispose()
        {
           
        }
    }
}
