/*
 * Defines an activity whose only state plays an intro video and then invites the user to start.
 * The state runs as a sequence of steps chosen by StateManager.Interaction. The first step sets up
 * the video, the second plays it and waits while loading the LetsGo audio, and the third enables
 * input, adjusts the nav bar and plays that audio as an instruction. The audio event overrides
 * keep the Start button highlighted for as long as LetsGo plays.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;

#pragma warning disable 1591

namespace SelvoVel.SyllableFun
{
    [ProductFeature(Product.Cloze)]
    [ActivityVisibility(ReleaseLevel.Demo)]
    public class SyllableFun : Activity
    {
        protected const int IntroState = 1;

        #region Asset Declarations

        private IGraphic _splashScreen;
        private IVideo _video;
        private IAudio _letsGoAudio;

        #endregion Asset Declarations

        #region ActivityManager

        public SyllableFun(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        #endregion ActivityManager

        #region Activity States

        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The video is created here so that it exists before the next interaction
                    // positions and plays it.
                    _video = InitializeVideo("IntroVideo", null, true);

                    break;

                case 1:
                    _video.Location = Point.Origin;
                    StateManager.WaitFor(_video.Play());

                    // Loading LetsGo here, while the video plays, means it is ready for the
                    // instruction played in the next interaction.
                    _letsGoAudio = InitializeAudio("LetsGo", AudioType.Audio, AudioRequirement.Mandatory, true);
                    break;

                case 2:
                    EnableUserInput(15000);
                    NavBar.EnableButton(NavBarButton.Start, false);
                    NavBar.LegacyShow(false, false);
                    AudioManager.PlayInstruction(_letsGoAudio);
                    break;

                default:
                    // Any interaction number past 2 calls RepeatInteraction instead of running a
                    // step.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion Activity States

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "LetsGo":
                    NavBar.Highlight(NavBarButton.Start);
                    break;
                default:
                    break;
            }

            // The base handler runs after the highlight check for every audio, not just LetsGo.
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "LetsGo":
                    NavBar.Unhighlight(NavBarButton.Start);
                    break;
                default:
                    break;
            }

            base.AudioManager_AudioStopped(sender, e);
        }
    }
}
