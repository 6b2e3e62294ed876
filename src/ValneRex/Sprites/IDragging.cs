using System;
using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Drag settings of a sprite: whether it can be dragged, the rectangle it is kept in, and the
    /// momentum it keeps after release.
    /// </summary>
    public interface IDragging
    {
        bool IsEnabled { get; set; }

        Rect Rect { get; set; }

        bool HasMomentum { get; set; }

        /// <summary>
        /// True when the last drag went far enough that its release does not count as a press.
        /// </summary>
        bool WasDraggedTooFarToFirePressedEvent { get; }

        event EventHandler<LocationArgs> MomentumMoving;

        event EventHandler<LocationArgs> MomentumEnded;
    }
}
