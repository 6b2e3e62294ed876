namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// An option of a sentence builder, dragged into one of the sentence's blanks.
    /// </summary>
    public interface ISentenceBuilderOption : IDragAndDropOption
    {
    }
}
