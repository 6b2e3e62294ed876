/*
 * Creates the answer and question pieces of a multiple choice from their data and text formatting.
 */
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IMultipleChoiceItemFactory
    {
        /// <summary>
        /// Only the answer overload takes a selector button type, which defaults to None. In both
        /// overloads the second formatting and the parent default to null.
        /// </summary>
        IAnswer Create(IAnswerData answerData, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData = null, ISprite parent = null,
            SelectorButtonType selectorButtonType = SelectorButtonType.None);
        IQuestion Create(IQuestionData questionData, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData = null, ISprite parent = null);
    }
}
