using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// An UnderstandWhatIRead dataset: the book read (its category, number and story type), whether
    /// its glossary is on, and the questions asked over the whole book and before, in the middle of
    /// and after it.
    /// </summary>
    public class UWIRDatasetData
    {
        public string BookCategory { get; set; }
        public int BookNum { get; set; }
        public string StoryType { get; set; }
        public bool UseGlossary { get; set; }
        public List<UWIRQuestionData> Questions { get; set; }
        public List<UWIRQuestionData> PreQuestions { get; set; }
        public List<UWIRQuestionData> MidQuestions { get; set; }
        public List<UWIRQuestionData> EndQuestions { get; set; }
    }
}
