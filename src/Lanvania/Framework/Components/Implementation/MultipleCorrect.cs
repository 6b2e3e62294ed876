/*
 * Adds separate multi-answer selection and grading on top of the base multiple-choice layout.
 * Selection lives in a sorted set of answer indices, and the counting properties recompute from it
 * on every read against each answer's IsCorrect. Grading only toggles two hidden marks made for
 * each answer in the constructor. The marks are indexed like the answers, so GradeAnswer and
 * ClearAnswerGrade take the same indices as AnswerAt and AnswerBoxAt.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// Multiple choice where any number of answers may be correct. Selecting is kept apart from
    /// pressing (a press only raises AnswerSelected) and from highlighting. Grading shows the
    /// answer's correct or incorrect mark over its box; names left null take the default marks of
    /// the "Component_MultipleChoice" media.
    /// </summary>
    public class MultipleCorrect : MultipleChoice, IMultipleCorrect
    {
        private const string DefaultCorrectBoxName = "CorrectBox";
        private const string DefaultIncorrectBoxName = "IncorrectBox";

        private readonly List<IGraphic> _correctMarks = new List<IGraphic>();
        private readonly List<IGraphic> _incorrectMarks = new List<IGraphic>();
        /// <summary>
        /// A set, so an index is held at most once, and sorted, so SelectedAnswers returns indices
        /// in ascending order: selecting 3 then 1 gives [1, 3].
        /// </summary>
        private readonly SortedSet<int> _selected = new SortedSet<int>();

        public MultipleCorrect(IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, ITextFactory textFactory,
            IAnimationFactory animationFactory, IAudioFactory audioFactory, IVideoFactory videoFactory, IButtonFactory buttonFactory,
            IRandomFactory randomFactory, IAudioManager audioManager, IMediaSet mediaSet,
            Dictionary<string, Question> questionParts, List<Answer> answers, Orientation orientation, uint textFontSize,
            uint width, uint height, uint questionAreaWidth, uint questionAreaHeight, uint answerAreaWidth, uint answerAreaHeight,
            string questionBoxName, string questionBoxHighlightName, string questionBoxDimName,
            string answerBoxName, string answerBoxHighlightName, string answerBoxDimName,
            string questionCustomBackground, string questionCustomForeground,
            bool randomize, string correctBoxName, string incorrectBoxName)
            : base(rectangleFactory, graphicFactory, textFactory, animationFactory, audioFactory, videoFactory, buttonFactory,
                randomFactory, audioManager, mediaSet, questionParts, answers, orientation, textFontSize,
                width, height, questionAreaWidth, questionAreaHeight, answerAreaWidth, answerAreaHeight,
                questionBoxName, questionBoxHighlightName, questionBoxDimName,
                answerBoxName, answerBoxHighlightName, answerBoxDimName,
                questionCustomBackground, questionCustomForeground, randomize)
        {
            for (int i = 0; i < AnswerCount; i++)
            {
                // Each mark is made against the answer's box at Point.Origin and stays hidden
                // until graded.
                var correctMark = CreateGraphic(correctBoxName ?? DefaultCorrectBoxName, AnswerBoxAt(i));
                correctMark.Location = Point.Origin;
                correctMark.Visible = false;
                _correctMarks.Add(correctMark);

                var incorrectMark = CreateGraphic(incorrectBoxName ?? DefaultIncorrectBoxName, AnswerBoxAt(i));
                incorrectMark.Location = Point.Origin;
                incorrectMark.Visible = false;
                _incorrectMarks.Add(incorrectMark);
            }
            // Starts as the answer count, so by default every answer can be selected at once.
            MaxSelected = AnswerCount;
        }

        /// <summary>
        /// A correct answer is selected.
        /// </summary>
        public bool SomeCorrect
        {
            get { return NumCorrectSelected > 0; }
        }

        /// <summary>
        /// Every correct answer is selected.
        /// </summary>
        public bool AllCorrect
        {
            // With no correct answers this is true even when nothing is selected, since 0 equals
            // 0.
            get { return NumCorrectSelected == NumCorrect; }
        }

        public bool SomeIncorrect
        {
            get { return NumIncorrectSelected > 0; }
        }

        public bool NoneIncorrect
        {
            get { return NumIncorrectSelected == 0; }
        }

        public int NumAnswers
        {
            get { return AnswerCount; }
        }

        public int NumCorrect
        {
            get { return CorrectAnswers().Count(); }
        }

        public int NumSelected
        {
            get { return _selected.Count; }
        }

        public int NumCorrectSelected
        {
            // Counts are recomputed from _selected on each read; nothing is cached.
            get { return _selected.Count(i => AnswerAt(i).IsCorrect); }
        }

        public int NumIncorrectSelected
        {
            get { return _selected.Count(i => !AnswerAt(i).IsCorrect); }
        }

        public int MaxSelected { get; set; }

        /// <summary>
        /// Each answer's correct mark, shown once it is graded correct.
        /// </summary>
        public IEnumerable<ISprite> CorrectSprites
        {
            get { return _correctMarks.Cast<ISprite>(); }
        }

        /// <summary>
        /// Each answer's incorrect mark, shown once it is graded incorrect.
        /// </summary>
        public IEnumerable<ISprite> IncorrectSprites
        {
            get { return _incorrectMarks.Cast<ISprite>(); }
        }

        public IEnumerable<int> CorrectAnswers()
        {
            // Built into a list, so the caller gets the indices as they stood at the call.
            return Enumerable.Range(0, AnswerCount).Where(i => AnswerAt(i).IsCorrect).ToList();
        }

        public IEnumerable<int> SelectedAnswers()
        {
            return _selected.ToList();
        }

        /// <summary>
        /// Has no effect once MaxSelected answers are selected.
        /// </summary>
        public void SelectAnswer(int index)
        {
            // With MaxSelected 2 and answers 0 and 2 selected, selecting 1 does nothing until one
            // of them is deselected.
            if (_selected.Count < MaxSelected)
            {
                _selected.Add(index);
            }
        }

        public void DeselectAnswer(int index)
        {
            // Removing an index that is not selected has no effect.
            _selected.Remove(index);
        }

        public void DeselectAllAnswers()
        {
            _selected.Clear();
        }

        public void ToggleAnswer(int index)
        {
            if (IsAnswerSelected(index))
            {
                DeselectAnswer(index);
            }
            else
            {
                SelectAnswer(index);
            }
        }

        public bool IsAnswerSelected(int index)
        {
            return _selected.Contains(index);
        }

        public void GradeAnswer(int index, bool correct, bool deselectIfIncorrect = true)
        {
            // The two marks are always set opposite, so a graded answer shows exactly one of them.
            _correctMarks[index].Visible = correct;
            _incorrectMarks[index].Visible = !correct;
            // Grading does not look at IsCorrect; the caller decides. A wrong grade deselects the
            // answer unless deselectIfIncorrect is false.
            if (!correct && deselectIfIncorrect)
            {
                DeselectAnswer(index);
            }
        }

        /// <summary>
        /// Grades every selected answer by whether it is correct; a wrong one is deselected.
        /// </summary>
        public void GradeSelectedAnswers(bool disableSelected = true)
        {
            // Iterates over a copy because GradeAnswer may remove the index from _selected, and
            // changing a SortedSet while enumerating it throws.
            foreach (var index in _selected.ToList())
            {
                GradeAnswer(index, AnswerAt(index).IsCorrect);
                // Wrong answers are disabled too, after they have been deselected.
                if (disableSelected)
                {
                    DisableAnswer(index);
                }
            }
        }

        public void ClearAnswerGrade(int index)
        {
            // Only the marks are hidden; selection and enabled state stay as they are.
            _correctMarks[index].Visible = false;
            _incorrectMarks[index].Visible = false;
        }

        public void ClearAllAnswerGrades()
        {
            for (int i = 0; i < AnswerCount; i++)
            {
                ClearAnswerGrade(i);
            }
        }
    }
}
