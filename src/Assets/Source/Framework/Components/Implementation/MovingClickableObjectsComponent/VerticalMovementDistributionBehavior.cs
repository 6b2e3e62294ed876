using System.Collections.Generic;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class VerticalMovementDistributionBehavior : IDistributionBehavior
    {
        private IVerticalMovementDistribution _verticalMovementDistribution;

        public VerticalMovementDistributionBehavior() { }

        public IMovementDistribution MovementDistribution
        {
            get
            {
                return _verticalMovementDistribution;
            }
            set
            {
                // Values that are not vertical distributions, including null, are ignored and
                // the previous value is kept.
                if (!(value is IVerticalMovementDistribution)) return;
                _verticalMovementDistribution = value as IVerticalMovementDistribution;
            }
        }

        /// <summary>
        /// Creates one path per object, the horizontal behavior turned on its side: every path
        /// starts at StartPosition.Y and ends at EndYPosition in its own column, and columns step
        /// by XOffset. Start (100, 0), offset 50, end 600 and three objects give columns at x 100,
        /// 150 and 200, each running from y 0 to y 600.
        /// </summary>
        public List<IStartEndLocation> CalculateStartEndLocations(int numberOfObjects)
        {
            var locations = new List<IStartEndLocation>();
            if (_verticalMovementDistribution == null) return locations;

            double x = _verticalMovementDistribution.StartPosition.X;
            double y = _verticalMovementDistribution.StartPosition.Y;
            for (int i = 0; i < numberOfObjects; i++)
            {
                locations.Add(new StartEndLocation(new QuaviTix.Point(x, y), new QuaviTix.Point(x, (double)_verticalMovementDistribution.EndYPosition)));
                x += _verticalMovementDistribution.XOffset;
            }

            return locations;
        }
    }
}
