using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One AnswerOnYourOwn question: its text, the page the book opens on, the right answer and two
    /// distractors, the clips played after a first wrong answer, the kind of feedback that then
    /// shows the answer in the passage ("words", "sentence" or "graphic") with the words, sentences
    /// or graphic it highlights, and the texts of its Venn diagram, if it has one.
    /// </summary>
    public class AnswerOnYourOwnQuestionData
    {
        public int Dataset { get; set; }
        public string Question { get; set; }
        public int StartingPageNumber { get; set; }
        public string CorrectAnswer { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public string Feedback1MediaName { get; set; }
        public bool HasFeedback1B { get; set; }
        public string Feedback1BMediaName { get; set; }
        public string FeedbackType { get; set; }
        public List<TextAudio> Words { get; set; }
        public List<TextAudio> Sentences { get; set; }
        public GraphicAudio GraphicOverlay { get; set; }
        public VennDiagramText VennDiagramTexts { get; set; }
    }
}
