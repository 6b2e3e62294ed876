using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// One ContextClues question: a passage, the word to work out, the phrases of the passage that
    /// hint at its meaning, the right definition and the wrong ones.
    /// </summary>
    public class ContextCluesQuestionData
    {
        public Strategy Strategy { get; set; }
        public string Passage { get; set; }
        public string TargetWord { get; set; }
        public List<string> ContextClues { get; set; }
        public string Definition { get; set; }
        public List<string> Distractors { get; set; }
    }
}
