/*
 * Runs one figurative-language exercise per passage from the activity's dataset, with _timeThru as
 * the passage index. Each passage passes through a fixed chain of states. In the intro, Read to Me
 * can be used and Check appears after a short wait. The student then finds the sentence, picks the
 * meaning, and goes through the correct and incorrect states until the passage is solved, then
 * uncovers its picture. Clearing the last piece of the picture moves on to the next passage or to
 * the finish screen. CheckPressed is the one place where answers are judged. It reads
 * _selectingSentence to know which step is being checked and counts misses in _timesIncorrect,
 * which the correct and incorrect states use for scoring and for deciding when to show the answer.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using SelvoVel.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.FigurativeFinds
{
    /// <summary>
    /// Figurative language in a passage: the student may have the passage read, finds the sentence
    /// with the simile or metaphor, then picks what it means. Each passage solved uncovers a
    /// picture piece by piece; at the end the pictures can be paged through with the arrows.
    /// A first wrong pick sends the student back to try again; after a second one the right
    /// answer is lit up and the student picks it. The misses count across both steps of a
    /// passage.
    /// </summary>
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Public)]
    public class FigurativeFinds : Activity
    {
        /// <summary>
        /// The state ids.
        /// </summary>
        protected static class States
        {
            public const int IntroState1 = 1;
            public const int FindSentenceState = 2;
            public const int SelectMeaningState = 3;
            public const int CorrectState = 4;
            public const int IncorrectState = 5;
            public const int RevealPicState = 6;
            public const int FinishState = 7;
            public const int ReadPassageState = 8;
            public const int RewardScreen = -9999;
        }

        /// <summary>
        /// The pieces are laid out in a 3-by-2 grid over the picture in Reveal_State6.
        /// </summary>
        private const int NumberOfPicPieces = 6;
        /// <summary>
        /// Time in the intro before the Check mark is offered. During this time only Read to Me can
        /// be pressed.
        /// </summary>
        private const int ReadToMeWaitMs = 3000;
        /// <summary>
        /// IntroReadToMe and IntroCheck are numbered above the intro's normal steps 0 to 5, so they
        /// are only reached by explicit jumps: from step 5, and from ReadPassageState.
        /// </summary>
        private const int IntroReadToMe = 9;
        private const int IntroCheck = 10;
        /// <summary>
        /// The interaction in FindSentenceState that clears and reopens the passage for choosing.
        /// IncorrectState jumps straight to it after a first miss, skipping the instruction audio.
        /// </summary>
        private const int ChooseAgain = 2;

        private readonly ISelectableTextFactory _selectableTextFactory;
        private readonly IProgressDotsFactory _progressDotsFactory;

        private List<FigurativePassage> _passages;
        /// <summary>
        /// Index of the current passage in _passages. It also gives the 1-based number used in
        /// media names and the progress-dot slot.
        /// </summary>
        private int _timeThru;
        /// <summary>
        /// Misses on the current passage, counted across both the sentence step and the meaning
        /// step. It is reset to zero at the start of each passage's intro.
        /// </summary>
        private int _timesIncorrect;
        /// <summary>
        /// Passages finished with no misses at all. It becomes the numerator of the percentage
        /// score.
        /// </summary>
        private int _firstTryCorrect;
        /// <summary>
        /// Tells CheckPressed and IncorrectState whether the sentence or the meaning is being
        /// judged.
        /// </summary>
        private bool _selectingSentence;
        private bool _readToMeWaitOver;
        /// <summary>
        /// Text of the passage choice last pressed. It is null when nothing is picked, and then the
        /// check counts as wrong.
        /// </summary>
        private string _selectedSentence;
        private IText _selectedMeaning;

        private IGraphic _background;
        private IGraphic _passageBackground;
        private IGraphic _check;
        private IGraphic _readToMe;
        private IGraphic _leftArrow;
        private IGraphic _rightArrow;
        private IText _title;
        private ISelectableText _passage;
        /// <summary>
        /// Starts as an empty array so the loops over it do nothing before the first meaning step.
        /// </summary>
        private IText[] _meanings = new IText[0];
        private IProgressDots _progressDots;
        private IActivityTimer _readToMeTimer;
        /// <summary>
        /// Pieces still covering the current picture. Emptying this list ends the passage.
        /// </summary>
        private readonly List<IGraphic> _picPieces = new List<IGraphic>();
        /// <summary>
        /// One picture for each solved passage, in order. It is paged through on the finish screen.
        /// </summary>
        private readonly List<IGraphic> _pictures = new List<IGraphic>();
        private int _shownPicture;

        private IAudio _titleAudio;
        private IAudio _readOrBeginAudio;
        private IAudio _findSentenceAudio;
        private IAudio _findMeaningAudio;
        private IAudio _correctAudio;
        private IAudio _incorrectAudio;
        private IAudio _tryAgainAudio;
        private IAudio _revealAudio;
        private IAudio _finishAudio;

        public FigurativeFinds(ActivityDependencies dependencies, ISelectableTextFactory selectableTextFactory, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _selectableTextFactory = selectableTextFactory;
            _progressDotsFactory = progressDotsFactory;
        }

        #region Test properties

        protected IGraphic test_passageBackground { get { return _passageBackground; } }

        protected IGraphic test_readToMe { get { return _readToMe; } }

        protected IGraphic test_check { get { return _check; } }

        protected ISelectableText test_thePassage { get { return _passage; } }

        protected string test_correctSentence { get { return Passage.Choices[0]; } }

        protected List<FigurativePassage> test_leData { get { return _passages; } }

        protected int test_timeThru { get { return _timeThru; } }

        protected int test_timesIncorrect { get { return _timesIncorrect; } }

        protected IText[] test_theMeanings { get { return _meanings; } }

        protected string test_correctMeaning { get { return Passage.Meanings[0]; } }

        protected bool test_selectingSentence { get { return _selectingSentence; } }

        protected List<IGraphic> test_picPieces { get { return _picPieces; } }

        /// <summary>
        /// One passage only: there are no other pictures to page to.
        /// </summary>
        protected bool test_individualizedPassages { get { return _passages.Count < 2; } }

        protected IGraphic test_rightArrow { get { return _rightArrow; } }

        protected IGraphic test_leftArrow { get { return _leftArrow; } }

        #endregion

        /// <summary>
        /// The passage being worked on: its first choice is the figurative sentence and its first
        /// meaning the right one.
        /// </summary>
        private FigurativePassage Passage
        {
            // Depends on _timeThru staying below _passages.Count, which PicPiecePressed ensures
            // when the last passage ends.
            get { return _passages[_timeThru]; }
        }

        protected override void Init()
        {
            _passages = new FigurativeFindsDataProvider(DynamicDataProvider).GetDatasetData(DataSet).ThePassages;
        }

        [State(States.IntroState1)]
        public void Intro_State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Resets the per-passage state on every passage.
                    DisableUserInput();
                    _timesIncorrect = 0;
                    _selectingSentence = true;
                    _readToMeWaitOver = false;
                    // _background is null only before the first passage, so the shared media is
                    // created once and reused.
                    if (_background == null)
                    {
                        InitializeCommonMedia();
                    }
                    // Builds the new passage's text each time, replacing the previous one.
                    SetUpPassage();
                    break;
                case 1:
                    _background.Location = Point.Origin;
                    _passageBackground.Location = new Point(0, 70);
                    _title.Location = new Point(40, 80);
                    _passage.Location = new Point(40, 130);
                    _check.Location = new Point(700, 500);
                    _readToMe.Location = new Point(40, 500);
                    break;
                case 2:
                    // The progress dots and the title audio belong only to the first passage.
                    // Later passages go straight to the read-or-begin instruction.
                    if (_timeThru == 0)
                    {
                        _progressDots.Initialize();
                        _progressDots.CenterOnScreenAtY(570);
                    }
                    break;
                case 3:
                    if (_timeThru == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_titleAudio));
                    }
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_readOrBeginAudio));
                    break;
                case 5:
                    _readToMe.Enable();
                    _readToMe.Ungray();
                    EnableUserInput();
                    // Read to Me is usable at once, but the timer only sets _readToMeWaitOver once
                    // 3000 ms have passed.
                    _readToMeTimer = InitializeActivityTimer(ReadToMeWaitMs, (s, e) => _readToMeWaitOver = true, false);
                    _readToMeTimer.Start();
                    StateManager.GoToInteraction(IntroReadToMe);
                    break;
                case IntroReadToMe:
                    // Read to Me may be pressed for a while before the passage is started.
                    if (!_readToMeWaitOver)
                    {
                        // Repeats until the timer has fired. Then the interaction ends without
                        // repeating, which lets the state move on to IntroCheck.
                        StateManager.RepeatInteraction();
                    }
                    break;
                // Also entered from ReadPassageState after the passage has been read. From here,
                // pressing Check starts the sentence step.
                case IntroCheck:
                    _check.Enable();
                    _check.Ungray();
                    AudioManager.SetLastInstruction(_readOrBeginAudio);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reads the passage aloud line by line, then offers the check mark to begin.
        /// </summary>
        [State(States.ReadPassageState)]
        public void Read_State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Read to Me stays grayed after the reading, because returning to IntroCheck
                    // does not enable it again.
                    _readToMe.Disable();
                    _readToMe.Gray();
                    // Plays one narration clip per line, in order. For a passage of 3 lines as the
                    // second passage, these are "FF_<Dataset>_2_line1" to "line3", combined into
                    // one sequence that is waited for.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(
                        Passage.TheLines.Select((line, i) => InitializeAudio(PassageMediaName("line" + (i + 1)), AudioType.Narration)).ToArray())));
                    break;
                case 1:
                    // Goes back to the intro at IntroCheck, so setup, the audio and the timer are
                    // not repeated.
                    StateManager.GoToState(States.IntroState1, IntroCheck);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(States.FindSentenceState)]
        public void Sentence_State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _selectingSentence = true;
                    _readToMe.Disable();
                    _readToMe.Gray();
                    _check.Disable();
                    _check.Gray();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_findSentenceAudio));
                    break;
                case ChooseAgain:
                    _selectedSentence = null;
                    // Clears the earlier pick so Check needs a new selection. Check is enabled
                    // again only by the passage's ChoicePressed handler.
                    _passage.ClearSelections();
                    _passage.Enable();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(States.SelectMeaningState)]
        public void Meaning_State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _selectingSentence = false;
                    _passage.Disable();
                    // The passage is locked with the right sentence (Choices[0]) highlighted while
                    // the meaning is being chosen.
                    _passage.HighlightChoice(Passage.Choices[0], 1);
                    _check.Disable();
                    _check.Gray();
                    // Shuffles a copy, so Passage.Meanings[0] stays the right answer and only the
                    // on-screen order changes.
                    var meanings = new List<string>(Passage.Meanings);
                    meanings.Shuffle(RandomFactory);
                    _meanings = meanings.Select(CreateMeaning).ToArray();
                    break;
                case 1:
                    for (int i = 0; i < _meanings.Length; i++)
                    {
                        // Stacks the meanings 80 pixels apart at x 420: y is 140, 220, 300 and so
                        // on.
                        _meanings[i].Location = new Point(420, 140 + i * 80);
                        _meanings[i].Visible = true;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_findMeaningAudio));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(250));
                    break;
                case 4:
                    // IncorrectState jumps back to this step after a first miss, so there is no
                    // new shuffle or audio, and the grayed wrong meaning stays disabled.
                    EnableMeanings();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(States.CorrectState)]
        public void Correct_State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _check.Disable();
                    _check.Gray();
                    StateManager.WaitFor(AudioManager.Play(_correctAudio));
                    break;
                case 1:
                    // A right sentence leads on to the meaning step. A right meaning falls through
                    // to the next interaction, which scores the passage.
                    if (_selectingSentence)
                    {
                        StateManager.GoToState(States.SelectMeaningState);
                    }
                    break;
                case 2:
                    if (_timesIncorrect == 0)
                    {
                        _firstTryCorrect++;
                    }
                    _progressDots.SetStatus(_timesIncorrect == 0 ? ProgressStatus.Correct : ProgressStatus.Incorrect, _timeThru);
                    RewardManager.AddBoosterBit(_timesIncorrect == 0 ? BoosterBitColor.Gold : BoosterBitColor.Gray);
                    StateManager.GoToState(States.RevealPicState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// After a first miss the student chooses again; after more, the right answer is lit up
        /// and has to be chosen here.
        /// </summary>
        [State(States.IncorrectState)]
        public void Incorrect_State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _check.Disable();
                    _check.Gray();
                    StateManager.WaitFor(AudioManager.Play(_incorrectAudio));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tryAgainAudio));
                    break;
                case 2:
                    // The count covers both steps. One miss on the sentence and then one on the
                    // meaning makes 2, so the meaning's answer is shown at once.
                    if (_timesIncorrect < 2)
                    {
                        // A sentence miss goes back to ChooseAgain; a meaning miss goes back to
                        // interaction 4 of SelectMeaningState.
                        StateManager.GoToState(_selectingSentence ? States.FindSentenceState : States.SelectMeaningState,
                            _selectingSentence ? ChooseAgain : 4);
                        break;
                    }
                    if (_selectingSentence)
                    {
                        _selectedSentence = null;
                        _passage.ClearSelections();
                        // From the second miss on, the right sentence is highlighted in the text.
                        // The student still has to select it and press Check, which CheckPressed
                        // accepts in this state.
                        _passage.TextObject.HighlightText(Passage.Choices[0]);
                        _passage.Enable();
                    }
                    else
                    {
                        // Finds the right meaning by its text, since the shuffle changed the
                        // order. It keeps flashing until the next Check press stops it.
                        _meanings.First(m => m.GetText() == Passage.Meanings[0]).StartFlashing();
                        EnableMeanings();
                    }
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A passage's picture comes out one piece at a time as the pieces covering it are
        /// pressed.
        /// </summary>
        [State(States.RevealPicState)]
        public void Reveal_State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Disposes the meaning texts and hides earlier pictures, so only the new
                    // picture is under the pieces.
                    HidePassage();
                    var picture = InitializeGraphic(PassageMediaName("picture"), null, false, false);
                    picture.Location = new Point(200, 100);
                    _pictures.Add(picture);
                    for (int i = 0; i < NumberOfPicPieces; i++)
                    {
                        var piece = InitializeGraphic("FF_piece" + (i + 1), null, false, false);
                        // The pieces tile over the picture in rows of three. For example, i = 4
                        // gives column 1 and row 1, placed at (330, 250).
                        piece.Location = new Point(200 + (i % 3) * 130, 100 + (i / 3) * 150);
                        // Set above the picture so that it stays covered until every piece has
                        // been pressed.
                        piece.ZIndex = 10;
                        piece.Pressed += PicPiecePressed;
                        _picPieces.Add(piece);
                    }
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_revealAudio));
                    break;
                case 2:
                    foreach (var piece in _picPieces)
                    {
                        piece.Enable();
                    }
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(States.FinishState)]
        public void Fin_State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Opens on the most recent picture, that of the last passage.
                    _shownPicture = _pictures.Count - 1;
                    ShowPicture();
                    break;
                case 1:
                    // The arrows appear only with at least two passages; with one there is nothing
                    // to page to.
                    if (!test_individualizedPassages)
                    {
                        _leftArrow.Location = new Point(40, 250);
                        _rightArrow.Location = new Point(700, 250);
                        _leftArrow.Visible = true;
                        _rightArrow.Visible = true;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_finishAudio));
                    break;
                case 3:
                    // Reports first-try passages out of all passages, under the skill of the last
                    // passage. For example, 3 clean passages out of 4 are stored as {3, 4}.
                    SetPercentageScoresData(new Dictionary<string, short[]>
                    {
                        { Passage.Skill, new[] { (short)_firstTryCorrect, (short)_passages.Count } }
                    });
                    break;
                case 4:
                    if (!test_individualizedPassages)
                    {
                        _leftArrow.Enable();
                        _rightArrow.Enable();
                    }
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void InitializeCommonMedia()
        {
            _background = InitializeGraphic("FF_background");
            _passageBackground = InitializeGraphic("FF_passage_background");
            _check = InitializeGraphic("FF_check");
            // The highlight sprite is created with the check mark as its parent.
            _check.HighlightSprite = InitializeGraphic("FF_check_hi", _check);
            _check.Pressed += CheckPressed;
            _readToMe = InitializeGraphic("FF_read_to_me");
            // Pressing Read to Me jumps to ReadPassageState from whichever state is running. This
            // is only reachable while the button is enabled in the intro.
            _readToMe.Pressed += (s, e) => StateManager.GoToState(States.ReadPassageState);
            _leftArrow = InitializeGraphic("FF_arrow_left");
            _leftArrow.Visible = false;
            _leftArrow.Pressed += (s, e) => TurnPicture(-1);
            _rightArrow = InitializeGraphic("FF_arrow_right");
            _rightArrow.Visible = false;
            _rightArrow.Pressed += (s, e) => TurnPicture(1);
            _title = InitializeText("", 30);
            _progressDots = _progressDotsFactory.Create(_passages.Count, 5);
            // The state waits until the progress dots have downloaded before it moves on.
            StateManager.WaitFor(_progressDots.Download());
            _titleAudio = InitializeAudio("FF_title", AudioType.Instruction);
            _readOrBeginAudio = InitializeAudio("FF_read_or_begin", AudioType.Instruction);
            _findSentenceAudio = InitializeAudio("FF_find_sentence", AudioType.Instruction);
            _findMeaningAudio = InitializeAudio("FF_find_meaning", AudioType.Instruction);
            _tryAgainAudio = InitializeAudio("FF_try_again", AudioType.Instruction);
            _revealAudio = InitializeAudio("FF_reveal_picture", AudioType.Instruction);
            _finishAudio = InitializeAudio("FF_finish", AudioType.Instruction);
            _correctAudio = InitializeAudio("FF_correct", AudioType.Sfx);
            _incorrectAudio = InitializeAudio("FF_incorrect", AudioType.Sfx);
        }

        private void SetUpPassage()
        {
            if (_passage != null)
            {
                // The previous passage's selectable text is disposed together with its
                // ChoicePressed handler, so handlers do not pile up across passages.
                _passage.Dispose();
            }
            _title.SetText(Passage.Title);
            _title.Visible = true;
            _passage = _selectableTextFactory.Create(Passage.Passage);
            _passage.TextObject.FontSize = 24;
            _passage.TextObject.WordWrap = true;
            _passage.TextObject.Width = 340;
            // Only one sentence can be selected at a time, and Toggle is turned on for pressing a
            // choice.
            _passage.MaxChoices = 1;
            _passage.Toggle = true;
            // Every candidate sentence becomes selectable. Choices[0] is the right one, and
            // CheckPressed compares against it.
            foreach (var choice in Passage.Choices)
            {
                _passage.AddChoice(choice);
            }
            _passage.ChoicePressed += (s, e) =>
            {
                _selectedSentence = e.ChoicePressed;
                _check.Enable();
                _check.Ungray();
            };
            // Everything stays locked until the intro or FindSentenceState enables it.
            _passage.Disable();
            _check.Disable();
            _check.Gray();
            _readToMe.Disable();
            _readToMe.Gray();
        }

        private IText CreateMeaning(string meaning)
        {
            var text = InitializeText(meaning, 24);
            text.WordWrap = true;
            text.Width = 340;
            text.Visible = false;
            // The bullet is created as a child of the text 30 pixels to its left, so it moves and
            // is disposed with the text. EnableMeanings reaches it as Children[0].
            var bullet = InitializeGraphic("FF_bullet", text);
            bullet.Location = new Point(-30, 0);
            text.Pressed += (s, e) => MeaningPressed(text);
            bullet.Pressed += (s, e) => MeaningPressed(text);
            return text;
        }

        private void EnableMeanings()
        {
            // Meanings grayed after a wrong pick are left disabled, so they cannot be chosen
            // again.
            foreach (var meaning in _meanings.Where(m => !m.IsGrayed))
            {
                meaning.Enable();
                meaning.Children[0].Enable();
            }
        }

        private void MeaningPressed(IText meaning)
        {
            foreach (var other in _meanings)
            {
                // Keeps a single meaning highlighted so that only the latest pick is judged.
                other.Unhighlight();
            }
            meaning.Highlight();
            _selectedMeaning = meaning;
            _check.Enable();
            _check.Ungray();
        }

        private void CheckPressed(object sender, PressEventArgs e)
        {
            var state = StateManager.State;
            // In the intro, Check means "begin". The Read to Me timer is stopped so it cannot set
            // its flag later.
            if (state == States.IntroState1)
            {
                _readToMeTimer.Stop();
                StateManager.GoToState(States.FindSentenceState);
                return;
            }
            // Presses outside the answering states are ignored. IncorrectState is included because
            // the student makes their pick there after the second miss.
            if (state != States.FindSentenceState && state != States.SelectMeaningState && state != States.IncorrectState)
            {
                return;
            }
            bool correct;
            if (_selectingSentence)
            {
                correct = _selectedSentence == Passage.Choices[0];
                _passage.Disable();
            }
            else
            {
                // Compares by text with Meanings[0]. If nothing is selected, the answer counts as
                // wrong.
                correct = _selectedMeaning != null && _selectedMeaning.GetText() == Passage.Meanings[0];
                foreach (var meaning in _meanings)
                {
                    meaning.Disable();
                    meaning.StopFlashing();
                }
                // The wrong meaning is grayed, which keeps EnableMeanings from turning it back on
                // when the student chooses again.
                if (!correct && _selectedMeaning != null)
                {
                    _selectedMeaning.Unhighlight();
                    _selectedMeaning.Gray();
                }
            }
            if (!correct)
            {
                _timesIncorrect++;
            }
            StateManager.GoToState(correct ? States.CorrectState : States.IncorrectState);
        }

        private void PicPiecePressed(object sender, PressEventArgs e)
        {
            var piece = (IGraphic)sender;
            // Each press removes one piece for good. The passage ends only when the last of the
            // six is gone.
            _picPieces.Remove(piece);
            piece.Dispose();
            if (_picPieces.Count > 0)
            {
                return;
            }
            // Input is turned off once the last piece is gone and before moving to the next
            // passage or the finish screen.
            DisableUserInput();
            _timeThru++;
            if (_timeThru < _passages.Count)
            {
                StateManager.GoToState(States.IntroState1);
            }
            else
            {
                // Sets the index back to the last passage, so Passage stays valid for Fin_State7,
                // which reads Passage.Skill.
                _timeThru = _passages.Count - 1;
                StateManager.GoToState(States.FinishState);
            }
        }

        private void HidePassage()
        {
            _passage.Visible = false;
            _title.Visible = false;
            foreach (var meaning in _meanings)
            {
                meaning.Dispose();
            }
            // The old texts are disposed and the array is reset to empty, so the next meaning step
            // and CheckPressed see no stale items.
            _meanings = new IText[0];
            foreach (var picture in _pictures)
            {
                picture.Visible = false;
            }
        }

        private void ShowPicture()
        {
            for (int i = 0; i < _pictures.Count; i++)
            {
                _pictures[i].Visible = i == _shownPicture;
            }
        }

        private void TurnPicture(int step)
        {
            // Wraps around at both ends. With 3 pictures, stepping -1 from 0 gives (0 - 1 + 3) % 3
            // = 2.
            _shownPicture = (_shownPicture + step + _pictures.Count) % _pictures.Count;
            ShowPicture();
        }

        private string PassageMediaName(string part)
        {
            // Media names contain the dataset and the passage's 1-based number. For example, the
            // second passage's picture is "FF_<Dataset>_2_picture".
            return string.Format("FF_{0}_{1}_{2}", Passage.Dataset, _timeThru + 1, part);
        }
    }
}
