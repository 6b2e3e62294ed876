/*
 * Teaches two Spanish conjugations of one verb through numbered states. Each state is a method
 * whose switch on StateManager.Interaction runs one step per interaction, waiting on audio,
 * animation, video or a delay through WaitFor. The constructor builds both forms from the first
 * two dataset entries. The states then play an intro and videos, narrate a two-robot comparison,
 * have the student highlight each ending and press a check button, and finally have both forms
 * typed letter by letter. Handlers attached along the way move the machine with GoToState, and the
 * check button's outcome fills _scoring for End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using ValneRex.Attributes;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;
using ValneRex.Event;
using Enum = ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Media;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.AConjugarIntroduccion
{
    [ActivityVisibility(Enum::ReleaseLevel.Internal, Enum::ReleaseVisibility.Release)]
    [ProductFeature(Enum::Product.SP)]
	public class AConjugarIntroduccion : Activity
    {       
        /// <summary>
        /// Dataset rows read in the constructor. Entries 0 and 1 supply the left and right
        /// conjugations, and the check button's handler uses their SkillName values as _scoring
        /// keys.
        /// </summary>
        private AConjugarIntroduccionDatasetData _data;

        //main graphics       
        
        private IKeyboardSprite _keyboardSprite;

        private const int _underscoreWidth = 40;
        private const int _smallUnderscoreWidth = 37;

        #region Audio
        private IAudio _title;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _infinitive;
        private IAudio _firstConj;
        private IAudio _secConj;
        private IAudio _instruct24;
        private IAudio _instruct25;
        private IAudio _instruct26;
        private IAudio _instruct27;
        private IAudio _firstConjOnly;
        private IAudio _secConjOnly;
        private IAudio _pronounsTogether;
        private IAudio _muyBien;
        private IAudio _clickHere;
        private IAudio _instruct8;
        private IAudio _instruct9;
        /// <summary>
        /// _instruct6 and _instruct7 are sequences built from several clips, so they are assigned
        /// in TeachConjugations and ReviewConjugationsHighlighter rather than in InitAudio.
        /// </summary>
        private AudioSequence _instruct6;
        private AudioSequence _instruct7;
        private IAudio _instruct10;
        private IAudio _instruct11;
        #endregion

        #region Graphics
        private IGraphic _splashScreen;
        private IGraphic _background;
        private IGraphic _bigMonitor;
        private IGraphic _twoLilBots;
        private IGraphic _introTVButton;
        private IGraphic _introRedRobot;
        private IGraphic _zoomRobot;
        private IGraphic _twoLilMonitors;
        private IGraphic _wideMonitor;
        private IButtonSprite _doneButton;
        #endregion

        #region Animations and Videos
        private IAnimation _enterRedRobotAnimation;
        private IAnimation _splashScreenAnimation;
        private IAnimation _zoomRobotAnimation;
        private IAnimation _robotDropMonitorInAnimation;
        private IAnimation _robotInMonitorOutAnimation;
        private IAnimation _robotDropLilBotsInAnimation;
        private IAnimation _lilbotsDropAnimation;
        private IAnimation _lilMonitorsInAnimation;
        private IAnimation _lilMonitorsOutAnimation;
        private IVideo _introVideo;
        private IVideo _firstConjVideo;
        private IVideo _secondConjVideo;
        #endregion

        #region Text
        private IText _verb;
        private IText _zoomRobotText;
        private IText _leftProText;
        private IText _rightProText;
        private IText _lilBotWordLeft;
        private IText _lilBotWordRight;
        private IText _copyOnKeyboardText;
        #endregion

        /// <summary>
        /// Stem, endings and pronouns come from the dataset. The left values belong to the first
        /// form typed and the right values to the second.
        /// </summary>
        private string _stem;
        private string _leftEnding;
        private string _rightEnding;
        private string _leftPronoun;
        private string _rightPronoun;
        private string _targetVerb;
        private string _currentPronoun;
        /// <summary>
        /// _conj1 and _conj2 are the full forms, stem plus ending. They are used to build video and
        /// audio file names.
        /// </summary>
        private string _conj1;
        private string _conj2;
        /// <summary>
        /// _wordToType is the form being typed now. The typing states index it with
        /// _currentLetterIndex, which runs from 0 up to _numLetterInWordToType.
        /// </summary>
        private string _wordToType;
        /// <summary>
        /// Each word link is a two-item list: index 0 holds the stem text and index 1 the ending
        /// text, laid side by side so they read as one word.
        /// </summary>
        private List<IText> _wordLinkLeft;
        private List<IText> _wordLinkRight;
        private int _numLetterInWordToType;
        private int _currentLetterIndex;
        /// <summary>
        /// Starts at 1 for each letter, so it is 2 after one wrong key and 3 after two wrong keys,
        /// which is when IncorrectLetter reveals the letter.
        /// </summary>
        private int _numOfIncorrectAttempts;
        /// <summary>
        /// One underscore graphic per character of _wordToType. Typed letters are added as child
        /// text of the matching underscore.
        /// </summary>
        private List<IGraphic> _underscores;

        //Dictionary is used to save which skill the student succeeded at. (string,(short,short))
        // --> (skill ID, (num correct, num times))
        protected Dictionary<string, short[]> _scoring = new Dictionary<string, short[]>();

        #region Colors

        /// <summary>
        /// _greenColor marks the left form and _orangeColor the right form in the robot scenes.
        /// _highlightColor starts as a yellow and is later switched between this yellow and orange
        /// by InitAudioSequenceForInstruct7 and HiglightIText.
        /// </summary>
        private Color _greenColor = new Color(135, 175, 33);
        private Color _orangeColor = new Color(208, 78, 0);
        private Color _highlightColor = new Color(253, 209, 75);
        private Color _whiteColor = new Color(240, 240, 240);
        private Color _greyColor = new Color(100, 100, 100);

        /// <summary>
        /// Colors the pronoun texts return to when a pronoun cue point ends. They start as the left
        /// and right form colors, and InitAudioSequenceForInstruct7 changes both to black.
        /// </summary>
        private Color _leftOrigColor = new Color(135, 175, 33);
        private Color _rightOrigColor = new Color(208, 78, 0);
        #endregion
        
        #region States
        //common
        protected const int Intro = 1;
			/// <summary>
			/// State IDs are passed to GoToState and match the State attributes on the methods
			/// below. No state uses the value 7.
			/// </summary>
			protected const int IntroVideo = 2;
			//introduce conjugations
			protected const int IntroduceConjugations = 3;
			//teach conjugations
			protected const int TeachConjugations = 4;
			//highlighting
			protected const int ReviewConjugationsHighlighter = 5;
			//keyboard
			protected const int ReviewConjugationsKeyBoard = 6;
			protected const int WaitingToType = 8;
			protected const int CorrectLetter = 9;
			protected const int IncorrectLetter = 10;
			protected const int NextWordToType = 11;
			protected const int End = 12;
        protected const int HighlightIncorrect = 13;
        #endregion //States

        /// <summary>
        /// Gates HiglightIText, so presses change word colors only from
        /// ReviewConjugationsHighlighter step 1 until ReviewConjugationsKeyBoard clears it.
        /// </summary>
        private bool _isHighlighting = false;
        /// <summary>
        /// Cleared by the right-form cue point handler. The first pass through both conjugation
        /// clips therefore grows whole words, and later passes grow only the endings.
        /// </summary>
        private bool _isFirstTime = true;
        /// <summary>
        /// An invisible 10 by 10 rectangle moved to each press point and tested with
        /// IsCollidingWith to find which word piece was touched.
        /// </summary>
        private IRectangleSprite _highlighterPoint;
        /// <summary>
        /// Reference points on the two small monitors. Word links and pronoun texts in the
        /// highlighting exercise are laid out relative to these.
        /// </summary>
        private Point _centerPointLeftMonitor = new Point(185, 239);
        private Point _centerPointRightMonitor = new Point(580, 235);
        private Point _highlighterOrigLoc = new Point(340, 125);

        #region Test Helpers
        /// <summary>
        /// For use with coded tests to check that the intro TV button got reenabled
        /// </summary>
        protected IGraphic test_introTVButton
        {
            get
            {
                return _introTVButton;
            }
        }

        /// <summary>
        /// For use with coded tests to check that the done button got reenabled
        /// </summary>
        protected IButtonSprite test_doneButton
        {
            get
            {
                return _doneButton;
            }
        }

        /// <summary>
        /// For use with coded tests to check that the keyboard button got named/layedout correctly
        /// </summary>
        protected IKeyboardSprite test_keyboardSprite
        {
            get
            {
                return _keyboardSprite;
            }
        }

        /// <summary>
        /// For use with coded tests to check that the word to type got named correctly
        /// </summary>
        protected string test_wordToType
        {
            get
            {
                return _wordToType;
            }
        }

        /// <summary>
        /// For use with coded tests to check that the underscores that respond to typing a letter got disabled
        /// </summary>
        protected int test_currentLetterIndex
        {
            get
            {
                return _currentLetterIndex;
            }
        }

        /// <summary>
        /// For use with coded tests to check that the first activity enables the IText links when the have been dragged to the correct monitor
        /// </summary>
        protected List<IText> test_wordLinkLeft
        {
            get
            {
                return _wordLinkLeft;
            }
        }

        /// <summary>
        /// For use with coded tests to check that the first activity enables the IText links when the have been dragged to the correct monitor
        /// </summary>
        protected List<IText> test_wordLinkRight
        {
            get
            {
                return _wordLinkRight;
            }
        }
        #endregion
        
        /// <summary>
        /// Needs at least two dataset entries. Entry 0 gives the stem, the target verb and the left
        /// ending and pronoun; entry 1 gives the right ending and pronoun.
        /// </summary>
        public AConjugarIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
		{
            //load dynamic data
            _data = new AConjugarIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            // Stem and target verb are taken from entry 0 only, so both forms share the first
            // entry's stem.
            _stem = _data.Data[0].Stem;
            _leftEnding = _data.Data[0].Ending;
            _rightEnding = _data.Data[1].Ending;
            _leftPronoun = _data.Data[0].Pronoun;
            _rightPronoun = _data.Data[1].Pronoun;
            _targetVerb = _data.Data[0].TargetVerb;
            // Full forms are plain concatenations: a stem of habl with an ending of o gives hablo.
            _conj1 = _stem + _leftEnding;
            _conj2 = _stem + _rightEnding;
        }

        #region States

        /// <summary>
        /// Loads audio and intro graphics and places them. It plays the splash animation with the
        /// title clip, brings in the robot, and then waits in step 6 for the TV button, whose
        /// handler jumps to IntroVideo.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Audio must load first, because step 2 plays _title. Later states and the
                    // audio event handlers also read clips loaded by InitAudio, such as
                    // _instruct27 and _clickHere.
                    InitAudio();
                    InitIntroGraphicsAndVideo();
                    break;
                case 1:
                    SetupIntroGraphicsAndVideo();

                    break;
                case 2:
                    // Two WaitFor calls in the same step: one for the splash animation, and one
                    // for the title clip together with a 1500 ms delay.
                    StateManager.WaitFor(_splashScreenAnimation.Play(true, -1, -1));
                    StateManager.WaitFor(AudioManager.Play(_title), Delay(1500));
                    break;
                case 3:
                    // The splash animation is disposed only after the previous step has waited for
                    // it to finish.
                    _splashScreenAnimation.Dispose();
                    StateManager.WaitFor(_enterRedRobotAnimation.Play(true, -1, -1));
                    break;
                case 4:
                    _enterRedRobotAnimation.Dispose();
                    _introRedRobot.Location = Point.Origin; //04-27-2015 fix for robot flickering during instructions
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 5:
                    StateManager.WaitFor(Delay(750));
                    break;
                case 6:
                    // The repeat instruction becomes _instruct3 unless the student's L1 is
                    // Language.EN and DataSet is 4 or less, the same condition InitAudio uses to
                    // choose RequiredNarration.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    if ((Student.L1 != Language.EN) || (DataSet > 4))
                    {
                        AudioManager.SetLastInstruction(_instruct3);
                    }
                    _introTVButton.StartFlashing();
                    // The press handler is attached once, before the button is enabled.
                    // Interactions after this step fall to the default branch and repeat, so the
                    // state idles until the handler fires.
                    IntroTVButtonClicked();
					
                    _introTVButton.Enable();
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Hides the Options button and removes the intro robot and button. It plays the zoom
        /// animation over a dimmed background, then the montage video for the target verb at 0.6
        /// scale, and ends with the robot dropping a monitor before moving to
        /// IntroduceConjugations.
        /// </summary>
        [State(IntroVideo)]
        public void IntroVideo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.DisableButton(Enum::NavBarButton.Options, true);
                    NavBar.LegacyShow(false, true);
                    _introTVButton.Dispose();
                    _introRedRobot.Dispose();
                    _zoomRobotAnimation.Location = Point.Origin;
                    _zoomRobotAnimation.ZIndex = 2;
                    // _zoomRobot is created here but positioned only in step 1, after the zoom
                    // animation is disposed.
                    _zoomRobot = InitializeGraphic("AC_03_redrobot_zoom", null, false);
                    _introVideo = InitializeVideo("Montage_" + _targetVerb);
                    _background.Highlight(); //dim the background
                    StateManager.WaitFor(_zoomRobotAnimation.Play(true, -1, -1));
                    break;
                case 1:
                    _zoomRobotAnimation.Dispose();
                    _robotDropMonitorInAnimation = InitializeAnimation("04_red_robot_drop_monitor_in");
                    _zoomRobot.Location = Point.Origin;
                    // The video is scaled to 0.6 and placed at (166, 84) in the next step, the
                    // same size and spot used for both conjugation videos in
                    // IntroduceConjugations.
                    _introVideo.Resize(0.6);
                    _introVideo.ZIndex = 4;
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    _introVideo.Location = new Point(166, 84);
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 3:
                    _introVideo.Dispose();
                    _robotDropMonitorInAnimation.ZIndex = 2;
                    _robotDropMonitorInAnimation.Location = Point.Origin;
                    // The zoom robot is moved to y 1000 instead of being disposed, because
                    // IntroduceConjugations step 3 moves it back to the origin after the monitor
                    // animation.
                    _zoomRobot.Location = new Point(0, 1000);
                    StateManager.WaitFor(_robotDropMonitorInAnimation.Play(true, -1, -1));
                    break;
                case 4:
                    StateManager.GoToState(IntroduceConjugations);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the infinitive on a big monitor with its audio for two seconds, then plays the
        /// robot animation. It then plays the left and right conjugation videos in turn, loading
        /// each conjugation's audio along the way for TeachConjugations.
        /// </summary>
        [State(IntroduceConjugations)]
        public void IntroduceConjugations_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // CreateText builds _verb and the first _zoomRobotText. _verb is placed in
                    // step 1 and disposed in step 2.
                    CreateText();
                    _bigMonitor = InitializeGraphic("AC_04_bigmonitor", null, false);
                    _robotInMonitorOutAnimation = InitializeAnimation("05_monitor_up_red_robot_up");
                    // _infinitive must exist before TeachConjugations step 5, because
                    // InitAudioSequenceForInstruct6 puts it inside _instruct6.
                    _infinitive = InitializeAudio("ConjC_infin_" + _targetVerb + "_esp", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended);
                    break;
                case 1:
                    _robotDropMonitorInAnimation.Dispose();
                    _bigMonitor.Location = Point.Origin;
                    _verb.Location = new Point(392, 265);
                    // The clip is not waited on, so the fixed 2000 ms delay alone decides when the
                    // step ends.
                    AudioManager.Play(_infinitive);
                    StateManager.WaitFor(Delay(2000));
                    break;
                case 2:
                    _verb.Dispose();
                    _bigMonitor.Dispose();
                    _robotInMonitorOutAnimation.ZIndex = 2;
                    _robotInMonitorOutAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_robotInMonitorOutAnimation.Play(true, -1, -1));
                    break;
                case 3:
                    _zoomRobot.Location = Point.Origin;
                    _zoomRobot.ZIndex = 1;
                    _robotInMonitorOutAnimation.Dispose();
                    // Video names join the target verb, the pronoun as written (accents included)
                    // and the form with underscores, unlike the audio names built below.
                    _firstConjVideo = InitializeVideo(_targetVerb + "_" + _leftPronoun + "_" + _conj1);
                    // Audio names drop the accent from é before testing for a leading e. If either
                    // pronoun then starts with e, both clip names include their pronoun; for
                    // example, él becomes el, giving ConjC_conj_el followed by _conj1 and _esp.
                    // Otherwise both names use the bare form.
                    var pronoun1 = _leftPronoun;
                    pronoun1 = pronoun1.Replace("é", "e");
                    var pronoun2 = _rightPronoun;
                    pronoun2 = pronoun2.Replace("é", "e");
                    if (pronoun1.StartsWith("e") || pronoun2.StartsWith("e"))
                    {
                        _firstConj = InitializeAudio("ConjC_conj_" + pronoun1 + _conj1 + "_esp", Enum::AudioType.LocalizableOptional);
                        _secConj = InitializeAudio("ConjC_conj_" + pronoun2 + _conj2 + "_esp", Enum::AudioType.LocalizableOptional);
                    }
                    else
                    {
                        _firstConj = InitializeAudio("ConjC_conj_" + _conj1 + "_esp", Enum::AudioType.LocalizableOptional);
                        _secConj = InitializeAudio("ConjC_conj_" + _conj2 + "_esp", Enum::AudioType.LocalizableOptional);
                    }
                    break;
                case 4:
                    _firstConjVideo.ZIndex = 4;
                    _firstConjVideo.Location = new Point(166, 84);
                    _firstConjVideo.Resize(0.6);
                    StateManager.WaitFor(_firstConjVideo.Play());
                    break;
                case 5:
                    _firstConjVideo.Dispose();
                    break;
                case 6:
                    // The second video is loaded only after the first is disposed, with a 500 ms
                    // pause before it plays.
                    _secondConjVideo = InitializeVideo(_targetVerb + "_" + _rightPronoun + "_" + _conj2);
                    StateManager.WaitFor(Delay(500));
                    break;
                case 7:
                    _secondConjVideo.ZIndex = 4;
                    _secondConjVideo.Location = new Point(166, 84);
                    _secondConjVideo.Resize(0.6);
                    StateManager.WaitFor(_secondConjVideo.Play());
                    // While the second video plays, _zoomRobotText is rebuilt with the right
                    // pronoun and form, in the same font, size and green used by CreateText. It is
                    // disposed in step 9.
                    _zoomRobotText.Dispose();
                    _zoomRobotText = InitializeText(_rightPronoun + " " + _stem + _rightEnding);
                    _zoomRobotText.FontFamily = FontFamily.HelveticaNeue;
                    _zoomRobotText.FontSize = 54;
                    _zoomRobotText.SetColor(_greenColor);
                    _zoomRobotText.RegPoint = new Point(_zoomRobotText.Width / 2, _zoomRobotText.Height / 2);
                    break;
                case 8:
                    _secondConjVideo.Dispose();
                    break;
                case 9:
                    _zoomRobotText.Dispose();
                    StateManager.GoToState(TeachConjugations);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Drops two small robots, shows each pronoun with its form, and plays both conjugation
        /// clips twice around the _instruct6 narration. It then swaps the robots for two small
        /// monitors and moves to ReviewConjugationsHighlighter.
        /// </summary>
        [State(TeachConjugations)]
        public void TeachConjugations_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _robotDropLilBotsInAnimation = InitializeAnimation("06_red_robot_drop_lilbots_in");
                    _zoomRobot.Dispose();
                    _twoLilBots = InitializeGraphic("AC_06_lilbots", null, false);
                    break;
                case 1:
                    _background.Unhighlight();
                    _robotDropLilBotsInAnimation.ZIndex = 2;
                    _robotDropLilBotsInAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_robotDropLilBotsInAnimation.Play(true, -1, -1));
                    break;
                case 2:
                    _twoLilBots.Location = Point.Origin;
                    _robotDropLilBotsInAnimation.Dispose();
                    // The cue point handlers are attached after the word texts exist and before
                    // _firstConj is played, because the handlers resize and move _lilBotWordLeft
                    // and _lilBotWordRight.
                    SetupTextForTwoGizmosPart();
                    CuePointToGrowText();
                    _lilbotsDropAnimation = InitializeAnimation("07_lilbots_out");
                    _lilMonitorsInAnimation = InitializeAnimation("08_lilmonitors_in");
                    StateManager.WaitFor(AudioManager.Play(_firstConj));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_secConj));
                    break;
                case 5:
                    // _instruct6 uses RequiredNarration for Language.EN students and
                    // LocalizableOptional otherwise. The same split is used for _instruct7.
                    if (Student.L1 == Language.EN)
                        InitAudioSequenceForInstruct6(Enum::AudioType.RequiredNarration);
                    else
                        InitAudioSequenceForInstruct6(Enum::AudioType.LocalizableOptional);
                    // The pronoun cue handler is attached right after
                    // InitAudioSequenceForInstruct6, which must run first because it assigns
                    // _pronounsTogether.
                    AddCuePointsToPronouns();
                    StateManager.WaitFor(Delay(500));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 7:
                    // Rebuilds both word texts at their starting size and place, undoing the
                    // growth and upward moves from the first pass. Because _isFirstTime is now
                    // false, the replay below grows only the endings.
                    SetupVerbConjugationsForTwoRobots();
                    StateManager.WaitFor(AudioManager.Play(_firstConj));
                    break;
                case 8:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 9:
                    StateManager.WaitFor(AudioManager.Play(_secConj));
                    break;
                case 10:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 11:
                    // Word texts are disposed but pronoun texts are only hidden, because
                    // ReviewConjugationsHighlighter shows _leftProText and _rightProText again.
                    _lilBotWordLeft.Dispose();
                    _lilBotWordRight.Dispose();
                    _leftProText.Visible = false;
                    _rightProText.Visible = false;
                    _lilbotsDropAnimation.ZIndex = 2;
                    _lilbotsDropAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_lilbotsDropAnimation.Play(true, -1, -1));
                    break;
                case 12:
                    _twoLilBots.Dispose();
                    _lilbotsDropAnimation.Dispose();
                    // The monitors graphic is created before the animation plays but is placed
                    // only in step 13, once the animation is disposed.
                    _twoLilMonitors = InitializeGraphic("AC_07_lilmonitors", null, false);
                    
                    _lilMonitorsInAnimation.ZIndex = 2;
                    _lilMonitorsInAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_lilMonitorsInAnimation.Play(true, -1, -1));
                    break;
                case 13:
                    _lilMonitorsInAnimation.Dispose();
                    _twoLilMonitors.ZIndex = 2;
                    _twoLilMonitors.Location = Point.Origin;
                    StateManager.GoToState(ReviewConjugationsHighlighter);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows each pronoun above its form, split into stem and ending, enables the pieces for
        /// presses and plays _instruct7. It then waits with input enabled while PressEnded and the
        /// check button's handler decide between ReviewConjugationsKeyBoard and HighlightIncorrect.
        /// </summary>
        [State(ReviewConjugationsHighlighter)]
        public void ReviewConjugationsHighlighter_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitHighlightingGraphics();
                    // Word links are created before InitAudioSequenceForInstruct7 runs. That call
                    // also switches _highlightColor to orange and the pronoun reset colors to
                    // black.
                    _wordLinkLeft = CreateWordLinkForHighlight(_stem, _leftEnding);
                    _wordLinkRight = CreateWordLinkForHighlight(_stem, _rightEnding);
                    if (Student.L1 == Language.EN)
                        InitAudioSequenceForInstruct7(Enum::AudioType.RequiredNarration);
                    else
                        InitAudioSequenceForInstruct7(Enum::AudioType.LocalizableOptional);
                    break;
                case 1:
                    SetupHighlightingGraphics();
                    PlacePronounsInHighlighting();
                    // Each link's origin is shifted left by its width divided by 2.5 and down by
                    // 25, since subtracting a Point with Y of -25 adds 25. A 200 pixel wide link
                    // on the left monitor at (185, 239) gives (105, 264). DataSet 6 or 58 moves
                    // the left link a further 10 pixels left, to (95, 264).
                    if(DataSet == 6 || DataSet == 58)
                        PlaceLink(_wordLinkLeft, (_centerPointLeftMonitor - new Point((FindWidthOfWordLink(_wordLinkLeft) / 2.5), -25)) - new Point(10, 0));
                    else
                        PlaceLink(_wordLinkLeft, _centerPointLeftMonitor - new Point((FindWidthOfWordLink(_wordLinkLeft) / 2.5), -25));
                    PlaceLink(_wordLinkRight, _centerPointRightMonitor - new Point((FindWidthOfWordLink(_wordLinkRight) / 2.5), -25)); 
                    // Only the ending pieces are turned grey before any highlighting, which sets
                    // the two parts apart.
                    _wordLinkLeft[1].SetColor(_greyColor);
                    _wordLinkRight[1].SetColor(_greyColor);
                    EnableITextLink(_wordLinkLeft);
                    EnableITextLink(_wordLinkRight);
                    // The check button's press handler is attached here, once. It reads the
                    // background colors set by HiglightIText.
                    DoneButtonFunctionality();
                    // From now on, PressEnded's calls to HiglightIText change background colors.
                    _isHighlighting = true;
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                    break;
                case 2:
                    // Picks the repeat instruction: clip 17 when the endings differ and clip 22
                    // when they match, with RequiredNarration for Language.EN and
                    // LocalizableOptional otherwise. The four conditions are exclusive, so exactly
                    // one assignment runs.
                    if ((Student.L1 == Language.EN) && !(_leftEnding.Equals(_rightEnding)))
                        _instruct10 = InitializeAudio("ConjC_instruct_17", Enum::AudioType.RequiredNarration, Enum::AudioRequirement.Recommended);
                    if ((Student.L1 != Language.EN) && !(_leftEnding.Equals(_rightEnding)))
                        _instruct10 = InitializeAudio("ConjC_instruct_17", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended);

                    if ((Student.L1 == Language.EN) && _leftEnding.Equals(_rightEnding))
                        _instruct10 = InitializeAudio("ConjC_instruct_22", Enum::AudioType.RequiredNarration, Enum::AudioRequirement.Recommended);
                    if ((Student.L1 != Language.EN) && _leftEnding.Equals(_rightEnding))
                        _instruct10 = InitializeAudio("ConjC_instruct_22", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended);
                    break;
                case 3:
                    // The check button is disabled here. PressEnded enables it again once both
                    // words have some highlight.
                    _doneButton.Disable();
                    AudioManager.PlayInstruction(_instruct10);
                    NavBar.EnableButton(Enum::NavBarButton.Options, false);
                    NavBar.LegacyShow(false, false);
                    // Interactions after this step fall to the default branch and repeat, so the
                    // state idles until the check button's handler moves on.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays a feedback clip, clears the stem highlights and blinks both endings in
        /// _highlightColor four times at 300 ms intervals. It leaves them highlighted for 1.6
        /// seconds and then moves to ReviewConjugationsKeyBoard, so the highlighting is not
        /// retried.
        /// </summary>
        [State(HighlightIncorrect)]
        public void HighlightIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clip 19 is used when the endings differ and clip 20 when they match,
                    // following the choice of 17 and 22 in ReviewConjugationsHighlighter.
                    if (!(_leftEnding.Equals(_rightEnding)))
                        _instruct11 = InitializeAudio("ConjC_instruct_19", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended);
                    else
                        _instruct11 = InitializeAudio("ConjC_instruct_20", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended);

                    break;
                case 1:
                    AudioManager.Play(_instruct11);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 2:
                    // Setting the stems to white removes any highlight the student gave them, so
                    // only the endings are marked.
                    _wordLinkLeft[0].BackgroundColor = _whiteColor;
                    _wordLinkRight[0].BackgroundColor = _whiteColor;
                    _wordLinkLeft[1].BackgroundColor = _highlightColor;
                    _wordLinkRight[1].BackgroundColor = _highlightColor;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 3:
                    _wordLinkLeft[1].BackgroundColor = _whiteColor;
                    _wordLinkRight[1].BackgroundColor = _whiteColor;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 4:
                    _wordLinkLeft[1].BackgroundColor = _highlightColor;
                    _wordLinkRight[1].BackgroundColor = _highlightColor;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 5:
                    _wordLinkLeft[1].BackgroundColor = _whiteColor;
                    _wordLinkRight[1].BackgroundColor = _whiteColor;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 6:
                    _wordLinkLeft[1].BackgroundColor = _highlightColor;
                    _wordLinkRight[1].BackgroundColor = _highlightColor;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 7:
                    _wordLinkLeft[1].BackgroundColor = _whiteColor;
                    _wordLinkRight[1].BackgroundColor = _whiteColor;
                    StateManager.WaitFor(Delay(300));
                    break;
                case 8:
                    _wordLinkLeft[1].BackgroundColor = _highlightColor;
                    _wordLinkRight[1].BackgroundColor = _highlightColor;
                    StateManager.WaitFor(Delay(1600));
                    break;
                case 9:
                    StateManager.GoToState(ReviewConjugationsKeyBoard);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Turns off highlighting, removes the check button and word links, and raises the
        /// monitors. It sets up typing for the left form (copy text, one underscore per letter, the
        /// key handler and the pronoun label), then plays the first prompt and moves to
        /// WaitingToType.
        /// </summary>
        [State(ReviewConjugationsKeyBoard)]
        public void ReviewConjugationsKeyBoard_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.DisableButton(Enum::NavBarButton.Options, true);
                    NavBar.LegacyShow(false, true);
                    DisableUserInput(true);
                    _isHighlighting = false;
                    _doneButton.Dispose();
                    _lilMonitorsOutAnimation = InitializeAnimation("09_lilmonitors_up");
                    _wideMonitor = InitializeGraphic("AC_wide_monitor", null, false);
                    // The keyboard is created invisible at y 600 here and laid out in step 1. It
                    // is shown only on touch screens, in step 3.
                    InitKeyboard();
                    break;
                case 1:
                    _twoLilMonitors.Dispose();
                    _leftProText.Visible = false;
                    _rightProText.Visible = false;
                    foreach (IText iText in _wordLinkLeft)
                    {
                        iText.Dispose();
                    }
                    foreach (IText iText in _wordLinkRight)
                    {
                        iText.Dispose();
                    }
                    _lilMonitorsOutAnimation.ZIndex = 2;
                    _lilMonitorsOutAnimation.Location = Point.Origin;
                    StateManager.WaitFor(_lilMonitorsOutAnimation.Play(true, -1, -1));
                    
                    // The copy text is the pronoun, a space and the form. IncorrectLetter relies
                    // on this layout when it adds the pronoun length plus one to the letter index.
                    _copyOnKeyboardText = InitializeText(_leftPronoun + " " + _stem + _leftEnding);
                    SetupKeyboard();
                    break;
                case 2:
                    // The probe rectangle is no longer needed once highlighting ends.
                    _highlighterPoint.Dispose();
                    _lilMonitorsOutAnimation.Dispose();
                    _muyBien = InitializeAudio("Muy_Bien", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended);
                    _wideMonitor.Location = Point.Origin;
                    SetupCopyTextForKeyboard();
                    _copyOnKeyboardText.Location = new Point(400, 120);
                    // _wordToType is set before SetupUnderscoresToTypeWord, which reads its length
                    // to build the underscores and reset _currentLetterIndex.
                    _wordToType = _stem + _leftEnding;
                    _currentPronoun = _leftPronoun;
                    SetupUnderscoresToTypeWord();
                    // The key handler is attached once here and serves both words, because it
                    // reads the current _wordToType and _currentLetterIndex at each press.
                    KeyPressedOnKeyboard();
                    // The registration point is reset to Point.Origin after being centred in
                    // SetupTextForTwoGizmosPart, so the arithmetic in step 3 treats Location as
                    // the text's left edge.
                    _leftProText.RegPoint = Point.Origin;
                    break;
                case 3:
                    ResizeUnderscores();
                    // Centres the pronoun, a 30 pixel gap and the underscores around x 400,
                    // counting 37 pixels per underscore for DataSet 6 or 58 and 40 otherwise. In
                    // the 40 pixel case, a 60 pixel pronoun with 5 underscores gives (60 + 30 +
                    // 200) / 2 = 145, so the pronoun starts at x 255 and the underscores at 255 +
                    // 60 + 30 = 345.
                    if (DataSet == 6 || DataSet == 58)
                    {
                        double offset;
                        offset = (_leftProText.Width + 30 + (37 * _underscores.Count)) / 2.0;
                        _leftProText.Location = new Point(400 - offset, 165);
                        _leftProText.Visible = true;
                        _leftProText.FontSize = 50;
                        PlaceUnderscores(new Point(_leftProText.Location.X + _leftProText.Width + 30, 220));
                    }
                    else
                    {
                        double offset;
                        offset = (_leftProText.Width + 30 + (40 * _underscores.Count)) / 2.0;
                        _leftProText.Location = new Point(400 - offset, 165);
                        _leftProText.Visible = true;
                        _leftProText.FontSize = 50;
                        PlaceUnderscores(new Point(_leftProText.Location.X + _leftProText.Width + 30, 220));
                    }
                      
                    // On touch screens the keyboard slides from y 600 up to y 350 over 500 ms and
                    // is enabled. Otherwise it stays invisible.
                    if (IsTouchScreen)
                    {
                        StateManager.WaitFor(_keyboardSprite.MoveTo(new Point(_keyboardSprite.X, 350), 500, Enum::EaseType.None));
                        _keyboardSprite.Visible = true;
                        _keyboardSprite.Enable();
                    }
                  
                    _numOfIncorrectAttempts = 1;
                    
                    // The prompt clips for each form are loaded here and used in step 4 and in
                    // NextWordToType step 3.
                    _firstConjOnly = InitializeAudio("ConjC_conjp_" + _conj1 + "_esp" , Enum::AudioType.LocalizableOptional);
                    _secConjOnly = InitializeAudio("ConjC_conjp_" + _conj2 + "_esp", Enum::AudioType.LocalizableOptional);
                    break;
                case 4:
                    // The prompt plays _instruct24 and the repeat instruction plays _instruct25,
                    // each followed by the left form's clip.
                    AudioManager.Play(new AudioSequence(_instruct24, _firstConjOnly));
                    AudioManager.SetLastInstruction(new AudioSequence(_instruct25, _firstConjOnly));
                    break;
                case 5:
                    NavBar.EnableButton(Enum::NavBarButton.Options, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.GoToState(WaitingToType);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs after the left form is fully typed. It praises the student, swaps in the right
        /// pronoun and form, rebuilds the underscores and copy text, plays the prompt for the
        /// second form and returns to WaitingToType.
        /// </summary>
        [State(NextWordToType)]
        public void NextWordToType_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    _keyboardSprite.Disable();
                    AudioManager.Play(_muyBien);
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 1:
                    _leftProText.Dispose();
                    // Index and length are reset here and again by SetupUnderscoresToTypeWord,
                    // which reads the new _wordToType.
                    _currentLetterIndex = 0;
                    _numOfIncorrectAttempts = 1;                    
                    _wordToType = _stem + _rightEnding;
                    _numLetterInWordToType = _wordToType.Length;
                    _currentPronoun = _rightPronoun;
                    _rightProText.RegPoint = Point.Origin;
                    // The letter texts shown for the left form were created as children of these
                    // underscores, and the list is replaced right after.
                    foreach (IGraphic ig in _underscores)
                        ig.Dispose();
                    SetupUnderscoresToTypeWord();
                    break;
                case 2:
                    ResizeUnderscores();
                    if (DataSet == 6 || DataSet == 58)
                    {
                        double offset;
                        offset = (_rightProText.Width + 30 + (37 * _underscores.Count)) / 2.0;
                        _rightProText.Location = new Point(400 - offset, 165);
                        _rightProText.Visible = true;
                        _rightProText.FontSize = 50;
                        PlaceUnderscores(new Point(_rightProText.Location.X + _rightProText.Width + 30, 220));
                    }
                    else
                    {
                        double offset;
                        offset = (_rightProText.Width + 30 + (40 * _underscores.Count)) / 2.0;
                        _rightProText.Location = new Point(400 - offset, 165);
                        _rightProText.Visible = true;
                        _rightProText.FontSize = 50;
                        PlaceUnderscores(new Point(_rightProText.Location.X + _rightProText.Width + 30, 220));
                    }                  
                    _copyOnKeyboardText.Dispose();                   
                    _copyOnKeyboardText = InitializeText(_rightPronoun + " " + _stem + _rightEnding);
                    SetupCopyTextForKeyboard();
                    _copyOnKeyboardText.Location = new Point(400, 120);
                    break;
                case 3:
                    AudioManager.Play(new AudioSequence(_instruct24, _secConjOnly));
                    AudioManager.SetLastInstruction(new AudioSequence(_instruct25, _secConjOnly));
                    break;
                case 4:
                    StateManager.GoToState(WaitingToType);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Enables the keyboard and input and flashes the underscore for the current letter. The
        /// state then idles until the KeyPressed handler chooses CorrectLetter or IncorrectLetter.
        /// </summary>
        [State(WaitingToType)]
        public void WaitingToType_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _keyboardSprite.Enable();
                    UserInput.Enable();
                    // _currentLetterIndex is below the word length here, because CorrectLetter and
                    // IncorrectLetter go elsewhere once it reaches the length.
                    _underscores[_currentLetterIndex].StartFlashing();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the typed letter above its underscore and advances the index. It then routes to
        /// End after the right form, to NextWordToType after the left form, or back to
        /// WaitingToType.
        /// </summary>
        [State(CorrectLetter)]
        public void CorrectLetter_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisplayCorrectLetter(_currentLetterIndex);
                    _currentLetterIndex++;
                    break;
                case 1:
                    _copyOnKeyboardText.UnHighlightAllText();
                    _numOfIncorrectAttempts = 1;
                    // A finished word is matched against the right pronoun first, so if both
                    // pronouns were the same string the lesson would go to End after the first
                    // word.
                    if ((_currentLetterIndex >= _numLetterInWordToType) && _currentPronoun.Equals(_rightPronoun))
                        StateManager.GoToState(End);
                    else if ((_currentLetterIndex >= _numLetterInWordToType) && _currentPronoun.Equals(_leftPronoun))
                        StateManager.GoToState(NextWordToType);
                    else
                        StateManager.GoToState(WaitingToType);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Blinks the expected letter in the copy text three times at 200 ms intervals. It then
        /// either returns to WaitingToType for another try or, after the second wrong key on the
        /// same letter, fills the letter in and routes like CorrectLetter.
        /// </summary>
        [State(IncorrectLetter)]
        public void IncorrectLetter_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    UserInput.Disable();
                    _keyboardSprite.Disable();
                    _numOfIncorrectAttempts++;
                    break;
                case 1:
                    // The character position in the copy text is the pronoun length, plus one for
                    // the space, plus the letter index. With a two letter pronoun and index 3, it
                    // highlights character 6.
                    _copyOnKeyboardText.HighlightSubstring((_currentPronoun.Length + 1) + _currentLetterIndex, 1);
                    StateManager.WaitFor(Delay(200));
                    break;
                case 2:
                    _copyOnKeyboardText.UnHighlightAllText();
                    StateManager.WaitFor(Delay(200));
                    break;
                case 3:
                    _copyOnKeyboardText.HighlightSubstring((_currentPronoun.Length + 1) + _currentLetterIndex, 1);
                    StateManager.WaitFor(Delay(200));
                    break;
                case 4:
                    _copyOnKeyboardText.UnHighlightAllText();
                    StateManager.WaitFor(Delay(200));
                    break;
                case 5:
                    _copyOnKeyboardText.HighlightSubstring((_currentPronoun.Length + 1) + _currentLetterIndex, 1);
                    StateManager.WaitFor(Delay(200));
                    break;
                case 6:
                    _copyOnKeyboardText.UnHighlightAllText();
                    // Attempts start at 1, so the first wrong key makes 2 and returns for another
                    // try. The second makes 3, so the state continues to step 7 and reveals the
                    // letter.
                    if(!(_numOfIncorrectAttempts > 2))
                    {
                        StateManager.GoToState(WaitingToType);
                    }
                    break;
                case 7:
                    // Uses the same completion routing as CorrectLetter, after showing the letter
                    // the student missed.
                    DisplayCorrectLetter(_currentLetterIndex);
                    _copyOnKeyboardText.UnHighlightAllText();
                    _currentLetterIndex++;
                    _numOfIncorrectAttempts = 1;

                    if ((_currentLetterIndex >= _numLetterInWordToType) && _currentPronoun.Equals(_rightPronoun))
                        StateManager.GoToState(End);
                    else if ((_currentLetterIndex >= _numLetterInWordToType) && _currentPronoun.Equals(_leftPronoun))
                        StateManager.GoToState(NextWordToType);
                    else
                        StateManager.GoToState(WaitingToType);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Records the scores and plays the closing clip. It then enables and shows the LetsGo
        /// button with _instruct27 as the instruction; AudioManager_AudioStarted flashes that
        /// button while _instruct27 plays.
        /// </summary>
        [State(End)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // _scoring holds the per-skill entries written by the check button's handler.
                    SetPercentageScoresData(_scoring);
                    _keyboardSprite.Disable();
                    StateManager.WaitFor(AudioManager.Play(_instruct26));
                    break;
                case 1:
                    NavBar.EnableButton(Enum::NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    AudioManager.PlayInstruction(_instruct27);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Unique Methods
        /// <summary>
        /// InitEngFadeAudios loads its clips as RequiredNarration only for Language.EN students on
        /// DataSet 4 or less, and as LocalizableOptional in every other case. The remaining fixed
        /// clips are loaded after that.
        /// </summary>
        private void InitAudio()
        {
            if (Student.L1 == Language.EN)
            {
                if (DataSet <= 4)
                {
                    InitEngFadeAudios(Enum::AudioType.RequiredNarration);
                }
                else
                {
                    InitEngFadeAudios(Enum::AudioType.LocalizableOptional);
                }
            }
            else
            {
                InitEngFadeAudios(Enum::AudioType.LocalizableOptional);
            }
            InitRestOfAudios();
        }

        /// <summary>
        /// These clips use LocalizableOptional regardless of language. _instruct3 becomes the
        /// repeat instruction in Intro, and _clickHere is the clip whose playback makes the check
        /// button flash.
        /// </summary>
        private void InitRestOfAudios()
        {
            _title = InitializeAudio("ConjC_instruct_title", Enum::AudioType.LocalizableOptional);
            _instruct3 = InitializeAudio("ConjC_instruct_3", Enum::AudioType.LocalizableOptional,Enum::AudioRequirement.Recommended);
            _instruct4 = InitializeAudio("ConjC_instruct_4", Enum::AudioType.LocalizableOptional);
            _instruct5 = InitializeAudio("ConjC_instruct_5", Enum::AudioType.LocalizableOptional);
            _clickHere = InitializeAudio("ConjC_instruct_28", Enum::AudioType.LocalizableOptional);
        }

        /// <summary>
        /// Loads the intro, typing prompt and closing clips with the caller's audio type. The
        /// Recommended requirement on clips 24 and 25 does not depend on that type.
        /// </summary>
        private void InitEngFadeAudios(Enum::AudioType audioType)
        {
            _instruct1 = InitializeAudio("ConjC_instruct_1", audioType);
            _instruct2 = InitializeAudio("ConjC_instruct_2", audioType);
            _instruct24 = InitializeAudio("ConjC_instruct_24", audioType, Enum::AudioRequirement.Recommended);
            _instruct25 = InitializeAudio("ConjC_instruct_25", audioType, Enum::AudioRequirement.Recommended);
            _instruct26 = InitializeAudio("ConjC_instruct_26", audioType);
            _instruct27 = InitializeAudio("ConjC_instruct_27", audioType);
        }

        /// <summary>
        /// Builds _instruct6 from seven clips: clips 8 and 10 when the two endings differ, and 12
        /// and 13 when they match. _infinitive must already be loaded by IntroduceConjugations.
        /// _pronounsTogether, built from both pronouns, is reused later in _instruct7.
        /// </summary>
        private void InitAudioSequenceForInstruct6(Enum::AudioType audioType)
        {
            var opening = InitializeAudio("ConjC_instruct_6", audioType);
            var verbIntro = InitializeAudio("ConjC_instruct_7", audioType);
            var pronounIntro = InitializeAudio("ConjC_instruct_9", audioType);
            _pronounsTogether = InitializeAudio("Conjc_pron_" + _leftPronoun + _rightPronoun + "_esp", Enum::AudioType.LocalizableOptional, Enum::AudioRequirement.Recommended); //can't have cue points if not recommended

            if (!_leftEnding.Equals(_rightEnding))
            {
                var endingPart = InitializeAudio("ConjC_instruct_8", audioType);
                var closing = InitializeAudio("ConjC_instruct_10", audioType);
                _instruct6 = new AudioSequence(opening, verbIntro, _infinitive, endingPart, pronounIntro, _pronounsTogether, closing);
            }
            else
            {
                var endingPart = InitializeAudio("ConjC_instruct_12", audioType);
                var closing = InitializeAudio("ConjC_instruct_13", audioType);
                _instruct6 = new AudioSequence(opening, verbIntro, _infinitive, endingPart, pronounIntro, _pronounsTogether, closing);
            }
        }

        /// <summary>
        /// Builds _instruct7 from clip 14 plus _pronounsTogether when the endings differ, or from
        /// clip 21 alone when they match. Its color changes apply to later pronoun cues: pronouns
        /// return to black, and cue highlights use orange until a press makes HiglightIText set
        /// _highlightColor back to yellow.
        /// </summary>
        private void InitAudioSequenceForInstruct7(Enum::AudioType audioType)
        {
            if (!_leftEnding.Equals(_rightEnding))
            {
                var instruction = InitializeAudio("ConjC_instruct_14", audioType);
                _instruct7 = new AudioSequence(instruction, _pronounsTogether);
            }
            else
            {
                var instruction = InitializeAudio("ConjC_instruct_21", audioType);
                _instruct7 = new AudioSequence(instruction);
            }
            _leftOrigColor = Colors.Black;
            _rightOrigColor = Colors.Black;
            _highlightColor = _orangeColor;
        }

        /// <summary>
        /// The key-press-began handler stops any playing audio when a key press starts.
        /// </summary>
        private void InitKeyboard()
        {
            _keyboardSprite = InitializeKeyboard("Keyboard_base", "Keyboard_key", "Keyboard_key", "Keyboard_key");
            _keyboardSprite.Visible = false;
            _keyboardSprite.ZIndex = 2;
            _keyboardSprite.KeyPressBegan += (s, e) => AudioManager.InterruptAudio();
            _keyboardSprite.Location = new Point(50, 600);            
        }

        private void SetupKeyboard()
        {                      
            _keyboardSprite.LayoutKeys(new Point(0, -7), 41, 25, 63, 75, 25);            
        }

        /// <summary>
        /// The probe rectangle is created black and invisible. The check button gets its highlight
        /// and depressed graphics here and is placed in SetupHighlightingGraphics.
        /// </summary>
        private void InitHighlightingGraphics()
        {
            _highlighterPoint = InitializeRectangleSprite(new Rect(0, 0, 10, 10));
            _highlighterPoint.Visible = false; //hide from debug
            _highlighterPoint.SetColor(Colors.Black);

            _doneButton = InitializeButtonSprite("AC_btn_check");
            _doneButton.ButtonHighlight = InitializeGraphic("AC_btn_check_hi");
            _doneButton.ButtonDepressed = InitializeGraphic("AC_btn_check_depressed");
        }

        /// <summary>
        /// Centres the check button's registration point and places it at (400, 460), below the Y
        /// limit of 400 that HiglightIText accepts for presses. It then parents the state graphics
        /// to the button at its origin and hides them.
        /// </summary>
        private void SetupHighlightingGraphics()
        {
            _doneButton.ZIndex = 2;
            _doneButton.RegPoint = new Point(_doneButton.Width / 2, _doneButton.Height / 2);
            _doneButton.Location = new Point(400, 460);
            _doneButton.Enable();
            _doneButton.ButtonHighlight.ChangeParentTo(_doneButton);
            _doneButton.ButtonDepressed.ChangeParentTo(_doneButton);
            _doneButton.ButtonHighlight.Location = Point.Origin;
            _doneButton.ButtonDepressed.Location = Point.Origin;
            _doneButton.ButtonHighlight.Visible = false;
            _doneButton.ButtonDepressed.Visible = false;
        }

        /// <summary>
        /// The registration point is centred after the font and size are set, because Width and
        /// Height depend on them. The copy text is then placed at (400, 120) by that centre.
        /// </summary>
        private void SetupCopyTextForKeyboard()
        {
            _copyOnKeyboardText.FontFamily = FontFamily.HelveticaNeue;
            _copyOnKeyboardText.FontSize = 45;
            _copyOnKeyboardText.SetColor(_orangeColor);
            _copyOnKeyboardText.SetHighlightColor(new Color(51, 0, 102));
            _copyOnKeyboardText.RegPoint = new Point(_copyOnKeyboardText.Width / 2, _copyOnKeyboardText.Height / 2);
        }

        /// <summary>
        /// Pronouns are centred by registration point at x 220 and 588 over the two robots. The
        /// word texts are then built by SetupVerbConjugationsForTwoRobots.
        /// </summary>
        private void SetupTextForTwoGizmosPart()
        {
            _leftProText = InitializeText(_leftPronoun);
            _rightProText = InitializeText(_rightPronoun);
            _leftProText.FontFamily = FontFamily.HelveticaNeue;
            _leftProText.FontSize = 44;
            _leftProText.SetColor(_greenColor);
            _rightProText.FontFamily = FontFamily.HelveticaNeue;
            _rightProText.FontSize = 44;
            _rightProText.SetColor(_orangeColor);

            _leftProText.RegPoint = new Point(_leftProText.Width / 2, _leftProText.Height / 2);
            _rightProText.RegPoint = new Point(_rightProText.Width / 2, _rightProText.Height / 2);

            _leftProText.Location = new Point(220, 190);
            _rightProText.Location = new Point(588, 190);

            SetupVerbConjugationsForTwoRobots();
        }

        /// <summary>
        /// Disposes any earlier word texts before building new ones, so the second call in
        /// TeachConjugations resets the size, highlight and position changed by the cue handlers.
        /// Each text is forced into a 200 by 100 box with centred alignment and registration point,
        /// then placed at x 220 or 588 and y 270.
        /// </summary>
        private void SetupVerbConjugationsForTwoRobots()
        {
            if(_lilBotWordLeft != null)
                _lilBotWordLeft.Dispose();
            if(_lilBotWordRight != null)
                _lilBotWordRight.Dispose();
            _lilBotWordLeft = InitializeText(_stem + _leftEnding);
            _lilBotWordRight = InitializeText(_stem + _rightEnding);
            _lilBotWordLeft.FontFamily = FontFamily.HelveticaNeue;
            _lilBotWordLeft.FontSize = 44;
            _lilBotWordLeft.SetColor(_greenColor);
            _lilBotWordLeft.TextAlignment = TextAlignment.Center;
            _lilBotWordRight.FontFamily = FontFamily.HelveticaNeue;
            _lilBotWordRight.FontSize = 44;
            _lilBotWordRight.SetColor(_orangeColor);
            _lilBotWordRight.TextAlignment = TextAlignment.Center;

            _lilBotWordLeft.Height = 100;
            _lilBotWordLeft.Width = 200;
            _lilBotWordRight.Height = 100;
            _lilBotWordRight.Width = 200;

            _lilBotWordLeft.RegPoint = new Point(_lilBotWordLeft.Width / 2, _lilBotWordLeft.Height / 2);
            _lilBotWordRight.RegPoint = new Point(_lilBotWordRight.Width / 2, _lilBotWordRight.Height / 2);

            _lilBotWordLeft.Location = new Point(190 + 30, 270);
            _lilBotWordRight.Location = new Point(590 - 2, 270);
        }

        /// <summary>
        /// _zoomRobotText holds the left pronoun and form. The white _verb sits above it with
        /// ZIndex 3 against 2.
        /// </summary>
        private void CreateText()
        {
            _zoomRobotText = InitializeText(_leftPronoun + " " + _stem + _leftEnding);
            _verb = InitializeText(_targetVerb);

            _verb.FontFamily = FontFamily.HelveticaNeue;
            _verb.FontSize = 110;
            _verb.SetColor(255, 255, 255, 255);
            _zoomRobotText.FontFamily = FontFamily.HelveticaNeue;
            _zoomRobotText.FontSize = 54;
            _zoomRobotText.SetColor(_greenColor);
            _verb.RegPoint = new Point(_verb.Width / 2, _verb.Height / 2);
            _verb.ZIndex = 3;
            _zoomRobotText.RegPoint = new Point(_zoomRobotText.Width / 2, _zoomRobotText.Height / 2);
            _zoomRobotText.ZIndex = 2;
        }

        /// <summary>
        /// Creates the intro graphics and animations. SetupIntroGraphicsAndVideo places them in the
        /// next interaction. The background gets a blurred HighlightSprite, used when IntroVideo
        /// calls Highlight.
        /// </summary>
        private void InitIntroGraphicsAndVideo()
        {
            _background = InitializeGraphic("AC_bg", null, false);
            _background.HighlightSprite = InitializeGraphic("AC_bg_blurred", null, false);
            _introRedRobot = InitializeGraphic("AC_02_redrobot", null, false);
            _introTVButton = InitializeGraphic("AC_robot_button_dim", null, false);
            _introTVButton.HighlightSprite = InitializeGraphic("AC_robot_button_hi", null, false);
            _enterRedRobotAnimation = InitializeAnimation("02_red_robot_enter");
            _splashScreenAnimation = InitializeAnimation("01_splashscreen");
            _zoomRobotAnimation = InitializeAnimation("03_red_robot_zoom");
        }

        private void SetupIntroGraphicsAndVideo()
        {
            _background.Location = Point.Origin;
            // The button's highlight graphic sits 4 pixels up and left of the button, at (364,
            // 356).
            _introTVButton.Location = new Point(368, 360);
            _introTVButton.HighlightSprite.Location = new Point(364, 356);
            _splashScreenAnimation.Location = Point.Origin;
            _enterRedRobotAnimation.Location = Point.Origin;
            _introTVButton.ZIndex = 2;
            _splashScreenAnimation.ZIndex = 2;
            _enterRedRobotAnimation.ZIndex = 2;
        }
        
        /// <summary>
        /// Resets the letter index and length from _wordToType, then creates one underscore per
        /// character, 37 wide for DataSet 6 or 58 and 40 otherwise. An eight letter form gives
        /// eight underscores at indexes 0 to 7.
        /// </summary>
        private void SetupUnderscoresToTypeWord()
        {
            _currentLetterIndex = 0;
            _numLetterInWordToType = _wordToType.Length;
            _underscores = new List<IGraphic>();
            for (int i = 0; i < _numLetterInWordToType; i++)
            {
                _underscores.Add(InitializeGraphic("Underscore"));
                if (DataSet == 6 || DataSet == 58)
                {
                    _underscores[i].Width = 37;
                }
                else
                {
                    _underscores[i].Width = 40;
                }
                _underscores[i].HighlightSprite = InitializeGraphic("Underscore_hi", _underscores[i], false); //hi graphic is child of underscore
            }
        }

        /// <summary>
        /// Sets every underscore and its highlight child to the same width as in
        /// SetupUnderscoresToTypeWord and a height of 6. The typing states call it one interaction
        /// after creating them.
        /// </summary>
        private void ResizeUnderscores()
        {
            foreach(IGraphic undescore in _underscores)
            {
                if (DataSet == 6 || DataSet == 58)
                {
                    undescore.Resize(37, 6);
                    undescore.HighlightSprite.Resize(37, 6);
                }
                else
                {
                    undescore.Resize(40, 6);
                    undescore.HighlightSprite.Resize(40, 6);
                }
            }
        }
        /// <summary>
        /// Reuses the pronoun texts from the robot scene, shown again in black at size 54 above the
        /// word links, at each monitor's reference x and y 220.
        /// </summary>
        private void PlacePronounsInHighlighting()
        {
            _leftProText.Visible = true;
            _rightProText.Visible = true;
            _leftProText.SetColor(Colors.Black);
            _rightProText.SetColor(Colors.Black);
            _leftProText.FontSize = 54;
            _rightProText.FontSize = 54;
            _leftProText.Location = new Point(_centerPointLeftMonitor.X, 220);
            _rightProText.Location = new Point(_centerPointRightMonitor.X, 220);
            _leftProText.ZIndex = 3;
            _rightProText.ZIndex = 3;
        }

        /// <summary>
        /// Returns a two-item link with the stem first and the ending second, both at size 54. The
        /// highlighting code relies on this order through indexes 0 and 1.
        /// </summary>
        private List<IText> CreateWordLinkForHighlight(string stem, string ending)
        {
            var wordLink = new List<IText>();
            var stemText = InitializeText(stem);
            stemText.FontSize = 54;
            stemText.FontFamily = FontFamily.HelveticaNeue;
            wordLink.Add(stemText);
            var endingText = InitializeText(ending);
            endingText.FontSize = 54;
            endingText.FontFamily = FontFamily.HelveticaNeue;
            wordLink.Add(endingText);
            return wordLink;
        }
        
        /// <summary>
        /// Sums the piece widths and adds 2. A 120 pixel stem and a 40 pixel ending give 162.
        /// </summary>
        private double FindWidthOfWordLink(List<IText> wordLink)
        {
            double width = 0;
            foreach (IText text in wordLink)
            {
                width += text.Width;
            }
            return width + 2; //extra pixel for outlines
        }

        /// <summary>
        /// Places item 0 at the given point and each later item at the previous item's location
        /// plus its width and 2 pixels. A 120 pixel stem at x 100 puts the ending at x 222.
        /// </summary>
        private void PlaceLink(List<IText> link, Point staringPoint)
        {            
            link.ElementAt(0).Location = staringPoint;
            link.ElementAt(0).ZIndex = 2;
            for (int i = 1; i < link.Count; i++)
            {
                link.ElementAt(i).Location = link.ElementAt(i - 1).Location + new Point(link.ElementAt(i - 1).Width + 2, 0); //extra pixel for outlines
                link.ElementAt(i).ZIndex = 2;
            }               
        }

        private void EnableITextLink(List<IText> wordLink)
        {
            foreach (IText iText in wordLink)
            {
                iText.Enable();
            }
        }

        /// <summary>
        /// Called from PressEnded once per word link with the same press point. It resets
        /// _highlightColor to yellow, turns the pronouns black and stops audio. Then, only while
        /// highlighting and for presses with Y of at most 400, it highlights the piece the probe
        /// touches and whitens the other, so each word has at most one highlighted piece. An
        /// already highlighted piece is left unchanged.
        /// </summary>
        private void HiglightIText(Point pressPoint, List<IText> wordLink)
        {
            _highlightColor = new Color(253, 209, 75);
            // _rightProText is changed only when _leftProText exists; both are created together in
            // SetupTextForTwoGizmosPart.
            if (_leftProText != null)
            {
                _leftProText.SetColor(Colors.Black);
                _rightProText.SetColor(Colors.Black);
            }
            AudioManager.InterruptAllAudio();

            if (_isHighlighting)
            {
                if (pressPoint.Y <= 400)
                {
                    _highlighterPoint.Location = pressPoint;

                    if (_highlighterPoint.IsCollidingWith(wordLink[0]))
                    {
                        if (!wordLink[0].BackgroundColor.Equals(_highlightColor))
                        {
                            wordLink[0].BackgroundColor = _highlightColor;
                            StartHighlightingDoneButton();                          
                            if (wordLink[1].BackgroundColor.Equals(_highlightColor))
                                wordLink[1].BackgroundColor = _whiteColor;
                        }
                    }
                    if (_highlighterPoint.IsCollidingWith(wordLink[1]))
                    {
                        if (!wordLink[1].BackgroundColor.Equals(_highlightColor))
                        {
                            wordLink[1].BackgroundColor = _highlightColor;
                            StartHighlightingDoneButton();
                            if (wordLink[0].BackgroundColor.Equals(_highlightColor))
                                wordLink[0].BackgroundColor = _whiteColor;
                        }
                    }                    
                }                
            }
        }

        /// <summary>
        /// Starts flashing the check button once both words have either piece highlighted, and
        /// leaves it alone if it is already flashing.
        /// </summary>
        private void StartHighlightingDoneButton()
        {
            if ((_wordLinkLeft[0].BackgroundColor.Equals(_highlightColor) || _wordLinkLeft[1].BackgroundColor.Equals(_highlightColor)) &&
                (_wordLinkRight[0].BackgroundColor.Equals(_highlightColor) || _wordLinkRight[1].BackgroundColor.Equals(_highlightColor)))
            {
                if (!_doneButton.IsFlashing)
                    _doneButton.StartFlashing();
            }
        }
        #endregion

        #region Cue Points
        /// <summary>
        /// Attaches one handler to each conjugation clip. On the first pass both handlers enlarge
        /// and highlight the whole word; the right handler then clears _isFirstTime, so later
        /// passes enlarge and highlight only the ending. Every cue also raises the word by 10
        /// pixels. The font size is 50 for DataSet 6 or 58 and 54 otherwise.
        /// </summary>
        private void CuePointToGrowText()
        {
            _firstConj.CuePointReached += ((sender, args) =>
            {
                _lilBotWordLeft.SetHighlightColor(253, 209, 75);
                var fontSize = 54;
                if (DataSet == 6 || DataSet == 58)
                    fontSize = 50;
                if (_isFirstTime)
                {
                    _lilBotWordLeft.FontSize = fontSize;
                    _lilBotWordLeft.Highlight();
                }
                else
                {
                    // The ending starts at the text length minus the ending length, so a five
                    // letter form with a one letter ending starts at index 4. For él the highlight
                    // is applied before the size change; for other pronouns it is applied after.
                    if (_leftPronoun == "él")
                    {
                        _lilBotWordLeft.HighlightSubstring(_lilBotWordLeft.GetText().Length - _leftEnding.Length, _leftEnding.Length);
                        _lilBotWordLeft.ChangeFontSizeForSubstring(_lilBotWordLeft.GetText().Length - _leftEnding.Length, _leftEnding.Length, fontSize);
                    }
                    else
                    {
                        _lilBotWordLeft.ChangeFontSizeForSubstring(_lilBotWordLeft.GetText().Length - _leftEnding.Length, _leftEnding.Length, fontSize);
                        _lilBotWordLeft.HighlightSubstring(_lilBotWordLeft.GetText().Length - _leftEnding.Length, _leftEnding.Length);
                    }
                }
                _lilBotWordLeft.Location = _lilBotWordLeft.Location + new Point(0, -10);
            });
            _secConj.CuePointReached += ((sender, args) =>
            {
                var fontSize = 54;
                if (DataSet == 6 || DataSet == 58)
                    fontSize = 50;
                _lilBotWordRight.SetHighlightColor(253, 209, 75);
                if (_isFirstTime)
                {
                    _lilBotWordRight.FontSize = fontSize;
                    _lilBotWordRight.Highlight();
                    _isFirstTime = false;
                }
                else
                {
                    // Uses the same substring rule as the left handler, with ella taking the
                    // highlight-first order.
                    if (_rightPronoun == "ella")
                    {
                        _lilBotWordRight.HighlightSubstring(_lilBotWordRight.GetText().Length - _rightEnding.Length, _rightEnding.Length);
                        _lilBotWordRight.ChangeFontSizeForSubstring(_lilBotWordRight.GetText().Length - _rightEnding.Length, _rightEnding.Length, fontSize);
                    }
                    else
                    {
                        _lilBotWordRight.ChangeFontSizeForSubstring(_lilBotWordRight.GetText().Length - _rightEnding.Length, _rightEnding.Length, fontSize);
                    _lilBotWordRight.HighlightSubstring(_lilBotWordRight.GetText().Length - _rightEnding.Length, _rightEnding.Length);
                    }
                }
                _lilBotWordRight.Location = _lilBotWordRight.Location + new Point(0, -10);
            });
        }
        #endregion

        #region Second Half of Activity Helpers
        /// <summary>
        /// Compares the key with the expected character at _currentLetterIndex and also accepts the
        /// plain vowel for an accented target, such as e for é or u for ú or ü. Any other mismatch
        /// counts as wrong, including a different letter case or a plain n for ñ.
        /// </summary>
        private bool IsCorrectLetter(string e)
        {
            var letterToCompare = _wordToType.Substring(_currentLetterIndex, 1);
            return (e == letterToCompare || ((letterToCompare == "á") && e == "a") || ((letterToCompare == "é") && e == "e") ||
                ((letterToCompare == "í") && e == "i") || ((letterToCompare == "ó") && e == "o") ||
                (((letterToCompare == "ú") || (letterToCompare == "ü")) && e == "u"));
        }

        /// <summary>
        /// Creates the letter as a child of its underscore: a 69 pixel wide centred text placed 55
        /// pixels above it and 16 or 14 pixels to its left. The call passes 40 for DataSet 6 or 58
        /// and 50 otherwise.
        /// </summary>
        private void DisplayCorrectLetter(int index)
        {
            if (DataSet == 6 || DataSet == 58)
            {
                var letter = InitializeText("", 40, _underscores[index]);
                letter.SetText(_wordToType.Substring(index, 1));
                letter.TextAlignment = TextAlignment.Center;
                letter.Width = 69;
                letter.Location = new Point(-16, -55);
            }
            else
            {
                var letter = InitializeText("", 50, _underscores[index]);
                letter.SetText(_wordToType.Substring(index, 1));
                letter.TextAlignment = TextAlignment.Center;
                letter.Width = 69;
                letter.Location = new Point(-14, -55);
            }
        }

        /// <summary>
        /// Lays out the underscores left to right from the starting point, 40 pixels apart for
        /// DataSet 6 or 58 and 43 otherwise. With a start x of 345 and a step of 43, the third
        /// underscore lands at 431.
        /// </summary>
        private void PlaceUnderscores(Point startingLoc)
        {
            var yLoc = startingLoc.Y;
            var xLoc = startingLoc.X;
            for(int i = 0; i < _underscores.Count; i++)
            { 
                _underscores[i].Location = new Point(xLoc, yLoc);
                _underscores[i].ZIndex = 2;
                if (DataSet == 6 || DataSet == 58)
                {
                    xLoc = xLoc + 40;
                }
                else
                {
                    xLoc = xLoc + 43;
                }
            }
        }

        /// <summary>
        /// Each key press stops the current underscore's flashing and routes to CorrectLetter or
        /// IncorrectLetter using IsCorrectLetter on the last input character as a string.
        /// </summary>
        private void KeyPressedOnKeyboard()
        {
            _keyboardSprite.KeyPressed += (sender, args) =>
            {
                _underscores[_currentLetterIndex].StopFlashing();
                StateManager.GoToState(IsCorrectLetter(args.LastInputChar.ToString()) ? CorrectLetter : IncorrectLetter);
            };
        }

        /// <summary>
        /// DoneButtonFunctionality determines if the done button was pressed with the correct endings (both highlighted) then moves on, else 
        /// it highlights the incorrect endings
        /// </summary>
        private void DoneButtonFunctionality()
        {
            _doneButton.Pressed += (sender, args) =>
            {
                _doneButton.StopFlashing();
                _doneButton.Disable();
                _highlighterPoint.Location = new Point(370, 100);
                // A word passes only when its ending is highlighted and its stem is not. If both
                // pass, both skills score 1 of 1 and the lesson moves to typing; otherwise both
                // score 0 of 1 and HighlightIncorrect shows the answer.
                var leftIsHighlighted = CheckIfEndingIsHighlighted(_wordLinkLeft, _leftEnding);
                var rightIsHighlighted = CheckIfEndingIsHighlighted(_wordLinkRight, _rightEnding);
                if (leftIsHighlighted && rightIsHighlighted)
                {
                    _scoring[_data.Data[0].SkillName] = new short[] { 1, 1 };
                    _scoring[_data.Data[1].SkillName] = new short[] { 1, 1 };
                    StateManager.GoToState(ReviewConjugationsKeyBoard);
                }
                else
                {
                    _scoring[_data.Data[0].SkillName] = new short[] { 0, 1 };
                    _scoring[_data.Data[1].SkillName] = new short[] { 0, 1 };
                    StateManager.GoToState(HighlightIncorrect);
                }
            };       
        }

        /// <summary>
        /// Returns true only for a highlighted ending with an unhighlighted stem, comparing against
        /// the current _highlightColor.
        /// </summary>
        private bool CheckIfEndingIsHighlighted(List<IText> wordLink, string ending)
        {
            if(wordLink[0].BackgroundColor.Equals(_highlightColor))
                return false;
            if (!(wordLink[1].BackgroundColor.Equals(_highlightColor)))
                return false;        
            return true;
        }

        /// <summary>
        /// True when either piece of the link has the current highlight color.
        /// </summary>
        private bool WordHasHighlight(List<IText> wordLink)
        {
            return wordLink.Any(w => w.BackgroundColor.Equals(_highlightColor));
        }
        #endregion
        
        /// <summary>
        /// Acts only in ReviewConjugationsHighlighter. It applies the press to both word links, and
        /// once each word has some highlight, enables the check button and makes _clickHere the
        /// repeat instruction.
        /// </summary>
        public override void PressEnded(Point pressPoint, ISprite sprite)
        {
            if (!(StateManager.State == ReviewConjugationsHighlighter))
                return;

            HiglightIText(pressPoint, _wordLinkLeft);
            HiglightIText(pressPoint, _wordLinkRight);
            if (!(WordHasHighlight(_wordLinkLeft) && WordHasHighlight(_wordLinkRight)))
                return;
            _doneButton.Enable();
            AudioManager.SetLastInstruction(_clickHere);
        }

        /// <summary>
        /// Cue texts first_start and sec_start color the left or right pronoun with
        /// _highlightColor; first_end and sec_end restore _leftOrigColor or _rightOrigColor. Other
        /// texts are ignored. The colors are read when each cue fires, so later changes to these
        /// fields apply to later cues.
        /// </summary>
        private void AddCuePointsToPronouns()
        {
            _pronounsTogether.CuePointReached += ((sender, args) =>
            {
                var str = args.Text;
                switch (str)
                {
                    case "first_start": _leftProText.SetColor(_highlightColor);
                        break;
                    case "first_end": _leftProText.SetColor(_leftOrigColor);
                        break;
                    case "sec_start": _rightProText.SetColor(_highlightColor);
                        break;
                    case "sec_end": _rightProText.SetColor(_rightOrigColor);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Handler for the intro TV button. Disabling the button first keeps further presses from
        /// calling GoToState again.
        /// </summary>
        private void IntroTVButtonClicked()
        {
            _introTVButton.Pressed += ((sender, args) =>
            {
                _introTVButton.Disable();
                _introTVButton.StopFlashing();
                StateManager.GoToState(IntroVideo);
            });
        }

        /// <summary>
        /// Disposes the sprites still alive after the typing exercise, plus the intro clips. It
        /// reads _underscores, _copyOnKeyboardText and _wideMonitor, which are assigned only in the
        /// keyboard states.
        /// </summary>
        private void DisposeAll()
        {
            _rightProText.Dispose();
            foreach (IGraphic underscore in _underscores)
            {
                underscore.Dispose();
            }
            _copyOnKeyboardText.Dispose();
            _wideMonitor.Dispose();
            if(_background != null)
                _background.Dispose();

            _instruct1.Dispose();
            _instruct2.Dispose();
            _instruct3.Dispose();
            _instruct4.Dispose();
            _instruct5.Dispose();
        }

        /// <summary>
        /// Frees the lesson's remaining sprites and clips before the base class handles the LetsGo
        /// button.
        /// </summary>
        public override void OnLetsGoButton()
        {
            DisposeAll();
            base.OnLetsGoButton();
        }
        
        /// <summary>
        /// Flashes the LetsGo button while _instruct27 plays and the check button while _clickHere
        /// plays, matching clips by AudioName. AudioManager_AudioStopped undoes each when its clip
        /// stops.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;

            if (name == _instruct27.AudioName) NavBar.StartFlashing(Enum::NavBarButton.LetsGo);
            if (name == _clickHere.AudioName) _doneButton.StartFlashing();
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;

            if (name == _instruct27.AudioName) NavBar.StopFlashing(Enum::NavBarButton.LetsGo);
            if (name == _clickHere.AudioName) _doneButton.StopFlashing();
        }
    }   
}
