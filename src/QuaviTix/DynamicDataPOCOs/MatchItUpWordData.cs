using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Match It Up word: the word, its definition, the example sentences that it matches and
    /// the skill its mastery is reported under.
    /// </summary>
    public class MatchItUpWordData
    {
        public string Word { get; set; }

        public string WordDefinition { get; set; }

        public List<string> WordExamples { get; set; }

        public string WordSkillName { get; set; }
    }
}
