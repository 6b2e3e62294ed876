/*
 * Builds a question whose answer area is a block of text with selectable words, each identified by
 * a word and its occurrence number. Choices are added in the order of the selectables list, and
 * that position is the index shared by CorrectAnswers, ResponseAnswers and the three mark lists.
 * Grading shows marks for the selected indices and records each graded word with a color in a
 * dictionary. When a recorded word is pressed again, the press handler calls SelectChoice on it
 * again and repaints it with the stored color, so graded words keep their look. Between attempts,
 * PrepareForNextAttempt, ForceCorrectAnswers, ShowCorrectAnswers and ResetSelections rearrange the
 * marks, highlights and that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ReadingAce.QuestionManagers {
    /// <summary>
    ///   Type of reading ace question that displays a question and a piece of
    ///   text with blanks, each blank is a choice you can select from. The user
    ///   is asked to determine which blanks are correct.
    /// </summary>
    internal sealed class RAQ_SelectableText : ReadingAceQuestion {
        /// <summary>
        /// Hides the base constant with new; it is used only in ForceCorrectAnswers, to highlight
        /// correct words the user did not pick.
        /// </summary>
        private static new readonly Color FORCE_CORRECT_COLOR = new Color(0, 92, 255);
        private readonly ISelectableText _subComponent;
        
        /// <summary>
        /// Maps a word occurrence to the color it is repainted with when pressed. DisableChoice and
        /// ShowCorrectAnswers fill it, and only ResetSelections empties it.
        /// </summary>
        private readonly Dictionary<WordOccurrence, Color> _disabledChoices = new Dictionary<WordOccurrence, Color>();

        public RAQ_SelectableText(IMediaSet mediaSet, IFactory componentFactory, ISelectableTextFactory answerFactory,
                                  string questionText, string answerText, IList<WordOccurrence> selectables,
                                  IEnumerable<WordOccurrence> correctWords, IAudioManager audioManager = null)
            : base(mediaSet, componentFactory, audioManager) {
            // Set up question.
            Question = componentFactory.TextFactory.Create(questionText, ContainerSprite);
            Question.FontFamily = FontFamily.OpenSans;
            Question.FontSize = 20;
            Question.Width = 285;
            Question.Location = new Point(0, 0);
            
            // Set up answers.
            _subComponent = answerFactory.Create(answerText);
            _subComponent.Width = 315;
            _subComponent.Location = new Point(0, Question.Height + 10);
            _subComponent.TextObject.FontFamily = FontFamily.OpenSans;
            _subComponent.TextObject.FontSize = 20;
            _subComponent.Enable();
            _subComponent.ChoicePressed += OnChoicePressed;
            _subComponent.ChangeParentTo(ContainerSprite);

            // Set up possible choices.
            foreach (WordOccurrence choice in selectables) {
                WordOccurrence choice1 = choice;
                _subComponent.AddChoice(choice1.Word, choice1.Occurrence);
                // The character index from NthIndexOf for this word and occurrence is turned into
                // a position inside the text object. Adding the sub component's location puts it
                // in container coordinates, and the result is shifted 5 px right.
                Point markLocation = _subComponent.TextObject.ConvertPositionToLocation(answerText.NthIndexOf(choice1.Word, choice1.Occurrence)) + _subComponent.Location + new Point(5, 0);

                // Generate answer, correct, and incorrect mark sprites.
                IGraphic answerGraphic = CreateMark(mediaSet, componentFactory, BLANK_SPRITE, ContainerSprite, markLocation + new Point(5, 10));
                IGraphic correctGraphic = CreateMark(mediaSet, componentFactory, CORRECT_MARK, ContainerSprite, markLocation);
                IGraphic incorrectGraphic = CreateMark(mediaSet, componentFactory, INCORRECT_MARK, ContainerSprite, markLocation);
                // The three lists grow together, so index i in each of them refers to the ith
                // selectable.
                AllAnswers.Add(answerGraphic);
                CorrectMarks.Add(correctGraphic);
                IncorrectMarks.Add(incorrectGraphic);
            }
            // The container height stops at the bottom of the text block.
            ContainerSprite.Height = _subComponent.Y + _subComponent.Height;

            // Figure out indices of correct words.
            foreach (var word in correctWords) {
                WordOccurrence word1 = word;
                // Correct words are stored as their positions in selectables, which is the order
                // the choices were added in.
                CorrectAnswers.Add(selectables.IndexOf(word1));
            }
            
            Question.SetHighlightColor(TEXT_HIGHLIGHT_COLOR);
            _subComponent.HighlightColor = TEXT_HIGHLIGHT_COLOR;
        }

        public sealed override List<int> ResponseAnswers {
            get {
                // Maps each selected occurrence to its position in the full choice list. For
                // example, choices [a, b, c] with b and c selected give [1, 2].
                List<WordOccurrence> allChoices = _subComponent.GetChoicesWithOccurrences().ToList();
                List<WordOccurrence> selected = _subComponent.GetSelectedChoicesWithOccurrences().ToList();
                return selected.Select(x => allChoices.IndexOf(x)).ToList();
            }
        }

        public sealed override bool IsAnswered() {
            // Returns false when nothing is selected.
            return _subComponent.GetSelectedChoices().Any();
        }

        /// <summary>
        /// Passes only when the counts match and every response is in the key. With key [0, 2], the
        /// response [2, 0] passes, [0] fails on count, and [0, 1] fails on content.
        /// </summary>
        public sealed override bool IsResponseCorrect() {
            // Checking whether all correct answers are selected and that the
            // number of answers is correct.
            return ResponseAnswers.Count == CorrectAnswers.Count &&
                   ResponseAnswers.All(i => CorrectAnswers.Contains(i));
        }

        public sealed override bool GradeAndReport() {
            bool isCorrect = IsResponseCorrect();
            // ResponseAnswers rebuilds its list on each access, so it is evaluated once here and
            // iterated as a fixed copy.
            List<int> responses = new List<int>(ResponseAnswers);

            foreach (int response in responses) {
                if (CorrectAnswers.Contains(response)) {
                    CorrectMarks[response].Visible = true;
                    IncorrectMarks[response].Visible = false;
                    // A correct selection is recorded with the highlight color and a wrong one
                    // with gray. Correct words that were left unselected get no mark.
                    DisableChoice(_subComponent.GetChoicesWithOccurrences().ElementAt(response), TEXT_HIGHLIGHT_COLOR);
                } else {
                    CorrectMarks[response].Visible = false;
                    IncorrectMarks[response].Visible = true;
                    DisableChoice(_subComponent.GetChoicesWithOccurrences().ElementAt(response), _subComponent.TextObject.GetGrayColor());
                }
            }

            // Finished is set only on a correct response, so a wrong attempt leaves the question
            // open.
            Finished = isCorrect;
            return isCorrect;
        }

        public sealed override short[] GetScoring() {
            // Start with all the answers being correct, then subtract from that
            // number when you find an answer that is incorrect.
            int score = AllAnswers.Count;
            // Example: 5 choices, key [1, 3], response [1, 2]. Index 2 is extra and index 3 is
            // missing, so the score is 5 - 1 - 1 = 3 and the method returns [3, 5].
            score -= ResponseAnswers.Count(x => !CorrectAnswers.Contains(x));    // For answers that shouldn't be selected and are selected.
            score -= CorrectAnswers.Count(x => !ResponseAnswers.Contains(x));    // For answers that should be selected and aren't.
            return new[] {(short)score, (short)AllAnswers.Count};
        }

        public sealed override void ForceCorrectAnswers() {
            // All marks and highlights are cleared first; the loop below then redraws each choice.
            CorrectMarks.Union(IncorrectMarks).ToList().ForEach(x => x.Visible = false);
            _subComponent.TextObject.UnHighlightAllText();

            for (int i = 0; i < _subComponent.GetChoices().Count(); ++i) {
                // A selected correct word gets its mark and the normal highlight. A missed correct
                // word is highlighted in FORCE_CORRECT_COLOR. Any other word that is still
                // selected has SelectChoice called on it, and every such word is recorded with
                // black.
                if (ResponseAnswers.Contains(i) && CorrectAnswers.Contains(i)) {
                    CorrectMarks[i].Visible = true;
                    ColorText(_subComponent.GetChoicesWithOccurrences().ElementAt(i), TEXT_HIGHLIGHT_COLOR);
                } else if (CorrectAnswers.Contains(i)) {
                    ColorText(_subComponent.GetChoicesWithOccurrences().ElementAt(i), FORCE_CORRECT_COLOR);
                } else {
                    if (_subComponent.GetSelectedChoicesWithOccurrences().Contains(_subComponent.GetChoicesWithOccurrences().ElementAt(i))) {
                        _subComponent.SelectChoice(i);
                    }
                    DisableChoice(_subComponent.GetChoicesWithOccurrences().ElementAt(i), Colors.Black);
                }
            }
        }

        public sealed override void ShowCorrectAnswers() {
            // ResetSelections empties the dictionary first, so each Add below starts from an empty
            // map.
            ResetSelections();
            foreach (int answer in CorrectAnswers) {
                _subComponent.SelectChoice(answer);
                CorrectMarks[answer].Visible = true;
                _disabledChoices.Add(_subComponent.GetChoicesWithOccurrences().ElementAt(answer), TEXT_HIGHLIGHT_COLOR);
            }
            Finished = true;
        }

        public sealed override void PrepareForNextAttempt() {
            // Gathers the indices that show either mark, which are the choices graded in
            // GradeAndReport.
            List<int> markedCorrectOrIncorrect = new List<int>();
            markedCorrectOrIncorrect.AddRange(
                CorrectMarks.Select((x, i) => i).Where(x => CorrectMarks[x].Visible));
            markedCorrectOrIncorrect.AddRange(
                IncorrectMarks.Select((x, i) => i).Where(x => IncorrectMarks[x].Visible));

            // Only wrongly marked choices are handled. Their incorrect mark is hidden,
            // SelectChoice is called on them and they are recolored gray, while correct choices
            // keep their mark.
            foreach (int incorrectAnswer in markedCorrectOrIncorrect.Where(i => !CorrectAnswers.Contains(i))) {
                IncorrectMarks[incorrectAnswer].Visible = false;
                _subComponent.SelectChoice(incorrectAnswer);
                ColorText(_subComponent.GetChoicesWithOccurrences().ElementAt(incorrectAnswer), _subComponent.TextObject.GetGrayColor());
            }
        }

        public sealed override void ResetSelections() {
            CorrectMarks.Union(IncorrectMarks).ToList().ForEach(x => x.Visible = false);
            _subComponent.ClearSelections();
            _subComponent.TextObject.UnHighlightAllText();
            // Clearing the dictionary means no word keeps its stored color on later presses.
            _disabledChoices.Clear();
        }

        public sealed override ReadingAceQuestionType GetQuestionType() {
            return ReadingAceQuestionType.SelectableText;
        }

        protected sealed override IEnumerable<string> GetHintAudio() {
            return HINT_SELECTABLE_TEXT;
        }

        public sealed override void Dispose() {
            // The handler is detached before the base class tears down the shared sprites.
            _subComponent.ChoicePressed -= OnChoicePressed;
            base.Dispose();
        }

        public sealed override WaitEvent[] Download() {
            List<WaitEvent> downloadEvents = new List<WaitEvent>(base.Download());
            // Download events for every blank, correct and incorrect mark are appended after the
            // base class's events.
            downloadEvents.AddRange(AllAnswers.Cast<IGraphic>().Select(g => g.Download()));
            downloadEvents.AddRange(CorrectMarks.Cast<IGraphic>().Select(g => g.Download()));
            downloadEvents.AddRange(IncorrectMarks.Cast<IGraphic>().Select(g => g.Download()));
            return downloadEvents.ToArray();
        }

        private void OnChoicePressed(object sender, ChoicePressEventArgs e) {
            WordOccurrence wo = new WordOccurrence(e.ChoicePressed, e.ChoiceOccurrence);
            // Presses on words not in the dictionary are left to the sub component; recorded words
            // get SelectChoice again and their stored color back.
            if (_disabledChoices.ContainsKey(wo)) {
                _subComponent.SelectChoice(e.ChoicePressed, e.ChoiceOccurrence);
                ColorText(wo, _disabledChoices[wo]);
            }
        }

        private void DisableChoice(WordOccurrence toDisable, Color color) {
            // Updates the color of an existing entry, because Dictionary.Add throws on a duplicate
            // key.
            if (!_disabledChoices.ContainsKey(toDisable)) {
                _disabledChoices.Add(toDisable, color);
            } else {
                _disabledChoices[toDisable] = color;
            }
        }

        private void ColorText(WordOccurrence toColor, Color color) {
            // The highlight color is swapped only while this one word is highlighted, then
            // restored so later highlighting uses the original color.
            Color originalColor = _subComponent.TextObject.GetHighlightColor();
            _subComponent.TextObject.SetHighlightColor(color);
            _subComponent.TextObject.HighlightText(toColor.Word, toColor.Occurrence, false, false, true);
            _subComponent.TextObject.SetHighlightColor(originalColor);
        }
    }
}
