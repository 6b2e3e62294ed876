using ValneRex.Sprites;
using QuaviTix;
using System.Collections.Generic;
using ValneRex.Event;

namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Represents a generic target that can accept objects dragged onto it
    /// </summary>
	public interface IDragAndDropTarget: IDragAndDropItem
    {
        /// <summary>
        /// The sprite representing the target.
        /// </summary>
        ISprite TargetSprite { get; set; }


        /// <summary>
        /// The location where the option is shown when the option has been dropped
        /// </summary>
        Point DroppedOptionLocation { get; set; }

        /// <summary>
        /// Adds a dropped option.
        /// </summary>
        /// <returns>the final location for dropping item</returns>
        /// <param name="item">Item.</param>
        Point AddDroppedOption(IAssessmentItem item);

        /// <summary>
        /// Remove the item from the dropped target.
        /// </summary>
        /// <param name='item'>
        void RemoveDroppedOption(IAssessmentItem item);

        /// <summary>
        /// Stack the option on the target
        /// </summary>
        /// <returns>
        /// Returns the location the option should be placed
        /// </returns> 
        /// <param name='point'>
        /// Point which the option's top left corner is initially at
        /// </param>
        /// /// <param name='dropItem'>
        /// the item to be dropped
        /// </param>
        Point StackOptionsOnTarget(Point point, IAssessmentItem dropItem);
    }
}
