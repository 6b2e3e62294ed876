using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One SyllableCount question: the word, its syllable count (the correct answer), its syllables
    /// in order, whether the word is shown as text, whether it is the demo, and the skill it
    /// scores.
    /// </summary>
    public class SyllableCountQuestionData
    {
        public SyllableCountQuestionData()
        {
            SyllableTexts = new List<string>();
        }

        public string Word { get; set; }
        public int CorectAnswer { get; set; }
        public List<string> SyllableTexts { get; set; }
        public bool ShowText { get; set; }
        public bool IsDemo { get; set; }
        public string SkillName { get; set; }
    }
}
