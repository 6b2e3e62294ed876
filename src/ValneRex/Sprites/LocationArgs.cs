/*
 * Event data carrying one point location, set at construction.
 */
using QuaviTix;
using System;

namespace ValneRex.Sprites
{
    public class LocationArgs : EventArgs
    {
        public Point Location { get; set; }

        public LocationArgs(Point loc)
        {
            Location = loc;
        }
    }
}
