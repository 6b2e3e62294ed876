/*
 * Assessment data pairing the sentence definition with main and additional text formatting.
 */
using ValneRex.Components.CommonData;

namespace ValneRex.Components.SentenceBuilderComponent
{
    public interface ISentenceBuilderComponentData : IAssessmentComponentData
    {
        ITextFormattingData TextFormattingData { get; set; }
        ITextFormattingData AdditionalTextFormattingData { get; set; }
        ISentenceBuilderSentenceData SentenceBuilderSentenceData { get; set; }
    }
}
