namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// The question shown by a multiple choice component.
    /// </summary>
    public interface IQuestion : IAssessmentItem
    {
    }
}
