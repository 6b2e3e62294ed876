/*
 * Exposes the read-only start and end points of a movement path.
 */
using QuaviTix;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
    public interface IStartEndLocation
    {
        Point StartLocation { get; }
        Point EndLocation { get; }
    }
}
