using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A NewsbreakComprehension dataset: the news article (title, text, byline, date), its main
    /// idea and the questions on it, in order.
    /// </summary>
    public class NewsbreakComprehensionPOCOs
    {
        public int Dataset { get; set; }
        public string ArticleTitle { get; set; }
        public string ArticleText { get; set; }
        public string ArticleByline { get; set; }
        public string ArticlePublicationDate { get; set; }
        public string MainIdea { get; set; }
        public List<NbComprehensionQuestionData> Questions { get; set; }
    }
}
