/*
 * A 3D activity that turns off the 2D camera's audio listener and the camera itself when built,
 * then drives one state. Interaction 0 marks it non-sequenced, loads the scene and disables the
 * nav bar. Interaction 1 clears the 2D camera's tag and unloads the bundle, and later interactions
 * repeat.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;

namespace SelvoVel.Sandbox3D
{
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Internal)]
    public class Sandbox3D : Activity3D
    {
        /// <summary>
        /// Kept so Intro_State can reach the 2D camera after construction.
        /// </summary>
        private ICameras _cameras;

        public Sandbox3D(ActivityDependencies dependencies, ICameras cameras) : base(dependencies)
        {
            _cameras = cameras;
            _cameras.Camera2D.DisableAudioListener();
            _cameras.Camera2D.Enabled = false;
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
                    LoadScene();
                    NavBar.Disable();
                    return;
                case 1:
                    _cameras.Camera2D.GameObject.tag = "Untagged";
                    UnloadBundle();
                    return;
                default:
                    StateManager.RepeatInteraction();
                    return;
            }
        }

        #endregion States

        /// <summary>
        /// Stores the initialized "Sandbox3D" scene in the inherited Scene property, which
        /// Intro_State reaches through this override.
        /// </summary>
        public override void LoadScene()
        {
            Scene = InitializeScene("Sandbox3D");
        }
    }
}
