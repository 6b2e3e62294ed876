using System;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Event;

namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Represents a generic option that can be dragged onto the screen
    /// </summary>
	public interface IDragAndDropOption: IDragAndDropItem
    {
        /// <summary>
        /// Triggered when the option has bounced.
        /// </summary>
        event EventHandler<EventArgs> Bounced;

        /// <summary>
        /// The id of the target this option corresponds to.
        /// </summary>
        string TargetID { get; set; }

        /// <summary>
        /// The currently selected target, i.e. the target that this option is 
        /// currently placed over; if none, this value is blank.
        /// </summary>
        string SelectedTargetID { get; set; }

        /// <summary>
        /// Milliseconds a move lasts if the item is to move.  This is only used if the option has movement beyond dragging, i.e bouncing.
        /// </summary>
        int MovingMillis { get; set; }

        /// <summary>
        /// The move timer, if any.
        /// </summary>
        IActivityTimer MoveTimer { get; set; }

        /// <summary>
        /// After a movement cycle should we start right or left
        /// </summary>
        bool RecentlyDeselected { get; set; }

        /// <summary>
        /// Sets the bounds, speed, and direction of the item movement
        /// </summary>
        void AddMovementBounds(Rect bounceBounds, int xMovement, bool startRight );

        /// <summary>
        /// Starts the movement.
        /// </summary>
        /// <param name='delay'>
        /// The delay before the movement should begin
        /// </param>
        void StartMovement(int delay = 0);
        

        /// <summary>
        /// Resumes the movement.
        /// </summary>
        void ResumeMovement();

        /// <summary>
        /// Stops the movement.
        /// </summary>
        void StopMovement();
        
        /// <summary>
        /// Adjusts the location of the option up a screen if it lands under the warehouse
        /// </summary>
        /// <param name="lowY">
        /// The y coordinate of the warehouse.
        /// </param>
        /// <param name="milliseconds">
        /// The optional movement time to get to new location.
        /// </param>
        void AdjustLocation(int lowY, int milliseconds = 0);
        
        

    }
}
