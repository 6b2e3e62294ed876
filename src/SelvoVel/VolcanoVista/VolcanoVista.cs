/*
 * Activity that disables the 2D camera and its audio listener on construction and has one state:
 * interaction 0 loads the VolcanoVista scene and disables the nav bar, interaction 1 unloads the
 * scene's bundle.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Media;

namespace SelvoVel.VolcanoVista
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    public class VolcanoVista : Activity
    {
        private IScene _scene;

        public VolcanoVista(ActivityDependencies dependencies, ICameras cameras)
            : base(dependencies)
        {
            cameras.Camera2D.DisableAudioListener();
            cameras.Camera2D.Enabled = false;
        }

        [State(1)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _nonSequencedActivity = true;
                    _scene = InitializeScene("VolcanoVista");
                    NavBar.Disable();
                    break;
                case 1:
                    _scene.UnloadBundle();
                    break;
                // Interactions beyond 1 repeat rather than move on.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
