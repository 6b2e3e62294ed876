/*
 * Runs a lesson as a chain of state methods. Each is a switch on StateManager.Interaction whose
 * numbered steps first create media, then lay it out, then play audio or animation, and
 * StateManager.GoToState moves between states. The flow introduces a topic and may teach two
 * background words. It then shows a two-column table and reads its cells, shrinks the table into a
 * screenshot beside a three-choice question with an optional hint, and ends with a review and a
 * dimmed screen. Sprites and audio live in fields, so later states and press handlers reuse what
 * earlier states built, and the audio start and stop overrides flash the control each instruction
 * names.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;


namespace SelvoVel.TimeSeekers2
{
    /// <summary>
    /// Activity subclass registered through these attributes; its constructor loads the dataset
    /// once, and every state method then reads the same _data.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Alpha, Interface.Enum.ReleaseVisibility.Subscription)]
    [ProductFeature(Product.ELLmentary)]
    public class TimeSeekers2 : Activity
    {
        // State Constants
        protected const int INTRODUCTION_STATE = 1;
        /// <summary>
        /// State numbers tie each [State] method to the GoToState calls. They do not follow flow
        /// order: the two table walk-throughs are 11 and 12 and answer selection is 13, so look a
        /// state up by name.
        /// </summary>
        protected const int BACKGROUND_KNOWLEDGE_STATE = 2;
        protected const int TABLE_STATE = 3;
        /// <summary>
        /// The two table walk-through states, both entered from step 5 of Table_State depending on
        /// the data's TableType.
        /// </summary>
        protected const int HORIZONTAL_TABLE_STATE = 11;
        protected const int VERTICAL_TABLE_STATE = 12;
        protected const int SCREENSHOT_STATE = 4;
        protected const int ASK_QUESTION_WITH_HINT_STATE = 5;
        protected const int HINT_STATE= 6;
        protected const int ASK_QUESTION_WITHOUT_HINT_STATE = 7;
        protected const int SELECT_ANSWER_STATE= 13;
        protected const int INCORRECT_ANSWER_STATE = 8;
        protected const int CORRECT_ANSWER_STATE= 9;
        protected const int FINALE_STATE= 10;

        // Interactions
        private const int MORE_REVIEW_INTERACTION = 20;
        /// <summary>
        /// Interaction numbers inside CorrectAnswer_State: 9 begins one animated word's pass, the
        /// same value as the literal 9 given to GoToInteraction there, and 20 likewise matches the
        /// review loop's literal 20.
        /// </summary>
        private const int MORE_ANIM_INTERACTION = 9;
        /// <summary>
        /// Interaction 15 is where CorrectAnswer_State jumps when no words are animated;
        /// HighlightWord also compares DataSet against this value to pick its special case for the
        /// string "you".
        /// </summary>
        private const int NO_ANIM_INTERACTION = 15;

        // TextFormat Constants
        private const int QUESTION_TEXT_SIZE = 20;
        private const int ANSWER_TEXT_SIZE = 20;
        /// <summary>
        /// 24 with 168 and 28 with 200 are the font size and width that PlayWordInTable writes as
        /// literals for a table entry at rest and while it is being read.
        /// </summary>
        private const int SMALL_TEXT_SIZE = 24;
        private const int LARGE_TEXT_SIZE = 28;
        private const int SMALL_TEXT_WIDTH = 168;
        private const int LARGE_TEXT_WIDTH = 200;

        // Zindexes
        private const int BACKGROUND_ZINDEX = 0;
        /// <summary>
        /// Z-index layers, low to high: backgrounds 0, Leo graphics 1, icon borders 2, icons,
        /// answer boxes and text sharing 3, then screenshot 4, its borders 5, the hint sign 6, the
        /// feedback sign 8, sign text 9 and the transition 10; the finale's dim rectangle also uses
        /// 10.
        /// </summary>
        private const int LEO_ZINDEX = 1;
        private const int ICON_BG_ZINDEX = 2;
        private const int ICON_ZINDEX = 3;
        private const int ANSWER_BOX_ZINDEX = 3;
        private const int TEXT_ZINDEX = 3;
        private const int SCREENSHOT_ZINDEX = 4;
        private const int SCREENSHOT_BORDER_ZINDEX = 5;
        private const int HINT_ZINDEX = 6;
        private const int FEEDBACK_ZINDEX = 8;
        private const int SIGN_TEXT_ZINDEX = 9;
        private const int TRANSITION_ZINDEX = 10;

        // Other
        private const double SMALL_SCREENSHOT_SCALEFACTOR  = 0.382;
        /// <summary>
        /// Screenshot scale factors against a full-size table that starts at ScaleFactor 1: both
        /// question states apply 0.382 for the thumbnail, EnlargeScreenshot switches to 0.712 and
        /// ShrinkScreenshot returns to 0.382.
        /// </summary>
        private const double LARGE_SCREENSHOT_SCALEFACTOR = 0.712;

        #region Color Constants

        /// <summary>
        /// Highlight colours for, in order, the background words, column 1 table entries, column 2
        /// table entries, the question and answers, and the review items.
        /// </summary>
        private readonly Color BACKGROUND_HIGHLIGHT_COLOR =  new Color(31, 144, 240);
        private readonly Color TABLE_HIGHLIGHT_1_COLOR = new Color(134, 77, 179);
        private readonly Color TABLE_HIGHLIGHT_2_COLOR = new Color(207, 75, 14);
        private readonly Color QUESTION_COLOR = new Color(156, 65, 228);
        private readonly Color REVIEW_COLOR = new Color(254, 122, 4);

        #endregion

        #region Point Constants

        /// <summary>
        /// Centre point for each animated review word; CorrectAnswer_State step 1 subtracts half
        /// the text's width and height so the word sits centred here.
        /// </summary>
        private readonly Point TEXT_TO_ANIMATE_POINT = new Point(395.5, 284.5);
        /// <summary>
        /// Eight icon-border slots: indices 0 to 3 serve column 1 rows 0 to 3 at x 36, and 4 to 7
        /// serve column 2 at x 635, reached as row + 4; the table can therefore hold at most four
        /// rows.
        /// </summary>
        private readonly Point[] TABLE_ICON_BORDER_POINTS =  { new Point(36, 80), new Point(36, 191), new Point(36, 304), new Point(36, 417)
                                                             , new Point(635, 80), new Point(635, 191), new Point(635, 304), new Point(635, 417) };
        /// <summary>
        /// Text slots in the same layout as the icon borders, x 162 for column 1 and x 445 for
        /// column 2, indexed by row and by row + 4.
        /// </summary>
        private readonly Point[] TABLE_TEXT_POINTS = { new Point(162, 75), new Point(162, 186), new Point(162, 299), new Point(162,412)
                                                     , new Point(445, 75), new Point(445, 186), new Point(445, 299), new Point(445, 412)};
        /// <summary>
        /// ShowQuestion places the question at index 0 of these points.
        /// </summary>
        private readonly Point[] QUESTION_POINTS = { new Point(137,300), new Point(160,365), new Point(160,422), new Point(160,479)};
        /// <summary>
        /// One slot per answer box, assigned by index after the shuffle, so slot order has no link
        /// to which answer is correct.
        /// </summary>
        private readonly Point[] ANSWER_LETTERING_POINTS = { new Point(154,355), new Point(154,423), new Point(154,490) };
        /// <summary>
        /// Slots for up to four review items, indexed by item number in CorrectAnswer_State; icon,
        /// border and text arrays share that index, so NumberOfReviewItemsToDisplay must stay
        /// within four.
        /// </summary>
        private readonly Point[] REVIEW_ICON_POINTS = { new Point(153, 80), new Point(153, 198), new Point(153,317), new Point(153, 435)};
        private readonly Point[] REVIEW_ICON_BORDER_POINTS = { new Point(124, 65), new Point(124, 183), new Point(124, 302), new Point(124, 420) };
        private readonly Point[] REVIEW_TEXT_POINTS = { new Point(245, 65), new Point(245, 183), new Point(245, 302), new Point(245, 420) };
        /// <summary>
        /// Resting places for animated words, indexed by word number: alternating x 150 and 550
        /// over rows at y 190, 260 and 330, so at most six words can be animated.
        /// </summary>
        private readonly Point[] MOVE_TO_POINTS = { new Point(150, 190), new Point(550, 190), new Point(150, 260), new Point(550, 260), new Point(150, 330), new Point(550, 330) };

        #endregion




        /// <summary>
        /// Dataset content for this run, read once in the constructor; texts, table cells, answers,
        /// highlight strings and review counts all come from here.
        /// </summary>
        private readonly TimeSeekers2DatasetData _data;

        // State 1 objects
        private IActivityTimer _transitionTimer;
        /// <summary>
        /// _transitionTimer above is made anew by each StartTransition call and stopped and
        /// disposed by the step after that wait; this timer plays the matching role in Hint_State,
        /// revealing the sign after 1180 ms.
        /// </summary>
        private IActivityTimer _displayStillLeo;
        /// <summary>
        /// One of these three is picked at random for the sign shown after a correct answer.
        /// </summary>
        private readonly String[] _leoFeedbackStrings = { "Good\nJob!", "Yay!", "Hooray!" };
        /// <summary>
        /// Colour-replacement settings for the one sign animation: the introduction applies the
        /// pink one, while the hint and correct-answer sequences switch the same animation to the
        /// yellow one.
        /// </summary>
        private readonly ColorReplacementEffect _pinkEffect = new ColorReplacementEffect { LowerLimit = 0.70F, UpperLimit = 0.77F, SaturationOffset = -0.186F, Shift = -0.708F };
        private readonly ColorReplacementEffect _yellowEffect = new ColorReplacementEffect { LowerLimit = 0.70F, UpperLimit = 0.77F, Shift = -0.596F };
        private IAnimation _leoSignAnim;
        private IText _leoSignText;
        private IVideo _introAnimation;
        private IGraphic _backgroundWatch;
        private IAudio _samSubject;
        private IAudio _translatedSubject;
        private IAudio _signSfx;
        private IAudio _instruct1;
        private IAudio _instruct2;

        // State 2 objects
        private IAudio _bgAudio1;
        private IAudio _bgAudio2;
        private IAudio _bgAudio3;
        private IAudio _bgWord1;
        /// <summary>
        /// Optional translated word audio: it stays null unless the media set holds a version for
        /// Student.L1 and Student.L1 is not Language.High, and the steps that play it check for
        /// null first.
        /// </summary>
        private IAudio _translatedBgWord1;
        private IAudio _bgWord2;
        private IAudio _translatedBgWord2;
        private IAudio _bgWord3;
        private IAudio _instruct3; 
        private IGraphic _backgroundLeo;
        private IGraphic _bgIconBorder1;
        private IGraphic _bgIconBorder2;
        private IGraphic _bgIcon1;
        private IGraphic _bgIcon2;
        private IText _bgWord1Text;
        private IText _bgWord2Text;

        // State 3 and 11 and 12 objects
        private Table _currentTable;
        private IParticleSystem _transition;
        /// <summary>
        /// The screen pair DoTransition swaps; each state assigns both just before StartTransition,
        /// since the timer callback reads them only when it fires.
        /// </summary>
        private IGraphic _oldScreen;
        private IGraphic _newScreen;
        private IAudio _transitionSfx;
        private IAudio _instruct4;
        private IAudio _tableAudio1;
        private IAudio _tableAudio2;
        private IAudio _tableAudio3;

        // State 4 objects
        private Screenshot _screenShot;

        // State 5 objects
        private IGraphic _watchQuestionBackground;
        private IButtonSprite _hintButton;
        private IButtonSprite _checkButton;
        private IAudio _instruct5;
        private IAudio _clickHere;
        private IText _question;
        /// <summary>
        /// Copy of the pressed answer. Answer is a struct, so this holds its own copy of the
        /// fields, but they are references and still point to the same box, text and audio.
        /// </summary>
        private Answer _selectedAnswer;
        private Answer[] _answers;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;

        // State 6 objects
        private IAudio _termAudio;
        private IAudio _translatedTermAudio;
        private IAudio _hintAudio;

        // State 7 objects
        private IAudio _questionAudio;

        // State 8 objects
        private IAudio _leoHintSfx;
        private IAudio _instruct9;
        private IAudio _instruct1_7;
        private IAudio _incorrectSfx;

        // State 9 objects
        private IGraphic _boxGraphic;
        private IGraphic _watchReviewBackground;
        private IGraphic _leoReview;
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _correctSfx;
        private IAudio _reviewAudio1;
        private IAudio _reviewAudio1b;
        private IAudio _reviewAudio2;
        /// <summary>
        /// Totals and cursors for the two loops in CorrectAnswer_State: the totals come from the
        /// data, and each cursor advances once per pass of its loop.
        /// </summary>
        private int _numToReview;
        private int _numToAnimate;
        private int _numReviewing;
        private int _numAnimating;
        IGraphic[] _reviewIconBorders;
        IGraphic[] _reviewIcons;
        IAudio[] _wordsToAnimateAudios;
        IAudio[] _reviewTextAudios;
        IText[] _textToAnimate;
        IText[] _textToReview;
        String[] _highlightTextToReview;

        // State 10 objects
        private IRectangleSprite _dimRectangle;
        private IAudio _instruct12;
        private IAudio _screenDimSfx;


        /// <summary>
        /// Protected read-only access to the screenshot, buttons, answers and question for
        /// subclasses; each returns the field as it stands, which is null until the state that
        /// creates it has run.
        /// </summary>
        protected Screenshot test_screenShot
        {
            get
            {
                return _screenShot;
            }
        }

        protected IButtonSprite test_hintButton
        {
            get
            {
                return _hintButton;
            }
        }

        protected IButtonSprite test_checkButton
        {
            get
            {
                return _checkButton;
            }
        }

        protected Answer[] test_answers
        {
            get
            {
                return _answers;
            }
        }

        protected IText test_question
        {
            get
            {
                return _question;
            }
        }



        /// <summary>
        /// Builds the data provider over DynamicDataProvider and loads the dataset chosen by
        /// DataSet, so every state reads the same _data.
        /// </summary>
        public TimeSeekers2(ActivityDependencies dependencies) : base(dependencies)
        {
            var provider = new TimeSeekers2DataProvider(DynamicDataProvider);
            _data = provider.GetDatasetData(DataSet);
        }

        #region State Methods

        /// <summary>
        /// Opens the activity: plays the intro video, swaps in the watch background, shows the pink
        /// sign with the subject while the topic and instructions play, and branches to background
        /// knowledge or straight to the table.
        /// </summary>
        [State(INTRODUCTION_STATE)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // Step 0 only creates media and step 1 places it; every state keeps this
                    // split, so objects exist before any layout or playback step touches them.
                    _introAnimation = InitializeVideo("introAnimation");
                    _leoSignAnim = InitializeAnimation("GenericPurpleLeoSign");
                    // The sign text starts transparent with fixed 123 by 100 bounds;
                    // UpdateLeoSignText fits its font to those bounds, so they must be set before
                    // that call.
                    _leoSignText = InitializeText(String.Empty, 30);
                    _leoSignText.Opacity = 0;
                    _leoSignText.VerticalContentAlignment = VerticalContentAlignment.Middle;
                    _leoSignText.TextAlignment = TextAlignment.Center;
                    _leoSignText.Width = 123;
                    _leoSignText.Height = 100;
                    _leoSignText.CenterRegPoint();
                    _leoSignText.Location = new Point(273, 175);
                    _leoSignText.ZIndex = SIGN_TEXT_ZINDEX;

                    UpdateLeoSignText(_data.LeoAnimSignText);

                    _signSfx = InitializeAudio("signSfx", AudioType.Sound);

                    _samSubject = InitializeAudio("topic", AudioType.English);
                    _translatedSubject = InitializeAudio("topic", AudioType.Translated);

                    _instruct1 = InitializeAudio("instruct1", AudioType.Instruction);
                    _instruct2 = InitializeAudio("instruct2", AudioType.Translated);

                    _backgroundWatch = InitializeGraphic("backgroundWatch", enabled: false);
                    break;

                case 1:

                    _introAnimation.Location = Point.Origin;
                    _introAnimation.ZIndex = BACKGROUND_ZINDEX;
                    _introAnimation.Visible = true;

                    _backgroundWatch.Location = Point.Origin;
                    _backgroundWatch.ZIndex = BACKGROUND_ZINDEX;
                    _backgroundWatch.Visible = false;

                    _leoSignAnim.Location = Point.Origin;
                    _leoSignAnim.Effect = _pinkEffect;
                    _leoSignAnim.ZIndex = LEO_ZINDEX;
                    _leoSignAnim.Opacity = 0;
                    break;

                case 2:
                    StateManager.WaitFor(_introAnimation.Play());
                    break;

                case 3:
                    // Disposing the video before showing the watch background leaves the
                    // background as the only full-screen layer. The sign fade runs without a wait
                    // while instruct1 sets the pace.
                    _introAnimation.Dispose();
                    _backgroundWatch.Visible = true;
                    _leoSignAnim.FadeIn(500);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1, false));
                    break;

                case 4:
                    _leoSignAnim.Visible = true;
                    // The sign animation is waited on, while the sign sound starts alongside it
                    // without a wait.
                    StateManager.WaitFor(_leoSignAnim.Play());
                    AudioManager.Play(_signSfx, false);
                    break;
                    
                case 5:
                    StateManager.WaitFor(_leoSignText.FadeIn(500));
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_samSubject, false));
                    break;

                case 7:
                    // The translated subject plays only when Student.L1 is not Language.High;
                    // otherwise this step passes with nothing to wait for.
                    if (Student.L1 != Language.High)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_translatedSubject, false));
                    }
                    break;

                case 8:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2, false));
                    break;

                case 9:
                    // Both fades go to WaitFor, so both sign parts fade together over 750 ms
                    // before step 10 hides them.
                    StateManager.WaitFor(_leoSignAnim.FadeOut(750));
                    StateManager.WaitFor(_leoSignText.FadeOut(750));
                    break;

                case 10:
                    _leoSignAnim.Visible = false;
                    _leoSignText.Visible = false;

                    // Exact, case-sensitive comparison: only the value "yes" selects background
                    // knowledge, and anything else, null included, goes to the table.
                    if (_data.BackgroundKnowledgeNeeded == "yes")
                    {
                        StateManager.GoToState(BACKGROUND_KNOWLEDGE_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(TABLE_STATE);
                    }
                    break;

                default:
                    // Past the last case the state repeats this interaction and stays idle until a
                    // handler or another call changes the state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Teaches two words: each appears with its icon and border, its key text is highlighted,
        /// and its English and optional translated audio play; a third word may play as audio only.
        /// The state ends with input enabled and a 15-second timeout, and OnMoveOnButton is the
        /// shown way on to the table.
        /// </summary>
        [State(BACKGROUND_KNOWLEDGE_STATE)]
        public void BackgroundKnowledge_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    _bgAudio1 = InitializeAudio("bgAudio1", AudioType.Translated);
                    _bgAudio2 = InitializeAudio("bgAudio2", AudioType.Translated);
                    _bgAudio3 = InitializeAudio("bgAudio3", AudioType.Translated);

                    // The first two words' translated versions load only when the media set has
                    // them for Student.L1 and Student.L1 is not Language.High. The third word
                    // loads only when present for Student.L2. Each stays null otherwise, and its
                    // playing step is skipped.
                    _bgWord1 = InitializeAudio("bgWord1", AudioType.English);

                    // Check Database
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("bgWord1", Student.L1)) && (Student.L1 != Language.High))
                    {
                        _translatedBgWord1 = InitializeAudio("bgWord1", AudioType.Translated);
                    }

                    _bgWord2 = InitializeAudio("bgWord2", AudioType.English);

                    // Check Database
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("bgWord2", Student.L1)) && (Student.L1 != Language.High))
                    {
                        _translatedBgWord2 = InitializeAudio("bgWord2", AudioType.Translated);
                    }

                    // Check Database
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("bgWord3", Student.L2)))
                    {
                        _bgWord3 = InitializeAudio("bgWord3", AudioType.English);
                    }

                    _instruct3 = InitializeAudio("instruct3", AudioType.Instruction);

                    _backgroundLeo = InitializeGraphic("background", enabled: false);

                    _bgIconBorder1 = InitializeGraphic("bgIconBorder", enabled: false);
                    _bgIconBorder2 = InitializeGraphic("bgIconBorder", enabled: false);

                    // Each icon is created as a child of its own border, which is why its location
                    // below is the small offset (29.5, 14.5) rather than a screen position.
                    _bgIcon1 = InitializeGraphic("bgIcon1", _bgIconBorder1, false);
                    _bgIcon2 = InitializeGraphic("bgIcon2", _bgIconBorder2, false);
                    break;

                case 1:

                    _backgroundLeo.Location = Point.Origin;
                    _backgroundLeo.ZIndex = BACKGROUND_ZINDEX;
                    _backgroundLeo.Visible = true;
                    _backgroundLeo.Resize(0.85);

                    _bgIconBorder1.Location = new Point(603, 154);
                    _bgIconBorder1.ZIndex = ICON_BG_ZINDEX;
                    _bgIconBorder1.Visible = false;

                    _bgIcon1.Resize(75, 75);
                    _bgIcon1.Location = new Point(29.5, 14.5);
                    _bgIcon1.ZIndex = ICON_ZINDEX;
                    _bgIcon1.Visible = false;

                    _bgIconBorder2.Location = new Point(603, 302);
                    _bgIconBorder2.ZIndex = ICON_BG_ZINDEX;
                    _bgIconBorder2.Visible = false;

                    _bgIcon2.Resize(75, 75);
                    _bgIcon2.Location = new Point(29.5, 14.5);
                    _bgIcon2.ZIndex = ICON_ZINDEX;
                    _bgIcon2.Visible = false;

                    // The data must hold at least two background knowledge words, since indices 0
                    // and 1 are read here with no length check.
                    _bgWord1Text = InitializeText(_data.BackgroundKnowledgeWords[0].Word, 48);
                    _bgWord1Text.FontFamily = FontFamily.Header;
                    _bgWord1Text.Location = new Point(200, 180);
                    _bgWord1Text.Visible = false;

                    _bgWord2Text = InitializeText(_data.BackgroundKnowledgeWords[1].Word, 48);
                    _bgWord2Text.FontFamily = FontFamily.Header;
                    _bgWord2Text.Location = new Point(200, 328);
                    _bgWord2Text.Visible = false;
                    break;

                case 2:

                    _backgroundLeo.Visible = true;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_bgAudio1, false));
                    break;

                case 3:

                    _bgWord1Text.Visible = true;
                    _bgIcon1.Visible = true;
                    _bgIconBorder1.Visible = true;
                    break;

                case 4:

                    string textToHighlight = _data.BackgroundKnowledgeWords[0].TextToHighlight;
                    // The word's highlight is drawn just before its audio starts, so the key text
                    // lights up as it is spoken.
                    HighlightWord(_bgWord1Text, textToHighlight, BACKGROUND_HIGHLIGHT_COLOR);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_bgWord1, false));
                    break;

                case 5:
                    if ((_translatedBgWord1 != null) && (Student.L1 != Language.High))
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_translatedBgWord1, false));
                    }
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_bgAudio2, false));
                    break;

                case 7:
                    _bgWord2Text.Visible = true;
                    _bgIcon2.Visible = true;
                    _bgIconBorder2.Visible = true;
                    break;

                case 8:

                    textToHighlight = _data.BackgroundKnowledgeWords[1].TextToHighlight;
                    HighlightWord(_bgWord2Text, textToHighlight, BACKGROUND_HIGHLIGHT_COLOR);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_bgWord2, false));
                    break;

                case 9:

                    if ((_translatedBgWord2 != null) && (Student.L1 != Language.High))
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_translatedBgWord2, false));
                    }
                    break;

                case 10:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_bgAudio3, false));
                    break;

                case 11:
                     if (_bgWord3 != null)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_bgWord3, false));
                    }
                    break;

                case 12:
                    // Play/pause is enabled and the nav bar shown before instruct3;
                    // AudioManager_AudioStarted flashes that button while instruct3 plays.
                    NavBar.EnableButton(NavBarButton.PlayPause, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3, false));
                    break;

                case 13:
                    // Nothing in this state moves on by itself after this step; OnMoveOnButton
                    // sends it to TABLE_STATE.
                    UserInput.Enable();
                    TimeOutManager.Start(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds the two-column table from _data.Table and transitions from the watch screen to
        /// it. It then reveals the icons and texts, plays the table narration, and hands over to
        /// the horizontal or vertical walk-through chosen by TableType.
        /// </summary>
        [State(TABLE_STATE)]
        public void Table_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // Input and play/pause are shut off and any background-knowledge sprites are
                    // hidden before building, so nothing from the previous state stays visible or
                    // clickable.
                    NavBar.DisableButton(NavBarButton.PlayPause, true);
                    DisableUserInput();
                    CleanScreen();
                    _transition = InitializeParticleSystem("LensFlare");

                    _currentTable = new Table()
                    {
                        Background = InitializeGraphic("watchTable", enabled: false),
                        Rows = new List<TableRow>()
                    };

                    _transitionSfx = InitializeAudio("transitionSfx", AudioType.Sound);
                    _instruct4 = InitializeAudio("instruct4", AudioType.Instruction);

                    _tableAudio1 = InitializeAudio("tableAudio1", AudioType.Translated);
                    _tableAudio2 = InitializeAudio("tableAudio2", AudioType.Translated);
                    _tableAudio3 = InitializeAudio("tableAudio3", AudioType.Translated);

                    // Each data row becomes a TableRow whose two entries always exist. Icons and
                    // audio are attached only for cells whose data field is non-null, so later
                    // code checks Icon and IAudio for null.
                    for (int i = 0; i < _data.Table.Count; ++i)
                    {
                        var row = new TableRow
                        {
                            Column1 = new TableEntry(),
                            Column2 = new TableEntry()
                        };
                    
                        _currentTable.Rows.Add(row);

                        if (_data.Table[i].Column1Icon != null)
                        {
                            row.Column1.IconBorder = InitializeGraphic("tableIconBorder", _currentTable.Background, false);
                            // Media names join column and row number, so row index 2 in column 1
                            // gives "tableIcon13". The border is parented to the table background,
                            // so moving or scaling the background carries the icons.
                            row.Column1.Icon = InitializeGraphic("tableIcon1" + (i + 1), row.Column1.IconBorder, false);
                        }

                        if (_data.Table[i].Column1Audio != null)
                        {
                            // Per-cell audio follows the same pattern: row index 0 in column 2
                            // gives "tableAudio21", distinct from the narration "tableAudio2"
                            // loaded above.
                            row.Column1.IAudio = InitializeAudio("tableAudio1" + (i + 1), Interface.Enum.AudioType.English);
                        }

                        if (_data.Table[i].Column2Icon != null)
                        {
                            row.Column2.IconBorder = InitializeGraphic("tableIconBorder", _currentTable.Background, false);
                            row.Column2.Icon = InitializeGraphic("tableIcon2" + (i + 1), row.Column2.IconBorder, false);
                        }

                        if (_data.Table[i].Column2Audio != null)
                        {
                            row.Column2.IAudio = InitializeAudio("tableAudio2" + (i + 1), Interface.Enum.AudioType.English);
                        }
                    }
                    break;

                case 1:

                    _transition.Location = new Point(400, 300);
                    _transition.ZIndex = TRANSITION_ZINDEX;

                    _currentTable.Background.Location = Point.Origin;
                    _currentTable.Background.ZIndex = BACKGROUND_ZINDEX;
                    _currentTable.Background.Visible = false;

                    for (int i = 0; i < _currentTable.Rows.Count; ++i)
                    {
                        var row = _currentTable.Rows[i];

                        if (row.Column1.Icon != null)
                        {
                            // Column 1 uses border slot i and column 2 slot i + 4; icons stay
                            // hidden until the transition has finished.
                            row.Column1.IconBorder.Location = TABLE_ICON_BORDER_POINTS[i];
                            row.Column1.IconBorder.ZIndex = ICON_BG_ZINDEX;
                            row.Column1.IconBorder.Visible = false;

                            row.Column1.Icon.Resize(75, 75);
                            row.Column1.Icon.Location = new Point(29.5, 14.5);
                            row.Column1.Icon.ZIndex = ICON_ZINDEX;
                            row.Column1.Icon.Visible = false;
                        }

                        if (row.Column2.Icon != null)
                        {
                            row.Column2.IconBorder.Location = TABLE_ICON_BORDER_POINTS[i + 4];
                            row.Column2.IconBorder.ZIndex = ICON_BG_ZINDEX;
                            row.Column2.IconBorder.Visible = false;

                            row.Column2.Icon.Resize(75, 75);
                            row.Column2.Icon.Location = new Point(29.5, 14.5);
                            row.Column2.Icon.ZIndex = ICON_ZINDEX;
                            row.Column2.Icon.Visible = false;
                        }
                    }
                    break;

                case 2:

                    // _backgroundWatch, the screen the introduction set up, is swapped for the
                    // table background whichever path led here.
                    _oldScreen = _backgroundWatch;
                    _newScreen = _currentTable.Background;
                    StateManager.WaitFor(StartTransition());
                    break;

                case 3:

                    // Each StartTransition makes a fresh timer, so the step after its wait stops
                    // and disposes it. The new background is also set visible directly here.
                    _transitionTimer.Stop();
                    _transitionTimer.Dispose();
                    _currentTable.Background.Visible = true;

                    for (int i = 0; i < _currentTable.Rows.Count; ++i)
                    {
                        var row = _currentTable.Rows[i];

                        // Entry texts are created only now, after the transition, as children of
                        // the table background, at the resting size 24, width 168 and middle
                        // alignment.
                        if (_data.Table[i].Column1Text != null)
                        {
                            row.Column1.EntryText = InitializeText(_data.Table[i].Column1Text, 24, _currentTable.Background);
                            row.Column1.EntryText.FontFamily = FontFamily.Header;
                            row.Column1.EntryText.Width = 168;
                            row.Column1.EntryText.Height = 108;
                            row.Column1.EntryText.VerticalContentAlignment = VerticalContentAlignment.Middle;
                            row.Column1.EntryText.Location = TABLE_TEXT_POINTS[i];
                            row.Column1.EntryText.ZIndex = TEXT_ZINDEX;
                        }

                        if (_data.Table[i].Column2Text != null)
                        {
                            row.Column2.EntryText = InitializeText(_data.Table[i].Column2Text, 24, _currentTable.Background);
                            row.Column2.EntryText.FontFamily = FontFamily.Header;
                            row.Column2.EntryText.Width = 168;
                            row.Column2.EntryText.Height = 108;
                            row.Column2.EntryText.VerticalContentAlignment = VerticalContentAlignment.Middle;
                            row.Column2.EntryText.Location = TABLE_TEXT_POINTS[i + 4];
                            row.Column2.EntryText.ZIndex = TEXT_ZINDEX;
                        }
                    
                        if (row.Column1.Icon != null)
                        {
                            row.Column1.Icon.Visible = true;
                            row.Column1.IconBorder.Visible = true;
                        }
                    
                        if (row.Column2.Icon != null)
                        {
                            row.Column2.Icon.Visible = true;
                            row.Column2.IconBorder.Visible = true;
                        }
                    }
                    // The table narration is waited on before step 4 continues it and step 5 picks
                    // the walk-through.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tableAudio1, false));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tableAudio2, false));
                    break;

                case 5:
                    // Exact string match: only "horizontal" selects the row-by-row walk, and any
                    // other value, null included, gives the column-by-column walk.
                    StateManager.GoToState(_data.TableType == "horizontal" ? HORIZONTAL_TABLE_STATE : VERTICAL_TABLE_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /** Closes all windows of the watch that could be open; makes background knowledge invisible for entering table state*/
        private void CleanScreen()
        {
            // _bgWord1Text serves as the marker that background knowledge built its sprites; when
            // that state was skipped they are all null, and this guard keeps them from being
            // touched.
            if (_bgWord1Text != null)
            {
                _bgWord1Text.Visible = false;
                _bgWord2Text.Visible = false;
                _backgroundLeo.Visible = false;
                _bgIcon1.Visible = false;
                _bgIcon2.Visible = false;
                _bgIconBorder1.Visible = false;
                _bgIconBorder2.Visible = false;
            }
        }

        /// <summary>
        /// Reads the table row by row: each step enlarges and plays one cell and shrinks the one
        /// before, in the order row 0 column 1, row 0 column 2, row 1 column 1, and so on through
        /// row 3.
        /// </summary>
        [State(HORIZONTAL_TABLE_STATE)]
        public void HorizontalTable_State()
        {
             switch (StateManager.Interaction)
             {
                 case 0:
                     // The arguments are previous column, previous row, column, row, and -1 means
                     // none, so the first step only enlarges row 0 column 1.
                     PlayWordInTable(-1, -1, 0, 0);
                     break;

                 case 1:
                     PlayWordInTable(0, 0, 1, 0);
                     break;

                 case 2:
                     PlayWordInTable(1, 0, 0, 1);
                    break;

                 case 3:
                    PlayWordInTable(0, 1, 1, 1);
                    break;

                 case 4:
                    PlayWordInTable(1, 1, 0, 2);
                    break;

                 case 5:
                    PlayWordInTable(0, 2, 1, 2);
                    break;

                 case 6:
                    PlayWordInTable(1, 2, 0, 3);
                    break;

                 case 7:
                    PlayWordInTable(0, 3, 1, 3);
                    break;

                 case 8:
                    // The last step shrinks row 3 column 2 without enlarging anything and waits on
                    // the closing table narration.
                    PlayWordInTable(1, 3, -1, -1);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tableAudio3, false));
                    break;

                 case 9:
                    StateManager.GoToState(SCREENSHOT_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
             }
        }

        /// <summary>
        /// Marks one cell as being read and puts the previous one back. The new cell's text widens
        /// to 200 at font 28, gets its highlight and plays its audio, while the previous cell
        /// returns to width 168 and font 24. Column 0 is Column1 and 1 is Column2. A negative
        /// index, or a row past the table's end, skips that half, so the fixed eight-step walks
        /// still work with fewer rows. Example: (1, 0, 0, 1) enlarges row 1 Column1 and shrinks row
        /// 0 Column2.
        /// </summary>
        public void PlayWordInTable(int previousColumn, int previousRow, int column, int row)
        {
            if ((row > -1) && (column > -1))
            {
                TableRow tableRow = null;

                if (row < _currentTable.Rows.Count)
                {
                    tableRow = _currentTable.Rows[row];
                }

                if (tableRow != null)
                {
                    switch (column)
                    {
                        case 0:
                     
                            if ((tableRow.Column1 != null) && (tableRow.Column1.EntryText != null))
                            {
                                tableRow.Column1.EntryText.Width = 200;
                                tableRow.Column1.EntryText.FontSize = 28;

                                string textToHighlight = _data.Table[row].Column1TextToHighlight;
                                if (textToHighlight != null)
                                {
                                    int textInstance = _data.Table[row].Column1TextInstance;
                                    tableRow.Column1.EntryText.SetHighlightColor(TABLE_HIGHLIGHT_1_COLOR);

                                    // When the highlight string equals the whole cell text the
                                    // entire text is highlighted; otherwise only the data's given
                                    // instance of that substring is.
                                    if (tableRow.Column1.EntryText.GetText() == textToHighlight)
                                        tableRow.Column1.EntryText.Highlight();
                                    else
                                        tableRow.Column1.EntryText.HighlightText(textToHighlight, textInstance, true);
                                }

                                // If audio is present, play it
                                if (tableRow.Column1.IAudio != null)
                                {
                                    // Only cells with audio get a wait; a cell with text but no
                                    // audio is enlarged and the walk moves straight to the next
                                    // step.
                                    StateManager.WaitFor(AudioManager.PlayInstruction(tableRow.Column1.IAudio, false));
                                }
                            }
                            break;

                        case 1:
                     
                            if ((tableRow.Column2 != null) && (tableRow.Column2.EntryText != null))
                            {
                                tableRow.Column2.EntryText.Width = 200;
                                tableRow.Column2.EntryText.FontSize = 28;

                                string textToHighlight = _data.Table[row].Column2TextToHighlight;
                                if (textToHighlight != null)
                                {
                                    int textInstance = _data.Table[row].Column2TextInstance;
                                    tableRow.Column2.EntryText.SetHighlightColor(TABLE_HIGHLIGHT_2_COLOR);

                                    if (tableRow.Column2.EntryText.GetText() == textToHighlight)
                                        tableRow.Column2.EntryText.Highlight();
                                    else
                                        tableRow.Column2.EntryText.HighlightText(textToHighlight, textInstance, true);
                                }

                                // If audio is present, play it
                                if (tableRow.Column2.IAudio != null)
                                {
                                    StateManager.WaitFor(AudioManager.PlayInstruction(tableRow.Column2.IAudio, false));
                                }
                            }
                            break;
                    }
                }

            }

            // The previous cell only changes size and font here, so its highlight from its own
            // turn stays in place.
            if ((previousRow > -1) && (previousColumn > -1))
            {
                TableRow tableRow = null;

                if (previousRow < _currentTable.Rows.Count)
                {
                    tableRow = _currentTable.Rows[previousRow];
                }

                if (tableRow != null)
                {
                    switch (previousColumn)
                    {
                        case 0:
                     
                            if ((tableRow.Column1 != null) && (tableRow.Column1.EntryText != null))
                            {
                                tableRow.Column1.EntryText.Width = 168;
                                tableRow.Column1.EntryText.FontSize = 24;
                            }
                            break;

                        case 1:
                     
                            if ((tableRow.Column2 != null) && (tableRow.Column2.EntryText != null))
                            {
                                tableRow.Column2.EntryText.Width = 168;
                                tableRow.Column2.EntryText.FontSize = 24;
                            }
                            break;
                    }
                }
            }
        }




        /// <summary>
        /// Reads the table column by column: rows 0 to 3 of Column1, then rows 0 to 3 of Column2,
        /// with the same enlarge-and-restore calls as the horizontal walk.
        /// </summary>
        [State(VERTICAL_TABLE_STATE)]
        public void VerticalTable_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    PlayWordInTable(-1, -1, 0, 0);
                    break;

                case 1:
                    PlayWordInTable(0, 0, 0, 1);
                    break;

                case 2:
                    PlayWordInTable(0, 1, 0, 2);
                    break;

                case 3:
                    PlayWordInTable(0, 2, 0, 3);
                    break;

                case 4:
                    // Crossing columns: row 3 of Column1 is restored while row 0 of Column2 is
                    // enlarged.
                    PlayWordInTable(0, 3, 1, 0);
                    break;

                case 5:
                    PlayWordInTable(1, 0, 1, 1);
                    break;

                case 6:
                    PlayWordInTable(1, 1, 1, 2);
                    break;

                case 7:
                    PlayWordInTable(1, 2, 1, 3);
                    break;

                case 8:
                    PlayWordInTable(1, 3, -1, -1);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tableAudio3, false));
                    break;

                case 9:
                    StateManager.GoToState(SCREENSHOT_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Wraps the finished table in a Screenshot object and then waits for OnMoveOnButton; the
        /// table stays on screen at full size until a question state scales it down.
        /// </summary>
        [State(SCREENSHOT_STATE)]
        public void Screenshot_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // ScaleFactor 1 records that the table is at full size, so the first Scale
                    // call divides by 1 and positions scale by the new factor alone.
                    _screenShot = new Screenshot()
                    {
                        ClickBox = InitializeRectangleSprite(),
                        Table = _currentTable,
                        ScaleFactor = 1
                    };

                    NavBar.EnableButton(NavBarButton.PlayPause, false);
                    NavBar.LegacyShow(false, false);

                    // AudioManager_AudioStarted flashes play/pause while instruct4 plays, as it
                    // does for instruct3.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4, false));
                    break;

                case 1:
                    _screenShot.ClickBox.Visible = false;
                    // The click box covers the whole 800 by 600 screen but stays hidden here;
                    // EnlargeScreenshot shows and enables it.
                    _screenShot.ClickBox.Width = 800;
                    _screenShot.ClickBox.Height = 600;
                    _screenShot.ClickBox.Location = Point.Origin;

                    // This state ends waiting on input with a 15-second timeout; OnMoveOnButton
                    // sends it to ASK_QUESTION_WITHOUT_HINT_STATE.
                    TimeOutManager.Start(15000);
                    UserInput.Enable();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Turns the table into a small screenshot beside the question and walks through
        /// instructions for the screenshot, question and hint. At the end the hint button and
        /// screenshot controls are enabled. The answer boxes, created disabled by ShowQuestion, are
        /// not enabled in this state.
        /// </summary>
        [State(ASK_QUESTION_WITH_HINT_STATE)]
        public void AskQuestionWithHint_State()
        {
            switch (StateManager.Interaction)
            {
                #region State 0

                // Table entries are hidden before the transition; Screenshot.Visible shows them
                // again in step 3, after they have been scaled.
                case 0:

                    // Hide all texts and icons on the background of the watch
                    foreach (var row in _currentTable.Rows)
                    {
                        if (row.Column1.Icon != null)
                        {
                            row.Column1.Icon.Visible = false;
                            row.Column1.IconBorder.Visible = false;
                        }

                        if (row.Column1.EntryText != null)
                        {
                            row.Column1.EntryText.Visible = false;
                        }

                        if (row.Column2.Icon != null)
                        {
                            row.Column2.Icon.Visible = false;
                            row.Column2.IconBorder.Visible = false;
                        }

                        if (row.Column2.EntryText != null)
                        {
                            row.Column2.EntryText.Visible = false;
                        }
                    }

                    NavBar.DisableButton(NavBarButton.PlayPause, true);
                    DisableUserInput();

                    _watchQuestionBackground = InitializeGraphic("watchQuestion", enabled: false);
 
                    // The small and big borders are children of the table background, and the
                    // highlight and close button hang off them, so all of them follow the
                    // screenshot when it is scaled or moved.
                    _screenShot.BigBorder = InitializeGraphic("questionIconBig", _screenShot.Table.Background, false);
                    _screenShot.Border = InitializeGraphic("questionIconBorder", _screenShot.Table.Background, false);
                    _screenShot.BorderHighlight = InitializeGraphic("questionIconHighlight", _screenShot.Border, false);

                    _screenShot.CloseButton = InitializeGraphic("close", _screenShot.BigBorder, false);
                    _screenShot.CloseButtonHighlight = InitializeGraphic("closeHighlight", _screenShot.CloseButton, false);

                    _hintButton = InitializeButtonSprite("hintButton", "hintHighlight", "hintDim");

                    _questionAudio = InitializeAudio("questionAudio", AudioType.English);

                    _clickHere = InitializeAudio("clickHere", AudioType.English);
                    _instruct5 = InitializeAudio("instruct5", AudioType.Instruction);
                    _instruct6 = InitializeAudio("instruct6", AudioType.Instruction);
                    _instruct7 = InitializeAudio("instruct7", AudioType.Instruction);
                    break;

                #endregion

                #region State 1

                case 1:

                    _watchQuestionBackground.Location = Point.Origin;
                    _watchQuestionBackground.ZIndex = BACKGROUND_ZINDEX;
                    _watchQuestionBackground.Visible = false;

                    // The first Scale call goes from ScaleFactor 1 to 0.382, so Table.Scale passes
                    // the ratio 0.382 / 1 to every position.
                    _screenShot.Scale(SMALL_SCREENSHOT_SCALEFACTOR);
                    _screenShot.Location = new Point(248, 30);
                    _screenShot.ZIndex = SCREENSHOT_ZINDEX;
                    _screenShot.Visible = false;

                    _screenShot.BorderHighlight.RegPoint = new Point(-23.50, 0);
                    _screenShot.Border.HighlightSprite = _screenShot.BorderHighlight;

                    _screenShot.Border.Location = Point.Origin;
                    _screenShot.Border.RegPoint = new Point(24.45, 1.9);
                    _screenShot.Border.ZIndex = SCREENSHOT_BORDER_ZINDEX;
                    _screenShot.Border.Visible = false;

                    _screenShot.BigBorder.RegPoint = new Point(2.20, 3.90);
                    _screenShot.BigBorder.Location = Point.Origin;
                    _screenShot.BigBorder.ZIndex = SCREENSHOT_BORDER_ZINDEX;
                    _screenShot.BigBorder.Visible = false;

                    _screenShot.CloseButton.HighlightSprite = _screenShot.CloseButtonHighlight;
                    _screenShot.CloseButton.Visible = false;
                    _screenShot.CloseButton.Location = new Point(540, 8);
                    // The close button highlights while held and, once pressed, shrinks the
                    // screenshot back.
                    _screenShot.CloseButton.PressBegan += (s, e) => ((IGraphic)s).Highlight();
                    _screenShot.CloseButton.PressEnded += (s, e) => ((IGraphic)s).Unhighlight();
                    _screenShot.CloseButton.Pressed += ShrinkScreenshot;

                    _hintButton.ButtonHighlight.RegPoint = new Point(1, 0);
                    _hintButton.Location = new Point(585, 108);
                    _hintButton.ZIndex = ICON_ZINDEX;
                    _hintButton.Visible = false;
                    // The hint button and the small border are wired here but are not enabled
                    // until step 9.
                    _hintButton.Pressed += HintButton_MouseLeftButtonClick;

                    _screenShot.Border.Pressed += EnlargeScreenshot;
                    break;

                #endregion

                #region State 2

                case 2:
                    _oldScreen = _currentTable.Background;
                    _newScreen = _watchQuestionBackground;
                    StateManager.WaitFor(StartTransition());
                    break;

                #endregion

                #region State 3

                case 3:

                    _transitionTimer.Stop();
                    _transitionTimer.Dispose();

                    // DoTransition hid the table background as the old screen; it returns here as
                    // the thumbnail, and Screenshot.Visible also re-shows the entries hidden in
                    // step 0.
                    _currentTable.Background.Visible = true;
                    _watchQuestionBackground.Visible = true;

                    _screenShot.Visible = true;
                    _screenShot.Border.Visible = true;
                    _hintButton.Visible = true;

                    // ShowQuestion must run before the later steps, since steps 5 and 7 and the
                    // instruct8 cue use _question and _answers.
                    ShowQuestion();
                    break;

                #endregion

                #region State 4

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6, false));
                    break;

                #endregion

                #region State 5

                case 5:
                    // The whole question stays highlighted while instruct7 plays; step 7 then
                    // narrows the highlight to the data's key words.
                    _question.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7, false));
                    break;

                #endregion

                #region State 6

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_questionAudio, false));
                    break;

                #endregion

                #region State 7

                case 7:
                    HighlightWord(_question, _data.QuestionTextToHighlight, QUESTION_COLOR, true);
                    break;

                #endregion

                #region State 8

                case 8:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5, false));
                    break;

                #endregion

                #region State 9

                case 9:
                    // Enables the hint button and the three screenshot controls along with user
                    // input: the small border enlarges, the close button shrinks.
                    _hintButton.Enable();
                    _screenShot.Border.Enable();
                    _screenShot.BigBorder.Enable();
                    _screenShot.CloseButton.Enable();

                    EnableUserInput();
                    break;

                #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Creates the disabled check button, three answer boxes with texts and audio, and the
        /// question text, then shuffles the answers and wires the press handlers. Both question
        /// states call it in their step 3.
        /// </summary>
        private void ShowQuestion()
        {
            _checkButton = InitializeButtonSprite("check", "checkHighlight", "checkDim");
            _checkButton.ZIndex = ANSWER_BOX_ZINDEX;
            _checkButton.Location = new Point(632, 413);
            _checkButton.Disable();

            // Answer is a struct, so assigning _answers[i].AnswerBox writes into the array element
            // itself; every element starts with null fields.
            _answers = new Answer[3];

            for (int i = 0; i < 3; i++)
            {
                _answers[i].AnswerBox = InitializeGraphic("answerBox", enabled: false);
                _answers[i].AnswerBoxHighlight = InitializeGraphic("answerBoxHighlight", _answers[i].AnswerBox, false);

                _answers[i].AnswerBox.GraySprite = InitializeGraphic("answerBoxDim", _answers[i].AnswerBox, false);
                _answers[i].AnswerBox.HighlightSprite = _answers[i].AnswerBoxHighlight;

                _answers[i].AnswerBoxHighlight.Location = Point.Origin;
                _answers[i].AnswerBox.GraySprite.Location =  Point.Origin;
            }

            // Index 0 holds the correct answer until the shuffle. Correctness travels with the
            // struct, so later code finds it through IsCorrectAnswer, not by position.
            _answers[0].IsCorrectAnswer = true;
            _answers[1].IsCorrectAnswer = false;
            _answers[2].IsCorrectAnswer = false;

            _answers[0].AnswerText = InitializeText(_data.CorrectAnswer, 383, 53, Point.Origin, _answers[0].AnswerBox, ANSWER_TEXT_SIZE);
            _answers[1].AnswerText = InitializeText(_data.Distractor1, 383, 53, Point.Origin, _answers[1].AnswerBox, ANSWER_TEXT_SIZE);
            _answers[2].AnswerText = InitializeText(_data.Distractor2, 383, 53, Point.Origin, _answers[2].AnswerBox, ANSWER_TEXT_SIZE);

            _answers[0].AnswerAudio = InitializeAudio("correctAnswer", AudioType.English);
            _answers[1].AnswerAudio = InitializeAudio("distractor1", AudioType.English);
            _answers[2].AnswerAudio = InitializeAudio("distractor2", AudioType.English);

            _question = InitializeText(_data.Question, 20);
            _question.VerticalContentAlignment = VerticalContentAlignment.Middle;
            _question.FontFamily = FontFamily.Header;
            _question.Width = 520;
            _question.Height = 50;
            _question.SetHighlightColor(QUESTION_COLOR);
            _question.ZIndex = TEXT_ZINDEX;
            _question.Visible = true;
            _question.Location = QUESTION_POINTS[0];

            _answers.Shuffle(RandomFactory);

            // Finds the widest natural answer width so all three texts share one left edge at x =
            // 230.5 - widths / 2.0. For example, a widest width of 301 gives 80.0, which keeps
            // that text centred on 230.5 inside its box.
            int widths = 0;
            for (int i = 0; i < 3; i++)
            {
                if (_answers[i].AnswerText.NaturalWidth > widths)
                    widths = _answers[i].AnswerText.NaturalWidth;
            }

            for (int i = 0; i < 3; i++)
            {
                // Answer text
                _answers[i].AnswerText.FontFamily = FontFamily.Header;
                _answers[i].AnswerText.SetHighlightColor(QUESTION_COLOR);
                _answers[i].AnswerText.VerticalContentAlignment = VerticalContentAlignment.Middle;
                _answers[i].AnswerText.ZIndex = TEXT_ZINDEX;
                _answers[i].AnswerText.Location = new Point(230.5 - widths / 2.0, 2);

                // Answer lettering
                _answers[i].AnswerBox.ZIndex = ANSWER_BOX_ZINDEX;
                // Box position follows the shuffled index, so the correct answer can land in any
                // of the three slots.
                _answers[i].AnswerBox.Location = ANSWER_LETTERING_POINTS[i];

                // Pressing a box unhighlights the other two before highlighting itself, so one box
                // at a time shows highlighted; release clears it, and AnswerPressed highlights the
                // chosen box again.
                _answers[i].AnswerBox.PressBegan += (s, e) => 
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            if (_answers[j].AnswerBox != (s as IGraphic))
                                _answers[j].AnswerBox.Unhighlight();
                        }

                        (s as IGraphic).Highlight(); 
                    };
                _answers[i].AnswerBox.PressEnded += (s, e) => (s as IGraphic).Unhighlight();
                _answers[i].AnswerBox.Pressed += AnswerPressed;
            }

            // Pressing the question highlights all of it and replays its audio; release removes
            // that and restores the key-word highlight.
            _question.PressBegan += (s, e) =>
            {
                (s as IText).HighlightAllText();
                AudioManager.Play(_questionAudio, false);
            };
            _question.PressEnded += (s, e) =>
            {
                (s as IText).UnHighlightAllText();
                HighlightWord(s as IText, _data.QuestionTextToHighlight, QUESTION_COLOR, true);
            };
            _checkButton.Pressed += CheckButtonPressed;
        }

        /// <summary>
        /// Saves each control's IsEnabled in Vars["wasEnabled"] before disabling it, so
        /// EnableQuestionAndAnswers restores exactly what was on. Answer texts are disabled here,
        /// not answer boxes.
        /// </summary>
        private void DisableQuestionAndAnswers()
        {
            if (_question != null)
            {
                _question.Vars["wasEnabled"] = _question.IsEnabled;
                _question.Disable();
            }

            if (_answers != null)
            {
                foreach (var answer in _answers)
                {
                    if (answer.AnswerText != null)
                    {
                        answer.AnswerText.Vars["wasEnabled"] = answer.AnswerText.IsEnabled;
                        answer.AnswerText.Disable();
                    }
                }
            }

            if (_checkButton != null)
            {
                _checkButton.Vars["wasEnabled"] = _checkButton.IsEnabled;
                _checkButton.StopFlashing();
                _checkButton.Disable();
            }
        }

        /// <summary>
        /// Must follow DisableQuestionAndAnswers: it casts Vars["wasEnabled"] to bool, which needs
        /// the value stored there first. The check button resumes flashing only if it had been
        /// enabled.
        /// </summary>
        private void EnableQuestionAndAnswers()
        {
            if (_question != null)
            {
                if ((bool)_question.Vars["wasEnabled"])
                {
                    _question.Enable();
                }
            }

            if (_answers != null)
            {
                foreach (var answer in _answers)
                {
                    if (answer.AnswerText != null)
                    {
                        if ((bool)answer.AnswerText.Vars["wasEnabled"])
                        {
                            answer.AnswerText.Enable();
                        }
                    }
                }
            }

            if (_checkButton != null)
            {
                if ((bool)_checkButton.Vars["wasEnabled"])
                {
                    _checkButton.StartFlashing();
                    _checkButton.Enable();
                }
            }
        }

        /// <summary>
        /// Press handler for the small border. It switches to the large view at 0.712, saves and
        /// disables the hint button, blocks the question and answers, and stops the timeout. It
        /// then plays clickHere, whose start cue flashes the close button.
        /// </summary>
        private void EnlargeScreenshot(object sender, PressEventArgs args)
        {
            // Remove small screenshot borders
            _screenShot.Border.Visible = false;

            // Take the ClickBox out of its Hidden Transition location
            _screenShot.ClickBox.Visible = true;

            // Re-Size Screenshot to Big
            _screenShot.Scale(LARGE_SCREENSHOT_SCALEFACTOR);
            _screenShot.Location = new Point(115.5, 30);

            // Show Big Screenshot Borders
            _screenShot.BigBorder.Visible = true;

            // Show Close Button
            _screenShot.CloseButton.Visible = true;

            // Disable Hint Button
            _hintButton.Vars["wasEnabled"] = _hintButton.IsEnabled;
            _hintButton.Disable();

            _screenShot.ClickBox.Enable();
            DisableQuestionAndAnswers();
            TimeOutManager.Stop();

            // Not waited on, since this runs in a press handler outside the interaction sequence.
            AudioManager.PlayInstruction(_clickHere, false);
        }

        /// <summary>
        /// Press handler for the close button that undoes EnlargeScreenshot: back to 0.382 at
        /// (247.5, 30), small border shown, controls restored from their saved flags and the
        /// timeout restarted.
        /// </summary>
        private void ShrinkScreenshot(object sender, PressEventArgs args)
        {
            //Remove now BigBorder
            _screenShot.BigBorder.Visible = false;

            // Remove CloseButton
            _screenShot.CloseButton.Visible = false;

            // Remove ClickBox
            _screenShot.ClickBox.Visible = false;

            //  Re-Size Screenshot to Small
            _screenShot.Scale(SMALL_SCREENSHOT_SCALEFACTOR);
            _screenShot.Location = new Point(247.5, 30);

            // Show Small Screenshot Border
            _screenShot.Border.Visible = true;

            // Show Hint Button
            if ((bool)_hintButton.Vars["wasEnabled"])
            {
                // Reads the flag EnlargeScreenshot stored; the close button is shown only by
                // EnlargeScreenshot, so that press has already happened.
                _hintButton.Enable();
            }

            _screenShot.ClickBox.Disable();
            EnableQuestionAndAnswers();
            TimeOutManager.Start();

            // clickHere is cut off, and instruct8 is recorded as the last instruction.
            AudioManager.InterruptAllAudio();
            AudioManager.SetLastInstruction(_instruct8);
        }

        /// <summary>
        /// Finds the pressed box by reference among the three answers and stores a copy of that
        /// answer. It highlights the box, plays its audio, and moves to SELECT_ANSWER_STATE to arm
        /// the check button.
        /// </summary>
        private void AnswerPressed(object sender, PressEventArgs args)
        {
            for (int i = 0; i < _answers.Length; ++i)
            {
                // IGraphic is IInput; it's slightly easier to check there.
                if (_answers[i].AnswerBox == (sender as IGraphic))
                {
                    _selectedAnswer = _answers[i];
                }
            }

           _selectedAnswer.AnswerBox.Highlight();

            // Another Sound here for answer
            AudioManager.Play(_selectedAnswer.AnswerAudio, false);
            StateManager.GoToState(SELECT_ANSWER_STATE);
        }

        /// <summary>
        /// The outcome depends only on the stored copy's IsCorrectAnswer; the check button is
        /// enabled by SELECT_ANSWER_STATE, which an answer press enters.
        /// </summary>
        private void CheckButtonPressed(object sender, PressEventArgs args)
        {
            (sender as IButtonSprite).StopFlashing();

            if (_selectedAnswer.IsCorrectAnswer)
            {
                StateManager.GoToState(CORRECT_ANSWER_STATE);
            }
            else
            {
                StateManager.GoToState(INCORRECT_ANSWER_STATE);
            }
        }




        /// <summary>
        /// Pauses the question and shows the yellow sign with the English term while the term and
        /// hint audio play. It then reopens the question with answer boxes enabled and the hint
        /// button greyed.
        /// </summary>
        [State(HINT_STATE)]
        public void Hint_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // Clear Question & Answers
                    if (_checkButton.IsFlashing)
                        _checkButton.StopFlashing();

                    // All three boxes are unhighlighted and disabled, so no selection can be made
                    // while the hint plays.
                    for(int i = 0; i < 3; ++i)
                    {
                        _answers[i].AnswerBox.Unhighlight();
                        _answers[i].AnswerBox.Disable();
                    }

                    _question.Disable();
                    _hintButton.Disable();
                    _hintButton.Gray();
                    DisableUserInput();

                    // The sign text is refitted to the term before the sign reappears.
                    UpdateLeoSignText(_data.EnglishTerm);

                    _leoHintSfx = InitializeAudio("leoHintSfx", AudioType.Sound);

                    // Check XMLData
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("term", Student.L2)))
                    {
                        _termAudio = InitializeAudio("term", Interface.Enum.AudioType.English);
                    }

                    // Check Database
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("term", Student.L1)) && (Student.L1 != Language.High))
                    {
                        _translatedTermAudio = InitializeAudio("term", AudioType.Translated);
                    }

                    _hintAudio = InitializeAudio("hint", AudioType.Translated);
                    _instruct8 = InitializeAudio("instruct8", AudioType.Instruction);
                    break;

                case 1:

                    // The sign animation is reused from the introduction, so it is stopped,
                    // rewound, made opaque, recoloured yellow and raised to HINT_ZINDEX above the
                    // screenshot.
                    _leoSignAnim.ZIndex = HINT_ZINDEX;
                    _leoSignAnim.Stop();
                    _leoSignAnim.Opacity = 1;
                    _leoSignAnim.Seek(0);
                    _leoSignAnim.Effect = _yellowEffect;
                    
                    _leoSignText.Opacity = 0;
                    break;

                case 2:
                    _leoSignAnim.Visible = true;
                    AudioManager.Play(_leoHintSfx, false);

                    // After 1180 ms DisplayStillLeo sets the sign and its text visible while the
                    // animation plays; the text's opacity is still 0 until step 3 fades it in.
                    _displayStillLeo = InitializeActivityTimer(1180, DisplayStillLeo);
                    _displayStillLeo.Start();

                    StateManager.WaitFor(_leoSignAnim.Play());
                    break;

                case 3:
                    // Step 3 waits both on the text fade and, when it was loaded, on the term
                    // audio.
                    _displayStillLeo.Stop();
                    _displayStillLeo.Dispose();

                    _leoSignText.Visible = true;
                    StateManager.WaitFor(_leoSignText.FadeIn(500));

                    if (_termAudio != null)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_termAudio, false));
                    }
                    break;

                case 4:
                    if (_translatedTermAudio != null &&  Student.L1 != Language.High)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_translatedTermAudio, false));
                    }
                    break;

                case 5:

                    // Play the hint
                    StateManager.WaitFor(AudioManager.PlayInstruction(_hintAudio, false));

                    // The fades start without a wait and run under the hint audio; step 6 hides
                    // both once the hint has finished.
                    _leoSignAnim.FadeOut(1000);
                    _leoSignText.FadeOut(1000);
                    break;

                case 6:
                    _leoSignAnim.Visible = false;
                    _leoSignText.Visible = false;
                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8, false));
                    break;

                case 8:

                    // Reopens answering, with the check button kept disabled until a box press
                    // leads to SELECT_ANSWER_STATE.
                    _checkButton.Disable();

                    // Activate Answer Check
                    _question.Enable();

                    for (int i = 0; i < 3; ++i)
                    {
                        _answers[i].AnswerBox.Enable();
                    }

                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Same screenshot-and-question setup as the hinted version, with fewer instructions. After
        /// the question is read and instruct8 plays, the answer boxes are enabled directly along
        /// with the hint button and screenshot controls. OnMoveOnButton reaches this state from the
        /// screenshot state.
        /// </summary>
        [State(ASK_QUESTION_WITHOUT_HINT_STATE)]
        public void AskQuestionWithoutHint_State()
        {
            switch (StateManager.Interaction)
            {
                #region State 0

                case 0:
                   
                    // Hide all texts and icons on the background of the watch
                    foreach (var row in _currentTable.Rows)
                    {
                        if (row.Column1.Icon != null)
                        {
                            row.Column1.Icon.Visible = false;
                            row.Column1.IconBorder.Visible = false;
                        }

                        if (row.Column1.EntryText != null)
                        {
                            row.Column1.EntryText.Visible = false;
                        }

                        if (row.Column2.Icon != null)
                        {
                            row.Column2.Icon.Visible = false;
                            row.Column2.IconBorder.Visible = false;
                        }

                        if (row.Column2.EntryText != null)
                        {
                            row.Column2.EntryText.Visible = false;
                        }
                    }

                    NavBar.DisableButton(NavBarButton.PlayPause, true);
                    // Here the nav bar is hidden and UserInput disabled directly, where the hinted
                    // version calls DisableUserInput.
                    NavBar.LegacyHide(false);
                    UserInput.Disable();

                    _watchQuestionBackground = InitializeGraphic("watchQuestion", enabled: false);
                    
                    _screenShot.BigBorder = InitializeGraphic("questionIconBig", _screenShot.Table.Background, false);
                    _screenShot.Border = InitializeGraphic("questionIconBorder", _screenShot.Table.Background, false);
                    _screenShot.BorderHighlight = InitializeGraphic("questionIconHighlight", _screenShot.Border, false);

                    _screenShot.CloseButton = InitializeGraphic("close", _screenShot.BigBorder, false);
                    _screenShot.CloseButtonHighlight = InitializeGraphic("closeHighlight", _screenShot.CloseButton, false);

                    _hintButton = InitializeButtonSprite("hintButton", "hintHighlight", "hintDim");


                    // instruct8 is loaded in this state; on the hinted path, Hint_State loads it.
                    _clickHere = InitializeAudio("clickHere", AudioType.Instruction);
                    _instruct7 = InitializeAudio("instruct7", AudioType.Instruction);
                    _instruct8 = InitializeAudio("instruct8", AudioType.Instruction);

                    _questionAudio = InitializeAudio("questionAudio", AudioType.English);
                    break;

                #endregion

                #region State 1

                case 1:
                    _watchQuestionBackground.Location = Point.Origin;
                    _watchQuestionBackground.ZIndex = BACKGROUND_ZINDEX;
                    _watchQuestionBackground.Visible = false;

                    _screenShot.Scale(SMALL_SCREENSHOT_SCALEFACTOR);
                    _screenShot.Location = new Point(248, 30);
                    _screenShot.ZIndex = SCREENSHOT_ZINDEX;
                    _screenShot.Visible = false;

                    _screenShot.BorderHighlight.RegPoint = new Point(-23.50, 0);
                    _screenShot.Border.HighlightSprite = _screenShot.BorderHighlight;

                    _screenShot.Border.Location = Point.Origin;
                    _screenShot.Border.RegPoint = new Point(24.45, 1.9);
                    _screenShot.Border.ZIndex = SCREENSHOT_BORDER_ZINDEX;
                    _screenShot.Border.Visible = false;

                    _screenShot.BigBorder.RegPoint = new Point(2.20, 3.90);
                    _screenShot.BigBorder.Location = Point.Origin;
                    _screenShot.BigBorder.ZIndex = SCREENSHOT_BORDER_ZINDEX;
                    _screenShot.BigBorder.Visible = false;

                    _screenShot.CloseButton.HighlightSprite = _screenShot.CloseButtonHighlight;
                    _screenShot.CloseButton.Visible = false;
                    _screenShot.CloseButton.Location = new Point(540, 8);
                    _screenShot.CloseButton.PressBegan += (s, e) => ((IGraphic)s).Highlight();
                    _screenShot.CloseButton.PressEnded += (s, e) => ((IGraphic)s).Unhighlight();
                    _screenShot.CloseButton.Pressed += ShrinkScreenshot;

                    _hintButton.Location = new Point(585, 108);
                    _hintButton.ZIndex = ICON_ZINDEX;
                    _hintButton.Visible = false;
                    _hintButton.Pressed += HintButton_MouseLeftButtonClick;

                    _screenShot.Border.Pressed += EnlargeScreenshot;
                    break;

                #endregion

                #region State 2

                case 2:
                     _oldScreen = _currentTable.Background;
                    _newScreen = _watchQuestionBackground;
                    StateManager.WaitFor(StartTransition());
                    break;

                #endregion

                #region State 3

                case 3:

                    _transitionTimer.Stop();
                    _transitionTimer.Dispose();

                    _currentTable.Background.Visible = true;
                    _watchQuestionBackground.Visible = true;

                    _screenShot.Visible = true;
                    _screenShot.Border.Visible = true;
                    _hintButton.Visible = true;

                    ShowQuestion();
                    break;

                #endregion

                #region State 4

                case 4:
                    _question.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_questionAudio, false));
                    break;

                #endregion

                #region State 5

                case 5:
                    HighlightWord(_question, _data.QuestionTextToHighlight, QUESTION_COLOR, true);
                    break;

                #endregion

                #region State 6

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8, false));
                    break;

                #endregion

                #region State 7

                case 7:
                    // Everything needed to answer is enabled at once, while the check button stays
                    // disabled until an answer is chosen.
                    _hintButton.Enable();
                    _screenShot.Border.Enable();
                    _screenShot.BigBorder.Enable();
                    _screenShot.CloseButton.Enable();

                    _question.Enable();

                    _checkButton.Disable();
                    for (int i = 0; i < 3; ++i)
                    {
                        _answers[i].AnswerBox.Enable();
                    }

                    EnableUserInput();
                    break;

                #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered on each answer press: enables the check button, then starts it flashing.
        /// </summary>
        [State(SELECT_ANSWER_STATE)]
        public void SelectAnswer_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _checkButton.Enable();
                    break;
                case 1:
                    _checkButton.StartFlashing();
                    break;
                    default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs after a wrong check. It greys and disables the hint button, the check button and
        /// the two wrong boxes, and rewires the correct box so pressing it goes straight to the
        /// correct-answer state.
        /// </summary>
        [State(INCORRECT_ANSWER_STATE)]
        public void IncorrectAnswer_State()
        {
            switch(StateManager.Interaction)
            {
                #region State 0

                case 0:
                    DisableUserInput();

                    _hintButton.Disable();
                    _hintButton.Gray();

                    _instruct9 = InitializeAudio("instruct9", AudioType.Translated);
                    _instruct1_7 = InitializeAudio("instruct1_7", AudioType.Instruction);
                    _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.Sound);

                    for (int i = 0; i < 3; ++i)
                    {
                        if (_answers[i].IsCorrectAnswer)
                        {
                            // AnswerPressed is removed before ForcedAnswerPressed is added; if
                            // both stayed subscribed, the same press would also send the flow to
                            // SELECT_ANSWER_STATE.
                            _answers[i].AnswerBox.Pressed -= AnswerPressed;
                            _answers[i].AnswerBox.Pressed += ForcedAnswerPressed;
                        }
                        else
                        {
                            _answers[i].AnswerBox.Unhighlight();
                            _answers[i].AnswerBox.Gray();
                            _answers[i].AnswerBox.Disable();
                        }
                    }

                    _checkButton.StopFlashing();
                    _checkButton.Disable();
                    _checkButton.Gray();
                    break;

                #endregion

                #region State 1

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx, false));
                    break;

                #endregion

                #region State 2

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9, false));
                    break;

                #endregion

                #region State 3

                case 3:
                    // instruct1_7's start cue flashes only the box whose IsCorrectAnswer is true,
                    // steering the student to it.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1_7, false));
                    break;

                #endregion

                #region State 4

                case 4:
                    // Input returns only after all feedback audio, and at that point the correct
                    // box is the only enabled answer.
                    EnableUserInput();
                    break;

                #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Wired only to the correct box by IncorrectAnswer_State: it highlights that box and goes
        /// to the correct-answer state without the check button.
        /// </summary>
        private void ForcedAnswerPressed(object sender, PressEventArgs args)
        {
            (sender as IGraphic).Highlight();

            StateManager.GoToState(CORRECT_ANSWER_STATE);
        }

        /// <summary>
        /// Celebrates with the yellow sign and a random cheer, then swaps the question screen for
        /// the review background. It animates the words one after another, reveals the review items
        /// one by one, and hands over to the finale.
        /// </summary>
        [State(CORRECT_ANSWER_STATE)]
        public void CorrectAnswer_State()
        {
            switch (StateManager.Interaction)
            {
                #region State 0

                case 0:
                    DisableUserInput();

                    // These two counts size every array below. Media is numbered from 1: each
                    // animated word needs "word1", "word2" and so on, and each review item needs
                    // "reviewTextIcon1" and "reviewTextAudio1" onward.
                    _numToReview = _data.NumberOfReviewItemsToDisplay;
                    _numToAnimate = _data.NumberOfWordsToAnimate;

                    _boxGraphic = InitializeGraphic("animBox", enabled: false);

                    _watchReviewBackground = InitializeGraphic("watchReview", enabled: false);
                    _leoReview = InitializeGraphic("reviewGraphic", enabled: false);

                    _reviewIconBorders = new IGraphic[_numToReview];
                    _reviewIcons = new IGraphic[_numToReview];

                    for (int i = 0; i < _numToReview; ++i)
                    {
                        _reviewIconBorders[i] = InitializeGraphic("reviewIconBorder", enabled: false);
                        _reviewIcons[i] = InitializeGraphic("reviewTextIcon" + (i + 1), enabled: false);
                    }

                    _instruct10 = InitializeAudio("instruct10", AudioType.English);
                    _instruct11 = InitializeAudio("instruct11", AudioType.Instruction);
                    _correctSfx = InitializeAudio("correctSfx", AudioType.Sound);

                    // Check Database
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("review1", Student.L1)))
                    {
                        _reviewAudio1 = InitializeAudio("review1", AudioType.Translated);
                    }

                    // Check Database
                    if (MediaSet.Audios.ContainsKey(new AudioLookup("review1b", Student.L1)) && (Student.L1 != Language.High))
                    {
                        _reviewAudio1b = InitializeAudio("review1b", AudioType.Translated);
                    }

                    _reviewAudio2 = InitializeAudio("review2", AudioType.Translated);

                    _wordsToAnimateAudios = new IAudio[_numToAnimate];
                    _reviewTextAudios = new IAudio[_numToReview];

                    for (int i = 0; i < _numToAnimate; ++i)
                    {
                        _wordsToAnimateAudios[i] = InitializeAudio("word" + (i + 1), AudioType.English);
                    }

                    for (int i = 0; i < _numToReview; ++i)
                    {
                        _reviewTextAudios[i] = InitializeAudio("reviewTextAudio" + (i + 1), AudioType.English);
                    }
                    break;

                #endregion

                #region State 1

                case 1:
                    _leoSignAnim.Effect = _yellowEffect;
                    _leoSignAnim.ZIndex = FEEDBACK_ZINDEX;
                    _leoSignAnim.Opacity = 1;
                    _leoSignAnim.Visible = false;
                    _leoSignAnim.Seek(0);

                    // The value from Random(_leoFeedbackStrings.Length) indexes the three-item
                    // array, so it must fall between 0 and 2.
                    UpdateLeoSignText(_leoFeedbackStrings[Random(_leoFeedbackStrings.Length)]);

                    _leoSignText.Visible = true;
                    _leoSignText.Opacity = 0;

                    _boxGraphic.Location = Point.Origin;
                    _boxGraphic.ZIndex = TEXT_ZINDEX;
                    _boxGraphic.Visible = false;

                    _watchReviewBackground.Location = Point.Origin;
                    _watchReviewBackground.ZIndex = BACKGROUND_ZINDEX;
                    _watchReviewBackground.Visible = false;

                    _leoReview.Location = new Point(23, 145);
                    _leoReview.ZIndex = LEO_ZINDEX;
                    _leoReview.Visible = false;

                    for (int i = 0; i < _numToReview; ++i)
                    {
                        _reviewIconBorders[i].Location = REVIEW_ICON_BORDER_POINTS[i];
                        _reviewIconBorders[i].ZIndex = ICON_BG_ZINDEX;
                        _reviewIconBorders[i].Visible = false;

                        _reviewIcons[i].Resize(75, 75);
                        _reviewIcons[i].Location = REVIEW_ICON_POINTS[i];
                        _reviewIcons[i].ZIndex = ICON_ZINDEX;
                        _reviewIcons[i].Visible = false;
                    }

                    _textToAnimate = new IText[_numToAnimate];
                    for (int i = 0; i < _numToAnimate; ++i)
                    {
                        _textToAnimate[i] = InitializeText(_data.TextToAnimate[i], 30);
                        _textToAnimate[i].FontFamily = FontFamily.Header;
                        _textToAnimate[i].ZIndex = TEXT_ZINDEX;
                        // Centres the word on TEXT_TO_ANIMATE_POINT; a 100 by 40 text goes to
                        // (345.5, 264.5).
                        _textToAnimate[i].Location = new Point(TEXT_TO_ANIMATE_POINT.X - (_textToAnimate[i].Width / 2),
                                                               TEXT_TO_ANIMATE_POINT.Y - (_textToAnimate[i].Height / 2));
                        _textToAnimate[i].Visible = false;
                    }


                    _textToReview = new IText[_numToReview];
                    _highlightTextToReview = new String[_numToReview];
                    for (int i = 0; i < _numToReview; ++i)
                    {
                        // Each review text gets fixed 400 by 100 bounds at its slot, and its
                        // highlight string is saved for step 21.
                        _textToReview[i] = InitializeText(_data.ReviewItems[i].ReviewText, 30);
                        _textToReview[i].FontFamily = FontFamily.Header;
                        _textToReview[i].Width = 400;
                        _textToReview[i].Height = 100;
                        _textToReview[i].VerticalContentAlignment = VerticalContentAlignment.Middle;
                        _textToReview[i].ZIndex = TEXT_ZINDEX;
                        _textToReview[i].Location = REVIEW_TEXT_POINTS[i];
                        _textToReview[i].Visible = false;
                        _highlightTextToReview[i] = _data.ReviewItems[i].TextToHighlight;
                    }
                    break;

                #endregion

                #region State 2

                case 2:
                     StateManager.WaitFor(AudioManager.Play(_correctSfx, false));
                    break;

                #endregion

                #region State 3

                case 3:
                   _leoSignAnim.Visible = true;
                    StateManager.WaitFor(_leoSignAnim.Play());
                    AudioManager.Play(_signSfx, false);
                    break;

                #endregion

                #region State 4

                case 4:
                   StateManager.WaitFor(_leoSignText.FadeIn(500));

                   // Both the sign text fade and instruct10 are passed to WaitFor.
                   StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10, false));
                    break;

                #endregion

                #region State 5

                case 5:
                    // Hides the sign and every question-screen sprite before the transition, so
                    // none stays over the review background.
                    _leoSignAnim.Visible = false;
                    _leoSignText.Visible = false;

                    _question.Visible = false;

                    for (int i = 0; i < 3; ++i)
                    {
                        _answers[i].AnswerBox.Visible = false;
                        _answers[i].AnswerText.Visible = false;
                    }

                    _checkButton.Visible = false;

                    _screenShot.Visible = false;
                    _screenShot.Border.Visible = false;
                    _hintButton.Visible = false;

                    _oldScreen = _watchQuestionBackground;
                    _newScreen = _watchReviewBackground;
                    StateManager.WaitFor(StartTransition());
                    break;

                #endregion

                #region State 6

                case 6:

                    _transitionTimer.Stop();
                    _transitionTimer.Dispose();

                    _watchReviewBackground.Visible = true;
                    _leoReview.Visible = true;

                    if (_reviewAudio1 != null)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_reviewAudio1, false));
                    }
                    break;

                #endregion

                #region State 7

                case 7:

                    _numReviewing = 0;
                    _numAnimating = 0;
                    // Both cursors reset here; with no animated words the flow jumps to
                    // interaction 15 and skips the word loop in steps 8 to 14.
                    if (_data.NumberOfWordsToAnimate == 0)
                    {
                        StateManager.GoToInteraction(NO_ANIM_INTERACTION);
                    }
                    break;

                #endregion

                #region State 8

                case 8:

                    // Leo fades only while fully opaque; the word loop returns to step 9, so this
                    // step runs once per visit to the state.
                    if (_leoReview.Opacity == 1)
                    {
                        StateManager.WaitFor(_leoReview.FadeOut(1000));
                    }
                    break;

                #endregion

                #region State 9

                case 9:

                    _boxGraphic.Visible = true;
                    _textToAnimate[_numAnimating].Visible = true;

                    // The word's audio starts without a wait, so the pulse and move in steps 10 to
                    // 12 run under it; step 13 then holds until the audio is done.
                    AudioManager.PlayInstruction(_wordsToAnimateAudios[_numAnimating], false);
                    break;

                #endregion

                #region State 10

                case 10:
                    // Pulses the word to scale 2 over 500 ms and back to 1, then moves it over
                    // 1000 ms to the MOVE_TO_POINTS slot at its own index.
                    StateManager.WaitFor(_textToAnimate[_numAnimating].ScaleTo(2.0, 500));
                    break;

                #endregion

                #region State 11

                case 11:
                   StateManager.WaitFor(_textToAnimate[_numAnimating].ScaleTo(1.0, 500));
                    break;

                #endregion

                #region State 12

                case 12:
                    StateManager.WaitFor(_textToAnimate[_numAnimating].MoveTo(MOVE_TO_POINTS[_numAnimating], 1000));
                    break;

                #endregion

                #region State 13

                case 13:
                    // Repeats this interaction while AudioManager reports audio still playing,
                    // holding the loop until the word's audio ends.
                    if (!AudioManager.IsFinished)
                        StateManager.RepeatInteraction();
                    break;

                #endregion

                #region State 14

                case 14:
                    // Advances the cursor and loops to 9 while words remain. With two words, the
                    // first pass leaves the cursor at 1 and the flow returns to 9. The second
                    // leaves it at 2, and the flow falls through to 15.
                    if (++_numAnimating < _numToAnimate)
                    {
                        StateManager.GoToInteraction(9);
                    }
                    break;

                #endregion

                #region State 15

                case 15:
                     // review1b plays only if it was loaded, which needed a version for Student.L1
                     // and Student.L1 not equal to Language.High.
                     if (_reviewAudio1b != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_reviewAudio1b, false));
                    }
                    break;

                #endregion

                #region State 16

                case 16:
                    StateManager.WaitFor(Delay(1000));
                    break;

                #endregion

                #region State 17

                case 17:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_reviewAudio2, false));
                    break;

                #endregion

                #region State 18

                case 18:
                    // All animated words and their box are hidden before the review items appear.
                    _boxGraphic.Visible = false;
                    for (int i = 0; i < _numToAnimate; ++i)
                    {
                        _textToAnimate[i].Visible = false;
                    }
                    break;

                #endregion

                #region State 19

                case 19:

                     // Second fade check, covering the path that jumped past step 8 when no words
                     // were animated.
                     if (_leoReview.Opacity == 1)
                    {
                        StateManager.WaitFor(_leoReview.FadeOut(1000));
                    }
                    break;

                #endregion

                #region State 20

                case 20:
                    // Runs at least once, so NumberOfReviewItemsToDisplay must be at least 1; each
                    // pass shows one item's text, icon and border.
                    _textToReview[_numReviewing].Visible = true;
                    _reviewIcons[_numReviewing].Visible = true;
                    _reviewIconBorders[_numReviewing].Visible = true;
                    break;

                #endregion

                #region State 21

                case 21:
                   // Waits on the item's audio while its highlight is applied, then advances the
                   // cursor for step 22.
                   StateManager.WaitFor(AudioManager.PlayInstruction(_reviewTextAudios[_numReviewing], false));

                    HighlightWord(_textToReview[_numReviewing], _highlightTextToReview[_numReviewing], REVIEW_COLOR);

                    ++_numReviewing;
                    break;

                #endregion

                #region State 22

                case 22:
                    // Loops back to 20 until every item is shown. With three items, the cursor
                    // reaches 3 after the third pass and the flow continues to 23.
                    if (_numReviewing < _numToReview)
                    {
                        StateManager.GoToInteraction(20);
                    }
                    break;

                #endregion

                #region State 23

                case 23:

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11, false));
                    break;

                #endregion
                    
                #region State 24

                case 24:
                    StateManager.GoToState(FINALE_STATE);
                    break;

                #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }




        /// <summary>
        /// Clears the review, dims the screen with a black rectangle, and shows the
        /// finished-reading button. It then plays instruct12, whose start cue flashes that button,
        /// and finally enables input and the timeout.
        /// </summary>
        [State(FINALE_STATE)]
        public void Finale_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    _leoReview.Visible = false;

                    for (int i = 0; i < _numToReview; ++i)
                    {
                         _reviewIconBorders[i].Visible = false;
                         _reviewIcons[i].Visible = false;
                    }

                    for (int i = 0; i < _numToReview; ++i)
                    {
                        _textToReview[i].Visible = false;
                    }

                    DisableUserInput();

                    // Full-screen black rectangle starting fully transparent, at z-index 10 so it
                    // lies above the review layers.
                    _dimRectangle = InitializeRectangleSprite(new Rect(0, 0, 800, 600));
                    _dimRectangle.SetColor(new Color(0, 0, 0));
                    _dimRectangle.Opacity = 0;
                    _dimRectangle.ZIndex = 10;

                    _instruct12 = InitializeAudio("instruct12", AudioType.Instruction);
                    _screenDimSfx = InitializeAudio("screenDimSfx", AudioType.Sound);
                    break;

                case 1:
                    StateManager.WaitFor(_dimRectangle.FadeTo(1500, 0.5f));
                    AudioManager.Play(_screenDimSfx, false);
                    break;

                case 2:
                    NavBar.EnableButton(NavBarButton.FinishedReading, false);
                    NavBar.LegacyShow(false, false);
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12, false));
                    break;

                case 4:
                    UserInput.Enable();
                    TimeOutManager.Start();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Starts a screen swap: a 3000 ms timer calls DoTransition to swap _oldScreen and
        /// _newScreen while the particle effect and sound play. The returned waits are the sound
        /// and a 3000 ms delay. Callers set the screen pair first, then stop and dispose
        /// _transitionTimer in their next step.
        /// </summary>
        private WaitEvent[] StartTransition()
        {
            _transitionTimer = InitializeActivityTimer(3000, DoTransition);
            _transitionTimer.Start();
            _transition.Play();

            var soundPlaying = AudioManager.Play(_transitionSfx, false);

            return new WaitEvent[] { soundPlaying, Delay(3000) };
        }

        /// <summary>
        /// Timer callback: hides the outgoing screen and shows the incoming one.
        /// </summary>
        public void DoTransition(object sender, ActivityTimerEventArgs e)
        {
            _oldScreen.Visible = false;
            _newScreen.Visible = true;
        }

        /// <summary>
        /// Timer callback from Hint_State that makes the sign and its still-transparent text
        /// visible.
        /// </summary>
        private void DisplayStillLeo(object sender, ActivityTimerEventArgs e)
        {
            _leoSignAnim.Visible = true;
            _leoSignText.Visible = true;
        }

        /// <summary>
        /// Cuts off any playing audio so no instruction runs over the hint, then enters HINT_STATE.
        /// </summary>
        private void HintButton_MouseLeftButtonClick(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            StateManager.GoToState(HINT_STATE);
        }

        /// <summary>
        /// Starts visual cues keyed by the audio's record name, so each instruction flashes the
        /// control it talks about; for example, instruct5 flashes the hint button and instruct8 the
        /// three answer texts. Each case here has a twin in AudioManager_AudioStopped that stops
        /// the same flashing, so a new cue needs both.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "instruct3":
                case "instruct4":
                    NavBar.StartFlashing(NavBarButton.PlayPause);
                    break;

                case "instruct5":
                    _hintButton.StartFlashing();
                    break;

                case "instruct6":
                    _screenShot.Border.StartFlashing();
                    break;

                case "instruct8":
                    // Indexes _answers, so ShowQuestion must have filled it before instruct8
                    // plays.
                    for (int i = 0; i < 3; i++)
                        _answers[i].AnswerText.StartFlashing();
                    break;

                case "instruct1_7":
                    for (int i = 0; i < 3; i++)
                        if (_answers[i].IsCorrectAnswer)
                            _answers[i].AnswerBox.StartFlashing();
                    break;

                case "instruct12":
                    NavBar.StartFlashing(NavBarButton.FinishedReading);
                    break;

                case "hint":
                    _screenShot.Border.StartFlashing();
                    break;

                case "clickHere":
                    _screenShot.CloseButton.StartFlashing();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stops the flashing that AudioManager_AudioStarted began for the same record name.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "instruct3":
                case "instruct4":
                    NavBar.StopFlashing(NavBarButton.PlayPause);
                    break;

                case "instruct5":
                    _hintButton.StopFlashing();
                    break;

                case "instruct6":
                    _screenShot.Border.StopFlashing();
                    break;

                case "instruct8":
                    for (int i = 0; i < 3; i++)
                        _answers[i].AnswerText.StopFlashing();
                    break;

                case "instruct1_7":
                    for (int i = 0; i < 3; i++)
                        if (_answers[i].IsCorrectAnswer)
                            _answers[i].AnswerBox.StopFlashing();
                    break;

                case "instruct12":
                    NavBar.StopFlashing(NavBarButton.FinishedReading);
                    break;

                case "hint":
                    _screenShot.Border.StopFlashing();
                    break;

                case "clickHere":
                    _screenShot.CloseButton.StopFlashing();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Leaves the two states that wait for the move-on button: background knowledge goes to the
        /// table, and the screenshot state goes to the question without hint. The base handler then
        /// runs in every case.
        /// </summary>
        public override void OnMoveOnButton()
        {
            if (StateManager.State == BACKGROUND_KNOWLEDGE_STATE)
            {
                StateManager.GoToState(TABLE_STATE);
            }

            if (StateManager.State == SCREENSHOT_STATE)
            {
                StateManager.GoToState(ASK_QUESTION_WITHOUT_HINT_STATE);
            }

            base.OnMoveOnButton();
        }



        #region Utils

        /// <summary>
        /// Fits the sign text. Rotation is reset to 0 first so sizing measures the text upright.
        /// The font starts at 30, is fitted to the height, and shrinks by 2 while the natural width
        /// still exceeds the width. The text is then turned -23 degrees.
        /// </summary>
        private void UpdateLeoSignText(String signText)
        {
            _leoSignText.Rotation = 0;
            _leoSignText.FontSize = 30;
            _leoSignText.SetText(signText);
            _leoSignText.FitTextToHeight(_leoSignText.Height);

            // The size check comes before each decrement, so the smallest reachable size is 14: a
            // text still too wide at 16 drops to 14 and the loop ends.
            while (_leoSignText.NaturalWidth > _leoSignText.Width && _leoSignText.FontSize >= 16)
            {
                _leoSignText.FontSize = _leoSignText.FontSize - 2;
            }
            _leoSignText.Rotate(-23, true);
        }

        /// <summary>
        /// Replaces any highlight on the text with the given colour and highlights each piece of
        /// the string at the chosen instance. stringToHighlight must not be null, since Contains is
        /// called on it.
        /// </summary>
        private void HighlightWord(IText textToHighlight, String stringToHighlight, Color colorToHighlight, bool wholeWordOnly = false, int instance = 1)
        {
            textToHighlight.Unhighlight();
            textToHighlight.SetHighlightColor(colorToHighlight);

            String[] stringsToHighlight;

            // Only "; " with its space separates pieces: "hour; minute" yields two, while
            // "hour;minute" stays one piece because the split finds no separator.
            if (stringToHighlight.Contains(";"))
            {
                stringsToHighlight = stringToHighlight.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                stringsToHighlight = new String[1];
                stringsToHighlight[0] = stringToHighlight;
            }

            foreach (String str in stringsToHighlight)
            {
                // When DataSet equals NO_ANIM_INTERACTION (15), the piece "you" is highlighted at
                // its second instance with the whole-word flag set, regardless of the instance and
                // wholeWordOnly arguments.
                if ((DataSet == NO_ANIM_INTERACTION) && (str == "you"))
                {
                    textToHighlight.HighlightText(str, 2, false, true);
                }
                else
                {
                    textToHighlight.HighlightText(str, instance, false, wholeWordOnly);
                }
            }
        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// Wraps the table as a movable, scalable thumbnail: ZIndex, Visible and Location act on
        /// the table background and click box, and Scale rescales the whole table from the stored
        /// factor.
        /// </summary>
        protected class Screenshot
        {
            private IRectangleSprite _clickBox;
            private IGraphic _bigBorder;
            private IGraphic _border;
            private IGraphic _borderHighlight;
            private IGraphic _closeButton;
            private IGraphic _closeButtonHighlight;
            private Table _table;
            private double _scaleFactor;



            public IRectangleSprite ClickBox { get { return _clickBox; } set { _clickBox = value; } }
            public IGraphic BigBorder { get { return _bigBorder; } set { _bigBorder = value; } }
            public IGraphic Border { get { return _border; } set { _border = value; } }
            public IGraphic BorderHighlight { get { return _borderHighlight; } set { _borderHighlight = value; } }
            public IGraphic CloseButton { get { return _closeButton; } set { _closeButton = value; } }
            public IGraphic CloseButtonHighlight { get { return _closeButtonHighlight; } set { _closeButtonHighlight = value; } }
            public Table Table { get { return _table; } set { _table = value; } }
            public double ScaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; } }

            /// <summary>
            /// Setting the z-index puts the click box one below the background, so
            /// SCREENSHOT_ZINDEX 4 gives the click box 3.
            /// </summary>
            public int ZIndex
            {
                get { return Table.Background.ZIndex; }
                set
                {
                    Table.Background.ZIndex = value;
                    ClickBox.ZIndex = value - 1;
                }
            }

            /// <summary>
            /// Reads only the background's visibility but sets the click box, background and every
            /// existing icon, border and text in one pass.
            /// </summary>
            public bool Visible
            {
                get { return Table.Background.Visible; }
                set
                {
                    ClickBox.Visible = value;
                    Table.Background.Visible = value;
                    foreach (var row in Table.Rows)
                    {
                        if (row.Column1.Icon != null)
                        {
                            row.Column1.Icon.Visible = value;
                            row.Column1.IconBorder.Visible = value;
                        }

                        if (row.Column1.EntryText != null)
                        {
                            row.Column1.EntryText.Visible = value;
                        }

                        if (row.Column2.Icon != null)
                        {
                            row.Column2.Icon.Visible = value;
                            row.Column2.IconBorder.Visible = value;
                        }

                        if (row.Column2.EntryText != null)
                        {
                            row.Column2.EntryText.Visible = value;
                        }
                    }
                }
            }

            public Point Location { get { return Table.Background.Location; } set { Table.Background.Location = value; } }

            /// <summary>
            /// Stores the new factor and rescales only when it differs; positions move by the ratio
            /// to the old factor, so ScaleFactor must match the table's actual scale.
            /// </summary>
            public void Scale(double newScaleFactor)
            {
                double oldScaleFactor = ScaleFactor;

                ScaleFactor = newScaleFactor;

                if (oldScaleFactor != newScaleFactor)
                {
                    Table.Scale(newScaleFactor, oldScaleFactor);
                }
            }
        }

        protected class Table
        {
            private IGraphic _background;
            private List<TableRow> _rows;

            public IGraphic Background { get { return _background; } set { _background = value; } }
            public List<TableRow> Rows { get { return _rows; } set { _rows = value; } }

            /// <summary>
            /// The background is resized to the absolute scalar, while its location and every row's
            /// are scaled by scalar / oldScalar: about 1.864 (0.712 / 0.382) when enlarging and
            /// about 0.536 when shrinking.
            /// </summary>
            public void Scale(double scalar, double oldScalar)
            {
                Background.Resize(scalar, false);
                Background.Location = Background.Location.Scale(scalar / oldScalar);

                foreach (var row in Rows)
                {
                    row.Scale(scalar, oldScalar);
                }
            }
        }

        protected class TableRow
        {
            private TableEntry _column1;
            private TableEntry _column2;

            public TableEntry Column1 { get { return _column1; } set { _column1 = value; } }
            public TableEntry Column2 { get { return _column2; } set { _column2 = value; } }

            /// <summary>
            /// Both columns must be non-null; Table_State creates both for every row.
            /// </summary>
            public void Scale(double scalar, double oldScalar)
            {
               Column1.Scale(scalar, oldScalar);
               Column2.Scale(scalar, oldScalar);
            }
        }

        /// <summary>
        /// One cell: optional text, an icon with its border, and per-cell audio. Table_State
        /// creates an icon only together with its border, which Scale relies on.
        /// </summary>
        protected class TableEntry
        {
            private IText _entryText;
            private IGraphic _icon;
            private IGraphic _iconBorder;
            private IAudio _iaudio;

            public IText EntryText { get { return _entryText; } set { _entryText = value; } }
            public IGraphic Icon { get { return _icon; } set { _icon = value; } }
            public IGraphic IconBorder { get { return _iconBorder; } set { _iconBorder = value; } }
            public IAudio IAudio { get { return _iaudio; } set { _iaudio = value; } }

            public void Scale(double scalar, double oldScalar)
            {
                if (EntryText != null)
                {
                    EntryText.Scale = scalar;
                    EntryText.Location = EntryText.Location.Scale(scalar/oldScalar);
                }

                if (Icon != null)
                {
                    // Icons resize to 0.75 of the scalar, while borders take the scalar itself.
                    Icon.Resize(scalar * 0.75, false);
                    Icon.Location = Icon.Location.Scale(scalar / oldScalar);

                    IconBorder.Resize(scalar, false);
                    IconBorder.Location = IconBorder.Location.Scale(scalar / oldScalar);
                }
            }
        }

        /// <summary>
        /// Value type: array elements are modified in place, but a foreach variable or
        /// _selectedAnswer is a copy of the struct holding the same sprite references.
        /// </summary>
        protected struct Answer
        {
            private IGraphic _answerBox;
            private IGraphic _answerBoxHighlight;
            private IText _answerText;
            private IAudio _answerAudio;
            private bool _isCorrectAnswer;

            public IGraphic AnswerBox { get { return _answerBox; } set { _answerBox = value; } }
            public IGraphic AnswerBoxHighlight { get { return _answerBoxHighlight; } set { _answerBoxHighlight = value; } }
            public IText AnswerText { get { return _answerText; } set { _answerText = value; } }
            public IAudio AnswerAudio { get { return _answerAudio; } set { _answerAudio = value; } }
            public bool IsCorrectAnswer { get { return _isCorrectAnswer; } set { _isCorrectAnswer = value; } }
        }

        #endregion
    }
}
