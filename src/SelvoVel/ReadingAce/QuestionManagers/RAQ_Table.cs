/*
 * Presents a grid of checkbox cells under row and column headers that are built by a table
 * factory. The answer key is a list of flags, one per cell in SelectableCells order. AllAnswers,
 * CorrectAnswers, ResponseAnswers and both mark lists are rebuilt from the cells on every access,
 * all using the same cell index. Grading passes the key to the table for feedback, and the attempt
 * methods then enable, disable, select or recolor individual cells. Layout does its work only
 * once: it fits every header to one shared font size and then enables the cells.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ReadingAce.QuestionManagers {
    /// <summary>
    ///   Type of ReadingAce question where a grid of checkboxes is presented
    ///   with row and column headers. 
    /// </summary>
    public class RAQ_Table : ReadingAceQuestion {
        private static readonly Color CELL_NEUTRAL_COLOR = Colors.LightGray;
        /// <summary>
        /// Reuses the base class's fill highlight color for cells that should have been chosen.
        /// </summary>
        private static readonly Color CELL_HIGHLIGHT_COLOR = FILL_HIGHLIGHT_COLOR;
        private static readonly Color CELL_DIM_COLOR = Colors.Gray;
        private readonly ISelectableTable _subComponent;
        /// <summary>
        /// Guards Layout so that label fitting and EnableSelectableCells run only on the first
        /// call.
        /// </summary>
        private bool _layoutComplete;

        /// <summary>
        /// Answer key with one flag per cell. IsResponseCorrect indexes it for every cell, so it
        /// needs at least as many entries as there are cells.
        /// </summary>
        private readonly List<bool> _shouldBeSelected = new List<bool>();

        public RAQ_Table(IMediaSet mediaSet, IFactory componentFactory, ISelectableTableFactory tableFactory,
                         string question, IEnumerable<string> rowHeaders, IEnumerable<string> colHeaders,
                         IEnumerable<bool> shouldBeSelected, int cellHeight = 75, IAudioManager audioManager = null)
            : base(mediaSet, componentFactory, audioManager) {
            // Set up question.
            Question = componentFactory.TextFactory.Create(question, ContainerSprite);
            Question.FontFamily = FontFamily.OpenSans;
            Question.FontSize = 20;
            Question.Location = new Point(0, 0);
            Question.Width = 285;
            
            // Set up checkboxes.
            List<string> colHeaderList = colHeaders.ToList();
            _subComponent = tableFactory.Create(
                mediaSet, new Point(0, Question.Height + 10),
                rowHeaders.ToList(), colHeaderList,
                Colors.LightGray, Colors.LightSlateGray, BOX_MARK, BOX_SELECTED_MARK, CORRECT_MARK, INCORRECT_MARK,
                30, 30, 315d / (colHeaderList.Count + 1) - 3, (double)cellHeight, 20);
            _subComponent.ShowTable();
            _subComponent.GetRootSprite().ChangeParentTo(ContainerSprite);
            
            // Size the container to fit the table.
            ContainerSprite.Height = _subComponent.GetRootSprite().Location.Y + _subComponent.GetRootSprite().Height;
            
            // Set up solution.
            _shouldBeSelected.AddRange(shouldBeSelected);

            Question.SetHighlightColor(TEXT_HIGHLIGHT_COLOR);
        }

        /// <summary>
        /// These lists are built fresh from SelectableCells on each access, so index i always means
        /// the ith cell.
        /// </summary>
        public sealed override List<ISprite> AllAnswers { get { return _subComponent.SelectableCells.Select(c => (ISprite)c.Checkbox).ToList(); } }
        /// <summary>
        /// Turns the flags into indices: [false, true, true] gives [1, 2].
        /// </summary>
        public sealed override List<int> CorrectAnswers { get { return _shouldBeSelected.Select((x, i) => i).Where(i => _shouldBeSelected[i]).ToList(); } }
        public sealed override List<int> ResponseAnswers {
            get {
                List<int> responses = new List<int>();
                for (int i = 0; i < _subComponent.SelectableCells.Count; ++i) {
                    if (_subComponent.SelectableCells[i].IsSelected()) {
                        responses.Add(i);
                    }
                }
                return responses;
            }
        }
        public sealed override List<ISprite> CorrectMarks { get { return _subComponent.SelectableCells.Select(c => (ISprite)c.CorrectMark).ToList(); } }
        public sealed override List<ISprite> IncorrectMarks { get { return _subComponent.SelectableCells.Select(c => (ISprite)c.IncorrectMark).ToList(); } }

        public sealed override bool IsAnswered() {
            return _subComponent.SelectableCells.Any(i => i.IsSelected());
        }

        public sealed override bool IsResponseCorrect() {
            // No need to check if each SelectableCell is correct,
            // since Solution contains the answer key. And because
            // there's no possibility of one correct choice appearing
            // more than once.
            List<bool> correctResponses = _subComponent.SelectableCells
                .Select(i => i.IsSelected() && !i.IsIncorrectGraphicVisible()).ToList();
            return !correctResponses.Where((t, i) => t != _shouldBeSelected[i]).Any();
        }

        public sealed override bool GradeAndReport() {
            bool isCorrect = IsResponseCorrect();
            // The table receives the whole key and draws the feedback for all cells.
            _subComponent.ShowAnswerFeedback(_shouldBeSelected);
            
            // Cells that are grayed should become non-grayed.
            foreach (int response in ResponseAnswers) {
                // Every selected cell's checkbox is ungrayed after feedback is shown.
                _subComponent.SelectableCells[response].CheckboxSelected.Ungray();
            }

            Finished = isCorrect;
            return isCorrect;
        }

        public sealed override short[] GetScoring() {
            // Start with all the answers being correct, then subtract from that
            // number when you find an answer that is incorrect.
            int score = AllAnswers.Count;
            // Example: 6 cells, key [0, 4], selected [0, 1]. Cell 1 is extra and cell 4 is
            // missing, so the method returns [4, 6].
            score -= ResponseAnswers.Count(x => !CorrectAnswers.Contains(x));    // For answers that shouldn't be selected and are selected.
            score -= CorrectAnswers.Count(x => !ResponseAnswers.Contains(x));    // For answers that should be selected and aren't.
            return new[] {(short) score, (short) AllAnswers.Count};
        }

        public sealed override void ForceCorrectAnswers() {
            for (int i = 0; i < AllAnswers.Count(); ++i) {
                SelectableCell c = _subComponent.SelectableCells[i];
                // Each cell first loses its feedback and returns to the neutral color before its
                // case is applied.
                c.HideFeedback();
                c.SetCellColor(CELL_NEUTRAL_COLOR);

                // Correct picks show correct feedback and are disabled. Missed correct cells are
                // highlighted and left enabled. All other cells are unselected and disabled.
                if (ResponseAnswers.Contains(i) && CorrectAnswers.Contains(i)) {
                    c.ShowCorrectFeedback();
                    c.Disable();
                } else if (CorrectAnswers.Contains(i)) {
                    c.SetCellColor(CELL_HIGHLIGHT_COLOR);
                    c.Enable();
                } else {
                    c.Unselect();
                    c.Disable();
                }
            }
        }

        public sealed override void ShowCorrectAnswers() {
            ResetSelections();
            // After the reset, only key cells are selected and shown as correct.
            for (int i = 0; i < _shouldBeSelected.Count; ++i) {
                if (_shouldBeSelected[i]) {
                    _subComponent.SelectableCells[i].Select();
                    _subComponent.SelectableCells[i].ShowCorrectFeedback();
                }
            }
            Finished = true;
        }

        public sealed override void PrepareForNextAttempt() {
            // Copied because Unselect below changes what ResponseAnswers would return during the
            // loop.
            List<int> selections = new List<int>(ResponseAnswers);
            foreach (int response in selections) {
                SelectableCell incorrect = _subComponent.SelectableCells[response];
                incorrect.Disable();
                // Correct selections stay selected but disabled and neutral. Wrong ones are
                // cleared, disabled and dimmed so they cannot be chosen again.
                if (CorrectAnswers.Contains(response)) {
                    incorrect.SetCellColor(CELL_NEUTRAL_COLOR);
                } else {
                    incorrect.HideFeedback();
                    incorrect.Unselect();
                    incorrect.SetCellColor(CELL_DIM_COLOR);
                }
            }
        }

        public sealed override void ResetSelections() {
            // Returns every cell to enabled, unselected, without feedback and neutral.
            foreach (SelectableCell cell in _subComponent.SelectableCells) {
                cell.Enable();
                cell.Unselect();
                cell.HideFeedback();
                cell.SetCellColor(CELL_NEUTRAL_COLOR);
            }
        }

        public sealed override ReadingAceQuestionType GetQuestionType() {
            return ReadingAceQuestionType.Table;
        }

        protected sealed override IEnumerable<string> GetHintAudio() {
            return HINT_TABLE;
        }

        public sealed override WaitEvent[] Download() {
            List<WaitEvent> downloadEvents = new List<WaitEvent>(base.Download());
            // The table's single download event is appended after the base class's events.
            downloadEvents.Add(_subComponent.Download());
            return downloadEvents.ToArray();
        }

        public sealed override void Layout() {
            base.Layout();
            if (!_layoutComplete) {
                _subComponent.LayoutCells();
                // Tracks the smallest fitted font size across all headers.
                double minSize = double.MaxValue;
                
                // Make the fonts of the rows and columns based on the largest allowable size.
                foreach (IText i in _subComponent.RowLabels.Union(_subComponent.ColumnLabels).Select(x => x.TextSprite)) {
                    IText t = i;
                    t.FontFamily = FontFamily.OpenSans;
                    t.Width = _subComponent.CellWidth;
                    // Each label is first fitted to the cell height, and single-line labels are
                    // then also fitted to the width.
                    t.FitTextToHeight(_subComponent.CellHeight);
                    if (!t.GetTextMeshText().Contains("\n")) {
                        t.FitTextToWidth();
                    }
                    if (t.FontSize < minSize) {
                        minSize = t.FontSize;
                    }
                }

                // The second pass gives every header the smallest size found, so all headers
                // match.
                foreach(IText i in _subComponent.RowLabels.Union(_subComponent.ColumnLabels).Select(x => x.TextSprite)) {
                    IText t = i;
                    t.FontSize = minSize;
                }

                _subComponent.EnableSelectableCells();

                _layoutComplete = true;
            }
        }

        /// <summary>
        /// Gets this question's associated table.
        /// </summary>
        /// <returns>The question's table.</returns>
        public ISelectableTable GetTable() {
            // Returns the live table, so callers act on the same cells this question grades.
            return _subComponent;
        }
    }
}
