/*
 * Keeps exactly one of three cameras enabled, according to CameraState. Start subscribes to the
 * camera button and to the customizer action, then selects the scene view. The button flips
 * between the scene and over-the-shoulder views, and opening or closing the customizer switches to
 * its view or back to the scene.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Switches the coaster's cameras: the camera button swaps the scene view and the view over
    /// the cart, and the customizer has its own view while it is open.
    /// </summary>
    public class MazelCoasterCameraManager : MonoBehaviour, ICameraManager
    {
        /// <summary>
        /// Filled by Zenject injection before Start reads it.
        /// </summary>
        [Inject]
        private ICameraTrigger _cameraTrigger = null;
        [Inject("Customizer")]
        private ActivatableAction _customizerAction = null;

        /// <summary>
        /// All three cameras must be set before Start, since every SetCameraState call writes to
        /// each of them.
        /// </summary>
        public Camera SceneCamera;
        public Camera OverTheShoulderCamera;
        public Camera CustomizerCamera;

        public MazelCoasterCameraState CameraState { get; private set; }

        public void Start()
        {
            _cameraTrigger.CameraButtonPressed += CameraButtonPressed;
            _customizerAction.Activated += () => SetCameraState(MazelCoasterCameraState.Customizer);
            _customizerAction.Deactivated += () => SetCameraState(MazelCoasterCameraState.Scene);

            SetCameraState(MazelCoasterCameraState.Scene);
        }

        private void CameraButtonPressed()
        {
            // Any state other than Scene, Customizer included, goes back to Scene.
            SetCameraState(CameraState == MazelCoasterCameraState.Scene
                ? MazelCoasterCameraState.OverTheShoulder
                : MazelCoasterCameraState.Scene);
        }

        private void SetCameraState(MazelCoasterCameraState state)
        {
            CameraState = state;
            // Each flag is tested against one state, so only the matching camera stays on.
            SceneCamera.enabled = state == MazelCoasterCameraState.Scene;
            OverTheShoulderCamera.enabled = state == MazelCoasterCameraState.OverTheShoulder;
            CustomizerCamera.enabled = state == MazelCoasterCameraState.Customizer;
        }
    }
}
