/*
 * Implements ICameras with three lazily built UnityCamera instances, one per property, and routes
 * Main through Camera2D so both return the same object.
 */
using ValneRex;
using ValneRex.Primitives;
using Uniject;

namespace SelvoVel
{
    /// <summary>
    /// Each camera is created on first access, and later reads return the same instance.
    /// </summary>
    public class ILECameras : ICameras
    {
        /// <summary>
        /// Null until the matching property is first read, and only that property's getter assigns
        /// it.
        /// </summary>
        private ICamera _camera2D;
        private ICamera _cameraUI;
        private ICamera _cameraOverlayScreen;

        public ILECameras()
        {
        }

        public ICamera Camera2D
        {
            get
            {
                if (_camera2D == null)
                {
                    _camera2D = new UnityCamera("2D Camera");
                }

                return _camera2D;
            }
        }

        public ICamera CameraUI
        {
            get
            {
                // Each getter passes a different name to UnityCamera, so the three properties
                // never share an instance.
                if (_cameraUI == null)
                {
                    _cameraUI = new UnityCamera("UI Camera");
                }
                return _cameraUI;
            }
        }

        public ICamera CameraOverlayScreen
        {
            get
            {
                if (_cameraOverlayScreen == null)
                {
                    _cameraOverlayScreen = new UnityCamera("OverlayScreen Camera");
                }
                return _cameraOverlayScreen;
            }
        }

        /// <summary>
        /// Main is always the 2D camera.
        /// </summary>
        public ICamera Main
        {
            get
            {
                // Reading through the property, not the field, means calling Main first still
                // creates the 2D camera.
                return Camera2D;
            }
        }
    }
}
