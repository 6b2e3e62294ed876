/*
 * Assessment data carrying four text-formatting settings: a main and an additional setting for the
 * question text, and the same pair for the answer text.
 */
using ValneRex.Components.CommonData;

namespace ValneRex.Components.MultipleChoiceComponent
{
    public interface IMultipleChoiceComponentData : IAssessmentComponentData
    {
        ITextFormattingData QuestionTextFormatting { get; set; }
        ITextFormattingData QuestionAdditionalTextFormatting { get; set; }
        ITextFormattingData AnswerTextFormatting { get; set; }
        ITextFormattingData AnswerAdditionalTextFormatting { get; set; }
    }
}
