using ValneRex.Primitives;
using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// Wraps the camera on the scene object of the given name. When the scene has no such object,
    /// one is made with a camera on it, orthographic over the 800 by 600 world with one unit a
    /// pixel, as the sprites are placed (ToVector3).
    /// </summary>
    public class UnityCamera : ICamera
    {
        private readonly Camera _camera;

        public UnityCamera(string gameObjectName)
        {
            var gameObject = UnityEngine.GameObject.Find(gameObjectName);
            if (gameObject == null)
            {
                gameObject = new GameObject(gameObjectName);
                gameObject.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
            }

            _camera = gameObject.GetComponent<Camera>() ?? gameObject.AddComponent<Camera>();
        }

        public bool Enabled
        {
            get { return _camera.enabled; }
            set { _camera.enabled = value; }
        }

        public GameObject GameObject
        {
            get { return _camera.gameObject; }
        }

        public int PixelWidth
        {
            get { return _camera.pixelWidth; }
        }

        public int PixelHeight
        {
            get { return _camera.pixelHeight; }
        }

        public void DisableAudioListener()
        {
            var audioListener = _camera.GetComponent<AudioListener>();

            if (audioListener != null)
            {
                audioListener.enabled = false;
            }
        }

        /// <summary>
        /// Draws over what the cameras before it drew, clearing only the depth.
        /// </summary>
        public void SwitchToDepthOnly()
        {
            _camera.clearFlags = CameraClearFlags.Depth;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return _camera.WorldToScreenPoint(position);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return _camera.ScreenToWorldPoint(position);
        }
    }
}
