/*
 * Builds drag-and-drop from lists of drop locations, drop radii and drop scales, the items, their
 * container and a row count.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Sprites;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IDragAndDropFactory
    {
        IDragAndDrop Create(
            List<Point> droppableLocations,
            List<double> droppableAreaRadius,
            List<double> dropScales,
            List<ISprite> items,
            ISprite itemContainer,
            int numRows);
    }
}
