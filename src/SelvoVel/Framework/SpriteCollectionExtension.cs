using System;
using System.Collections.Generic;
using System.Linq;

using QuaviTix;
using ValneRex.Sprites;

using IRectangleSprite = ValneRex.Sprites.IRectangleSprite;

namespace SelvoVel.Framework
{
    /// <summary>
    /// A series of static extension functions to help in arranging collections of sprites.
    /// </summary>
    public static class SpriteCollectionExtension
    {
        /// <summary>
        /// Distributes a list of IRectangleSprites evenly between two points.  This is one line of a n+1 dimensional hyperplane 
        /// where n is equal to the number of elements in the list.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void EvenlyDistribute(this List<IRectangleSprite> items, Point begin, Point end)
        {
            items.Cast<ISprite>().EvenlyDistribute(begin, end);
        }

        /// <summary>
        /// Distributes a list of IAnimations evenly between two points.  This is one line of a n+1 dimensional hyperplane 
        /// where n is equal to the number of elements in the list.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void EvenlyDistribute(this List<IAnimation> items, Point begin, Point end)
        {
            items.Cast<ISprite>().EvenlyDistribute(begin, end);
        }

        /// <summary>
        /// Distributes a list of IButtonSprites evenly between two points.  This is one line of a n+1 dimensional hyperplane 
        /// where n is equal to the number of elements in the list.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void EvenlyDistribute(this List<IButtonSprite> items, Point begin, Point end)
        {
            items.Cast<ISprite>().EvenlyDistribute(begin, end);
        }

        /// <summary>
        /// Distributes a list of ITexts evenly between two points.  This is one line of a n+1 dimensional hyperplane 
        /// where n is equal to the number of elements in the list.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void EvenlyDistribute(this List<IText> items, Point begin, Point end)
        {
            items.Cast<ISprite>().EvenlyDistribute(begin, end);
        }

        /// <summary>
        /// Distributes a list of IGraphics evenly between two points.  This is one line of a n+1 dimensional hyperplane 
        /// where n is equal to the number of elements in the list.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void EvenlyDistribute(this List<IGraphic> items, Point begin, Point end)
        {
            items.Cast<ISprite>().EvenlyDistribute(begin, end);
        }

        /// <summary>
        /// Distributes a list of Sprites evenly between two points.  This is one line of a n+1 dimensional hyperplane 
        /// where n is equal to the number of elements in the list.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void EvenlyDistribute(this IEnumerable<ISprite> items, Point begin, Point end)
        {
            // Spreads the items along both axes at once. The free space on an axis is divided into
            // Count + 1 equal gaps. For example, a 300 px span holding three 50 px items leaves
            // 150 px, giving gaps of 150 / 4 = 37.5.
            var delta = end - begin;            
            var sprites = items.ToArray();
            var occupiedX = 0.0;

            foreach (var item in sprites)
            {
                occupiedX += item.Width;
            }

            // With no forward extent on an axis, item sizes are ignored when computing the free
            // space on that axis.
            if (delta.X <= 0) occupiedX = 0;

            var unoccupiedX = delta.X - occupiedX;
            var unoccupiedXNegative = unoccupiedX < 0;
            // When the items do not fit, the gaps come from the whole span instead of the leftover
            // space.
            var horizontalSpaceBetweenItems = (unoccupiedXNegative ? delta.X : unoccupiedX) / (sprites.Count() + 1);
            var totalWidthOfItems = 0.0;

            var occupiedY = 0.0;

            foreach (var item in sprites)
            {
                occupiedY += item.Height;
            }

            if (delta.Y <= 0) occupiedY = 0;

            var unoccupiedY = delta.Y - occupiedY;
            var unoccupiedYNegative = unoccupiedY < 0;
            var verticalSpaceBetweenItems = (unoccupiedYNegative ? delta.Y : unoccupiedY) / (sprites.Count() + 1);
            var totalHeightOfItems = 0.0;

            for (var i = 0; i < sprites.Count(); i++)
            {
                sprites[i].Location = begin + new Point(totalWidthOfItems + ((i + 1) * horizontalSpaceBetweenItems), totalHeightOfItems + ((i + 1) * verticalSpaceBetweenItems));

                // Item widths are added to the running offset only when there is positive free
                // space on that axis. Otherwise each position is begin plus a whole number of
                // gaps.
                totalWidthOfItems += !unoccupiedXNegative && unoccupiedX != 0 ? sprites[i].Width : 0.0;
                totalHeightOfItems += !unoccupiedYNegative && unoccupiedY != 0 ? sprites[i].Height : 0.0;
            }
        }

