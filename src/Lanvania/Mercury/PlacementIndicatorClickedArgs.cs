using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Carries the placement indicator that was clicked.
    /// </summary>
    public class PlacementIndicatorClickedArgs : EventArgs
    {
        public IPlacementIndicator PlacementIndicator;

        public PlacementIndicatorClickedArgs(IPlacementIndicator placementIndicator)
        {
            PlacementIndicator = placementIndicator;
        }
    }
}
