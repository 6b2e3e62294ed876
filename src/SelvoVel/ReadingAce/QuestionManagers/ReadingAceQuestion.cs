using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.ReadingAce.QuestionManagers
{
    /// <summary>
    /// Represents the question component of a <see cref="ReadingAceQuestion"/> which can be a part of a larger question.
    /// </summary>
    public abstract class ReadingAceQuestion : IDisposable
    {
        /// <summary>
        /// The mark that shows something is correct.
        /// </summary>
        protected const string CORRECT_MARK = "mark_correct";

        /// <summary>
        /// The mark that shows something is incorrect.
        /// </summary>
        protected const string INCORRECT_MARK = "mark_incorrect";

        /// <summary>
        /// The mark that represents a navigable box.
        /// </summary>
        protected const string BOX_MARK = "mark_box";

        /// <summary>
        /// The mark that represents a navigable box is selected.
        /// </summary>
        protected const string BOX_SELECTED_MARK = "mark_box_selected";

        /// <summary>
        /// The mark the represents the presence of a hint.
        /// </summary>
        protected const string HINT_MARK = "mark_hint";

        /// <summary>
        /// The blank sprite to use for default values.
        /// </summary>
        protected const string BLANK_SPRITE = "blank";

        /// <summary>
        /// The hint for a <see cref="ReadingAceQuestionTypeMultipleChoice"/> question.
        /// </summary>
        protected static readonly string[] HINT_MULTIPLE_CHOICE = new string[] { "hintMultipleChoice" };

        /// <summary>
        /// The hint for a <see cref="ReadingAceQuestionTypeMultipleCorrect"/> question.
        /// </summary>
        protected static readonly string[] HINT_MULTIPLE_CORRECT = new string[] { "hintMultipleCorrect1", "hintMultipleCorrect2" };

        /// <summary>
        /// The hint for a <see cref="ReadingAceQuestionTypeSelectableText"/> question.
        /// </summary>
        protected static readonly string[] HINT_SELECTABLE_TEXT = new string[] { "hintSelectableText1", "hintSelectableText2" };

        /// <summary>
        /// The hint for a <see cref="ReadingAceQuestionTypeOrdering"/> question.
        /// </summary>
        protected static readonly string[] HINT_ORDERING = new string[] { "hintOrdering1", "hintOrdering2" };

        /// <summary>
        /// The hint for a <see cref="ReadingAceQuestionTable"/> question.
        /// </summary>
        protected static readonly string[] HINT_TABLE = new string[] { "hintTable1", "hintTable2" };

        /// <summary>
        /// The color when an answer is highlighted through its text.
        /// </summary>
        protected static readonly Color TEXT_HIGHLIGHT_COLOR = new Color(255, 92, 0);

        /// <summary>
        /// The color when an answer is highlighted through its fill.
        /// </summary>
        protected static readonly Color FILL_HIGHLIGHT_COLOR = new Color(255, 174, 127);

        /// <summary>
        /// An invisible container sprite that the question's sprites will be joined to.  Position can't be set.
        /// </summary>
        public ISprite ContainerSprite { get; private set; }

        /// <summary>
        /// The sprite that dictates if interaction should be enabled.
        /// </summary>
        private IRectangleSprite EventShield { get; set; }

        /// <summary>
        /// The question itself.
        /// </summary>
        public IText Question { get; protected set; }

        /// <summary>
        /// The list of all answers for the question.
        /// </summary>
        public virtual List<ISprite> AllAnswers { get; protected set; }

        /// <summary>
        /// The list of all the answers deemed correct.
        /// </summary>
        public virtual List<int> CorrectAnswers { get; protected set; }

        /// <summary>
        /// The list of all the answers selected.
        /// </summary>
        public virtual List<int> ResponseAnswers { get; protected set; }

        /// <summary>
        /// The list of correct marks.
        /// </summary>
        public virtual List<ISprite> CorrectMarks { get; protected set; }

        /// <summary>
        /// The list of incorrect marks.
        /// </summary>
        public virtual List<ISprite> IncorrectMarks { get; protected set; }

        /// <summary>
        /// The display used to signal intent to move to the next question.
        /// </summary>
        public virtual ISprite FinishedMark { get; private set; }

        /// <summary>
        /// Returns the current state of the <see cref="FinishedMark"/>.
        /// </summary>
        public bool Finished
        {
            // Finished has no field of its own. It is whatever the FinishedMark's visibility is at
            // the moment.
            get
            {
                return FinishedMark.Visible;
            }

            protected set
            {
                // Setting false does nothing here. Once the mark is shown, this setter cannot
                // clear the finished state.
                if (value)
                {
                    FinishedMark.Visible = true;
                    if (IsHintActive)
                    {
                        // The hint button sits at the same location as the FinishedMark, so it is
                        // hidden to keep it from showing through.
                        HintButton.Visible = false;
                    }
                    // Locking input here means a finished question accepts no further presses,
                    // because Enable refuses while Finished is true.
                    Disable();
                }
            }
        }

        /// <summary>
        /// Returns if the question responded to correctly on the first attempt.
        /// </summary>
        public abstract bool IsAnswered();

        /// <summary>
        /// Returns if the question is correct.
        /// </summary>
        public abstract bool IsResponseCorrect();

        /// <summary>
        /// Returns <seealso cref="IsResponseCorrect"/> and find and report if any issues arise.
        /// </summary>
        public abstract bool GradeAndReport();

        /// <summary>
        /// Returns an array that represents correct/incorrect marks.
        /// Positive values are for correct, negative for incorrect.
        /// </summary>
        public abstract short[] GetScoring();

        /// <summary>
        /// Forces the correct answers to become the online responses, additionally showing them as correct.
        /// This is used in case the activity requires submission before reporting the activity as done.
        /// </summary>
        public abstract void ForceCorrectAnswers();

        /// <summary>
        /// Shows all the correct answers in the question.
        /// </summary>
        public abstract void ShowCorrectAnswers();

        /// <summary>
        /// Prepares the question for another attempt to get at it.
        /// </summary>
        public abstract void PrepareForNextAttempt();

        /// <summary>
        /// Resets all interactions and marks, whether they are required or not.
        /// </summary>
        public abstract void ResetSelections();

        /// <summary>
        /// Gets the type of question this is.
        /// </summary>
        public abstract ReadingAceQuestionType GetQuestionType();

        /// <summary>
        /// Gets the hint for this question.
        /// </summary>
        protected abstract IEnumerable<string> GetHintAudio();

        /// <summary>
        /// The button used to incite question hint playing.
        /// </summary>
        public IGraphic HintButton { get; private set; }

        /// <summary>
        /// The sound of the question hint button.
        /// </summary>
        protected AudioSequence HintAudio { get; private set; }

        /// <summary>
        /// The audio manager to use for playing question hint audio.
        /// </summary>
        protected IAudioManager AudioManager { get; private set; }

        /// <summary>
        /// Returns if this instance has a question-specific hint enabled.
        /// </summary>
        public bool IsHintActive
        {
            get
            {
                // This is true only when the constructor received an audio manager. It turns false
                // after Dispose clears AudioManager, so the hint cleanup and the hint playback do
                // not run again.
                return AudioManager != null && HintButton != null && HintAudio != null;
            }
        }

        /// <summary>
        /// Returns the <see cref="ISprite"/> found at the command <paramref name="index"/>.
        /// Returns <b>null</b> if that index is out of bounds.
        /// </summary>
        public ISprite GetSpriteByIndex(int index)
        {
            // An index out of range gives null rather than an exception.
            return (index < 0 || index >= AllAnswers.Count) ? null : AllAnswers[index];
        }

        /// <summary>
        /// Returns the index of the <see cref="ISprite"/> if found in the answers available.
        /// Returns -1 when not found.
        /// </summary>
        public int GetIndexBySprite(ISprite sprite)
        {
            for (int i = 0; i < AllAnswers.Count; ++i)
            {
                // Sprites are compared by reference, so only the very instance held in AllAnswers
                // matches.
                if (sprite == AllAnswers[i])
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Convenience object to create a mark and set the common property values needed for it.
        /// </summary>
        protected static IGraphic CreateMark(IMediaSet mediaSet, IFactory componentFactory, string mediaName, ISprite parent, Common.Point location)
        {
            var mark = componentFactory.GraphicFactory.Create(mediaSet, mediaName, parent, false);
            // Marks start hidden and pass events through, so a press on a mark still reaches the
            // answer beneath it. Z-order 2 puts them above the hint (1) and below the event shield
            // (10).
            mark.Visible = false;
            mark.PassthroughEvents = true;
            mark.ZIndex = 2;
            mark.Location = location;
            return mark;
        }

        /// <summary>
        /// Constructs a default question that handles only the top level and sub items if supported.
        /// </summary>
        /// <param name="mediaSet"> The mediaset to use for asset access. </param>
        /// <param name="componentFactory"> The factory to use for creation of UI elements. </param>
        /// <param name="audioManager">
        /// Optional; The audio manager to use to handle the requirement of special audio playing handling.
        ///  Required when using a question-specific hint that requires special handling.
        /// </param>
        protected ReadingAceQuestion(IMediaSet mediaSet, IFactory componentFactory, IAudioManager audioManager = null)
        {
            AllAnswers = new List<ISprite>();
            CorrectAnswers = new List<int>();
            ResponseAnswers = new List<int>();
            CorrectMarks = new List<ISprite>();
            IncorrectMarks = new List<ISprite>();

            // The container is fixed at 325 wide and starts with height 0. Its height comes from
            // whatever is later joined to it.
            ContainerSprite = componentFactory.RectangleFactory.Create(new Common.Rect(0, 0, 325, 0), null);
            // The shield takes the container's size at this point, which is 0 high. Disable
            // therefore resizes it each time.
            EventShield = componentFactory.RectangleFactory.Create(new Common.Rect(0, 0, ContainerSprite.Width, ContainerSprite.Height), ContainerSprite);
            EventShield.Enable();
            // A shield that does not pass events through swallows every press while it is visible.
            // Starting hidden means the question begins interactive.
            EventShield.PassthroughEvents = false;
            EventShield.Visible = false;
            EventShield.ZIndex = 10;

            // The mark goes at x=285 in the 325-wide container, which is 40 px from the right
            // edge.
            FinishedMark = CreateMark(mediaSet, componentFactory, CORRECT_MARK, ContainerSprite, new Common.Point(285, 0));

            if (audioManager != null)
            {
                HintButton = componentFactory.GraphicFactory.Create(mediaSet, HINT_MARK, ContainerSprite, false);
                HintButton.Enable();
                HintButton.Pressed += OnHintButton;
                HintButton.PassthroughEvents = true;
                HintButton.ZIndex = 1;
                // The hint shares the finished mark's spot. This is why the Finished setter hides
                // the hint.
                HintButton.Location = FinishedMark.Location;
                HintAudio = new AudioSequence();
                // GetHintAudio runs from the base constructor, before any derived constructor
                // body. Overrides must not rely on fields that a derived constructor sets.
                foreach (string hc in GetHintAudio())
                {
                    HintAudio.Audios.Add(componentFactory.AudioFactory.Create(mediaSet, hc, AudioType.Audio, AudioRequirement.Optional));
                }
                // This is assigned last, so IsHintActive stays false until the hint button and
                // audio are complete.
                AudioManager = audioManager;
            }
        }

        /// <summary>
        /// Calls <seealso cref="Dispose()"/>.
        /// </summary>
        ~ReadingAceQuestion()
        {
            Dispose();
        }

        /// <summary>
        /// Returns all downloadable items to download.
        /// </summary>
        /// <returns></returns>
        public virtual WaitEvent[] Download()
        {
            var downloadables = new List<WaitEvent>();
            if (IsHintActive)
            {
                downloadables.Add(HintButton.Download());
                downloadables.Add(HintAudio.Download());
            }
            // The FinishedMark is downloaded only when the current value of the virtual property
            // is an IGraphic.
            if (FinishedMark as IGraphic != null)
            {
                downloadables.Add((FinishedMark as IGraphic).Download());
            }
            return downloadables.ToArray();
        }

        /// <summary>
        /// Layouts the various elements as specified within.
        /// </summary>
        public virtual void Layout()
        {
        }

        /// <summary>
        /// Enables interaction with the question if not in a question finished state.
        /// </summary>
        public void Enable()
        {
            // Once finished, the shield stays up, so input cannot be re-enabled.
            if (!Finished)
            {
                EventShield.Visible = false;
            }
        }

        /// <summary>
        /// Disables interaction with the question.
        /// </summary>
        public void Disable()
        {
            // The container may have grown since construction, so the shield is re-fitted to cover
            // all of it before being shown.
            EventShield.Location = new Common.Point(0, 0);
            EventShield.Width = ContainerSprite.Width;
            EventShield.Height = ContainerSprite.Height;
            EventShield.Visible = true;
        }

        /// <summary>
        /// Returns if interaction is enabled or not.
        /// </summary>
        public bool IsEnabled()
        {
            return !EventShield.Visible;
        }

        /// <summary>
        /// Returns if all the answer objects have been selected for a response.
        /// </summary>
        public virtual bool HasAllAnswersSelected()
        {
            // This compares counts only. It assumes ResponseAnswers holds no duplicate indices.
            return ResponseAnswers.Count == AllAnswers.Count;
        }

        /// <summary>
        /// Returns if only correct answers have been selected but not all are correct.
        /// </summary>
        public virtual bool HasOnlyButNotEnoughCorrect()
        {
            // Example with correct answers {1,3}. A response of {1} gives true. A response of
            // {1,3} gives false because nothing is missing. A response of {1,2} gives false
            // because 2 is wrong. An empty response gives false. Any visible incorrect mark also
            // gives false.
            bool anySelected = ResponseAnswers.Any();
            bool allAreCorrect = ResponseAnswers.All(x => CorrectAnswers.Contains(x));
            bool notAllSelected = CorrectAnswers.Any(x => !ResponseAnswers.Contains(x));
            bool allIncorrectNotVisible = !IncorrectMarks.Any(x => x.Visible);
            return anySelected && allAreCorrect && notAllSelected && allIncorrectNotVisible;
        }

        /// <summary>
        /// Gets rid of resources that would otherwise leak if not disposed.
        /// </summary>
        public virtual void Dispose()
        {
            if (IsHintActive)
            {
                // The handler is detached before disposal so that a late press cannot reach a
                // disposed hint.
                HintButton.Pressed -= OnHintButton;
                HintButton.Dispose();
                HintAudio.Audios.ForEach(x => x.Dispose());
                AudioManager = null;
            }
            ContainerSprite.Dispose();
        }

        /// <summary>
        /// Handles the scenario when the hint is pressed and correctly handles the overhead of playing audio and such.
        /// </summary>
        private void OnHintButton(object sender, PressEventArgs e)
        {
            if (IsHintActive)
            {
                AudioManager.Play(HintAudio, false);
            }
        }
    }
}
