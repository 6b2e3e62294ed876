using Assets.Source.Framework.RewardScreen;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;

namespace SelvoVel
{
    /// <summary>
    /// The state value that DoRewardPresentation and ShowMuseumMenu pass to GoToState, and the one
    /// a chosen museum exhibit goes to.
    /// </summary>
    enum RewardScreenStates
    {
        StartScreen = -9999,
        MuseumExhibitSelected = -9998,
    }

    /// <summary>
    /// Each value is compared as an int with IStateManager.Interaction. Jumps target these numbers
    /// directly, so renumbering changes every jump.
    /// </summary>
    public enum RewardScreenInteractions
    {
        // Start
        Begin = 0,
        SetupGraphicsAndAudio = 1,
        StartRewardScreenPresentation = 2,
        SetupAwardScreen = 3,
        YouEarnedTeacherBitsAudio = 4,
        AppearBooster = 5,
        CollectYourBoosterBitsAudio = 6,
        EnableInput = 7,
        CollectRewardCoin = 20,
        WaitUntilRewardAssetsComeToRest = 25,
        CheckToSeeIfThereAreMoreAwards = 26,
        ForceCollectRemainingBoosterBits = 30,
        ValidateAllBitsCollected = 31,
        ConcludeRewards = 40,
        MuseumMenu = 50,
        ClickLetsGoAudio = 51,
        StartTimeout = 52,
        // The screen waits here for Let's Go or the time-out.
        Finished = 53,
        TransitionToMuseum = 100,
        ShowMuseumMenu = 101,
    }
}
