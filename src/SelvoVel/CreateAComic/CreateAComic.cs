/*
 * A comic-building activity run as numbered states. Media is loaded and laid out, then the user
 * picks a left and a right character by tapping each side to cycle through three options, and
 * drags props out of a slide-up tray. After Done, the user drags one of three phrase bubbles into
 * the right speech bubble. Each state method switches on StateManager.Interaction. Press handlers
 * attached along the way move between states with GoToState, so the flow depends on fields they
 * share: the character indices, the _propMoved flags, _selectedText and _firstIncorrect. The audio
 * start and stop overrides tie flashing and highlighting to narration clip names, and TimedOut
 * forces progress when the user is idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.CreateAComic
{
    /// <summary>
    /// State IDs below are used both by the [State] attributes and by GoToState calls, so each must
    /// stay distinct. Each state method's default case calls RepeatInteraction once its numbered
    /// steps are past.
    /// </summary>
    [ProductFeature(Product.CreateAComic), ActivityVisibility(ReleaseLevel.Shipped)]
	public class CreateAComic : Activity
	{
        protected const int InitializeMedia = 1;
        protected const int Introduction = 2;
        protected const int ChooseCharacters = 3;
        protected const int ChooseAnotherCharacter = 4;
        protected const int PropsAndCharacters = 5;
        protected const int ChoosePhrase = 6;
        protected const int CorrectAnswer = 7;
        protected const int IncorrectAnswer = 8;

        // Images
        private IGraphic _titlePage;
        private IGraphic _background;
        private IGraphic _border;
        private IGraphic _leftBubble;
        private IGraphic _rightBubble;
        private IGraphic _rightBubbleBlank;
        private IGraphic _rightBubbleBlankHi;
        private IGraphic _leftBubbleHi;
        private IGraphic _rightBubbleHi;
        private IGraphic _dialogTray;
        private IGraphic _dialogTrayPanel;
        private IGraphic _doneButton;
        private IGraphic _doneButtonHi;
        private IGraphic _propTray;
        private IGraphic _propTrayPanel;
        private IGraphic _propTrayPanelArrow;
        private IGraphic _propTrayPanelArrowDown;
        /// <summary>
        /// Two placeholder outlines: index 0 is the left slot and index 1 the right slot. They are
        /// shown until a character is chosen for that side.
        /// </summary>
        private IGraphic[] _characterOutline;
        /// <summary>
        /// Three candidate characters per side, filled in IntroductionState; only the one at
        /// _leftCharShowing or _rightCharShowing is on screen and the rest sit at _offScreen.
        /// </summary>
        private IGraphic[] _Left;
        private IGraphic[] _Right;

        // Audio
        private IAudio _CT_4_lily;
        private IAudio _CT_12_lily;
        private IAudio _CT_13_lily;
        private IAudio _CT_14_lily;
        private IAudio _CT_16_lily;
        private IAudio _CT_17_lily;
        private IAudio _CT_19_lily;
        private IAudio _CT_20_lily;
        private IAudio _CT_22_lily;
        private IAudio _CT_23_lily;
        private IAudio _CT_26_lily;
        private IAudio _CT_27_lily;
        private IAudio _CT_28_lily;
        private IAudio _CT_29_lily;
        private IAudio _CT_52_lily;
        private IAudio _CT_53_lily;
        private IAudio _CT_54_lily;
        private IAudio _CT_55_lily;
        private IAudio _LeftBubbleAudio;
        private IAudio _IntroBGM;
        private IAudio _correctPhrase;
        private IAudio _distractorPhrase1;
        private IAudio _distractorPhrase2;

        // Miscellaneous local variables
        private int _selectedText;
        /// <summary>
        /// Index into _Left of the character now shown, or -1 while only the outline is visible;
        /// LeftCharacter steps it -1, 0, 1, 2, 0 and so on.
        /// </summary>
        private int _leftCharShowing;
        private int _rightCharShowing;
        /// <summary>
        /// One flag per prop, set once that prop is grabbed (or forced by ChoosePhrase and
        /// TimedOut). Unmoved props are parked off screen when the tray retracts and hidden on
        /// Done. Once all three are true, HidePropTray removes the tray entirely.
        /// </summary>
        private bool[] _propMoved;
        /// <summary>
        /// One-shot guard: starts true and is cleared the first time both sides have a character,
        /// so PropsAndCharacters is entered only once however often characters are cycled.
        /// </summary>
        private bool _charactersChosen = true;
        /// <summary>
        /// Set on entering CorrectAnswer; the Correct_Phrase audio handlers only highlight the
        /// blank right bubble after this, because the same clip also plays while bubbles are being
        /// chosen.
        /// </summary>
        private bool _answered = false;
        /// <summary>
        /// One-shot guard for the very first character press on either side, which may detour to
        /// ChooseAnotherCharacter.
        /// </summary>
        private bool _chooseAnotherCharacter = true;
        /// <summary>
        /// True until IncorrectAnswer is entered, so in CorrectAnswer true means the right phrase
        /// was picked on the first try; it selects CT_27+CT_22 versus CT_22 and CT_28 versus CT_29.
        /// </summary>
        private bool _firstIncorrect = true;
        /// <summary>
        /// Set in Init and cleared on the first CT_53 start, so the prop tray is made visible only
        /// the first time that clip plays.
        /// </summary>
        private bool _firstTime;

        // Text
        private IText _leftTextBox;
        private IText _rightTextBox;
        private IText _distractor1;
        private IText _distractor2;
        private IText _correctText;
        private Point _leftPoint;

        // Common constants
        private readonly Point _offScreen = new Point(2000, 2000);
        /// <summary>
        /// Three vertical slots for the phrase bubbles. ChoosePhraseState finds which bubble sits
        /// in which slot by Y windows 40–50, 170–180 and 300–310, which contain 46, 176 and 306, so
        /// changing these Y values means changing those windows too.
        /// </summary>
        private readonly List<Point> _SmallBubblePoints = new List<Point>()
        {
            new Point(38, 46), new Point(38, 176), new Point(38, 306)
        };
        /// <summary>
        /// Tray slot for each prop, by matching index: _Props[i] goes to _PropLocs[i] whenever the
        /// tray expands and that prop has not been moved yet.
        /// </summary>
        private readonly List<Point> _PropLocs = new List<Point>()
        {
            new Point(255, 470), new Point(365, 470), new Point(475, 470)
        };

        // Dataset access variables
        private CreateAComicData _dataSet;
        /// <summary>
        /// Index meaning is fixed: 0 and 1 carry the distractors and 2 carries the correct phrase,
        /// which is why _selectedText == 2 means a correct answer.
        /// </summary>
        private List<IGraphic> _SmallBubbles;
        private List<IGraphic> _Props;
        private List<IText> _SmallRightTextBoxChoices;
        private List<IText> _RightTextBoxChoices;

		/// <summary>
		/// initializes a new instance of the <see cref="CreateAComic"/> class.
		/// </summary>
		/// <param name="dependencies">Dependencies.</param>
		public CreateAComic(ActivityDependencies dependencies) : base(dependencies)
		{
		}

        /// <summary>
        /// Role-named views over the bubble list, following its fixed index order;
        /// CorrectBubbleChoice is always _SmallBubbles[2] whatever slot the shuffle gave it.
        /// </summary>
        protected IGraphic FirstDistractor
        {
            get { return _SmallBubbles[0]; }
        }

        protected IGraphic SecondDistractor
        {
            get { return _SmallBubbles[1]; }
        }

        protected IGraphic CorrectBubbleChoice
        {
            get { return _SmallBubbles[2]; }
        }

        protected IGraphic DoneButton
        {
            get { return _doneButton; }
        }

        /// <summary>
        /// Returns the up-arrow sprite of the prop tray, not the prop list; the individual props
        /// are exposed by Prop1 to Prop3.
        /// </summary>
        protected IGraphic Props
        {
            get { return _propTrayPanelArrow; }
        }

        protected IGraphic Prop1
        {
            get { return _Props[0]; }
        }

        protected IGraphic Prop2
        {
            get { return _Props[1]; }
        }

        protected IGraphic Prop3
        {
            get { return _Props[2]; }
        }

        /// <summary>
        /// Yields the left outline while no character is chosen (-1), else the chosen left graphic;
        /// valid only after IntroductionState has filled _Left.
        /// </summary>
        protected IGraphic LeftCharAccessor
        {
            get { return _leftCharShowing == -1 ? _characterOutline[0] : _Left[_leftCharShowing]; }
        }

        protected IGraphic RightCharAccessor
        {
            get { return _rightCharShowing == -1 ? _characterOutline[1] : _Right[_rightCharShowing]; }
        }

        /// <summary>
        /// Counts the candidate array with LINQ; it is 3 once IntroductionState interaction 0 has
        /// run, and _Left is null before that.
        /// </summary>
        protected int PossibleLeftCharacterCount
        {
            get { return _Left.Count(); }
        }

        protected int PossibleRightCharacterCount
        {
            get { return _Right.Count(); }
        }

        /// <summary>
        /// Centre of the question bubble, the target that phrase bubbles are dropped onto.
        /// </summary>
        protected Point AnswerPoint
        {
            get { return _rightBubble.GetMidPoint(); }
        }

        /// <summary>
        /// Resolves the data set for the current DataSet number, and resets both character indices
        /// to -1 so the outlines show and the both-sides-chosen check in the press handlers starts
        /// unmet.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            _dataSet = CreateAComicStaticData.GetDataSet(DataSet);
            _leftCharShowing = -1;
            _rightCharShowing = -1;
            _firstTime = true;
        }

        /// <summary>
        /// Interaction 0 loads every audio clip, graphic and text box from the data set;
        /// interaction 1 positions the dialog tray contents and wires highlight sprites;
        /// interaction 2 moves to Introduction. Later states assume all of these fields are set.
        /// </summary>
        [State(InitializeMedia)]
        public void InitializeMediaState()
        {
            string firstText;
            string secondText;
            List<string> distractorText;
            List<string> propsList;
            IGraphic graphic;

            switch (StateManager.Interaction)
            {
                case 0:
                    firstText = _dataSet.FirstText;
                    _leftPoint = _dataSet.LeftTextPoint;
                    secondText = _dataSet.SecondText;
                    distractorText = _dataSet.DistractorText;
                    propsList = _dataSet.PropsList;
                    _SmallBubbles = new List<IGraphic>();
                    _Props = new List<IGraphic>();

                    // Instantiate lily vo
                    _CT_12_lily = InitializeAudio("CT_12_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_13_lily = InitializeAudio("CT_13_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_14_lily = InitializeAudio("CT_14_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_16_lily = InitializeAudio("CT_16_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_17_lily = InitializeAudio("CT_17_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_19_lily = InitializeAudio("CT_19_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_20_lily = InitializeAudio("CT_20_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_22_lily = InitializeAudio("CT_22_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_23_lily = InitializeAudio("CT_23_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_26_lily = InitializeAudio("CT_26_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_27_lily = InitializeAudio("CT_27_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_28_lily = InitializeAudio("CT_28_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_29_lily = InitializeAudio("CT_29_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_12_lily = InitializeAudio("CT_12_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_52_lily = InitializeAudio("CT_52_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_53_lily = InitializeAudio("CT_53_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_54_lily = InitializeAudio("CT_54_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_55_lily = InitializeAudio("CT_55_lily", AudioType.Effect, AudioRequirement.Required);
                    _CT_4_lily = InitializeAudio("CT_4_lily", AudioType.Effect, AudioRequirement.Required);

                    // Instantiate other vo
                    _IntroBGM = InitializeAudio("CT_intermission_music", AudioType.BGM, AudioRequirement.Required);
                    _LeftBubbleAudio = InitializeAudio("Left_Bubble_Audio", AudioType.Word, AudioRequirement.Required);
                    _correctPhrase = InitializeAudio("Correct_Phrase", AudioType.Word, AudioRequirement.Required);
                    _distractorPhrase1 = InitializeAudio("Distracter_Phrase_1", AudioType.Word, AudioRequirement.Required);
                    _distractorPhrase2 = InitializeAudio("Distracter_Phrase_2", AudioType.Word, AudioRequirement.Required);

                    // Instantiate images
                    _titlePage = InitializeGraphic("title_page"); 
                    _background = InitializeGraphic("Background_Scene");
                    _border = InitializeGraphic("background_frame");
                    _dialogTray = InitializeGraphic("dialog_tray");
                    _dialogTrayPanel = InitializeGraphic("dialog_tray_panel", _dialogTray);
                    _leftBubble = InitializeGraphic("dialog_bubbleL"); 
                    _leftBubbleHi = InitializeGraphic("dialog_bubble_hiL");  
                    _rightBubble = InitializeGraphic("question_bubbleR");
                    _rightBubbleHi = InitializeGraphic("question_bubblehiR"); 
                    _rightBubbleBlank = InitializeGraphic("dialog_bubbleR");
                    _rightBubbleBlankHi = InitializeGraphic("dialog_bubble_hiR");
                    // Starts empty; Answer, AnswerText and the IncorrectAnswer tap handler fill it
                    // with the chosen phrase and centre it.
                    _rightTextBox = InitializeText("", _rightBubbleBlankHi);
                    _doneButton = InitializeGraphic("comic_done_button");
                    _doneButtonHi = InitializeGraphic("comic_done_button_hi", _doneButton);
                    _propTray = InitializeGraphic("prop_tray");
                    _propTray.HighlightSprite = InitializeGraphic("prop_tray_hi", _propTray);
                    _propTrayPanel = InitializeGraphic("prop_tray_panel", _propTray);
                    _propTrayPanelArrow = InitializeGraphic("tray_arrow", _propTray.HighlightSprite);
                    _propTrayPanelArrowDown = InitializeGraphic("tray_arrow");
                    // Both outlines use the same image, each with its own highlight sprite, so
                    // StartFlashing and Highlight work on either side independently.
                    _characterOutline = new IGraphic[2];
                    _characterOutline[0] = InitializeGraphic("character_outline");
                    _characterOutline[1] = InitializeGraphic("character_outline");
                    _characterOutline[0].HighlightSprite = InitializeGraphic("character_outline_hi");
                    _characterOutline[1].HighlightSprite = InitializeGraphic("character_outline_hi");

                    // Add the props
                    foreach (var name in propsList)
                    {
                        graphic = InitializeGraphic(name);
                        _Props.Add(graphic);
                    }
                    _propMoved = new bool[3];

                    // Add the texts
                    for (int i = 0; i < 3; ++i)
                    {
                        IGraphic convo = InitializeGraphic("dialog_bubbleR", _dialogTray);
                        IGraphic convoHi = InitializeGraphic("dialog_bubble_hiR", _dialogTray);
                        _SmallBubbles.Add(convo);
                        convo.HighlightSprite = convoHi;
                        _propMoved[i] = false;
                    }
                    _leftTextBox = InitializeText(firstText, 22, null);
                    _RightTextBoxChoices = new List<IText>();
                    _SmallRightTextBoxChoices = new List<IText>();
                    _RightTextBoxChoices.Add(InitializeText(secondText, 22));
                    _SmallRightTextBoxChoices.Add(InitializeText(secondText, 22, _dialogTray));
                    // Requires the data set to supply at least two distractor strings.
                    _distractor1 = InitializeText(distractorText[0], 22, _SmallBubbles[0].HighlightSprite);
                    _distractor2 = InitializeText(distractorText[1], 22, _SmallBubbles[1].HighlightSprite);
                    _correctText = InitializeText(secondText, 22, _SmallBubbles[2].HighlightSprite);

                    break;
                case 1:
                    //shuffle the bubbles (randomized answer order)
                    _dialogTray.Location = new Point(420, 1000);
                    // After the slot list is shuffled with RandomFactory, bubble i keeps its
                    // meaning but is placed at _SmallBubblePoints[i]. For example, slots reordered
                    // to (38,306), (38,46), (38,176) put distractor 1 at the bottom, distractor 2
                    // on top and the correct phrase in the middle.
                    _SmallBubblePoints.Shuffle(RandomFactory);
                    _distractor1.Visible = true;
                    _distractor1.Location = new Point(20, 35);
                    // Each phrase text is drawn 5 above bubble 0's z order so it shows over its
                    // bubble.
                    _distractor1.ZIndex = _SmallBubbles[0].ZIndex + 5;
                    _distractor2.Visible = true;
                    _distractor2.Location = new Point(20, 35);
                    _distractor2.ZIndex = _SmallBubbles[0].ZIndex + 5;
                    _correctText.Visible = true;
                    _correctText.Location = new Point(20, 35);
                    _correctText.ZIndex = _SmallBubbles[0].ZIndex + 5;
                    for (int i = 0; i < 3; i++)
                    {
                        // Both the bubble and its highlight get the same height, so highlighting
                        // swaps sprites without changing the size.
                        _SmallBubbles[i].Height = 123;
                        _SmallBubbles[i].HighlightSprite.Height = 123;
                        _SmallBubbles[i].Location = _SmallBubblePoints[i];
                    }

                    _dialogTrayPanel.Location = new Point(16, 45);
                    _titlePage.Location = new Point(0, 0);

                    // Assign highlights to sprites
                    _leftBubble.HighlightSprite = _leftBubbleHi;
                    _rightBubble.HighlightSprite = _rightBubbleHi;
                    break;
                case 2:
                    StateManager.GoToState(Introduction);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Interaction 0 picks the three left and three right character graphics; 1 mirrors and
        /// layers them and waits for intro music; 2 lays out background, border, bubbles and
        /// outlines; 3–4 play narration; 5 drops the title page and starts character choice.
        /// </summary>
        [State(Introduction)]
        public void IntroductionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The helper receives the activity's RandomFactory; SetLeft and SetRight ask
                    // it for name sets by key.
                    var characters = new Characters(RandomFactory);

                    // Left character list set up
                    _Left = new IGraphic[3];
                    _Right = new IGraphic[3];
                    SetLeft(characters);
                    SetRight(characters);
                    break;
                case 1:
                    for (int i = 0; i < 3; i++)
                    {
                        // Right-side characters are mirrored once here, so they must not be
                        // flipped again elsewhere.
                        _Right[i].FlipHorizontally();
                        // Characters sit 5 below the first prop's z order so props dragged onto
                        // them draw in front.
                        _Left[i].ZIndex = _Props[0].ZIndex - 5;
                        _Right[i].ZIndex = _Props[0].ZIndex - 5;
                    }
                    StateManager.WaitFor(AudioManager.Play(_IntroBGM));
                    break;
                case 2:
                    // Data sets 33 and 36 place the background at the origin; every other set
                    // insets it 15 px inside the border, which sits on top at z 5.
                    _background.Location = (DataSet == 33 || DataSet == 36) ? new Point(0, 0) : new Point(15, 15);
                    _border.Location = Point.Origin;
                    _border.ZIndex = 5;

                    _leftBubble.Location = new Point(23, 22);
                    _leftBubbleHi.Location = new Point(23, 22);
                    _leftBubble.ZIndex = 220;
                    _leftTextBox.ZIndex = _leftBubble.ZIndex + 5;
                    _leftTextBox.Visible = true;
                    _leftTextBox.Location = _leftPoint;

                    _rightBubble.Location = new Point(423, 22);
                    _rightBubble.ZIndex = 220;

                    _characterOutline[0].Location = new Point(74, 200);
                    _characterOutline[1].Location = new Point(464, 200);

                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_CT_13_lily));
                    break;
                case 4:
                    // Extra narration only for data set 3 on the very first run; otherwise nothing
                    // is waited on and the next interaction follows.
                    if (DataSet == 3 && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(_CT_14_lily));
                    }
                    break;
                case 5:
                    // The title page is not used after this, so it is disposed rather than hidden.
                    _titlePage.Dispose();
                    StateManager.GoToState(ChooseCharacters);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Interaction 0 sizes props and sets up the hidden tray and done button; 1 enables the
        /// tray and props and plays the instruction; 2 wires the character and tray handlers; 3
        /// opens input. The press handlers, not this method, leave the state.
        /// </summary>
        [State(ChooseCharacters)]
        public void ChooseCharactersState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Each side is capped at 100 independently: a 150×80 prop is requested as
                    // 100×80, a 60×90 prop stays 60×90. ResizeProp1–3 restore natural size when a
                    // prop is first grabbed.
                    foreach (var prop in _Props) // Max height or width == 100
                    {
                        prop.Resize(prop.Width < 100 ? prop.Width : 100, prop.Height < 100 ? prop.Height : 100, true, true, false);
                        prop.Dragging.IsEnabled = true;
                    }

                    // On grab, the prop is marked moved, raised above the other two props and kept
                    // above the down arrow. HidePropTray then retracts the tray and, once all
                    // three are out, removes it. These lambdas run before the ResizePropN handlers
                    // added in interaction 2.
                    _Props[0].PressBegan += (s,e) =>
                        {
                            _propMoved[0] = true;
                            SetZIndices(0);
                            _Props[0].ZIndex = MaxValue(_Props[0].ZIndex, _propTrayPanelArrowDown.ZIndex + 1);
                            HidePropTray();
                        };
                    _Props[1].PressBegan += (s,e) =>
                        {
                            _propMoved[1] = true;
                            SetZIndices(1);
                            _Props[1].ZIndex = MaxValue(_Props[1].ZIndex, _propTrayPanelArrowDown.ZIndex + 1);
                            HidePropTray();
                        };
                    _Props[2].PressBegan += (s,e) =>
                        {
                            _propMoved[2] = true;
                            SetZIndices(2);
                            _Props[2].ZIndex = MaxValue(_Props[2].ZIndex, _propTrayPanelArrowDown.ZIndex + 1);
                            HidePropTray();
                        };

                    // The tray starts hidden at y 539, the same retracted position RetractPropTray
                    // slides back to. Its arrow is rotated 180° about Z.
                    _propTray.Visible = false;
                    _propTray.Location = new Point(20, 539);
                    _propTrayPanelArrow.Location = new Point(400, 53);
                    _propTrayPanelArrow.Rotate(180, true, Axis.Z);
                    _propTrayPanelArrow.ZIndex = 1;
                    _propTrayPanel.Location = new Point(19, 42);
                    _propTray.ZIndex = 4;
                    _doneButton.Location = new Point(735, 476);
                    _doneButton.ZIndex = 220;
                    _doneButton.Visible = false;
                    // Input stays off through the instruction audio and is opened in interaction
                    // 3.
                    DisableUserInput(true);
                    // The background sits 10 below the first prop, and so below the characters
                    // placed at prop z minus 5.
                    _background.ZIndex = _Props[0].ZIndex - 10;
                    break;
                case 1:
                    _propTray.Enable();
                    _propTrayPanelArrowDown.Enable();
                    _propTrayPanelArrow.Enable();
                    for (int i = 0; i < 3; ++i)
                        _Props[i].Enable();
                    // Data set 3 plays CT_19 then CT_20, whose start events flash the outlines and
                    // then show and flash the tray. Other sets play CT_53, which flashes the
                    // outlines and shows the tray.
                    StateManager.WaitFor(DataSet == 3 ? 
                        AudioManager.PlayInstruction(new AudioSequence(_CT_19_lily, _CT_20_lily)) : 
                        AudioManager.PlayInstruction(_CT_53_lily));
                    break;
                case 2:
                    // The outline and all three characters on a side share one handler, so tapping
                    // whatever is shown on that side advances to the next character.
                    _characterOutline[0].Pressed += LeftCharacter;
                    _characterOutline[1].Pressed += RightCharacter;
                    _characterOutline[0].Enable();
                    _characterOutline[1].Enable();
                    for (int i = 0; i < 3; ++i)
                    {
                        _Left[i].Pressed += LeftCharacter;
                        _Right[i].Pressed += RightCharacter;
                        _Left[i].Enable();
                        _Right[i].Enable();
                    }
                    // The tray and up arrow expand the tray, and the down arrow retracts it;
                    // HidePropTray detaches all three once every prop is out.
                    _propTray.Pressed += ExpandPropTray;
                    _propTrayPanelArrow.Pressed += ExpandPropTray;
                    _propTrayPanelArrowDown.Pressed += RetractPropTray;
                    // Grabbing a prop restores its natural size, undoing the 100-pixel cap applied
                    // in interaction 0.
                    _Props[0].PressBegan += ResizeProp1;
                    _Props[1].PressBegan += ResizeProp2;
                    _Props[2].PressBegan += ResizeProp3;
                    break;
                case 3:
                    // The same 15000 value is passed at every step that waits on the user.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Only plays CT_52. No transition happens here; the character handlers stay attached, and
        /// they move on to PropsAndCharacters once both sides have a character. TimedOut treats
        /// this state like ChooseCharacters.
        /// </summary>
        [State(ChooseAnotherCharacter)]
        public void ChooseAnotherCharacterState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_CT_52_lily));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reached once both characters are chosen: reveals the done button and plays CT_4, whose
        /// start and stop events make the button flash. Props can still be dragged meanwhile.
        /// </summary>
        [State(PropsAndCharacters)]
        public void PropsAndCharactersState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Moves the button from its hidden spot at (735, 476) to (680, 470) and wires
                    // ChooseAPhrase, which detaches itself on first press.
                    _doneButton.Visible = true;
                    _doneButton.Location = new Point(680, 470);
                    _doneButton.HighlightSprite = _doneButtonHi;
                    _doneButton.Pressed += ChooseAPhrase;
                    _doneButton.Enable();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_CT_4_lily));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Interaction 0 locks characters and props; 1–2 read the left line and give instructions;
        /// 3 slides the phrase tray in; 4–6 read the bubbles top to bottom; 9–11 make them
        /// draggable and wire drop handling; 12–13 give the final instruction and open input.
        /// </summary>
        [State(ChoosePhrase)]
        public void ChoosePhraseState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    AudioManager.InterruptAllAudio();
                    _doneButton.Visible = false;

                    // Detaching the character handlers and setting every prop flag means
                    // HidePropTray below takes its all-moved branch and removes the tray and
                    // arrows.
                    for (int i = 0; i < 3; i++)
                    {
                        _Left[i].Pressed -= LeftCharacter;
                        _Right[i].Pressed -= RightCharacter;
                        _Left[i].Disable();
                        _Right[i].Disable();
                        _Props[i].Disable();
                        _propMoved[i] = true;
                    }

                    HidePropTray();
                    break;
                case 1:
                    // The start of CT_16 highlights the question bubble and its end clears it, via
                    // the audio handlers.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_LeftBubbleAudio, _CT_16_lily)));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_CT_17_lily));
                    break;
                case 3:
                    // The tray slide takes 1000 ms and the wait matches it, so the read-out starts
                    // once the bubbles are in place.
                    ExpandDialogTray();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // Finds the bubble sitting in the top slot (Y 46 lies in 40–50), highlights it
                    // and plays its phrase; i is the bubble index, so if _SmallBubblePoints[2] is
                    // (38,46) the correct phrase is read first. Interactions 5 and 6 repeat this
                    // for Y 176 and Y 306.
                    for (int i = 0; i < 3; ++i)
                    {
                        if (_SmallBubblePoints[i].IsYBetween(40, 50))
                        {
                            switch (i)
                            {
                                case 0:
                                    _SmallBubbles[0].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_distractorPhrase1));
                                    break;
                                case 1:
                                    _SmallBubbles[1].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_distractorPhrase2));
                                    break;
                                case 2:
                                    _SmallBubbles[2].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_correctPhrase));
                                    break;
                            }
                        }
                    }
                    break;
                case 5:
                    // Clears the previous highlight so only the bubble being read is lit.
                    for (int i = 0; i < 3; ++i)
                        _SmallBubbles[i].Unhighlight();
                    for (int i = 0; i < 3; ++i)
                    {
                        if (_SmallBubblePoints[i].IsYBetween(170, 180))
                        {
                            switch (i)
                            {
                                case 0:
                                    _SmallBubbles[0].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_distractorPhrase1));
                                    break;
                                case 1:
                                    _SmallBubbles[1].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_distractorPhrase2));
                                    break;
                                case 2:
                                    _SmallBubbles[2].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_correctPhrase));
                                    break;
                            }
                        }
                    }
                    break;
                case 6:
                    for (int i = 0; i < 3; ++i)
                        _SmallBubbles[i].Unhighlight();
                    for (int i = 0; i < 3; ++i)
                    {
                        if (_SmallBubblePoints[i].IsYBetween(300, 310))
                        {
                            switch (i)
                            {
                                case 0:
                                    _SmallBubbles[0].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_distractorPhrase1));
                                    break;
                                case 1:
                                    _SmallBubbles[1].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_distractorPhrase2));
                                    break;
                                case 2:
                                    _SmallBubbles[2].Highlight();
                                    StateManager.WaitFor(AudioManager.Play(_correctPhrase));
                                    break;
                            }
                        }
                    }
                    break;
                case 7:
                    for (int i = 0; i < 3; ++i)
                        _SmallBubbles[i].Unhighlight();
                    break;
                case 8:
                    break;
                case 9:
                    //make things draggable
                    for (int i = 0; i < 3; ++i)
                    {
                        // Bubbles start at z 1000; the press handlers below reset them to 250 for
                        // the pressed one and 245 for the others.
                        _SmallBubbles[i].Dragging.IsEnabled = true;
                        _SmallBubbles[i].ZIndex = 1000;
                    }
                    break;
                case 10:
                    // On press, the bubble is raised above the other two, its phrase plays, it
                    // alone is highlighted and _selectedText records its index, which Answer later
                    // reads to pick the next state.
                    _SmallBubbles[0].PressBegan += (sender, args) =>
                    {
                        _SmallBubbles[0].ZIndex = 250;
                        _SmallBubbles[1].ZIndex = 245;
                        _SmallBubbles[2].ZIndex = 245;
                        AudioManager.Play(_distractorPhrase1);
                        _SmallBubbles[0].Highlight();
                        _SmallBubbles[1].Unhighlight();
                        _SmallBubbles[2].Unhighlight();
                        _selectedText = 0;
                    };
                    _SmallBubbles[1].PressBegan += (sender, args) =>
                    {
                        _SmallBubbles[0].ZIndex = 245;
                        _SmallBubbles[1].ZIndex = 250;
                        _SmallBubbles[2].ZIndex = 245;
                        AudioManager.Play(_distractorPhrase2);
                        _SmallBubbles[1].Highlight();
                        _SmallBubbles[0].Unhighlight();
                        _SmallBubbles[2].Unhighlight();
                        _selectedText = 1;
                    };
                    _SmallBubbles[2].PressBegan += (sender, args) =>
                    {
                        _SmallBubbles[0].ZIndex = 245;
                        _SmallBubbles[1].ZIndex = 245;
                        _SmallBubbles[2].ZIndex = 250;
                        AudioManager.Play(_correctPhrase);
                        _SmallBubbles[2].Highlight();
                        _SmallBubbles[0].Unhighlight();
                        _SmallBubbles[1].Unhighlight();
                        _selectedText = 2;
                    };

                    // On release, a bubble overlapping the question bubble is parked off screen
                    // and handed to Answer. A miss snaps it back to its shuffled slot.
                    // _selectedText is set to i first, so it agrees with the argument Answer
                    // receives.
                    _SmallBubbles[0].PressEnded += (sender, args) =>
                    {
                        _SmallBubbles[0].Highlight();
                        _SmallBubbles[1].Unhighlight();
                        _SmallBubbles[2].Unhighlight();
                        _selectedText = 0;
                        if (_SmallBubbles[0].IsCollidingWith(_rightBubble))
                        {
                            _SmallBubbles[0].Location = _offScreen;
                            Answer(0);
                        }
                        else
                        {
                            _SmallBubbles[0].Location = _SmallBubblePoints[0];
                        }
                    };
                    _SmallBubbles[1].PressEnded += (sender, args) =>
                    {
                        _SmallBubbles[1].Highlight();
                        _SmallBubbles[0].Unhighlight();
                        _SmallBubbles[2].Unhighlight();
                        _selectedText = 1;
                        if (_SmallBubbles[1].IsCollidingWith(_rightBubble))
                        {
                            _SmallBubbles[1].Location = _offScreen;
                            Answer(1);
                        }
                        else
                        {
                            _SmallBubbles[1].Location = _SmallBubblePoints[1];
                        }
                    };
                    _SmallBubbles[2].PressEnded += (sender, args) =>
                    {
                        _SmallBubbles[2].Highlight();
                        _SmallBubbles[0].Unhighlight();
                        _SmallBubbles[1].Unhighlight();
                        _selectedText = 2;
                        if (_SmallBubbles[2].IsCollidingWith(_rightBubble))
                        {
                            _SmallBubbles[2].Location = _offScreen;
                            Answer(2);
                        }
                        else
                        {
                            _SmallBubbles[2].Location = _SmallBubblePoints[2];
                        }
                    };
                    break;
                case 11:
                    for (int i = 0; i < 3; i++)
                    {
                        _SmallBubbles[i].Enable();
                    }
                    break;
                case 12:
                    // CT_54 start flashes all three bubbles and CT_55 start flashes the question
                    // bubble; their stop events clear the flashing.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_CT_54_lily, _CT_55_lily)));
                    break;
                case 13:
                    // Input is opened only after the drop target is highlighted.
                    _rightBubble.Highlight();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Interaction 0 retracts the phrase tray and marks the answer given; 1–4 play praise and
        /// the finished dialogue, chosen by _firstIncorrect; 5 makes both speech bubbles
        /// tap-to-replay and touches the Next button; 6 opens input and plays CT_12, which flashes
        /// Next.
        /// </summary>
        [State(CorrectAnswer)]
        public void CorrectAnswerState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    AudioManager.InterruptAllAudio();
                    // RetractDialogTray itself registers the slide with StateManager.WaitFor, so
                    // this interaction waits for the 100 ms slide.
                    RetractDialogTray();
                    _doneButton.Visible = false;
                    _answered = true;
                    // Stops the flashing that CT_23 starts on the correct bubble after a wrong
                    // first try; the audio stop handler does not stop it.
                    _SmallBubbles[2].StopFlashing();
                    break;
                case 1:
                    StateManager.WaitFor(_firstIncorrect ?
                        AudioManager.Play(new AudioSequence(_CT_27_lily, _CT_22_lily)) : AudioManager.Play(_CT_22_lily));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_LeftBubbleAudio, _correctPhrase)));
                    break;
                case 3:
                    _rightBubble.Unhighlight();
                    break;
                case 4:
                    // Exactly one of these two plays: CT_28 after a first-try success, CT_29 after
                    // a retry.
                    if (_firstIncorrect)
                    {
                        StateManager.WaitFor(AudioManager.Play(_CT_28_lily));
                    }
                    if (!_firstIncorrect)
                    {
                        StateManager.WaitFor(AudioManager.Play(_CT_29_lily));
                    }
                    break;
                case 5:
                    // The left and right bubbles now replay their lines when tapped;
                    // Correct_Phrase also re-highlights the blank bubble because _answered is set.
                    _leftBubble.Pressed += (sender, args) => AudioManager.Play(_LeftBubbleAudio);
                    _rightBubbleBlank.Pressed += (sender, args) => AudioManager.Play(_correctPhrase);
                    NavBar.EnableButton(NavBarButton.NavigationNext, false);
                    _leftBubble.Enable();
                    _rightBubbleBlank.Enable();
                    break;
                case 6:
                    EnableUserInput(15000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_CT_12_lily));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered from Answer when a distractor was dropped. The correct bubble stays in its slot
        /// while the distractors are returned, locked and grayed, and dragging is turned off. The
        /// correct bubble becomes a tap target that fills the answer and goes to CorrectAnswer.
        /// </summary>
        [State(IncorrectAnswer)]
        public void FirstIncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    AudioManager.InterruptAllAudio();

                    // Cleared here so CorrectAnswer knows a retry happened.
                    _firstIncorrect = false;
                    _doneButton.Visible = false;
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_CT_26_lily));
                    break;
                case 2:
                    // Empties the blank bubble that Answer filled with the wrong phrase.
                    _rightTextBox.SetText("");
                    // Only the distractors (0 and 1) are reset; the dropped one was parked at
                    // _offScreen and returns to its slot here, disabled and unlit.
                    for (int i = 0; i < 2; i++)
                    {
                        _SmallBubbles[i].Location = _SmallBubblePoints[i];
                        _SmallBubbles[i].Disable();
                        _SmallBubbles[i].Unhighlight();
                    }

                    for (int i = 0; i < 3; i++)
                    {
                        _SmallBubbles[i].Dragging.IsEnabled = false;
                        _SmallBubbles[i].Pressed -= AnswerText;
                    }
                    // Graying the distractor texts marks them as no longer choosable; only bubble
                    // 2 is re-enabled below.
                    _distractor1.Gray();
                    _distractor2.Gray();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_CT_23_lily));
                    // The tap fills and centres the right text the same way Answer does (x = 166 −
                    // width/2), then goes straight to CorrectAnswer.
                    _SmallBubbles[2].Pressed += (sender, args) => {
                        _rightTextBox.SetText(_correctText.GetText());
                        int x = (int)_rightTextBox.Width/2;
                        x = 166 - x;
                        _rightTextBox.Location = new Point(x, 40);
                        StateManager.GoToState(CorrectAnswer);
                    };
                    _SmallBubbles[2].Enable();
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /****************
         * ACTION HANDLERS
         ***************/

        private void ChooseAPhrase(object sender, PressEventArgs e)
        {
            // Done handler: props never grabbed are hidden. The handler then detaches itself so a
            // second press cannot re-enter ChoosePhrase, and switches state.
            for (int i = 0; i < 3; ++i)
            {
                if (!_propMoved[i])
                {
                    _Props[i].Visible = false;
                }
            }
            _doneButton.Pressed -= ChooseAPhrase;
            StateManager.GoToState(ChoosePhrase);
        }

        /// <summary>
        /// Swaps the question bubble for the blank bubble at the same spot and writes the chosen
        /// bubble's text there with its audio. All bubbles are disabled, and the next state follows
        /// _selectedText. The blank bubble's z of 225 puts it above the 220 used for the speech
        /// bubbles.
        /// </summary>
        private void Answer(int selected)
        {
            _rightBubble.Visible = false;
            _rightBubbleBlank.Location = _rightBubble.Location;
            _rightBubbleBlank.ZIndex = 225;
            _rightBubbleBlank.HighlightSprite = _rightBubbleBlankHi;

            switch (selected)
            {
                case 0:
                    _rightTextBox.SetText(_distractor1.GetText());
                    AudioManager.Play(_distractorPhrase1);
                    break;
                case 1:
                    _rightTextBox.SetText(_distractor2.GetText());
                    AudioManager.Play(_distractorPhrase2);
                    break;
                case 2:
                    _rightTextBox.SetText(_correctText.GetText());
                    AudioManager.Play(_correctPhrase);
                    break;
            }
            // Centres the text on x 166: a text 200 wide gets x = 166 − 100 = 66, so its midpoint
            // lands at 166.
            int x = (int)_rightTextBox.Width/2;
            x = 166 - x;
            _rightTextBox.Location = new Point(x, 40);

            for (int i = 0; i < 3; ++i)
                _SmallBubbles[i].Disable();

            // The state is chosen from _selectedText; the drop handlers set it to the same index
            // they pass in.
            StateManager.GoToState(_selectedText == 2 ? CorrectAnswer : IncorrectAnswer);
        }

        /// <summary>
        /// Does the same display steps as Answer using _selectedText, but disables nothing and
        /// changes no state.
        /// </summary>
        private void AnswerText(object sender, PressEventArgs e)
        {
            _rightBubble.Visible = false;
            _rightBubbleBlank.Location = _rightBubble.Location;
            _rightBubbleBlank.ZIndex = 225;
            _rightBubbleBlank.HighlightSprite = _rightBubbleBlankHi;

            switch (_selectedText)
            {
                case 0:
                    _rightTextBox.SetText(_distractor1.GetText());
                    AudioManager.Play(_distractorPhrase1);
                    break;
                case 1:
                    _rightTextBox.SetText(_distractor2.GetText());
                    AudioManager.Play(_distractorPhrase2);
                    break;
                case 2:
                    _rightTextBox.SetText(_correctText.GetText());
                    AudioManager.Play(_correctPhrase);
                    break;
            }
            int x = (int)_rightTextBox.Width/2;
            x = 166 - x;
            _rightTextBox.Location = new Point(x, 40);
        }

        /// <summary>
        /// Each press moves the left side to the next character and places it on the floor line.
        /// The first press on either side may detour to ChooseAnotherCharacter, and the first time
        /// both sides are set the activity moves to PropsAndCharacters.
        /// </summary>
        private void LeftCharacter(object o, PressEventArgs args)
        {
            _characterOutline[0].Location = _offScreen;
            // Cycles -1 → 0 → 1 → 2 → 0, so from the outline the first press shows character 0.
            _leftCharShowing = _leftCharShowing == 2 ? 0 : _leftCharShowing + 1;
            for (int i = 0; i < 3; i ++)
                _Left[i].Location = _offScreen;
            // Bottom-aligns to y 600 but never above y 160: height 350 gives y 250, while height
            // 500 would give 100 and is clamped to 160.
            int height = (600 - (int)_Left[_leftCharShowing].Height) < 160 ? 160 : (600 - (int)_Left[_leftCharShowing].Height);
            _Left[_leftCharShowing].Location = new Point(15, height);

            // interrupt handler
            if (_chooseAnotherCharacter)
            {
                _chooseAnotherCharacter = false;
                if (IsFirstTimeEver)
                    StateManager.GoToState(ChooseAnotherCharacter);
            }
            // Both indices must be past -1; the first press on either side cannot meet this, since
            // the other side is still -1, so the two transitions never fire from the same press.
            if (_leftCharShowing != -1 && _rightCharShowing != -1 && _charactersChosen)
            {
                _charactersChosen = false;
                StateManager.GoToState(PropsAndCharacters);
            }
        }

        /// <summary>
        /// Mirror of LeftCharacter for the right side, sharing the same one-shot guards.
        /// </summary>
        private void RightCharacter(object o, PressEventArgs args)
        {
            _characterOutline[1].Location = _offScreen;
            _rightCharShowing = _rightCharShowing == 2 ? 0 : _rightCharShowing + 1;
            for (int i = 0; i < 3; i ++)
                _Right[i].Location = _offScreen;
            int height = (600 - (int)_Right[_rightCharShowing].Height) < 160 ? 160 : (600 - (int)_Right[_rightCharShowing].Height);
            // Right-aligned: the character's right edge sits at x 785; for example, width 300
            // gives x 485.
            _Right[_rightCharShowing].Location = new Point(785 - _Right[_rightCharShowing].Width, height);

            // interrupt handler
            if (_chooseAnotherCharacter)
            {
                _chooseAnotherCharacter = false;
                if (IsFirstTimeEver)
                    StateManager.GoToState(ChooseAnotherCharacter);
            }
            if (_leftCharShowing != -1 && _rightCharShowing != -1 && _charactersChosen)
            {
                _charactersChosen = false;
                StateManager.GoToState(PropsAndCharacters);
            }
        }

        /// <summary>
        /// When all three props are out, the tray, panel and both arrows are hidden, disabled and
        /// parked at (2000, 2000), and the tray handlers are detached. Retraction runs in every
        /// case.
        /// </summary>
        private void HidePropTray()
        {
            // hide storage when no props left
            if (_propMoved[0] && _propMoved[1] && _propMoved[2])
            {
                _propTrayPanelArrow.Disable();
                _propTrayPanelArrowDown.Disable();
                _propTrayPanelArrow.Location = new Point(2000,2000);
                _propTrayPanelArrowDown.Location = new Point(2000,2000);
                _propTrayPanelArrowDown.Visible = false;
                _propTrayPanelArrow.Visible = false;
                _propTray.Visible = false;
                _propTrayPanel.Visible = false;
                _propTray.Pressed -= ExpandPropTray;
                _propTrayPanelArrow.Pressed -= ExpandPropTray;
                _propTrayPanelArrowDown.Pressed -= RetractPropTray;
            }
            
            // Retracting after the all-moved branch sets the up arrow visible again, but it stays
            // disabled at (2000, 2000).
            RetractPropTray();
        }

        /// <summary>
        /// Restores the prop's natural size on grab and marks it moved; ResizeProp2 and ResizeProp3
        /// do the same for indices 1 and 2.
        /// </summary>
        private void ResizeProp1(object sender, PressEventArgs e)
        {
            _Props[0].Width = _Props[0].NaturalWidth;
            _Props[0].Height = _Props[0].NaturalHeight;
            _propMoved[0] = true;
        }

        private void ResizeProp2(object sender, PressEventArgs e)
        {
            _Props[1].Width = _Props[1].NaturalWidth;
            _Props[1].Height = _Props[1].NaturalHeight;
            _propMoved[1] = true;
        }

        private void ResizeProp3(object sender, PressEventArgs e)
        {
            _Props[2].Width = _Props[2].NaturalWidth;
            _Props[2].Height = _Props[2].NaturalHeight;
            _propMoved[2] = true;
        }

        /// <summary>
        /// Raises one prop just above the higher of the other two. If that climbs past 200 it
        /// renormalises to 20 for this prop and 19 for the others, keeping props below the 220 used
        /// for the speech bubbles and done button.
        /// </summary>
        private void SetZIndices(int propNumber)
        {
            int zIndex1;
            int zIndex2;
            if (propNumber == 0)
            {
                zIndex1 = _Props[1].ZIndex;
                zIndex2 = _Props[2].ZIndex;
            }
            else if (propNumber == 1)
            {
                zIndex1 = _Props[0].ZIndex;
                zIndex2 = _Props[2].ZIndex;
            }
            else
            {
                zIndex1 = _Props[1].ZIndex;
                zIndex2 = _Props[0].ZIndex;
            }

            // With the other props at z 30 and 45, this prop becomes 46.
            _Props[propNumber].ZIndex = zIndex1 > zIndex2 ? zIndex1 + 1 : zIndex2 + 1;

            // Example: others at 200 and 150 give 201, which is over 200, so this prop becomes 20
            // and both others 19; their relative order is lost.
            if (_Props[propNumber].ZIndex > 200)
            {
                _Props[propNumber].ZIndex = 20;
                if (propNumber == 0)
                {
                    _Props[1].ZIndex = 19;
                    _Props[2].ZIndex = 19;
                }
                else if (propNumber == 1)
                {
                    _Props[0].ZIndex = 19;
                    _Props[2].ZIndex = 19;
                }
                else
                {
                    _Props[1].ZIndex = 19;
                    _Props[0].ZIndex = 19;
                }
            }
        }

        /// <summary>
        /// Places every unmoved prop in its tray slot, in front of the other props and at least 5
        /// above the tray panel, then slides the tray up to (20, 400). The up arrow is hidden, and
        /// the down arrow is shown just above the tray, roughly centred.
        /// </summary>
        public void ExpandPropTray(object sender, PressEventArgs e)
        {
            for (int i = 0; i < _Props.Count; ++i)
            {
                if (!_propMoved[i])
                {
                    _Props[i].Location = _PropLocs[i];
                    SetZIndices(i);
                    _Props[i].ZIndex = MaxValue(_Props[i].ZIndex, _propTrayPanel.ZIndex + 5);
                    _Props[i].Visible = true;
                }
            }
            _propTrayPanelArrow.Visible = false;
            _propTrayPanelArrowDown.ZIndex = _propTray.ZIndex + 5;
            _propTrayPanelArrowDown.Visible = true;
            _propTrayPanelArrowDown.Location = new Point(_propTray.Width / 2 - 2, 406);
            _propTray.SlideTo(new Point(20, 400));
        }

        /// <summary>
        /// Event-handler form used by the down arrow: parks unmoved props off screen, slides the
        /// tray back to y 539 and shows the up arrow again.
        /// </summary>
        public void RetractPropTray(object sender, PressEventArgs e)
        {
            for (int i = 0; i < _Props.Count; ++i)
            {
                if (!_propMoved[i])
                    _Props[i].Location = _offScreen;
            }
            _propTray.SlideTo(new Point(20, 539));
            _propTrayPanelArrow.Visible = true;
            _propTrayPanelArrowDown.Visible = false;
        }

        /// <summary>
        /// Same steps as the handler above, called directly from HidePropTray without event
        /// arguments.
        /// </summary>
        private void RetractPropTray()
        {
            for (int i = 0; i < _Props.Count; ++i)
            {
                if (!_propMoved[i])
                    _Props[i].Location = _offScreen;
            }
            _propTray.SlideTo(new Point(20, 539));
            _propTrayPanelArrow.Visible = true;
            _propTrayPanelArrowDown.Visible = false;
        }

        /// <summary>
        /// Places the phrase tray 5 above the question bubble, with the left text one below the
        /// tray. It clears any right-hand text, slides the tray up over 1000 ms and shows and
        /// enables the bubbles. The caller waits the matching 1000 ms.
        /// </summary>
        public void ExpandDialogTray()
        {
            _dialogTray.ZIndex = _rightBubble.ZIndex + 5;
            _leftTextBox.ZIndex = _dialogTray.ZIndex - 1;
            if (_rightTextBox != null)
                _rightTextBox.SetText("");
            _dialogTray.SlideTo(new Point(381, 150), 1000);
            foreach (var graphic in _SmallBubbles)
            {
                graphic.Enable();
                graphic.Visible = true;
            }
        }

        /// <summary>
        /// Slides the tray back below the screen in 100 ms and makes the current interaction wait
        /// for the slide.
        /// </summary>
        public void RetractDialogTray()
        {
            StateManager.WaitFor(_dialogTray.SlideTo(new Point(381, 1050), 100));
        }

        /// <summary>
        /// Returns the larger of two ints; equal inputs return b.
        /// </summary>
        private int MaxValue(int a, int b)
        {
            return a > b ? a : b;
        }


        /*****
         * DATA STUFF
         *****/

        private void SetLeft(Characters characters)
        {
            // Left characters default to the question set, with per-data-set overrides for 3, 21,
            // 42 and 45. The first three names are used, so each set needs at least three.
            var names = characters.GetCharsForDataSet("question_set");

            // Specific character dataset selection
            if (DataSet == 3)
            {
                names = characters.GetCharsForDataSet("neutral_set");
            }
            else if (DataSet == 21)
            {
                names = characters.GetCharsForDataSet("with_map_miniset");
            }
            else if (DataSet == 42)
            {
                names = characters.GetCharsForDataSet("on_cell_miniset");
            }
            else if (DataSet == 45)
            {
                names = characters.GetCharsForDataSet("pointing_prop_set");
            }

            // Instantiate images
            for (int i = 0; i < 3; i++)
            {
                _Left[i] = InitializeGraphic(names.ElementAt(i));
            }
        }

        private void SetRight(Characters characters)
        {
            // Right characters default to the neutral set, with per-data-set overrides for 18, 24,
            // 27, 30, 42 and 48; data set 42 overrides both sides.
            var names = characters.GetCharsForDataSet("neutral_set");

            // Specific character dataset selection.
            if (DataSet == 18)
            {
                names = characters.GetCharsForDataSet("blueyellow_marker_miniset");
            }
            else if (DataSet == 24)
            {
                names = characters.GetCharsForDataSet("with_dad_photo_miniset");
            }
            else if (DataSet == 27)
            {
                names = characters.GetCharsForDataSet("pointing_prop_set");
            }
            else if (DataSet == 30)
            {
                names = characters.GetCharsForDataSet("with_small_miniset");
            }
            else if (DataSet == 42)
            {
                names = characters.GetCharsForDataSet("on_cell_winter_miniset");
            }
            else if (DataSet == 48)
            {
                names = characters.GetCharsForDataSet("sad_miniset");
            }

            for (int i = 0; i < 3; i++)
            {
                _Right[i] = InitializeGraphic(names.ElementAt(i));
            }
        }


        /***
         * AUDIO HIGHLIGHTING
         ***/

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Reacts to clip names as they start: narration cues flash or highlight the sprite
            // being talked about, and the Next button flashes on CT_12. AudioManager_AudioStopped
            // undoes most of these.
            switch (e.AudioRecord.Name)
            {
                case "CT_4_lily":
                    _doneButton.StartFlashing();
                    break;
                case "CT_16_lily":
                    _rightBubble.Highlight();
                    break;
                case "CT_18_lily":
                    for (int x = 0; x < 3; ++x)
                        _SmallBubbles[x].StartFlashing();
                    break;
                case "CT_19_lily":
                    for (int x = 0; x < 2; ++x)
                        _characterOutline[x].StartFlashing();
                    break;
                case "Left_Bubble_Audio":
                    _leftBubble.Highlight();
                    break;
                // The same clip also plays while bubbles are chosen, so the blank bubble is only
                // lit once CorrectAnswer has set _answered.
                case "Correct_Phrase":
                    if (_answered)
                        _rightBubbleBlank.Highlight();
                    break;
                case "CT_20_lily":
                    _propTray.Visible = true;
                    _propTrayPanelArrow.Visible = true;
                    _propTray.StartFlashing();
                    _propTrayPanelArrow.StartFlashing();
                    break;
                case "CT_23_lily":
                    _SmallBubbles[2].StartFlashing();
                    break;
                // TimedOut replays CT_53, so this runs more than once; the outlines and up arrow
                // respond every time, the tray only on the first play.
                case "CT_53_lily":
                    for (int x = 0; x < 2; ++x)
                        _characterOutline[x].StartFlashing();
                    if (_firstTime)
                    {
                        _propTray.Visible = true;
                        _firstTime = false;
                    }
                    _propTrayPanelArrow.Visible = true;
                    break;
                case "CT_55_lily":
                    _rightBubble.StartFlashing();
                    break;
                case "CT_54_lily":
                    for (int x = 0; x < 3; ++x)
                        _SmallBubbles[x].StartFlashing();
                    break;
                case "CT_12_lily":
                    NavBar.StartFlashing(NavBarButton.NavigationNext);
                    break;
            }
        }

        /// <summary>
        /// Clears what the start handler set, per clip. The CT_23 flash on the correct bubble is
        /// stopped in CorrectAnswerState instead.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "CT_4_lily":
                    _doneButton.StopFlashing();
                    break;
                case "CT_16_lily":
                    _rightBubble.Unhighlight();
                    break;
                case "CT_54_lily":
                    for (int x = 0; x < 3; ++x)
                        _SmallBubbles[x].StopFlashing();
                    break;
                case "CT_55_lily":
                    _rightBubble.StopFlashing();
                    break;
                case "CT_18_lily":
                    for (int x = 0; x < 3; ++x)
                        _SmallBubbles[x].StopFlashing();
                    break;
                case "Left_Bubble_Audio":
                    _leftBubble.Unhighlight();
                    break;
                case "Correct_Phrase":
                    if (_answered)
                        _rightBubbleBlank.Unhighlight();
                    break;
                case "CT_19_lily":
                    for (int x = 0; x < 2; ++x)
                        _characterOutline[x].StopFlashing();
                    break;
                case "CT_20_lily":
                    _propTray.StopFlashing();
                    _propTrayPanelArrow.StopFlashing();
                    break;
                case "CT_53_lily":
                    for (int x = 0; x < 2; ++x)
                        _characterOutline[x].StopFlashing();
                    break;
                case "CT_12_lily":
                    NavBar.StopFlashing(NavBarButton.NavigationNext);
                    break;
            }
        }


        /****************
         * TIMEOUTS
         ***************/

        public override void TimedOut(int timedOutTimes)
        {
            // humanFirstStage is false only on the second timeout in a character-choice state
            // while a side is still -1. humanSecondStage is false on the first or second timeout
            // in any other state.
            bool humanFirstStage = timedOutTimes == 2 && (StateManager.State == ChooseCharacters || StateManager.State == ChooseAnotherCharacter) ?
                !(_leftCharShowing == -1 || _rightCharShowing == -1) : true;
            bool humanSecondStage = (timedOutTimes == 1 || timedOutTimes == 2) ?
                (StateManager.State != ChooseCharacters && StateManager.State != ChooseAnotherCharacter) : true;
            // Second idle timeout with a character missing: CT_53 replays, unmoved props are
            // hidden and every prop is disabled and marked moved, so HidePropTray removes the
            // tray. Third and later timeouts do nothing.
            if(!humanFirstStage)
            {
                AudioManager.PlayInstruction(_CT_53_lily);
                for (int i = 0; i < 3; ++i)
                {
                    if (!_propMoved[i])
                    {
                        _Props[i].Visible = false;
                    }
                    _Props[i].Disable();
                }
                for (int i = 0; i < 3; ++i)
                    _propMoved[i] = true;
                HidePropTray();
            }
            else if (!humanSecondStage)
            {
                // Early timeout outside character choice: the same prop cleanup runs, and all six
                // characters are also disabled.
                AudioManager.PlayInstruction(_CT_53_lily);
                for (int i = 0; i < 3; ++i)
                {
                    if (!_propMoved[i])
                    {
                        _Props[i].Visible = false;
                    }
                    _Props[i].Disable();
                    _Left[i].Disable();
                    _Right[i].Disable();
                }
                for (int i = 0; i < 3; ++i)
                {
                    _propMoved[i] = true;
                    _Left[i].Disable();
                    _Right[i].Disable();
                }
                HidePropTray();
            }
        }
    }
}
