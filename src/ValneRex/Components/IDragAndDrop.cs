/*
 * Declares a drag-and-drop contract that reports answer selection and item pickup through two
 * events. Drop targets are described by four settable lists: locations, scales, original item
 * sizes and radii. Dragging and clicking can each be switched on or off for all items at once.
 * UpdateContainer takes a container sprite and a row count.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Media;

namespace ValneRex.Components
{
    public interface IDragAndDrop
    {
        event EventHandler<AnswerSelectedArgs> OnAnswerSelectedHandler;

        event EventHandler<ItemPickedUpArgs> OnItemPickedUpHandler;

        List<Point> DroppableLocations { get; set; }

        List<double> DropScales { get; set; }

        List<Point> OriginalItemSize { get; set; }

        List<double> DroppableAreaRadius { get; set; }

        int GetActiveSpriteIndex();

        void EnableDraggingOnAllItems();

        void DisableDraggingOnAllItems();

        void EnableClickingOnAllItems();

        void DisableClickingOnAllItems();

        void ResetActiveItemLocation();

        void LockActiveItemsLocation();

        void UpdateContainer(ISprite container, int numRows);
    }
}
