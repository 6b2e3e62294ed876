/*
 * Runs a single-state activity that plays a video and then instructions, stepping through
 * StateManager interaction numbers. Interaction 1 disables the PlayAgain and Instructions buttons
 * and jumps to Play, where the video is loaded, played and disposed, and an instruction sequence
 * follows. The PlayAgain handler clears _firstTime and jumps back to Play, so replays skip
 * instruct1. The audio event overrides flash a nav button while each instruction plays.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.SilabasYAplausos
{
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Production)]
    [ActivitySequenceName("SílabasYAplausos")]
    public class SilabasYAplausos : Activity
    {
        /// <summary>
        /// Exposes the current video, which is null until interaction Play has run.
        /// </summary>
        protected IVideo test_video
        {
            get
            {
                return _vid;
            }
        }
        protected const int ActivityState = 1;
        /// <summary>
        /// Play is 10, so the jump from interaction 1 skips numbers 2 to 9, and the following steps
        /// are cases 11 to 13.
        /// </summary>
        private const int Play = 10;


        public SilabasYAplausos(ActivityDependencies dependencies) : base(dependencies)
        {
        }

        [State(ActivityState)]
        public void State_PlayVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Marks the first pass so that interaction 12 queues both instructions.
                    _firstTime = true;
                    _instruct1 = InitializeAudio("instruct1", AudioType.Instruct);
                    _instruct2 = InitializeAudio("instruct2", AudioType.Instruct);
                    break;
                case 1:
                    // Disable Buttons until video is done
                    NavBar.EnableButton(NavBarButton.PlayAgain, false);
                    NavBar.EnableButton(NavBarButton.Instructions, false);
                    // Splits out this part are so we can test these bits out in the test activity
                    StateManager.GoToInteraction(Play);
                    break;
                case Play:
                    _vid = InitializeVideo("video", null, true);
                    break;
                case 11:
                    // Places the video at the origin with height 600, interrupts any playing audio
                    // and keeps user input disabled while the state waits on playback.
                    _vid.Location = Point.Origin;
                    _vid.Height = 600;
                    AudioManager.InterruptAudioSequence();
                    DisableUserInput(true);
                    StateManager.WaitFor(_vid.Play());
                    break;
                case 12:
                    _vid.Dispose();
                    // On replays the Instructions button is disabled and the sequence is instruct2
                    // alone, while the first pass plays instruct1 and then instruct2.
                    if (!_firstTime) NavBar.DisableButton(NavBarButton.Instructions, true);
                    _instructSeq=_firstTime? new AudioSequence(_instruct1,_instruct2): new AudioSequence(_instruct2);
                    break;
                case 13:
                    // Input opens with the value 15000 while the state waits on the instruction
                    // sequence.
                    EnableUserInput(15000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructSeq));
                    break;
                default:
                    // Any interaction number not listed, such as one past 13, repeats instead of
                    // advancing.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Flashes the Instructions button during instruct1 and the PlayAgain button during
        /// instruct2, and ignores other audio names; the stopped handler below undoes the same
        /// pairing.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            string name = e.Audio.AudioName;

            if (name == "instruct1") NavBar.StartFlashing(NavBarButton.Instructions);
            else if (name == "instruct2") NavBar.StartFlashing(NavBarButton.PlayAgain);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            string name = e.Audio.AudioName;

            if (name == "instruct1") NavBar.StopFlashing(NavBarButton.Instructions);
            else if (name == "instruct2") NavBar.StopFlashing(NavBarButton.PlayAgain);
        }

        public override void OnPlayAgainButton()
        {
            // Clearing _firstTime before the jump to Play makes the replay end with instruct2
            // alone and disable the Instructions button; the base handler runs after the jump.
            _firstTime = false;
            StateManager.GoToInteraction(Play);
            base.OnPlayAgainButton();
        }
        public override void OnLetsGoButton()
        {

            // The video is disposed before the base Lets Go handling runs.
            _vid.Dispose();
            base.OnLetsGoButton();
        }

        private IVideo _vid;
        private IAudio _instruct1, _instruct2;
        private bool _firstTime;
        private AudioSequence _instructSeq;
    }
}
