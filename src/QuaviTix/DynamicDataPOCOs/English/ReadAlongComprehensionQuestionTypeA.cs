/*
 * Gives one kind of read-along comprehension question a type of its own; it adds no data or
 * behaviour and passes every constructor argument unchanged to ReadAlongComprehensionQuestion.
 */
namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A ReadAlongComprehension question shown with a picture.
    /// </summary>
    public class ReadAlongComprehensionQuestionTypeA : ReadAlongComprehensionQuestion
    {
        public ReadAlongComprehensionQuestionTypeA(int questionNumber, string questionText, string answerText, string distractor1Text, string distractor2Text, string completeSentenceText, string questionType)
            : base(questionNumber, questionText, answerText, distractor1Text, distractor2Text, completeSentenceText, questionType)
        {
        }
    }
}
