using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using SelvoVel.SoundPlay;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.SoundChase
{
    /// <summary>
    /// A sound-counting race. The learner hears a word, presses one sound button for each sound
    /// (phoneme) in it and then pushes the throttle; the right count sends the car ahead. The
    /// dataset's model word is shown first, then its practice words are asked in order. A first
    /// wrong count gets the word's sounds played again and another try; a second one gets a
    /// guided try, where the throttle only works once every sound has its button.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Alpha)]
    public class SoundChase : Activity
    {
        #region States

        protected const int IntroState = 1;
        protected const int ModelState = 2;
        protected const int QuestionState = 3;
        protected const int CheckAnswerState = 4;
        protected const int CorrectState = 5;
        protected const int FirstIncorrectState = 6;
        protected const int SecondIncorrectState = 7;
        protected const int FinishState = 8;

        /// <summary>
        /// The interaction of the finish state at which the nav bar's LetsGo button is offered; the
        /// car's victory lap takes the interactions before it, and the state then waits for LetsGo.
        /// </summary>
        private const int LetsGoInteraction = 23;

        #endregion

        #region Layout

        private const int NumButtons = 5;
        private const int TimeOutMs = 15000;

        private static readonly Point[] ButtonLocations =
        {
            new Point(60, 470), new Point(170, 470), new Point(280, 470), new Point(390, 470), new Point(500, 470)
        };

        private static readonly Point IllustrationLocation = new Point(290, 120);
        private static readonly Point ThrottleLocation = new Point(660, 440);
        private static readonly Point CarStart = new Point(20, 360);
        private static readonly Point TrophyLocation = new Point(330, 150);

        /// <summary>
        /// How far the car moves along the track for each word counted right.
        /// </summary>
        private const double CarStep = 110;

        #endregion

        #region Media

        private IGraphic _background;
        private IGraphic _car;
        private IGraphic _trophy;
        private IButtonSprite _throttle;
        private List<ToggleButton> _buttons;
        private IVideo _intro;
        private IVideo _finish;

        private IAudio _instructModel;
        private IAudio _instructCount;
        private IAudio _instructThrottle;
        private IAudio _instructGuided;
        private IAudio _incorrectFeedback;
        private IAudio _soundsInWord;
        private IAudio _finishNarration;
        private IAudio _letsGo;
        private IAudio _buttonSfx;
        private IAudio _engineSfx;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;

        #endregion

        private readonly SoundChaseDataProvider _dataProvider;
        private SoundChaseQuestionData _model;
        private List<SoundChaseQuestionData> _questions;
        private SoundChaseQuestionData _currentQuestion;
        private int _questionIndex;

        /// <summary>
        /// The last sound button turned on, -1 when none is; the learner's count is this plus one.
        /// </summary>
        private int _selectedSound;
        private int _numberOfTries;
        private int _correctCount;
        private readonly Dictionary<string, bool> _masteryData = new Dictionary<string, bool>();

        public SoundChase(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _dataProvider = new SoundChaseDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// The question on show: the model word in the model state, then each practice word.
        /// </summary>
        protected SoundChaseQuestionData CurrentSoundChaseQuestion
        {
            get { return _currentQuestion; }
        }

        /// <summary>
        /// The sound buttons, left to right.
        /// </summary>
        protected List<ToggleButton> Buttons
        {
            get { return _buttons; }
        }

        /// <summary>
        /// The throttle the learner pushes to give the count; it lights up when it can be pushed.
        /// </summary>
        protected IButtonSprite ThrottleCorrectHighlight
        {
            get { return _throttle; }
        }

        protected override void Init()
        {
            _model = _dataProvider.GetModelingData(this, DataSet);
            _questions = _dataProvider.GetQuestionData(this, DataSet);
        }

        [State(IntroState)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _background = InitializeGraphic("SC_background");
                    _car = InitializeGraphic("SC_car");
                    _trophy = InitializeGraphic("SC_trophy");
                    _throttle = InitializeButtonSprite("SC_throttle", "SC_throttle_hi", "SC_throttle_pressed");
                    _throttle.Pressed += Throttle_Pressed;

                    _buttons = new List<ToggleButton>();
                    for (var i = 0; i < NumButtons; i++)
                    {
                        var button = new ToggleButton(InitializeButtonSprite("SC_button_off", "SC_button_hi", "SC_button_pressed"),
                            InitializeButtonSprite("SC_button_on", "SC_button_hi", "SC_button_pressed"));
                        button.Index = i;
                        button.Pressed += Button_Pressed;
                        _buttons.Add(button);
                    }

                    _instructModel = InitializeAudio("SC_instruct_model");
                    _instructCount = InitializeAudio("SC_instruct_count");
                    _instructThrottle = InitializeAudio("SC_instruct_throttle");
                    _instructGuided = InitializeAudio("SC_instruct_guided");
                    _incorrectFeedback = InitializeAudio("SC_incorrect", AudioType.Feedback);
                    _soundsInWord = InitializeAudio("SC_sounds_in_word", AudioType.Feedback);
                    _buttonSfx = InitializeAudio("SC_button_sfx", AudioType.Sfx);
                    _engineSfx = InitializeAudio("SC_engine_sfx", AudioType.Sfx);
                    _correctSfx = InitializeAudio("SC_correct_sfx", AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("SC_incorrect_sfx", AudioType.Sfx);
                    _intro = InitializeVideo("SC_intro");
                    break;
                case 1:
                    _background.Location = Point.Origin;
                    _background.ZIndex = 0;
                    _car.Location = CarStart;
                    _car.ZIndex = 5;
                    _trophy.Location = TrophyLocation;
                    _trophy.ZIndex = 6;
                    _trophy.Visible = false;
                    _throttle.Location = ThrottleLocation;
                    _throttle.ZIndex = 5;
                    for (var i = 0; i < NumButtons; i++)
                    {
                        _buttons[i].Location = ButtonLocations[i];
                        _buttons[i].ZIndex = 5;
                    }
                    ResetButtons();
                    _intro.Location = Point.Origin;
                    _intro.ZIndex = 20;
                    break;
                case 2:
                    StateManager.WaitFor(_intro.Play());
                    break;
                case 3:
                    _intro.Visible = false;
                    StateManager.GoToState(ModelState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The model word: its sounds are played with one button lighting for each, then the
        /// learner pushes the throttle to start the race.
        /// </summary>
        [State(ModelState)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StartQuestion(_model);
                    break;
                case 1:
                    ShowIllustration();
                    StateManager.WaitFor(AudioManager.Play(_instructModel));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_currentQuestion.IllustrationAudio));
                    break;
                case 3:
                    StateManager.WaitFor(PlaySoundsOnButtons());
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_soundsInWord));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_currentQuestion.IllustrationAudio));
                    break;
                case 6:
                    AudioManager.SetLastInstruction(_instructThrottle);
                    StateManager.WaitFor(AudioManager.Play(_instructThrottle));
                    break;
                case 7:
                    _throttle.Enable();
                    _throttle.StartFlashing();
                    EnableUserInput(TimeOutMs);
                    break;
                default:
                    // Waits for the throttle.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QuestionState)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    ResetButtons();
                    _currentQuestion.CleanUp();
                    StartQuestion(_questions[_questionIndex]);
                    _numberOfTries = 0;
                    break;
                case 1:
                    ShowIllustration();
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_currentQuestion.IllustrationAudio));
                    break;
                case 3:
                    // The how-to is said before the first word only.
                    if (_questionIndex == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instructCount));
                    }
                    break;
                case 4:
                    AudioManager.SetLastInstruction(_instructCount);
                    UpdateButtons(false);
                    break;
                case 5:
                    EnableUserInput(TimeOutMs);
                    break;
                default:
                    // Waits for the sound buttons and the throttle.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The throttle was pushed: the count is checked and the race goes on from there.
        /// </summary>
        [State(CheckAnswerState)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _throttle.StopFlashing();
                    StateManager.WaitFor(AudioManager.PlaySfx(_engineSfx));
                    break;
                case 1:
                    _numberOfTries++;
                    if (_selectedSound + 1 == _currentQuestion.SoundCount)
                    {
                        StateManager.GoToState(CorrectState);
                    }
                    else
                    {
                        StateManager.GoToState(_numberOfTries == 1 ? FirstIncorrectState : SecondIncorrectState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectState)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Only a first-try count masters the word.
                    if (!_masteryData.ContainsKey(_currentQuestion.Word))
                    {
                        _masteryData.Add(_currentQuestion.Word, _numberOfTries == 1);
                    }
                    if (_numberOfTries == 1)
                    {
                        _correctCount++;
                    }
                    _throttle.Highlight();
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx));
                    break;
                case 1:
                    StateManager.WaitFor(_car.SlideTo(new Point(_car.Location.X + CarStep, _car.Location.Y), 1000));
                    break;
                case 2:
                    _throttle.Unhighlight();
                    ResetButtons();
                    StateManager.WaitFor(PlaySoundsOnButtons());
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_currentQuestion.IllustrationAudio));
                    break;
                case 4:
                    _questionIndex++;
                    StateManager.GoToState(_questionIndex < _questions.Count ? QuestionState : FinishState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The first wrong count: the word's sounds are played on the buttons and the learner
        /// tries again.
        /// </summary>
        [State(FirstIncorrectState)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectFeedback));
                    break;
                case 2:
                    ResetButtons();
                    break;
                case 3:
                    StateManager.WaitFor(PlaySoundsOnButtons());
                    break;
                case 4:
                    ResetButtons();
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_currentQuestion.IllustrationAudio));
                    break;
                case 6:
                    AudioManager.SetLastInstruction(_instructCount);
                    UpdateButtons(false);
                    break;
                case 7:
                    EnableUserInput(TimeOutMs);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The second wrong count: the learner is told how many sounds there are and presses a
        /// button for each; the throttle works only when the count is right.
        /// </summary>
        [State(SecondIncorrectState)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx));
                    break;
                case 1:
                    ResetButtons();
                    StateManager.WaitFor(AudioManager.Play(_soundsInWord));
                    break;
                case 2:
                    StateManager.WaitFor(PlaySoundsOnButtons());
                    break;
                case 3:
                    ResetButtons();
                    StateManager.WaitFor(AudioManager.Play(_instructGuided));
                    break;
                case 4:
                    AudioManager.SetLastInstruction(_instructGuided);
                    UpdateButtons(true);
                    break;
                case 5:
                    _buttons[0].StartFlashing();
                    break;
                case 6:
                    EnableUserInput(TimeOutMs);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The finish: the car crosses the line and takes a victory lap, then LetsGo is offered.
        /// </summary>
        [State(FinishState)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _currentQuestion.CleanUp();
                    ResetButtons();
                    _finish = InitializeVideo("SC_finish");
                    _finishNarration = InitializeAudio("SC_finish_nar");
                    _letsGo = InitializeAudio("SC_letsgo");
                    SetMasteryScoresData(_masteryData);
                    SetPercentageScoresData(new Dictionary<string, short[]>
                    {
                        { "Summary_SoundChase", new[] { (short)_correctCount, (short)_questions.Count } }
                    });
                    break;
                case 1:
                    _finish.Location = Point.Origin;
                    _finish.ZIndex = 20;
                    StateManager.WaitFor(_finish.Play());
                    break;
                case 2:
                    _finish.Visible = false;
                    _trophy.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_finishNarration));
                    break;
                case LetsGoInteraction:
                    AudioManager.SetLastInstruction(_letsGo);
                    AudioManager.Play(_letsGo);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    EnableUserInput(TimeOutMs);
                    break;
                default:
                    if (StateManager.Interaction < LetsGoInteraction)
                    {
                        // The victory lap: the car drives on along the track a step a frame.
                        _car.Location = new Point(_car.Location.X + CarStep / 4, _car.Location.Y);
                    }
                    else
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        #region Helpers

        private void ShowIllustration()
        {
            _currentQuestion.Illustration.Location = IllustrationLocation;
            _currentQuestion.Illustration.ZIndex = 5;
        }

        /// <summary>
        /// Makes question the one on show and loads its media; each of its sounds lights its button
        /// (and shows its letters above it) whenever it plays.
        /// </summary>
        private void StartQuestion(SoundChaseQuestionData question)
        {
            _currentQuestion = question;
            _currentQuestion.Initialize();
            for (var i = 0; i < _currentQuestion.PhonemeSegmentationAudio.Count && i < NumButtons; i++)
            {
                var index = i;
                _currentQuestion.PhonemeSegmentationAudio[i].Started += (sender, args) => ShowSoundOnButton(index);
            }
        }

        /// <summary>
        /// Plays the word's sounds one after another.
        /// </summary>
        private WaitEvent PlaySoundsOnButtons()
        {
            return AudioManager.Play(InitializeAudioSequence(_currentQuestion.PhonemeSegmentationAudio.ToArray()));
        }

        private void ShowSoundOnButton(int index)
        {
            _buttons[index].ShowActiveButton();
            var text = _currentQuestion.PhonemeSegmentationText[index];
            text.Location = new Point(ButtonLocations[index].X + 20, ButtonLocations[index].Y - 60);
            text.ZIndex = 10;
            text.Visible = true;
        }

        /// <summary>
        /// Turns every button off and hides the sounds' letters; nothing can be pressed until
        /// UpdateButtons.
        /// </summary>
        private void ResetButtons()
        {
            _selectedSound = -1;
            foreach (var button in _buttons)
            {
                button.StopFlashing();
                button.ShowInactiveButton();
                button.Disable();
            }
            if (_currentQuestion != null && _currentQuestion.PhonemeSegmentationText != null)
            {
                _currentQuestion.PhonemeSegmentationText.ForEach(text => text.Visible = false);
            }
            _throttle.Disable();
        }

        /// <summary>
        /// As in SoundPlay: the buttons up to the selection are on and only the last of them can be
        /// turned off again; only the one after it can be turned on. The throttle can be pushed
        /// once a button is on, or in the guided try only when the count is right.
        /// </summary>
        private void UpdateButtons(bool guided)
        {
            for (var i = 0; i < NumButtons; i++)
            {
                if (i <= _selectedSound)
                {
                    _buttons[i].ShowActiveButton();
                    if (i == _selectedSound) _buttons[i].Enable();
                    else _buttons[i].Disable();
                }
                else
                {
                    _buttons[i].ShowInactiveButton();
                    if (i == _selectedSound + 1) _buttons[i].Enable();
                    else _buttons[i].Disable();
                }
            }

            var throttleReady = guided ? _selectedSound + 1 == _currentQuestion.SoundCount : _selectedSound >= 0;
            if (throttleReady)
            {
                _throttle.Enable();
                _throttle.StartFlashing();
            }
            else
            {
                _throttle.StopFlashing();
                _throttle.Disable();
            }
        }

        #endregion

        #region Event handlers

        private void Button_Pressed(object sender, PressEventArgs e)
        {
            if (StateManager.State != QuestionState && StateManager.State != FirstIncorrectState && StateManager.State != SecondIncorrectState)
            {
                return;
            }

            TimeOutManager.Restart();
            AudioManager.PlaySfx(_buttonSfx, 0.5f);
            var button = (ToggleButton)sender;
            button.StopFlashing();
            if (button.Index > _selectedSound) _selectedSound++;
            else _selectedSound--;
            UpdateButtons(StateManager.State == SecondIncorrectState);
            AudioManager.SetLastInstruction(_instructThrottle);
        }

        private void Throttle_Pressed(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAudio();
            if (StateManager.State == ModelState)
            {
                DisableUserInput();
                _throttle.StopFlashing();
                StateManager.GoToState(QuestionState);
            }
            else if (StateManager.State == QuestionState || StateManager.State == FirstIncorrectState || StateManager.State == SecondIncorrectState)
            {
                StateManager.GoToState(CheckAnswerState);
            }
        }

        #endregion
    }
}
