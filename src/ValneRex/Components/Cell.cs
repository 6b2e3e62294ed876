using System;
using QuaviTix;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    /// <summary>
    /// One cell of a selectable table: a rectangle that the cell's own graphics are parented to.
    /// </summary>
    public abstract class Cell : IDisposable
    {
        protected readonly IRectangleSprite _cell;

        protected Cell(IRectangleSprite rect)
        {
            _cell = rect;
        }

        /// <summary>
        /// Width of the cell's rectangle as created.
        /// </summary>
        protected int DefaultCellWidth
        {
            get { return (int)_cell.Width; }
        }

        /// <summary>
        /// Height of the cell's rectangle as created.
        /// </summary>
        protected int DefaultCellHeight
        {
            get { return (int)_cell.Height; }
        }

        public void SetCellLocation(Point location)
        {
            _cell.Location = location;
        }

        public void SetCellColor(Color color)
        {
            _cell.SetColor(color);
        }

        public void Dispose()
        {
            _cell.Dispose();
        }
    }
}
