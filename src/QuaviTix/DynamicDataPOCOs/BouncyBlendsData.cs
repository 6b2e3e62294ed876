using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One BouncyBlends dataset: its questions in order.
    /// </summary>
    public class BouncyBlendsData
    {
        public BouncyBlendsData()
        {
            Questions = new List<BouncyBlendsQuestionData>();
        }

        public int Dataset { get; set; }
        public List<BouncyBlendsQuestionData> Questions { get; set; }
    }
}
