/*
 * Holds one moving object's path as a start point and an end point, both set once by the
 * constructor and readable from outside.
 */
using QuaviTix;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    /// <summary>
    /// Where a moving object starts and where it ends.
    /// </summary>
    public class StartEndLocation : IStartEndLocation
    {
        /// <summary>
        /// The vertical distribution behavior creates one per object, with both points sharing one
        /// x.
        /// </summary>
        public StartEndLocation(Point startLocation, Point endLocation)
        {
            StartLocation = startLocation;
            EndLocation = endLocation;
        }

        public Point StartLocation { get; private set; }

        public Point EndLocation { get; private set; }
    }
}
