using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// A camera a scene renders with.
    /// </summary>
    public interface ICamera
    {
        /// <summary>
        /// Whether the camera renders.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// The camera's game object.
        /// </summary>
        GameObject GameObject { get; }

        /// <summary>
        /// Width of the camera's view in pixels.
        /// </summary>
        int PixelWidth { get; }

        /// <summary>
        /// Height of the camera's view in pixels.
        /// </summary>
        int PixelHeight { get; }

        /// <summary>
        /// Stops the camera's audio listener, so another camera can hear the scene.
        /// </summary>
        void DisableAudioListener();

        /// <summary>
        /// Makes the camera clear only depth, so what is below it stays visible.
        /// </summary>
        void SwitchToDepthOnly();

        Vector3 WorldToScreenPoint(Vector3 position);

        Vector3 ScreenToWorldPoint(Vector3 position);
    }
}
