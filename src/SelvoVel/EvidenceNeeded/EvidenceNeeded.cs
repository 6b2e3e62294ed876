/*
 * Runs an article-reading activity. The learner reads an article and picks its main point. They
 * then decide whether the article gives evidence, select evidence sentences and classify each as
 * fact, quote or statistic, and finally stamp the article approved or evidence-needed before an
 * outro and a closing prompt. Each [State] method is a switch on StateManager.Interaction that
 * does one step per interaction, and button, choice and audio handlers move the activity between
 * states with GoToState. ReadArticleState must run first: it creates _selText and the two score
 * objects that every later state and handler reads. A wrong call at the has-evidence step switches
 * into a section-by-section mode (_sectionBySection), which changes scoring, graying and which
 * state comes next. LetsGoState sends the accumulated scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Helpers;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Enum;


namespace SelvoVel.EvidenceNeeded {

    /// <summary>
    /// The base Activity's state manager drives this class: each method tagged [State(n)] handles
    /// state n one interaction at a time. Fields set in one state are read by later states and by
    /// the press handlers below.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.Staff)]
    [ProductFeature(Product.Edaptik)]
    public  class EvidenceNeeded : Activity
    {
        #region States

        /// <summary>
        /// State ids passed to [State] and GoToState. CorrectTypeState passes the literals 13 and
        /// 19, which are STATE_FINDANOTHER and STATE_CORRECT_APPROVAL, so renumbering these
        /// constants changes that transition too.
        /// </summary>
        protected const int STATE_INTRO = 1;
        protected const int STATE_READARTICLE = 2;
        protected const int STATE_MAINPOINT = 3;
        protected const int STATE_CORRECTPOINT = 4;
        protected const int STATE_HASEVIDENCE = 5;
        protected const int STATE_CORRECT_NOEVIDENCE = 6;
        protected const int STATE_CORRECT_HASEVIDENCE = 7;
        protected const int STATE_FINDEVIDENCE = 8;
        protected const int STATE_TYPEOFEVIDENCE = 9;
        protected const int STATE_CORRECT_TYPE = 10;
        protected const int STATE_INCORRECT_TYPE = 11;
        protected const int STATE_FORCECORRECT_TYPE = 12;
        protected const int STATE_FINDANOTHER = 13;
        protected const int STATE_INCORRECT_EVIDENCE = 14;
        protected const int STATE_SECTIONHASEVIDENCE = 15;
        protected const int STATE_CORRECT_SECTION = 16;
        protected const int STATE_INCORRECT_SECTION = 17;
        protected const int STATE_APPROVEARTICLE = 18;
        protected const int STATE_CORRECT_APPROVAL = 19;
        protected const int STATE_INCORRECT_APPROVAL = 20;
        protected const int STATE_HINTBUTTON = 21;
        protected const int STATE_OUTRO = 22;
        protected const int STATE_STAMP = 23;
        protected const int STATE_LETSGO = 24;

        #endregion

        #region Constants

        /// <summary>
        /// MAINPOINT_SELECT_COLOR highlights choices while the main point is picked, and
        /// MAINPOINT_COLOR then backdrops the correct main point. SELECTION_COLOR highlights
        /// evidence picks, SECTION_COLOR backdrops the paragraph or section currently in play, and
        /// EVIDENCE_COLOR backdrops evidence that has been accepted.
        /// </summary>
        private readonly Color MAINPOINT_SELECT_COLOR = Colors.SteelBlue;
        private readonly Color MAINPOINT_COLOR = Colors.LightSteelBlue;
        private readonly Color SELECTION_COLOR = Colors.Green;
        private readonly Color SECTION_COLOR = Colors.LightGoldenrod;
        private readonly Color EVIDENCE_COLOR = Colors.LightGreen;

        /// <summary>
        /// Draw order from back to front: page background, article text, type-button backdrop,
        /// buttons, stamp ink, then the stamp graphic. Because the stamp is above the ink, it
        /// slides over the ink it leaves.
        /// </summary>
        private const int Z_BG = 1;
        private const int Z_TEXT = 2;
        private const int Z_BTNBG = 3;
        private const int Z_BUTTONS = 4;
        private const int Z_STAMPINK = 5;
        private const int Z_STAMP = 6;

        /// <summary>
        /// The two web sizes are used by OutroState: 5 for the thumbnail copy of the article shown
        /// during the outro video, and 16 once the full website page appears.
        /// </summary>
        private const int ARTICLE_FONT_SIZE = 19;
        private const int TITLE_FONT_SIZE = 20;
        private const int AUTHOR_FONT_SIZE = 20;
        private const int SMALLWEB_FONT_SIZE = 5;
        private const int LARGEWEB_FONT_SIZE = 16;

        private const int MARGIN_X = 25;
        private const int MARGIN_Y = 12;

        /// <summary>
        /// Reading time allowed per word of the article, in seconds; ReadArticleState turns it into
        /// _readingTimeout in milliseconds.
        /// </summary>
        private const double SEC_PER_WORD = 0.7;

        /// <summary>
        /// Keys under which CompileAndSendScores reports the evidence score and the type score.
        /// </summary>
        private const string EVIDENCE_SKILL_NAME = "identify_evidence";
        private const string TYPE_SKILL_NAME = "identify_evidence_type";

        #endregion

        #region Member Variables

        /// <summary>
        /// Selectable-text widget over the whole article. Its choices change from state to state:
        /// intro sentences, then every section, then one section at a time.
        /// </summary>
        private ISelectableText _selText;
        private IGraphic _checkBtn;
        private IGraphic _evBtn;
        private IGraphic _noevBtn;
        private IGraphic _statBtn;
        private IGraphic _quoteBtn;
        private IGraphic _factBtn;
        private IGraphic _hintBtn;

        /// <summary>
        /// Built by CompileAndSendScores from the two scores below. A score is included only if it
        /// had any possible points.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _scoreResponses;
        private ActivityPercentageData _evidenceScore;
        private ActivityPercentageData _typeScore;

        /// <summary>
        /// Result of the last check-button evaluation, read by CorrectPointState and used to pick
        /// the next state after the evidence check.
        /// </summary>
        private bool _correct;
        /// <summary>
        /// False until IncorrectEvidenceState turns on section-by-section mode. Once true, scoring,
        /// graying and the state after each type answer follow the per-section branch.
        /// </summary>
        private bool _sectionBySection;
        /// <summary>
        /// True when the learner's last answer was "no evidence" or "evidence needed". It picks the
        /// stamp ink, the feedback audio and whether CorrectSectionState advances to the next
        /// section or asks for the evidence type.
        /// </summary>
        private bool _noEvidenceClicked;
        /// <summary>
        /// Text of the currently selected choice, or an empty string when the last press deselected
        /// it or the no-evidence button was used.
        /// </summary>
        private string _selection;
        /// <summary>
        /// Number of evidence pieces classified in whole-article mode. At 1 the learner is sent to
        /// find another piece, and past 1 the flow moves to approval or outro.
        /// </summary>
        private int _evidenceFound;
        /// <summary>
        /// Presses on the current question. It is reset to 0 when a type question, a section or the
        /// approval question starts, so a value of 1 means the first try.
        /// </summary>
        private int _attempts;
        /// <summary>
        /// Index of the current section in section-by-section mode. It indexes the flattened list
        /// of all sections across paragraphs.
        /// </summary>
        private int _section;
        /// <summary>
        /// Type whose hint HintButtonState plays; HintBtnOnPressed sets it.
        /// </summary>
        private EvidenceType _selectedType;
        private readonly EvidenceNeededData _data;
        /// <summary>
        /// Maps both section text and evidence text to an evidence type, so either string can be
        /// looked up. A section without evidence maps to NONE.
        /// </summary>
        private Dictionary<string, EvidenceType> _evidenceTypes;
        /// <summary>
        /// Indexes of sections whose evidence has already been classified. Section-by-section mode
        /// skips them when choosing the next section.
        /// </summary>
        private List<int> _doneSections;
        /// <summary>
        /// _allSections, _allEvidence and _allTypes are parallel lists in flattened section order,
        /// so the same index picks a section's text, its evidence text (or null) and its type (or
        /// NONE).
        /// </summary>
        private List<string> _allSections;
        private List<string> _allEvidence;
        private List<EvidenceType> _allTypes;
        private readonly ISelectableTextFactory _selTextFactory;

        private IAudio _instruct1;
        private IVideo _titleVid;
        private IVideo _introVid;
        private IVideo _outroVid;
        private IText _author;
        private IText _title;
        private IRectangleSprite _bg;
        private IAudio _instruct4;
        /// <summary>
        /// Estimated reading time for the whole article in milliseconds. A third of it passes
        /// before the check button turns on, and the full value is passed to EnableUserInput.
        /// </summary>
        private int _readingTimeout;
        private IAudio _instruct5_6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct7_8;
        private IAudio _instruct28;
        private IAudio _instruct24;
        private IAudio _instruct29;
        private IAudio _instruct41;
        private IAudio _instruct31;
        private IAudio _instruct32;
        private IAudio _instruct33;
        private IGraphic _btnBG;
        /// <summary>
        /// Wait handle from the last PlayInstruction. It is waited on only the first time, so later
        /// repeats of the same prompt play without blocking input.
        /// </summary>
        private WaitEvent waitEvents;
        private IAudio _instruct34_35;
        private IAudio _instruct36;
        /// <summary>
        /// Type button the learner pressed wrongly, grayed out by the incorrect-type and
        /// force-correct states.
        /// </summary>
        private EvidenceType _clickedTypeBtn;
        private IAudio _answer;
        private IAudio _ansFact;
        private IAudio _ansQuote;
        private IAudio _ansStat;
        /// <summary>
        /// Correct type for the current evidence, used to choose the answer audio and to highlight
        /// the right button.
        /// </summary>
        private EvidenceType _correctType;
        private IAudio _instruct40;
        private IAudio _instruct30;
        private IAudio _instruct38;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct15_16;
        private IAudio _instruct18;
        private IAudio _instruct19;
        private IAudio _instruct20;
        private IAudio _instruct21;
        private IAudio _instruct22_24;
        private IGraphic _stampInk;
        private IGraphic _stamp;
        private IAudio _instruct23_25;
        private IAudio _hintFact;
        private IAudio _hintQuote;
        private IAudio _hintStat;
        private IAudio _hintNone;
        /// <summary>
        /// Hint audio chosen for the current type, played by HintButtonState.
        /// </summary>
        private IAudio _hintAudio;
        private IAudio _stampsfx;
        private IGraphic _website;
        private IAudio _instruct27;
        private IText _webText;
        private IAudio _letsgo;

        /// <summary>
        /// Checked before the type buttons are created, laid out and wired and before the evidence
        /// dictionary is built in TypeOfEvidenceState.
        /// </summary>
        private bool _typeBtnsInit = false;

        #endregion

        #region Properties

        /// <summary>
        /// The Test_ properties give derived classes read-only access to the private fields named
        /// after them.
        /// </summary>
        protected ISelectableText Test_selText
        {
            get { return _selText; }
        }

        protected ISelectableTextFactory Test_selTextFactory
        {
            get { return _selTextFactory; }
        }

        protected IGraphic Test_checkBtn
        {
            get { return _checkBtn; }
        }
        protected IGraphic Test_evBtn
        {
            get { return _evBtn; }
        }
        protected IGraphic Test_noevBtn
        {
            get { return _noevBtn; }
        }
        protected IGraphic Test_statBtn
        {
            get { return _statBtn; }
        }
        protected IGraphic Test_quoteBtn
        {
            get { return _quoteBtn; }
        }
        protected IGraphic Test_factBtn
        {
            get { return _factBtn; }
        }
        protected IGraphic Test_hintBtn
        {
            get { return _hintBtn; }
        }
        protected string Test_selection
        {
            get { return _selection; }
        }
        protected EvidenceNeededData Test_data
        {
            get { return _data; }
        }

        protected List<string> Test_allSection
        {
            get { return _allSections; }
        }

        protected List<string> Test_allEvidence
        {
            get { return _allEvidence; }
        }

        protected List<EvidenceType> Test_allTypes
        {
            get { return _allTypes; }
        }

        protected Dictionary<string, EvidenceType> Test_evidenceTypes
        {
            get { return _evidenceTypes; }
        }

        protected int Test_evidenceFound
        {
            get { return _evidenceFound; }
        }

        protected bool Test_noEvidenceClicked
        {
            get { return _noEvidenceClicked; }
        }

        #endregion

        #region Instantiation

        /// <summary>
        /// Stores the factory for selectable text and loads the dataset for this activity. If
        /// EvidenceNeededDataException is thrown, its message is logged and _data stays null.
        /// </summary>
        public EvidenceNeeded(ActivityDependencies dependencies, ISelectableTextFactory selText)
            : base(dependencies)
        {
            _selTextFactory = selText;

            {
                try
                {
                    // DynamicDataProvider and DataSet come from the base Activity and select which
                    // article this run uses.
                    _data = new EvidenceNeededDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
                }
                catch (EvidenceNeededDataProvider.EvidenceNeededDataException e)
                {
                    LoggingManager.Error(e.Message);
                }
            }
        }
 
        #endregion

        #region States

		#region IntroState

		/// <summary>
		/// Intro: shows the title video and first instruction, waits one second, then shows the
		/// intro video before moving on to reading.
		/// </summary>
		[State(STATE_INTRO)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    // Resets section-by-section mode at the start so every run begins in
                    // whole-article mode.
                    _sectionBySection = false;
                    _titleVid = InitializeVideo("titleVid", null, true);
                    _instruct1 = InitializeAudio("instruct1", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    _titleVid.Visible = true;
                    _titleVid.Location = Point.Origin;
                    break;
                }
                case 2:
                {
                    // Waits for both the title video and instruct1 before going on.
                    StateManager.WaitFor(_titleVid.Play());
                    WaitForAudio(_instruct1);
                    break;
                }
                case 3:
                {
                    // STATE_INTRO is 1, so this waits 1 * 1000 = 1000 ms.
                    StateManager.WaitFor(Delay(STATE_INTRO * 1000));   
                    break;
                }
                case 4:
                {
                    // The title video is disposed before the intro video is created, so only one
                    // video is held at a time.
                    _titleVid.SafeDispose();
                    break;
                }
                case 5:
                {
                    _introVid = InitializeVideo("introVid", null, true);
                    break;    
                }
                case 6:
                {
                    _introVid.Location = Point.Origin;
                    _introVid.Visible = true;
                    break;
                }
                case 7:
                {
                    StateManager.WaitFor(_introVid.Play());
                    break;
                }
                case 8:
                {
                    _introVid.SafeDispose();
                    break;
                }
                case 9:
                {
                    // After the intro video has played and been disposed, reading begins.
                    StateManager.GoToState(STATE_READARTICLE);
                    break;
                }
				// Past the last numbered step, each state repeats its current interaction instead
				// of advancing. The way out is a press or audio handler calling GoToState.
				default:
				{
                    StateManager.RepeatInteraction();
					break;
				}
			}
        }

		#endregion

        #region ReadArticleState

        /// <summary>
        /// Builds the article page and its main-point choices, plays the reading instruction, then
        /// turns on the check button once a third of the estimated reading time has passed.
        /// </summary>
        [State(STATE_READARTICLE)]
        public void ReadArticleState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    _instruct1.SafeDispose();
                    // instruct1 was started in IntroState and is only disposed here, after the
                    // intro has finished.
                    _instruct4 = InitializeAudio("instruct4", AudioType.Instruction, AudioRequirement.Optional, true);

                    // White 800x600 background covering the whole screen, placed at Z_BG.
                    _bg = InitializeRectangleSprite(new Rect(0, 0, 800, 600));

                    _checkBtn = InitializeGraphic("checkBtn");
                    _checkBtn.HighlightSprite = InitializeGraphic("checkBtn_hi");

                    _title = InitializeText(_data.Title, TITLE_FONT_SIZE);
                    _author = InitializeText(_data.Author, AUTHOR_FONT_SIZE);
                    // Joins the intro paragraph and every paragraph's text with a blank line
                    // between them. For an intro "A" and paragraphs "B" and "C" the result is
                    // "A\n\nB\n\nC". Later IndexOf, GrayText and backdrop calls search this same
                    // combined text.
                    var sentences = _data.Paragraphs.Aggregate(_data.IntroParagraph, (current, p) => current + string.Format("\n\n{0}", p.Text));
                    // For example, 300 words * 0.7 s * 1000 = 210000 ms; the cast to int drops any
                    // fraction.
                    _readingTimeout = (int)(sentences.SplitWords().Length * SEC_PER_WORD * 1000);
                    // _selText is created once here and reused by every later state. Only
                    // CleanupEvents in OutroState disposes it.
                    _selText = _selTextFactory.Create(sentences);

                    // Both scores start at 0/0 and only grow in later states, so an article path
                    // that never scores a skill leaves it out of CompileAndSendScores.
                    _evidenceScore = new ActivityPercentageData { NumCorrect = 0, NumPossible = 0 };
                    _typeScore = new ActivityPercentageData { NumCorrect = 0, NumPossible = 0 };

                    break;
                }
                case 1:
                {
                    // instruct4's cue points can start the check button flashing;
                    // AudioManager_AudioStopped stops it when instruct4 ends.
                    _instruct4.CuePointReached += CuePointReached;

                    _bg.SetColor(Colors.White);
                    _bg.ZIndex = Z_BG;
                    _bg.Visible = true;

                    _checkBtn.Visible = true;
                    _checkBtn.Resize(0.65, true);
                    _checkBtn.HighlightSprite.Resize(0.65, true);
                    // Scaled to 65% first so Width and Height are the scaled sizes. The button is
                    // centred horizontally and sits 15 px above the bottom of the 600 px screen.
                    _checkBtn.Location = new Point(400 - _checkBtn.Width / 2, 600 - _checkBtn.Height - 15);
                    _checkBtn.ZIndex = Z_BUTTONS;

                    // The check button starts grayed and disabled. Case 4 enables it after the
                    // reading delay.
                    _checkBtn.Disable();
                    _checkBtn.Gray();
                    _checkBtn.PressBegan += Btn_PressBegan;
                    _checkBtn.PressEnded += Btn_PressEnded;
                    _checkBtn.Pressed += CheckBtn_Pressed;

                    _title.Location = new Point(MARGIN_X, MARGIN_Y);
                    _title.ZIndex = Z_TEXT;
                    _title.Visible = true;
                    _title.FontFamily = Common.FontFamily.MyriadPro;

                    // Author line sits directly below the title, and the article text below the
                    // author with an extra MARGIN_Y gap, so each position depends on the text
                    // above it having been sized.
                    _author.Location = _title.Location + new Point(0, _title.Height);
                    _author.ZIndex = Z_TEXT;
                    _author.Visible = true;
                    _author.FontFamily = Common.FontFamily.MyriadProItalic;
                    
                    _selText.Disable();
                    _selText.TextObject.FontSize = ARTICLE_FONT_SIZE;
                    // Article text is 750 px wide, which with MARGIN_X 25 leaves a 25 px margin on
                    // each side of the 800 px screen.
                    _selText.TextObject.Location = _author.Location + new Point(0, _author.Height + MARGIN_Y);
                    _selText.TextObject.ZIndex = Z_TEXT;
                    _selText.TextObject.Visible = true;
                    _selText.TextObject.Width = 750;
                    // Only the intro paragraph's sentences are offered as choices here, because
                    // the main point is expected to be one of them.
                    AddSentencesAsChoices(_data.IntroParagraph);
                    // Toggle lets a second press deselect a choice; SelTextOnChoicePressed then
                    // sets _selection to an empty string.
                    _selText.Toggle = true;
                    _selText.HighlightColor = MAINPOINT_SELECT_COLOR;
                    _selText.ChoicePressed += SelTextOnChoicePressed;

                    break;
                }
                case 2:
                {
                    WaitForInstruction(_instruct4);
                    break;
                }
                case 3:
                {
                    // With the 210000 ms example, the check button stays off for 70000 ms after
                    // instruct4.
                    StateManager.WaitFor(Delay(_readingTimeout / 3));
                    break;
                }
                case 4:
                {
                    _checkBtn.Ungray();
                    _checkBtn.Enable();
                    // Pressing check in this state only moves to STATE_MAINPOINT (see
                    // CheckBtn_Pressed).
                    EnableUserInput(_readingTimeout);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

		#endregion

        #region MainPointState

        /// <summary>
        /// Asks for the main point: grays every paragraph but the intro, backdrops the intro, and
        /// enables selection of its sentences. The check button is grayed again until a choice is
        /// made.
        /// </summary>
        [State(STATE_MAINPOINT)]
        public void MainPointState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    // instruct5 plays the first time this activity is ever run and instruct6 on
                    // every later run.
                    _instruct5_6 = InitializeAudio(IsFirstTimeEver ? "instruct5" : "instruct6", AudioType.Instruction, AudioRequirement.Optional, true);

                    GrayUnusedParagraphs(_data.IntroParagraph);

                    // The 1 passed with a text to highlight, gray or select appears to mean its
                    // first occurrence in the article text throughout this class.
                    _selText.TextObject.BackdropHighlight(_data.IntroParagraph, 1, SECTION_COLOR);

                    _checkBtn.Gray();
                    _checkBtn.Disable();

                    break;
                }
                case 1:
                {
                    _selText.Enable();
                    AudioManager.PlayInstruction(_instruct5_6);

                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region CorrectPointState

        /// <summary>
        /// Feedback on the main-point answer. A correct answer earns a green booster bit. A wrong
        /// one clears the learner's pick and selects the real main point so it is shown. All
        /// choices are then removed before the evidence question.
        /// </summary>
        [State(STATE_CORRECTPOINT)]
        public void CorrectPointState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();
                    _instruct7_8 = InitializeAudio(_correct ? "instruct7" : "instruct8", AudioType.Instruction, AudioRequirement.Optional, true);

                    // The audio chosen here (instruct7 for correct, instruct8 for wrong) is also
                    // kept in _instruct7 or _instruct8, so later states that use `??` reuse it
                    // instead of loading it again.
                    if (_correct)
                    {
                        _instruct7 = _instruct7_8 = InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    }
                    else
                    {
                        _instruct8 = _instruct7_8 = InitializeAudio("instruct8", AudioType.Instruction, AudioRequirement.Optional, true);
                    }

                    break;
                }
                case 1:
                {
                    if (_correct)
                    {
                        // Booster bits used here: green for a first-try success, red for correct
                        // on a later try or a first-try type in section mode, blue for a missed or
                        // forced answer.
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }
                    else
                    {
                        // Clearing and then selecting _data.MainPoint shows the right sentence in
                        // the selection color in place of the wrong pick.
                        _selText.ClearSelections();
                        _selText.SelectChoice(_data.MainPoint, 1);
                        GrayArticle();
                    }
                    WaitForAudio(_instruct7_8);

                    break;
                }
                case 2:
                {
                    // Removing every choice here leaves nothing selectable until a later state
                    // adds section choices back.
                    _selText.RemoveAllChoices();
                    StateManager.WaitFor(Delay(1000));
                    break;
                }
                case 3:
                {
                    StateManager.GoToState(STATE_HASEVIDENCE);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

		#endregion

        #region HasEvidenceState

        /// <summary>
        /// Asks whether the article contains evidence. It backdrops the main point, swaps the check
        /// button for the evidence and no-evidence buttons, and scores the no-evidence case up
        /// front when the article truly has none.
        /// </summary>
        [State(STATE_HASEVIDENCE)]
        public void HasEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    _evBtn = InitializeGraphic("evidenceBtn");
                    _evBtn.HighlightSprite = InitializeGraphic("evidenceBtn_hi");

                    _noevBtn = InitializeGraphic("noEvidenceBtn");
                    _noevBtn.HighlightSprite = InitializeGraphic("noEvidenceBtn_hi");

                    _instruct28 = InitializeAudio("instruct28", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                }
                case 1:
                {
                    _instruct28.CuePointReached += CuePointReached;

                    // Clears earlier highlighting and the intro backdrop, then marks only the main
                    // point with MAINPOINT_COLOR.
                    _selText.ClearSelections();

                    _selText.TextObject.UnHighlightAllText();
                    _selText.TextObject.BackdropUnhighlight(_data.IntroParagraph, 1);
                    _selText.TextObject.BackdropHighlight(_data.MainPoint, 1, MAINPOINT_COLOR);

                    GrayArticle();

                    _checkBtn.Disable();
                    _checkBtn.Hide();
                    _evBtn.Visible  = true;
                    _evBtn.ZIndex   = Z_BUTTONS;
                    _evBtn.Resize(0.68, true);
                    _evBtn.HighlightSprite.Resize(0.68, true);

                    _noevBtn.Visible = true;
                    _noevBtn.ZIndex = Z_BUTTONS;
                    _noevBtn.Resize(0.68, true);
                    _noevBtn.HighlightSprite.Resize(0.68, true);

                    // The two 68%-scaled buttons meet at x = 400: evidence ends there and
                    // no-evidence starts there, both at y = 477.
                    _evBtn.Location = new Point(400 - _evBtn.Width, 477);
                    _noevBtn.Location = new Point(400, 477);

                    _evBtn.PressBegan += Btn_PressBegan;
                    _evBtn.PressEnded += Btn_PressEnded;
                    _evBtn.Pressed += EvStampOnPressed;

                    _noevBtn.PressBegan += Btn_PressBegan;
                    _noevBtn.PressEnded += Btn_PressEnded;
                    // These handlers check that the state is still STATE_HASEVIDENCE, because the
                    // same button objects remain in later states.
                    _noevBtn.Pressed += NoStamp_Article_OnPressed;

                    break;
                }
                case 2:
                {
                    WaitForInstruction(_instruct28);
                    _evBtn.Enable();
                    _noevBtn.Enable();

                    // When the article has no evidence, the evidence score's possible points are
                    // set to 2 per section across all paragraphs, e.g. 4 sections give 8. A
                    // correct no-evidence answer then sets NumCorrect to the same 8.
                    if (!ArticleContainsEvidence())
                    {
                        _evidenceScore.NumPossible = (short)(_data.Paragraphs.SelectMany(p => p.Sections).Count() * 2);
                    }

                    break;
                }
                case 3:
                {
                    // Input stays on for 15000 ms; every later question state uses the same value.
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

		#endregion

        #region CorrectNoEvidence

        /// <summary>
        /// Correct "no evidence" answer for an article that has none: hides both buttons, rewards,
        /// gives full evidence credit and goes to the stamp with the evidence-needed ink.
        /// </summary>
        [State(STATE_CORRECT_NOEVIDENCE)]
        public void CorrectNoEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();

                    _evBtn.Hide();
                    _noevBtn.Hide();

                    // Stops any instruction still playing from the press so instruct24 starts at
                    // once.
                    AudioManager.InterruptAllAudio();
                    _instruct24 = InitializeAudio("instruct24", AudioType.Instruction,  AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    WaitForAudio(_instruct24);
                    break;
                }
                case 2:
                {
                    // Full credit, e.g. 8/8 for four sections, using the NumPossible set in
                    // HasEvidenceState.
                    _evidenceScore.NumCorrect = _evidenceScore.NumPossible;
                    _noEvidenceClicked = true;
                    StateManager.GoToState(STATE_STAMP);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region CorrectHasEvidenceState

        /// <summary>
        /// Correct "has evidence" answer: turns every section of every paragraph into selectable
        /// choices, resets the evidence count, rewards, and plays the find-evidence instructions
        /// before waiting for a pick.
        /// </summary>
        [State(STATE_CORRECT_HASEVIDENCE)]
        public void CorrectHasEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    AudioManager.InterruptAllAudio();
                    // The `??` keeps the instruct7 loaded in CorrectPointState if there is one;
                    // the same pattern recurs in later states.
                    _instruct7 = _instruct7 ?? InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct29 = InitializeAudio("instruct29", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct41 = InitializeAudio("instruct41", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                }
                case 1:
                {
                    _evBtn.Hide();
                    _noevBtn.Hide();

                    _evBtn.Disable();
                    _noevBtn.Disable();
                    _checkBtn.Disable();
                    _checkBtn.Gray();

                    _checkBtn.Visible = true;

                    // _doneSections starts empty here. IncorrectEvidenceState creates it only if
                    // this state never ran.
                    _doneSections = new List<int>();
                    // AddSectionAsChoices adds the evidence text of each section before its
                    // sentences, so an evidence sentence becomes one choice instead of being
                    // split.
                    foreach (EvidenceNeededData.Section s in _data.Paragraphs.SelectMany(p => p.Sections))
                    {
                        AddSectionAsChoices(s);
                    }

                    _selText.HighlightColor = SELECTION_COLOR;
                    _selText.Enable();

                    // The count restarts at 0 before the learner picks the first piece of
                    // evidence.
                    _evidenceFound = 0;
                    InitAllEvidenceList();
                    RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    WaitForAudio(_instruct7, _instruct29);
                    break;
                }
                case 2:
                {
                    WaitForInstruction(_instruct41);
                    break;
                }
                case 3:
                {
                    StateManager.GoToState(STATE_FINDEVIDENCE);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region FindEvidenceState

        /// <summary>
        /// Waits for the learner to pick a sentence; CheckBtn_Pressed then decides between the type
        /// question and IncorrectEvidenceState.
        /// </summary>
        [State(STATE_FINDEVIDENCE)]
        public void FindEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

		#endregion

        #region TypeOfEvidenceState

        /// <summary>
        /// Asks which type the accepted evidence is. It creates the three type buttons and places
        /// them just above the evidence line, marks the evidence green and removes it from the
        /// choices. It records its section as done and scores the evidence find.
        /// </summary>
        [State(STATE_TYPEOFEVIDENCE)]
        public void TypeOfEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();
                    _selText.Disable();
                    _checkBtn.Disable();
                    _noevBtn.Disable();

                    // Each audio is loaded only the first time this state runs; later runs reuse
                    // the same instance.
                    _instruct7 = _instruct7 ?? InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct31 = _instruct31 ?? InitializeAudio("instruct31", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct32 = _instruct32 ?? InitializeAudio("instruct32", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct33 = _instruct33 ?? InitializeAudio("instruct33", AudioType.Instruction, AudioRequirement.Optional, true);

                    // Button graphics and their backdrop are created only while _typeBtnsInit is
                    // false.
                    if (!_typeBtnsInit)
                    {
                        _statBtn = InitializeGraphic("statBtn");
                        _quoteBtn = InitializeGraphic("quoteBtn");
                        _factBtn = InitializeGraphic("factBtn");

                        _statBtn.HighlightSprite = InitializeGraphic("statBtn_hi");
                        _quoteBtn.HighlightSprite = InitializeGraphic("quoteBtn_hi");
                        _factBtn.HighlightSprite = InitializeGraphic("factBtn_hi");

                        _btnBG = InitializeGraphic("buttonsBG");
                    }
                    break;
                }
                case 1:
                {
                    if (!_typeBtnsInit)
                    {
                        _factBtn.Resize(0.5, true);
                        _quoteBtn.Resize(0.5, true);
                        _statBtn.Resize(0.5, true);
                        _factBtn.HighlightSprite.Resize(0.5, true);
                        _quoteBtn.HighlightSprite.Resize(0.5, true);
                        _statBtn.HighlightSprite.Resize(0.5, true);

                        // posX is the space left over after the three half-size buttons. Halving
                        // it centres the row: with three 150 px buttons, posX = 350, so the
                        // buttons sit at 175, 325 and 475 and the row spans 175 to 625 around x =
                        // 400.
                        var posX = 800 - _factBtn.Width - _quoteBtn.Width - _statBtn.Width;
                        _factBtn.Location = new Point(posX/2, 0);
                        _quoteBtn.Location = new Point(_factBtn.X + _factBtn.Width, 0);
                        _statBtn.Location = new Point(_quoteBtn.X + _quoteBtn.Width, 0);
                        _factBtn.ZIndex = Z_BUTTONS;
                        _quoteBtn.ZIndex = Z_BUTTONS;
                        _statBtn.ZIndex = Z_BUTTONS;

                        _factBtn.PressBegan += Btn_PressBegan;
                        _factBtn.PressEnded += Btn_PressEnded;
                        _factBtn.Pressed += _factBtn_Pressed;

                        _quoteBtn.PressBegan += Btn_PressBegan;
                        _quoteBtn.PressEnded += Btn_PressEnded;
                        _quoteBtn.Pressed += _quoteBtn_Pressed;

                        _statBtn.PressBegan += Btn_PressBegan;
                        _statBtn.PressEnded += Btn_PressEnded;
                        _statBtn.Pressed += _statBtn_Pressed;

                        _btnBG.Location = new Point(0, 0);
                        _btnBG.ZIndex = Z_BTNBG;

                        // Builds the text-to-type lookup that OnEvidenceTypePicked,
                        // ForceCorrectTypeState and HintBtnOnPressed use. A second call does
                        // nothing once the lookup exists.
                        BuildEvidenceDictionary();
                    }

                    // Finds where the selected evidence starts in the article text, converts that
                    // to a screen Y, adds the widget's own Y offset, and lifts the buttons their
                    // height plus 10 px so they sit just above the evidence. The backdrop goes 60
                    // px higher still.
                    double evidenceLocation = _selText.TextObject.ConvertPositionToLocation(_selText.TextObject.GetText().IndexOf(_selection)).Y +
                                              _selText.Location.Y - _factBtn.Height - 10;

                    _factBtn.Y = evidenceLocation;
                    _quoteBtn.Y = evidenceLocation;
                    _statBtn.Y = evidenceLocation;

                    _btnBG.Y = evidenceLocation - 60;

                    _checkBtn.Hide();
                    _noevBtn.Hide();
                    _selText.ClearSelections();
                    // The accepted evidence is removed as a choice so it cannot be picked again
                    // when the learner looks for another piece.
                    _selText.RemoveChoice(_selection, 1, false);
                    _selText.TextObject.BackdropHighlight(_selection, 1, EVIDENCE_COLOR);

                    GrayArticle();
                    break;
                }
                case 2:
                {
                    _factBtn.Visible = true;
                    _quoteBtn.Visible = true;
                    _statBtn.Visible = true;
                    _btnBG.Visible = true;

                    _factBtn.Enable();
                    _quoteBtn.Enable();
                    _statBtn.Enable();

                    
                    // _allEvidence is in flattened section order, so the index of the evidence
                    // text is also the index of its section.
                    var index = _allEvidence.IndexOf(_selection);
                    _doneSections.Add(index);

                    // Each classified piece of evidence adds 2 possible points to both the
                    // evidence and the type score.
                    _evidenceScore.NumPossible += 2;
                    _typeScore.NumPossible += 2;
                    // In section mode the evidence point is earned only if the section was solved
                    // with one check (_attempts == 1), and a single point at most. In
                    // whole-article mode a find always earns both points and a green bit.
                    if (_sectionBySection)
                    {
                        if (_attempts == 1) _evidenceScore.NumCorrect++;
                    }
                    else
                    {
                        _evidenceScore.NumCorrect += 2;
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }
                    // The counter is reset so OnEvidenceTypePicked counts type-button presses from
                    // 1.
                    _attempts = 0;
         
                    WaitForAudio(_instruct7);
                    break;
                }
                case 3:
                {
                    waitEvents = AudioManager.PlayInstruction(new AudioSequence(_instruct31, _instruct32, _instruct33));

                    // The post-increment compares the old value: the first piece of evidence waits
                    // for the three type prompts, while later pieces play them and go on at once
                    // so the learner can answer during playback.
                    if (_evidenceFound++ == 0) StateManager.WaitFor(waitEvents);
                    break;
                }
                case 4:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region CorrectTypeState

        /// <summary>
        /// Correct type answer: scores by mode and number of tries, hides the hint button, plays
        /// praise, then picks the next step. In section mode that is the next section or approval;
        /// in whole-article mode it is finding another piece or approval.
        /// </summary>
        [State(STATE_CORRECT_TYPE)]
        public void CorrectTypeState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();
                    // instruct34 after the first piece of evidence and instruct35 after any later
                    // one.
                    _instruct34_35 = InitializeAudio(_evidenceFound == 1 ? "instruct34" : "instruct35", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    // Section mode: a first-try answer adds 1 of the 2 possible type points with a
                    // red bit, and a later try adds none with a blue bit.
                    if (_sectionBySection)
                    {
                        if (_attempts > 1)
                        {
                            RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                        }
                        else
                        {
                            _typeScore.NumCorrect++;
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        }
                    }
                    else
                    {
                        // Whole-article mode: first try earns 2 of 2 with a green bit, and a
                        // second try earns 1 with a red bit. A third try never gets here, because
                        // OnEvidenceTypePicked sends a second wrong pick to ForceCorrectTypeState.
                        if (_attempts > 1)
                        {
                            _typeScore.NumCorrect++;
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        }
                        else
                        {
                            _typeScore.NumCorrect += 2;
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);
                        }
                    }

                    _hintBtn.Hide();
                    WaitForAudio(_instruct34_35);
                    break;
                }
                case 2:
                {
                    _instruct34_35.SafeDispose();
                    break;
                }
                case 3:
                {
                    // AdvanceSection skips sections already done. Running past the last section
                    // index goes to approval.
                    if (_sectionBySection)
                    {
                        AdvanceSection();
                        StateManager.GoToState(_section >= _allSections.Count ? STATE_APPROVEARTICLE : STATE_SECTIONHASEVIDENCE);
                    }
                    else
                    {
                        _noEvidenceClicked = false;
                        // After the first piece the learner is asked for another (13,
                        // STATE_FINDANOTHER); after that the article goes straight to approval
                        // (19, STATE_CORRECT_APPROVAL).
                        StateManager.GoToState(_evidenceFound == 1 ? 13 : 19);
                    }
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region IncorrectTypeState

        /// <summary>
        /// First wrong type answer: grays the pressed type button, shows the hint button and plays
        /// instruct36 before letting the learner try again.
        /// </summary>
        [State(STATE_INCORRECT_TYPE)]
        public void IncorrectTypeState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();

                    // instruct36 and its cue-point handler are set up only once, so the handler is
                    // not attached again on a second visit.
                    if (_instruct36 == null)
                    {
                        _instruct36 = InitializeAudio("instruct36", AudioType.Instruction, AudioRequirement.Optional, true);
                        _instruct36.CuePointReached += CuePointReached;
                    }

                    // The hint button may already exist from IncorrectEvidenceState and is created
                    // here only if it does not.
                    if (_hintBtn == null)
                    {
                        _hintBtn = _hintBtn ?? InitializeGraphic("hintBtn");
                        _hintBtn.HighlightSprite = InitializeGraphic("hintBtn_hi");
                    }
                    break;
                }
                case 1:
                {
                    // The wrong button is grayed and disabled so the same wrong type cannot be
                    // picked twice.
                    DisableTypeButton(_clickedTypeBtn);
                    InitHintButton();
                    _hintBtn.Visible = true;
                    break;
                }
                case 2:
                {
                    WaitForAudio(_instruct36);
                    break;
                }
                case 3:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region ForceCorrectTypeState

        /// <summary>
        /// Second wrong type answer: highlights the correct type button, plays the audio naming
        /// that type and gives a blue bit. It then moves on as CorrectTypeState does, except that
        /// in whole-article mode it goes to STATE_OUTRO after the second piece.
        /// </summary>
        [State(STATE_FORCECORRECT_TYPE)]
        public void ForceCorrectTypeState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();

                    // The correct type is looked up by the selected evidence text. For a NONE type
                    // no answer audio is chosen and _answer keeps its previous value.
                    _correctType = _evidenceTypes[_selection];
                 
                    switch (_correctType)
                    {
                        case EvidenceType.FACT:
                        {
                            _answer = _ansFact = _ansFact ?? InitializeAudio("ans_fact", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }
                        case EvidenceType.QUOTE:
                        {
                            _answer = _ansQuote = _ansQuote ?? InitializeAudio("ans_quote", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }
                        case EvidenceType.STATISTIC:
                        {
                            _answer = _ansStat = _ansStat ?? InitializeAudio("ans_stat", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }
                    }
                    break;
                }
                case 1:
                {
                    // Highlight marks the correct button instead of a press; case 2 unhighlights
                    // all three before leaving.
                    HighlightTypeButton(_correctType);

                    _hintBtn.Hide();
                    DisableTypeButton(_clickedTypeBtn);
                    RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                    WaitForAudio(_answer);

                    break;
                }
                case 2:
                {
                    // Unhighlighting all three clears the forced highlight so the buttons look
                    // normal when they reappear for the next piece.
                    _factBtn.Unhighlight();
                    _statBtn.Unhighlight();
                    _quoteBtn.Unhighlight();

                    // Section mode continues with the next section not yet done, or approval once
                    // past the end.
                    if (_sectionBySection)
                    {
                        AdvanceSection();
                        StateManager.GoToState(_section >= _allSections.Count ? STATE_APPROVEARTICLE : STATE_SECTIONHASEVIDENCE);
                    }
                    else StateManager.GoToState(_evidenceFound == 1 ? STATE_FINDANOTHER : STATE_OUTRO);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

		#endregion

        #region FindNotherState

        /// <summary>
        /// Asks for a second piece of evidence: hides the type buttons and brings back the grayed
        /// check button over the remaining choices.
        /// </summary>
        [State(STATE_FINDANOTHER)]
        public void FindAnotherState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    _selText.Enable();
                    _instruct40 = InitializeAudio("instruct40", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                }
                case 1:
                {
                    _factBtn.Hide();
                    _quoteBtn.Hide();
                    _statBtn.Hide();
                    _btnBG.Visible = false;

                    _checkBtn.Visible = true;
                    _checkBtn.Disable();
                    _checkBtn.Gray();

                    
                    // instruct40 is played with Play while _instruct41, the find-evidence prompt,
                    // is set as the last instruction.
                    AudioManager.Play(_instruct40);
                    AudioManager.SetLastInstruction(_instruct41);
                    EnableUserInput(15000);                 
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }

            }
        }

        #endregion

        #region IncorrectEvidenceState

        /// <summary>
        /// Switches into section-by-section mode after a wrong evidence call or a wrong evidence
        /// pick. It builds the per-section lists, rewires the no-evidence button and the choice
        /// handler for section answers, and starts at the first section not yet done.
        /// </summary>
        [State(STATE_INCORRECT_EVIDENCE)]
        public void IncorrectEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {

                    // Set first because scoring, graying and next-state choices in the following
                    // states all read this flag.
                    _sectionBySection = true;

                    DisableUserInput();
                    _checkBtn.Hide();

                    _instruct30 = InitializeAudio("instruct30", AudioType.Instruction, AudioRequirement.Optional, true);

                    // Section texts in flattened order; they line up index for index with
                    // _allEvidence and _allTypes.
                    _allSections = _data.Paragraphs.SelectMany(p => p.Sections.Select(s => s.Text)).ToList();
                    InitAllEvidenceList();

                    // NONE stands for a section without evidence, which is what HintButtonState
                    // plays hint_none for.
                    _allTypes = _data.Paragraphs.SelectMany(p => p.Sections.Select(s => s.Evidence == null ? EvidenceType.NONE : s.Evidence.Type)).ToList();

                    // Removing the article-level handler before adding the section one makes a
                    // no-evidence press answer for the current section only.
                    _noevBtn.Pressed -= NoStamp_Article_OnPressed;
                    _noevBtn.Pressed += NoStamp_Section_OnPressed;

                    _selText.ClearSelections();
                    // Both choice handlers do the same thing; swapping them changes which one
                    // CleanupEvents must detach.
                    _selText.ChoicePressed -= SelTextOnChoicePressed;
                    _selText.ChoicePressed += SelTextOnEvidencePressed;

                    if (_hintBtn == null)
                    {
                        _hintBtn = InitializeGraphic("hintBtn");
                        _hintBtn.HighlightSprite = InitializeGraphic("hintBtn_hi");
                    }

                    break;
                }
                case 1:
                {
                    InitHintButton();
                    break;
                }
                case 2:
                {

                    WaitForAudio(_instruct30);
                    // Starts at section 0 and skips sections already classified in whole-article
                    // mode. With done = {0, 1} the first section shown is 2.
                    _section = 0;
                    // _doneSections is null if CorrectHasEvidenceState never ran, i.e. the learner
                    // chose no evidence for an article that has some.
                    _doneSections = _doneSections ?? new List<int>();
                    while(_doneSections.Contains(_section)) _section++;
                    break;
                }
                case 3:
                {
                    StateManager.GoToState(STATE_SECTIONHASEVIDENCE);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region SectionHasEvidence

        /// <summary>
        /// Shows one section: backdrops it, grays the rest, offers only its evidence and sentences
        /// as choices, and enables the no-evidence button with the check button grayed until a
        /// pick.
        /// </summary>
        [State(STATE_SECTIONHASEVIDENCE)]
        public void SectionHasEvidenceState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    _instruct38 = _instruct38 ?? InitializeAudio("instruct38", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                }
                case 1:
                {
                    _evBtn.Hide();

                    _noevBtn.Visible = true;
                    _hintBtn.Visible = true;

                    _checkBtn.Visible = true;
                    _checkBtn.Gray();
                    _checkBtn.Disable();
                    // The check button moves left, centred on x = 350 instead of 400.
                    _checkBtn.X = 350 - _checkBtn.Width / 2;

                    // The type buttons exist only if TypeOfEvidenceState has run at least once, so
                    // they are hidden only when present.
                    if (_factBtn != null)
                    {
                        _factBtn.Hide();
                        _quoteBtn.Hide();
                        _statBtn.Hide();
                        _btnBG.Visible = false;
                    }

                    _selText.TextObject.UnHighlightAllText();
                    GrayArticle();
                    // Removing all choices and then adding only the current section's keeps
                    // selections limited to that section.
                    _selText.RemoveAllChoices();
                    _selText.TextObject.BackdropHighlight(_allSections[_section], 1, SECTION_COLOR);
                    AddSectionAsChoices(_data.Paragraphs.SelectMany(p => p.Sections).ElementAt(_section));
                    _selText.HighlightColor = SELECTION_COLOR;
                    _selText.Enable();
                    _noevBtn.Enable();
                    _noevBtn.Ungray();
                    // Each section starts a fresh count of check and no-evidence presses.
                    _attempts = 0;

                    waitEvents = AudioManager.PlayInstruction(_instruct38);
                    // instruct38 blocks only for the section at index 0; later sections play it
                    // while input is already on.
                    if(_section == 0) StateManager.WaitFor(waitEvents);
                    break;
                }
                case 2:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

		#endregion

        #region CorrectSectionState

        /// <summary>
        /// Correct section answer. If it was "no evidence", it clears the selection, scores a
        /// first-try point, plays praise and moves to the next section. Otherwise it marks the
        /// evidence green and asks for its type.
        /// </summary>
        [State(STATE_CORRECT_SECTION)]
        public void CorrectSectionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    // An evidence point for an empty section is given only on the first or second
                    // press (_attempts <= 1 after the increments in the handlers).
                    if (_noEvidenceClicked)
                    {
                        _selText.ClearSelections();
                        GrayArticle();
                        if(_attempts <= 1) _evidenceScore.NumCorrect++;
                    }

                    DisableUserInput();
                    _instruct7 = _instruct7 ?? InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    // Blue bit after more than one press, red otherwise.
                    RewardManager.AddBoosterBit(_attempts > 1 ? BoosterBitColor.Blue : BoosterBitColor.Red);
                    // An empty _selection means no evidence was picked, so only then praise audio
                    // and a one-second pause follow; an evidence pick goes straight on to the type
                    // question.
                    if (string.IsNullOrEmpty(_selection))
                    {
                        WaitForAudio(_instruct7);
                    }
                    
                    break;
                }
                case 2:
                {
                    if (string.IsNullOrEmpty(_selection))
                    {
                        StateManager.WaitFor(Delay(1000));
                    }
                    
                    break;
                }
                case 3:
                {
                    // Removes the section backdrop; an evidence pick then gets the EVIDENCE_COLOR
                    // backdrop that the type question places its buttons against.
                    _selText.ClearSelections();
                    _selText.TextObject.BackdropUnhighlight(_allSections[_section], 1);

                    if (!string.IsNullOrEmpty(_selection))
                    {
                        _selText.TextObject.BackdropHighlight(_selection, 1, EVIDENCE_COLOR);
                    }

                    // For evidence, TypeOfEvidenceState scores the find, records the section as
                    // done and advances after the type answer.
                    if (_noEvidenceClicked)
                    {
                        AdvanceSection();
                        StateManager.GoToState(_section >= _allSections.Count ? STATE_APPROVEARTICLE : STATE_SECTIONHASEVIDENCE);
                    }
                    else StateManager.GoToState(STATE_TYPEOFEVIDENCE);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region InccorectSectionState

        /// <summary>
        /// Wrong section answer. A wrong "no evidence" disables that button and plays instruct15. A
        /// wrong pick removes that sentence as a choice, disables check and plays instruct16. In
        /// both cases the learner can try again in this section.
        /// </summary>
        [State(STATE_INCORRECT_SECTION)]
        public void IncorrectSectionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();
                    // Whichever audio is chosen is stored in _instruct15_16 so case 1 plays it and
                    // CleanupEvents can detach its cue handler.
                    if (_noEvidenceClicked)
                    {
                        _noevBtn.Disable();
                        _noevBtn.Gray();
                        _instruct15_16 = _instruct15 = _instruct15 ?? InitializeAudio("instruct15", AudioType.Instruction, AudioRequirement.Optional, true);
                    }
                    else
                    {
                        // Removing the wrong sentence shrinks the remaining choices after each
                        // miss.
                        _selText.ClearSelections();
                        _selText.RemoveChoice(_selection, 1, false);
                        GrayArticle();
                        _checkBtn.Gray();
                        _checkBtn.Disable();

                        _instruct15_16 = _instruct16 = _instruct16 ?? InitializeAudio("instruct16", AudioType.Instruction, AudioRequirement.Optional, true);
                    }
                    _instruct15_16.CuePointReached += CuePointReached;
                    break;
                }
                case 1:
                {
                    WaitForAudio(_instruct15_16);
                    break;
                }
                case 2:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region ApprovArticle

        /// <summary>
        /// Final question: replaces the evidence buttons with approved and evidence-needed buttons,
        /// hides the other controls and plays the approval prompts.
        /// </summary>
        [State(STATE_APPROVEARTICLE)]
        public void ApprovArticleState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();

                    _selText.Disable();
                    // The old buttons are unsubscribed and disposed before InitEvidenceButtons
                    // replaces them, so handlers on the old objects cannot fire.
                    CleanupEvidenceButtons();

                    break;
                }
                case 1:
                {
                    // The new graphics reuse the _evBtn and _noevBtn fields, so the flashing and
                    // cue-point code keeps working with them.
                    InitEvidenceButtons();
                    _instruct18 = InitializeAudio("instruct18", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct19 = InitializeAudio("instruct19", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct20 = InitializeAudio("instruct20", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct21 = InitializeAudio("instruct21", AudioType.Instruction, AudioRequirement.Optional, true);

                    break;
                }
                case 2:
                {
                    _hintBtn.Hide();
                    _checkBtn.Hide();

                    if (_factBtn != null)
                    {
                        _factBtn.Hide();
                        _quoteBtn.Hide();
                        _statBtn.Hide();
                    }

                    // _btnBG is disposed here; later states dispose it again through SafeDispose.
                    _btnBG.SafeDispose();

                    _evBtn.Visible = true;
                    _evBtn.ZIndex = Z_BUTTONS;

                    _noevBtn.Visible = true;
                    _noevBtn.ZIndex = Z_BUTTONS;

                    _evBtn.PressBegan += Btn_PressBegan;
                    _evBtn.PressEnded += Btn_PressEnded;
                    _evBtn.Pressed += ApprovedOnPressed;

                    _noevBtn.PressBegan += Btn_PressBegan;
                    _noevBtn.PressEnded += Btn_PressEnded;
                    _noevBtn.Pressed += EvNeededOnPressed;

                    _evBtn.Enable();
                    _noevBtn.Enable();

                    _evBtn.Resize(0.68, true);
                    _evBtn.HighlightSprite.Resize(0.68, true);

                    _noevBtn.Resize(0.68, true);
                    _noevBtn.HighlightSprite.Resize(0.68, true);

                    // Same side-by-side layout as in HasEvidenceState, meeting at x = 400.
                    _noevBtn.Location = new Point(400, 477);
                    _evBtn.Location = new Point(400 - _evBtn.Width, 477);

                    _selText.TextObject.UnHighlightAllText();

                    break;
                }
                case 3:
                {
                    _attempts = 0;
                    WaitForAudio(_instruct18);
                    break;
                }
                case 4:
                {
                    // AudioManager_AudioStarted flashes the approved button during instruct19 and
                    // instruct20 and the evidence-needed button during instruct21.
                    WaitForInstruction(_instruct19, _instruct20, _instruct21);
                    break;
                }
                case 5:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region CorrectApproval

        /// <summary>
        /// Correct approval decision: hides the remaining buttons, plays instruct24 for "evidence
        /// needed" or instruct22 for "approved", then goes to the stamp.
        /// </summary>
        [State(STATE_CORRECT_APPROVAL)]
        public void CorrectApprovalState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    if (_factBtn != null)
                    {
                        _factBtn.Hide();
                        _quoteBtn.Hide();
                        _statBtn.Hide();
                    }

                    _btnBG.SafeDispose();

                    _evBtn.Hide();
                    _noevBtn.Hide();

                    DisableUserInput();
                    // _noEvidenceClicked was just set by the pressed handler, so it tells which of
                    // the two answers was given.
                    _instruct22_24 = InitializeAudio(_noEvidenceClicked ? "instruct24" : "instruct22", AudioType.Instruction, AudioRequirement.Optional, true);
                    _instruct7 = _instruct7 ?? InitializeAudio("instruct7", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    // A booster bit is given only in section mode; in whole-article mode the bit
                    // was already earned by the type answer.
                    if (_sectionBySection) RewardManager.AddBoosterBit(_attempts > 1 ? BoosterBitColor.Blue : BoosterBitColor.Red);
                    // instruct7 is played before instruct22 only after a correct approval in
                    // section mode.
                    if (_sectionBySection && !_noEvidenceClicked) WaitForAudio(_instruct7, _instruct22_24);
                    else WaitForAudio(_instruct22_24);
                    break;
                }
                case 2:
                {
                    StateManager.GoToState(STATE_STAMP);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region IncorrectApprovalState

        /// <summary>
        /// Wrong approval decision: grays the button just pressed, plays instruct25 or instruct23
        /// to match it, and waits for the other button.
        /// </summary>
        [State(STATE_INCORRECT_APPROVAL)]
        public void IncorrectApprovalState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();

                    // Graying the pressed button leaves only the other one usable.
                    if (_noEvidenceClicked)
                    {
                        _noevBtn.Disable();
                        _noevBtn.Gray();
                    }
                    else
                    {
                        _evBtn.Disable();
                        _evBtn.Gray();
                    }

                    // instruct25 follows a wrong "evidence needed" press and instruct23 a wrong
                    // "approved" press.
                    _instruct23_25 = InitializeAudio(_noEvidenceClicked ? "instruct25" : "instruct23", AudioType.Instruction, AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    WaitForAudio(_instruct23_25);
                    break;
                }
                case 2:
                {
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region HintButton

        /// <summary>
        /// Plays the hint for the type in _selectedType. Each hint audio is loaded once and reused.
        /// </summary>
        [State(STATE_HINTBUTTON)]
        public void HintButtonState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    // The lookup is built here too in case the hint is pressed before
                    // TypeOfEvidenceState has built it.
                    BuildEvidenceDictionary();
                    switch (_selectedType)
                    {
                        case EvidenceType.FACT:
                        {
                            _hintAudio = _hintFact = _hintFact ?? InitializeAudio("hint_fact", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }
                        case EvidenceType.QUOTE:
                        {
                            _hintAudio = _hintQuote = _hintQuote ?? InitializeAudio("hint_quote", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }
                        case EvidenceType.STATISTIC:
                        {
                            _hintAudio = _hintStat = _hintStat ?? InitializeAudio("hint_stat", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }
                        case EvidenceType.NONE:
                        {
                            _hintAudio = _hintNone = _hintNone ?? InitializeAudio("hint_none", AudioType.Instruction, AudioRequirement.Optional, true);
                            break;
                        }

                    }
                  
                    break;
                }
                case 1:
                {
                    AudioManager.Play(_hintAudio);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }


        #endregion

        #region Stamp

        /// <summary>
        /// Stamp animation: the stamp drops from above the screen, the ink appears at a small
        /// random angle, the stamp lifts away. The activity then goes to the outro if the article
        /// has evidence, otherwise straight to the closing prompt.
        /// </summary>
        [State(STATE_STAMP)]
        public void StampState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();
                    _stamp = InitializeGraphic("stamp");
                    _stampInk = InitializeGraphic(_noEvidenceClicked ? "evNeededStamp" : "approvedStamp");
                    _stampsfx = InitializeAudio("stampSfx", AudioType.SoundEffect, AudioRequirement.Optional, true);
                    break;
                }
                case 1:
                {
                    // y = -650 starts the stamp graphic above the 600 px screen.
                    _stamp.Location = new Point(0, -650);
                    _stamp.ZIndex = Z_STAMP;
                    _stamp.Visible = true;

                    _stampInk.Visible = false;
                    // The ink is centred on (400, 350) and stays hidden until the stamp reaches
                    // it.
                    _stampInk.Location = new Point(400 - _stampInk.Width / 2, 350 - _stampInk.Height / 2);
                    _stampInk.ZIndex = Z_STAMPINK;
                    break;
                }
                case 2:
                {
                    StateManager.WaitFor(Delay(250));
                    break;
                }
                case 3:
                {
                    AudioManager.PlaySfx(_stampsfx, 0.5f);
                    // The sound starts together with a 200 ms drop from y -650 to -100.
                    StateManager.WaitFor(_stamp.MoveTo(new Point(0, -100), 200));
                    break;
                }
                case 4:
                {
                    _stampInk.Visible = true;
                    // Tilts the ink by a random angle from RandomFactory.Next(-5, 5) around the Z
                    // axis so each stamp looks hand-applied.
                    _stampInk.Rotate(RandomFactory.Next(-5, 5), true, Axis.Z);
                    StateManager.WaitFor(Delay(250));
                    break;
                }
                case 5:
                {
                    StateManager.WaitFor(_stamp.MoveTo(new Point(0, -650), 200));
                    break;
                }
                case 6:
                {
                    StateManager.WaitFor(Delay(1500));
                    break;
                }
                case 7:
                {
                    // An article with no evidence skips the outro video and website page.
                    StateManager.GoToState(ArticleContainsEvidence() ? STATE_OUTRO : STATE_LETSGO);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region OutroState

        /// <summary>
        /// Outro: frees the article widgets and detaches all handlers, then plays the outro video
        /// with a tiny copy of the article. After the video the copy becomes a full website page
        /// and instruct27 plays.
        /// </summary>
        [State(STATE_OUTRO)]
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    DisableUserInput();
                    _website = InitializeGraphic("websiteBg");
                    _instruct27 = InitializeAudio("instruct27", AudioType.Instruction, AudioRequirement.Optional, true);

                    // _webText is created before CleanupEvents disposes _selText, because its text
                    // comes from _selText.
                    _webText = InitializeText(_selText.TextObject.GetText(), SMALLWEB_FONT_SIZE);

                    _outroVid = InitializeVideo("outroVid", null, true);

                    break;
                }
                case 1:
                {
                    // Detaches and disposes the selectable text, cue-point audio and every button;
                    // later states use none of them.
                    CleanupEvents();

                    _btnBG.SafeDispose();
                    _stampInk.SafeDispose();
                    _bg.SafeDispose();

                    _website.ZIndex = Z_BG;
                    _website.Visible = false;
                    _website.Location = Point.Origin;

                    // Thumbnail layout at font size 5 at (65, 402 to 415), hidden while the video
                    // plays.
                    _webText.Width = 205;
                    _webText.Location = new Point(65, 415);
                    _webText.ZIndex = Z_TEXT;
                    _webText.Visible = false;

                    _title.FontSize = SMALLWEB_FONT_SIZE;
                    _title.Location = new Point(65, 402);
                    _author.FontSize = SMALLWEB_FONT_SIZE;
                    _author.Location = new Point(65, 408);
                    _title.Visible = false;
                    _author.Visible = false;

                    _outroVid.Location = Point.Origin;
                    _outroVid.Visible = true;
                    break;
                }
                case 2:
                {
                    StateManager.WaitFor(_outroVid.Play());
                    break;
                }
                case 3:
                {
                    _website.Visible = true;

                    // Full-page layout after the video: title at y 185, author at 205 and text at
                    // 230, all at font size 16 and 750 px wide.
                    _webText.Location = new Point(MARGIN_X, 230);
                    _webText.Width = 750;
                    _webText.FontSize = LARGEWEB_FONT_SIZE;
                    _webText.Visible = true;

                    _title.Location = new Point(MARGIN_X, 185);
                    _title.FontSize = LARGEWEB_FONT_SIZE;
                    _title.Visible = true;

                    _author.Location = new Point(MARGIN_X, 205);
                    _author.FontSize = LARGEWEB_FONT_SIZE;
                    _author.Visible = true;
                    
                    break;
                }
                case 4:
                {
                    _outroVid.SafeDispose();
                    WaitForAudio(_instruct27);
                    break;
                }
                case 5:
                {

                    StateManager.WaitFor(Delay(1500));
                    break;
                }
                case 6:
                {
                     StateManager.GoToState(STATE_LETSGO);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #region LetsGo

        /// <summary>
        /// Closing prompt: sends the scores, turns on the nav bar's Let's Go button and plays
        /// "letsgo", which AudioManager_AudioStarted uses to flash that button.
        /// </summary>
        [State(STATE_LETSGO)]
        public void LetsGoState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    _letsgo = InitializeAudio("letsgo", AudioType.Instruction, AudioRequirement.Optional, true);
                    // Scores are sent on entry, before the closing prompt plays.
                    CompileAndSendScores();
                    break;
                }
                case 1:
                {
                    // The Let's Go button is turned on and the nav bar shown while the closing line
                    // plays.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    AudioManager.PlayInstruction(_letsgo);
                    EnableUserInput(15000);
                    break;
                }
                default:
                {
                    StateManager.RepeatInteraction();
                    break;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Starts a button flashing when the instruction that names it begins, matched by audio
        /// name, then hands the event to the base class.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "letsgo":
                {
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                }
                case "instruct31":
                {
                    _factBtn.StartFlashing();
                    break;
                }
                case "instruct32":
                {
                    _quoteBtn.StartFlashing();
                     break;
                }
                case "instruct33":
                {
                    _statBtn.StartFlashing();
                     break;
                }
                // Both instruct19 and instruct20 flash the approved button.
                case "instruct19":
                case "instruct20":
                {
                    _evBtn.StartFlashing();
                    break;
                }
                case "instruct21":
                {
                    _noevBtn.StartFlashing();
                    break;
                }
            }
            // The base handler runs after the flashing switch.
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Stops the flashing started either here or by a cue point when the matching audio ends,
        /// then hands the event to the base class.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "letsgo":
                {
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
                }
                case "instruct4":
                {
                    _checkBtn.StopFlashing();
                    break;
                }
                case "instruct31":
                {
                    _factBtn.StopFlashing();
                    break;
                }
                case "instruct32":
                {
                    _quoteBtn.StopFlashing();
                    break;
                }
                case "instruct33":
                {
                    _statBtn.StopFlashing();
                    break;
                }
                case "instruct19":
                case "instruct20":
                {
                    _evBtn.StopFlashing();
                    break;
                }
                case "instruct21":
                {
                    _noevBtn.StopFlashing();
                    break;
                }
                // instruct28's flashing comes from its cue points, and both buttons are stopped
                // when it ends.
                case "instruct28":
                {
                    _evBtn.StopFlashing();
                    _noevBtn.StopFlashing();

                    break;
                }
                // instruct36, instruct15 and instruct16 all flash the hint button via a cue point.
                case "instruct36":
                case "instruct15":
                case "instruct16":
                {
                    _hintBtn.StopFlashing();
                    break;
                }
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        #region Callbacks

        /// <summary>
        /// Handles named cue points in the instruction audio (instruct4, instruct28, instruct36,
        /// instruct15 or instruct16) by flashing the button being spoken of.
        /// </summary>
        private void CuePointReached(object sender, CuePointReachedEventArgs e)
        {
            switch (e.Text)
            {
                case "checkBtn":
                    {
                        _checkBtn.StartFlashing();
                        break;
                    }

                case "evBtn":
                    {
                        _evBtn.StartFlashing();
                        break;
                    }

                // Moves the flash from the evidence button to the no-evidence button as the audio
                // moves on to it.
                case "noevBtn":
                    {
                        _evBtn.StopFlashing();
                        _noevBtn.StartFlashing();
                        break;
                    }
                case "hintBtn":
                    {
                        _hintBtn.StartFlashing();
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes the pressed look when the finger or mouse lifts; a sender that is not
        /// IHighlightable is ignored.
        /// </summary>
        private void Btn_PressEnded(object sender, Interface.Manager.PressEventArgs e)
        {
            var s = sender as IHighlightable;
            if (s == null)
                return;

            s.Unhighlight();
        }

        /// <summary>
        /// Shows the pressed look while a button is held.
        /// </summary>
        private void Btn_PressBegan(object sender, Interface.Manager.PressEventArgs e)
        {
           var s = sender as IHighlightable;
           if (s == null)
               return;

           s.Highlight();
        }

        /// <summary>
        /// One check button serves several questions; what it does depends on the current state,
        /// and presses in any other state do nothing.
        /// </summary>
        private void CheckBtn_Pressed(object sender, Interface.Manager.PressEventArgs e)
        {
            switch (StateManager.State)
            {
                case STATE_READARTICLE:
                {
                    StateManager.GoToState(STATE_MAINPOINT);
                    break;
                }
                case STATE_MAINPOINT:
                {
                    AudioManager.InterruptAllAudio();
                    // Single() expects exactly one selected choice and compares it with the
                    // dataset's main point text.
                    _correct = _selText.GetSelectedChoices().Single() == _data.MainPoint;
                    StateManager.GoToState(STATE_CORRECTPOINT);
                    break;
                }
                case STATE_FINDEVIDENCE:
                case STATE_FINDANOTHER:
                {
                    // A pick is correct only if it equals some section's evidence text exactly;
                    // sections or paragraphs that are null are skipped.
                    _correct = _data.Paragraphs.Any(p => p != null && p.Sections.Any(s => s != null && s.Evidence != null && s.Evidence.Text == _selection));
                    StateManager.GoToState(_correct ? STATE_TYPEOFEVIDENCE : STATE_INCORRECT_EVIDENCE);
                    break;
                }
                case STATE_SECTIONHASEVIDENCE:
                case STATE_INCORRECT_SECTION:
                case STATE_HINTBUTTON:
                {
                    // Each check in section mode counts as an attempt; the scoring in
                    // CorrectSectionState and TypeOfEvidenceState reads the count.
                    _attempts++;
                    DisableUserInput(false);
                    _noEvidenceClicked = false;
                    // Correct when the selection is the evidence text of a section; only the
                    // current section's choices are offered at that point.
                    StateManager.GoToState(_allEvidence.Contains(_selection) ? STATE_CORRECT_SECTION : STATE_INCORRECT_SECTION);
                    break;
                }
            }
        }

        /// <summary>
        /// Main-point and whole-article evidence picks: grays the article for the current state,
        /// stores the picked text (an empty string on deselect), and turns the check button on or
        /// off.
        /// </summary>
        private void SelTextOnChoicePressed(object sender, ChoicePressEventArgs e)
        {
            GrayArticle();
            _selection = e.ChoiceSelected ? e.ChoicePressed : "";
            GrayOrShowCheckBtn();
        }

        /// <summary>
        /// The check button is usable only while at least one choice is selected.
        /// </summary>
        private void GrayOrShowCheckBtn()
        {
            if (_selText.NumSelectedChoices > 0)
            {
                _checkBtn.Ungray();
                _checkBtn.Enable();
            }
            else
            {
                _checkBtn.Gray();
                _checkBtn.Disable();
            }
        }

        /// <summary>
        /// Section-mode picks; same steps as SelTextOnChoicePressed.
        /// </summary>
        private void SelTextOnEvidencePressed(object sender, ChoicePressEventArgs e)
        {
            GrayArticle();
            _selection = e.ChoiceSelected ? e.ChoicePressed : "";
            GrayOrShowCheckBtn();
        }

        /// <summary>
        /// Whole-article "no evidence" press. A wrong call, for an article with evidence, starts
        /// the section-by-section mode.
        /// </summary>
        private void NoStamp_Article_OnPressed(object sender, Interface.Manager.PressEventArgs e)
        {
            if (StateManager.State != STATE_HASEVIDENCE)
                return;

            StateManager.GoToState(ArticleContainsEvidence() ? STATE_INCORRECT_EVIDENCE : STATE_CORRECT_NOEVIDENCE);
        }

        /// <summary>
        /// Section-mode "no evidence" press: counts an attempt, clears any pick, and judges the
        /// current section by whether it has evidence.
        /// </summary>
        private void NoStamp_Section_OnPressed(object sender, Interface.Manager.PressEventArgs e)
        {
            _attempts++;
            _selection = "";
            _noEvidenceClicked = true;
            _selText.ClearSelections();
            GrayArticle();
            GrayOrShowCheckBtn();
            // Answering "no evidence" for a section that has evidence is wrong, and for one
            // without evidence it is right.
            StateManager.GoToState(SectionContainsEvidence(_section) ? STATE_INCORRECT_SECTION : STATE_CORRECT_SECTION); 
        }

        /// <summary>
        /// "Approved" press: correct only if the article contains evidence.
        /// </summary>
        private void ApprovedOnPressed(object sender, Interface.Manager.PressEventArgs e)
        {
            _attempts++;
            _noEvidenceClicked = false;
            StateManager.GoToState(ArticleContainsEvidence() ? STATE_CORRECT_APPROVAL : STATE_INCORRECT_APPROVAL);
        }

        /// <summary>
        /// "Evidence needed" press: correct only if the article contains no evidence.
        /// </summary>
        private void EvNeededOnPressed(object sender, Interface.Manager.PressEventArgs e)
        {
            _attempts++;
            _noEvidenceClicked = true;
            StateManager.GoToState(ArticleContainsEvidence() ? STATE_INCORRECT_APPROVAL : STATE_CORRECT_APPROVAL);
        }

        /// <summary>
        /// Whole-article "has evidence" press. A wrong call, for an article with none, also sends
        /// the learner into section-by-section mode.
        /// </summary>
        private void EvStampOnPressed(object sender, Interface.Manager.PressEventArgs e)
        {
            if (StateManager.State != STATE_HASEVIDENCE)
                return;

            StateManager.GoToState(ArticleContainsEvidence() ? STATE_CORRECT_HASEVIDENCE : STATE_INCORRECT_EVIDENCE);
        }

        /// <summary>
        /// The three type buttons share OnEvidenceTypePicked and differ only in the type passed.
        /// </summary>
        private void _factBtn_Pressed(object sender, Interface.Manager.PressEventArgs e)
        {
            OnEvidenceTypePicked(EvidenceType.FACT);
        }

        private void _quoteBtn_Pressed(object sender, Interface.Manager.PressEventArgs e)
        {
            OnEvidenceTypePicked(EvidenceType.QUOTE);
        }

        private void _statBtn_Pressed(object sender, Interface.Manager.PressEventArgs e)
        {
            OnEvidenceTypePicked(EvidenceType.STATISTIC);
        }

        /// <summary>
        /// Opens the hint for the current question and picks the type it explains.
        /// </summary>
        private void HintBtnOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(STATE_HINTBUTTON);
            // Section mode uses the current section's type, which can be NONE. Otherwise the type
            // is looked up by the selected evidence text.
            _selectedType = (_sectionBySection) ? _allTypes[_section] : _evidenceTypes[_selection];
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Reports only skills that had possible points, e.g. an article without evidence reports
        /// just the evidence score. Nothing is sent if both are 0.
        /// </summary>
        private void CompileAndSendScores()
        {
            _scoreResponses = new Dictionary<string, ActivityPercentageData>();

            if (_evidenceScore.NumPossible > 0) _scoreResponses[EVIDENCE_SKILL_NAME] = _evidenceScore;
            if (_typeScore.NumPossible > 0) _scoreResponses[TYPE_SKILL_NAME] = _typeScore;

            if (_scoreResponses.Count > 0) SetPercentageScoresData(_scoreResponses);
        }

	    /// <summary>
	    /// True if any non-null section of any non-null paragraph has evidence.
	    /// </summary>
	    public bool ArticleContainsEvidence()
	    {
            return _data.Paragraphs.Any(p => p != null && p.Sections.Any(s => s != null && s.Evidence != null));
	    }

		/// <summary>
		/// Checks the section at flattened index i; ElementAt throws if i is past the last section.
		/// </summary>
		public bool SectionContainsEvidence(int i)
		{
			return _data.Paragraphs.SelectMany(p => p.Sections).ElementAt(i).Evidence != null;
		}

	    /// <summary>
	    /// Adds the evidence as one choice before the section's sentences. AddSentencesAsChoices
	    /// skips any sentence contained in an existing choice, so the evidence is not offered
	    /// twice.
	    /// </summary>
	    private void AddSectionAsChoices(EvidenceNeededData.Section section)
	    {
            if (section.Evidence != null)
            {
                _selText.AddChoice(section.Evidence.Text, 1, false, false, false);
            }
            AddSentencesAsChoices(section.Text);
	    }

        /// <summary>
        /// Splits a paragraph into sentence choices by marking a break after each . ! or ? and then
        /// correcting the marks. It skips empty pieces and any sentence already inside an existing
        /// choice.
        /// </summary>
        private void AddSentencesAsChoices(string paragraph)
        {
            // Marks a break after every terminator; e.g. "Hi. Go!" becomes "Hi.| Go!|".
            var rep = paragraph.Replace(".", ".|");
            rep = rep.Replace("!", "!|");
            rep = rep.Replace("?", "?|");
            // Moves a break past a closing quote: `He said "Go.|"` becomes `He said "Go."|`,
            // keeping the quote with its sentence.
            rep = rep.Replace(".|\"", ".\"|");
            rep = rep.Replace("!|\"", "!\"|");
            rep = rep.Replace("?|\"", "?\"|");
            // Merges "?!" into one terminator: "Really?!" first becomes "Really?|!|" and then
            // "Really?!|".
            rep = rep.Replace("?|!|", "?!|");
            // Undoes breaks after these titles, so "Mr.| Smith" returns to "Mr. Smith" and stays
            // one sentence.
            rep = rep.Replace("Mr.|", "Mr.");
            rep = rep.Replace("Mrs.|", "Mrs.");
            rep = rep.Replace("Ms.|", "Ms.");


            // The trailing | leaves an empty last piece, which the IsNullOrEmpty check below
            // drops.
            var sentences = rep.Split('|');

            foreach (var s in sentences)
            {
                var sentence = s.Trim();
                // Contains is a substring test, so a sentence is skipped whenever it lies inside
                // any choice already added, such as the evidence text added by
                // AddSectionAsChoices.
                if (string.IsNullOrEmpty(sentence) || _selText.GetChoices().Any(ch => ch.Contains(sentence)))
                    continue;

                _selText.AddChoice(sentence, 1, false, false, false);
            }
        }

        /// <summary>
        /// Builds the text-to-type lookup once from all sections in flattened order.
        /// </summary>
        private void BuildEvidenceDictionary()
        {
            // Returns at once once the lookup exists, so every caller can call it freely.
            if (_evidenceTypes != null) return;

            _evidenceTypes = new Dictionary<string, EvidenceType>();
            foreach (var section in _data.Paragraphs.SelectMany(p => p.Sections))
            {
                // A section without evidence maps its text to NONE.
                if (section.Evidence == null)
                {
                    _evidenceTypes.Add(section.Text, EvidenceType.NONE);
                    continue;
                }

                // A section with evidence is entered under both its own text and its evidence
                // text. Dictionary.Add throws if a text appears twice.
                _evidenceTypes.Add(section.Text, section.Evidence.Type);
                _evidenceTypes.Add(section.Evidence.Text, section.Evidence.Type);
            }
        }

        /// <summary>
        /// Counts a type press and compares it with the selected evidence's type. The first wrong
        /// press goes to the incorrect-type state and the second to the force-correct state.
        /// </summary>
        private void OnEvidenceTypePicked(EvidenceType type)
        {
            _attempts++;

            // The indexer throws if _selection is not a key in the lookup.
            if (type == _evidenceTypes[_selection])
            {
                StateManager.GoToState(STATE_CORRECT_TYPE);
            }
            else
            {
                _clickedTypeBtn = type;
                // _attempts is 1 on the first press after TypeOfEvidenceState resets it, so a
                // first miss allows a retry and a second miss shows the answer.
                StateManager.GoToState(_attempts == 1 ? STATE_INCORRECT_TYPE : STATE_FORCECORRECT_TYPE);
            }
        }

        /// <summary>
        /// Grays and disables the button for the given type; NONE matches no button and does
        /// nothing.
        /// </summary>
        private void DisableTypeButton(EvidenceType type)
        {
            switch (type)
            {
                case EvidenceType.FACT:
                {
                    _factBtn.Gray();
                    _factBtn.Disable();
                    break;
                }
                case EvidenceType.QUOTE:
                {
                    _quoteBtn.Gray();
                    _quoteBtn.Disable();
                    break;
                }
                case EvidenceType.STATISTIC:
                {
                    _statBtn.Gray();
                    _statBtn.Disable();
                    break;
                }
            }
        }

        /// <summary>
        /// Highlights the button for the given type to show the answer; NONE does nothing.
        /// </summary>
        private void HighlightTypeButton(EvidenceType type)
        {
            switch (type)
            {
                case EvidenceType.FACT:
                {
                    _factBtn.Highlight();
                    break;
                }
                case EvidenceType.QUOTE:
                {
                    _quoteBtn.Highlight();
                    break;
                }
                case EvidenceType.STATISTIC:
                {
                    _statBtn.Highlight();
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the hint button and resizes it to 60% of its size, placing it top right (25 px
        /// from the right edge, 5 px down) and enabling it. Callers then set it visible.
        /// </summary>
        private void InitHintButton()
        {
            _hintBtn.Hide();
            _hintBtn.Resize(0.6, true);
            _hintBtn.HighlightSprite.Resize(0.6, true);
            _hintBtn.Location = new Point(800 - _hintBtn.Width - 25, 5);
            _hintBtn.ZIndex = Z_BUTTONS;
            _hintBtn.Enable();

            // Detaching before attaching keeps exactly one subscription of each handler, however
            // many times this runs; removing a handler that is not attached has no effect.
            _hintBtn.PressBegan -= Btn_PressBegan;
            _hintBtn.PressEnded -= Btn_PressEnded;
            _hintBtn.Pressed -= HintBtnOnPressed;

            _hintBtn.PressBegan += Btn_PressBegan;
            _hintBtn.PressEnded += Btn_PressEnded;
            _hintBtn.Pressed += HintBtnOnPressed;
        }

        /// <summary>
        /// Loads the approval-question graphics into the evidence-button fields; the press handlers
        /// are attached by ApprovArticleState.
        /// </summary>
        private void InitEvidenceButtons()
        {
            _evBtn = InitializeGraphic("approvedBtn");
            _evBtn.HighlightSprite = InitializeGraphic("approvedBtn_hi");

            _noevBtn = InitializeGraphic("evNeededBtn");
            _noevBtn.HighlightSprite = InitializeGraphic("evNeededBtn_hi");
        }

        /// <summary>
        /// Detaches the has-evidence and section handlers from the current evidence buttons and
        /// disposes them.
        /// </summary>
        private void CleanupEvidenceButtons()
        {
            _evBtn.PressBegan -= Btn_PressBegan;
            _evBtn.PressEnded -= Btn_PressEnded;
            _evBtn.Pressed -= EvStampOnPressed;

            _noevBtn.PressBegan -= Btn_PressBegan;
            _noevBtn.PressEnded -= Btn_PressEnded;
            _noevBtn.Pressed -= NoStamp_Section_OnPressed;

            _evBtn.SafeDispose();
            _noevBtn.SafeDispose();
        }

        /// <summary>
        /// Grays the article text not in play for the current state: the intro while looking for
        /// evidence, the other paragraphs while picking the main point, and the other sections in
        /// section mode. Other states change nothing.
        /// </summary>
        private void GrayArticle()
        {
            switch (StateManager.State)
            {
                case STATE_HASEVIDENCE:
                case STATE_FINDEVIDENCE:
                case STATE_FINDANOTHER:
                {
                    _selText.TextObject.GrayText(_data.IntroParagraph, 1, false);
                    break;
                }
                case STATE_MAINPOINT:
                case STATE_CORRECTPOINT:
                {
                    GrayUnusedParagraphs(_data.IntroParagraph);
                    break;
                }
                case STATE_SECTIONHASEVIDENCE:
                case STATE_CORRECT_SECTION:
                case STATE_INCORRECT_SECTION: 
                {
                    // Section states gray every section but the current one.
                    GrayUnusedSections(_allSections[_section]);
                    break;
                }
                case STATE_HINTBUTTON:
                {
                    if (_sectionBySection) GrayUnusedSections(_allSections[_section]);
                    break;
                }
                case STATE_TYPEOFEVIDENCE:
                {
                    // Section mode grays other sections; whole-article mode grays only the intro
                    // paragraph.
                    if (_sectionBySection) GrayUnusedSections(_allSections[_section]); 
                    else _selText.TextObject.GrayText(_data.IntroParagraph, 1, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Grays the intro and every section whose text differs from the one given; the given
        /// section is left as it is.
        /// </summary>
        private void GrayUnusedSections(string section)
        {
            if (_data.IntroParagraph != section) _selText.TextObject.GrayText(_data.IntroParagraph, 1, false);
            foreach (var s in _data.Paragraphs.SelectMany(p => p.Sections))
            {
                if (s.Text != section) _selText.TextObject.GrayText(s.Text, 1, false);
            }
        }

        /// <summary>
        /// Same as GrayUnusedSections but at paragraph level, keeping the paragraph given.
        /// </summary>
        private void GrayUnusedParagraphs(string paragraph)
        {
            if (_data.IntroParagraph != paragraph) _selText.TextObject.GrayText(_data.IntroParagraph, 1, false);
            foreach (var p in _data.Paragraphs)
            {
                if (p.Text != paragraph) _selText.TextObject.GrayText(p.Text, 1, false);
            }
        }

        /// <summary>
        /// Flattened evidence texts with null for sections without evidence, so positions match
        /// section indexes.
        /// </summary>
        private void InitAllEvidenceList()
        {
            _allEvidence = _data.Paragraphs.SelectMany(p => p.Sections.Select(s => s.Evidence == null ? null : s.Evidence.Text)).ToList();
        }

        /// <summary>
        /// Moves to the next section not yet done. From section 0 with done = {1, 2} it goes to 3;
        /// callers treat a value equal to _allSections.Count or more as past the end.
        /// </summary>
        private void AdvanceSection()
        {
            _section++;
            while (_doneSections.Contains(_section)) _section++;
        }

        /// <summary>
        /// Detaches every handler this class attaches, disposes the article widget, cue-point audio
        /// and all buttons. Each button's handler set is removed before it is disposed.
        /// </summary>
        private void CleanupEvents()
        {
            if (_selText != null)
            {
                _selText.ChoicePressed -= SelTextOnChoicePressed;
                _selText.ChoicePressed -= SelTextOnEvidencePressed;
            }
            _selText.SafeDispose();

            if (_instruct4 != null) _instruct4.CuePointReached -= CuePointReached;
            if (_instruct28 != null) _instruct28.CuePointReached -= CuePointReached;
            if (_instruct36 != null) _instruct36.CuePointReached -= CuePointReached;
            if (_instruct15_16 != null) _instruct15_16.CuePointReached -= CuePointReached;

            _instruct4.SafeDispose();
            _instruct28.SafeDispose();
            _instruct36.SafeDispose();
            _instruct15_16.SafeDispose();

            // All three check-button handlers come off before disposal.
            if (_checkBtn != null)
            {
                _checkBtn.PressBegan -= Btn_PressBegan;
                _checkBtn.PressEnded -= Btn_PressEnded;
                _checkBtn.Pressed -= CheckBtn_Pressed;
            }
            _checkBtn.SafeDispose();

            if (_hintBtn != null)
            {
                _hintBtn.PressBegan -= Btn_PressBegan;
                _hintBtn.PressEnded -= Btn_PressEnded;
                _hintBtn.Pressed -= HintBtnOnPressed;
            }
            _hintBtn.SafeDispose();

            if (_evBtn != null)
            {
                _evBtn.PressBegan -= Btn_PressBegan;
                _evBtn.PressEnded -= Btn_PressEnded;
                _evBtn.Pressed -= EvStampOnPressed;
                _evBtn.Pressed -= ApprovedOnPressed;
            }
            _evBtn.SafeDispose();

            if (_noevBtn != null)
            {
                _noevBtn.PressBegan -= Btn_PressBegan;
                _noevBtn.PressEnded -= Btn_PressEnded;
                _noevBtn.Pressed -= NoStamp_Article_OnPressed;
                _noevBtn.Pressed -= NoStamp_Section_OnPressed;
                _noevBtn.Pressed -= EvNeededOnPressed;
            }
            _noevBtn.SafeDispose();

            if (_factBtn != null)
            {
                _factBtn.PressBegan -= Btn_PressBegan;
                _factBtn.PressEnded -= Btn_PressEnded;
                _factBtn.Pressed -= _factBtn_Pressed;

                _quoteBtn.PressBegan -= Btn_PressBegan;
                _quoteBtn.PressEnded -= Btn_PressEnded;
                _quoteBtn.Pressed -= _quoteBtn_Pressed;

                _statBtn.PressBegan -= Btn_PressBegan;
                _statBtn.PressEnded -= Btn_PressEnded;
                _statBtn.Pressed -= _statBtn_Pressed;
            }
            _factBtn.SafeDispose();
            _quoteBtn.SafeDispose();
            _statBtn.SafeDispose();
        }
        #endregion
    }
}
