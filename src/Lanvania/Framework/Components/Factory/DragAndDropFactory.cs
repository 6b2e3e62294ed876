using System.Collections.Generic;
using QuaviTix;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Factory
{
    /// <summary>
    /// Stateless; each Create call returns a new DragAndDrop.
    /// </summary>
    public class DragAndDropFactory : IDragAndDropFactory
    {
        /// <summary>
        /// Base constructor for the <see cref="DragAndDropFactory"/>
        /// </summary>
        public DragAndDropFactory()
        {
        }

        /// <summary>
        /// Creates a drag and drop and returns it as a sprite. 
        /// </summary>
        /// <param name="itemContainer">This should contain all drag and drop items, and can be the root of the (hierarchical) game object tree.</param>
        /// <param name="droppableLocations">Some game objects are specifically designed to be dropped into certain areas of the drag and drop, these are the designated areas.</param>
        /// <param name="droppableAreaRadius">The designated areas are circular, this is the radius of the area.</param>
        /// <param name="dropScales">For each droppable location, there is a corresponding drop scale. The drop scale is the scale an item should be when dropped into that area.</param>
        /// <param name="items">The item list is the complete list of items in the set.</param>
        /// <param name="numRows">How many rows should the drag and drop be broken into?</param>
        /// <returns>A drag and drop instance.</returns>
        public IDragAndDrop Create(List<Point> droppableLocations, List<double> droppableAreaRadius, List<double> dropScales, List<ISprite> items, ISprite itemContainer, int numRows)
        {
            // dropScales is indexed in step with droppableLocations, so entry i of each list
            // describes the same drop area. Their lengths are not compared here.
            return new Implementation.DragAndDrop(droppableLocations, droppableAreaRadius, dropScales, items, itemContainer, numRows);
        }
    }
}
