/*
 * Runs a lesson on three kinds of evidence (fact, quote, statistic) as a state machine: splash and
 * intro videos, a menu of three banners, an explanation card, two yes/no-checked questions per
 * kind, and an outro video with a reward. Each [State] method switches on StateManager.Interaction
 * and does one step per case, and every one falls back to RepeatInteraction past its last case;
 * press handlers move between states with GoToState. Picking a banner sets _currentQuestionRaw
 * from static records, and a TOE_Question_Media built from it owns that question's graphics and
 * voice-over until the next question replaces it. Banners are grayed once their kind has been
 * explained, and CorrectYesState reads those gray flags to return to the menu or end in the outro.
 * Components are created on first use with ?? so revisiting a state reuses them, and
 * OnLetsGoButton detaches the press handlers before leaving.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Factory;

namespace SelvoVel.TypesOfEvidence
{
    [ActivityVisibility(ReleaseLevel.Artemis, ReleaseVisibility.Hidden)]
    public class TypesOfEvidence : Activity
    {
        /// <summary>
        /// Backgrounds get -10 and the yes/no buttons 10, so backgrounds layer beneath the other
        /// components and the check buttons above them.
        /// </summary>
        private const int BACKGROUND_ZINDEX = -10;
        private const int BUTTON_ZINDEX = 10;

        /// <summary>
        /// State ids used by the State attributes, by StateManager.GoToState and by the switch in
        /// TimedOut. EXPLAIN_STAT_TYPE_STATE is reached only from the statistic banner in
        /// OnPickType.
        /// </summary>
        protected const int SPLASH_STATE = 1;
        protected const int INTRO_STATE = 2;
        protected const int PICK_TYPE_STATE = 3;
        protected const int EXPLAIN_TYPE_STATE = 4;
        protected const int EXPLAIN_STAT_TYPE_STATE = 45;
        protected const int QUESTION_STATE = 5;
        protected const int CHECK_STATE = 6;
        protected const int CORRECT_YES_STATE = 7;
        protected const int CORRECT_NO_STATE = 8;
        protected const int INCORRECT_YES_STATE = 9;
        protected const int INCORRECT_NO_STATE = 10;
        protected const int OUTRO_STATE = 11;
		
        private IText _optionText1;
        private IText _optionText2;
        private IGraphic _backgroundHorizontalGraphic;
        private IGraphic _backgroundVerticalGraphic;
        private IGraphic _backgroundQuestionGraphic;
        private IGraphic _pickTypeBannerFact;
        private IGraphic _pickTypeBannerQuote;
        private IGraphic _pickTypeBannerStat;
        private IGraphic _optionSpeak1;
        private IGraphic _optionSpeak2;
        private IButtonSprite _yesButton;
        private IButtonSprite _noButton;
        private IVideo _splashVideo;
        private IAudio _types1Audio;
        private IAudio _types2Audio;
        private IAudio _types3Audio;
        private IAudio _selectTypeFirst;
        private IAudio _selectTypeNext;
        private IAudio _yesOrNoAudio;
        private IAudio _cardStack1Sfx;
        private IAudio _cardStack2Sfx;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _clickSfx;
        private IAudio _yesNoSelectSfx;
        private IVideo _introVideo;
        private IVideo _outroVideo;
        /// <summary>
        /// Paper cards for the current explanation: one card for fact and quote, one per line of
        /// text for statistics. Each explain state disposes and clears the old cards before adding
        /// new ones.
        /// </summary>
        private readonly List<PaperLabel> _explanationLabels = new List<PaperLabel>();

        /// <summary>
        /// _currentQuestionRaw is set by OnPickType or by the first-to-second step in
        /// CorrectYesState; _currentQuestionMedia is rebuilt from it and owns the loaded assets for
        /// that one question.
        /// </summary>
        private TOE_Question_Raw _currentQuestionRaw;
        private TOE_Question_Media _currentQuestionMedia;

        /// <summary>
        /// Holds 1 or 2 once OnOptionPressed has run and is compared with CorrectOption in
        /// OnYesNoPressed; it is 0 before the first option press.
        /// </summary>
        private int _selectedOption;
        /// <summary>
        /// Cleared after the first menu visit and the first question prompt, so later visits play a
        /// shorter prompt or do not wait for the prompt.
        /// </summary>
        private bool _firstTimePickType = true;
        private bool _firstTimeQuestion = true;
        /// <summary>
        /// Replaced by the statistic explanation split on newlines; the four-element stat arrays
        /// line up with the four lines of that text and with cases 1 to 4 of ExplainStatTypeState.
        /// </summary>
        private string[] _statExplainSubstrings = new string[4];
        private readonly IAudio[] _statExplainAudios = new IAudio[4];

        public TypesOfEvidence(ActivityDependencies dependencies)
            : base(dependencies) { }

        /// <summary>
        /// Read-only access to private components and answer state for subclasses.
        /// Test_correctOption reads a field of a struct, so before any pick it returns 0 from the
        /// default record.
        /// </summary>
        protected IText Test_optionText1 { get { return _optionText1; } }
        protected IText Test_optionText2 { get { return _optionText2; } }
        protected IGraphic Test_optionSpeak1 { get { return _optionSpeak1; } }
        protected IGraphic Test_optionSpeak2 { get { return _optionSpeak2; } }
        protected IGraphic Test_pickTypeBannerFact { get { return _pickTypeBannerFact; } }
        protected IGraphic Test_pickTypeBannerQuote { get { return _pickTypeBannerQuote; } }
        protected IGraphic Test_pickTypeBannerStat { get { return _pickTypeBannerStat; } }
        protected IButtonSprite Test_yesButton { get { return _yesButton; } }
        protected IButtonSprite Test_noButton { get { return _noButton; } }
        protected int Test_seletedOption { get { return _selectedOption; } }
        protected int Test_correctOption { get { return _currentQuestionRaw.CorrectOption; } }

        /// <summary>
        /// Question records, two per kind, each giving asset names, the two option texts and
        /// CorrectOption (1 or 2). Both records of a kind share TitleGraphic, which the explain
        /// states compare to tell the kinds apart.
        /// </summary>
        private static readonly TOE_Question_Raw FACT_QUESTION_RAW_1 = new TOE_Question_Raw
        {
            TitleGraphic = "banner_fact",
            ExplanationText = "Pieces of information that are always true and are NOT opinions.",
            ExplanationAudio = "fact_explain",

            PromptAudio = "fact_prompt_1",
            TimeoutAudio = "fact_prompt_1",
            CheckGraphic = "check_fact",
            CheckAudio = "fact_check",

            Option1Text = "Oranges are the best fruit.",
            Option1Audio = "orange_op_1",
            Option1YesAudio = "orange_op_1_yes",
            Option1NoAudio = "orange_op_1_no",
            Option2Text = "Oranges are a source of vitamin C.",
            Option2Audio = "orange_op_2",
            Option2YesAudio = "orange_op_2_yes",
            Option2NoAudio = "orange_op_2_no",

            CorrectOption = 2
        };

        private static readonly TOE_Question_Raw FACT_QUESTION_RAW_2 = new TOE_Question_Raw
        {
            TitleGraphic = "banner_fact",
            ExplanationText = "Pieces of information that are always true and are NOT opinions.",
            ExplanationAudio = "fact_explain",

            PromptAudio = "fact_prompt_2",
            TimeoutAudio = "fact_prompt_1",
            CheckGraphic = "check_fact",
            CheckAudio = "fact_check",

            Option1Text = "Horses have hooves.",
            Option1Audio = "horse_op_1",
            Option1YesAudio = "horse_op_1_yes",
            Option1NoAudio = "horse_op_1_no",
            Option2Text = "Horses are beautiful.",
            Option2Audio = "horse_op_2",
            Option2YesAudio = "horse_op_2_yes",
            Option2NoAudio = "horse_op_2_no",

            CorrectOption = 1
        };

        private static readonly TOE_Question_Raw QUOTE_QUESTION_RAW_1 = new TOE_Question_Raw
        {
            TitleGraphic = "banner_quote",
            ExplanationText = "When the author repeats the words of someone who knows a lot about a topic.",
            ExplanationAudio = "quote_explain",

            PromptAudio = "quote_prompt_1",
            TimeoutAudio = "quote_prompt_1",
            CheckGraphic = "check_quote",
            CheckAudio = "quote_check",

            Option1Text = "The pilot said, \"It takes hundreds of hours " +
                         "of practice to fly a plane well.\"",
            Option1Audio = "pilot_op_1",
            Option1YesAudio = "pilot_op_1_yes",
            Option1NoAudio = "pilot_op_1_no",
            Option2Text = "The words to our school song should be, " +
                         "\"O Lanvania Island Academy! I will ever be glad " +
                         "of thee!\"",
            Option2Audio = "pilot_op_2",
            Option2YesAudio = "pilot_op_2_yes",
            Option2NoAudio = "pilot_op_2_no",

            CorrectOption = 1
        };

        private static readonly TOE_Question_Raw QUOTE_QUESTION_RAW_2 = new TOE_Question_Raw
        {
            TitleGraphic = "banner_quote",
            ExplanationText = "When the author repeats the words of someone who knows a lot about a topic.",
            ExplanationAudio = "quote_explain",

            PromptAudio = "quote_prompt_2",
            TimeoutAudio = "quote_prompt_1",
            CheckGraphic = "check_quote",
            CheckAudio = "quote_check",

            Option1Text = "\"The bridge was badly made and should have " +
                          "fallen down long ago,\" the bridge engineer " +
                          "admitted.",
            Option1Audio = "bridge_op_1",
            Option1YesAudio = "bridge_op_1_yes",
            Option1NoAudio = "bridge_op_1_no",
            Option2Text = "The advertisement seemed to say, \"If you're " +
                         "not drinking our juice you're not very smart.\"",
            Option2Audio = "bridge_op_2",
            Option2YesAudio = "bridge_op_2_yes",
            Option2NoAudio = "bridge_op_2_no",

            CorrectOption = 1
        };

        private static readonly TOE_Question_Raw STAT_QUESTION_RAW_1 = new TOE_Question_Raw
        {
            TitleGraphic = "banner_stat",
            ExplanationText = "Information shown through numbers, for example:\n412 penguins were observed on the beach." +
            "\n53% of the penguins were male.\nOne out of every " +
            "three penguins was sitting on an egg.",
            ExplanationAudio = "stat_explain",

            PromptAudio = "stat_prompt",
            TimeoutAudio = "stat_prompt",
            CheckGraphic = "check_stat",
            CheckAudio = "stat_check",

            Option1Text = "She lives at 4200 East 3rd Street.",
            Option1Audio = "street_op_1",
            Option1YesAudio = "street_op_1_yes",
            Option1NoAudio = "street_op_1_no",
            Option2Text = "There are 842 students in this school.",
            Option2Audio = "street_op_2",
            Option2YesAudio = "street_op_2_yes",
            Option2NoAudio = "street_op_2_no",

            CorrectOption = 2
        };

        private static readonly TOE_Question_Raw STAT_QUESTION_RAW_2 = new TOE_Question_Raw
        {
            TitleGraphic = "banner_stat",
            ExplanationText = "Information shown through numbers, for example:\n412 penguins were observed on the beach." +
            "\n53% of the penguins were male.\nOne out of every " +
            "three penguins was sitting on an egg.",
            ExplanationAudio = "stat_explain",

            PromptAudio = "stat_prompt",
            TimeoutAudio = "stat_prompt",
            CheckGraphic = "check_stat",
            CheckAudio = "stat_check",

            Option1Text = "Four out of five parents supported the new " +
                          "homework rule.",
            Option1Audio = "homework_op_1",
            Option1YesAudio = "homework_op_1_yes",
            Option1NoAudio = "homework_op_1_no",
            Option2Text = "The best movie of all time came out in 1977.",
            Option2Audio = "homework_op_2",
            Option2YesAudio = "homework_op_2_yes",
            Option2NoAudio = "homework_op_2_no",

            CorrectOption = 1
        };

        /// <summary>
        /// FIRST_QUESTIONS and SECOND_QUESTIONS are parallel: CorrectYesState maps index i of the
        /// first array to index i of the second, so QUOTE_QUESTION_RAW_1 at index 1 leads to
        /// QUOTE_QUESTION_RAW_2. Reordering one array without the other would pair a question with
        /// the wrong kind.
        /// </summary>
        private static readonly TOE_Question_Raw[] FIRST_QUESTIONS = {
            FACT_QUESTION_RAW_1,
            QUOTE_QUESTION_RAW_1,
            STAT_QUESTION_RAW_1
        };

        private static readonly TOE_Question_Raw[] SECOND_QUESTIONS = {
            FACT_QUESTION_RAW_2,
            QUOTE_QUESTION_RAW_2,
            STAT_QUESTION_RAW_2
        };

        /// <summary>
        /// All six records, two per kind, in fact, quote, statistic order.
        /// </summary>
        private static readonly TOE_Question_Raw[] ALL_QUESTIONS =
        {
            FACT_QUESTION_RAW_1,
            FACT_QUESTION_RAW_2,
            QUOTE_QUESTION_RAW_1,
            QUOTE_QUESTION_RAW_2,
            STAT_QUESTION_RAW_1,
            STAT_QUESTION_RAW_2
        };

        /// <summary>
        /// Plain data for one question: asset names that TOE_Question_Media resolves through the
        /// media set, display texts, and CorrectOption. As a struct it is copied on assignment, and
        /// Contains and IndexOf in CorrectYesState compare it field by field through default value
        /// equality.
        /// </summary>
        private struct TOE_Question_Raw
        {
            public string TitleGraphic;
            public string ExplanationText;
            public string ExplanationAudio;

            public string PromptAudio;
            public string TimeoutAudio;
            public string CheckGraphic;
            public string CheckAudio;

            public string Option1Text;
            public string Option1Audio;
            public string Option1YesAudio;
            public string Option1NoAudio;
            public string Option2Text;
            public string Option2Audio;
            public string Option2YesAudio;
            public string Option2NoAudio;

            public int CorrectOption;
        }

        /// <summary>
        /// Owns the loaded assets of one question. The constructor creates them, Download returns
        /// one wait event per asset for StateManager.WaitFor, and Dispose releases and nulls them;
        /// each new question gets a new instance after the old one is disposed. The yes/no response
        /// clips stay private and are reached through the four getters, which choose by
        /// CorrectOption.
        /// </summary>
        private class TOE_Question_Media : IDisposable
        {
            /// <summary>
            /// Copy of the record the media was built from; OnYesNoPressed reads its CorrectOption
            /// and CorrectYesState looks it up in FIRST_QUESTIONS.
            /// </summary>
            public TOE_Question_Raw RawData;

            public IGraphic TitleGraphic;
            public IGraphic CheckGraphic;

            public IAudio ExplanationAudio;

            public IAudio PromptAudio;
            public IAudio TimeoutAudio;
            public IAudio CheckAudio;

            public IAudio Option1Audio;
            private IAudio _option1YesAudio;
            private IAudio _option1NoAudio;
            public IAudio Option2Audio;
            private IAudio _option2YesAudio;
            private IAudio _option2NoAudio;

            /// <summary>
            /// Creates two graphics and ten voice-over clips marked Required from the record's
            /// names. Creation and download are separate steps, so the explain states and
            /// CorrectYesState wait on Download before the question is shown.
            /// </summary>
            public TOE_Question_Media(IMediaSet mediaSet, IFactory componentFactory, TOE_Question_Raw rawData)
            {
                RawData = rawData;
                TitleGraphic = componentFactory.GraphicFactory.Create(mediaSet, rawData.TitleGraphic);
                CheckGraphic = componentFactory.GraphicFactory.Create(mediaSet, rawData.CheckGraphic);
                ExplanationAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.ExplanationAudio, AudioType.VoiceOver, AudioRequirement.Required);
                PromptAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.PromptAudio, AudioType.VoiceOver, AudioRequirement.Required);
                TimeoutAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.TimeoutAudio, AudioType.VoiceOver, AudioRequirement.Required);
                CheckAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.CheckAudio, AudioType.VoiceOver, AudioRequirement.Required);
                Option1Audio = componentFactory.AudioFactory.Create(mediaSet, rawData.Option1Audio, AudioType.VoiceOver, AudioRequirement.Required);
                _option1YesAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.Option1YesAudio, AudioType.VoiceOver, AudioRequirement.Required);
                _option1NoAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.Option1NoAudio, AudioType.VoiceOver, AudioRequirement.Required);
                Option2Audio = componentFactory.AudioFactory.Create(mediaSet, rawData.Option2Audio, AudioType.VoiceOver, AudioRequirement.Required);
                _option2YesAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.Option2YesAudio, AudioType.VoiceOver, AudioRequirement.Required);
                _option2NoAudio = componentFactory.AudioFactory.Create(mediaSet, rawData.Option2NoAudio, AudioType.VoiceOver, AudioRequirement.Required);
            }

            ~TOE_Question_Media()
            {
                Dispose();
            }

            public WaitEvent[] Download()
            {
                return new WaitEvent[]
                {
                    TitleGraphic.Download(),
                    CheckGraphic.Download(),

                    ExplanationAudio.Download(),

                    PromptAudio.Download(),
                    TimeoutAudio.Download(),
                    CheckAudio.Download(),

                    Option1Audio.Download(),
                    _option1YesAudio.Download(),
                    _option1NoAudio.Download(),
                    Option2Audio.Download(),
                    _option2YesAudio.Download(),
                    _option2NoAudio.Download()
                };
            }

            /// <summary>
            /// Each asset is disposed and then its field set to null, so later reads such as
            /// TitleGraphic in PickTypeState see null, which SetVisibility skips, instead of a
            /// disposed object.
            /// </summary>
            public void Dispose()
            {
                TitleGraphic.SafeDispose();
                CheckGraphic.SafeDispose();

                ExplanationAudio.SafeDispose();

                PromptAudio.SafeDispose();
                TimeoutAudio.SafeDispose();
                CheckAudio.SafeDispose();

                Option1Audio.SafeDispose();
                _option1YesAudio.SafeDispose();
                _option1NoAudio.SafeDispose();
                Option2Audio.SafeDispose();
                _option2YesAudio.SafeDispose();
                _option2NoAudio.SafeDispose();

                TitleGraphic = null;
                CheckGraphic = null;

                ExplanationAudio = null;

                PromptAudio = null;
                TimeoutAudio = null;
                CheckAudio = null;

                Option1Audio = null;
                _option1YesAudio = null;
                _option1NoAudio = null;
                Option2Audio = null;
                _option2YesAudio = null;
                _option2NoAudio = null;
            }

            /// <summary>
            /// With CorrectOption 1 the correct clips are option 1's and the incorrect ones option
            /// 2's; any other value, including 2, reverses that. Example: CorrectOption 2 makes
            /// GetIncorrectNoAudio return option 1's no clip.
            /// </summary>
            public IAudio GetCorrectYesAudio()
            {
                return RawData.CorrectOption == 1
                    ? _option1YesAudio
                    : _option2YesAudio;
            }
            public IAudio GetCorrectNoAudio()
            {
                return RawData.CorrectOption == 1
                    ? _option1NoAudio
                    : _option2NoAudio;
            }
            public IAudio GetIncorrectYesAudio()
            {
                return RawData.CorrectOption == 1
                    ? _option2YesAudio
                    : _option1YesAudio;
            }
            public IAudio GetIncorrectNoAudio()
            {
                return RawData.CorrectOption == 1
                    ? _option2NoAudio
                    : _option1NoAudio;
            }
        }

        /// <summary>
        /// A text card: a blank_box graphic with the label text created on it, 400 wide and fitted
        /// to 190 high at font size 40. Location and Visible act on the card as a whole, and
        /// Download covers only the paper graphic.
        /// </summary>
        private class PaperLabel : IDisposable
        {
            private IText _text;
            private IGraphic _paper;

            public PaperLabel(IMediaSet mediaSet, IFactory componentFactory, string labelText)
            {
                _paper = componentFactory.GraphicFactory.Create(mediaSet, "blank_box");
                _text = componentFactory.TextFactory.Create(labelText, _paper);
                _text.FontSize = 40;
                _text.Width = 400;
                _text.FitTextToHeight(190);
                _text.Location = new Point(40, 20);
            }

            ~PaperLabel()
            {
                Dispose();
            }

            public Point Location
            {
                get { return _paper.Location; }
                set { _paper.Location = value; }
            }

            public bool Visible
            {
                set { _paper.Visible = _text.Visible = value; }
            }

            public WaitEvent[] Download()
            {
                return new WaitEvent[]
                {
                    _paper.Download()
                };
            }

            public void Dispose()
            {
                _text.SafeDispose();
                _paper.SafeDispose();
                _text = null;
                _paper = null;
            }
        }

        #region State machine

        #region State 1: Splash

        /// <summary>
        /// Later states play the six sound effects created in case 1 without creating them, so this
        /// state has to run first; they are created while the splash video plays.
        /// </summary>
        [State(SPLASH_STATE)]
        public void SplashState()
        {
            switch (StateManager.Interaction)
            {
                // Load splash video & sfx.
                case 0:
                    DisableUserInput();
                    _splashVideo = _splashVideo ?? InitializeVideo("splash");
                    break;

                // Play splash video & sfx.
                case 1:
                    _splashVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_splashVideo.Play());
                    _cardStack1Sfx = InitializeAudio("cardStack1", AudioType.Sfx);
                    _cardStack2Sfx = InitializeAudio("cardStack2", AudioType.Sfx);
                    _correctSfx = InitializeAudio("correct", AudioType.Sfx);
                    _incorrectSfx = InitializeAudio("incorrect", AudioType.Sfx);
                    _clickSfx = InitializeAudio("click", AudioType.Sfx);
                    _yesNoSelectSfx = InitializeAudio("yesNoSelect", AudioType.Sfx);
                    break;

                // Leave state.
                case 2:
                    _splashVideo.SafeDispose();
                    StateManager.GoToState(INTRO_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Plays the intro video, pauses one second, disposes the video and opens the type menu.
        /// </summary>
        [State(INTRO_STATE)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _introVideo = _introVideo ?? InitializeVideo("intro");
                    break;
                case 1:
                    _introVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 2:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    _introVideo.SafeDispose();
                    StateManager.GoToState(PICK_TYPE_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PICK_TYPE_STATE)]
        public void PickTypeState()
        {
            switch (StateManager.Interaction)
            {
                // Assets are created with ?? so returning to the menu after each finished kind
                // reuses them.
                case 0:
                    DisableUserInput();
                    _types1Audio = _types1Audio ??
                                   InitializeAudio("types_1", AudioType.VoiceOver);
                    _types2Audio = _types2Audio ??
                                   InitializeAudio("types_2", AudioType.VoiceOver);
                    _types3Audio = _types3Audio ??
                                   InitializeAudio("types_3", AudioType.VoiceOver);
                    _selectTypeFirst = _selectTypeFirst ??
                                       InitializeAudio("select_type_first", AudioType.VoiceOver);
                    _selectTypeNext = _selectTypeNext ??
                                      InitializeAudio("select_type_next", AudioType.VoiceOver);
                    _backgroundVerticalGraphic = _backgroundVerticalGraphic ?? InitializeGraphic("background_vertical");
                    _backgroundVerticalGraphic.ZIndex = BACKGROUND_ZINDEX;
                    _pickTypeBannerFact = _pickTypeBannerFact ?? InitializeGraphic("banner_fact");
                    _pickTypeBannerQuote = _pickTypeBannerQuote ?? InitializeGraphic("banner_quote");
                    _pickTypeBannerStat = _pickTypeBannerStat ?? InitializeGraphic("banner_stat");
                    // Grayed banners are kinds already explained; they stay disabled from
                    // OnPickType, so only the remaining kinds can be picked. Removing the handler
                    // before adding it leaves exactly one subscription however often the menu is
                    // visited; without the removal a press would run OnPickType once per visit.
                    foreach (var graphic in new[] {_pickTypeBannerFact, _pickTypeBannerQuote, _pickTypeBannerStat})
                    {
                        if (!graphic.IsGrayed)
                            graphic.Enable();
                        graphic.Pressed -= OnPickType;
                        graphic.Pressed += OnPickType;
                    }
                    // Releases the previous question's media before a new kind is chosen.
                    _currentQuestionMedia.SafeDispose();
                    break;

                case 1:
                    // Hides the question screen left from the last question; on the first visit
                    // several of these are still null, which SetVisibility skips.
                    SetVisibility(false, _backgroundQuestionGraphic, _optionText1, _optionText2,
                        _optionSpeak1, _optionSpeak2);
                    _backgroundVerticalGraphic.Location = new Point(0, 0);
                    // Centers each banner on x = 475 with rows at y 100, 200 and 300; a 300-wide
                    // banner lands at x 325. This also returns a banner moved by OnPickType to its
                    // menu row.
                    _pickTypeBannerFact.Location = new Point(475 - _pickTypeBannerFact.Width / 2, 100);
                    _pickTypeBannerQuote.Location = new Point(475 - _pickTypeBannerQuote.Width / 2, 200);
                    _pickTypeBannerStat.Location = new Point(475 - _pickTypeBannerStat.Width / 2, 300);
                    SetVisibility(true, _backgroundVerticalGraphic, _pickTypeBannerFact,
                        _pickTypeBannerQuote, _pickTypeBannerStat);
                    // The first visit waits on the three intro clips and the first select prompt
                    // and registers that prompt as the last instruction; later visits only play
                    // the shorter next prompt.
                    if (_firstTimePickType)
                    {
                        WaitForAudio(_types1Audio, _types2Audio, _types3Audio, _selectTypeFirst);
                        AudioManager.SetLastInstruction(_selectTypeFirst);
                    }
                    else
                    {
                        AudioManager.PlayInstruction(_selectTypeNext);
                    }
                    break;

                case 2:
                    // Cleared after the audio, so only the first visit uses the long narration.
                    // The state then waits for a banner press, and OnPickType makes the
                    // transition.
                    _firstTimePickType = false;
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EXPLAIN_TYPE_STATE)]
        public void ExplainTypeState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Replaces the media with a fresh instance for the picked record and waits for
                    // its download, together with the new card and a one-second delay matching the
                    // 1000 passed to MoveTo in OnPickType.
                    _currentQuestionMedia.SafeDispose();
                    _currentQuestionMedia = new TOE_Question_Media(MediaSet, Factory, _currentQuestionRaw);
                    StateManager.WaitFor(_currentQuestionMedia.Download());

                    _backgroundHorizontalGraphic = _backgroundHorizontalGraphic ?? InitializeGraphic("background_horizontal");
                    _backgroundHorizontalGraphic.ZIndex = BACKGROUND_ZINDEX;

                    // Old cards are disposed and cleared so _explanationLabels[0] is this kind's
                    // only card.
                    _explanationLabels.ForEach(x => x.SafeDispose());
                    _explanationLabels.Clear();
                    _explanationLabels.Add(new PaperLabel(MediaSet, Factory, _currentQuestionMedia.RawData.ExplanationText));

                    StateManager.WaitFor(Delay(1000));
                    StateManager.WaitFor(_explanationLabels[0].Download());
                    break;

                case 1:
                    SetVisibility(false, _backgroundVerticalGraphic, _pickTypeBannerFact,
                                  _pickTypeBannerQuote, _pickTypeBannerStat);
                    // Grays the banner of the kind being explained, marking it done for
                    // PickTypeState and CorrectYesState. Both records of a kind share
                    // TitleGraphic, so comparing with the _1 records covers either.
                    if (_currentQuestionRaw.TitleGraphic == FACT_QUESTION_RAW_1.TitleGraphic)
                    {
                        _pickTypeBannerFact.Gray();
                    }
                    else if (_currentQuestionRaw.TitleGraphic == QUOTE_QUESTION_RAW_1.TitleGraphic)
                    {
                        _pickTypeBannerQuote.Gray();
                    }
                    if (_currentQuestionRaw.TitleGraphic == STAT_QUESTION_RAW_1.TitleGraphic)
                    {
                        _pickTypeBannerStat.Gray();
                    }
                    _backgroundHorizontalGraphic.Location = new Point(0, 0);
                    _backgroundHorizontalGraphic.Visible = true;
                    // The title is drawn at (200, 20), the point the picked banner slid to, with
                    // the card below it while the explanation plays; one of the two card sounds is
                    // chosen at random.
                    _currentQuestionMedia.TitleGraphic.Location = new Point(200, 20);
                    _explanationLabels[0].Location = new Point(160, 210);
                    WaitForAudio(_currentQuestionMedia.ExplanationAudio);
                    AudioManager.PlaySfx(Random(2) == 0 ? _cardStack1Sfx : _cardStack2Sfx);
                    break;

                case 2:
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 3:
                    StateManager.GoToState(QUESTION_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Statistic variant of the explanation: the text is split into lines, each line gets its
        /// own card and its own clip, and cases 1 to 4 deal the cards one at a time.
        /// </summary>
        [State(EXPLAIN_STAT_TYPE_STATE)]
        public void ExplainStatTypeState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _currentQuestionMedia.SafeDispose();
                    _currentQuestionMedia = new TOE_Question_Media(MediaSet, Factory, _currentQuestionRaw);
                    StateManager.WaitFor(_currentQuestionMedia.Download());

                    // Clip names are the explanation audio name plus _1 to _4, for example
                    // stat_explain_1 to stat_explain_4. The ?? keeps clips from an earlier visit;
                    // only the statistic record reaches this state.
                    for (var i = 0; i < _statExplainAudios.Count(); i++)
                    {
                        _statExplainAudios[i] = _statExplainAudios[i] ?? InitializeAudio(_currentQuestionMedia.RawData.ExplanationAudio + "_" + (i + 1), AudioType.VoiceOver);
                    }
                    // The statistic text has three newlines, giving four substrings: the heading
                    // line and three example lines. Cases 1 to 4 index cards and clips 0 to 3, so
                    // the text must keep exactly four lines.
                    _statExplainSubstrings = _currentQuestionMedia.RawData.ExplanationText.Split('\n');
                    
                    _backgroundHorizontalGraphic = _backgroundHorizontalGraphic ?? InitializeGraphic("background_horizontal");
                    _backgroundHorizontalGraphic.ZIndex = BACKGROUND_ZINDEX;

                    _explanationLabels.ForEach(x => x.SafeDispose());
                    _explanationLabels.Clear();
                    foreach (var statExplainSubstring in _statExplainSubstrings)
                    {
                        _explanationLabels.Add(new PaperLabel(MediaSet, Factory, statExplainSubstring));
                    }

                    StateManager.WaitFor(Delay(1000));
                    // Waits for every card's download along with the one-second delay.
                    _explanationLabels.ForEach(x => StateManager.WaitFor(x.Download()));
                    break;

                case 1:
                    SetVisibility(false, _backgroundVerticalGraphic, _pickTypeBannerFact,
                        _pickTypeBannerQuote, _pickTypeBannerStat);
                    if (_currentQuestionRaw.TitleGraphic == FACT_QUESTION_RAW_1.TitleGraphic)
                    {
                        _pickTypeBannerFact.Gray();
                    }
                    else if (_currentQuestionRaw.TitleGraphic == QUOTE_QUESTION_RAW_1.TitleGraphic)
                    {
                        _pickTypeBannerQuote.Gray();
                    }
                    if (_currentQuestionRaw.TitleGraphic == STAT_QUESTION_RAW_1.TitleGraphic)
                    {
                        _pickTypeBannerStat.Gray();
                    }
                    _backgroundHorizontalGraphic.Location = new Point(0, 0);
                    _backgroundHorizontalGraphic.Visible = true;
                    _currentQuestionMedia.TitleGraphic.Location = new Point(200, 20);
                    _explanationLabels[0].Location = new Point(160, 210);
                    WaitForAudio(_statExplainAudios[0]);
                    AudioManager.PlaySfx(Random(2) == 0 ? _cardStack1Sfx : _cardStack2Sfx);
                    break;

                case 2:
                    // Each card is placed 20 right and 20 down from the previous one, giving (160,
                    // 210), (180, 230), (200, 250), (220, 270), a stack that grows as each clip
                    // plays.
                    _explanationLabels[1].Location = _explanationLabels[0].Location + new Point(20, 20);
                    WaitForAudio(_statExplainAudios[1]);
                    AudioManager.PlaySfx(Random(2) == 0 ? _cardStack1Sfx : _cardStack2Sfx);
                    break;

                case 3:
                    _explanationLabels[2].Location = _explanationLabels[1].Location + new Point(20, 20);
                    WaitForAudio(_statExplainAudios[2]);
                    AudioManager.PlaySfx(Random(2) == 0 ? _cardStack1Sfx : _cardStack2Sfx);
                    break;

                case 4:
                    _explanationLabels[3].Location = _explanationLabels[2].Location + new Point(20, 20);
                    WaitForAudio(_statExplainAudios[3]);
                    AudioManager.PlaySfx(Random(2) == 0 ? _cardStack1Sfx : _cardStack2Sfx);
                    break;

                case 5:
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 6:
                    StateManager.GoToState(QUESTION_STATE);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(QUESTION_STATE)]
        public void QuestionState()
        {
            switch (StateManager.Interaction)
            {
                // Option texts and speak icons are created once and reused; each visit sets the
                // current question's text and size and enables them again, which undoes the
                // disabling left by CheckState or IncorrectNoState.
                case 0:
                    DisableUserInput();
                    _backgroundQuestionGraphic = _backgroundQuestionGraphic ?? InitializeGraphic("background_question");
                    _backgroundQuestionGraphic.ZIndex = BACKGROUND_ZINDEX;
                    _optionText1 = _optionText1 ?? InitializeText("");
                    _optionText1.SetText(_currentQuestionMedia.RawData.Option1Text);
                    _optionText1.Width = 290;
                    _optionText1.Height = 180;
                    _optionText1.FitTextToHeight(180);
                    _optionText1.Enable();
                    // Removing before adding keeps one subscription across repeated visits.
                    _optionText1.Pressed -= OnOptionPressed;
                    _optionText1.Pressed += OnOptionPressed;
                    _optionText2 = _optionText2 ?? InitializeText("");
                    _optionText2.SetText(_currentQuestionMedia.RawData.Option2Text);
                    _optionText2.Width = 290;
                    _optionText2.Height = 180;
                    _optionText2.FitTextToHeight(180);
                    _optionText2.Enable();
                    _optionText2.Pressed -= OnOptionPressed;
                    _optionText2.Pressed += OnOptionPressed;
                    _optionSpeak1 = _optionSpeak1 ?? InitializeGraphic("speak");
                    _optionSpeak1.Enable();
                    _optionSpeak1.Pressed -= OnSpeakPressed;
                    _optionSpeak1.Pressed += OnSpeakPressed;
                    _optionSpeak2 = _optionSpeak2 ?? InitializeGraphic("speak");
                    _optionSpeak2.Enable();
                    _optionSpeak2.Pressed -= OnSpeakPressed;
                    _optionSpeak2.Pressed += OnSpeakPressed;
                    break;

                case 1:
                    // Swaps the explanation screen for the question screen: options at x 50 and
                    // 450 with their speak icons below them.
                    SetVisibility(false, _backgroundHorizontalGraphic);
                    _explanationLabels.ForEach(x => x.Visible = false);
                    _backgroundQuestionGraphic.Location = new Point(0, 0);
                    _currentQuestionMedia.TitleGraphic.Location = new Point(200, 20);
                    _optionText1.Location = new Point(50, 250);
                    _optionText2.Location = new Point(450, 250);
                    _optionSpeak1.Location = new Point(155, 442);
                    _optionSpeak2.Location = new Point(557, 442);
                    SetVisibility(true, _backgroundQuestionGraphic, _optionText1, _optionText2,
                        _optionSpeak1, _optionSpeak2);
                    // Only the first question of the activity waits for the prompt; later prompts
                    // are started with AudioManager.Play and not waited on. The timeout clip is
                    // registered as the last instruction either way.
                    if (_firstTimeQuestion)
                    {
                        WaitForAudio(_currentQuestionMedia.PromptAudio);
                        _firstTimeQuestion = false;
                    }
                    else
                    {
                        AudioManager.Play(_currentQuestionMedia.PromptAudio);
                    }
                    AudioManager.SetLastInstruction(_currentQuestionMedia.TimeoutAudio);
                    break;

                case 2:
                    // Waits for an option press; OnOptionPressed records the choice and moves to
                    // CHECK_STATE.
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CHECK_STATE)]
        public void CheckState()
        {
            switch (StateManager.Interaction)
            {
                // Both buttons are reset to their normal look and enabled because CorrectNoState
                // and IncorrectYesState leave one disabled and depressed and the other
                // highlighted.
                case 0:
                    DisableUserInput();
                    _yesOrNoAudio = _yesOrNoAudio ?? InitializeAudio("yes_or_no", AudioType.VoiceOver);
                    _yesButton = _yesButton ?? InitializeButtonSprite("yes", "yes_highlight", "yes_dim");
                    _yesButton.ShowNormal();
                    _yesButton.ZIndex = BUTTON_ZINDEX;
                    _yesButton.Enable();
                    _yesButton.Pressed -= OnYesNoPressed;
                    _yesButton.Pressed += OnYesNoPressed;
                    _noButton = _noButton ?? InitializeButtonSprite("no", "no_highlight", "no_dim");
                    _noButton.ShowNormal();
                    _noButton.ZIndex = BUTTON_ZINDEX;
                    _noButton.Enable();
                    _noButton.Pressed -= OnYesNoPressed;
                    _noButton.Pressed += OnYesNoPressed;
                    break;

                case 1:
                    // Locks the option texts so the choice can't change while the yes/no question
                    // is open.
                    SetEnabled(false, _optionText1, _optionText2);
                    _currentQuestionMedia.TitleGraphic.Visible = false;
                    _currentQuestionMedia.CheckGraphic.Location = new Point(160, 0);
                    _yesButton.Location = new Point(190, 130);
                    _noButton.Location = new Point(445, 130);
                    SetVisibility(true, _currentQuestionMedia.CheckGraphic, _yesButton,
                        _noButton);
                    WaitForAudio(_currentQuestionMedia.CheckAudio);
                    break;

                case 2:
                    // Plays the yes-or-no prompt as an instruction and opens input; OnYesNoPressed
                    // picks one of four states.
                    AudioManager.PlayInstruction(_yesOrNoAudio);
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CORRECT_YES_STATE)]
        public void CorrectYesState()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // The correct option was confirmed with yes: play the correct sound and swap
                    // the check screen back to the title.
                    DisableUserInput();
                    WaitForAudio(_correctSfx);
                    SetVisibility(false, _currentQuestionMedia.CheckGraphic, _yesButton, _noButton);
                    SetVisibility(true, _currentQuestionMedia.TitleGraphic);
                    break;

                case 1:
                    WaitForAudio(_currentQuestionMedia.GetCorrectYesAudio());
                    break;

                case 2:
                    // A first question moves to the paired second question of the same kind
                    // without repeating the explanation; a second question returns to the menu
                    // while any banner is ungrayed and ends in the outro once all three are
                    // grayed. Example: after FACT_QUESTION_RAW_2 with the fact banner grayed and
                    // the others not, control returns to PICK_TYPE_STATE.
                    if (FIRST_QUESTIONS.Contains(_currentQuestionMedia.RawData))
                    {
                        _currentQuestionMedia.SafeDispose();
                        // IndexOf compares the struct by value, so the record's position in
                        // FIRST_QUESTIONS picks its partner in SECOND_QUESTIONS.
                        _currentQuestionRaw = SECOND_QUESTIONS[FIRST_QUESTIONS.ToList().IndexOf(_currentQuestionRaw)];
                        _currentQuestionMedia = new TOE_Question_Media(MediaSet, Factory, _currentQuestionRaw);
                        StateManager.WaitFor(_currentQuestionMedia.Download());
                        StateManager.GoToState(QUESTION_STATE);
                    }
                    else if (!_pickTypeBannerFact.IsGrayed || !_pickTypeBannerQuote.IsGrayed
                        || !_pickTypeBannerStat.IsGrayed)
                    {
                        StateManager.GoToState(PICK_TYPE_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(OUTRO_STATE);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reached when the correct option was chosen but no was pressed. No is locked depressed
        /// and yes highlighted, so the only way on is yes, which OnYesNoPressed routes to
        /// CORRECT_YES_STATE; TimedOut flashes yes while the learner waits.
        /// </summary>
        [State(CORRECT_NO_STATE)]
        public void CorrectNoState()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    break;

                case 1:
                    _noButton.Disable();
                    _noButton.ShowDepressed();
                    _yesButton.ShowHighlight();
                    WaitForInstruction(_currentQuestionMedia.GetCorrectNoAudio());
                    break;

                case 2:
                    EnableUserInput(30000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Wrong option confirmed with yes, the mirror of CorrectNoState: yes is locked and no
        /// highlighted, so pressing no leads to INCORRECT_NO_STATE, and TimedOut flashes no.
        /// </summary>
        [State(INCORRECT_YES_STATE)]
        public void IncorrectYesState()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    WaitForAudio(_incorrectSfx);
                    _yesButton.Disable();
                    _yesButton.ShowDepressed();
                    _noButton.ShowHighlight();
                    break;

                case 1:
                    WaitForInstruction(_currentQuestionMedia.GetIncorrectYesAudio());
                    break;

                case 2:
                    EnableUserInput(30000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Wrong option rejected with no: the check screen closes and the learner chooses again.
        /// </summary>
        [State(INCORRECT_NO_STATE)]
        public void IncorrectNoState()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    break;

                case 1:
                    SetVisibility(false, _currentQuestionMedia.CheckGraphic, _yesButton, _noButton);
                    SetVisibility(true, _currentQuestionMedia.TitleGraphic);
                    // The rejected option is disabled and highlighted in gray by swapping the
                    // highlight color around HighlightAllText and then restoring it, so its usual
                    // color remains for later highlights. The other option is enabled, and
                    // pressing it goes through CHECK_STATE again.
                    var guessed_wrongly = _selectedOption == 1 ?
                        _optionText1 : _optionText2;
                    guessed_wrongly.Disable();
                    var old_highlight_color = guessed_wrongly.GetHighlightColor();
                    guessed_wrongly.SetHighlightColor(guessed_wrongly.GetGrayColor());
                    guessed_wrongly.HighlightAllText();
                    guessed_wrongly.SetHighlightColor(old_highlight_color);
                    var guessed_rightly = _selectedOption != 1 ?
                        _optionText1 : _optionText2;
                    guessed_rightly.Enable();
                    WaitForAudio(_currentQuestionMedia.GetIncorrectNoAudio());
                    AudioManager.SetLastInstruction(_currentQuestionMedia.TimeoutAudio);
                    break;

                case 2:
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(OUTRO_STATE)]
        public void OutroState()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _outroVideo = _outroVideo ?? InitializeVideo("outro");
                    break;

                case 1:
                    // Hides the question screen, including the final question's title, then plays
                    // the outro and grants the reward bit.
                    SetVisibility(false, _currentQuestionMedia.TitleGraphic, _backgroundQuestionGraphic,
                        _optionText1, _optionText2, _optionSpeak1, _optionSpeak2);
                    _outroVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_outroVideo.Play());
                    RewardManager.AddOrangeBoosterBit(1);
                    break;

                case 2:
                    _outroVideo.SafeDispose();
                    EnableUserInput(15000, false);
                    break;

                // Leaves through OnLetsGoButton, which detaches the handlers before the base exit.
                case 3:
                    OnLetsGoButton();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Sets the first record of the chosen kind, disables the banner and slides it over 1000
        /// with quadratic easing to (200, 20), where the explanation title is drawn. Fact and quote
        /// go to EXPLAIN_TYPE_STATE, statistic to EXPLAIN_STAT_TYPE_STATE. Only the three banners
        /// subscribe, so any other sender throws.
        /// </summary>
        private void OnPickType(object sender, PressEventArgs pressEventArgs)
        {
            if (sender == _pickTypeBannerFact)
            {
                _currentQuestionRaw = FACT_QUESTION_RAW_1;
                _pickTypeBannerFact.Disable();
                _pickTypeBannerFact.MoveTo(new Point(200, 20), 1000f, EaseType.Quadratic);
                StateManager.GoToState(EXPLAIN_TYPE_STATE);
                AudioManager.PlaySfx(_clickSfx);
            }
            else if (sender == _pickTypeBannerQuote)
            {
                _currentQuestionRaw = QUOTE_QUESTION_RAW_1;
                _pickTypeBannerQuote.Disable();
                _pickTypeBannerQuote.MoveTo(new Point(200, 20), 1000f, EaseType.Quadratic);
                StateManager.GoToState(EXPLAIN_TYPE_STATE);
                AudioManager.PlaySfx(_clickSfx);
            }
            else if (sender == _pickTypeBannerStat)
            {
                _currentQuestionRaw = STAT_QUESTION_RAW_1;
                _pickTypeBannerStat.Disable();
                _pickTypeBannerStat.MoveTo(new Point(200, 20), 1000f, EaseType.Quadratic);
                StateManager.GoToState(EXPLAIN_STAT_TYPE_STATE);
                AudioManager.PlaySfx(_clickSfx);
            }
            else
            {
                throw new Exception("Reached OnPickType event from an " +
                    "object other than the three pick type buttons, which " +
                    "should be impossible.");
            }
        }

        /// <summary>
        /// Records option 1 or 2 from the sender and highlights its text; both branches then open
        /// the yes/no check, while an unknown sender throws before the transition.
        /// </summary>
        private void OnOptionPressed(object sender, PressEventArgs e)
        {
            if (sender == _optionText1)
            {
                _optionText1.HighlightAllText();
                _selectedOption = 1;
                AudioManager.PlaySfx(_clickSfx);
            }
            else if (sender == _optionText2)
            {
                _optionText2.HighlightAllText();
                _selectedOption = 2;
                AudioManager.PlaySfx(_clickSfx);
            }
            else
            {
                throw new Exception("OnOptionPressed reached from neither option");
            }

            StateManager.GoToState(CHECK_STATE);
        }

        /// <summary>
        /// Speak icons replay the matching option's voice-over clip; the state does not change.
        /// </summary>
        private void OnSpeakPressed(object sender, PressEventArgs e)
        {
            if (sender == _optionSpeak1)
            {
                AudioManager.Play(_currentQuestionMedia.Option1Audio);
            }
            else if (sender == _optionSpeak2)
            {
                AudioManager.Play(_currentQuestionMedia.Option2Audio);
            }
            else
            {
                throw new Exception("OnSpeakPressed reached from neither " +
                    "speaker button");
            }
        }

        /// <summary>
        /// Stops any flashing that TimedOut started, then maps the answer to a state. With
        /// CorrectOption 2: option 2 with yes gives CORRECT_YES_STATE, option 2 with no
        /// CORRECT_NO_STATE, option 1 with yes INCORRECT_YES_STATE, option 1 with no
        /// INCORRECT_NO_STATE.
        /// </summary>
        private void OnYesNoPressed(object sender, PressEventArgs e)
        {
            ((IHighlightable)_yesButton).StopFlashing();
            ((IHighlightable)_noButton).StopFlashing();
            if (sender == _yesButton)
            {
                AudioManager.PlaySfx(_yesNoSelectSfx);
                StateManager.GoToState(_selectedOption ==
                    _currentQuestionMedia.RawData.CorrectOption ?
                    CORRECT_YES_STATE : INCORRECT_YES_STATE);
            }
            else if (sender == _noButton)
            {
                AudioManager.PlaySfx(_yesNoSelectSfx);
                StateManager.GoToState(_selectedOption ==
                    _currentQuestionMedia.RawData.CorrectOption ?
                    CORRECT_NO_STATE : INCORRECT_NO_STATE);
            }
            else
            {
                throw new Exception("OnYesNoPressed reached from neither button");
            }
        }

        #endregion

        /// <summary>
        /// Skips null entries so callers can pass components whose states have not run yet.
        /// </summary>
        private static void SetVisibility(bool visibility, params IVisibleComponent[] sprites)
        {
            foreach (var sprite in sprites.Where(sprite => sprite != null))
            {
                sprite.Visible = visibility;
            }
        }

        /// <summary>
        /// Same null skipping as SetVisibility; CheckState uses it to lock both option texts.
        /// </summary>
        private static void SetEnabled(bool enabled, params ISprite[] sprites)
        {
            foreach (var sprite in sprites.Where(sprite => sprite != null))
            {
                if (enabled) sprite.Enable(); else sprite.Disable();
            }
        }

        #region IState Overrides
        /// <summary>
        /// Detaches each press handler this class attaches, checking for null because a component
        /// exists only once its state has run, then hands over to the base exit.
        /// </summary>
        public override void OnLetsGoButton()
        {
            if (_pickTypeBannerFact != null)
            {
                _pickTypeBannerFact.Pressed -= OnPickType;
            }
            if (_pickTypeBannerQuote != null)
            {
                _pickTypeBannerQuote.Pressed -= OnPickType;
            }
            if (_pickTypeBannerStat != null)
            {
                _pickTypeBannerStat.Pressed -= OnPickType;
            }
            if (_optionText1 != null)
            {
                _optionText1.Pressed -= OnOptionPressed;
            }
            if (_optionText2 != null)
            {
                _optionText2.Pressed -= OnOptionPressed;
            }
            if (_optionSpeak1 != null)
            {
                _optionSpeak1.Pressed -= OnSpeakPressed;
            }
            if (_optionSpeak2 != null)
            {
                _optionSpeak2.Pressed -= OnSpeakPressed;
            }
            if (_yesButton != null)
            {
                _yesButton.Pressed -= OnYesNoPressed;
            }
            if (_noButton != null)
            {
                _noButton.Pressed -= OnYesNoPressed;
            }
            base.OnLetsGoButton();
        }

        /// <summary>
        /// In the two states that force one button, a timeout flashes the button the learner must
        /// press: yes after a correct no, no after an incorrect yes. OnYesNoPressed stops the
        /// flashing, and every timeout still reaches the base handling.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            switch (StateManager.State)
            {
                case CORRECT_NO_STATE:
                    _yesButton.StartFlashing();
                    break;

                case INCORRECT_YES_STATE:
                    _noButton.StartFlashing();
                    break;
            }
            base.TimedOut(timedOutTimes);
        }
        #endregion
    }
}
