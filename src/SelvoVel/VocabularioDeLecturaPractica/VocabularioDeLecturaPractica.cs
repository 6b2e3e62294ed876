using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel.VocabDash;
using Uniject;
using UnityEngine;
using AudioType = ValneRex.Enum.AudioType;
using Color = QuaviTix.Color;
using KeyCode = QuaviTix.KeyCode;

namespace SelvoVel.VocabularioDeLecturaPractica
{
    /// <summary>
    /// The reading vocabulary's practice: VocabDash's run through the jungle with Spanish words.
    /// Before the first run a tutorial has the student go left, right and jump; at each question
    /// the student hears the target word and a sentence that uses it (a press on either plays it
    /// again, the sentence highlighted as it is read) and picks the word that means the same.
    /// The runs after the first are shorter, without the countdown. The data is VocabDash's
    /// ("TheList"), each question with its "TargetWord".
    /// </summary>
    [ProductFeature(Product.Fluency)]
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.Release)]
    public class VocabularioDeLecturaPractica : VocabDash.VocabDash
    {
        protected const int TutorialState = 6;

        protected const int Run2State = 7;

        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        private IAudioSyncHighlighter _highlighter;
        private List<string> _targetWords;
        private IText _targetWord;
        private IRectangleSprite _questionRectangle;
        private bool _tutorialGiven;
        private int _tutorialMoves;
        private float _tutorialX;

        #region Test Support Properties
        protected IText test_targetWord
        {
            get { return _targetWord; }
        }

        protected IRectangleSprite test_questionRectangleToClickOn
        {
            get { return _questionRectangle; }
        }
        #endregion

        public VocabularioDeLecturaPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IKeyboard keyboard,
            ICameras cameras, IAudioSyncHighlighterFactory audioSyncHighlighterFactory)
            : base(dependencies, progressDotsFactory, keyboard, cameras)
        {
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;
        }

        protected override void Init()
        {
            base.Init();
            var dataSet = DataSet.ToString();
            _targetWords = DynamicDataProvider.Get<List<Dictionary<string, object>>>("TheList")
                .Where(question => question["Dataset"].ToString() == dataSet)
                .Select(question => question["TargetWord"].ToString())
                .ToList();
        }

        #region States

        /// <summary>
        /// The tutorial comes before the first run, and the later runs are Run2_State's.
        /// </summary>
        public override void Run_State3()
        {
            if (StateManager.Interaction == 0 && !_tutorialGiven)
            {
                StateManager.GoToState(TutorialState);
                return;
            }
            if (StateManager.Interaction == 0 && TimesThru > 0)
            {
                StateManager.GoToState(Run2State);
                return;
            }
            base.Run_State3();
        }

        /// <summary>
        /// Shows the three moves with their arrows, then waits until the student has gone left,
        /// right and jumped, in that order; the first run then skips its own instructions.
        /// </summary>
        [State(TutorialState)]
        public void Tutorial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    MyRunner.SetActive(true);
                    SplashScreen.Visible = false;
                    if (!Application.IsTouchScreen)
                    {
                        Keyboard.Enable();
                    }
                    break;
                case 1:
                    ArrowL.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(InstructAudios[1]));
                    break;
                case 2:
                    ArrowL.Visible = false;
                    ArrowR.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(InstructAudios[2]));
                    break;
                case 3:
                    ArrowR.Visible = false;
                    ArrowU.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(InstructAudios[3]));
                    break;
                case 4:
                    ArrowU.Visible = false;
                    _tutorialMoves = 0;
                    _tutorialX = MyPlayer.transform.position.x;
                    AudioManager.PlayInstruction(InstructAudios[7]);
                    EnableUserInput(15000);
                    break;
                case 5:
                    if (!TutorialMovesDone())
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
                case 6:
                    DisableUserInput();
                    _tutorialGiven = true;
                    GaveRunInstruction = true;
                    StateManager.GoToState(RunState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A run after a question: the question slides away, "go" sounds and the run starts; the
        /// timed run is interaction 3, the way to the next question 4.
        /// </summary>
        [State(Run2State)]
        public void Run2_State()
        {
            GameObject questionObject = GameObject.FindWithTag("Question");
            QuestionScript questionScript = questionObject != null ? questionObject.GetComponent<QuestionScript>() : null;

            switch (StateManager.Interaction)
            {
                case 0:
                    MyRunner.SetActive(true);
                    if (!Application.IsTouchScreen)
                    {
                        Keyboard.Enable();
                    }
                    else
                    {
                        EnableUserInput(15000);
                    }
                    SetVocabPickUpText();
                    MySpawner._needTime = true;
                    FruitCounter.Visible = true;
                    if (questionScript != null)
                    {
                        questionScript.needOpen = true;
                    }
                    StateManager.WaitFor(AudioManager.PlaySfx(ScreenSfx, 0.5f), QuestionBg.MoveTo(new Point(0, -600), 1000),
                                         AudioManager.PlaySfx(DoorSfx, 0.5f));
                    break;
                case 1:
                    if (questionScript != null)
                    {
                        questionScript.DetroyMe();
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlaySfx(BeepGo, 0.5f));
                    break;
                case 3:
                    RunStep();
                    break;
                case 4:
                    RunToQuestionStep();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The prompts are sentences in every dataset.
        /// </summary>
        protected override IAudio[] SetUpPrompts()
        {
            var audios = new List<IAudio>();
            for (int i = 1; i <= NumOfQuestions; i++)
            {
                audios.Add(InitializeAudio("Sentence_" + i, AudioType.Instruction, AudioRequirement.Mandatory));
            }
            QuestionInstruct = InstructAudios[12];
            return audios.ToArray();
        }

        /// <summary>
        /// Adds the question's target word, which plays its audio when pressed, and the press area
        /// over the sentence.
        /// </summary>
        protected override IText[] SetUpChoices()
        {
            var texts = base.SetUpChoices();

            _targetWord.SafeDispose();
            _targetWord = InitializeText(_targetWords[TimesThru], 32, QuestionBg);
            _targetWord.Pressed += (sender, args) => AudioManager.Play(WordAudios[TimesThru]);

            if (_questionRectangle == null)
            {
                _questionRectangle = InitializeRectangleSprite(QuestionBg);
                _questionRectangle.SetColor(new Color(255, 255, 255, 0));
                _questionRectangle.Pressed += QuestionRectangleOnPressed;
            }
            return texts;
        }

        protected override void PlaceButtons()
        {
            base.PlaceButtons();
            _targetWord.Location = new Point(400 - _targetWord.Width / 2, 90);
            _questionRectangle.Location = CurrentQues.Location;
            _questionRectangle.Width = CurrentQues.Width;
            _questionRectangle.Height = CurrentQues.Height;
            _questionRectangle.ZIndex = CurrentQues.ZIndex + 1;
        }

        protected override void DisposeOfChoices()
        {
            base.DisposeOfChoices();
            _highlighter.SafeDispose();
            _highlighter = null;
        }

        /// <summary>
        /// The question's instruction, then its target word.
        /// </summary>
        protected override void PlayQuestionInstructionAudio()
        {
            var sequence = new AudioSequence(new[] { QuestionInstruct, WordAudios[TimesThru] });
            if (TimesThrough == 0)
            {
                StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
            }
            else
            {
                AudioManager.Play(sequence);
            }
        }

        /// <summary>
        /// LEFT, RIGHT and UP move the runner as the arrow keys do.
        /// </summary>
        protected override void MovementKeyPressed(object sender, InputArgs args)
        {
            switch (args.LastInput)
            {
                case KeyCode.LEFT:
                    args = new InputArgs(args.InputText, KeyCode.LeftArrow, args.IsCapsLockOn);
                    break;
                case KeyCode.RIGHT:
                    args = new InputArgs(args.InputText, KeyCode.RightArrow, args.IsCapsLockOn);
                    break;
                case KeyCode.UP:
                    args = new InputArgs(args.InputText, KeyCode.UpArrow, args.IsCapsLockOn);
                    break;
            }
            base.MovementKeyPressed(sender, args);
        }

        #endregion

        /// <summary>
        /// Counts the tutorial's moves in order: a move left of where the tutorial started, a move
        /// right of that, then a jump.
        /// </summary>
        private bool TutorialMovesDone()
        {
            var x = MyPlayer.transform.position.x;
            if (MyPlayer.IsMoving)
            {
                return false;
            }
            switch (_tutorialMoves)
            {
                case 0:
                    if (x < _tutorialX)
                    {
                        _tutorialMoves++;
                        _tutorialX = x;
                    }
                    break;
                case 1:
                    if (x > _tutorialX)
                    {
                        _tutorialMoves++;
                    }
                    break;
                case 2:
                    if (MyPlayer.IsJumping)
                    {
                        _tutorialMoves++;
                    }
                    break;
            }
            return _tutorialMoves == 3;
        }

        private void QuestionRectangleOnPressed(object sender, PressEventArgs e)
        {
            _highlighter.SafeDispose();
            _highlighter = _audioSyncHighlighterFactory.Create(PromptAudios[TimesThru], CurrentQues);
            AudioManager.Play(PromptAudios[TimesThru]);
        }
    }
}