        /// <summary>
        /// Separates each element in a list between two points in incremental steps described by offset.  Unlike EvenlyDistribute, 
        /// each element is placed a fixed distance away from the last, staring at begin.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="offset">The offset between one item and the next</param>
        public static void Space(this List<IRectangleSprite> items, Point begin, Point offset)
        {
            items.Cast<ISprite>().Space(begin, offset);
        }

        /// <summary>
        /// Separates each element in a list between two points in incremental steps described by offset.  Unlike EvenlyDistribute, 
        /// each element is placed a fixed distance away from the last, staring at begin.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="offset">The offset between one item and the next</param>
        public static void Space(this List<IAnimation> items, Point begin, Point offset)
        {
            items.Cast<ISprite>().Space(begin, offset);
        }

        /// <summary>
        /// Separates each element in a list between two points in incremental steps described by offset.  Unlike EvenlyDistribute, 
        /// each element is placed a fixed distance away from the last, staring at begin.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="offset">The offset between one item and the next</param>
        public static void Space(this List<IButtonSprite> items, Point begin, Point offset)
        {
            items.Cast<ISprite>().Space(begin, offset);
        }

        /// <summary>
        /// Separates each element in a list between two points in incremental steps described by offset.  Unlike EvenlyDistribute, 
        /// each element is placed a fixed distance away from the last, staring at begin.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="offset">The offset between one item and the next</param>
        public static void Space(this List<IText> items, Point begin, Point offset)
        {
            items.Cast<ISprite>().Space(begin, offset);
        }

        /// <summary>
        /// Separates each element in a list between two points in incremental steps described by offset.  Unlike EvenlyDistribute, 
        /// each element is placed a fixed distance away from the last, staring at begin.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="offset">The offset between one item and the next</param>
        public static void Space(this List<IGraphic> items, Point begin, Point offset)
        {
            items.Cast<ISprite>().Space(begin, offset);
        }

        /// <summary>
        /// Separates each element in a list between two points in incremental steps described by offset.  Unlike EvenlyDistribute, 
        /// each element is placed a fixed distance away from the last, staring at begin.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="offset">The offset between one item and the next</param>
        public static void Space(this IEnumerable<ISprite> items, Point begin, Point offset)
        {
            // Each item is placed one offset step after the previous one. On an axis where the
            // offset is non-zero, the previous items' sizes are also added. For example, begin
            // (0,0), offset (10,0) and 40 px wide items give x = 0, 50, 100.
            var list = items.ToList();
            var horizontalSpaceBetweenItems = 0.0;
            var verticalSpaceBetweenItems = 0.0;

            for (int i = 0; i < list.Count(); i++)
            {
                var x = begin.X + (i * offset.X) + horizontalSpaceBetweenItems;
                var y = begin.Y + (i * offset.Y) + verticalSpaceBetweenItems;
                list[i].Location = new Point(x, y);
                horizontalSpaceBetweenItems += !(offset.X != 0) ? 0.0 : list[i].Width;
                verticalSpaceBetweenItems += !(offset.Y != 0) ? 0.0 : list[i].Height;
            }
        }

        /// <summary>
        /// Snaps all elements in a list so that their centers lie on a line between two given points.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void Center(this List<IRectangleSprite> items, Point begin, Point end)
        {
            items.Cast<ISprite>().Center(begin, end);
        }


        /// <summary>
        /// Snaps all elements in a list so that their centers lie on a line between two given points.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void Center(this List<IAnimation> items, Point begin, Point end)
        {
            items.Cast<ISprite>().Center(begin, end);
        }

        /// <summary>
        /// Snaps all elements in a list so that their centers lie on a line between two given points.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void Center(this List<IButtonSprite> items, Point begin, Point end)
        {
            items.Cast<ISprite>().Center(begin, end);
        }

        /// <summary>
        /// Snaps all elements in a list so that their centers lie on a line between two given points.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void Center(this List<IText> items, Point begin, Point end)
        {
            items.Cast<ISprite>().Center(begin, end);
        }

