/*
 * Five question kinds, MultipleChoice at 0, others numbered in order.
 */
namespace SelvoVel.NewsbreakComprehension
{
    public enum NewsbreakComprehensionQuestionType
    {
        MultipleChoice = 0,
        MultipleCorrect,
        SupportingDetail,
        SupportingDetails,
        Sequence
    }
}
