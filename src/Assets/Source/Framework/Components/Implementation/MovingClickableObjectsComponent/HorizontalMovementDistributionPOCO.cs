/*
 * Same three settings as HorizontalMovementDistribution, but with public setters, so any code can
 * fill them.
 */
using QuaviTix;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class HorizontalMovementDistributionPOCO
    {
        public HorizontalMovementDistributionPOCO() { }
        public Point StartPosition { get; set; }
        public float YOffset { get; set; }
        public float EndXPosition { get; set; }
    }
}
