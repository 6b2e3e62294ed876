/*
 * Builds a multi-select question on an IMultipleCorrect component. The constructor turns the
 * question data into a MultCorrectData with shuffled answers and adds one clickable rectangle per
 * answer; a press selects that answer and raises AnswerSelected. Index i in AnswerBoxes is used
 * for answer i of the component throughout. Layout must run after construction to parent the
 * component to the container, stack the answer rows and size the rectangles. Grading, forced
 * answers and flashing all read selection and correctness from the component, and subclasses
 * change selection rules and mark sprites through the virtual members.
 */
using System.Collections.Generic;

using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.NewsbreakComprehension
{
    public class NBC_MultipleCorrect: NewsbreakComprehensionQuestion
    {
        protected readonly IMultipleCorrect MultipleCorrectComponent;
        private readonly uint _questionWidth;
        public List<IRectangleSprite> AnswerBoxes = new List<IRectangleSprite>();

        public NBC_MultipleCorrect(NbComprehensionQuestionData questionData, IMediaSet mediaSet, IFactory componentFactory, uint questionWidth, IMultipleCorrectFactory multipleCorrectFactory, string mainIdea=null)
            : base(questionData, componentFactory, questionWidth, mainIdea)
        {
            ComprehensionQuestionType = mainIdea == null ? NewsbreakComprehensionQuestionType.MultipleCorrect : NewsbreakComprehensionQuestionType.SupportingDetails;
            _questionWidth = questionWidth;
            var correctAnswers = questionData.CorrectAnswers;
            // An answer is marked correct when its text matches an entry in CorrectAnswers. Two
            // answers with the same text as a correct one are both marked correct.
            var answers = questionData.Answers.Select(answer => new Answer(correctAnswers.Contains(answer), answer)).ToList();

            var data = new MultCorrectData(new Dictionary<string, Question> { { "Text", new Question(questionData.QuestionText) } }, answers)
            {
                MediaSet = mediaSet,
                Width = questionWidth,
                AnswerAreaWidth = questionWidth,
                QuestionAreaWidth = questionWidth,
                TextFontSize = QUESTION_CHOICE_FONT_SIZE,
                Orientation = Orientation.Horizontal,
                QuestionBoxName = BLANK_SPRITE,
                QuestionBoxHighlightName = BLANK_SPRITE,
                QuestionBoxDimName = BLANK_SPRITE,
                AnswerBoxName = BoxMark,
                AnswerBoxDimName = BoxMark,
                AnswerBoxHighlightName = BoxSelectedMark,
                CorrectBoxName = CorrectMark,
                IncorrectBoxName = IncorrectMark,
                Randomize = true,
            };

            MultipleCorrectComponent = multipleCorrectFactory.CreateWithMediaset(data);

            // The loop reads the component's Answers(), which comes after the shuffle requested by
            // Randomize, so each box matches the displayed order.
            for (var i = 0; i < MultipleCorrectComponent.Answers().Count; i++)
            {
                // Copying i gives each handler its own index. Every lambda capturing the shared
                // loop variable would see its final value.
                var index = i;
                var answer = MultipleCorrectComponent.Answers()[index];
                var box = componentFactory.RectangleFactory.Create(answer);
                box.Pressed += (sender, args) =>
                {
                    SelectAnswer(index);
                    _answerSelected.RaiseEvent<AnswerSelectedEventArgs>(this, null);
                };
                AnswerBoxes.Add(box);
            }
        }

        public override void Layout()
        {
            MultipleCorrectComponent.ChangeParentTo(ContainerSprite);
            MultipleCorrectComponent.Location = Point.Origin;
            
            MultipleCorrectComponent.AnswerJustification = Justification.Left;
            MultipleCorrectComponent.LayoutQuestionAndAnswers();
            // Puts the answer area directly below the question text, at the question's X.
            MultipleCorrectComponent.AnswerAreaLocation = new Point(QuestionText.X, QuestionText.Height);

            // heightOffset is the running top of the next answer mark, and answerOffset is how far
            // each answer text sits past its mark. Example: buffer 15, box width 25 and question
            // width 600 give a text width of 560.
            var heightOffset = QUESTION_BUFFER;
            var answerOffset = MultipleCorrectComponent.AnswerBoxWidth + QUESTION_BUFFER;
            for (var i = 0; i < MultipleCorrectComponent.Answers().Count; i++)
            {
                var answerMark = MultipleCorrectComponent.Answers()[i];
                var answerText = MultipleCorrectComponent.GetAnswerText(i);

                answerText.VerticalContentAlignment = VerticalContentAlignment.Top;
                answerText.TextAlignment = TextAlignment.Left;
                answerText.SetHighlightColor(_orangeHighlightColor);
                answerText.FontFamily = DEFAULT_FONT;
                answerText.Width = _questionWidth - answerOffset;
                // The height grows to fit the wrapped text but never shrinks below what was
                // already set.
                answerText.Height = System.Math.Max(answerText.Height, answerText.NaturalHeight);

                var maxAnswerHeight = System.Math.Max(answerMark.Height, answerText.Height);

                // The text moves right past the mark and is centred vertically in the row.
                // Example: row height 40 and natural height 20 give y = 10.
                answerText.Location = new Point(answerText.Location.X + answerOffset,
                    (maxAnswerHeight - answerText.NaturalHeight) / 2);

                answerMark.Location = Point.Origin.AddY((int)heightOffset);
                // Each row advances by its height plus one buffer. Example: rows of 20 and 30 put
                // the marks at y = 15 and y = 50.
                heightOffset = heightOffset + maxAnswerHeight + QUESTION_BUFFER;

                var box = AnswerBoxes[i];
                box.Location = Point.Origin;
                // The click rectangle starts at its own origin and covers the full question width
                // and row height.
                box.Width = _questionWidth;
                box.Height = maxAnswerHeight;
            }
        }

        public override void EnableQuestion(bool enable)
        {
            // The base hides or shows the container. This override also turns the answer
            // rectangles on or off so they stop or resume taking presses.
            base.EnableQuestion(enable);

            foreach (var answerBox in AnswerBoxes)
            {
                if(enable)
                {
                    answerBox.Enable();
                }
                else
                {
                    answerBox.Disable();
                }
            }
        }

        /// <summary>
        /// Toggles the answer, then makes the highlight follow the new selected state. Clicking a
        /// selected answer deselects and unhighlights it.
        /// </summary>
        protected virtual void SelectAnswer(int index)
        {
            if (index == -1) return;

            MultipleCorrectComponent.ToggleAnswer(index);
            if (MultipleCorrectComponent.IsAnswerSelected(index))
            {
                MultipleCorrectComponent.HighlightAnswer(index);
            }
            else {
                MultipleCorrectComponent.UnhighlightAnswer(index);
            }
        }

        public override int GetRemainingResponses()
        {
            var numSelected = MultipleCorrectComponent.SelectedAnswers().Count();
            var numCorrect = MultipleCorrectComponent.CorrectAnswers().Count();
            // The result goes negative when more answers are selected than are correct. Example: 2
            // correct and 3 selected gives -1.
            return numCorrect - numSelected;
        }

        public override bool IsResponseCorrect()
        {
            // True only when every correct answer is selected and no incorrect answer is.
            return MultipleCorrectComponent.AllCorrect && MultipleCorrectComponent.NoneIncorrect;
        }

        public override bool GradeResponse()
        {
            var correctAnswers = MultipleCorrectComponent.CorrectAnswers();
            var selectedAnswers = MultipleCorrectComponent.SelectedAnswers();
            // The count starts at the number of selections and drops once per wrong pick. Example:
            // 3 selected with 1 wrong gives 2.
            NumCorrectlyAnswered = selectedAnswers.Count();
            foreach (var selectedAnswer in selectedAnswers)
            {
                // Graded picks are locked so they can't be changed. Wrong ones are grayed as well.
                AnswerBoxes[selectedAnswer].Disable();
                if (!correctAnswers.Contains(selectedAnswer))
                {
                    MultipleCorrectComponent.GetAnswerText(selectedAnswer).Gray();
                    NumCorrectlyAnswered--;
                }
            }

            MultipleCorrectComponent.GradeSelectedAnswers(true);
            return IsResponseCorrect();
        }

        public override void ForceCorrectAnswers()
        {
            // Selected correct answers are graded and locked. Every correct answer's text is
            // highlighted and bolded. Every other answer is deselected, disabled and grayed. The
            // boxes of correct but unselected answers stay enabled.
            for (var i = 0; i < AllAnswers.Count(); i++)
            {
                if (ResponseAnswers.Contains(i) && CorrectAnswers.Contains(i))
                {
                    MultipleCorrectComponent.GradeAnswer(i, true, true);
                    MultipleCorrectComponent.DisableAnswer(i);
                    AnswerBoxes[i].Disable();
                }

                if (CorrectAnswers.Contains(i))
                {
                    var numSprite = MultipleCorrectComponent.GetAnswerText(i);
                    numSprite.HighlightAllText();
                    numSprite.BoldAllText();
                }
                else
                {
                    MultipleCorrectComponent.DeselectAnswer(i);
                    AnswerBoxes[i].Disable();
                    MultipleCorrectComponent.GetAnswerText(i).Gray();
                }
            }
        }

        public override void HideIncorrectFeedback()
        {
        }

        public override void StartFlashingCorrectAnswers()
        {
            // Only correct answers not yet selected flash. Stop uses the same filter, so it
            // reaches the same answers only while the selection is unchanged since Start.
            foreach (var correctAnswer in MultipleCorrectComponent.CorrectAnswers().Where(correctAnswer => !MultipleCorrectComponent.IsAnswerSelected(correctAnswer)))
            {
                MultipleCorrectComponent.StartFlashingAnswer(correctAnswer);
            }
        }

        public override void StopFlashingCorrectAnswers()
        {
            foreach (var correctAnswer in MultipleCorrectComponent.CorrectAnswers().Where(correctAnswer => !MultipleCorrectComponent.IsAnswerSelected(correctAnswer)))
            {
                MultipleCorrectComponent.StopFlashingAnswer(correctAnswer);
            }
        }

        public override WaitEvent Download()
        {
            return MultipleCorrectComponent.Download();
        }

        /// <summary>
        /// These are the default sprite names for square boxes and tick/cross marks. They are read
        /// in the constructor and can be replaced by subclass overrides.
        /// </summary>
        protected virtual string BoxMark
        {
            get { return EMPTY_BOX; }
        }

        protected virtual string BoxSelectedMark
        {
            get { return SELECTED_BOX; }
        }

        protected virtual string CorrectMark
        {
            get { return CORRECT_MARK; }
        }

        protected virtual string IncorrectMark
        {
            get { return INCORRECT_MARK; }
        }

        /// <summary>
        /// Each of these getters builds a new list from the component's current state, so changing
        /// the returned list leaves the component untouched.
        /// </summary>
        public override List<ISprite> AllAnswers
        {
            get { return new List<ISprite>(MultipleCorrectComponent.Answers()); }
        }

        public override List<int> CorrectAnswers
        {
            get { return new List<int>(MultipleCorrectComponent.CorrectAnswers()); }
        }

        public override List<int> ResponseAnswers
        {
            get { return new List<int>(MultipleCorrectComponent.SelectedAnswers()); }
        }

        public override List<ISprite> CorrectMarks
        {
            get { return new List<ISprite>(MultipleCorrectComponent.CorrectSprites); }
        }

        public override List<ISprite> IncorrectMarks
        {
            get { return new List<ISprite>(MultipleCorrectComponent.IncorrectSprites); }
        }
    }
}
