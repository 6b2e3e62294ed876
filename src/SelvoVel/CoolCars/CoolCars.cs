/*
 * Runs a vocabulary round as a state machine. Each [State] method switches on
 * StateManager.Interaction, and its cases form that state's steps: WaitFor holds the next step
 * until a video or sound ends, and the default case repeats. Questions go Intro, PresentQuestion,
 * PresentQuestionAudio, PresentQuestionVideo, WaitForAnswer. Pressing the check mark enters
 * WordPressed, which branches to Correct, Incorrect, or ForceCorrect and then HelperVideo, and the
 * last two return to WaitForAnswer. Correct calls NextQuestion. After the last question,
 * ChooseCarPart and ChooseCarPartPicked loop over the earned parts, and then RewardTransition ends
 * either at CarShow or at the Let's Go button. The fields below carry the current question's
 * progress between these states.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using SelvoVel.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.CoolCars
{
    /// <summary>
    /// Vocabulary game 1: a word is heard and shown by a video or a picture, and the student picks
    /// it among three words and confirms with the check mark. Each question belongs to one part of
    /// a car (colour, wheels, stripes, lights, spoiler); a word found by the student earns the
    /// choice of that part, a word found only after two misses (the answer is shown, then a helper
    /// video) earns none. After the last question the student chooses the parts earned, one after
    /// the other, in that order; then the car the student built is shown, or the reward screen when
    /// no part was earned.
    /// </summary>
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Public)]
    public class CoolCars : Activity
    {
        protected enum States
        {
            Intro = 1,
            PresentQuestion,
            PresentQuestionAudio,
            PresentQuestionVideo,
            WaitForAnswer,
            WordPressed,
            Correct,
            Incorrect,
            ForceCorrect,
            HelperVideo,
            RewardTransition,
            ChooseCarPart,
            ChooseCarPartPicked,
            CarShow
        }

        /// <summary>
        /// Each part is offered as this many buttons, whose asset names end in option1 through
        /// option5.
        /// </summary>
        private const int NumberOfPartOptions = 5;

        /// <summary>
        /// Indexed by question index modulo the array length, so question 0 earns the colour and
        /// question 5 would earn the colour again.
        /// </summary>
        private static readonly string[] CarPartNames = { "color", "wheels", "stripes", "lights", "spoiler" };

        /// <summary>
        /// Its length sets how many word slots Intro creates, and PresentQuestion fills exactly
        /// three words, so the two must agree.
        /// </summary>
        private readonly Point[] _wordLocations = { new Point(70, 420), new Point(300, 420), new Point(530, 420) };
        private readonly Point _mediaLocation = new Point(250, 60);
        private readonly Point _carLocation = new Point(200, 150);

        private CoolCarsDataset _data;
        /// <summary>
        /// Position in _data.Questions read by the Question property; only NextQuestion advances
        /// it.
        /// </summary>
        private int _questionIndex;
        /// <summary>
        /// Misses on the current question, reset in PresentQuestion: the first miss goes to
        /// Incorrect and the second to ForceCorrect.
        /// </summary>
        private int _attempts;
        /// <summary>
        /// Slot the student last highlighted, or -1 when none is selected; the check mark does
        /// nothing while it is -1.
        /// </summary>
        private int _selectedWordIndex;
        /// <summary>
        /// Questions answered with no miss; reported as the score numerator in RewardTransition.
        /// </summary>
        private int _firstTryCorrect;
        /// <summary>
        /// Set by ForceCorrect, so Correct gives a gray bit and no car part.
        /// </summary>
        private bool _forced;
        /// <summary>
        /// Question indexes, in answer order, of the questions that earned a part; CarPartName maps
        /// each one to a part.
        /// </summary>
        private readonly List<int> _earnedParts = new List<int>();
        /// <summary>
        /// Index into _earnedParts of the part being offered now, advanced after each pick.
        /// </summary>
        private int _partsChosen;

        private IGraphic _background;
        private IVideo _introVideo;
        private IGraphic _checkMark;
        private IGraphic _car;
        private IGraphic _questionPicture;
        private IVideo _questionVideo;
        private IVideo _helperVideo;
        private IAudio _titleAudio;
        private IAudio _findWordAudio;
        private IAudio _targetAudio;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _tryAgainAudio;
        private IAudio _theWordIsAudio;
        private IAudio _choosePartAudio;
        private IAudio _carShowAudio;
        private IAudio _rewardAudio;

        private readonly List<IGraphic> _wordBackgrounds = new List<IGraphic>();
        private readonly List<IText> _words = new List<IText>();
        private readonly List<IGraphic> _helperButtons = new List<IGraphic>();
        /// <summary>
        /// Rebuilt for every question in slot order; the helper button handlers read it when
        /// pressed, so they always play the current question's words.
        /// </summary>
        private readonly List<IAudio> _wordAudios = new List<IAudio>();
        private readonly List<IGraphic> _partButtons = new List<IGraphic>();
        /// <summary>
        /// Part graphics added to the car; a non-empty list sends RewardTransition to CarShow.
        /// </summary>
        private readonly List<IGraphic> _carParts = new List<IGraphic>();

        public CoolCars(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        protected List<IText> CurrentWords
        {
            get { return _words; }
        }

        /// <summary>
        /// Slot that holds the target word after the shuffle.
        /// </summary>
        protected int CorrectWordIndex { get; private set; }

        protected List<IGraphic> WordBackgrounds
        {
            get { return _wordBackgrounds; }
        }

        protected List<IGraphic> HelperButtons
        {
            get { return _helperButtons; }
        }

        protected IGraphic CheckMark
        {
            get { return _checkMark; }
        }

        protected List<IGraphic> PartButtons
        {
            get { return _partButtons; }
        }

        private CoolCarsQuestion Question
        {
            get { return _data.Questions[_questionIndex]; }
        }

        protected override void Init()
        {
            // Loads the questions for the selected DataSet, which every later state reads through
            // Question.
            _data = new CoolCarsDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        [State((int)States.Intro)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The first step creates all shared assets, including one word box, text and
                    // helper button per word location.
                    _background = InitializeGraphic("CC_background");
                    _introVideo = InitializeVideo("CC_intro");
                    _titleAudio = InitializeAudio("CC_title", AudioType.Instruction);
                    _findWordAudio = InitializeAudio("CC_find_the_word", AudioType.Instruction);
                    _tryAgainAudio = InitializeAudio("CC_try_again", AudioType.Instruction);
                    _theWordIsAudio = InitializeAudio("CC_the_word_is", AudioType.Instruction);
                    _choosePartAudio = InitializeAudio("CC_choose_part", AudioType.Instruction);
                    _carShowAudio = InitializeAudio("CC_car_show", AudioType.Instruction);
                    _rewardAudio = InitializeAudio("CC_reward", AudioType.Instruction);
                    _correctSfx = InitializeAudio("CC_correct", AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("CC_incorrect", AudioType.Sfx);
                    _checkMark = InitializeGraphic("CC_checkmark");
                    // Created as a child of the check mark so that it belongs to that graphic.
                    _checkMark.HighlightSprite = InitializeGraphic("CC_checkmark_hi", _checkMark);
                    _car = InitializeGraphic("CC_car_gray");
                    for (int i = 0; i < _wordLocations.Length; i++)
                    {
                        _wordBackgrounds.Add(InitializeGraphic("CC_wordbox"));
                        _words.Add(InitializeText("", 30));
                        _helperButtons.Add(InitializeGraphic("CC_helper"));
                    }
                    break;
                case 1:
                    // The title plays alongside the intro video, and the next step waits only for
                    // the video.
                    _introVideo.Location = Point.Origin;
                    AudioManager.Play(_titleAudio);
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 2:
                    // The intro video is released once it has finished, since it is not shown
                    // again.
                    _introVideo.Dispose();
                    _background.Location = Point.Origin;
                    _car.Location = _carLocation;
                    _car.Visible = false;
                    _checkMark.Location = new Point(690, 500);
                    // Subscribed once for the whole activity; CheckMarkPressed filters presses by
                    // state instead of unsubscribing.
                    _checkMark.Pressed += CheckMarkPressed;
                    for (int i = 0; i < _wordLocations.Length; i++)
                    {
                        // A for-loop variable is shared by all iterations, so without this copy
                        // every handler would see the final value 3.
                        var index = i;
                        _wordBackgrounds[i].Location = _wordLocations[i];
                        _wordBackgrounds[i].Pressed += (s, e) => WordPressed(index);
                        // The text is inset inside its box, and the helper button sits to the
                        // box's right.
                        _words[i].Location = _wordLocations[i].Add(new Point(10, 10));
                        _words[i].Width = 180;
                        _words[i].TextAlignment = TextAlignment.Center;
                        _helperButtons[i].Location = _wordLocations[i].Add(new Point(200, 10));
                        // The audio is looked up at press time, not at subscription time, because
                        // _wordAudios is replaced per question.
                        _helperButtons[i].Pressed += (s, e) => AudioManager.Play(_wordAudios[index]);
                    }
                    // The question controls stay hidden until the first question's media has been
                    // shown.
                    HideQuestion();
                    StateManager.GoToState((int)States.PresentQuestion);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State((int)States.PresentQuestion)]
        public void PresentQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Per-question state is reset here, before the words are laid out.
                    _attempts = 0;
                    _forced = false;
                    _selectedWordIndex = -1;
                    var words = new List<string> { Question.TargetWord, Question.Distractor1, Question.Distractor2 };
                    words.Shuffle(RandomFactory);
                    // The slot is found after the shuffle; if a distractor equals the target,
                    // IndexOf returns the first matching slot.
                    CorrectWordIndex = words.IndexOf(Question.TargetWord);
                    _wordAudios.Clear();
                    for (int i = 0; i < words.Count; i++)
                    {
                        _words[i].SetText(words[i]);
                        // Undoes the graying and highlight left by misses on the previous
                        // question.
                        _words[i].Ungray();
                        _words[i].Unhighlight();
                        _wordBackgrounds[i].Ungray();
                        _helperButtons[i].Ungray();
                        // Each word's narration is loaded under the word itself as the asset name.
                        _wordAudios.Add(InitializeAudio(words[i], AudioType.Narration));
                    }
                    _targetAudio = _wordAudios[CorrectWordIndex];
                    break;
                case 1:
                    StateManager.GoToState((int)States.PresentQuestionAudio);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State((int)States.PresentQuestionAudio)]
        public void PresentQuestionAudio()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Says the find-the-word prompt followed by the target word.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_findWordAudio, _targetAudio)));
                    break;
                case 1:
                    StateManager.GoToState((int)States.PresentQuestionVideo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The word's meaning is shown by its video, or by its picture when its media type is not
        /// "Video"; the words come up after it.
        /// </summary>
        [State((int)States.PresentQuestionVideo)]
        public void PresentQuestionVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Any value other than "Video", including none, shows a picture instead.
                    if (Question.MediaType == "Video")
                    {
                        _questionVideo = InitializeVideo(Question.TargetWord + "_video");
                    }
                    else
                    {
                        _questionPicture = InitializeGraphic(Question.TargetWord + "_picture");
                    }
                    break;
                case 1:
                    // This relies on NextQuestion setting _questionVideo back to null, or a
                    // picture question would replay the previous video.
                    if (_questionVideo != null)
                    {
                        _questionVideo.Location = _mediaLocation;
                        StateManager.WaitFor(_questionVideo.Play());
                    }
                    else
                    {
                        _questionPicture.Location = _mediaLocation;
                    }
                    break;
                case 2:
                    // Words and the check mark appear only after the video has ended or the
                    // picture has been placed.
                    ShowQuestion();
                    StateManager.GoToState((int)States.WaitForAnswer);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Waits for a word and the check mark; a word already marked wrong stays gray and can not
        /// be picked again.
        /// </summary>
        [State((int)States.WaitForAnswer)]
        public void WaitForAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    for (int i = 0; i < _words.Count; i++)
                    {
                        // Words grayed by earlier misses stay disabled, but every helper button is
                        // enabled so all three words can still be heard.
                        if (!_words[i].IsGrayed)
                        {
                            _wordBackgrounds[i].Enable();
                        }
                        _helperButtons[i].Enable();
                    }
                    _checkMark.Enable();
                    // Makes the prompt and target word the instruction replayed on request.
                    AudioManager.SetLastInstruction(new AudioSequence(_findWordAudio, _targetAudio));
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void WordPressed(int index)
        {
            // Ignores a grayed word even if a press reaches it.
            if (_words[index].IsGrayed)
            {
                return;
            }
            // Clears every highlight first, so only one word is highlighted at a time.
            foreach (var word in _words)
            {
                word.Unhighlight();
            }
            _words[index].Highlight();
            _selectedWordIndex = index;
            AudioManager.Play(_wordAudios[index]);
        }

        private void CheckMarkPressed(object sender, PressEventArgs e)
        {
            // Ignores presses with no word selected and presses outside WaitForAnswer, for example
            // during feedback or a helper video.
            if (_selectedWordIndex < 0 || StateManager.State != (int)States.WaitForAnswer)
            {
                return;
            }
            StateManager.GoToState((int)States.WordPressed);
        }

        [State((int)States.WordPressed)]
        public void WordPressed()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Locks the question controls for the rest of the feedback; WaitForAnswer
                    // re-enables them.
                    DisableQuestion();
                    break;
                case 1:
                    if (_selectedWordIndex == CorrectWordIndex)
                    {
                        StateManager.GoToState((int)States.Correct);
                    }
                    else
                    {
                        // With three words, two misses leave only the target enabled. The second
                        // miss goes through ForceCorrect and HelperVideo back to WaitForAnswer,
                        // where picking the target reaches Correct with _forced set.
                        _attempts++;
                        _words[_selectedWordIndex].Unhighlight();
                        _words[_selectedWordIndex].Gray();
                        _wordBackgrounds[_selectedWordIndex].Gray();
                        // Cleared so the check mark needs a new selection before the next try.
                        _selectedWordIndex = -1;
                        StateManager.GoToState(_attempts == 1 ? (int)States.Incorrect : (int)States.ForceCorrect);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A first miss: the student may listen to each word with its helper button and try again.
        /// </summary>
        [State((int)States.Incorrect)]
        public void Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tryAgainAudio));
                    break;
                case 2:
                    StateManager.GoToState((int)States.WaitForAnswer);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A second miss: the right word is shown and said; the question then earns no car part.
        /// </summary>
        [State((int)States.ForceCorrect)]
        public void ForceCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Set before any feedback plays, so the later Correct state already sees it.
                    _forced = true;
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
                    break;
                case 1:
                    // The target flashes only while the answer is being said.
                    _words[CorrectWordIndex].StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_theWordIsAudio, _targetAudio)));
                    break;
                case 2:
                    _words[CorrectWordIndex].StopFlashing();
                    StateManager.GoToState((int)States.HelperVideo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A short video that uses the word, then the student picks it.
        /// </summary>
        [State((int)States.HelperVideo)]
        public void HelperVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _helperVideo = InitializeVideo(Question.TargetWord + "_helper");
                    break;
                case 1:
                    _helperVideo.Location = _mediaLocation;
                    StateManager.WaitFor(_helperVideo.Play());
                    break;
                case 2:
                    // Disposed and cleared so the next forced question creates a fresh helper
                    // video.
                    _helperVideo.Dispose();
                    _helperVideo = null;
                    StateManager.GoToState((int)States.WaitForAnswer);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State((int)States.Correct)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_attempts == 0)
                    {
                        _firstTryCorrect++;
                    }
                    // Gray for a forced answer, which has two misses; gold for no miss; green for
                    // one miss.
                    RewardManager.AddBoosterBit(_forced ? BoosterBitColor.Gray : _attempts == 0 ? BoosterBitColor.Gold : BoosterBitColor.Green);
                    StateManager.WaitFor(AudioManager.Play(_correctSfx));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_targetAudio));
                    break;
                case 2:
                    // Hides the question controls before NextQuestion moves on.
                    HideQuestion();
                    if (!_forced)
                    {
                        // Stores the question index, not the part name, so the same index picks
                        // the part later.
                        _earnedParts.Add(_questionIndex);
                    }
                    NextQuestion();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The next part earned (the colour for the first question, the spoiler for the fifth) is
        /// offered in five kinds.
        /// </summary>
        [State((int)States.ChooseCarPart)]
        public void ChooseCarPart()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    for (int i = 0; i < NumberOfPartOptions; i++)
                    {
                        // Names come from the current part, e.g. stripes gives CC_stripes_option1
                        // to CC_stripes_option5.
                        var button = InitializeGraphic(string.Format("CC_{0}_option{1}", CarPartName, i + 1));
                        // Per-iteration copy, so each button passes its own option number from 1
                        // to 5.
                        var option = i + 1;
                        button.Pressed += (s, e) => PartPressed(option);
                        _partButtons.Add(button);
                    }
                    break;
                case 1:
                    // The gray car is shown only while a part is being chosen; ChooseCarPartPicked
                    // hides it again.
                    _car.Visible = true;
                    for (int i = 0; i < _partButtons.Count; i++)
                    {
                        // Buttons 140 apart: x = 60, 200, 340, 480, 620 at y 430.
                        _partButtons[i].Location = new Point(60 + i * 140, 430);
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_choosePartAudio));
                    break;
                case 3:
                    foreach (var button in _partButtons)
                    {
                        button.Enable();
                    }
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private string CarPartName
        {
            // For example, with _earnedParts {0, 2, 4} and _partsChosen 1, question 2 maps to
            // "stripes".
            get { return CarPartNames[_earnedParts[_partsChosen] % CarPartNames.Length]; }
        }

        private void PartPressed(int option)
        {
            // The state check lets only the first press of a round add a part; later presses
            // arrive after the state has changed.
            if (StateManager.State != (int)States.ChooseCarPart)
            {
                return;
            }
            // Added as a child of the car at its origin, so it moves with the car in CarShow.
            var part = InitializeGraphic(string.Format("CC_car_{0}{1}", CarPartName, option), _car);
            part.Location = Point.Origin;
            _carParts.Add(part);
            StateManager.GoToState((int)States.ChooseCarPartPicked);
        }

        [State((int)States.ChooseCarPartPicked)]
        public void ChooseCarPartPicked()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_correctSfx));
                    break;
                case 1:
                    foreach (var button in _partButtons)
                    {
                        // This round's buttons are disposed; the next ChooseCarPart creates new
                        // ones for the next part.
                        button.Dispose();
                    }
                    _partButtons.Clear();
                    _car.Visible = false;
                    _partsChosen++;
                    // Loops until every earned part has been picked once.
                    StateManager.GoToState(_partsChosen < _earnedParts.Count ? (int)States.ChooseCarPart : (int)States.RewardTransition);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State((int)States.RewardTransition)]
        public void RewardTransition()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    HideQuestion();
                    // Score is first-try correct answers out of the total number of questions.
                    SetPercentageScoresData(new Dictionary<string, short[]>
                    {
                        { "CoolCars_vocabulary", new[] { (short)_firstTryCorrect, (short)_data.Questions.Count } }
                    });
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_rewardAudio));
                    break;
                case 2:
                    // Picks are added once per earned part, so this is empty exactly when nothing
                    // was earned.
                    if (_carParts.Any())
                    {
                        StateManager.GoToState((int)States.CarShow);
                    }
                    else
                    {
                        ShowLetsGo();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The car the student built drives in.
        /// </summary>
        [State((int)States.CarShow)]
        public void CarShow()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Starts the car off screen to the left at its final height so it can slide
                    // in.
                    _car.Location = new Point(-400, _carLocation.Y);
                    _car.Visible = true;
                    break;
                case 1:
                    StateManager.WaitFor(_car.SlideTo(_carLocation, 1500));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_carShowAudio));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void NextQuestion()
        {
            // Both media are disposed and cleared so PresentQuestionVideo's null check selects the
            // new question's media.
            if (_questionPicture != null)
            {
                _questionPicture.Dispose();
                _questionPicture = null;
            }
            if (_questionVideo != null)
            {
                _questionVideo.Dispose();
                _questionVideo = null;
            }
            _questionIndex++;
            if (_questionIndex < _data.Questions.Count)
            {
                StateManager.GoToState((int)States.PresentQuestion);
            }
            else
            {
                // After the last question, part choice runs only if at least one part was earned.
                StateManager.GoToState(_earnedParts.Any() ? (int)States.ChooseCarPart : (int)States.RewardTransition);
            }
        }

        private void ShowLetsGo()
        {
            NavBar.EnableButton(NavBarButton.LetsGo, false);
            NavBar.LegacyShow();
            NavBar.StartFlashing(NavBarButton.LetsGo);
            EnableUserInput();
        }

        private void ShowQuestion()
        {
            _checkMark.Visible = true;
            for (int i = 0; i < _words.Count; i++)
            {
                _wordBackgrounds[i].Visible = true;
                _words[i].Visible = true;
                _helperButtons[i].Visible = true;
            }
        }

        private void HideQuestion()
        {
            // Disabling first means hidden controls cannot be pressed.
            DisableQuestion();
            _checkMark.Visible = false;
            for (int i = 0; i < _words.Count; i++)
            {
                _wordBackgrounds[i].Visible = false;
                _words[i].Visible = false;
                _helperButtons[i].Visible = false;
            }
        }

        private void DisableQuestion()
        {
            // Disables input without hiding anything, so the words stay on screen during feedback;
            // the word texts themselves are not disabled, only their boxes.
            _checkMark.Disable();
            for (int i = 0; i < _words.Count; i++)
            {
                _wordBackgrounds[i].Disable();
                _helperButtons[i].Disable();
            }
        }
    }
}
