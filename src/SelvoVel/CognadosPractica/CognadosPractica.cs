/*
 * Runs a four-question card-matching activity as a state machine. Each question shows a given word
 * on a top card and four face-down option cards. The user taps an option back to flip it and drags
 * its front onto the empty card spot. The drop is routed to a correct state or to one of two
 * incorrect states, and a first-try success is recorded per skill. After the fourth question a
 * summary screen shows every word pair in four tappable quadrants and hands the scores to
 * SetMasteryScoresData. The press handlers write _selectedOptionIndex and _clickedRectangle, and
 * the states read them. InitialSetUp must run before the cards are positioned, and CleanUp must
 * run before InitializeQuestionItems on every question after the first.
 */
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.CognadosPractica
{
    /// <summary>
    /// Each [State] method below runs one step per StateManager.Interaction value, starting from 0.
    /// Steps that pass events to StateManager.WaitFor hold the sequence until that audio or
    /// animation finishes. Interaction values with no case fall through to RepeatInteraction.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.None)]
    [ProductFeature(Product.Espanol)]
    public class CognadosPractica : Activity
    {
        /// <summary>
        /// Ids 1 to 7 form the main question flow. Ids 100 to 102 are short side states entered
        /// from the press handlers while the user is handling cards or the summary screen.
        /// </summary>
        protected const int SplashScreen = 1;
        protected const int FirstQuestion = 2;
        protected const int AdditionalQuestions = 3;
        protected const int FirstIncorrect = 4;
        protected const int SecondIncorrect = 5;
        protected const int Correct = 6;
        protected const int EndofActivity = 7;
        protected const int FlipCardState = 100;
        protected const int StartBlinkingState = 101;
        protected const int PlayEndCardAudio = 102;

        /// <summary>
        /// LargeTextSize is used for the summary-screen words and SmallTextSize for the words
        /// printed on the cards.
        /// </summary>
        private const int LargeTextSize = 44;
        private const int SmallTextSize = 28;
        /// <summary>
        /// Only the vertical position is fixed here; the horizontal position is computed as 400
        /// minus half the graphic's width, so a 200-wide graphic lands at x = 300.
        /// </summary>
        private const int TargetGraphicY = 250;
        /// <summary>
        /// Summary layout rows: in each half the Spanish word sits 50 px above the English word,
        /// and the icon sits below both.
        /// </summary>
        private const int SummaryTopEspRowY = 25;
        private const int SummaryTopEngRowY = 75;
        private const int SummaryBottomEspRowY = 280;
        private const int SummaryBottomEngRowY = 330;
        private const int SummaryTopIconY = 140;
        private const int SummaryBottomIconY = 395;
        /// <summary>
        /// Raised z-order for a card being dragged or animated so it draws above its neighbours;
        /// each state that raises it later puts it back to 0.
        /// </summary>
        private const int SelectedCardZIndex = 5;
        /// <summary>
        /// Four option slots. Several loops and fixed arrays in this class also assume exactly
        /// four, so changing this value alone is not enough.
        /// </summary>
        private const int NumOptions = 4;
        /// <summary>
        /// Duration in milliseconds of one half of a card flip. It is also the delay before the
        /// second half starts.
        /// </summary>
        private const int TileFlipTime = 200;
        /// <summary>
        /// The highlight frames sit about 10 px up and left of the card they surround; for example
        /// the top card is at (205, 46) and its frame at (195, 36).
        /// </summary>
        private readonly Point _topCardHighlightLocation = new Point(195, 36);
        /// <summary>
        /// Drop target for dragged cards. InitialSetUp builds a 175×140 hit rectangle at this
        /// point, and both correct and wrong drops animate the card here.
        /// </summary>
        private readonly Point _missingCardLocation = new Point(417, 46);
        private readonly Point _topCardLocation = new Point(205, 46);

        /// <summary>
        /// Home slots for option card i and its back, from left to right; every option card and
        /// every back returns to the slot matching its index.
        /// </summary>
        private readonly Point[] _bottomCardLocations = new[]
        {
            new Point(24, 305),
            new Point(215, 305),
            new Point(407, 305),
            new Point(598, 305)
        };
        /// <summary>
        /// Positions for back i during the first of four shuffle steps in FirstQuestion_State. The
        /// shuffle is only an animation: which slot holds the right answer is decided by _indexes.
        /// </summary>
        private readonly Point[] _bottomCardShuffle1 = new[]
        {
            new Point(215, 305),
            new Point(24, 305),
            new Point(598, 305),
            new Point(407, 305)
        };
        private readonly Point[] _bottomCardShuffle2 = new[]
        {
            new Point(407, 305),
            new Point(24, 305),
            new Point(598, 305),
            new Point(215, 305)
        };
        private readonly Point[] _bottomCardShuffle3 = new[]
        {
            new Point(598, 305),
            new Point(215, 305),
            new Point(407, 305),
            new Point(24, 305)
        };
        /// <summary>
        /// The final shuffle step equals _bottomCardLocations, so after shuffling each back is
        /// again at its own slot and lines up with its option card.
        /// </summary>
        private readonly Point[] _bottomCardShuffle4 = new[]
        {
            new Point(24, 305),
            new Point(215, 305),
            new Point(407, 305),
            new Point(598, 305)
        };
        private readonly Point _missingCardHiLocation = new Point(408, 36);
        /// <summary>
        /// Blinking highlight frames for each bottom slot, used once the second wrong answer has
        /// been given.
        /// </summary>
        private readonly Point[] _bottomCardHiLocations = new[]
        {
            new Point(14, 295),
            new Point(205, 295),
            new Point(397, 295),
            new Point(588, 295)
        };

        /// <summary>
        /// A permutation of the four slots. After Shuffle, element 0 is the slot of the target word
        /// and elements 1 to 3 are the slots of the three distractors.
        /// </summary>
        private readonly int[] _indexes = new[] {0, 1, 2, 3};

        /// <summary>
        /// _timeOutAudio is handed to SetLastInstruction so the instruction and the given word can
        /// be replayed; _topCardAudio is replaced for each question.
        /// </summary>
        private IAudio _splashScreenAudio, _incorrectSfx, _correctSfx, _instruct1, _instruct2, _topCardAudio;
        private AudioSequence _questionSequence, _timeOutAudio;
        private IGraphic _splashScreen, _background, _backgroundHi, _topCard, _topCardBack, _topCardHighlight;
        private IGraphic _summaryScreen, _targetGraphic, _missingCardHi;
        private IRectangleSprite _missingCard;
        /// <summary>
        /// _currQuestionNum is 0 before the first question and then counts from 1, so Questions is
        /// indexed with _currQuestionNum - 1. _numAttempts counts wrong drops on the current
        /// question. _selectedOptionIndex is set by the press handlers. _clickedRectangle is a
        /// summary quadrant from 0 to 3.
        /// </summary>
        private int _currQuestionNum, _numAttempts, _correctOptionIndex, _selectedOptionIndex, _clickedRectangle;
        private IText _topCardText;
        private List<IGraphic> _summaryScreenIcons;
        private List<IText> _summaryScreenTexts;

        /// <summary>
        /// Filled by DisplaySummaryScreen in the order top-left, top-right, bottom-left,
        /// bottom-right, which matches the pairs in _summaryScreenTexts.
        /// </summary>
        readonly List<IRectangleSprite> _clickableRectangles = new List<IRectangleSprite>();
        /// <summary>
        /// Parallel lists indexed by slot: the front, the back and the highlight frame of each
        /// option card.
        /// </summary>
        readonly List<IGraphic> _optionCards, _optionCardsBack, _optionCardsHi;
        readonly List<IText> _optionTexts;
        /// <summary>
        /// _optionAudios is rebuilt for each question in slot order. _endScreenAudios holds two
        /// entries per question, Spanish then English, aligned with _summaryScreenTexts.
        /// </summary>
        readonly List<IAudio> _optionAudios, _endScreenAudios;
        /// <summary>
        /// _instructionInProgress gates the top-card highlight in AudioManager_AudioStarted.
        /// _flippedOver records that SecondIncorrect_State turned the correct card face up itself.
        /// </summary>
        bool _instructionInProgress, _flippedOver;
        readonly CognadosPracticaDatasetData _datasetData;
        /// <summary>
        /// Maps each question's skill name to whether it was answered on the first try; questions
        /// that share a skill name overwrite each other's entry.
        /// </summary>
        readonly Dictionary<string, bool> _scoring;
        /// <summary>
        /// These protected getters give subclasses read-only access to the card lists and the
        /// question counters.
        /// </summary>
        protected IGraphic test_missingCardHi
        {
            get { return _missingCardHi; }
        }

        protected List<IGraphic> test_optionCardsBack
        {
            get { return _optionCardsBack; }
        }

        protected List<IGraphic> test_optionCards
        {
            get { return _optionCards; }
        }

        protected int test_currQuestionNum
        {
            get { return _currQuestionNum; }
        }

        protected int test_numAttempts
        {
            get { return _numAttempts; }
        }

        protected int test_correctOptionIndex
        {
            get { return _correctOptionIndex; }
        }

        protected int test_selectedOptionIndex
        {
            get { return _selectedOptionIndex; }
        }

        protected List<IRectangleSprite> test_clickableRectangles
        {
            get { return _clickableRectangles; }
        }

        public CognadosPractica(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // The lists are created empty; InitialSetUp and SplashScreen_State fill them with
            // exactly NumOptions entries.
            _endScreenAudios = new List<IAudio>();
            _optionCards = new List<IGraphic>();
            _optionTexts = new List<IText>();
            _optionAudios = new List<IAudio>();
            _optionCardsBack = new List<IGraphic>();
            _optionCardsHi = new List<IGraphic>();

            // The question set is loaded once, here, from the current DataSet; each question
            // supplies the given word, the target word, three distractors and a skill name.
            var dataProvider = new CognadosPracticaDataProvider(DynamicDataProvider);
            _datasetData = dataProvider.GetDatasetData(DataSet);
            _scoring = new Dictionary<string, bool>();
        }

        [State(SplashScreen)]
        public void SplashScreen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The splash audio is loaded as mandatory; the backgrounds are only created
                    // here and are not placed until FirstQuestion_State.
                    _splashScreenAudio = InitializeAudio("splashscreenAudio", AudioType.Espanol,
                        AudioRequirement.Mandatory);
                    _splashScreen = InitializeGraphic("splashscreen");
                    _background = InitializeGraphic("background");
                    _backgroundHi = InitializeGraphic("background_hi");
                    _splashScreen.Location = Point.Origin;
                    break;
                case 1:
                    // InitialSetUp creates the option cards, and the next step positions them, so
                    // it must run first.
                    InitialSetUp();
                    StateManager.WaitFor(AudioManager.Play(_splashScreenAudio));
                    break;
                case 2:
                    // The option cards start hidden at their slots, and one empty text is created
                    // per slot; InitializeQuestionItems fills in the words later.
                    for (var z = 0; z < NumOptions; z++)
                    {
                        _optionCards[z].Location = _bottomCardLocations[z];
                        _optionCards[z].Visible = false;
                        _optionTexts.Add(InitializeText("", SmallTextSize));
                        _optionTexts[z].FontFamily = FontFamily.Comic;
                    }
                    // The top card text is also created empty here and is given its word by
                    // InitializeQuestionItems.
                    _topCardText = InitializeText("", SmallTextSize);
                    _topCardText.FontFamily = FontFamily.Comic;
                    _topCard.Location = _topCardLocation;
                    _topCard.Visible = false;
                    StateManager.GoToState(FirstQuestion);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FirstQuestion)]
        public void FirstQuestion_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _background.Location = Point.Origin;
                    _backgroundHi.Location = Point.Origin;
                    _backgroundHi.Visible = false;
                    // The splash graphic is no longer needed once the game board is shown.
                    _splashScreen.Dispose();
                    _instruct1 = InitializeAudio("instruct1");
                    _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.Sfx, AudioRequirement.Mandatory);
                    _correctSfx = InitializeAudio("correctSfx", AudioType.Sfx, AudioRequirement.Mandatory);
                    // The top card text is parented to the top card's highlight sprite before
                    // InitializeQuestionItems centres it on that parent.
                    _topCardText.ChangeParentTo(_topCard.HighlightSprite, false);
                    // The backs are shown in their home slots and cover the hidden fronts until a
                    // back is tapped and flipped.
                    for (var i = 0; i < 4; i++)
                    {
                        _optionCardsBack[i].Visible = true;
                        _optionCardsBack[i].Location = _bottomCardLocations[i];
                    }
                    _topCardBack.Location = _topCardLocation;
                    // InitializeQuestionItems advances _currQuestionNum to 1 and sets up the
                    // words, colours and audio that the next step's sequences need.
                    InitializeQuestionItems();
                    break;
                case 1:
                    _instruct2 = InitializeAudio("instruct2");
                    // Built after InitializeQuestionItems because it needs the given-word audio
                    // for this question.
                    _timeOutAudio = InitializeAudioSequence(_instruct2, _topCardAudio);
                    // Centred horizontally on x = 400 and hidden through opacity 0; Correct_State
                    // fades it in.
                    _targetGraphic.Location = new Point(400 - _targetGraphic.Width / 2, TargetGraphicY);
                    _targetGraphic.Opacity = 0;
                    var instruct3Audio = InitializeAudio("instruct3");
                    _questionSequence = InitializeAudioSequence(_instruct2, _topCardAudio, instruct3Audio);
                    // Flattening the top card to height 0 lets TurnCardForward grow it back to its
                    // natural height during the flip.
                    _topCard.ResizeTo(_topCard.NaturalWidth, 0);
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    // Waits for the flip animation of the top card. TurnCardForward returns no
                    // events if the back is already hidden.
                    StateManager.WaitFor(TurnCardForward(_topCard, _topCardBack, _topCardText));
                    break;
                case 3:
                    // After the flip the back stays collapsed, so it is hidden to leave only the
                    // front.
                    _topCardBack.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_topCardAudio));
                    break;
                case 4:
                    // The question sequence is started without waiting, so it plays while the
                    // backs are shuffled.
                    AudioManager.Play(_questionSequence);
                    for (var z = 0; z < NumOptions; z++)
                    {
                        // The backs move to new positions on each of the next four steps, 500 ms
                        // per move, except 700 ms on the third step.
                        StateManager.WaitFor(_optionCardsBack[z].MoveTo(_bottomCardShuffle1[z], 500));
                    }
                    break;
                case 5:
                    for (var z = 0; z < NumOptions; z++)
                    {
                        StateManager.WaitFor(_optionCardsBack[z].MoveTo(_bottomCardShuffle2[z], 500));
                    }
                    break;
                case 6:
                    for (var z = 0; z < NumOptions; z++)
                    {
                        StateManager.WaitFor(_optionCardsBack[z].MoveTo(_bottomCardShuffle3[z], 700));
                    }
                    break;
                case 7:
                    for (var z = 0; z < NumOptions; z++)
                    {
                        StateManager.WaitFor(_optionCardsBack[z].MoveTo(_bottomCardShuffle4[z], 500));
                        // The fronts are flattened to height 0 here so that TurnCardForward can
                        // expand each one when its back is tapped.
                        _optionCards[z].ResizeTo(_optionCards[z].NaturalWidth, 0);
                    }
                    break;
                case 8:
                    // From here on, the instruction and the given word are the audio replayed as
                    // the last instruction.
                    AudioManager.SetLastInstruction(_timeOutAudio);
                    break;
                case 9:
                    // Input opens only now. Dragging is enabled on the fronts, the backs accept
                    // taps to flip, and the top card accepts taps to replay its word.
                    EnableUserInput(15000, false);
                    for (var z = 0; z < NumOptions; z++)
                    {
                        _optionCards[z].Dragging.IsEnabled = true;
                        _optionCardsBack[z].Enable();
                    }
                    _topCard.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AdditionalQuestions)]
        public void AdditionalQuestions_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // CleanUp disposes the previous question's target graphic and audio and
                    // empties _optionAudios, which InitializeQuestionItems then refills.
                    CleanUp();
                    var instruct2 = InitializeAudio("instruct2");
                    // This sequence replaces the previous question's sequence;
                    // FirstIncorrect_State and SecondIncorrect_State build their own.
                    _questionSequence = InitializeAudioSequence(instruct2);
                    // Every face-up option card is turned back, and the step waits for these
                    // flips. Cards whose back is still visible produce no events and are skipped.
                    for (var i = 0; i < _optionCards.Count; i++)
                    {
                        StateManager.WaitFor(TurnCardBack(_optionCards[i], _optionCardsBack[i], _optionTexts[i]));
                    }
                    // The top card is also turned back, but its events are not waited on.
                    TurnCardBack(_topCard, _topCardBack, _topCardText);
                    break;
                case 1:
                    // The card that was answered correctly is raised above the others while its
                    // back is moved home in the next step.
                    _optionCards[_selectedOptionIndex].ZIndex = SelectedCardZIndex;
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    // TurnCardBack places a back where its front was, so the correct card's back
                    // is still on the empty card spot. It slides back to its slot here, and the
                    // flattened front is repositioned from the back's location the next time it is
                    // flipped.
                    StateManager.WaitFor(
                        _optionCardsBack[_correctOptionIndex].MoveTo(
                            _bottomCardLocations[_correctOptionIndex], 500));
                    break;
                case 3:
                    _optionCards[_selectedOptionIndex].ZIndex = 0;
                    // Advances to the next question, reshuffles the slots and resets _numAttempts
                    // to 0.
                    InitializeQuestionItems();
                    break;
                case 4:
                    _instruct2 = InitializeAudio("instruct2");
                    // Rebuilt because InitializeQuestionItems loaded a new given-word audio.
                    _timeOutAudio = InitializeAudioSequence(_instruct2, _topCardAudio);
                    _targetGraphic.Location = new Point(400 - _targetGraphic.Width / 2, TargetGraphicY);
                    _targetGraphic.Opacity = 0;
                    break;
                case 5:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 6:
                    // The top card is turned face up to show the new given word.
                    StateManager.WaitFor(TurnCardForward(_topCard, _topCardBack, _topCardText));
                    break;
                case 7:
                    _topCardBack.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_topCardAudio));
                    // The given word plays and the timeout sequence is set before input is
                    // reopened.
                    AudioManager.SetLastInstruction(_timeOutAudio);
                    break;
                case 8:
                    // Input is reopened in the same way as the last step of FirstQuestion_State.
                    EnableUserInput(15000, false);
                    for (var z = 0; z < NumOptions; z++)
                    {
                        _optionCards[z].Dragging.IsEnabled = true;
                        _optionCardsBack[z].Enable();
                    }
                    _topCard.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FirstIncorrect)]
        public void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // _numAttempts goes from 0 to 1, so the next wrong drop is sent to
                    // SecondIncorrect_State by CardOnPressEnded.
                    _numAttempts++;
                    _instruct1 = InitializeAudio("instruct4");
                    // The retry prompt is followed by the given word again.
                    _questionSequence = InitializeAudioSequence(_instruct1, _topCardAudio);
                    // The dropped card first snaps onto the empty spot and is then sent back to
                    // its slot in a later step.
                    StateManager.WaitFor(
                        _optionCards[_selectedOptionIndex].MoveTo(_missingCardLocation, 300));
                    break;
                case 1:
                    // A short pause of one flip time holds the card on the spot before the error
                    // sound.
                    StateManager.WaitFor(Delay(TileFlipTime));
                    break;
                case 2:
                    // The error sound plays at half volume while the card slides back over 500 ms.
                    AudioManager.PlaySfx(_incorrectSfx, 0.5f);
                    StateManager.WaitFor(
                        _optionCards[_selectedOptionIndex].MoveTo(_bottomCardLocations[_selectedOptionIndex],
                            500));
                    break;
                case 3:
                    _optionCards[_selectedOptionIndex].ZIndex = 0;
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    // The wrong card is greyed, its text turned light grey and the card disabled,
                    // so it cannot be dragged again for this question.
                    _optionCards[_selectedOptionIndex].Gray();
                    _optionTexts[_selectedOptionIndex].SetColor(191, 191, 191);
                    _optionCards[_selectedOptionIndex].Disable();
                    // The retry prompt plays to the end before input is reopened in the next step.
                    StateManager.WaitFor(AudioManager.Play(_questionSequence));
                    break;
                case 5:
                    // The timeout audio is restored as the last instruction, and input reopens.
                    AudioManager.SetLastInstruction(_timeOutAudio);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // _numAttempts becomes 2 or more. Values above 1 make the press handlers and
                    // StartBlinking_State manage the blinking highlight on the correct card.
                    _numAttempts++;
                    _instruct1 = InitializeAudio("instruct5");
                    // The sequence starts with the correct option's own audio, so the answer is
                    // spoken before the prompt and the given word.
                    _questionSequence = InitializeAudioSequence(_optionAudios[_correctOptionIndex], _instruct1, _topCardAudio);
                    StateManager.WaitFor(
                        _optionCards[_selectedOptionIndex].MoveTo(_missingCardLocation, 300));
                    break;
                case 1:
                    AudioManager.PlaySfx(_incorrectSfx, 0.5f);
                    StateManager.WaitFor(
                        _optionCards[_selectedOptionIndex].MoveTo(
                            _bottomCardLocations[_selectedOptionIndex], 500));
                    break;
                case 2:
                    _optionCards[_selectedOptionIndex].ZIndex = 0;
                    // Unlike the first wrong answer, this card is greyed but not disabled; the
                    // next steps disable it along with the other wrong cards.
                    _optionCards[_selectedOptionIndex].Gray();
                    _optionTexts[_selectedOptionIndex].SetColor(191, 191, 191);
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    // If the correct card is still face down, it is flipped face up here so the
                    // user can drag it.
                    if (_optionCardsBack[_correctOptionIndex].Visible)
                    {
                        StateManager.WaitFor(TurnCardForward(_optionCards[_correctOptionIndex],
                                _optionCardsBack[_correctOptionIndex], _optionTexts[_correctOptionIndex]));
                        _flippedOver = true;
                    }
                    break;
                case 4:
                    // When this state did the flip, it finishes the job the same way
                    // FlipCard_State does: it hides the back and reparents and centres the text on
                    // the front.
                    if (_flippedOver)
                    {
                        _optionCardsBack[_correctOptionIndex].Visible = false;
                        _optionTexts[_correctOptionIndex].ChangeParentTo(_optionCards[_correctOptionIndex], false);
                        _optionTexts[_correctOptionIndex].CenterOnParent();
                    }
                    AudioManager.Play(_questionSequence);
                    break;
                case 5:
                    // The correct card's frame blinks; CardOnPressBegan stops it on pickup, and
                    // StartBlinking_State restarts it if the card is dropped outside the spot.
                    _optionCardsHi[_correctOptionIndex].Visible = true;
                    _optionCardsHi[_correctOptionIndex].StartBlinking();
                    // Every other slot's back and front are disabled and only the correct front
                    // stays enabled, so the correct card is the only one left to drag.
                    for (var i = 0; i < _optionCards.Count; i++)
                    {
                        if (i != _correctOptionIndex)
                        {
                            _optionCardsBack[i].Disable();
                            _optionCards[i].Disable();
                        }
                        else
                        {
                            _optionCards[i].Enable();
                        }
                    }
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Scoring is recorded only here, so a question counts as mastered only when no
                    // wrong drop came first; for example, one wrong drop gives _numAttempts 1 and
                    // records false.
                    if (_numAttempts == 0)
                    {
                        _scoring[_datasetData.Questions[_currQuestionNum - 1].SkillName] = true;
                    }
                    else
                    {
                        _scoring[_datasetData.Questions[_currQuestionNum - 1].SkillName] = false;
                    }
                    DisableUserInput();
                    // The card snaps onto the empty spot before the success sound.
                    StateManager.WaitFor(
                        _optionCards[_selectedOptionIndex].MoveTo(_missingCardLocation, 300));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f));
                    break;
                case 2:
                    // The other three slots fade out completely, leaving the top card and the
                    // answer beside the target graphic as it fades in.
                    for (var i = 0; i < _optionCards.Count; i++)
                    {
                        if (i != _correctOptionIndex)
                        {
                            _optionCardsBack[i].FadeOut(500);
                            _optionCards[i].FadeOut(500);
                            _optionTexts[i].FadeOut(500);
                        }
                    }
                    // The step waits for the target graphic's 500 ms fade-in.
                    StateManager.WaitFor(_targetGraphic.FadeIn(500));
                    break;
                case 3:
                    _optionCards[_selectedOptionIndex].ZIndex = 0;
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    // The top card's frame is shown while its word plays and is then moved to the
                    // answer card while the answer's audio plays.
                    _topCardHighlight.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_topCardAudio));
                    break;
                case 5:
                    _topCardHighlight.Visible = false;
                    _missingCardHi.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_optionAudios[_correctOptionIndex]));
                    break;
                case 6:
                    _missingCardHi.Visible = false;
                    StateManager.WaitFor(Delay(500));
                    break;
                case 7:
                    // Cards the user had flipped face up come back as front, text and back. The
                    // correct slot and cards still face down bring back only the back.
                    for (var i = 0; i < _optionCards.Count; i++)
                    {
                        if (i != _correctOptionIndex && !_optionCardsBack[i].Visible)
                        {
                            _optionCards[i].FadeIn(500);
                            _optionTexts[i].FadeIn(500);
                            _optionCardsBack[i].FadeIn(500);
                        }
                        else
                        {
                            _optionCardsBack[i].FadeIn(500);
                        }
                    }
                    StateManager.WaitFor(_targetGraphic.FadeOut(500));
                    break;
                case 8:
                    // The answered card is raised again so it stays on top while
                    // AdditionalQuestions_State turns the cards back and moves its back home.
                    _optionCards[_selectedOptionIndex].ZIndex = SelectedCardZIndex;
                    break;
                case 9:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 10:
                    // After question 4, 4 < 4 is false, so the activity ends; earlier questions
                    // loop through AdditionalQuestions_State.
                    StateManager.GoToState(_currQuestionNum < 4 ? AdditionalQuestions : EndofActivity);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndofActivity)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The summary texts and audio are built from every question in the data set,
                    // before any of them are shown.
                    _summaryScreen = InitializeGraphic("summaryScreen");
                    SetUpSummaryScreen();
                    DisableUserInput();
                    _instruct1 = InitializeAudio("instruct6", AudioType.Espanol, AudioRequirement.Mandatory);
                    _instruct2 = InitializeAudio("letsGo", AudioType.Espanol, AudioRequirement.Mandatory);
                    break;
                case 1:
                    // The first-try results are handed on before the summary appears.
                    SetMasteryScoresData(_scoring);
                    _summaryScreen.Location = Point.Origin;
                    // The card texts and the top card are disposed, and the answer card of the
                    // last question is hidden, so only the summary remains on screen.
                    foreach (var item in _optionTexts)
                    {
                        item.Dispose();
                    }
                    _topCard.Dispose();
                    // The correct card of the last question is still on the empty spot, so it is
                    // hidden explicitly.
                    _optionCards[_correctOptionIndex].Visible = false;
                    DisplaySummaryScreen();
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 2:
                    // The option fronts and backs are disposed only after the summary audio has
                    // finished.
                    foreach (var item in _optionCards)
                    {
                        item.Dispose();
                    }
                    foreach (var item in _optionCardsBack)
                    {
                        item.Dispose();
                    }
                    foreach (var item in _clickableRectangles)
                    {
                        item.Enable();
                    }
                    // The summary quadrants are enabled and the LetsGo button is turned on. The
                    // letsGo audio then makes the button flash through AudioManager_AudioStarted.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);
                    EnableUserInput(15000, false);
                    AudioManager.PlayInstruction(_instruct2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FlipCardState)]
        public void FlipCard_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is blocked during the flip, so a second tap cannot start another flip
                    // on top of this one.
                    UserInput.Disable();
                    // Flips the tapped slot. BackOfCardOnPressBegan has already set
                    // _selectedOptionIndex and started that slot's audio.
                    StateManager.WaitFor(TurnCardForward(_optionCards[_selectedOptionIndex], _optionCardsBack[_selectedOptionIndex], _optionTexts[_selectedOptionIndex]));
                    break;
                case 1:
                    // TurnCardForward disables the front and leaves the collapsed back in place.
                    // This step hides the back, enables the front for dragging and moves the text
                    // onto the card.
                    _optionCardsBack[_selectedOptionIndex].Visible = false;
                    _optionCards[_selectedOptionIndex].Enable();
                    _optionTexts[_selectedOptionIndex].ChangeParentTo(_optionCards[_selectedOptionIndex], false);
                    // The -2 horizontal offset matches the text position that TurnCardForward used
                    // during the flip, so the word does not jump.
                    _optionTexts[_selectedOptionIndex].Location = new Point(-2, 0);
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(StartBlinkingState)]
        public void StartBlinking_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A card dropped anywhere other than the empty spot is animated back to its
                    // slot over 200 ms while input is blocked.
                    UserInput.Disable();
                    StateManager.WaitFor(_optionCards[_selectedOptionIndex].MoveTo(_bottomCardLocations[_selectedOptionIndex], 200));
                    break;
                case 1:
                    _optionCards[_selectedOptionIndex].ZIndex = 0;
                    // After the second wrong answer, the blinking frame that CardOnPressBegan hid
                    // is shown and started again.
                    if (_numAttempts > 1)
                    {
                        _optionCardsHi[_selectedOptionIndex].Visible = true;
                        _optionCardsHi[_selectedOptionIndex].StartBlinking();
                    }
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayEndCardAudio)]
        public void PlayCardAudio_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    // Quadrant i owns texts and audio entries 2i (Spanish) and 2i+1 (English);
                    // quadrant 2, for example, uses entries 4 and 5. The Spanish word is
                    // highlighted while its audio plays.
                    _summaryScreenTexts[(_clickedRectangle*2)].SetColor(155, 187, 89);
                    StateManager.WaitFor(AudioManager.Play(_endScreenAudios[_clickedRectangle*2]));
                    break;
                case 1:
                    // The Spanish word returns to the colour that SetUpSummaryScreen gave it, and
                    // the English word is highlighted while its audio plays.
                    _summaryScreenTexts[(_clickedRectangle*2)].SetColor(182, 34, 191);
                    _summaryScreenTexts[(_clickedRectangle*2) + 1].SetColor(155, 187, 89);
                    StateManager.WaitFor(AudioManager.Play(_endScreenAudios[(_clickedRectangle*2) + 1]));
                    break;
                case 2:
                    // The English word gets back its original colour, and input reopens for
                    // another quadrant.
                    _summaryScreenTexts[(_clickedRectangle*2) + 1].SetColor(0, 160, 219);
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This method is called when a user releases the pointer after dragging a card
        /// </summary>
        /// <param name="sender"> the card that has been dropped</param>
        /// <param name="pressEventArgs"></param>
        private void CardOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            // The card is looked up by _selectedOptionIndex, set by CardOnPressBegan, rather than
            // from the sender.
            var draggedCard = _optionCards[_selectedOptionIndex];
            // A drop counts as an answer only if the card's bounds overlap the 175×140 hit
            // rectangle at the empty spot.
            if (draggedCard != null && draggedCard.IsCollidingWith(_missingCard))
            {
                if (_selectedOptionIndex != _correctOptionIndex)
                {
                    // The number of wrong drops so far chooses the state: 0 goes to
                    // FirstIncorrect, and any higher count goes to SecondIncorrect.
                    StateManager.GoToState(_numAttempts < 1 ? FirstIncorrect : SecondIncorrect);
                    return;
                }
                StateManager.GoToState(Correct);
                return;
            }
            // A drop that misses the spot sends the card home through StartBlinkingState.
            if (draggedCard != null)
            {
                StateManager.GoToState(StartBlinkingState);
            }
        }

        /// <summary>
        /// This method is called when the back of a card is started being touched
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pressEventArgs"></param>
        private void BackOfCardOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // The tapped back is matched by reference against the list to find its slot; a sender
            // that is not in the list does nothing.
            var card = sender as IGraphic;
            for (var i = 0; i < _optionCardsBack.Count; i++)
            {
                if (card == _optionCardsBack[i])
                {
                    _selectedOptionIndex = i;
                    // The option's audio starts without waiting, so the word is spoken while
                    // FlipCardState turns the card.
                    AudioManager.Play(_optionAudios[i]);
                    StateManager.GoToState(FlipCardState);
                    return;
                }
            }
        }

        /// <summary>
        /// This method is called when a card is started being dragged
        /// </summary>
        /// <param name="sender">the card</param>
        /// <param name="pressEventArgs"></param>
        private void CardOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // The front is matched by reference to find its slot, which CardOnPressEnded then
            // relies on when the card is released.
            var card = sender as IGraphic;
            for (var i = 0; i < _optionCards.Count; i++)
            {
                if (card == _optionCards[i])
                {
                    _selectedOptionIndex = i;
                    // Raised so the dragged card passes over the other cards.
                    _optionCards[_selectedOptionIndex].ZIndex = SelectedCardZIndex;
                    // A blinking highlight exists only after the second wrong answer, so it is
                    // stopped and hidden while the card is held.
                    if (_numAttempts > 1)
                    {
                        _optionCardsHi[_selectedOptionIndex].StopBlinking();
                        _optionCardsHi[_selectedOptionIndex].Visible = false;
                    }
                    // The option's word is spoken each time the card is picked up.
                    AudioManager.Play(_optionAudios[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// This method is called when the top card is started being touched
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pressEventArgs"></param>
        private void TopCardOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Tapping the top card replays the current given word without changing state.
            AudioManager.Play(_topCardAudio);
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Handlers are chosen by audio name. instruct3 makes the background highlight blink,
            // letsGo makes the LetsGo button flash, and each given word shows the top card frame.
            switch (e.Audio.AudioName)
            {
                case "letsGo":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                case "instruct3":
                    _backgroundHi.Visible = true;
                    _backgroundHi.StartBlinking();
                    break;
                // The four givenWord cases correspond to questions 1 to 4. The frame is shown only
                // while _instructionInProgress is set, which InitializeQuestionItems does.
                case "givenWord_1":
                    if (_instructionInProgress) _topCardHighlight.Visible = true;
                    break;
                case "givenWord_2":
                    if (_instructionInProgress) _topCardHighlight.Visible = true;
                    break;
                case "givenWord_3":
                    if (_instructionInProgress) _topCardHighlight.Visible = true;
                    break;
                case "givenWord_4":
                    if (_instructionInProgress) _topCardHighlight.Visible = true;
                    break;
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Each stop handler undoes the matching start handler, so the highlight or flashing
            // lasts exactly as long as its audio.
            switch (e.Audio.AudioName)
            {
                case "letsGo":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
                case "instruct3":
                    _backgroundHi.StopBlinking();
                    _backgroundHi.Visible = false;
                    break;
                case "givenWord_1":
                    _topCardHighlight.Visible = false;
                    break;
                case "givenWord_2":
                    _topCardHighlight.Visible = false;
                    break;
                case "givenWord_3":
                    _topCardHighlight.Visible = false;
                    break;
                case "givenWord_4":
                    _topCardHighlight.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// This method displays the summary screen by placing all the icons and words in the needed spot
        /// </summary>
        private void DisplaySummaryScreen()
        {
            // Each half of the screen is treated as a 300 px column starting at x 90 or 410, and
            // items are centred in it; for example, an icon 100 px wide lands at 90 + (150 - 50) =
            // 190. This layout indexes four icons and eight texts, so the data set needs at least
            // four questions.
            _summaryScreenIcons[0].Location = new Point(90 + (150 - _summaryScreenIcons[0].Width / 2), SummaryTopIconY);
            _summaryScreenIcons[1].Location = new Point(410 + (150 - _summaryScreenIcons[1].Width / 2), SummaryTopIconY);
            _summaryScreenIcons[2].Location = new Point(90 + (150 - _summaryScreenIcons[2].Width / 2), SummaryBottomIconY);
            _summaryScreenIcons[3].Location = new Point(410 + (150 - _summaryScreenIcons[3].Width / 2), SummaryBottomIconY);
            _summaryScreenTexts[0].Location = new Point(90 + (150 - _summaryScreenTexts[0].Width / 2), SummaryTopEspRowY);
            _summaryScreenTexts[1].Location = new Point(90 + (150 - _summaryScreenTexts[1].Width / 2), SummaryTopEngRowY);
            _summaryScreenTexts[2].Location = new Point(410 + (150 - _summaryScreenTexts[2].Width / 2), SummaryTopEspRowY);
            _summaryScreenTexts[3].Location = new Point(410 + (150 - _summaryScreenTexts[3].Width / 2), SummaryTopEngRowY);
            _summaryScreenTexts[4].Location = new Point(90 + (150 - _summaryScreenTexts[4].Width / 2), SummaryBottomEspRowY);
            _summaryScreenTexts[5].Location = new Point(90 + (150 - _summaryScreenTexts[5].Width / 2), SummaryBottomEngRowY);
            _summaryScreenTexts[6].Location = new Point(410 + (150 - _summaryScreenTexts[6].Width / 2), SummaryBottomEspRowY);
            _summaryScreenTexts[7].Location = new Point(410 + (150 - _summaryScreenTexts[7].Width / 2), SummaryBottomEngRowY);

            // The tap areas cover the same four quadrants and are added in the same order as the
            // text pairs, so list index i selects texts 2i and 2i+1.
            var clickableRectangle = InitializeRectangleSprite(new Rect(90, 18, 303, 230));
            _clickableRectangles.Add(clickableRectangle);
            clickableRectangle = InitializeRectangleSprite(new Rect(410, 18, 303, 230));
            _clickableRectangles.Add(clickableRectangle);
            clickableRectangle = InitializeRectangleSprite(new Rect(90, 268, 303, 230));
            _clickableRectangles.Add(clickableRectangle);
            clickableRectangle = InitializeRectangleSprite(new Rect(410, 268, 303, 230));
            _clickableRectangles.Add(clickableRectangle);
            // All quadrants share one handler, which finds the quadrant by its position in the
            // list.
            foreach (var item in _clickableRectangles)
            {
                item.PressBegan += ClickableRectangleOnPressBegan;
            }
        }

        /// <summary>
        /// This method is called when a user has touched/clicked one of the rectangles in the summary slide. It determines which rectangle
        /// has been touched and play the rectangle's audio
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pressEventArgs"></param>
        private void ClickableRectangleOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // The quadrant is found by reference; its index is stored before
            // PlayEndCardAudio_State reads it.
            for (var i = 0; i < _clickableRectangles.Count; i++)
            {
                if (sender as IRectangleSprite == _clickableRectangles[i])
                {
                    _clickedRectangle = i;
                    StateManager.GoToState(PlayEndCardAudio);
                    return;
                }
            }
        }

        /// <summary>
        /// This method sets up the summary screen, adding all the icons and text that will be displayed when the summary screen is shown.
        /// </summary>
        private void SetUpSummaryScreen()
        {
            // Builds one icon, two texts and two audio entries for each question, in question
            // order.
            _summaryScreenIcons = new List<IGraphic>();
            _summaryScreenTexts = new List<IText>();
            for (var i = 0; i < _datasetData.Questions.Count; i++)
            {
                _summaryScreenIcons.Add(InitializeGraphic("targetGraphicSmall_" + (i + 1)));
                IText espText, engText;
                // Spanish is always listed first. When the given word is Spanish it goes in the
                // Spanish row; otherwise the target word does.
                if (_datasetData.Questions[i].IsGivenWordSpanish)
                {
                    espText = InitializeText(_datasetData.Questions[i].GivenWord, LargeTextSize);
                    engText = InitializeText(_datasetData.Questions[i].TargetWord, LargeTextSize);
                }
                else
                {
                    espText = InitializeText(_datasetData.Questions[i].TargetWord, LargeTextSize);
                    engText = InitializeText(_datasetData.Questions[i].GivenWord, LargeTextSize);
                }
                // Spanish words are coloured the same as in InitializeQuestionItems and English
                // words the same way, so both screens use one colour per language.
                espText.SetColor(new Color(182, 34, 191));
                engText.SetColor(new Color(0, 160, 219));
                _summaryScreenTexts.Add(espText);
                _summaryScreenTexts.Add(engText);
                IAudio espAudio, engAudio;
                // The audio order follows the same Spanish-first rule as the texts, so
                // _endScreenAudios[2i] always matches _summaryScreenTexts[2i].
                if (_datasetData.Questions[i].IsGivenWordSpanish)
                {
                    espAudio = InitializeAudio("givenWord_" + (i + 1), AudioType.Espanol, AudioRequirement.Mandatory);
                    engAudio = InitializeAudio("targetAudio_" + (i + 1), AudioType.Espanol, AudioRequirement.Mandatory);
                }
                else
                {
                    engAudio = InitializeAudio("givenWord_" + (i + 1), AudioType.Espanol, AudioRequirement.Mandatory);
                    espAudio = InitializeAudio("targetAudio_" + (i + 1), AudioType.Espanol, AudioRequirement.Mandatory);
                }
                _endScreenAudios.Add(espAudio);
                _endScreenAudios.Add(engAudio);
            }
        }

        /// <summary>
        /// This methods destroys the target graphic, top card audio and option cards audio. Removes the option's texts from their card parents. If a card
        /// is faded out it makes the card visible again
        /// </summary>
        private void CleanUp()
        {
            // The previous question's target graphic and given-word audio are disposed before
            // InitializeQuestionItems loads new ones.
            _targetGraphic.Dispose();
            _topCardAudio.Dispose();
            for (var i = 0; i < NumOptions; i++)
            {
                // The text is detached from its card, so it no longer follows the front while the
                // front is flipped and moved.
                _optionCards[i].RemoveChild(_optionTexts[i]);
                // Cards that Correct_State faded out and did not fade back in have opacity 0. A 1
                // ms fade-in restores them before the next question.
                if (_optionCards[i].Opacity == 0)
                {
                    _optionCards[i].FadeIn(1);
                }
                _optionAudios[i].Dispose();
            }
            // Emptying the list is required because InitializeQuestionItems appends four entries;
            // without it, later slots would index the previous question's audio.
            _optionAudios.Clear();
        }

        /// <summary>
        /// This method initializes the top card along with the top card highlight, the option cards and the missing card area.
        /// </summary>
        private void InitialSetUp()
        {
            // The top card, its highlight frame and its back are created once and reused for every
            // question.
            _topCard = InitializeGraphic("card_front");
            _topCardHighlight = InitializeGraphic("card_hi");
            // The frame starts hidden; the given-word audio and Correct_State turn it on.
            _topCardHighlight.Location = _topCardHighlightLocation;
            _topCardHighlight.Visible = false;
            _topCard.PressBegan += TopCardOnPressBegan;
            _topCardBack = InitializeGraphic("card_back");
            // Each slot gets a front that can be dragged, a back that can be tapped and a hidden
            // frame, all added at the same index so the three lists stay parallel.
            for (var i = 0; i < NumOptions; i++)
            {
                var span = InitializeGraphic("card_front");
                var spanOutline = InitializeGraphic("card_hi");
                spanOutline.Location = _bottomCardHiLocations[i];
                spanOutline.Visible = false;
                // Press-began on a front records the slot and raises the card; press-ended on it
                // decides correct, wrong or missed.
                span.PressBegan += CardOnPressBegan;
                span.PressEnded += CardOnPressEnded;
                _optionCards.Add(span);
                // The same local is reused for the back; the front has already been stored, and
                // the back gets its own tap handler.
                span = InitializeGraphic("card_back");
                span.PressBegan += BackOfCardOnPressBegan;
                _optionCardsBack.Add(span);
                _optionCardsHi.Add(spanOutline);
            }
            // The drop target is an invisible rectangle at the empty spot, 175 px wide and 140 px
            // high.
            _missingCard = InitializeRectangleSprite(new Rect(_missingCardLocation.X, _missingCardLocation.Y, 175, 140));
            _missingCardHi = InitializeGraphic("card_hi");
            _missingCardHi.Location = _missingCardHiLocation;
            _missingCardHi.Visible = false;
        }

        /// <summary>
        /// This method gets the item for the next question (graphic, audio, text, etc)
        /// </summary>
        private void InitializeQuestionItems()
        {
            // The counter is incremented first, so question 1 uses asset suffix _1 and data index
            // 0.
            _currQuestionNum++;
            _targetGraphic = InitializeGraphic("targetGraphic_" + _currQuestionNum);
            // The side shown in Spanish is coloured purple and the English side blue, whichever
            // side the given word is on.
            if (_datasetData.Questions[_currQuestionNum - 1].IsGivenWordSpanish)
            {
                _topCardText.SetColor(new Color(182, 34, 191));
                foreach (var item in _optionTexts)
                {
                    item.SetColor(new Color(0, 160, 219));
                }
            }
            else
            {
                _topCardText.SetColor(new Color(0, 160, 219));
                foreach (var item in _optionTexts)
                {
                    item.SetColor(new Color(182, 34, 191));
                }
            }
            // The given-word audio is named by question number; AudioManager_AudioStarted reacts
            // to the same names.
            _topCardAudio = InitializeAudio("givenWord_" + _currQuestionNum, AudioType.Espanol, AudioRequirement.Mandatory);
            _topCardText.SetText(_datasetData.Questions[_currQuestionNum - 1].GivenWord);
            // The text stays transparent until TurnCardForward fades it in during the top card
            // flip.
            _topCardText.Opacity = 0;
            _topCardText.CenterOnParent();
            // Shuffle is called for its effect on the array, since its result is not kept; this
            // randomises which slot gets the target word.
            _indexes.Shuffle(RandomFactory);
            _instructionInProgress = true;
            _numAttempts = 0;
            // For example, if _indexes becomes {2, 0, 3, 1}, slot 2 gets the target word, slot 0
            // distractor 1, slot 3 distractor 2 and slot 1 distractor 3, and the correct index is
            // 2.
            _correctOptionIndex = _indexes[0];

            _optionTexts[_indexes[0]].SetText(_datasetData.Questions[_currQuestionNum - 1].TargetWord);
            _optionTexts[_indexes[1]].SetText(_datasetData.Questions[_currQuestionNum - 1].Distractor1);
            _optionTexts[_indexes[2]].SetText(_datasetData.Questions[_currQuestionNum - 1].Distractor2);
            _optionTexts[_indexes[3]].SetText(_datasetData.Questions[_currQuestionNum - 1].Distractor3);
            // The audio is first keyed by slot and then added in slot order 0 to 3, so
            // _optionAudios[i] is the audio for the word in slot i.
            var optionAudiosMapping = new Dictionary<int, IAudio>();
            optionAudiosMapping[_indexes[0]] = InitializeAudio("targetAudio_" + _currQuestionNum, AudioType.Espanol,
                AudioRequirement.Mandatory);
            optionAudiosMapping[_indexes[1]] = InitializeAudio("distractor1_" + _currQuestionNum, AudioType.Espanol,
                AudioRequirement.Mandatory);
            optionAudiosMapping[_indexes[2]] = InitializeAudio("distractor2_" + _currQuestionNum, AudioType.Espanol,
                AudioRequirement.Mandatory);
            optionAudiosMapping[_indexes[3]] = InitializeAudio("distractor3_" + _currQuestionNum, AudioType.Espanol,
                AudioRequirement.Mandatory);
            for (var i = 0; i < NumOptions; i++)
            {
                // This clears the grey left on cards answered wrongly in the previous question,
                // and the texts are hidden until their card is flipped.
                _optionCards[i].Ungray();
                _optionTexts[i].CenterOnParent();
                _optionTexts[i].Opacity = 0;
                IAudio anAudio;
                // Because _indexes is a permutation of 0 to 3, every slot has an entry, and
                // exactly four audio entries are added.
                optionAudiosMapping.TryGetValue(i, out anAudio);
                if (anAudio != null)
                {
                    _optionAudios.Add(anAudio);
                }
            }
        }

        /// <summary>
        /// This method creates the animation of a card (overlay) being turned forward. The card moves down and decreases in size until it is flat,
        /// at which point it's replaced with the card on the back and it repeats in the opposite order to give the illusion that the card was
        /// turned forward.
        /// </summary>
        /// <param name="cardFront"> the card on the back</param>
        /// <param name="cardBack"> the card on the front</param>
        /// <param name="cardText"> the card's text</param>
        /// <returns></returns>
        public WaitEvent[] TurnCardForward(IGraphic cardFront, IGraphic cardBack, IText cardText)
        {
            // The events are collected so the caller can pass the whole flip to
            // StateManager.WaitFor.
            var waitEvents = new List<WaitEvent>();
            // The flip runs only while the back is showing. Otherwise an empty array is returned,
            // and a caller that waits on it moves on at once.
            if (cardBack.Visible)
            {
                cardFront.Visible = true;
                // The front stays disabled while it animates; FlipCard_State enables it again
                // afterwards.
                cardFront.Disable();
                var currLocCardFront = cardBack.Location;
                // The flip pivots on the card's vertical middle; for a back at (24, 305) with a
                // natural height of 140, the midpoint is (24, 375).
                var newLocCardFront = currLocCardFront + new Point(0, cardBack.NaturalHeight / 2d);

                cardFront.Location = newLocCardFront;
                // The back collapses to height 0 while it moves down to the midpoint, over one
                // flip time.
                waitEvents.Add(cardBack.ResizeTo(cardBack.Width, 0, TileFlipTime, EaseType.Linear, 0, true));
                waitEvents.Add(cardBack.MoveTo(newLocCardFront, 200));
                // The front starts flat at the midpoint and grows to its natural height, starting
                // one flip time later, as the back finishes collapsing.
                waitEvents.Add(cardFront.ResizeTo(cardFront.Width, cardFront.NaturalHeight, TileFlipTime, EaseType.Linear, TileFlipTime));

                // The text is sized to the whole card and centred both ways, with the same -2
                // horizontal offset that FlipCard_State keeps.
                cardText.Location = new Point(currLocCardFront.X - 2, currLocCardFront.Y);
                cardText.Width = cardFront.Width;
                cardText.Height = cardFront.NaturalHeight;
                cardText.TextAlignment = TextAlignment.Center;
                cardText.VerticalContentAlignment = VerticalContentAlignment.Middle;

                // The front moves back up to the original location in step with its growth, so the
                // card appears to turn about its middle.
                waitEvents.Add(cardFront.MoveTo(currLocCardFront, 200, EaseType.Linear, TileFlipTime));
                // The word fades in over 200 ms, 150 ms after the flip starts, so it shows as the
                // front opens up.
                waitEvents.Add(cardText.FadeIn(200, 150));
            }
            return waitEvents.ToArray();
        }

        /// <summary>
        /// This method creates the animation of a card (overlay) being turned backwards. The card decreases in size until it is flat,
        /// at which point it's replaced with the card on the back. This means that the card which was on the back will become overlay (on the front)
        /// and the other card will be moved to the card back position.
        /// </summary>
        /// <param name="cardFront">the card on the front</param>
        /// <param name="cardBack">the card on the back</param>
        /// <param name="cardText">the card's text</param>
        /// <returns></returns>
        public WaitEvent[] TurnCardBack(IGraphic cardFront, IGraphic cardBack, IText cardText)
        {
            // Mirrors TurnCardForward, except that the back ends where the front was.
            var waitEvents = new List<WaitEvent>();
            // Only cards that are face up are turned; a card whose back is still showing gives an
            // empty array.
            if (!cardBack.Visible)
            {
                cardBack.Visible = true;
                var currLocCardFront = cardFront.Location;
                // The back starts flat at the front's midpoint, and the front shrinks to height 0
                // while moving down to the same point.
                var newLocCardFront = currLocCardFront + new Point(0, cardFront.NaturalHeight / 2d);
                cardBack.Location = newLocCardFront;
                waitEvents.Add(cardFront.ResizeTo(cardFront.Width, 0, TileFlipTime, EaseType.Linear, 0, true));
                waitEvents.Add(cardFront.MoveTo(newLocCardFront, 200));
                waitEvents.Add(cardText.FadeOut(100));
                // The back is sized from the front's width and natural height and grows after one
                // flip time, once the front has collapsed.
                waitEvents.Add(cardBack.ResizeTo(cardFront.Width, cardFront.NaturalHeight, TileFlipTime, EaseType.Linear, TileFlipTime, true));
                // The back finishes at the front's former location, which is why the correct
                // card's back has to be slid home afterwards.
                waitEvents.Add(cardBack.MoveTo(currLocCardFront, 200, EaseType.Linear, TileFlipTime));
            }
            // The front is left flat at the midpoint, and the next TurnCardForward repositions it
            // from the back's location.
            return waitEvents.ToArray();
        }
    }
}
