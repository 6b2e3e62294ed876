using ValneRex.Sprites;

namespace ValneRex.Framework
{
    /// <summary>
    /// Chooses which loading screen variant Show displays.
    /// </summary>
    public enum LoadingScreenType
    {
        English,
        Spanish,
        AvatarCustomization,
        JungleHabitat,
        MazelCoaster
    }

    public enum WaitState
    {
        Interacting,
        Loading,
        InteractionBlocked
    }

    /// <summary>
    /// Progress, Status and LoadingText are set-only, so callers push values and can never read
    /// back what is shown.
    /// </summary>
    public interface ILoadingScreen
    {
        void Show(LoadingScreenType type);

        void Hide();

        float Progress { set; }

        string Status { set; }

        string LoadingText { set; }
    }
}
