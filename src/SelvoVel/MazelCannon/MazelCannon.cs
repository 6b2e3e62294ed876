/*
 * An internal-release activity with a single state that sets up the "MazelCannon" scene. The
 * constructor turns off the 2D camera and its audio listener. On interaction 0 the state marks the
 * activity non-sequenced, initializes the scene and disables the nav bar.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;

namespace SelvoVel.MazelCannon
{
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Internal)]
    public class MazelCannon : Activity
    {
        #region SceneInfo
        IScene _scene;
        #endregion SceneInfo

        public MazelCannon(ActivityDependencies dependencies, ICameras cameras) : base(dependencies)
        {
            // Disable 2D camera and audio
            cameras.Camera2D.Enabled = false;
            cameras.Camera2D.DisableAudioListener();
        }

        #region States

        /// <summary>
        /// Executes when the activity starts.
        /// </summary>
        [State(1)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _nonSequencedActivity = true;
                    _scene = InitializeScene("MazelCannon");
                    NavBar.Disable();
                    break;
                default:
                    // Every interaction past 0 is passed to RepeatInteraction, so the setup runs
                    // only on interaction 0.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion States
    }
}
