using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One Monster Blend question: the word to blend, its sounds in order (one rock each) and two
    /// distractor words.
    /// </summary>
    public class MonsterBlendQuestionData
    {
        public int QuestionNumber { get; set; }

        public string TargetText { get; set; }

        public string Distractor1Text { get; set; }

        public string Distractor2Text { get; set; }

        public List<string> PhonemeTexts { get; set; }
    }
}
