namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Data for the sentence of a sentence builder.
    /// </summary>
    public interface ISentenceBuilderSentenceData : IAssessmentItemData
    {
    }
}
