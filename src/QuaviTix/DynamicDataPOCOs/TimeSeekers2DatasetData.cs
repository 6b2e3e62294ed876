using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A TimeSeekers2 dataset: the background words taught first, the question with its answer and
    /// two distractors, the English term on Leo's sign, the words to animate, the review items and
    /// the table of two columns.
    /// </summary>
    public class TimeSeekers2DatasetData
    {
        public int Dataset { get; set; }
        public string DatasetName { get; set; }
        public string GradeLevel { get; set; }
        public string DatasetAbbreviation { get; set; }
        public string BackgroundKnowledgeNeeded { get; set; }
        public List<TimeSeekers2BackgroundKnowledgeWord> BackgroundKnowledgeWords { get; set; }
        public string TableType { get; set; }
        public string Question { get; set; }
        public string QuestionTextToHighlight { get; set; }
        public string CorrectAnswer { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string EnglishTerm { get; set; }
        public string LeoAnimSignText { get; set; }
        public int NumberOfWordsToAnimate { get; set; }
        public List<string> TextToAnimate { get; set; }
        public int NumberOfReviewItemsToDisplay { get; set; }
        public List<TimeSeekers2ReviewItem> ReviewItems { get; set; }
        public List<TimeSeekers2TableRow> Table { get; set; }
    }
}
