/*
 * Plain data holders for one assessment dataset. QuestionData carries the screen id and skill that
 * every question has, and MultipleChoiceData, DragAndDropData and SentenceBuilderData each add the
 * component payload for one question kind. InstructionSetTextValue pairs a text name with a text
 * value. The classes hold no logic, and every property stays null until it is set;
 * ScreenDataProvider fills the three question types from JSON, one object per entry.
 */
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Primitives;
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// Base for the three question kinds, holding the ScreenId and Skill strings that
    /// ScreenDataProvider copies as text from each JSON entry.
    /// </summary>
    public class QuestionData
    {
        private string _screenId;
        private string _skill;

        #region Properties
        public string ScreenId { get { return _screenId; } set { _screenId = value; } }
        public string Skill { get { return _skill; } set { _skill = value; } }
        #endregion
    }

    public class MultipleChoiceData : QuestionData
    {
        private IQuestionData _question;
        private List<IAnswerData> _answers;

        #region Properties
        public IQuestionData Question { get { return _question; } set { _question = value; } }
        public List<IAnswerData> Answers { get { return _answers; } set { _answers = value; } }
        #endregion
    }

    public class DragAndDropData : QuestionData
    {
        private List<IDragAndDropTargetData> _targets;
        private List<IDragAndDropOptionData> _options;

        #region Properties
        public List<IDragAndDropTargetData> Targets { get { return _targets; } set { _targets = value; } }
        public List<IDragAndDropOptionData> Options { get { return _options; } set { _options = value; } }
        #endregion
    }

    /// <summary>
    /// SentenceBuilderSegments is filled by CreateSegmentData from the entry's own
    /// SentenceBuilderSegments JSON string.
    /// </summary>
    public class SentenceBuilderData : QuestionData
    {
        private List<ISentenceBuilderSegmentData> _sentenceBuilderSegments;

        #region Properties
        public List<ISentenceBuilderSegmentData> SentenceBuilderSegments { get { return _sentenceBuilderSegments; } set { _sentenceBuilderSegments = value; } }
        #endregion
    }

    public class InstructionSetTextValue
    {
        private string _textName;
        private string _textValue;

        #region Properties
        public string TextName { get { return _textName; } set { _textName = value; } }
        public string TextValue { get { return _textValue; } set { _textValue = value; } }
        #endregion
    }
}
