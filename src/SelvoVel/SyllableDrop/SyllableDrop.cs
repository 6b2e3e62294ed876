/*
 * Runs a syllable-counting game as a state machine: a robot carries a package showing the current
 * word to a row of numbered chutes, and the player drops it into the chute matching the word's
 * syllable count. Each state method switches on StateManager.Interaction and runs one step per
 * interaction, using WaitFor to hold on audio, video or delays. The states do not all chain
 * directly: robot, package, check mark and audio events read the shared _currentState field to
 * choose the next state. Per-word fields (_correctAnswer, _distractors, _incorrectCount,
 * _selectedAnswer) are reset in QuestionSetup. Scores are collected per skill name and handed on
 * in Final.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.SyllableDrop
{
    /// <summary>
    /// State numbers are the values passed to StateManager.GoToState and stored in _currentState,
    /// which the event handlers switch on.
    /// </summary>
    public class SyllableDrop : Activity
    {
        protected const int IntroState = 10;
        protected const int QuestionSetupState = 20;
        protected const int FirstQuestionInstructionState = 25;
        protected const int FirstQuestionInstruction2State = 26;
        protected const int InstructionState = 30;
        protected const int CorrectState = 40;
        protected const int FirstIncorrectState = 50;
        protected const int SecondIncorrectState = 60;
        protected const int FinalState = 70;

        /// <summary>
        /// Final progress-dot position; Intro assigns it after centring the dots, so this location
        /// is the one that applies.
        /// </summary>
        private readonly Point _progressDotsPosition = new Point(40, 570);

        private const int RobotY = 3;

        private readonly SyllableDropData _syllableDropData;
        private readonly IProgressDotsFactory _progressDotsFactory;

        private IProgressDots _progressDots;
        private IVideo _splashScreenMov;

        private IGraphic _background;
        private IGraphic _chuteBackground;
        private IGraphic _robot;
        private IAnimation _forceField;
        private IButtonSprite _package;

        /// <summary>
        /// Maps each chute button to the number printed on it (1 to 5). That number is compared
        /// with _correctAnswer and the distractors, and recorded as the response.
        /// </summary>
        private readonly Dictionary<IButtonSprite, int> _chutes;
        /// <summary>
        /// Wrong chute numbers already submitted for the current word, so pressing the check mark
        /// again on the same wrong chute neither counts a second error nor changes state.
        /// </summary>
        private readonly List<int> _wrongAnswersSelected;

        private readonly Point _initialRobotLocation = new Point(-500, RobotY);
        private readonly Point _initialForceFieldLocation = new Point(-1, 95);
        private readonly Point _flippedForceFieldLocation = new Point(29, 95);
        private readonly Point _initialPackageLocation = new Point(-93, 35);
        /// <summary>
        /// Three on-screen slots, left to right; SetUpChutes gives them to the chutes in use for
        /// the current word.
        /// </summary>
        private readonly List<Point> _chuteLocations;
        /// <summary>
        /// Chutes that are neither the answer nor a distractor are parked here instead of being
        /// hidden.
        /// </summary>
        private readonly Point _offScreen = new Point(-1000, -1000);
        private readonly Point _targetRobotLocation = new Point(300, RobotY);

        private IButtonSprite _checkMark;

        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct19;
        private IAudio _instruct21;
        private IAudio _instruct22;
        private IAudio _instruct23;
        private IAudio _letsGo;
        private IAudio _incorrectSfx;
        private IAudio _correctSfx;
        private readonly List<IAudio> _chuteSfx;
        /// <summary>
        /// Indexed 0, 1, 2 to match MoveRobot durations of 500, 1000 and 2000 ms.
        /// </summary>
        private readonly List<IAudio> _robotFlySfx;

        /// <summary>
        /// Read-only protected access to private state for derived classes.
        /// </summary>
        protected int test_correctAnswer
        {
            get { return _correctAnswer; }
        }

        protected List<int> test_distractors
        {
            get { return _distractors; }
        }

        protected IButtonSprite test_package
        {
            get { return _package; }
        }

        protected IButtonSprite test_checkMark
        {
            get { return _checkMark; }
        }

        /// <summary>
        /// Zero-based index into QuestionDatas; asset names use it plus one.
        /// </summary>
        private int _currentWord;
        private int _incorrectCount;

        /// <summary>
        /// Mirrors the active state so the event handlers know the context. FirstIncorrect never
        /// sets it, so during that state it keeps the previous instruction state.
        /// </summary>
        private int _currentState;

        private int _correctAnswer;
        /// <summary>
        /// Chute number the player picked; 0 means no chute has been chosen yet for this word.
        /// </summary>
        private int _selectedAnswer;
        private IButtonSprite _selectedChute;

        private List<int> _distractors = new List<int>();

        private IAudio _answerAudio;
        private IAudio _answerAudioAccented;
        private ISprite _answerGraphic;

        private readonly Random _random;

        /// <summary>
        /// Replaced by the dataset's question count in LoadBackgroudMedia, which also sizes the
        /// progress dots and marks the end of play.
        /// </summary>
        private int _numScorableQuestions = 7;
        /// <summary>
        /// One scoring bucket per skill name, filled lazily by PercentageData.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scoreResponses;

        public SyllableDrop(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;

            // The question data is loaded once here, so every state reads from the same dataset.
            _syllableDropData = new SyllableDropDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            _chutes = new Dictionary<IButtonSprite, int>();
            _chuteLocations = new List<Point>{new Point(13, 400), new Point(275,400), new Point(537, 400)};

            _chuteSfx = new List<IAudio>();
            _robotFlySfx = new List<IAudio>();

            _random = new Random();

            _scoreResponses = new Dictionary<string, ActivityPercentageData>();
            _wrongAnswersSelected = new List<int>();
        }

        /// <summary>
        /// Loads media, plays the splash video, wires the events and positions the sprites, then
        /// plays the opening prompt and moves to the first question.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Also waits for the progress dots to download, because LoadBackgroudMedia
                    // calls StateManager.WaitFor itself.
                    LoadBackgroudMedia();
                    break;

                case 1:
                    _splashScreenMov.Location = Point.Origin;
                    break;

                case 2:
                    LoadIconsAndInstructions();

                    StateManager.WaitFor(_splashScreenMov.Play());
                    break;

                case 3:
                    _forceField.Loop = true;

                    SetupCallbacks();
                    SetLocationAndSize();

                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    _progressDots.Hide();
                    _progressDots.Location = _progressDotsPosition;

                    // The splash video is disposed only here, after step 2 waited for it to finish
                    // playing.
                    _splashScreenMov.Dispose();
                    break;

                case 4:
                    // The force field was set to loop in step 3, so it keeps animating for the
                    // rest of the activity.
                    _forceField.Play(true);

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    break;

                case 5:
                    StateManager.GoToState(QuestionSetupState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Resets the per-word state, loads the word's media, places the robot, word icon and
        /// chutes, and flies the robot in. The state is left from Robot_MoveCompleted once the 2000
        /// ms flight ends.
        /// </summary>
        [State(QuestionSetupState)]
        public void QuestionSetup()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Must be set before MoveRobot in step 4, or the move completion would not
                    // route to the instruction states.
                    _currentState = QuestionSetupState;
                    _progressDots.Show();
                    _selectedAnswer = 0;
                    _incorrectCount = 0;
                    _selectedChute = null;
                    _wrongAnswersSelected.Clear();
                    _package.Unhighlight();
                    
                    // _currentWord must stay below QuestionDatas.Count here; Robot_MoveCompleted
                    // goes to FinalState before that can be exceeded.
                    _correctAnswer = _syllableDropData.QuestionDatas[_currentWord].CorectAnswer;
                    _distractors = _syllableDropData.QuestionDatas[_currentWord].Distractors;
                    break;

                case 1:
                    InitNewPackageMedia();
                    break;

                case 2:
                    // The order matters: InitNewPackageMedia in the previous step created
                    // _answerGraphic, which SetUpIcon places on the package.
                    SetUpRobot();
                    SetUpIcon();
                    SetUpChutes();

                    break;

                case 3:
                    StateManager.WaitFor(Delay(500));
                    break;

                case 4:
                    // 2000 ms selects the longest flying sound in MoveRobot.
                    MoveRobot(_targetRobotLocation, 2000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Used only for the first word. It plays the prompt, then flashes the package (Instruct21)
        /// and enables it so the player taps it, which PackageOnPressed turns into
        /// FirstQuestionInstruction2State.
        /// </summary>
        [State(FirstQuestionInstructionState)]
        public void FirstQuestionInstruction()
        {

            switch (StateManager.Interaction)
            {
                case 0:
                    _currentState = FirstQuestionInstructionState;
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(InitializeAudioSequence(_instruct19, _instruct3, _answerAudio)));
                    break;

                case 1:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21));
                    break;

                case 3:
                    // The package is enabled here and waits for a tap; PackageOnPressed only
                    // advances the state while _currentState is still this state.
                    _package.Enable();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Second half of the first-word walkthrough. It says the word, then flashes the chutes
        /// (Instruct22) and the check mark (Instruct23). When Instruct23 ends,
        /// AudioManager_AudioStopped enables the chutes.
        /// </summary>
        [State(FirstQuestionInstruction2State)]
        public void FirstQuestion2Instruction()
        {

            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _currentState = FirstQuestionInstruction2State;
                        // Input stays off while the word and prompts play, until step 3 turns it
                        // back on.
                        DisableUserInput(true);
                        StateManager.WaitFor(AudioManager.Play(_answerAudio));
                        break;
                    }

                case 1:
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(InitializeAudioSequence(_instruct22, _answerAudio)));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct23));
                    break;

                case 3:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Standard prompt for every word after the first. Instruct5 makes the enabled, non-grayed
        /// chutes flash through AudioManager_AudioStarted.
        /// </summary>
        [State(InstructionState)]
        public void Instruction()
        {
            _currentState = InstructionState;
            switch (StateManager.Interaction)
            {
                case 0:
                    _currentState = InstructionState;
                    StateManager.WaitFor(
                        AudioManager.Play(InitializeAudioSequence(_instruct3, _answerAudio)));
                    break;

                case 1:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 2:
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(InitializeAudioSequence(_instruct5, _answerAudio)));
                    break;

                case 3:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Rewards and scores the answer, speaks the feedback, drops the package down the chute,
        /// then waits for the robot to leave. Robot_MoveCompleted in this state advances to the
        /// next word.
        /// </summary>
        [State(CorrectState)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    // The booster colour follows the number of wrong tries: for example, 0 gives
                    // gold and a Correct dot, 1 gives silver and CorrectAfterIncorrect, and 2
                    // gives gray with the dot left at Incorrect as FirstIncorrect set it.
                    switch (_incorrectCount)
                    {
                        case 0:
                            _progressDots.SetStatus(ProgressStatus.Correct, _currentWord);
                            RewardManager.AddBoosterBit(BoosterBitColor.Gold);
                            break;

                        case 1:
                            _progressDots.SetStatus(ProgressStatus.CorrectAfterIncorrect, _currentWord);
                            RewardManager.AddBoosterBit(BoosterBitColor.Silver);
                            break;

                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.Gray);
                            break;
                    }

                    _currentState = CorrectState;
                    DisableUserInput(true);

                    // Only a first-try success is scored here; a question with a wrong try was
                    // already scored as incorrect in FirstIncorrect, so each question is scored
                    // once.
                    if (_incorrectCount == 0) ScoreQuestion(true);

                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.50f));
                    break;
                }

                case 1:
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(InitializeAudioSequence(_instruct7, _answerAudio)));
                    break;

                case 2:
                {
                    AudioSequence sequence = null;

                    // Correct answers 1 to 4 each select their own prompt.
                    switch (_correctAnswer)
                    {
                        case 1:
                            sequence = InitializeAudioSequence(_instruct8, _answerAudio);
                            break;

                        case 2:
                            sequence = InitializeAudioSequence(_instruct9, _answerAudio);
                            break;

                        case 3:
                            sequence = InitializeAudioSequence(_instruct10, _answerAudio);
                            break;

                        case 4:
                            sequence = InitializeAudioSequence(_instruct11, _answerAudio);
                            break;
                    }

                    StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
                    break;

                }

                case 3:
                    // Detaching from the force field lets the package fall on its own while the
                    // robot stays put. Its MoveCompleted then calls PackageOnMoveCompleted, which
                    // sends the robot away.
                    _package.ChangeParentTo(null);
                    _forceField.Visible = false;
                    // Falls straight down from its current X to Y 600 over 1000 ms.
                    _package.MoveTo(new Point(_package.Location.X, 600), 1000, EaseType.EaseInCubic);

                    foreach (var chute in _chutes.Keys)
                    {
                        chute.Enable();
                    }
                    break;

                case 4:
                    StateManager.WaitFor(Delay(450));
                    break;

                case 5:
                    // Next(0, 3) returns 0, 1 or 2, matching the three chute sounds.
                    StateManager.WaitFor(AudioManager.PlaySfx(_chuteSfx[_random.Next(0, 3)], 0.50f));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Scores the question as wrong and replays the prompt with the accented word audio.
        /// _currentState is not changed, so the next robot move ends in the default branch of
        /// Robot_MoveCompleted and re-enables the check mark.
        /// </summary>
        [State(FirstIncorrectState)]
        public void FirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _selectedChute = null;
                    // _selectedAnswer still holds the wrong chute number, so that number is what
                    // gets recorded as the response.
                    ScoreQuestion(false);

                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currentWord);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
                    break;

                case 1:
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(InitializeAudioSequence(_instruct3, _answerAudioAccented)));
                    break;

                case 2:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 3:
                    StateManager.WaitFor(
                        AudioManager.PlayInstruction(InitializeAudioSequence(_instruct5, _answerAudioAccented)));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// After a second wrong answer, Instruct6 flashes and then highlights the correct chute.
        /// Any robot move that completes in this state goes straight to CorrectState without the
        /// check mark.
        /// </summary>
        [State(SecondIncorrectState)]
        public void SecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _currentState = SecondIncorrectState;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Locks the chutes and check mark, hands the scores on, hides the nav bar's star button
        /// and plays the closing prompt. LetsGo makes the star flash through the audio handlers.
        /// </summary>
        [State(FinalState)]
        public void Final()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    foreach (var chute in _chutes.Keys)
                    {
                        chute.Disable();
                    }

                    _checkMark.Disable();
                    EnableUserInput(15000);
                    // All questions are scored by this point, because this state is reached only
                    // after the last word's CorrectState.
                    ScoreData();
                    break;

                case 1:
                    NavBar.EnableButton(NavBarButton.Star, false);
                    NavBar.LegacyShow(false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads everything the intro needs before the splash plays. The force field and the
        /// package are created as children of the robot, so they move with it.
        /// </summary>
        private void LoadBackgroudMedia()
        {
            _instruct2 = InitializeAudio("Instruct2", AudioType.VoiceOver);

            _background = InitializeGraphic("Background");
            _robot = InitializeGraphic("Robot");
            _forceField = InitializeAnimation("Forcefield_A", _robot);
            _package = InitializeButtonSprite("Package", "Package_Hi", "Package_Hi", _robot);
            _chuteBackground = InitializeGraphic("Background_Chute");

            _chutes[InitializeButtonSprite("Chute1", "Chute1_Hi", "Chute1_Hi")] = 1;
            _chutes[InitializeButtonSprite("Chute2", "Chute2_Hi", "Chute2_Hi")] = 2;
            _chutes[InitializeButtonSprite("Chute3", "Chute3_Hi", "Chute3_Hi")] = 3;
            _chutes[InitializeButtonSprite("Chute4", "Chute4_Hi", "Chute4_Hi")] = 4;
            _chutes[InitializeButtonSprite("Chute5", "Chute5_Hi", "Chute5_Hi")] = 5;

            // The dataset's question count replaces the default of 7.
            _numScorableQuestions = _syllableDropData.QuestionDatas.Count;
            _progressDots = _progressDotsFactory.Create(_numScorableQuestions, 5);
            StateManager.WaitFor(_progressDots.Download());

            _checkMark = InitializeButtonSprite("Check_Button", "Check_Button_Hi", "Check_Button_Hi");

            _splashScreenMov = InitializeVideo("SplashScreen_V");
        }

        /// <summary>
        /// Loads the voice prompts and sound effects that are first used after the splash. The
        /// chute and flying sounds are appended in a fixed order that Correct and MoveRobot index
        /// into.
        /// </summary>
        private void LoadIconsAndInstructions()
        {

            _instruct3 = InitializeAudio("Instruct3", AudioType.Instructional);
            _instruct5 = InitializeAudio("Instruct5", AudioType.Instructional);
            _instruct6 = InitializeAudio("Instruct6", AudioType.Instructional);
            _instruct7 = InitializeAudio("Instruct7", AudioType.VoiceOver);
            _instruct8 = InitializeAudio("Instruct8", AudioType.VoiceOver);
            _instruct9 = InitializeAudio("Instruct9", AudioType.VoiceOver);
            _instruct10 = InitializeAudio("Instruct10", AudioType.VoiceOver);
            _instruct11 = InitializeAudio("Instruct11", AudioType.VoiceOver);
            _instruct19 = InitializeAudio("Instruct19", AudioType.Instructional);
            _instruct21 = InitializeAudio("Instruct21", AudioType.Instructional);
            _instruct22 = InitializeAudio("Instruct22", AudioType.Instructional);
            _instruct23 = InitializeAudio("Instruct23", AudioType.Instructional);
            _letsGo = InitializeAudio("LetsGo", AudioType.VoiceOver);

            _incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.Sfx);
            _correctSfx = InitializeAudio("CorrectSfx", AudioType.Sfx);

            _chuteSfx.Add(InitializeAudio("ChuteSfx1", AudioType.Sfx));
            _chuteSfx.Add(InitializeAudio("ChuteSfx2", AudioType.Sfx));
            _chuteSfx.Add(InitializeAudio("ChuteSfx3", AudioType.Sfx));

            _robotFlySfx.Add(InitializeAudio("FlyingHalfSecSfx", AudioType.Sfx));
            _robotFlySfx.Add(InitializeAudio("Flying1SecSfx", AudioType.Sfx));
            _robotFlySfx.Add(InitializeAudio("Flying2SecSfx", AudioType.Sfx));
        }

        /// <summary>
        /// Sets the starting layout: robot and package off screen to the left, chutes disabled and
        /// the check mark disabled. Chutes are enabled again only when Instruct23 ends or in
        /// CorrectState's drop step.
        /// </summary>
        private void SetLocationAndSize()
        {
            _background.Location = Point.Origin;
            _robot.Location = _initialRobotLocation;
            _forceField.Location = _initialForceFieldLocation;
            _package.Location = _initialPackageLocation;

            foreach (var chute in _chutes.Keys)
            {
                chute.Disable();
            }

            _chuteBackground.Location = new Point(0, 400);
            _checkMark.ResizeTo(45, 45, 0, (EaseType)FirstQuestionInstructionState, 0, true);
            _checkMark.Location = new Point(370, 556);
            _checkMark.ButtonHighlight.ResizeTo(45, 45, 0, (EaseType)FirstQuestionInstructionState, 0, true);
            _checkMark.ButtonHighlight.Location = new Point(-1, -1);
            _checkMark.Disable();
        }

        /// <summary>
        /// Runs once from Intro. Handlers are attached with += and never removed, so calling this
        /// again would fire each handler twice.
        /// </summary>
        private void SetupCallbacks()
        {
            foreach (var chute in _chutes.Keys)
            {
                chute.Pressed += ChuteOnPressed;
            }

            _package.Pressed += PackageOnPressed;
            _robot.MoveCompleted += Robot_MoveCompleted;
            _checkMark.Pressed += CheckMarkOnPressed;
            _package.MoveCompleted += PackageOnMoveCompleted;
        }

        /// <summary>
        /// Asset names are built from the one-based word index; for example, _currentWord 2 loads
        /// Q3TargetWordAudio and Q3TargetWordGraphic.
        /// </summary>
        private void InitNewPackageMedia()
        {
            _answerAudio = InitializeAudio("Q" + (_currentWord + 1) + "TargetWordAudio", AudioType.VoiceOver);
            // When the answer is 1, the plain word audio is reused as the accented version and no
            // accented asset is loaded.
            _answerAudioAccented = _correctAnswer == 1
                ? _answerAudio
                : InitializeAudio("Q" + (_currentWord + 1) + "TargetWordAccented", AudioType.VoiceOver);

            // The previous word's graphic is disposed before it is replaced.
            if (_answerGraphic != null) _answerGraphic.Dispose();
            _answerGraphic = InitializeGraphic("Q" + (_currentWord + 1) + "TargetWordGraphic");
        }

        /// <summary>
        /// Puts the robot back at the left edge facing right and re-attaches the package to the
        /// force field, undoing what CorrectState and ChuteOnPressed changed.
        /// </summary>
        private void SetUpRobot()
        {
            _robot.Location = _initialRobotLocation;

            // The flip is undone instantly, with a 0 ms force-field move back to the unflipped
            // offset.
            if (_robot.IsFlippedHorizontally)
            {
                _robot.FlipHorizontally();
                _forceField.MoveTo(_initialForceFieldLocation, 0, EaseType.Linear);
            }

            _forceField.Visible = true;

            _package.Location = _initialPackageLocation;
            // The package is parented to the force field here (it was created under the robot), so
            // it rides with the robot again after being detached in CorrectState.
            _package.ChangeParentTo(_forceField);
            _package.Enable();
        }

        /// <summary>
        /// Places the word picture inside the package so it moves and falls with it.
        /// </summary>
        private void SetUpIcon()
        {
            _answerGraphic.ResizeTo(144, 127, 0, (EaseType)FirstQuestionInstructionState, 0, true);
            _answerGraphic.Location = new Point(36, 43);
            _answerGraphic.ChangeParentTo(_package);
        }

        /// <summary>
        /// Shows only the correct chute and the distractor chutes, in key enumeration order.
        /// </summary>
        private void SetUpChutes()
        {
            int i = 0;
            foreach (var chute in _chutes.Keys)
            {
                chute.Unhighlight();
                chute._Ungray();
                
                // At most three chute numbers may match here; a fourth would index past the three
                // entries of _chuteLocations.
                if (_chutes[chute] == _correctAnswer
                    || _distractors.Contains(_chutes[chute]))
                {
                    chute.Location = _chuteLocations[i++];
                }
                else
                {
                    chute.Location = _offScreen;
                }
            }
        }

        /// <summary>
        /// Records the chosen chute and flies the robot to stand over it. The robot turns to face
        /// the direction of travel and stops 15 px further on. When the flight ends,
        /// Robot_MoveCompleted enables the check mark.
        /// </summary>
        private void ChuteOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.SetLastInstruction(_instruct23);
            _checkMark.Disable();

            foreach (var chute in _chutes.Keys)
            {
                chute.Unhighlight();
            }
  
            _selectedChute = sender as IButtonSprite;
            if (_selectedChute == null) return;

            // Target X centres the robot on the chute. For example, a 200-wide chute at X 275
            // (centre 375) and a 180-wide robot give a target X of 375 - 90 = 285.
            double chuteCenter = _selectedChute.Width / 2 + _selectedChute.Location.X;
            double robotCenter = _robot.Width / 2;

            var robotX1 = new Point(chuteCenter - robotCenter, _robot.Location.Y);
            // A positive value means the chute lies to the left of the robot; 0 leaves the facing
            // unchanged.
            var dis = _robot.Location.X - robotX1.X;

            // With the robot at X 300 and a target of 285, dis is 15, so an unflipped robot turns
            // to face left and its force field slides to the flipped offset.
            if (dis > 0 && !_robot.IsFlippedHorizontally)
            {
                _robot.FlipHorizontally();
                _forceField.MoveTo(_flippedForceFieldLocation, 200, EaseType.Linear);
            }
            else if (dis < 0 && _robot.IsFlippedHorizontally)
            {
                _robot.FlipHorizontally();
                _forceField.MoveTo(_initialForceFieldLocation, 200, EaseType.Linear);
            }

            // The 15 px offset goes the way the robot faces, so the robot at X 300 in the example
            // ends at 270. dis was taken before this offset, so the duration ignores it.
            if (_robot.IsFlippedHorizontally) robotX1.X = robotX1.X - 15;
            else robotX1.X = robotX1.X + 15;

            _selectedAnswer = _chutes[_selectedChute];

            _selectedChute.Highlight();

            // Examples: |dis| 15 gives 500 ms and 250 gives 1000 ms. Anything from 100 to 200, or
            // 300 and above, falls to 2000 ms.
            int duration;
            if (Math.Abs(dis) < 100) duration = 500;
            else if (Math.Abs(dis) > 200 && Math.Abs(dis) < 300) duration = 1000;
            else duration = 2000;

            MoveRobot(robotX1, duration);
        }

        /// <summary>
        /// Where most transitions between states happen: the meaning of a finished robot flight
        /// depends on _currentState.
        /// </summary>
        private void Robot_MoveCompleted(object sender, EventArgs e)
        {
            switch (_currentState)
            {
                // The intro flight is over, so the prompt follows: the guided walkthrough for the
                // first word, the short prompt otherwise.
                case QuestionSetupState:
                    StateManager.GoToState(_currentWord == 0
                        ? FirstQuestionInstructionState
                        : InstructionState);
                    break;

                // The robot has left with the package.
                case CorrectState:
                    _currentWord++;
                    // Every word in the dataset is played before the final state.
                    StateManager.GoToState(_currentWord >= _numScorableQuestions ? FinalState : QuestionSetupState);
                    break;

                // After the correct chute has been shown, reaching any chute completes the word as
                // if it were answered.
                case SecondIncorrectState:
                    StateManager.GoToState(CorrectState);
                    break;

                // Instruction states, including FirstIncorrect, which keeps the earlier state: the
                // robot reached the chosen chute, so the answer can now be checked.
                default:
                    EnableUserInput(15000);
                    _checkMark.Enable();
                    _checkMark.Highlight();
                    break;
            }
        }

        /// <summary>
        /// Sends the robot off after the package has dropped: back to the left edge in 500 ms if it
        /// faces left, off the right edge at X 850 in 1000 ms otherwise. Both durations have a
        /// matching flying sound.
        /// </summary>
        private void PackageOnMoveCompleted(object sender, EventArgs eventArgs)
        {
            Point target = _robot.IsFlippedHorizontally ? _initialRobotLocation : (new Point(850, _robot.Y));
            int delay = _robot.IsFlippedHorizontally ? 500 : 1000;

            MoveRobot(target, delay);
        }

        /// <summary>
        /// Checks the chosen chute. With no choice yet, it replays the prompt without changing
        /// state; a correct choice goes to CorrectState. A new wrong choice grays that chute and
        /// goes to FirstIncorrect or SecondIncorrect by count. A third new wrong choice grays the
        /// chute but changes no state.
        /// </summary>
        private void CheckMarkOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (_selectedAnswer==0)
                AudioManager.PlayInstruction(InitializeAudioSequence(_instruct5, _answerAudio));
            else if (_selectedAnswer == _correctAnswer)
                StateManager.GoToState(CorrectState);
            else if (!_wrongAnswersSelected.Contains(_selectedAnswer))
            {
                _selectedChute.Disable();
                _selectedChute._Gray();
                _selectedChute = null;
                _wrongAnswersSelected.Add(_selectedAnswer);

                // The count also picks the booster colour later in CorrectState.
                _incorrectCount++;
                if (_incorrectCount == 1)
                {
                    StateManager.GoToState(FirstIncorrectState);
                }
                if (_incorrectCount == 2)
                {
                    StateManager.GoToState(SecondIncorrectState);
                }
            }
        }

        /// <summary>
        /// Tapping the package always says the word; during the first-word walkthrough it also
        /// moves on to the second half.
        /// </summary>
        private void PackageOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_answerAudio);

            if (_currentState == FirstQuestionInstructionState)
                StateManager.GoToState(FirstQuestionInstruction2State);
        }

        /// <summary>
        /// Linear search over the chutes; returns null when no chute carries that number.
        /// </summary>
        protected IButtonSprite GetChuteByNumber(int numberOnChute)
        {
            return _chutes.Keys.FirstOrDefault(chute => _chutes[chute] == numberOnChute);
        }

        /// <summary>
        /// Ties visual cues to specific prompts by audio name, so a cue lasts exactly as long as
        /// its prompt. The Stopped handler below undoes each cue.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct21":
                    _package.StartFlashing();
                    break;

                case "Instruct5":
                case "Instruct22":
                    // Grayed chutes are wrong answers already tried, so they are left out of the
                    // flashing.
                    foreach (var chute in _chutes.Keys.Where(chute => !chute.IsGrayed))
                    {
                        chute.StartFlashing();
                    }
                    
                    break;

                case "Instruct6":
                    GetChuteByNumber(_correctAnswer).StartFlashing();
                    break;

                case "Instruct23":
                    _checkMark.StartFlashing();
                    break;

                case "LetsGo":
                    NavBar.StartFlashing(NavBarButton.Star);
                    break;
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Ends each cue started above. Some prompts also leave a highlight or enable controls when
        /// they finish.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct21":
                    _package.StopFlashing();
                    _package.Highlight();
                    break;

                case "Instruct5":
                case "Instruct22":
                    // All chutes are stopped, including grayed ones that never started, and the
                    // player's current choice is highlighted again.
                    foreach (var chute in _chutes.Keys)
                    {
                        chute.StopFlashing();
                    }

                    if (_selectedChute != null) _selectedChute.Highlight();
                    break;

                case "Instruct6":
                    var chute6 = GetChuteByNumber(_correctAnswer);
                    chute6.StopFlashing();
                    chute6.Highlight();
                    break;

                case "Instruct23":
                    _checkMark.StopFlashing();

                    // This is one of the two places that enable the chutes; the check mark is
                    // highlighted only if a chute is already chosen.
                    foreach (var chute in _chutes.Keys)
                    {
                        chute.Enable();
                    }
                    
                    if (_selectedChute != null) _checkMark.Highlight();
                    break;

                case "LetsGo":
                    NavBar.StopFlashing(NavBarButton.Star);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Locks input for the flight; input comes back through Robot_MoveCompleted or a later
        /// EnableUserInput. The flying sound is chosen by duration, so only 500, 1000 and 2000 ms
        /// moves play one.
        /// </summary>
        private void MoveRobot(Point target, int delay)
        {
            DisableUserInput(true);
            
            _robot.MoveTo(target, delay, EaseType.EaseOutCubic);

            switch (delay)
            {
                case 500:
                    AudioManager.PlaySfx(_robotFlySfx[0], 0.50f);
                    break;

                case 1000:
                    AudioManager.PlaySfx(_robotFlySfx[1], 0.50f);
                    break;

                case 2000:
                    AudioManager.PlaySfx(_robotFlySfx[2], 0.50f);
                    break;
            }
        }

        /// <summary>
        /// Returns the scoring bucket for the current word's skill name, creating it with zero
        /// counts on first use, so words that share a skill add to one bucket.
        /// </summary>
        private ActivityPercentageData PercentageData
        {
            get
            {
                var questionCatName = _syllableDropData.QuestionDatas[_currentWord].SkillName;

                if (!_scoreResponses.ContainsKey(questionCatName))
                {
                    _scoreResponses[questionCatName] = new ActivityPercentageData
                                                       {
                                                           NumCorrect = 0,
                                                           NumPossible = 0
                                                       };
                }

                return _scoreResponses[questionCatName];
            }
        }

        /// <summary>
        /// Adds one response per call and raises NumPossible by one. The attempt number is always 1
        /// and the question number is one-based; for example, the third word scored wrong with
        /// chute 2 records Response 2, QuestionNumber 3.
        /// </summary>
        private void ScoreQuestion(bool isCorrect)
        {
            //Score this question
            var q1Info = new ActivityQuestionInfo
                         {
                             Response = Convert.ToInt16(_selectedAnswer),
                             AttemptNumber = Convert.ToInt16(1),
                             QuestionNumber = Convert.ToInt16(_currentWord + 1)
                         };
            // Each PercentageData read looks up the same bucket, because _currentWord does not
            // change between these three lines.
            PercentageData.Responses.Add(q1Info);
            PercentageData.NumPossible += 1;
            if (isCorrect) PercentageData.NumCorrect += 1;
        }

        private void ScoreData()
        {
            SetPercentageScoresData(_scoreResponses);
        }
    }
}
