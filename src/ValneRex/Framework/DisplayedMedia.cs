/*
 * Extends a named media item with placement data: dataset ids, a Point location and size, a Z
 * index and a parent name.
 */
using QuaviTix;
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public class DisplayedMedia : MediaItem
    {
        public List<int> Datasets { get; set; }
        public Point Location { get; set; }
        public Point Size { get; set; }
        public int ZIndex { get; set; }
        public string Parent { get; set; }
        /// <summary>
        /// Defaults to true, so new items are visible until changed.
        /// </summary>
        private bool _visible = true;
        public bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                _visible = value;
            }
        }
    }
}
