/*
 * A disposable reward screen that reports the sprites it uses. It presents a list of booster bit
 * award sets, exposes a museum button graphic and can show the museum menu.
 */
using System;
using System.Collections.Generic;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public interface IRewardScreen : IDisposable, ISpritesUsed
    {
        void RewardScreenState();

        bool RewardsPresented { get; }

        IGraphic MuseumButton { get; }

        void DoRewardPresentation(List<BoosterBitAwardSet> awardSets);

        void ShowMuseumMenu();
    }
}
