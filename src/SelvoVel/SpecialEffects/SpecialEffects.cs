/*
 * Runs the opening of a staged cause-and-effect lesson built as an Activity whose numbered states
 * are driven one interaction at a time. SharedSplashState, bound to state 101, loads the shared
 * sprites and audio, plays the splash video, sets up the background and a fade cover, fades, and
 * then sends control to the third-grade intro (301) or the fourth/fifth-grade review (401) based
 * on DataSet. The constructor stores three injected factories and turns the data provider's
 * records for the current DataSet into the string-keyed _data dictionary, which several Test_
 * accessors read. The many grade-suffixed fields and state constants hold the assets and counters
 * for each path. The Test_ properties expose that private state to subclasses as read-only views.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.SpecialEffects
{
    [ActivityVisibility(ReleaseLevel.InDevelopment, ReleaseVisibility.DevelopmentOnly)]
    public partial class SpecialEffects : Activity
    {
        /// <summary>
        /// The backdrop sits far below other sprites at -200 and the fade cover far above at 200,
        /// so the cover can hide everything when faded in while the backdrop never covers content.
        /// </summary>
        private const Int32 BACKGROUND_Z = -200;
        private const Int32 FADE_COVER_Z = 200;
        /// <summary>
        /// FADE_TIME is declared Single and FADE_DELAY Int32, so they feed APIs that take different
        /// numeric types even though both hold 500.
        /// </summary>
        private const Single FADE_TIME = 500;
        private const Int32 FADE_DELAY = 500;

        // Timeouts
        private const Int32 TINY_TIMEOUT = 5000;
        /// <summary>
        /// Timeout tiers grow from the 5000 tiny tier through 10000 and 20000 to 30000, so picking
        /// a tier only changes how long a prompt waits.
        /// </summary>
        private const Int32 SHORT_TIMEOUT = 10000;
        private const Int32 MEDIUM_TIMEOUT = 20000;
        private const Int32 LONG_TIMEOUT = 30000;

        /// <summary>
        /// Data set ids 1 to 3 decide the route after the splash: 1 goes to the third-grade path,
        /// while 2 and 3 both go to the fourth-grade review states, and any other value makes
        /// SharedSplashState throw.
        /// </summary>
        private const Int32 THIRD_GRADE_DATA_SET = 1;
        private const Int32 FOURTH_GRADE_DATA_SET = 2;
        private const Int32 FIFTH_GRADE_DATA_SET = 3;
        private const String EFFECT_SKILL_NAME = "identify_effect";
        private const String CAUSE_SKILL_NAME = "identify_cause";
        private const String SIGNAL_SKILL_NAME = "identify_signal_word";

        private const FontFamily CLEAN_FONT = FontFamily.DirectorBold;

        /// <summary>
        /// Set only in the constructor and readonly, so the same factory instances are used for the
        /// life of the activity.
        /// </summary>
        private readonly ISelectableTextFactory _selectableTextFactory;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;

        /// <summary>
        /// Shared sprites used by both grade paths; they are created in interaction 0 of
        /// SharedSplashState and are null before that state runs.
        /// </summary>
        private IVideo _splashVideo;
        private IGraphic _backgroundGraphic;
        private IGraphic _fadeGraphic;
        private IAudio _clickSfx;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        /// <summary>
        /// Fixed at three slots; InitializeRandomPositives is called in interaction 0 of
        /// SharedSplashState alongside the other shared audio.
        /// </summary>
        private readonly IAudio[] _randomPositives = new IAudio[ 3 ];

        /// <summary>
        /// Filled in the constructor from the current DataSet and looked up by key, for example
        /// "CarnivalSelectable" and "CarnivalWords" in the Test_ accessors, where a missing key
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary< String, List< String >> _data;

        #region -- 3rd grade experience --

        /// <summary>
        /// The single entry state shared by all grades; the grade-specific states begin in the 300
        /// range for third grade and the 400 range for fourth and fifth.
        /// </summary>
        protected const Int32 SHARED_SPLASH_STATE = 101;
        /// <summary>
        /// Error text for a click on a soccer ball that cannot be matched against the soccer ball
        /// list.
        /// </summary>
        private const String BALL_ERROR = "Clicked on soccer ball that was not found in the list of soccer balls";

        // Third grade introduction
        protected const Int32 INTRO_1_STATE_3 = 301;
        /// <summary>
        /// Third-grade states run in one consecutive block from 301 to 320, grouped as intro,
        /// signal words, two practice rounds, summative questions and outro.
        /// </summary>
        protected const Int32 INTRO_2_STATE_3 = 302;
        protected const Int32 EXPLAIN_INTRO_STATE_3 = 303;
        protected const Int32 INTRO_3_STATE_3 = 304;
        protected const Int32 INTRO_4_STATE_3 = 305;
        protected const Int32 INTRO_CLEAN_STATE_3 = 306;

        /// <summary>
        /// Matches FLY_TIME_4, so both grade paths use the same 500 value for their fly movements.
        /// </summary>
        private const Int32 FLY_TIME_3 = 500;

        // Signal words
        protected const Int32 SIGNAL_SETUP_STATE_3 = 307;
        protected const Int32 CLEAN_SIGNAL_STATE_3 = 308;

        // Practice 1
        protected const Int32 PRACTICE_1_EFFECT_STATE_3 = 309;
        protected const Int32 PRACTICE_1_CAUSE_STATE_3 = 310;
        protected const Int32 PRACTICE_1_SIGNAL_STATE_3 = 311;
        protected const Int32 PRACTICE_1_CLEAN_STATE_3 = 312;

        // Practice 2
        protected const Int32 SWAP_1_STATE_3 = 313;
        protected const Int32 SWAP_2_STATE_3 = 314;
        protected const Int32 SWAP_3_STATE_3 = 315;
        protected const Int32 SWAP_CLEAN_STATE_3 = 316;

        // Summative
        protected const Int32 QUESTION_EFFECT_STATE_3 = 317;
        protected const Int32 QUESTION_CAUSE_STATE_3 = 318;
        protected const Int32 QUESTION_SIGNAL_STATE_3 = 319;

        // Outro
        protected const Int32 OUTRO_STATE_3 = 320;

        private IButtonSprite _clickHereButton_3;
        private IGraphic _textBackdropGraphic_3;
        private IAnimation _comic1Animation_3;
        private IText _causeEffectText_3;
        private IAudio _causeSoccerAudio_3;
        private IAudio _clickHereAudio_3;
        private IAnimation _comic2Animation_3;
        private IAudio _effectSoccerAudio_3;
        private IVideo _explainIntroVideo_3;
        private IButtonSprite _causeLabelGraphic_3;
        private IButtonSprite _effectLabelGraphic_3;
        private IAudio _explainCauseAudio_3;
        private IAudio _clickCauseAudio_3;
        private IAudio _explainEffectAudio_3;
        private IAudio _clickEffectAudio_3;
        private IText _signalTextHeader_3;
        private IGraphic _carPictureGraphic_3;
        private IGraphic _backpackPictureGraphic_3;
        private ISelectableText _selectCauseEffectText_3;
        private IAudio _nowYouTryAudio_3;
        private IAudio _dragEffectAudio_3;
        private IAudio _carBackpackPassageAudio_3;
        private IAudio _areYouSureAudio_3;
        private IAudio _yesEffectIsAudio_3;
        private IAudio _backpackWetAudio_3;
        private IAudio _tryEffectAgainAudio_3;
        private IAudio _dragEffectTimeoutAudio_3;
        private IAudio _selectEffectTimeoutAudio_3;

        /// <summary>
        /// Parallel four-slot arrays, so the same index refers to the ball, its plate and its
        /// label; the fourth-grade path keeps its own set of the same shape.
        /// </summary>
        private readonly IGraphic[] _soccerBalls_3 = new IGraphic[ 4 ];
        private readonly IGraphic[] _soccerPlates_3 = new IGraphic[ 4 ];
        private readonly IText[] _soccerLabels_3 = new IText[ 4 ];

        private Box _causeBox_3;
        private Box _effectBox_3;
        private DraggableBox _draggable_3;
        private IAudio _dragCauseAudio_3;
        private IAudio _yesCauseIsAudio_3;
        private IAudio _carWindowOpenAudio_3;
        private IAudio _tryCauseAgainAudio_3;
        private IAudio _dragCauseTimeoutAudio_3;
        private IAudio _selectCauseTimeoutAudio_3;
        private IAudio _clickSignalAudio_3;
        private IAudio _yesSignalIsSoAudio_3;
        private IAudio _trySignalAgainAudio_3;
        private IAudio _clickSignalTimeoutAudio_3;

        /// <summary>
        /// Four signal texts but only three instruction audios, so the two arrays do not share an
        /// index range.
        /// </summary>
        private readonly IText[] _signalTexts_3 = new IText[ 4 ];
        private readonly IAudio[] _signalInstructAudios_3 = new IAudio[ 3 ];

        /// <summary>
        /// Scores keyed by string; a dictionary allows only one entry per key.
        /// </summary>
        private readonly Dictionary< String, ActivityPercentageData > _scores_3 = new Dictionary< String, ActivityPercentageData >();
        /// <summary>
        /// A list of pairs rather than a dictionary, so it keeps insertion order and can hold the
        /// same key more than once.
        /// </summary>
        private readonly List< KeyValuePair< String, String >> _selectablesPairs_3 = new List< KeyValuePair< String, String > >();
        /// <summary>
        /// Separate from _signalAttempts_3, which is declared later with the summative fields.
        /// </summary>
        private Int32 _signalWordAttempts_3;

        private IAudio _effectFirstAudio_3;
        private IAudio _clickSentenceForSwapAudio_3;
        private IAudio _carBackpackSwappedPassageAudio_3;
        private IAudio _selectSignalAudio_3;
        private IAudio _explainSignalAudio_3;
        private ISelectableText _selectSignalInSwapping_3;

        private readonly IAudio[] _soccerSentences_3 = new IAudio[ 4 ];
        /// <summary>
        /// Six swappable text slots, unlike the four-slot arrays used for the soccer items.
        /// </summary>
        private readonly IText[] _swappableTexts_3 = new IText[ 6 ];

        /// <summary>
        /// Attempt counters start at zero and are exposed to subclasses through
        /// Test_effectAttempts_3 and Test_causeAttempts_3.
        /// </summary>
        private Int32 _effectAttempts_3 = 0;

        private ISelectableText _passageText_3;
        private IProgressDots _progressDots_3;
        private IAudio _readPassageAudio_3;
        private IAudio _clickAndDragEffectAudio_3;
        private IAudio _passageAudio_3;
        private IAudio _selectAndDragEffectTimeoutAudio_3;
        private IAudio _effectSecondIncorrectAudio_3;
        private AudioSequence _endEffectSequence_3;

        private Int32 _causeAttempts_3 = 0;

        private IAudio _clickAndDragCauseAudio_3;
        private IAudio _selectAndDragCauseTimeoutAudio_3;
        private AudioSequence _endCauseSequence_3;

        private Int32 _signalAttempts_3 = 0;

        private IAudio _instructSignalAudio_3;
        private IAudio _signalTimeoutAudio_3;
        private IAudio _yesSignalIsBecauseAudio_3;
        private AudioSequence _endSignalSequence_3;

        private IVideo _outroVideo_3;
        private IAudio _clickLetsGoAudio_3;

        /// <summary>
        /// Each Test_ accessor is getter-only and returns the live field, so it shows the current
        /// value at the moment of the call.
        /// </summary>
        protected Int32 Test_effectAttempts_3
        {
            get { return _effectAttempts_3; }
        }

        protected Int32 Test_causeAttempts_3
        {
            get { return _causeAttempts_3; }
        }

        protected IButtonSprite Test_clickHereButton_3
        {
            get { return _clickHereButton_3; }
        }

        protected IButtonSprite Test_causeLabelGraphic_3
        {
            get { return _causeLabelGraphic_3; }
        }

        protected IButtonSprite Test_effectLabelGraphic_3
        {
            get { return _effectLabelGraphic_3; }
        }

        /// <summary>
        /// Arrays are returned by reference, so element changes made through this property change
        /// the activity's own array.
        /// </summary>
        protected IGraphic[] Test_soccerBalls_3
        {
            get { return _soccerBalls_3; }
        }

        protected IGraphic[] Test_soccerPlates_3
        {
            get { return _soccerPlates_3; }
        }

        protected IGraphic Test_textBackdropGraphic_3
        {
            get { return _textBackdropGraphic_3; }
        }

        protected Box Test_causeBox_3
        {
            get { return _causeBox_3; }
        }

        protected Box Test_effectBox_3
        {
            get { return _effectBox_3; }
        }

        protected ISelectableText Test_selectCauseEffectText_3
        {
            get { return _selectCauseEffectText_3; }
        }

        protected ISelectableText Test_selectSignalInSwapping_3
        {
            get { return _selectSignalInSwapping_3; }
        }

        protected ISelectableText Test_passageText_3
        {
            get { return _passageText_3; }
        }

        protected IText[] Test_swappableText_3
        {
            get { return _swappableTexts_3; }
        }

        protected DraggableBox Test_draggable_3
        {
            get { return _draggable_3; }
        }

        protected String[] Test_SELECTABLES_3
        {
            // ToArray builds a new array on each call, so changes made to the result do not reach
            // _data.
            get { return _data[ "CarnivalSelectable" ].ToArray(); }
        }

        protected String[] Test_SELECTABLES_SIGNALS_3
        {
            get { return _data[ "CarnivalWords" ].ToArray(); }
        }

        /// <summary>
        /// The State attribute binds this method to state 101; each pass runs the case that matches
        /// StateManager.Interaction.
        /// </summary>
        [State( SHARED_SPLASH_STATE )]
        public void SharedSplashState()
        {
            Int32 cycle;

            // The interaction index is copied into cycle, but only the switch reads it.
            switch ( cycle = StateManager.Interaction )
            {
                case 0: // Load sprites
                    // Interaction 0 only creates assets; positioning and playback wait for
                    // interaction 1, so every sprite exists before any is moved.
                    _splashVideo = InitializeVideo( "splash", null, true );

                    _backgroundGraphic = InitializeGraphic( "background", null );

                    // The fade cover reuses the "background" asset as a second, separate graphic,
                    // so changing its opacity leaves the real backdrop alone.
                    _fadeGraphic = InitializeGraphic( "background", null );

                    _clickSfx = InitializeAudio( "clickSFX" );

                    _correctSfx = InitializeAudio( "correctSFX" );

                    _incorrectSfx = InitializeAudio( "incorrectSFX" );

                    // The shared click, correct and incorrect sounds and the positives are loaded
                    // here once, because later states of both grade paths reuse them.
                    InitializeRandomPositives();

                break;
                case 1: // Play video and position sprites
                    _splashVideo.Location = new Point(0, 0);
                    // The result of starting playback is passed to StateManager.WaitFor, and the
                    // background is then positioned in the same interaction.
                    StateManager.WaitFor( _splashVideo.Play() );

                    _backgroundGraphic.Location = new Point( 0, 0 );
                    _backgroundGraphic.ZIndex = BACKGROUND_Z;

                    _fadeGraphic.Location = new Point(0, 0);
                    _fadeGraphic.ZIndex = FADE_COVER_Z;
                    // Opacity 0 keeps the cover invisible despite its high ZIndex until a fade
                    // raises it.
                    _fadeGraphic.Opacity = 0;
                    break;
                case 2: // Manage state flow
                    // Interaction 2 only starts the fade by calling FadeOutElements with 0 and
                    // true; disposal and routing are left to interaction 3.
                    FadeOutElements( 0, true );
                    break;
                case 3: // Unload sprites

                    // Only the splash video is disposed; the background, fade cover and shared
                    // audio stay loaded for the states that follow.
                    _splashVideo.SafeDispose();

                    // For example, DataSet 1 goes to INTRO_1_STATE_3 (301), while DataSet 2 or 3
                    // goes to CAUSE_EFFECT_REVIEW_1_STATE_4 (401).
                    switch ( DataSet )
                    {
                        case THIRD_GRADE_DATA_SET:
                            GoToState( INTRO_1_STATE_3 );
                            break;
                        case FOURTH_GRADE_DATA_SET:
                        case FIFTH_GRADE_DATA_SET:
                            GoToState(CAUSE_EFFECT_REVIEW_1_STATE_4);
                            break;
                        default:
                            // The message includes the value, so DataSet 4 gives "data set 4 does
                            // not map to any grade".
                            throw new ArgumentException(String.Format("Specific data sets map to specific grades, and data set {0} does not map to any grade.", DataSet));
                    }
                    break;
                default:
                    // Any interaction index past 3 repeats the current interaction instead of
                    // advancing.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion -- 3rd grade experience --

        #region -- 4th and 5th grade experience --

        // First review of cause and effect assets
        protected const Int32 CAUSE_EFFECT_REVIEW_1_STATE_4 = 401;
        /// <summary>
        /// Fourth and fifth grade share one consecutive block from 401 to 411, with a single
        /// multi-effect explanation state in place of the third-grade practice rounds.
        /// </summary>
        protected const Int32 CAUSE_EFFECT_REVIEW_2_STATE_4 = 402;
        protected const Int32 CAUSE_EFFECT_REVIEW_3_STATE_4 = 403;
        protected const Int32 CAUSE_EFFECT_REVIEW_CLEAN_STATE_4 = 404;

        private const Int32 FLY_TIME_4 = 500;

        // Signal words
        protected const Int32 SIGNAL_SETUP_STATE_4 = 405;
        protected const Int32 CLEAN_SIGNAL_STATE_4 = 406;

        // Second review (How can one event cause more than one thing (describes the reasons why more than one effect is learned in at the same time))
        protected const Int32 EXPLAIN_MULTI_EFFECT_STATE_4 = 407;

        // Summative
        protected const Int32 QUESTION_EFFECT_STATE_4 = 408;
        protected const Int32 QUESTION_CAUSE_STATE_4 = 409;
        protected const Int32 QUESTION_SIGNAL_STATE_4 = 410;

        // Outro
        protected const Int32 OUTRO_STATE_4 = 411;

        private IVideo _reviewCauseEffectVideo_4;
        private IButtonSprite _causeLabel_4;
        private IButtonSprite _effectLabel_4;
        private IAnimation _comic1Animation_4;
        private IAnimation _comic2Animation_4;
        private IAudio _rememberCauseAudio_4;
        private IAudio _clickCauseAudio_4;
        private IAudio _rememberEffectAudio_4;
        private IAudio _clickEffectAudio_4;

        private IText _signalTextHeader_4;
        private IVideo _explainMultiEffectVideo_4;
        /// <summary>
        /// Exposed through Test_dataSetIndex; the constructor does not set it, so it stays 0 until
        /// it is assigned.
        /// </summary>
        private Int32 _dataSetIndex;
        private Int32 _effectsFound_4;
        /// <summary>
        /// Attempt counters for the fourth-grade questions; only the effect and cause counters have
        /// an explicit initial zero, and the others start at the Int32 default of 0.
        /// </summary>
        private Int32 _effectAttempts_4 = 0;
        private Int32 _causesFound_4;
        private Int32 _causeAttempts_4 = 0;
        private Int32 _signalAttempts_4;

        private IGraphic _passageBackdrop_4;
        private IButtonSprite _listenButton_4;
        private ISelectableText _passageText_4;
        private IProgressDots _progressDots_4;
        private IAudio _areYouSureAudio_4;
        private IAudio _tryEffectAgainAudio_4;
        private IAudio _dragEffectTimeoutAudio_4;
        private IAudio _listenInstructAudio_4;
        private IAudio _passageAudio_4;
        private AudioSequence _endEffectSequence_4;
        private DraggableBox _draggable_4;
        private IAudio _tryCauseAgainAudio_4;
        private IAudio _dragCauseTimeoutAudio_4;
        private AudioSequence _endCauseSequence_4;
        private IAudio _instructSignalAudio_4;
        private IAudio _trySignalAgainAudio_4;
        private IAudio _signalTimeoutAudio_4;
        private IAudio _doubleIncorrectSignalAudio_4;
        private AudioSequence _endSignalSequence_4;
        private IVideo _outroVideo_4;
        private IAudio _clickLetsGoAudio_4;
        private IAudioSyncHighlighter _highlighter;

        /// <summary>
        /// These selectable arrays are neither readonly nor set in the constructor, so they are
        /// null until assigned and their Test_ accessors return null before that.
        /// </summary>
        private string[][] SELECTABLES_4;
        private string[][] SELECTABLES_CORRECTED_4;
        /// <summary>
        /// Readonly only fixes the outer reference; the two rows of two integers can still be
        /// changed element by element.
        /// </summary>
        private readonly Int32[][] CAUSES_4 = new Int32[][]
        {
            new [] { 1, 1 },
            new [] { 3, 3 }
        };
        private readonly Int32[][] EFFECTS_4 = new Int32[][]
        {
            new [] { 2, 3 },
            new [] { 1, 1 }
        };

        private string[][] SELECTABLES_CAUSES_4;
        private string[][] SELECTABLES_EFFECTS_4;
        private string[][] SELECTABLES_SIGNALS_4;
        private string[][] SELECTABLES_SIGNALS_CORRECT_4;
        /// <summary>
        /// Holds two full passage phrases, compared as whole strings.
        /// </summary>
        private readonly String[] NO_HI_LIST_4 = new String[] { "he was so excited he couldn't sleep", "The Dust Bowl lasted almost ten years and was one of the greatest disasters in U.S. history" };
        private readonly IGraphic[] _soccerBalls_4 = new IGraphic[ 4 ];
        private readonly IGraphic[] _soccerPlates_4 = new IGraphic[ 4 ];
        private readonly IText[] _soccerLabels_4 = new IText[ 4 ];
        private readonly IText[] _signalTexts_4 = new IText[ 4 ];
        private readonly IAudio[] _signalInstructAudios_4 = new IAudio[ 3 ];
        private readonly IAudio[] _soccerSentences_4 = new IAudio[ 4 ];
        /// <summary>
        /// Lists rather than fixed arrays, so the number of instruction audios and answer boxes can
        /// vary per question.
        /// </summary>
        private readonly List< IAudio > _instructEffectAudios_4 = new List< IAudio >();
        private readonly List< IAudio > _instructCauseAudios_4 = new List< IAudio >();
        private readonly List< Box > _causeBoxes_4 = new List< Box >();
        private readonly List< Box > _effectBoxes_4 = new List< Box >();
        private readonly Dictionary< String, ActivityPercentageData > _scores_4 = new Dictionary< String, ActivityPercentageData >();
        private readonly List< KeyValuePair< String, String >> _selectablesPairs_4 = new List< KeyValuePair< String, String > >();
        /// <summary>
        /// Starts at -1, which is below any valid array index, and is exposed through
        /// Test_questionNumber_4.
        /// </summary>
        private Int32 _questionNumber_4 = -1;

        protected Int32 Test_effectAttempts_4
        {
            get { return _effectAttempts_4; }
        }

        protected Int32 Test_causeAttempts_4
        {
            get { return _causeAttempts_4; }
        }

        protected Int32 Test_dataSetIndex
        {
            get { return _dataSetIndex; }
        }

        protected Int32 Test_questionNumber_4
        {
            get { return _questionNumber_4; }
        }

        protected IButtonSprite Test_causeLabel_4
        {
            get { return _causeLabel_4; }
        }

        protected IButtonSprite Test_effectLabel_4
        {
            get { return _effectLabel_4; }
        }

        protected IGraphic Test_passageBackdrop_4
        {
            get { return _passageBackdrop_4; }
        }

        protected IGraphic[] Test_soccerBalls_4
        {
            get { return _soccerBalls_4; }
        }

        protected IGraphic[] Test_soccerPlates_4
        {
            get { return _soccerPlates_4; }
        }

        protected IButtonSprite Test_listenButton_4
        {
            get { return _listenButton_4; }
        }

        protected ISelectableText Test_passageText_4
        {
            get { return _passageText_4; }
        }

        protected List<Box> Test_causeBoxes_4
        {
            get { return _causeBoxes_4; }
        }

        protected List<Box> Test_effectBoxes_4
        {
            get { return _effectBoxes_4; }
        }

        protected DraggableBox Test_draggable_4
        {
            get { return _draggable_4; }
        }

        protected List<KeyValuePair< String, String>> Test_selectablesPairs_4
        {
            get { return _selectablesPairs_4; }
        }

        protected String[][] Test_SELECTABLES_CAUSES_4
        {
            get { return SELECTABLES_CAUSES_4; }
        }

        protected String[][] Test_SELECTABLES_EFFECTS_4
        {
            get { return SELECTABLES_EFFECTS_4; }
        }

        protected String[][] Test_SELECTABLES_SIGNALS_CORRECT_4
        {
            get { return SELECTABLES_SIGNALS_CORRECT_4; }
        }

        protected String[][] Test_SELECTABLES_4
        {
            get { return SELECTABLES_4; }
        }

        protected String[][] Test_SELECTABLES_SIGNALS_4
        {
            get { return SELECTABLES_SIGNALS_4; }
        }

        protected String[][] Test_SELECTABLES_CORRECTED_4
        {
            get { return SELECTABLES_CORRECTED_4; }
        }

        /// <summary>
        /// Takes the base ActivityDependencies plus three factories for selectable text, progress
        /// dots and audio-synced highlighting.
        /// </summary>
        public SpecialEffects( ActivityDependencies dependencies, ISelectableTextFactory selectableTextFactory, IProgressDotsFactory progressDotsFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory )
            : base( dependencies )
        {
            _selectableTextFactory = selectableTextFactory;
            _progressDotsFactory = progressDotsFactory;
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;

            // DataSet is read inside the constructor, so the base constructor must already have
            // made it available.
            var dataProvider = new SpecialEffectsDataProvider(DynamicDataProvider);
            // ToDictionary throws ArgumentException if the dataset data has two entries with the
            // same key, which stops the activity from being built.
            _data = dataProvider.GetDatasetData(DataSet).Data.ToDictionary(d => d.Key, d => d.Value);
        }
        #endregion -- 4th and 5th grade experience --
    }
}
