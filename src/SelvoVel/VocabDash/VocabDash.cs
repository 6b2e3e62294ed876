/*
 * Runs a vocabulary game in which a 3D runner collects fruit and word pick-ups while dodging
 * obstacles, then stops at a 2D multiple-choice screen where the player picks the word that fits a
 * definition or sentence. Each state method is a switch over StateManager.Interaction, and the
 * states chain as Intro → Run → Question → Check, then back to Run or Question, until every
 * question is used and Fin turns the collected fruit into coins. TimesThru is the shared cursor
 * into the question list. TimesIncorrect counts wrong tries on the current question. The Check
 * result sets RunTime, BarDropRate and the timer colour for the next run. Keyboard events or touch
 * swipes are turned into key codes written onto the Movement component.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Enum;
using QuaviTix.DynamicDataPOCOs;
using Uniject;
using UnityEngine;
using Input=UnityEngine.Input;
using Object=UnityEngine.Object;
using KeyCode=QuaviTix.KeyCode;
using AudioType=ValneRex.Enum.AudioType;


namespace SelvoVel.VocabDash {
    [ProductFeature(Product.TeamsTablet)]
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.Release)]
    public class VocabDash : Activity {
        #region Instance State Variables
        /// <summary>
        /// State ids used both by the StateAttribute tags and by StateManager.GoToState. In every
        /// state method the default branch repeats the current interaction, so numbered cases are
        /// the only steps that do work.
        /// </summary>
        protected const int IntroState = 1;

        protected const int QuestionState = 2;

        protected const int RunState = 3;

        protected const int CheckState = 4;

        protected const int FinState = 5;

        protected IKeyboard Keyboard;

        protected IProgressDotsFactory ProgressDotsFactory;

        protected IProgressDots ProgressBar;

        /// <summary>
        /// Question list loaded in Init. It is indexed by TimesThru for the question about to be
        /// asked and by TimesThru - 1 for the one just finished.
        /// </summary>
        private List<VocabDashQuestion> _leData;
        private VocabDashDataProvider _dynamicDataProvider;
        private IScene _scene;

        /// <summary>
        /// Instruction clips built by SetUpInstructs. The index meaning is the same on both
        /// platforms, but the file behind each index differs, because three different clip numbers
        /// are skipped on touch and on keyboard.
        /// </summary>
        protected IAudio[] InstructAudios;
        /// <summary>
        /// One word clip per question. WordAudios[TimesThru - 1] is played after TimesThru has been
        /// advanced, so it names the word of the question just answered.
        /// </summary>
        protected IAudio[] WordAudios;
        /// <summary>
        /// One prompt clip per question, either definitions or sentences depending on DataSet
        /// parity. PromptAudios[TimesThru] is used before TimesThru is advanced.
        /// </summary>
        protected IAudio[] PromptAudios;
        /// <summary>
        /// Either InstructAudios[8] or InstructAudios[12], chosen in SetUpPrompts by DataSet
        /// parity.
        /// </summary>
        protected IAudio QuestionInstruct;
        private IAudio _letsGoAudio;
        protected IAudio GrabbedFruitAudio;
        protected IAudio GrabbedVocabAudio;
        protected IAudio HitObjectAudio;
        protected IAudio BackgroundSong;
        private IAudio _coinsDropping;
        private IAudio _torchFire;
        protected IAudio Beep;
        protected IAudio BeepGo;
        protected IAudio ScreenSfx;
        protected IAudio DoorSfx;

        protected IGraphic QuestionBg;
        /// <summary>
        /// Four answer buttons on QuestionBg. Each button gets Button_hi, Button_dim and
        /// Button_right children in that order, so Children[2] is the check mark shown on the
        /// correct answer.
        /// </summary>
        protected IGraphic[] ChoiceButtons;
        protected IGraphic CheckBox;
        protected IGraphic SplashScreen;
        /// <summary>
        /// Button the player last pressed. It is reset to null each time the question screen opens,
        /// and Check_State4 compares it with CorrectChoice.
        /// </summary>
        protected IGraphic CurrentChoice;
        /// <summary>
        /// Always ChoiceButtons[0] after SetUpChoices. The correct answer's on-screen position
        /// varies only because PlaceButtons shuffles the slot list.
        /// </summary>
        protected IGraphic CorrectChoice;
        protected IGraphic FruitCounter;
        private IGraphic _coinCounter;
        private IGraphic _coinCounterCoin;
        private IGraphic _timerBg;
        protected IGraphic TimerBar;
        protected IGraphic RedOn;
        protected IGraphic YellowOn;
        protected IGraphic GreenOn;
        protected IGraphic ArrowR;
        protected IGraphic ArrowL;
        protected IGraphic ArrowU;
        /// <summary>
        /// Three, Two, One and Go graphics, shown in that order by Run_State3 interactions 2 and 3.
        /// </summary>
        protected IGraphic[] CountdownGraphics;

        protected IText[] TheChoices;
        protected IText CurrentQues;
        protected IText ChoiceText;
        protected IText FruitCnt;
        private IText _coinCnt;
        protected IText CorrectTxt;

        protected IParticleSystem ChoiceSparks;

        /// <summary>
        /// Number of questions finished, counting both correct answers and questions closed after
        /// two wrong tries. It is compared with NumOfQuestions to decide between another question
        /// and the finish.
        /// </summary>
        protected int TimesThru;
        /// <summary>
        /// Wrong tries on the current question, from 0 to 2. It is reset to 0 in Check interaction
        /// 2, and Check interaction 4 routes on its value.
        /// </summary>
        protected int TimesIncorrect;
        /// <summary>
        /// Index of the next countdown graphic. Once it reaches 4, GaveCountdown is set and never
        /// cleared in this class, so the countdown plays only before the first run.
        /// </summary>
        protected int CountdownCount;
        /// <summary>
        /// One-based positions, within the current WordList, of the words the player submitted.
        /// They are filled only for even DataSet values, become the Responses in SetSkillData, and
        /// are cleared once a question is finished.
        /// </summary>
        protected List<int> ChoiceOrder;
        protected int NumOfQuestions;
        /// <summary>
        /// Seconds the timed part of a run lasts. It starts at 7, then becomes 15, 10 or 5
        /// depending on how the previous question was answered.
        /// </summary>
        protected float RunTime;
        /// <summary>
        /// Seconds of run time elapsed. It only grows while not Paused and goes back to 0 when the
        /// runner reaches a question.
        /// </summary>
        protected float MyTimer;
        protected bool GaveRunInstruction;
        protected bool GaveQuesInstruction;
        protected bool PlayingBgSong;
        private bool _playingCoins;
        protected bool GaveCountdown;
        protected bool Paused;
        /// <summary>
        /// Screen points where a touch press began and ended. GetMoveDirection turns the pair into
        /// a swipe direction.
        /// </summary>
        protected Point StartPos;
        protected Point EndPos;
        /// <summary>
        /// Four fixed slots for the answer buttons, shuffled in place each time PlaceButtons runs.
        /// </summary>
        private readonly List<Point> _buttonPlaceList;

        public GameObject MyRunner;
        public Spawner MySpawner;
        public Movement MyPlayer;
        private FinishLineSpawner _coinSpawner;
        private FinishLineSpawner _fruitSpawner;
        protected GameObject TutorialFruit;
        protected GameObject TutorialObstacles;
        protected GameObject TutorialVocab;
        private GameObject _myCamera;
        protected GameObject BlackScreen;
        /// <summary>
        /// _cameraPoint and the angle in SetUpFruitConverter frame the finish scene, while
        /// _cameraPos frames the run and is applied in Intro interaction 2.
        /// </summary>
        private Vector3 _cameraPoint;
        private Vector3 _cameraPos;

        /// <summary>
        /// Mastery results keyed by each question's Skill. SetSkillData uses Dictionary.Add, which
        /// throws on a repeated key, so each question in a dataset needs a distinct Skill.
        /// </summary>
        protected Dictionary<string, ActivityMasteryData> SkillDict;
        #endregion

        #region Test Support Properties
        /** Properties have been added here to provide pseudo-read-access to component variables of the activity
          * for test support code. These properties MUST NOT BE USED IN PRODUCTION CODE. Any other use of these
          * properties may lead to thread synchronization issues.
          */
        protected IGraphic[] test_choiceButtons {
            get { return ChoiceButtons; }
        }

        protected IGraphic test_checkBox {
            get { return CheckBox; }
        }

        protected IGraphic test_currentChoice {
            get { return CurrentChoice; }
        }

        protected IGraphic test_correctChoice {
            get { return CorrectChoice; }
        }

        protected IText[] test_theChoices {
            get { return TheChoices; }
        }

        protected Movement test_myPlayer {
            get { return MyPlayer; }
        }

        protected Spawner test_mySpawner {
            get { return MySpawner; }
        }

        protected GameObject test_myRunner {
            get { return MyRunner; }
        }

        protected int test_timesIncorrect {
            get { return TimesIncorrect; }
        }

        protected float test_runTime {
            get { return RunTime; }
        }

        protected float test_myTimer {
            get { return MyTimer; }
        }

        protected int test_timesThru {
            get { return TimesThru; }
        }
        #endregion
        /// <summary>
        /// The first run lasts 7 seconds, before any question. The keyboard is stored and
        /// subscribed only on non-touch devices, so Keyboard stays null on touch screens, and each
        /// later use of it sits behind an IsTouchScreen check.
        /// </summary>
        public VocabDash(ActivityDependencies dependencies,IProgressDotsFactory progressDotsFactory, IKeyboard keyboard,
            ICameras cameras)
            : base(dependencies) {
            CountdownCount = 0;
            ChoiceOrder = new List<int>();
            RunTime = 7.0f;
            ProgressDotsFactory = progressDotsFactory;

            //make pseudo-global variables to use for placement of answer choices
            List<Point> theList = new List<Point>();
            // Top-left corners of the four answer buttons as a 2x2 grid, left column x 150 and
            // right column x 450.
            theList.Add(new Point(150, 250));
            theList.Add(new Point(150, 350));
            theList.Add(new Point(450, 250));
            theList.Add(new Point(450, 350));
            _buttonPlaceList = theList;
            _cameraPoint = new Vector3(-0.2f, 3.5f, 37f);
            _cameraPos = new Vector3(-0.95f, 8f, 2f);
            SkillDict = new Dictionary<string, ActivityMasteryData>();
            if(!Application.IsTouchScreen) {
                this.Keyboard = keyboard;
                this.Keyboard.InputChanged += MovementKeyPressed;
            }
            cameras.Camera2D.SwitchToDepthOnly();
            cameras.Camera2D.DisableAudioListener();
        }

        /// <summary>
        /// NumOfQuestions set here sizes the progress dots, the prompt and word clip lists, and the
        /// end condition in RunToQuestionStep.
        /// </summary>
        protected override void Init() {
            _dynamicDataProvider = new VocabDashDataProvider(DynamicDataProvider);
            _leData = _dynamicDataProvider.GetDatasetData(DataSet);
            NumOfQuestions = _leData.Count;
        }

        #region States

        /// <summary>
        /// Intro loads everything, then jumps straight to RunState, so the first run happens before
        /// any question is shown.
        /// </summary>
        [StateAttribute(IntroState)]
        public void Intro_State1() {
            switch(StateManager.Interaction) {
            case 0:

                SplashScreen = InitializeGraphic("Splash_Screen");
                break;
            case 1:
                _scene = InitializeScene("VocabDash");
                SplashScreen.Location = Point.Origin;
                break;
            case 2:
                // GameObject.Find returns null for a missing name, so each of these scene objects
                // must exist in the VocabDash scene or the lines below will throw.
                _myCamera = GameObject.Find("3D Camera");
                MyRunner = GameObject.Find("TheGame");
                BlackScreen = GameObject.Find("Screen");
                TutorialFruit = GameObject.Find("TutorialFruit");
                TutorialObstacles = GameObject.Find("TutorialObstacles");
                TutorialVocab = GameObject.Find("TutorialVocab");

                _myCamera.transform.position = _cameraPos;
                _myCamera.transform.eulerAngles = new Vector3(25f, 0, 0);

                TutorialFruit.SetActive(false);
                TutorialObstacles.SetActive(false);
                TutorialVocab.SetActive(false);

                // Pause handlers are hooked here, before MyPlayer is found, which is why Pause3D
                // and Unpause3D handle a null MyPlayer.
                NavBar.PauseButtonPressed += Pause3D;
                this.PauseScreen.ContinuePressed += Unpause3D;
                break;
            case 3:

                // SetUpInstructs must run before SetUpPrompts, because SetUpPrompts picks
                // QuestionInstruct out of InstructAudios.
                InstructAudios = SetUpInstructs();
                PromptAudios = SetUpPrompts();
                WordAudios = SetUpWords();
                CountdownGraphics = SetUpCountdown();
                Beep = InitializeAudio("Countdown_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                BeepGo = InitializeAudio("Go_SFX", AudioType.Sfx, AudioRequirement.Mandatory);

                QuestionBg = InitializeGraphic("Question_box");
                _timerBg = InitializeGraphic("Timer_BG");
                TimerBar = InitializeGraphic("Timer", _timerBg);
                RedOn = InitializeGraphic("RedOn", _timerBg);
                YellowOn = InitializeGraphic("YellowOn", _timerBg);
                GreenOn = InitializeGraphic("GreenOn", _timerBg);
                ArrowL = InitializeGraphic("ArrowLeft");
                ArrowR = InitializeGraphic("ArrowRight");
                ArrowU = InitializeGraphic("ArrowUp");
                ChoiceButtons = SetUpButtons();
                // SetUpChoices builds the texts for question 0 on the buttons just created, so
                // SetUpButtons must come first.
                TheChoices = SetUpChoices();
                FruitCounter = InitializeGraphic("Counter");
                _coinCounter = InitializeGraphic("CoinCounter");
                _coinCounterCoin = InitializeGraphic("GoldCoin", _coinCounter);
                _coinCnt = InitializeText("", _coinCounter);
                FruitCnt = InitializeText("", FruitCounter);
                CheckBox = InitializeGraphic("Check_norm", QuestionBg);
                IGraphic checkBoxHighlighted = InitializeGraphic("Check_hi", CheckBox);
                CheckBox.HighlightSprite = checkBoxHighlighted;

                GrabbedFruitAudio = InitializeAudio("Fruit_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                GrabbedVocabAudio = InitializeAudio("Vocab_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                HitObjectAudio = InitializeAudio("Hit_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                ScreenSfx = InitializeAudio("Screen_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                DoorSfx = InitializeAudio("Door_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                BackgroundSong = InitializeAudio("BackgroundSong", AudioType.Sfx, AudioRequirement.Mandatory);

                // The dots count matches the number of questions, and the interaction waits for
                // their download before continuing.
                ProgressBar = ProgressDotsFactory.Create(NumOfQuestions);
                StateManager.WaitFor(ProgressBar.Download());
                break;
            case 4:
                //Finishing Exposition
                MyPlayer = (Movement)GameObject.Find("Monkey").GetComponent(typeof(Movement));
                if(Application.IsTouchScreen) {
                    MyPlayer._touchScreen = true;
                }

                foreach(IGraphic g in CountdownGraphics) {
                    g.Resize(0.5);
                }

                MySpawner = (Spawner)GameObject.Find("Spawner").GetComponent(typeof(Spawner));
                MySpawner.NumOfQuestions = NumOfQuestions;
                CheckBox.Resize(2.0);
                QuestionBg.Resize(800, 600);
                FruitCounter.Resize(0.4);
                _coinCounter.Resize(0.4);
                _coinCounterCoin.Resize(44, 44);
                _timerBg.Resize(0.75);
                PlaceButtons();
                PlaceArrows();
                // Parks the question box 600 pixels above the screen so Question_State2 can slide
                // it down to the origin.
                QuestionBg.Location = new Point(0, -600);
                PlaySplashScreenAudio();
                break;
            case 5:
                // Places the bar's registration point at its bottom-left corner, so the height
                // changes made in RunStep and Check_State4 are measured from that corner.
                TimerBar.RegPoint = new Point(0, TimerBar.Height);
                RedOn.Location = new Point(45, 209);
                YellowOn.Location = new Point(45, 104);
                GreenOn.Location = new Point(45, 8);
                YellowOn.Visible = false;
                RedOn.Visible = false;
                YellowOn.Visible = false;
                GreenOn.Visible = false;
                ProgressBar.Initialize();
                StateManager.GoToState(RunState);
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [StateAttribute(QuestionState)]
        public void Question_State2() {
            // TimesIncorrect is 0 when this state is entered from a run, 1 after a first wrong
            // answer, and 2 when Check jumps straight to interaction 2.
            switch(StateManager.Interaction) {
            case 0:
                this.AudioManager.PauseSfx(BackgroundSong);
                _myCamera.GetComponent<Camera>().enabled = true;
                CurrentChoice = null;
                CheckBox.Unhighlight();
                CheckBox.Disable();
                SetProgressBarLocation();
                TimerBar.Location = new Point(11.5, 310);
                _timerBg.Location = new Point(0, 250);
                RedOn.Visible = false;
                YellowOn.Visible = false;
                GreenOn.Visible = false;
                // Removed so the handler added in interaction 3 of the previous visit is not left
                // attached and doubled.
                CorrectChoice.Pressed -= PressedRightAfterWrongs;
                // Choices are rebuilt only for a fresh question. Question 0 was already built in
                // Intro, and a retry after one wrong answer keeps the same buttons with the wrong
                // pick still grayed.
                if (TimesThru > 0 && TimesThru < NumOfQuestions)
                {
                    if (TimesIncorrect == 0)
                    {
                        TheChoices = SetUpChoices();
                        PlaceButtons();
                    }
                }
                // After a wrong answer the box is already at the origin, so it only slides in,
                // with input blocked, when arriving from a run.
                if (QuestionBg.Location != new Point(0,0)) {
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlaySfx(ScreenSfx, 0.5f), QuestionBg.MoveTo(new Point(0, 0), 1000));
                }
                break;
                
            case 1:
                // Played once per activity, because GaveQuesInstruction is never cleared.
                if(!GaveQuesInstruction) {
                    PlayQuestionInstructionAudio();
                    GaveQuesInstruction = true;
                }
                break;
            case 2:
                // PressedButton is detached from every button before re-enabling, and interaction
                // 3 reattaches it only to enabled buttons, so a button grayed by a wrong pick
                // stays out.
                if(TimesIncorrect < 2) {
                    SetLastInstructionAsQuestion();
                    foreach(IGraphic g in ChoiceButtons) {
                        g.Pressed -= PressedButton;
                        if(!g.IsGrayed) {
                            g.Enable();
                        }
                    }
                }
                else {
                    GrayWrongTexts();
                    foreach(IGraphic g in ChoiceButtons) {
                        if(g != CorrectChoice) {
                            g.Disable(true);
                        }
                    }
                    CheckBox.Unhighlight();
                    CheckBox.Disable();
                    CorrectChoice.Enable();
                    PlayClickWordInstructionAudio();
                }
                break;
            case 3:
                if(TimesIncorrect < 2) {
                    foreach(IGraphic g in ChoiceButtons) {
                        if(g.IsEnabled) {
                            g.Pressed += PressedButton;
                        }
                    }
                    // Removing before adding keeps exactly one CheckBoxPressed subscription
                    // however many times the question is shown.
                    CheckBox.Pressed -= CheckBoxPressed;
                    CheckBox.Pressed += CheckBoxPressed;
                    PlayAnotherQuestionInstructionAudio();
                    EnableUserInput(15000);
                }
                else {
                    // This click goes to Check interaction 2, skipping scoring, because Check
                    // interaction 3 already recorded the miss.
                    CorrectChoice.Pressed += PressedRightAfterWrongs;
                    EnableUserInput(15000);
                }
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [StateAttribute(RunState)]
        public virtual void Run_State3() {
            // The question object is looked up on every call, including repeated interactions. It
            // stays null once DetroyMe has removed it in interaction 1.
            GameObject questionObject = GameObject.FindWithTag("Question");
            QuestionScript questionScript = null;
            if(questionObject != null) {
                questionScript = (QuestionScript)questionObject.GetComponent(typeof(QuestionScript));
            }

            switch(StateManager.Interaction) {
            case 0:
                MyRunner.SetActive(true);

                if(!Application.IsTouchScreen) {
                    this.Keyboard.Enable();
                }
                else {
                    EnableUserInput(15000);
                }
                if(TimesThru != 0) {
                    // From the second run on, the 3D word pick-up shows the correct word of the
                    // question just finished.
                    SetVocabPickUpText();
                }
                MySpawner._needTime = true;
                SplashScreen.Visible = false;
                FruitCounter.Visible = true;
                
                if(questionScript != null) {
                    questionScript.needOpen = true;
                }
                //make the arrows come out with the instructions
                InstructAudios[1].Started += (sender, args) => ArrowL.Visible = true;
                InstructAudios[2].Started += (sender, args) => ArrowR.Visible = true;
                InstructAudios[3].Started += (sender, args) => ArrowU.Visible = true;
                InstructAudios[3].Stopped += (sender, args) =>
                    {
                    ArrowL.Visible = false;
                    ArrowR.Visible = false;
                    ArrowU.Visible = false;
                    };
                InstructAudios[4].Started += (sender, args) => ShowTutorialObjects(TutorialFruit, true);
                InstructAudios[5].Started += (sender, args) =>
                    {
                    ShowTutorialObjects(TutorialFruit, false);
                    ShowTutorialObjects(TutorialVocab, true);
                    };
                InstructAudios[6].Started += (sender, args) =>
                    {
                    ShowTutorialObjects(TutorialVocab, false);
                    ShowTutorialObjects(TutorialObstacles, true);
                    };
                InstructAudios[6].Stopped += (sender, args) => ShowTutorialObjects(TutorialObstacles, false);

                // TimesThrough is used as it stands. Below 4 the full instructions play on the
                // first run; otherwise, and on later runs, the question box slides back up with
                // the screen and door sounds.
                if(TimesThrough < 4) {
                    if(!GaveRunInstruction) {
                        FruitCounter.Location = new Point(10, 5);
                        this.FruitCnt.FontSize = 28;
                        this.FruitCnt.Location = new Point(87, 15);
                        this.FruitCnt.SetColor(Colors.Orange);
                      StateManager.WaitFor(AudioManager.Play(new AudioSequence(new[] { InstructAudios[1], InstructAudios[2], InstructAudios[3], InstructAudios[4],InstructAudios[5],InstructAudios[6] })));
                    }
                    else {
                        StateManager.WaitFor(AudioManager.PlaySfx(ScreenSfx, 0.5f), QuestionBg.MoveTo(new Point(0, -600), 1000),
                                             AudioManager.PlaySfx(DoorSfx, 0.5f));
                    }
                }
                else {
                    FruitCounter.Location = new Point(10, 5);
                    FruitCnt.FontSize = 28;
                    FruitCnt.Location = new Point(87, 15);
                    FruitCnt.SetColor(Colors.Orange);
                    // With TimesThru at 0 there is no question box on screen to slide away.
                    if(TimesThru != 0) {
                        StateManager.WaitFor(AudioManager.PlaySfx(ScreenSfx, 0.5f), QuestionBg.MoveTo(new Point(0, -600), 1000),
                                             AudioManager.PlaySfx(DoorSfx, 0.5f));
                    }
                }
                break;
            case 1:
                if(questionScript != null) {
                    questionScript.DetroyMe();
                }
                if(TimesThrough < 4) {
                    if(!GaveRunInstruction) {
                        StateManager.WaitFor(AudioManager.Play(InstructAudios[7]));
                        GaveRunInstruction = true;
                    }
                }
                break;
            case 2:
                
                // Interactions 2 and 3 loop: show one graphic with a beep, hide it, and return to
                // 2. With CountdownCount 0 to 2 the Three, Two and One graphics play Beep; at 3 Go
                // plays BeepGo, the count becomes 4, GaveCountdown is set, and interaction 3 falls
                // through to the run.
                if(!GaveCountdown) {
                    // Centers the graphic on an 800-wide screen. For example, a 200-wide graphic
                    // is placed at x 300.
                    CountdownGraphics[CountdownCount].Location = new Point(400 - CountdownGraphics[CountdownCount].Width / 2, 100);
                    IAudio thisAudio = CountdownCount < 3 ? Beep : BeepGo;
                    StateManager.WaitFor(AudioManager.PlaySfx(thisAudio, 0.5f));
                    CountdownCount++;
                    if(CountdownCount >= 4) {
                        GaveCountdown = true;
                    }
                }
                break;
            case 3:
                // On later runs GaveCountdown is already true, so interaction 2 does nothing and
                // this only re-hides the Go graphic.
                CountdownGraphics[CountdownCount - 1].Visible = false;
                if(!GaveCountdown) {
                    StateManager.GoToState(RunState, 2);
                }
                break;
            case 4:
                RunStep();
                break;
            case 5:	//Question answer check
                RunToQuestionStep();
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [StateAttribute(CheckState)]
        public void Check_State4() {
            switch(StateManager.Interaction) {
            case 0:
                // The spark effect is created once and reused for every correct answer.
                if(ChoiceSparks == null) {
                    ChoiceSparks = InitializeParticleSystem("OrangeExplosion");
                }
                // Records the submitted word's position before TimesThru changes, so
                // AddChoiceOrder still reads the current question. Odd datasets record no
                // responses.
                if(DataSet % 2 == 0 && TimesThru < NumOfQuestions) {
                    AddChoiceOrder();
                }
                DisableUserInput();
                StateManager.GoToInteraction(CurrentChoice == CorrectChoice ? 1 : 3);
                break;
            case 1:
                // Centers the sparks on the correct button.
                ChoiceSparks.Location = new Point(CorrectChoice.Location.X + CorrectChoice.Width / 2, CorrectChoice.Location.Y + CorrectChoice.Height / 2);
                // Advancing first makes TimesThru - 1 the question just answered, for
                // SetSkillData, the progress dot and the word clip.
                TimesThru++;
                // First-try success is mastered, scored as 1 of 1, and earns the longest next run
                // of 15 seconds with a 300-high bar draining at 16 per second, roughly 18.75
                // seconds to empty.
                if(TimesIncorrect <= 0) {
                    SetSkillData(1, 1);
                    MySpawner._runTime = 15;
                    BarDropRate = 16;
                    RunTime = 15.0f;
                    GreenOn.Visible = true;
                    RedOn.Visible = false;
                    YellowOn.Visible = false;
                    TimerBar.Height = 300;
                    AddBoosterBitsToThisActivity(BoosterBitColor.Green);
                    ProgressBar.SetStatus(ProgressStatus.Correct, TimesThru - 1);
                }
                // Success on the second try is not mastered, scored as 1 of 2, and gives a
                // 10-second run with a 205-high bar draining at 15 per second.
                if(TimesIncorrect == 1) {
                    SetSkillData(1, 2);
                    MySpawner._runTime = 10;
                    BarDropRate = 15;
                    RunTime = 10.0f;
                    YellowOn.Visible = true;
                    GreenOn.Visible = false;
                    RedOn.Visible = false;
                    TimerBar.Height = 205;
                    AddBoosterBitsToThisActivity(BoosterBitColor.Yellow);
                    ProgressBar.SetStatus(ProgressStatus.IncorrectPersisted, TimesThru - 1);
                }
                ChoiceOrder = new List<int>();
                ChoiceSparks.Play();
                SetChoiceText();
                CorrectChoice.Children[2].Visible = true;
                PlayCorrectAudioInstruction();
                break;
            case 2:
                // Clean-up shared by both endings: the correct-answer path and the click after two
                // misses, which PressedRightAfterWrongs sends here directly.
                CorrectChoice.Children[2].Visible = false;
                DisposeOfChoices();
                foreach(IGraphic g in ChoiceButtons) {
                    g.Ungray();
                    g.Unhighlight();
                }
                TimesIncorrect = 0;
                StateManager.GoToInteraction(4);
                break;
            // A wrong pick grays that button and its text so it cannot be chosen again on the
            // retry.
            case 3:
                CurrentChoice.Disable(true);
                GrayChoiceText();
                TimesIncorrect++;
                ProgressBar.SetStatus(ProgressStatus.IncorrectCurrentIssue, TimesThru);
                // The first miss replays the current prompt. TimesThru is not advanced, so
                // PromptAudios[TimesThru] is still this question.
                if(TimesIncorrect == 1) {
                    PlayFirstIncorrectAudio();
                }
                else {
                    TimesThru++;
                    SetSkillData(0, 2);
                    ChoiceOrder = new List<int>();
                    MySpawner._runTime = 5;
                    BarDropRate = 12;
                    RunTime = 5.0f;
                    RedOn.Visible = true;
                    GreenOn.Visible = false;
                    YellowOn.Visible = false;
                    TimerBar.Height = 110;
                    AddBoosterBitsToThisActivity(BoosterBitColor.Red);
                    ProgressBar.SetStatus(ProgressStatus.IncorrectCurrentIssue , TimesThru - 1);
                    PlaySecondIncorrectAudio();
                }
                break;
            case 4:
                // Routing: a finished question goes back to running, one miss re-asks the question
                // from the start, and two misses jump to the click-the-word step of
                // Question_State2.
                if(TimesIncorrect == 0) {
                    CheckIfNeedsToBeReview();
                    StateManager.GoToState(RunState);
                }
                else if(TimesIncorrect < 2) {
                    StateManager.GoToState(QuestionState);
                }
                else {
                    StateManager.GoToState(QuestionState, 2);
                }
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        [StateAttribute(FinState)]
        public void Fin_State5() {
            switch(StateManager.Interaction) {
            case 0:
                DisableUserInput();
                // Both finish spawners must exist in the scene by these names.
                _fruitSpawner = GameObject.Find("FruitSpawner").GetComponent<FinishLineSpawner>();
                _coinSpawner = GameObject.Find("CoinSpawner").GetComponent<FinishLineSpawner>();
                _coinsDropping = InitializeAudio("Coin_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                _torchFire = InitializeAudio("Fire_SFX", AudioType.Sfx, AudioRequirement.Mandatory);
                SetUpFruitConverter();
                _timerBg.Visible = false;
                QuestionBg.Visible = false;
                _fruitSpawner.howManyToSpawn = MyPlayer._fruit;
                // Every fruit is shown converting, but at most 20 coins are spawned. For example,
                // 35 fruit spawns 35 fruit and 20 coins, while 8 fruit spawns 8 of each.
                _coinSpawner.howManyToSpawn = (MyPlayer._fruit < 20) ? MyPlayer._fruit : 20;
                _fruitSpawner.canSpawn = true;
                ProgressBar.Hide();
                break;
            case 1:
                NavBar.EnableButton(NavBarButton.ActionButton, false);
                //play the fruit converting sound
                if(!_playingCoins) {
                    if(this._coinSpawner.spawnedCount > 3) {
                    AudioManager.PlaySfx(_coinsDropping, 1.0f, true);
                    _playingCoins =true;
                   
                    }
                }
                // Repeats until every fruit has spawned. The fruit label counts down while the
                // coin label shows the fruit spawned so far, so both sum to the starting fruit.
                // With zero fruit this ends at once.
                if(_fruitSpawner.spawnedCount < _fruitSpawner.howManyToSpawn) {
                    FruitCnt.SetText((_fruitSpawner.howManyToSpawn - _fruitSpawner.spawnedCount).ToString());
                    _coinCnt.SetText (_fruitSpawner.spawnedCount.ToString ());

                    // Three-digit counts move the label left so they fit the counter.
                    if (_coinCnt.GetText().Length > 2)
                    {
                        _coinCnt.Location = new Point(70, 15);
                    }
                    StateManager.RepeatInteraction();
                }
                break;
            case 2:
                FruitCnt.SetText((_fruitSpawner.howManyToSpawn - _fruitSpawner.spawnedCount).ToString());
                _coinCnt.SetText ((_fruitSpawner.spawnedCount).ToString ());
                if (_coinCnt.GetText().Length > 2)
                {
                    _coinCnt.Location = new Point(70, 15);
                }
                AudioManager.InterruptSfxChannel();
                SetSkillDataToSend();
                SetUpLetsGoAudio();
                break;
            case 3:
                // Orange bits are awarded for the number of fruit converted.
                AddOrangeBoosterBitsToThisActivity();
                ProgressBar.Dispose();
                NavBar.LegacyShow(false);
                PlayLetsGoAudio();
                EnableUserInput(15000);
                break;
            default:
                StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// The run itself: fruit, vocab and hits are counted while the timer runs; the step repeats
        /// until RunTime seconds have passed.
        /// </summary>
        protected void RunStep() {
            // A vocab hit flag is cleared whenever no vocab pick-up sound is pending.
            if(!MyPlayer._needVocab) {
                if(MyPlayer._vocabHit)
                {
                    MyPlayer._vocabHit = false;
                }
            }
            // The background loop starts once. Later runs resume it, because Question_State2
            // pauses it.
            if(!PlayingBgSong) {
                this.AudioManager.PlaySfx(BackgroundSong, .6f, true);
                PlayingBgSong = true;
            } else {
                this.AudioManager.ResumeSfx(BackgroundSong);
            }
            MySpawner._startGame = true;
            MyPlayer._answeringQuestion = false;
            if(!Paused) {
                MyTimer += Time.deltaTime;
            }
            // The bar drains only after the first question, because the first run has no answer
            // result behind it. It is clamped to 0.1 rather than reaching zero.
            if(TimesThru != 0) {
                TimerBar.Height -= BarDropRate * Time.deltaTime;
                if(TimerBar.Height <= 0.0) {
                    TimerBar.Height = 0.1;
                    
                }
            }
            if(MyPlayer._needPickUp) {
                AudioManager.PlaySfx(GrabbedFruitAudio);
                MyPlayer._needPickUp = false;
            }
            if(MyPlayer._needVocab) {
                AudioManager.PlaySfx(GrabbedVocabAudio);
                MyPlayer._needVocab = false;
            }
            if(MyPlayer._areHit) {
                    AudioManager.PlaySfx(HitObjectAudio);
                    if(!MyPlayer._isFlashing) {
                        MyPlayer._isFlashing = true;
                    }

                    // The displayed count decides whether a hit costs fruit. TryParse leaves 0 for
                    // text that does not parse, so a hit on an empty counter loses nothing.
                    int fruits;
                    int.TryParse(FruitCnt.GetText(), out fruits);
                    if(fruits > 0) {
                        MyPlayer.LoseFruit();
                    }
                
                    MyPlayer._areHit = false;
            }
            FruitCnt.SetText(MyPlayer._fruit.ToString());
            if (FruitCnt.GetText().Length > 2)
            {
                FruitCnt.Location = new Point(70, 15);
            }
            // When the timer runs out the state moves on to RunToQuestionStep, which keeps the run
            // going until the question is reached.
            if(MyTimer < RunTime) {
                StateManager.RepeatInteraction();
            }
        }

        /// <summary>
        /// After the timer, the run goes on until the runner reaches the question, then moves to
        /// QuestionState, or to FinState once every question is used.
        /// </summary>
        protected void RunToQuestionStep() {
            if(!MyPlayer._needVocab) {
                if(MyPlayer._vocabHit)
                {
                    MyPlayer._vocabHit = false;
                }
            }
            if(MyPlayer._needPickUp) {
                AudioManager.PlaySfx(GrabbedFruitAudio);
                MyPlayer._needPickUp = false;
            }
            if(MyPlayer._needVocab) {
                AudioManager.PlaySfx(GrabbedVocabAudio);
                MyPlayer._needVocab = false;
            }
            if(MyPlayer._areHit) {
                    AudioManager.PlaySfx(HitObjectAudio);
                    if(!MyPlayer._isFlashing) {
                        MyPlayer._isFlashing = true;
                    }

                    int fruits;
                    int.TryParse(FruitCnt.GetText(), out fruits);
                    if(fruits > 0) {
                        MyPlayer.LoseFruit();
                    }
                
                    MyPlayer._areHit = false;
            }
            FruitCnt.SetText (MyPlayer._fruit.ToString());
            if (FruitCnt.GetText().Length > 2)
            {
                FruitCnt.Location = new Point(70, 15);
            }
            // Movement sets _answeringQuestion when the runner reaches the question. RunStep
            // clears it each frame, so it only takes effect after the timed part.
            if(MyPlayer._answeringQuestion) {
                if(!Application.IsTouchScreen) {
                    this.Keyboard.Disable();
                }

                TimerBar.Height = 0.1;
                MySpawner._startGame = false;
                if(TimesThru < NumOfQuestions) {
                    QuestionBg.Visible = true;
                    FruitCounter.Visible = false;
                }

                MyTimer = 0;
                // For example, with 5 questions the run after the fifth answer has TimesThru 5, so
                // reaching the question leads to FinState instead.
                StateManager.GoToState((TimesThru < NumOfQuestions) ? QuestionState : FinState);
            }
            else {	//continue checking...
                if(TimesThru != 0) {
                    TimerBar.Height -= BarDropRate * Time.deltaTime;
                    if(TimerBar.Height <= 0.0) {
                        TimerBar.Height = 0.1;
                    }
                }
                StateManager.RepeatInteraction();
            }
        }

        #endregion

        #region Virtual Methods
        protected virtual void SetProgressBarLocation() {
            // Centers the dots on an 800-wide screen at y 580. A 200-wide bar lands at x 300.
            ProgressBar.Location = new Point((800d - ProgressBar.Width)/2,580);
        }

        protected virtual void SetSkillDataToSend() {
            SetMasteryScoresData(SkillDict);
        }

        protected virtual void PlayAnotherQuestionInstructionAudio() {
            
        }

        protected virtual void SetChoiceText() {
            // The chosen word is hidden and recolored here, then shown again by the handler
            // PlayCorrectAudioInstruction attaches to InstructAudios[9].
            ChoiceText.Visible = false;
            ChoiceText.SetColor(Colors.Goldenrod);

        }

        protected virtual void AddOrangeBoosterBitsToThisActivity() {
            RewardManager.AddOrangeBoosterBit(_fruitSpawner.howManyToSpawn);
        }

        protected virtual void AddBoosterBitsToThisActivity(BoosterBitColor color) {
            RewardManager.AddBoosterBit(color);
        }

        protected virtual void CheckIfNeedsToBeReview() {
        }

        protected virtual void SetLastInstructionAsQuestion() {
            AudioManager.SetLastInstruction(QuestionInstruct);
        }

        protected virtual void PlayCorrectAudioInstruction() {
            InstructAudios[9].Started += (s, a) => ChoiceText.Visible = true;

            // A first-try answer gets only the praise clip. After one miss, the word itself
            // follows, and TimesThru - 1 points to the answered question because Check has already
            // advanced it.
            if(TimesIncorrect == 0) {
                StateManager.WaitFor(AudioManager.Play(InstructAudios[9]));
            }
            else {
                StateManager.WaitFor(AudioManager.Play(new AudioSequence(new[] { InstructAudios[9], WordAudios[TimesThru - 1] })));
            }
        }

        protected virtual void PlayFirstIncorrectAudio() {
            StateManager.WaitFor(AudioManager.Play(new AudioSequence(new[] { InstructAudios[10], PromptAudios[TimesThru] })));
        }

        protected virtual void PlaySecondIncorrectAudio() {
            // Runs after TimesThru was advanced on the second miss, so TimesThru - 1 is the
            // current question. The correct text flashes while its word plays, and the check mark
            // appears with the clip.
            WordAudios[TimesThru- 1].Started += (s, a) => CorrectTxt.StartFlashing();
            InstructAudios[11].Started += (s, a) => CorrectChoice.Children[2].Visible = true;

            StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(new[] { InstructAudios[11], WordAudios[TimesThru-1] })));
        }

        protected virtual void PlaySplashScreenAudio() {
            StateManager.WaitFor(AudioManager.Play(InstructAudios[0]));
        }

        protected virtual void PlayQuestionInstructionAudio() {
            // Only on the first question does the state wait for this sequence; later it plays
            // while the interactions continue.
            if(TimesThrough == 0) {
                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(new[] { QuestionInstruct, InstructAudios[13] })));
            }
            else {
                AudioManager.Play(new AudioSequence(new[] { QuestionInstruct, InstructAudios[13] }));
            }
        }

        protected virtual void PlayClickWordInstructionAudio() {
            AudioManager.PlayInstruction(new AudioSequence(new[] {InstructAudios[14], WordAudios[TimesThru-1]}));
        }

        protected virtual void SetUpLetsGoAudio() {
            // The action button flashes for exactly as long as the closing clip plays.
            InstructAudios[15].Started += (s, a) => NavBar.StartFlashing(NavBarButton.ActionButton);
            InstructAudios[15].Stopped += (s, a) => NavBar.StopFlashing(NavBarButton.ActionButton);
        }

        protected virtual void PlayLetsGoAudio() {
            StateManager.WaitFor(AudioManager.PlayInstruction(InstructAudios[15]));
        }
        #endregion

        #region Class Methods
        protected virtual void SetSkillData(int numCorrect, int numPossible) {
            // Mastered only when every possible point was earned. The calls (1,1), (1,2) and (0,2)
            // give true, false and false.
            bool isMastered = numCorrect == numPossible;
            // Every caller runs after TimesThru was advanced, so TimesThru - 1 is the question
            // being scored.
            SkillDict.Add(_leData[TimesThru - 1].Skill, new ActivityMasteryData() {Mastered = isMastered, Responses = SetResponses(ChoiceOrder)});
        }

        protected virtual void AddChoiceOrder() {
            // Stores a one-based position. Because the correct word is WordList[0], a correct pick
            // records 1, the third word records 3, and a text not in the list records 0, since
            // IndexOf returns -1.
            ChoiceOrder.Add(Array.IndexOf(_leData[TimesThru].WordList.ToArray(), ChoiceText.GetText())+ 1);
        }

        protected virtual void GrayChoiceText() {
            ChoiceText.Gray();
        }

        protected virtual void GrayWrongTexts() {
            foreach(IText t in TheChoices) {
                if(t != CorrectTxt) {
                    t.Gray();
                }
            }
        }

        protected virtual void DisposeOfChoices() {
            foreach(IText t in TheChoices) {
                    t.Dispose();
                }
            CurrentQues.Dispose();
        }

        /// <summary>
        /// Builds one entry per try in submission order, with QuestionNumber fixed at 1. For
        /// example, [3, 1] gives attempt 1 with response 3 and attempt 2 with response 1.
        /// </summary>
        protected List<ActivityQuestionInfo> SetResponses(List<int> responseList) {
            List<ActivityQuestionInfo> skillResponses = new List<ActivityQuestionInfo>();
            for(int i = 0; i < responseList.Count; i++) {
                skillResponses.Add(new ActivityQuestionInfo() {AttemptNumber = (short) (i + 1), QuestionNumber = 1, Response = (short) responseList[i]});
            }
            return skillResponses;
        }

        protected void ShowTutorialObjects(GameObject theObject, bool setActive) {
            // GetComponentsInChildren with true includes inactive children and the root's own
            // Transform, so the whole tree, the root included, is switched together.
            Transform[] theChildren = theObject.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in theChildren) {
                t.gameObject.SetActive(setActive);
            }
            if(theObject == TutorialVocab) {
                theObject.transform.position = new Vector3(0.0f, 6.0f, 17.0f);
            }
        }

        /// <summary>
        /// Loads names 1 to 19 minus three, giving 16 clips at indices 0 to 15. On keyboard,
        /// Instruct1 to Instruct4 fill indices 0 to 3 and Instruct8 fills index 4. On touch,
        /// Instruct1 fills index 0 and Instruct5 fills index 1.
        /// </summary>
        protected virtual IAudio[] SetUpInstructs() {
            List<IAudio> theAudio = new List<IAudio>();
            for(int i = 1; i < 20; i++) {
                if(Application.IsTouchScreen) {
                    if(i != 2 && i != 3 && i != 4) {
                        theAudio.Add(InitializeAudio("Instruct" + i, AudioType.Instruction, AudioRequirement.Mandatory));
                        
                    }
                }
                else {
                    if(i != 5 && i != 6 && i != 7) { 
                        theAudio.Add(InitializeAudio("Instruct" + i, AudioType.Instruction, AudioRequirement.Mandatory));
                    }
                }
            }
            return theAudio.ToArray();
        }

        protected virtual IAudio[] SetUpPrompts() {
            List<IAudio> theAudio = new List<IAudio>();
            string name = "";
            // Odd DataSet values take definition prompts and even values take sentence prompts.
            // This parity also decides whether AddChoiceOrder runs.
            if(DataSet % 2 > 0) {	//prompts are Definitions in DB 1 and 3
                name = "Definition_";
            }
            else {	//prompts are sentences in DB 2 and 4
                name = "Sentence_";
            }
            // Clip names are one-based, so PromptAudios[k] belongs to question k in _leData.
            for(int i = 1; i <= NumOfQuestions; i++) {
                theAudio.Add(InitializeAudio(name + i, AudioType.Instruction, AudioRequirement.Mandatory));
            }
            QuestionInstruct = (DataSet % 2 > 0) ? InstructAudios[8] : InstructAudios[12];
            return theAudio.ToArray();
        }

        protected virtual IAudio[] SetUpWords() {
            List<IAudio> theAudio = new List<IAudio>();
            for(int i = 1; i <= NumOfQuestions; i++) {
                theAudio.Add(InitializeAudio("Word_" + i, AudioType.Instruction, AudioRequirement.Mandatory));
            }
            return theAudio.ToArray();
        }

        protected virtual IText[] SetUpChoices() {
            // Words go onto buttons in list order, so WordList[0] always lands on
            // ChoiceButtons[0], which is taken as the correct choice. The array holds one slot per
            // button.
            IText[] theTexts = new IText[4];
            for(int i = 0; i < _leData[TimesThru].WordList.Count; i++) {
                theTexts[i] = InitializeText(_leData[TimesThru].WordList[i], ChoiceButtons[i]);
            }

            CurrentQues = InitializeText(_leData[TimesThru].Question, QuestionBg);
            CorrectChoice = ChoiceButtons[0];
            CorrectTxt = theTexts[0];
            CorrectTxt.SetHighlightColor(Colors.Goldenrod);
            return theTexts;
        }

        private IGraphic[] SetUpButtons() {
            IGraphic[] theGraphics = new IGraphic[4];
            for(int i = 0; i < theGraphics.Length; i++) {
                theGraphics[i] = InitializeGraphic("Button_norm", QuestionBg);
                theGraphics[i].HighlightSprite = InitializeGraphic("Button_hi", theGraphics[i]);
                theGraphics[i].GraySprite = InitializeGraphic("Button_dim", theGraphics[i]);
                // Added third, after the highlight and gray sprites, which is why Children[2]
                // refers to this check mark elsewhere.
                IGraphic thisCheck = InitializeGraphic("Button_right", theGraphics[i]);
                thisCheck.Visible = false;
            }
            return theGraphics;

        }

        protected virtual IGraphic[] SetUpCountdown() {
            IGraphic[] theGraphics = new IGraphic[4];
            for(int i = 0; i < theGraphics.Length; i++) {
                switch(i) {
                case 0:
                    theGraphics[i] = InitializeGraphic("Three");
                    break;
                case 1:
                    theGraphics[i] = InitializeGraphic("Two");
                    break;
                case 2:
                    theGraphics[i] = InitializeGraphic("One");
                    break;
                case 3:
                    theGraphics[i] = InitializeGraphic("Go");
                    break;
                }
            }
            return theGraphics;

        }

		protected virtual void MovementKeyPressed(object sender, InputArgs args) {
            KeyCode keyPressed = args.LastInput;
            // Keys are ignored while the runner is changing lanes or jumping. Sideways moves are
            // refused at the outer lanes, and Space jumps just as Up does.
            if(!MyPlayer.IsMoving && !MyPlayer.IsJumping) {
                switch(keyPressed) {
                case KeyCode.RightArrow:
                
                    if(MyPlayer.transform.position.x < MyPlayer._rightPos) {
                        // The QuaviTix key is translated into the UnityEngine key code that
                        // Movement reads.
                        MyPlayer._lastKeyPressed = UnityEngine.KeyCode.RightArrow;
                        MyPlayer.IsNewInput = true;
                    }
                    break;
                case KeyCode.LeftArrow:
                    if(MyPlayer.transform.position.x > MyPlayer._leftPos) {
                        MyPlayer._lastKeyPressed = UnityEngine.KeyCode.LeftArrow;
                        MyPlayer.IsNewInput = true;
                    }
                    break;
                case KeyCode.Space:
                case KeyCode.UpArrow:
                    MyPlayer._lastKeyPressed = UnityEngine.KeyCode.UpArrow;
                    MyPlayer.IsNewInput = true;
                    break;
                case KeyCode.DownArrow:
                    break;
                }
            }
        }

        public override void PressBegan(Point pressPoint, ISprite sprite) {
            if(Application.IsTouchScreen) {
                if(MyPlayer != null) {
                    // A press starts a possible swipe only while the runner is running and idle.
                    // The start point is kept for PressEnded.
                    if(!MyPlayer._answeringQuestion && !MyPlayer.IsJumping && !MyPlayer.IsMoving) {
                        MyPlayer.p = 0;
                        MyPlayer._couldBeSwipe = true;
                        this.StartPos = pressPoint;
                    }
                }
            }
        }

        public override void PressEnded(Point pressPoint, ISprite sprite) {
            if(Application.IsTouchScreen) {
                if(MyPlayer != null) {
                    if(!MyPlayer._answeringQuestion && !MyPlayer.IsJumping && !MyPlayer.IsMoving) {
                        this.EndPos = pressPoint;
                        if(MyPlayer._couldBeSwipe) {	//this press may have been part of a swipe
                            // Casting between the two KeyCode enums relies on their numeric values
                            // matching. DownArrow comes back when no move is allowed, and it
                            // cancels the swipe instead of sending input.
                            MyPlayer._lastKeyPressed = (UnityEngine.KeyCode)GetMoveDirection(StartPos, EndPos);

                            if(MyPlayer._lastKeyPressed != UnityEngine.KeyCode.DownArrow) {
                                MyPlayer.IsNewInput = true;
                            }
                            else {
                                MyPlayer._couldBeSwipe = false;
                            }
                        }
                    }
                }
            }
        }


        protected KeyCode GetMoveDirection(Point start, Point end) {
            KeyCode dirPressed = KeyCode.DownArrow;
            double theChangeX = end.X - start.X;
            // Screen Y grows downward, so a positive change means an upward swipe. For example,
            // (100,300) to (110,200) gives X +10 and Y +100, which is Up, while (100,300) to
            // (200,280) gives X +100 and Y +20, which is Right.
            double theChangeY = start.Y - end.Y;
            double absChangeX = theChangeX;
            if(absChangeX < 0) {
                absChangeX = theChangeX * -1;
            }
            // Any downward drag becomes a lane change by the sign of X, and no horizontal change
            // counts as right. A press that does not move at all stays DownArrow.
            if(theChangeY < 0) {	//down or sideways
                if(theChangeX < 0) {	//left
                    dirPressed = KeyCode.LeftArrow;
                }
                else {	//right
                    dirPressed = KeyCode.RightArrow;
                }
            }
            else {	//straigt up or sideways
                if(theChangeY > absChangeX) {	//pressed more up than over
                    dirPressed = KeyCode.UpArrow;
                }
                else {	//more sideways
                    if(theChangeX < 0) {	//left
                        dirPressed = KeyCode.LeftArrow;
                    }
                    else if(theChangeX > 0) {	//right
                        dirPressed = KeyCode.RightArrow;
                    }
                }
            }
            // Lane limits turn a sideways swipe at the outermost lane into DownArrow, which means
            // no move.
            switch(dirPressed) {
            case KeyCode.RightArrow:
                if(MyPlayer.transform.position.x >= MyPlayer._rightPos) { //at last lane, don't let move right
                    dirPressed = KeyCode.DownArrow;
                }
                break;
            case KeyCode.LeftArrow:
                if(MyPlayer.transform.position.x <= MyPlayer._leftPos) {
                    dirPressed = KeyCode.DownArrow;
                }
                break;
            }
            return dirPressed;
        }

        protected virtual void PlaceButtons() {
            // Shuffling the slots, not the buttons, leaves CorrectChoice as ChoiceButtons[0] while
            // moving where it appears.
            _buttonPlaceList.Shuffle(RandomFactory);
            CheckBox.Location = new Point(370, 440);
            CurrentQues.Width = 500;
            // Question texts of 110 or more characters start 25 pixels higher to leave room for
            // extra wrapped lines.
            if(CurrentQues.GetText().Length < 110) {
                CurrentQues.Location = new Point(150, 150);
            }
            else {
                CurrentQues.Location = new Point(150, 125);
            }
            for(int i = 0; i < ChoiceButtons.Length; i++) {
                ChoiceButtons[i].Resize(200, 80);
                ChoiceButtons[i].Location = _buttonPlaceList[i];
            }
            for(int i = 0; i < TheChoices.Length; i++) {
                TheChoices[i].WordWrap = false;
                TheChoices[i].TextAlignment = QuaviTix.TextAlignment.Center;
                // Centers each word on its button using the width of ChoiceButtons[2]. All buttons
                // were just resized to 200 wide, so any one would give the same result.
                TheChoices[i].Location = new Point((ChoiceButtons[2].Width / 2) - (TheChoices[i].Width / 2), 25);
            }
        }

        protected virtual void PressedButton(object sender, PressEventArgs e) {
            // Pressing a word cuts off any instruction still playing.
            AudioManager.InterruptAudioSequence();
            IGraphic thisButton = (IGraphic)sender;
            thisButton.Highlight();
            CurrentChoice = thisButton;
            // The last child is the choice text that SetUpChoices added after the button's
            // sprites.
            ChoiceText = (IText)CurrentChoice.Children[CurrentChoice.Children.Count - 1];
            foreach(IGraphic g in ChoiceButtons) {
                if(g != thisButton) {
                    g.Unhighlight();
                }
            }
            if(CurrentChoice != null) {
                CheckBox.Highlight();
                CheckBox.Enable();
            }
        }

        protected virtual void PressedRightAfterWrongs(object sender, PressEventArgs e) {
            StateManager.GoToState(CheckState, 2);
        }

        /// <summary>
        /// Submitting goes to Check interaction 0, which records the response and decides correct
        /// or wrong.
        /// </summary>
        private void CheckBoxPressed(object sender, PressEventArgs e) {
            StateManager.GoToState(CheckState);
        }

        private void PlaceArrows() {
            ArrowL.Resize(0.25);
            ArrowR.Resize(0.25);
            ArrowU.Resize(0.25);
            ArrowL.Location = new Point(50, 300);
            ArrowR.Location = new Point(450, 300);
            ArrowU.Location = new Point(340, 10);
            ArrowL.Visible = false;
            ArrowR.Visible = false;
            ArrowU.Visible = false;
        }

        private void SetUpFruitConverter() {
            _coinCnt.FontSize = 28;
            _coinCounterCoin.Location = new Point(11, 12);
            _coinCnt.Location = new Point(87, 15);
            _coinCnt.SetColor(Colors.Orange);
            // Rearranges the counters and camera for the fruit-to-coin finish. The fruit counter
            // moves to the top and the coin counter below it.
            FruitCounter.Location = new Point(325, 30);
            _coinCounter.Location = new Point(325, 500);
            _myCamera.transform.position = _cameraPoint;
            _myCamera.transform.eulerAngles = new Vector3(5.0f, 0.0f, 0.0f);
        }

        protected virtual void SetVocabPickUpText() {
            TextMesh theText = (TextMesh)MySpawner._vocabPickUp.transform.GetChild(0).GetComponent<TextMesh>();
            // Shows the correct word of the previous question on the 3D word pick-up. Words of 12
            // or more characters get a smaller font.
            theText.text = _leData[TimesThru-1].WordList[0];
            if(theText.text.Length >= 12) {		//reduce text size
                theText.fontSize = 29;
            }
            theText.alignment = UnityEngine.TextAlignment.Center;
            theText.anchor = TextAnchor.UpperCenter;
            float old = theText.transform.localPosition.z;
            theText.transform.localPosition = new Vector3(0, 0.35f, old);
        }

        private void Pause3D(object sender, EventArgs e) {
            // Before Intro interaction 4, MyPlayer is null, so only the flag is set.
            if(MyPlayer == null) { //not in a 3D state
                Paused = true;
                return;
            }

            // While the question screen is up, the 3D game is left alone. Otherwise spawning and
            // the runner stop and RunStep stops counting time.
            if(!MyPlayer._answeringQuestion) {
                Paused = true;
                MySpawner._startGame = false;
                MyPlayer.paused = true;
            }
            // A question object that is still opening stops rotating while paused.
            if(GameObject.FindWithTag("Question") != null) {
                QuestionScript  questionScript = GameObject.FindWithTag("Question").GetComponent<QuestionScript>();
                if(questionScript.needOpen) {
                    questionScript.rotationRate = 0.0f;
                }
            }
        }

        private void Unpause3D(object sender, PauseScreenClickedEventArgs e) {
            if(MyPlayer == null) { //not in a 3D state
                Paused = false;
                return;
            }

            if(!MyPlayer._answeringQuestion) {
                Paused = false;
                MyPlayer.paused = false;
                // Spawning resumes only after the countdown has finished, so pausing during the
                // first countdown cannot start the run early.
                if(GaveCountdown) {
                    MySpawner._startGame = true;
                }
            }
            if(GameObject.FindWithTag("Question") != null) {
                QuestionScript questionScript = GameObject.FindWithTag("Question").GetComponent<QuestionScript>();
                if(questionScript.needOpen) {
                    // Restores the opening rotation that Pause3D set to zero.
                    questionScript.rotationRate = 3.0f;
                    }
            }
        }
        #endregion
        /// <summary>
        /// Timer bar drain in height units per second. It is set to 16, 15 or 12 by Check_State4
        /// and, being static, is shared by every instance of this activity.
        /// </summary>
        protected static double BarDropRate = 16.0;
    }
}
