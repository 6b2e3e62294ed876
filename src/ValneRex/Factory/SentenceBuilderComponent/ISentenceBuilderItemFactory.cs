/*
 * Creates the options, blanks and sentences of a sentence builder, each from its own data type and
 * under an optional parent.
 */
using ValneRex.Components.CommonData;
using ValneRex.Sprites;

namespace ValneRex.Factory.SentenceBuilderComponent
{
    public interface ISentenceBuilderItemFactory
    {
        /// <summary>
        /// Both formatting parameters are required here and in CreateSentence, and only the parent
        /// is optional. A blank takes no formatting at all.
        /// </summary>
        ISentenceBuilderOption CreateOption(ISentenceBuilderOptionData option, bool allowDragAndDrop, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData,
                                                         ISprite parent = null);
        
        ISentenceBuilderBlank CreateBlank(ISentenceBuilderBlankData blank, ISprite parent = null);
        ISentenceBuilderSentence CreateSentence(ISentenceBuilderSentenceData sentenceData, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, ISprite parent = null);
    }
}
