using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Light It Up round: the reason and the points offered for it (the first point is the
    /// one the reason supports), with its dataset number as text and the skill it scores.
    /// </summary>
    public class LightItUpPointData
    {
        public string Dataset { get; set; }

        public string Reason { get; set; }

        public List<string> PointList { get; set; }

        public string Skill { get; set; }
    }
}
