/*
 * Runs a story-map activity as a state machine. For each section of the story in a fixed order
 * (character, setting, problem, plot, solution and, in some datasets, central message), the child
 * taps that section's box on the map. In most sections they then pick one of three illustrated
 * options and confirm with the checkmark; in the plot section they drag three picture cards, one
 * per turn, onto three ordered targets. The constructor reads the dataset to fix the question
 * count and the media variant, SetUp builds every sprite once, and StoryMap, Question or
 * OrderingQuestion, then Correct or an Incorrect state repeat until _currQuestionNum reaches
 * _numQuestions and End submits _scoring. States and event handlers all read and write
 * _currQuestionNum, _numTries, _rightOptionIndex, _selectedTramaOption and the shuffled _indexes,
 * so the order of steps inside each state matters.
 */
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using SelvoVel;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using System;
using System.Collections.Generic;

namespace SelvoVel.MapaDelCuentoPractica
{
    [ProductFeature(Product.Prek)]
    [ActivityVisibility(ReleaseLevel.Wip, ReleaseVisibility.Public)]
    public class MapaDelCuentoPractica : Activity
    {
        /// <summary>
        /// State identifiers used by the State attributes below and by StateManager.GoToState. Each
        /// state method switches on StateManager.Interaction and treats each case as one step. Any
        /// interaction number with no case calls RepeatInteraction. WaitOnDraggingState stands
        /// apart at 100 and is only entered when a dragged plot card is released away from its
        /// current target.
        /// </summary>
        protected const int SetUp = 1;
        protected const int StoryMap = 2;
        protected const int Question = 3;
        protected const int OrderingQuestion = 4;
        protected const int Correct = 5;
        protected const int FirstIncorrect = 6;
        protected const int SecondIncorrect = 7;
        protected const int TramaIncorrect = 8;
        protected const int End = 9;
        protected const int WaitOnDraggingState = 100;

        /// <summary>
        /// Each question has three options, and the plot has three targets. The plot question also
        /// uses this count as its turn limit: once _numTries reaches it, TramaReset stops choosing
        /// a next correct card and the Correct and TramaIncorrect states leave the plot.
        /// </summary>
        private const int NumOptions = 3;
        private const int OptionFontSize = 18;
        /// <summary>
        /// Delay before the checkmark starts flashing. OptionPressBegan restarts the timer on every
        /// tap, so the checkmark flashes three seconds after the latest tap unless the child
        /// confirms first.
        /// </summary>
        private const int ActivityTimerTimeInMillis = 3 * 1000;
        private const int OptionWidth = 204;
        private const int OptionHeight = 204;
        /// <summary>
        /// Taller clickable height, 300 instead of 204. It is used for options when _hasText is
        /// set, so the press area also covers the option's text.
        /// </summary>
        private const int OptionHeightWithText = 300;
        private const int TramaOptionWidth = 158;
        private const int TramaOptionHeight = 158;
        /// <summary>
        /// Datasets numbered below this never show option text. For English-L1 students they load
        /// some audio as Dialog instead of Instruction, and on the first map visit they play a
        /// character-specific "click here" prompt.
        /// </summary>
        private const int FIRST_COMPLETE_DATASET = 15;

        private IAudio _firstIncorrectAudio;
        private IAudio _secondIncorrectAudio;
        private IAudio _correctSfx;
        private IAudio _wrongSfx;
        private IAudio _splashScreenAudio;
        private IAudio _greatJob;
        private IAudio _letsGo;
        private IAudio _clickStoryMapAudio;
        private IAudio _sectionAudio;
        private IAudio _tramaLabelAudio;
        private IAudio _questionAudio;
        private IAudio _pauseAudio;
        private AudioSequence _optionSequence;

        /// <summary>
        /// Index of the section being asked, from 0 up to _numQuestions. It also indexes
        /// _storyMapGraphics and _storyMapClickables. The value 3 is always treated as the
        /// drag-and-drop plot question, by StoryMapOnPressEnded, Correct_State and
        /// SetUpAudiosAndGraphics.
        /// </summary>
        private int _currQuestionNum;
        /// <summary>
        /// Has two meanings. In choice questions it counts wrong answers: 0 sends a miss to
        /// FirstIncorrect and 1 sends it to SecondIncorrect. In the plot question it is the target
        /// slot being filled, 0 to 2, and TramaReset advances it after each slot.
        /// </summary>
        private int _numTries;
        /// <summary>
        /// Slot in _options or _tramaOptions that holds the correct answer. For a choice question
        /// it is always _indexes[0]. During the plot, TramaReset moves it to _indexes[_numTries]
        /// after each slot.
        /// </summary>
        private int _rightOptionIndex;
        /// <summary>
        /// Slot of the plot card pressed last. TramaOptionOnPressBegan sets it, and the drop,
        /// return and correct and incorrect animations all move that card.
        /// </summary>
        private int _selectedTramaOption;
        /// <summary>
        /// Number of plot slots the child filled correctly on their own; only Correct_State
        /// increments it. The plot scores 1 only when this reaches 3, so a single miss in any slot
        /// gives the plot a score of 0.
        /// </summary>
        private int _currentTramaScore;

        private IGraphic _storyMapBackground;
        private IGraphic _splashScreen;
        private IGraphic _questionBackground;
        private IGraphic _tramaBackground;
        private IGraphic _questionLabel;
        private IGraphic _storyMapArrows;
        private IGraphic _targetGraphic;
        private IGraphic _questionLabelHi;
        private IButtonSprite _checkmark;
        private IButtonSprite _checkmarkDim;

        private List<Option> _options;
        private List<Option> _tramaOptions;
        private List<IRectangleSprite> _optionClickables;
        private List<IRectangleSprite> _storyMapClickables;
        private List<IRectangleSprite> _tramaClickables;
        private List<StoryMapIcon> _storyMapIcons;
        private List<IButtonSprite> _storyMapGraphics;
        private List<IButtonSprite> _tramaTargets;
        private List<IButtonSprite> _optionIcons;
        private List<IButtonSprite> _tramaIcons;

        private IText _targetText;
        /// <summary>
        /// Calls StartFlashingCheckmark after ActivityTimerTimeInMillis. OptionPressBegan starts
        /// it, and Correct and both Incorrect states stop it so the checkmark does not flash during
        /// feedback.
        /// </summary>
        private IActivityTimer _flashingTimer;

        /// <summary>
        /// Suffix appended to many media names to pick an asset variant: "", "_text" or
        /// "_moraleja", chosen in the constructor.
        /// </summary>
        private readonly string _textString;
        private readonly bool _hasText;
        /// <summary>
        /// True only for datasets from FIRST_COMPLETE_DATASET on that have more than two character
        /// options and more than two central-message options. It adds a sixth map box and switches
        /// to the ...ForCentralMessage layouts.
        /// </summary>
        private readonly bool _centralMessageDataset;
        private readonly MapaDelCuentoPracticaDatasetData _datasetData;
        /// <summary>
        /// Maps a skill name to a pair of {correct, attempted}, where attempted is always 1.
        /// SetScore writes it once per section. A later write for the same skill replaces the
        /// earlier one, and End_State submits the dictionary.
        /// </summary>
        private readonly Dictionary<string, short[]> _scoring;
        /// <summary>
        /// Number of sections that have more than two options. Sections are still asked by index 0,
        /// 1, 2 and so on, and moving to the next section goes to End once _currQuestionNum equals
        /// this count.
        /// </summary>
        private readonly int _numQuestions;

        /// <summary>
        /// Words of the central-message text whose audio is playing. Moraleja_CuePointReached
        /// highlights them one cue at a time, and _cueIndex points at the next word.
        /// </summary>
        private string[] _splitSentence;
        private int _cueIndex;
        private IText _currText;
        /// <summary>
        /// Links each central-message option audio to its text, so Moraleja_AudioStarted can find
        /// which text to highlight. It stays null until the central-message question is set up,
        /// which LetsGo checks for.
        /// </summary>
        private Dictionary<IAudio, IText> _audioTexts;
        /// <summary>
        /// Counts how often each lowercased word has been highlighted during the current audio. A
        /// repeated word then highlights its next occurrence rather than the first one again.
        /// </summary>
        private Dictionary<string, int> _wordInstances;

