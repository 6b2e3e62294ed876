/*
 * Declares the kinds of loading screen, a wait-state enum, and a loading screen that is shown for
 * one kind, hidden, and fed progress, status and text.
 */
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    /// <summary>
    /// English is value 0, so an unset LoadingScreenType reads as English.
    /// </summary>
    public enum LoadingScreenType
    {
        English,
        Spanish,
        AvatarCustomization,
        JungleHabitat,
        MazelCoaster,
        Connecting,
        GoingToMuseumShakeReward,
        GoingToMuseumStackReward,
        GoingToMuseumTapReward,
        NoBikes_Snail
    }

    public enum WaitState
    {
        Interacting,
        Loading,
        InteractionBlocked,
        ExpectingWait,
        Impatient,
        Inactive,
        PreferWaiting
    }

    public interface ILoadingScreen
    {
        void Show(LoadingScreenType type);

        void Hide();

        /// <summary>
        /// Progress, Status and LoadingText have setters only, so callers cannot read back through
        /// this interface what they set.
        /// </summary>
        float Progress { set; }

        string Status { set; }

        string LoadingText { set; }
    }
}
