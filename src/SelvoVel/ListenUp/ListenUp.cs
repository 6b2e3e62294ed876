/*
 * Runs a listening-comprehension activity as a state machine: each [State] method switches on
 * StateManager.Interaction, does one step per interaction, and uses WaitFor to hold the next step
 * until audio, fades or slides finish. Introduction loads the saved jewels, scoring, random
 * animations and progress dots, then routes by DataSet to a modeled example (1, 3, 5), picture
 * questions (1 to 6) or passage questions with text answers (7 to 9). Press handlers update the
 * shared _attempts entry for _questionNum, score the response, and move to Correct, to NotRight
 * for one retry, or to a forced-correct state after a second miss. Correct opens the treasure
 * doors a step, hands out a booster bit and leads to the next unfinished question until
 * AllQuestionsDone; then Reward checks the 75 percent threshold and Finale saves the pass flag and
 * score. An animation state can be entered from several states and returns to the state and
 * interaction saved in _animationReturnState and _animationReturnInteraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ProductFeatureAttribute = ValneRex.Attributes.ProductFeatureAttribute;

namespace SelvoVel.ListenUp
{
    /// <summary>
    /// The class runs as a set of numbered states. Each [State] method is called with
    /// StateManager.Interaction set to the current step. Most end in a default case that repeats
    /// the interaction, and a state sits there while it waits for a press handler to call
    /// GoToState.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Alpha)]
    [ProductFeature(Product.Vocabulary)]
    public class ListenUp : Activity
    {
        #region "initial setup variables"

        /// <summary>
        /// _orig is the resting location for the full-screen layers, the doors, the left jewels and
        /// both boxes. SlideDoorsAndJewelsBackToClosed also returns the doors to this point.
        /// </summary>
        private readonly Point _orig = new Point(0, 0);
        /// <summary>
        /// _startPos and _endPos are used only by the gecko animation. It is placed at _endPos,
        /// slides up to _startPos, then slides back down to _endPos.
        /// </summary>
        private readonly Point _startPos = new Point(0, 225);
        private readonly Point _endPos = new Point(0, 350);
        /// <summary>
        /// The icon box starts 300 below its resting place and slides to _orig at the end of the
        /// introduction, and Reward slides it back here. The sentence box starts 100 above and is
        /// slid in on the first question of datasets 7 to 9.
        /// </summary>
        private readonly Point _iconBoxInitial = new Point(0, 300);
        private readonly Point _sentenceBoxInitial = new Point(0, -100);

        /// <summary>
        /// _setup and _setup2 guard the one-time creation of _attempts and shared audio in states 4
        /// and 5. Case 0 of those states otherwise runs again on every question and on every return
        /// from Correct or NotRight.
        /// </summary>
        private bool _setup = true;
        private bool _setup2 = true;
        /// <summary>
        /// Stays true until the first passage of the run has played, so only that passage is
        /// introduced with firstPass. Later passages use nextPass.
        /// </summary>
        private bool _comingFromState1 = true;
        private bool _finishUp = true;
        /// <summary>
        /// -1 means no question has been picked yet. GetNextQuestion steps from it to 0, and
        /// TargetGraphic_Pressed uses it to tell the unscored modeling press from a scored one.
        /// </summary>
        private int _questionNum = -1;

        #endregion

        #region "states"

        /// <summary>
        /// These numbers are what the [State] attributes register and what GoToState takes. Their
        /// order does not follow the flow; for example, IAnimation is 10 and Finale is 12.
        /// </summary>
        private const int Introduction = 1;
        private const int ModelingPart1 = 2;
        private const int ModelingCorrectClicked = 3;
        private const int ListenAndAnswerDatasets1To6 = 4;
        private const int ListenAndAnswerDatasets7To9 = 5;
        private const int Correct = 6;
        private const int ForceCorrectDatasets1To6 = 7;
        private const int ForceCorrectDatasets7To9 = 8;
        private const int Reward = 9;
        private const int IAnimation = 10;
        private const int NotRight = 11;
        private const int Finale = 12;

        #endregion

        #region "other variables"

        /// <summary>
        /// Index 0 is the checkmark for the target answer, and 1 and 2 are for the distractors. All
        /// three are disposed and rebuilt for each question in state 5, case 12.
        /// </summary>
        private IGraphic[] _checkMarkGraphics;
        /// <summary>
        /// Built in state 5, case 1 from the question's PassInfo. The three answer audios line up
        /// with the target and the two distractor texts, and each plays when the learner presses
        /// that text.
        /// </summary>
        private string[] _answerAudios;
        private IAudio[] _answerOptionAudios;
        private IAnimation _randomAnimation;
        private IGraphic _animationGraphic;
        private IGraphic _questionBar;
        private IAudio _randomAudio;

        /// <summary>
        /// After shuffling, index 0 is used by the opening animation, index 1 by the animation
        /// before a question and index 2 by the animation after a correct answer. Each animation
        /// type therefore fills one role per run.
        /// </summary>
        private string[] _animationStrings;
        /// <summary>
        /// A shuffled permutation of 0, 1 and 2 from GenerateRandoms. Entry 0 places the target and
        /// entries 1 and 2 place the distractors, so no two share a column.
        /// </summary>
        private int[] _randomIconNums;

        /// <summary>
        /// Per-question flags, indexed by _questionNum, each marking the one question where an
        /// extra animation plays. The first two arrays trigger it before a question in datasets 1
        /// to 6 and 7 to 9, and the third after a correct answer.
        /// </summary>
        private bool[] _animationBoolsLowerDatasets;
        private bool[] _animationBoolsUpperDatasets;
        private bool[] _animationBoolsSuccess;

        /// <summary>
        /// Counts target choices on any scored attempt. Because it is a double, the division in
        /// ScoreIsNotProficient stays in floating point.
        /// </summary>
        private double _numCorrect;
        private string _passInfo;
        /// <summary>
        /// _animationStringsNum picks the animation from _animationStrings, and the two return
        /// fields tell Animation_State where to resume when it finishes.
        /// </summary>
        private int _animationStringsNum;
        private int _animNum;
        private int _animationReturnState;
        private int _animationReturnInteraction; 
        /// <summary>
        /// Set once in the constructor. It sizes _attempts and the progress dots and is the wrap
        /// point in GetNextQuestion.
        /// </summary>
        private readonly int _numberOfQuestions = 0;
        private const int NumberOfDatasets = 9;
        /// <summary>
        /// These match the interaction numbers that state 5 jumps to: 7 for the slowed replay on a
        /// retry, and 9 to skip past that replay on a first pass.
        /// </summary>
        private const int Datasets7To9SlowSentenceInteraction = 7;
        private const int Datasets7To9SkipSlowSentenceInteraction = 9;
        /// <summary>
        /// The width of the room (the screen) in pixels; its thirds are 267 wide.
        /// </summary>
        private const int RoomWidth = 800;
        /// <summary>
        /// Three answer choices per question. The jewel arrays use NumberOfIcons + 2, giving five
        /// slots on each door.
        /// </summary>
        private const int NumberOfIcons = 3;
        /// <summary>
        /// Icons and answer texts share one row, with the texts 15 higher than the icons. The
        /// checkmarks are placed 10 below their texts.
        /// </summary>
        private const int IconYpos = 372;
        private const int TextYpos = 357;
        /// <summary>
        /// Besides fades, FadeInTime is also the duration for several slides and for the speaker
        /// fades. FadeOutTime is used to hide icons and distractors.
        /// </summary>
        private const float FadeInTime = 500f;
        private const float FadeOutTime = 250f;
        /// <summary>
        /// Door moves and the treasure mask fades share DoorSlideTime, so the doors, jewels and
        /// mask move together.
        /// </summary>
        private const float DoorSlideTime = 1750f;
        /// <summary>
        /// The distance each door moves per rewarded answer. In dataset 1, the modeling reward plus
        /// six questions answered in one or two tries would move each door 7 × 57 = 399 from its
        /// start. Datasets 7 to 9 move 40 a step.
        /// </summary>
        private const double DoorSlideDistanceUpperDatasets = 40;
        private const double DoorSlideDistanceLowerOddDatasets = 57;
        private const double DoorSlideDistanceLowerEvenDatasets = 67;
        /// <summary>
        /// Answer texts use a 200 by 200 word-wrapped box at font size 25. MakeText gives the
        /// question text size 20.
        /// </summary>
        private const double AnswerChoicesFontSize = 25;
        private const double AnswerBoxWidth = 200;
        private const double AnswerBoxHeight = 200;
        /// <summary>
        /// State 5 casts _randomIconNums to this enum, so the member order matters: 0 centres in
        /// the screen, 1 in the left third and 2 in the right third.
        /// </summary>
        private enum AlignmentType
        {
            CenterHorizontalInScreen,
            CenterHorizontalInFirstThird,
            CenterHorizontalInLastThird
        }

        /// <summary>
        /// Per-question data indexed by _questionNum. It supplies PassInfo and the question, answer
        /// and distractor strings.
        /// </summary>
        private readonly ListenUpDataPOCOs _data;
        /// <summary>
        /// These protected getters expose the current question's media and state to subclasses.
        /// Each returns whatever its field holds, which is null before that media is created.
        /// </summary>
        protected IGraphic Test_TargetGraphic { get { return _targetGraphic; } }
        protected IGraphic Test_DistractorGraphic { get { return _distractorGraphic; } }
        protected IGraphic Test_DistractorGraphic2 { get { return _distractorGraphic2; } }
        protected IText Test_TargetAnswerText { get { return _targetAnswerText; } }
        protected IText Test_Distractor1Text { get { return _distractor1Text; } }
        protected IText Test_Distractor2Text { get { return _distractor2Text; } }
        protected IAudio Test_SentenceAudio { get { return _sentenceAudio; } }
        protected IAudio Test_SentenceAudioStressed { get { return _sentenceAudioStressed; } }
        protected IAudio Test_QuestionAudio { get { return _questionAudio; } }
        protected bool Test_AllQuestionsDone { get { return AllQuestionsDone(); } }
        protected IGraphic[] Test_CheckMarkGraphics { get { return _checkMarkGraphics; } }
        /// <summary>
        /// One dot per question. The dots are created from _progressDotsFactory in the
        /// introduction, hidden until the opening animation is over, and hidden again in Reward.
        /// </summary>
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;
        /// <summary>
        /// One flag per dataset, read from saved data in the introduction. The flags decide which
        /// earlier jewels are visible.
        /// </summary>
        private bool[] _passedDatasets;

        /// <summary>
        /// Jewels on the left and right doors. They slide with the doors, so every method that
        /// moves them indexes them the same way: 0 to 4 on the left and 5 and up on the right.
        /// </summary>
        private IGraphic[] _leftJewels;
        private IGraphic[] _rightJewels;
        private IGraphic[] _speakers;
        private IGraphic _background;
        private IGraphic _treasure;
        private IGraphic _treasureMask;
        private IGraphic _doorLeft;
        private IGraphic _doorRight;
        private IGraphic _iconBox;
        private IGraphic _sentenceBox;
        private IGraphic _foreground;
        private IGraphic _title;
        private IGraphic _whiteScreen;
        private IGraphic _speaker1;
        private IGraphic _speaker2;
        private IGraphic _speaker3;
        private IGraphic _speaker4;

        private IAudio _bkgrndLoopSfx;
        private IAudio _doorsOpenSfx;
        private IAudio _rewardSfx;
        private IAudio _smallJewelSfx;
        private IAudio _fadeInSfx;

        private IAudio _letsPlayTom;
        private IAudio _readyTom;
        private IAudio _reminder;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _clickhere;
        private IAudio _firstPass;
        private IAudio _nextPass;
        private IAudio _heresQuest;
        private IAudio _nextQuest;
        private IAudio _notRight;

        /// <summary>
        /// A repeating timer that drives AnimateSpeaker. _speakerAnimationFrame is the next speaker
        /// to light and is reset to 0 whenever the animation is built.
        /// </summary>
        private IActivityTimer _speakerAnimation;
        private int _speakerAnimationFrame;

        private IAudio _tutorial;
        private IAudio _sentenceAudio;
        private IAudio _sentenceAudioStressed;
        private IAudio _model;
        private IAudio _keyword;
        /// <summary>
        /// Built in the modeling setup. The first sequence plays the tutorial and then the example
        /// sentence; the second plays the stressed sentence, the part-of-speech model and the
        /// keyword.
        /// </summary>
        private AudioSequence _tutorialSequence;
        private AudioSequence _tutorialSequence2;

        private IGraphic _targetGraphic;
        private IGraphic _distractorGraphic;
        private IGraphic _distractorGraphic2;

        private IAudio _reward1;
        private IAudio _onYourOwn;
        private IAudio _remember;
        
        /// <summary>
        /// One Attempt per question, created when state 4 or 5 first runs and kept for the rest of
        /// the run. GetNextQuestion, AllQuestionsDone, ScoreResponse and the press handlers all
        /// read it.
        /// </summary>
        private Attempt[] _attempts;
        /// <summary>
        /// Built in SetupScoring. ScoreResponse appends responses and first-try counts to it, and
        /// SendScore submits it.
        /// </summary>
        private ActivityPercentageData _percentageData;
        private IAudio _normalSentenceAudio;
        private IAudio _questionAudio;
        private IAudio _slowedSentenceAudio;
        
        private IText _questionText;
        private IText _targetAnswerText;
        private IText _distractor1Text;
        private IText _distractor2Text;
        /// <summary>
        /// Holds reward1 to reward3. Correct shuffles the array and plays entry 0, so one of the
        /// three is picked at random.
        /// </summary>
        private IAudio[] _randomRewards;
        private IAudio _reward2;
        private IAudio _reward3;
        private IAudio _listenAgain;
        /// <summary>
        /// Highlight overlays for the forced-correct replay of datasets 1 to 6. The second is null
        /// when the media set has no second overlay for the question.
        /// </summary>
        private IGraphic _hilightGraphic1;
        private IGraphic _hilightGraphic2;
        private IGraphic _gem;
        private IAudio _end1;
        private IAudio _end2;
        private IAudio _letsGo;

        /// <summary>
        /// Saved as the pass flag in Finale. Reward sets "0" when the score is below 75 percent and
        /// "1" otherwise, and Finale is reached only from Reward.
        /// </summary>
        private string _passedString;
        #endregion

        #region "constructor"

        public ListenUp(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)

        {
            // The question count and dataset data are fixed at construction from DataSet.
            var dataProvider = new ListenUpDataProvider(DynamicDataProvider);
            _numberOfQuestions = dataProvider.GetNumberOfQuestions(DataSet);
            _data = dataProvider.GetDatasetData(DataSet);
            // The factory is used once, in the introduction, to make one dot per question.
            _progressDotsFactory = progressDotsFactory;
        }
        #endregion

        #region "introduction state"
        //Splash page with Tom
        [State(Introduction)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                // RetrievePreviousJewelsWon must run before InitializeState1GraphicsAndAudio,
                // because placing the jewels reads _passedDatasets. The step waits on the progress
                // dot download before case 1 initializes the dots.
                case 0:
                    RetrievePreviousJewelsWon();
                    InitializeState1GraphicsAndAudio();
                    _percentageData = SetupScoring();
                    SetupRandomAnimations();
                    _progressDots = _progressDotsFactory.Create(_numberOfQuestions);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 1:
                    // The dots are set up and positioned now but stay hidden until case 4, after
                    // the opening animation and title.
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);
                    _progressDots.Hide();
                    PlaceState1Graphics();
                    // The background loop starts here and runs through the opening until case 6
                    // interrupts the SFX channel.
                    AudioManager.PlaySfx(_bkgrndLoopSfx, 0.5f,false, false);
                    StateManager.WaitFor(AudioManager.Play(_letsPlayTom, false));
                    break;
                case 2:
                    // Leaves for the animation state. Interaction 3 is recorded as the return
                    // point, so the title fade in case 3 comes next.
                    PlayInitialAnimation();
                    break;
                case 3:
                    _title.FadeOut(FadeInTime);
                    // Picks the part-of-speech reminder for the dataset; datasets 6 to 9 share
                    // one. A DataSet outside 1 to 9 leaves _reminder unset.
                    switch (DataSet)
                    {
                        case 1:
                        case 2:
                            _reminder = InitializeAudio("nouns_Tom", AudioType.Instruction);
                            break;
                        case 3:
                        case 4:
                            _reminder = InitializeAudio("verbs_Tom", AudioType.Instruction);
                            break;
                        case 5:
                            _reminder = InitializeAudio("adj_Tom", AudioType.Instruction);
                            break;
                        case 6:
                            _reminder = InitializeAudio("nvadj_Tom", AudioType.Instruction);
                            break;
                        case 7:
                        case 8:
                        case 9:
                            _reminder = InitializeAudio("nvadj_Tom", AudioType.Instruction);
                            break;
                    }
                    break;

                case 4:
                    _progressDots.Show();
                    // Every dataset opens with the same reminder and ready audio. These are
                    // followed by instruct_1 for datasets 1 to 6 or instruct_2 for 7 to 9.
                    switch (DataSet)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_reminder, _readyTom, _instruct1), false));
                            break;
                        case 7:
                        case 8:
                        case 9:
                            StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_reminder, _readyTom, _instruct2), false));
                            break;
                    }
                    break;

                case 5:
                    StateManager.WaitFor(_iconBox.SlideTo(_orig, 1000));
                    break;

                case 6:
                    AudioManager.InterruptSfxChannel();
                    // Datasets 1, 3 and 5 begin with a modeled example, 2, 4 and 6 go straight to
                    // picture questions, and 7 to 9 go to the passage questions.
                    switch (DataSet)
                    {
                        case 1:
                        case 3:
                        case 5:
                            StateManager.GoToState(ModelingPart1);
                            break;
                        case 2:
                        case 4:
                        case 6:
                            StateManager.GoToState(ListenAndAnswerDatasets1To6);
                            break;
                        case 7:
                        case 8:
                        case 9:
                            StateManager.GoToState(ListenAndAnswerDatasets7To9);
                            break;
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Fills one flag per dataset from the saved keys passed_dataset_0 to passed_dataset_8,
        /// passing "0" as the default for each read.
        /// </summary>
        private void RetrievePreviousJewelsWon()
        {
            _passedDatasets = new bool[NumberOfDatasets];
            for (int i = 0; i < NumberOfDatasets; i++)
            {
                // Flags are stored as "0" or "1". Anything else that parses as an integer counts
                // as not passed.
                if(Convert.ToInt32(GetActivitySpecific("passed_dataset_" + i, "0")) == 1) _passedDatasets[i] = true;
                else _passedDatasets[i] = false;
            }
        }
        
        /// <summary>
        /// The return target is the next interaction, so the intro resumes at case 3 once the
        /// animation ends.
        /// </summary>
        private void PlayInitialAnimation()
        {
            // _animationStringsNum 0 selects the first of the shuffled animations for the opening.
            _animNum = 1;
            _animationStringsNum = 0;
            _animationReturnState = StateManager.State;
            _animationReturnInteraction = StateManager.Interaction + 1;
            StateManager.GoToState(IAnimation);
        }

        private void PlaceState1Graphics()
        {
            // The layered scene graphics all start at _orig. Only the icon box and sentence box
            // start away from their resting places, and they are slid in later.
            _background.Location = _orig;
            _treasure.Location = _orig;
            _treasureMask.Location = _orig;
            _doorLeft.Location = _orig;
            _doorRight.Location = _orig;
            _foreground.Location = _orig;
            _title.Location = _orig;
            _sentenceBox.Location = _sentenceBoxInitial;
            _iconBox.Location = _iconBoxInitial;
        }

        //This sets up all of the appropriate graphics for State 1
        private void InitializeState1GraphicsAndAudio()
        {
            _bkgrndLoopSfx = InitializeAudio("bkgrdloop", AudioType.Sfx);
            _doorsOpenSfx = InitializeAudio("doorsopen", AudioType.Sfx);
            _rewardSfx = InitializeAudio("reward", AudioType.Sfx);
            _smallJewelSfx = InitializeAudio("smallJewelSFX", AudioType.Sfx);

            _background = InitializeGraphic("background", startHidden: false);
            _treasure = InitializeGraphic("treasure", startHidden: false);
            _treasureMask = InitializeGraphic("treasure_mask", startHidden: false);
            _doorLeft = InitializeGraphic("leftdoor", startHidden: false);
            _doorRight = InitializeGraphic("rightdoor", startHidden: false);
            InitializeAndPlaceJewels();
            _foreground = InitializeGraphic("foreground", startHidden: false);
            _title = InitializeGraphic("title", startHidden: false);
            _iconBox = InitializeGraphic("iconbox", startHidden: false);
            _sentenceBox = InitializeGraphic("sentence_box", startHidden: false);
            // The sentence box is created here and then hidden. State 5 slides it from
            // _sentenceBoxInitial to _orig on its first question.
            _sentenceBox.Visible = false;

            _letsPlayTom = InitializeAudio("Lets_Play_Tom", AudioType.Instruction);
            _readyTom = InitializeAudio("ready_Tom", AudioType.Instruction);
            _instruct1 = InitializeAudio("instruct_1", AudioType.Default);
            _instruct2 = InitializeAudio("instruct_2", AudioType.Default);
            _clickhere = InitializeAudio("ClickHere", AudioType.Instruction);
            // _remember is loaded only for datasets 1 to 6. It plays in the modeling reward and on
            // the second timeout in state 4, and only those datasets reach either.
            switch (DataSet)
            {
                    case 1:
                    case 2:
                        _remember = InitializeAudio("remember_noun", AudioType.Asset);
                    break;
                    case 3:
                    case 4:
                        _remember = InitializeAudio("remember_verb", AudioType.Asset);
                    break;
                    case 5:
                    case 6:
                        _remember = InitializeAudio("remember_adj", AudioType.Asset);
                    break;
            }
        }
        #endregion

        #region "state 2 modeling part 1"
        
        [State(ModelingPart1)]
        public void ModelingPart1_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Initialize sentences
                    InitializeTutorialAudioAndGraphics();
                    break;

                case 1:
                    //Target and distractors are faded in and audio to modeling part 1 occurs
                    FadeInTargetAndDistractors();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tutorialSequence, false));
                    break;
                case 2:
                    //Audio for the three eyes explanation plays
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tutorialSequence2, false));
                    break;

                case 3:
                    //Clickhere and modeling finished
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickhere, false));
                    HighlightableHelperMethods.StartFlashing(_targetGraphic);
                    break;

                // Only the target is enabled and wired, so the modeling step can end only with a
                // correct press. Later interactions fall to the default case and repeat until
                // TargetGraphic_Pressed changes the state.
                case 4:
                    _targetGraphic.Enable();
                    _targetGraphic.Pressed += TargetGraphic_Pressed;
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void InitializeTutorialAudioAndGraphics()
        {
            // The assets ending in "_t" are used only for modeling. State 4 loads the same names
            // with the 1-based question number in that place.
            _fadeInSfx = InitializeAudio("LU_anwr_fadeon_sfx", AudioType.Sfx);
            _tutorial = InitializeAudio("tutorial", AudioType.Default);
            _sentenceAudio = InitializeAudio("phrase_t", AudioType.Instruction);
            _sentenceAudioStressed = InitializeAudio("incorrect_audio_stressed_t", AudioType.Instruction);
            _keyword = InitializeAudio("keyword", AudioType.Asset);
            // _model is chosen only for datasets 1, 3 and 5, the ones routed to modeling.
            switch (DataSet)
            {
                case 1:
                    _model = InitializeAudio("ModelNoun", AudioType.Asset);
                    break;
                case 3:
                    _model = InitializeAudio("ModelVerb", AudioType.Asset);
                    break;
                case 5:
                    _model = InitializeAudio("ModelAdj", AudioType.Asset);
                    break;
            }
            _tutorialSequence = InitializeAudioSequence(_tutorial, _sentenceAudio);
            _tutorialSequence2 = InitializeAudioSequence(_sentenceAudioStressed, _model, _keyword);
            _targetGraphic = InitializeGraphic("target_graphic_t");
            _distractorGraphic = InitializeGraphic("distractor_graphic_t");
            _distractorGraphic2 = InitializeGraphic("distractor_graphic2_t");
            _targetGraphic.HighlightSprite = InitializeGraphic("tMainHi_t", startHidden: false);
            _distractorGraphic.HighlightSprite = InitializeGraphic("dMainHi_t", startHidden: false);
            _distractorGraphic2.HighlightSprite = InitializeGraphic("d2MainHi_t", startHidden: false);
        }

        private void FadeInTargetAndDistractors()
        {
            // The shuffled 0, 1 and 2 place the three icons in different 267-pixel columns.
            _randomIconNums = GenerateRandoms(NumberOfIcons);
            // Opacity is set to 0 before placing, so the icons stay unseen until the fade starts.
            // For a shuffle of {2, 0, 1}, the target lands at x 534, the first distractor at 0 and
            // the second at 267.
            _targetGraphic.Opacity = 0;
            _distractorGraphic.Opacity = 0;
            _distractorGraphic2.Opacity = 0;
            _targetGraphic.Location = new Point(267*_randomIconNums[0], IconYpos);
            _distractorGraphic.Location = new Point(267*_randomIconNums[1], IconYpos);
            _distractorGraphic2.Location = new Point(267*_randomIconNums[2], IconYpos);
            AudioManager.PlaySfx(_fadeInSfx, 0.5f, false, false);
            _targetGraphic.FadeIn(FadeInTime);
            _distractorGraphic.FadeIn(FadeInTime);
            _distractorGraphic2.FadeIn(FadeInTime);
        }

        /// <summary>
        /// Shared by the modeling step, a first answer in state 4 and the forced-correct step. It
        /// unhooks all three icons first, so a later press cannot run a handler again, and then
        /// branches on the current state.
        /// </summary>
        private void TargetGraphic_Pressed(object sender, PressEventArgs e)
        {
            //This indicates once I've played through the activity once
            if (_questionNum >= 0)
            {
                // Only marks the dot on a first-ever correct press. The Correct state sets the
                // final status later.
                if (_attempts[_questionNum].NumberOfTimesSeen == 0)
                    _progressDots.SetStatus(ProgressStatus.Filled, _questionNum);
            }
            DisableUserInput();
            _targetGraphic.Pressed -= TargetGraphic_Pressed;
            _distractorGraphic.Pressed -= DistractorGraphicOnPressed;
            _distractorGraphic2.Pressed -= DistractorGraphicOnPressed;

            if (_targetGraphic.IsFlashing)
            {
                HighlightableHelperMethods.StopFlashing(_targetGraphic);
            }
            HighlightableHelperMethods.Highlight(_targetGraphic);
            // In the forced-correct case the press is not scored, so _numCorrect and the
            // percentage stay the same. After two misses the count reaches 3, which Correct
            // rewards with a green bit and no door slide.
            switch (StateManager.State)
            {
                case (ForceCorrectDatasets1To6):
                    _attempts[_questionNum].GotItRight = true;
                    _attempts[_questionNum].NumberOfTimesSeen++;
                    // When this forced answer finishes the last open question, the method fades
                    // the icons and moves the boxes itself, then goes straight to Reward and skips
                    // Correct.
                    if (AllQuestionsDone())
                    {
                        _targetGraphic?.FadeOut(FadeOutTime);
                        _distractorGraphic?.FadeOut(FadeOutTime);
                        _distractorGraphic2?.FadeOut(FadeOutTime);
                        _iconBox?.SlideTo(_iconBoxInitial, 1000);
                        _sentenceBox?.SlideTo(_sentenceBoxInitial, FadeInTime);
                        _animationGraphic?.Dispose();
                        StateManager.GoToState(Reward);
                    }
                    else
                    {
                        StateManager.GoToState(Correct); 
                    }
                    break;
                // ScoreResponse reads FirstTryToAnswer, which is still true unless an earlier miss
                // on this question cleared it.
                case (ListenAndAnswerDatasets1To6):
                    _attempts[_questionNum].GotItRight = true;
                    _attempts[_questionNum].NumberOfTimesSeen++;
                    ScoreResponse(0);
                    StateManager.GoToState(Correct);
                    break;
                // The modeling press records nothing, since _questionNum is still -1 and no
                // attempts exist yet.
                case (ModelingPart1):
                    HighlightableHelperMethods.StopFlashing(_targetGraphic);
                    StateManager.GoToState(ModelingCorrectClicked);
                    break;
            }
        }

        /// <summary>
        /// Shared by the distractor icons in datasets 1 to 6 and the two distractor checkmarks in 7
        /// to 9. It sends the press to the matching DistractorClicked overload.
        /// </summary>
        private void DistractorGraphicOnPressed(object sender, PressEventArgs e)
        {
            switch (DataSet)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5: 
                case 6:
                    // Works out which distractor was pressed from the media name. The check is on
                    // "distractor_graphic2" because "distractor_graphic" alone would match both.
                    DistractorClicked(((IGraphic)sender).MediaName.Contains("distractor_graphic2") ? (short)2 : (short)1);
                    break;
                case 7:
                case 8:
                case 9:
                    // For datasets 7 to 9 the sender is a checkmark. Index 1 maps to distractor
                    // one, and anything else maps to distractor two.
                    DistractorClicked(_checkMarkGraphics[1]==sender ? _distractor1Text : _distractor2Text);
                    break;
            }
        }

        /// <summary>
        /// Handles a wrong picture choice: it highlights the pressed icon, unhooks all three icons,
        /// counts the attempt and scores it. ScoreResponse runs before FirstTryToAnswer is cleared,
        /// so the first miss is logged as attempt 1 and the retry as attempt 2.
        /// </summary>
        private void DistractorClicked(short distractorNum)
        {
            switch (distractorNum)
            {
                case 1:
                    HighlightableHelperMethods.Highlight(_distractorGraphic);
                    break;
                case 2:
                    HighlightableHelperMethods.Highlight(_distractorGraphic2);
                    break;
            }
            DisableUserInput();
            _targetGraphic.Pressed -= TargetGraphic_Pressed;
            _distractorGraphic.Pressed -= DistractorGraphicOnPressed;
            _distractorGraphic2.Pressed -= DistractorGraphicOnPressed;
            _attempts[_questionNum].NumberOfTimesSeen++;
            ScoreResponse(distractorNum);
            // The first wrong answer allows one retry through NotRight. The second forces the
            // correct answer.
            if (_attempts[_questionNum].NumberOfTimesSeen < 2)
            {
                StateManager.GoToState(NotRight);
                // This is set after GoToState, which only queues the change, so the retry is
                // already recorded as a second attempt by the time the state runs.
                _attempts[_questionNum].FirstTryToAnswer = false;
            }
            else
            {
                StateManager.GoToState(ForceCorrectDatasets1To6);
            }
            
        }
        #endregion

        #region "state 3 modeling correct clicked"

        [State(ModelingCorrectClicked)]
        //Correct was clicked for the modeling section
        public void ModelingCorrectClicked_State()
        {
            // Runs after the modeling press. It removes the distractors, plays the reward while
            // the doors open a first step, and then introduces the independent questions.
            switch (StateManager.Interaction)
            {
                case 0:
                    //Initialize Reward Audio
                    _reward1 = InitializeAudio("reward1", AudioType.Instruction);
                    _onYourOwn = InitializeAudio("OnYourOwn", AudioType.Default);
                    break;

                case 1:
                    //Fade distractors
                    StateManager.WaitFor(_distractorGraphic.FadeOut(FadeOutTime));
                    StateManager.WaitFor(_distractorGraphic2.FadeOut(FadeOutTime));
                    break;
                case 2:
                    //Jewels and Doors open
                    StateManager.WaitFor(AudioManager.PlayInstruction(_reward1, false));
                    // SlideDoorsAndJewels adds its own WaitFor on the door sound, so this step
                    // waits for both the reward audio and that sound.
                    SlideDoorsAndJewels();
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_onYourOwn, false));
                    _targetGraphic.FadeOut(FadeOutTime);
                    break;

                case 4:
                    // _remember was loaded in the introduction for datasets 1 to 6, which covers
                    // the modeling datasets 1, 3 and 5.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_remember, false));
                    break;

                case 5:
                    StateManager.GoToState(ListenAndAnswerDatasets1To6);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region "state 4 listen and answer datasets 1 to 6"

        [State(ListenAndAnswerDatasets1To6)]
        public void ListenAndAnswerDatasets1To6_State()
        {
            // Runs once per visit to a picture question. After NotRight or Correct, control comes
            // back to case 0, which frees the previous icons and picks the next unfinished
            // question.
            switch (StateManager.Interaction)
            {
                case 0:
                    //Question is initialized if it hasn't been initialized yet
                    DisableUserInput();
                    DisposeIcons();
                    if (_setup)
                    {
                        _attempts = new Attempt[_numberOfQuestions];
                        for (int i = 0; i < _attempts.Length; i++)
                        {
                            var attempt = new Attempt();
                            _attempts[i] = attempt;
                        }
                        _notRight = InitializeAudio("notRight", AudioType.Asset);
                        _setup = false;
                    }
                    // After a miss, the current question is not done, so GetNextQuestion moves on
                    // and the retry waits until the loop comes round again. With six questions, a
                    // miss on question 2 leads to 3, 4, 5, 0, 1 and then 2, skipping any that are
                    // done.
                    _questionNum = GetNextQuestion();
                    InitializeAudioAndGraphics();
                    break;

                // Only records the return point here. The jump happens in case 2, so the animation
                // comes back to case 3 to place the icons.
                case 1:
                    //If animation is ready to go, the fun animations start (Animations are just fun and have nothing to do with the learning aspect of our program)
                    if (_animationBoolsLowerDatasets[_questionNum])
                    {
                        // The flag is cleared as soon as the return point is saved, so a repeated
                        // visit does not run the animation again. This also means case 2 tests the
                        // cleared flag.
                        _animationBoolsLowerDatasets[_questionNum] = false;
                        _animNum = 2;
                        _animationStringsNum = 1;
                        _animationReturnState = StateManager.State;
                        _animationReturnInteraction = StateManager.Interaction + 1;
                    }
                    break;
                case 2:
                    if (_animationBoolsLowerDatasets[_questionNum])
                    {
                        StateManager.GoToState(IAnimation);
                    }
                    break;
                case 3:
                    //Assign target and disttractors to random spots each time
                    _targetGraphic.Location = new Point(267 * _randomIconNums[0], IconYpos);
                    _distractorGraphic.Location = new Point(267 * _randomIconNums[1], IconYpos);
                    _distractorGraphic2.Location = new Point(267 * _randomIconNums[2], IconYpos);
                    //After any potential animations, the icons fade in. This one lacks the text so we don't have a question_id to use if we want to call animation sounds
                    AudioManager.PlaySfx(_fadeInSfx, 0.5f, false, false);
                    StateManager.WaitFor(_targetGraphic.FadeIn(FadeInTime));
                    StateManager.WaitFor(_distractorGraphic.FadeIn(FadeInTime));
                    StateManager.WaitFor(_distractorGraphic2.FadeIn(FadeInTime));
                    break;

                case 4:
                    //Instructions and audio facilitation: If it is the initial pass through, normal instruction. If it is the second pass, slightly different instructions.
                    StateManager.WaitFor(_attempts[_questionNum].FirstTryToAnswer
                            ? AudioManager.PlayInstruction(_sentenceAudio, false)
                            : AudioManager.PlayInstruction(_sentenceAudioStressed, false));
                    break;
                    
                case 5:
                    //Target and distractors are enabled
                    _targetGraphic.Enable();
                    _distractorGraphic.Enable();
                    _distractorGraphic2.Enable();
                    _targetGraphic.Pressed += TargetGraphic_Pressed;
                    _distractorGraphic.Pressed += DistractorGraphicOnPressed;
                    _distractorGraphic2.Pressed += DistractorGraphicOnPressed;
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Media names are 1-based, so question index 0 loads phrase_1, target_graphic_1 and so on.
        /// The icons are created visible but at opacity 0, and state 4, case 3 fades them in.
        /// </summary>
        private void InitializeAudioAndGraphics()
        {
            //Randoms generated to shuffle up the locations
            _randomIconNums = GenerateRandoms(NumberOfIcons);
            _fadeInSfx = InitializeAudio("LU_anwr_fadeon_sfx", AudioType.Sfx);
            _sentenceAudio = InitializeAudio("phrase_" + (_questionNum+1), AudioType.Instruction);
            _sentenceAudioStressed = InitializeAudio("incorrect_audio_stressed_" + (_questionNum+1), AudioType.Instruction);
            _targetGraphic = InitializeGraphic("target_graphic_" + (_questionNum+1), startHidden: false);
            _targetGraphic.Opacity = 0;
            _distractorGraphic = InitializeGraphic("distractor_graphic_" + (_questionNum+1), startHidden: false);
            _distractorGraphic.Opacity = 0;
            _distractorGraphic2 = InitializeGraphic("distractor_graphic2_" + (_questionNum+1), startHidden: false);
            _distractorGraphic2.Opacity = 0;
            _targetGraphic.HighlightSprite = InitializeGraphic("tMainHi_" + (_questionNum+1), startHidden: false);
            _distractorGraphic.HighlightSprite = InitializeGraphic("dMainHi_" + (_questionNum+1), startHidden: false);
            _distractorGraphic2.HighlightSprite = InitializeGraphic("d2MainHi_" + (_questionNum+1), startHidden: false);
        }
        #endregion

        #region " state 5 listen and answer datasets 7 to 9"

        [State(ListenAndAnswerDatasets7To9)]
        public void ListenAndAnswerDatasets7To9State()
        {
            // Runs a passage question with text answers. Even-index questions introduce and play a
            // passage, and odd-index questions reuse the passage heard with the question before.
            // On a retry, case 3 jumps to the slowed replay.
            switch (StateManager.Interaction)
            {
                case 0:
                    //This sets up the individual questions for the ListenAndAnswerDatasets7To9 state
                    DisableUserInput();
                    // The previous question's texts are disposed before MakeText builds new ones
                    // for this question.
                    DisposeText();
                    _questionBar = InitializeGraphic("question_bar", startHidden: false);
                    if (_setup2)
                    {
                        // On the first question the sentence box slides down from above to its
                        // resting place.
                        _sentenceBox.SlideTo(_orig, FadeInTime);
                        _attempts = new Attempt[_numberOfQuestions];
                        for (int i = 0; i < _attempts.Length; i++)
                        {
                            _attempts[i] = new Attempt { FirstTryToAnswer = true};
                        }
                        _firstPass = InitializeAudio("firstPass", AudioType.Asset);
                        _nextPass = InitializeAudio("nextPass", AudioType.Asset);
                        _heresQuest = InitializeAudio("heresQuest", AudioType.Asset);
                        _nextQuest = InitializeAudio("nextQuest", AudioType.Asset);
                        _notRight = InitializeAudio("notRight", AudioType.Asset);
                        _setup2 = false;
                    }
                    _questionNum = GetNextQuestion();
                    InitializeTextsAndAudio();
                    break;

                case 1:
                    //Special Question bar is faded in behind question text
                    _questionBar.ZIndex = _questionText.ZIndex;
                    _questionBar.Visible = true;
                    _questionBar.Location = new Point(150, 20);
                    _questionBar.Width = 520;
                    _questionBar.Height = 60;

                    //This is a little convoluted but it assigns inconsistent names to the datasets to the audio names within an
                    //individual dataset
                    _passInfo = _data.QuestionData[_questionNum].PassInfo;
                    // The second piece of PassInfo, after its first four characters, is parsed as
                    // a number and reduced by 5 up to twice, so 1 to 15 fall in 1 to 5: 3 stays 3,
                    // 7 becomes 2 and 12 becomes 2. The third piece, after its first character, is
                    // the question part.
                    var passInfoArray = _passInfo.Split('_');
                    var answerAudioNum = Convert.ToInt32(passInfoArray[1].Substring(4));
                    answerAudioNum = answerAudioNum > 5 ? answerAudioNum - 5 : answerAudioNum;
                    answerAudioNum = answerAudioNum > 5 ? answerAudioNum - 5 : answerAudioNum;
                    var questionAudioNum = passInfoArray[2].Substring(1);
                    _answerAudios = new string[3];
                    // The three names differ only in their a1, a2 or a3 ending, matching the
                    // target, the first distractor and the second distractor.
                    _answerAudios[0] = "answer_p" + answerAudioNum + "_q" + questionAudioNum + "_a1";
                    _answerAudios[1] = "answer_p" + answerAudioNum + "_q" + questionAudioNum + "_a2";
                    _answerAudios[2] = "answer_p" + answerAudioNum + "_q" + questionAudioNum + "_a3";
                    _answerOptionAudios = new IAudio[3];
                    for (int i = 0; i < 3; i++)
                    {
                        _answerOptionAudios[i] = InitializeAudio(_answerAudios[i], AudioType.Instruction);
                    }

                    // As in state 4, the return point is saved one interaction ahead of case 2, so
                    // the animation comes back to case 3.
                    if (_animationBoolsUpperDatasets[_questionNum])
                    {
                        _animationBoolsUpperDatasets[_questionNum] = false;
                        _animNum = 2;
                        _animationStringsNum = 1;
                        _animationReturnState = StateManager.State;
                        _animationReturnInteraction = StateManager.Interaction + 1;
                    }
                    break;
                case 2:
                    if (_animationBoolsUpperDatasets[_questionNum])
                    {
                        StateManager.GoToState(IAnimation);
                    }
                    break;
                case 3:
                    //Target and text fade in
                    _questionText.Opacity = 0;
                    // The question text is centred on its own width: a 300-wide text sits at (800
                    // - 300) / 2 = 250.
                    _questionText.Location = new Point(AlignGraphic(AlignmentType.CenterHorizontalInScreen, (int)_questionText.Width), 37);
                    _questionText.SetHighlightColor(Colors.Black);
                    _questionText.SetColor(Colors.Black);
                    // On a second try the passage intro is skipped and the flow jumps to the
                    // slowed audio in cases 7 and 8.
                    if (_attempts[_questionNum].FirstTryToAnswer == false)
                        StateManager.GoToInteraction(7);
                    break;

                case 4:
                    if (IsFirstOfTwoQuestions(_questionNum))
                    {
                        // Only the first passage of the run uses firstPass. Case 5 clears
                        // _comingFromState1 after that passage plays.
                        StateManager.WaitFor(_comingFromState1 ? AudioManager.Play(_firstPass, false) : AudioManager.Play(_nextPass, false));
                    }
                    break;
                case 5:
                    //Speaker animation and modeled passage audio is started
                    if (IsFirstOfTwoQuestions(_questionNum))
                    {
                        // The speaker animation is built and started with the passage and is
                        // stopped in case 9.
                        InitializeSpeakerAnimation();
                        _speakerAnimation.Start();
                        if (_comingFromState1)
                        {
                            StateManager.WaitFor(AudioManager.Play(_normalSentenceAudio, false));
                            _comingFromState1 = false;
                        }
                        else
                        {
                            StateManager.WaitFor(AudioManager.Play(_normalSentenceAudio));
                        }
                    }
                    break;
                case 6:
                    // The first pass skips cases 7 and 8, which are only for the slowed replay.
                    StateManager.GoToInteraction(9);
                    break;

                case 7:
                    //Speaker animation and slowed sentence audio is started
                    if(IsFirstOfTwoQuestions(_questionNum) || _attempts[_questionNum-1].NumberOfTimesSeen == 1) InitializeSpeakerAnimation();
                    break;
                case 8:
                    if (IsFirstOfTwoQuestions(_questionNum) || _attempts[_questionNum - 1].NumberOfTimesSeen == 1)
                    {
                        _speakerAnimation.Start();
                        // On a retry, the nextPass introduction and the slowed passage play as one
                        // sequence.
                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_nextPass, _slowedSentenceAudio)));
                    }
                        
                    break;
                case 9:
                    //Character animation goes off screen, Questions plays
                    _speakerAnimation.Stop();
                    _speakerAnimation.Dispose();
                    FadeOutSpeakerAnimation();
                    StateManager.WaitFor(IsFirstOfTwoQuestions(_questionNum) ? AudioManager.Play(_heresQuest, false) : AudioManager.Play(_nextQuest, false));
                    break;

                case 10:
                    //Question fades in
                    DisposeSpeakerAnimation();
                    // The question fades in quickly, followed by a pause before the question
                    // audio.
                    _questionText.FadeIn(100);
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 11:
                    //Question audio plays and question.
                    HighlightableHelperMethods.Highlight(_questionText);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_questionAudio, false));
                    // Answer positions are chosen while the question audio plays. The answer texts
                    // are 200 wide, so shuffled index 0 puts a text at x 300, index 1 at 33.5 and
                    // index 2 at 566.5.
                    _randomIconNums = GenerateRandoms(NumberOfIcons);
                    _targetAnswerText.Location = new Point(AlignGraphic((AlignmentType)_randomIconNums[0], (int)_targetAnswerText.Width), TextYpos);
                    _distractor1Text.Location = new Point(AlignGraphic((AlignmentType)_randomIconNums[1], (int)_distractor1Text.Width), TextYpos);
                    _distractor2Text.Location = new Point(AlignGraphic((AlignmentType)_randomIconNums[2], (int)_distractor2Text.Width), TextYpos);
                    break;

                case 12:
                    //Creates the new graphics on runtime to prevent playback issues as well as fading in the answer texts
                    if (_checkMarkGraphics == null) _checkMarkGraphics = new IGraphic[3];
                    for (int i = 0; i < 3; i++)
                    {
                        if(_checkMarkGraphics[i] != null) _checkMarkGraphics[i].Dispose();
                        _checkMarkGraphics[i] = InitializeGraphic("check_button", startHidden: false);
                        _checkMarkGraphics[i].HighlightSprite = InitializeGraphic("check_button_hi", _checkMarkGraphics[i], startHidden: false);
                    }
                    AudioManager.PlaySfx(_fadeInSfx, 0.5f, false, false);
                    _targetAnswerText.FadeIn(FadeInTime);
                    _distractor1Text.FadeIn(FadeInTime);
                    _distractor2Text.FadeIn(FadeInTime);
                    break;

                case 13:
                    // A short pause between the answers fading in and their becoming interactive.
                    StateManager.WaitFor(Delay(333));
                    break;

                case 14:
                    //Checkmarks become interactable
                    _checkMarkGraphics[0].Pressed += TargetAnswerTextOnPressed;
                    _checkMarkGraphics[1].Pressed += DistractorGraphicOnPressed;
                    _checkMarkGraphics[2].Pressed += DistractorGraphicOnPressed;
                    // Each checkmark sits 75 to the right of and 10 below its answer text.
                    _checkMarkGraphics[0].Location = new Point(_targetAnswerText.Location.X + 75, _targetAnswerText.Location.Y + 10);
                    _checkMarkGraphics[1].Location = new Point(_distractor1Text.Location.X + 75, _distractor1Text.Location.Y + 10);
                    _checkMarkGraphics[2].Location = new Point(_distractor2Text.Location.X + 75, _distractor2Text.Location.Y + 10);
                    for (int i = 0; i < 3; i++)
                    {
                        // The checkmarks are enabled but start hidden. Each text handler below
                        // makes exactly one of them visible.
                        _checkMarkGraphics[i].Visible = false;
                        _checkMarkGraphics[i].Enable();
                    }
                    // These handlers are added again for every question, but each one goes onto
                    // newly made text objects.
                    _targetAnswerText.Pressed += (sender, args) =>
                    {
                        AudioManager.Play(_answerOptionAudios[0], false);
                        _checkMarkGraphics[0].Visible = true;
                        HighlightableHelperMethods.StartFlashing(_checkMarkGraphics[0]);
                        _checkMarkGraphics[1].Visible = false;
                        HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[1]);
                        _checkMarkGraphics[2].Visible = false;
                        HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[2]);
                    };
                    _distractor1Text.Pressed += (sender, args) =>
                    {
                        AudioManager.Play(_answerOptionAudios[1], false);
                        _checkMarkGraphics[0].Visible = false;
                        HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[0]);
                        _checkMarkGraphics[1].Visible = true;
                        HighlightableHelperMethods.StartFlashing(_checkMarkGraphics[1]);
                        _checkMarkGraphics[2].Visible = false;
                        HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[2]);
                    };
                    _distractor2Text.Pressed += (sender, args) =>
                    {
                        AudioManager.Play(_answerOptionAudios[2], false);
                        _checkMarkGraphics[0].Visible = false;
                        HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[0]);
                        _checkMarkGraphics[1].Visible = false;
                        HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[1]);
                        _checkMarkGraphics[2].Visible = true;
                        HighlightableHelperMethods.StartFlashing(_checkMarkGraphics[2]);
                    };
                    _targetAnswerText.Enable();
                    _distractor1Text.Enable();
                    _distractor2Text.Enable();
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds the texts from _data for the current _questionNum, so it must run after
        /// GetNextQuestion. The distractorNum values are read back when a distractor is chosen.
        /// </summary>
        private void InitializeTextsAndAudio()
        {
            _questionText = MakeText(TextType.QuestionSentenceText);
            _targetAnswerText = MakeText(TextType.TargetAnswerText);
            _distractor1Text = MakeText(TextType.Distractor1Text);
            _distractor1Text.Vars["distractorNum"] = (short) 1;
            _distractor2Text = MakeText(TextType.Distractor2Text);
            _distractor2Text.Vars["distractorNum"] = (short)2;
            // As in datasets 1 to 6, media names use the 1-based question number.
            _normalSentenceAudio = InitializeAudio("passage_audio_" + (_questionNum+1), AudioType.Instruction);
            _questionAudio = InitializeAudio("question_audio_" + (_questionNum+1), AudioType.Instruction);
            _slowedSentenceAudio = InitializeAudio("slowed_audio_" + (_questionNum+1), AudioType.Instruction);
            _fadeInSfx = InitializeAudio("LU_anwr_fadeon_sfx", AudioType.Sfx);
        }

        /// <summary>
        /// Commits the target answer. It is wired to checkmark 0 in state 5 and to the target text
        /// itself in state 8. It clears every checkmark, highlights the target in lime green and
        /// marks the attempt right before branching on the state.
        /// </summary>
        private void TargetAnswerTextOnPressed(object sender, PressEventArgs e)
        {
            for (int i = 0; i < 3; i++)
            {
                HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[i]);
                _checkMarkGraphics[i].Visible = false;
            }
            _targetAnswerText.SetHighlightColor(Colors.LimeGreen);
            if (_targetAnswerText.IsFlashing)
            {
                HighlightableHelperMethods.StopFlashing(_targetAnswerText);
            }
            HighlightableHelperMethods.Highlight(_targetAnswerText);
            _targetAnswerText.Pressed -= TargetAnswerTextOnPressed;
            _distractor1Text.Pressed -= DistractorGraphicOnPressed;
            _distractor2Text.Pressed -= DistractorGraphicOnPressed;
            DisableUserInput();
            _attempts[_questionNum].NumberOfTimesSeen += 1;
            _attempts[_questionNum].GotItRight = true;
            // In state 8 the answer is not scored, so a forced answer adds nothing to _numCorrect
            // or the percentage. As in state 7, it goes to Reward directly when this was the last
            // open question.
            switch (StateManager.State)
            {
                case (ListenAndAnswerDatasets7To9):
                    ScoreResponse(0);
                    StateManager.GoToState(Correct);
                    break;
                case (ForceCorrectDatasets7To9):
                    StateManager.GoToState(AllQuestionsDone() ? Reward : Correct);
                    break;
            }
        }

        /// <summary>
        /// Handles a committed wrong text answer. The dot is marked Wrong at once, the checkmarks
        /// are unhooked and hidden, and the chosen text is highlighted grey. The attempt count then
        /// decides between a retry through NotRight and the forced-correct state, as in the picture
        /// version.
        /// </summary>
        private void DistractorClicked(IText sender)
        {
            _progressDots.SetStatus(ProgressStatus.Wrong, _questionNum);
            _checkMarkGraphics[0].Pressed -= TargetAnswerTextOnPressed;
            _checkMarkGraphics[1].Pressed -= DistractorGraphicOnPressed;
            _checkMarkGraphics[2].Pressed -= DistractorGraphicOnPressed;
            for (int i = 0; i < 3; i++)
            {
                HighlightableHelperMethods.StopFlashing(_checkMarkGraphics[i]);
                _checkMarkGraphics[i].Visible = false;
            }
            DisableUserInput();
            _attempts[_questionNum].NumberOfTimesSeen += 1;
            sender.SetHighlightColor(Colors.Gray);
            HighlightableHelperMethods.Highlight(sender);
            // distractorNum is stored as a short on each distractor text in
            // InitializeTextsAndAudio, so unboxing it to short matches.
            ScoreResponse((short)sender.Vars["distractorNum"]);
            if (_attempts[_questionNum].NumberOfTimesSeen < 2)
            {
                StateManager.GoToState(NotRight);
                _attempts[_questionNum].FirstTryToAnswer = false;
            }
            else
            {
                StateManager.GoToState(ForceCorrectDatasets7To9);
            }
        }
        #endregion

        #region "state 11 NotRight"
        [State(NotRight)]
        public void NotRight_State()
        {
            // Plays the not-right audio and marks the dot Wrong, then returns to the question
            // state for the dataset, where case 0 moves on to the next unfinished question.
            switch (StateManager.Interaction)
            {
                case 0:
                    // _notRight is loaded in the first-run setup of state 4 or 5, whichever one
                    // the dataset uses.
                    StateManager.WaitFor(AudioManager.Play(_notRight));
                    _progressDots.SetStatus(ProgressStatus.Wrong, _questionNum);
                    break;

                case 1:
                    switch (DataSet)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            StateManager.GoToState(ListenAndAnswerDatasets1To6);
                            break;
                        case 7:
                        case 8:
                        case 9:
                            StateManager.GoToState(ListenAndAnswerDatasets7To9);
                            break;
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region "state 6 correct"
        [State(Correct)]
        public void CorrectState()
        {
            // Rewards a correct answer with a random praise audio, an optional animation, a door
            // step and a booster bit, then moves to the next question or to Reward.
            switch (StateManager.Interaction)
            {
                case 0:
                    _reward1 = InitializeAudio("reward1", AudioType.Instruction);
                    _reward2 = InitializeAudio("reward2", AudioType.Instruction);
                    _reward3 = InitializeAudio("reward3", AudioType.Instruction);
                    _randomRewards = new IAudio[3];
                    _randomRewards[0] = _reward1;
                    _randomRewards[1] = _reward2;
                    _randomRewards[2] = _reward3;
                    // Shuffling the three and playing entry 0 picks one praise line at random each
                    // time.
                    _randomRewards.Shuffle(RandomFactory);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_randomRewards[0]));
                    break;
                case 2:
                    // A question answered right is never picked again, so the single true flag in
                    // _animationBoolsSuccess triggers the success animation at most once per run.
                    if (_animationBoolsSuccess[_questionNum])
                    {
                        _animNum = 3;
                        _animationStringsNum = 2;
                        _animationReturnState = StateManager.State;
                        _animationReturnInteraction = StateManager.Interaction + 1;
                        StateManager.GoToState(IAnimation);
                    }
                    break;
                case 3:
                    // The doors open only for questions answered in one or two tries. Three or
                    // more tries earn a green bit and leave the progress dot unchanged.
                    if (_attempts[_questionNum].NumberOfTimesSeen <= 2) SlideDoorsAndJewels();
                    // One try earns red and a Filled dot, and two earn yellow and a Partial dot.
                    // After a forced answer the dot keeps the Wrong status set at the first miss.
                    switch (_attempts[_questionNum].NumberOfTimesSeen)
                    {
                        case 1:
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);
                            _progressDots.SetStatus(ProgressStatus.Filled, _questionNum);
                            break;
                        case 2:
                            RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                            _progressDots.SetStatus(ProgressStatus.Partial, _questionNum);
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);
                            break;
                    }
                    break;
                case 4:
                    // AllQuestionsDone is checked here, so GetNextQuestion in the question state
                    // always has an unfinished question to find.
                    if (AllQuestionsDone())
                    {
                        StateManager.GoToState(Reward);
                    }
                    else
                    {
                        switch (DataSet)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                                StateManager.GoToState(ListenAndAnswerDatasets1To6);
                                break;
                            case 7:
                            case 8:
                            case 9:
                                StateManager.GoToState(ListenAndAnswerDatasets7To9);
                                break;
                        }
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region "state 7: force correct datasets 1 to 6"
        [State(ForceCorrectDatasets1To6)]
        public void ForceCorrectDatasets1To6_State()
        
        {
            // Shows the answer after a second picture miss. It replays the stressed sentence while
            // highlight overlays switch on cue, then asks the learner to press the target, the
            // only icon left enabled.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _targetGraphic.Pressed -= TargetGraphic_Pressed;
                    _distractorGraphic.Pressed -= DistractorGraphicOnPressed;
                    _distractorGraphic2.Pressed -= DistractorGraphicOnPressed;
                    _distractorGraphic.Disable();
                    _distractorGraphic2.Disable();
                    _listenAgain = InitializeAudio("listen_again", AudioType.Instruction);
                    // The overlays are made with the target graphic as parent. The target's own
                    // highlight sprite is disposed so that the first overlay can take its place in
                    // case 1.
                    _hilightGraphic1 = InitializeGraphic("target_graphic_hi_" + (_questionNum + 1), parent: _targetGraphic, startHidden: false);
                    // The second highlight is optional for each question. It is made only if the
                    // media set has it.
                    _hilightGraphic2 = (MediaSet.Graphics.ContainsKey("target_graphic_hi2_" + (_questionNum+1))) ? InitializeGraphic("target_graphic_hi2_" + (_questionNum+1), parent: _targetGraphic, startHidden: false) : null;
                    if (_targetGraphic.HighlightSprite != null)
                    {
                        _targetGraphic.HighlightSprite.Dispose();
                    }
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_listenAgain));
                    _targetGraphic.HighlightSprite = _hilightGraphic1;
                    break;

                case 2:
                    // The distractor that was highlighted by the miss is cleared before the
                    // replay.
                    HighlightableHelperMethods.Unhighlight(_distractorGraphic);
                    HighlightableHelperMethods.Unhighlight(_distractorGraphic2);
                    // Cue points in the stressed audio switch the target highlight in order. "1"
                    // shows the first highlight, "2" removes it, "3" shows the second highlight if
                    // one exists, and "4" removes that. The handler is added every time this state
                    // runs.
                    _sentenceAudioStressed.CuePointReached += (s, e) =>
                    {
                        // The lambda reads the fields each time a cue fires, so it uses whatever
                        // target and overlays are current at that moment.
                        var target = _targetGraphic;
                        var onHi = _hilightGraphic1;
                        var offHi = _hilightGraphic2;
                        var location = _orig;

                        switch (e.Text)
                        {
                            // Cue 1 places the first overlay at _orig inside the target and
                            // highlights it; case 1 already made that overlay the highlight
                            // sprite.
                            case ("1"):
                                onHi.Location = location;
                                HighlightableHelperMethods.Highlight(target);
                                break;
                            case ("2"):
                                HighlightableHelperMethods.Unhighlight(target);
                                if (target.HighlightSprite != null)
                                {
                                    target.HighlightSprite.Dispose();
                                    target.HighlightSprite = null;
                                }
                                break;
                            case ("3"):
                                if (offHi != null)
                                {
                                    target.HighlightSprite = offHi;
                                    offHi.Location = location;
                                    HighlightableHelperMethods.Highlight(target);
                                }
                                break;
                            case ("4"):
                                HighlightableHelperMethods.Unhighlight(target);
                                if (target.HighlightSprite != null)
                                {
                                    target.HighlightSprite.Dispose();
                                    target.HighlightSprite = null;
                                }
                                break;
                        }
                        
                    };
                    StateManager.WaitFor(AudioManager.Play(_sentenceAudioStressed));
                    break;

                case 3:
                    //Resets the Target Graphic Sprite
                    _targetGraphic.HighlightSprite = InitializeGraphic("tMainHi_" + (_questionNum + 1), startHidden: false);
                    break;

                case 4:
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickhere, false));
                    HighlightableHelperMethods.StartFlashing(_targetGraphic);
                    break;

                case 6:
                    _targetGraphic.Pressed += TargetGraphic_Pressed;
                    _targetGraphic.Enable();
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region "state 8: force correct datasets 7 to 9"
        [State(ForceCorrectDatasets7To9)]
        public void ForceCorrectDatasets7To9_State()
        {

            // Shows the answer after a second text miss. Only the target text stays enabled,
            // highlighted chartreuse, and here pressing the text itself commits the answer, with
            // no checkmark step.
            switch (StateManager.Interaction)
            {
                case 0:
                    _distractor1Text.Disable();
                    _distractor2Text.Disable();
                    _targetAnswerText.SetHighlightColor(Colors.Chartreuse);
                    _targetAnswerText.Pressed -= TargetAnswerTextOnPressed;
                    _distractor1Text.Pressed -= DistractorGraphicOnPressed;
                    _distractor2Text.Pressed -= DistractorGraphicOnPressed;
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_notRight));
                    break;

                case 2:
                    // The grey highlight from the miss is removed from both distractors.
                    HighlightableHelperMethods.Unhighlight(_distractor1Text);
                    HighlightableHelperMethods.Unhighlight(_distractor2Text);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickhere, false));
                    HighlightableHelperMethods.StartFlashing(_targetAnswerText);
                    break;

                case 3:
                    _targetAnswerText.Pressed += TargetAnswerTextOnPressed;
                    _targetAnswerText.Enable();
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region "state 9 reward"
        [State(Reward)]
        public void Reward_State()
        {
            // Runs on every interaction of this state, not only on entry.
            _progressDots.Hide();
            switch (StateManager.Interaction)
            {
                // Clears the question screen: icons fade, texts are disposed, the boxes slide away
                // and the animation graphic is freed. The null checks cover datasets that never
                // made icons or a gecko.
                case 0:
                    _targetGraphic?.FadeOut(FadeOutTime);
                    _distractorGraphic?.FadeOut(FadeOutTime);
                    _distractorGraphic2?.FadeOut(FadeOutTime);
                    _iconBox?.SlideTo(_iconBoxInitial, 1000);
                    _animationGraphic?.Dispose();
                    _sentenceBox?.SlideTo(_sentenceBoxInitial, FadeInTime);
                    DisposeText();
                    _end1 = InitializeAudio("end1", AudioType.Instruction);
                    _end2 = InitializeAudio("end2", AudioType.Instruction);
                    _letsGo = InitializeAudio("_lets_go", AudioType.Instruction);
                    InitializeGem();
                    break;

                case 1:
                    // DisposeIcons runs one step after the fade-outs started in case 0.
                    DisposeIcons();
                    // Below 75 percent, the end2 audio plays and the pass flag is "0"; case 2 then
                    // leaves for Finale.
                    if (ScoreIsNotProficient())
                    {
                        _passedString = "0";
                        StateManager.WaitFor(AudioManager.Play(_end2, false));
                    }
                    break;

                case 2:
                    // Learners who are not proficient skip the gem and new jewel and go straight
                    // to Finale, with "0" saved as their pass flag.
                    if(ScoreIsNotProficient()) StateManager.GoToState(Finale);
                    break;

                case 3:
                    // A pass sets the flag to "1", clears the treasure mask completely and fades
                    // in the gem over the treasure.
                    _passedString = "1";
                    StateManager.WaitFor(AudioManager.PlaySfx(_rewardSfx, 0.5f, false, false));
                    _treasureMask.Opacity = 0;
                    _gem.FadeIn(1719);
                    _gem.Location = _orig;
                    break;

                case 4:
                    // Both the end1 audio and the door sound are waited on, so the new jewel is
                    // added after the doors have closed.
                    StateManager.WaitFor(AudioManager.Play(_end1, false));
                    StateManager.WaitFor(SlideDoorsAndJewelsBackToClosed());
                    break;

                case 5:
                    AddNewJewel();
                    break;

                case 6:
                    StateManager.GoToState(Finale);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region "state 12 finale"
        [State(Finale)]
        public void Finale_State()
        {
            // Saves and scores once, then flashes the LetsGo button, plays its prompt and hands
            // control back with input enabled and the timeout manager running.
            switch (StateManager.Interaction)
            {
                case 0:
                    // _finishUp makes sure the pass flag and score are saved only once, even if
                    // this interaction runs again.
                    if (_finishUp)
                    {
                        var passedData = new Dictionary<string, string>();
                        // The key uses the 1-based DataSet, while RetrievePreviousJewelsWon reads
                        // keys 0 to 8.
                        var key = "passed_dataset_" + DataSet;
                        passedData.Add(key, _passedString);
                        SetSavedData(passedData);
                        // SendScore runs only for datasets 2, 4, 6 and 9.
                        if (IsScoring) SendScore();
                        _finishUp = false;
                    }
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;

                case 1:
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo, false));
                    break;

                case 2:
                    UserInput.Enable();
                    TimeOutManager.Start();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region "Animation State"
        [State(IAnimation)]
        public void Animation_State()
        {
            // Plays one of three animations and then returns. Before calling
            // GoToState(IAnimation), the caller sets _animationStringsNum and the return state and
            // interaction.
            switch (StateManager.Interaction)
            {
                case 0:
                    //Randoms are generated and the random animation is chosen
                    if (_animNum - 1 < 0)
                    {
                        _animNum = DataSet < 7 ? 5 : 9;
                    }
                    else
                    {
                        _animNum--;
                    }
                    // The gecko is a still graphic slid in and out. The other two are sprite
                    // animations with a matching "LU_<name>_sfx" sound.
                    if (_animationStrings[_animationStringsNum] == "gecko")
                    {
                        _animationGraphic = InitializeGraphic("gecko", startHidden: false);
                    }
                    else
                    {
                        _randomAnimation = InitializeAnimation(_animationStrings[_animationStringsNum], startHidden: true);
                        _randomAudio = InitializeAudio("LU_" + _animationStrings[_animationStringsNum] + "_sfx", AudioType.Sfx);
                    }
                    break;

                case 1:
                    if (_animationStrings[_animationStringsNum] == "gecko")
                    {
                        // The gecko starts at _endPos, y 350. In cases 2 and 3 it rises to y 225
                        // and drops back.
                        _animationGraphic.Location = _endPos;
                    }
                    else
                    {
                        _randomAnimation.Location = _orig;
                        // Only the sprite animation's playback is waited on; its sound starts
                        // without a wait.
                        StateManager.WaitFor(_randomAnimation.Play());
                        //Plays sound of the animation doing something
                        AudioManager.Play(_randomAudio, false);
                    }
                    break;

                case 2:
                    if (_animationStrings[_animationStringsNum] == "gecko")
                    {
                        StateManager.WaitFor(_animationGraphic.SlideTo(_startPos, 1000));
                    }
                    break;

                case 3:
                    if (_animationStrings[_animationStringsNum] == "gecko")
                    {
                        StateManager.WaitFor(_animationGraphic.SlideTo(_endPos, FadeInTime));
                    }
                    break;

                case 4:
                    //The return interaction would allow for animations to be fun and interactive
                    StateManager.GoToState(_animationReturnState, _animationReturnInteraction);
                    break;
            }
        }
        #endregion
        #region "overrides"

        public override void TimedIn()
        {
            //Repeats question if in the Listen and Answer 1-6 state
            if (StateManager.State == ListenAndAnswerDatasets1To6)
            {
                // When the learner times back in, the current sentence is repeated as the last
                // instruction.
                AudioManager.SetLastInstruction(_sentenceAudio);
            }
            base.TimedIn();
        }

        public override void TimedOut(int timedOutTimes)
        {
            //Gives the remember audio to the user after the use has taken the time out the second time
            if (StateManager.State == ListenAndAnswerDatasets1To6)
            {
                // On the second timeout in datasets 1 to 6, the part-of-speech reminder plays in
                // place of the default timeout handling.
                if (timedOutTimes == 2)
                {
                    AudioManager.Play(_remember);
                }
                else
                {
                    // Timeouts other than the second one in state 4 fall through to the base
                    // handling, as do all timeouts in other states.
                    base.TimedOut(timedOutTimes);
                }
            }
            else
            {
                base.TimedOut(timedOutTimes);
            }
        }
        #endregion

        #region "helper methods"

        /// <summary>
        /// Returns 0 to number - 1 in shuffled order, so each value appears exactly once. For 3
        /// this is one of six orders, such as {1, 2, 0}.
        /// </summary>
        private int[] GenerateRandoms(int number)
        {
            var randomIcons = new int[number];
            for (int i = 0; i < number; i++)
            {
                randomIcons[i] = i;
            }
            randomIcons.Shuffle(RandomFactory);
            return randomIcons;
        }

        private bool AllQuestionsDone()
        {
            // Starts from true and ANDs each attempt, so an empty _attempts array reports all
            // done.
            return _attempts.Aggregate(true, (current, t) => current && t.AllDone());
        }

        /// <summary>
        /// Datasets 7 to 9 pair questions on one passage: even indexes (0, 2, 4...) are the first
        /// question of a passage and play the passage audio, while odd indexes reuse it.
        /// </summary>
        private bool IsFirstOfTwoQuestions(int questionNum)
        {
            return (questionNum%2 == 0);
        }

        /// <summary>
        /// Each flag array holds exactly one true entry that is shuffled into place, so a single
        /// random question per run plays the extra animation. The array lengths must be at least
        /// _numberOfQuestions, because they are indexed by the question number.
        /// </summary>
        private void SetupRandomAnimations()
        {
            _animationStrings = new[] {"monkey", "toucan", "gecko"};
            _animationStrings.Shuffle(RandomFactory);
            _animationBoolsLowerDatasets = new [] {true, false, false, false, false, false};
            _animationBoolsLowerDatasets.Shuffle(RandomFactory);
            _animationBoolsUpperDatasets = new [] { false, false, false, false, false, false, false, false, false, true};
            _animationBoolsUpperDatasets.Shuffle(RandomFactory);
            // Datasets 7 to 9 use a ten-slot array and the others a six-slot array, matching
            // NumPossible in SetupScoring.
            _animationBoolsSuccess = DataSet >= 7 ? new [] {true, false, false, false, false, false, false, false, false, false} : new[] {false, false, false, false, false, true };
            _animationBoolsSuccess.Shuffle(RandomFactory);
        }

        /// <summary>
        /// The three alignment values also serve as a shuffled position index of 0, 1 or 2 when the
        /// enum is cast from _randomIconNums. Thirds are 267 wide, so 267 times an index of 0 to 2
        /// gives the icon column.
        /// </summary>
        private double AlignGraphic(AlignmentType alignmentType, double graphicWidth)
        {
            switch (alignmentType)
            {
              case AlignmentType.CenterHorizontalInScreen:
                    return (RoomWidth - graphicWidth) / 2;
              case AlignmentType.CenterHorizontalInFirstThird:
                    // Index 1 is named FirstThird, yet it centres within the leftmost 267 pixels.
                    return (267 - graphicWidth) / 2;
              case AlignmentType.CenterHorizontalInLastThird:
                    // RoomWidth * 2 / 3 uses integer arithmetic, 1600 / 3 = 533, so a 200-wide
                    // text sits at 33.5 + 533 = 566.5.
                    return (267 - graphicWidth) / 2 + (RoomWidth * 2 / 3);
            }
            // Reached only for a value outside the three members, which gives x 0.
            return 0;
        }
        
        private IText MakeText(TextType textType)
        {
            // Answer texts wrap in a fixed 200x200 box. The question text keeps its natural width,
            // so AlignGraphic can centre it by its Width.
            var text = InitializeText(string.Empty);
            if (textType != TextType.QuestionSentenceText)
            {
                text.WordWrap = true;
                text.VerticalContentAlignment = VerticalContentAlignment.Top;
                text.Width = AnswerBoxWidth;
                text.Height = AnswerBoxHeight;
                text.FontSize = AnswerChoicesFontSize;
            }
            else
            {
                text.FontSize = 20;
            }
            text.Opacity = 0;
            // Reads the strings for the current _questionNum. The answer texts are centred within
            // their 200-wide box.
            switch (textType)
            {
	            case TextType.QuestionSentenceText:
                    text.SetText(_data.QuestionData[_questionNum].QuestionText);
	                break;
                case TextType.TargetAnswerText:
                    text.SetText(_data.QuestionData[_questionNum].AnswerText);
                    text.TextAlignment = TextAlignment.Center;
                    break;
                case TextType.Distractor1Text:
                    text.SetText(_data.QuestionData[_questionNum].DistractorOne);
                    text.TextAlignment = TextAlignment.Center;
                    break;
                case TextType.Distractor2Text:
                    text.SetText(_data.QuestionData[_questionNum].DistractorTwo);
                    text.TextAlignment = TextAlignment.Center;
                    break;
            }
            return text;
        }

        private enum TextType
        {
            QuestionSentenceText,
            TargetAnswerText,
            Distractor1Text,
            Distractor2Text
        }

        private ActivityPercentageData SetupScoring()
        {
            // Datasets 1 to 6 have six questions and datasets 7 to 9 have ten, which matches the
            // lengths of the animation flag arrays.
            var numPossible = (short) (DataSet <= 6 ? 6 : 10);
            var percentageData = new ActivityPercentageData
            {
                NumCorrect = 0,
                NumPossible = numPossible,
                Responses = new List<ActivityQuestionInfo>()
            };
            return percentageData;
        }

        private bool IsScoring
        {
            // Only the last dataset of each group reports a percentage score.
            get { return ((DataSet == 2) || (DataSet == 4) || (DataSet == 6) || (DataSet == 9)); }
        }

        /// <summary>
        /// Response 0 means the target was chosen; 1 or 2 names the distractor. _numCorrect counts
        /// correct answers on either try, but _percentageData.NumCorrect counts only first-try
        /// correct answers.
        /// </summary>
        private void ScoreResponse(short response)
        {
            var info = new ActivityQuestionInfo();
            if (response == 0)
            {
                _numCorrect += 1;
            }
            info.Response = response;

            // FirstTryToAnswer is set false after the first wrong answer, so the second answer to
            // a question is recorded as attempt 2.
            if (_attempts[_questionNum].FirstTryToAnswer)
            {
                info.AttemptNumber = 1;
                if (response == 0)
                {
                    _percentageData.NumCorrect += 1;
                }
            }
            else
            {
                info.AttemptNumber = 2;
            }
            // QuestionNumber is 1-based, matching the media names.
            info.QuestionNumber = (short) (_questionNum + 1);
            _percentageData.Responses.Add(info);
        }

        private void SendScore()
        {
            // IsScoring guards the only call, so DataSet is always one of these four cases and one
            // of the four names is always chosen.
            var subsectionString = "";
            switch (DataSet)
            {
                case 2:
                    subsectionString = "noun_comp";
                    break;
                case 4:
                    subsectionString = "noun_verb_comp";
                    break;
                case 6:
                    subsectionString = "noun_verb_adj_comp";
                    break;
                case 9:
                    subsectionString = "connected_discourse_comp";
                    break;
            }
            var subsectionData = new Dictionary<string, ActivityPercentageData> { { subsectionString, _percentageData } };
            SetPercentageScoresData(subsectionData);
        }
        /// <summary>
        /// Tracks one question: whether the next answer is a first try, whether the question was
        /// answered right, and how many answers have been committed. A wrong answer raises
        /// NumberOfTimesSeen, and a right one also sets GotItRight.
        /// </summary>
        public class Attempt
        {
            public bool FirstTryToAnswer { get; set; }
            public bool GotItRight { get; set; }
            public int NumberOfTimesSeen { get; set; }

            public Attempt()
            {
                FirstTryToAnswer = true;
                GotItRight = false;
                NumberOfTimesSeen = 0;
            }

            /// <summary>
            /// A question counts as finished once it is answered right or has been seen twice. The
            /// second wrong answer still leads to a forced-correct pass, but the question is not
            /// offered again.
            /// </summary>
            public bool AllDone()
            {
                return ((NumberOfTimesSeen >= 2)||GotItRight);
            }
        }
        #endregion

        #region "state 9 helper methods"

        private void InitializeGem()
        {
            // The gem colour cycles with DataSet: 1 and 4 give blue, 2 gives green, and 3, 6 and 9
            // give yellow.
            switch (DataSet%3)
            {
                case 0:
                    _gem = InitializeGraphic("yellow_gem", startHidden: false);
                    break;
                case 1:
                    _gem = InitializeGraphic("blue_gem", startHidden: false);
                    break;
                case 2:
                    _gem = InitializeGraphic("green_gem", startHidden: false);
                    break;
            }
            // The gem starts transparent. Reward case 3 fades it in, and
            // SlideDoorsAndJewelsBackToClosed fades it out.
            _gem.Opacity = 0;
        }
        /// <summary>
        /// Jewels for earlier datasets: indexes 0 to 4 go on the left door and 5 and up on the
        /// right at index i-5. Each jewel is shown only if that dataset was passed, except jewel 0,
        /// which is always shown. Each array has five slots.
        /// </summary>
        private void InitializeAndPlaceJewels()
        {
            // Five slots per door hold jewels 0 to 4 on the left and 5 to 9 on the right.
            // AddNewJewel fills index DataSet, reaching right slot 4 for dataset 9.
            _leftJewels = new IGraphic[NumberOfIcons + 2];
            _rightJewels = new IGraphic[NumberOfIcons + 2];
            // Creates one jewel per earlier dataset, i from 0 to DataSet - 1, cycling through
            // jewel1 to jewel3 by i % 3. For DataSet 7, jewels 0 to 4 go left and 5 and 6 go to
            // right slots 0 and 1.
            for (int i = 0; i < DataSet; i++)
            {
                var test = InitializeGraphic("jewel" + (i % 3 + 1), startHidden: false);

                // Left jewels 3 and 4 sit 150 lower than the first three.
                if (i <= 4)
                {
                    _leftJewels[i] = test;
                    _leftJewels[i].Location = _orig;
                    if (i == 3)
                    {
                        _leftJewels[i].Location = new Point(0, 150);
                    }
                    if (i == 4)
                    {
                        _leftJewels[i].Location = new Point(0, 150);
                    }
                }
                if (i >= 5)
                {
                    _rightJewels[i-5] = test;
                    // Right jewels rest at (98, 50), except slot 0, which sits at (98, -100).
                    _rightJewels[i - 5].Location = new Point(98, 50);
                    if (i == 5)
                    {
                        _rightJewels[i - 5].Location = new Point(98, -100);
                    }
                }
                if(_passedDatasets[i] == false) test.Opacity = 0;
                if(i==0) test.Opacity = 1;
            }
        }

        /// <summary>
        /// Slides the doors and jewels back to the resting positions set in
        /// InitializeAndPlaceJewels. Only the door sound is returned to wait on.
        /// </summary>
        private WaitEvent SlideDoorsAndJewelsBackToClosed()
        {
            // The door sound's event is returned so that Reward can wait on it. The mask fades
            // back in, and the gem fades out over 525.
            var sfxEvent = AudioManager.PlaySfx(_doorsOpenSfx, 0.5f, false, false);
            _treasureMask.FadeIn(DoorSlideTime);
            _gem.FadeOut(525);
            _doorLeft.SlideTo(_orig, DoorSlideTime);
            _doorRight.SlideTo(_orig, DoorSlideTime);
            // Only the jewels made in InitializeAndPlaceJewels are moved. The new jewel is added
            // after this, already at its closed position.
            for (int i = 0; i < DataSet; i++)
            {
                if (i <= 4)
                {
                    var jewelPos = _orig;
                    if (i == 3 || i == 4)
                    {
                        jewelPos = new Point(0, 150);
                    }
                    _leftJewels[i].SlideTo(jewelPos, DoorSlideTime);
                }
                if (i >= 5)
                {
                    var jewelPos = new Point(98, 50);
                    if (i == 5)
                    {
                        jewelPos = new Point(98, -100);
                    }
                    _rightJewels[i-5].SlideTo(jewelPos, DoorSlideTime);
                }
            }
            return sfxEvent;
        }

        private void SlideDoorsAndJewels()
        {
            // Each call opens the doors one step wider from where they are and moves the jewels by
            // the same amount, so they stay on their doors. In dataset 2, after three rewarded
            // answers the left door is at x -201 and the right at 201.
            StateManager.WaitFor(AudioManager.PlaySfx(_doorsOpenSfx, 0.5f, false, false));
            switch (DataSet)
            {
                case 1:
                case 3:
                case 5:
                    // Compound assignment lowers the stored opacity straight away and passes the
                    // new value as the fade target, so each correct answer uncovers a little more
                    // treasure: 0.15 a step here, and 0.1 for datasets 7 to 9.
                    _treasureMask.FadeTo(DoorSlideTime, (float)(_treasureMask.Opacity -= 0.15));
                    _doorLeft.SlideTo(new Point(_doorLeft.Location.X - DoorSlideDistanceLowerOddDatasets, 0), DoorSlideTime);
                    _doorRight.SlideTo(new Point(_doorRight.Location.X + DoorSlideDistanceLowerOddDatasets, 0), DoorSlideTime);
                    for (int i = 0; i < DataSet; i++)
                    {
                        if (i <= 4)
                        {
                            _leftJewels[i].SlideTo(new Point(_leftJewels[i].Location.X - DoorSlideDistanceLowerOddDatasets, _leftJewels[i].Location.Y), DoorSlideTime);
                        }
                        if (i >= 5)
                        {
                            _rightJewels[i - 5].SlideTo(new Point(_rightJewels[i - 5].Location.X + DoorSlideDistanceLowerOddDatasets, _rightJewels[i - 5].Location.Y), DoorSlideTime);
                        }
                    }
                    break;
                case 2:
                case 4:
                case 6:
                    _treasureMask.FadeTo(DoorSlideTime, (float)(_treasureMask.Opacity -= 0.15));
                    _doorLeft.SlideTo(new Point(_doorLeft.Location.X - DoorSlideDistanceLowerEvenDatasets, 0), DoorSlideTime);
                    _doorRight.SlideTo(new Point(_doorRight.Location.X + DoorSlideDistanceLowerEvenDatasets, 0), DoorSlideTime);
                    for (int i = 0; i < DataSet; i++)
                    {
                        if (i <= 4)
                        {
                            _leftJewels[i].SlideTo(new Point(_leftJewels[i].Location.X - DoorSlideDistanceLowerEvenDatasets, _leftJewels[i].Location.Y), DoorSlideTime);
                        }
                        if (i >= 5)
                        {
                            _rightJewels[i - 5].SlideTo(new Point(_rightJewels[i - 5].Location.X + DoorSlideDistanceLowerEvenDatasets, _rightJewels[i - 5].Location.Y), DoorSlideTime);
                        }
                    }
                    break;
                case 7:
                case 8:
                case 9:
                    // Datasets 7 to 9 take 0.1 off the mask opacity per step, so ten steps remove
                    // 1.0 from its starting value.
                    _treasureMask.FadeTo(DoorSlideTime, (float)(_treasureMask.Opacity -= 0.1));
                    _doorLeft.SlideTo(new Point(_doorLeft.Location.X - DoorSlideDistanceUpperDatasets, 0), DoorSlideTime);
                    _doorRight.SlideTo(new Point(_doorRight.Location.X + DoorSlideDistanceUpperDatasets, 0), DoorSlideTime);
                    for (int i = 0; i < DataSet; i++)
                    {
                        if (i <= 4)
                        {
                            _leftJewels[i].SlideTo(new Point(_leftJewels[i].Location.X - DoorSlideDistanceUpperDatasets, _leftJewels[i].Location.Y), DoorSlideTime);
                        }
                        if (i >= 5)
                        {
                            _rightJewels[i - 5].SlideTo(new Point(_rightJewels[i - 5].Location.X + DoorSlideDistanceUpperDatasets, _rightJewels[i - 5].Location.Y), DoorSlideTime);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Places the highlighted jewel for the dataset just passed at index DataSet, using the
        /// same left/right split as the stored jewels. Dataset 9 is placed at its own height.
        /// </summary>
        private void AddNewJewel()
        {
            // The new jewel uses the highlighted art in the same colour as the stored jewel at
            // this index. For example, DataSet 4 loads jewel2hi, matching jewel2 at index 4.
            var datasetNum = DataSet;
            var myJewel = InitializeGraphic("jewel" + (datasetNum % 3 + 1) + "hi", startHidden: false);
            myJewel.Opacity = 0;
            if (datasetNum <= 4)
            {
                _leftJewels[datasetNum] = myJewel;
                _leftJewels[datasetNum].Location = _orig;
                if (datasetNum == 3)
                {
                    _leftJewels[datasetNum].Location = new Point(0, 150);
                }
                if (datasetNum == 4)
                {
                    _leftJewels[datasetNum].Location = new Point(0, 150);
                }
            }
            if (datasetNum >= 5)
            {
                _rightJewels[datasetNum - 5] = myJewel;
                _rightJewels[datasetNum - 5].Location = new Point(98, 50);
                if (datasetNum == 5)
                {
                    _rightJewels[datasetNum - 5].Location = new Point(98, -100);
                }
                if (datasetNum == 9)
                {
                    _rightJewels[datasetNum - 5].Location = new Point(98, 200);
                }
            }
            // The jewel fades in while the jewel sound plays, and the step waits on the sound.
            myJewel.FadeIn(FadeInTime);
            StateManager.WaitFor(AudioManager.PlaySfx(_smallJewelSfx, 0.5f, false, false));
        }
        #endregion

        #region "state 2 & 5 helper methods"

        private void InitializeSpeakerAnimation()
        {
            // The timer repeats and calls AnimateSpeaker, and the frame counter restarts at 0 for
            // each new animation.
            _speakerAnimation = InitializeActivityTimer(1000, AnimateSpeaker, true);
            _speakerAnimationFrame = 0;
            _whiteScreen = InitializeGraphic("whiteScreen", startHidden: false);
            _speaker1 = InitializeGraphic("speaker1", startHidden: false);
            _speaker2 = InitializeGraphic("speaker2", startHidden: false);
            _speaker3 = InitializeGraphic("speaker3", startHidden: false);
            _speaker4 = InitializeGraphic("speaker4", startHidden: false);
            _speakers = new [] {_speaker2, _speaker3, _speaker4};
            _whiteScreen.Opacity = 0;
            _whiteScreen.Location = _orig;
            // The step waits on the white screen reaching 0.7 opacity. Speakers 2 to 4 start
            // invisible, and speaker1 fades in over FadeInTime / 10.
            StateManager.WaitFor(_whiteScreen.FadeTo(FadeInTime, 0.7f));
            foreach (var speaker in _speakers)
            {
                speaker.Opacity = 0;
                speaker.Location = _orig;
            }
            _speaker1.Opacity = 0;
            _speaker1.Location = _orig;
            _speaker1.FadeIn(FadeInTime/10);
        }

        /// <summary>
        /// Runs once a second. Frames 1 to 3 turn on speakers 2 to 4 one by one, and the next tick
        /// clears them all.
        /// </summary>
        private void AnimateSpeaker(object sender, ActivityTimerEventArgs args)
        {
            // Checks for the wrap before indexing, so the frame never goes past _speakers.Length -
            // 1.
            if (_speakerAnimationFrame == _speakers.Length)
            {
                _speakerAnimationFrame = 0;
                foreach (var speaker in _speakers)
                {
                    speaker.Opacity = 0;
                }
            }
            else
            {
                // Trace: the ticks light speaker2, speaker3 and speaker4 as the frame goes from 0
                // to 3. The fourth tick hides all three and resets the frame, so one cycle is four
                // ticks long.
                _speakers[_speakerAnimationFrame].Opacity = 1;
                _speakerAnimationFrame++;
            }
        }

        private void FadeOutSpeakerAnimation()
        {
            // Only fades the graphics; DisposeSpeakerAnimation disposes them one interaction
            // later.
            foreach (var speaker in _speakers)
            {
                speaker.FadeOut(FadeInTime);
            }
            _speaker1.FadeOut(FadeInTime);
            _whiteScreen.FadeOut(FadeInTime);
        }

        private void DisposeSpeakerAnimation()
        {
            // Skips null entries in _speakers, and the null checks on the speaker and screen allow
            // this to be called even if they were never created.
            foreach (var speaker in _speakers.Where(speaker => speaker != null))
            {
                speaker.Dispose();
            }
            _speaker1?.Dispose();
            _whiteScreen?.Dispose();
        }

        /// <summary>
        /// Advances from the current question, wrapping from the last index to 0, and skips any
        /// question whose attempt is already done. The first call starts at -1, so it returns 0
        /// unless question 0 is done. If every attempt were done the loop would never end, so
        /// callers check AllQuestionsDone first.
        /// </summary>
        private int GetNextQuestion()
        {
            var nextQuestion = _questionNum;
            do
            {
                // With six questions, index 5 wraps to 0. A done question is passed over, so
                // starting from 4 with 5 done, the next is 0 if 0 is open.
                nextQuestion = nextQuestion == (_numberOfQuestions - 1) ? 0 : nextQuestion + 1;
            } while (_attempts[nextQuestion].AllDone());
            return nextQuestion;
        }

        /// <summary>
        /// Proficiency is 75% of NumPossible, using _numCorrect, which counts correct answers on
        /// any attempt. With NumPossible 6, five correct gives 5/6 = 0.83, which passes; four gives
        /// 0.67, which does not. _numCorrect is a double, so this divides as floating point.
        /// </summary>
        private bool ScoreIsNotProficient()
        {
            // With ten possible, 8 / 10 = 0.8 passes and 7 / 10 = 0.7 fails. Forced answers are
            // never scored, so they do not add to _numCorrect.
            return (_numCorrect/_percentageData.NumPossible < 0.75);
        }
        private void DisposeIcons()
        {
            // Highlight sprites are disposed before their owners. A null field, as on the first
            // question, is skipped.
            if (_targetGraphic != null)
            {
                if (_targetGraphic.HighlightSprite != null)
                {
                    _targetGraphic.HighlightSprite.Dispose();
                }
                _targetGraphic.Dispose();
            }
            if (_distractorGraphic != null)
            {
                if (_distractorGraphic.HighlightSprite != null)
                {
                    _distractorGraphic.HighlightSprite.Dispose();
                }
                _distractorGraphic.Dispose();
            }
            if (_distractorGraphic2 != null)
            {
                if (_distractorGraphic2.HighlightSprite != null)
                {
                    _distractorGraphic2.HighlightSprite.Dispose();
                }
                _distractorGraphic2.Dispose();
            }
        }

        private void DisposeText()
        {
            // Called at the start of each passage question and again in Reward. A text that was
            // never created is skipped.
            if (_questionText != null)
            {
                _questionText.Dispose();
            }
            if (_targetAnswerText != null)
            {
                _targetAnswerText.Dispose();
            }
            if (_distractor1Text != null)
            {
                _distractor1Text.Dispose();
            }
            if (_distractor2Text != null)
            {
                _distractor2Text.Dispose();
            }
        }
        #endregion
    }
}
