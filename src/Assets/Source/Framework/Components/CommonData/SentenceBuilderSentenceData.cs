using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This is part of a sentence builder scenario. It is the correct full sentence
    /// of a sentence that has not been filled in.
    /// </summary>
    public class SentenceBuilderSentenceData : AssessmentItemData, ISentenceBuilderSentenceData
    {
    }
}
