/*
 * Settings for horizontal lanes: a start point, the vertical step between lanes and a shared end
 * X, set only within this assembly.
 */
using QuaviTix;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class HorizontalMovementDistribution : IHorizontalMovementDistribution
    {
        public HorizontalMovementDistribution() { }
        public Point StartPosition { get; internal set; }
        public float YOffset { get; internal set; }
        public float EndXPosition { get; internal set; }
    }
}
