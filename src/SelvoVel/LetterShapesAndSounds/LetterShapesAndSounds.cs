/*
 * Runs a letter lesson as a state machine. Each [State] method is stepped through by
 * StateManager.Interaction, one case per step, and hands over to the next state with GoToState.
 * The child is shown the letter (capital first for lower-case data sets), watches an intro video,
 * traces the letter stroke by stroke against points from the data provider, sees a word that
 * begins with it, then picks the buttons bearing the target letter among six. Init must run first,
 * because the practice letters, the target letter and its capital flag feed every asset name and
 * audio sequence. Graphics and audio created in INITIALIZE and TRACE_LETTER are kept in fields
 * that later states share, while press handlers, timers and NavBar buttons drive transitions
 * alongside the interaction steps.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix.Effects;
using SelvoVel.Extensions;

namespace SelvoVel.LetterShapesAndSounds
{
    [ProductFeature(Product.LANGUAGE_AND_LITERACY)]
    [ActivityVisibility(ReleaseLevel.PRODUCTION_READY)]
    public class LetterShapesAndSounds : Activity
    {
        #region Constants

        /// <summary>
        /// State ids for the [State] attributes and GoToState calls; CORRECT and INCORRECT are
        /// entered only from the Practice button press handler, and after them the next button
        /// press picks the state again.
        /// </summary>
        protected const int INITIALIZE = 1;
        protected const int INTRODUCE_LETTER = 2;
        protected const int TRACE_LETTER = 3;
        protected const int SELECT_FIRST_LETTER_OF_WORD = 4;
        protected const int PRACTICE = 5;
        protected const int CORRECT = 31;
        protected const int INCORRECT = 32;

        /// <summary>
        /// Z order of the tracing layers: drawing area 20, arrow 25, end dot 40, start dot 50, so
        /// the start dot lies above the end dot where a stroke ends where it began.
        /// TRACING_LETTER_Z is also used as interaction number 20 in Initialize and as the pressed
        /// button's z.
        /// </summary>
        protected const int TRACING_BACKGROUND_Z = 15;
        protected const int TRACING_LETTER_Z = 20;
        protected const int TRACING_ARROW_Z = 25;
        protected const int TRACING_START_DOT_Z = 50;
        protected const int TRACING_END_DOT_Z = 40;

        /// <summary>
        /// Given to _gBackground5 in Practice; the letter shown at the end of Practice is set one
        /// above it.
        /// </summary>
        protected const int LETTER_BUTTON_Z = 80;

        /// <summary>
        /// Shared threshold: the third failed trace replays the stroke's arrow, and exactly the
        /// third timeout pauses the tracing timers.
        /// </summary>
        private const int NumberOfIncorrectsBeforeReplay = 3;

        /// <summary>
        /// Largest allowed distance from a press to the next trace point, in the letter-relative
        /// units of _tracePoints.
        /// </summary>
        protected const int DistanceStartEndTolerance = 35;
        private static readonly Color DrawingAndTrailColor = new Color(250, 225, 55, 255);
        #endregion Constants
        #region ActivityTimer Parameters

        /// <summary>
        /// Milliseconds: the pause after the lower-case letter is named, and the delay of the
        /// letter-sound timer during tracing.
        /// </summary>
        protected virtual int LETTER_SOUND_TIMER_DELAY { get { return 3000; } }
        /// <summary>
        /// Seconds; multiplied by 1000 for the drawing start timer, so 120 gives 120000 ms.
        /// </summary>
        protected virtual int LETTER_DRAWING_TOLERANCE { get { return 120; } }

        #endregion ActivityTimer Parameters

        #region Data Configuration parameters
        /// <summary>
        /// Correct presses needed before the letter name and reward play; with 2, the first of the
        /// two correct buttons earns only the effect sound.
        /// </summary>
        protected virtual int CORRECT_FEEDBACK_MINIMUM { get { return 2; } }

        /// <summary>
        /// Correct presses that end Practice; Practice makes exactly two correct buttons, so
        /// reaching 2 means both were found.
        /// </summary>
        protected virtual int CORRECT_FEEDBACK_MAXIMUM { get { return 2; } }

        #endregion Data Configuration parameters

        #region Variables

        protected IGraphic _gBackground;
        /// <summary>
        /// The letter graphic currently on screen; for lower-case data sets it points to the
        /// capital graphic until Initialize interaction 12 swaps in the regular one.
        /// </summary>
        protected IGraphic _gLetter;
        /// <summary>
        /// Letter graphic named from the data set's case; it is the one traced and shown again at
        /// the end of Practice.
        /// </summary>
        protected IGraphic _gRegularLetter;
        /// <summary>
        /// Created only for lower-case data sets when _isLasLetras2 is false.
        /// </summary>
        private IGraphic _gCapitalLetter;
        /// <summary>
        /// Word-step graphics; the large letter and word are parented to _gBackground and their
        /// references are dropped when Practice disposes it.
        /// </summary>
        protected IGraphic _gLargeLetter4;
        protected IGraphic _gWord4;
        protected IGraphic _gFirstLetter4;

        /// <summary>
        /// Practice background; the six buttons are created as its children.
        /// </summary>
        protected IGraphic _gBackground5;
        /// <summary>
        /// Parallel lists indexed by button position 0 to 5: the button and the letter graphic on
        /// it.
        /// </summary>
        private List<IGraphic> _gButtons;
        private List<IGraphic> _gPracticeLetters;
        /// <summary>
        /// One pressed-look graphic, moved onto whichever button was pressed and detached again
        /// afterwards.
        /// </summary>
        private IGraphic _gButtonDown;
        /// <summary>
        /// Set by the button press handler before CORRECT or INCORRECT is entered; both states read
        /// it.
        /// </summary>
        protected IGraphic _gClickedButton;

        private IPointer _arrow;
        private IDrawableRectangle _drawingArea;

        private IGraphic _endDot;
        private IGraphic _startDot;
        /// <summary>
        /// Failed traces since the last replay; it is reset only when it reaches
        /// NumberOfIncorrectsBeforeReplay, so it carries across strokes.
        /// </summary>
        private int _errors;
        /// <summary>
        /// Completed traces of the whole letter; the second one ends TRACE_LETTER.
        /// </summary>
        protected int _timesTraced;

        // The points of the current stroke, relative to the letter: its start, the letter's
        // additional cross points and its end; _tracePointsReached counts those passed in order.
        private List<Point> _tracePoints;
        private int _tracePointsReached;

        /// <summary>
        /// Disposed and nulled once the intro has played.
        /// </summary>
        private IVideo _vIntro;

        /// <summary>
        /// Sequences built in InitializeMedia, except _aLSAS_11 (word step), _aLSAS_15 (rebuilt on
        /// each wrong press) and _playAgainOrMoveOn (tracing).
        /// </summary>
        protected AudioSequence _aLetterCapital;
        protected AudioSequence _aCorrectLetterSequence;
        protected AudioSequence _aSayLetter;
        protected AudioSequence _aSayLetterCapital;
        protected AudioSequence _aLSAS_2;
        protected AudioSequence _aLSAS_3;
        protected AudioSequence _aLSAS_4;
        protected AudioSequence _aLSAS_5;
        protected AudioSequence _aLSAS_6;
        protected AudioSequence _aLetterSoundAndWord;
        protected AudioSequence _aLetterSound;
        protected AudioSequence _aLetterAndSound;
        protected AudioSequence _aLSAS_10;
        private AudioSequence _aLSAS_11;
        protected AudioSequence _aLSAS_12;
        protected AudioSequence _aLSAS_14;
        protected AudioSequence _aLSAS_15;
        protected AudioSequence _aLSAS_16;
        protected AudioSequence _aReward;
        protected AudioSequence _aLSAS_18;
        private AudioSequence _playAgainOrMoveOn;
        protected AudioSequence _aLSAS_17;
        private IAudio _aLSAS_19;
        private IAudio _aLSAS_20;

        /// <summary>
        /// Effect sounds for practice presses; the incorrect one is also played on failed traces.
        /// </summary>
        protected IAudio _aCorrect;
        protected IAudio _aIncorrect;

        /// <summary>
        /// "cap" or "low", inserted into the word-step asset names, e.g. large_letter_low_b for
        /// target b.
        /// </summary>
        private string capOrLow;

        /// <summary>
        /// True when the target letter's first character is upper case; it puts a "capital" clip
        /// before letter clips and picks capital button graphics.
        /// </summary>
        protected bool _isCapitalDataSet;

        /// <summary>
        /// Per-letter offset from the data provider, added after the letter is centred.
        /// </summary>
        private Point _letterPointOffset;

        #endregion Variables

        #region Getters and Setters

        protected IGraphic GLetter { get { return _gLetter; } }
        protected IGraphic GBackground5 { get { return _gBackground5; } }
        protected IGraphic GFirstLetter4 { get { return _gFirstLetter4; } }
        protected IGraphic GRegularLetter { get { return _gRegularLetter; } }
        protected IGraphic GCapitalLetter { get { return _gCapitalLetter; } }
        protected List<IGraphic> GButtons { get { return _gButtons; } }
        protected List<IGraphic> GPracticeLetters { get { return _gPracticeLetters; } }
        protected IGraphic GButtonDown { get { return _gButtonDown; } }
        protected IGraphic GClickedButton { get { return _gClickedButton; } }

        /// <summary>
        /// Letters for the data set; index 0 is the target and Practice uses indexes 0 to 2, so at
        /// least three are needed.
        /// </summary>
        protected List<String> _practiceLetters;

        protected List<String> PracticeLetters { get { return _practiceLetters; } }

        protected String _targetLetter;                                        //Letter from the data set

        /// <summary>
        /// Six positions inside _gBackground5, one per practice button in index order.
        /// </summary>
        private List<Point> _buttonLocations;

        protected List<Point> ButtonLocations { get { return _buttonLocations; } }

        private IActivityTimer _letterSoundTimer;    //Timer for plaing the letter sound after a certain length of time
        /// <summary>
        /// Highlight used for the flashing letter, the word, the first letter and the pressed
        /// button; its colour is chosen per data set in Init.
        /// </summary>
        private FillEffect _letterFillEffect;

        /// <summary>
        /// Reset to 0 when Practice starts and incremented on each entry into CORRECT.
        /// </summary>
        protected int _correctClicks;

        protected int CorrectClicks { get { return _correctClicks; } }

        protected IPointer Arrow { get { return _arrow; } }

        protected IGraphic StartDot { get { return _startDot; } }
        protected IGraphic EndDot { get { return _endDot; } }

        protected IDrawableRectangle DrawingArea { get { return _drawingArea; } }

        /// <summary>
        /// Created in TRACE_LETTER interaction 1; restarted each time a press begins on a stroke's
        /// start.
        /// </summary>
        private IActivityTimer _drawingStartTimer;
        private IActivityTimer _drawingTimeoutTimer;

        #endregion Getters and Setters

        #region Xml data
        /// <summary>
        /// Source of practice letters, offsets, tracing paths and cross points; created by
        /// GetDataProvider at the start of Init.
        /// </summary>
        protected LetterShapesAndSoundsDataProvider _dataProvider;
        #endregion Xml data

        private DrawingWaitEvent _drawingWaitEvent;

        /// <summary>
        /// When true, the capital-first introduction and the capital graphic are skipped even for
        /// lower-case data sets.
        /// </summary>
        protected bool _isLasLetras2 = false;

        public LetterShapesAndSounds(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }
        /// <summary>
        /// Runs before any state, and every later step reads the fields set here.
        /// </summary>
        protected override void Init()
        {
            GetDataProvider();
            _practiceLetters = _dataProvider.GetPracticeLettersForDataset(DataSet);
            _targetLetter = _practiceLetters[0];
            // Case is taken from the first character of the first practice letter: "B" gives a
            // capital data set, "b" a lower-case one.
            _isCapitalDataSet = Char.IsUpper(_targetLetter[0]);
            capOrLow = _isCapitalDataSet ? "cap" : "low";
            _letterPointOffset = _dataProvider.GetLetterOffset(_targetLetter);
            _buttonLocations = new List<Point> 
            {
                new Point(300, -2),
                new Point(477, 98),
                new Point(477, 301),
                new Point(300, 401),
                new Point(123, 302),
                new Point(124, 97)
            };
            // Data sets 2, 26, 28 and 52 use the fill (240, 220, 78); all others use (240, 156,
            // 0).
            if (DataSet == 2 || DataSet == 26 || DataSet == 28 || DataSet == 52) _letterFillEffect = new FillEffect { FillColor = new Color(240, 220, 78) };
            else _letterFillEffect = new FillEffect { FillColor = new Color(240, 156, 0) };
        }

        #region Interaction Methods

        [State(INITIALIZE)]
        public void Initialize()
        {
            // Capital data sets run steps 2 to 5. Lower-case data sets (without _isLasLetras2)
            // jump from 1 to 10 and run 10 to 16, first naming the capital and then swapping in
            // the lower-case letter. Both paths end at 20.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Creates the graphics and audio used by later states; the English media waits
                    // on several downloads before step 1.
                    InitializeMedia();
                    break;
                case 1:
                    ConfigureMedia();
                    if (!_isCapitalDataSet && !_isLasLetras2) StateManager.GoToInteraction(10);   //Jump to SayTheLetter if the letter is not capital
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_aLetterCapital));
                    break;
                case 3:
                    //LSAS_1 And capital And letter And LSAS_1b
                    StateManager.WaitFor(AudioManager.Play(_aSayLetterCapital));
                    break;
                case 4:
                    // Fixed 3000 ms pause after the capital is named; the lower-case path uses
                    // LETTER_SOUND_TIMER_DELAY instead.
                    StateManager.WaitFor(Delay(3000));
                    break;
                case 5:
                    // TRACING_LETTER_Z is 20, so this jumps to the letter-press step.
                    StateManager.GoToInteraction(TRACING_LETTER_Z);
                    break;
                case 10:
                    //LSAS_2 And capital And letter And LSAS_2b
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_2));
                    break;
                case 11:
                    //LSAS_3
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_3));
                    break;
                case 12:     //Big Lower-case Letter
                    // Hides the capital shown so far; from here _gLetter is the lower-case graphic
                    // that is pressed and traced.
                    _gCapitalLetter.Visible = false;
                    _gLetter = _gRegularLetter;
                    // Centres the letter on an 800 by 600 screen: a 200 by 300 letter lands at
                    // (300, 150) before the per-letter offset is added.
                    _gLetter.Location = new Point((800 - _gLetter.Width) * 0.5, (600 - _gLetter.Height) * 0.5
                                                         );
                    _gLetter.Location += _letterPointOffset;
                    //LSAS_4 And letter And LSAS_4b
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_4));
                    break;
                case 13:
                    //LSAS_1 And letter And LSAS_1b
                    StateManager.WaitFor(AudioManager.Play(_aSayLetter));
                    break;
                case 14:
                    StateManager.WaitFor(Delay(LETTER_SOUND_TIMER_DELAY));
                    break;
                case 15:
                    //LSAS_5 And capital And letter And letterSound And LSAS_5b
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_5));
                    break;
                case 16:
                    // Also jumps to interaction 20 through TRACING_LETTER_Z.
                    StateManager.GoToInteraction(TRACING_LETTER_Z);
                    break;
                case 20:
                    // The handler disables input first, so one press moves on; it hides the
                    // letter, which IntroduceLetter shows again after the video.
                    _gLetter.Enable();
                    _gLetter.Pressed += delegate
                    {
                        DisableUserInput(true);

                        _gLetter.StopFlashing();
                        AudioManager.InterruptAudioSequence();
                        StateManager.GoToState(INTRODUCE_LETTER);
                        _gLetter.Visible = false;
                    };
                    _gLetter.HighlightEffect = _letterFillEffect;
                    _gLetter.StartFlashing();
                    AudioManager.PlayInstruction(_aLSAS_6);

                    EnableUserInput(15000, false);
                    break;
                default:
                    // After interaction 20 the state idles here until the letter press changes
                    // state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(INTRODUCE_LETTER)]
        public void IntroduceLetter()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Disabled so further presses are ignored while the intro plays; the press
                    // handler added in Initialize stays attached.
                    _gLetter.Disable();
                    break;
                case 1:
                    _vIntro.Location = new Point(0, 0);
                    StateManager.WaitFor(_vIntro.Play());
                    break;
                case 2:
                    //letter And capital And letterSound And word
                    StateManager.WaitFor(AudioManager.Play(_aLetterSoundAndWord));
                    break;
                case 3:
                    // The video plays once; no later state uses it.
                    if (_vIntro != null) _vIntro.Dispose();
                    _vIntro = null;
                    // Shows the letter again for tracing; InitializeCommonTracingMedia parents the
                    // tracing layers to it.
                    _gLetter.Visible = true;
                    break;
                case 4:
                    StateManager.GoToState(TRACE_LETTER);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Fired by _letterSoundTimer during tracing, replaying the letter sound as a hint.
        /// </summary>
        protected virtual void ActivityTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            AudioManager.Play(_aLetterSound);
        }
        /// <summary>
        /// Parents the drawing area, arrow and dots to _gLetter, so it must run after Initialize
        /// has settled _gLetter on the letter to trace; the drawing area takes the letter's size.
        /// </summary>
        public void InitializeCommonTracingMedia()
        {
            _drawingArea = InitializeDrawableRectangle((int)_gLetter.Width, (int)_gLetter.Height, _gLetter);
            _arrow = InitializePointer("tracing_arrow", _gLetter, true);
            _endDot = InitializeGraphic("tracing_end", _gLetter, false, true);
            _startDot = InitializeGraphic("tracing_start", _gLetter, false, true);
        }

        /// <summary>
        /// Builds the two prompts that name Play Again and Move On after the first trace.
        /// </summary>
        private void InitializeEndOfTracingMedia()
        {
            _aLSAS_19 = InitializeAudio("LSAS_19", AudioType.INSTRUCTION, AudioRequirement.REQUIRED);

            // The replay button is highlighted only while LSAS_19 plays and unhighlighted when it
            // stops; LSAS_20 does the same for the move-on button.
            _aLSAS_19.Started += OnShowReplayButton;
            _aLSAS_19.Stopped += OnHideReplayButton;

            _aLSAS_20 = InitializeAudio("LSAS_20", AudioType.TAIL_OFF, AudioRequirement.REQUIRED);

            _aLSAS_20.Started += OnShowReplay2Button;
            _aLSAS_20.Stopped += OnHideReplay2Button;
        }

        /// <summary>
        /// The letter is traced stroke by stroke: the arrow shows a stroke (7), its start and end
        /// dots are placed (8), and the state waits at interaction -1 while the child traces it
        /// (9). After the last stroke the trace is counted (12) and, after the first trace, play again
        /// or move on is offered; play again comes back in at interaction 2.
        /// </summary>
        [State(TRACE_LETTER)]
        public void TraceLetter()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitializeCommonTracingMedia();
                    InitializeEndOfTracingMedia();
                    // Both prompts play as one sequence in interaction 13.
                    _playAgainOrMoveOn = new AudioSequence(_aLSAS_19, _aLSAS_20);
                    break;
                case 1:
                    // The paths are shifted by the letter's location when set, so the letter must
                    // already be in place.
                    _arrow.SetPathSequence(_dataProvider.GetTracingPathForLetter(_targetLetter).ToArray());
                    _drawingArea.ZIndex = TRACING_LETTER_Z;
                    _arrow.ZIndex = TRACING_ARROW_Z;
                    _startDot.ZIndex = TRACING_START_DOT_Z;
                    _endDot.ZIndex = TRACING_END_DOT_Z;
                    _startDot.Visible = _endDot.Visible = false;
                    _drawingArea.BrushColor = DrawingAndTrailColor;
                    // Subscribed only here: Play Again re-enters at interaction 2, so these
                    // handlers are never attached twice.
                    _drawingArea.PressBegan += OnTracePressBegan;
                    _drawingArea.PressMoved += OnTracePressMoved;
                    _drawingArea.PressEnded += OnTracePressEnded;
                    // Built now but started per stroke in interaction 9.
                    _letterSoundTimer = InitializeActivityTimer(LETTER_SOUND_TIMER_DELAY, ActivityTimerEventHandler);
                    // LETTER_DRAWING_TOLERANCE is in seconds; the timer restarts whenever a stroke
                    // is begun at its start and moves on to the next state when it runs out.
                    _drawingStartTimer = InitializeActivityTimer(LETTER_DRAWING_TOLERANCE * 1000, OnStartTimerEnded, false);
                    break;
                case 2:
                    // Play again comes in here, so the buttons offered after the last trace go.
                    NavBar.DisableButton(NavBarButton.REPLAY, true);
                    NavBar.DisableButton(NavBarButton.MoveOn, true);
                    break;
                case 3:
                    // Clears the previous trail and rewinds the arrow to the first stroke, for
                    // both the first pass and Play Again.
                    _drawingArea.Erase();
                    _arrow.ResetToFirstSequence();
                    StateManager.GoToInteraction(6);
                    break;
                case 6:
                    // Names the letter and its sound once per pass; later strokes go from 11 back
                    // to 7 and skip this.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_10));
                    break;
                case 7:
                    // Animates one stroke and waits for it; interaction 8 reads the paths it ran.
                    StateManager.WaitFor(_arrow.PlayNextSequence());
                    break;
                case 8:
                    var paths = _arrow.LastPathRan;
                    // Points in order: start of the first path, any cross points for this stroke
                    // index, end of the last path; a stroke with no cross points has just two.
                    _tracePoints = new List<Point> { paths[0].StartPoint };
                    _tracePoints.AddRange(_dataProvider.GetAdditionalCrossPoints(_targetLetter, _arrow.CurrentIndex));
                    _tracePoints.Add(paths[paths.Length - 1].EndPoint);
                    _tracePointsReached = 0;
                    // Centres each dot on its point by subtracting half its size: a 40 by 40 dot
                    // for a point at (100, 60) goes to (80, 40).
                    _startDot.Location = paths[0].StartPoint - new Point(_startDot.Width * 0.5, _startDot.Height * 0.5);
                    _endDot.Location = paths[paths.Length - 1].EndPoint - new Point(_endDot.Width * 0.5, _endDot.Height * 0.5);
                    _startDot.Visible = _endDot.Visible = true;
                    break;
                case 9:
                    _drawingArea.Enable();
                    // Subscribed per stroke and removed in interaction 10, so the letter-sound
                    // timer is held while any audio sequence plays.
                    AudioManager.AudioSequenceStarted += AudioOnStart;
                    AudioManager.AudioSequenceStopped += AudioOnEnd;
                    _letterSoundTimer.Start();
                    EnableUserInput(15000, false);
                    StateManager.GoToInteraction(-1);
                    break;
                case -1:
                    // Repeats every frame while the child traces; the press handlers count the
                    // points reached.
                    if (_tracePoints != null && _tracePointsReached == _tracePoints.Count) StateManager.GoToInteraction(10);
                    else StateManager.RepeatInteraction();
                    break;
                case 10:
                    // Clearing _tracePoints makes the press handlers do nothing until the next
                    // stroke sets them.
                    _drawingArea.Disable();
                    _tracePoints = null;
                    _letterSoundTimer.Stop();
                    AudioManager.AudioSequenceStarted -= AudioOnStart;
                    AudioManager.AudioSequenceStopped -= AudioOnEnd;
                    break;
                case 11:
                    // The next stroke is shown and traced until every stroke of the letter is done.
                    if (!_arrow.AllSequencesPlayed) StateManager.GoToInteraction(7);
                    break;
                case 12:
                    // Play again or move on is offered after the first trace; after the second the
                    // activity moves on by itself, as its Spanish twin does.
                    _timesTraced++;
                    if (_timesTraced > 1)
                    {
                        StateManager.GoToState(SELECT_FIRST_LETTER_OF_WORD);
                    }
                    break;
                case 13:
                    // LSAS_19 and LSAS_20 highlight the two buttons while they name them.
                    NavBar.EnableButton(NavBarButton.REPLAY);
                    NavBar.EnableButton(NavBarButton.MoveOn);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_playAgainOrMoveOn));
                    break;
                case 14:
                    // The state then idles in the default case until Play Again or Move On is
                    // pressed.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SELECT_FIRST_LETTER_OF_WORD)]
        public void SelectFirstLetterOfWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Entered after the second trace, from Move On or from the drawing start
                    // timer; the tracing timers are disposed here.
                    if (_letterSoundTimer != null) _letterSoundTimer.Dispose();
                    if (_drawingStartTimer != null) _drawingStartTimer.Dispose();
                    if (_drawingTimeoutTimer != null) _drawingTimeoutTimer.Dispose();

                    NavBar.DisableButton(NavBarButton.REPLAY, true);
                    NavBar.DisableButton(NavBarButton.MoveOn, true);
                    NavBar.LegacyShow(false, false);
                    break;
                case 1:
                    //LSAS_8 And letter And letterSound And LSAS_8b
                    StateManager.WaitFor(AudioManager.Play(_aLetterAndSound));
                    break;
                case 2:
                    // Names combine capOrLow with the target letter, e.g. first_letter_cap_B for a
                    // capital data set.
                    _gLargeLetter4 = InitializeGraphic("large_letter_" + capOrLow + "_" + _targetLetter, _gBackground, false, true);
                    _gLargeLetter4.Opacity = 0;
                    _gWord4 = InitializeGraphic("word4", _gBackground, false, true);
                    _gWord4.Opacity = 0;
                    // Created without a parent and placed by the data provider's small-letter
                    // offset in interaction 4.
                    _gFirstLetter4 = InitializeGraphic("first_letter_" + capOrLow + "_" + _targetLetter, null, false, true);
                    _aLSAS_11 = InitializeAudioSequence(new IAudio[]
                    {
                        InitializeAudio("LSAS_11", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                        InitializeAudio("word", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                        InitializeAudio("LSAS_11b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
                    });
                    break;
                case 3:
                    // The traced letter and its tracing layers are put away; the arrow is
                    // disposed, but the letter is kept for the end of Practice.
                    _gLetter.Visible = false;
                    _gLetter.Disable();
                    _drawingArea.Disable();
                    _arrow.Dispose();
                    break;
                case 4:
                    // Display the big letter and fade in the word
                    _gLargeLetter4.Location = new Point(0, 0);
                    _gWord4.Location = new Point(0, 0);
                    _gFirstLetter4.Location = _dataProvider.GetSmallLetterOffset(_targetLetter);
                    _gFirstLetter4.Visible = false;
                    StateManager.WaitFor(_gLargeLetter4.FadeIn(1000f));
                    //word
                    StateManager.WaitFor(_gWord4.FadeIn(1000f));
                    break;
                case 5:
                    //LSAS_11 And word And LSAS_11b
                    _gWord4.HighlightEffect = _letterFillEffect;
                    _gWord4.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_11));
                    break;
                case 6:
                    // Highlight first letter of the word
                    //Unhighlight the word
                    _gWord4.Unhighlight();
                    _gFirstLetter4.Visible = true;
                    _gFirstLetter4.HighlightEffect = _letterFillEffect;
                    _gFirstLetter4.Highlight();
                    //LSAS_12 And word And LSAS_12b
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_12));
                    break;
                case 7:
                    _gFirstLetter4.Enable();
                    // Same pattern as the letter press in Initialize: input off, flashing stopped,
                    // audio cut, then PRACTICE.
                    _gFirstLetter4.Pressed += delegate
                    {
                        DisableUserInput(true);

                        _gFirstLetter4.StopFlashing();
                        AudioManager.InterruptAudioSequence();
                        _gFirstLetter4.Visible = false;
                        StateManager.GoToState(PRACTICE);
                    };
                    _gFirstLetter4.StartFlashing();
                    //LSAS_6
                    AudioManager.PlayInstruction(_aLSAS_6);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PRACTICE)]
        public void Practice()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _correctClicks = 0;
                    // Two copies each of indexes 0, 1 and 2 into _practiceLetters are shuffled, so
                    // the two target buttons (index 0) land in random positions.
                    List<int> practiceInts = new List<int> { 0, 0, 1, 1, 2, 2 };
                    practiceInts.Shuffle(RandomFactory);
                    _gButtons = new List<IGraphic>();
                    _gPracticeLetters = new List<IGraphic>();

                    _gBackground5.ZIndex = LETTER_BUTTON_Z;

                    // The button variable is declared inside the loop body, so each press handler
                    // captures its own button.
                    for (int i = 0; i < 6; i++)
                    {
                        var button = InitializeGraphic("ButtonUp", _gBackground5, false, true);
                        button.ZIndex = 10;
                        button.Location = _buttonLocations[i];

                        // buttonNum picks the letter and, for wrong buttons, the distractor clip;
                        // buttonIndex finds the letter graphic in _gPracticeLetters; correct marks
                        // the target.
                        button.Vars["buttonNum"] = practiceInts[i];
                        button.Vars["buttonIndex"] = i;
                        button.Vars["correct"] = (practiceInts[i] == 0);

                        button.Enable();
                        button.Pressed += delegate
                        {
                            DisableUserInput(true);

                            _gClickedButton = button;
                            // Correct presses play their effect at once; the incorrect effect is
                            // played by INCORRECT instead.
                            if ((bool)button.Vars["correct"])
                            {
                                AudioManager.PlaySfx(_aCorrect);

                                StateManager.GoToState(CORRECT);
                            }
                            else
                                StateManager.GoToState(INCORRECT);
                        };
                        _gButtons.Add(button);

                        string letter;
                        // For example, button_letter_lower_d for practice letter d in a lower-case
                        // data set.
                        if (_isCapitalDataSet) letter = "button_letter_capital_" + _practiceLetters[practiceInts[i]];
                        else letter = "button_letter_lower_" + _practiceLetters[practiceInts[i]];
                        var bGraphic = InitializeGraphic(letter, button, false, true);

                        bGraphic.ZIndex = 30;
                        bGraphic.Location = new Point(30, 30);
                        _gPracticeLetters.Add(bGraphic);
                    }
                    // Single shared pressed-look graphic, hidden until CORRECT or INCORRECT moves
                    // it onto a button.
                    _gButtonDown = InitializeGraphic("ButtonDown", null, false, true);
                    _gButtonDown.ZIndex = TRACING_LETTER_Z;
                    _gButtonDown.Visible = false;
                    break;
                case 1:
                    _gBackground5.Opacity = 0;
                    _gBackground5.Location = new Point(0, 0);
                    StateManager.WaitFor(_gBackground5.FadeIn(1000f));
                    break;
                case 2:
                    // The word-step screen is disposed once the practice background has faded in;
                    // the guard skips this when it is already gone.
                    if (_gBackground != null)
                    {
                        _gBackground.Dispose();
                        _gBackground = null;
                        _gLargeLetter4 = null;
                        _gWord4 = null;
                    }
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_14));
                    break;
                case 4:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CORRECT)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The first correct press makes 1, the second makes 2.
                    _correctClicks++;
                    break;
                case 1:
                    // Puts the pressed-look graphic on the clicked button at its origin.
                    _gButtonDown.ChangeParentTo(_gClickedButton, false);
                    _gButtonDown.Location = new Point(0, 0);
                    _gButtonDown.Visible = true;
                    _gButtonDown.HighlightEffect = _letterFillEffect;
                    _gButtonDown.Highlight();

                    // With the minimum of 2, only the second correct press names the letter; the
                    // first gets only the effect sound from the press handler.
                    if (CorrectClicks >= CORRECT_FEEDBACK_MINIMUM)
                        StateManager.WaitFor(AudioManager.Play(_aCorrectLetterSequence));
                    break;
                case 2:
                    _gClickedButton.Unhighlight();
                    if (_correctClicks >= CORRECT_FEEDBACK_MINIMUM)
                    {
                        StateManager.WaitFor(AudioManager.Play(_aReward));
                    }

                    break;
                case 3:
                    _gButtonDown.Unhighlight();
                    _gButtonDown.Visible = false;
                    _gButtonDown.ChangeParentTo(null, false);

                    _gClickedButton.Visible = false;
                    // Once every correct button is found, all buttons are disabled and hidden, the
                    // letter is shown again, and Let's Go is enabled with LSAS_18
                    // highlighting it in case 4.
                    if (_correctClicks >= CORRECT_FEEDBACK_MAXIMUM)
                    {
                        foreach (var button in _gButtons)
                        {
                            if (button != null) button.Disable(true);
                        }

                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                        _aLSAS_18.Started += (o, s) => NavBar.Highlight(NavBarButton.LetsGo);
                        _aLSAS_18.Stopped += (o, s) => NavBar.Unhighlight(NavBarButton.LetsGo);

                        foreach (var button in _gButtons)
                        {
                            button.Visible = false;
                        }
                        // Puts the traced letter back above the practice background, at z 81 over
                        // LETTER_BUTTON_Z 80.
                        _gLetter.ZIndex = _gBackground5.ZIndex + 1;
                        _gLetter.Visible = true;

                        // With printing on, LSAS_17 is waited on here, so LSAS_18 in interaction 4
                        // follows it.
                        if (IsPrintingEnabled)
                        {
                            NavBar.EnableButton(NavBarButton.PRINT, false);
                            _aLSAS_17.Started += (o, s) => NavBar.Highlight(NavBarButton.PRINT);
                            _aLSAS_17.Stopped += (o, s) => NavBar.Unhighlight(NavBarButton.PRINT);
                            StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_17));
                        }
                    }
                    // Runs after every correct press, so after the first one the child can press
                    // the remaining buttons.
                    EnableUserInput(15000, false);
                    break;
                case 4:
                    if (_correctClicks >= CORRECT_FEEDBACK_MAXIMUM)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_18));

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(INCORRECT)]
        public void Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_aIncorrect));
                    _gClickedButton.Gray();
                    break;
                case 1:
                    //Making the clicked button look gray
                    _gClickedButton.Gray();
                    // Builds the feedback clip for the pressed distractor before interaction 3
                    // plays it.
                    PrepareIncorrectFeedback();
                    break;
                case 2:
                    _gClickedButton.Gray();
                    _gButtonDown.ChangeParentTo(_gClickedButton, false);
                    _gButtonDown.Location = new Point(0, 0);

                    _gButtonDown.Gray();
                    _gButtonDown.Visible = true;
                    // Grays the letter on the pressed button through its stored index.
                    _gPracticeLetters[(int)_gClickedButton.Vars["buttonIndex"]].Gray();
                    break;
                case 3:
                    //LSAS_15 And capital And distractor + buttonNumber And LSAS_15b
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_15));
                    _gButtonDown.Visible = false;
                    _gButtonDown.ChangeParentTo(null, false);

                    _gClickedButton.Visible = false;
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_16));
                    break;
                case 5:
                    // Input returns for another try; a wrong press leaves _correctClicks
                    // unchanged.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }
        #endregion Interaction Methods

        /// <summary>
        /// Re-enters tracing at interaction 2, skipping the media creation and handler wiring of
        /// interactions 0 and 1.
        /// </summary>
        public override void OnPlayAgainButton()
        {
            StateManager.GoToState(TRACE_LETTER, 2);
        }
        /// <summary>
        /// Skips the second trace and goes to the word step, which disposes the tracing timers.
        /// </summary>
        public override void OnMoveOnButton()
        {
            StateManager.GoToState(SELECT_FIRST_LETTER_OF_WORD);
        }

        public override void TimedOut(int timedOutTimes)
        {
            base.TimedOut(timedOutTimes);

            // Only on exactly the third timeout are running tracing timers paused; TimedIn resumes
            // any that are paused.
            if (timedOutTimes == NumberOfIncorrectsBeforeReplay)
            {
                if (_letterSoundTimer != null && _letterSoundTimer.IsPlaying) _letterSoundTimer.Pause();
                if (_drawingStartTimer != null && _drawingStartTimer.IsPlaying) _drawingStartTimer.Pause();
            }
        }

        public override void TimedIn()
        {
            base.TimedIn();

            // The null checks cover calls made before tracing has created the timers.
            if (_letterSoundTimer != null && _letterSoundTimer.IsPaused)
            {
                _letterSoundTimer.Resume();
            }
            if (_drawingStartTimer != null && _drawingStartTimer.IsPaused)
            {
                _drawingStartTimer.Resume();
            }
        }

        #region Shared Media
        /// <summary>
        /// Virtual and called first in Init, so an override can supply another provider before any
        /// letter data is read.
        /// </summary>
        protected virtual void GetDataProvider()
        {
            _dataProvider = new LetterShapesAndSoundsDataProvider(DynamicDataProvider);
        }

        protected virtual void InitializeMedia()
        {
            InitializeCommonMedia();

            InitializeEnglishMedia();
        }

        protected virtual void ConfigureMedia()
        {
            _gBackground.Location = new Point(0, 0);
            _gLetter.Location = new Point((800 - _gLetter.Width) * 0.5, (600 - _gLetter.Height) * 0.5);
            _gLetter.Location += _letterPointOffset;
            // Reads _gBackground5 from InitializeEnglishMedia, so InitializeMedia must have run in
            // the step before.
            _gLetter.ZIndex = _gBackground5.ZIndex + 1;
        }

        protected void InitializeCommonMedia()
        {
            _aCorrect = InitializeAudio("correct", AudioType.SFX, AudioRequirement.REQUIRED);
            _aIncorrect = InitializeAudio("incorrect", AudioType.SFX, AudioRequirement.REQUIRED);

            _gBackground = InitializeGraphic("background", null, false, true);
            string letter;
            if (_isCapitalDataSet) letter = "letter_capital_" + _targetLetter;
            else letter = "letter_lower_" + _targetLetter;
            // Both fields get the letter in the data set's case; for lower-case data sets without
            // _isLasLetras2, _gLetter is then repointed to the capital form, e.g. letter_capital_B
            // for target b.
            _gLetter = _gRegularLetter = InitializeGraphic(letter, null, false, true);
            if (!_isCapitalDataSet && !_isLasLetras2)
            {
                _gLetter = _gCapitalLetter = InitializeGraphic("letter_capital_" + _targetLetter.ToUpper(), null, false, true);
            }
            _aLetterSound = InitializeAudioSequence("letterSound", AudioType.INSTRUCTION, true);
        }

        private void InitializeEnglishMedia()
        {
            _vIntro = InitializeVideo("movie", null, true);
            _aLetterSoundAndWord = new AudioSequence();
            // A "capital" clip is prepended only for capital data sets: capital, letter,
            // letterSound, word for B, and letter, letterSound, word for b.
            if (_isCapitalDataSet) _aLetterSoundAndWord.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLetterSoundAndWord.Audios.AddRange(new IAudio[] {
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letterSound", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("word", AudioType.INSTRUCTION, AudioRequirement.REQUIRED)
            });
            // Sequences assembled by hand here are each waited on with Download before the state
            // moves on.
            StateManager.WaitFor(_aLetterSoundAndWord.Download());
            _aLetterAndSound = new AudioSequence();
            if (_isCapitalDataSet) _aLetterAndSound.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLetterAndSound.Audios.AddRange(new IAudio[] {
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letterSound", AudioType.INSTRUCTION, AudioRequirement.REQUIRED)
            });
            StateManager.WaitFor(_aLetterAndSound.Download());
            _aLetterCapital = InitializeAudioSequence(new IAudio[]
            {
                InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED)
            });
            _aSayLetterCapital = InitializeAudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_1", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_1b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            _aSayLetter = InitializeAudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_1", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_1b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            _aLSAS_2 = InitializeAudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_2", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_2b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            _aLSAS_3 = InitializeAudioSequence("LSAS_3", AudioType.TAIL_OFF, true);
            _aLSAS_4 = InitializeAudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_4", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_4b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            _aLSAS_5 = InitializeAudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_5", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("letterSound", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_5b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            _aLSAS_6 = InitializeAudioSequence("LSAS_6", AudioType.TAIL_OFF, true);
            _aLSAS_10 = new AudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_10a", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            if (_isCapitalDataSet) _aLSAS_10.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLSAS_10.Audios.AddRange(new IAudio[]
            {
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_10b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("letterSound", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_10c", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            StateManager.WaitFor(_aLSAS_10.Download());
            // Order: LSAS_12a, word, LSAS_12, the capital clip if any, letter, LSAS_12b.
            _aLSAS_12 = new AudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_12a", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL),
                InitializeAudio("word", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_12", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            if (_isCapitalDataSet) _aLSAS_12.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLSAS_12.Audios.AddRange(new IAudio[]
            {
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_12b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            StateManager.WaitFor(_aLSAS_12.Download());
            _aLSAS_14 = new AudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_14", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            if (_isCapitalDataSet) _aLSAS_14.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLSAS_14.Audios.AddRange(new IAudio[]
            {
                InitializeAudio("letterPlural", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_14b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            StateManager.WaitFor(_aLSAS_14.Download());
            _aLSAS_16 = new AudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_16", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            if (_isCapitalDataSet) _aLSAS_16.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLSAS_16.Audios.AddRange(new IAudio[]
            {
                InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_16b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            StateManager.WaitFor(_aLSAS_16.Download());

            _aLSAS_17 = InitializeAudioSequence("LSAS_17", AudioType.TAIL_OFF, true);
            _aLSAS_18 = InitializeAudioSequence("LSAS_18", AudioType.TAIL_OFF, true);
            _aCorrectLetterSequence = new AudioSequence();
            if (_isCapitalDataSet) _aCorrectLetterSequence.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aCorrectLetterSequence.Audios.Add(InitializeAudio("letter", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            StateManager.WaitFor(_aCorrectLetterSequence.Download());

            _gBackground5 = InitializeGraphic("background5", null, false, true);
            // One reward clip is chosen per run, named "reward" plus Next(9) + 1, and reused on
            // every correct finish.
            var num = RandomFactory.Next(9) + 1;
            _aReward = InitializeAudioSequence("reward" + num, AudioType.INSTRUCTION, true);
        }

        /// <summary>
        /// Runs on each wrong press and rebuilds LSAS_15 for the button's distractor; buttonNum 1
        /// or 2 gives distractor1 or distractor2, since only index 0 is correct.
        /// </summary>
        protected virtual void PrepareIncorrectFeedback()
        {
            //LSAS_15 And capital And distractor + buttonNumber And LSAS_15b
            _aLSAS_15 = new AudioSequence(new IAudio[]
            {
                InitializeAudio("LSAS_15", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            if (_isCapitalDataSet) _aLSAS_15.Audios.Add(InitializeAudio("capital", AudioType.INSTRUCTION, AudioRequirement.REQUIRED));
            _aLSAS_15.Audios.AddRange(new IAudio[]
            {
                InitializeAudio("distractor" + _gClickedButton.Vars["buttonNum"], AudioType.INSTRUCTION, AudioRequirement.REQUIRED),
                InitializeAudio("LSAS_15b", AudioType.TAIL_OFF, AudioRequirement.OPTIONAL)
            });
            StateManager.WaitFor(_aLSAS_15.Download());
        }
        #endregion Shared Media

        #region Private Methods

        private void OnArrowStopped(object sender, ActivityTimerEventArgs args)
        {
            _arrow.ReplayLastSequence();
        }

        /// <summary>
        /// Fires when the drawing start timer runs out and goes straight to the word step, stopping
        /// the timer and interrupting any drawing wait.
        /// </summary>
        private void OnStartTimerEnded(object sender, ActivityTimerEventArgs args)
        {
            StateManager.GoToState(SELECT_FIRST_LETTER_OF_WORD);
            _drawingStartTimer.Stop();
            if (_drawingWaitEvent != null) _drawingWaitEvent.Interrupt();
        }

        /// <summary>
        /// Called when a press ends before all trace points are reached. The first and second
        /// failures only play the incorrect effect; the third resets the count and replays the
        /// stroke's arrow unless it is already playing.
        /// </summary>
        private void HandleFailedTrace(object sender, EventArgs args)
        {
            AudioManager.PlaySfx(_aIncorrect, 0.5f);
            _errors++;
            if (_errors >= NumberOfIncorrectsBeforeReplay)
            {
                _errors = 0;
                if (!_arrow.IsPlaying) _arrow.ReplayLastSequence();
            }
        }

        /// <summary>
        /// Each press that begins on a stroke's start restarts the drawing start timer.
        /// </summary>
        private void OnStartReached(object sender, EventArgs args)
        {
            _drawingStartTimer.Restart();
        }

        /// <summary>
        /// A stroke is traced when a press begins within DistanceStartEndTolerance of its start and
        /// then passes its cross points and its end in order; a press that ends short of that is
        /// a failed trace.
        /// </summary>
        private void OnTracePressBegan(object sender, PressEventArgs args)
        {
            _tracePointsReached = 0;
            if (ReachTracePoint(args.Point)) OnStartReached(sender, args);
        }

        /// <summary>
        /// Checks only after the start was reached; each move advances at most one point, so the
        /// points must be passed in order.
        /// </summary>
        private void OnTracePressMoved(object sender, PressEventArgs args)
        {
            if (_tracePointsReached > 0) ReachTracePoint(args.Point);
        }

        /// <summary>
        /// A press that ends after all points were reached is left for interaction -1 to detect; an
        /// incomplete one counts as a failure.
        /// </summary>
        private void OnTracePressEnded(object sender, PressEventArgs args)
        {
            if (_tracePoints != null && _tracePointsReached < _tracePoints.Count) HandleFailedTrace(sender, args);
        }

        /// <summary>
        /// Converts the screen press to letter-relative coordinates by subtracting the letter's
        /// screen location, then tests it against the next expected point. For example, a letter at
        /// (300, 150) and a press at (340, 200) give (40, 50). With the next point at (50, 70), the
        /// straight-line distance is about 22.4, within 35, so the point counts.
        /// </summary>
        private bool ReachTracePoint(Point pressPoint)
        {
            if (_tracePoints == null || _tracePointsReached >= _tracePoints.Count) return false;
            if ((pressPoint - _gLetter.ScreenLocation).DistanceFrom(_tracePoints[_tracePointsReached]) > DistanceStartEndTolerance) return false;
            _tracePointsReached++;
            return true;
        }

        /// <summary>
        /// Any audio sequence starting stops the letter-sound timer, and any ending starts it, so
        /// the hint waits for silence; these handlers are subscribed only while a stroke is traced.
        /// </summary>
        private void AudioOnStart(object sender, AudioSequenceEventArgs args)
        {
            _letterSoundTimer.Stop();
        }
        private void AudioOnEnd(object sender, AudioSequenceEventArgs args)
        {
            _letterSoundTimer.Start();
        }

        private void OnShowReplayButton(object sender, AudioEventArgs args)
        {
            NavBar.Highlight(NavBarButton.REPLAY);
        }

        private void OnHideReplayButton(object sender, AudioEventArgs args)
        {
            NavBar.Unhighlight(NavBarButton.REPLAY);
        }
        private void OnShowReplay2Button(object sender, AudioEventArgs args)
        {
            NavBar.Highlight(NavBarButton.MoveOn);
        }

        private void OnHideReplay2Button(object sender, AudioEventArgs args)
        {
            NavBar.Unhighlight(NavBarButton.MoveOn);
        }
        #endregion Private Methods
    }
}
