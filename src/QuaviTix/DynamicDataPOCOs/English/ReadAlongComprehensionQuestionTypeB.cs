/*
 * Extends the base ReadAlongComprehension question with a story excerpt, passing every other field
 * to the base constructor unchanged.
 */
namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A ReadAlongComprehension question shown with the story excerpt it asks about.
    /// </summary>
    public class ReadAlongComprehensionQuestionTypeB : ReadAlongComprehensionQuestion
    {
        /// <summary>
        /// Unlike the base constructor, storyText comes before questionType here, so callers must
        /// keep that argument order.
        /// </summary>
        public ReadAlongComprehensionQuestionTypeB(int questionNumber, string questionText, string answerText, string distractor1Text, string distractor2Text, string completeSentenceText, string storyText, string questionType)
            : base(questionNumber, questionText, answerText, distractor1Text, distractor2Text, completeSentenceText, questionType)
        {
            StoryText = storyText;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public string StoryText { get; private set; }
    }
}
