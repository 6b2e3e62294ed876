/*
 * Content kinds for questions and answers, numbered 0 to 3.
 */
namespace ValneRex.Enum
{
    public enum QuestionAnswerType
    {
        String,
        Text,
        Graphic,
        Animation,
    }
}
