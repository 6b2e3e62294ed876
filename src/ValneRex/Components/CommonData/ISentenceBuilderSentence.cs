namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// The sentence of a sentence builder, holding the blanks.
    /// </summary>
    public interface ISentenceBuilderSentence : IAssessmentItem
    {
    }
}
