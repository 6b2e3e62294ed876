/*
 * Activity that turns off the 2D camera and its audio listener when built, keeps the data
 * providers it is given, and runs a single state. Interaction 0 prepares the Western_Song music
 * track and the Western scene and disables the nav bar; interaction 1 starts that music through
 * AudioManager.PlaySfx and unloads the scene's bundle; any later interaction is repeated instead
 * of advancing.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Western
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    public class Western : Activity
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly IPreviousActivityData _previousActivityData;
        private IScene _scene;
        private IAudio _backgroundMusic;

        public Western(ActivityDependencies dependencies, ICameras cameras, IDynamicDataProvider dynamicDataProvider, IPreviousActivityData previousActivityData)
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
                    // _backgroundMusic must be set here, since step 1 plays it.
                    _backgroundMusic = InitializeAudio("Western_Song", AudioType.Music, AudioRequirement.Required, true);
                    _scene = InitializeScene("Western");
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
