namespace ValneRex.Components.CommonData
{
    /// <summary>
    /// Data for one option of a sentence builder.
    /// </summary>
    public interface ISentenceBuilderOptionData : IDragAndDropOptionData
    {
    }
}
