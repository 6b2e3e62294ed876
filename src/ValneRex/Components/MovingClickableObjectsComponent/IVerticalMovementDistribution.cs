/*
 * A movement distribution for vertical travel, given by a start point, an X offset and an ending Y
 * position.
 */
using QuaviTix;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
    public interface IVerticalMovementDistribution : IMovementDistribution
    {
        Point StartPosition { get; }
        float XOffset { get; }
        float EndYPosition { get; }
    }
}
