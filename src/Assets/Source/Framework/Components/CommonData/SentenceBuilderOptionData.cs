using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This is an option in a sentence builder scenario
    /// </summary>
    public class SentenceBuilderOptionData : DragAndDropOptionData, ISentenceBuilderOptionData
    {
    }
}
