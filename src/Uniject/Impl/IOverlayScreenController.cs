using System;

namespace Uniject.Impl
{
    /// <summary>
    /// Shows a full-screen picture over everything else and ticks every frame, also while hidden.
    /// </summary>
    public interface IOverlayScreenController
    {
        /// <summary>
        /// Raised every frame.
        /// </summary>
        event Action UpdateTick;

        /// <summary>
        /// Raised once when the time given to Wait has passed.
        /// </summary>
        event EventHandler WaitTimeReached;

        bool Visible { set; }

        /// <summary>
        /// Shows the material at the path (in Resources) as the picture.
        /// </summary>
        void SetOverlayScreen(string materialPath);

        void Wait(int milliseconds);

        void StopWaiting();
    }
}
