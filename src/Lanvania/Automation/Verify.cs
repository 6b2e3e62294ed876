/*
 * Labels a recorded path by its X coordinates alone. Any drop in X gives "bounce". Otherwise the X
 * span of three equal thirds is compared as ratios to pick "move", "slide" or "junk".
 */
using System;
using System.Collections.Generic;

using QuaviTix;

namespace Lanvania.Automation
{
    public class Verify
    {
        public static string VerifyMovement(List<Point> points)
        {
            string ret;

            // start begins at 0, so a first point with negative X already counts as a drop.
            double start = 0;
            
            bool junk = false;
            
            bool slide = false;

            bool move = false;
            
           foreach(var item in points)
            {
                if (item.X < start)  
                {
                    junk = true;
                    break;
                }
                else
                {
                    start = item.X;
                }
            }

            if(!junk)
            {
                slide = true;
                move = true;

                int count = points.Count - 1;

                // Each third holds count / 3 points, so at least four points are needed for the
                // thirds to be non-empty, and points from index 3 * point onward are never read.
                // Example with X 0, 8, 10, 11, 11.4, 11.6, 11.7: count is 6, point is 2, and the
                // spans are 8, 1 and 0.2.
                int point = count / 3;

                var first = points.GetRange(0, point);

                var second = points.GetRange(point, point);

                var third = points.GetRange(point * 2, point);
                
                var f = first[first.Count - 1].X - first[0].X;

                var s = second[second.Count - 1].X - second[0].X;

                var t = third[third.Count - 1].X - third[0].X;

                if (Math.Abs(s / f) < 0 && Math.Abs(t/s) < 0)
                {
                    move = false;
                    slide = false;
                }
                else if (s / f < .5 && t / s < .5)
                {
                    move = false;
                }
                else if (s / f > .5 && t / s > .5)
                {
                    slide = false;
                }
                else
                {
                    // Mixed ratios, or a ratio of exactly 0.5, end as "junk".
                    move = false;
                    slide = false;
                }
            }
            if (junk)
            {
                ret = "bounce";
            }
            else if (move)
            {
                ret = "move";
            }
            else if (slide)
            {
                ret = "slide";
            }
            else ret = "junk";

            return ret;
        }
    }
}