        /// <summary>
        /// Snaps all elements in a list so that their centers lie on a line between two given points.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void Center(this List<IGraphic> items, Point begin, Point end)
        {
            items.Cast<ISprite>().Center(begin, end);
        }

        /// <summary>
        /// Snaps all elements in a list so that their centers lie on a line between two given points.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="begin">The first point on the line</param>
        /// <param name="end">The last point on the line</param>
        public static void Center(this IEnumerable<ISprite> items, Point begin, Point end)
        {
            // Each item's current location is projected onto the infinite line through begin and
            // end, not clamped to the segment. begin and end must differ, or the divisor below is
            // zero.
            Point a = begin, b = end;

            foreach (ISprite item in items)
            {
                Point pos = item.Location;
                double dx = b.X - a.X;
                double dy = b.Y - a.Y;

                // t is the projection factor along begin->end.
                double t = ((pos.X - a.X) * dx + (pos.Y - a.Y) * dy) / (dx * dx + dy * dy);

                Point n = new Point(a.X + (t * (b.X - a.X)), a.Y + (t * (b.Y - a.Y)));
                // The half-size shift puts the item's centre on the line. For example, with begin
                // (0,0), end (100,0), an item at (40,30) of size 20x10 projects to (40,0) and is
                // placed at (30,-5).
                item.Location = n - new Point(item.Width / 2, item.Height / 2);
            }
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void Grid(this List<IRectangleSprite> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().Grid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void Grid(this List<IAnimation> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().Grid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void Grid(this List<IButtonSprite> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().Grid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void Grid(this List<IText> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().Grid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void Grid(this List<IGraphic> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().Grid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void Grid(this IEnumerable<ISprite> items, Point upperLeft, Point offset, int columns)
        {
            // columns must be positive, because it is used as a divisor. An empty list returns
            // without changes.
            var list = items.ToList();

            if (list.Count == 0) return;

            // Moving every item to the origin first makes BoundingRect return the largest width
            // and largest height, which become a uniform cell size.
            foreach (var item in list)
            {
                item.Location = Point.Origin;
            }

            var boundingRect = BoundingRect(list);
            
            for (var i = 0; i < list.Count(); i++)
            {
                // Items fill rows left to right. With 2 columns, item 4 lands in column 0 of row
                // 2.
                var x = ((i % columns)) * (boundingRect.Width + offset.X);
                var y = (i / columns) * (boundingRect.Height + offset.Y);
                list[i].Location = upperLeft + new Point(x, y);
            }
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern, but does not calculate 
        /// the size of the bounding rect.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void ExplicitGrid(this List<IRectangleSprite> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().ExplicitGrid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern, but does not calculate 
        /// the size of the bounding rect.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void ExplicitGrid(this List<IAnimation> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().ExplicitGrid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern, but does not calculate 
        /// the size of the bounding rect.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void ExplicitGrid(this List<IButtonSprite> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().ExplicitGrid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern, but does not calculate 
        /// the size of the bounding rect.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void ExplicitGrid(this List<IText> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().ExplicitGrid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern, but does not calculate 
        /// the size of the bounding rect.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void ExplicitGrid(this List<IGraphic> items, Point upperLeft, Point offset, int columns)
        {
            items.Cast<ISprite>().ExplicitGrid(upperLeft, offset, columns);
        }

        /// <summary>
        /// Sets the Location property of all elements in a list in a grid pattern, but does not calculate 
        /// the size of the bounding rect.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="upperLeft">The location of the grid's upper left corner</param>
        /// <param name="offset">The horizontal and vertical space in between elements</param>
        /// <param name="columns">The number elements in a row</param>
        public static void ExplicitGrid(this IEnumerable<ISprite> items, Point upperLeft, Point offset, int columns)
        {
            var list = items.ToList();

            if (list.Count == 0) return;
            
            // The cell size comes from the first item alone, so this assumes equally sized items.
            // columns must be positive.
            var width = list[0].Width;
            var height = list[0].Height;

            for (var i = 0; i < list.Count(); i++)
            {
                var x = ((i % columns)) * (width + offset.X);
                var y = (i / columns) * (height + offset.Y);
                list[i].Location = upperLeft + new Point(x, y);
            }
        }

        /// <summary>
        /// Calculates the smallest rect that would contain all the elements in a list and returns it.  
        /// This function does not account for rotation or scale, and instead assumes the elements are always level and in their orignal size.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="additionalMargin">The amount of space in pixels outside the maximum distance</param>
        /// <returns>The rectangle that graphically contains every element</returns>
        public static Rect BoundingRect(this List<IRectangleSprite> items, int additionalMargin = 0)
        {
            return items.Cast<ISprite>().BoundingRect(additionalMargin);
        }

        /// <summary>
        /// Calculates the smallest rect that would contain all the elements in a list and returns it.  
        /// This function does not account for rotation or scale, and instead assumes the elements are always level and in their orignal size.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="additionalMargin">The amount of space in pixels outside the maximum distance</param>
        /// <returns>The rectangle that graphically contains every element</returns>
        public static Rect BoundingRect(this List<IAnimation> items, int additionalMargin = 0)
        {
            return items.Cast<ISprite>().BoundingRect(additionalMargin);
        }

        /// <summary>
        /// Calculates the smallest rect that would contain all the elements in a list and returns it.  
        /// This function does not account for rotation or scale, and instead assumes the elements are always level and in their orignal size.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="additionalMargin">The amount of space in pixels outside the maximum distance</param>
        /// <returns>The rectangle that graphically contains every element</returns>
        public static Rect BoundingRect(this List<IButtonSprite> items, int additionalMargin = 0)
        {
            return items.Cast<ISprite>().BoundingRect(additionalMargin);
        }

        /// <summary>
        /// Calculates the smallest rect that would contain all the elements in a list and returns it.  
        /// This function does not account for rotation or scale, and instead assumes the elements are always level and in their orignal size.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="additionalMargin">The amount of space in pixels outside the maximum distance</param>
        /// <returns>The rectangle that graphically contains every element</returns>
        public static Rect BoundingRect(this List<IText> items, int additionalMargin = 0)
        {
            return items.Cast<ISprite>().BoundingRect(additionalMargin);
        }

        /// <summary>
        /// Calculates the smallest rect that would contain all the elements in a list and returns it.  
        /// This function does not account for rotation or scale, and instead assumes the elements are always level and in their orignal size.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="additionalMargin">The amount of space in pixels outside the maximum distance</param>
        /// <returns>The rectangle that graphically contains every element</returns>
        public static Rect BoundingRect(this List<IGraphic> items, int additionalMargin = 0)
        {
            return items.Cast<ISprite>().BoundingRect(additionalMargin);
        }

        /// <summary>
        /// Calculates the smallest rect that would contain all the elements in a list and returns it.  
        /// This function does not account for rotation or scale, and instead assumes the elements are always level and in their orignal size.
        /// </summary>
        /// <param name="items">The list to be acted on</param>
        /// <param name="additionalMargin">The amount of space in pixels outside the maximum distance</param>
        /// <returns>The rectangle that graphically contains every element</returns>
        public static Rect BoundingRect(this IEnumerable<ISprite> items, int additionalMargin = 0)
        {
            // Needs at least one item, because list[0] seeds every extreme.
            var list = items.ToArray();
            
            // The left and top edges come from X and Y, while the right and bottom edges come from
            // ScreenRect.
            var left = list[0].X;
            
            foreach (var item in list) 
                left = item.X < left ? item.X : left;

            

            var top = list[0].Y;
            
            foreach (var item in list) 
                top = item.Y < top ? item.Y : top;

            
            var right = list[0].ScreenRect.BottomRight.X;
            
            foreach (var item in list) 
                right = item.ScreenRect.BottomRight.X > right ? item.ScreenRect.BottomRight.X : right;

            // The right and bottom extremes are turned into a width and a height relative to left
            // and top.
            right -= left;
            
            var bottom = list[0].ScreenRect.BottomRight.Y;
            
            foreach (var item in list) 
                bottom = item.ScreenRect.BottomRight.Y > bottom ? item.ScreenRect.BottomRight.Y : bottom;

            bottom -= top;

            // The margin is added on every side, so the size grows by twice the margin. For
            // example, left 10 and width 90 with margin 5 give x 5 and width 100.
            return new Rect(left - additionalMargin, top - additionalMargin, right + (2 * additionalMargin), bottom + (2 * additionalMargin));
        }
    }
}
