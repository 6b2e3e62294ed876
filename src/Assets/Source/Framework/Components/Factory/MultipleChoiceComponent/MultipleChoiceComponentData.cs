/*
 * Holds the settings for a multiple-choice component: formatting for the question and answer
 * texts, each with a main and an additional style, a location and size given as points, and
 * assessment options.
 */
using ValneRex.Components.CommonData;
using ValneRex.Components.MultipleChoiceComponent;
using QuaviTix;

namespace Assets.Source.Framework.Components.Factory.MultipleChoiceComponent
{
    public class MultipleChoiceComponentData : IMultipleChoiceComponentData
    {
        /// <summary>
        /// Sets nothing, so every property keeps its type's default until assigned.
        /// </summary>
        public MultipleChoiceComponentData()
        {
        }

        public ITextFormattingData QuestionTextFormatting { get; set; }
        public ITextFormattingData QuestionAdditionalTextFormatting { get; set; }

        public ITextFormattingData AnswerTextFormatting { get; set; }
        public ITextFormattingData AnswerAdditionalTextFormatting { get; set; }

        public Point Location { get; set; }
        public Point Size { get; set; }

        public IAssessmentComponentOptionsData ComponentOptionsData { get; set; }
    }
}
