/*
 * Runs a syllable-splitting activity as a state machine. Each [State] method is re-entered with
 * StateManager.Interaction counting up, and each case does setup, waits on audio or animation
 * through WaitFor, or jumps elsewhere with GoToState. For each question the child first drags a
 * separator inside the target word and confirms with the check mark, hearing feedback after wrong
 * splits. The child then picks one of three shuffled word clouds and answers yes or no on whether
 * it fits a sentence. Callbacks record the response and read _currentState to route. Scores build
 * up per skill in _scoreResponses and attempt details in _saveData, which is sent after the third
 * question and can be reloaded by LoadState to resume there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;
using Color = QuaviTix.Color;

namespace SelvoVel.SyllableSplit
{
	// Activity: Syllable split
	[ProductFeature((Product.Jr))]
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.CustomerVisible)]
	public class SyllableSplit : Activity
	{
		#region State Constants
        /// <summary>
        /// Ids that tie each [State] method to its GoToState target. Only SplitWordState,
        /// SelectCloudState and IdentifySentenceState are ever stored in _currentState, so the
        /// check-mark and listen-button handlers can tell which phase they are in even while a
        /// transient state such as AnswerSelected is running.
        /// </summary>
        protected const int IntroState = 1;
	    protected const int QuestionSetupState = 2;
	    protected const int SplitWordState = 3;
	    protected const int LightningBoltState = 4;
	    protected const int SplitFirstIncorrectState = 5;
	    protected const int SplitSecondIncorrectState = 6;
	    protected const int SelectCloudState = 7;
	    protected const int SelectCloudForceCorrectState = 8;
	    protected const int IdentifySentenceState = 9;
	    protected const int CorrectWordSelectedState = 10;
	    protected const int IncorrectWordSelectedState = 11;
	    protected const int AnswerSelectedState = 12;
	    protected const int ClickLetsGoState = 13;
        #endregion

        #region Constants
        /// <summary>
        /// Keys for _saveData and for the ActivitySpecific dictionary read back by LoadState.
        /// Per-question entries are built as skill + question number + suffix, so a skill named
        /// "Split" at question 2 gives "Split2FirstResponse". Per-skill totals use skill +
        /// NumCorrectKey or skill + NumPossibleKey. SaveKey holding "True" is what marks a
        /// resumable save.
        /// </summary>
        private const string SaveKey = "SaveKey";
        private const string FirstResponseKey = "FirstResponse";
        private const string AnsweredCorrectKey = "AnsweredCorrect";
        private const string AttemptsTriedKey = "AttemptsTried";
        private const string NumCorrectKey = "NumCorrectKey";
        private const string NumPossibleKey = "NumPossibleKey";
	    /// <summary>
	    /// ButtonYLocation is the shared y of the cloud buttons and the yes/no buttons, each
	    /// measured inside its parent cloud. CloudMoveTime is passed to every MoveTo of the two big
	    /// clouds, and PauseToReadDelay to the Delay calls that hold a highlight on screen.
	    /// </summary>
	    private const double TargetFontSize = 90;
	    private const double ButtonYLocation = 280;
	    private const int CloudMoveTime = 2000;
	    private const int PauseToReadDelay = 2000;

        /// <summary>
        /// The word cloud starts off the left edge (x -650) and slides to x 50 for each phase. The
        /// sentence cloud waits past the right edge (x 820, beyond the 800-wide background) and
        /// slides in only for the sentence step.
        /// </summary>
        private readonly Point _progressDotsPosition = new Point(15, 570);
        private readonly Point _cloudLeftLocation = new Point(-650, 53);
        private readonly Point _cloudOnScreenLocation = new Point(50, 53);
        private readonly Point _cloudRightLocation = new Point(820, 53);
        private readonly Point _checkMarkLocation = new Point(340, 480);
	    #endregion

        #region Members
        /// <summary>
        /// Recreated in SplitWord for every question and disposed in LightningBolt. Its Characters
        /// list is indexed by letter position in the target word, which the highlight helpers and
        /// the lightning placement rely on.
        /// </summary>
        private IWordSplitter _wordSplitter;
        private readonly IWordSplitterFactory _wordSplitterFactory;
        private IVideo _intro;
        private IAnimation _lightningAnimation;
        private IGraphic _background;
        private IGraphic _cloud;
        private IGraphic _cloudSplitLeft;
        private IGraphic _cloudSplitRight;
        private IGraphic _sentenceCloud;

        /// <summary>
        /// _selectedCloud is the cloud button pressed most recently in the current question. It is
        /// reset to null in QuestionSetup, so the check mark does nothing in the cloud phase until
        /// a cloud has been chosen.
        /// </summary>
        private IButtonSprite _noButton;
        private IButtonSprite _yesButton;
        private IButtonSprite _checkMark;
        private IButtonSprite _selectedCloud;

        /// <summary>
        /// The three answer buttons, parented to the word cloud. _cloudButtons maps each one to the
        /// word and audio assigned for the current question, reassigned after a shuffle in
        /// SetupQuestionMedia. _selectedClouds holds buttons already confirmed in this question so
        /// they stay dimmed and disabled on a retry; it is cleared in QuestionSetup.
        /// </summary>
        protected IButtonSprite Cloud1;
        protected IButtonSprite Cloud2;
        protected IButtonSprite Cloud3;
        private readonly Dictionary<IButtonSprite, Cloud> _cloudButtons;
	    private readonly List<IButtonSprite> _selectedClouds;

        /// <summary>
        /// Accumulates attempt entries through UpdateSaveData for the whole session; SaveState adds
        /// totals to it and sends it.
        /// </summary>
        private Dictionary<string, string> _saveData;

        /// <summary>
        /// Loaded once at construction. The first question supplies both skill names, which then
        /// key the scores and save entries of every question, so the dataset needs at least one
        /// question.
        /// </summary>
        private readonly SyllableSplitData _syllableSplitData;
        
        private IText _targetWord;
        private IText _syllable1;
        private IText _syllable2;
        private IText _targetSentence;
        
        /// <summary>
        /// Per-question strings copied in SetupQuestionMedia. The two sentence parts surround the
        /// chosen word in IdentifySentence, the three letter strings drive the first-wrong-split
        /// hints, and _feedbackSentence2 is read only to check whether it contains "short".
        /// </summary>
        private string _feedbackSentence2;
        private string _targetSentenceA;
        private string _targetSentenceB;
        private string _highlightLetters1;
        private string _highlightLetters2;
        private string _highlightLetters3;

        private readonly string _splitSkillName;
        private readonly string _percentageSkillName;
        
        #region Media
        /// <summary>
        /// Prompt clips loaded once in InitMedia. The AudioStarted/AudioStopped overrides match
        /// several of them by their load name to flash the matching control while they play.
        /// </summary>
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct12;
        private IAudio _instruct13;
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _instruct18;
        private IAudio _instruct19;
        private IAudio _instruct20;
        private IAudio _instruct31;
        
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _lightningSfx;
        private IAudio _windSfx;

        /// <summary>
        /// Reloaded for every question under names "Q" + question number + suffix. The second and
        /// third feedback clips and the second sentence clip can be null, and every state that
        /// plays them tests for null first.
        /// </summary>
        private IAudio _targetWordAudio;
        private IAudio _targetSentence1Audio;
        private IAudio _targetSentence2Audio;
        private IAudio _distractor1Audio;
        private IAudio _distractor2Audio;
        private IAudio _feedbackSentence1Audio;
        private IAudio _feedbackSentence2Audio;
        private IAudio _feedbackSentence3Audio;

        /// <summary>
        /// Audio of the cloud pressed last. It is played when the cloud is chosen and spliced into
        /// the sentence and feedback sequences.
        /// </summary>
        private IAudio _selectedWordAudio;
        
        /// <summary>
        /// Exactly three clips; _random.Next(0,3) returns 0, 1 or 2, so every pick lands inside the
        /// list.
        /// </summary>
        private readonly List<IAudio> _rewardSounds; 
        #endregion

	    /// <summary>
	    /// _selectedYes only picks which feedback sequence plays. _firstAnswerSelected lets
	    /// Instruct3 play once per phase and is reset in QuestionSetup and SelectCloud.
	    /// _selectedCorrectAudio is true when the chosen cloud's text equals the target word, and
	    /// both yes and no route on it alone.
	    /// </summary>
	    private bool _selectedYes;
        private bool _firstAnswerSelected;
        private bool _selectedCorrectAudio;

        private readonly IProgressDotsFactory _progressDotsFactory;
        private IProgressDots _progressDots;

	    private readonly Random _random;
       
        /// <summary>
        /// _incorrectCount counts misses in the current phase and is reset when the cloud phase
        /// starts fresh. _response holds the separator index in the split phase and 0/1/2 (target,
        /// distractor 1, distractor 2) in the cloud phase; both values feed scoring and save data.
        /// _correctSplitIndex is where the second syllable starts in the target word.
        /// </summary>
        private int _currentState;
	    private int _incorrectCount;
	    private int _response;
	    private int _currentQuestion;
	    private int _correctSplitIndex;
	    
        /// <summary>
        /// Two progress dots per question: dot 2q for the split of question q and dot 2q+1 for its
        /// identify step.
        /// </summary>
        private int _numQuestions;
        private readonly Dictionary<string, ActivityPercentageData> _scoreResponses;
	    #endregion

        /// <summary>
        /// Accessors that expose private state to subclasses.
        /// </summary>
        protected IWordSplitter Test_WordSplitObject { get { return _wordSplitter; } }
        protected int test_currentQuestionIndex { get { return _currentQuestion; } }
        protected SyllableSplitData test_syllableSplitData { get { return _syllableSplitData; } }
        protected IButtonSprite Test_CheckMark { get { return _checkMark; } }
        protected IButtonSprite Test_YesButton { get { return _yesButton; } }
        protected IButtonSprite Test_NoButton { get { return _noButton; } }
        protected IButtonSprite Test_Cloud1 { get { return Cloud1; } }
        protected IButtonSprite Test_Cloud2 { get { return Cloud2; } }
        protected IButtonSprite Test_Cloud3 { get { return Cloud3; } }
        protected Dictionary<IButtonSprite, Cloud> Test_CloudButtons { get { return _cloudButtons; } }
        protected IAudio Test_TargetWordAudio { get { return _targetWordAudio; } }
        protected IAudio Test_Distractor1Audio { get { return _distractor1Audio; } }
        protected IAudio Test_Distractor2Audio { get { return _distractor2Audio; } }
       
        /// <summary>
        /// Activity Constructor
        /// </summary>
        /// <param name="dependencies">Dependency object provided by the framework to Activities as a parameter to their respective Activity Constructor.</param>
        /// <param name="progressDotsFactory">The factory to create the progress dots</param>
        /// <param name="wordSplitterFactory">The factory to create the word splitter</param>
        public SyllableSplit(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IWordSplitterFactory wordSplitterFactory) : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
            _wordSplitterFactory = wordSplitterFactory;
            _saveData = new Dictionary<string, string>();
            // Loaded before any state runs, because the skill names below and the question count
            // in InitMedia both come from it.
            _syllableSplitData = new SyllableSplitDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            _splitSkillName = _syllableSplitData.QuestionDatas[0].SkillNameSplit;
            _percentageSkillName = _syllableSplitData.QuestionDatas[0].SkillNameIdentify;

            _random = new Random();

            _cloudButtons = new Dictionary<IButtonSprite, Cloud>();
	        _selectedClouds = new List<IButtonSprite>();
            _rewardSounds = new List<IAudio>();

            _scoreResponses = new Dictionary<string, ActivityPercentageData>();
        }

        #region States
        /// <summary>
        /// Media Setup and Walkthrough
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            // Intro must create media and hook callbacks (case 0) before SetupMedia positions
            // anything (case 1). The intro video is awaited, then disposed before the progress
            // dots are laid out.
            switch (StateManager.Interaction)
            {
                case 0:
                    InitMedia();
                    SetupCallbacks();
                    break;
                case 1:
                    SetupMedia();
                    break;
                case 2:
                    StateManager.WaitFor(_intro.Play());
                    break;
                case 3:
                    _intro.Dispose();
                    
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    _progressDots.Location = _progressDotsPosition;
                    break;
                case 4:
                    // LoadState runs after the dots are initialized because it sets dot statuses.
                    // It may also move _currentQuestion to 3, so the QuestionSetup that follows
                    // loads that question.
                    LoadState();
                    StateManager.GoToState(QuestionSetupState); // QuestionSetup
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QuestionSetupState)]
        public void QuestionSetup()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Per-question reset. Buttons are disabled here, one interaction before
                    // _cloudButtons and _selectedClouds are cleared, so the disable loop still
                    // sees all three buttons.
                    _incorrectCount = 0;
                    _selectedWordAudio = null;
                    _selectedCloud = null;
                    _firstAnswerSelected = true;

                    DisableCloudButtons();
                    DisableYesNoButtons();
                    break;
                case 1:
                    // Clearing drops the three buttons as keys; SetupQuestionMedia adds them back
                    // through its indexer assignments.
                    _cloudButtons.Clear();
                    _selectedClouds.Clear();
                    break;
                case 2:
                    SetupQuestionMedia();
                    break;
                case 3:
                    // Example: word "pencil" with second syllable "cil" gives 3. The check mark
                    // compares this with the separator index the splitter reports. The text object
                    // is hidden because the splitter draws its own letters, and it is placed 75
                    // above the cloud's centre for when SelectCloud shows it again.
                    _correctSplitIndex = CalculateSplitIndex(_targetWord.GetText(), _syllable2.GetText());
                    _targetWord.Visible = false;
                    _targetWord.CenterOnParent();
                    _targetWord.Location = new Point(_targetWord.X, _targetWord.Y - 75);
                    StateManager.GoToState(SplitWordState); // SplitWord
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

	    [State(SplitWordState)]
        public void SplitWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _currentState = SplitWordState;
                    // A new splitter is built inside the word cloud from the current target word.
                    // Its download is awaited before Layout in the next interaction, and its
                    // separator event is subscribed once per splitter.
                    _wordSplitter = _wordSplitterFactory.Create(
                        _targetWord.GetText(), Point.Origin, MediaSet, "LightningBolt", "LightningBoltHi", _cloud, 25, 60);
                    StateManager.WaitFor(_wordSplitter.Download());
                    break;
                case 1:
                    _wordSplitter.WordLocationAdjustment = new Point(0, -50);
                    _wordSplitter.Layout();
                    _wordSplitter.SeparatorPressEnded += WordSplitterOnSeparatorPressEnded;

                    // The wind effect is not awaited; only the cloud's slide onto the screen is,
                    // so the check mark appears once the cloud arrives.
                    AudioManager.PlaySfx(_windSfx, 0.5f);
                    StateManager.WaitFor(_cloud.MoveTo(
                        _cloudOnScreenLocation, CloudMoveTime, EaseType.EaseInOut));
                    _checkMark.Visible = true;
                    break;
                case 2:
                    // After the first question, EnableUserInput is called before Instruct2 plays;
                    // on the first question it is only called in case 3, after the prompt ends.
                    if (_currentQuestion > 0) EnableUserInput(15000, false); // Setup Idle
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2, false));
                    break;
                case 3:
                    EnableUserInput(15000, false); // Idle
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SplitFirstIncorrectState)]
        public void SplitFirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // First wrong split: dot 2q is marked, the split is scored as wrong (only the
                    // first attempt is scored), and attempt 1 is saved. The feedback then steps
                    // through sentence 1 with letters 1, an optional sentence 2 with vowels, an
                    // optional sentence 3 with letters 3, and Instruct5; each highlight is undone
                    // at the start of the next interaction.
                    _progressDots.SetStatus((ProgressStatus.IncorrectFirstIncorrect), _currentQuestion * 2);
                    ScoreQuestion(PercentageDataSplit, false);
                    UpdateSaveData(_splitSkillName, _currentQuestion+1, _response, 1, false);

                    HighlightLetters(_highlightLetters1);
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_feedbackSentence1Audio, false));
                    break;
                case 2:
                    UnHighlightLetters(_highlightLetters1);

                    // A missing optional clip only skips the highlight and the WaitFor in this
                    // case.
                    if (_feedbackSentence2Audio != null)
                    {
                        HighlightVowels(_highlightLetters2);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_feedbackSentence2Audio, false));
                    }
                    break;
                case 3:
                    if (_feedbackSentence2Audio != null)
                    {
                        UnHighlightVowels(_highlightLetters2);
                    }
                    if (_feedbackSentence3Audio != null)
                    {
                        HighlightLetters(_highlightLetters3);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_feedbackSentence3Audio, false));
                    }
                    break;
                case 4:
                    if (_feedbackSentence3Audio != null)
                    {
                        UnHighlightLetters(_highlightLetters3);    
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5, false));
                    break;
                case 5:
                    EnableUserInput(15000, false); // Idle
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SplitSecondIncorrectState)]
        public void SplitSecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Second wrong split: nothing is scored, since the first miss already was.
                    // Saving attempt 2 overwrites AttemptsTried, and every vowel is highlighted as
                    // a stronger hint.
                    DisableUserInput(true);
                    UpdateSaveData(_splitSkillName, _currentQuestion+1, _response, 2, false);
                    HighlightAllVowels();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4, false));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5, false));
                    break;
                case 3:
                    EnableUserInput(15000, false); // Idle
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(LightningBoltState)]
        public void LightningBolt()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    // The correct sound plays only for a first-try split. The split is also scored
                    // as correct only then, in case 2, because wrong attempts were scored when
                    // they happened.
                    if (_incorrectCount == 0)
                    {
                        StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f));
                    }
                    break;
                case 1:
                    _checkMark.Visible = false;
                    _checkMark.Disable();
                    _wordSplitter.HideSeparator();
                    // The bolt is drawn 125 left of the letter where the second syllable starts.
                    // It is only moved when that syllable was found, since a -1 index would fall
                    // outside Characters.
                    if (_correctSplitIndex >= 0) _lightningAnimation.Location = new Point(_wordSplitter.Characters[_correctSplitIndex].Text.ScreenX - 125, 0);
                    AudioManager.PlaySfx(_lightningSfx, 0.5f);
                    StateManager.WaitFor(_lightningAnimation.Play(true));
                    break;
                case 2:
                    // The splitter is disposed and the whole cloud is swapped for the two half
                    // clouds, each with its syllable centred horizontally at y 200.
                    _wordSplitter.Dispose();
                    _cloud.Visible = false;
                    _syllable1.Location = CalculateWordInCloudLocation(_cloudSplitLeft, _syllable1);
                    _syllable2.Location = CalculateWordInCloudLocation(_cloudSplitRight, _syllable2);
                    _cloudSplitLeft.Visible = true;
                    _cloudSplitRight.Visible = true;

                    // One miss shows ActiveIncorrect, replacing the status set at the first miss.
                    // After two or more misses the dot keeps its earlier status and only a red
                    // booster bit is added.
                    switch (_incorrectCount)
                    {
                        case 0:
                            ScoreQuestion(PercentageDataSplit, true);
                            UpdateSaveData(_splitSkillName, _currentQuestion+1, _response, 1, true);
                            _progressDots.SetStatus((ProgressStatus.Correct), _currentQuestion * 2);
                            RewardManager.AddBoosterBit(BoosterBitColor.BLUE);
                            break;
                        case 1:
                            _progressDots.SetStatus((ProgressStatus.ActiveIncorrect), _currentQuestion * 2);
                            RewardManager.AddBoosterBit(BoosterBitColor.YELLOW);
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.RED);
                            break;
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(
                        _incorrectCount < 3 ? _rewardSounds.ElementAt(_random.Next(0,3)) : _instruct6, false));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7, false));
                    break;
                case 4:
                    // Each syllable is highlighted in turn for PauseToReadDelay before the cloud
                    // phase begins.
                    _syllable1.HighlightAllText();
                    StateManager.WaitFor(Delay(PauseToReadDelay, true));
                    break;
                case 5:
                    _syllable1.UnHighlightAllText();
                    _syllable2.HighlightAllText();
                    StateManager.WaitFor(Delay(PauseToReadDelay, true));
                    break;
                case 6:
                    _syllable2.UnHighlightAllText();
                    StateManager.GoToState(SelectCloudState); // SelectCloud
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SelectCloudState)]
        public void SelectCloud()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached from LightningBolt with no clouds tried, which resets the miss
                    // count, and from IncorrectWordSelected as a retry, which keeps it. Any
                    // sentence text from the last attempt is disposed before the word cloud comes
                    // back.
                    _currentState = SelectCloudState;
                    _firstAnswerSelected = true;
                    if (_targetSentence != null) _targetSentence.Dispose();
                    if (_selectedClouds.Count == 0) _incorrectCount = 0;

                    _cloud.Visible = true;
                    HideSplitCloudsAndSyllables();
                    DisableYesNoButtons();

                    _checkMark.Visible = true;
                    _targetWord.Visible = true;
                    ShowAndEnableCloudButtons();
                    break;
                case 1:
                    // The prompt follows the miss count: 0 plays Instruct8, 1 plays Instruct9, and
                    // 2 jumps to the force-correct state. By then both distractors have been tried
                    // and stay disabled, so only the target cloud can be pressed.
                    switch (_incorrectCount)
                    {
                        case 0:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8, false));
                            break;
                        case 1:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9, false));
                            break;
                        case 2:
                            StateManager.GoToState(SelectCloudForceCorrectState); // SelectCloudForceCorrect
                            break;
                    }
                    break;
                case 2:
                    _targetWord.HighlightAllText();
                    StateManager.WaitFor(Delay(PauseToReadDelay, true));
                    break;
                case 3:
                    _targetWord.UnHighlightAllText();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10, false));
                    break;
                case 4:
                    EnableUserInput(15000, false); // Idle
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SelectCloudForceCorrectState)]
        public void SelectCloudForceCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct31, false));
                    break;
                case 1:
                    EnableUserInput(15000, false); // Idle
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AnswerSelectedState)]
        public void AnswerSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Serves both the separator release and cloud presses. _currentState is not
                    // changed here, so the check mark still sees the phase. The word audio plays
                    // only in the cloud phase, and Instruct3, which flashes the check mark, plays
                    // only on the first choice in a phase.
                    if (_currentState == SelectCloudState)
                    {
                        StateManager.WaitFor(AudioManager.Play(_selectedWordAudio, false));
                    }
                    break;
                case 1:
                    if (_firstAnswerSelected)
                    {
                        _firstAnswerSelected = false;
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3, false));
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(IdentifySentenceState)]
        public void IdentifySentence()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cloud buttons are disabled but left visible, and the yes/no buttons are
                    // enabled.
                    _currentState = IdentifySentenceState;
                    if (_targetSentence != null) _targetSentence.Dispose();
                    DisableCloudButtons(false);
                    EnableYesNoButtons();
                    break;
                case 1:
                    // When the second part is a single punctuation mark it follows the word with
                    // no space. Example: "The" + "rabbit" + "." gives "The rabbit."; with "ran
                    // away" it gives "The rabbit ran away".
                    _targetSentence = (_targetSentenceB.Length == 1 && char.IsPunctuation(_targetSentenceB[_targetSentenceB.Length-1])) ?
                        InitializeText(_targetSentenceA + " " + _cloudButtons[_selectedCloud].Text + _targetSentenceB)
                        : InitializeText(_targetSentenceA + " " + _cloudButtons[_selectedCloud].Text + " " + _targetSentenceB);
                    break;
                case 2:
                    // Sizes the sentence to the sentence cloud, wraps it, and underlines the
                    // chosen word.
                    SetupTargetSentence();
                    break;
                case 3:
                    // The clouds swap: the sentence cloud flips and slides in while the word cloud
                    // flips and slides off to the left. Both take the same time, and only the word
                    // cloud's slide is awaited.
                    AudioManager.PlaySfx(_windSfx, 0.5f);
                    _sentenceCloud.FlipHorizontally();
                    _sentenceCloud.MoveTo(_cloudOnScreenLocation, CloudMoveTime, EaseType.EaseInOut);
                    _cloud.FlipHorizontally();
                    StateManager.WaitFor(_cloud.MoveTo(_cloudLeftLocation, CloudMoveTime, EaseType.EaseInOut));
                    break;
                case 4:
                    _selectedCloud.Opacity = 0.5;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11, false));
                    break;
                case 5:
                    // Reads the sentence with the chosen word spliced in; the second part is left
                    // out when its clip is null.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_targetSentence2Audio != null ? 
                                                    InitializeAudioSequence(new[] { _targetSentence1Audio, _selectedWordAudio, _targetSentence2Audio }) : 
                                                    InitializeAudioSequence(new[] { _targetSentence1Audio, _selectedWordAudio }), false));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(
                        InitializeAudioSequence(new[] { _instruct12, _instruct13, _instruct14 }), false));
                    break;
                case 7:
                    // Input is enabled only after Instruct12 to Instruct14, during which the yes
                    // and no buttons flash in turn.
                    _yesButton.Enable();
                    _noButton.Enable();
                    EnableUserInput(15000, false); // Idle
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectWordSelectedState)]
        public void CorrectWordSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A first-try identify is scored as correct on dot 2q+1; a first wrong try was
                    // already scored in IncorrectWordSelected. The booster colour follows the same
                    // 0/1/more rule as the split.
                    switch (_incorrectCount)
                    {
                        case 0:
                            ScoreQuestion(PercentageDataIdentify, true);
                            UpdateSaveData(_percentageSkillName, _currentQuestion+1, _response, 1, true);
                            _progressDots.SetStatus((ProgressStatus.Correct), _currentQuestion * 2 + 1);
                            RewardManager.AddBoosterBit(BoosterBitColor.BLUE);
                            break;
                        case 1:
                            _progressDots.SetStatus((ProgressStatus.ActiveIncorrect), _currentQuestion * 2 + 1);
                            RewardManager.AddBoosterBit(BoosterBitColor.YELLOW);
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.RED);
                            break;
                    }

                    // Yes hears correct sound, reward, word, Instruct15; No hears Instruct16,
                    // word, Instruct15, reward.
                    StateManager.WaitFor(AudioManager.PlayInstruction(
                        _selectedYes
                            ? InitializeAudioSequence(new[] { _correctSfx, _rewardSounds.ElementAt(_random.Next(0,3)), _selectedWordAudio, _instruct15 })
                            : InitializeAudioSequence(new[] { _instruct16, _selectedWordAudio, _instruct15, _rewardSounds.ElementAt(_random.Next(0,3)) }), 
                        false));
                    break;
                case 1:
                    // Both flips restore the clouds' orientation. The word cloud is already off to
                    // the left, so the next SplitWord slides it in again. The target word text is
                    // disposed here, and SetupQuestionMedia creates a new one.
                    _cloud.FlipHorizontally();
                    _sentenceCloud.FlipHorizontally();
                    _sentenceCloud.MoveTo(_cloudRightLocation, CloudMoveTime, EaseType.EaseInOut);
                    _targetWord.Dispose();

                    _currentQuestion++;
                    // Progress is sent once, after the third question. A resumed session starts at
                    // 3 and only moves upward from there, so the check is not met again.
                    if (_currentQuestion == 3) SaveState();

                    // With 6 questions, finishing the question at index 5 makes _currentQuestion 6
                    // and goes to ClickLetsGo.
                    StateManager.GoToState(_currentQuestion >= _numQuestions ? ClickLetsGoState : QuestionSetupState); // ClickLetsGo, QuestionSetup
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(IncorrectWordSelectedState)]
        public void IncorrectWordSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Dot 2q+1 is marked and the miss counted. A third wrong choice cannot arrive
                    // here, because after two misses SelectCloud sends the child to the
                    // force-correct prompt.
                    _progressDots.SetStatus((ProgressStatus.IncorrectFirstIncorrect), _currentQuestion * 2 + 1);
                    _incorrectCount++;
                    
                    StateManager.WaitFor(AudioManager.PlayInstruction(
                        _selectedYes ? InitializeAudioSequence(new[] { _incorrectSfx, _instruct16, _selectedWordAudio, _instruct18, _instruct19 }) 
                        : InitializeAudioSequence(new[] { _incorrectSfx, _instruct17, _selectedWordAudio, _instruct18, _instruct19 }), false));
                    break;
                case 1:
                    // Only the first wrong identify is scored; a second one just raises
                    // AttemptsTried to 2.
                    if (_incorrectCount == 1)
                    {
                        ScoreQuestion(PercentageDataIdentify, false);
                        UpdateSaveData(_percentageSkillName, _currentQuestion+1, _response, 1, false);
                    }
                    else
                    {
                        UpdateSaveData(_percentageSkillName, _currentQuestion+1, _response, 2, false);
                    }

                    // The clouds swap back: the word cloud returns (awaited) and the sentence
                    // cloud leaves to the right, then SelectCloud shows the clouds not yet tried.
                    AudioManager.PlaySfx(_windSfx, 0.5f);
                    _cloud.FlipHorizontally();
                    _sentenceCloud.FlipHorizontally();
                    _sentenceCloud.MoveTo(_cloudRightLocation, CloudMoveTime, EaseType.EaseInOut);
                    StateManager.WaitFor(_cloud.MoveTo(_cloudOnScreenLocation, CloudMoveTime, EaseType.EaseInOut));
                    break;
                case 2:
                    StateManager.GoToState(SelectCloudState); // SelectCloud
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ClickLetsGoState)]
        public void ClickLetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Final state: buttons are disabled, scores submitted, and the saved progress
                    // blanked so a later launch does not resume. The speaker button flashes while
                    // the "LetsGo" audio plays.
                    _noButton.Disable();
                    _yesButton.Disable();
                    _checkMark.Disable();

                    ScoreData();

                    ClearSaveData();

                    NavBar.EnableButton(NavBarButton.Speaker, false);
                    NavBar.LegacyShow(false, false);

                    EnableUserInput(15000, false); // Idle
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct20, false));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The three cloud buttons are children of the word cloud and move with it, while yes/no
        /// are children of the sentence cloud. Buttons enter _cloudButtons with null values here
        /// and get a word per question. The WaitFor on the dots download makes Intro's first
        /// interaction wait for it.
        /// </summary>
        private void InitMedia()
        {
            _background = InitializeGraphic("Background");
            _cloud = InitializeGraphic("Cloud");
            _cloud.Location = _cloudLeftLocation;
            _sentenceCloud = InitializeGraphic("Cloud");
            _sentenceCloud.Location = _cloudRightLocation;
            _cloudSplitLeft = InitializeGraphic("CloudSplit1");
            _cloudSplitRight = InitializeGraphic("CloudSplit2");

            _noButton = InitializeButtonSprite("NoButton", "NoButtonHi", "NoButton", _sentenceCloud);
            _yesButton = InitializeButtonSprite("YesButton", "YesButtonHi", "YesButton", _sentenceCloud);

            Cloud1 = InitializeButtonSprite("SoundCloudButton", "SoundCloudButtonHi", "SoundCloudButton", _cloud);
            Cloud1.Location = new Point(25, ButtonYLocation);
            _cloudButtons[Cloud1] = null;

            Cloud2 = InitializeButtonSprite("SoundCloudButton", "SoundCloudButtonHi", "SoundCloudButton", _cloud);
            Cloud2.Location = new Point(225, ButtonYLocation);
            _cloudButtons[Cloud2] = null;

            Cloud3 = InitializeButtonSprite("SoundCloudButton", "SoundCloudButtonHi", "SoundCloudButton", _cloud);
            Cloud3.Location = new Point(425, ButtonYLocation);
            _cloudButtons[Cloud3] = null;
            
            _checkMark = InitializeButtonSprite("CheckButton", "CheckButtonHi", "CheckButton");

            _instruct2 = InitializeAudio("Instruct2", AudioType.Instruction);
            _instruct3 = InitializeAudio("Instruct3", AudioType.Instruction);
            _instruct4 = InitializeAudio("Instruct4", AudioType.Instruction);
            _instruct5 = InitializeAudio("Instruct5", AudioType.Instruction);
            _instruct6 = InitializeAudio("Instruct6", AudioType.Instruction);
            _instruct7 = InitializeAudio("Instruct7", AudioType.Instruction);
            _instruct8 = InitializeAudio("Instruct8", AudioType.Instruction);
            _instruct9 = InitializeAudio("Instruct9", AudioType.Instruction);
            _instruct10 = InitializeAudio("Instruct10", AudioType.Instruction);
            _instruct11 = InitializeAudio("Instruct11", AudioType.Instruction);
            _instruct12 = InitializeAudio("Instruct12", AudioType.Instruction);
            _instruct13 = InitializeAudio("Instruct13", AudioType.Instruction);
            _instruct14 = InitializeAudio("Instruct14", AudioType.Instruction);
            _instruct15 = InitializeAudio("Instruct15", AudioType.Instruction);
            _instruct16 = InitializeAudio("Instruct16", AudioType.Instruction);
            _instruct17 = InitializeAudio("Instruct17", AudioType.Instruction);
            _instruct18 = InitializeAudio("Instruct18", AudioType.Instruction);
            _instruct19 = InitializeAudio("Instruct19", AudioType.Instruction);
            _instruct20 = InitializeAudio("Instruct20", AudioType.Instruction);
            _instruct31 = InitializeAudio("Instruct31", AudioType.Instruction);

            _rewardSounds.Add(InitializeAudio("Reward1", AudioType.Instruction));
            _rewardSounds.Add(InitializeAudio("Reward2", AudioType.Instruction));
            _rewardSounds.Add(InitializeAudio("Reward3", AudioType.Instruction));

            _correctSfx = InitializeAudio("CorrectSfx", AudioType.SoundEffect);
            _incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.SoundEffect);
            _lightningSfx = InitializeAudio("LightningSfx", AudioType.SoundEffect);
            _windSfx = InitializeAudio("WindSfx", AudioType.SoundEffect);

            _numQuestions = _syllableSplitData.QuestionDatas.Count;
            // Two dots per question, matching the 2q and 2q+1 indexes used by the states.
            _progressDots = _progressDotsFactory.Create(_numQuestions * 2, 5);
            StateManager.WaitFor(_progressDots.Download());

            _intro = InitializeVideo("IntroV");
            _lightningAnimation = InitializeAnimation("LightningA");
        }

        /// <summary>
        /// Static layout for the whole session. Cloud buttons start hidden, the yes/no highlight
        /// frames sit offset by (-9,-6), and the half clouds stay hidden until the lightning.
        /// </summary>
        private void SetupMedia()
        {
            _intro.Location = Point.Origin;

            _background.Location = Point.Origin;
            _background.Resize(800, 600);

            _checkMark.Location = _checkMarkLocation;

            foreach (IButtonSprite cloud in _cloudButtons.Keys)
            {
                cloud.Visible = false;
            }

            _yesButton.Location = new Point(100, ButtonYLocation);
            _yesButton.ButtonHighlight.Location = new Point(-9, -6);
            _noButton.Location = new Point(450, ButtonYLocation);
            _noButton.ButtonHighlight.Location = new Point(-9, -6);

            _cloudSplitLeft.Location = new Point(15, 52);
            _cloudSplitLeft.Visible = false;

            _cloudSplitRight.Location = new Point(415, 63);
            _cloudSplitRight.Visible = false;
        }

        /// <summary>
        /// Loads everything for question _currentQuestion. Index 0 loads clips named with "Q1", and
        /// so on.
        /// </summary>
        private void SetupQuestionMedia()
        {
            SyllableSplitQuestionData questionData = _syllableSplitData.QuestionDatas[_currentQuestion];

            _targetWord = InitializeText(questionData.TargetWord, TargetFontSize, _cloud);
            _syllable1 = InitializeText(questionData.Syllable1, TargetFontSize);
            _syllable2 = InitializeText(questionData.Syllable2, TargetFontSize);

            Color highlightColor = new Color(236, 104, 0);
            _targetWord.SetHighlightColor(highlightColor);
            _syllable1.SetHighlightColor(highlightColor);
            _syllable2.SetHighlightColor(highlightColor);

            _highlightLetters1 = questionData.HighlightLetters1;
            _highlightLetters2 = questionData.HighlightLetters2;
            _highlightLetters3 = questionData.HighlightLetters3;

            _targetSentenceA = questionData.TargetSentence1;
            _targetSentenceB = questionData.TargetSentence2;
            _feedbackSentence2 = questionData.FeedbackSentence2;

            _targetWordAudio = InitializeAudio("Q" + (_currentQuestion+1) + "TargetWordAudio", AudioType.Instruction);
            _distractor1Audio = InitializeAudio("Q" + (_currentQuestion+1) + "Distractor1WordAudio", AudioType.Instruction);
            _distractor2Audio = InitializeAudio("Q" + (_currentQuestion+1) + "Distractor2WordAudio", AudioType.Instruction);

            _feedbackSentence1Audio = InitializeAudio("Q" + (_currentQuestion+1) + "FeedbackSentence1Audio", AudioType.Instruction);
            // Optional clips are loaded only when their text exists. This keeps them null
            // otherwise, which the feedback states and HighlightVowels rely on.
            _feedbackSentence2Audio = questionData.FeedbackSentence2 == null ? null : InitializeAudio("Q" + (_currentQuestion+1) + "FeedbackSentence2Audio", AudioType.Instruction);
            _feedbackSentence3Audio = questionData.FeedbackSentence3 == null ? null : InitializeAudio("Q" + (_currentQuestion+1) + "FeedbackSentence3Audio", AudioType.Instruction);

            _targetSentence1Audio = InitializeAudio("Q" + (_currentQuestion+1) + "TargetSentence1Audio", AudioType.Instruction);
            // A second sentence part of exactly "." has no clip of its own.
            _targetSentence2Audio = questionData.TargetSentence2 == "." ? null : InitializeAudio("Q" + (_currentQuestion+1) + "TargetSentence2Audio", AudioType.Instruction);

            var cloud = new List<Cloud>()
                            {
                                new Cloud()
                                    {
                                        Text = _syllableSplitData.QuestionDatas[_currentQuestion].TargetWord,
                                        Audio = _targetWordAudio
                                    },
                                new Cloud()
                                    {
                                        Text = _syllableSplitData.QuestionDatas[_currentQuestion].Distractor1,
                                        Audio = _distractor1Audio
                                    },
                                new Cloud()
                                    {
                                        Text = _syllableSplitData.QuestionDatas[_currentQuestion].Distractor2,
                                        Audio = _distractor2Audio
                                    }
                            };

            // Shuffled so the target word is not tied to one button; response codes are derived
            // from audio identity, so the shuffle does not change them.
            cloud.Shuffle(RandomFactory);
            _cloudButtons[Cloud1] = cloud[0];
            _cloudButtons[Cloud2] = cloud[1];
            _cloudButtons[Cloud3] = cloud[2];
        }

        /// <summary>
        /// Run once in Intro; the handlers stay attached for every question because the buttons are
        /// reused.
        /// </summary>
        private void SetupCallbacks()
        {
            // Set the single-press response
            Cloud1.Pressed += CloudButtonOnPressed;
            Cloud2.Pressed += CloudButtonOnPressed;
            Cloud3.Pressed += CloudButtonOnPressed;

            _checkMark.Pressed += CheckMarkOnPressed;
            _yesButton.Pressed += YesButtonOnPressed;
            _noButton.Pressed += NoButtonOnPressed;
        }
        
        /// <summary>
        /// Centres the text under the cloud's midpoint at a fixed y of 200. Example: a cloud at x
        /// 415 with width 370 has midpoint 600, so text of width 100 lands at x 550.
        /// </summary>
        private Point CalculateWordInCloudLocation(ISprite cloud, ISprite text)
        {
            double parent = cloud.Width / 2 + cloud.Location.X;
            double child = text.Width / 2;
            return new Point(parent - child, 200);
        }

        /// <summary>
        /// IdentifySentence passes false so the clouds stay visible, disabled, beside the sentence.
        /// </summary>
        private void DisableCloudButtons(bool hide = true)
        {
            foreach (IButtonSprite cloudButton in _cloudButtons.Keys)
            {
                cloudButton.Unhighlight();
                cloudButton.Disable();
                if (hide) cloudButton.Visible = false;
            }
        }

        private void DisableYesNoButtons()
        {
            _noButton.Disable();
            _yesButton.Disable();
        }

        /// <summary>
        /// Clouds confirmed earlier in this question are dimmed and left disabled; the rest are
        /// enabled at full opacity.
        /// </summary>
        private void ShowAndEnableCloudButtons()
        {
            foreach (IButtonSprite cloudButton in _cloudButtons.Keys)
            {
                if (_selectedClouds.Contains(cloudButton))
                {
                    cloudButton.Opacity = 0.5;
                }
                else
                {
                    cloudButton.Enable();
                    cloudButton.Opacity = 1;
                }
                cloudButton.Visible = true;
            }
        }

        private void EnableYesNoButtons()
        {
            _yesButton.Enable();
            _noButton.Enable();
        }

        private void SetupTargetSentence()
        {
            _targetSentence.FontSize = 35;
            _targetSentence.Width = _sentenceCloud.Width - 130;
            _targetSentence.ChangeParentTo(_sentenceCloud, false);
            _targetSentence.CenterAndLeftJustifyOnParent();
            _targetSentence.Location = new Point(_targetSentence.X, _targetSentence.Y-75);
            _targetSentence.WordWrap = true;
            _targetSentence.UnderlineText(_cloudButtons[_selectedCloud].Text);
        }

        /// <summary>
        /// Chooses 0, 1 or 2 by comparing audio references, not by button position; when nothing
        /// matches, _response keeps its previous value.
        /// </summary>
        private void CalculateIdentifyResponse(IButtonSprite selectedCloud)
        {
            if (_cloudButtons[selectedCloud].Audio == _targetWordAudio) _response = 0;
            else if (_cloudButtons[selectedCloud].Audio == _distractor1Audio) _response = 1;
            else if (_cloudButtons[selectedCloud].Audio == _distractor2Audio) _response = 2;
        }

        private void HideSplitCloudsAndSyllables()
        {
            _cloudSplitLeft.Visible = false;
            _cloudSplitRight.Visible = false;
            _syllable1.Visible = false;
            _syllable2.Visible = false;
        }

        /// <summary>
        /// Ordinal first match, or -1 when the syllable is not in the word. Example: "pencil" and
        /// "cil" give 3.
        /// </summary>
        private int CalculateSplitIndex(string word, string secondSyllable)
        {
            return word.IndexOf(secondSyllable, StringComparison.Ordinal);
        }

        /// <summary>
        /// The search starts at index 1, so a match on the first letter is skipped. One letter is
        /// highlighted, plus the next for a two-letter string. Example: "nc" in "pencil" is found
        /// at 2, so characters 2 and 3 light up. Nothing happens when the string is not found.
        /// </summary>
        private void HighlightLetters(string letters)
        {
            int index = _targetWord.GetText().IndexOf(letters, 1, StringComparison.Ordinal);
            if (index == -1) return;
            _wordSplitter.Characters[index].Text.HighlightAllText();
            if (letters.Length == 2)
            {
                _wordSplitter.Characters[index + 1].Text.HighlightAllText();
            }
        }

        private void UnHighlightLetters(string letters)
        {
            int index = _targetWord.GetText().IndexOf(letters, 1, StringComparison.Ordinal);
            if (index == -1) return;
            _wordSplitter.Characters[index].Text.UnHighlightAllText();
            if (letters.Length == 2)
            {
                _wordSplitter.Characters[index + 1].Text.UnHighlightAllText();
            }
        }

        /// <summary>
        /// A single vowel is taken from its last occurrence when sentence 2 mentions "short", and
        /// otherwise from its first. _feedbackSentence2 is non-null here because the caller runs
        /// this only when that sentence's clip was loaded. Longer strings highlight every splitter
        /// character whose first letter equals any of the given letters.
        /// </summary>
        private void HighlightVowels(string vowels)
        {
            if (vowels.Length == 1)
            {
                int index = _feedbackSentence2.Contains("short") ? _targetWord.GetText().LastIndexOf(vowels, StringComparison.Ordinal) : _targetWord.GetText().IndexOf(vowels, StringComparison.Ordinal);
                _wordSplitter.Characters[index].Text.HighlightAllText();
            }
            else
            {
                foreach (Character character in vowels.ToCharArray().SelectMany(vowel => _wordSplitter.Characters, (vowel, character) => new { vowel, character })
                                                                    .Where(a => a.character.Text.GetText()[0] == a.vowel)
                                                                    .Select(a => a.character))
                {
                    character.Text.HighlightAllText();
                }
            }
        }

        /// <summary>
        /// Matches by letter for any length, so it clears every copy of each vowel, including the
        /// one HighlightVowels picked by index.
        /// </summary>
        private void UnHighlightVowels(string vowels)
        {
            foreach (Character character in vowels.ToCharArray().SelectMany(vowel => _wordSplitter.Characters, (vowel, character) => new { vowel, character })
                                                    .Where(a => a.character.Text.GetText()[0] == a.vowel)
                                                    .Select(a => a.character))
            {
                character.Text.UnHighlightAllText();
            }
        }

        /// <summary>
        /// Matches only single-letter lowercase a, e, i, o and u; other letters such as "y", and
        /// uppercase vowels, stay plain.
        /// </summary>
        private void HighlightAllVowels()
        {
            List<Character> allCharacters = _wordSplitter.Characters;
            foreach (Character character in allCharacters.Where(character => (character.Text.GetText() == "a") || character.Text.GetText() == "e" || character.Text.GetText() == "i" || character.Text.GetText() == "o" || character.Text.GetText() == "u"))
            {
                character.Text.HighlightAllText();
            }
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Any playing prompt is cut off first. Presses in phases other than split and cloud choice
        /// fall through without effect.
        /// </summary>
        private void CheckMarkOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // interrupt all audio
            AudioManager.InterruptAllAudio();

            switch (_currentState)
            {
                case SplitWordState:
                    // A miss raises the count and routes 1 to the first feedback, 2 to the second,
                    // and 3 or more straight to the lightning.
                    if (_response == _correctSplitIndex)
                    {
                        StateManager.GoToState(LightningBoltState);
                    }
                    else
                    {
                        _incorrectCount++;
                        switch (_incorrectCount)
                        {
                            case 1:
                                StateManager.GoToState(SplitFirstIncorrectState);
                                break;
                            case 2:
                                StateManager.GoToState(SplitSecondIncorrectState);
                                break;
                            default:
                                StateManager.GoToState(LightningBoltState);
                                break;
                        }
                    }
                    break;
                case SelectCloudState:
                    // Ignored until a cloud is chosen. The chosen cloud is then recorded as tried
                    // and every cloud disabled before the sentence step.
                    if (_selectedCloud == null) break;
                    foreach (IButtonSprite button in _cloudButtons.Keys)
                    {
                        button.Unhighlight();
                    }
                    _checkMark.Visible = false;
                    _checkMark.Disable();
                    _selectedClouds.Add(_selectedCloud);
                    foreach (IButtonSprite button in _cloudButtons.Keys)
                    {
                        button.Disable();
                    }
                    StateManager.GoToState(IdentifySentenceState);
                    break;
            }
        }

        /// <summary>
        /// Enables the check mark, highlights only the pressed cloud, and records its audio, its
        /// correctness and its response code before AnswerSelected plays the word.
        /// </summary>
        private void CloudButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _checkMark.Enable();

            var cloudButton = sender as IButtonSprite;
            if (cloudButton == null) return;
            foreach (IButtonSprite button in _cloudButtons.Keys)
            {
                button.Unhighlight();
            }
            cloudButton.Highlight();
            _selectedCloud = cloudButton;
            _selectedWordAudio = _cloudButtons[cloudButton].Audio;
            _selectedCorrectAudio = _cloudButtons[cloudButton].Text == _targetWord.GetText();
            CalculateIdentifyResponse(cloudButton);
            StateManager.GoToState(AnswerSelectedState);
        }

        /// <summary>
        /// Both answer buttons route on the chosen cloud's correctness alone; the flag set here
        /// only selects the feedback wording.
        /// </summary>
        private void YesButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _selectedYes = true;
            DisableUserInput(true);
            StateManager.GoToState(_selectedCorrectAudio ? CorrectWordSelectedState : IncorrectWordSelectedState);
        }

        private void NoButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _selectedYes = false;
            DisableUserInput(true);
            StateManager.GoToState(_selectedCorrectAudio ? CorrectWordSelectedState : IncorrectWordSelectedState);
        }

        /// <summary>
        /// Stores where the separator was released for the check mark to compare, and lets
        /// AnswerSelected give the check-mark prompt.
        /// </summary>
        private void WordSplitterOnSeparatorPressEnded(object sender, SeparatorMoveEventArgs separatorMoveEventArgs)
        {
            _response = separatorMoveEventArgs.CharacterSplitIndex;
            _checkMark.Enable();
            StateManager.GoToState(AnswerSelectedState);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Flashes controls while the named prompts play. The case labels must equal the names
        /// given in InitializeAudio, and the clouds already tried are not flashed. The base handler
        /// runs after.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct2":
                case "Instruct5":
                    _wordSplitter.StartFlashingSeparator();
                    break;
                case "Instruct3":
                    // Start flashing the check mark
                    _checkMark.StartFlashing();
                    break;
                case "Instruct31":
                case "Instruct10":
                    foreach (IButtonSprite cloudButton in _cloudButtons.Keys.Where(cloudButton => !_selectedClouds.Contains(cloudButton)))
                    {
                        cloudButton.StartFlashing();
                    }
                    break;
                case "Instruct13":
                    _yesButton.StartFlashing();
                    break;
                case "Instruct14":
                    _noButton.StartFlashing();
                    break;
                case "LetsGo":
                    NavBar.StartFlashing(NavBarButton.Speaker);
                    break;
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Mirrors AudioStarted case for case, so any prompt that starts flashing also stops it;
        /// the two switches need to stay in step.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct2":
                case "Instruct5":
                    _wordSplitter.StopFlashingSeparator();
                    break;
                case "Instruct3":
                    // Stop flashing the check mark
                    _checkMark.StopFlashing();
                    break;
                case "Instruct31":
                case "Instruct10":
                    foreach (IButtonSprite cloudButton in _cloudButtons.Keys.Where(cloudButton => !_selectedClouds.Contains(cloudButton)))
                    {
                        cloudButton.StopFlashing();
                    }
                    break;
                case "Instruct13":
                    _yesButton.StopFlashing();
                    break;
                case "Instruct14":
                    _noButton.StopFlashing();
                    break;
                case "LetsGo":
                    NavBar.StopFlashing(NavBarButton.Speaker);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// OnListenButton
        /// </summary>
        public override void OnListenButton()
        {
            // During the sentence step the listen button re-enters IdentifySentence with 2, which
            // matches the case that lays out the sentence before the clouds move and the audio
            // replays; other phases use the base behaviour.
            if (_currentState == IdentifySentenceState) StateManager.GoToState(IdentifySentenceState, 2);
            else
            {
                base.OnListenButton();
            }
        }
        #endregion

        #region Scoring

        /// <summary>
        /// Creates the per-skill record on first use so scoring and SaveState find one; the
        /// identify property below does the same for the other skill.
        /// </summary>
        private ActivityPercentageData PercentageDataSplit
        {
            get
            {
                if (!_scoreResponses.ContainsKey(_splitSkillName))
                {
                    _scoreResponses[_splitSkillName] = new ActivityPercentageData() { NumCorrect = 0, NumPossible = 0 };
                }
                return _scoreResponses[_splitSkillName];
            }
        }

        private ActivityPercentageData PercentageDataIdentify
        {
            get
            {
                if (!_scoreResponses.ContainsKey(_percentageSkillName))
                {
                    _scoreResponses[_percentageSkillName] = new ActivityPercentageData() { NumCorrect = 0, NumPossible = 0 };
                }
                return _scoreResponses[_percentageSkillName];
            }
        }

        /// <summary>
        /// Records a first attempt with a 1-based question number and the current _response, and
        /// raises NumPossible. Callers only use it on a phase's first attempt, so each question
        /// adds at most one possible point per skill.
        /// </summary>
        private void ScoreQuestion(ActivityPercentageData data, bool isCorrect)
        {
            var question = new ActivityQuestionInfo
            {
                Response = Convert.ToInt16(_response),
                AttemptNumber = Convert.ToInt16(1),
                QuestionNumber = Convert.ToInt16(_currentQuestion + 1)
            };

            data.NumPossible += 1;
            if (isCorrect) data.NumCorrect += 1;
            data.Responses.Add(question);
        }

        private void ScoreData()
        {
            SetPercentageScoresData(_scoreResponses);
        }

        /// <summary>
        /// FirstResponse and AnsweredCorrect are written only by the first call for a key, while
        /// AttemptsTried is overwritten each time. Example: two wrong splits save the first
        /// response, "False" and finally "2"; a first-try success saves "True" and "1".
        /// </summary>
        private void UpdateSaveData(string skill, int questionNum, int response, int attemp, bool correct)
        {
            if (!_saveData.ContainsKey(skill + questionNum + FirstResponseKey)) _saveData.Add(skill + questionNum + FirstResponseKey, response.ToString());
            if (!_saveData.ContainsKey(skill + questionNum + AnsweredCorrectKey)) _saveData.Add(skill + questionNum + AnsweredCorrectKey, correct.ToString());
            if (!_saveData.ContainsKey(skill + questionNum + AttemptsTriedKey)) _saveData.Add(skill + questionNum + AttemptsTriedKey, attemp.ToString());
            else _saveData[skill + questionNum + AttemptsTriedKey] = attemp.ToString();
        }

        /// <summary>
        /// Marks the save with SaveKey and adds each skill's totals before sending the whole
        /// dictionary.
        /// </summary>
        private void SaveState()
        {
            _saveData.Add(SaveKey, "True");

            foreach (string key in _scoreResponses.Keys)
            {
                _saveData.Add(key + NumCorrectKey, _scoreResponses[key].NumCorrect.ToString());
                _saveData.Add(key + NumPossibleKey, _scoreResponses[key].NumPossible.ToString());
            }

            SendActivityProgressInformation(_saveData);
        }

        /// <summary>
        /// Resumes only when SaveKey reads "True": totals are rebuilt, the saved dots and booster
        /// bits restored, and the session jumps to question index 3. If any read throws, the partly
        /// loaded scores are dropped; the question index is set last, so it stays 0 in that case.
        /// </summary>
        private void LoadState()
        {
            try
            {
                if (GetActivitySpecific(SaveKey) != "True") return;

                _scoreResponses[_splitSkillName] = LoadPercentageData(_splitSkillName);
                _scoreResponses[_percentageSkillName] = LoadPercentageData(_percentageSkillName);

                LoadProgressDots(_splitSkillName);
                LoadProgressDots(_percentageSkillName);

                _currentQuestion = 3;

            }
            catch (Exception)
            {
                _scoreResponses.Clear();
            }
        }

        /// <summary>
        /// Rebuilds one response per saved question, 1 to _numQuestions / 2; with 6 questions that
        /// is 1 to 3, the questions finished before SaveState ran.
        /// </summary>
        private ActivityPercentageData LoadPercentageData(string skill)
        {
            var numCorrect = Convert.ToInt16(GetActivitySpecific((skill + NumCorrectKey)));
            var numPossible = Convert.ToInt16(GetActivitySpecific((skill + NumPossibleKey)));
            var percentageData = new ActivityPercentageData { NumPossible = numPossible, NumCorrect = numCorrect };

            for (short i = 1; i <= _numQuestions / 2; i++)
            {
                var questionInfo = new ActivityQuestionInfo((short)1, i, Convert.ToInt16(GetActivitySpecific(skill + i + FirstResponseKey)));
                percentageData.Responses.Add(questionInfo);
            }

            return percentageData;
        }

        /// <summary>
        /// Split dots fall on even indexes and identify dots on odd ones: question 2 gives dot 2
        /// for the split and dot 3 for the identify. A saved "2" attempts maps to red, "False" to
        /// yellow, and anything else to blue, matching the live booster rules.
        /// </summary>
        private void LoadProgressDots(string skill)
        {
            int indexAdjust = skill == _splitSkillName ? 0 : 1;
            for (int i = 1; i <= _numQuestions / 2; i++)
            {
                int questionNum = ((i - 1) * 2) + indexAdjust;
                if (ActivitySpecific[skill + i + AttemptsTriedKey] == "2")
                {
                    _progressDots.SetStatus((ProgressStatus.IncorrectFirstIncorrect), questionNum);
                    RewardManager.AddBoosterBit(BoosterBitColor.RED);
                }
                else if (ActivitySpecific[skill + i + AnsweredCorrectKey] == "False")
                {
                    _progressDots.SetStatus((ProgressStatus.ActiveIncorrect), questionNum);
                    RewardManager.AddBoosterBit(BoosterBitColor.YELLOW);
                }
                else
                {
                    _progressDots.SetStatus((ProgressStatus.Correct), questionNum);
                    RewardManager.AddBoosterBit(BoosterBitColor.BLUE);
                }
            }
        }

        /// <summary>
        /// Uses the loaded save when one exists, otherwise this session's entries. Values are
        /// blanked rather than removed, so SaveKey no longer reads "True" and LoadState returns
        /// early next time.
        /// </summary>
        private void ClearSaveData()
        {
            Dictionary<string, string> saveData = ActivitySpecific ?? _saveData;
            var keys = new List<string>(saveData.Keys);
            foreach (string key in keys)
            {
                saveData[key] = "";
            }
            SendActivityProgressInformation(saveData);
        }
        #endregion

        #region Subclasses
        /// <summary>
        /// Pairs a cloud's word with its clip. The text decides correctness against the target
        /// word, and the audio reference decides the response code.
        /// </summary>
        protected class Cloud
        {
            public string Text { get; set; }
            public IAudio Audio { get; set; }
        }
        #endregion
    }
}
