namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Data for the question of a multiple choice component.
    /// </summary>
    public interface IQuestionData : IAssessmentItemData
    {
    }
}