        private readonly Point _checkMarkLocation = new Point(351, 515);
        /// <summary>
        /// Shuffled once per question in StoryMap step 2. Content item i is placed in slot
        /// _indexes[i], and _rightOptionIndex starts at _indexes[0], so content item 1
        /// ("personaje1", "trama1" and so on) is always the first correct answer, at a random
        /// position. Example: {2,0,1} puts trama1 in slot 2 for target 0, trama2 in slot 0 for
        /// target 1 and trama3 in slot 1 for target 2.
        /// </summary>
        private readonly int[] _indexes = { 0, 1, 2 };

        /// <summary>
        /// Top-left positions of the three option slots; slot i matches _options[i] and
        /// _optionClickables[i]. The ...WithText variant sits higher to leave room for text.
        /// </summary>
        private readonly Point[] _iconLocations =
        {
            new Point(73, 167), new Point(300, 167), new Point(527, 167)
        };

        private readonly Point[] _iconLocationsWithText =
        {
            new Point(73, 132), new Point(300, 132), new Point(527, 132)
        };

        /// <summary>
        /// Positions of the three plot targets in left-to-right order. Target k receives the card
        /// at slot _indexes[k], and dropped cards are snapped to a point 2 px above and left of
        /// these.
        /// </summary>
        private readonly Point[] _tramaTargetLocations =
        {
            new Point(99, 130), new Point(326, 130), new Point(552, 130)
        };

        /// <summary>
        /// Home positions of the three plot cards. A card dropped off its target, or a wrong card,
        /// is moved back here.
        /// </summary>
        private readonly Point[] _tramaGraphicsLocations =
        {
            new Point(98, 353), new Point(324, 353), new Point(550, 353)
        };

        /// <summary>
        /// Positions of the small answer icons on the finished map. Entries 0-2 hold the character,
        /// setting and problem answers, 3-5 hold the three plot cards in order, and 6 holds the
        /// solution. The central-message layout adds entry 7 for the central-message answer.
        /// </summary>
        private readonly Point[] _storyBoardIconLocations =
        {
            new Point(57, 121), new Point(57, 357), new Point(249, 241), new Point(442, 110), new Point(442, 241),
            new Point(442, 372), new Point(632, 241)
        };

        private readonly Point[] _storyBoardIconLocationsWithText =
        {
            new Point(57, 111), new Point(57, 352), new Point(249, 173), new Point(442, 110), new Point(442, 241),
            new Point(442, 372), new Point(632, 173)
        };

        private readonly Point[] _storyBoardIconLocationsForCentralMessage =
        {
            new Point(27, 111), new Point(27, 352), new Point(185, 173), new Point(346, 110), new Point(346, 241),
            new Point(346, 372), new Point(503, 173), new Point(663, 173)
        };

        /// <summary>
        /// Press areas over the map boxes. Entry i covers _storyMapGraphics[i] and so matches
        /// question i. The fourth, tall rectangle covers the whole plot column, and the
        /// central-message set has six entries for the added box.
        /// </summary>
        private readonly Rect[] _storyBoardRects =
        {
            new Rect(40, 65, 146, 206), new Rect(40, 305, 146, 206), new Rect(231, 189, 146, 203),
            new Rect(423, 69, 146, 435), new Rect(614, 188, 146, 203)
        };

        private readonly Rect[] _storyBoardRectsWithText =
        {
            new Rect(40, 65, 146, 215), new Rect(40, 305, 146, 215), new Rect(231, 125, 146, 325),
            new Rect(423, 69, 146, 435), new Rect(614, 125, 146, 325)
        };

        private readonly Rect[] _storyBoardRectsForCentralMessage =
        {
            new Rect(10, 65, 146, 215), new Rect(10, 305, 146, 215), new Rect(170, 125, 146, 325),
            new Rect(325, 69, 146, 435), new Rect(485, 125, 146, 325), new Rect(645, 125, 146, 325)
        };
        /// <summary>
        /// Separators used to split a central-message text into words. Empty pieces are dropped, so
        /// each remaining word is meant to line up with one cue point in the spoken audio.
        /// </summary>
        private readonly char[] _delimiters = new char[] { ' ', '\n', ',', '.', ':', '-', '\t', '"', '!', '“', '”', '¿', '¡', '?' };

        /// <summary>
        /// True for English-L1 students on datasets below FIRST_COMPLETE_DATASET.
        /// InitializeAudioWithEnglishSupport then loads audio as Dialog rather than Instruction.
        /// </summary>
        private bool EnglishSupport => Student.L1 == Language.English && DataSet < FIRST_COMPLETE_DATASET;

        /// <summary>
        /// Read-only protected views of private state, so subclasses can inspect the current
        /// question, tries, correct slot, checkmark and clickables.
        /// </summary>
        protected int test_currQuestionNum => _currQuestionNum;
        protected int test_rightOptionIndex => _rightOptionIndex;
        protected int test_numTries => _numTries;
        protected IButtonSprite test_checkmark => _checkmark;
        protected List<IRectangleSprite> test_optionClickables => _optionClickables;
        protected List<IRectangleSprite> test_storyMapClickables => _storyMapClickables;
        protected List<IRectangleSprite> test_tramaClickables => _tramaClickables;
        protected List<IButtonSprite> test_tramaTargets => _tramaTargets;

        public MapaDelCuentoPractica(ActivityDependencies dependencies) : base(dependencies)
        {
            _datasetData = new MapaDelCuentoPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _scoring = new Dictionary<string, short[]>();
            _numQuestions = 0;
            // A section counts toward _numQuestions only when it has more than two options, since
            // every question shows exactly three.
            if (_datasetData.PersonajeOptions.Count > 2) _numQuestions++;
            if (_datasetData.EscenarioOptions.Count > 2) _numQuestions++;
            if (_datasetData.ProblemaOptions.Count > 2) _numQuestions++;
            if (_datasetData.TramaOptions.Count > 2) _numQuestions++;
            if (_datasetData.SolucionOptions.Count > 2) _numQuestions++;
            if (_datasetData.MoralejaOptions.Count > 2) _numQuestions++;

            // Picks the media variant. Dataset 10: no text, suffix "". Dataset 20 with three
            // character and three central-message options: "_moraleja", central message, text
            // shown. Dataset 20 with no central-message options: "_text". A dataset of 15 or more
            // with two or fewer character options gets no text.
            if (DataSet < FIRST_COMPLETE_DATASET)
            {
                _textString = "";
                _hasText = false;
            }
            else
            {
                if (_datasetData.PersonajeOptions.Count > 2)
                {
                    if (_datasetData.MoralejaOptions.Count > 2)
                    {
                        _textString = "_moraleja";
                        _centralMessageDataset = true;
                    }
                    else
                    {
                        _textString = "_text";
                    }
                    _hasText = true;
                }
                else
                {
                    _textString = "";
                    _hasText = false;
                }
            }
        }

        /// <summary>
        /// Step 0 shows the splash screen and step 1 builds every sprite while the splash audio
        /// plays. Step 2 wires the map presses, wraps icons, locations and clickables into Option
        /// objects, creates the checkmark timer and opens the story map. Step 2 needs the lists
        /// created in step 1.
        /// </summary>
        [State(SetUp)]
        public virtual void SetUp_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _splashScreen = InitializeGraphic("splashScreen");
                    _splashScreenAudio = InitializeAudio("splashScreenAudio");

                    _splashScreen.Location = Point.Origin;
                    break;
                case 1:
                    InitializeInitialSprites();
                    StateManager.WaitFor(AudioManager.Play(_splashScreenAudio));
                    break;
                case 2:
                    // _storyMapGraphics and _storyMapClickables are built with the same count,
                    // five boxes and five rectangles or six of each in the central-message layout,
                    // so one index serves both lists.
                    for (int i = 0; i < _storyMapGraphics.Count; i++)
                    {
                        _storyMapClickables[i].PressBegan += StoryMapOnPressBegan;
                        _storyMapClickables[i].PressEnded += StoryMapOnPressEnded;
                    }

                    for (int i = 0; i < _optionIcons.Count; i++)
                    {
                        // Option slot i pairs _optionIcons[i] with its location and
                        // _optionClickables[i]. The text layout uses the higher icon positions.
                        _options.Add(_hasText ? new Option(_optionIcons[i], _iconLocationsWithText[i], _optionClickables[i])
                                              : new Option(_optionIcons[i], _iconLocations[i], _optionClickables[i]));
                        _options[i].MakeInvisible();
                        _tramaTargets[i].ButtonHighlight.Location = new Point(-13, -13);
                        _tramaTargets[i].Visible = false;
                        _tramaOptions.Add(new Option(_tramaIcons[i], _tramaGraphicsLocations[i], _tramaClickables[i], true));
                        _tramaOptions[i].MakeInvisible();
                    }

