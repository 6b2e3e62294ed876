/*
 * Runs a question-by-question test as a state-driven activity. Init chooses the question list,
 * taking the previous activity's placement section over the dataset, may shuffle it, restores
 * partial results, and wraps the list in instructional questions. PlayTestState builds a player
 * for the current question, waits for it to initialize and for audio to end, then sets it up and
 * plays it. Each player's Answered event advances the index, sends progress for resuming, and
 * re-enters PlayTestState or goes to ExitState, which saves data and ends the activity. The
 * players share one reused dependencies object, the results manager and the location manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.WireEntities;
using ValneRex.Factory;
using System;

namespace SelvoVel.PreAndPlacementTest
{
    [ActivityVisibility(ReleaseLevel.General, ReleaseVisibility.Visible)]
    [ProductFeature(Product.AnyProduct)]
    public class PreAndPlacementTest
        : Activity
    {
        /// <summary>
        /// Dataset number for which Init skips all data loading and builds a fixed two-question
        /// list; ActivityEndSaveData also clears the saved locations and intro flag for it.
        /// </summary>
        private const int FinaleDataSetNumber = 30000;
        /// <summary>
        /// Only checked at exit, where this dataset, like the finale one, clears the saved visited
        /// locations and intro flag.
        /// </summary>
        private const int GrowthTestIntroDataSetNumber = 10001;
        /// <summary>
        /// State numbers matched by the State attributes on RunTest and ExitTest;
        /// StateManager.GoToState switches between them.
        /// </summary>
        protected const int PlayTestState = 1;
        protected const int ExitState = 2;
        
        /// <summary>
        /// Keys into the activity-specific saved data. QuestionPlayer_Answered sends the first
        /// three after every answer so a later launch can resume, and ActivityEndSaveData blanks
        /// the first two.
        /// </summary>
        private const string TestSectionInstanceKey = "TestSectionInstance";
        private const string QuestionsCorrectKey = "QuestionsCorrect";
        private const string VisitedLocationsKey = "VisitedLocations";
        /// <summary>
        /// Read with a default of "true"; ActivityEndSaveData writes "false" once the list began
        /// with a PlacementTestIntroduction question, so the tutorial is inserted only until then.
        /// </summary>
        private const string IntroKey = "intro";
        /// <summary>
        /// Works like the intro flag but for the syllable count introduction: "false" is saved once
        /// that introduction was part of the list.
        /// </summary>
        private const string SyllableCountIntroductionKey = "SyllableCountIntro";

        // Ioc dependencies
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Supplies the placement section that takes precedence over the dataset, and in student
        /// mode receives the final results in ActivityEndSaveData.
        /// </summary>
        private readonly IPreviousActivityData _previousActivityData;
        private readonly IVerticalScrollPaneFactory _verticalScrollPaneFactory;
        private readonly ISelectableTextFactory _selectableTextFactory;
        private readonly IDragToOrderFactory _dragToOrderFactory;

        /// <summary>
        /// Ordered list of every question the activity will play, including the instructional ones
        /// inserted at the front or appended at the end; _currentQuestionNum indexes into it.
        /// </summary>
        private List<TestQuestion> _testQuestions;
        private PreAndPlacementTestDataProvider _data;
        /// <summary>
        /// _currentPlayer is the player on screen; _previousPlayer is the one just answered, kept
        /// until the next player starts playing or the test exits, then disposed.
        /// </summary>
        private TestQuestionPlayer _currentPlayer;
        private TestQuestionPlayer _previousPlayer;
        private TestType _testType;
        /// <summary>
        /// Zero-based position in _testQuestions; incremented only in QuestionPlayer_Answered, and
        /// the test exits once it reaches the list's count.
        /// </summary>
        private int _currentQuestionNum;
        private TestResultsManager _testResults;
        /// <summary>
        /// Taken from the placement section or the dataset; used only when building the
        /// PretestConclusion player.
        /// </summary>
        private double _minimumPortion;
        private LocationManager _locationManager;
        private IProtectedKeysManager _protectedKeysManager;
        /// <summary>
        /// Set in Init from the "Randomize" activity setting and passed on to every player through
        /// the shared dependencies.
        /// </summary>
        private bool _shouldRandomize = false;
        /// <summary>
        /// Holds two entries, the skill and the unit number as text, and is filled only for
        /// UnitTest and LexileTestSetOne; the TestSectionFeedback player reads both.
        /// </summary>
        private List<String> _testFeedbackStrings;
        /// <summary>
        /// Progress bar data from the dataset, keyed by the unit number string; handed to players
        /// only for the same two test types.
        /// </summary>
        private Dictionary<string, int> _progressBarDict;
        /// <summary>
        /// Created by the first GetQuestionPlayer call and reused for every later player; its
        /// per-question fields are overwritten each time, while the QuestionToQuestionData
        /// dictionary keeps its entries across questions.
        /// </summary>
        private QuestionPlayerDependencies _dependencies;

        /// <summary>
        /// Protected accessors expose internal state to subclasses. The player-based ones read
        /// _currentPlayer, so they only make sense after a player has been created. The
        /// type-specific ones return null unless the current player is that exact kind.
        /// </summary>
        protected PreAndPlacementTestDataProvider test_data { get { return _data; } }
        protected List<TestQuestion> test_testQuestions { get { return _testQuestions; } }
        protected List<ISprite> test_currentPlayerOptions { get { return _currentPlayer.test_Options; } }
        protected IButtonSprite test_CheckButton { get { return _currentPlayer.test_CheckButton; } }
        protected IButtonSprite test_popUpClose { get { return _currentPlayer is LexileTestsQuestionPlayer ? (_currentPlayer as LexileTestsQuestionPlayer).test_popUpClose : null; } }
        protected IButtonSprite test_passageButton2 { get { return _currentPlayer is ReadPassagePlayer ? (_currentPlayer as ReadPassagePlayer).test_passage2Button : null; } }
        protected ISelectableText test_theExcerptText { get { return _currentPlayer is PassageComprehensionSelectText ? (_currentPlayer as PassageComprehensionSelectText).test_theExcerpt : null; } }
        protected IDragToOrder test_DragToOrderList { get { return _currentPlayer is PassageComprehensionDragToOrder ? (_currentPlayer as PassageComprehensionDragToOrder).test_dragComponent : null; } }
        protected TestType test_testType { get { return _testType; } }
        protected int test_currentQuestionNum { get { return _currentQuestionNum; } }
        protected TestResultsManager test_testResults { get { return _testResults; } }

        /// <summary>
        /// Only stores its dependencies. The protected keys manager comes from the shared
        /// ActivityDependencies, not from its own parameter. No loading happens until Init.
        /// </summary>
        public PreAndPlacementTest(
            ActivityDependencies dependencies,
            IDateTime dateTime,
            IPreviousActivityData previousActivityData,
            IVerticalScrollPaneFactory scrollPaneFactory,
            ISelectableTextFactory selectableTextFactory,
            IDragToOrderFactory dragToOrderFactory)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _previousActivityData = previousActivityData;
            _protectedKeysManager = dependencies.ProtectedKeysManager;
            _verticalScrollPaneFactory = scrollPaneFactory;
            _selectableTextFactory = selectableTextFactory;
            _dragToOrderFactory = dragToOrderFactory;
        }

        /// <summary>
        /// Order matters: the location manager and results manager must exist before
        /// AddInstructionalQuestions. The placement branch reads the used wraparounds, and the
        /// Lexile and unit test branches read the answered question IDs.
        /// </summary>
        protected override void Init()
        {
            try
            {
                // The finale dataset needs no data provider or results manager, so _data and
                // _testResults stay null for the whole activity.
                if (DataSet == FinaleDataSetNumber)
                {
                    // We're just skating past the logic on data dependent things
                    DoFinaleInit();
                    return;
                }

                _data = new PreAndPlacementTestDataProvider(DynamicDataProvider, DataSet);
                // A section handed over from the previous activity wins over the dataset's own
                // minimum portion, test type and questions.
                if (_previousActivityData.PlacementTestSection != null)
                {
                    _minimumPortion = _previousActivityData.PlacementTestSection.MinimumPortion;
                    _testType = _previousActivityData.PlacementTestSection.GetTestTypeEnum();
                    _testQuestions = _previousActivityData.PlacementTestSection.TestQuestions.ToList();
                }
                else
                {
                    _minimumPortion = _data.GetMinimumPortion();
                    _testType = _data.GetTestType();
                    _testQuestions = _data.GetTestQuestions();
                }
                if (_testType == TestType.UnitTest || _testType == TestType.LexileTestSetOne)
                {
                    // The skill and unit number always come from the dataset provider, even when
                    // the questions came from the previous activity's section.
                    _testFeedbackStrings = new List<string>() { _data.GetSkill(), _data.GetUnitNumber().ToString() };
                    _progressBarDict = _data.GetProgressDict(DataSet, _testFeedbackStrings[1]);
                }
                // Randomizing is on unless the setting is present with a value other than "true".
                _shouldRandomize = GetActivitySpecific("Randomize", "true") == "true";
                // Unit tests are never shuffled here. Lexile tests may be shuffled here and are
                // also regrouped later in AddInstructionalQuestions.
                if (_shouldRandomize && _testType != TestType.UnitTest)
                {
                    // SubsectionsForType maps some layouts to a function returning a grouping key,
                    // the passage text or the first audio name, and UnshufflableTypes lists
                    // layouts the randomizer is told not to shuffle. How both are applied is
                    // decided inside TestRandomizer.
                    var randomizer = new TestRandomizer
                    {
                        RandomizationOptions = new TestRandomizationOptions
                        {
                            SubsectionsForType = new Dictionary<ClientTestFormatType, System.Func<TestQuestion, string>>
                            {
                                { ClientTestFormatType.MultipleChoiceBeginningBook, question => question.TestPassage.Text },
                                { ClientTestFormatType.MultipleChoiceBeginningBookAudio, question => question.TestPassage.Text },
                                { ClientTestFormatType.MultipleChoiceLeveledBook, question => question.TestPassage.Text },
                                {ClientTestFormatType.MultipleChoiceListeningCompAudio, question => question.TestPassage.MediaItems.GetAudioNames().First()}
                            },
                            UnshufflableTypes = new[]
                            {
                                ClientTestFormatType.MultipleChoiceLexileNative,
                                ClientTestFormatType.AudioPictureMatch,
                                ClientTestFormatType.IdentifyAudio,
                                ClientTestFormatType.IdentifyLettersFromSound,
                                ClientTestFormatType.IdentifySoundLocation,
                                ClientTestFormatType.IdentifyWords,
                                ClientTestFormatType.SelectLetters,
                                ClientTestFormatType.SyllableCount,
                                ClientTestFormatType.PassageComprehension,
                                ClientTestFormatType.PassageComprehensionDragToOrder,
                                ClientTestFormatType.PassageComprehensionMultCorrect,
                                ClientTestFormatType.PassageComprehensionSelectText,
                                ClientTestFormatType.PassageComprehensionCompareContrast
                            }
                        }
                    };
                    // The shuffled result replaces the list, so every later step works on the new
                    // order.
                    _testQuestions = randomizer.ShuffleQuestionInstances(RandomFactory, _testQuestions);
                }
                _currentQuestionNum = 0;
                // Restores which locations were already visited from saved data; an empty string
                // means none were saved.
                _locationManager = new LocationManager(GetActivitySpecific(VisitedLocationsKey, string.Empty), RandomFactory);

                // May remove questions already answered in an earlier session from _testQuestions
                // in place, so resumed tests only present the rest.
                _testResults = CreateTestResultsManager(_testQuestions, _dateTime);

                AddInstructionalQuestions();
                AddSkipControls();
            }
            catch (System.Exception e)
            {
                LoggingManager.ErrorFormat("PreAndPlacementTest: Init failed. Error: {0}, Stack: {1}", e.Message, e.StackTrace);
                LetsGo();
            }
        }

        /// <summary>
        /// Resumes only when both the serialized section and the correct count were saved. A
        /// mismatched section ID or any exception during restore falls back to a fresh manager. On
        /// success, questions whose IDs the restored results mark as answered are removed from the
        /// list passed in.
        /// </summary>
        private TestResultsManager CreateTestResultsManager(List<TestQuestion> testQuestions, IDateTime dateTime)
        {
            var testSection = GetActivitySpecific(TestSectionInstanceKey, string.Empty);
            var questionsCorrect = GetActivitySpecific(QuestionsCorrectKey, string.Empty);
            if (!string.IsNullOrEmpty(testSection) && !string.IsNullOrEmpty(questionsCorrect))
            {
                try
                {
                    // The server time and the expected section ID come from the previous
                    // activity's section. Any exception thrown while building or checking these
                    // results is caught below and leads to a fresh manager.
                    var tenativeResults = new TestResultsManager(testSection, questionsCorrect, _previousActivityData.PlacementTestSection.ServerDateTime, dateTime, DynamicDataProvider);
                    if (tenativeResults.ResultsData.TestSectionInstanceId != _previousActivityData.PlacementTestSection.TestSectionInstanceId)
                    {
                        LoggingManager.WarnFormat("PreAndPlacementTest: Saved TestSectionResults ID ({0}) does not match engine results ID ({1}). Throwing away saved data",
                            tenativeResults.ResultsData.TestSectionInstanceId, _previousActivityData.PlacementTestSection.TestSectionInstanceId);
                        return CreateNewTestResultsManager(dateTime);
                    }
                    // If we are going back into testing, requeue the questions that had been left partially incomplete
                    testQuestions.RemoveAll(q => tenativeResults.AnsweredQuestionIds.Contains(q.TestQuestionId.ToString()));
                    return tenativeResults;
                }
                catch (System.Exception e)
                {
                    LoggingManager.WarnFormat("PreAndPlacementTest: Failed to create TestResultsManager from serialized test section instance data. Error: {0}, Stack: {1}", e.Message, e.StackTrace);
                    // Try to recover from this unrecoverable exception by throwing away the data.
                }
            }
            return CreateNewTestResultsManager(dateTime);
        }

        /// <summary>
        /// Prefers the previous activity's section ID and server time; without that section it uses
        /// the dataset's section ID and the local current time.
        /// </summary>
        private TestResultsManager CreateNewTestResultsManager(IDateTime dateTime)
        {
            return _previousActivityData.PlacementTestSection != null
                ? new TestResultsManager(_previousActivityData.PlacementTestSection.TestSectionInstanceId, _previousActivityData.PlacementTestSection.ServerDateTime, dateTime, DynamicDataProvider)
                : new TestResultsManager(_data.GetTestSectionInstanceId(), dateTime.Now, dateTime, DynamicDataProvider);
        }

        /// <summary>
        /// Builds a two-question list: the island walk first, since it is inserted at index 0 of an
        /// empty list, then the finale. Both use ID "-1" and have no options, so the skip path in
        /// LetsGo ignores them. With _testResults left null, no progress is sent and exit saves no
        /// results.
        /// </summary>
        private void DoFinaleInit()
        {
            _locationManager = new LocationManager(GetActivitySpecific(VisitedLocationsKey, string.Empty), RandomFactory);
            _locationManager.GoToFinale();

            _testQuestions = new List<TestQuestion>();
            _testType = TestType.LanguagePlacement;
            _currentQuestionNum = 0;

            _testQuestions.Insert(0, new TestQuestion()
            {
                Layout = ClientTestFormatType.PlacementTestIslandWalk.ToString(),
                TestQuestionId = "-1",
                TestQuestionTestOptions = new List<TestQuestionTestOption>()
            });

            _testQuestions.Add(new TestQuestion()
            {
                Layout = ClientTestFormatType.PlacementTestFinale.ToString(),
                TestQuestionId = "-1",
                TestQuestionTestOptions = new List<TestQuestionTestOption>()
            });
        }

        /// <summary>
        /// Runs once per interaction step; StateManager advances the interaction number between
        /// calls. Step 0 decides whether anything remains to play. Steps 1 to 4 create, initialize,
        /// set up and start the current player. Later steps idle until an answer changes the state.
        /// </summary>
        [State(PlayTestState)]
        public void RunTest()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(false);
                    // An empty list, such as a Lexile test whose questions were all removed on
                    // resume, gets no instructional questions and exits at once.
                    if (_testQuestions.Count <= 0)
                    {
                        StateManager.GoToState(ExitState);
                    }
                    else if (_testType != TestType.Blended
                        && ((!_testType.BehavesLikePretest() && DataSet != FinaleDataSetNumber && _testQuestions.Count == 1)
                        || (_testType.BehavesLikePretest() && _testQuestions.Count == 2))) // Placement + Final, @see AddInstructionalQuestions
                    {
                        // The warning is skipped for datasets 350 through 354.
                        if (!Enumerable.Range(350, 5).Contains(DataSet))
                            LoggingManager.Warning("All questions in this test section already answered. Ending test and sending results to engine.");
                        StateManager.GoToState(ExitState);
                    }
                    else if (_previousPlayer != null)
                    {
                        _previousPlayer.DisposeVideos();
                    }
                    break;
                case 1:
                    // Answered is subscribed before Initialize so no answer can be missed. WaitFor
                    // holds the state machine on whatever Initialize returns.
                    _currentPlayer = GetQuestionPlayer(_testQuestions[_currentQuestionNum].GetClientLayoutEnum());
                    _currentPlayer.Answered += QuestionPlayer_Answered;
                    StateManager.WaitFor(_currentPlayer.Initialize());
                    break;
                case 2:
                    // Repeats this step until any playing audio finishes, so setup never overlaps
                    // audio.
                    if (!AudioManager.IsFinished)
                        StateManager.RepeatInteraction();
                    break;
                case 3:
                    _currentPlayer.SetUp();
                    break;
                case 4:
                    // The previous player is disposed only after the new one is set up, just
                    // before the new one plays.
                    if (_previousPlayer != null) _previousPlayer.Dispose();
                    _currentPlayer.Play();
                    break;
                // Idles at every step past 4 until QuestionPlayer_Answered moves to a new state.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 saves results and settings, step 1 ends the activity through LetsGo, and any
        /// later step idles.
        /// </summary>
        [State(ExitState)]
        public void ExitTest()
        {
            LoggingManager.InfoFormat("PreAndPlacementTest: ExitTest: interaction {0}.{1}", StateManager.State, StateManager.Interaction);
            switch (StateManager.Interaction)
            {
                case 0:
                    ActivityEndSaveData(_testResults);
                    break;
                case 1:
                    LetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Unsubscribing first means one player can advance the test only once. For example, with 5
        /// questions, answering index 4 raises the index to 5, which is not below the count, so the
        /// test moves to ExitState.
        /// </summary>
        private void QuestionPlayer_Answered(object sender, System.EventArgs e)
        {
            var player = sender as TestQuestionPlayer;
            player.Answered -= QuestionPlayer_Answered;
            _previousPlayer = player;

            _currentQuestionNum++;
            if (_testResults != null)
            {
                // Progress is sent after every answer under the same keys that Init and
                // CreateTestResultsManager read back, so an interrupted test resumes from here. In
                // finale mode the results are null and nothing is sent.
                SendActivityProgressInformation(new Dictionary<string, string>
                    {
                        {TestSectionInstanceKey, _testResults.GetSerializedResults()},
                        {QuestionsCorrectKey, _testResults.NumberCorrect.ToString()},
                        {VisitedLocationsKey, _locationManager.UsedWraparoundsString}
                    });
            }

            StateManager.GoToState(_currentQuestionNum < _testQuestions.Count ? PlayTestState : ExitState);
        }

        /// <summary>
        /// Builds the player for the current question, given its layout. Before that it sets the
        /// shared dependencies' per-question fields: the current question, whether it starts a new
        /// passage, whether it is the first of its layout, and the previous passage ID. Layouts not
        /// listed below return null.
        /// </summary>
        private TestQuestionPlayer GetQuestionPlayer(ClientTestFormatType formatType)
        {
            var currQuestion = _testQuestions[_currentQuestionNum];

            var prevQuestion = _currentQuestionNum != 0
                ? _testQuestions[_currentQuestionNum - 1]
                : null;
            // A question continues a passage only when the previous question had a passage and
            // shares its layout, passage text and first audio name. For example, two leveled book
            // questions over the same text give false, and a change of layout gives true.
            bool isFirstQuestionOfPassage = !(prevQuestion != null &&
                                              prevQuestion.TestPassage != null && 
                                              currQuestion.Layout == prevQuestion.Layout &&
                                              currQuestion.TestPassage.Text == prevQuestion.TestPassage.Text &&
                                              currQuestion.TestPassage.MediaItems.GetAudioNames().FirstOrDefault() ==
                                              prevQuestion.TestPassage.MediaItems.GetAudioNames().FirstOrDefault());
            // True only for the earliest question in the list with this layout, matched by
            // question ID.
            bool isFirstQuestionOfLayout = currQuestion.TestQuestionId == _testQuestions.First(q => q.Layout == currQuestion.Layout).TestQuestionId;
            // Built once. Its activity, random factory, test type, results manager, location
            // manager and randomize flag are captured on the first call and not refreshed.
            _dependencies = _dependencies ?? new QuestionPlayerDependencies()
            {
                Activity = this,
                RandomFactory = RandomFactory,
                TestType = _testType,
                TestResults = _testResults,
                LocationManager = _locationManager,
                LoggingManager = LoggingManager,
                Randomize = _shouldRandomize,
                QuestionToQuestionData = new Dictionary<string, string>()
            };

            // The entry is overwritten only when the previous question had a passage. Otherwise it
            // keeps the ID from an earlier question.
            if (prevQuestion != null && prevQuestion.TestPassage != null)
            {
                _dependencies.QuestionToQuestionData["previousQuestionPassageID"] = prevQuestion.TestPassage.PassageId;
            }

            if (_testType == TestType.UnitTest || _testType == TestType.LexileTestSetOne)
            {
                _dependencies.ProgressBarData = _progressBarDict;
            }
            _dependencies.IsFirstQuestionOfLayout = isFirstQuestionOfLayout;
            _dependencies.IsFirstQuestionOfPassage = isFirstQuestionOfPassage;
            _dependencies.TestQuestion = _testQuestions[_currentQuestionNum];


            // The question number is logged 1-based.
            LoggingManager.InfoFormat("PreAndPlacementTest: Question: {0}, Player: {1}", _currentQuestionNum + 1, formatType);

            switch (formatType)
            {
                case ClientTestFormatType.MultipleChoiceAcademicVocabVideo:
                    return new AcademicVocabularyVideoPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceAcademicVocabGraphic:
                    return new AcademicVocabularyGraphicPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceAcademicVocabAudio:
                    return new AcademicVocabularyAudioPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceBasicVocabAudio:
                    return new BasicVocabularyPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceListeningCompGraphic:
                    return new ListeningComprehensionGraphicPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceListeningCompAudio:
                    return new ListeningComprehensionAudioPlayer(_dependencies);
                case ClientTestFormatType.YesNoGrammarAudio:
                    return new YesNoGrammarAudioPlayer(_dependencies);
                case ClientTestFormatType.YesNoGrammarGraphic:
                    return new YesNoGrammarGraphicPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceGrammarAudio:
                    return new GrammarAudioPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceGrammarText:
                    return new GrammarTextPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceLetterRecognition:
                    return new LetterRecognitionPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceWordRecognition:
                    return new WordRecognitionPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceLeveledBook:
                    return new LeveledBookPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceBeginningBookAudio:
                    return new BeginningBookAudioPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceBeginningBook:
                    return new BeginningBookPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceGrammarSubject:
                    return new GrammarSubjectPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceOSRSentenceCompletion:
                    return new OlderStrugglingReaderSentenceCompletionPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceOSRWordRecognition:
                    return new OlderStrugglingReaderWordRecognitionPlayer(_dependencies);
                case ClientTestFormatType.MultipleChoiceLexileNative:
                    return new LexileTestsQuestionPlayer(_dependencies, _verticalScrollPaneFactory);
                case ClientTestFormatType.PlacementTestIntroduction:
                    return new PlacementTestIntroduction(_dependencies, _testType);
                case ClientTestFormatType.PlacementTestIslandWalk:
                    return new PlacementTestIslandWalk(_dependencies);
                case ClientTestFormatType.PlacementTestFinale:
                    return new PlacementTestFinale(_dependencies);
                // The conclusion is told the layout of the question before it, and the
                // introduction the layout of the one after it. This relies on
                // AddInstructionalQuestions placing them at the ends, and on RunTest exiting when
                // only those two remain.
                case ClientTestFormatType.PretestConclusion:
                    return new PretestConclusion(_dependencies, _testQuestions[_currentQuestionNum - 1].GetClientLayoutEnum(), _minimumPortion);
                case ClientTestFormatType.PretestIntroduction:
                    return new PretestIntroduction(_dependencies, _testQuestions[_currentQuestionNum + 1].GetClientLayoutEnum());
                case ClientTestFormatType.LexileVideo:
                    return new LexileTestsVideoPlayer(_dependencies);
                case ClientTestFormatType.LexileFeedback:
                    return new LexileTestsQuestionWithFeedbackPlayer(_dependencies, _verticalScrollPaneFactory);
                case ClientTestFormatType.LexileReminder:
                    return new LexileTestsReminderPlayer(_dependencies);
                case ClientTestFormatType.SelectLetters:
                    return new SelectLettersPlayer(_dependencies);
                case ClientTestFormatType.IdentifyLettersFromSound:
                    return new IdentifyLettersFromSoundPlayer(_dependencies);
                case ClientTestFormatType.IdentifyWords:
                    return new IdentifyWordsPlayer(_dependencies);
                case ClientTestFormatType.IdentifyAudio:
                    return new IdentifyAudioPlayer(_dependencies);
                case ClientTestFormatType.AudioPictureMatch:
                    return new AudioPictureMatchPlayer(_dependencies);
                case ClientTestFormatType.PassageComprehension:
                    return new PassageComprehensionPlayer(_dependencies, _verticalScrollPaneFactory);
                case ClientTestFormatType.SyllableCount:
                    // Unit tests get false for the constructor flag and every other test type gets
                    // true; IdentifySoundLocation below follows the same rule.
                    return _dependencies.TestType == TestType.UnitTest
                        ? new SyllableCountPlayer(_dependencies, false)
                        : new SyllableCountPlayer(_dependencies, true);
                case ClientTestFormatType.SyllableCountIntroduction:
                    return new SyllableCountIntroduction(_dependencies, true);
                case ClientTestFormatType.UnitTestsVideoPlayer:
                    return new UnitTestsVideoPlayer(_dependencies);
                case ClientTestFormatType.TestSectionFeedback:
                    // Relies on _testFeedbackStrings, which Init fills only for UnitTest and
                    // LexileTestSetOne.
                    return new TestSectionFeedbackPlayer(_dependencies, _testFeedbackStrings[0], _testFeedbackStrings[1]);
                case ClientTestFormatType.IdentifySoundLocation:
                    return _dependencies.TestType == TestType.UnitTest
                        ? new IdentifySoundLocationPlayer(_dependencies, false)
                        : new IdentifySoundLocationPlayer(_dependencies, true);
                case ClientTestFormatType.PassageComprehensionMultCorrect:
                     return new PassageComprehensionMultCorrect(_dependencies, _verticalScrollPaneFactory);
                case ClientTestFormatType.PassageComprehensionSelectText:
                    return new PassageComprehensionSelectText(_dependencies, _selectableTextFactory, _verticalScrollPaneFactory);
                case ClientTestFormatType.PassageComprehensionDragToOrder:
                    return new PassageComprehensionDragToOrder(_dependencies, _verticalScrollPaneFactory, _dragToOrderFactory);
                case ClientTestFormatType.PassageComprehensionCompareContrast:
                    return new PassageComprehensionCompareContrast(_dependencies, _verticalScrollPaneFactory);
                case ClientTestFormatType.ReadPassage:
                    // The ReadPassage player receives the shared dependencies after its question's
                    // passage has been pointed at the passage it introduces.
                    return new ReadPassagePlayer(DetermineReadPassageDependencies(_currentQuestionNum), _verticalScrollPaneFactory);
                case ClientTestFormatType.SentenceCompletion:
                    return new SentenceCompletionPlayer(_dependencies);
                case ClientTestFormatType.WordMeaning:
                    return new WordMeaningPlayer(_dependencies);
                case ClientTestFormatType.TestIntro:
                    return new TestIntro(_dependencies);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Points the current question's passage at the following question's passage. At index 1,
        /// the first compare-contrast question's passage is used instead, if one exists. In unit
        /// tests the compare-contrast ReadPassage is inserted at index 0 and a video is later
        /// inserted before it, which leaves it at index 1.
        /// </summary>
        private QuestionPlayerDependencies DetermineReadPassageDependencies(int theIndex)
        {
            if (theIndex == 1)
            {
                foreach (var question in
                    _testQuestions.Where(question => (ClientTestFormatType)Enum.Parse(typeof(ClientTestFormatType), question.Layout) ==
                                                     ClientTestFormatType.PassageComprehensionCompareContrast))
                {
                    _dependencies.TestQuestion.TestPassage = question.TestPassage;
                    return _dependencies;
                }
                _dependencies.TestQuestion.TestPassage = _testQuestions[theIndex + 1].TestPassage;
                return _dependencies;
            }
            else
            {
                _dependencies.TestQuestion.TestPassage = _testQuestions[theIndex + 1].TestPassage;
                return _dependencies;
            }
        }

        /// <summary>
        /// Adds instructional questions by test type. Front inserts run in reverse of their display
        /// order: for placement tests the syllable count introduction goes in first, so the
        /// tutorial or wraparound question inserted afterward plays before it.
        /// </summary>
        private void AddInstructionalQuestions()
        {
            switch (_testType)
            {
                case TestType.LanguagePlacement:
                case TestType.ReadingPlacement:
                case TestType.FPA_OSR_Placement:
                case TestType.ScienceReadingPlacement:
                    if (_testQuestions.Any(testQuestion => testQuestion.Layout == ClientTestFormatType.SyllableCount.ToString()))
                    {
                        if (GetActivitySpecific(SyllableCountIntroductionKey, "true") == "true")
                        {
                            _testQuestions.Insert(0, InstructionalQuestions.SyllableCountIntroductionQuestion);
                        }
                    }
                    // Splitting an empty string still gives one element, so a count of 0 or 1
                    // means at most one location has been used. Two or more comma-separated
                    // entries select the wraparound question instead of the tutorial.
                    var wraparounds = _locationManager.UsedWraparoundsString.Split(',');
                    //if on the first wraparound, give the placement test instructions
                    if (wraparounds.Count() <= 1)
                    {
                        if (GetActivitySpecific(IntroKey, "true") == "true")
                        {
                            _testQuestions.Insert(0, InstructionalQuestions.PlacementTestTutorialQuestion);
                        }
                    }
                    //else give the other instructions (dock)
                    else
                    {
                        _testQuestions.Insert(0, InstructionalQuestions.PlacementTestWraparoundQuestion);
                    }
                    break;
                case TestType.PretestPreLesson:
                case TestType.PretestPreExplore:
                    // An introduction at the front and a conclusion at the end; GetQuestionPlayer
                    // gives them the layouts of their neighbours.
                    _testQuestions.Insert(0, InstructionalQuestions.PretestIntroductionQuestion);
                    _testQuestions.Add(InstructionalQuestions.PretestConclusionQuestion);
                    break;
                case TestType.LexileTestSetOne:
                    if (_testQuestions.Any())
                    {
                        // Let's keep the questions organized in groups of 4
                        // sorting all passages together and their respective multiple 
                        // choice questions together
                        const int QUESTIONS_PER_PASSAGE = 4;
                        // The reordering happens only on a first attempt; a resumed test keeps its
                        // list order.
                        if (!_testResults.AnsweredQuestionIds.Any())
                        {
                            // Works in groups of four consecutive questions, q_begin counting the
                            // groups, so group 2 covers indices 8 to 11.
                            for (int q_begin = 0; q_begin * QUESTIONS_PER_PASSAGE < _testQuestions.Count; q_begin++)
                            {
                                // Shuffle group of 4
                                for (var i = QUESTIONS_PER_PASSAGE - 1; i > 0; i--)
                                {
                                    var randI = Random(i + 1) + q_begin * QUESTIONS_PER_PASSAGE;
                                    var temp = _testQuestions[i + q_begin * QUESTIONS_PER_PASSAGE];
                                    _testQuestions[i + q_begin * QUESTIONS_PER_PASSAGE] = _testQuestions[randI];
                                    _testQuestions[randI] = temp;
                                }

                                // Shift nonpassage questions to the back
                                for (var i = 1; i < QUESTIONS_PER_PASSAGE; i++)
                                {
                                    var q_index = i + q_begin * QUESTIONS_PER_PASSAGE;
                                    if (_testQuestions[q_index - 1].TestPassage == null &&
                                        _testQuestions[q_index].TestPassage != null)
                                    {
                                        var temp = _testQuestions[q_index];
                                        _testQuestions[q_index] = _testQuestions[q_index - 1];
                                        _testQuestions[q_index - 1] = temp;
                                        i = 0;
                                    }
                                }
                            }
                        }
                        // Returning students get the returning video and the reminder;
                        // first-timers get the first-time video, a sample feedback question and
                        // the reminder. The outro video always goes last.
                        _testQuestions.InsertRange(0, _testResults.AnsweredQuestionIds.Any()
                            ? new []
                              {
                                  InstructionalQuestions.LexileVideoQuestion("LT_returning"),
                                  InstructionalQuestions.LexileReminderQuestion
                              }
                            : new []
                              {
                                  InstructionalQuestions.LexileVideoQuestion("LT_firstTime"),
                                  InstructionalQuestions.LexileFeedbackQuestion(LexileTestsQuestionWithFeedbackPlayer.SAMPLE_QUESTION),
                                  InstructionalQuestions.LexileReminderQuestion
                              });
                        _testQuestions.Add(InstructionalQuestions.LexileVideoQuestion("LT_outro"));
                    }
                    break;
                case TestType.UnitTest:
                // ReadPassage questions are placed before the feedback question is appended, so
                // the scan only sees real questions.
                DetermineIfAndWhereReadPassageGoes();
                _testQuestions.Add(InstructionalQuestions.BlankQuestionOfType(ClientTestFormatType.TestSectionFeedback));
                var unitTest = UnitTestEnum.Posttest;
                switch (unitTest)
                {
                    case UnitTestEnum.Pretest:
                        if (_testResults.AnsweredQuestionIds.Any())
                        {
                            InstructionalQuestions.UnitTestVideoQuestion("PPT_pre_resume");
                        }
                        else
                        {
                            InstructionalQuestions.UnitTestVideoQuestion("PPT_pre_intro");
                        }
                            _testQuestions.Add(InstructionalQuestions.UnitTestVideoQuestion("PPT_pre_outro"));
                        break;
                    default:
                        // When resuming with answered questions, the resume video goes first;
                        // otherwise the intro video does. Either lands at index 0, ahead of any
                        // ReadPassage inserted at the front.
                        if (_testResults.AnsweredQuestionIds.Any())
                        {
                            //goes at the beginning
                            _testQuestions.Insert(0, InstructionalQuestions.UnitTestVideoQuestion("PPT_post_retention_resume"));
                        }
                        else
                        {
                            switch (unitTest)
                            {
                                case UnitTestEnum.Posttest:
                                    //goes at the beginning
                                    _testQuestions.Insert(0, InstructionalQuestions.UnitTestVideoQuestion("PPT_post_intro"));
                                    break;
                                default:
                                    _testQuestions.Insert(0, InstructionalQuestions.UnitTestVideoQuestion("PPT_retention_intro"));
                                    break;
                            }
                        }
                        _testQuestions.Add(InstructionalQuestions.UnitTestVideoQuestion("PPT_post_retention_outro"));
                        break;
                }
                break;
                // Blended tests get no instructional questions.
                case TestType.Blended:
                break;
                default:
                    // Any other test type throws here, and Init's catch logs the error and ends
                    // the activity.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// With any compare-contrast question present, a single ReadPassage goes at the front and
        /// nothing else is added. Otherwise each question whose layout value is strictly between 26
        /// and 31 gets a ReadPassage before it. This happens at index 0, or where the preceding
        /// question is not a ReadPassage and has a passage with different text.
        /// </summary>
        private void DetermineIfAndWhereReadPassageGoes()
        {
            bool readPassaguePresent = false;
            foreach (var question in _testQuestions)
            {
                var testQuestion = question;
                if ((ClientTestFormatType)Enum.Parse(typeof(ClientTestFormatType), testQuestion.Layout) ==
                    ClientTestFormatType.PassageComprehensionCompareContrast)
                {
                    readPassaguePresent = true;
                    _testQuestions.Insert(0, InstructionalQuestions.BlankQuestionOfType(ClientTestFormatType.ReadPassage));
                    break;
                }
            }
            if (!readPassaguePresent)
            {
                // The loop reads Count on every pass, so inserted items are walked too. After an
                // insert at or before i, the question moves to i + 1 and is reached again with a
                // ReadPassage before it, so it is not given a second one.
                for (int i = 0; i < _testQuestions.Count; i++)
                {
                    var testQuestion = _testQuestions[i];
                    var test = (ClientTestFormatType)Enum.Parse(typeof(ClientTestFormatType), testQuestion.Layout);
                    if (26 < (int)test && (int)test < 31)
                    {
                        if (i == 0)
                        {
                            _testQuestions.Insert(0, InstructionalQuestions.BlankQuestionOfType(ClientTestFormatType.ReadPassage));
                        }
                        else
                        {
                            if ((ClientTestFormatType)Enum.Parse(typeof(ClientTestFormatType), _testQuestions[i - 1].Layout) !=
                                ClientTestFormatType.ReadPassage)
                            {
                                // A preceding question without a passage gets no ReadPassage
                                // inserted between the two.
                                if (_testQuestions[i - 1].TestPassage != null && testQuestion.TestPassage.Text != _testQuestions[i - 1].TestPassage.Text)
                                {
                                    // The index found is the question's current position, i, so
                                    // the ReadPassage lands directly before it.
                                    _testQuestions.Insert(Array.IndexOf(_testQuestions.ToArray(), testQuestion), InstructionalQuestions.BlankQuestionOfType(ClientTestFormatType.ReadPassage));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates two invisible 50×50 regions on top at z-index 100. The one at (0, 550) forces a
        /// correct answer and the one at (0, 0) an incorrect one. The handlers read _currentPlayer
        /// when pressed, so they always act on the player on screen.
        /// </summary>
        private void AddSkipControls()
        {
            var correctRegion = InitializeRectangleSprite();
            correctRegion.Width = 50;
            correctRegion.Height = 50;
            correctRegion.Location = new Point(0, 550);
            correctRegion.SetColor(new Color(255, 255, 255, 0));
            correctRegion.ZIndex = 100;
            correctRegion.Pressed += (s, e) => _currentPlayer.ForceAnswer(true);

            var incorrectRegion = InitializeRectangleSprite();
            incorrectRegion.Width = 50;
            incorrectRegion.Height = 50;
            incorrectRegion.Location = new Point(0, 0);
            incorrectRegion.SetColor(new Color(255, 255, 255, 0));
            incorrectRegion.ZIndex = 100;
            incorrectRegion.Pressed += (s, e) => _currentPlayer.ForceAnswer(false);

            // The regions are active only while the protected keys manager is enabled, and the
            // Toggled handler below keeps them in step with later changes.
            if (_protectedKeysManager.IsEnabled)
            {
                correctRegion.Enable();
                incorrectRegion.Enable();
            }
            else
            {
                correctRegion.Disable();
                incorrectRegion.Disable();
            }

            _protectedKeysManager.Toggled += (s, e) =>
            {
                if (e.NewValue)
                {
                    correctRegion.Enable();
                    incorrectRegion.Enable();
                }
                else
                {
                    correctRegion.Disable();
                    incorrectRegion.Disable();
                }
            };
        }

        /// <summary>
        /// Called from ExitTest and from the skip path in LetsGo. It releases the last player, may
        /// advance the location, blanks the resume keys so the next launch starts fresh, and
        /// records which introductions were shown. In student mode it also hands the results to the
        /// next activity.
        /// </summary>
        private void ActivityEndSaveData(TestResultsManager testResults)
        {
            if (_previousPlayer != null)
            {
                _previousPlayer.DisposeVideos();
                _previousPlayer.Dispose();
                _previousPlayer = null;
            }

            // Pretests and the finale dataset do not move to a new location.
            if (!_testType.BehavesLikePretest() && DataSet != FinaleDataSetNumber)
                _locationManager.PickNextLocation();

            var data = new Dictionary<string, string>
            {
                {TestSectionInstanceKey, string.Empty},
                {QuestionsCorrectKey, string.Empty},
                {VisitedLocationsKey, _locationManager.UsedWraparoundsString}
            };

            // These flags stop the tutorial and syllable introductions from being inserted again
            // on later launches; Init reads them with a default of "true".
            if (_testQuestions != null && _testQuestions.Count > 0)
            {
                if (_testQuestions[0].GetClientLayoutEnum() == ClientTestFormatType.PlacementTestIntroduction)
                    data.Add(IntroKey, "false");

                if (_testQuestions.Any(testQuestion => testQuestion.GetClientLayoutEnum() == ClientTestFormatType.SyllableCountIntroduction))
                    data.Add(SyllableCountIntroductionKey, "false");
            }

            // Reset any results data if the hive restarts at the Finale or Growth Test Intro level
            if (DataSet == FinaleDataSetNumber || DataSet == GrowthTestIntroDataSetNumber)
            {
                // The indexer sets the intro key whether or not it was added above.
                data[VisitedLocationsKey] = string.Empty;
                data[IntroKey] = string.Empty;
            }

            SetSavedData(data);

            // Results are passed on only in student mode, and only when a results manager exists;
            // finale mode has none.
            if (IsStudentMode && _previousActivityData != null && testResults != null)
            {
                _previousActivityData.TestResults = testResults.ResultsData;
            }
        }

        // Override the base TimedOut method and explicitly timeout the 
        // current player.
        public override void TimedOut(int timedOutTimes)
        {
            // The current player decides how to handle the timeout and receives a callback that
            // runs the base activity's timeout behaviour.
            _currentPlayer.TimeOutQuestion(timedOutTimes,() => CallBaseTimeout(timedOutTimes));
        }

        /// <summary>
        /// Public wrappers that let the player callbacks run the base class behaviour for timeouts
        /// and the move-on button.
        /// </summary>
        public void CallBaseTimeout(int timedOutTimes)
        {
            base.TimedOut(timedOutTimes);
        }

        public override void OnMoveOnButton()
        {
            // The same pattern as TimedOut: the player handles the button and may invoke the base
            // behaviour through the callback.
            _currentPlayer.MoveOnButton(() => CallBaseOnMoveOnButton());
        }

        public void CallBaseOnMoveOnButton()
        {
            base.OnMoveOnButton();
        }

        public override void LetsGo()
        {
            // Ends without a skip type, so no results are recorded and only the base class runs.
            LetsGo(null);
        }

        /// <summary>
        /// With a skip type and a previous placement section, every real question is recorded as
        /// answered before the activity ends. A correct-answer skip picks the first option whose
        /// Target is true, and any other skip type picks the first option whose Target is false.
        /// The base LetsGo runs in every case.
        /// </summary>
        public override void LetsGo(SkipType? skippedType)
        {
            // Input is disabled first so nothing else can be pressed while the activity ends.
            DisableUserInput(true);
            if (skippedType != null && _previousActivityData != null && _previousActivityData.PlacementTestSection != null)
            {
                // An empty list is passed, so building this results manager removes no questions
                // from _testQuestions.
                var newResults = CreateTestResultsManager(new List<TestQuestion>(), _dateTime);
                var correct = skippedType.GetValueOrDefault() == SkipType.CorrectAnswer && skippedType != null;

                // Questions with ID "-1", such as those DoFinaleInit creates, have no options and
                // are left out.
                foreach (var q in _testQuestions.Where(q => q.TestQuestionId != "-1"))
                {
                    // Each question is recorded in the order start, add every option, pick one,
                    // end.
                    newResults.StartQuestion(q.TestQuestionId, false);
                    foreach (var opt in q.TestQuestionTestOptions)
                        newResults.AddOption(opt.TestOptionId);

                    var option = q.TestQuestionTestOptions.First(opt => opt.Target == correct);
                    newResults.PickOption(option.TestOptionId, option.Target);
                    newResults.EndQuestion();
                }
                ActivityEndSaveData(newResults);
                LoggingManager.InfoFormat("PreAndPlacementTest: Skipping test for dataset {0}, skip type: {1}", DataSet, skippedType);
            }
            base.LetsGo(skippedType);
        }
    }
}
