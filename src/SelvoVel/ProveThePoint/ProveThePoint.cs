/*
 * Runs a reading activity as a state machine: for each passage in the loaded data set, the player
 * reads a paragraph, highlights its main point among selectable choices, then drags one of four
 * shuffled reasons into a drop zone below the paragraph. Each state method moves through numbered
 * steps via StateManager.Interaction. The Ready, Hint and reason-drag handlers choose the next
 * state from the attempt counters and the current passage in _dataIndex. Practice data sets allow
 * hinted retries, while other data sets send a wrong answer straight to the outro. The outro
 * either loops back for the next passage or, after the last one, reports how many passages were
 * answered right on the first try for each skill.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel.Extensions;

namespace SelvoVel.ProveThePoint
{
    /// <summary>
    /// Each passage repeats the cycle from READ_PARAGRAPH_STATE to OUTRO_STATE. Sprites, audio and
    /// event subscriptions live in fields, are created on first use and are reused across passages.
    /// Only the paragraph text and its back plate are rebuilt for each passage.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Restricted)]
    public class ProveThePoint : Activity
    {
        #region Constants and Fields
        /// <summary>
        /// Key under which SetStart stores each reason's home position in its Vars bag. GetStart
        /// casts the value back to Point, so SetStart must have run for a text before ReturnToStart
        /// or SlideToStart touch it.
        /// </summary>
        private const string START_LOCATION_STRING = "startLocation";

        // Timeout constants
        private const int LONG_TIME_OUT = 45000;
        /// <summary>
        /// These values are passed to EnableUserInput: LONG_TIME_OUT while a passage is being read,
        /// and MEDIUM_TIME_OUT after a correct answer has been shown to the player. The answering
        /// steps pass 15000 directly.
        /// </summary>
        private const int MEDIUM_TIME_OUT = 25000;

        // State constants
        protected const int SPLASH_STATE = 1;
        /// <summary>
        /// State ids used by StateAttribute and matched against StateManager.State in the Ready and
        /// Hint handlers and in TimedOut. The run from READ_PARAGRAPH_STATE through OUTRO_STATE
        /// repeats once per passage.
        /// </summary>
        protected const int READ_PARAGRAPH_STATE = 2;
        protected const int HIGHLIGHT_STATE = 3;
        protected const int CORRECT_HIGHLIGHT_STATE = 4;
        protected const int INCORRECT_HIGHLIGHT_STATE = 5;
        protected const int TOO_MANY_INCORRECT_HIGHLIGHT_STATE = 6;
        protected const int ADD_REASON_STATE = 7;
        protected const int CORRECT_ADD_REASON_STATE = 8;
        protected const int INCORRECT_ADD_REASON_STATE = 9;
        protected const int TOO_MANY_INCORRECT_ADD_REASON_STATE = 10;
        protected const int OUTRO_STATE = 11;

        // Data constants
        private static readonly int[] PRACTICE_DATA_SETS = new[] { 1, 2, 3, 4, 5, 6 };

        // Positioning constants
        private static readonly Point REASON_DROP_ZONE_OFFSET = new Point(5, 0);

        // Color constants
        private static readonly Color TEXT_BACKGROUND_COLOR = new Color(205, 236, 233);
        /// <summary>
        /// TEXT_BACKGROUND_COLOR fills the paragraph back plate, and TEXT_HIGHLIGHT_COLOR marks the
        /// choices selected in the paragraph.
        /// </summary>
        private static readonly Color TEXT_HIGHLIGHT_COLOR = new Color(0, 151, 140);

        /// <summary>
        /// Reason back plates and the drop zone share REASON_COLOR. The zone tints to
        /// REASON_HIGHLIGHT_COLOR as its highlight effect, and a rejected reason is greyed to
        /// REASON_WRONG_COLOR.
        /// </summary>
        private static readonly Color REASON_COLOR = new Color(170, 209, 156);     
        private static readonly Color REASON_HIGHLIGHT_COLOR = new Color(206, 249, 194);
        private static readonly Color REASON_WRONG_COLOR = new Color(150, 150, 150);
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Loads the passage list for the current DataSet and prepares per-run state. _dataIndex
        /// starts at -1 because ReadParagraphState increments it before first use, which makes the
        /// first passage index 0. The outro wording and clip depend on IsPractice, which holds for
        /// DataSet ids 1 to 6.
        /// </summary>
        public ProveThePoint(ActivityDependencies dependencies, ISelectableTextFactory paragraphTextFactory)
            : base(dependencies)
        {
            // Load the data
            ProveThePointDataProvider dataProvider = new ProveThePointDataProvider(dependencies.DynamicDataProvider);
            // Each later step reads the current passage as _data[_dataIndex]. The outro compares
            // _dataIndex with _data.Count - 1 to decide whether another passage follows.
            _data = dataProvider.GetDatasetData(DataSet).Data;

            // Data index
            _dataIndex = -1;

            // Create the factories
            _paragraphTextFactory = paragraphTextFactory;

            // Initialize
            _highlightAttempts = 0;
            // Both counters are reset again when HighlightState and AddReasonState begin, so they
            // count tries on the current passage only.
            _addReasonAttempts = 0;

            // Outro Variables
            _outroAudioName = IsPractice() ? "instruct12" : "instruct11";
            _outroInstructionText = IsPractice() ? 
                "It's not easy finding the point and the reasons in an author's text. You did a great job!" : 
                "Remember that finding the point and its reasons helps you understand what an author is trying to say. Good work!";
            // Counts of passages whose point or reason was right on the first try. The outro
            // reports these as NumCorrect.
            _identifyPointPercentageScoring = _identifyReasonPercentageScoring = 0;
            // Four null slots make indexes 0 to 3 valid before AddReasonState fills them lazily.
            // That method loops over _reasonTexts.Count, so this count sets how many reasons
            // appear, and each passage needs at least four Reasons for the shuffled ordering.
            // Slots stay null until a reason step runs, which is why OutroState and OnLetsGoButton
            // skip null entries.
            for (var i = 0; i < 4; i++)
            {
                _reasonTexts.Add(null);
                _reasonBackPlates.Add(null);
            }
        }
        #endregion

        #region Test Properties
        /// <summary>
        /// Read-only access for derived classes to private sprites, the flash timer, the attempt
        /// counters and the loaded passages. The list properties return the live lists, not copies.
        /// </summary>
        protected IActivityTimer Test_readyButtonFlashTimer
        {
            get { return _readyButtonFlashTimer; }
        }
        protected IRectangleSprite Test_reasonDropZone
        {
            get { return _reasonDropZone; }
        }
        protected ISelectableText Test_paragraphText
        {
            get { return _paragraphText; }
        }
        protected IText Test_instructionText
        {
            get { return _instructionText; }
        }
        protected List<IText> Test_reasonTexts
        {
            get { return _reasonTexts; }
        }
        protected List<IRectangleSprite> Test_reasonBackPlates
        {
            get { return _reasonBackPlates; }
        }
        protected IButtonSprite Test_readyButton
        {
            get { return _readyButton; }
        }
        protected IButtonSprite Test_hintButton
        {
            get { return _hintButton; }
        }
        protected IRectangleSprite Test_paragraphBackPlate
        {
            get { return _paragraphBackPlate; }
        }
        protected int Test_highlightAttempts
        {
            get { return _highlightAttempts; }
        }
        protected int Test_addReasonAttempts
        {
            get { return _addReasonAttempts; }
        }
        protected List<ProveThePointDataCollection.ProveThePointData> Test_data
        {
            get { return _data; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Display objects created lazily by the state methods and reused for every passage.
        /// _hintButton, _reasonDropZone and _readyButtonFlashTimer can still be null when the outro
        /// or cleanup runs, which is why those paths test for null.
        /// </summary>
        private IGraphic _backgroundGraphic;
        private IButtonSprite _readyButton;
        private IButtonSprite _hintButton;
        /// <summary>
        /// Replaced on each qualifying timeout in TimedOut. When it fires,
        /// ReadyButtonFlashTimerEvent stops the Ready button flashing.
        /// </summary>
        private IActivityTimer _readyButtonFlashTimer;
        private IRectangleSprite _reasonDropZone;
        private IText _instructionText;
        /// <summary>
        /// Disposed and rebuilt for each passage in ReadParagraphState. The back plate is created
        /// against _paragraphText.TextObject and is resized whenever AddCorrectReasonToText refits
        /// the text.
        /// </summary>
        private ISelectableText _paragraphText;
        private IRectangleSprite _paragraphBackPlate;
        /// <summary>
        /// Index i of _reasonTexts pairs with index i of _reasonBackPlates; each back plate is
        /// created against its own reason text.
        /// </summary>
        private readonly List<IText> _reasonTexts = new List<IText>(4);
        private readonly List<IRectangleSprite> _reasonBackPlates = new List<IRectangleSprite>(4);
        private readonly ISelectableTextFactory _paragraphTextFactory;
        // Audio - instructions
        private IAudio _instruct1Audio;
        /// <summary>
        /// Each clip is loaded by the first state that needs it and kept for later passages through
        /// the ?? pattern.
        /// </summary>
        private IAudio _instruct1AAudio;
        private IAudio _instruct2Audio;
        private IAudio _instruct4Audio;
        private IAudio _instruct5Audio;
        private IAudio _instruct6Audio;
        private IAudio _instruct7Audio;
        private IAudio _instruct8AAudio;
        private IAudio _instruct8BAudio;
        private IAudio _instruct9Audio;
        private IAudio _instruct10Audio;
        private IAudio _instructOutroAudio;
        // Audio - hints
        private IAudio _hint1Audio;
        private IAudio _hint2Audio;
        private IAudio _hint3Audio;
        // Audio - feedback
        private IAudio _moveOnAudio;
        private IAudio _awesomeAudio;
        private IAudio _goodReasonAudio;
        private IAudio _letsGoAudio;
        // Audio
        private IAudio _getAHintAudio;
        private IAudio _getAnotherHintAudio;
        private IAudio _doneReadingAudio;
        /// <summary>
        /// Plays the awesome clip and then moveOn after a correct highlight; it is built once and
        /// reused on later passages.
        /// </summary>
        private AudioSequence _congratsOnHighlight;
        // Video
        private IVideo _splashVideo;
        // Sound effects
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _submitSfx;
        // Data
        private readonly List<ProveThePointDataCollection.ProveThePointData> _data;
        /// <summary>
        /// Index of the passage in play. ActivityQuestionInfo records store it plus one.
        /// </summary>
        private int _dataIndex;
        // Misc
        private int _highlightAttempts;
        /// <summary>
        /// Judged Ready presses on the current passage. They choose between the incorrect and
        /// too-many states, and they decide whether a correct answer scores.
        /// </summary>
        private int _addReasonAttempts;
        // Outro variables
        private readonly List<ActivityQuestionInfo> _identifyPointResponses = new List<ActivityQuestionInfo>();
        /// <summary>
        /// Every judged Ready press appends one record, including wrong ones. A passage can
        /// therefore add several entries, while NumCorrect counts at most one per skill.
        /// </summary>
        private readonly List<ActivityQuestionInfo> _identifyReasonResponses = new List<ActivityQuestionInfo>();
        private readonly string _outroAudioName, _outroInstructionText;
        private int _identifyPointPercentageScoring, _identifyReasonPercentageScoring;
        #endregion

        #region States

        /// <summary>
        /// Show the splash screen
        /// </summary>
        [StateAttribute(SPLASH_STATE)]
        public void SplashState()
        {
            switch (StateManager.Interaction)
            {
                // Step 0 loads the splash video and the three sound effects that the Ready and
                // Hint handlers later play without loading them.
                case 0:
                    DisableUserInput();
                    // Load the files
                    _splashVideo = _splashVideo ?? InitializeVideo("splash");
                    _correctSfx = _correctSfx ?? InitializeAudio("correct", AudioType.Sfx);
                    _incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrect", AudioType.Sfx);
                    _submitSfx = _submitSfx ?? InitializeAudio("click", AudioType.Sfx);
                    break;
                case 1:
                    _splashVideo.Location = Point.Origin;
                    _splashVideo.Visible = true;
                    break;
                case 2:
                    // The state waits for the video to finish before step 3 starts the first
                    // passage.
                    StateManager.WaitFor(_splashVideo.Play());
                    break;
                case 3:
                    StateManager.GoToState(READ_PARAGRAPH_STATE);
                    break;
                // Every state method ends this way: any interaction index past its handled steps
                // calls RepeatInteraction instead of advancing.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Player reads the paragraph and presses the "Ready" button to progress from this state.
        /// </summary>
        [StateAttribute(READ_PARAGRAPH_STATE)]
        public void ReadParagraphState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Step 0 moves to the next passage and builds its paragraph. The increment
                    // right after this call runs first, so _data[_dataIndex] below is the new
                    // passage; on entry from the splash, -1 becomes 0.
                    DisableUserInput();
                    // Load the files
                    _dataIndex++;
                    _backgroundGraphic = _backgroundGraphic ?? InitializeGraphic("background");
                    _backgroundGraphic.ZIndex = -3;
                    _instructionText = _instructionText ?? InitializeText("");
                    _instructionText.SetText("Read the text on the left. When you are done, click the \"Ready\" button.");
                    _instructionText.Width = 289;
                    _instructionText.WordWrap = true;
                    _instructionText.FontSize = 18;
                    _instructionText.FontFamily = FontFamily.ArialBold;
                    // Pressed is removed before it is added because this step runs once per
                    // passage on the same button. Without that, ReadyButtonOnPressed would fire
                    // one extra time for each passage already played.
                    _readyButton = _readyButton ?? InitializeButtonSprite("ready", depressedName: "ready_highlight");
                    _readyButton.Enable();
                    _readyButton.Pressed -= ReadyButtonOnPressed;
                    _readyButton.Pressed += ReadyButtonOnPressed;
                    _instruct1Audio = _instruct1Audio ?? InitializeAudio("instruct1", AudioType.OptionSpeech);
                    _instruct1AAudio = _instruct1AAudio ?? InitializeAudio("instruct1a", AudioType.OptionSpeech);
                    // The previous passage's paragraph is disposed and a new one is built by the
                    // factory. Each data choice becomes a selectable span, added in the same order
                    // as _data[_dataIndex].Choices, so that list's indexes can be passed to
                    // SelectChoice later.
                    _paragraphText.SafeDispose();
                    _paragraphText = _paragraphTextFactory.Create(_data[_dataIndex].Text);
                    foreach (var choice in _data[_dataIndex].Choices)
                    {
                        _paragraphText.AddChoice(choice, 1, false, false, false, true);
                    }
                    _paragraphText.Width = 400;
                    _paragraphText.TextObject.FontSize = 18;
                    _paragraphText.TextObject.FontFamily = FontFamily.Arial;
                    _paragraphText.TextObject.FitTextToHeight(400);
                    _paragraphText.HighlightColor = TEXT_HIGHLIGHT_COLOR;
                    _paragraphText.Toggle = true;
                    // The paragraph stays disabled while it is being read, so nothing can be
                    // highlighted yet; HighlightState enables it.
                    _paragraphText.Disable();
                    _paragraphText.ZIndex = -1;
                    _paragraphText.Logger = LoggingManager;
                    _paragraphBackPlate.SafeDispose();
                    // The back plate is created against the paragraph's text object at x = -5 and
                    // is 410 wide, so it extends 5 past each side of the 400-wide text. Its height
                    // is copied from the fitted paragraph.
                    _paragraphBackPlate = InitializeRectangleSprite(new Rect(-5, 0, 410, _paragraphText.Height),
                        _paragraphText.TextObject);
                    _paragraphBackPlate.Height = _paragraphText.Height;
                    _paragraphBackPlate.SetColor(TEXT_BACKGROUND_COLOR);
                    _paragraphBackPlate.Visible = true;
                    _paragraphBackPlate.ZIndex = -1;
                    break;
                case 1:
                    // The splash video is not needed once a passage is on screen, so it is
                    // released and the field cleared.
                    _splashVideo.SafeDispose();
                    _splashVideo = null;
                    _backgroundGraphic.Location = Point.Origin;
                    // The instructions and, later, the reason column share x 486 and width 289, to
                    // the right of the paragraph at (30, 25).
                    _instructionText.Location = new Point(486, 25);
                    _readyButton.Resize(50, 50);
                    _readyButton.ButtonDepressed.Resize(50, 50);
                    _paragraphText.Location = new Point(30, 25);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1Audio, false));
                    break;
                case 2:
                    _readyButton.Location = new Point(386, 431);
                    _readyButton.Visible = true;
                    // The Ready button flashes during the second instruction on the first passage
                    // only; step 3 stops the flash.
                    if (_dataIndex == 0) _readyButton.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1AAudio, false));
                    AudioManager.SetLastInstruction(new AudioSequence(_instruct1Audio, _instruct1AAudio));
                    break;
                case 3:
                    _readyButton.StopFlashing();
                    // Input opens with LONG_TIME_OUT. Timeouts here go to the READ_PARAGRAPH_STATE
                    // branch of TimedOut, which flashes the Ready button before handing off to the
                    // base class.
                    EnableUserInput(LONG_TIME_OUT, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The player highlights the text corresponding to the main point.
        /// </summary>
        [StateAttribute(HIGHLIGHT_STATE)]
        public void HighlightState()
        {
            switch (StateManager.Interaction)
            {
                // The Ready button keeps its subscription, and in this state ReadyButtonOnPressed
                // judges the highlighted choice. The attempt counter restarts at zero for each
                // passage.
                case 0:
                    DisableUserInput();
                    _readyButton.StopFlashing();
                    // Any flash timer left from a timeout during reading is disposed here so it
                    // does not carry into highlighting.
                    _readyButtonFlashTimer.SafeDispose();
                    _highlightAttempts = 0;
                    _instruct2Audio = _instruct2Audio ?? InitializeAudio("instruct2", AudioType.OptionSpeech);
                    _instruct4Audio = _instruct4Audio ?? InitializeAudio("instruct4", AudioType.OptionSpeech);
                    _instructionText.SetText(
                        "What is the main point of this text? Click on the main point to highlight it. Then click the \"Ready\" button.");
                    // The hint button is created and subscribed here but is hidden in step 1. Only
                    // the practice retry path shows it.
                    _hintButton = _hintButton ?? InitializeButtonSprite("hint", depressedName: "hint_highlight");
                    _hintButton.Enable();
                    _hintButton.Pressed -= HintButtonOnPressed;
                    _hintButton.Pressed += HintButtonOnPressed;
                    _hint1Audio = _hint1Audio ?? InitializeAudio("hint1", AudioType.OptionSpeech);
                    _hint2Audio = _hint2Audio ?? InitializeAudio("hint2", AudioType.OptionSpeech);
                    break;

                case 1:
                    _hintButton.Resize(50, 50);
                    _hintButton.ButtonDepressed.Resize(50, 50);
                    _hintButton.Location = new Point(329, 431);
                    _hintButton.Visible = false;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2Audio, false));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4Audio, false));
                    break;
                case 3:
                    // Choices become clickable only after both instructions have played.
                    _paragraphText.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when player has highlighted correct text indicating the main point
        /// </summary>
        [StateAttribute(CORRECT_HIGHLIGHT_STATE)]
        public void CorrectHighlightState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _awesomeAudio = _awesomeAudio ?? InitializeAudio("awesome", AudioType.OptionSpeech);
                    _moveOnAudio = _moveOnAudio ?? InitializeAudio("moveOn", AudioType.OptionSpeech);
                    // The awesome-then-moveOn sequence is built once and reused on later passages.
                    _congratsOnHighlight = _congratsOnHighlight ?? InitializeAudioSequence(_awesomeAudio, _moveOnAudio);
                    break;
                case 1:
                    // This counts a correct point for the passage only when it came on the first
                    // try.
                    if (_highlightAttempts == 1) _identifyPointPercentageScoring++;
                    StateManager.WaitFor(AudioManager.Play(_congratsOnHighlight, false));
                    break;
                case 2:
                    // A correct point always leads on to choosing a reason.
                    StateManager.GoToState(ADD_REASON_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when the player has highlighted the wrong text indicating the main point
        /// </summary>
        [StateAttribute(INCORRECT_HIGHLIGHT_STATE)]
        public void IncorrectHighlightState()
        {
            switch (StateManager.Interaction)
            {
                // Reached from the Ready handler after a wrong highlight while fewer than three
                // tries have been made. Both branches below play the same feedback; the practice
                // branch also loads the hint prompts used in step 2.
                case 0:
                    DisableUserInput();
                    _instruct5Audio = _instruct5Audio ?? InitializeAudio("instruct5", AudioType.OptionSpeech);
                    break;
                case 1:
                    // If in practice it is OK to give them a hint, otherwise get them out of here!
                    if (IsPractice())
                    {
                        _getAHintAudio = _getAHintAudio ?? InitializeAudio("getAHint", AudioType.OptionSpeech);
                        _getAnotherHintAudio = _getAnotherHintAudio ?? InitializeAudio("getAnotherHint", AudioType.OptionSpeech);
                        StateManager.WaitFor(AudioManager.Play(_instruct5Audio, false));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct5Audio, false));
                    }
                    
                    break;
                case 2:
                    // If in practice let them retry by taking away their first highlight effort, otherwise, they didn't get it
                    if (IsPractice())
                    {
                        // Clearing the wrong selection lets the player pick again. The prompt is
                        // getAHint after the first miss (_highlightAttempts is 1) and
                        // getAnotherHint after the second.
                        _paragraphText.ClearSelections();
                        _hintButton.Visible = true;
                        _hintButton.StartFlashing();
                        StateManager.WaitFor(AudioManager.Play(_highlightAttempts <= 1 ? _getAHintAudio : _getAnotherHintAudio, false));
                    }
                    else
                    {
                        // Outside practice, one wrong highlight ends the passage without a reason
                        // step. The point is not scored, and the reason objects may never have
                        // been created, which OutroState allows for.
                        StateManager.GoToState(OUTRO_STATE);
                    }
                    break;
                case 3:
                    _hintButton.StopFlashing();
                    // The Ready handler accepts presses in INCORRECT_HIGHLIGHT_STATE as well, so a
                    // retry is judged the same way as the first try.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when the player has picked the wrong text too many times
        /// </summary>
        [StateAttribute(TOO_MANY_INCORRECT_HIGHLIGHT_STATE)]
        public void TooManyIncorrectHighlightState()
        {
            switch (StateManager.Interaction)
            {
                // Reached on the third wrong highlight. Only the practice retry path gets that
                // far, because outside practice the first miss already leads to the outro.
                case 0:
                    DisableUserInput();
                    _instruct6Audio = _instruct6Audio ?? InitializeAudio("instruct6", AudioType.OptionSpeech);
                    _doneReadingAudio = _doneReadingAudio ?? InitializeAudio("doneReading", AudioType.OptionSpeech);
                    break;
                case 1:
                    // The index in the data Choices equals the paragraph's choice index because
                    // ReadParagraphState added the choices in that order. Selecting it shows the
                    // player the answer.
                    _paragraphText.SelectChoice(_data[_dataIndex].Choices.IndexOf(_data[_dataIndex].CorrectChoice));
                    _readyButton.Visible = false;
                    _hintButton.Visible = false;
                    _instructionText.SetText(
                        "This is the main point.  Read it, then look at the rest of the passage and see how this is what the author is trying to prove.");
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6Audio, false));
                    break;
                case 2:
                    // Holds the shown point on screen before the Ready button returns.
                    StateManager.WaitFor(Delay(10000, true));
                    break;
                case 3:
                    _paragraphText.Disable();
                    _readyButton.Visible = true;
                    // Appends to the current instruction rather than replacing it, so both
                    // sentences stay visible.
                    _instructionText.SetText(_instructionText.GetText() + "\nWhen you are done, click the \"Ready\" button.");
                    StateManager.WaitFor(AudioManager.PlayInstruction(_doneReadingAudio, false));
                    break;
                case 4:
                    // Ready in this state skips scoring and goes straight to ADD_REASON_STATE. A
                    // timeout here flashes the Ready button once, then defers to the base class.
                    EnableUserInput(MEDIUM_TIME_OUT, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when the player is about to add the correct reason to the paragraph
        /// </summary>
        [StateAttribute(ADD_REASON_STATE)]
        public void AddReasonState()
        {
            switch (StateManager.Interaction)
            {
                // Step 0 resets the reason attempt counter, switches the controls from
                // highlighting to dragging and lays the four reasons out in the right-hand column.
                case 0:
                    DisableUserInput();
                    _addReasonAttempts = 0;
                    _hintButton.Visible = false;
                    _readyButton.Visible = true;
                    _paragraphText.Disable();
                    _hint3Audio = _hint3Audio ?? InitializeAudio("hint3", AudioType.OptionSpeech);
                    _instruct7Audio = _instruct7Audio ?? InitializeAudio("instruct7", AudioType.OptionSpeech);
                    _instruct8AAudio = _instruct8AAudio ?? InitializeAudio("instruct8a", AudioType.OptionSpeech);
                    _instruct8BAudio = _instruct8BAudio ?? InitializeAudio("instruct8b", AudioType.OptionSpeech);
                    _instructionText.SetText(
                        "Which of the following reasons would best support the main point? Drag the best reason to the highlighted area at the bottom of the passage. When you are happy with your choice, click the \"Ready\" button.");

                    // Initialize the random ordering
                    int[] ordering = new[] { 0, 1, 2, 3 };
                    // Only the display order is shuffled: slot i shows Reasons[ordering[i]].
                    // Answers are later matched by text, so the order never affects judging.
                    ordering.Shuffle(RandomFactory);

                    // Generate the reasons
                    for (int i = 0; i < _reasonTexts.Count(); i++)
                    {
                        // Each slot's text is created once and reused. Press handlers are removed
                        // before being added, so repeating this state keeps a single subscription
                        // per text, and dragging is enabled on every slot.
                        _reasonTexts[i] = _reasonTexts[i] ?? InitializeText("");
                        _reasonTexts[i].SetText(_data[_dataIndex].Reasons[ordering[i]]);
                        _reasonTexts[i].Width = 289;
                        _reasonTexts[i].FontSize = 18;
                        _reasonTexts[i].FontFamily = FontFamily.Arial;
                        // Each reason is first fitted to 101 high, the height of the drop zone,
                        // before the shared sizing below.
                        _reasonTexts[i].FitTextToHeight(101);
                        _reasonTexts[i].WordWrap = true;
                        _reasonTexts[i].PressBegan -= ReasonOnPressBegan;
                        _reasonTexts[i].PressBegan += ReasonOnPressBegan;
                        _reasonTexts[i].PressEnded -= ReasonOnPressEnded;
                        _reasonTexts[i].PressEnded += ReasonOnPressEnded;
                        _reasonTexts[i].Dragging.IsEnabled = true;
                        _reasonTexts[i].Enable();
                        _reasonTexts[i].ZIndex = 2;
                    }

                    // Grab the smallest font size
                    int fontSize = Int32.MaxValue;
                    // The smallest fitted size is applied to all four so they match. For example,
                    // fitted sizes 18, 16, 17 and 18 all become 16.
                    foreach (IText reason in _reasonTexts)
                    {
                        fontSize = Math.Min(fontSize, (int)reason.FontSize);
                    }

                    // Set all the reasons to the small font size
                    foreach (IText reason in _reasonTexts)
                    {
                        reason.FontSize = fontSize;
                    }

                    // Determine the total amount of space available
                    const int totalSpaceAvailable = 600;
                    // Vertical budget for the reasons: 600, minus fixed margins of 25, 10, 30, 5
                    // and 59 (129 in total), minus the instruction height. An instruction 100 high
                    // leaves 371 for the four reasons together.
                    int remainingSpace = totalSpaceAvailable - (25 + (int)_instructionText.Height + 10 + 30 + 5 + 59);
                    // 25 (top of the instructions) + 10 (between instructions and text) + 30 ("ready" button) + 5 (extra room for back plates) + 59 (back line - gui)

                    // Keep reducing the font size until everything fits into its available space. 
                    while (_reasonTexts.Sum(reason => (int)reason.Height) > remainingSpace)
                    {
                        // Each pass lowers all four by one point and re-sums their heights.
                        // Heights summing to 400 against a budget of 371 keep the loop going until
                        // the total reaches 371 or less.
                        fontSize -= 1;

                        foreach (IText reason in _reasonTexts)
                        {
                            reason.FontSize = fontSize;
                        }
                    }

                    // Set the positions on the reason texts
                    double yPosition = _instructionText.Y + _instructionText.Height + 10;
                    // Reasons stack from 10 below the instructions with 10 between them. With
                    // instructions at Y 25 and 100 high, the first starts at 135; if it is 80
                    // high, the next starts at 225. Each spot is stored as that reason's start.
                    foreach (IText reasonText in _reasonTexts)
                    {
                        SetStart(reasonText, new Point(486, yPosition));
                        yPosition += reasonText.Height + 10;
                    }

                    // Initialize the back plates
                    for (int i = 0; i < _reasonTexts.Count(); i++)
                    {
                        // Each back plate sits at x = -5 against its reason and is 299 wide, 5
                        // past each side of the 289-wide text. Its height is reset on every
                        // passage because the fitted text heights change.
                        _reasonBackPlates[i] = _reasonBackPlates[i] ?? InitializeRectangleSprite(new Rect(-5, 0, 299, _reasonTexts[i].Height), _reasonTexts[i]);
                        _reasonBackPlates[i].Height = _reasonTexts[i].Height;
                        _reasonBackPlates[i].SetColor(REASON_COLOR);
                        _reasonBackPlates[i].Visible = true;
                        _reasonBackPlates[i].ZIndex = -1;
                    }
                    // The drop zone is 299 by 101 at (25, 435). A reason placed at its Location
                    // plus REASON_DROP_ZONE_OFFSET sits at x 30, so its back plate at -5 lines up
                    // with the zone's left edge, the same x where the paragraph's back plate
                    // starts.
                    _reasonDropZone = _reasonDropZone ?? InitializeRectangleSprite(new Rect(25, 435, 299, 101));
                    _reasonDropZone.Enable();
                    _reasonDropZone.Visible = true;
                    _reasonDropZone.SetColor(REASON_COLOR);
                    _reasonDropZone.HighlightEffect = new TintEffect {TintColor = REASON_HIGHLIGHT_COLOR};
                    // Opacity 0.4 marks the zone as empty; ReasonOnPressEnded raises it to 1 while
                    // a reason sits in it.
                    _reasonDropZone.Opacity = 0.4;
                    break;
                case 1:
                    // Sending each reason to its stored start clears positions left from the
                    // previous passage, including a reason left in the drop zone.
                    foreach (IText reason in _reasonTexts)
                    {
                        reason.Visible = true;
                        ReturnToStart(reason);
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7Audio, false));
                    break;
                case 2:
                    _reasonDropZone.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8AAudio, false));
                    break;
                case 3:
                    _reasonDropZone.StopFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8BAudio, false));
                    break;
                case 4:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when the player has dragged the right reason into the playable area
        /// </summary>
        [StateAttribute(CORRECT_ADD_REASON_STATE)]
        public void CorrectAddReasonState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _goodReasonAudio = _goodReasonAudio ?? InitializeAudio("goodReason", AudioType.OptionSpeech);
                    _moveOnAudio = _moveOnAudio ?? InitializeAudio("moveOn", AudioType.OptionSpeech);
                    break;
                case 1:
                    // The reason is written into the paragraph with 500 of height to fit into, and
                    // then the reason column, zone and buttons are hidden.
                    AddCorrectReasonToText(500);
                    foreach (IText reason in _reasonTexts)
                    {
                        reason.Visible = false;
                        reason.Disable();
                    }
                    _reasonDropZone.Visible = false;
                    _readyButton.Visible = false;
                    _hintButton.Visible = false;
                    // A reason scores only when it was right on the first drag submitted. It
                    // counts even if the point was missed, because the two counters are separate.
                    if (_addReasonAttempts == 1) _identifyReasonPercentageScoring++;
                    StateManager.WaitFor(AudioManager.Play(_goodReasonAudio, false));
                    break;
                case 2:
                    // moveOn plays only when another passage follows; on the last passage this
                    // step does nothing.
                    if (_dataIndex != _data.Count - 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_moveOnAudio, false));
                    }
                    break;
                case 3:
                    StateManager.GoToState(OUTRO_STATE);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when the player has dragged the wrong reason into the playable area
        /// </summary>
        [StateAttribute(INCORRECT_ADD_REASON_STATE)]
        public void IncorrectAddReasonState()
        {
            switch (StateManager.Interaction)
            {
                // Reached after a wrong reason on the first try (_addReasonAttempts is 1), since a
                // second miss goes to the too-many state.
                case 0:
                    DisableUserInput();
                    _instruct9Audio = _instruct9Audio ?? InitializeAudio("instruct9", AudioType.OptionSpeech);

                    break;
                case 1:
                    if (IsPractice())
                    {
                        _getAHintAudio = _getAHintAudio ?? InitializeAudio("getAHint", AudioType.OptionSpeech);
                        StateManager.WaitFor(AudioManager.Play(_instruct9Audio, false));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct9Audio, false));
                    }
                    break;
                case 2:
                    // If in practice let them retry by moving the reason they got wrong back
                    if (IsPractice())
                    {
                        // The wrong reason slides back to its start, is disabled so it cannot be
                        // dragged again, and has its first child greyed, leaving the other three
                        // for the retry. The zone then returns to its empty opacity.
                        IText selectedReason = GetSelectedReason();
                        if (selectedReason != null)
                        {
                            StateManager.WaitFor(SlideToStart(selectedReason));
                            selectedReason.Disable();
                            selectedReason.Children[0].SetColor(REASON_WRONG_COLOR);
                        }
                        _reasonDropZone.Opacity = 0.4;
                    }
                    else
                    {
                        // Outside practice, one wrong reason ends the passage and this skill is
                        // not scored for it.
                        StateManager.GoToState(OUTRO_STATE);
                    }
                    break;
                case 3:
                    // The hint button is shown and flashes while the prompt plays;
                    // HintButtonOnPressed plays hint3 in this state.
                    _hintButton.Visible = true;
                    _hintButton.StartFlashing();
                    StateManager.WaitFor(AudioManager.Play(_getAHintAudio, false));
                    break;
                case 4:
                    _hintButton.StopFlashing();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State executed when the player has dragged the wrong reason into the playable area too many times
        /// </summary>
        [StateAttribute(TOO_MANY_INCORRECT_ADD_REASON_STATE)]
        public void TooManyIncorrectAddReasonState()
        {
            switch (StateManager.Interaction)
            {
                // Shows the answer after a second wrong reason. The wrong reason goes home greyed,
                // the correct one slides into the zone, and it is then written into the paragraph.
                case 0:
                    DisableUserInput();
                    _instruct10Audio = _instruct10Audio ?? InitializeAudio("instruct10", AudioType.OptionSpeech);
                    _doneReadingAudio = _doneReadingAudio ?? InitializeAudio("doneReading", AudioType.OptionSpeech);
                    break;
                case 1:
                    // Return the incorrect reason they dragged over
                    IText selectedReason = GetSelectedReason();
                    // GetSelectedReason finds the reason still sitting in the zone; when none is
                    // there, the step just passes.
                    if (selectedReason != null)
                    {
                        StateManager.WaitFor(SlideToStart(selectedReason));
                        selectedReason.Disable();
                        selectedReason.Children[0].SetColor(REASON_WRONG_COLOR);
                    }
                    break;
                case 2:
                    // Drag the reason they should have dragged they way
                    foreach (var reason in _reasonTexts.Where(i => i.GetText() == _data[_dataIndex].CorrectReason))
                    {
                        // The correct reason is matched by text against CorrectReason. The break
                        // limits the slide to the first matching slot, and the target is the exact
                        // spot GetSelectedReason looks for.
                        StateManager.WaitFor(reason.SlideTo(_reasonDropZone.Location + REASON_DROP_ZONE_OFFSET, 1000, 0));
                        break;
                    }
                    break;
                case 3:
                    _readyButton.Visible = false;
                    _hintButton.Visible = false;
                    _instructionText.SetText("This is the best reason to add to the passage. Read it again. Do you see it supports the main point best?");
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10Audio, false));
                    break;
                // Refits the extended paragraph to 400 here, where the correct-answer path allows
                // 500.
                case 4:
                    // Add the correct reason to the text
                    AddCorrectReasonToText(400);
                    foreach (IText reason in _reasonTexts)
                    {
                        reason.Visible = false;
                        reason.Disable();
                    }
                    _reasonDropZone.Visible = false;
                    _readyButton.Visible = false;
                    _hintButton.Visible = false;
                    StateManager.WaitFor(Delay(10000, true));
                    break;
                case 5:
                    _paragraphText.Disable();
                    _readyButton.Visible = true;
                    _instructionText.SetText(_instructionText.GetText() + "\nWhen you are done, click the \"Ready\" button.");
                    StateManager.WaitFor(AudioManager.PlayInstruction(_doneReadingAudio, false));
                    break;
                case 6:
                    // Ready in this state goes to OUTRO_STATE without scoring.
                    EnableUserInput(MEDIUM_TIME_OUT, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }      

        /// <summary>
        /// 
        /// Ending, submission to the LX
        /// 
        /// </summary>
        [StateAttribute(OUTRO_STATE)]
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                // Hides the reason column and buttons on every path into the outro. The null
                // checks cover passages that ended before the reason step created its objects,
                // such as a wrong highlight outside practice on the first passage.
                case 0:
                    DisableUserInput();
                    foreach (var reasonText in _reasonTexts.Where(i => i != null))
                    {
                        reasonText.Visible = false;
                    }
                    _readyButton.Visible = false;
                    if (_hintButton != null) _hintButton.Visible = false;
                    if (_reasonDropZone != null) _reasonDropZone.Visible = false;
                    _paragraphText.Disable();
                    _instructOutroAudio = _instructOutroAudio ?? InitializeAudio(_outroAudioName, AudioType.OptionSpeech);
                    _letsGoAudio = _letsGoAudio ?? InitializeAudio("letsGo", AudioType.OptionSpeech);
                    break;
                case 1:
                    // The closing message and audio come only after the last passage. Otherwise
                    // step 2 returns to READ_PARAGRAPH_STATE, which loads the next passage.
                    if (_dataIndex == _data.Count - 1)
                    {
                        _instructionText.SetText(_outroInstructionText);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructOutroAudio, false));
                    }
                    break;
                case 2:
                    if (_dataIndex == _data.Count - 1)
                    {
                        // Skill names come from the last passage's data. NumPossible is fixed at 2
                        // for each skill whatever _data.Count is, and NumCorrect is the number of
                        // passages answered right on the first try.
                        var percentageData = new Dictionary<string, ActivityPercentageData>
                       {
                           {
                               _data[_dataIndex].FirstSkillName,
                               new ActivityPercentageData
                               {
                                   NumCorrect = (short) _identifyPointPercentageScoring,
                                   NumPossible = (short) 2,
                                   Responses = _identifyPointResponses
                               }
                               },
                           {
                               _data[_dataIndex].SecondSkillName,
                               new ActivityPercentageData
                               {
                                   NumCorrect = (short) _identifyReasonPercentageScoring,
                                   NumPossible = (short) 2,
                                   Responses = _identifyReasonResponses
                               }
                           }
                       };
                        // After reporting, EnableButton and LegacyShow are called for the
                        // navigation bar and the letsGo prompt plays. AudioManager_AudioStarted
                        // flashes the activity-progression control while that clip plays.
                        SetPercentageScoresData(percentageData);
                        NavBar.EnableButton(NavBarButton.ActivityProgression, false);
                        NavBar.LegacyShow(false);
                        AudioManager.PlayInstruction(_letsGoAudio);
                        EnableUserInput(15000, false);
                    }
                    else
                    {
                        StateManager.GoToState(READ_PARAGRAPH_STATE);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Routes every Ready press by state. In the reading and answer-shown states a press just
        /// advances. In the answering states it judges the highlight or the dropped reason, then
        /// picks the next state from the result and the attempt count.
        /// </summary>
        private void ReadyButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            switch (StateManager.State)
            {
                case READ_PARAGRAPH_STATE:
                    AudioManager.PlaySfx(_submitSfx, 0.5f);
                    StateManager.GoToState(HIGHLIGHT_STATE);
                    break;

                // A press with nothing highlighted is ignored and does not use up a try.
                case HIGHLIGHT_STATE:
                case INCORRECT_HIGHLIGHT_STATE:
                    // Act on the result only when they have selected something
                    if (_paragraphText.NumSelectedChoices > 0)
                    {
                        // The counter rises before the checks, so the first press is attempt 1. A
                        // wrong answer at attempts 1 and 2 gives INCORRECT_HIGHLIGHT_STATE, and a
                        // wrong answer at attempt 3 gives TOO_MANY_INCORRECT_HIGHLIGHT_STATE.
                        _highlightAttempts++;

                        // Records the 1-based position of the first selected choice among the
                        // paragraph's choices, together with the attempt number and the 1-based
                        // passage number.
                        var pointResponse =
                            _paragraphText.GetChoices().ToList().IndexOf(_paragraphText.GetSelectedChoices().FirstOrDefault());
                        _identifyPointResponses.Add(new ActivityQuestionInfo((short)_highlightAttempts, (short)(_dataIndex + 1), (short)(pointResponse + 1)));
                        
                        // Did they get it correct??
                        if (_paragraphText.GetSelectedChoices().Contains(_data[_dataIndex].CorrectChoice))
                        {
                            // An answer is correct if any selected choice equals CorrectChoice.
                            // This is checked before the attempt limit, so a right answer on the
                            // third try still goes to the correct state, although it does not
                            // score.
                            AudioManager.PlaySfx(_correctSfx);
                            StateManager.GoToState(CORRECT_HIGHLIGHT_STATE);
                        }
                        else if (_highlightAttempts < 3)
                        {
                            AudioManager.PlaySfx(_incorrectSfx);
                            StateManager.GoToState(INCORRECT_HIGHLIGHT_STATE);
                        }
                        else
                        {
                            AudioManager.PlaySfx(_incorrectSfx);
                            StateManager.GoToState(TOO_MANY_INCORRECT_HIGHLIGHT_STATE);
                        }
                    }
                    break;

                // After the point has been shown, Ready moves on to the reasons.
                case TOO_MANY_INCORRECT_HIGHLIGHT_STATE:
                    AudioManager.PlaySfx(_submitSfx, 0.5f);
                    StateManager.GoToState(ADD_REASON_STATE);
                    break;

                case ADD_REASON_STATE:
                case INCORRECT_ADD_REASON_STATE:
                    // Act on the result only when they they have dragged a reason into the drop area of the screen
                    if (IsAnyReasonSelected())
                    {
                        // Reasons allow one fewer try than highlights: a wrong answer at attempt 1
                        // goes to INCORRECT_ADD_REASON_STATE, and a wrong answer at attempt 2 goes
                        // to TOO_MANY_INCORRECT_ADD_REASON_STATE.
                        _addReasonAttempts++;

                        // Keep track of what they entered
                        int reasonResponse = _data[_dataIndex].Reasons.IndexOf(GetSelectedReason().GetText());
                        // The response is the dropped text's index in the unshuffled Reasons list,
                        // stored plus one, so the record does not depend on display order.
                        _identifyReasonResponses.Add(new ActivityQuestionInfo((short) _addReasonAttempts, (short) (_dataIndex + 1), (short) (reasonResponse + 1)));

                        // Did they get it correct??
                        if (IsSelectedReasonCorrect())
                        {
                            AudioManager.PlaySfx(_correctSfx);
                            StateManager.GoToState(CORRECT_ADD_REASON_STATE);
                        }
                        else if (_addReasonAttempts < 2)
                        {
                            AudioManager.PlaySfx(_incorrectSfx);
                            StateManager.GoToState(INCORRECT_ADD_REASON_STATE);
                        }
                        else
                        {
                            AudioManager.PlaySfx(_incorrectSfx);
                            StateManager.GoToState(TOO_MANY_INCORRECT_ADD_REASON_STATE);
                        }
                    }
                    break;

                case TOO_MANY_INCORRECT_ADD_REASON_STATE:
                    AudioManager.PlaySfx(_submitSfx, 0.5f);
                    StateManager.GoToState(OUTRO_STATE);
                    break;

                default:
                    // Presses in any other state, such as the splash or the outro, only log an
                    // error.
                    LoggingManager.Error("Ready button pressed from within an invalid state");
                    break;
            }
        }

        /// <summary>
        /// Plays the hint for the current phase after the click sound. During highlighting, hint1
        /// plays while _highlightAttempts is 0 or 1 and hint2 after the second miss; during
        /// reasons, hint3 plays. The clip is not awaited, so the state continues.
        /// </summary>
        private void HintButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // SFX
            AudioManager.PlaySfx(_submitSfx, 0.5f);

            switch (StateManager.State)
            {
                case HIGHLIGHT_STATE:
                case INCORRECT_HIGHLIGHT_STATE:
                    AudioManager.Play(_highlightAttempts <= 1 ? _hint1Audio : _hint2Audio, false);
                    break;

                case ADD_REASON_STATE:
                case INCORRECT_ADD_REASON_STATE:
                    AudioManager.Play(_hint3Audio, false);
                    break;

                default:
                    LoggingManager.Error("Hint button pressed from within an invalid state");
                    break;
            }
        }

        /// <summary>
        /// Raises the pressed reason to ZIndex 4, above the other reasons at 2 and the back plates
        /// at -1, so it draws on top while dragged. The click sound is loaded here on demand if
        /// needed.
        /// </summary>
        private void ReasonOnPressBegan(object sender, PressEventArgs e)
        {
            // SFX
            _submitSfx = _submitSfx ?? InitializeAudio("click", AudioType.Sfx);
            AudioManager.PlaySfx(_submitSfx, 0.5f);

            // When a reason press begins set it to be the top most item so it doesn't temporarily
            // go behind back plates...
            var text = sender as IText;

            if (text != null)
            {
                text.ZIndex = 4;
            }
            else
            {
                LoggingManager.Error("Reason press ended event sent from non-IText element");
            }
        }

        /// <summary>
        /// Decides where a released reason ends up. A reason dropped over the zone takes the zone's
        /// fixed slot; anywhere else, it goes back to its start. Placement is by exact Location,
        /// which is how GetSelectedReason recognizes the occupant.
        /// </summary>
        private void ReasonOnPressEnded(object sender, PressEventArgs e)
        {
            // SFX
            _submitSfx = _submitSfx ?? InitializeAudio("click", AudioType.Sfx);
            AudioManager.PlaySfx(_submitSfx, 0.5f);

            // The dragged reason just ended a press event, it is going to either be placed into the drop box or not...
            var text = sender as IText;

            if (text != null)
            {
                // Back to zindex 2 from possible jump to 4 (highest on press began)
                text.ZIndex = 2;
                // Did it land in the right spot
                if (e.SpritesUnderPoint.AllSprites.Contains(_reasonDropZone))
                {
                    // Send the old reason back to start
                    IText selectedReason = GetSelectedReason();
                    // The current occupant is looked up before the dropped text is moved, so the
                    // zone never holds two reasons. If the dropped text was itself the occupant,
                    // it is sent home and then placed straight back.
                    if (selectedReason != null) ReturnToStart(selectedReason);
                    // Move this one to its right home
                    text.Location = _reasonDropZone.Location + REASON_DROP_ZONE_OFFSET;
                }
                else
                {
                    // A reason dragged out of the zone and released elsewhere also snaps back,
                    // leaving the zone empty.
                    ReturnToStart(text);
                }

                // Set the drop zones opacity based upon the contents..
                _reasonDropZone.Opacity = IsAnyReasonSelected() ? 1 : 0.4;
            }
            else
            {
                LoggingManager.Error("Reason press ended event sent from non-IText element");
            }
        }

        /// <summary>
        /// Ends the Ready button flash that TimedOut started when it created this timer.
        /// </summary>
        private void ReadyButtonFlashTimerEvent(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            _readyButton.StopFlashing();
        }

        #endregion

        #region Functions
        /// <summary>
        /// Returns true when the player has selected the correct reason to complete the text.
        /// </summary>
        /// <returns></returns>
        private bool IsSelectedReasonCorrect()
        {
            // need to determine that the correct reason has been placed into the drop zone
            return IsAnyReasonSelected() && GetSelectedReason().GetText() == _data[_dataIndex].CorrectReason;
        }

        /// <summary>
        /// A reason counts as selected purely by its position. IsSelectedReasonCorrect above then
        /// compares the occupant's text with CorrectReason.
        /// </summary>
        private bool IsAnyReasonSelected()
        {
            return GetSelectedReason() != null;
        }

        /// <summary>
        /// Returns the first reason whose Location equals the zone's Location plus (5, 0), or null
        /// when none does. A reason being dragged or sitting anywhere else does not match.
        /// </summary>
        private IText GetSelectedReason()
        {
            return _reasonTexts.FirstOrDefault(i => i.Location == _reasonDropZone.Location + REASON_DROP_ZONE_OFFSET);
        }

        /// <summary>
        /// Stores a reason's home position. AddReasonState calls it for every slot each time it
        /// lays them out, before any ReturnToStart.
        /// </summary>
        public void SetStart(IText i, Point p)
        {
            i.Vars[START_LOCATION_STRING] = p;
        }

        /// <summary>
        /// Unboxes the stored Point, so it depends on SetStart having run for that text.
        /// </summary>
        public Point GetStart(IText i)
        {
            return (Point)i.Vars[START_LOCATION_STRING];
        }

        public void ReturnToStart(IText i)
        {
            i.Location = GetStart(i);
        }

        /// <summary>
        /// Animated form of ReturnToStart over 1000. The returned WaitEvent lets a state wait for
        /// the slide to finish.
        /// </summary>
        public WaitEvent SlideToStart(IText i)
        {
            return i.SlideTo(GetStart(i), 1000);
        }

        /// <summary>
        /// DataSet ids 1 to 6 are the practice sets that get hints and retries.
        /// </summary>
        private bool IsPractice()
        {
            return PRACTICE_DATA_SETS.Contains(DataSet);
        }

        /// <summary>
        /// Writes the correct reason into the paragraph after a blank line and selects both the
        /// point and the reason. With the default of -1, the text refits to the paragraph's current
        /// height; callers pass 500 or 400.
        /// </summary>
        private void AddCorrectReasonToText(int availableSpace = -1)
        {
            // Clear all the selections, get rid of the ability to toggle, then add specific choices to get
            // everything back in order
            if (availableSpace == -1) availableSpace = (int)_paragraphText.Height;

            // Selections are cleared and Toggle is turned off before the text changes. MaxChoices
            // of 2 leaves room for the point and the reason to be selected together.
            _paragraphText.ClearSelections();
            _paragraphText.Toggle = false;
            _paragraphText.MaxChoices = 2;
            _paragraphText.TextObject.SetText(_data[_dataIndex].Text + "\n\n" + _data[_dataIndex].CorrectReason);
            // The point's index still matches the data Choices because the original choices were
            // added in that order. The reason is then added as the last choice, so its index is
            // Count() - 1.
            _paragraphText.SelectChoice(_data[_dataIndex].Choices.IndexOf(_data[_dataIndex].CorrectChoice));
            _paragraphText.AddChoice(_data[_dataIndex].CorrectReason, 1, false, false, false, true);
            _paragraphText.SelectChoice(_paragraphText.GetChoices().Count() - 1);

            // The back plate then takes the refitted text height so it covers the longer
            // paragraph.
            _paragraphText.TextObject.FitTextToHeight(availableSpace);

            // Reset the highlight to get the right background size
            _paragraphBackPlate.Height = _paragraphText.TextObject.Height;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Removes every handler this class attached and disposes the flash timer before the base
        /// class handles the button. The null checks cover objects that shorter paths never
        /// created.
        /// </summary>
        public override void OnLetsGoButton()
        {
            // Cleanup
            foreach (var reasonText in _reasonTexts.Where(i => i != null))
            {
                reasonText.PressBegan -= ReasonOnPressBegan;
                reasonText.PressEnded -= ReasonOnPressEnded;
            }

            if (_readyButton != null) _readyButton.Pressed -= ReadyButtonOnPressed;
            if (_hintButton != null) _hintButton.Pressed -= HintButtonOnPressed;

            if (_readyButtonFlashTimer != null)
            {
                _readyButtonFlashTimer.ActivityTimerEventHandler -= ReadyButtonFlashTimerEvent;
                _readyButtonFlashTimer.SafeDispose();
            }
            // Call base
            base.OnLetsGoButton();
        }

        /// <summary>
        /// The activity-progression control starts flashing when a clip named letsGo starts and
        /// stops when that clip stops. Other audio just passes through to the base class.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.Audio.AudioName == "letsGo")
            {
                NavBar.StartFlashing(NavBarButton.ActivityProgression);
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio.AudioName == "letsGo")
            {
                NavBar.StopFlashing(NavBarButton.ActivityProgression);
            }

            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Adds gentler steps before the base timeout handling in three states. While reading,
        /// timeouts 1 and 2 flash the Ready button under a 2000 timer, and the second also calls
        /// base.TimedOut(2); from the third on, base.TimedOut(3) is called. In the two too-many
        /// states only the first timeout flashes, and later ones call base.TimedOut(3). All other
        /// states pass the count straight through.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            // Gentle prompting for highlight
            if (StateManager.State == READ_PARAGRAPH_STATE)
            {
                if (timedOutTimes <= 2)
                {
                    _readyButton.StartFlashing();
                    // The earlier timer is disposed before a new one is created, so each timer's
                    // event stops the flash it started.
                    _readyButtonFlashTimer.SafeDispose();
                    _readyButtonFlashTimer = InitializeActivityTimer(2000, ReadyButtonFlashTimerEvent, false);
                    _readyButtonFlashTimer.Start();

                    if (timedOutTimes == 2)
                    {
                        base.TimedOut(2);
                    }
                }
                else
                {
                    base.TimedOut(3);
                }
            }
            else if (StateManager.State == TOO_MANY_INCORRECT_HIGHLIGHT_STATE ||
                     StateManager.State == TOO_MANY_INCORRECT_ADD_REASON_STATE)
            {
                if (timedOutTimes == 1)
                {
                    _readyButton.StartFlashing();
                    _readyButtonFlashTimer.SafeDispose();
                    _readyButtonFlashTimer = InitializeActivityTimer(2000, ReadyButtonFlashTimerEvent, false);
                    _readyButtonFlashTimer.Start();
                }
                else
                {
                    base.TimedOut(3);
                }
            }
            else
            {
                base.TimedOut(timedOutTimes);
            }
        }
        #endregion
    }
}
