/*
 * Describes a screen-based activity as a start screen id, the common template data and a list of
 * InstructionScreen entries, each naming its next screen, its screen type and the data that screen
 * needs. ScreenDataProvider.GetActivityData builds one by reading each screen entry from JSON;
 * screens refer to each other only through the ScreenId, NextScreen and NextOnIncorrect strings.
 * The constructor gives both reference properties empty objects so a fresh instance has no null
 * collection, while StartScreen stays null until set.
 */
using ValneRex.Components.CommonData;
using ValneRex.Framework;
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    public class ScreenActivityData
    {
        private CommonTemplateActivityData _commonTemplateActivityData;
        private List<InstructionScreen> _instructionScreens;
        private string _startScreen;

        public CommonTemplateActivityData CommonTemplateActivityData { get { return _commonTemplateActivityData; } set { _commonTemplateActivityData = value; } }

        public List<InstructionScreen> InstructionScreens { get { return _instructionScreens; } set { _instructionScreens = value; } }
        public string StartScreen { get { return _startScreen; } set { _startScreen = value; } }

        /// <summary>
        /// A fresh instance starts with an empty list and empty common data; GetActivityData
        /// replaces both through its object initializer, which runs after this constructor.
        /// </summary>
        public ScreenActivityData()
        {
            CommonTemplateActivityData = new CommonTemplateActivityData();
            InstructionScreens = new List<InstructionScreen>();
        }

        public class InstructionScreen
        {
            private string _screenId;
            private string _nextScreen;
            private string _nextOnIncorrect;
            private bool _letsGo;
            private string _letsGoAudio;
            private ScreenType _screenType;
            private InstructionSet _instructionSet;
            private string _background;
            /// <summary>
            /// Holds whichever of the drag-and-drop, multiple-choice or sentence-builder component
            /// data the screen's JSON supplied, or null when none was given.
            /// </summary>
            private IAssessmentComponentData _assessmentComponentData;

            #region Properties
            public string ScreenId { get { return _screenId; } set { _screenId = value; } }
            public string NextScreen { get { return _nextScreen; } set { _nextScreen = value; } }
            public string NextOnIncorrect { get { return _nextOnIncorrect; } set { _nextOnIncorrect = value; } }
            public bool LetsGo { get { return _letsGo; } set { _letsGo = value; } }
            public string LetsGoAudio { get { return _letsGoAudio; } set { _letsGoAudio = value; } }
            public ScreenType ScreenType { get { return _screenType; } set { _screenType = value; } }
            public InstructionSet InstructionSet { get { return _instructionSet; } set { _instructionSet = value; } }
            public string Background { get { return _background; } set { _background = value; } }
            public IAssessmentComponentData AssessmentComponentData { get { return _assessmentComponentData; } set { _assessmentComponentData = value; } }
            #endregion
        }

        /// <summary>
        /// Parsed from the screenType JSON string without regard to case.
        /// </summary>
        public enum ScreenType
        {
            InstructionSet, MultipleChoice, DragAndDrop, SentenceBuilder
        }
    }
}
