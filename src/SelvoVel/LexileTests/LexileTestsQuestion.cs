using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.LexileTests
{
    public class LexileTestsQuestion : IDisposable
    {
        private const int FULL_WIDTH = 740;
        private const int PANEL_WIDTH = 350;
        private const int PANEL_HEIGHT = 450;
        private const int MARGIN = 10;
        private const int ANSWER_MARGIN = 35;
        private const int FONT_SIZE = 24;
        private const FontFamily FONT_FAMILY = FontFamily.DejaVuSansMono;
        
        public class LexileTestAnswerPressedEventArgs : PressEventArgs
        {
            public LexileTestAnswerPressedEventArgs(int index, bool anythingSelected)
            {
                PressIndex = index;
                AnyAnswersSelected = anythingSelected;
            }

            public int PressIndex { get; private set; }
            public bool AnyAnswersSelected { get; private set; }
        }
        
        #region fields

        private readonly IMultipleCorrect _subComponent;
        private const string DICT_STRING = "Default";
        private const string QUESTION_BACKDROP_1 = "questionBackdrop1";
        private const string QUESTION_BACKDROP_2 = "questionBackdrop2";
        private const string CORRECT_MARK = "correctMark";
        private const string INCORRECT_MARK = "incorrectMark";
        private const string EMPTY_MARK = "emptyMark";
        private const string SELECTED_MARK = "selectedMark";
        private const string BLANK_MARK = "blankMark";
        private readonly List<string> _preShuffleAnswers;

        #endregion fields

        #region properties

        /// <summary>
        /// Sprite that contains all the parts and is returned to the manager.
        /// </summary>
        public IGraphic ContainerSprite { get; private set; }

        /// <summary>
        /// Public-property mirror of the subcomponent's Answers(), which returns
        /// the sprites of the actual answer options.
        /// </summary>
        public List<ISprite> AllAnswers
        {
            get { return _subComponent.Answers(); }
        }

        /// <summary>
        /// Public-property mirror of subcomponent's correct answer, which returns its
        /// integer index.
        /// </summary>
        public int CorrectAnswer
        {
            get { return _subComponent.CorrectAnswers().First(); }
        }

        public int CorrectAnswerPreShuffle
        {
            // Always 0 because the constructor makes the first supplied answer the correct one.
            get { return 0; }
        }


        /// <summary>
        /// Public-property mirror of subcomponent's single answer response, which returns its
        /// integer index.
        /// </summary>
        public int ResponseAnswer
        {
            // Returns -1 when nothing is selected; only one answer can be selected at a time.
            get { return IsAnswered() ? _subComponent.SelectedAnswers().First() : -1; }
        }

        /// <summary>
        /// Public-poperty mirror of subcomponent's single answer response, as returned by
        /// ResponseAnswer, but returned
        /// as an integer index as defined BEFORE the subcomponent's shuffled its answers.
        /// Useful when being compared to definitive answer ordering in the data set.
        /// For example, in Dynamic Science tests, the answer may already be shuffled internally
        /// by the Dynamic Science test generator before the activity gets
        /// to shuffle it in the activity. In which case, the shuffled full-test data
        /// (containing the actual answer) must be validated against the pre-shuffled
        /// activity answers.
        /// </summary>
        public int ResponseAnswerPreShuffle
        {
            // Maps the shown answer back through its text, so duplicate answer texts resolve to
            // the first match.
            get { return IsAnswered() 
                ? _preShuffleAnswers.IndexOf(_subComponent.GetAnswerText(ResponseAnswer).GetText()) 
                : -1; }
        }

        public bool HasParagraph { get; private set; }

        #endregion properties

        #region events

        private EventHandler<LexileTestAnswerPressedEventArgs> _answerSelected;
        public event EventHandler<LexileTestAnswerPressedEventArgs> AnswerSelected
        {
            add { _answerSelected += value; }
            remove { if (_answerSelected != null) _answerSelected -= value; }
        }

        #endregion events

        #region constructors

        public LexileTestsQuestion(IMediaSet mediaSet, IFactory componentFactory, IMultipleCorrectFactory mcFactory,
            string question, IEnumerable<string> answers, string passage = "")
        {
            // Only the exact empty string means no passage; a null or whitespace passage still
            // counts as having one.
            HasParagraph = passage != "";

            string backdropName = HasParagraph ? QUESTION_BACKDROP_2 : QUESTION_BACKDROP_1;

            // With a passage the question sits in the right-hand panel: width 350 - 20 = 330, x =
            // 350 + 40 + 10 = 400. Without it, width 720 at x = 10.
            int w = (HasParagraph ? PANEL_WIDTH : FULL_WIDTH) - 20; // Width
            int x = (HasParagraph ? PANEL_WIDTH + 40 : 0) + MARGIN; // X position
            ContainerSprite = componentFactory.GraphicFactory.Create(mediaSet, backdropName);

            // question
            Dictionary<string, Question> questions = new Dictionary<string, Question>()
            {
                {DICT_STRING, new Question(question)}
            };

            // answers
            _preShuffleAnswers = answers.ToList();
            // The first answer in the list is always the key. Matching is by text, so a distractor
            // identical to the key is also marked correct.
            List<Answer> ans = _preShuffleAnswers.Select(s => new Answer(s == _preShuffleAnswers.First(), s)).ToList();

            MultCorrectData data = new MultCorrectData(questions, ans)
            {
                MediaSet = mediaSet,
                Width = PANEL_WIDTH,
                QuestionAreaWidth = (uint)w,
                AnswerAreaWidth = (uint)w,
                QuestionBoxName = BLANK_MARK,
                QuestionBoxHighlightName = BLANK_MARK,
                QuestionBoxDimName = BLANK_MARK,
                AnswerBoxName = EMPTY_MARK,
                AnswerBoxHighlightName = SELECTED_MARK,
                AnswerBoxDimName = EMPTY_MARK,
                CorrectBoxName = CORRECT_MARK,
                IncorrectBoxName = INCORRECT_MARK,
                Orientation = Orientation.Vertical,
                Randomize = true
            };
            
            // component
            _subComponent = mcFactory.CreateWithMediaset(data);
            _subComponent.ChangeParentTo(ContainerSprite);
            
            _subComponent.QuestionBox.Location = new Common.Point(x, MARGIN);
            
            _subComponent.GetQuestionPart<IText>(DICT_STRING).Width = w;
            _subComponent.GetQuestionPart<IText>(DICT_STRING).FontFamily = FONT_FAMILY;
            _subComponent.GetQuestionPart<IText>(DICT_STRING).FontSize = FONT_SIZE;

            // Read after font and width are set, since the text height depends on wrapping at
            // those settings.
            _subComponent.QuestionAreaHeight = (uint)_subComponent.GetQuestionPart<IText>(DICT_STRING).Height;

            // Size the QuestionBox to be the size of the question text.
            _subComponent.QuestionBox.Height = (uint)_subComponent.GetQuestionPart<IText>(DICT_STRING).Height;

            _subComponent.ShowQuestionPart(DICT_STRING);

            double vSpace = 0;
            foreach (IText t in _subComponent.AnswerTexts)
            {
                t.FontFamily = FONT_FAMILY;
                t.FontSize = FONT_SIZE;
                t.Location = new Common.Point(ANSWER_MARGIN, 0);
                t.Width = w - ANSWER_MARGIN;
                // Keeps the text tall enough for wrapped answers so the stacking below does not
                // overlap them.
                t.Height = Math.Max(t.Height, t.NaturalHeight);
                t.TextAlignment = TextAlignment.Left;
                t.VerticalContentAlignment = VerticalContentAlignment.Middle;
            }

            // Answer backgrounds are stacked top to bottom by the height of their text;
            // AnswerTexts is assumed to be in the same order as Answers().
            for (int i = 0; i < _subComponent.Answers().Count; i++)
            {
                ISprite bg = _subComponent.Answers()[i];
                IText txt = _subComponent.AnswerTexts.ToArray()[i];

                bg.Location = new Common.Point(0, vSpace);
                vSpace += txt.Height;
            }
            // Answers start 50 units below the question text.
            _subComponent.AnswerAreaLocation = new Common.Point(x, _subComponent.QuestionAreaHeight + 50);
            _subComponent.AnswerAreaHeight = (uint)vSpace;

            _subComponent.EnableAnswers();
            _subComponent.AnswerSelected += OnAnswerSelected;
            
            _subComponent.ShowAnswerArea();

            _subComponent.Location = new Common.Point(0, 0);

            if (HasParagraph)
            {
                IText passageText = componentFactory.TextFactory.Create(passage, ContainerSprite);
                passageText.FontFamily = FONT_FAMILY;
                passageText.FontSize = FONT_SIZE;
                passageText.Width = PANEL_WIDTH - 2 * MARGIN;
                // The passage font is shrunk as needed to fit 450 - 20 = 430 in height within a
                // 330-wide column.
                passageText.FitTextToHeight(PANEL_HEIGHT - 2 * MARGIN);

                passageText.Location = new Common.Point(MARGIN, MARGIN);
            }

        }

        /// <summary>
        /// Closeout resources (destructor)
        /// </summary>
        ~LexileTestsQuestion()
        {
            // Runs on the finalizer thread and disposes the container sprite again if Dispose was
            // already called.
            Dispose();
        }

        #endregion constructors

        private void OnAnswerSelected(object sender, AnswerSelectedEventArgs e)
        {
            int index = e.Index;

            if (index != -1)
            {
                // Captured before deselecting so a second press on the same answer toggles it off.
                bool alreadySelected = _subComponent.IsAnswerSelected(index);

                _subComponent.DeselectAllAnswers();
                _subComponent.UnhighlightAnswers();

                if (!alreadySelected)
                {
                    _subComponent.SelectAnswer(index);
                    _subComponent.HighlightAnswer(index);
                }

                // Raised for both select and deselect; AnyAnswersSelected tells listeners which
                // happened.
                _answerSelected.RaiseEvent(this, new LexileTestAnswerPressedEventArgs(index, IsAnswered()));
            }
            else
            {
                // The subcomponent reports -1 for a press that is not on an answer.
                throw new ArgumentException("OnAnswerSelected called from illegal object: " + sender);
            }
        }

        /// <summary>
        /// Returns whether at least one response is selected.
        /// </summary>
        /// <returns></returns>
        public bool IsAnswered()
        {
            return _subComponent.SelectedAnswers().Any();
        }

        /// <summary>
        /// Evaluates whether this question is has a response that is correct.
        /// </summary>
        /// <returns></returns>
        public bool IsAnsweredCorrectly()
        {
            return ResponseAnswer == CorrectAnswer;
        }

        public void ShowCorrectAnswer()
        {
            // Clears the learner's choice first so only the correct answer is graded as shown.
            _subComponent.DeselectAllAnswers();
            _subComponent.UnhighlightAnswers();
            _subComponent.SelectAnswer(CorrectAnswer);
            _subComponent.GradeSelectedAnswers(true);
        }

        public void ClearFeedback()
        {
            _subComponent.ClearAllAnswerGrades();
        }

        public virtual WaitEvent[] Download()
        {
            return new WaitEvent[] { ContainerSprite.Download(), _subComponent.Download() };
        }

        public virtual void Dispose()
        {
            ContainerSprite.Dispose();
        }
    } // End of class
} // End of namespace
