/*
 * Activity that switches off the 2D camera and its audio listener on construction, stores the data
 * providers it receives, and runs one state. Interaction 0 prepares the Windmill_Song music track
 * and the WindmillValley scene and disables the nav bar; interaction 1 starts the track through
 * AudioManager.PlaySfx and unloads the scene's bundle; every later interaction repeats rather than
 * advancing.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.WindmillValley
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    public class WindmillValley : Activity
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly IPreviousActivityData _previousActivityData;
        private IScene _scene;
        private IAudio _backgroundMusic;

        public WindmillValley(ActivityDependencies dependencies, ICameras cameras, IDynamicDataProvider dynamicDataProvider, IPreviousActivityData previousActivityData)
            : base(dependencies)
        {
            cameras.Camera2D.DisableAudioListener();
            cameras.Camera2D.Enabled = false;
            _dynamicDataProvider = dynamicDataProvider;
            _previousActivityData = previousActivityData;
        }

        [State(1)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _nonSequencedActivity = true;
                    // Step 1 plays this track, so the field has to be filled here in step 0 first.
                    _backgroundMusic = InitializeAudio("Windmill_Song", AudioType.Music, AudioRequirement.Required, true);
                    _scene = InitializeScene("WindmillValley");
                    NavBar.Disable();
                    break;
                case 1:
                    AudioManager.PlaySfx(_backgroundMusic, 0.5f, true, false);
                    _scene.UnloadBundle();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
