using System;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Whether and where a sprite follows the press that began on it. A drag further than a few
    /// pixels keeps its release from counting as a press.
    /// </summary>
    public class Dragging : IDragging
    {
        public bool IsEnabled { get; set; }

        /// <summary>
        /// The area (parent coordinates) the sprite stays inside, or with one side zero the line its
        /// point stays on; both sides zero for no limit.
        /// </summary>
        public Rect Rect { get; set; }

        public bool HasMomentum { get; set; }

        public bool WasDraggedTooFarToFirePressedEvent { get; private set; }

        public event EventHandler<LocationArgs> MomentumMoving;

        public event EventHandler<LocationArgs> MomentumEnded;

        /// <summary>
        /// A new press starts a new drag.
        /// </summary>
        public void BeginDrag()
        {
            WasDraggedTooFarToFirePressedEvent = false;
        }

        public void DraggedTooFar()
        {
            WasDraggedTooFarToFirePressedEvent = true;
        }
    }
}