                    // One timer is reused for the whole activity. It is stopped in feedback states
                    // and disposed in LetsGo.
                    _flashingTimer = InitializeActivityTimer(ActivityTimerTimeInMillis, StartFlashingCheckmark);
                    StateManager.GoToState(StoryMap);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the map before each question. Step 0 loads the prompt and builds the icon for the
        /// answer just finished. Step 1 draws the map. Step 2 loads the next question's content.
        /// Step 3 plays the prompt. SetUpStoryMap must run before SetUpAudiosAndGraphics, because
        /// it copies _targetGraphic and _targetText, which still hold the previous question's
        /// correct answer, and the plot cards, which question 4 setup disposes.
        /// </summary>
        [State(StoryMap)]
        public virtual void StoryMap_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if ((DataSet < FIRST_COMPLETE_DATASET) && _currQuestionNum == 0)
                    {
                        _clickStoryMapAudio = InitializeAudioWithEnglishSupport("clickHerePersonajes");
                    }
                    else
                    {
                        _clickStoryMapAudio = InitializeAudio("clickHere");
                    }
                    // When the prompt starts, ClickStoryMapAudioOnStarted makes the current
                    // section's box flash. A new prompt audio is loaded on each visit and gets its
                    // own subscription.
                    _clickStoryMapAudio.Started += ClickStoryMapAudioOnStarted;
                    SetUpStoryMap();
                    break;
                case 1:
                    ShowStoryMap();
                    break;
                case 2:
                    // Resets the miss count or plot slot, then reshuffles the slot order before
                    // the new content is placed by _indexes.
                    _numTries = 0;
                    _indexes.Shuffle(RandomFactory);
                    SetUpAudiosAndGraphics();
                    // The splash screen stays up until the first map has been drawn, then it is
                    // disposed once.
                    if (_currQuestionNum == 0)
                    {
                        _splashScreen.Dispose();
                    }
                    // ShowStoryMap disabled every map clickable, so only the current section's box
                    // can be pressed.
                    _storyMapClickables[_currQuestionNum].Enable();
                    break;
                case 3:
                    AudioManager.PlayInstruction(_clickStoryMapAudio);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the three options for a choice question. Step 0 hides the map and shows the
        /// options and the dimmed checkmark. Step 1 lights the label while the section audio plays.
        /// Step 3 plays the question followed by each option's audio in slot order 0, 1, 2, with a
        /// pause between each, and re-enables input.
        /// </summary>
        [State(Question)]
        public virtual void Question_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stops the map prompt that may still be playing when the box is pressed, and
                    // blocks input until the instructions finish.
                    AudioManager.InterruptAllAudio();
                    DisableUserInput(true);

                    _questionBackground.Visible = true;
                    _storyMapClickables[_currQuestionNum].Disable();
                    // The sequence reads the options' audio in slot order, so the narration
                    // follows what is on screen regardless of the shuffle.
                    _optionSequence =
                        InitializeAudioSequence(_questionAudio, _pauseAudio, _options[0].GetAudio, _pauseAudio, _options[1].GetAudio, _pauseAudio, _options[2].GetAudio);

                    _questionLabel.Visible = true;

                    foreach (var button in _storyMapGraphics)
                    {
                        button.StopFlashing();
                        button.Visible = false;
                        button.GraySprite.Visible = false;
                    }

                    for (int i = 0; i < _options.Count; i++)
                    {
                        _options[i].Enable();
                        _options[i].Ungray();
                        _options[i].MakeVisible();
                        _optionClickables[i].Enable();
                    }

                    foreach (var mapIcon in _storyMapIcons)
                    {
                        mapIcon.MakeInvisible();
                    }

