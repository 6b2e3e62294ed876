using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The PointsAndReasons sets of one dataset, in order.
    /// </summary>
    public class PointsAndReasonsDatasetData
    {
        public List<PointsAndReasonsSet> ReasoningSets { get; set; }
    }
}
