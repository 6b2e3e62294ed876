using ValneRex.Framework;

namespace SelvoVel
{
    /// <summary>
    /// Loading screen that shows nothing (there is no loading art here): Show and Hide do nothing
    /// and the progress, status and text set on it are dropped, so it never covers an activity.
    /// </summary>
    public class NoopLoadingScreen : ILoadingScreen
    {
        public void Show(LoadingScreenType type)
        {
        }

        public void Hide()
        {
        }

        public float Progress
        {
            set { }
        }

        public string Status
        {
            set { }
        }

        public string LoadingText
        {
            set { }
        }
    }
}
