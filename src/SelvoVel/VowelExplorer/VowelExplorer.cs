/*
 * Runs a vowel-sound multiple-choice activity as a state machine. Each [State] method is one
 * state, and its switch on StateManager.Interaction runs one numbered step per call, handing
 * audio, animation and download tasks to StateManager.WaitFor. The constructor loads the data set.
 * LoadMedia prepares shared media once, based on the first question's level, and QuestionSetup
 * builds a new multiple-choice component for each question before routing to a demo or prompt
 * state. Answer and check-mark events lead through AnswerSelected and AnswerSubmitted into the
 * Correct or Incorrect states, which score attempts per skill and mark progress dots, until
 * ActivityComplete. Timeouts and the listen button on levels 2 and 3 can detour through
 * TimedOutPlayAnimations and then resume the saved step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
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

namespace SelvoVel.VowelExplorer
{
	[ProductFeature(Product.EnglishAndSpanish)]
    [ActivityVisibility(ReleaseLevel.Complete, ReleaseVisibility.InAllReleases)]
	public partial class VowelExplorer : Activity
    {
        // States
        protected const int IntroState = 10;
        /// <summary>
        /// State ids given to the State attribute on each state method and passed to
        /// StateManager.GoToState. Every transition in this class names its target explicitly.
        /// </summary>
        protected const int QuestionSetupState = 20;
        protected const int DemoState = 30;
        protected const int Level2DemoState = 40;
        protected const int Level2DemoWordPressedState = 41;
        protected const int Level2DemoFinishState = 42;
        protected const int QuestionBasicState = 50;
        protected const int QuestionAdvancedState = 60;
        protected const int AnswerSelectedState = 80;
        protected const int AnswerSubmittedState = 90;
        protected const int CorrectState = 100;
        protected const int IncorrectBasicState = 110;
        protected const int IncorrectAdvancedState = 111;
        /// <summary>
        /// IncorrectAdvanced picks one of these three by _incorrectCount: 1 goes to the first, 2 to
        /// the second, and 3 or more to the third.
        /// </summary>
        protected const int IncorrectAdvanced1IncorrectState = 112;
        protected const int IncorrectAdvanced2IncorrectState = 113;
        protected const int IncorrectAdvanced3IncorrectState = 114;
        protected const int IncorrectDemoState = 115;
        protected const int ActivityCompleteState = 120;
        /// <summary>
        /// Entered from TimedOut or OnListenButton. When it finishes it returns to the state and
        /// step saved in _previousState and _previousInteraction.
        /// </summary>
        protected const int TimedOutPlayAnimationsState = 130;

        /// <summary>
        /// Shared vertical position for the footer row. The progress dots are placed at this y, and
        /// the check mark is centred on it.
        /// </summary>
        private const int FooterYPosition = 570;
        
        /// <summary>
        /// Read-only protected views of private fields, so a derived class can inspect the current
        /// question, selection and attempt count without changing them.
        /// </summary>
        protected Answer test_selectedAnswer    { get { return _selectedAnswer; } }
        protected VowelExplorerData test_vowelExplorerData   { get { return _vowelExplorerData; } }
        protected int test_questionNumber  { get { return _questionNumber; } }
        protected IMultipleChoice test_multipleChoice { get { return _multipleChoice; } }
        protected IButtonSprite test_checkMark { get { return _checkMark; } }
        protected int test_incorrectCount { get { return _incorrectCount; } }
        
		/// <summary>
		/// Factories given to the constructor. The multiple-choice factory is used once per
		/// question, and the progress-dots factory once, in LoadMedia.
		/// </summary>
		private readonly IMultipleChoiceFactory _multipleChoiceFactory;
		private readonly IProgressDotsFactory   _progressDotsFactory;

        /// <summary>
        /// Loaded once in the constructor. Every state indexes QuestionDatas by _questionNumber to
        /// read the question's level, demo flag, target sound, answers and skill.
        /// </summary>
        private readonly VowelExplorerData _vowelExplorerData;
        
        /// <summary>
        /// Replaced for every question by QuestionSetup. After the last question it is kept alive
        /// so ActivityComplete can disable its answers.
        /// </summary>
        private IMultipleChoice _multipleChoice;
        private IProgressDots _progressDots;
        
        /// <summary>
        /// Zero-based index into QuestionDatas, advanced only in Correct. After the last correct
        /// answer it equals QuestionDatas.Count, which is why the question-box handler and
        /// IsAnimationInstruction check it against Count.
        /// </summary>
        private int _questionNumber;
        /// <summary>
        /// Key and graphic media name of the level-1 question part, for example "Q1TargetGraphic"
        /// for the first question. Demo and QuestionBasic show the part under this key.
        /// </summary>
        private string _questionName;

        /// <summary>
        /// Number of progress dots. It is the question count, minus one when the first question is
        /// a demo.
        /// </summary>
        private int _numScorableQuestions;

		private IButtonSprite _checkMark;

        /// <summary>
        /// Set by both answer-selected handlers from the event arguments. _selectedAnswerIndex is
        /// the position reported by the component, which RandomizedOrder maps back to a distractor
        /// number.
        /// </summary>
        private Answer _selectedAnswer;
        private int _selectedAnswerIndex;
        
        /// <summary>
        /// Wrong submissions for the current question. It is reset in QuestionSetup and drives
        /// progress-dot status, booster colour, the attempt number in scores, and which incorrect
        /// branch runs.
        /// </summary>
        private int _incorrectCount;
        /// <summary>
        /// Counts answer presses in the level-2 demo. At four, Level2DemoWordPressed moves on to
        /// Level2DemoFinishState. It is never reset.
        /// </summary>
        private int _numAnswersClickedInDemo;

        /// <summary>
        /// Set after QuestionBasic first reaches its input step. From then on, QuestionBasic no
        /// longer disables input while its prompts play.
        /// </summary>
        private bool _instructionsPlayedOnce;

        private IGraphic _background;
        private IGraphic _splashScreen;
        private IAudio _letsGoAudio;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct13;
        private IAudio _instruct15;
        private IAudio _instruct21;
        private IAudio _instruct42;
        private IAudio _instruct53;
        private IAudio _instruct56;    
        private IAudio _instruct57;
        private IAudio _instruct59;    
        private IAudio _instruct97;
        private IAudio _backgroundMusic;
        private IAudio _correctWordAudio;
        private IAudio _correctLetterAudio;
        private IAudio _distractorWordAudio;
        private IAudio _correctSoundAudio;
        private IAudio _correctSoundInstructionAudio;
        private IAudio _correctSoundSelectedInstructionAudio;
        private IAudio _correctTargetLetterAudio;
        /// <summary>
        /// Key into _questionParts for the current target sound's letter animation, set by
        /// SetCorrectSoundAudio. It is null when the sound matches none of the listed vowels.
        /// </summary>
        private string _correctTargetLetterAnimation;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        /// <summary>
        /// Filled with five clips in LoadMedia. Correct plays one of them, chosen through
        /// RandomFactory.
        /// </summary>
        private readonly List<IAudio> _rewardAudios = new List<IAudio>();
        /// <summary>
        /// Several states build this sequence in one step and play it in the next.
        /// </summary>
        private AudioSequence _audioSeq;
        private IAudio _wordAudio;

        /// <summary>
        /// Snapshot of the state and step taken just before a detour to
        /// TimedOutPlayAnimationsState, so that state can return there.
        /// </summary>
        private int _previousState;
        private int _previousInteraction;

        /// <summary>
        /// Becomes true after AnswerSelected first reaches its third step. It stops instruct97 from
        /// replaying and lets later level-2 word audio play without blocking input.
        /// </summary>
        private bool _checkAnswerInstructionPlayed;
        
        /// <summary>
        /// Named animation parts shared by every level-2 and level-3 component. Because the same
        /// Question objects are reused across questions, Correct hides the letter animation before
        /// the next component is built.
        /// </summary>
        private readonly Dictionary<String, Question> _questionParts = new Dictionary<String, Question>();
        
        /// <summary>
        /// One ActivityPercentageData entry per skill name, created on demand by PercentageData and
        /// passed to SetPercentageScoresData in ScoreData.
        /// </summary>
        private readonly Dictionary<String, ActivityPercentageData> _scoreResponses;
        
        /// <summary>
        /// Holds the pending component creation between QuestionSetup steps 0 and 1. Correct clears
        /// it after each question.
        /// </summary>
        private TaskWaitEvent<IMultipleChoice> _multipleChoiceWaitEvent;
        /// <summary>
        /// Names of question parts that TimedOutPlayAnimations replays. Only the first two entries
        /// are used. States clear it before refilling it, so old names do not pile up.
        /// </summary>
        private readonly List<String> _animationsToPlayOnTimeout = new List<string>();		
        
		public VowelExplorer(ActivityDependencies dependencies,
            IMultipleChoiceFactory multipleChoiceFactory,
            IProgressDotsFactory progressDotsFactory)
			: base(dependencies)
		{
		    _multipleChoiceFactory = multipleChoiceFactory;
		    _progressDotsFactory = progressDotsFactory;

            // The data is read during construction, so the base Activity must already provide
            // DynamicDataProvider and DataSet here.
            _vowelExplorerData = new VowelExplorerDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            _scoreResponses = new Dictionary<String, ActivityPercentageData>();
        }

        [State(IntroState)]
        public  void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Runs while _questionNumber is still 0, so the media choices in LoadMedia
                    // follow the first question's level. LoadMedia also hands the progress-dot
                    // download to WaitFor.
                    LoadMedia();
                    break;
                case 1:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY( 555 );
                    _progressDots.Hide();
                    // This assignment replaces the position set by CenterOnScreenAtY, so the dots
                    // end up at x 45 on the footer line.
                    _progressDots.Location = new Point( 45, FooterYPosition );
                    _checkMark.Visible = false;
                    // Centres the check mark horizontally within 800 units and vertically on the
                    // footer line. For example, a 100 by 60 sprite lands at (350, 540).
                    _checkMark.Location = new Point((800 - _checkMark.Width) / 2, FooterYPosition - _checkMark.Height / 2);
					// Only the first instruction is handed to WaitFor. The ambience started next
					// by PlaySfx runs on without being waited on.
					StateManager.WaitFor(AudioManager.Play(_instruct1, false));
                    AudioManager.PlaySfx(_backgroundMusic, 0.5f, true, false);
                    break;
                case 2:
                    // No later code in this class refers to the splash graphic or instruct1, so
                    // they can be released once the intro clip has been waited on.
                    _splashScreen.Dispose(); // Free some memory
                    _instruct1.Dispose();    // Free some memory
                    break;
                case 3:
                    StateManager.GoToState(QuestionSetupState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QuestionSetupState)]
        public  void QuestionSetup()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Resetting here gives each question a fresh attempt count for scoring,
                    // booster colour and the incorrect branches.
                    _incorrectCount = 0;
                    var target = _vowelExplorerData.QuestionDatas[_questionNumber].Target;
                    var distractors = _vowelExplorerData.QuestionDatas[_questionNumber].Distractors.ToList();

                    // Correct has usually disposed this component already. The check covers the
                    // first question, when no component exists yet.
                    if (_multipleChoice != null)
                        _multipleChoice.Dispose();

                    if (_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 1)
                    {
                        // The Question is first built with the previous key, then renamed. For
                        // _questionNumber 2 both the dictionary key and GraphicMediaName become
                        // "Q3TargetGraphic".
                        var question = new Question( graphicMediaName: _questionName );
                        _questionName = "Q" + (_questionNumber+1) + "TargetGraphic";
                        question.GraphicMediaName = _questionName;
                        var singleQuestionList = new Dictionary<string, Question> { {_questionName, question}};
                        _multipleChoiceWaitEvent = InitializeMultipleChoiceComponent(singleQuestionList, target, distractors);
                    }
                    else
                    {
                        // Levels 2 and 3 reuse the shared animation parts from LoadMedia instead
                        // of a per-question graphic.
                        _multipleChoiceWaitEvent = InitializeMultipleChoiceComponent(_questionParts, target, distractors);
                    }			
					// The component is created asynchronously. Step 1 reads its value from the
					// wait event, so the order of the two steps matters.
					StateManager.WaitFor( _multipleChoiceWaitEvent );
                    break;
                case 1:
                    _multipleChoice = _multipleChoiceWaitEvent.Value;
					// The component's media must be downloaded before step 2 sets its layout
					// properties.
					StateManager.WaitFor(_multipleChoice.Download());
                    break;
                case 2:
                    // A new handler is attached to each new component. It replays the word or
                    // target-letter audio when the question box is pressed.
                    _multipleChoice.QuestionBoxPressed += MultipleChoiceOnQuestionBoxPressed;

                    _multipleChoice.Rows = Convert.ToUInt32(1);
                    // Level 1 uses large text and lower areas. Levels 2 and 3 share positions and
                    // font size but differ in box and foreground offsets. Any other level keeps
                    // the component's defaults.
                    switch(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel)
                    {
                        case 1:
                            _multipleChoice.QuestionAreaLocation = new Point(0, 80);
                            _multipleChoice.AnswerAreaLocation = new Point(0, 380);
                            _multipleChoice.TextFontSize = 120;
                            _multipleChoice.QuestionBoxBufferSize = 20;
                            _multipleChoice.AnswerBoxAdjustment = new Point(-5.0, -10.0);
                            break;
                        case 2:
                            _multipleChoice.QuestionAreaLocation = new Point(0, 70);
                            _multipleChoice.AnswerAreaLocation = new Point(0, 370);
                            _multipleChoice.TextFontSize = 40;
                            _multipleChoice.QuestionBoxBufferSize = 10;
                            _multipleChoice.QuestionBoxAdjustment = new Point(15.0, -2.0);
                            _multipleChoice.AnswerBoxAdjustment = new Point(-5.0, 0.0);
                            _multipleChoice.QuestionCustomBackgroundAdjustment = new Point(-9, 48);
                            _multipleChoice.QuestionCustomForegroundAdjustment = new Point(-19, 71);
                            break;
                        case 3:
                            _multipleChoice.QuestionAreaLocation = new Point(0, 70);
                            _multipleChoice.AnswerAreaLocation = new Point(0, 370);
                            _multipleChoice.TextFontSize = 40;
                            _multipleChoice.QuestionBoxBufferSize = 10;
                            _multipleChoice.QuestionBoxAdjustment = new Point(0.0, -2.0);
                            _multipleChoice.AnswerBoxAdjustment = new Point(-5.0, 0.0);
                            _multipleChoice.QuestionCustomForegroundAdjustment = new Point(-33, 4);
                            break;
                    }
                    break;
                case 3:
                    // Layout is requested in two consecutive steps, after every property above has
                    // been set.
                    _multipleChoice.LayoutQuestionAndAnswers();
                    break;
                case 4:
                    _multipleChoice.LayoutQuestionAndAnswers();
                    break;
                case 5:
                    // Only the level-2 demo uses the demo handler, which lets the child press
                    // every word. Level2DemoFinish later swaps it for the normal handler.
                    if(IsDemoQuestion() && _vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 2)
                        _multipleChoice.AnswerSelected += MultipleChoiceLevel2DemoOnAnswerSelected;
                    else
                        _multipleChoice.AnswerSelected += MultipleChoiceOnAnswerSelected;
                    break;                
                case 6:
                    if( IsDemoQuestion() )
                    {
                        // Level-1 demos go to Demo and all other demos go to Level2Demo. Non-demo
                        // questions go to the prompt state for their level.
                        StateManager.GoToState((_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel==1 ? DemoState : Level2DemoState));
                    }
                    else
                    {
                        switch(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel)
                        {
                            case 1:
                                StateManager.GoToState(QuestionBasicState);
                                break;
                            case 2:
                            case 3:
                                StateManager.GoToState(QuestionAdvancedState);
                                break;
                        }
                    }
                    break;                    

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DemoState)]
        public  void Demo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Show question box
                    _multipleChoice.ShowQuestionPart( _questionName );
                    _multipleChoice.ShowQuestionArea();
                    _multipleChoice.HideAnswerArea();
					
                    var audioSeq = new AudioSequence(new IAudio[] {_instruct2, _instruct3});
					StateManager.WaitFor(AudioManager.Play(audioSeq, false));
                    break;
                case 1:
                    StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    // The word audio name uses the one-based question number, for example
                    // "Q1CorrectAudio" for question 0. This audio is reused in every later demo
                    // prompt.
                    _correctWordAudio = InitializeAudio("Q" + (_questionNumber+1) + "CorrectAudio");
                    _audioSeq = new AudioSequence(new IAudio[] { _instruct5, _correctWordAudio});
                    break;
                case 2:
					// Plays the sequence built in step 1: instruct5 followed by the target word.
					StateManager.WaitFor(AudioManager.Play(_audioSeq, false));
                    break;
                case 3:
					StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    audioSeq = new AudioSequence(new IAudio[] {_instruct6, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
                    break;
                case 5:
					StateManager.WaitFor(Delay(500));
                    break;
                case 6:
                    audioSeq = new AudioSequence(new IAudio[] {_instruct7, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
                    break;
                case 7:
					StateManager.WaitFor(Delay(1500));
                    break;
                case 8:
                    audioSeq = new AudioSequence(new IAudio[] {_instruct8, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
                    // The answers and the check mark appear while the instruct8 prompt is being
                    // waited on.
                    _multipleChoice.ShowAnswerArea();
                    _checkMark.Visible = true;
                    break;
                case 9:
					StateManager.WaitFor(Delay(500));
                    break;
                case 10:
                    audioSeq = new AudioSequence(new IAudio[] {_instruct9, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
					// Loads the sound, letter and animation media for this question's target
					// sound. Step 11 needs _correctSoundAudio, and IncorrectDemo reuses it later.
					SetCorrectSoundAudio();
                    break;
                case 11:
                    audioSeq = new AudioSequence(new IAudio[] {_instruct10, _correctSoundAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
                    break;
                case 12:
					StateManager.WaitFor(Delay(500));
                    break;
                case 13:
                    // The answers are highlighted only while instruct13 plays. Step 14 removes the
                    // highlight and enables the question box.
                    _multipleChoice.HighlightAnswers();
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13, false));
                    break;
                case 14:
                    _multipleChoice.UnhighlightAnswers();
                    _multipleChoice.EnableQuestionBox();
                    break;
                case 15:
                    // After this step the state only repeats until a selection, the check mark or
                    // a timeout moves the machine on.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Level2DemoState)]
        public  void Level2Demo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _multipleChoice.HideAnswerArea();
                    _multipleChoice.ShowQuestionArea();
                    // Each key shown here must exist in _questionParts. LoadMedia adds it only
                    // when the first question's level is 2 or 3.
                    _multipleChoice.ShowQuestionPart( "Instruct2" );
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 1:
                    _multipleChoice.ShowQuestionPart( "Instruct100" );		
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 2:
                    _multipleChoice.ShowAnswerArea();
                    _multipleChoice.ShowQuestionPart( "Instruct43" );
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    // Sets _correctTargetLetterAnimation, which step 3 shows.
                    SetCorrectSoundAudio();
                    break;
                case 3:
                    _multipleChoice.ShowQuestionPart( _correctTargetLetterAnimation );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 4:
					StateManager.WaitFor(Delay(500));
                    break;
                case 5:
                    _multipleChoice.ShowQuestionPart( "Instruct53" );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    // Only Instruct53 is queued for replay on timeout or listen during the demo.
                    // Level2DemoFinish clears it.
                    _animationsToPlayOnTimeout.Add("Instruct53");
                    break;
                case 6:
                    _multipleChoice.HighlightAnswers();
                    break;
                case 7:
                    // Answers now go to MultipleChoiceLevel2DemoOnAnswerSelected, which counts
                    // presses toward Level2DemoFinishState.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Level2DemoFinishState)]
        public  void Level2DemoFinsh()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The list is cleared and refilled below, so a timeout from now on replays
                    // Instruct54 and the letter animation instead of Instruct53.
                    DisableUserInput();
					StateManager.WaitFor(Delay(500));
                    _animationsToPlayOnTimeout.Clear();
                    _checkMark.Visible = true;
                    break;
                case 1:
                    SetCorrectSoundAudio();
                    _multipleChoice.ShowQuestionPart( "Instruct54" );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    _animationsToPlayOnTimeout.Add("Instruct54");
                    _animationsToPlayOnTimeout.Add(_correctTargetLetterAnimation);
                    break;
                case 2:
                    _multipleChoice.ShowQuestionPart( _correctTargetLetterAnimation );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 3:
					StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    // Replaces the demo handler with the normal one. EnableAnswers turns back on
                    // the answers that the demo handler disabled one at a time.
                    _multipleChoice.AnswerSelected -= MultipleChoiceLevel2DemoOnAnswerSelected;
                    _multipleChoice.AnswerSelected += MultipleChoiceOnAnswerSelected;
                    _multipleChoice.EnableAnswers();
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct56, false));
                    break;
                case 5:
                    // The demo question is not scored. When it is answered correctly, Correct
                    // skips scoring and moves to the next question.
                    _multipleChoice.EnableQuestionBox();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Level2DemoWordPressedState)]
        public void Level2DemoWordPressed()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Every press counts here, whether the answer is correct or not.
                    _numAnswersClickedInDemo++;
                    AudioManager.InterruptAudio();
                    
                    // Get Answer Order Mapping
                    var answerOrderMapping = _multipleChoice.RandomizedOrder();

                    // The correct answer always uses "Q1CorrectAudio". A distractor uses the
                    // number mapped from its displayed position: for question 0 with
                    // RandomizedOrder()[2] equal to 3, the name is "Q1Distractor3Audio".
                    _wordAudio = _selectedAnswer.IsCorrect
                                     ? InitializeAudio("Q1CorrectAudio")
                                     : InitializeAudio("Q" + (_questionNumber + 1) + "Distractor" +
                                                       answerOrderMapping[_selectedAnswerIndex] + "Audio");
                    break;
                case 1:
                    // Not waited on. A later press reaches step 0 again, where InterruptAudio cuts
                    // this clip off.
                    AudioManager.Play(_wordAudio, false);
                    break;
                case 2:
                    // Below four presses the state just repeats, and the demo question stays in
                    // place for more presses.
                    if(_numAnswersClickedInDemo >= 4)
                    {
                        StateManager.GoToState(Level2DemoFinishState);
                    }//else we dont need to do anything since we are in a level 2 demo question so we never go to the next question
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QuestionBasicState)]
        public  void QuestionBasic()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays enabled during the prompts after the first basic question has
                    // reached step 7.
                    if(!_instructionsPlayedOnce)
                        DisableUserInput();
                    // Show question box
                    _multipleChoice.ShowQuestionPart( _questionName );
                    _multipleChoice.ShowQuestionArea();
                    _multipleChoice.HideAnswerArea();
                    // With a demo in the data, question 1 is the first scored one. Without a demo,
                    // question 0 gets the opening instructions instead. At most one of these two
                    // branches runs.
                    if(DatasetHasDemoData() && _questionNumber == 1)
                    {
                        var audioSeq = new AudioSequence(new IAudio[] {_instruct42});
                        StateManager.WaitFor(AudioManager.Play(audioSeq, false));
                    }

					if( _questionNumber == 0)
					{
                        var audioSeq = new AudioSequence(new IAudio[] {_instruct2, _instruct3});
						StateManager.WaitFor(AudioManager.Play(audioSeq, false));
					}
                    break;
                case 1:
                    // Loaded fresh for each question and reused by steps 2 to 6, IncorrectBasic,
                    // and the question-box handler.
                    _correctWordAudio = InitializeAudio("Q" + (_questionNumber+1) + "CorrectAudio");
                    break;
                case 2:
                    var sq = new AudioSequence(new IAudio[] {_instruct6, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(sq, false));
                    // The answers, progress dots and check mark become visible together while
                    // instruct6 is being waited on.
                    _multipleChoice.ShowAnswerArea();
					_progressDots.Show();
                    _checkMark.Visible = true;
                    break;
                case 3:
					StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    sq = new AudioSequence(new IAudio[] {_instruct7, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(sq, false));
                    break;
                case 5:
					StateManager.WaitFor(Delay(1500));
                    break;
                case 6:
                    sq = new AudioSequence(new IAudio[] {_instruct8, _correctWordAudio});
					StateManager.WaitFor(AudioManager.PlayInstruction(sq, false));
                    break;
                case 7:
                    _multipleChoice.EnableQuestionBox();
                    EnableUserInput(15000);
					// This flag is never cleared, so only the first basic question disables input
					// during its prompts.
					_instructionsPlayedOnce = true;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QuestionAdvancedState)]
        public  void QuestionAdvanced()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Clearing the replay list first keeps animations from an earlier question
                    // from being replayed here.
                    _animationsToPlayOnTimeout.Clear();
                    _multipleChoice.ShowQuestionArea();
                    _multipleChoice.HideAnswerArea();
					_progressDots.Show();
					
                    // This intro animation plays only for the first scored question after a demo,
                    // and only at level 2.
                    if (DatasetHasDemoData() && _questionNumber == 1 && _vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 2)
                    {
                        _multipleChoice.ShowQuestionPart( "Instruct42" );						
						StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    }
                    break;
                case 1:
                    // Steps 1 and 2 play the opening animations only when there is no demo,
                    // meaning question 0 is scored.
                    if( _questionNumber == 0)
                    {
                        _multipleChoice.ShowQuestionPart( "Instruct2" );						
						StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    }
                    break;
                case 2:
                    if( _questionNumber == 0)
                    {
                        _multipleChoice.ShowQuestionPart( "Instruct100" );
						StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    }
                    break;
                case 3:
                    _multipleChoice.ShowAnswerArea();
                    if(IsDemoQuestion())
                        _progressDots.Show();
                    _checkMark.Visible = true;
                    break;
                case 4:
                    // SetCorrectSoundAudio must run before the animation names are queued, because
                    // _correctTargetLetterAnimation comes from it.
                    SetCorrectSoundAudio();
                    _multipleChoice.ShowQuestionPart( "Instruct54" );
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    _animationsToPlayOnTimeout.Add("Instruct54");
                    _animationsToPlayOnTimeout.Add(_correctTargetLetterAnimation);
                    break;
                case 5:
                    _multipleChoice.ShowQuestionPart( _correctTargetLetterAnimation );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 6:
                    // Input is now open. A timeout or the listen button replays the two queued
                    // animations.
                    _multipleChoice.EnableQuestionBox();
                    EnableUserInput(15000);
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
                    // The question box stays pressable after a selection, so the target audio can
                    // still be replayed.
                    _multipleChoice.EnableQuestionBox();
                    if (_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 2)
                    {
                    
                        // Get Answer Order Mapping
                        var answerOrderMapping = _multipleChoice.RandomizedOrder();

                        _wordAudio = _selectedAnswer.IsCorrect
                                         ? InitializeAudio("Q" + (_questionNumber + 1) + "CorrectAudio")
                                         : InitializeAudio("Q" + (_questionNumber + 1) + "Distractor" +
                                                           answerOrderMapping[_selectedAnswerIndex] + "Audio");
                    }
                    // The check mark becomes pressable only once an answer is selected.
                    // AnswerSubmitted disables it again.
                    _checkMark.Highlight();
                    _checkMark.Enable();
                    break;
                case 1:
                    if(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 2)
                    {
                        // On the first pass, input is held until the word finishes. Once the check
                        // instruction has played, the word plays without waiting, so the child can
                        // press on.
                        if(_checkAnswerInstructionPlayed)
                            AudioManager.Play(_wordAudio, false);
                        else
                        {
                            DisableUserInput();
							StateManager.WaitFor(AudioManager.Play(_wordAudio, false));
                        }     
                    }
                    break;
                case 2:
                    // instruct97 plays at most once per activity run, on question 0 at levels 1
                    // and 2. AudioManager_AudioStarted makes the check mark flash while it plays.
                    if ((_questionNumber == 0)&&(!_checkAnswerInstructionPlayed)&&_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel < 3)
                        AudioManager.PlayInstruction(_instruct97, false);

                    _checkAnswerInstructionPlayed = true;
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AnswerSubmittedState)]
        public void AnswerSubmitted()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cuts off any word or prompt audio still playing from the selection.
                    AudioManager.InterruptAudio();
                    _checkMark.Unhighlight();
                    _checkMark.Disable();
                    // A wrong answer is disabled, unhighlighted and grayed, so it cannot be chosen
                    // again for this question.
                    if (!_selectedAnswer.IsCorrect)
                    {	
						_multipleChoice.DisableAnswer(_selectedAnswerIndex);
                        _multipleChoice.UnhighlightAnswer(_selectedAnswerIndex);
						_multipleChoice.GrayAnswer(_selectedAnswerIndex);
                    }
                    break;
                case 1:
                    // A correct answer goes to Correct. A wrong one goes to IncorrectAdvanced at
                    // levels 2 and 3, or otherwise to IncorrectDemo or IncorrectBasic depending on
                    // the demo flag.
                    if (_selectedAnswer != null && _selectedAnswer.IsCorrect)
                    {
                        StateManager.GoToState(CorrectState);
                    }
                    else
                    {
						if(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel > 1)
							StateManager.GoToState(IncorrectAdvancedState);
						else
						   StateManager.GoToState(IsDemoQuestion() ? IncorrectDemoState : IncorrectBasicState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectState)]
        public  void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f, false, false));

                    // Demo questions give no dot, booster or score.
                    if (!IsDemoQuestion())
                    {
                        int index;
                        // The dot index is shifted back by one when the data has a demo. For
                        // example, with a demo, question 3 marks dot 2.
                        if(!DatasetHasDemoData())
                            index = _questionNumber;
                        else
                            index = _questionNumber-1;

                        // No misses gives a Correct dot and a blue booster. One miss gives a
                        // second-attempt dot and a green booster. Two or more misses add a booster
                        // with no colour and leave the dot as the incorrect states set it.
                        if (_incorrectCount == 0)
                        {
							_progressDots.SetStatus(ProgressStatus.Correct, index);
                            RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                        }
                        else if (_incorrectCount == 1)
                        {
							_progressDots.SetStatus(ProgressStatus.CorrectOnSecondAttempt, index);
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);
                        }
                        else
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.None);
                        }

                        // Scoring happens before _questionNumber is advanced in step 4, so the
                        // skill and question number belong to the question just answered.
                        ScoreQuestion(true, _incorrectCount == 0);
                    }
                    break;
                case 1:
                    // Picks one of the reward clips loaded in LoadMedia.
                    var index2 = RandomFactory.Next(_rewardAudios.Count);
					StateManager.WaitFor(AudioManager.Play(_rewardAudios[index2], false));
                    SetCorrectSoundAudio();
                    break;
                case 2:
                    // Levels 2 and 3 play the word followed by the sound's "selected" instruction.
                    // Level 1 plays the letter name followed by the sound, both set in step 1.
                    if (_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel > 1)
                    {
                        _correctWordAudio = InitializeAudio("Q" + (_questionNumber + 1) + "CorrectAudio");
                        _audioSeq = new AudioSequence(new IAudio[] { _correctWordAudio, _correctSoundSelectedInstructionAudio}); 
                    }
                    else
                    {
                        _audioSeq = new AudioSequence(new IAudio[] { _correctLetterAudio, _correctSoundAudio });
                    }
                    break;
                case 3:
					StateManager.WaitFor(AudioManager.Play(_audioSeq, false));
                    break;
                case 4:
                    EnableUserInput(15000);
                    // From here on _questionNumber points at the next question. Step 5 relies on
                    // this to tell whether any questions remain.
                    _questionNumber++;
                    break;
                case 5:
                    if(_correctWordAudio != null)     _correctWordAudio.Dispose();
                    if(_correctLetterAudio != null)   _correctLetterAudio.Dispose();
                    if(_distractorWordAudio != null)  _distractorWordAudio.Dispose();
                    if(_correctSoundAudio != null)    _correctSoundAudio.Dispose();
                    if(_correctSoundInstructionAudio != null) _correctSoundInstructionAudio.Dispose();
                    if(_correctSoundSelectedInstructionAudio != null)   _correctSoundSelectedInstructionAudio.Dispose();
                    if(_correctTargetLetterAudio != null)  _correctTargetLetterAudio.Dispose();
                    // The component is disposed only when another question follows. After the last
                    // question it stays alive for ActivityComplete.
                    if(_multipleChoice != null && _questionNumber < _vowelExplorerData.QuestionDatas.Count) _multipleChoice.Dispose();

                    _multipleChoiceWaitEvent = null;

                    // The shared letter animation is hidden, so it does not show up in the next
                    // component that reuses _questionParts.
                    if( !string.IsNullOrEmpty(_correctTargetLetterAnimation) && _questionParts.ContainsKey(_correctTargetLetterAnimation) )
                    {
                        _questionParts[_correctTargetLetterAnimation].AnimationMedia.Visible = false;
                    }
                    var totalQuestions = _vowelExplorerData.QuestionDatas.Count;
                    // For example, with 6 questions, after question 5 _questionNumber becomes 6,
                    // which goes to ActivityCompleteState. Any smaller number loops back to
                    // QuestionSetupState.
                    StateManager.GoToState((_questionNumber >= totalQuestions ? ActivityCompleteState : QuestionSetupState));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(IncorrectBasicState)]
        public  void IncorrectBasic()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false));
                    break;
                case 1:
                    // Counted after the sound effect. Every later step in this state uses the new
                    // value.
                    _incorrectCount++;

                    if (!IsDemoQuestion())
                    {
                        int index;
                        if(!DatasetHasDemoData())
                            index = _questionNumber;
                        else
                            index = _questionNumber-1;

						_progressDots.SetStatus(ProgressStatus.Incorrect, index);

                        // After the increment, _incorrectCount is at least 1, so this records a
                        // wrong, non-first attempt with the chosen distractor as the response.
                        ScoreQuestion(false, _incorrectCount == 0);
                    }
                    break;
                case 2:
                    // Only the first miss repeats the word with instruct15. From the second miss
                    // on, the word is not repeated.
                    if (_incorrectCount < 2)
                    {
                        var audioSeq = new AudioSequence(new IAudio[] {_instruct15, _correctWordAudio});
						StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
                    }
                    break;
                case 3:
					StateManager.WaitFor(Delay(1500));
                    break;
                case 4:
                    // instruct21 plays from the second miss on, and AudioManager_AudioStarted then
                    // flashes the correct answer.
                    if (_incorrectCount < 2)
                    {
                        var audioSeq = new AudioSequence(new IAudio[] {_instruct8, _correctWordAudio});
						StateManager.WaitFor(AudioManager.PlayInstruction(audioSeq, false));
                    }
                    else
                    {
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21, false));
                    }
                    break;
                case 5:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        [State(IncorrectAdvancedState)]
        public  void IncorrectAdvanced()
        {
            switch (StateManager.Interaction)
            {

                case 0:
                    // Clears replay names left from the prompt state. The branch states below
                    // queue their own again, except for the third-miss branch.
                    _animationsToPlayOnTimeout.Clear();
                    DisableUserInput();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false));
                    break;
                case 1:
                    _incorrectCount++;

                    if (!IsDemoQuestion())
                    {
                        int index;
                        if(!DatasetHasDemoData())
                            index = _questionNumber;
                        else
                            index = _questionNumber-1;

						_progressDots.SetStatus(ProgressStatus.Incorrect, index);

                        // Each wrong attempt adds its own response record, with the attempt number
                        // equal to the miss count.
                        ScoreQuestion(false, _incorrectCount == 0);
                    }
                    break;
                case 2:
                    // The selected answer is wrong here, so its mapped number names a distractor
                    // clip. For example, for question 1 with RandomizedOrder()[3] equal to 1, the
                    // name is "Q2Distractor1Audio".
                    var randomizedOrder = _multipleChoice.RandomizedOrder();
                    _distractorWordAudio = InitializeAudio("Q" + (_questionNumber+1) + "Distractor" + randomizedOrder[_selectedAnswerIndex] + "Audio");

                    _audioSeq = new AudioSequence(new IAudio[] { _instruct57, _distractorWordAudio });
                    break;
                case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_audioSeq, false));
                    break;
                case 4:
                    // After step 3 has played instruct57 and the chosen word, the count decides
                    // the follow-up: one, two, or three and more misses.
                    switch(_incorrectCount)
                    {
                        case 1:
                            StateManager.GoToState(IncorrectAdvanced1IncorrectState);
                            break;
                        case 2:
                            StateManager.GoToState(IncorrectAdvanced2IncorrectState);
                            break;
                        default:
                            StateManager.GoToState(IncorrectAdvanced3IncorrectState);
                            break;
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        [State(IncorrectAdvanced1IncorrectState)]
        public  void IncorrectAdvanced1Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // instruct53 and the pause after it apply only at level 2. Level 3 goes
                    // straight to the letter animation.
                    if(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 2)
                    {
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct53, false));
                    }
                    break;
                case 1:
                    if(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 2)
                    {
						StateManager.WaitFor(Delay(500));
                    }
					// Loads this question's sound and letter media before step 2 queues
					// _correctTargetLetterAnimation.
					SetCorrectSoundAudio();
                    break;
                case 2:
                    _multipleChoice.ShowQuestionPart( "Instruct54" );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    // Queued after the animation has been handed to WaitFor, so a later timeout
                    // replays the same two parts.
                    _animationsToPlayOnTimeout.Add("Instruct54");
                    _animationsToPlayOnTimeout.Add(_correctTargetLetterAnimation);
                    break;
                case 3:
                    _multipleChoice.ShowQuestionPart( _correctTargetLetterAnimation );
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 4:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(IncorrectAdvanced2IncorrectState)]
        public  void IncorrectAdvanced2Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Instruct58 is shown from _questionParts, which holds it only when the first
                    // question's level is 2 or 3.
                    _multipleChoice.ShowQuestionPart( "Instruct58" );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    SetCorrectSoundAudio();
                    break;
                case 1:
                    _multipleChoice.ShowQuestionPart( _correctTargetLetterAnimation );					
					StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    // Plays instruct59 followed by the sound-specific instruction clip loaded by
                    // SetCorrectSoundAudio in step 0.
                    var sq = new AudioSequence(new IAudio[] { _instruct59, _correctSoundInstructionAudio });
                    StateManager.WaitFor(AudioManager.PlayInstruction(sq, false));
                    break;
                case 4:
                    // The replay list was cleared in IncorrectAdvanced, and it is refilled only
                    // once input opens here.
                    _animationsToPlayOnTimeout.Add("Instruct54");
                    _animationsToPlayOnTimeout.Add(_correctTargetLetterAnimation);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(IncorrectAdvanced3IncorrectState)]
        public  void IncorrectAdvanced3Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // instruct21 starts the correct answer flashing. The replay list stays empty,
                    // so timeouts here use the base behaviour.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21, false));
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        [State(IncorrectDemoState)]
        public  void IncorrectDemo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false));
                    break;
                case 1:
                    // Demo misses are counted but never scored and never mark a dot.
                    _incorrectCount++;
                    break;
                case 2:
                    if (_incorrectCount < 2)
                    {
                        // This uses _correctLetterAudio and _correctSoundAudio, which were set
                        // during Demo step 10.
                        var sq = new AudioSequence(new IAudio[] {_correctLetterAudio, _correctSoundAudio});
						StateManager.WaitFor(AudioManager.PlayInstruction(sq, false));
                    }
                    break;
                case 3:
					StateManager.WaitFor(Delay(500));
                    break;
                case 4:
					// One miss repeats the highlight-the-answers prompt. Later misses play
					// instruct21, which flashes the correct answer.
					StateManager.WaitFor(_incorrectCount < 2 ? AudioManager.PlayInstruction(_instruct13, false) :AudioManager.PlayInstruction(_instruct21, false));
                    break;
                case 5:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ActivityCompleteState)]
        public  void ActivityComplete()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The component from the last question is still live here, because Correct
                    // does not dispose it after the last question. Its answers are turned off.
                    _multipleChoice.DisableAnswers();
                    EnableUserInput(15000);
                    // Passes the per-skill scores gathered by ScoreQuestion to the base activity.
                    ScoreData();
                    break;
                case 1:
                    // Sets up the nav bar before the closing clip. While LetsGo plays, the audio
                    // handlers flash the quit button.
                    NavBar.EnableButton( NavBarButton.QuitButton, false);
                    NavBar.LegacyShow(false, false);

					StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio, false));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TimedOutPlayAnimationsState)]
        public void TimedOutPlayAnimations()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is locked and current audio is stopped before the queued animations
                    // are replayed.
                    DisableUserInput();
                    AudioManager.InterruptAudio();
                    // Step 0 replays the first name and step 1 the second, each only if it exists.
                    // Any names beyond two are ignored.
                    if(_animationsToPlayOnTimeout.Count > 0)
                    {
                        _multipleChoice.ShowQuestionPart( _animationsToPlayOnTimeout[0] );
                        StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    }
                    break;
                case 1:
                    if(_animationsToPlayOnTimeout.Count > 1 )
                    {
                        _multipleChoice.ShowQuestionPart( _animationsToPlayOnTimeout[1] );                        
                        StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    }
                    break;
                case 2:
                    EnableUserInput(15000);
                    // Returns to the saved state at the saved step, with input enabled again.
                    StateManager.GoToState(_previousState, _previousInteraction);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Called once, from Intro step 0. It loads shared clips and, depending on the first
        /// question's level, the shared animation parts, background, ambience, progress dots and
        /// check button.
        /// </summary>
        private void LoadMedia()
        {
            // Load Media
            _letsGoAudio            = InitializeAudio("LetsGo");
            _instruct1              = InitializeAudio("Instruct1");
            
            _instruct2              = InitializeAudio("Instruct2");
            _instruct3              = InitializeAudio("Instruct3");
            _instruct5              = InitializeAudio("Instruct5");
            _instruct6              = InitializeAudio("Instruct6");
            _instruct7              = InitializeAudio("Instruct7");
            _instruct8              = InitializeAudio("Instruct8");
            _instruct9              = InitializeAudio("Instruct9");
            _instruct10             = InitializeAudio("Instruct10");
            _instruct13             = InitializeAudio("Instruct13");
            _instruct15             = InitializeAudio("Instruct15");
            _instruct21             = InitializeAudio("Instruct21");
            _instruct42             = InitializeAudio("Instruct42");
            _instruct53             = InitializeAudio("Instruct53");
            _instruct56             = InitializeAudio("Instruct56");
            _instruct57             = InitializeAudio("Instruct57");
            _instruct59             = InitializeAudio("Instruct59");
            _instruct97             = InitializeAudio("Instruct97");

            // Five reward clips. Correct plays one of them after each correct answer.
            _rewardAudios.Add(InitializeAudio("Instruct27"));
            _rewardAudios.Add(InitializeAudio("Instruct28"));
            _rewardAudios.Add(InitializeAudio("Instruct29"));
            _rewardAudios.Add(InitializeAudio("Instruct30"));
            _rewardAudios.Add(InitializeAudio("Instruct31"));

            _correctSfx = InitializeAudio("Correct_sfx", AudioType.Sfx);
            _incorrectSfx = InitializeAudio("Incorrect_sfx", AudioType.Sfx);

            // Only the first question's level is read, so a data set that mixes levels gets the
            // animation parts and background of its first question.
            var level = _vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel;
            if(level == 2 || level == 3)
            {
                _questionParts.Add( "Instruct2",   new Question( null, null, null, null, null, InitializeAnimation("Instruct2s") ) );
                _questionParts.Add( "Instruct42",  new Question( null, null, null, null, null, InitializeAnimation("Instruct42s") ) );
                _questionParts.Add( "Instruct43",  new Question( null, null, null, null, null, InitializeAnimation("Instruct43s") ) );
                _questionParts.Add( "Instruct54",  new Question( null, null, null, null, null, InitializeAnimation("Instruct54s") ) );
                _questionParts.Add( "Instruct58",  new Question( null, null, null, null, null, InitializeAnimation("Instruct58s") ) );

                _questionParts.Add( "Instruct100", new Question( null, null, null, null, null, InitializeAnimation("Instruct100s") ) );

                // Adds one letter animation per distinct target sound in the data set. Its key
                // matches the _correctTargetLetterAnimation name that SetCorrectSoundAudio picks
                // for that sound. The ContainsKey checks stop Dictionary.Add from throwing when
                // several questions share a sound.
                foreach(var data in _vowelExplorerData.QuestionDatas)
                {
                    switch(data.TargetSound)
                    {
                        case "/ă/":
                            if(!_questionParts.ContainsKey("Instruct99"))
                                _questionParts.Add( "Instruct99", new Question( null, null, null, null, null, InitializeAnimation("Instruct99s") ) );
                            break;
                        case "/ĕ/":
                            if(!_questionParts.ContainsKey("Instruct44"))
                                _questionParts.Add( "Instruct44", new Question( null, null, null, null, null, InitializeAnimation("Instruct44s") ) );
                            break;
                        case "/ĭ/":
                            if(!_questionParts.ContainsKey("Instruct45"))
                                _questionParts.Add( "Instruct45", new Question( null, null, null, null, null, InitializeAnimation("Instruct45s") ) );
                            break;
                        case "/ŏ/":
                            if(!_questionParts.ContainsKey("Instruct46"))
                                _questionParts.Add( "Instruct46", new Question( null, null, null, null, null, InitializeAnimation("Instruct46s") ) );
                            break;
                        case "/ŭ/":
                            if(!_questionParts.ContainsKey("Instruct47"))
                                _questionParts.Add( "Instruct47", new Question( null, null, null, null, null, InitializeAnimation("Instruct47s") ) );
                            break;
                        case "/ā/":
                            if(!_questionParts.ContainsKey("Instruct48"))
                                _questionParts.Add( "Instruct48", new Question( null, null, null, null, null, InitializeAnimation("Instruct48s") ) );
                            break;
                        case "/ē/":
                            if(!_questionParts.ContainsKey("Instruct49"))
                                _questionParts.Add( "Instruct49", new Question( null, null, null, null, null, InitializeAnimation("Instruct49s") ) );
                            break;
                        case "/ī/":
                            if(!_questionParts.ContainsKey("Instruct50"))
                                _questionParts.Add( "Instruct50", new Question( null, null, null, null, null, InitializeAnimation("Instruct50s") ) );
                            break;
                        case "/ō/":
                            if(!_questionParts.ContainsKey("Instruct51"))
                                _questionParts.Add( "Instruct51", new Question( null, null, null, null, null, InitializeAnimation("Instruct51s") ) );
                            break;
                        case "/ū/":
                            if(!_questionParts.ContainsKey("Instruct52"))
                                _questionParts.Add( "Instruct52", new Question( null, null, null, null, null, InitializeAnimation("Instruct52s") ) );
                            break;
                    }
                }
            }
            // Instruct53 is needed only by level-2 screens (Level2Demo and
            // IncorrectAdvanced1Incorrect), so level 3 does not load it.
            if( level == 2 )
            {
                _questionParts.Add( "Instruct53", new Question( null, null, null, null, null, InitializeAnimation("Instruct53s") ) );
            }
            // Each level has its own background and ambience pair. Intro plays the ambience.
            switch(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel)
            {
                case 1:
                    _background = InitializeGraphic("Background1");
                    _backgroundMusic = InitializeAudio("BGAmbience1_sfx", AudioType.Sfx);
                    break;
                case 2:
                    _background = InitializeGraphic("Background2");
                    _backgroundMusic = InitializeAudio("BGAmbience2_sfx", AudioType.Sfx);
                    break;
                case 3:
                    _background = InitializeGraphic("Background3");
                    _backgroundMusic = InitializeAudio("BGAmbience3_sfx", AudioType.Sfx);
                    break;
            }

            _background.Location = Point.Origin;

            _splashScreen       = InitializeGraphic("SplashScreen");
            _splashScreen.Location = Point.Origin;

            // Uses the demo flag of question 0, since _questionNumber is still 0 here. For
            // example, 6 questions with a demo first give 5 dots.
            _numScorableQuestions = _vowelExplorerData.QuestionDatas.Count;
            if(IsDemoQuestion())
                _numScorableQuestions--;
            
			// The dots must finish downloading before Intro step 1 initialises and places them, so
			// the download is handed to WaitFor.
			_progressDots = _progressDotsFactory.Create(_numScorableQuestions, 5);
			StateManager.WaitFor(_progressDots.Download());
			
			_checkMark = InitializeButtonSprite( "Check_button", "Check_button_hi", "Check_button_down" );
            // Pressing the check mark always submits the current selection. The button is enabled
            // only after AnswerSelected.
            _checkMark.Pressed += CheckMarkOnPressed;

        }
		
        /// <summary>
        /// Maps the current question's target sound to its six media: sound clip, sound
        /// instruction, selected-sound instruction, target-letter clip, letter animation key, and
        /// letter-name clip. Short and long forms of the same vowel share a letter-name clip, for
        /// example "/ă/" and "/ā/" both use Instruct16.
        /// </summary>
        private void SetCorrectSoundAudio()
        {
            switch(_vowelExplorerData.QuestionDatas[_questionNumber].TargetSound)
            {
                case "/ă/":
                    _correctSoundAudio                    = InitializeAudio("Instruct37");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct65");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct75");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct99");
                    _correctTargetLetterAnimation         = "Instruct99";
                    _correctLetterAudio                   = InitializeAudio("Instruct16");
                    break;
                case "/ĕ/":
                    _correctSoundAudio                    = InitializeAudio("Instruct38");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct66");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct76");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct44");
                    _correctTargetLetterAnimation         = "Instruct44";
                    _correctLetterAudio                   = InitializeAudio("Instruct17");
                    break;
                case "/ĭ/":
                    _correctSoundAudio                    = InitializeAudio("Instruct39");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct67");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct77");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct45");
                    _correctTargetLetterAnimation         = "Instruct45";
                    _correctLetterAudio                   = InitializeAudio("Instruct18");
                    break;
                case "/ŏ/":
                    _correctSoundAudio                    = InitializeAudio("Instruct40");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct68");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct78");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct46");
                    _correctTargetLetterAnimation         = "Instruct46";
                    _correctLetterAudio                   = InitializeAudio("Instruct19");
                    break;
                case "/ŭ/":
                    _correctSoundAudio                    = InitializeAudio("Instruct41");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct69");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct79");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct47");
                    _correctTargetLetterAnimation         = "Instruct47";
                    _correctLetterAudio                   = InitializeAudio("Instruct20");
                    break;
                case "/ā/":
                    _correctSoundAudio                    = InitializeAudio("Instruct32");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct60");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct70");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct48");
                    _correctTargetLetterAnimation         = "Instruct48";
                    _correctLetterAudio                   = InitializeAudio("Instruct16");
                    break;
                case "/ē/":
                    _correctSoundAudio                    = InitializeAudio("Instruct33");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct61");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct71");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct49");
                    _correctTargetLetterAnimation         = "Instruct49";
                    _correctLetterAudio                   = InitializeAudio("Instruct17");
                    break;
                case "/ī/":
                    _correctSoundAudio                    = InitializeAudio("Instruct34");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct62");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct72");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct50");
                    _correctTargetLetterAnimation         = "Instruct50";
                    _correctLetterAudio                   = InitializeAudio("Instruct18");
                    break;
                case "/ō/":
                    _correctSoundAudio                    = InitializeAudio("Instruct35");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct63");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct73");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct51");
                    _correctTargetLetterAnimation         = "Instruct51";
                    _correctLetterAudio                   = InitializeAudio("Instruct19");
                    break;
                case "/ū/":
                    _correctSoundAudio                    = InitializeAudio("Instruct36");
                    _correctSoundInstructionAudio         = InitializeAudio("Instruct64");
                    _correctSoundSelectedInstructionAudio = InitializeAudio("Instruct74");
                    _correctTargetLetterAudio             = InitializeAudio("Instruct52");
                    _correctTargetLetterAnimation         = "Instruct52";
                    _correctLetterAudio                   = InitializeAudio("Instruct20");
                    break;
                // An unlisted sound leaves all six fields null. The Correct cleanup and the
                // letter-animation check both test for null before use.
                default:
                    _correctSoundAudio                    = null;
                    _correctSoundInstructionAudio         = null;
                    _correctSoundSelectedInstructionAudio = null;
                    _correctTargetLetterAudio             = null;
                    _correctTargetLetterAnimation         = null;
                    _correctLetterAudio                   = null;
                    break;
            }
        }

        private bool IsDemoQuestion()
        {
            // Reads the flag of the question at the current _questionNumber, so it changes as
            // questions advance.
            return _vowelExplorerData.QuestionDatas[_questionNumber].IsDemo;
        }

        private bool DatasetHasDemoData()
        {
            // Scans the whole data set. A true result shifts dot indices and score question
            // numbers by one.
            return _vowelExplorerData.QuestionDatas.Any(questionData => questionData.IsDemo);
        }

        /// <summary>
        /// Builds the question's multiple-choice component from the question parts: the target is
        /// answer 0 and the distractors follow in data order (the component shows them in its own
        /// random order). The boxes come from the shared component media.
        /// </summary>
        private TaskWaitEvent<IMultipleChoice> InitializeMultipleChoiceComponent(Dictionary<string, Question> questionParts, string target, List<string> distractors)
        {
            // The target is answer 0 and distractors take positions 1 onward, so a distractor's
            // place here is its Distractors index plus one. ScoreQuestion records the same
            // one-based number as the response.
            var answers = new List<Answer> { new Answer(true, target) };
            answers.AddRange(distractors.Select(distractor => new Answer(false, distractor)));
            return _multipleChoiceFactory.Create(new MultChoiceData(questionParts, answers) { MediaSet = MediaSet });
        }
        #region Events

        private void MultipleChoiceOnQuestionBoxPressed(Object sender , PressEventArgs pressEventArgs)
        {
            // The last component stays live after _questionNumber reaches Count, so a press then
            // must not index past the end.
            if( _questionNumber >= _vowelExplorerData.QuestionDatas.Count ) return;
            // Level 1 replays the target word. Levels 2 and 3 replay the target-letter clip, which
            // stays null until SetCorrectSoundAudio has run for the question.
            AudioManager.Play(_vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel == 1 ? _correctWordAudio : _correctTargetLetterAudio, false);
        }
        
        private void MultipleChoiceOnAnswerSelected(Object sender , AnswerSelectedEventArgs answerSelectedEventArgs)
        {
            // Clears the highlight on the previous selection before storing the new one. On the
            // first selection the stored index is still its initial value.
            _multipleChoice.UnhighlightAnswer(_selectedAnswerIndex);

            _selectedAnswer = answerSelectedEventArgs.AnswerSelected;
            _selectedAnswerIndex = answerSelectedEventArgs.Index;
			// Stops any flashing that instruct21 started on this answer, so the chosen answer
			// shows only the normal highlight.
			_multipleChoice.StopFlashingAnswer(_selectedAnswerIndex);
  
			_multipleChoice.HighlightAnswer(_selectedAnswerIndex);
            _checkMark.Unhighlight();
            // Each new selection re-enters AnswerSelected from its first step. That reloads the
            // level-2 word audio and re-enables the check mark.
            StateManager.GoToState(AnswerSelectedState);
        }

        /// <summary>
        /// Used only during the level-2 demo. It records the press and disables that answer, so
        /// each answer can be pressed once before Level2DemoWordPressed counts toward four.
        /// </summary>
        private void MultipleChoiceLevel2DemoOnAnswerSelected(Object sender , AnswerSelectedEventArgs answerSelectedEventArgs)
        {
            _selectedAnswer = answerSelectedEventArgs.AnswerSelected;
            _selectedAnswerIndex = answerSelectedEventArgs.Index;
            _multipleChoice.UnhighlightAnswer(_selectedAnswerIndex);
			_multipleChoice.DisableAnswer(_selectedAnswerIndex);
            StateManager.GoToState(Level2DemoWordPressedState);
        }
        
        /// <summary>
        /// Goes straight to AnswerSubmitted. The check mark is pressable only after an answer is
        /// selected.
        /// </summary>
        private void CheckMarkOnPressed(Object sender , PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(AnswerSubmittedState);
        }
		
        /// <summary>
        /// Starts visual cues for specific clips by name: the correct answer flashes during
        /// instruct21, the check mark during instruct97, and the quit button during LetsGo. The
        /// base handler always runs afterwards.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name) {
            case "Instruct21":
                _multipleChoice.StartFlashingAnswer(_multipleChoice.CorrectAnswer());
                break;
            case "Instruct97":
                _checkMark.StartFlashing();
                break;
			case "LetsGo":
                NavBar.StartFlashing(NavBarButton.QuitButton);
                break;
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Stops the check-mark and quit-button flashing when their clips end. The answer flashing
        /// from instruct21 is stopped instead by the answer-selected handler.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct97":
                    _checkMark.StopFlashing();
                    break;
                case "LetsGo":
                    NavBar.StopFlashing( NavBarButton.QuitButton );
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }
        #endregion

        /// <summary>
        /// True only while a valid level-2 or level-3 question is active and at least one animation
        /// name is queued. Level 1 and finished runs fall back to the base timeout and listen
        /// behaviour.
        /// </summary>
        public bool IsAnimationInstruction()
        {
            var totalQuestions = _vowelExplorerData.QuestionDatas.Count;
            return _questionNumber < totalQuestions 
                && _vowelExplorerData.QuestionDatas[_questionNumber].QuestionLevel > 1 
                && _animationsToPlayOnTimeout.Count > 0;
        }

        /// <summary>
        /// Saves the current state and step before the detour, so TimedOutPlayAnimations can return
        /// to them. Otherwise the base handler receives the timeout count.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            if (IsAnimationInstruction())
            {
                _previousState = StateManager.State;
                _previousInteraction = StateManager.Interaction;
                StateManager.GoToState(TimedOutPlayAnimationsState);
            }
            else {
                base.TimedOut(timedOutTimes);
            }
        }

        /// <summary>
        /// Same routing as TimedOut: the listen button replays the queued animations on levels 2
        /// and 3 when any are queued.
        /// </summary>
        public override void OnListenButton()
        {
            if(IsAnimationInstruction())
            {
                _previousState = StateManager.State;
                _previousInteraction = StateManager.Interaction;
                StateManager.GoToState(TimedOutPlayAnimationsState);
            }
            else
            {
                base.OnListenButton();
            }
        }

        #region Scoring
        /// <summary>
        /// Finds or creates the score entry for the current question's skill, starting at zero
        /// correct and zero possible. It must be read before _questionNumber advances.
        /// </summary>
        private ActivityPercentageData PercentageData
        {
            get
            {
                var skillName = _vowelExplorerData.QuestionDatas[_questionNumber].SkillName;
                if( !_scoreResponses.ContainsKey(skillName) )
                {
                    _scoreResponses[skillName] = new ActivityPercentageData
					{ 
						NumCorrect = 0,
						NumPossible = 0
					};
                }
                return _scoreResponses[skillName];
            }
        }

        /// <summary>
        /// Records one response per call. Possible counts grow only on a correct call, and correct
        /// counts only on a first-attempt correct call. For example, a question answered right
        /// after one miss records two responses and adds 1 possible and 0 correct.
        /// </summary>
        private void ScoreQuestion(bool isCorrect, bool isFirstAttempt)
        {
            var response = 0;
            if( ! isCorrect )
            {
                // FindIndex returns -1 when the text is not among the distractors, so after the
                // increment below such a response is recorded as 0.
                response = _vowelExplorerData.QuestionDatas[_questionNumber].Distractors.FindIndex(item => item == _selectedAnswer.Text );
                response++; // the found is index based so we want to offset it to a more human readable number
            }
            else
            {
                PercentageData.NumPossible++;
            }
            // For example, after two misses the wrong attempts record 1 and 2, and the final
            // correct answer records 3. A correct first try records 1.
            var attemptNumber = isFirstAttempt ? 1 : isCorrect ? _incorrectCount+1 : _incorrectCount;

            // With a demo at index 0, the raw index already counts scored questions from 1.
            // Without a demo, one is added, so the first question is recorded as 1.
            var questionInfo = new ActivityQuestionInfo 
			{ 
				Response = Convert.ToInt16( isCorrect ? 0 : response ),                              // 0 if true else the response that was chosen
				AttemptNumber = Convert.ToInt16( attemptNumber ),                                    // number of attempts
				QuestionNumber = Convert.ToInt16( DatasetHasDemoData() ? _questionNumber : _questionNumber+1)   // Offset the existing unless we are a dataset that is 0 based
			};
            PercentageData.Responses.Add( questionInfo );

            // If we were correct in one shot we also mark down that we had a full score for percentage computation
            if( isFirstAttempt )
                PercentageData.NumCorrect++;
        }

        /// <summary>
        /// Called once, from ActivityComplete, after all questions have been scored.
        /// </summary>
        private void ScoreData()
        {
            SetPercentageScoresData( _scoreResponses );
        }
        #endregion
    }
}
