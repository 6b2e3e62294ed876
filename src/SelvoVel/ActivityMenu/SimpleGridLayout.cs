/*
 * Hands out item positions left to right, wrapping to a new row when an item would pass the grid
 * width, and records the extent used so far.
 */
using QuaviTix;

namespace SelvoVel.ActivityMenu
{
	public class SimpleGridLayout
	{
		private readonly int _itemSpacing;
		private int _xLocation;
		private int _yLocation;

		/// <summary>
		/// An item whose right edge would pass this value starts a new row.
		/// </summary>
		private int totalGridWidth = 753;

		private int _startX;

		private double _currentLineHeight;

		public double MaxWidth { get; set; }
		public double MaxHeight { get; set; }

		public SimpleGridLayout(int itemSpacing, int startX= 0, int startY = 0)
		{
			_itemSpacing = itemSpacing;
			_xLocation = _startX = startX;
			_yLocation = startY;
			_currentLineHeight = 0;
		}


		/// <summary>
		/// For example, with spacing 18 and width 151, X runs 0, 169, 338, 507; the next item would
		/// end at 827 &gt; 753, so it wraps to (startX, y + row height + 18). An item that starts a
		/// row is never wrapped, however wide it is.
		/// </summary>
		public Point GetNextPosition(double width, double height)
		{
			// this is needed to see if we should wrap or not
			bool wrap = _xLocation > _startX && _xLocation + width > totalGridWidth;
			Point loc = new Point(-10000, -10000);
			if (wrap)
			{
				loc = new Point(_startX, _yLocation + _currentLineHeight + _itemSpacing);
				_xLocation = (int)(_startX + width + _itemSpacing);
				_yLocation = (int)(_yLocation + _currentLineHeight + _itemSpacing);
				_currentLineHeight = height;
			}
			else
			{
				loc = new Point(_xLocation, _yLocation);
				_xLocation = (int)(_xLocation + width + _itemSpacing);
				// The row height is the tallest item placed in the row so far.
				_currentLineHeight = height > _currentLineHeight ? height : _currentLineHeight;
			}

			CheckMax(loc, width, height);
			return loc;
		}

		private void CheckMax(Point point, double width, double height)
		{
			if (point.X + width > MaxWidth)
			{
				MaxWidth = point.X + width;
			}
			// MaxHeight includes one spacing below the lowest item.
			if (point.Y + height + _itemSpacing > MaxHeight)
			{
				MaxHeight = point.Y + height + _itemSpacing;
			}
		}
	}
}
