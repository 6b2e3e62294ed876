/*
 * A word-attack activity run as a numbered state machine. Each [State] method is called repeatedly
 * while StateManager.Interaction steps through its cases, and a case that hands a playback or
 * slide to StateManager.WaitFor holds the next interaction until it finishes. The states pass
 * control through GoToState from ChopIt, WrongChop and RightChop (chop a word block at the dot
 * before or after the affix), to Meaning, WrongWord, CorrectWord, PlayWord and Pause (pick the
 * three list words that take the affix), to ReadParagraph, FillInTheBlank, WrongParagraph and
 * CorrectParagraph (drag those words into a paragraph's blanks and submit). It can end in
 * Reminder, a four-step recap, and then ActivityCompleteState. One FixItUpDataSetData loaded in
 * the constructor feeds every state, and sprites such as _wordText, _hiBulletsTexts and
 * _wordListTexts are built in one state and used in later ones, so the states depend on that
 * order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Manager;
using SelvoVel.Extensions;
using StringExtensions = QuaviTix.Extensions.StringExtensions;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.FixItUp
{
	/// <summary>
	/// Activity whose states are keyed by the protected int constants below and wired to methods
	/// through the State attribute.
	/// </summary>
	[ActivityVisibility(ReleaseLevel.Live, ReleaseVisibility.All)]
	[ProductFeature(Product.StealthDragon)]
    public class FixItUp : Activity
    {
		#region Constructor
		/// <summary>
		/// The hotspots factory is kept for ReadParagraph, which builds the fill-in paragraph with
		/// it.
		/// </summary>
		public FixItUp(ActivityDependencies dependencies, IParagraphWithHotspotsFactory hotspotsFactory) : 
			base(dependencies)
        {
			_hotspotsFactory = hotspotsFactory;
            // The data set is read once here from DynamicDataProvider, so every state of this
            // instance works from the same words, paragraph and affix.
            _data = new FixItUpDataProvider(DynamicDataProvider).GetDataSetData(DataSet);
        }
		#endregion Constructor

        #region Constants
        /// <summary>
        /// Asterisks in WordChopWord are shown as this character; the swap is one character for
        /// one, so a position in the displayed word is also a position in the raw data string.
        /// </summary>
        private const char Bullet = '•';
        /// <summary>
        /// Marks each candidate chop point in WordChopWord; CorrectDotPosition picks one of them by
        /// its 1-based order.
        /// </summary>
        private const char Astsrik = '*';
        /// <summary>
        /// Blank added beside each word-list entry in Meaning and replaced by the affix in
        /// CorrectWord; SetPrefixText and SetSuffixText write the same three underscores as a
        /// literal.
        /// </summary>
        private const string AffixBlank = "___";
        /// <summary>
        /// Horizontal offset added to each dot overlay in PositionDots; the data set whose
        /// DataSetId equals HawaiianDataSet gets the larger value below.
        /// </summary>
        private const int BulletPadding = 7;
        private const int HawaiianBulletPadding = 11;
        private const int HawaiianDataSet = 22;
        private const int MaxBlockSize = 6;
        private const int NumberOfCorrectWords = 3;
        #endregion Constants

        #region Fields
        private IVideo _introVideo;
        private IAnimation _segueAnimation;
        private IAudio _nowItsYourTurnToChopAudio;
        private IAudio _theresAnAffixAudion;
        private IAudio _chopItOffAudio;
        private IAudio _correctBreakAudio;
        private IAudio _hiYahAudio;
        private IAudio _screenOpenAudio;
        private IAudio _screenCloseAudio;
        private IAudio _okIKnowAffixAudio;
        private IAudio _clickHereToLearnMoreAboutItAudio;
        private IAudio _affixExplanationAudio;
        private IAudio _clickWordToAddAffixAudio;
        private IAudio _correctGongAudio;
        private IAudio _wrongGongAudio;
        private IAudio _illFixSpelling1Audio;
        private IAudio _illFixSpelling2Audio;
        private IAudio _tryANewWordAudio;
        private IAudio _thatDoesntFixContextAudio;
        private IAudio _theseWordsWillHelpAudio;
        private IAudio _tryUsingDifferentWordAudio;
        private IAudio _wordAudio;
        private IAudio _paragraphBlankAudio;
        private IAudio _thisParagraphDoesntMakeSenseAudio;
        private IAudio _useWordsYouMadeAudio;
        private IAudio _clickHereWhenYoureReadyAudio;
        private IAudio _ifYouMadeAMistakeAudio;
        private IAudio _niceWorkAudio;
        private IAudio _completeParagraphAudio;
        private IAudio _nowYouKnowAudio;
        private IAudio _soNextTimeAudio;
        private IAudio _realizeDontKnowAudio;
        private IAudio _nextIsFunPartAudio;
        private IAudio _wordChopAudio;
        private IAudio _figureOutWhatEachPartMeansAudio;
        private IAudio _doAContextCheckAudio;
        private IAudio _looksLikeYouGotItAudio;
        private IAudio _letsGoAudio;
        /// <summary>
        /// Built once, on the first entry to FillInTheBlank; the null check there keeps its Started
        /// and Stopped handlers from being attached twice.
        /// </summary>
        private AudioSequence _doneAudioSeq;
        /// <summary>
        /// Index 0 is the wrong-break sound effect, 1 and 2 are the spoken lines played in
        /// WrongChop.
        /// </summary>
        private IAudio[] _owChopHereAudios;
        /// <summary>
        /// Allocated with three slots in Meaning and filled in WrongWord case 0.
        /// </summary>
        private IAudio[] _wrongWordAudios;
        private IGraphic _chopBackgroundGraphic;
        private IGraphic _dragonGraphic;
        private IGraphic _wholeBlockGraphic;
        private IGraphic _leftBlockGraphic;
        private IGraphic _rightBlockGraphic;
        private IGraphic _screenLeftGraphic;
        private IGraphic _screenRightGraphic;
        private IGraphic _wordListBackgroundGraphic;
        private IGraphic _doneButtonGraphic;
        private IGraphic _doneButtonHilightGraphic;
        private IGraphic _doneButtonGrayGraphic;
        private IGraphic _paragraphBackgroundGraphic;
        private IGraphic _storyIllustrationGraphic;
        private IGraphic _plainBackgroundGraphic;
        /// <summary>
        /// Seven pre-split left and right block images, chosen in RightChop by how far into the
        /// word the chop falls.
        /// </summary>
        private IGraphic[] _leftBlocksGraphics;
        private IGraphic[] _rightBlocksGraphics;
        private IText _wordText;
        private IText _leftText;
        private IText _rightText;
        private IText _affixText;
        private IText _wordText1;
        /// <summary>
        /// One red dot overlay per asterisk in WordChopWord, in left-to-right order, created by
        /// PositionDots.
        /// </summary>
        private IText[] _hiBulletsTexts;
        private IText[] _stepTexts;
        /// <summary>
        /// Invisible parent sprite for the Meaning word list; disposed when the list is rebuilt for
        /// the paragraph.
        /// </summary>
        private IRectangleSprite _wordListTextsParent;
        /// <summary>
        /// Holds four texts (three words plus the distraction word) during Meaning, then is
        /// replaced by a three-entry array of the draggable words in
        /// ReinitializeWordListForParagraph.
        /// </summary>
        private IText[] _wordListTexts;
        private IParagraphWithHotspotsFactory _hotspotsFactory;
        private IParagraphWithHotspots _paragraphWithHotspots;
        /// <summary>
        /// Index into _wordListTexts of the last word picked in Meaning, set by
        /// WordMeaningWord_Pressed and read by WrongWord and CorrectWord.
        /// </summary>
        private int _clickedWordIndex;
        /// <summary>
        /// Count of correct picks; PlayWord leaves for Pause once it reaches 3.
        /// </summary>
        private int _clickedWords;
        /// <summary>
        /// Cursor into _paragraphWords, advanced by one at each audio cue point.
        /// </summary>
        private int _wordIndex;
        /// <summary>
        /// FullWord of the picked entry with hyphens removed, written into the clicked text as the
        /// final spelling.
        /// </summary>
        private string _spellingFix;
        private string[] _paragraphWords;
        /// <summary>
        /// Per-word count of how many times each word has been reached during narration, so a
        /// repeated word highlights its next occurrence rather than the first.
        /// </summary>
        private Dictionary<string, int> _wordOcurrencesDict;
        private readonly FixItUpDataSetData _data;
        /// <summary>
        /// True from PressBegan to PressEnded of a word drag; CurrentParagraph_Pressed ignores
        /// paragraph presses while it is set.
        /// </summary>
        private bool _wordHeld;
        #endregion Fields

        #region Game Properties
		/// <summary>
		/// Orange is the resting highlight colour; narration switches the paragraph to blue while
		/// it plays and back to orange when it stops.
		/// </summary>
		private readonly Color _highlightOrange = new Color(255, 132, 0);
		private readonly Color _highlightBlue = new Color(0, 0, 255);
		/// <summary>
		/// Position of the whole word block; the split halves are placed relative to it after the
		/// chop.
		/// </summary>
		private readonly Point _wholeBlockLocation = new Point(110, 282);
        /// <summary>
        /// Labels shown one at a time in Reminder.
        /// </summary>
        private readonly string[] _steps = new string[] { "1. Realize you don't know", "2. Chop it up", "3. Figure out the meaning", "4. Check the context" };
        private bool _isFirstTimeOnDataSet = true;
        /// <summary>
        /// The first spelling fix in this instance plays FIU_23 and every later one plays FIU_27.
        /// </summary>
        private bool _isFirstSpellingFix = true;
        #endregion Game Properties

        #region Protected

        /// <summary>
        /// Read-only accessors over private fields; each is null until the state that creates its
        /// field has run, and CorrectPara dereferences _paragraphWithHotspots, which exists only
        /// after ReadParagraph case 2.
        /// </summary>
        protected IText[] Bullets { get { return _hiBulletsTexts; } }
        protected int CorrectBullet { get { return _data.CorrectDotPosition; } }
        protected IText AffixText { get { return _affixText; } }
        protected IText WordText { get { return _wordText; } }
        protected IText[] WordList { get { return _wordListTexts; } }
        protected string WrongText { get { return _data.DistractionWord; } }
        protected IGraphic CheckMark { get { return _doneButtonGraphic; } }
        protected IParagraphWithHotspots Paragraph { get { return _paragraphWithHotspots; } }
        protected string CorrectPara { get { return _paragraphWithHotspots.CorrectParagraph; } }
        #endregion
        #region States
		/// <summary>
		/// State ids used by the State attributes and GoToState; their order matters because
		/// WordMeaningWord_Pressed only acts while StateManager.State is below Pause (8), which
		/// covers the ids 1 to 7.
		/// </summary>
		protected const int ChopIt = 1;
		protected const int WrongChop = 2;
		protected const int RightChop = 3;
		protected const int Meaning = 4;
		protected const int WrongWord = 5;
		protected const int CorrectWord = 6;
		protected const int PlayWord = 7;
		protected const int Pause = 8;
		protected const int ReadParagraph = 9;
		protected const int FillInTheBlank = 10;
		protected const int WrongParagraph = 11;
		protected const int CorrectParagraph = 12;
        protected const int Reminder = 13;

		protected const int ActivityCompleteState = 14;
        #endregion States

        #region State1:ChopIt
		/// <summary>
		/// Intro video, segue, then the word block with its dots; case 9 attaches the chop handler
		/// that sends a tap to RightChop or WrongChop.
		/// </summary>
		[State(ChopIt)]
        public void ChopIt_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
          			// NickAudio builds "FIU_21"; the numbers passed below become clip names the
          			// same way.
          			_nowItsYourTurnToChopAudio = NickAudio(21);
					// Loads "WC_13" for a prefix and "WC_22" for a suffix.
					_theresAnAffixAudion = NickAudio(IsPrefix() ? 13 : 22, "WC");
					// ActivityCompleteState is 14, so this loads "WC_14".
					_chopItOffAudio = NickAudio(ActivityCompleteState, "WC");
                    _chopBackgroundGraphic = InitializeGraphic("FIU_block_bg");
                    _dragonGraphic = InitializeGraphic("FIU_dragon");
                    _wholeBlockGraphic = InitializeGraphic("FIU_wordblock");
                    
					// Files are numbered 1 to 7 while the array is indexed 0 to 6; RightChop caps
					// its index at 6.
					_leftBlocksGraphics = new IGraphic[7];
					_rightBlocksGraphics = new IGraphic[7];
					for (var i = 0; i < 7; i++)
					{
						_leftBlocksGraphics[i] = InitializeGraphic(string.Format("FIU_wordblock_{0}_left", i+1));
						_rightBlocksGraphics[i] = InitializeGraphic(string.Format("FIU_wordblock_{0}_right", i+1));
					}
                    
					_introVideo = InitializeVideo("FIU_intro");
					_segueAnimation = InitializeAnimation("FIU_segue_1");
                    break;

                case 1:
                    DisableUserInput();
					_introVideo.Location = new Point(0,0);
                    // WaitFor holds interaction 2, which disposes the video, until playback ends.
                    StateManager.WaitFor(_introVideo.Play());
					break;

                case 2:
                    _introVideo.Dispose();
                    break;

                case 3:
					_segueAnimation.Location = new Point(0,0);
                    break;

                case 4:
                    StateManager.WaitFor(_segueAnimation.Play());
                    break;

                case 5:
                    _segueAnimation.Visible = false;
                    _segueAnimation.Dispose();
                    _chopBackgroundGraphic.Location = new Point(0, 0);
                    _dragonGraphic.Location = new Point(32, 374);
                    _wholeBlockGraphic.Location = _wholeBlockLocation;
					// Displays the chop word with bullets in place of asterisks; because the
					// length does not change, a character position in _wordText can be checked
					// directly against WordChopWord.
					_wordText = InitializeText(ReplaceAsterisks(_data.WordChopWord));
					SetBlockTextStyle(_wordText);
					_wordText.TextAlignment = TextAlignment.Center;
					_wordText.Location = new Point(115, 310);
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.Play(_nowItsYourTurnToChopAudio));
                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.Play(_theresAnAffixAudion));
                    break;

                case 8:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_chopItOffAudio));
                    // The dots are created right away while the instruction plays, because WaitFor
                    // only delays the next interaction.
                    PositionDots();
                    break;

                case 9:
                    EnableUserInput();
                    // Attached once, here; WrongChop only re-enables _wordText, so this same
                    // handler judges every later tap.
                    _wordText.Pressed += (s, e) =>
                        {
                            DisableUserInput();
                            // All dots are hidden on every tap; the wrong-tap branch then shows
                            // only the correct one again.
                            foreach (var dot in _hiBulletsTexts)
                            {
								dot.StopBlinking();
                                dot.Visible = false;
                            }
							// The tap is turned into a character index relative to the text, and
							// negative results (for example left of the first character) become 0.
							var index = _wordText.ConvertLocationToCharacterPosition(e.Point - _wordText.Location) < 0 ?
								0 :
								_wordText.ConvertLocationToCharacterPosition(e.Point - _wordText.Location);
                            // Both checks use the raw data string; a tap counts only if it lands
                            // on an asterisk and that asterisk's index equals
                            // GetIndexOfCorrectBullet.
                            if (IsBullet(index) && IsCorrectBullet(index))
                            {
								StateManager.GoToState(RightChop);
							}
							else
							{
                                // Reveals and blinks only the overlay whose 1-based number equals
                                // CorrectDotPosition, as a hint; for CorrectDotPosition 2 that is
                                // _hiBulletsTexts[1].
                                for (var i = 1; i <= _hiBulletsTexts.Count(); i++)
                                {
                                    if (i == _data.CorrectDotPosition)
                                    {
                                        _hiBulletsTexts[i - 1].Visible = true;
                                        _hiBulletsTexts[i - 1].StartBlinking();
                                    }
                                }
				                StateManager.GoToState(WrongChop);
				            }
                        };
                    _wordText.Enable();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the wrong-break effect and two voice lines, then re-enables the word so the
        /// handler from ChopIt can judge another tap.
        /// </summary>
        [State(WrongChop)]
        public void WrongChop_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _owChopHereAudios = new IAudio[3];
                    _owChopHereAudios[0] = InitializeAudio("FIU_wrong_break",AudioType.Sfx);
                    _owChopHereAudios[1] = NickAudio(25);
                    _owChopHereAudios[2] = NickAudio(26);
                    break;

                case 1:
                    DisableUserInput();
                    // The sound effect is not waited on; only the voice line after it holds the
                    // next interaction.
                    AudioManager.PlaySfx(_owChopHereAudios[0]);
                    StateManager.WaitFor(AudioManager.Play(_owChopHereAudios[1]));
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_owChopHereAudios[2]));
                    break;

                case 3:
                    _wordText.Enable();
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Splits the block at the correct dot, closes the screens and shows the affix, whose press
        /// leads to Meaning.
        /// </summary>
        [State(RightChop)]
        public void RightChop_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
					_correctBreakAudio = InitializeAudio("FIU_correct_break",AudioType.Sfx);
                    _hiYahAudio = NickAudio(15, "WC");
					// Prefix data loads "WC_18", suffix data loads "FIU_2".
					_okIKnowAffixAudio = IsPrefix() ? NickAudio(18, "WC") : NickAudio(2);
					_clickHereToLearnMoreAboutItAudio = NickAudio(19, "WC");
                    _screenOpenAudio = InitializeAudio("FIU_screen_open",AudioType.Sfx);
					_screenCloseAudio = InitializeAudio("FIU_screen_close",AudioType.Sfx);
                    _screenLeftGraphic = InitializeGraphic(GetLeftScreenName());
                    _screenRightGraphic = InitializeGraphic(GetRightScreenName());
                    DisableUserInput();
                    break;

                case 1:
					// The cry is not waited on; the 500 ms delay alone decides when the block
					// splits.
					AudioManager.Play(_hiYahAudio);
                    StateManager.WaitFor(Delay(500));
                    break;

                case 2:
                    _wholeBlockGraphic.Dispose();
                    _wordText.Dispose();
					// Length of the displayed text before the correct asterisk, minus one, picks
					// the block pair; for "ab*cd*ef" with CorrectDotPosition 2 the asterisk is at
					// 5, "ab•cd" has length 5, so pair index 4 (files _5_) is used.
					var chopIndex = ReplaceAsterisks(GetChopWord().Substring(0, GetIndexOfCorrectBullet())).Length - 1;
					_leftBlockGraphic = _leftBlocksGraphics[chopIndex < 6 ? chopIndex: 6];
					_leftBlockGraphic.Location = _wholeBlockGraphic.Location;
					_rightBlockGraphic = _rightBlocksGraphics[chopIndex < 6 ? chopIndex: 6];
					// The right half starts 80 px left of the left half's right edge, so the two
					// images overlap until they slide apart.
					_rightBlockGraphic.Location = new Point(_wholeBlockGraphic.Location.X + _leftBlockGraphic.Width - 80,  _wholeBlockGraphic.Location.Y);

                    // Left part is everything before the chosen asterisk and right part everything
                    // after it, with other asterisks dropped; "ab*cd*ef" with dot 2 gives "abcd"
                    // and "ef".
                    var chopWordPartOne = RemoveAsterisks(ReplaceAsterisks(GetChopWord().Substring(0, GetIndexOfCorrectBullet())));
                    var chopWordPartTwo = RemoveAsterisks(ReplaceAsterisks(GetChopWord().Substring(GetIndexOfCorrectBullet() + 1, GetChopWord().Length - GetIndexOfCorrectBullet() - 1)));

                    _leftText = InitializeText(chopWordPartOne);
                    SetBlockTextStyle(_leftText);
					_leftText.ChangeParentTo(_leftBlockGraphic, false);
					// Right-aligns the left part inside its block, 75 px from the block's right
					// edge.
					_leftText.Location = new Point(_leftBlockGraphic.Width - _leftText.NaturalWidth - 75, 27);

                    _rightText = InitializeText(chopWordPartTwo);
                    SetBlockTextStyle(_rightText);
					_rightText.ChangeParentTo(_rightBlockGraphic, false);
                    _rightText.Location = new Point(60, 27);

					// Both halves move 25 px apart over 350 ms while the break sound is waited on.
					_leftBlockGraphic.SlideTo(new Point(_leftBlockGraphic.Location.X - 25, _leftBlockGraphic.Location.Y), 350, 0);
					_rightBlockGraphic.SlideTo(new Point(_rightBlockGraphic.Location.X + 25, _rightBlockGraphic.Location.Y), 350, 0);
					StateManager.WaitFor(AudioManager.PlaySfx(_correctBreakAudio));
                    
                    break;

                case 3:
                    // Screens start off-stage at -400 and 800 with ZIndex 100, and CloseScreens
                    // slides them to 0 and 400.
                    _screenLeftGraphic.Location = new Point(-400, 0);
                    _screenLeftGraphic.ZIndex = 100;
                    _screenRightGraphic.Location = new Point(800, 0);
                    _screenRightGraphic.ZIndex = 100;
                    CloseScreens();
                    break;

                case 4:
					// Hyphen is removed for display, so an affix stored as "re-" shows as "re";
					// ZIndex 120 keeps it above the closed screens.
					_affixText = InitializeText(RemoveHyphen(_data.TargetAffix));
                    _affixText.Location = new Point(285, 70);
                    _affixText.ZIndex = 120;
					_affixText.SetHighlightColor(_highlightOrange);
					_affixText.TextAlignment = TextAlignment.Center;
					_affixText.Width = 232;
					_affixText.Height = 120;
					_affixText.FontSize = 76;
					// The press handler is live only once case 6 enables the text; it cuts the
					// narration and moves to Meaning.
					_affixText.Pressed += (s, e) =>
					{
                        AudioManager.InterruptAllAudio();
                        _affixText.StopFlashing();
                        _affixText.Disable();
                        StateManager.GoToState(Meaning);
                    };
                    StateManager.WaitFor(AudioManager.Play(_okIKnowAffixAudio));
                    break;

                case 5:
                    DisableUserInput();
                    break;

                case 6:
                    _affixText.Enable();
                    EnableUserInput();
                    _affixText.StartFlashing();
                    // The prompt is not waited on; case 7 and the default branch keep the state
                    // idle until the affix is pressed.
                    AudioManager.PlayInstruction(_clickHereToLearnMoreAboutItAudio);
                    break;

                case 7:
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion State1:ChopIt

		#region State2:Meaning

		/// <summary>
		/// Opens the screens halfway over the word list, explains the affix and lets the player
		/// pick words; picks are routed by WordMeaningWord_Pressed.
		/// </summary>
		[State(Meaning)]
        public void Meaning_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
					_affixExplanationAudio = InitializeAudio("AffixExplanation",AudioType.Sound);
					_wordListBackgroundGraphic = InitializeGraphic("FIU_wordlist_bg");
					_affixText.Disable();
					// Prefix data loads "FIU_3", suffix data loads "FIU_4".
					_clickWordToAddAffixAudio = (IsPrefix()) ? NickAudio(03) : NickAudio(04);
					_correctGongAudio = InitializeAudio("FIU_correct_gong",AudioType.Sfx);
					_wrongGongAudio = InitializeAudio("FIU_wrong_gong",AudioType.Sfx);
					_wrongWordAudios = new IAudio[3];
                    _illFixSpelling1Audio = NickAudio(23,"FIU");
                    _illFixSpelling2Audio = NickAudio(27,"FIU");
                    _wordListTextsParent = InitializeRectangleSprite();
                    break;

                case 1:
					_chopBackgroundGraphic.Dispose();
                    _dragonGraphic.Dispose();
                    _leftBlockGraphic.Dispose();
                    _rightBlockGraphic.Dispose();
					_wordListBackgroundGraphic.Location = new Point(0, 0);
                    _wordListTextsParent.Location = new Point(258, 200);
                    _wordListTextsParent.SetColor(new Color(255, 255, 255, 0));
					_wordListTextsParent.Width = 286;
					_wordListTextsParent.Height = 326;
                    // Opening to -200 and 600 leaves the screens part-way closed around the
                    // centred word list.
                    OpenScreensPartial();
                    // Entries 0 to 2 come from the first three WordList items and entry 3 is the
                    // distraction word; the loops below use only these four slots.
                    _wordListTexts = new IText[_data.WordList.Count() + 1];
                    for (var i = 0; i < 3; i++)
                    {
                        _wordListTexts[i] = InitializeText(_data.WordList[i].MainWord, _wordListTextsParent);
                    }
                    var wordText = InitializeText(_data.DistractionWord, _wordListTextsParent);
                    _wordListTexts[3] = wordText;

					// The shuffle moves the distraction word to a random row.
					_wordListTexts.Shuffle(RandomFactory);
					for (var i = 0; i <= 3; i++)
                    {
                        SetWordListStyle(_wordListTexts[i]);
						// Rows are 65 px apart inside the parent, and the blank goes on the side
						// the affix attaches to: "___word" left-aligned for a prefix, "word___"
						// right-aligned for a suffix.
						_wordListTexts[i].Location = new Point(0, 65 * i);
						if (IsPrefix()) {
							SetPrefixText(_wordListTexts[i].GetText(), i);
							_wordListTexts[i].TextAlignment = TextAlignment.Left;
						} else {
							SetSuffixText(_wordListTexts[i].GetText(), i);
							_wordListTexts[i].TextAlignment = TextAlignment.Right;
						}
                    }
					// Gives all four rows the widest natural width and centres them in the parent.
					KeepWordListTextsCentered();
                    break;

                case 2:
					_affixText.Disable();
                    DisableUserInput();
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_affixExplanationAudio));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickWordToAddAffixAudio));
                    break;

                case 5:
                    EnableUserInput();
					for (var i = 0;i<4;i++)
                    {
                        // The same handler serves all four words; ReadParagraph detaches it from
                        // the three survivors before they become draggable.
                        _wordListTexts[i].Pressed += WordMeaningWord_Pressed;
                        _wordListTexts[i].Enable();
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Penalises a pick of the distraction word: grays and disables it, then plays one of three
        /// remarks and the retry prompt.
        /// </summary>
        [State(WrongWord)]
        public void WrongWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    for (var i = 0; i < 3; i++)
                    {
						// Loads "FIU_5", "FIU_6" and "FIU_7".
						_wrongWordAudios[i] = NickAudio(i+5);
                    }
                    _tryANewWordAudio = NickAudio(8);
                    break;

                case 1:
					DisableUserInput();
					// Yellow marks a wrong pick; CorrectWord adds green for a right one.
					RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                    AudioManager.PlaySfx(_wrongGongAudio);
					_wordListTexts[_clickedWordIndex].Gray();
					_wordListTexts[_clickedWordIndex].Disable();
                    break;

                case 2:
					// RandomFactory.Next(3) is used as the index into the three clips.
					StateManager.WaitFor(AudioManager.Play(_wrongWordAudios[RandomFactory.Next(3)]));
                    break;

                case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_tryANewWordAudio));
                    break;

                case 4:
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Fills the blank of a correct pick with the affix, fixes its spelling when the data marks
        /// letters with pipes, then goes to PlayWord.
        /// </summary>
        [State(CorrectWord)]
        public void CorrectWord_State()
        {
			// These lines run on every interaction; cases 0 and 1 read the lookup while the
			// clicked text still holds its blank, and later cases do not use it.
			_wordText1 = _wordListTexts[_clickedWordIndex];
			var wordList = _data.WordList;
			// Strips the affix part and underscores from the clicked text to find its entry;
			// "___happy" has no hyphen, so it becomes "happy" and matches the entry whose MainWord
			// is "happy".
			var correctwordSelected = wordList.SingleOrDefault(l=>l.MainWord == RemoveUnderscore(RemoveAffix(_wordListTexts[_clickedWordIndex].GetText())));
            switch (StateManager.Interaction)
            {
                case 0:
					// Each word's sound clip is named by its FullWord.
					_wordAudio = InitializeAudio(correctwordSelected.FullWord, AudioType.Sound);
                    break;

                case 1:
                    RewardManager.AddBoosterBit(BoosterBitColor.Green);
					_clickedWords++;
                    // Stops any effect still playing so the gong is heard at once.
                    AudioManager.InterruptSfxChannel();
                    AudioManager.PlaySfx(_correctGongAudio);
					var text = _wordListTexts[_clickedWordIndex].GetText();
                    // Replaces the blank with the affix minus its hyphen, so "___happy" with "un-"
                    // becomes "unhappy".
                    text = text.Replace(AffixBlank, RemoveHyphen(GetAffix()));
                    _wordListTexts[_clickedWordIndex].SetText(text);
					KeepWordListTextsCentered();
					// A pipe in SpellingCorrection marks letters that change; with none, or with
					// no matching entry, the word is final after this step.
					var containsPipe =  correctwordSelected != null && correctwordSelected.SpellingCorrection.ToLowerInvariant().Contains("|");
					if(correctwordSelected != null) _spellingFix = RemoveHyphen(correctwordSelected.FullWord);

                    // Without a pipe the spelling audio is skipped and the state leaves straight
                    // for PlayWord.
                    if (!containsPipe)
					{
						_wordText1.SetText(_spellingFix);
						StateManager.GoToState(PlayWord);
					}
					else
					{
						// Token 1 holds the letters to highlight and token 0 what precedes them;
						// for "ab|c|de" shown as "abcdx" (not shorter than "abcde") the highlight
						// starts at index 2 and covers one character, and it starts one earlier
						// when the shown text is shorter.
						var correctionTokens = correctwordSelected.SpellingCorrection.Split('|');
						var wordNoPipe = correctwordSelected.SpellingCorrection.Replace(System.Convert.ToString('|'), "");
						var correctCount = correctionTokens[1].Length;

						var startIndex = wordNoPipe.Length > _wordText1.GetText().Length ? correctionTokens[0].Length-1 : correctionTokens[0].Length;
						_wordText1.HighlightSubstring(startIndex, correctCount);
					}
                    break;

                case 2:
					if(_isFirstSpellingFix)
                    {
						_isFirstSpellingFix = false;
						StateManager.WaitFor(AudioManager.Play(_illFixSpelling1Audio));
					}
					else
					{
						StateManager.WaitFor(AudioManager.Play(_illFixSpelling2Audio));
					}
                    break;

                case 3:
					// Writes the corrected spelling after the narration and re-centres, since the
					// width may have changed.
					_wordText1.SetText(_spellingFix);
					KeepWordListTextsCentered();
                    break;

                case 4:
					StateManager.GoToState(PlayWord);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the picked word; input comes back only while fewer than three correct picks have
        /// been made, and the third leads to Pause.
        /// </summary>
        [State(PlayWord)]
        public void PlayWord_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
					StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;

                case 1:
					if(_clickedWords < 3)
					{
						EnableUserInput();
					}
					else
					{
                        StateManager.GoToState(Pause);
					}
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Holds for 1.5 s before the paragraph part begins.
        /// </summary>
        [State(Pause)]
        public void Pause_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
					StateManager.WaitFor(Delay(1500));
                    break;

                case 1:
					StateManager.GoToState(ReadParagraph);
					break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

		#endregion State2:Meaning

		#region State3:Paragraph

		/// <summary>
		/// Closes the screens, rebuilds the scene as the paragraph stage, reads the paragraph with
		/// its blanks, then makes the three words draggable.
		/// </summary>
		[State(ReadParagraph)]
		public void ReadParagraph_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_paragraphBlankAudio = InitializeAudio("BlankParagraph",AudioType.Sound);
					_completeParagraphAudio = InitializeAudio("CompleteParagraph",AudioType.Sound);
                    _paragraphBackgroundGraphic = InitializeGraphic("FIU_paragraph_bg");
                    _storyIllustrationGraphic = InitializeGraphic("StoryIllustration");
                    _doneButtonGraphic  = InitializeGraphic("FIU_done");
                    _doneButtonHilightGraphic = InitializeGraphic("FIU_done_hi", _doneButtonGraphic);
                    _doneButtonGrayGraphic = InitializeGraphic("FIU_done_gray", _doneButtonGraphic);
                    _doneButtonGraphic.GraySprite = _doneButtonGrayGraphic;
                    _doneButtonGraphic.HighlightSprite = _doneButtonHilightGraphic;
                    _doneButtonGraphic.PressBegan += _doneButtonGraphic_PressBegan;
                    _doneButtonGraphic.PressEnded += _doneButtonGraphic_PressEnded;
                    _doneButtonGraphic.Pressed += _doneButtonGraphic_Pressed;
					_thisParagraphDoesntMakeSenseAudio = NickAudio(09);
					// FillInTheBlank is 10, so this loads "FIU_10".
					_useWordsYouMadeAudio = NickAudio(FillInTheBlank);
					_clickHereWhenYoureReadyAudio = NickAudio(11);
					// When the flag is false this clip stays null and is still passed into the
					// done-button sequence.
					if(_isFirstTimeOnDataSet)
						_ifYouMadeAMistakeAudio = NickAudio(12);
					break;

				case 1:
					// Puts the affix one layer above the paragraph background before the screens
					// close over the old scene.
					BringAffixToFront();
					CloseScreens();
					break;

				case 2:
                    _wordListBackgroundGraphic.Dispose();
					_paragraphBackgroundGraphic.Location = new Point(0, 0);
					_affixText.Location = new Point(68, 30);
					_storyIllustrationGraphic.Location = new Point(418, 49);
					var wordsWithUnderscore = new List<string>();
					var contextWords = new List<string>();
                    // Collects each entry's FullWord as the blank answers and its
                    // ContextHighlightWord for the context hints.
                    for (var i = 0; i < _data.WordList.Count; i++)
                    {
						wordsWithUnderscore.Add(_data.WordList[i].FullWord);
						contextWords.Add(_data.WordList[i].ContextHighlightWord);
                    }
					// Data set 32 uses font size 22; every other data set uses 24.
					var fontSize = DataSet == 32 ? 22 : 24;
					_paragraphWithHotspots = _hotspotsFactory.Create(_data.Paragraph, wordsWithUnderscore, 
					                                                 contextWords,fontSize , 350, 300, true);
					_paragraphWithHotspots.BlankWidth = 9;
					_paragraphWithHotspots.Location = new Point(375, 275);
					// Taps on the paragraph go through CurrentParagraph_Pressed, which ignores
					// them during a drag.
					_paragraphWithHotspots.CurrentParagraph.Pressed += CurrentParagraph_Pressed;
                    // When a word leaves a blank the done button is disabled again and the word
                    // flies back to the list.
                    _paragraphWithHotspots.WordRemoved += (s, e) =>
                        {
                            _doneButtonGraphic.Disable(true);
                            MoveWordBackToSide(e.Word, e.StartIndex);
						};
					_paragraphWithHotspots.HighlightColor = _highlightOrange;
					_paragraphWithHotspots.Enable();
					// Keeps the three correct words and disposes the distraction word and the list
					// parent.
					ReinitializeWordListForParagraph();
                    _doneButtonGraphic.Location = new Point(300, 525);
                    _doneButtonGraphic.Gray();
					OpenScreens();
                    DisableUserInput();
                    break;

				case 3:
					// The fresh dictionary and cursor make the cue points start from the first
					// word of the paragraph text as displayed, blanks included.
					_wordOcurrencesDict = new Dictionary<string, int>();
					_paragraphWords = StringExtensions.SplitWords(_paragraphWithHotspots.CurrentParagraph.GetText());
					_wordIndex = 0;
					// Blue while the narration runs; orange is restored and any highlight cleared
					// when it stops.
					_paragraphBlankAudio.Started += (s,e)=>
                        {
							_paragraphWithHotspots.HighlightColor = _highlightBlue;
							_wordOcurrencesDict.Clear();
                        };
					_paragraphBlankAudio.Stopped += (s,e)=>
                        {
						_paragraphWithHotspots.HighlightColor = _highlightOrange;
						_paragraphWithHotspots.Unhighlight();
                        };
					_paragraphBlankAudio.CuePointReached += Paragraph_CuePointReached;
					// Each cue point highlights the next word, so the clip's cue points are
					// expected to match SplitWords' word order.
					StateManager.WaitFor(AudioManager.Play(_paragraphBlankAudio));
					break;
				
				case 4:
					// Only the three survivors exist now; they become draggable and lose the
					// Meaning press handler, so a press no longer counts as a pick.
					for (var i = 0;i<3;i++)
					{
						_wordListTexts[i].Enable();
						_wordListTexts[i].Dragging.IsEnabled = true;
						_wordListTexts[i].PressBegan += WordListText_PressBegan;
						_wordListTexts[i].PressEnded += WordListText_PressEnded;
						_wordListTexts[i].Pressed -= WordMeaningWord_Pressed;
					}
					_paragraphWithHotspots.Enable();
					break;
				
				case 5:
					// Not waited on; SetLastInstruction records "FIU_10" as the current
					// instruction while case 6 opens input.
					AudioManager.Play(new AudioSequence(_thisParagraphDoesntMakeSenseAudio, _useWordsYouMadeAudio));
					AudioManager.SetLastInstruction(_useWordsYouMadeAudio);
					break;

                case 6:
                    EnableUserInput();
                    break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

        /// <summary>
        /// Entered each time the paragraph becomes full; ungrays the done button and plays the
        /// "click here" prompt, during which the button flashes.
        /// </summary>
        [State(FillInTheBlank)]
        public void FillInTheBlank_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _doneButtonGraphic.Ungray();
                    var needsToAddSeq =  false;
                    // The sequence and its flash handlers are built once; later visits replay the
                    // same sequence.
                    if(_doneAudioSeq == null)
                    {
                        needsToAddSeq = true;
                        _doneAudioSeq = new AudioSequence(_clickHereWhenYoureReadyAudio, _ifYouMadeAMistakeAudio);
                        _clickHereWhenYoureReadyAudio.Started  += (s,e) => _doneButtonGraphic.StartFlashing();
                        _clickHereWhenYoureReadyAudio.Stopped  += (s,e) => _doneButtonGraphic.StopFlashing();
                    }
                    var nickAudio = AudioManager.Play(_doneAudioSeq);
                    // Only the first build on a first-ever run waits for the sequence; otherwise
                    // the button becomes usable while the audio is still playing.
                    if(IsFirstTimeEver && needsToAddSeq)
                    {
                        StateManager.WaitFor(nickAudio);
                    }
                    break;

                case 1:
                    AudioManager.SetLastInstruction(_clickHereWhenYoureReadyAudio);
                    break;

                case 2:
                    _doneButtonGraphic.Enable();
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Judges the whole paragraph: correct goes to CorrectParagraph, otherwise the wrong words
        /// are marked and WrongParagraph runs.
        /// </summary>
        private void _doneButtonGraphic_Pressed(object sender, PressEventArgs e)
        {
            _doneButtonGraphic.Disable(true);
            if(_paragraphWithHotspots.IsCorrect)
            {
                AudioManager.InterruptAudio();
                StateManager.GoToState(CorrectParagraph);
            }
            else
            {
                _paragraphWithHotspots.HighlightWrongWords();
                StateManager.GoToState(WrongParagraph);
            }
        }
        /// <summary>
        /// Highlight shows only while the button is held; PressEnded removes it.
        /// </summary>
        private void _doneButtonGraphic_PressBegan(object sender, PressEventArgs e)
        {
            _doneButtonGraphic.Highlight();
        }
        private void _doneButtonGraphic_PressEnded(object sender, PressEventArgs e)
        {
            _doneButtonGraphic.Unhighlight();
        }

		/// <summary>
		/// Explains the mistake, points out context words, keeps correct placements, clears the
		/// wrong ones and prompts for a retry; the way back to the done button is
		/// WordListText_PressEnded finding the paragraph full again.
		/// </summary>
		[State(WrongParagraph)]
		public void WrongParagraph_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_doneButtonGraphic.Disable(true);
					DisableUserInput();
					// Loads "FIU_13", "FIU_24" and, since ActivityCompleteState is 14, "FIU_14".
					_thatDoesntFixContextAudio = NickAudio(13);
					_theseWordsWillHelpAudio = NickAudio(24);
					_tryUsingDifferentWordAudio = NickAudio(ActivityCompleteState);
					break;

				case 1:
                    AudioManager.PlaySfx(_wrongGongAudio);
					StateManager.WaitFor(AudioManager.Play(_thatDoesntFixContextAudio));
					break;

				case 2:
					StateManager.WaitFor(AudioManager.Play(_theseWordsWillHelpAudio));
					_paragraphWithHotspots.HighlightContextWordsAndCorrectlyPlacedWords();
					break;

                case 3:
                    _paragraphWithHotspots.LockCorrectAnswers();
                    _paragraphWithHotspots.RemoveAllIncorrects();
                    _paragraphWithHotspots.ClearRectangles();
                    _paragraphWithHotspots.HighlightContextWordsAndCorrectlyPlacedWords();
					AudioManager.PlayInstruction(_tryUsingDifferentWordAudio);
					break;


				case 4:
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Praises the player, reads the finished paragraph, names the affix, then either runs
		/// Reminder or finishes here.
		/// </summary>
		[State(CorrectParagraph)]
		public void CorrectParagraph_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					_doneButtonGraphic.StopFlashing();
					NavBar.LegacyHide();
					_paragraphWithHotspots.Disable();
                    // 15 plus RandomFactory.Next(3) selects the praise clip, one of "FIU_15" to
                    // "FIU_17".
                    _niceWorkAudio = NickAudio(15+RandomFactory.Next(3));
					// Loaded again here, and the Started, Stopped and cue-point handlers below are
					// attached to this new clip.
					_completeParagraphAudio = InitializeAudio("CompleteParagraph",AudioType.Sound);
					_letsGoAudio = InitializeAudio("WC_LetsGo",AudioType.Sound);
                    _nowYouKnowAudio = NickAudio((IsPrefix() ? 18 : 19));
					break;

				case 1:
					StateManager.WaitFor(AudioManager.Play(_niceWorkAudio));
					break;

				case 2:
					// Same word-by-word highlighting as ReadParagraph, now over the completed
					// paragraph text.
					_wordOcurrencesDict = new Dictionary<string, int>();
					_wordIndex = 0;
					_completeParagraphAudio.Started += (s, e) =>
						{
							_paragraphWithHotspots.HighlightColor = _highlightBlue;
							_wordOcurrencesDict.Clear();
						};
					_completeParagraphAudio.Stopped += (s, e) =>
						{
							_paragraphWithHotspots.HighlightColor = _highlightOrange;
							_paragraphWithHotspots.Unhighlight();
						};
					_completeParagraphAudio.CuePointReached += Paragraph_CuePointReached;
					_paragraphWords = StringExtensions.SplitWords(_paragraphWithHotspots.CurrentParagraph.GetText());
					StateManager.WaitFor(AudioManager.Play(_completeParagraphAudio));
					break;

				// No step here; the default branch is not reached until case 4 runs next.
				case 3:
					break;

				case 4:
					StateManager.WaitFor(AudioManager.Play(_nowYouKnowAudio));
					_affixText.StartFlashing();
					break;

				case 5:
                    // Data set ids divisible by 4, such as 4, 8 and 12, get the recap; others end
                    // here with the same steps as ActivityComplete.
                    if(_data.DataSetId%4 == 0)
                    {
                        StateManager.GoToState(Reminder);
					}
					else
					{
						_affixText.StopFlashing();
						NavBar.EnableButton(NavBarButton.Navigation, false);
						EnableUserInput();
						StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
					}
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
        #endregion State3:Paragraph

        #region State5:Reminder
        /// <summary>
        /// Clears the paragraph scene and recaps the four steps, revealing and highlighting each
        /// one in turn as its clip plays.
        /// </summary>
        [State(Reminder)]
		public void Reminder_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
                    _plainBackgroundGraphic = InitializeGraphic("WC_plainback");
                    _letsGoAudio = InitializeAudio("WC_LetsGo", AudioType.Sound);
					_soNextTimeAudio = NickAudio(33, "WC");                         
					_realizeDontKnowAudio = NickAudio(34, "WC");                           
					_nextIsFunPartAudio = NickAudio(35, "WC");                           
					_wordChopAudio = NickAudio(12, "WC");                       
					_figureOutWhatEachPartMeansAudio = NickAudio(36, "WC");                                       
					_doAContextCheckAudio = NickAudio(37, "WC");                         
					_looksLikeYouGotItAudio = NickAudio(38, "WC");				 
					break;

				case 1:
                    // Disposes every sprite left from the paragraph stage before the plain
                    // background is shown.
                    foreach (var text in _wordListTexts)
                    {
                        text.Dispose();
                    }
                    _affixText.Dispose();
                    _doneButtonGraphic.Dispose();
                    _doneButtonGrayGraphic.Dispose();
                    _storyIllustrationGraphic.Dispose();
                    _screenLeftGraphic.Dispose();
                    _screenRightGraphic.Dispose();
                    _paragraphBackgroundGraphic.Dispose();
                    _paragraphWithHotspots.Dispose();
					_plainBackgroundGraphic.Location = new Point(0,0);
					StateManager.WaitFor(AudioManager.Play(_soNextTimeAudio));
					break;

				case 2:
                    _stepTexts = new IText[4];
                    for(var i = 0;i<4;i++)
                    {
						// Each step is 589 by 72 px, placed 94 px below the previous one: y = 143,
						// 237, 331 and 425.
						_stepTexts[i] = InitializeText(_steps[0], 589, 72, new Point(155, 143 + 94*i), null);
						_stepTexts[i].SetText(_steps[i]);
						SetCommonTextStyle(_stepTexts[i], 30);
						_stepTexts[i].TextAlignment = TextAlignment.Left;
						_stepTexts[i].Visible = false;
					}
					_stepTexts[0].Visible = true;
					_stepTexts[0].Highlight();
					StateManager.WaitFor(AudioManager.Play(_realizeDontKnowAudio));
					break;

				case 3:
					_stepTexts[0].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_nextIsFunPartAudio, _wordChopAudio)));
					// The highlight and reveal happen as the clip starts, since WaitFor only
					// delays the next interaction.
					_stepTexts[1].Highlight();
					_stepTexts[1].Visible = true;
					break;
				
				case 4:
					_stepTexts[1].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_figureOutWhatEachPartMeansAudio));
					_stepTexts[2].Highlight();
					_stepTexts[2].Visible = true;
					break;
				
				case 5:
					_stepTexts[2].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_doAContextCheckAudio));
					_stepTexts[3].Highlight();
					_stepTexts[3].Visible = true;
					break;
				
				case 6:
					_stepTexts[3].Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_looksLikeYouGotItAudio));
					break;
				

				case 7:
				    StateManager.GoToState(ActivityCompleteState);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
        #endregion State5:Reminder

        #region State6:ActivityComplete
        /// <summary>
        /// Final state: the navigation button is enabled and "WC_LetsGo" plays as the instruction.
        /// </summary>
        [State(ActivityCompleteState)]
		public void ActivityComplete()
		{
			switch (StateManager.Interaction)
			{
				case 0:
                    NavBar.EnableButton(NavBarButton.Navigation, false);
                    EnableUserInput();
					StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
        #endregion State6:ActivityComplete

		#region Methods
        /// <summary>
        /// The point is made relative to the paragraph sprite before ClickParagraph uses it.
        /// </summary>
        private void CurrentParagraph_Pressed(object sender, PressEventArgs args)
        {
			if (!_wordHeld)
			{
				_paragraphWithHotspots.ClickParagraph(args.Point - _paragraphWithHotspots.CurrentParagraph.Location);
			}
        }

		/// <summary>
		/// Clears the last highlight, then highlights the word under the cursor at its next
		/// occurrence; for "the cat and the dog" the fourth cue finds "the" at count 2 and
		/// highlights the second "the". Past the last word only the clear happens.
		/// </summary>
		private void Paragraph_CuePointReached(object sender, CuePointReachedEventArgs e)
		{
			_paragraphWithHotspots.Unhighlight();
			if (_wordIndex < _paragraphWords.Length)
			{
				var word = _paragraphWords[_wordIndex];
                if(_wordOcurrencesDict.ContainsKey(word))
                {
				    _wordOcurrencesDict[word]++;    
                }
                else{
                    _wordOcurrencesDict.Add(word,1);
                }
                _paragraphWithHotspots.HighlightText(word, _wordOcurrencesDict[word]);
				_wordIndex++;
			}
		}

        /// <summary>
        /// Records where the drag started so the word can fly back to it, and marks the word as
        /// held.
        /// </summary>
        private void WordListText_PressBegan(object sender, PressEventArgs e)
        {
            var text = (IText) sender;
			SetOriginalLocation(text);
            text.SetColor(_highlightOrange);
            _wordHeld = true;
        }

        /// <summary>
        /// A drop counts only when the sprite under the pointer is the paragraph and DropWord
        /// returns true; otherwise the word is disabled and slides back over 333 ms.
        /// </summary>
        private void WordListText_PressEnded(object sender, PressEventArgs args)
        {
            var text = (IText)sender;
            _wordHeld = false;
			
			if (args.SpritesUnderPoint.NextSprite == _paragraphWithHotspots.CurrentParagraph)
			{
				var placedCorrectWord = _paragraphWithHotspots.DropWord(args.Point - _paragraphWithHotspots.CurrentParagraph.Location, text.GetText());

				if (placedCorrectWord)
				{
					text.Visible = false;
                    // Filling the last blank is what moves the game to FillInTheBlank.
                    if(_paragraphWithHotspots.IsFull)
                    {
                        StateManager.GoToState(FillInTheBlank);
                    }
                    return;
				}
			}

			//move back
			var originalLocation = new Point((double) text.Vars["OriginalX"], (double) text.Vars["OriginalY"]);
			text.MoveTo(originalLocation, 333, ValneRex.Enum.EaseType.Linear);
            text.Disable();
            text.MoveCompleted += wordListItem_MoveCompleted;

        }

        /// <summary>
        /// Places the text on the blank it just left, converted to stage coordinates, then slides
        /// it back to the location saved at its last drag start over 250 ms. First throws if no
        /// list text has this exact word.
        /// </summary>
        public void MoveWordBackToSide(string word, int location)
        {
			var textToMoveBack = _wordListTexts.First(a => a.GetText() == word);

			//set the new start position to return as appropriate
			var newStart = _paragraphWithHotspots.CurrentParagraph.ConvertPositionToLocation(location);
			textToMoveBack.Location = new Point(newStart.X + _paragraphWithHotspots.CurrentParagraph.X,
				newStart.Y + _paragraphWithHotspots.CurrentParagraph.Y);
			textToMoveBack.Visible = true;

            //set original location to move the text to its original place
			var originalLocation = new Point((double)textToMoveBack.Vars["OriginalX"], (double)textToMoveBack.Vars["OriginalY"]);
            textToMoveBack.Disable();
			textToMoveBack.MoveTo(originalLocation, 250, ValneRex.Enum.EaseType.Linear);
			textToMoveBack.MoveCompleted += wordListItem_MoveCompleted;
        }

        /// <summary>
        /// Re-enables the word once it lands and detaches itself, so each move leaves at most one
        /// subscription behind.
        /// </summary>
        private void wordListItem_MoveCompleted(object sender, EventArgs e)
        {
            var item = sender as IText;
            if (item != null) 
            {
                item.Enable();
                item.MoveCompleted -= wordListItem_MoveCompleted;
            }
        }

        /// <summary>
        /// Clip names are prefix, underscore and the number as an int, so NickAudio(03) and
        /// NickAudio(3) both load "FIU_3".
        /// </summary>
        private IAudio NickAudio(int audio, string prefix = "FIU")
        {
            return InitializeAudio(prefix + "_" + audio, AudioType.Sound);
        }

        #region Word Chop (State 2)
        /// <summary>
        /// Disables the pressed text first; a pick is made only before Pause and only while the
        /// text still has its blank, so already-filled words are ignored.
        /// </summary>
        private void WordMeaningWord_Pressed(object sender, PressEventArgs e)
        {
			var source = ((IText) sender);
			source.Disable();
            if (StateManager.State < Pause)
            {
                DisableUserInput();
				var senderText = ((IText)sender).GetText();
                if (senderText.Contains("_"))
                {
					senderText = RemoveUnderscore(senderText);
					//Store which text was selected
					var senderIndex = Array.FindIndex(_wordListTexts, w => RemoveUnderscore(w.GetText()) == senderText);
						_clickedWordIndex = senderIndex;

						StateManager.GoToState(senderText == _data.DistractionWord ? WrongWord : CorrectWord);
                }
            }
        }

        /// <summary>
        /// Uses the widest natural width of the four rows for all of them and centres that width in
        /// the parent; with a parent 286 px wide and a widest row of 200 px each X is 43.
        /// </summary>
        private void KeepWordListTextsCentered()
        {
            var width = 0;
            for(var i = 0;i <= 3; i++)
            {
                width = width > _wordListTexts[i].NaturalWidth ? width : _wordListTexts[i].NaturalWidth;
            }
            for(var i = 0;i <= 3; i++)
            {
                _wordListTexts[i].Width = width;
                _wordListTexts[i].X = (_wordListTexts[i].ParentSprite.Width - width)/2;
            }
        }

		/// <summary>
		/// Swaps each asterisk for a bullet one for one, so the string length is unchanged.
		/// </summary>
		private string ReplaceAsterisks(string word)
   		{
      		return word.Replace(Convert.ToChar("*"), Bullet); 
   		}

		/// <summary>
		/// Drops the bullets, which are the asterisks after ReplaceAsterisks has run.
		/// </summary>
		private string RemoveAsterisks(string word)
		{
			return word.Replace(Bullet.ToString(), "");
		}

		private string RemoveHyphen(string word)
		{
			return word.Replace("-", "");
		}

		private string RemoveUnderscore(string word)
		{
			return word.Replace("_", "");
		}

		/// <summary>
		/// Suffix data keeps the text before the first hyphen and prefix data keeps the text after
		/// it, so "kind-ness" gives "kind" and "re-do" gives "do"; text without a hyphen is
		/// returned unchanged.
		/// </summary>
		private string RemoveAffix(string word)
		{
			var indexOfhyphen = Array.FindIndex(word.ToCharArray(), c => c == '-');
			return 
				IsSuffix() ? (indexOfhyphen != -1 ? word.Substring(0, indexOfhyphen) : word) 
										: (indexOfhyphen != -1 ? word.Substring(indexOfhyphen + 1) : word);
		}

        /// <summary>
        /// Shuffles the Meaning list in place and copies every entry except the distraction word
        /// into a new three-slot array, in shuffled order, as stand-alone orange texts at x 70, y
        /// 190, 255 and 320.
        /// </summary>
        private void ReinitializeWordListForParagraph()
        {
			var oldWordListTexts = _wordListTexts;
			_wordListTexts.Shuffle(RandomFactory);
			_wordListTexts = new IText[3];

			var wordCounter = 0;
			for (var i = 0; i < 4; i++)
			{
				// The three slots are filled only when exactly one of the four texts matches
				// DistractionWord once underscores are removed; that text is disposed.
				if (RemoveUnderscore(oldWordListTexts[i].GetText()) != _data.DistractionWord)
				{
					_wordListTexts[wordCounter] = oldWordListTexts[i];
					_wordListTexts[wordCounter].ChangeParentTo(null);
					_wordListTexts[wordCounter].ZIndex = 99;
					_wordListTexts[wordCounter].TextAlignment = TextAlignment.Left;
					_wordListTexts[wordCounter].Location = new Point(70, 65 * wordCounter + 190);
					_wordListTexts[wordCounter].FontSize = 24;
					_wordListTexts[wordCounter].SetColor(_highlightOrange);
					wordCounter++;
				}
				else
				{
					oldWordListTexts[i].Dispose();
				}
			}
			_wordListTextsParent.Dispose();
        }
        #endregion Word Chop (State 2)

        #region Screen Paragraph (State 3)

        private void BringAffixToFront()
        {
            _affixText.ZIndex = _paragraphBackgroundGraphic.ZIndex + 1;
        }
        #endregion Screen Paragraph (State 3)

		#region Activity Util
        /// <summary>
        /// Reads the raw data string at the tapped index; this works because the displayed word has
        /// the same length.
        /// </summary>
        private bool IsBullet(int inputIndex)
		{
			var c = _data.WordChopWord[inputIndex];
			return c == Astsrik;
		}

		private bool IsCorrectBullet(int inputIndex)
		{
			var correctIndex = GetIndexOfCorrectBullet();

			return correctIndex == inputIndex;
		}

		/// <summary>
		/// Walks the asterisks in order, counting from 1, and returns the string index of the one
		/// at CorrectDotPosition; "ab*cd*ef" with position 2 gives 5. It returns 0 if there are
		/// fewer asterisks.
		/// </summary>
		private int GetIndexOfCorrectBullet()
		{
			var index = 0;
			var wordPosition = 0;
			while ((index = _data.WordChopWord.IndexOf(Astsrik, index)) != -1)
			{
				wordPosition += 1;
				if (wordPosition == _data.CorrectDotPosition)
				{
					return index;
				}
				index += 1;
			}

			return 0;
        }

        private int GetNumberOfBullets()
        {
            return _data.WordChopWord.Count(w => w == Convert.ToChar(Astsrik));
        }

		/// <summary>
		/// Puts one red dot over each bullet of the displayed word, offset by the bullet padding,
		/// with the loop bounded by both the search result and the asterisk count.
		/// </summary>
		private void PositionDots()
		{
            var index = 0;
            var dotCount = 0;
            _hiBulletsTexts = new IText[GetNumberOfBullets()];
			while ((index = ReplaceAsterisks(_data.WordChopWord).IndexOf(Bullet, index)) != -1 && dotCount < GetNumberOfBullets())
			{
                _hiBulletsTexts[dotCount] = InitializeText(Convert.ToString(Bullet));
                SetHiBlockTextStyle(_hiBulletsTexts[dotCount]);
				_hiBulletsTexts[dotCount].SetColor(255, 0, 0, 255);
                _hiBulletsTexts[dotCount].Location = _wordText.Location + _wordText.ConvertPositionToLocation(index)+
                    new Point((_data.DataSetId == HawaiianDataSet ? HawaiianBulletPadding: BulletPadding), 0);
                dotCount += 1;
                index += 1;
			}
		}

		private string GetLeftScreenName()
		{
			return string.Format("screen{0}L", GetScreenNumber());
		}

		private string GetRightScreenName()
		{
			return string.Format("screen{0}R", GetScreenNumber());
		}

		/// <summary>
		/// Cycles the screen art through 1, 2 and 3 by data set id: 1 gives 1, 3 gives 3, 4 gives
		/// 1. C# remainder keeps the sign, so an id of 0 gives -1 % 3 + 1 = 0.
		/// </summary>
		private int GetScreenNumber()
		{
			return ((_data.DataSetId - 1) % 3) + 1;
		}

		/// <summary>
		/// Both slides take 1000 ms and are handed to WaitFor, so the two halves move together and
		/// the next interaction waits for both; the sound is not waited on.
		/// </summary>
		private void CloseScreens()
		{
            StateManager.WaitFor(_screenLeftGraphic.SlideTo(new Point(0, 0), 1000));
            StateManager.WaitFor(_screenRightGraphic.SlideTo(new Point(400, 0), 1000));
            AudioManager.PlaySfx(_screenCloseAudio);
		}

		/// <summary>
		/// The defaults move the screens fully off-stage; OpenScreensPartial stops them halfway
		/// between the closed (0, 400) and the open positions.
		/// </summary>
		private void OpenScreens(int leftX = -400, int rightX = 800)
		{
			StateManager.WaitFor(
				_screenLeftGraphic.SlideTo(new Point(leftX, 0), 1000)
			);
			StateManager.WaitFor(_screenRightGraphic.SlideTo(new Point(rightX, 0), 1000));
			AudioManager.PlaySfx(_screenOpenAudio);
		}
		private void OpenScreensPartial()
		{
			OpenScreens(-200, 600);
		}

		/// <summary>
		/// The keys saved here are read back, cast to double, by WordListText_PressEnded and
		/// MoveWordBackToSide.
		/// </summary>
		private void SetOriginalLocation(IText input)
		{
			input.Vars["OriginalX"] = input.Location.X;
			input.Vars["OriginalY"] = input.Location.Y;
		}

		private void SetCommonTextStyle(IText text, int fontSize = 30)
		{
			text.SetHighlightColor(_highlightOrange);
			text.FontFamily = FontFamily.Medium;
			text.FontSize = fontSize;
			text.TextAlignment = TextAlignment.Center;
		}

		private void SetBlockTextStyle(IText text)
		{
			text.FontSize = 50;
			text.Height = 75;
			text.Width = 565; // setting this so that the spacing around the text is same if the spacing around the word between * is unequal
		}

		/// <summary>
		/// The width matches the 286 px list parent.
		/// </summary>
		private void SetWordListStyle(IText inputText)
		{
			inputText.SetHighlightColor(_highlightOrange);
			inputText.Width = 286;
			inputText.FontSize = 32;
		}

		private void SetHiBlockTextStyle(IText text)
		{
			text.FontSize = 50;
			text.Height = 75;
		}

		private string GetAffix() {
			return _data.TargetAffix;
		}

		private string GetChopWord() {
			return _data.WordChopWord;
		}

		/// <summary>
		/// This and SetSuffixText write the same three underscores as AffixBlank, which CorrectWord
		/// later replaces with the affix.
		/// </summary>
		private void SetPrefixText(string word, int index) {
			_wordListTexts[index].SetText("___" + word);
		}

		private void SetSuffixText(string word, int index) {
			_wordListTexts[index].SetText(word + "___");
		}

		private bool IsPrefix() {
			return _data.IsPrefix;
		}

		private bool IsSuffix() {
			return ! _data.IsPrefix;
		}
		#endregion Activity Util

		#endregion Methods

    }
}
