using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One UnderstandWhatIRead question: its text and short form, its type and skill, the kind of
    /// the summary and of the three feedbacks, the glossary word and its text box, whether it has a
    /// graphic organizer, shuffles its answers and plays its audio, the pages it may look at, the
    /// text to highlight with feedback, its answers (the right one first) and the pages that show
    /// why a wrong answer is wrong.
    /// </summary>
    public class UWIRQuestionData
    {
        public string Question { get; set; }
        public string StubQuestion { get; set; }
        public string Type { get; set; }
        public string Skill { get; set; }
        public FeedbackType Summary { get; set; }
        public FeedbackType Fb1 { get; set; }
        public FeedbackType Fb2 { get; set; }
        public FeedbackType Fb3 { get; set; }
        public string GlossaryWord { get; set; }
        public int GlossaryWordBox { get; set; }
        public bool HasGraphicOrganizer { get; set; }
        public bool ShuffleAnswers { get; set; }
        public bool PlaysQaAudio { get; set; }
        public int PageLimit { get; set; }
        public List<string> HighlightOnFb { get; set; }
        public List<string> Answers { get; set; }
        public List<UWIRFeedbackPage> IncorrectPages { get; set; }
    }
}
