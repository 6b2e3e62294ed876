using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One SyllableDrop question: the target word, its syllable count (the correct answer), the
    /// wrong counts offered beside it and the skill it scores.
    /// </summary>
    public class SyllableDropQuestionData
    {
        public SyllableDropQuestionData()
        {
            Distractors = new List<int>();
        }

        public string TargetWord { get; set; }
        public int CorectAnswer { get; set; }
        public List<int> Distractors { get; set; }
        public string SkillName { get; set; }
    }
}
