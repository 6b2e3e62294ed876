/*
 * Runs a cause-and-effect reading activity as a state machine. It plays splash and intro videos
 * and a worked example sentence. Then, for each question, the learner drags phrases from a passage
 * into effect boxes, then into cause boxes, and finally taps signal words. Each [State] method
 * branches on StateManager.Interaction: media setup comes in its first case, and placement, audio
 * and input in later ones. Handlers on the selectable passage text and on one shared draggable box
 * score answers, set progress dots and award booster bits. Once a feedback audio sequence stops,
 * they move to the next state. First-attempt results per skill collect in _scores and are
 * submitted in the outro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.LostCause;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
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


namespace SelvoVel.LostCause
{
    /// <summary>
    /// Each method marked [State] below handles the state whose constant is given to its attribute,
    /// and GoToState moves between them.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.HiddenWithLink)]
    public class LostCause : Activity
    {
        /// <summary>
        /// The background sits at -200 under everything and the fade cover at 200 above everything,
        /// so changing only the cover's opacity hides or reveals the whole scene.
        /// </summary>
        private const int BACKGROUND_Z = -200;
        private const int FADE_COVER_Z = 200;

        /// <summary>
        /// Fade length and the delay used before the fade at the end of the worked example, both in
        /// milliseconds.
        /// </summary>
        private const float FADE_TIME = 500;
        private const int FADE_DELAY = 500;

        /// <summary>
        /// Input timeouts in milliseconds (10 s, 20 s, 60 s). The open layout or the tall layout
        /// picks between the shorter two after an answer or a listen, and the long one covers the
        /// first wait on a passage that has a listen button.
        /// </summary>
        private const int SHORT_TIMEOUT = 10 * 1000;
        private const int MEDIUM_TIMEOUT = 20 * 1000;
        private const int LONG_TIMEOUT = 60 * 1000;

        /// <summary>
        /// Keys into _scores, one per skill; each entry gathers first-attempt results across every
        /// question of the dataset.
        /// </summary>
        private const string EFFECT_SKILL_NAME = "identify_effect";
        private const string CAUSE_SKILL_NAME = "identify_cause";
        private const string SIGNAL_SKILL_NAME = "identify_signal_word";

        /// <summary>
        /// Font applied to the example sentence, the passage text and every box label.
        /// </summary>
        private const FontFamily CLEAN_FONT = FontFamily.Arial;
        /// <summary>
        /// Colour the passage text uses to mark a selected choice.
        /// </summary>
        private static readonly Color TEXT_HIGHLIGHT_COLOR = new Color(0xFF, 0x5C, 0x00);

        /// <summary>
        /// Worked example sentences keyed by grade suffix. The version with a blank is shown while
        /// the cause narration plays. Both dictionaries need a key for each suffix the constructor
        /// can produce, because they are indexed directly with _gradeSuffix.
        /// </summary>
        private static readonly Dictionary<string, string> BEFORE_EXAMPLE = new Dictionary<string, string>()
        {
            { "_3rd", "Because he threw the dough too high, _____________________________________" },
            { "_4th", "If I make a pizza for my dad, then _____________________" },
            { "_5th", "He forgot to turn on the oven.  As a result, ________________________________________________" },
        };

        /// <summary>
        /// Completed sentences that Review2State swaps in once the example animation has played.
        /// </summary>
        private static readonly Dictionary<string, string> AFTER_EXAMPLE = new Dictionary<string, string>()
        {
            { "_3rd", "Because he threw the dough too high, the pizza dough stuck to the ceiling!" },
            { "_4th", "If I make a pizza for my dad, then he will be surprised!" },
            { "_5th", "He forgot to turn on the oven.  As a result, the pizza was still raw when it was time to eat." },
        };

        /// <summary>
        /// Injected factories that build the selectable passage, the progress dots and the
        /// audio-synced highlighter anew for each question.
        /// </summary>
        private readonly ISelectableTextFactory _selectableTextFactory;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;

        /// <summary>
        /// Media loaded in SplashState and reused by later states: the background, a second copy of
        /// the background used as the fade cover, and the shared click, correct and incorrect sound
        /// effects.
        /// </summary>
        private IVideo _splashVideo;
        private IGraphic _backgroundGraphic;
        private IGraphic _fadeGraphic;
        private IAudio _clickSfx;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        /// <summary>
        /// Filled by InitializeRandomPositives with positiveStatement1 to positiveStatement3;
        /// GetRandomPositive picks one for each correct answer.
        /// </summary>
        private readonly IAudio[] _randomPositives = new IAudio[3];

        /// <summary>
        /// Suffix such as _3rd set once in the constructor. It selects the example sentences, media
        /// names, the open layout, and whether post-passage audios are loaded.
        /// </summary>
        private readonly string _gradeSuffix;

        /// <summary>
        /// Index into _allData.Questions. It starts at -1 because QuestionEffectState increments it
        /// before reading, so the first question read is index 0.
        /// </summary>
        private int _questionNumber = -1;
        private readonly LostCauseDataCollection _allData;

        /// <summary>
        /// State ids used by the [State] attributes and by GoToState. OnListenPressed also compares
        /// StateManager.State against the three question states.
        /// </summary>
        protected const int SPLASH_STATE = 1;
        protected const int INTRO_STATE = 2;
        protected const int REVIEW_1_STATE = 3;
        protected const int REVIEW_2_STATE = 4;
        protected const int QUESTION_EFFECT_STATE = 408;
        protected const int QUESTION_CAUSE_STATE = 409;
        protected const int QUESTION_SIGNAL_STATE = 410;
        protected const int OUTRO_STATE = 411;

        #region State 2 to 4 members

        //state 2
        private IVideo _introVideo;

        //state 3
        private IVideo _animation;
        private IGraphic _causeEffectTextBackdrop;
        private IButtonSprite _clickHereButton;
        private IText _causeEffectText;
        private IAudio _causeAudio;
        private IAudio _clickHereAudio;

        //state 4
        private IAudio _effectAudio;

        #endregion


        #region State 408 members

        /// <summary>
        /// Current question's data, replaced each time QuestionEffectState starts.
        /// </summary>
        private LostCauseDataCollection.LostCauseData _questionData;
        /// <summary>
        /// _effectsFound counts effects placed in boxes for this question. _effectAttempts counts
        /// drops onto an effect box for the effect currently sought and is reset to 0 after each
        /// correct one, so a value of 1 means first try.
        /// </summary>
        private int _effectsFound;
        private int _effectAttempts;
        /// <summary>
        /// True only for third grade. That layout uses the short backdrop, exactly one cause box
        /// and one effect box side by side, no listen button, and a passage that plays
        /// automatically.
        /// </summary>
        private bool _isOpenLayout;

        private IGraphic _passageBackdrop;
        private IButtonSprite _listenButton;
        private ISelectableText _passageText;
        /// <summary>
        /// Rebuilt every question with one box per expected effect. A box's text is non-empty only
        /// after a correct effect is dropped on it, which the handlers use to tell which answers
        /// are already placed.
        /// </summary>
        private readonly List<Box> _effectBoxes = new List<Box>();
        /// <summary>
        /// Skill name mapped to accumulated percentage data. An entry is created on the first
        /// scored response for that skill and passed to SetPercentageScoresData in the outro.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scores = new Dictionary<string, ActivityPercentageData>();
        private IProgressDots _progressDots;
        /// <summary>
        /// Find prompts by position. Entry 0 plays when the phase starts, and entry n plays after
        /// the nth correct effect. LoadGradeAudios grows the list to the largest effect count seen
        /// so far.
        /// </summary>
        private readonly List<IAudio> _effectFindAudios = new List<IAudio>();
        private IAudio _effectFirstIncorrectAudio;
        private IAudio _effectSecondIncorrectAudio;
        private IAudio _effectSelectTimeoutAudio;
        private IAudio _effectDragTimeoutAudio;
        private IAudio _effectPostPassageAudio;
        private IAudio _listenInstructAudio;
        private IAudio _passageAudio;
        /// <summary>
        /// Feedback sequence after a correct effect, kept in a field so
        /// OnInstructEffectAudioStopped can detach from it.
        /// </summary>
        private AudioSequence _endEffectSequence;
        /// <summary>
        /// One draggable per question, shared by the effect and cause phases. Its Closed and
        /// PressEnded handlers are swapped when the phase changes, and it is parked at
        /// -10000,-10000 while not in use.
        /// </summary>
        private DraggableBox _draggable;
        private IAudioSyncHighlighter _highlighter;
        #endregion


        #region State 409 members

        /// <summary>
        /// Cause-phase counterparts of _effectsFound and _effectAttempts. _causeAttempts is reset
        /// to 0 after each correct cause.
        /// </summary>
        private int _causesFound;
        private int _causeAttempts;
        private readonly List<Box> _causeBoxes = new List<Box>();
        private readonly List<IAudio> _causeFindAudios = new List<IAudio>();
        private IAudio _causeFirstIncorrectAudio;
        private IAudio _causeSecondIncorrectAudio;
        private IAudio _causeSelectTimeoutAudio;
        private IAudio _causeDragTimeoutAudio;
        private IAudio _causePostPassageAudio;
        private AudioSequence _endCauseSequence;
        #endregion


        #region State 410 members

        /// <summary>
        /// Counts taps on signal words; reset to 0 at the start of each signal phase.
        /// </summary>
        private int _signalAttempts;
        private IAudio _signalFindAudio;
        private IAudio _signalFirstIncorrectAudio;
        private IAudio _signalSecondIncorrectAudio;
        private IAudio _signalTimeoutAudio;
        private IAudio _signalPostPassageAudio;
        private AudioSequence _endSignalSequence;

        #endregion

        #region State 411 members

        private IAudio _clickLetsGoAudio;

        #endregion

        /// <summary>
        /// Loads this activity's dataset and maps its grade level to a suffix. Plain and ordinal
        /// forms are both accepted, so "4" and "4th" both give _4th. Any other value throws from
        /// the constructor.
        /// </summary>
        public LostCause(ActivityDependencies dependencies, ISelectableTextFactory selectableTextFactory, IProgressDotsFactory progressDotsFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory)
            : base(dependencies)
        {
            _selectableTextFactory = selectableTextFactory;
            _progressDotsFactory = progressDotsFactory;
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;
            // The whole dataset, including every question, is read once here; the question states
            // only index into it.
            var dataProvider = new LostCauseDataProvider(dependencies.DynamicDataProvider, LoggingManager);
            _allData = dataProvider.GetDatasetData(DataSet);

            switch (_allData.GradeLevel)
            {
                case "3":
                case "3rd":
                    _gradeSuffix = "_3rd";
                    break;
                case "4":
                case "4th":
                    _gradeSuffix = "_4th";
                    break;
                case "5":
                case "5th":
                    _gradeSuffix = "_5th";
                    break;
                default:
                    throw new Exception(string.Format("Invalid grade detected: [{0}]", _allData.GradeLevel));
            }
        }

        #region Test properties

        /// <summary>
        /// Read-only getters that let subclasses inspect internal objects and media; none of them
        /// has side effects.
        /// </summary>
        protected IAudio Test_passageAudio
        {
            get { return _passageAudio; }
        }

        protected IAudio Test_correctSfx
        {
            get { return _correctSfx; }
        }

        protected IAudio Test_incorrectSfx
        {
            get { return _incorrectSfx; }
        }

        protected LostCauseDataCollection.LostCauseData Test_questionData
        {
            get { return _questionData; }
        }

        protected int Test_questionNumber
        {
            get { return _questionNumber; }
        }

        protected DraggableBox Test_draggable
        {
            get { return _draggable; }
        }

        protected List<Box> Test_causeBoxes
        {
            get { return _causeBoxes; }
        }

        protected List<Box> Test_effectBoxes
        {
            get { return _effectBoxes; }
        }

        protected IButtonSprite Test_clickHereButton
        {
            get { return _clickHereButton; }
        }

        protected IButtonSprite Test_listenButton
        {
            get { return _listenButton; }
        }

        protected IGraphic Test_passageBackdrop
        {
            get { return _passageBackdrop; }
        }

        protected IGraphic Test_causeEffectTextBackdrop
        {
            get { return _causeEffectTextBackdrop; }
        }

        protected ISelectableText Test_passageText
        {
            get { return _passageText; }
        }

        protected IText Test_causeEffectText
        {
            get { return _causeEffectText; }
        }

        protected LostCauseDataCollection Test_allData
        {
            get { return _allData; }
        }

        #endregion

        #region State handlers

        /// <summary>
        /// Case 0 creates the media that later states reuse. Case 1 starts the splash video and
        /// waits on it while placing the background and the transparent fade cover. Case 2 fades
        /// the cover in to hide the scene, and only after that is the video disposed and the intro
        /// started. Any later interaction is repeated.
        /// </summary>
        [State(SPLASH_STATE)]
        public void SplashState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _splashVideo = InitializeVideo("splash");
                    _backgroundGraphic = InitializeGraphic("background");
                    // The fade cover is a second instance of the background media drawn above
                    // everything else.
                    _fadeGraphic = InitializeGraphic("background");
                    _clickSfx = InitializeAudio("clickSFX");
                    _correctSfx = InitializeAudio("correctSFX");
                    _incorrectSfx = InitializeAudio("incorrectSFX");

                    // Positive statements are loaded once here for the whole activity, not per
                    // question.
                    InitializeRandomPositives();

                    break;

                case 1:
                    _splashVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_splashVideo.Play());

                    _backgroundGraphic.Location = new Point(0, 0);
                    _backgroundGraphic.ZIndex = BACKGROUND_Z;

                    _fadeGraphic.Location = new Point(0, 0);
                    _fadeGraphic.ZIndex = FADE_COVER_Z;
                    // Starts transparent. FadeOutElements raises it to cover the scene and
                    // FadeInElements lowers it again.
                    _fadeGraphic.Opacity = 0;

                    break;

                case 2:
                    FadeOutElements();

                    break;

                case 3:
                    _splashVideo.SafeDispose();

                    GoToState(INTRO_STATE);

                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// The intro video is placed under the still-opaque cover and revealed by fading the cover
        /// out. It is played to its end, covered again and disposed before the first review state.
        /// </summary>
        [State(INTRO_STATE)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _introVideo = InitializeVideo("intro");

                    break;

                case 1:
                    // Placed before the reveal so the video is in position by the time the cover
                    // becomes transparent.
                    _introVideo.Location = new Point(0, 0);

                    FadeInElements();

                    break;

                case 2:
                    StateManager.WaitFor(_introVideo.Play());

                    break;

                case 3:
                    FadeOutElements();

                    break;

                case 4:
                    _introVideo.SafeDispose();

                    GoToState(REVIEW_1_STATE);

                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Shows the worked example: the animation and the unfinished sentence. The click-here
        /// button is hooked up in case 1 but kept hidden. After the cause narration and a 1.5 s
        /// delay it appears and flashes, and input is enabled in case 4. Pressing it leads to
        /// Review2State.
        /// </summary>
        [State(REVIEW_1_STATE)]
        public void Review1State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The animation, example narration and example sentence are all picked by
                    // grade suffix.
                    _animation = InitializeVideo("animation" + _gradeSuffix);

                    _clickHereButton = InitializeButtonSprite("clickHereButton", null, "clickHereButton_hi");

                    _causeEffectTextBackdrop = InitializeGraphic("passageBackdropShort");

                    _causeEffectText = InitializeText(BEFORE_EXAMPLE[_gradeSuffix], _causeEffectTextBackdrop);

                    _causeAudio = InitializeAudio("exampleCause" + _gradeSuffix);
                    _clickHereAudio = InitializeAudio("clickHere");

                    break;

                case 1:
                    _animation.Location = new Point(50, 50 );

                    _animation.Resize(700, 287);

                    _clickHereButton.Location = new Point(512, 229);

                    _clickHereButton.Resize(237, 110);

                    _clickHereButton.Visible = false;

                    _clickHereButton.Enable();

                    _clickHereButton.Pressed += OnClickHerePressed;

                    _causeEffectTextBackdrop.Location = new Point(30, 390);

                    _causeEffectText.Location = new Point ( 10, 10);

                    _causeEffectText.FontFamily = CLEAN_FONT;

                    _causeEffectText.Width = 720;

                    // Width 720 fitted to a height of 80, the same settings the open layout later
                    // uses for the passage on the same short backdrop.
                    _causeEffectText.FitTextToHeight(80);

                    FadeInElements();

                    break;

                case 2:
                    // Waits for the example cause narration before the button appears.
                    WaitForAudio(_causeAudio);

                    // Registers the click-here prompt as the last instruction.
                    AudioManager.SetLastInstruction(_clickHereAudio);

                    break;

                case 3:
                    // The delay is waited on while the button is shown and starts flashing in this
                    // same interaction; the flashing stops in case 4.
                    StateManager.WaitFor(Delay(1500));

                    _clickHereButton.Visible = true;

                    _clickHereButton.StartFlashing();

                    break;

                case 4:
                    _clickHereButton.StopFlashing();

                    EnableUserInput();

                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Hides the button and detaches this handler before leaving, so a second press cannot
        /// start Review2State again. The button object itself is disposed at the end of
        /// Review2State.
        /// </summary>
        private void OnClickHerePressed(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            _clickHereButton.Visible = false;

            _clickHereButton.Pressed -= OnClickHerePressed;

            GoToState(REVIEW_2_STATE);
        }

        /// <summary>
        /// Plays the example animation, then the effect narration while the sentence is swapped for
        /// its completed version. It fades out after a 500 ms delay, disposes every example object
        /// and starts the first question. Case 1 does nothing, which leaves one empty interaction
        /// between loading and playback.
        /// </summary>
        [State(REVIEW_2_STATE)]
        public void Review2State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _effectAudio = InitializeAudio("exampleEffect" + _gradeSuffix);

                    break;

                case 1:
                    break;

                case 2:
                    StateManager.WaitFor(_animation.Play());

                    break;

                case 3:
                    WaitForAudio(_effectAudio);

                    // The completed sentence replaces the blank one in the same text object while
                    // the effect narration is awaited.
                    _causeEffectText.SetText(AFTER_EXAMPLE[_gradeSuffix]);

                    break;

                case 4:
                    FadeOutElements(FADE_DELAY);

                    break;

                case 5:
                    // All review media are disposed here; none of these fields is read after this
                    // state.
                    DisposeMany(
                        _animation,_causeEffectTextBackdrop, _clickHereButton, _causeEffectText, _causeAudio,
                        _clickHereAudio, _effectAudio
                        );

                    break;

                case 6:
                    GoToState(QUESTION_EFFECT_STATE);

                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Runs once per question. Case 0 builds or rebuilds the question's objects, and case 1
        /// lays them out for the open or tall layout and reveals them. Case 2 plays the first
        /// effect prompt and highlights the effect boxes. Case 3 prompts for the listen button and
        /// flashes it when there is one. Case 4 stops the flashing or starts the passage, then
        /// enables input.
        /// </summary>
        [State(QUESTION_EFFECT_STATE)]
        public void QuestionEffectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Advances to the next question; on the first entry -1 becomes 0.
                    _questionNumber++;

                    _questionData = _allData.Questions[_questionNumber];
                    _effectsFound = 0;
                    _effectAttempts = 0;
                    // Only third grade uses the open layout; every other suffix gets the tall
                    // layout with a listen button.
                    _isOpenLayout = _gradeSuffix == "_3rd";

                    // Find audios are topped up to this question's counts. The other grade audios
                    // are loaded once.
                    LoadGradeAudios();

                    // The previous question's passage audio is disposed and replaced with this
                    // question's file. The highlighter created at the end of this case is built
                    // from the new instance.
                    _passageAudio.SafeDispose();

                    _passageAudio = InitializeAudio(_questionData.PassageAudioFile);

                   
                    if (_isOpenLayout)
                    {
                        // The backdrop and listen button are created on the first question and
                        // reused after that. The grade never changes, so the same branch runs for
                        // every question.
                        _passageBackdrop = _passageBackdrop ?? InitializeGraphic("passageBackdropShort");
                    }
                    else
                    {
                        _passageBackdrop = _passageBackdrop ?? InitializeGraphic("passageBackdropTall");

                        _listenButton = _listenButton ?? InitializeButtonSprite("listen", null, "listen_hi", _passageBackdrop);

                        // The listen handler is attached for each question and detached in
                        // OnInstructSignalAudioStopped when the question ends, so it is never
                        // attached twice at once.
                        _listenButton.Enable();

                        _listenButton.Pressed += OnListenPressed;
                    }

                    _progressDots.SafeDispose();
                    
                    // One dot per effect, one per cause and one for the signal word. For example,
                    // 2 effects and 1 cause give 4 dots: indexes 0 and 1 for effects, 2 for the
                    // cause and 3 for the signal.
                    _progressDots = _progressDotsFactory.Create(_questionData.EffectCount + _questionData.CauseCount + 1, 10);

                    StateManager.WaitFor(_progressDots.Download());

                    // Boxes are rebuilt because the cause and effect counts can differ between
                    // questions. Each new Box registers its media downloads with the state
                    // manager.
                    _causeBoxes.ForEach(x => x.SafeDispose());
                    _causeBoxes.Clear();
                    for (var i = 0; i < _questionData.CauseCount; i++)
                    {
                        _causeBoxes.Add(new Box(MediaSet, Factory, StateManager, "causeBox", "causeBox_hi"));
                    }

                    _effectBoxes.ForEach(x => x.SafeDispose());
                    _effectBoxes.Clear();
                    for (int i = 0; i < _questionData.EffectCount; i++)
                    {
                        _effectBoxes.Add(new Box(MediaSet, Factory, StateManager, "effectBox", "effectBox_hi"));
                    }

                    // A fresh draggable per question starts with the effect-phase handlers.
                    // Disposing the old one detaches the handlers it had on its own sprites.
                    _draggable.SafeDispose();
                    _draggable = new DraggableBox(MediaSet, Factory, StateManager, "draggableBox");
                    _draggable.Closed += OnDraggableClosedFromEffect;
                    _draggable.PressEnded += OnDraggableReleasedFromEffect;

                    _passageText.SafeDispose();
                    // The passage text is recreated, attached to the backdrop and given every raw
                    // selectable as a choice; pressing one runs OnChoicePressedFromEffect.
                    _passageText = _selectableTextFactory.Create(_questionData.Passage);
                    _passageText.ChangeParentTo(_passageBackdrop);
                    foreach (var selectable in _questionData.SelectablesRaw)
                    {
                        _passageText.AddChoice(selectable);
                    }

                    _passageText.Enable();
                    _passageText.ChoicePressed += OnChoicePressedFromEffect;
                    _passageText.HighlightChoiceWhenSelected = true;
                    _passageText.HighlightColor = TEXT_HIGHLIGHT_COLOR;

                    _highlighter.SafeDispose();
                    // Built last, because it needs both this question's passage audio and its new
                    // text object.
                    _highlighter = _audioSyncHighlighterFactory.Create(_passageAudio, _passageText.TextObject);
                    break;

                case 1:
                    // Open layout: short backdrop near the top, with the passage fitted to 720 by
                    // 80.
                    if (_isOpenLayout)
                    {
                        _passageBackdrop.Location = new Point(30, 180);
                        _passageText.Location = new Point(10, 5);
                        _passageText.TextObject.FontFamily = CLEAN_FONT;
                        _passageText.TextObject.Width = 720;
                        _passageText.TextObject.FitTextToHeight(80);

                        // Single requires exactly one cause box and one effect box here and throws
                        // otherwise. The cause box is centred on x 200 and the effect box on x
                        // 600, both 30 pixels below the backdrop's bottom edge.
                        _causeBoxes.Single().Location = new Point(200 - (_causeBoxes.Single().Width / 2), _passageBackdrop.Y + _passageBackdrop.Height + 30);

                        _effectBoxes.Single().Location = new Point(600 - (_effectBoxes.Single().Width / 2), _causeBoxes.Single().Location.Y);
                    }
                    else
                    {
                        _passageBackdrop.Location = new Point(10, 10);
                        _passageText.Location = new Point(10, 10);
                        _passageText.TextObject.FontFamily = CLEAN_FONT;
                        _passageText.TextObject.Width = 300;
                        _passageText.TextObject.FitTextToHeight(483);

                        // Tall layout: the passage column is on the left, cause boxes stack at x
                        // 340 and effect boxes at x 570, each column centred around y 265 by
                        // DistributeBoxes.
                        DistributeBoxes(_causeBoxes, 340);
                        DistributeBoxes(_effectBoxes, 570);
                    }

                    if (_listenButton != null)
                    {
                        // Right-aligns the button with the backdrop's width and centres it
                        // vertically on the backdrop's bottom edge, so half its height lies past
                        // that edge.
                        _listenButton.Location = new Point(_passageBackdrop.Width - _listenButton.Width, _passageBackdrop.Height - _listenButton.Height / 2);
                    }

                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);

                    NavBar.LegacyShow(false, false);

                    FadeInElements();

                    break;

                case 2:
                    // Plays the first effect prompt, registers the select-timeout prompt as the
                    // last instruction and highlights the effect boxes to show where answers go.
                    WaitForAudio(_effectFindAudios[0]);

                    AudioManager.SetLastInstruction(_effectSelectTimeoutAudio);

                    _effectBoxes.ForEach(x => x.Highlight());

                    break;

                case 3:
                    // Only the tall layout has a listen button. There the listen instruction plays
                    // first and the button flashes until the next interaction.
                    if (_listenButton != null)
                    {
                        WaitForAudio(_listenInstructAudio);

                        _listenButton.StartFlashing();
                    }

                    //Start the passage audio here. If there's a listen button, wait for that button to be pressed first.

                    break;

                case 4:
                    if (_listenButton != null)
                    {
                        _listenButton.StopFlashing();
                    }
                    else
                    {
                        // Without a listen button the passage plays at once; with one, the learner
                        // starts it through OnListenPressed.
                        AudioManager.Play(_passageAudio);
                    }

                    // The open layout waits 10 s plus the passage's TotalTime, so a TotalTime of
                    // 8000 gives 18000. The tall layout waits the 60 s long timeout because its
                    // passage has not been played yet.
                    EnableUserInput(_isOpenLayout ? SHORT_TIMEOUT + (int)_passageAudio.TotalTime : LONG_TIMEOUT);
                    
                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Plays the passage followed by the current phase's post-passage prompt, with input
        /// disabled in the meantime. In the effect and cause phases it first calls the matching
        /// Closed handler with null arguments, which puts away any open draggable and re-enables
        /// the choices. Post-passage audios are loaded only for grades other than third, and third
        /// grade is also the only grade without a listen button.
        /// </summary>
        private void OnListenPressed(object sender, PressEventArgs e)
        {
            var audioToPlay = new AudioSequence(_passageAudio);

            DisableUserInput(true);

            switch (StateManager.State)
            {
                case QUESTION_EFFECT_STATE:
                    audioToPlay.Audios.Add(_effectPostPassageAudio);
                    OnDraggableClosedFromEffect(null, null);
                    break;
                case QUESTION_CAUSE_STATE:
                    audioToPlay.Audios.Add(_causePostPassageAudio);
                    OnDraggableClosedFromCause(null, null);
                    break;
                case QUESTION_SIGNAL_STATE:
                    audioToPlay.Audios.Add(_signalPostPassageAudio);
                    break;
                default:
                    // Only the three question states attach this handler, so any other state
                    // reaching here throws.
                    throw new Exception(string.Format("Listen button pressed from unknown state: [{0}]", StateManager.State));
            }

            AudioManager.Play(audioToPlay);

            // Attached to the passage audio itself, not to the sequence, so input comes back when
            // the passage stops even if the post-passage prompt is still due. OnListenEnded
            // detaches itself on the first stop.
            _passageAudio.Stopped += OnListenEnded;
        }

        private void OnListenEnded(object sender, AudioEventArgs audioEventArgs)
        {
            _passageAudio.Stopped -= OnListenEnded;

            // 10 s in the open layout, 20 s in the tall one.
            EnableUserInput(_isOpenLayout ? SHORT_TIMEOUT : MEDIUM_TIMEOUT);
        }

        /// <summary>
        /// Shows the draggable centred on the backdrop, carrying the corrected form of the pressed
        /// raw choice. Further choice presses are disabled until the box is dropped on a target or
        /// closed. The drag-timeout prompt and a shorter timeout interval are set for the drag.
        /// </summary>
        private void OnChoicePressedFromEffect(object sender, ChoicePressEventArgs e)
        {
            // Backdrop midpoint minus half the box size; a midpoint of 400,300 and a 200 by 100
            // box put the box's corner at 300,250.
            _draggable.Location = _passageBackdrop.GetMidPoint() - new Point(_draggable.Width / 2, _draggable.Height / 2);

            _draggable.SetText(_questionData.GetCorrectedFromRawSelectable(e.ChoicePressed));

            _passageText.Disable();

            AudioManager.PlaySfx(_clickSfx, 0.5f);
            AudioManager.SetLastInstruction(_effectDragTimeoutAudio);

            TimeOutManager.ChangeInterval(_isOpenLayout ? SHORT_TIMEOUT : MEDIUM_TIMEOUT);
        }

        /// <summary>
        /// Handles a drop. Only a drop over exactly one effect box is judged, and any other drop
        /// sends the draggable back to the backdrop centre. A judged drop counts an attempt,
        /// re-enables and clears the choices and parks the draggable off screen. It then checks the
        /// carried text against the question's effects.
        /// </summary>
        private void OnDraggableReleasedFromEffect(object sender, PressEventArgs e)
        {
            // Intersects the sprites under the pointer with the effect boxes' sprites.
            // SingleOrDefault gives null when there is no match, that box's sprite for one match,
            // and throws for more than one.
            var effectBoxesUnderPoint = e.SpritesUnderPoint.AllSprites.Intersect(_effectBoxes.Select(x => x.ContainerSprite)).SingleOrDefault();

            if (effectBoxesUnderPoint != null)
            {
                //handle releasing over this box
                var box = _effectBoxes.Single(x => x.ContainerSprite == effectBoxesUnderPoint);

                _effectAttempts++;

                _passageText.Enable();
                _passageText.ClearSelections();
                _draggable.Location = new Point(-10000, -10000);

                // Correct when the corrected text is one of this question's effects.
                if (_questionData.Effects.Contains(_draggable.GetText()))
                {
                    //handle the correct option

                    if (_effectAttempts == 1)
                    {
                        //score this outcome if it's the first attempt to choose this option

                        if (!_scores.ContainsKey(EFFECT_SKILL_NAME))
                        {
                            _scores.Add(EFFECT_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                        }
                        _scores[EFFECT_SKILL_NAME].NumPossible++;
                        _scores[EFFECT_SKILL_NAME].NumCorrect++;

                        // The response number is one more than the responses already recorded for
                        // this skill across all questions. The option is the 1-based position of
                        // the answer in SelectablesCorrected, so the third entry gives 3 and a
                        // text not found gives 0.
                        var count = (short)(_scores[EFFECT_SKILL_NAME].Responses.Count + 1);
                        var option = (short)(_questionData.SelectablesCorrected.IndexOf(_draggable.GetText()) + 1);

                        _scores[EFFECT_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, count, option));
                    }

                    // Removes the answer from the choices by mapping the corrected text back to
                    // its raw form.
                    _passageText.RemoveChoice(_questionData.GetRawFromCorrectedSelectable(_draggable.GetText()));

                    _effectsFound++;

                    box.SetText(_draggable.GetText());

                    box.Unhighlight();
                    box.Disable();

                    

                    // After the increment, _effectsFound - 1 is the zero-based dot of this effect.
                    // The attempt count picks its status and reward colour, and then resets to 0
                    // for the next effect.
                    SetProgressDots(_progressDots, _effectsFound - 1, _effectAttempts, award: true);
                    _effectAttempts = 0;

                    DisableUserInput(true);

                    // Correct sound, a random praise line, and the prompt for the next effect
                    // unless this was the last one. OnInstructEffectAudioStopped continues once
                    // the sequence stops.
                    _endEffectSequence = new AudioSequence(_correctSfx, GetRandomPositive());

                    if (_effectsFound < _questionData.EffectCount)
                    {
                        _endEffectSequence.Audios.Add(_effectFindAudios[_effectsFound]);
                    }

                    AudioManager.Play(_endEffectSequence);

                    // Attached after Play; the handler detaches itself when it runs.
                    _endEffectSequence.Stopped += OnInstructEffectAudioStopped;

                    // Re-enables the listen button, which a second miss disables.
                    _listenButton?.Enable();
                }
                else
                {
                    //handle the incorrect option

                    if (_effectAttempts == 1)
                    {
                        //score this outcome if it's the first attempt to choose this option

                        if (!_scores.ContainsKey(EFFECT_SKILL_NAME))
                        {
                            _scores.Add(EFFECT_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                        }
                        _scores[EFFECT_SKILL_NAME].NumPossible++;

                        var count = (short)(_scores[EFFECT_SKILL_NAME].Responses.Count + 1);
                        var option = (short)(_questionData.SelectablesCorrected.IndexOf(_draggable.GetText()) + 1);

                        _scores[EFFECT_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, count, option));
                    }

                    // Marks the dot of the effect being sought with the status a right answer on
                    // the next try would earn: second-try after one miss, incorrect after two. No
                    // booster bit is awarded here.
                    SetProgressDots(_progressDots, _effectsFound, _effectAttempts + 1);

                    if (_effectAttempts == 1)
                    {
                        //first time getting it wrong
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _effectFirstIncorrectAudio));
                    }
                    else
                    {
                        //second time getting it wrong
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _effectSecondIncorrectAudio));

                        // On a second miss the choices shrink to the raw forms of effects not yet
                        // in any box, and each is highlighted to reveal the answer. The listen
                        // button is disabled as well.
                        var correctEffects =
                            _questionData.Effects
                                .Where(x => _effectBoxes.All(y => x != y.GetText()));

                        //remove the first one chosen (by canning the whole list)
                        _passageText.RemoveAllChoices();

                        // Selectables maps raw keys to corrected values; this keeps the raw keys
                        // whose corrected value is a remaining correct effect.
                        var choices = _questionData.Selectables.Where(x => correctEffects.Contains(x.Value)).Select(x => x.Key);

                        foreach (var choice in choices)
                        {
                            _passageText.AddChoice(choice);
                            _passageText.HighlightChoice(choice);
                        }

                        _listenButton?.Disable();
                    }

                    // The timeout prompt goes back to selecting, since the draggable is already
                    // parked.
                    AudioManager.SetLastInstruction(_effectSelectTimeoutAudio);
                }

            }
            else
            {
                //handle releasing away from any boxes

                _draggable.Location = _passageBackdrop.GetMidPoint() - new Point(_draggable.Width / 2, _draggable.Height / 2);
            }
        }

        /// <summary>
        /// Puts the draggable away without scoring, then re-enables and clears the choices.
        /// OnListenPressed also calls this with null arguments, which the method never reads.
        /// </summary>
        private void OnDraggableClosedFromEffect(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            AudioManager.SetLastInstruction(_effectSelectTimeoutAudio);

            _passageText.Enable();
            _passageText.ClearSelections();

            // After two or more misses, highlights the remaining correct effects again so the
            // revealed answer stays marked after ClearSelections.
            if (_effectAttempts >= 2)
            {
                var correctEffects =
                    _questionData.Effects.Where(x => _effectBoxes.All(y => x != y.GetText()));

                var choices = _questionData.Selectables.Where(x => correctEffects.Contains(x.Value)).Select(x => x.Key);

                foreach (var choice in choices)
                {
                    _passageText.HighlightChoice(choice);
                }
            }

            // Parks the box off screen rather than disposing it, so the same box is reused for the
            // next choice.
            _draggable.Location = new Point(-10000, -10000);
        }

        /// <summary>
        /// Runs when the correct-answer sequence stops. If every effect is found it moves to the
        /// cause phase. Otherwise it rebuilds the choices and enables input with the layout's
        /// shorter timeout.
        /// </summary>
        private void OnInstructEffectAudioStopped(object sender, AudioSequenceEventArgs e)
        {
            _endEffectSequence.Stopped -= OnInstructEffectAudioStopped;

            if (_effectsFound == _questionData.EffectCount)
            {
                //state is over

                GoToState(QUESTION_CAUSE_STATE);
            }
            else
            {
                //they haven't found all the effects yet

                //remove the chosen option
                _passageText.RemoveAllChoices();

                var allSelectables = _questionData.SelectablesRaw;
                // Rebuilt as every raw selectable minus the raw forms of texts already in any
                // effect or cause box. This also undoes the narrowed list left by a second miss.
                // For example, raw choices A, B and C with B's corrected text in an effect box
                // leave A and C.
                var usedSelectables = _effectBoxes.Union(_causeBoxes)
                                         .Where(x => !string.IsNullOrEmpty(x.GetText()))
                                         .Select(
                                             x => _questionData.GetRawFromCorrectedSelectable(x.GetText())).ToList();
                // Except keeps the order of SelectablesRaw, so the choices are re-added in passage
                // order.
                var notUsedSelectables = allSelectables.Except(usedSelectables).ToList();

                notUsedSelectables.ForEach(x => _passageText.AddChoice(x));

                EnableUserInput(_isOpenLayout ? SHORT_TIMEOUT : MEDIUM_TIMEOUT);
            }
        }

        /// <summary>
        /// Starts the cause phase of the same question. The draggable and choice handlers are
        /// swapped from the effect versions to the cause versions. The passage, boxes, dots and
        /// layout stay as they are. Then the first cause prompt plays, the cause boxes are
        /// highlighted and input is enabled.
        /// </summary>
        [State(QUESTION_CAUSE_STATE)]
        public void QuestionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _causesFound = 0;
                    _causeAttempts = 0;

                    // Removing before adding keeps exactly one handler set on the shared
                    // draggable.
                    _draggable.Closed -= OnDraggableClosedFromEffect;
                    _draggable.PressEnded -= OnDraggableReleasedFromEffect;

                    _draggable.Closed += OnDraggableClosedFromCause;
                    _draggable.PressEnded += OnDraggableReleasedFromCause;

                    _passageText.ChoicePressed -= OnChoicePressedFromEffect;
                    _passageText.ChoicePressed += OnChoicePressedFromCause;
                    // Clears the choice list and fills it again with every raw selectable.
                    _passageText.RemoveAllChoices();
                    foreach (var selectable in _questionData.SelectablesRaw)
                    {
                        _passageText.AddChoice(selectable);
                    }

                    break;

                case 1:
                    // Plays the first cause prompt and registers the cause select-timeout prompt
                    // as the last instruction.
                    WaitForAudio(_causeFindAudios[0]);

                    AudioManager.SetLastInstruction(_causeSelectTimeoutAudio);

                    _causeBoxes.ForEach(x => x.Highlight());

                    break;

                case 2:
                    // 10 s in the open layout, 20 s in the tall one.
                    EnableUserInput(_isOpenLayout ? SHORT_TIMEOUT : MEDIUM_TIMEOUT);
                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// Cause counterpart of OnChoicePressedFromEffect, using the cause drag-timeout prompt. It
        /// does not change the timeout interval.
        /// </summary>
        private void OnChoicePressedFromCause(object sender, ChoicePressEventArgs e)
        {
            _draggable.Location = _passageBackdrop.GetMidPoint() - new Point(_draggable.Width / 2, _draggable.Height / 2);

            _draggable.SetText(_questionData.GetCorrectedFromRawSelectable(e.ChoicePressed));

            _passageText.Disable();

            AudioManager.PlaySfx(_clickSfx, 0.5f);
            // Registers the cause drag-timeout prompt as the last instruction while the draggable
            // is open.
            AudioManager.SetLastInstruction(_causeDragTimeoutAudio);
        }

        /// <summary>
        /// Cause counterpart of OnDraggableReleasedFromEffect. Only a drop over one cause box is
        /// judged, so a drop on an effect box just sends the draggable back. Dots are indexed after
        /// all the effects.
        /// </summary>
        private void OnDraggableReleasedFromCause(object sender, PressEventArgs e)
        {
            // As in the effect handler, more than one matching box would make SingleOrDefault
            // throw.
            var causeBoxesUnderPoint = e.SpritesUnderPoint.AllSprites.Intersect(_causeBoxes.Select(x => x.ContainerSprite)).SingleOrDefault();

            if (causeBoxesUnderPoint != null)
            {
                //handle releasing over this box
                var box = _causeBoxes.Single(x => x.ContainerSprite == causeBoxesUnderPoint);

                _causeAttempts++;

                _passageText.Enable();
                _passageText.ClearSelections();
                _draggable.Location = new Point(-10000, -10000);

                // Correct when the corrected text is one of this question's causes.
                if (_questionData.Causes.Contains(_draggable.GetText()))
                {
                    //handle the correct option

                    if (_causeAttempts == 1)
                    {
                        //score this outcome if it's the first attempt to choose this option

                        if (!_scores.ContainsKey(CAUSE_SKILL_NAME))
                        {
                            _scores.Add(CAUSE_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                        }
                        _scores[CAUSE_SKILL_NAME].NumPossible++;
                        _scores[CAUSE_SKILL_NAME].NumCorrect++;

                        var count = (short)(_scores[CAUSE_SKILL_NAME].Responses.Count + 1);
                        var option = (short)(_questionData.SelectablesCorrected.IndexOf(_draggable.GetText()) + 1);

                        _scores[CAUSE_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, count, option));
                    }

                    _passageText.RemoveChoice(_questionData.GetRawFromCorrectedSelectable(_draggable.GetText()));

                    _causesFound++;

                    box.SetText(_draggable.GetText());

                    box.Unhighlight();
                    box.Disable();

                    // The dot index counts past the effects. With 2 effects, the first cause found
                    // gives 2 + 1 - 1 = 2.
                    SetProgressDots(_progressDots, _effectsFound + _causesFound - 1, _causeAttempts, award: true);
                    _causeAttempts = 0;

                    DisableUserInput(true);

                    _endCauseSequence = new AudioSequence(_correctSfx, GetRandomPositive());

                    if (_causesFound < _questionData.CauseCount)
                    {
                        _endCauseSequence.Audios.Add(_causeFindAudios[_causesFound]);
                    }

                    AudioManager.Play(_endCauseSequence);

                    _endCauseSequence.Stopped += OnInstructCauseAudioStopped;

                    _listenButton?.Enable();
                }
                else
                {
                    //handle the incorrect option

                    if (_causeAttempts == 1)
                    {
                        //score this outcome if it's the first attempt to choose this option

                        if (!_scores.ContainsKey(CAUSE_SKILL_NAME))
                        {
                            _scores.Add(CAUSE_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                        }
                        _scores[CAUSE_SKILL_NAME].NumPossible++;

                        var count = (short)(_scores[CAUSE_SKILL_NAME].Responses.Count + 1);
                        var option = (short)(_questionData.SelectablesCorrected.IndexOf(_draggable.GetText()) + 1);

                        _scores[CAUSE_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, count, option));
                    }

                    // The dot of the cause being sought, for example 2 with 2 effects and no
                    // causes found yet, marked with the status it would earn on the next try.
                    SetProgressDots(_progressDots, _effectsFound + _causesFound, _causeAttempts + 1);

                    if (_causeAttempts == 1)
                    {
                        //first time getting it wrong
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _causeFirstIncorrectAudio));
                    }
                    else
                    {
                        //second time getting it wrong
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _causeSecondIncorrectAudio));

                        // On a second miss only the causes not yet in a cause box stay as choices,
                        // each highlighted.
                        var correctCauses =
                            _questionData.Causes.Where(x => _causeBoxes.All(y => x != y.GetText()));

                        //remove the first one chosen (by canning the whole list)
                        _passageText.RemoveAllChoices();

                        var choices = _questionData.Selectables.Where(x => correctCauses.Contains(x.Value)).Select(x => x.Key);

                        foreach (var choice in choices)
                        {
                            _passageText.AddChoice(choice);
                            _passageText.HighlightChoice(choice);
                        }

                        // Disabled until the next correct cause re-enables it.
                        _listenButton?.Disable();
                    }

                    AudioManager.SetLastInstruction(_causeSelectTimeoutAudio);
                }

            }
            else
            {
                //handle releasing away from any boxes

                _draggable.Location = _passageBackdrop.GetMidPoint() - new Point(_draggable.Width / 2, _draggable.Height / 2);
            }
        }

        /// <summary>
        /// Cause counterpart of OnDraggableClosedFromEffect. It also serves OnListenPressed, which
        /// calls it with null arguments.
        /// </summary>
        private void OnDraggableClosedFromCause(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            AudioManager.SetLastInstruction(_causeSelectTimeoutAudio);

            _passageText.Enable();
            _passageText.ClearSelections();

            // Keeps the revealed causes highlighted after the selections are cleared.
            if (_causeAttempts >= 2)
            {
                var correctCauses =
                    _questionData.Causes.Where(x => _causeBoxes.All(y => x != y.GetText()));

                var choices = _questionData.Selectables.Where(x => correctCauses.Contains(x.Value)).Select(x => x.Key);

                foreach (var choice in choices)
                {
                    _passageText.HighlightChoice(choice);
                }
            }

            _draggable.Location = new Point(-10000, -10000);
        }

        /// <summary>
        /// Runs when the correct-cause sequence stops. It moves to the signal phase once every
        /// cause is found, otherwise it rebuilds the choices and enables input.
        /// </summary>
        private void OnInstructCauseAudioStopped(object sender, AudioSequenceEventArgs e)
        {
            _endCauseSequence.Stopped -= OnInstructCauseAudioStopped;

            if (_causesFound == _questionData.CauseCount)
            {
                //state is over
                GoToState(QUESTION_SIGNAL_STATE);
            }
            else
            {
                //they haven't found all the causes yet

                //remove the chosen option
                _passageText.RemoveAllChoices();

                // Same rebuild as after an effect: all raw selectables minus those whose corrected
                // text sits in any box.
                var allSelectables = _questionData.SelectablesRaw;
                var usedSelectables = _effectBoxes.Union(_causeBoxes)
                                         .Where(x => !string.IsNullOrEmpty(x.GetText()))
                                         .Select(
                                             x => _questionData.GetRawFromCorrectedSelectable(x.GetText())).ToList();
                var notUsedSelectables = allSelectables.Except(usedSelectables).ToList();

                notUsedSelectables.ForEach(x => _passageText.AddChoice(x));

                EnableUserInput(_isOpenLayout ? SHORT_TIMEOUT : MEDIUM_TIMEOUT);
            }
        }

        /// <summary>
        /// Final phase of a question. The cause handlers come off the draggable, which is not used
        /// here, and the choice list is replaced by the signal words. The signal prompt plays and
        /// input is enabled.
        /// </summary>
        [State(QUESTION_SIGNAL_STATE)]
        public void QuestionSignalState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _signalAttempts = 0;
                    
                    _draggable.Closed -= OnDraggableClosedFromCause;
                    _draggable.PressEnded -= OnDraggableReleasedFromCause;

                    _passageText.ChoicePressed -= OnChoicePressedFromCause;
                    _passageText.ChoicePressed += OnChoicePressedFromSignal;

                    _passageText.RemoveAllChoices();

                    // Each signal word gets an occurrence number equal to the copies of it already
                    // added plus one. Two entries of "if" become occurrences 1 and 2 and can be
                    // removed one at a time.
                    foreach (var safeChoice in _questionData.SelectableSignals)
                    {
                        _passageText.AddChoice(safeChoice, _passageText.GetChoices().Count(x => x == safeChoice) + 1, true);
                    }

                    // Toggle is set on the passage text for signal selection.
                    _passageText.Toggle = true;

                    break;

                case 1:
                    WaitForAudio(_signalFindAudio);

                    AudioManager.SetLastInstruction(_signalTimeoutAudio);

                    break;

                case 2:
                    EnableUserInput(_isOpenLayout ? SHORT_TIMEOUT : MEDIUM_TIMEOUT);
                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }

        /// <summary>
        /// A tap is judged directly, with no drag. A word in CorrectSignals scores, awards the
        /// signal dot and plays praise, and then OnInstructSignalAudioStopped ends the question. A
        /// wrong word plays feedback. On the second miss only the correct signals remain, each
        /// highlighted.
        /// </summary>
        private void OnChoicePressedFromSignal(object sender, ChoicePressEventArgs e)
        {
            _signalAttempts++;

            // Removes only the tapped occurrence, so other copies of the same word stay choosable.
            _passageText.RemoveChoice(e.ChoicePressed, e.ChoiceOccurrence);

            // Matching is by word text, so any occurrence of a correct word counts.
            if (_questionData.CorrectSignals.Contains(e.ChoicePressed))
            {
                if (_signalAttempts == 1)
                {
                    //score this outcome if it's the first attempt to choose this option

                    if (!_scores.ContainsKey(SIGNAL_SKILL_NAME))
                    {
                        _scores.Add(SIGNAL_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                    }
                    _scores[SIGNAL_SKILL_NAME].NumPossible++;
                    _scores[SIGNAL_SKILL_NAME].NumCorrect++;

                    var count = (short)(_scores[SIGNAL_SKILL_NAME].Responses.Count + 1);
                    // The option is the 1-based position of the word in SelectableSignals; for a
                    // repeated word IndexOf gives its first position.
                    var option = (short)(_questionData.SelectableSignals.IndexOf(e.ChoicePressed) + 1);

                    _scores[SIGNAL_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, count, option));
                }

                SetProgressDots(_progressDots, _effectsFound + _causesFound, _signalAttempts, award: true);

                DisableUserInput(true);

                _endSignalSequence = new AudioSequence(_correctSfx, GetRandomPositive());

                AudioManager.Play(_endSignalSequence);

                _endSignalSequence.Stopped += OnInstructSignalAudioStopped;

                //highlight the other. 
                //this one ensures that the choice gets highlighted after the correct answer gets revealed
                //it's kinda hacky, but it works around a problem where only one gets highlighted because the correct answer revelation auto unhighlights
                //the one that the user answered
                var otherChoice = e.ChoicePressed.ToLower() == "if" ? "then" : (e.ChoicePressed.ToLower() == "then" ? "if" : "");

                // otherChoice pairs "if" with "then" and "then" with "if", ignoring case, so
                // tapping "Then" highlights "if". Any other word gives an empty string, and
                // nothing more is highlighted.
                if (!string.IsNullOrEmpty(otherChoice))
                {
                    _passageText.TextObject.HighlightText(otherChoice, ignoreCase: true);
                }
            }
            else
            {
                if (_signalAttempts == 1)
                {
                    //score this outcome if it's the first attempt to choose this option

                    if (!_scores.ContainsKey(SIGNAL_SKILL_NAME))
                    {
                        _scores.Add(SIGNAL_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                    }
                    _scores[SIGNAL_SKILL_NAME].NumPossible++;

                    var count = (short)(_scores[SIGNAL_SKILL_NAME].Responses.Count + 1);
                    var option = (short)(_questionData.SelectableSignals.IndexOf(e.ChoicePressed) + 1);

                    _scores[SIGNAL_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, count, option));
                }

                // The signal dot sits after every effect and cause dot and is marked with the
                // projected status; no booster bit is awarded.
                SetProgressDots(_progressDots, _effectsFound + _causesFound, _signalAttempts + 1);

                if (_signalAttempts == 1)
                {
                    //first time getting it wrong

                    AudioManager.Play(new AudioSequence(_incorrectSfx, _signalFirstIncorrectAudio));
                }
                else
                {
                    //second time getting it wrong

                    AudioManager.Play(new AudioSequence(_incorrectSfx, _signalSecondIncorrectAudio));

                    // The second miss leaves only the correct signals, each re-added as occurrence
                    // 1 and highlighted.
                    _passageText.ClearSelections();

                    //remove the first one chosen (by canning the whole list)
                    _passageText.RemoveAllChoices();

                    foreach (var correctSafeChoice in _questionData.CorrectSignals)
                    {
                        _passageText.AddChoice(correctSafeChoice, 1, true);
                        _passageText.HighlightChoice(correctSafeChoice);
                    }

                    _listenButton?.Disable();
                }
            }
        }

        /// <summary>
        /// Ends the question. It disables the passage, detaches the signal and listen handlers
        /// attached for this question, and detaches itself from the sequence. Then it goes to the
        /// outro or back to QuestionEffectState.
        /// </summary>
        private void OnInstructSignalAudioStopped(object sender, AudioSequenceEventArgs e)
        {
            _passageText.Disable();
            _passageText.ChoicePressed -= OnChoicePressedFromSignal;

            if (_listenButton != null)
            {
                _listenButton.Disable();
                _listenButton.Pressed -= OnListenPressed;
            }

            _endSignalSequence.Stopped -= OnInstructSignalAudioStopped;

            // The outro follows the last index; with 3 questions that is after index 2.
            GoToState(_questionNumber == _allData.Questions.Count - 1 ? OUTRO_STATE : QUESTION_EFFECT_STATE);
        }

        /// <summary>
        /// Loads the closing prompt and submits the accumulated scores in case 0. Case 1 enables
        /// input, plays the prompt and enables the forward button.
        /// </summary>
        [State(OUTRO_STATE)]
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _clickLetsGoAudio = InitializeAudio("clickLetsGo");

                    // Every skill entry created during the questions is submitted here in one
                    // call.
                    SetPercentageScoresData(_scores);

                    break;

                case 1:
                    EnableUserInput();

                    AudioManager.PlayInstruction(_clickLetsGoAudio);

                    NavBar.EnableButton(NavBarButton.Forward);

                    NavBar.LegacyShow(false, false);

                    break;

                default:
                    StateManager.RepeatInteraction();

                    break;
            }
        }
        #endregion


        #region Helper methods

        /// <summary>
        /// Every state change goes through here so input is disabled first; the next state enables
        /// it again when it is ready.
        /// </summary>
        private void GoToState(int state)
        {
            DisableUserInput(true);

            StateManager.GoToState(state);
        }

        /// <summary>
        /// Hides the scene by fading the cover in over 500 ms after an optional delay. When wait is
        /// true, the fade is registered with StateManager.WaitFor.
        /// </summary>
        private void FadeOutElements(int delayMs = 0, bool wait = true)
        {
            var fadebleElements = _fadeGraphic;

            var fade = fadebleElements.FadeIn(FADE_TIME, delayMs);

            if (wait)
            {
                StateManager.WaitFor(fade);
            }
        }

        /// <summary>
        /// Reveals the scene by fading the cover out, the reverse of FadeOutElements.
        /// </summary>
        private void FadeInElements(int delayMs = 0, bool wait = true)
        {
            var fadebleElements = _fadeGraphic;

            var fade = fadebleElements.FadeOut(FADE_TIME, delayMs);

            if (wait)
            {
                StateManager.WaitFor(fade);
            }
        }

        /// <summary>
        /// Calls SafeDispose on each argument in the order given.
        /// </summary>
        private static void DisposeMany(params IDisposable[] disposables)
        {
            foreach (var disposable in disposables)
            {
                disposable.SafeDispose();
            }
        }

        /// <summary>
        /// Loads positiveStatement1, positiveStatement2 and positiveStatement3 into the three slots
        /// of _randomPositives.
        /// </summary>
        private void InitializeRandomPositives()
        {
            for (int i = 0; i < _randomPositives.Length; i++)
            {
                _randomPositives[i] = InitializeAudio("positiveStatement" + (i + 1));
            }
        }

        /// <summary>
        /// Picks a slot with Random called on the array length.
        /// </summary>
        private IAudio GetRandomPositive()
        {
            return _randomPositives[Random(_randomPositives.Length)];
        }

        /// <summary>
        /// Stacks boxes in one column at x, 5 pixels apart, centred around y 265. All boxes are
        /// taken to be as tall as the first. First throws on an empty collection.
        /// </summary>
        private static void DistributeBoxes(ICollection<Box> boxes, int x)
        {
            var boxHeight = (int)boxes.First().Height;
            var halfCount = boxes.Count / 2;

            if (boxes.Count % 2 == 0)
            {
                // Even count: 2 boxes 100 high give y = 265 - (105 - 2) = 162, so the boxes sit at
                // 162 and 267 and span 162 to 367 around 265.
                var y = 265 - ((halfCount * (boxHeight + 5)) - 2);
                foreach (var b in boxes)
                {
                    b.Location = new Point(x, y);
                    y += boxHeight + 5;
                }
            }
            else
            {
                // Odd count: 3 boxes 100 high give y = 265 - (105 + 50) = 110, so the boxes sit at
                // 110, 215 and 320, and the middle one is centred on 265.
                var y = 265 - ((halfCount * (boxHeight + 5)) + (boxHeight / 2));
                foreach (var b in boxes)
                {
                    b.Location = new Point(x, y);
                    y += boxHeight + 5;
                }
            }
        }

        /// <summary>
        /// Maps an attempt count to a dot status: 1 is correct, 2 is correct on the second try, and
        /// 3 or more is incorrect. When award is true it also adds a green, yellow or red booster
        /// bit to match. Only the handlers for correct answers pass award.
        /// </summary>
        private void SetProgressDots(IProgressDots dots, int index, int attempts, bool award = false)
        {
            switch (attempts)
            {
                case 0:
                    // Callers pass at least 1: correct paths pass the incremented count and wrong
                    // paths pass the count plus one.
                    throw new Exception("Should be impossible to set progress dots on 0 attempts.");
                case 1:
                    dots.SetStatus(ProgressStatus.Correct, index);
                    if (award)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }
                    break;
                case 2:
                    dots.SetStatus(ProgressStatus.CorrectSecondTry, index);
                    if (award)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                    }
                    break;
                default:
                    dots.SetStatus(ProgressStatus.Incorrect, index);
                    if (award)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called at the start of each question. Find prompts are topped up to this question's
        /// counts. For example, a first question with 2 effects loads effectFind1 and effectFind2,
        /// and a later one with 3 adds only effectFind3. The other grade audios load once.
        /// </summary>
        private void LoadGradeAudios()
        {
            // Starts at the current list length so earlier prompts are not loaded again.
            for (var i = _effectFindAudios.Count; i < _questionData.EffectCount; i++)
            {
                _effectFindAudios.Add(InitializeAudio("effectFind" + (i + 1) + _gradeSuffix));
            }

            for (var i = _causeFindAudios.Count; i < _questionData.CauseCount; i++)
            {
                _causeFindAudios.Add(InitializeAudio("causeFind" + (i + 1) + _gradeSuffix));
            }

            // The one-time load is gated by _loadedGradeAudios.
            if (!_loadedGradeAudios)
            {
                _effectFirstIncorrectAudio = InitializeAudio("effectFirstIncorrect" + _gradeSuffix);
                _effectSecondIncorrectAudio = InitializeAudio("effectSecondIncorrect" + _gradeSuffix);
                _effectSelectTimeoutAudio = InitializeAudio("effectSelectTimeout" + _gradeSuffix);
                _effectDragTimeoutAudio = InitializeAudio("effectDragTimeout" + _gradeSuffix);

                _causeFirstIncorrectAudio = InitializeAudio("causeFirstIncorrect" + _gradeSuffix);
                _causeSecondIncorrectAudio = InitializeAudio("causeSecondIncorrect" + _gradeSuffix);
                _causeSelectTimeoutAudio = InitializeAudio("causeSelectTimeout" + _gradeSuffix);
                _causeDragTimeoutAudio = InitializeAudio("causeDragTimeout" + _gradeSuffix);

                _signalFindAudio = InitializeAudio("signalFind" + _gradeSuffix);
                _signalFirstIncorrectAudio = InitializeAudio("signalFirstIncorrect" + _gradeSuffix);
                _signalSecondIncorrectAudio = InitializeAudio("signalSecondIncorrect" + _gradeSuffix);
                _signalTimeoutAudio = InitializeAudio("signalTimeout" + _gradeSuffix);

                _listenInstructAudio = InitializeAudio("listen");

                //3rd doesn't have a post-passage
                if (_gradeSuffix != "_3rd")
                {
                    _effectPostPassageAudio = InitializeAudio("effectPostPassage" + _gradeSuffix);
                    _causePostPassageAudio = InitializeAudio("causePostPassage" + _gradeSuffix);
                    _signalPostPassageAudio = InitializeAudio("signalPostPassage" + _gradeSuffix);
                }

                _loadedGradeAudios = true;
            }
        }
        /// <summary>
        /// Set once the one-time grade audios are loaded; the find prompts are handled outside this
        /// gate.
        /// </summary>
        private bool _loadedGradeAudios;

        #endregion

        #region Classes (boxes and draggable boxes)

        /// <summary>
        /// A box graphic with an optional highlight image and a text label. The constructor
        /// registers the downloads of both graphics with the state manager's WaitFor. Dispose
        /// disposes only the container sprite.
        /// </summary>
        protected class Box : IDisposable
        {
            protected readonly IText Text;

            public Box(IMediaSet mediaSet, IFactory factory, IStateManager stateManager, string boxMediaName, string boxMediaHighlightName = "")
            {
                ContainerSprite = factory.GraphicFactory.Create(mediaSet, boxMediaName);
                
                if (!string.IsNullOrEmpty(boxMediaHighlightName))
                {
                    var highlightSprite = factory.GraphicFactory.Create(mediaSet, boxMediaHighlightName, ContainerSprite);
                    // The highlight image is a child of the container, moved 15 pixels up and to
                    // the left of its origin.
                    highlightSprite.Location += new Point(-15, -15);
                    ContainerSprite.HighlightSprite = highlightSprite;
                    stateManager.WaitFor(highlightSprite.Download());
                }

                ContainerSprite.Enable();
                
                // The container's download is registered after the highlight's.
                stateManager.WaitFor(ContainerSprite.Download());

                // An empty label, so GetText returns empty until a correct answer is set; the
                // activity uses that to tell filled boxes from empty ones.
                Text = factory.TextFactory.Create("", ContainerSprite);
                Text.FontFamily = CLEAN_FONT;
                Text.Location = new Point(10, 50);
            }

            public IGraphic ContainerSprite { get; set; }

            public Point Location
            {
                get { return ContainerSprite.Location; }
                set { ContainerSprite.Location = value; }
            }

            public double Width
            {
                get { return ContainerSprite.Width; }
            }

            public double Height
            {
                get { return ContainerSprite.Height; }
            }

            public string GetText()
            {
                return Text.GetText();
            }

            /// <summary>
            /// Sets font size 24 and sizes the label from its own offsets: width is the box width
            /// minus twice X, and the height limit is the box height minus Y and X. A 200 by 150
            /// box with the label at 10,50 gives 180 wide and 90 high, and the text is then
            /// centred.
            /// </summary>
            public void SetText(string text)
            {
                Text.SetText(text);
                Text.FontSize = 24;
                Text.Width = ContainerSprite.Width - (Text.X * 2);
                Text.FitTextToHeight(ContainerSprite.Height - Text.Y - Text.X);

                Text.Center();
            }

            public void Highlight()
            {
                ContainerSprite.Highlight();
            }

            public void Unhighlight()
            {
                ContainerSprite.Unhighlight();
            }

            public virtual void Enable()
            {
                ContainerSprite.Enable();
            }

            public virtual void Disable()
            {
                ContainerSprite.Disable();
            }

            public virtual void Dispose()
            {
                ContainerSprite.Dispose();
            }
        }

        /// <summary>
        /// A Box that can be dragged, with a close sprite near its top right. The container's
        /// press-end and the close sprite's press are forwarded to the PressEnded and Closed
        /// events, which the activity swaps between phases.
        /// </summary>
        protected class DraggableBox : Box
        {
            private readonly IGraphic _closeSprite;
            private EventHandler<PressEventArgs> _pressEnded;
            private EventHandler<PressEventArgs> _closePressed;

            public event EventHandler<PressEventArgs> PressEnded
            {
                add
                {
                    _pressEnded += value;
                }
                remove
                {
                    // Removal is skipped while no handler is attached.
                    if (_pressEnded != null) _pressEnded -= value; ;
                }
            }

            public event EventHandler<PressEventArgs> Closed
            {
                add
                {
                    _closePressed += value;
                }
                remove
                {
                    if (_closePressed != null) _closePressed -= value; ;
                }
            }

            public DraggableBox(IMediaSet mediaSet, IFactory factory, IStateManager stateManager, string boxMediaName, string boxMediaHighlightName = "")
                : base(mediaSet, factory, stateManager, boxMediaName, boxMediaHighlightName)
            {
                // Dragging is turned on for the container sprite, and its press-end is forwarded
                // through OnPressEnded.
                ContainerSprite.Dragging.IsEnabled = true;

                ContainerSprite.PressEnded += OnPressEnded;

                Text.Enable();
                // The label is enabled with PassthroughEvents set, so presses on the text reach
                // the container.
                Text.PassthroughEvents = true;

                _closeSprite = factory.GraphicFactory.Create(mediaSet, "draggableBoxClose", ContainerSprite);
                // The close sprite sits 20 pixels left of the right edge and 10 pixels above the
                // top; a 200-wide box puts it at 180,-10.
                _closeSprite.Location = new Point(ContainerSprite.Width - 20, -10);

                _closeSprite.Enable();
                _closeSprite.Pressed += OnClosePressed;

                stateManager.WaitFor(_closeSprite.Download());
            }

            public override void Enable()
            {
                base.Enable();
                _closeSprite.Enable();
            }

            public override void Disable()
            {
                base.Disable();
                _closeSprite.Disable();
            }

            /// <summary>
            /// Detaches the forwarding handlers from the sprites before the base class disposes the
            /// container. The close sprite is a child of the container and is not disposed
            /// separately here.
            /// </summary>
            public override void Dispose()
            {
                ContainerSprite.PressEnded -= OnPressEnded;
                _closeSprite.Pressed -= OnClosePressed;

                base.Dispose();
            }

            /// <summary>
            /// Forwards a release of the container to PressEnded subscribers with the original
            /// sender and arguments.
            /// </summary>
            private void OnPressEnded(object sender, PressEventArgs e)
            {
                _pressEnded.RaiseEvent(sender, e);
            }

            /// <summary>
            /// Forwards a press on the close sprite to Closed subscribers with the original sender
            /// and arguments.
            /// </summary>
            private void OnClosePressed(object sender, PressEventArgs e)
            {
                _closePressed.RaiseEvent(sender, e);
            }
        }
        #endregion
    }
}
