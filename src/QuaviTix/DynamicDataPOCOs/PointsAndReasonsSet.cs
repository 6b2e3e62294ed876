using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A PointsAndReasons set: the point (claim) on the table top, the paragraph built from it and
    /// six answer cards; the first four are reasons that support the point, the last two are not.
    /// PlayIntro "True" on a dataset's first set plays the intro video.
    /// </summary>
    public class PointsAndReasonsSet
    {
        public string Dataset { get; set; }
        public string PlayIntro { get; set; }
        public string Point { get; set; }
        public string Paragraph { get; set; }
        public string Skill { get; set; }
        public List<string> AnswerList { get; set; }
    }
}
