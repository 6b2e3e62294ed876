using System.Collections.Generic;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    /// <summary>
    /// Computes no paths: the component keeps the launch pads given in its data.
    /// </summary>
    public class StaticDistributionBehavior : IDistributionBehavior
    {
        public StaticDistributionBehavior() { }

        public IMovementDistribution MovementDistribution { get; set; }

        public List<IStartEndLocation> CalculateStartEndLocations(int numberOfObjects)
        {
            return new List<IStartEndLocation>();
        }
    }
}