                    _checkmarkDim.Visible = true;
                    _storyMapArrows.Visible = false;
                    StateManager.WaitFor(Delay(500, true));
                    break;
                case 1:
                    _questionLabelHi.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_sectionAudio));
                    break;
                case 2:
                    _questionLabelHi.Visible = false;
                    StateManager.WaitFor(Delay(500, true));
                    break;
                case 3:
                    // Sets the question audio, not the whole option sequence, as the last
                    // instruction.
                    AudioManager.SetLastInstruction(_questionAudio);
                    AudioManager.Play(_optionSequence);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered once per plot slot, three times in all. On the first entry (_numTries 0) it
        /// swaps the checkmark handler to the plot version and draws the cards and targets. On
        /// later entries it unhighlights the previous target and loads slot-specific prompts, and
        /// the option sequence shrinks to the question audio alone. Step 3 highlights the target
        /// for the current slot before its prompt plays.
        /// </summary>
        [State(OrderingQuestion)]
        public virtual void OrderingQuestion_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    DisableUserInput(true);
                    foreach (var option in _tramaOptions)
                    {
                        option.Ungray();
                    }

                    if (_numTries == 0)
                    {
                        // Unsubscribing first keeps the checkmark from running both handlers
                        // during the plot. Question 4 setup swaps them back.
                        _checkmark.PressEnded -= CheckmarkOnPressEnded;
                        _checkmark.PressEnded += TramaCheckmarkOnPressEnded;
                        _optionSequence = InitializeAudioSequence(_questionAudio, _pauseAudio, _tramaOptions[0].GetAudio, _pauseAudio, _tramaOptions[1].GetAudio, _pauseAudio,
                           _tramaOptions[2].GetAudio);
                        _tramaBackground.Visible = true;
                        _storyMapClickables[_currQuestionNum].Disable();

                        _questionLabel.Visible = true;

                        foreach (var button in _storyMapGraphics)
                        {
                            button.StopFlashing();
                            button.Visible = false;
                            button.GraySprite.Visible = false;
                        }

                        for (int i = 0; i < _tramaOptions.Count; i++)
                        {
                            _tramaOptions[i].MakeVisible();
                            _tramaOptions[i].EnableDragging();
                            _tramaTargets[i].Location = _tramaTargetLocations[i];
                            _tramaTargets[i].Visible = true;
                            _tramaClickables[i].Enable();
                        }

                        foreach (var mapIcon in _storyMapIcons)
                        {
                            mapIcon.MakeInvisible();
                        }

                        _storyMapArrows.Visible = false;

                        _tramaLabelAudio = InitializeAudio("plot_instruct2");
                    }
                    else if (_numTries == 1)
                    {
                        // _numTries has already been advanced by TramaReset, so the index
                        // _numTries - 1 is the target just filled.
                        _tramaTargets[_numTries - 1].Unhighlight();
                        _tramaLabelAudio = InitializeAudio("plot_instruct5");
                        _questionAudio = InitializeAudio("plot_instruct6");
                        _optionSequence = InitializeAudioSequence(_questionAudio);
                    }
                    else if (_numTries == 2)
                    {
                        _tramaTargets[_numTries - 1].Unhighlight();
                        _tramaLabelAudio = InitializeAudio("plot_instruct7");
                        _questionAudio = InitializeAudio("plot_instruct8");
                        _optionSequence = InitializeAudioSequence(_questionAudio);
                    }

                    // Steps 1 and 3 only play the section label audio on the first slot. Steps 2
                    // and 4 still add their half-second delays on every slot.
                    StateManager.WaitFor(Delay(500, true));
                    break;
                case 1:
                    if (_numTries == 0)
                    {
                        _questionLabelHi.Location = new Point(0, -44);
                        _questionLabelHi.Visible = true;
                        StateManager.WaitFor(AudioManager.Play(_sectionAudio));
                    }
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500, true));
                    break;
                case 3:
                    if (_numTries == 0)
                    {
                        _questionLabelHi.Visible = false;
                    }
                    
                    _tramaTargets[_numTries].Highlight();
                    
                    StateManager.WaitFor(AudioManager.Play(_tramaLabelAudio));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(500, true));
                    break;
                case 5:
                    // Input opens at the same time as the narration, so a child can start dragging
                    // before the option audio ends.
                    AudioManager.Play(_optionSequence);
                    AudioManager.SetLastInstruction(_questionAudio);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Correct-answer feedback. For choice questions it scores only a first-try success, then
        /// moves to the next section or End. For the plot it snaps the card onto its target, locks
        /// it, counts it and advances the slot with TramaReset. It returns to OrderingQuestion
        /// until three slots are done.
        /// </summary>
        [State(Correct)]
        public virtual void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    _flashingTimer.Stop();
                    _checkmark.StopFlashing();
                    DisableUserInput(true);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx));
                    break;
                case 2:
                    if (_currQuestionNum == 3)
                    {
                        // When the card was dropped on the target it was already snapped in place.
                        // Only the checkmark path leaves it elsewhere, and then it is animated to
                        // the same snap point, 2 px up and left of the target.
                        if (!_tramaOptions[_selectedTramaOption].IsCollidingWith(_tramaTargets[_numTries]))
                        {
                            StateManager.WaitFor(_tramaClickables[_selectedTramaOption].MoveTo(
                                new Point(_tramaTargetLocations[_numTries].X - 2, _tramaTargets[_numTries].Y - 2), 500));
                        }
                    }
                    break;
                case 3:
                    if (_currQuestionNum == 3)
                    {
                        // Lowers the card back to z 1 after it was raised while dragging, then
                        // locks the now-placed card so it can't be dragged again.
                        _tramaOptions[_selectedTramaOption].GetRectangle.ZIndex = 1;
                        _tramaOptions[_rightOptionIndex].Highlight();
                        _tramaOptions[_rightOptionIndex].DisableDragging();
                        _tramaOptions[_rightOptionIndex].Disable();
                        _currentTramaScore++;
                        // Scored on the last slot, before TramaReset moves _numTries to 3.
                        // Example: three correct placements give _currentTramaScore 3 and
                        // SetScore(1); any miss gives 0.
                        if (_numTries == 2)
                        {
                            SetScore(_currentTramaScore == 3 ? 1 : 0);
                        }
                    }
                    else
                    {
                        // A first-try success scores 1. After a miss, FirstIncorrect has already
                        // recorded 0, and a later correct answer leaves that 0.
                        if (_numTries == 0)
                        {
                            SetScore(1);
                        }
                    }
                    break;
                case 4:
                    if (_currQuestionNum == 3)
                    {
                        TramaReset();
                    }
                    break;
                case 5:
                    StateManager.WaitFor(Delay(200, true));
                    break;
                case 6:
                    // After TramaReset in step 4, _numTries equals the number of slots filled. For
                    // example, it is 1 after the first slot, so the state loops until it reaches
                    // 3.
                    if (_currQuestionNum == 3 && _numTries < NumOptions)
                    {
                        StateManager.GoToState(OrderingQuestion);
                    }
                    else
                    {
                        _currQuestionNum++;
                        StateManager.GoToState(_currQuestionNum < _numQuestions ? StoryMap : End);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// First miss on a choice question. It records a 0 score on the first miss, raises
        /// _numTries to 1 so the next wrong confirmation goes to SecondIncorrect, plays feedback
        /// and reopens input. The wrong option was already grayed and disabled by
        /// CheckmarkOnPressEnded, so only the remaining options can be chosen.
        /// </summary>
        [State(FirstIncorrect)]
        public virtual void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_numTries == 0)
                    {
                        SetScore(0);
                    }
                    _flashingTimer.Stop();
                    _checkmark.StopFlashing();
                    _numTries++;
                    DisableUserInput(true);
                    AudioManager.InterruptAllAudio();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlaySfx(_wrongSfx));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_firstIncorrectAudio));
                    break;
                case 3:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Second miss. It highlights the correct option, plays the second incorrect line and,
        /// except for English-L1 students on dataset 1 or below, also plays the correct option's
        /// own audio. Then it moves to the next section or End without changing the 0 score.
        /// </summary>
        [State(SecondIncorrect)]
        public virtual void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _flashingTimer.Stop();
                    _checkmark.StopFlashing();
                    DisableUserInput(true);
                    AudioManager.InterruptAllAudio();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlaySfx(_wrongSfx));
                    break;
                case 2:
                    _options[_rightOptionIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_secondIncorrectAudio));
                    break;
                case 3:
                    if (Student.L1 == Language.Spanish || DataSet > 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_options[_rightOptionIndex].GetAudio));
                    }
                    break;
                case 4:
                    _options[_rightOptionIndex].Unhighlight();
                    _currQuestionNum++;
                    // Both paths that leave a choice question advance _currQuestionNum here.
                    // ShowStoryMap and SetUpStoryMap read the new value on the next visit.
                    StateManager.GoToState(_currQuestionNum < _numQuestions ? StoryMap : End);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A wrong card was dropped on the current target or confirmed with the checkmark. The
        /// wrong card slides back home. The correct card is named, highlighted, locked and raised
        /// to z 2 so it moves above the others to the target, then dropped back to z 1. TramaReset
        /// advances the slot. Because _currentTramaScore is not raised here, any miss makes the
        /// plot score 0 when the third slot finishes.
        /// </summary>
        [State(TramaIncorrect)]
        public virtual void TramaIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _flashingTimer.Stop();
                    _checkmark.StopFlashing();
                    DisableUserInput(true);
                    break;
                case 1:
                    AudioManager.InterruptAllAudio();
                    foreach (var target in _tramaClickables)
                    {
                        target.Unhighlight();
                    }

                    foreach (var option in _tramaOptions)
                    {
                        option.Unhighlight();
                    }

                    StateManager.WaitFor(AudioManager.PlaySfx(_wrongSfx));
                    break;
                case 2:
                    StateManager.WaitFor(_tramaClickables[_selectedTramaOption].MoveTo(_tramaGraphicsLocations[_selectedTramaOption], 500));
                    break;
                case 3:
                    _tramaOptions[_selectedTramaOption].GetRectangle.ZIndex = 1;
                    StateManager.WaitFor(AudioManager.Play(_firstIncorrectAudio));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_tramaOptions[_rightOptionIndex].GetAudio));
                    _tramaOptions[_rightOptionIndex].Highlight();
                    _tramaOptions[_rightOptionIndex].DisableDragging();
                    _tramaOptions[_rightOptionIndex].Disable();
                    // Z index 2 is the same raised layer used while dragging, so the animated card
                    // is drawn above the other cards.
                    _tramaOptions[_rightOptionIndex].GetRectangle.ZIndex = 2;
                    break;
                case 5:
                    _tramaOptions[_rightOptionIndex].Unhighlight();
                    // Same snap point as a drop: target X from the location table, and Y from the
                    // target sprite, which OrderingQuestion set to the same table entry.
                    StateManager.WaitFor(_tramaClickables[_rightOptionIndex].MoveTo(new Point(_tramaTargetLocations[_numTries].X - 2, _tramaTargets[_numTries].Y - 2), 500));
                    break;
                case 6:
                    _tramaOptions[_rightOptionIndex].GetRectangle.ZIndex = 1;
                    TramaReset();
                    break;
                case 7:
                    if (_numTries < NumOptions)
                    {
                        StateManager.GoToState(OrderingQuestion);
                    }
                    else
                    {
                        // When the final slot is a miss, the plot is scored here instead of in
                        // Correct_State. Example: correct, correct, wrong leaves the score at 2,
                        // which gives SetScore(0).
                        SetScore(_currentTramaScore == 3 ? 1 : 0);
                        _currQuestionNum++;
                        StateManager.GoToState(_currQuestionNum < _numQuestions ? StoryMap : End);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Submits the collected scores and shows the finished map with every answered box in color
        /// and every answer icon visible. Then it plays the closing lines.
        /// AudioManager_AudioStarted makes the exit button flash while "letsGo" plays.
        /// </summary>
        [State(End)]
        public virtual void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    SetPercentageScoresData(_scoring);
                    foreach (var option in _options)
                    {
                        option.Disable();
                    }

                    // Longer closing line when more than four sections were asked.
                    _greatJob = InitializeAudio(_numQuestions > 4 ? "greatJobCompleted" : "greatJob");
                    _letsGo = InitializeAudio("letsGo");
                    // _currQuestionNum now equals _numQuestions, so this builds the icon for the
                    // last section answered.
                    SetUpStoryMap();
                    break;
                case 1:
                    ShowStoryMap(true);
                    StateManager.WaitFor(Delay(200, true));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_greatJob));
                    break;
                case 3:
                    NavBar.EnableButton(NavBarButton.ExitButton, false);
                    NavBar.LegacyShow(false, false);
                    AudioManager.PlayInstruction(_letsGo);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The dragged card was released off the current target. It slides back to its home slot
        /// and returns to z 1 before input is re-enabled, and the slot and tries are unchanged.
        /// </summary>
        [State(WaitOnDraggingState)]
        public virtual void WaitOnDragging_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    break;
                case 1:
                    StateManager.WaitFor(_tramaClickables[_selectedTramaOption].MoveTo(_tramaGraphicsLocations[_selectedTramaOption], 500));
                    break;
                case 2:
                    _tramaOptions[_selectedTramaOption].GetRectangle.ZIndex = 1;
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Tap on an option slot. It plays that option's audio, clears every option's highlight and
        /// UnhighlightAfterAudio flag, shows and enables the checkmark, and restarts the flash
        /// timer so flashing begins three seconds after this tap.
        /// </summary>
        private void OptionPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _checkmark.StopFlashing();

            // Only option 0's flag is checked before cutting off any playing audio.
            if (_options[0].UnhighlightAfterAudio) AudioManager.InterruptAllAudio();

            // The sender is matched by reference against the clickables, so only the pressed
            // slot's audio plays. Unhighlighting still applies to all three.
            for (int i = 0; i < _options.Count; i++)
            {
                if (_optionClickables[i] == (sender as IRectangleSprite))
                {
                    AudioManager.Play(_options[i].GetAudio);
                }
                _options[i].Unhighlight();
                _options[i].UnhighlightAfterAudio = false;
            }

            _checkmark.Visible = true;
            _checkmark.Enable();
            _flashingTimer.Stop();
            // Stop then Start restarts the countdown, so repeated taps keep pushing the flash
            // back.
            _flashingTimer.Start();
        }

        /// <summary>
        /// Confirms a choice question. The first option whose Highlighted flag is set is taken as
        /// the answer, and with none highlighted the press is ignored. A wrong answer grays and
        /// disables that option, hides the checkmark until the next tap, and goes to FirstIncorrect
        /// or SecondIncorrect depending on _numTries.
        /// </summary>
        private void CheckmarkOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            _checkmark.StopFlashing();

            Option option = null;
            for (int i = 0; i < _options.Count; i++)
            {
                if (!_options[i].Highlighted) continue;

                option = _options[i];
                break;
            }

            if (option == null) return;

            if (option.IsCorrect)
            {
                StateManager.GoToState(Correct);
            }
            else
            {
                foreach (var op in _options)
                {
                    op.Unhighlight();
                }

                _checkmark.Visible = false;
                _checkmark.Disable();
                option.Gray();
                option.Disable();
                StateManager.GoToState(_numTries < 1 ? FirstIncorrect : SecondIncorrect);
            }
        }

        private void StartFlashingCheckmark(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            _checkmark.StartFlashing();
        }

        /// <summary>
        /// Start of a press on a plot card. It records which card was pressed, raises it to z 2 so
        /// it draws above the others while dragged, plays its audio and clears all card highlights.
        /// </summary>
        private void TramaOptionOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _checkmark.StopFlashing();

            if (_options[0].UnhighlightAfterAudio) AudioManager.InterruptAllAudio();

            for (int i = 0; i < _tramaClickables.Count; i++)
            {
                if (_tramaClickables[i] == (sender as IRectangleSprite))
                {
                    _selectedTramaOption = i;
                    _tramaOptions[_selectedTramaOption].GetRectangle.ZIndex = 2;
                    AudioManager.Play(_tramaOptions[_selectedTramaOption].GetAudio);
                }
                _tramaOptions[i].Unhighlight();
                _tramaOptions[i].UnhighlightAfterAudio = false;
            }
        }

        /// <summary>
        /// Release of a plot card. A drop overlapping the current target snaps the card into place
        /// and judges it. Any other drop sends the card home through WaitOnDraggingState. Example:
        /// slot 1's target is at (326,130), so the card snaps to (324,128).
        /// </summary>
        private void TramaOptionOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_tramaOptions[_selectedTramaOption].IsCollidingWith(_tramaTargets[_numTries]))
            {
                _tramaTargets[_numTries].Unhighlight();
                // X comes from the location table and Y from the sprite. OrderingQuestion placed
                // each target at its table entry, so both give the same point.
                _tramaOptions[_selectedTramaOption].SetLocation(new Point(
                        _tramaTargetLocations[_numTries].X - 2, _tramaTargets[_numTries].Y - 2));
                StateManager.GoToState(_tramaOptions[_selectedTramaOption].IsCorrect ? Correct : TramaIncorrect);
            }
            else
            {
                StateManager.GoToState(WaitOnDraggingState);
            }
        }

        /// <summary>
        /// Checkmark handler used during the plot question in place of CheckmarkOnPressEnded. It
        /// judges the most recently pressed card, and a wrong card is grayed before TramaIncorrect
        /// runs.
        /// </summary>
        private void TramaCheckmarkOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            _checkmark.StopFlashing();

            if (_tramaOptions[_selectedTramaOption].IsCorrect)
            {
                StateManager.GoToState(Correct);
            }
            else
            {
                foreach (var option in _tramaOptions)
                {
                    option.Unhighlight();
                }

                _tramaOptions[_selectedTramaOption].Gray();
                StateManager.GoToState(TramaIncorrect);
            }
        }

        /// <summary>
        /// Starts flashing the current section's box as the map prompt begins. StoryMapOnPressBegan
        /// stops it.
        /// </summary>
        private void ClickStoryMapAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _storyMapGraphics[_currQuestionNum].StartFlashing();
        }

        private void StoryMapOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _storyMapGraphics[_currQuestionNum].StopFlashing();
            _storyMapGraphics[_currQuestionNum].Highlight();
        }

        /// <summary>
        /// Releasing the box opens the question. Section 3 is always the drag-and-drop plot.
        /// </summary>
        private void StoryMapOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(_currQuestionNum == 3 ? OrderingQuestion : Question);
        }

        /// <summary>
        /// Highlights one word per cue point while a central-message option is read aloud. It does
        /// nothing when no text is active or when the cues outnumber the words.
        /// </summary>
        private void Moraleja_CuePointReached(object sender, CuePointReachedEventArgs e)
        {
            if (_currText == null || _splitSentence == null || _cueIndex >= _splitSentence.Length) return;

            // Lowercasing means "El" and "el" share one count. Example: for "el gato y el perro",
            // the fourth cue highlights "el" as instance 2.
            string word = _splitSentence[_cueIndex++].ToLower();
            _currText.UnHighlightAllText();
            int instance = 0;
            if (_wordInstances.ContainsKey(word))
            {
                instance = _wordInstances[word];
            }
            _wordInstances[word] = ++instance;
            _currText.HighlightText(word, instance, true, true);
        }

        /// <summary>
        /// Clears the highlight and the word state when the audio stops, so a replay starts from
        /// the first word.
        /// </summary>
        private void Moraleja_AudioStopped(object sender, AudioEventArgs e)
        {
            _currText.UnHighlightAllText();
            _currText = null;
            _splitSentence = null;
            _cueIndex = 0;
            _wordInstances.Clear();
        }

        /// <summary>
        /// Looks up the text paired with this audio in SetUpAudiosAndGraphics and splits it into
        /// words. It then resets the cue position and the per-word counts.
        /// </summary>
        private void Moraleja_AudioStarted(object sender, AudioEventArgs e)
        {
            _currText = _audioTexts[e.Audio];
            _splitSentence = _currText.GetText().Split(_delimiters,StringSplitOptions.RemoveEmptyEntries);
            _cueIndex = 0;
            _wordInstances = new Dictionary<string, int>();
        }

        /// <summary>
        /// Stores the score under the skill name of the first option in the current section's data.
        /// A _currQuestionNum outside 0-5 stores nothing.
        /// </summary>
        private void SetScore(int numCorrect)
        {
            switch (_currQuestionNum)
            {
                case 0:
                    _scoring[_datasetData.PersonajeOptions[0].SkillName] = new short[] { (short)numCorrect, 1 };
                    break;
                case 1:
                    _scoring[_datasetData.EscenarioOptions[0].SkillName] = new short[] { (short)numCorrect, 1 };
                    break;
                case 2:
                    _scoring[_datasetData.ProblemaOptions[0].SkillName] = new short[] { (short)numCorrect, 1 };
                    break;
                case 3:
                    _scoring[_datasetData.TramaOptions[0].SkillName] = new short[] { (short)numCorrect, 1 };
                    break;
                case 4:
                    _scoring[_datasetData.SolucionOptions[0].SkillName] = new short[] { (short)numCorrect, 1 };
                    break;
                case 5:
                    _scoring[_datasetData.MoralejaOptions[0].SkillName] = new short[] { (short)numCorrect, 1 };
                    break;
            }
        }

        /// <summary>
        /// Moves the plot to the next slot after one is filled. It unhighlights the card just
        /// placed and advances _numTries. While slots remain, it marks the card for the next slot
        /// as correct. Example: with _indexes {2,0,1}, after slot 0 the card at slot 0 becomes the
        /// answer. At _numTries 3 it stops before _indexes would be read past its end.
        /// </summary>
        private void TramaReset()
        {
            _tramaOptions[_rightOptionIndex].Unhighlight();
            _numTries++;
            if (_numTries >= NumOptions) return;
            _tramaOptions[_indexes[_numTries]].IsCorrect = true;
            _rightOptionIndex = _indexes[_numTries];
        }

        /// <summary>
        /// Builds the map icon or icons for the section just finished; it runs before the next
        /// question's content replaces _targetGraphic. Right after the plot (_currQuestionNum 4),
        /// it makes three icons from the cards in target order at map positions 3-5. Otherwise it
        /// makes one icon from the previous correct answer. At 0 nothing has been answered yet.
        /// </summary>
        private void SetUpStoryMap()
        {
            if (_currQuestionNum == 4)
            {
                for (int i = 0; i < _tramaOptions.Count; i++)
                {
                    IGraphic background = InitializeGraphic("smallFrame");
                    // _indexes[i] is the slot of the card that belongs to target i, so the icons
                    // show the correct story order.
                    var graphic = InitializeGraphic(_tramaOptions[_indexes[i]].OptionPicture.MediaName);
                    graphic.Resize(110, 110);

                    StoryMapIcon mapIcon = _centralMessageDataset ? new StoryMapIcon(background, graphic, _storyBoardIconLocationsForCentralMessage[3 + i]) :
                                                                    new StoryMapIcon(background, graphic, _storyBoardIconLocations[3 + i]);
                    mapIcon.MakeInvisible();
                    _storyMapIcons.Add(mapIcon);

                    foreach (var target in _tramaTargets)
                    {
                        target.Visible = false;
                    }
                }
            }
            else if (_currQuestionNum > 0)
            {
                // Copies the previous correct answer's picture and text. This must happen before
                // SetUpAudiosAndGraphics disposes _targetGraphic and _targetText.
                IGraphic background = InitializeGraphic("smallFrame");
                var graphic = InitializeGraphic(_targetGraphic.MediaName);
                graphic.Resize(110, 110);
                IText text = InitializeText(_targetText.MediaName, 18);
                text.FontFamily = FontFamily.SinkinSans300Light;
                StoryMapIcon mapIcon;
                if (_hasText)
                {
                    if (_centralMessageDataset)
                    {
                        // Position index: answers 1-3 use entries 0-2. In the central-message
                        // layout, a value of 5 or more skips the plot entries 3-5, so the solution
                        // goes to entry 6 and the central message to entry 7.
                        mapIcon = _currQuestionNum >= 5 ? new StoryMapIcon(background, graphic, _storyBoardIconLocationsForCentralMessage[_currQuestionNum + 1], text, true) :
                                                          new StoryMapIcon(background, graphic, _storyBoardIconLocationsForCentralMessage[_currQuestionNum - 1], text);
                    }
                    else
                    {
                        mapIcon = _currQuestionNum == 5 ? new StoryMapIcon(background, graphic, _storyBoardIconLocationsWithText[_currQuestionNum + 1], text, true) :
                                                          new StoryMapIcon(background, graphic, _storyBoardIconLocationsWithText[_currQuestionNum - 1], text);
                    }
                }
                else
                {
                    // Without text, the solution (value 5) goes to entry 6 after the three plot
                    // positions; other answers use value minus one.
                    mapIcon = _currQuestionNum == 5 ? new StoryMapIcon(background, graphic, _storyBoardIconLocations[_currQuestionNum + 1], text) :
                                                      new StoryMapIcon(background, graphic, _storyBoardIconLocations[_currQuestionNum - 1], text);
                }

                mapIcon.MakeInvisible();
                _storyMapIcons.Add(mapIcon);
            }
        }

        /// <summary>
        /// Draws the map for the current progress. Box i is in color when it is the current box
        /// (except at the end) or already answered, and gray otherwise. It also hides and disables
        /// every option and plot card and disables all map clickables, leaving StoryMap step 2 to
        /// enable the current box.
        /// </summary>
        private void ShowStoryMap(bool endOfActivity = false)
        {
            // Positions are set only on the first showing. Later calls just toggle visibility.
            if (_currQuestionNum == 0)
            {
                _storyMapBackground.Location = Point.Origin;
                _storyMapArrows.Location = Point.Origin;
                foreach (var button in _storyMapGraphics)
                {
                    button.Location = Point.Origin;
                    button.GraySprite.Location = Point.Origin;
                    button.GraySprite.Visible = true;
                }
            }

            _storyMapBackground.Visible = true;
            _storyMapArrows.Visible = true;

            // Uses the option count (three) to index the plot lists too, which also hold three
            // entries each.
            for (int i = 0; i < _options.Count; i++)
            {
                _options[i].MakeInvisible();
                _options[i].Disable();
                _optionClickables[i].Disable();
                _tramaClickables[i].Disable();
                _tramaOptions[i].MakeInvisible();
            }

            for (int i = 0; i < _storyMapGraphics.Count; i++)
            {
                _storyMapClickables[i].Disable();

                // At the end, _currQuestionNum equals the number of sections asked, so the i <
                // _currQuestionNum branch colors every answered box.
                if (i == _currQuestionNum && !endOfActivity)
                {
                    _storyMapGraphics[i].GraySprite.Visible = false;
                    _storyMapGraphics[i].Visible = true;
                }
                else if (i < _currQuestionNum)
                {
                    _storyMapGraphics[i].GraySprite.Visible = false;
                    _storyMapGraphics[i].Visible = true;
                }
                else
                {
                    _storyMapGraphics[i].GraySprite.Visible = true;
                }
            }

            // After the first question there is question UI to hide and built icons to reveal.
            if (_currQuestionNum > 0)
            {
                _questionLabel.Visible = false;
                _questionBackground.Visible = false;
                _checkmarkDim.Visible = false;
                _checkmark.Visible = false;
                _tramaBackground.Visible = false;

                foreach (var mapIcon in _storyMapIcons)
                {
                    mapIcon.MakeVisible();
                }
            }
        }

        /// <summary>
        /// Creates every sprite used by the activity, once, during SetUp. This includes three plot
        /// targets, three plot cards with their press areas, three option icons with their press
        /// areas, and the map boxes in question order (character, setting, problem, plot, solution,
        /// then central message when present). The asset variants depend on _textString and
        /// _centralMessageDataset.
        /// </summary>
        private void InitializeInitialSprites()
        {
            _storyMapIcons = new List<StoryMapIcon>();
            _tramaClickables = new List<IRectangleSprite>();
            _optionClickables = new List<IRectangleSprite>();
            _options = new List<Option>();
            _tramaTargets = new List<IButtonSprite>();
            _tramaIcons = new List<IButtonSprite>();
            _tramaOptions = new List<Option>();
            _optionIcons = new List<IButtonSprite>();

            _correctSfx = InitializeAudio("correctSfx", AudioType.SoundEffect);
            _wrongSfx = InitializeAudio("wrongSfx", AudioType.SoundEffect);

            _storyMapBackground = InitializeGraphic("storyMapBackground");
            _questionBackground = InitializeGraphic("questionBackground");
            _storyMapArrows = InitializeGraphic("arrows" + _textString);
            _questionBackground.Location = Point.Origin;
            _questionBackground.Visible = false;

            _tramaBackground = InitializeGraphic("tramaBackground");
            _tramaBackground.Location = Point.Origin;
            _tramaBackground.Visible = false;

            _questionLabelHi = InitializeGraphic("bigLabel_hi");
            _questionLabelHi.Location = Point.Origin;
            _questionLabelHi.Visible = false;

            _checkmarkDim = InitializeButtonSprite("checkMark_dim");
            _checkmark = InitializeButtonSprite("checkMark", "checkMark_hi", "checkMark_depressed");
            _checkmark.Location = _checkMarkLocation;
            _checkmark.Visible = false;
            _checkmarkDim.Location = _checkMarkLocation;
            _checkmarkDim.Visible = false;
            // The choice-question handler is attached first. OrderingQuestion swaps it for
            // TramaCheckmarkOnPressEnded, and question 4 setup swaps it back.
            _checkmark.PressEnded += CheckmarkOnPressEnded;

            _pauseAudio = InitializeAudio("pause", AudioType.SoundEffect);

            for (int i = 0; i < NumOptions; i++)
            {
                var tramaTarget = InitializeButtonSprite("tramaTarget");
                tramaTarget.ButtonHighlight = InitializeGraphic("tramaTarget_hi");
                tramaTarget.ButtonHighlight.ChangeParentTo(tramaTarget.ButtonNormal, false);
                _tramaTargets.Add(tramaTarget);
            }

            for (int i = 0; i < NumOptions; i++)
            {
                var tramaClickable = InitializeRectangleSprite(new Rect(0, 0, TramaOptionWidth, TramaOptionHeight));
                tramaClickable.PressBegan += TramaOptionOnPressBegan;
                tramaClickable.PressEnded += TramaOptionOnPressEnded;
                _tramaClickables.Add(tramaClickable);

                var tramaIcon = InitializeButtonSprite("largeTramaFrame");
                tramaIcon.ButtonHighlight = InitializeGraphic("largeTramaFrame_hi");
                tramaIcon.ButtonHighlight.ChangeParentTo(tramaIcon.ButtonNormal, false);
                _tramaIcons.Add(tramaIcon);

                // The central-message layout always uses the "_text" option art, even though its
                // _textString is "_moraleja".
                var icon = _centralMessageDataset ? InitializeButtonSprite("icon_button_text") :
                                                    InitializeButtonSprite("icon_button" + _textString);
                icon.ButtonHighlight = _centralMessageDataset ? InitializeGraphic("icon_button_hi_text") :
                                                                InitializeGraphic("icon_button_hi" + _textString);
                icon.ButtonHighlight.ChangeParentTo(icon.ButtonNormal, false);
                _optionIcons.Add(icon);

                var clickable = _hasText ? InitializeRectangleSprite(new Rect(0, 0, OptionWidth, OptionHeightWithText)) :
                                           InitializeRectangleSprite(new Rect(0, 0, OptionWidth, OptionHeight));
                clickable.PressBegan += OptionPressBegan;
                _optionClickables.Add(clickable);
            }

            // Box order sets the meaning of each index: box i is question i, matching
            // _currQuestionNum and the press areas.
            _storyMapGraphics = new List<IButtonSprite>();
            var button = InitializeButtonSprite("personajesBox" + _textString,
                "personajesBox_hi" + _textString, "personajesBox_hi" + _textString);
            button.GraySprite = InitializeGraphic("personajesBox_gray" + _textString);
            _storyMapGraphics.Add(button);

            button = InitializeButtonSprite("escenarioBox" + _textString,
                "escenarioBox_hi" + _textString, "escenarioBox_hi" + _textString);
            button.GraySprite = InitializeGraphic("escenarioBox_gray" + _textString);
            _storyMapGraphics.Add(button);

            button = InitializeButtonSprite("problemaBox" + _textString,
                "problemaBox_hi" + _textString, "problemaBox_hi" + _textString);
            button.GraySprite = InitializeGraphic("problemaBox_gray" + _textString);
            _storyMapGraphics.Add(button);

            button = InitializeButtonSprite("tramaBox" + _textString,
                "tramaBox_hi" + _textString, "tramaBox_hi" + _textString);
            button.GraySprite = InitializeGraphic("tramaBox_gray" + _textString);
            _storyMapGraphics.Add(button);

            button = InitializeButtonSprite("solucionBox" + _textString,
                "solucionBox_hi" + _textString, "solucionBox_hi" + _textString);
            button.GraySprite = InitializeGraphic("solucionBox_gray" + _textString);
            _storyMapGraphics.Add(button);

            if (_centralMessageDataset)
            {
                button = InitializeButtonSprite("moralejaBox", "moralejaBox_hi", "moralejaBox_hi");
                button.GraySprite = InitializeGraphic("moralejaBox_gray");
                _storyMapGraphics.Add(button);
            }

            // Press areas are chosen to match the box art variant, and the counts match the boxes:
            // six for central message, five otherwise.
            _storyMapClickables = new List<IRectangleSprite>();
            if (_centralMessageDataset)
            {
                foreach (var rect in _storyBoardRectsForCentralMessage)
                {
                    var clickable = InitializeRectangleSprite(rect);
                    _storyMapClickables.Add(clickable);
                }
            }
            else if (_hasText)
            {
                foreach (var rect in _storyBoardRectsWithText)
                {
                    var clickable = InitializeRectangleSprite(rect);
                    _storyMapClickables.Add(clickable);
                }
            }
            else
            {
                foreach (var rect in _storyBoardRects)
                {
                    var clickable = InitializeRectangleSprite(rect);
                    _storyMapClickables.Add(clickable);
                }
            }
        }

        /// <summary>
        /// Loads the next question's content into the option slots, ordered by _indexes, and marks
        /// slot _indexes[0] as correct. It then copies that option's picture and text into
        /// _targetGraphic and _targetText, which the next SetUpStoryMap turns into a map icon.
        /// </summary>
        private void SetUpAudiosAndGraphics()
        {
            foreach (var option in _options)
            {
                option.Clear();
            }

            // Each section loads a new label graphic, so the previous one is disposed first.
            if (_currQuestionNum > 0)
            {
                _questionLabel.Dispose();
            }
            _rightOptionIndex = _indexes[0];
            switch (_currQuestionNum)
            {
                case 0:
                    _sectionAudio = InitializeAudio("character_instruct1");
                    _questionAudio = InitializeAudio("character_instruct2");
                    _firstIncorrectAudio = InitializeAudioWithEnglishSupport("character_instruct3");
                    _secondIncorrectAudio = InitializeAudioWithEnglishSupport("character_instruct4");

                    _questionLabel = InitializeGraphic("personajesLabel");
                    for (int i = 0; i < 3; i++)
                    {
                        IAudio audio = InitializeAudio("personaje_audio" + (i + 1));
                        IText text;
                        if (_hasText)
                        {
                            text = InitializeText(_datasetData.PersonajeOptions[i].OptionText, OptionFontSize);
                            text.FontFamily = FontFamily.SinkinSans300Light;
                        }
                        else
                        {
                            text = InitializeText("");
                        }
                        IGraphic picture = InitializeGraphic("personaje" + (i + 1));
                        // Content item i goes to slot _indexes[i], so item 1 always lands at
                        // _rightOptionIndex.
                        _options[_indexes[i]].Update(audio, text, picture);
                    }
                    break;
                case 1:
                    _sectionAudio = InitializeAudio("setting_instruct1");
                    _questionAudio = InitializeAudio("setting_instruct2");
                    _firstIncorrectAudio = InitializeAudioWithEnglishSupport("setting_instruct3");
                    _secondIncorrectAudio = InitializeAudioWithEnglishSupport("setting_instruct4");

                    _questionLabel = InitializeGraphic("escenarioLabel");
                    for (int i = 0; i < 3; i++)
                    {
                        IAudio audio = InitializeAudio("escenario_audio" + (i + 1));
                        IText text;
                        if (_hasText)
                        {
                            text = InitializeText(_datasetData.EscenarioOptions[i].OptionText, OptionFontSize);
                            text.FontFamily = FontFamily.SinkinSans300Light;
                        }
                        else
                        {
                            text = InitializeText("");
                        }
                        IGraphic picture = InitializeGraphic("escenario" + (i + 1));
                        _options[_indexes[i]].Update(audio, text, picture);
                    }
                    break;
                case 2:
                    _sectionAudio = InitializeAudio("problem_instruct1");
                    _questionAudio = InitializeAudio("problem_instruct2");
                    _firstIncorrectAudio = InitializeAudioWithEnglishSupport("problem_instruct4");
                    _secondIncorrectAudio = InitializeAudioWithEnglishSupport("problem_instruct3");

                    _questionLabel = InitializeGraphic("problemaLabel");
                    for (int i = 0; i < 3; i++)
                    {
                        IAudio audio = InitializeAudio("problema_audio" + (i + 1));
                        IText text;
                        if (_hasText)
                        {
                            text = InitializeText(_datasetData.ProblemaOptions[i].OptionText, OptionFontSize);
                            text.FontFamily = FontFamily.SinkinSans300Light;
                        }
                        else
                        {
                            text = InitializeText("");
                        }
                        IGraphic picture = InitializeGraphic("problema" + (i + 1));
                        _options[_indexes[i]].Update(audio, text, picture);
                    }
                    break;
                // The plot loads its cards into _tramaOptions instead of _options and has no
                // second-incorrect audio, because misses there go through TramaIncorrect. The
                // checkmark stays hidden because cards are judged when dropped.
                case 3:
                    _sectionAudio = InitializeAudio("plot_instruct1");
                    _questionAudio = InitializeAudio("plot_instruct3");
                    _firstIncorrectAudio = InitializeAudio("plot_instruct9");

                    _checkmark.Visible = false;
                    _checkmarkDim.Visible = false;

                    for (int i = 0; i < 3; i++)
                    {
                        IAudio audio = InitializeAudio("trama_audio" + (i + 1));
                        IText text = InitializeText("");
                        IGraphic picture = InitializeGraphic("trama" + (i + 1));
                        _tramaOptions[_indexes[i]].Update(audio, text, picture);
                    }

                    _tramaOptions[_rightOptionIndex].IsCorrect = true;
                    foreach (var option in _tramaOptions)
                    {
                        option.MakeInvisible();
                    }
                    break;
                // Restores the choice-question checkmark handler and disposes the plot cards.
                // SetUpStoryMap already copied their pictures into map icons earlier in this map
                // visit.
                case 4:
                    _checkmark.PressEnded += CheckmarkOnPressEnded;
                    _checkmark.PressEnded -= TramaCheckmarkOnPressEnded;

                    foreach (var option in _tramaOptions)
                    {
                        option.Dispose();
                    }

                    _questionLabelHi.Location = Point.Origin;
                    _sectionAudio = InitializeAudio("solution_instruct1");
                    _questionAudio = InitializeAudio("solution_instruct2");
                    _firstIncorrectAudio = InitializeAudioWithEnglishSupport("solution_instruct3");
                    _secondIncorrectAudio = InitializeAudioWithEnglishSupport("solution_instruct4");

                    _questionLabel = InitializeGraphic("solucionLabel");
                    for (int i = 0; i < 3; i++)
                    {
                        IAudio audio = InitializeAudio("solucion_audio" + (i + 1));
                        IText text;
                        if (_hasText)
                        {
                            text = InitializeText(_datasetData.SolucionOptions[i].OptionText, OptionFontSize);
                            text.FontFamily = FontFamily.SinkinSans300Light;
                        }
                        else
                        {
                            text = InitializeText("");
                        }
                        IGraphic picture = InitializeGraphic("solucion" + (i + 1));
                        _options[_indexes[i]].Update(audio, text, picture);
                    }
                    break;
                case 5:
                    foreach (var option in _tramaOptions)
                    {
                        option.Dispose();
                    }

                    _sectionAudio = InitializeAudio("centralMessage_instruct1");
                    _questionAudio = InitializeAudio("centralMessage_instruct2");
                    _firstIncorrectAudio = InitializeAudioWithEnglishSupport("centralMessage_instruct3");
                    _secondIncorrectAudio = InitializeAudioWithEnglishSupport("centralMessage_instruct4");

                    _questionLabel = InitializeGraphic("moralejaLabel");
                    // Central-message options get highlight handlers, and each audio is paired
                    // with its text, so the words light up in orange as the audio plays.
                    _audioTexts = new Dictionary<IAudio, IText>();
                    for (int i = 0; i < 3; i++)
                    {
                        IAudio audio = InitializeAudio("moraleja_audio" + (i + 1));
                        audio.Started += Moraleja_AudioStarted;
                        audio.Stopped += Moraleja_AudioStopped;
                        audio.CuePointReached += Moraleja_CuePointReached;
                        IText text;
                        if (_hasText)
                        {
                            text = InitializeText(_datasetData.MoralejaOptions[i].OptionText, OptionFontSize);
                            text.FontFamily = FontFamily.SinkinSans300Light;
                            text.SetHighlightColor(Colors.Orange);
                        }
                        else
                        {
                            text = InitializeText("");
                        }
                        IGraphic picture = InitializeGraphic("moraleja" + (i + 1));
                        _options[_indexes[i]].Update(audio, text, picture);
                        _audioTexts[audio] = text;
                    }
                    break;
            }

            _questionLabel.Visible = false;
            _questionLabel.Location = Point.Origin;
            _options[_rightOptionIndex].IsCorrect = true;
            foreach (var option in _options)
            {
                option.MakeInvisible();
            }

            // Keeps its own copy of the correct answer's picture and text, because the option
            // slots are cleared and reused by the next question.
            _targetGraphic?.Dispose();
            _targetGraphic = InitializeGraphic(_options[_rightOptionIndex].OptionPicture.MediaName);
            _targetText?.Dispose();
            _targetText = InitializeText(_options[_rightOptionIndex].OptionText.MediaName, OptionFontSize);
        }

        /// <summary>
        /// Makes the exit button flash while "letsGo" plays. An audio named "startDragging" makes
        /// the current plot target flash instead.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            string audioName = e.Audio.AudioName;
            if (audioName == "letsGo")
                NavBar.StartFlashing(NavBarButton.ExitButton);
            else if (audioName == "startDragging")
                _tramaTargets[_numTries].StartFlashing();
        }

        /// <summary>
        /// Stops the flashing started above. For "startDragging" it leaves the current target
        /// highlighted.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            string audioName = e.Audio.AudioName;
            if (audioName == "letsGo")
                NavBar.StopFlashing(NavBarButton.ExitButton);
            else if (audioName == "startDragging")
            {
                _tramaTargets[_numTries].StopFlashing();
                _tramaTargets[_numTries].Highlight();
            }
        }

        /// <summary>
        /// Releases the timer, map boxes, cards, options, clickables, icons and copied target media
        /// before handing off to the base class. Central-message audios also have their three
        /// handlers removed before disposal.
        /// </summary>
        public override void LetsGo()
        {
            _flashingTimer.Dispose();
            foreach (var btn in _storyMapGraphics)
            {
                btn.Dispose();
            }
            foreach (var clickable in _storyMapClickables)
            {
                clickable.Dispose();
            }
            foreach (var option in _tramaOptions)
            {
                option.Dispose();
            }
            foreach (var clickable in _tramaClickables)
            {
                clickable.Dispose();
            }
            foreach (var option in _options)
            {
                option.Dispose();
            }
            foreach (var clickable in _optionClickables)
            {
                clickable.Dispose();
            }

            foreach (var mapIcon in _storyMapIcons)
            {
                mapIcon.Dispose();
            }

            _targetGraphic.Dispose();
            _targetText.Dispose();

            // _audioTexts exists only if the central-message question was set up.
            if (_audioTexts != null)
            {
                foreach (var audio in _audioTexts
                    .Select(kv => kv.Key)
                    .Where(a => a != null))
                {
                    audio.Started -= Moraleja_AudioStarted;
                    audio.Stopped -= Moraleja_AudioStopped;
                    audio.CuePointReached -= Moraleja_CuePointReached;
                    audio.SafeDispose();
                }
            }
            base.LetsGo();
        }

        /// <summary>
        /// Loads audio whose type depends on EnglishSupport. It is used for lines such as
        /// incorrect-answer feedback, which English-L1 students on early datasets get as Dialog
        /// rather than Instruction.
        /// </summary>
        public IAudio InitializeAudioWithEnglishSupport(string mediaName, AudioRequirement requirement = AudioRequirement.Required, bool waitForDownload = true)
        {
            var type = EnglishSupport ? AudioType.Dialog : AudioType.Instruction;
            return InitializeAudio(mediaName, type, requirement, waitForDownload);
        }
    }
}
