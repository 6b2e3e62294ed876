/*
 * Plays an intro video as the single state of an activity: the state method runs one step per
 * interaction number, creating the video, placing and sizing it, waiting on its playback and then
 * calling LetsGo.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.ThemeSong
{
    [ActivityVisibility(ReleaseLevel.Testing, ReleaseVisibility.Visible)]
    [ProductFeature(Product.Digital)]
    public class ThemeSong : Activity
    {
        protected const int IntroVideo = 1;
        private IVideo _intro;

        public ThemeSong(ActivityDependencies dependencies) : base(dependencies)
        {
        }

        [State(IntroVideo)]
        public void IntroVideo_State()
        {
            // The cases depend on their order: cases 1 and 2 use _intro, which only case 0
            // assigns, so reaching them first would dereference null.
            switch (StateManager.Interaction)
            {
                case 0:
                    _intro = InitializeVideo("animation", null, true);
                    break;
                case 1:
                    _intro.Location = new Point(0, 0);
                    _intro.Resize(800, 600, true);
                    break;
                case 2:
                    StateManager.WaitFor(_intro.Play());
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    LetsGo();
                    break;
                // Interaction numbers above 5, or below 0, all call RepeatInteraction.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
