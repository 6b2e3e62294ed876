using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// Items laid out in rows inside a container. A press on a clickable item picks it up (it
    /// becomes the active item); a draggable item released within the radius of a drop location
    /// is placed there at that location's drop scale, and anywhere else it goes back to its place
    /// in the container. Drop locations are stage coordinates. Items start neither clickable nor
    /// draggable.
    /// </summary>
    public class DragAndDrop : IDragAndDrop
    {
        private readonly List<ISprite> _items;
        private readonly List<Point> _originalLocations = new List<Point>();
        private readonly HashSet<int> _lockedItems = new HashSet<int>();
        private ISprite _container;
        private int _activeIndex = -1;

        public event EventHandler<AnswerSelectedArgs> OnAnswerSelectedHandler;

        public event EventHandler<ItemPickedUpArgs> OnItemPickedUpHandler;

        public DragAndDrop(List<Point> droppableLocations, List<double> droppableAreaRadius, List<double> dropScales, List<ISprite> items, ISprite itemContainer, int numRows)
        {
            DroppableLocations = droppableLocations;
            DroppableAreaRadius = droppableAreaRadius;
            DropScales = dropScales;
            OriginalItemSize = new List<Point>();
            _items = items;

            foreach (var item in _items)
            {
                item.PressBegan += ItemPressBegan;
                item.PressEnded += ItemPressEnded;
            }

            UpdateContainer(itemContainer, numRows);
            DisableClickingOnAllItems();
            DisableDraggingOnAllItems();
        }

        public List<Point> DroppableLocations { get; set; }

        public List<double> DropScales { get; set; }

        /// <summary>
        /// Width and height of each item as laid out in the container.
        /// </summary>
        public List<Point> OriginalItemSize { get; set; }

        public List<double> DroppableAreaRadius { get; set; }

        /// <summary>
        /// Index of the item picked up last, or -1 before any.
        /// </summary>
        public int GetActiveSpriteIndex()
        {
            return _activeIndex;
        }

        /// <summary>
        /// Locked items stay as they are.
        /// </summary>
        public void EnableDraggingOnAllItems()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (!_lockedItems.Contains(i))
                {
                    _items[i].Dragging.IsEnabled = true;
                }
            }
        }

        public void DisableDraggingOnAllItems()
        {
            foreach (var item in _items)
            {
                item.Dragging.IsEnabled = false;
            }
        }

        /// <summary>
        /// Locked items stay as they are.
        /// </summary>
        public void EnableClickingOnAllItems()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (!_lockedItems.Contains(i))
                {
                    _items[i].Enable();
                }
            }
        }

        public void DisableClickingOnAllItems()
        {
            foreach (var item in _items)
            {
                item.Disable();
            }
        }

        /// <summary>
        /// Puts the active item back at its place and size in the container.
        /// </summary>
        public void ResetActiveItemLocation()
        {
            if (_activeIndex < 0)
            {
                return;
            }

            var item = _items[_activeIndex];
            item.Resize(OriginalItemSize[_activeIndex].X, OriginalItemSize[_activeIndex].Y);
            item.CenterRegPoint();
            item.Location = _originalLocations[_activeIndex];
        }

        /// <summary>
        /// The active item stays where it is and takes no more presses or drags.
        /// </summary>
        public void LockActiveItemsLocation()
        {
            if (_activeIndex < 0)
            {
                return;
            }

            _lockedItems.Add(_activeIndex);
            _items[_activeIndex].Disable();
            _items[_activeIndex].Dragging.IsEnabled = false;
        }

        /// <summary>
        /// Parents the items to the container, centred in equal cells: numRows rows, with as many
        /// columns as the rows need. Each item's place and size become its original ones.
        /// </summary>
        public void UpdateContainer(ISprite container, int numRows)
        {
            _container = container;
            _originalLocations.Clear();
            OriginalItemSize.Clear();

            var rows = Math.Max(1, numRows);
            var columns = (_items.Count + rows - 1) / rows;
            var cellWidth = columns > 0 ? container.Width / columns : container.Width;
            var cellHeight = container.Height / rows;

            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                var row = i / Math.Max(1, columns);
                var column = i % Math.Max(1, columns);

                item.ChangeParentTo(container);
                item.CenterRegPoint();
                item.Location = new Point((column + 0.5) * cellWidth, (row + 0.5) * cellHeight);

                _originalLocations.Add(item.Location);
                OriginalItemSize.Add(new Point(item.Width, item.Height));
            }
        }

        /// <summary>
        /// A press on an item that is not already picked up and draggable picks it up.
        /// </summary>
        private void ItemPressBegan(object sender, PressEventArgs args)
        {
            var index = _items.IndexOf(sender as ISprite);
            if (index < 0 || _lockedItems.Contains(index) || (index == _activeIndex && _items[index].Dragging.IsEnabled))
            {
                return;
            }

            _activeIndex = index;
            OnItemPickedUpHandler.RaiseEvent(this, new ItemPickedUpArgs(index));
        }

        /// <summary>
        /// Only a drag of the active item is dropped; the first drop location whose radius holds
        /// the item's centre takes it.
        /// </summary>
        private void ItemPressEnded(object sender, PressEventArgs args)
        {
            var index = _items.IndexOf(sender as ISprite);
            if (index < 0 || index != _activeIndex || !_items[index].Dragging.IsEnabled)
            {
                return;
            }

            var item = _items[index];
            for (int i = 0; i < DroppableLocations.Count && i < DroppableAreaRadius.Count; i++)
            {
                if (item.ScreenLocation.DistanceFrom(DroppableLocations[i]) <= DroppableAreaRadius[i])
                {
                    if (i < DropScales.Count)
                    {
                        item.Resize(OriginalItemSize[index].X * DropScales[i], OriginalItemSize[index].Y * DropScales[i]);
                        item.CenterRegPoint();
                    }
                    item.Location = DroppableLocations[i] - new Point(_container.ScreenX, _container.ScreenY);
                    OnAnswerSelectedHandler.RaiseEvent(this, new AnswerSelectedArgs(index, i));
                    return;
                }
            }

            ResetActiveItemLocation();
        }
    }
}
