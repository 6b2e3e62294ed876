/*
 * Implements the reward screen interface with empty methods, so no reward is presented.
 * RewardsPresented stays false and MuseumButton stays null, since nothing assigns them.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using ValneRex.Manager;
using SelvoVel;
using ValneRex.Sprites;

public class NoopRewardScreen : IDisposable, IRewardScreen, ISpritesUsed
{
	public NoopRewardScreen()
	{
        
	}

    public bool RewardsPresented { get; private set; }

    public void AddReward(int count, IBoosterBit boosterBit)
    {
        
    }

    public void RewardScreenState()
    {
    }

    public void DoRewardPresentation(List<BoosterBitAwardSet> awardSets)
    {
    }

    public void ShowMuseumMenu()
    {
    }

    public void Dispose()
    {
    }

    public int ZIndex { get; set; }
    public IGraphic MuseumButton { get; private set; }

    public List<IDownloadable> GetSpritesUsed()
    {
        // A new empty list is returned on each call, so a sprite download driven by this screen
        // has nothing to fetch.
        return new List<IDownloadable>();
    }
}
