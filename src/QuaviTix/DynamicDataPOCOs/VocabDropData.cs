using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A VocabDrop dataset: its number and its words, in data order.
    /// </summary>
    public class VocabDropData
    {
        public VocabDropData()
        {
            Words = new List<VocabWord>();
        }

        public int Dataset { get; set; }
        public List<VocabWord> Words { get; set; }

        /// <summary>
        /// One VocabDrop word with up to three distractor words and the skill it scores.
        /// </summary>
        public class VocabWord
        {
            public string Word { get; set; }
            public string Distractor1 { get; set; }
            public string Distractor2 { get; set; }
            public string Distractor3 { get; set; }
            public string SkillName { get; set; }
        }
    }
}
