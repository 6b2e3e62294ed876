using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A ProveThePoint dataset: its number and its questions, in file order.
    /// </summary>
    public class ProveThePointDataCollection
    {
        public ProveThePointDataCollection()
        {
            Data = new List<ProveThePointData>();
        }

        public int Dataset { get; set; }
        public List<ProveThePointData> Data { get; private set; }

        /// <summary>
        /// One question: a passage split into sentences (Choices), the sentence that proves the
        /// point (CorrectChoice), and the reasons offered for it, the correct one among them.
        /// Each half is scored under its own skill.
        /// </summary>
        public class ProveThePointData
        {
            public ProveThePointData()
            {
                Reasons = new List<string>();
            }

            public string FirstSkillName { get; set; }
            public string SecondSkillName { get; set; }
            public string Text { get; set; }
            public List<string> Choices { get; set; }
            public string CorrectChoice { get; set; }
            public List<string> Reasons { get; private set; }
            public string CorrectReason { get; set; }
        }
    }
}
