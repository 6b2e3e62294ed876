/*
 * Lays out start and end points for objects moving along horizontal lanes, using the
 * IHorizontalMovementDistribution set as its MovementDistribution.
 */
using System.Collections.Generic;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class HorizontalMovementDistributionBehavior : IDistributionBehavior
    {
        private IHorizontalMovementDistribution _horizontalMovementDistribution;

        public HorizontalMovementDistributionBehavior() { }

        public IMovementDistribution MovementDistribution
        {
            get
            {
                return _horizontalMovementDistribution;
            }
            set
            {
                // Any other distribution type, including null, is ignored and the previous value
                // is kept.
                if (!(value is IHorizontalMovementDistribution)) return;
                _horizontalMovementDistribution = value as IHorizontalMovementDistribution;
            }
        }

        public List<IStartEndLocation> CalculateStartEndLocations(int numberOfObjects)
        {
            var locations = new List<IStartEndLocation>();
            // With no distribution set, an empty list is returned.
            if (_horizontalMovementDistribution == null) return locations;
           
            double x = _horizontalMovementDistribution.StartPosition.X;
            double y = _horizontalMovementDistribution.StartPosition.Y;
            // Every object shares the start X and moves to EndXPosition in its own row, and each
            // row is YOffset below the last. Start (10,20), YOffset 30, EndX 500 and three objects
            // give (10,20)→(500,20), (10,50)→(500,50) and (10,80)→(500,80). A count of zero or
            // less returns an empty list.
            for (int i = 0; i < numberOfObjects; i++)
            {
                locations.Add(new StartEndLocation(new QuaviTix.Point(x, y), new QuaviTix.Point((double)_horizontalMovementDistribution.EndXPosition, y)));
                y += _horizontalMovementDistribution.YOffset;
            }
            
            return locations;
        }
    }
}
