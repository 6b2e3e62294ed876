using QuaviTix;

namespace ValneRex.Event
{
    /// <summary>
    /// EventArgs to store the scroll wheel Delta.
    /// </summary>
    public class ScrollWheelEventArgs : System.EventArgs
    {
        private Point _point;

        /// <summary>
        /// HoverScroll point.
        /// </summary>
        public Point Point
        {
            get { return _point; }
            set { _point = value; }
        }

        private float _delta;

        /// <summary>
        /// Continuous scroll delta as float
        /// </summary>
        public float Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }
    }
}
