/*
 * Settings for vertical paths: VerticalMovementDistributionBehavior starts every column at
 * StartPosition.Y, steps columns along x by XOffset, and ends each at EndYPosition.
 */
using QuaviTix;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class VerticalMovementDistribution : IVerticalMovementDistribution
    {
        public VerticalMovementDistribution() { }
        /// <summary>
        /// The setters are internal, so only code in this assembly can assign these values.
        /// </summary>
        public Point StartPosition { get; internal set; }
        public float XOffset { get; internal set; }
        public float EndYPosition { get; internal set; }
    }
}
