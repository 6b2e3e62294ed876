/*
 * Five question kinds, numbered 0 to 4 in declaration order.
 */
namespace SelvoVel.ReadingAce.QuestionManagers
{
    public enum ReadingAceQuestionType
    {
        MultipleChoice = 0,
        MultipleCorrect,
        SelectableText,
        Ordering,
        Table,
    }
}
