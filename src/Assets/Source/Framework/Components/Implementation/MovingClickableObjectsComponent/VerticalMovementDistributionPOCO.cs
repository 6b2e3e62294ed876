using QuaviTix;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    /// <summary>
    /// Holds the same fields as VerticalMovementDistribution, but with public setters.
    /// </summary>
    public class VerticalMovementDistributionPOCO
    {
        public VerticalMovementDistributionPOCO() { }
        public Point StartPosition { get; set; }
        public float XOffset { get; set; }
        public float EndYPosition { get; set; }
    }
}
