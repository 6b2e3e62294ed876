/*
 * Shared base for the assessment item data types in this namespace, holding the text, audio,
 * sprite and layout settings they all carry. It exposes them through IAssessmentItemData and
 * mirrors AssessmentItemPOCO property for property, except that the two formatting properties here
 * are typed as ITextFormattingData.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// To be inherited by QuestionItemData, AnswerItemData,
    /// DragAndDropItemData and SentenceBuilderSentenceData to obey DRY principle
    /// </summary>
    public abstract class AssessmentItemData : IAssessmentItemData
    {
        /// <summary>
        /// The constructor is protected and the class is abstract, so instances come only from
        /// subclasses; no property is given a default here.
        /// </summary>
        protected AssessmentItemData()
        {
        }

        public string ID { get; set; }
        public string Text { get; set; }
        public ITextFormattingData TextFormattingData { get; set; }
        public string AdditionalText { get; set; }
        public ITextFormattingData AdditionalTextFormattingData { get; set; }
        public string AudioName { get; set; }
        /// <summary>
        /// This dictionary has no initializer, so it stays null until assigned, and readers must
        /// handle null as well as an empty dictionary.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> AdditionalAudio { get; set; }
        /// <summary>
        /// This property is nullable, so an item may carry no audio type at all; SpriteType below
        /// works the same way.
        /// </summary>
        public AudioType? AudioType { get; set; }
        public string SkillName { get; set; }
        public string SpriteName { get; set; }
        public string HighlightSpriteName { get; set; }
        public SpriteType? SpriteType { get; set; }
        public Point SpriteSize { get; set; }
        public bool LayoutVertically { get; set; }
        public string BackgroundSpriteName { get; set; }
        public string BackgroundHighlightSpriteName { get; set; }
        public bool CenterInBackgroundSprite { get; set; }
        public int LayoutBufferSize { get; set; }
    }
}
