/*
 * Plain property bag with the same item fields as AssessmentItemData, but with no interface and
 * with concrete TextFormattingData types. It is the common base of the question, answer and
 * drag-and-drop POCO classes.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// To be inherited by AssessmentItemQuestionPOCO, AssessmentItemAnswerPOCO,
    /// and DragAndDropItemPOCO to obey DRY principle
    /// </summary>
    public abstract class AssessmentItemPOCO
    {
        public string ID { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// This uses concrete TextFormattingData where AssessmentItemData uses ITextFormattingData;
        /// that type difference is the only one between the two property lists.
        /// </summary>
        public TextFormattingData TextFormattingData { get; set; }
        public string AdditionalText { get; set; }
        public TextFormattingData AdditionalTextFormattingData { get; set; }	
        public string AudioName { get; set; }
        /// <summary>
        /// Like the other reference-typed properties, this is left null unless assigned.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> AdditionalAudio { get; set; }
        public AudioType? AudioType { get; set; }
        public string SkillName { get; set; }
        public string SpriteName { get; set; }
        public string HighlightSpriteName { get; set; }
        /// <summary>
        /// AudioType and SpriteType are nullable, so a missing value means not specified rather
        /// than the enum's first member.
        /// </summary>
        public SpriteType? SpriteType { get; set; }
        public Point SpriteSize { get; set; }
        public bool LayoutVertically { get; set; }
        public string BackgroundSpriteName { get; set; }
        public string BackgroundHighlightSpriteName { get; set; }
        public bool CenterInBackgroundSprite { get; set; }
        public int LayoutBufferSize { get; set; }
    }
}
