/*
 * Runs a sequence of rendering, animation, audio cue and video tests as a state-driven activity,
 * choosing one of several test lists from DataSet when it starts. SetupDataSet fills Tests with
 * records. State100_RunSingleTest then runs each record's actions one per interaction, followed by
 * either its verification or a wait for the Pass or Fail press or the timeout. Every path ends in
 * CurrentTestCompleted, which records the outcome, calls InterstateCleanup to dispose the test's
 * sprites and reset the shared prompt text, advances CurrentTestIndex, and re-enters the test
 * state or moves to the end state. The end state disposes the buttons and posts one overall
 * result, which passes only when every record passed. Test closures share locals captured in each
 * setup method, and fields such as TestText, TestAudio and the font loop counters, so the order of
 * tests within a dataset matters.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.ActivityFrameworkTester
{
    /// <summary>
    /// The ISprite Tester activity is used to test a variety of functionality for rendering ISprites such as Graphics, Text and Animations Sprites.<br />
    /// Prior to executing each interaction's actions, it will display a specific Instruction Text to provide context for the given action. <br />
    /// The test sequentially loops through each interaction until the FAIL or PASS ISprites are touched, or the test times out. <br />
    /// If the PASS ISprite is touched the test is saved with the result as a pass. <br />
    /// If the FAIL ISprite is touched the test is saved with the result as a fail. <br />
    /// Automated tests run their verification and are saved as passed unless the verification fails. <br />
    /// After all tests have been run, the overall result is posted and the Activity ends. <br />
    /// <br />
    /// The ActivityFrameworkTester features these "dataset" test sequences:<br />
    /// <b>Dataset 1 - ISprite Tester</b><br />
    /// * Graphics placement, movement, fading and resizing, Text and Animation tests.<br />
    /// <b>Dataset 2 - ISprite Tester - Video</b><br />
    /// * Video rendering, movement, resizing, layering and playback tests.<br />
    /// <b>Dataset 3 - ISprite Stress Tester</b><br />
    /// * Many Animations and Rectangles playing and moving at the same time.<br />
    /// <b>Dataset 4 - Cue Points</b><br />
    /// * Audio cue point events and audio sync highlighting of text.<br />
    /// <b>Dataset 5 - Text</b><br />
    /// * Logs the measured size of each character for every font family and font size.<br />
    /// </summary>
    [ProductFeature(Product.LanvaniaAndroid)]
    [AutomationActivityTest]
    public class ActivityFrameworkTester : Activity
    {
        /// <summary>
        /// Holds one test: its prompt text, the actions run one per interaction, and an optional
        /// verification. A record is automated exactly when a verification action was given.
        /// </summary>
        private class FrameworkTestRecord
        {
            #region Properties
            /// <summary>
            /// Logged when the test begins, and used as the row label when PrintResults builds the
            /// results table.
            /// </summary>
            public string Description { get; private set; }
            /// <summary>
            /// Shown in the shared Instruction text by CommonTestInitialization when the record
            /// becomes the current test.
            /// </summary>
            public string Instruction { get; private set; }
            /// <summary>
            /// Set only by CurrentTestCompleted. A record still false here is reported as "Did not
            /// run" in the results table.
            /// </summary>
            public bool Run;
            /// <summary>
            /// Starts false and stays false for any test that never completes, so an unrun test
            /// counts as a failure in LetsGo.
            /// </summary>
            public bool Passed;
            /// <summary>
            /// Lets the results table tell a timeout apart from a Fail press or a thrown
            /// verification failure, since Passed is false in all three.
            /// </summary>
            public bool TimedOut;

            /// <summary>
            /// Chosen once in the constructor. State100 reads it after the last action to decide
            /// between invoking verification and repeating the interaction until a button or the
            /// timeout ends the test.
            /// </summary>
            public bool IsAutomated;
            /// <summary>
            /// The list passed by the dataset setup is kept as is, so the enable step State100
            /// appends at initialisation is added to this same list and grows it by one each time
            /// the record is initialised.
            /// </summary>
            public readonly List<Action> InteractionActions;
            /// <summary>
            /// Runs once, on the interaction after every action including the appended enable step.
            /// Throwing FrameworkTestFailedException from it marks the test failed, and returning
            /// normally marks it passed.
            /// </summary>
            public readonly Action VerificationAction;
            /// <summary>
            /// Only ever set to false in the constructor shown. When true, State100 does not
            /// complete the test after verification, so something else must call
            /// CurrentTestCompleted.
            /// </summary>
            public bool VerificationIsAsync;
            #endregion

            /// <summary>
            /// The asyncVerificationComplete argument is accepted but not stored.
            /// </summary>
            public FrameworkTestRecord(string description, string instruction, List<Action> actions, Action verificationAction = null, Action asyncVerificationComplete = null)
            {
                Description = description;
                Instruction = instruction;
                // No copy is made here, so the list built inline by the dataset setup method is
                // the list State100 later appends to.
                InteractionActions = actions;
                IsAutomated = verificationAction != null;
                VerificationAction = verificationAction;
                VerificationIsAsync = false;
            }
            
        }

        /// <summary>
        /// Thrown by actions and verifications to mark a test as failed. State100 catches only this
        /// type, so any other exception propagates out of the state.
        /// </summary>
        private class FrameworkTestFailedException : Exception
        {
            public FrameworkTestFailedException() : base()
            {
            }

            /// <summary>
            /// The message is what State100 writes to the error log after the "Test FAILED due to
            /// Product exception" prefix.
            /// </summary>
            public FrameworkTestFailedException(string message) : base(message)
            {
            }


            public FrameworkTestFailedException(string message, Exception e) : base(message, e)
            {
            }
        }

        #region Private Members        
        /// <summary>
        /// Full-screen graphic created in State1. The first dataset 1 test checks that it sits at
        /// (0,0) with size 800x600.
        /// </summary>
        private IGraphic Background;
        /// <summary>
        /// Reassigned by the first action of each graphic test. The previous instance has already
        /// been disposed through SpritesToBeCleanedUp when the earlier test ended.
        /// </summary>
        private IGraphic TestIGraphic;
        /// <summary>
        /// Parent rectangle for the parent and child tests, recreated by each test's first action
        /// and registered for disposal alongside its child graphic.
        /// </summary>
        private IRectangleSprite RectSprite;
        private IAudio TestAudio;
        /// <summary>
        /// Shared by the cue point and font measurement tests. Cue handlers read this field when
        /// they fire, so they act on whatever text object it holds at that moment.
        /// </summary>
        private IText TestText;
        /// <summary>
        /// Reassigned by each animation test and by the fallback dataset. The speed and resize
        /// tests read it in their verification, after their own actions have replaced it.
        /// </summary>
        private IAnimation TestAnimation;
        /// <summary>
        /// Reassigned by each video test's first action. Verification reads the instance created by
        /// that same test.
        /// </summary>
        private IVideo _testVideo;
        /// <summary>
        /// Created once in State1 and reused as the prompt for every test. Tests in dataset 1
        /// deliberately change its colour, size and width to check those properties.
        /// </summary>
        private IText Instruction;
        /// <summary>
        /// Pressing it ends the current test as passed. It is grayed at each test start and
        /// ungrayed by the enable step.
        /// </summary>
        private IText PassButton;
        /// <summary>
        /// Pressing it ends the current test as failed without marking a timeout.
        /// </summary>
        private IText FailButton;
        /// <summary>
        /// Shows the index of the running test. It is created with placeholder text that
        /// CommonTestInitialization replaces.
        /// </summary>
        private IText CurrentTestLabel;

        /// <summary>
        /// Attached in the constructor, then used at the end to post the overall result and to hand
        /// control back after LetsGo.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the activity dependencies. Used for test start messages, failure reasons,
        /// animation frame warnings and the font measurements of dataset 5.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Built fresh by SetupDataSet from the DataSet value. CurrentTestIndex walks it from
        /// StartTest up to Count, and Count is the end condition.
        /// </summary>
        private List<FrameworkTestRecord> Tests;
        /// <summary>
        /// Index into Tests of the running test. It reaches Tests.Count once the last test
        /// completes, which is what sends the state machine to END_STATE.
        /// </summary>
        private int CurrentTestIndex;
        /// <summary>
        /// Copied into CurrentTestIndex at State1 interaction 2. Its default and every value
        /// assigned here are 0, so a run starts at the first record.
        /// </summary>
        private int StartTest = 0;

        /// <summary>
        /// Test actions register each sprite they create here so InterstateCleanup can dispose it
        /// when the test ends, whether it passed, failed or timed out.
        /// </summary>
        private List<ISprite> SpritesToBeCleanedUp;
        /// <summary>
        /// Recreated by SetupDataSet and cleared between tests. Cue point tests add both single
        /// clips and the clips inside audio sequences.
        /// </summary>
        private List<IAudio> AudiosToBeCleanedUp;

        /// <summary>
        /// Squares for the stress move and bounce tests. Created with the field and not recreated
        /// by SetupDataSet, so the bounce test clears it before reusing indices 0..15.
        /// </summary>
        private List<IRectangleSprite> listRectSprite = new List<IRectangleSprite>();
        /// <summary>
        /// Filled by the stress animation test. Its indices line up with the per-animation frame
        /// lists captured in that test.
        /// </summary>
        private List<IAnimation> _listTestAnimation = new List<IAnimation>();
        
        /// <summary>
        /// Created in State1 with TimeoutTimerEventHandler attached. It is stopped at cleanup and
        /// at test initialisation, and started only by the enable step.
        /// </summary>
        private IActivityTimer TimeoutTimer;
        /// <summary>
        /// Used only by the two automatic highlighter tests in dataset 4, which hand it an audio
        /// sequence and the text to highlight.
        /// </summary>
        private IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;

        /// <summary>
        /// Null between tests. State100 sets it from Tests[CurrentTestIndex] at initialisation, and
        /// it is the record that CurrentTestCompleted writes the outcome into.
        /// </summary>
        FrameworkTestRecord CurrentTestRecord;

        /// <summary>
        /// Root layer of the results table, created by PrintResults at ZIndex 100 and 800x600 in
        /// size.
        /// </summary>
        IRectangleSprite ResultBackground;
        /// <summary>
        /// White strip over the top 100 px, created as a child of the result background.
        /// </summary>
        IRectangleSprite ResultTopBlocker;
        IRectangleSprite ResultBottomBlocker;
        /// <summary>
        /// Tall strip that holds the result rows and moves with drags. Its press handlers update
        /// ScrollDragPoint.
        /// </summary>
        IRectangleSprite ResultScroller;
        /// <summary>
        /// Last press position on the scroller. Both press handlers update it, so each move applies
        /// only the delta since the previous event.
        /// </summary>
        Point ScrollDragPoint;

        /// <summary>
        /// State ids used by the state machine. TEST_STATE is re-entered once per test.
        /// </summary>
        const int END_STATE = 4000;
        const int TEST_STATE = 100;

        /// <summary>
        /// Bounds for the font measurement loop in dataset 5. Font families run 0..11, characters
        /// run over the printable ASCII range 33..126, and font sizes run 8..72.
        /// </summary>
        const int LastFontFamily = 11;
        const int StartCharacter = 33;
        const int EndCharacter = 126;
        const int StartFontSize = 8;
        const int EndFontSize = 72;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ActivityFrameworkTester(ActivityDependencies dependencies, IAutomation auto, IAudioSyncHighlighterFactory audioSyncHighligherFactory) : base(dependencies)
        {
            // SetupAutomation is called from the constructor, so the harness is attached before
            // any state runs.
            _automation = auto;
            // The logger comes from the activity dependencies rather than from a separate
            // constructor argument.
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, false);
            // Stored for later use. No highlighter is created until a dataset 4 test's first
            // action asks for one.
            _audioSyncHighlighterFactory = audioSyncHighligherFactory;
        }

        /// <summary>
        /// First State - Setting up the activities mandatory graphics
        /// </summary>
        [State(1)]
        public void State1_SetupAndBGTest()
        {
            // Interaction 0 creates the dataset and the shared sprites, and 1 positions them.
            // Interaction 2 clears any test state and enters the first test. Any later interaction
            // just waits.
            switch (StateManager.Interaction)
            {
                case 0:
                    // This must run before the sprites are created, because it allocates the
                    // cleanup lists that InterstateCleanup iterates at interaction 2.
                    SetupDataSet();
                    // The shared sprites are created in interaction 0 and positioned in
                    // interaction 1, so nothing is placed before every object exists.
                    Background = InitializeGraphic("Background");
                    Instruction = InitializeText("InstructionText");
                    PassButton = InitializeText("Pass");
                    // Each handler is subscribed once here. Later tests gray, disable or re-enable
                    // the buttons, but no shown code unsubscribes them.
                    PassButton.Pressed += PassButtonPressed;
                    // Enabled here, though the first test's initialisation grays them until its
                    // enable step runs.
                    PassButton.Enable();

                    FailButton = InitializeText("Fail");
                    FailButton.Pressed += FailButtonPressed;
                    FailButton.Enable();

                    // Placeholder text. CommonTestInitialization replaces it with "Current Test:
                    // n" at each test start.
                    CurrentTestLabel = InitializeText("CurrentTestIndex: 0");
                    // Per-test timeout of 15000 ms. It is only started by
                    // EnableTestResponseAndStartTimer, so scripted actions run before the clock
                    // starts. Firing it records the test as failed and timed out.
                    TimeoutTimer = InitializeActivityTimer(15000, TimeoutTimerEventHandler);

                    break;
                // Layout happens one interaction after creation. The Instruction position of
                // (100,0) and width of 600 set here are what the dataset 1 instruction test and
                // InterstateCleanup's width reset expect.
                case 1:
                    Background.Location = new Point(0, 0);

                    Instruction.Location = new Point(100, 0);
                    Instruction.Width = 600;

                    // Pass sits at (300,100) and Fail at (400,100), side by side under the prompt.
                    PassButton.Location = new Point(300, 100);
                    FailButton.Location = new Point(400, 100);

                    // The test counter is placed at (600,500), near the lower right of the 800x600
                    // screen.
                    CurrentTestLabel.Location = new Point(600, 500);
                    break;
                case 2:
                    // Resets the timer, input and instruction text, so the first test starts from
                    // the same baseline as every later test.
                    InterstateCleanup();
                    // The run starts at StartTest, which is 0 for every dataset shown.
                    CurrentTestIndex = StartTest;
                    // Hands control to the test state. The state's initialisation block then picks
                    // up Tests[CurrentTestIndex].
                    StateManager.GoToState(TEST_STATE);
                    break;
                // Any interaction of state 1 beyond 2 just idles.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A Fail press records the test as failed, not timed out, and moves on.
        /// </summary>
        private void FailButtonPressed(object sender, PressEventArgs e)
        {
            CurrentTestCompleted(false,false);
        }

        /// <summary>
        /// A Pass press records the test as passed, and it is the only way a manual test can pass.
        /// </summary>
        private void PassButtonPressed(object sender, PressEventArgs e)
        {
            CurrentTestCompleted(true, false);
        }

        /// <summary>
        /// The timer only runs after the enable step has started it, so a timeout fails the test
        /// and sets TimedOut for the results table.
        /// </summary>
        private void TimeoutTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            CurrentTestCompleted(false, true);
        }

        /// <summary>
        /// Single exit point for a test, shared by the Pass button, the Fail button, the timeout
        /// and automated verification. Order matters: the result is recorded first, then sprites
        /// are cleaned up, then the index advances. Only after that does the state branch to the
        /// next test or to the end.
        /// </summary>
        private void CurrentTestCompleted(bool passed, bool timedOut)
        {
            // Guards against a late press or timer event arriving after the last test has already
            // advanced the index.
            if (Tests.Count > CurrentTestIndex)
            {
                // The record object is shared with the Tests list, so this write is what LetsGo
                // and PrintResults later read.
                CurrentTestRecord.Passed = passed;
                CurrentTestRecord.Run = true;
                CurrentTestRecord.TimedOut = timedOut;
            }

            // Cleanup happens before the index advances, so it disposes the sprites of the test
            // that just ended and clears CurrentTestRecord.
            InterstateCleanup();
            // The index advances even when the result could not be recorded, so a stray event
            // still moves toward END_STATE and never repeats a test.
            CurrentTestIndex++;

            // Example: with 3 tests, completing index 2 makes the index 3. Since 3 is not less
            // than 3, control goes to END_STATE.
            if (Tests.Count > CurrentTestIndex)
            {
                // Re-entering the test state works because cleanup has cleared TestInitialized, so
                // the initialisation block takes up the next record.
                StateManager.GoToState(TEST_STATE);
            }
            else 
            {
                // Tests after the current one are not reached in this case, but the end state
                // still posts a result over the whole list.
                StateManager.GoToState(END_STATE);
            }
        }
        /// <summary>
        /// True between CommonTestInitialization and the next InterstateCleanup. It keeps a test
        /// from being re-initialised on every re-entry of State100.
        /// </summary>
        bool TestInitialized = false;

        [State(TEST_STATE)]
        public void State100_RunSingleTest()
        {
            // This block runs once per test, on the first entry after cleanup.
            if (!TestInitialized && CurrentTestIndex >= 0 && CurrentTestIndex < Tests.Count)
            {
                // DataSet is logged with the index because the same index refers to a different
                // test in each dataset.
                _logger.Info("Beginning Framework Test " + CurrentTestIndex + " of Dataset " + DataSet, false);
                // The record becomes current only here, so dispatch below has nothing to run until
                // a test has been initialised.
                CurrentTestRecord = Tests[CurrentTestIndex];
                _logger.Info("Description: "+CurrentTestRecord.Description, false);
                // Grays the buttons, stops the timer and shows this record's prompt before any of
                // its actions run.
                CommonTestInitialization(CurrentTestRecord.Instruction);
                // Appended here rather than in the dataset, so the Pass and Fail buttons and the
                // timeout become live only after every scripted action has run. For an automated
                // test, verification therefore runs one interaction after this step.
                CurrentTestRecord.InteractionActions.Add(EnableTestResponseAndStartTimer);
            }

            // The current interaction number selects which action to run. Once the number passes
            // the end of the list, the test switches to verification or to waiting.
            if (StateManager.Interaction > -1 && CurrentTestRecord != null)
            {
                // Example: a record with two actions plus the appended enable step has Count 3.
                // Interactions 0..2 run actions, and interaction 3 moves on to verification or
                // waiting.
                if (CurrentTestRecord.InteractionActions.Count > StateManager.Interaction)
                {
                    // Only FrameworkTestFailedException is caught, so an action that throws any
                    // other exception leaves the test incomplete and propagates out of the state.
                    try
                    {
                        // An action may call RepeatInteraction, GoToInteraction or WaitFor itself
                        // to loop, jump or pause. Without one of these, the next interaction runs
                        // the next action.
                        CurrentTestRecord.InteractionActions[StateManager.Interaction].Invoke();
                    }
                    catch (FrameworkTestFailedException e)
                    {
                        // After this call, cleanup has cleared CurrentTestRecord. The remaining
                        // actions and the verification of this test are skipped.
                        _logger.Error("Test FAILED due to Product exception : " + e.Message);
                        CurrentTestCompleted(false, false);
                    }
                }
                else
                {
                    // Automated tests verify and complete themselves. If verification throws
                    // nothing, the test passes.
                    if (CurrentTestRecord.IsAutomated)
                    {
                        try{
                            // VerificationAction is non-null here because IsAutomated was derived
                            // from it in the constructor.
                            CurrentTestRecord.VerificationAction.Invoke();
                            if(!CurrentTestRecord.VerificationIsAsync)
                                CurrentTestCompleted(true, false);
                        }
                        catch (FrameworkTestFailedException e)
                        {
                            _logger.Error("Test FAILED due to Product exception : " + e.Message);
                            // A verification failure goes through the same exit as a Fail press,
                            // so the record ends with Passed false and TimedOut false.
                            CurrentTestCompleted(false, false);
                        }
                    }
                    else
                    {
                        // A manual test idles here until Pass, Fail or the timeout calls
                        // CurrentTestCompleted.
                        StateManager.RepeatInteraction();
                    }
                }
            }
        }

        /// <summary>
        /// Stops the test and resets art
        /// </summary>
        public void InterstateCleanup()
        {
            // Stops the current test and restores shared state that tests are allowed to change.
            // The timer is stopped first so it cannot fire into the next test.
            TimeoutTimer.Stop();
            // Input stays off until the enable step of the next test turns it back on, so presses
            // between tests are not taken.
            UserInput.Disable();
            // The prompt is blanked so no stale instruction shows between tests. The next test's
            // initialisation sets its own text.
            Instruction.SetText("");
            // Several tests mutate the shared Instruction text. Each of these lines restores the
            // baseline that later tests and their checks assume.
            Instruction.Width = 600; //Test 1 relies on this default of 600 for IText widths - reset it
            Instruction.SetColor(0,0,0,255); //left the color at Red at the end of Test 3 - reset it
            Instruction.FontSize = 24;//left too big at the end of Test 5 - reset it
            Instruction.WordWrap = true;//more word wrap flicking

            // Clearing this flag is what lets State100 initialise the next record on its next
            // entry.
            TestInitialized = false;
            // Only sprites are disposed here. AudiosToBeCleanedUp is cleared but the audio objects
            // themselves are not disposed in this method.
            foreach (ISprite sprite in SpritesToBeCleanedUp)
                sprite.Dispose();

            // Clearing after disposal stops a later cleanup from disposing the same sprites again.
            SpritesToBeCleanedUp.Clear();
            AudiosToBeCleanedUp.Clear();
            // Clearing the record makes State100 skip action dispatch until the next test has been
            // initialised.
            CurrentTestRecord = null;
        }
        
        /// <summary>
        /// Common code for all filters that need to setup the IText and disable the buttons for the test. 
        /// </summary>
        /// <param name="instruction"></param>
        public void CommonTestInitialization(string instruction)
        {
            // Stopping here means the countdown begins only when the enable step starts it, after
            // all scripted actions.
            TimeoutTimer.Stop();
            // The buttons are grayed rather than disabled. The enable step both ungrays and
            // enables them, which also undoes a Disable done by a test's first action.
            PassButton.Gray();
            FailButton.Gray();
            Instruction.SetText(instruction);
            // The label shows the zero-based index, so the first test reads "Current Test: 0".
            CurrentTestLabel.SetText("Current Test: " + CurrentTestIndex);
            TestInitialized = true;
        }

        /// <summary>
        /// Common code for all filters that need to setup the tester components.
        /// </summary>
        public void EnableTestResponseAndStartTimer()
        {
            // Restores the input that InterstateCleanup turned off, so presses on the buttons can
            // reach their handlers.
            UserInput.Enable();
            PassButton.Ungray();
            FailButton.Ungray();
            // Enable is called as well as Ungray, since the font and fallback tests disable the
            // buttons in their first action.
            PassButton.Enable();
            FailButton.Enable();
            // Starting the timer last means manual tests are timed only from the moment their
            // response buttons become usable.
            TimeoutTimer.Start();
        }

        public override void LetsGo()
        {
            // The parameterless overload forwards with no skip type, so both entry points share
            // the single posting path below.
            LetsGo(null);
        }

        /// <summary>
        /// Shared with State4000_End, so button disposal and result posting happen on a single pass
        /// only.
        /// </summary>
        private bool _resultPosted = false;
        /// <summary>
        /// The final result is posted at most once, even if LetsGo is reached again. The overall
        /// result passes only if every record has Passed set. A test that never ran has Passed
        /// false, so it fails the whole run.
        /// </summary>
        public override void LetsGo(SkipType? skippedType)
        {
            if (!_resultPosted)
            {
                bool result = true;
                // The loop checks every record, including those never reached. An empty Tests list
                // leaves the result true.
                foreach (FrameworkTestRecord t in Tests)
                {
                    if (t.Passed == false)
                        result = false;
                }
                // The overall result is posted before control is handed back below.
                _automation.PostFinalResult(result);
                _resultPosted = true;
            }
            // Hands control back to the automation harness on every call, whether or not the
            // result was just posted.
            _automation.LetsGo(this);
        }

        [State(END_STATE)]
        public void State4000_End()
        {
            // Interaction 0 does all the ending work, and later interactions idle.
            switch (StateManager.Interaction)
            {
                case 0:
                    // The buttons are disposed only on the first pass, before the result is
                    // posted. A repeated entry does not dispose them twice.
                    if (!_resultPosted)
                    {
                        // Both buttons are disposed here rather than in InterstateCleanup, because
                        // they are shared by every test.
                        PassButton.Dispose();
                        FailButton.Dispose();
                    }
                    // Goes through the parameterless overload, which posts the result once and
                    // then returns control to the automation harness.
                    LetsGo();
                    break;
                // Any later interaction of the end state idles, so the state stays put while the
                // harness takes over.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        /// <summary>
        /// Builds a scrollable results table. The white background spans 800x600, and the top and
        /// bottom 100 px are covered by blockers so that rows scroll only within the middle band.
        /// </summary>
        private void PrintResults()
        {
            // Both column lists are recreated on each call, and each holds the text sprites
            // created for its rows.
            ResultDescriptionColumn = new List<IText>();
            ResultOutcomeColumn = new List<IText>();
            
            // Row pitch in pixels, used vertically despite the name. Row n sits at y = n*30 inside
            // the scroller, so the 2400 px scroller holds 80 rows.
            const int Xspacing = 30;
            // The root rectangle covers the whole 800x600 screen at ZIndex 100. The blockers and
            // the scroller below are created with it passed in.
            ResultBackground = Factory.RectangleFactory.Create();
            ResultBackground.Width = 800;
            ResultBackground.Height = 600;
            ResultBackground.ZIndex = 100;
            ResultBackground.SetColor(new Color(255, 255, 255));
            ResultBackground.Location = new Point(0, 0);

            // The top blocker hides rows dragged above the visible band, which runs from y=100 to
            // y=500.
            ResultTopBlocker = Factory.RectangleFactory.Create(ResultBackground);
            ResultTopBlocker.Width = 800;
            ResultTopBlocker.Height = 100;
            // The blockers use ZIndex 10, above the scroller's 5, so rows dragged into the top or
            // bottom band are hidden.
            ResultTopBlocker.ZIndex = 10;
            ResultTopBlocker.SetColor(new Color(255, 255, 255));
            ResultTopBlocker.Location = new Point(0, 0);

            // The bottom blocker starts at y=500 and covers up to 600.
            ResultBottomBlocker = Factory.RectangleFactory.Create(ResultBackground);
            ResultBottomBlocker.Width = 800;
            ResultBottomBlocker.Height = 100;
            ResultBottomBlocker.ZIndex = 10;
            ResultBottomBlocker.SetColor(new Color(255, 255, 255));
            ResultBottomBlocker.Location = new Point(0, 500);

            // The scroller starts at y=100, just below the top blocker, so the first row is
            // visible at once.
            ResultScroller = Factory.RectangleFactory.Create(ResultBackground);
            ResultScroller.Width = 800;
            ResultScroller.Height = 2400;
            ResultScroller.ZIndex = 5;
            ResultScroller.SetColor(new Color(255, 255, 255));
            ResultScroller.Location = new Point(0, 100);
            // The scroller is enabled so it receives the press events wired on the next lines,
            // which drive the dragging.
            ResultScroller.Enable();
            ResultScroller.PressBegan += ResultScroller_PressBegan;
            ResultScroller.PressMoved += ResultScroller_PressMoved;

            // Row counter used to space the rows. It advances once per test, whether or not the
            // test ran.
            int currentY = 0;
            foreach (var test in Tests)
            {
                // Example: the fourth test, with currentY 3, gets y=90 in the scroller for both
                // its description and its outcome.
                var descPoint = new Point(0, currentY*Xspacing);
                // Outcomes start at x=600, to the right of the description column.
                var outPoint = new Point(600, currentY*Xspacing);

                // The default applies when Run is false, meaning CurrentTestCompleted never
                // recorded this test.
                var outcome = "Did not run";
                if (test.Run)
                {
                    // A test that did not run reports "Did not run". Otherwise it reports Passed,
                    // or TimeOut when the timeout ended it, or Failed.
                    outcome = test.Passed ? "Passed" : (test.TimedOut ? "TimeOut" : "Failed");
                }
                // The automated suffix is added whatever the outcome, for example
                // "Passed(Automated)" or "Did not run(Automated)".
                if (test.IsAutomated)
                    outcome += "(Automated)";

                ResultDescriptionColumn.Add(InitializeText(test.Description, 600, Xspacing, descPoint, ResultScroller,20,0,0,0,false));
                // Outcome text is green when the test passed and red otherwise, including tests
                // that did not run.
                ResultOutcomeColumn.Add(InitializeText(outcome, 200, Xspacing, outPoint, ResultScroller, 20, test.Passed?0:255, test.Passed?255:0, 0,false));
                // The next row goes 30 px lower.
                currentY++;
            }

            // The shared prompt becomes the results heading.
            Instruction.SetText("End of ISprite Test Activity. Results:");
            // Raised above the result layers, which go up to ZIndex 100, so the heading stays
            // visible.
            Instruction.ZIndex = 999;
            // The label shows the total count rather than an index.
            CurrentTestLabel.SetText("Total Tests: " + Tests.Count);
            CurrentTestLabel.ZIndex = 999;
        }

        private void ResultScroller_PressBegan(object sender, PressEventArgs e)
        {
            // Records where the drag began, so the first move has a reference point.
            ScrollDragPoint = e.Point;
        }

        /// <summary>
        /// Moves the scroller by the drag delta since the last event. For example, dragging from
        /// y=300 to y=280 gives yDiff 20 and moves the scroller up 20 px. The reference point is
        /// updated each time, so deltas do not accumulate.
        /// </summary>
        private void ResultScroller_PressMoved(object sender, PressEventArgs e)
        {
            Point newPoint = e.Point;
            int yDiff = (int) (ScrollDragPoint.Y - newPoint.Y);
            ResultScroller.Location = new Point(0, ResultScroller.Location.Y - yDiff);
            ScrollDragPoint = newPoint;
        }

        /// <summary>
        /// Description texts of the results table, one per test in Tests order.
        /// </summary>
        private List<IText> ResultDescriptionColumn;
        /// <summary>
        /// Outcome texts of the results table, index-aligned with the description column.
        /// </summary>
        private List<IText> ResultOutcomeColumn;

        /// <summary>
        /// The lists are recreated here, so repeated setup never carries sprites or records over.
        /// Any DataSet value outside 1..5 falls through to the default test.
        /// </summary>
        private void SetupDataSet()
        {
            SpritesToBeCleanedUp = new List<ISprite>();
            AudiosToBeCleanedUp = new List<IAudio>();
            Tests = new List<FrameworkTestRecord>();

            // Each case only adds records. The lists were emptied on the lines above, so records
            // never mix between datasets.
            switch (DataSet)
            {
                case 1:
                    SetUpSpriteTestRecords();
                    break;
                case 2:
                    SetUpVideoTestRecords();
                    break;
                case 3:
                    SetUpSpriteStressTestRecords();
                    break;
                case 4:
                    SetUpCuePointTests();
                    break;
                case 5:
                    SetUpTextTests();
                    break;
                default:
                    SetUpMagicWordTest();
                    break;
            }
        }

        /// <summary>
        /// The expected and actual lists are captured by the closures of every test in this
        /// dataset. Each test clears or replaces them at its first action, before any cue can fire.
        /// </summary>
        private void SetUpCuePointTests()
        {
            // Cue names from the audio are compared lowercased against these. Order and count must
            // both match exactly.
            var expectedCueNames = new[] { "dragon", "is", "ready", "for", "adventure" };
            // The verification closures read this variable, not a fixed list, so they see the new
            // list each formatted-text test assigns to it.
            var expectedFormattedText = new List<string>();
            // Filled by the cue handlers of the first two tests and cleared at the start of each,
            // so the count check sees only that test's cues.
            var actualCueNames = new List<string>();
            // Cleared at the start of each formatted-text test. The handlers of the running test
            // append to it.
            var actualFormattedText = new List<string>();

            // Captured by both the setup action and the play action, so the sequence built in a
            // test's first action is the one played in its second.
            AudioSequence testAudioSequence = null;
            // Holds the second clip of the reversed-order tests, so each of those tests can attach
            // handlers to both clips before building the sequence.
            IAudio testAudio2 = null;

            // Automated. The audio plays, each cue writes its word into TestText and is recorded,
            // and verification compares the recorded names with the five expected words.
            Tests.Add(new FrameworkTestRecord("Cue Points events get raised",
                "Do you hear the audio say \"Dragon is ready for adventure\" and see a text object show the words?",
                new List<Action>()
                {
                    () =>
                    {
                        // Cleared because the list is captured by every cue test in this dataset.
                        actualCueNames.Clear();
                        // The handler attached next is what records cues. The audio is registered
                        // for cleanup after the text is created.
                        TestAudio = InitializeAudio("CueTest", AudioType.Sfx, AudioRequirement.Required, true);
                        // The handler reads the TestText field when a cue fires. TestText is
                        // assigned just below, before playback starts in the next interaction.
                        TestAudio.CuePointReached += (s, e) =>
                        {
                            // Each cue replaces the whole text with its own word, so only the
                            // latest word shows.
                            TestText.SetText(e.Text);
                            // The name is recorded as raised and lowercased only when compared.
                            actualCueNames.Add(e.Text);
                        };
                        // Starts empty and fills with the first cue word.
                        TestText = InitializeText("");
                        // Placed at (400,300), near the screen centre.
                        TestText.Location = new Point(400, 300);

                        // Registered so cleanup clears it from the list at the end of the test.
                        AudiosToBeCleanedUp.Add(TestAudio);
                        SpritesToBeCleanedUp.Add(TestText);
                    },
                    () => StateManager.WaitFor(AudioManager.Play(TestAudio))
                },
                () =>
                {
                    // If no cue fired, this count check fails the test.
                    if (!(actualCueNames.Count == expectedCueNames.Length)) 
                    {
                        throw new FrameworkTestFailedException(
                            $"**AUTOMATION TEST FAILED** - actual cue point names length doesn't match expected. Expected Count {expectedCueNames.Length}. Actual Count {actualCueNames.Count}");
                    }
                    // Example: "Dragon" from the audio becomes "dragon" and matches expected index
                    // 0.
                    for (int i = 0; i < actualCueNames.Count; i++)
                    {
                        if (actualCueNames[i].ToLower() != expectedCueNames[i])
                        {
                            throw new FrameworkTestFailedException(
                                $"**AUTOMATION TEST FAILED** - Cue Point name from raised event doesn't match on cue {i}. Expected \"{expectedCueNames[i]}\". Actual \"{actualCueNames[i]}\".");
                        }
                    }
                }
            ));

            // Same cue checks as the first test, but each cue highlights its word in a fixed
            // sentence instead of replacing the text.
            Tests.Add(new FrameworkTestRecord("Cue Points work for highlighting",
                "Does the audio sync highlight?",
                new List<Action>()
                {
                    () =>
                    {
                        // Cleared again because the previous test left its five names in this
                        // list.
                        actualCueNames.Clear();
                        // A new CueTest audio object is created for this test rather than reusing
                        // the previous one.
                        TestAudio = InitializeAudio("CueTest", AudioType.Sfx, AudioRequirement.Required, true);
                        TestAudio.CuePointReached += (s, e) =>
                        {
                            // Removing the previous highlight first means only the current cue's
                            // word is highlighted.
                            TestText.UnHighlightAllText();
                            TestText.HighlightText(e.Text, 1, false, true, true);
                            // The verification checks only the recorded names, while the highlight
                            // itself is left for the operator to judge.
                            actualCueNames.Add(e.Text);
                        };
                        // Highlighting looks up words in this text by the cue name, so the text
                        // must contain each cue word.
                        TestText = InitializeText("Dragon is ready for adventure.");
                        // Moved left to (200,300) compared with the first test, since the full
                        // sentence is longer than a single word.
                        TestText.Location = new Point(200, 300);

                        AudiosToBeCleanedUp.Add(TestAudio);
                        // Registered so the text object is disposed when this test ends.
                        SpritesToBeCleanedUp.Add(TestText);
                    },
                    () => StateManager.WaitFor(AudioManager.Play(TestAudio)),
                    () => TestText.UnHighlightAllText()
                },
                () =>
                {
                    if (!(actualCueNames.Count == expectedCueNames.Length)) 
                    {
                        throw new FrameworkTestFailedException(
                            $"**AUTOMATION TEST FAILED** - actual cue point names length doesn't match expected. Expected Count {expectedCueNames.Length}. Actual Count {actualCueNames.Count}");
                    }
                    for (int i = 0; i < actualCueNames.Count; i++)
                    {
                        if (actualCueNames[i].ToLower() != expectedCueNames[i])
                        {
                            throw new FrameworkTestFailedException(
                                $"**AUTOMATION TEST FAILED** - Cue Point name from raised event doesn't match on cue {i}. Expected \"{expectedCueNames[i]}\". Actual \"{actualCueNames[i]}\".");
                        }
                    }
                }
            ));

            // Automated. Each cue across two chained clips highlights its word, and the markup
            // after each cue is compared with eight expected strings.
            Tests.Add(new FrameworkTestRecord("Audio Sequence sync highlight text",
                "Does the text sync highlight with the audio?",
                new List<Action>()
                {
                    () =>
                    {
                        // Both clips' words appear in this one sentence, so cues from either clip
                        // find their word.
                        TestText = InitializeText("Dragon is ready for adventure. We're moving today.");
                        TestText.Location = new Point(200, 300);
                        // Cleared first, then the expected variable is replaced just below. The
                        // actual list stays the same cleared object, which the handlers append to.
                        expectedFormattedText.Clear();
                        actualFormattedText.Clear();

                        // Built after TestText exists, because the expected markup embeds that
                        // text object's own highlight colour. Each entry is the markup after one
                        // cue, and entries are in playback order across both clips of the
                        // sequence.
                        expectedFormattedText = new List<string>()
                        {
                            $"<color={TestText.GetHighlightColor().ToHexColor()}>Dragon</color> is ready for adventure. We're moving today.",
                            $"Dragon <color={TestText.GetHighlightColor().ToHexColor()}>is</color> ready for adventure. We're moving today.",
                            $"Dragon is <color={TestText.GetHighlightColor().ToHexColor()}>ready</color> for adventure. We're moving today.",
                            $"Dragon is ready <color={TestText.GetHighlightColor().ToHexColor()}>for</color> adventure. We're moving today.",
                            $"Dragon is ready for <color={TestText.GetHighlightColor().ToHexColor()}>adventure</color>. We're moving today.",
                            $"Dragon is ready for adventure. <color={TestText.GetHighlightColor().ToHexColor()}>We're</color> moving today.",
                            $"Dragon is ready for adventure. We're <color={TestText.GetHighlightColor().ToHexColor()}>moving</color> today.",
                            $"Dragon is ready for adventure. We're moving <color={TestText.GetHighlightColor().ToHexColor()}>today</color>.",
                        };

                        // CueTest plays first and CueTestWithApostrophe second, so the first five
                        // expected entries belong to the first clip.
                        testAudioSequence = InitializeAudioSequence(
                            InitializeAudio("CueTest", AudioType.Sfx, AudioRequirement.Required, true), 
                            InitializeAudio("CueTestWithApostrophe", AudioType.Sfx, AudioRequirement.Required, true));

                        // Handlers are attached through the sequence's Audios list, so they cover
                        // exactly the clips the sequence will play.
                        for (int i = 0; i < testAudioSequence.Audios.Count; i++)
                        {
                            var audio = testAudioSequence.Audios[i];
                            // Each handler clears the old highlight, highlights the cue word, then
                            // snapshots the markup.
                            audio.CuePointReached += (s, e) =>
                            {
                                TestText.UnHighlightAllText();
                                // The occurrence index stays 1 for every cue.
                                int index = 1;
                                // Occurrence index 1 is passed to HighlightText. Each cue word
                                // appears once in the sentence.
                                TestText.HighlightText(e.Text, index, true, true, true);
                                // Records the text returned by GetTextMeshText(true) after each
                                // highlight, giving one entry per cue.
                                actualFormattedText.Add(TestText.GetTextMeshText(true));
                            };
                            // Every clip in the sequence gets its own handler, so cues from both
                            // clips land in the same list in play order.
                            AudiosToBeCleanedUp.Add(testAudioSequence.Audios[i]);
                        }
                        // Only the text is registered as a sprite, and the clips were registered
                        // in the loop above.
                        SpritesToBeCleanedUp.Add(TestText);
                    },
                    () => StateManager.WaitFor(AudioManager.Play(testAudioSequence)),
                    () => TestText.UnHighlightAllText()
                },
                () =>
                {
                    // Counts must match first, so the element loop below cannot index past the
                    // expected list.
                    if (!(actualFormattedText.Count == expectedFormattedText.Count))
                    {
                        throw new FrameworkTestFailedException(
                            $"**AUTOMATION TEST FAILED** - actual number of cue points doesn't match expected. Expected Count {expectedFormattedText.Count}. Actual Count {actualFormattedText.Count}");
                    }
                    for (int i = 0; i < actualFormattedText.Count; i++)
                    {
                        // The comparison is exact, so markup, colour value and spacing must all
                        // match.
                        if (actualFormattedText[i] != expectedFormattedText[i])
                        {
                            throw new FrameworkTestFailedException(
                                $"**AUTOMATION TEST FAILED** - Formatted texts after highlighting doesn't match on cue {i}. Expected \"{expectedFormattedText[i]}\". Actual \"{actualFormattedText[i]}\".");
                        }
                    }
                }
            ));
            // Same check as the previous test, but the clips are created and wired individually
            // before the sequence is built.
            Tests.Add(new FrameworkTestRecord("Audio Sequence sync highlight text",
                "Does the text sync highlight with the audio?",
                new List<Action>()
                {
                    () =>
                    {
                        // The sentence order matches the clip order, so the apostrophe clip's
                        // words come first.
                        TestText = InitializeText("We're moving today. Dragon is ready for adventure.");
                        TestText.Location = new Point(200, 300);
                        // The text is registered for cleanup before the expected list is built, so
                        // it is disposed even if a later step fails.
                        SpritesToBeCleanedUp.Add(TestText);

                        expectedFormattedText.Clear();
                        actualFormattedText.Clear();

                        // Same check as the previous test, with the clips reversed. Expected order
                        // therefore starts with the apostrophe clip's words.
                        expectedFormattedText = new List<string>()
                        {
                            $"<color={TestText.GetHighlightColor().ToHexColor()}>We're</color> moving today. Dragon is ready for adventure.",
                            $"We're <color={TestText.GetHighlightColor().ToHexColor()}>moving</color> today. Dragon is ready for adventure.",
                            $"We're moving <color={TestText.GetHighlightColor().ToHexColor()}>today</color>. Dragon is ready for adventure.",
                            $"We're moving today. <color={TestText.GetHighlightColor().ToHexColor()}>Dragon</color> is ready for adventure.",
                            $"We're moving today. Dragon <color={TestText.GetHighlightColor().ToHexColor()}>is</color> ready for adventure.",
                            $"We're moving today. Dragon is <color={TestText.GetHighlightColor().ToHexColor()}>ready</color> for adventure.",
                            $"We're moving today. Dragon is ready <color={TestText.GetHighlightColor().ToHexColor()}>for</color> adventure.",
                            $"We're moving today. Dragon is ready for <color={TestText.GetHighlightColor().ToHexColor()}>adventure</color>.",
                        };

                        // Played first. Its handler adds snapshots to the same list as the second
                        // clip's handler.
                        TestAudio = InitializeAudio("CueTestWithApostrophe", AudioType.Sfx, AudioRequirement.Required, true);
                        // Same handler body as the previous test's: clear the highlight, highlight
                        // the cue word, snapshot the markup.
                        TestAudio.CuePointReached += (s, e) =>
                        {
                            TestText.UnHighlightAllText();
                            TestText.HighlightText(e.Text, 1, true, true, true);
                            actualFormattedText.Add(TestText.GetTextMeshText(true));
                        };
                        // Registered so cleanup clears it from the list after the test.
                        AudiosToBeCleanedUp.Add(TestAudio);

                        // The CueTest clip is played second here, reversing the previous test's
                        // order.
                        testAudio2 = InitializeAudio("CueTest", AudioType.Sfx, AudioRequirement.Required, true);
                        testAudio2.CuePointReached += (s, e) =>
                        {
                            TestText.UnHighlightAllText();
                            TestText.HighlightText(e.Text, 1, true, true, true);
                            actualFormattedText.Add(TestText.GetTextMeshText(true));
                        };
                        AudiosToBeCleanedUp.Add(testAudio2);

                        // The sequence is built only after both handlers are attached.
                        testAudioSequence = InitializeAudioSequence(TestAudio, testAudio2);
                    },
                    () => StateManager.WaitFor(AudioManager.Play(testAudioSequence)),
                    () => TestText.UnHighlightAllText()
                },
                () =>
                {
                    // The expected list here holds eight entries, one per cue word across the two
                    // clips.
                    if (!(actualFormattedText.Count == expectedFormattedText.Count))
                    {
                        throw new FrameworkTestFailedException(
                            $"**AUTOMATION TEST FAILED** - actual number of cue points doesn't match expected. Expected Count {expectedFormattedText.Count}. Actual Count {actualFormattedText.Count}");
                    }
                    // Entries are compared in playback order, so a cue raised out of order fails
                    // at its index.
                    for (int i = 0; i < actualFormattedText.Count; i++)
                    {
                        if (actualFormattedText[i] != expectedFormattedText[i])
                        {
                            throw new FrameworkTestFailedException(
                                $"**AUTOMATION TEST FAILED** - Formatted texts after highlighting doesn't match on cue {i}. Expected \"{expectedFormattedText[i]}\". Actual \"{actualFormattedText[i]}\".");
                        }
                    }
                }
            ));
            // Automated, with the highlighter factory doing the highlighting. This test's handlers
            // only record the markup it produces.
            Tests.Add(new FrameworkTestRecord("IAudio Sequence automatic sync highlight text",
                "Does the text sync highlight with the audio?",
                new List<Action>()
                {
                    () =>
                    {
                        // Same sentence as the manual-highlight test, so the first eight expected
                        // entries match that test's.
                        TestText = InitializeText("Dragon is ready for adventure. We're moving today.");
                        TestText.Location = new Point(200, 300);
                        // Both lists are cleared, and the expected list is then replaced.
                        expectedFormattedText.Clear();
                        actualFormattedText.Clear();

                        // With the automatic highlighter, the ninth expected entry is the plain
                        // text recorded by the Stopped handler. This shows the highlight is
                        // removed when the sequence ends.
                        expectedFormattedText = new List<string>()
                        {
                            $"<color={TestText.GetHighlightColor().ToHexColor()}>Dragon</color> is ready for adventure. We're moving today.",
                            $"Dragon <color={TestText.GetHighlightColor().ToHexColor()}>is</color> ready for adventure. We're moving today.",
                            $"Dragon is <color={TestText.GetHighlightColor().ToHexColor()}>ready</color> for adventure. We're moving today.",
                            $"Dragon is ready <color={TestText.GetHighlightColor().ToHexColor()}>for</color> adventure. We're moving today.",
                            $"Dragon is ready for <color={TestText.GetHighlightColor().ToHexColor()}>adventure</color>. We're moving today.",
                            $"Dragon is ready for adventure. <color={TestText.GetHighlightColor().ToHexColor()}>We're</color> moving today.",
                            $"Dragon is ready for adventure. We're <color={TestText.GetHighlightColor().ToHexColor()}>moving</color> today.",
                            $"Dragon is ready for adventure. We're moving <color={TestText.GetHighlightColor().ToHexColor()}>today</color>.",
                            $"Dragon is ready for adventure. We're moving today."
                        };
                        // The clips are created inline, so the sequence's Audios list is the only
                        // reference this test keeps to them.
                        testAudioSequence = InitializeAudioSequence(
                            InitializeAudio("CueTest", AudioType.Sfx, AudioRequirement.Required, true),
                            InitializeAudio("CueTestWithApostrophe", AudioType.Sfx, AudioRequirement.Required, true));
                        
                        // The factory wires the highlighting itself. The handlers below only
                        // snapshot the markup, and they are added after this call so they observe
                        // the text after it has been highlighted for each cue.
                        _audioSyncHighlighterFactory.Create(testAudioSequence, TestText);

                        // One snapshot handler is added per clip, after the highlighter, so each
                        // cue produces exactly one entry.
                        foreach (var audio in testAudioSequence.Audios)
                        {
                            // Only snapshots the markup. It neither highlights nor unhighlights.
                            audio.CuePointReached += (s, e) => { actualFormattedText.Add(TestText.GetTextMeshText(true)); };
                            // Each clip in the sequence is registered for cleanup.
                            AudiosToBeCleanedUp.Add(audio);
                        }

                        // Adds one extra snapshot after the last cue. This is why the expected
                        // list has one more entry than there are cue words.
                        testAudioSequence.Stopped +=
                            (s, e) => { actualFormattedText.Add(TestText.GetTextMeshText(true)); };

                        // The text is registered once all handlers are in place.
                        SpritesToBeCleanedUp.Add(TestText);
                    },
                    () => StateManager.WaitFor(AudioManager.Play(testAudioSequence))
                },
                () =>
                {
                    // Nine entries are expected: eight cues plus the Stopped snapshot.
                    if (!(actualFormattedText.Count == expectedFormattedText.Count))
                    {
                        throw new FrameworkTestFailedException(
                            $"**AUTOMATION TEST FAILED** - actual number of cue points doesn't match expected. Expected Count {expectedFormattedText.Count}. Actual Count {actualFormattedText.Count}");
                    }
                    // The ninth comparison checks the plain sentence left after the sequence
                    // stops.
                    for (int i = 0; i < actualFormattedText.Count; i++)
                    {
                        if (actualFormattedText[i] != expectedFormattedText[i])
                        {
                            throw new FrameworkTestFailedException(
                                $"**AUTOMATION TEST FAILED** - Formatted texts after highlighting doesn't match on cue {i}. Expected \"{expectedFormattedText[i]}\". Actual \"{actualFormattedText[i]}\".");
                        }
                    }
                }
            ));

            // The automatic highlighter with the reversed clip order, wired through the individual
            // clips rather than through the sequence's list.
            Tests.Add(new FrameworkTestRecord("IAudio Sequence automatic sync highlight text",
                "Does the text sync highlight with the audio?",
                new List<Action>()
                {
                    () =>
                    {
                        // The apostrophe clip's words lead the sentence, matching the order in
                        // which the clips play.
                        TestText = InitializeText("We're moving today. Dragon is ready for adventure.");
                        TestText.Location = new Point(200, 300);
                        // Registered before the lists are prepared.
                        SpritesToBeCleanedUp.Add(TestText);

                        expectedFormattedText.Clear();
                        actualFormattedText.Clear();

                        // Nine entries again: eight highlighted states and the plain sentence
                        // after stopping.
                        expectedFormattedText = new List<string>()
                        {
                            $"<color={TestText.GetHighlightColor().ToHexColor()}>We're</color> moving today. Dragon is ready for adventure.",
                            $"We're <color={TestText.GetHighlightColor().ToHexColor()}>moving</color> today. Dragon is ready for adventure.",
                            $"We're moving <color={TestText.GetHighlightColor().ToHexColor()}>today</color>. Dragon is ready for adventure.",
                            $"We're moving today. <color={TestText.GetHighlightColor().ToHexColor()}>Dragon</color> is ready for adventure.",
                            $"We're moving today. Dragon <color={TestText.GetHighlightColor().ToHexColor()}>is</color> ready for adventure.",
                            $"We're moving today. Dragon is <color={TestText.GetHighlightColor().ToHexColor()}>ready</color> for adventure.",
                            $"We're moving today. Dragon is ready <color={TestText.GetHighlightColor().ToHexColor()}>for</color> adventure.",
                            $"We're moving today. Dragon is ready for <color={TestText.GetHighlightColor().ToHexColor()}>adventure</color>.",
                            $"We're moving today. Dragon is ready for adventure.",
                        };

                        // The first clip of the sequence. Kept in TestAudio so a snapshot handler
                        // can be attached after the highlighter is created.
                        TestAudio = InitializeAudio("CueTestWithApostrophe", AudioType.Sfx, AudioRequirement.Required, true);
                        AudiosToBeCleanedUp.Add(TestAudio);

                        // The second clip, kept in testAudio2 for the same reason.
                        testAudio2 = InitializeAudio("CueTest", AudioType.Sfx, AudioRequirement.Required, true);
                        AudiosToBeCleanedUp.Add(testAudio2);

                        // The sequence is built before the highlighter is created, because the
                        // factory takes the sequence.
                        testAudioSequence = InitializeAudioSequence(TestAudio, testAudio2);
                        // Here the highlighter is created before the snapshot handlers are
                        // attached, with false as the third argument. The expected list still ends
                        // with the un-highlighted sentence.
                        _audioSyncHighlighterFactory.Create(testAudioSequence, TestText,false);
                        // The snapshot handlers go on the individual clips after the highlighter
                        // is created.
                        TestAudio.CuePointReached += (s, e) => { actualFormattedText.Add(TestText.GetTextMeshText(true)); };
                        testAudio2.CuePointReached += (s, e) => { actualFormattedText.Add(TestText.GetTextMeshText(true)); };

                        // Adds the final snapshot when the sequence stops, giving the ninth entry.
                        testAudioSequence.Stopped +=
                            (s, e) => { actualFormattedText.Add(TestText.GetTextMeshText(true)); };
                    },
                    () => StateManager.WaitFor(AudioManager.Play(testAudioSequence))
                },
                () =>
                {
                    // Same count and exact-match checks as the other formatted-text tests.
                    if (!(actualFormattedText.Count == expectedFormattedText.Count))
                    {
                        throw new FrameworkTestFailedException(
                            $"**AUTOMATION TEST FAILED** - actual number of cue points doesn't match expected. Expected Count {expectedFormattedText.Count}. Actual Count {actualFormattedText.Count}");
                    }
                    for (int i = 0; i < actualFormattedText.Count; i++)
                    {
                        if (actualFormattedText[i] != expectedFormattedText[i])
                        {
                            throw new FrameworkTestFailedException(
                                $"**AUTOMATION TEST FAILED** - Formatted texts after highlighting doesn't match on cue {i}. Expected \"{expectedFormattedText[i]}\". Actual \"{actualFormattedText[i]}\".");
                        }
                    }
                }
            ));

            // All six cue tests run, from the first record.
            StartTest = 0;
        }
        
        /// <summary>
        /// Logs the rendered size of every printable character for each font family and size. It
        /// has no verification, and its buttons are disabled until the loop ends, so it finishes
        /// through the timeout or a button press once the final action re-enables them.
        /// </summary>
        private void SetUpTextTests()
        {
            // A manual record whose actions form a loop through GoToInteraction. Interactions 1 to
            // 4 measure "a" and the space, 5 and 6 measure one character, and 7 jumps back.
            Tests.Add(new FrameworkTestRecord("Testing Font Family and font size combinations.",
                "Just logging the width and height of each character.",
                new List<Action>
                {
                    () =>
                    {
                        // Loop state lives in fields, so it survives repeated interactions. It is
                        // reset here so a rerun starts at family 0, size 8, character 33.
                        _changedFontSize = false;
                        // The width of "a" is reset so the first space calculation uses a fresh
                        // measurement.
                        _widthOfa = 0.0f;
                        _currentFontFamily = 0;
                        // Starts at 8, the same value as StartFontSize.
                        _currentFontSize = 8;
                        _currentCharacter = StartCharacter;
                        PassButton.Disable();
                        FailButton.Disable();
                        // One text object is reused for every measurement. It is registered for
                        // cleanup below.
                        TestText = InitializeText("");
                        TestText.Width = 800;
                        TestText.Height = 600;

                        SpritesToBeCleanedUp.Add(TestText);
                    },
                    () =>
                    {
                        // Casting the counter selects the family by enum position, 0 to 11.
                        TestText.FontFamily = (FontFamily) _currentFontFamily;
                        TestText.FontSize = _currentFontSize;
                        // "a" is measured on its own first, so the space width can be derived from
                        // "a a".
                        TestText.SetText("a");
                        // Every measurement step places the text at (100,100), so all readings are
                        // taken at the same location.
                        TestText.Location = new Point(100, 100);
                    },
                    () => { _widthOfa = TestText.SpriteController.ActualWidth; },
                    () =>
                    {
                        // The text is set in one interaction and measured in the next.
                        TestText.FontFamily = (FontFamily) _currentFontFamily;
                        TestText.FontSize = _currentFontSize;
                        TestText.SetText("a a");
                        TestText.Location = new Point(100, 100);
                    },
                    () =>
                    {
                        // Space width is derived as width("a a") minus twice width("a"). For
                        // example, 38 - 2*14 = 10 px for the space.
                        _logger.InfoFormat("{0}: [{1},{2}] fontsize: {3} fontfamily: {4}",
                            "space",
                            TestText.SpriteController.ActualWidth - 2.0f * _widthOfa,
                            TestText.SpriteController.ActualHeight,
                            TestText.FontSize,
                            TestText.FontFamily.ToString());
                    },
                    () =>
                    {
                        // Sets the current character on its own. For example, 33 gives "!".
                        TestText.FontFamily = (FontFamily) _currentFontFamily;
                        TestText.FontSize = _currentFontSize;
                        // Concatenating with an empty string turns the char into a one-character
                        // string.
                        TestText.SetText("" + (char) _currentCharacter);
                        TestText.Location = new Point(100, 100);
                    },
                    () =>
                    {
                        // Logs the character, its measured width and height, and the size and
                        // family it was measured at.
                        _logger.InfoFormat("{0}: [{1},{2}] fontsize: {3} fontfamily: {4}",
                            TestText.GetText(),
                            TestText.SpriteController.ActualWidth,
                            TestText.SpriteController.ActualHeight,
                            TestText.FontSize,
                            TestText.FontFamily.ToString());
                        // Post-increment compares the value just logged. So the wrap to the next
                        // font size happens after the character whose value exceeds EndCharacter
                        // has also been logged.
                        if (_currentCharacter++ > EndCharacter)
                        {
                            // Example: when 127 has been logged, the counter becomes 128. It is
                            // reset to 33 here and the size goes up by one.
                            _currentCharacter = StartCharacter;
                            _currentFontSize++;
                            _changedFontSize = true;
                        }

                        // Example: size 72 is still measured, and when it becomes 73 the family
                        // advances.
                        if (_currentFontSize > EndFontSize)
                        {
                            // Size restarts at 8, the same value as StartFontSize, for each new
                            // family.
                            _currentFontSize = 8;
                            // Moving to the next family also restarts the character range, which
                            // was reset on the wrap above.
                            _currentFontFamily++;
                        }

                        // Once family 11 has finished, the counter is 12 and the loop exits.
                        if (_currentFontFamily > LastFontFamily)
                        {
                            // Jumps to the appended enable step after the scripted interactions,
                            // which leaves the loop. The dispatcher then waits for a button or the
                            // timeout.
                            StateManager.GoToInteraction(CurrentTestRecord.InteractionActions.Count - 1);
                        }
                    },
                    () =>
                    {
                        // After a size change, the loop goes back to interaction 1 to remeasure
                        // "a" and the space at the new size. Otherwise it goes back to interaction
                        // 5 for the next character.
                        if (_changedFontSize)
                        {
                            // The flag is cleared so the following character steps loop on
                            // interaction 5 until the next size change.
                            _changedFontSize = false;
                            // Interaction 1 sets "a" with the new size and family before
                            // remeasuring.
                            StateManager.GoToInteraction(1);
                        }
                        else
                        {
                            // Interaction 5 sets the next character at the unchanged size and
                            // family.
                            StateManager.GoToInteraction(5);
                        }
                    }
                }));
        }

        /// <summary>
        /// Enum position of the font family being measured. Reset to 0 by the first action.
        /// </summary>
        private int _currentFontFamily = 0;
        /// <summary>
        /// Current font size, which runs from 8 to 72 and is restarted for each family.
        /// </summary>
        private int _currentFontSize = 0;
        /// <summary>
        /// Code of the next character to measure, incremented after each one is logged.
        /// </summary>
        private int _currentCharacter = 0;
        /// <summary>
        /// Width of "a" at the current family and size, read in the interaction after "a" is set.
        /// </summary>
        private float _widthOfa = 0f;
        /// <summary>
        /// Set on a size wrap, so the loop-back step remeasures "a" and the space before
        /// continuing.
        /// </summary>
        private bool _changedFontSize = false;

        private void SetUpSpriteStressTestRecords()
        {
            // One list of observed frames per animation, index-aligned with _listTestAnimation.
            List<List<int>> animationFramesPlayed = new List<List<int>>();
            // 16 sprites, split into a top row and a bottom row of 8.
            const int TotalTestSprites = 16;

            // Automated. It plays 16 animations at once and requires each one to show most of its
            // frames.
            Tests.Add(new FrameworkTestRecord("Multiple Animation Sprites playing at the same time",
                "Are there multiple animations playing at the top and bottom of the screen at the same time?",
                new List<Action>()
                {
                    () =>
                    {
                        // The first half are placed on the top row and the second half on the
                        // bottom row. The split is at TotalTestSprites/2 = 8.
                        for (var a = 0; a < (TotalTestSprites/2); a++)
                        {
                            // Indexing with a assumes _listTestAnimation was empty before this
                            // action.
                            _listTestAnimation.Add(InitializeAnimation("Animation"));
                            SpritesToBeCleanedUp.Add(_listTestAnimation[a]);
                            // A sample list is created per animation, so the counts here and in
                            // _listTestAnimation stay equal.
                            animationFramesPlayed.Add(new List<int>());
                        }
                        // The two creation loops are identical, and the rows are only split when
                        // locations are set in the next action.
                        for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                        {
                            _listTestAnimation.Add(InitializeAnimation("Animation"));
                            SpritesToBeCleanedUp.Add(_listTestAnimation[a]);
                            animationFramesPlayed.Add(new List<int>());
                        }
                    },
                    () =>
                    {
                        for (var a = 0; a < animationFramesPlayed.Count; a++)
                        {                            
                            // Every animation is resized to 100x200 before being placed.
                            _listTestAnimation[a].Resize(100, 200);
                            if (a < (TotalTestSprites/2))
                            {
                                // Top row: a=0 to 7 sits at x=0 to 700, y=100.
                                _listTestAnimation[a].Location = new Point(a * 100, 100);
                            }
                            else
                            {
                                // The bottom row is offset 50 px. For example, a=8 gives x=50 and
                                // a=15 gives x=750, so the two rows interleave.
                                _listTestAnimation[a].Location = new Point((a- (TotalTestSprites/2)) * 100+50, 400);
                            }
                            
                        }
                    },
                    () =>
                    {
                        for (var a = 0; a < animationFramesPlayed.Count; a++)
                        {
                            // All animations are started in the same interaction, so they run at
                            // the same time.
                            _listTestAnimation[a].Play();
                        }
                    },
                    () =>
                    {
                        // The last animation is used as the clock for all of them. Frames are
                        // sampled only when its frame changes, and sampling stops once it reaches
                        // its final frame.
                        if (_listTestAnimation[animationFramesPlayed.Count - 1].CurrentFrame < _listTestAnimation[animationFramesPlayed.Count-1].TotalFrames - 1)
                        {
                            // A sample is taken only when the last animation shows a frame not yet
                            // sampled, so its own list holds each frame at most once.
                            if(!animationFramesPlayed[animationFramesPlayed.Count-1].Contains(_listTestAnimation[animationFramesPlayed.Count-1].CurrentFrame))
                            {
                                for (var a = 0; a < animationFramesPlayed.Count; a++)
                                {
                                    // All 16 are sampled at the same moment, so the other
                                    // animations' lists may hold repeated frames.
                                    animationFramesPlayed[a].Add(_listTestAnimation[a].CurrentFrame);
                                }                                
                            }

                            // The step repeats every interaction until the last animation reaches
                            // its final frame.
                            StateManager.RepeatInteraction();
                        }
                        else
                        {
                            // One last sample at the final frame. The action then returns, and the
                            // enable step follows.
                            for (var a = 0; a < animationFramesPlayed.Count; a++)
                            {
                                animationFramesPlayed[a].Add(_listTestAnimation[a].CurrentFrame);
                            }
                        }
                    }
                },
                () =>
                {
                    for (var a = 0; a < animationFramesPlayed.Count; a++)
                    {
                        // Each animation must show at least 85% of its frames. For example, with
                        // 40 total frames, 34 samples are needed.
                        if (animationFramesPlayed[a].Count < _listTestAnimation[a].TotalFrames * 0.85)
                            throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - IAnimation[" + a + "] - Frames played (" +
                                                               animationFramesPlayed[a].Count +
                                                               ") did NOT match the total count (" +
                                                               _listTestAnimation[a].TotalFrames + ")!");
                    }
                }));

            // Automated. Eight squares move down and eight move up at the same time, and the final
            // y values are checked.
            Tests.Add(new FrameworkTestRecord("Multiple Rectangle ISprite Move test",
                "Do multiple squares at the top move to the bottom, and do multiple squares at the bottom move to the top at the same time?",
                new List<Action>()
                {
                    () =>
                    {
                        for (var a = 0; a < (TotalTestSprites/2); a++)
                        {
                            // listRectSprite starts empty for this dataset, so index a is the
                            // square just added.
                            listRectSprite.Add(Factory.RectangleFactory.Create());
                            listRectSprite[a].Width = 50;
                            listRectSprite[a].Height = 50;
                            listRectSprite[a].SetColor(new Color(a * 30, a * (TotalTestSprites/2), 255));
                            SpritesToBeCleanedUp.Add(listRectSprite[a]);
                            // Top row at y=100, with the same x spacing as the stress animations.
                            listRectSprite[a].Location = new Point(a * 100, 100);
                        }
                        for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                        {
                            listRectSprite.Add(Factory.RectangleFactory.Create());
                            listRectSprite[a].Width = 50;
                            listRectSprite[a].Height = 50;
                            listRectSprite[a].SetColor(new Color(a * 5, a * 15, a * 20));
                            SpritesToBeCleanedUp.Add(listRectSprite[a]);
                            // Bottom row at y=400, offset 50 px like the animations.
                            listRectSprite[a].Location = new Point((a- (TotalTestSprites/2)) * 100+50, 400);
                        }
                    },
                    () =>
                    {
                        for (var a = 0; a < (TotalTestSprites/2); a++)
                        {
                           // Each square moves straight down or up and keeps its x. The 2000 ms
                           // wait covers the 1000 ms move with margin.
                           listRectSprite[a].MoveTo(new Point(listRectSprite[a].Location.X, 400), 1000);
                        }
                        for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                        {
                            // Bottom squares move up to y=100, keeping their x.
                            listRectSprite[a].MoveTo(new Point(listRectSprite[a].Location.X, 100), 1000);
                        }
                        // Verification runs after this wait, once the moves have had time to
                        // finish.
                        StateManager.WaitFor(Delay(2000));
                    }
                },
                () =>
                {
                    // The expected point reuses the current x, so only the final y of 400 for the
                    // top row and 100 for the bottom row is actually checked.
                    for (var a = 0; a < (TotalTestSprites/2); a++)
                    {
                        var originalLocation  = new Point(listRectSprite[a].Location.X, 400);
                        if (listRectSprite[a].Location != originalLocation) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - ISprite Location is NOT at " + originalLocation + " after being moved!");
                    }
                    for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                    {
                        var originalLocation  = new Point(listRectSprite[a].Location.X, 100);
                        if (listRectSprite[a].Location != originalLocation) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - ISprite Location is NOT at " + originalLocation + " after being moved!");
                    }
                }));

            // The same layout as the move test, but the squares use BounceTo over 2000 ms.
            Tests.Add(new FrameworkTestRecord("Multiple Rectangle ISprite Bounce test",
                "Do multiple squares at the top bounce to the bottom, and do multiple squares at the bottom bounce to the top at the same time?",
                new List<Action>()
                {
                    () =>
                    {
                        // Cleared so that indices 0..15 refer to this test's squares and not to
                        // the previous test's squares, which are disposed.
                        listRectSprite.Clear();
                        for (var a = 0; a < (TotalTestSprites/2); a++)
                        {
                            // Colours differ slightly from the move test's top row, while the
                            // bottom row uses the same formula.
                            listRectSprite.Add(Factory.RectangleFactory.Create());
                            listRectSprite[a].Width = 50;
                            listRectSprite[a].Height = 50;
                            listRectSprite[a].SetColor(new Color(a * 30, a * 5, 255));
                            SpritesToBeCleanedUp.Add(listRectSprite[a]);
                            listRectSprite[a].Location = new Point(a * 100, 100);
                        }
                        for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                        {
                            listRectSprite.Add(Factory.RectangleFactory.Create());
                            listRectSprite[a].Width = 50;
                            listRectSprite[a].Height = 50;
                            listRectSprite[a].SetColor(new Color(a * 5, a * 15, a * 20));
                            SpritesToBeCleanedUp.Add(listRectSprite[a]);
                            listRectSprite[a].Location = new Point((a- (TotalTestSprites/2)) * 100+50, 400);
                        }
                    },
                    () =>
                    {
                        for (var a = 0; a < (TotalTestSprites/2); a++)
                        {
                           // Top squares bounce down to y=400 at their current x.
                           listRectSprite[a].BounceTo(new Point(listRectSprite[a].Location.X, 400), 2000);
                        }
                        for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                        {
                            // Bottom squares bounce up to y=100.
                            listRectSprite[a].BounceTo(new Point(listRectSprite[a].Location.X, 100), 2000);
                        }
                        // A 3000 ms wait for a 2000 ms bounce, so verification sees the settled
                        // position.
                        StateManager.WaitFor(Delay(3000));
                    }
                },
                () =>
                {
                    for (var a = 0; a < (TotalTestSprites/2); a++)
                    {
                        // As in the move test, only the final y is checked, because the expected x
                        // is read from the square itself.
                        var originalLocation  = new Point(listRectSprite[a].Location.X, 400);
                        if (listRectSprite[a].Location != originalLocation) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - ISprite Location is NOT at " + originalLocation + " after being moved!");
                    }
                    for (var a = (TotalTestSprites/2); a < TotalTestSprites; a++)
                    {
                        var originalLocation  = new Point(listRectSprite[a].Location.X, 100);
                        if (listRectSprite[a].Location != originalLocation) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - ISprite Location is NOT at " + originalLocation + " after being moved!");
                    }
                }));

            // All three stress tests run, from the first.
            StartTest = 0;
        }
        
        /// <summary>
        /// Fallback dataset. The buttons are disabled, and interaction 3 jumps back to 2, so the
        /// animation replays in a loop. The test ends only when the timeout fires.
        /// </summary>
        private void SetUpMagicWordTest()
        {
            // Fallback for any DataSet outside 1 to 5. It plays a sound, then loops an animation.
            Tests.Add(new FrameworkTestRecord("Did you say the magic word?", "You didn't say the magic word",
                new List<Action>()
                {
                    () =>
                    {
                        // The buttons are disabled so no press ends this test.
                        PassButton.Disable();
                        FailButton.Disable();

                        // Loaded as a required sound effect and played in the next interaction.
                        TestAudio = InitializeAudio("HoldOn", AudioType.Sfx, AudioRequirement.Required, true);
                        // The animation is registered for cleanup on the next line.
                        TestAnimation = InitializeAnimation("theKing");
                        SpritesToBeCleanedUp.Add(TestAnimation);
                    },
                    () => StateManager.WaitFor(AudioManager.Play(TestAudio)),
                    () =>
                    {
                        // The animation is placed at (100,100) before each play.
                        TestAnimation.Location = new Point(100, 100);
                        // Waits on Play(true) before the next step jumps back to this one.
                        StateManager.WaitFor(TestAnimation.Play(true));
                    },
                    () => { StateManager.GoToInteraction(2); },
                }));
        }

        
        private void SetUpSpriteTestRecords()
        {
            // These locals are shared by the closures of every test in this dataset. rectPoints
            // and animationFramesPlayed are cleared by the tests that reuse them. start is
            // reassigned per test.
            List<Point> rectPoints = new List<Point>();
            // The distinct frames seen by the forward and reverse animation tests. The reverse
            // test clears it first.
            List<int> animationFramesPlayed = new List<int>();
            // Reassigned by each timed test right before the motion or play it measures.
            DateTime start = new DateTime();
            // Written by the "Animation Plays" verification and read by the speed ratio
            // verification.
            TimeSpan animationElapsedTime = new TimeSpan();
            // Measured from start to verification in the speed ratio test and compared with the
            // window built from the normal play time.
            TimeSpan animationAlteredElapsedTime = new TimeSpan();
            // Speed ratio for the slow-play test. Its timing window is the normal play time from
            // the "Animation Plays" test divided by this ratio, plus or minus 1000 ms.
            double animationTestSpeed = 0.5;
            // Count of interactions spent on the final frame. It is reset to 0 on reaching 10, so
            // the reverse test starts from 0.
            int MovingOn = 0;

            // Baseline sizes of the graphic for the gradual resize checks, captured by the tests
            // that use them.
            var originalIGraphicHeight = 0.0;
            var originalIGraphicWidth = 0.0;

            #region Graphic Tests

            // No actions, so verification runs right after the buttons are enabled. It checks the
            // layout that State1 set up.
            Tests.Add(new FrameworkTestRecord("Background IGraphic displays correctly",
                "Do you see an 8x6 square gridded background?",
                new List<Action>(),
                () =>
                {
                    // Location and both dimensions are checked against the full 800x600 screen.
                    if (Background.Location != new Point(0, 0)) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Background Location not correct to start with!");
                    if (Background.Width != 800) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Background Width not correct to start with!");
                    if (Background.Height != 600) throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Background Height not correct to start with!");
                }
                ));

            // Automated, with no actions. Verification checks the prompt's position and colour as
            // State1 and cleanup left them.
            Tests.Add(new FrameworkTestRecord("Instruction displays correctly",
                "Do you see this text, starting at the upper left of the second square on the first row?",
                new List<Action>(),
                () =>
                {
                    // Relies on the position set in State1 and on InterstateCleanup having
                    // restored the black colour.
                    if (Instruction.Location != new Point(100, 0))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Instruction IText Location not correct to start with!");
                    // Only the three colour channels are checked, not alpha.
                    if (Instruction.GetColor().R != 0 || Instruction.GetColor().G != 0 || Instruction.GetColor().B != 0)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Instruction IText Color not correct to start with!");
                }
                ));

            // Turns the shared prompt red. The verification reads the colour back in a later
            // interaction.
            Tests.Add(new FrameworkTestRecord("Instruction changes color", "Did this instruction change color to be red?",
                new List<Action>
                {
                    () => Instruction.SetColor(255, 0, 0, 255)
                },
                () =>
                {
                    if (Instruction.GetColor().R != 255 || Instruction.GetColor().G != 0 || Instruction.GetColor().B != 0)
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - IText Color not correct after change!");
                }
                ));

            // Sets the shared prompt's font size to 36 and checks the property reads back 36.
            Tests.Add(new FrameworkTestRecord("Instruction changes font size", "Did this instruction change font size to be larger?",
                new List<Action>
                {
                    () => Instruction.FontSize = 36
                },
                () =>
                {
                    // Only the property value is checked. Whether the text looks larger is left to
                    // the operator.
                    if (Instruction.FontSize != 36)
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Font size not correct after change!");
                }
                ));

            // Narrows the prompt to 300 px so its sentence has to wrap.
            Tests.Add(new FrameworkTestRecord("Instruction changes width and wraps", "Did the width of this text change to only 3 boxes and the text wraps?",
                new List<Action>
                {
                    () => Instruction.Width = 300
                },
                () =>
                {
                    // Both the width property and the presence of a line break are required.
                    if (Instruction.Width != 300)
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Textbox Width not correct after change!");
                    // Wrapping is detected by a newline in the generated mesh text at the narrower
                    // 300 px width.
                    if (!Instruction.GetTextMeshText(false).Contains("\n"))
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Textbox Width not correct after change!");
                }
                ));

            // Places a graphic at (300,300) and checks the location reads back.
            Tests.Add(new FrameworkTestRecord("Graphic placement test", "Do you see a green robot arm Graphic in square 4,4",
                new List<Action>()
                {
                    () =>
                    {
                        // Created in one interaction and placed in the next.
                        TestIGraphic = InitializeGraphic("Graphic");
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () => { TestIGraphic.Location = new Point(300, 300); }
                },
                () =>
                {
                    // Location is read back exactly, with no tolerance.
                    if (TestIGraphic.Location != new Point(300, 300))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IGraphic Location not correct to start with!");
                }
                ));

            // Same placement as the previous test, plus a horizontal flip.
            Tests.Add(new FrameworkTestRecord("Graphic placement test", "Do you see a green robot arm Graphic in square 4,4",
                new List<Action>()
                {
                    () =>
                    {
                        TestIGraphic = InitializeGraphic("Graphic");
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        // The flip is applied before the location is set.
                        TestIGraphic.FlipHorizontally();
                        TestIGraphic.Location = new Point(300, 300);
                        // A 750 ms pause before the enable step.
                        StateManager.WaitFor(Delay(750));
                    },
                },
                () =>
                {
                    // Only the flip flag is checked.
                    if (!TestIGraphic.IsFlippedHorizontally)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IGraphic was not flipped!");
                }
                ));

            // Automated. The graphic moves to (100,100), is checked halfway and at the end, moves
            // back, and that return path is classified.
            Tests.Add(new FrameworkTestRecord("Graphic movement test",
                "Does the Graphic move from 4,4, to 2,2 and then back?",
                new List<Action>()
                {
                    () =>
                    {
                        // A new graphic, placed at (400,400) in the next interaction.
                        TestIGraphic = InitializeGraphic("Graphic");
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () => { TestIGraphic.Location = new Point(400, 400); },
                    () =>
                    {
                        // A 2000 ms move toward (100,100).
                        TestIGraphic.MoveTo(new Point(100, 100), 2000);
                        // Halfway through a 2000 ms move, so the graphic must be at neither end
                        // point.
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        if (TestIGraphic.Location == new Point(400, 400) ||
                            TestIGraphic.Location == new Point(100, 100))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - IGraphic Location is NOT moving at all or moved to quickly!");
                        // Another 1000 ms completes the 2000 ms move before the end point is
                        // checked.
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        // After the full 2000 ms, the graphic must sit exactly on (100,100).
                        if (TestIGraphic.Location != new Point(100, 100))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - IGraphic Location is NOT at (100,100)!");
                    },
                    () =>
                    {
                        // start is reset right before the return move, so the sampling window is
                        // measured from it.
                        start = DateTime.Now;
                        TestIGraphic.MoveTo(new Point(400, 400), 2000);
                    },
                    () =>
                    {
                        // Samples the position every interaction for 2200 ms, which is 200 ms past
                        // the move's duration, so the end of the motion is captured.
                        if ((DateTime.Now - start).TotalMilliseconds < 2200)
                        {
                            // One position is sampled per interaction during the window.
                            rectPoints.Add(TestIGraphic.Location);
                            // Once 2200 ms have passed, the action does nothing more, so the next
                            // interaction classifies the samples.
                            StateManager.RepeatInteraction();
                        }
                    },
                    () =>
                    {
                        // The samples are cleared right after classification, so the next movement
                        // test starts with an empty list.
                        string results = Verify.VerifyMovement(rectPoints);
                        rectPoints.Clear();
                        // Verify.VerifyMovement returns a name for the sampled path, and this test
                        // requires "move".
                        if (results != "move")
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - TestIGraphic MoveType was not 'move' - MoveType was: (" +
                                results + ")");
                    }
                },
                () =>
                {
                    // Runs after the classification step and checks that the return move ended at
                    // (400,400).
                    if (TestIGraphic.Location != new Point(400, 400))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IGraphic Location is NOT at (400,400)!");
                }
                ));

            // A blue 100x100 square with the graphic as its child, offset by (50,50).
            Tests.Add(new FrameworkTestRecord("Parent Sprite Placement",
                "Do you see a blue square at 3,3 with the green arm Graphic offset by half a square?",
                new List<Action>
                {
                    () =>
                    {
                        // The rectangle is created, sized and coloured in the same interaction.
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        // RectSprite is passed in when the graphic is created, making it the
                        // graphic's parent.
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        // The child location is relative to the parent. (50,50) puts it half a
                        // square inside the blue square.
                        TestIGraphic.Location = new Point(50, 50);
                    }
                },
                () =>
                {
                    // The blue colour set in the first action must read back as (0,0,255).
                    if (RectSprite.GetColor().R != 0 || RectSprite.GetColor().G != 0 ||
                        RectSprite.GetColor().B != 255)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - RectSprite Color not correct to start with!");
                    // The parent's location is read in parent terms as (200,200).
                    if (RectSprite.Location != new Point(200, 200))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - RectSprite Location is NOT at (200,200) to start with!");
                    // The child reports its relative offset, not an absolute screen position.
                    if (TestIGraphic.Location != new Point(50, 50))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IGraphic Location is NOT at (50,50) to start with!");
                }
                ));

            // The parent moves to (100,100) over 2000 ms, with a check of both sprites halfway.
            Tests.Add(new FrameworkTestRecord("Parent Sprite Movement",
                "Do the blue square and arm Graphic move together to 2,2?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        TestIGraphic.Location = new Point(50, 50);
                    },
                    () =>
                    {
                        // Only the parent is moved. The child should follow without being moved
                        // itself.
                        RectSprite.MoveTo(new Point(100, 100), 2000);
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        // At the halfway mark, the parent must be at neither end point.
                        if (RectSprite.Location == new Point(200, 200) ||
                            RectSprite.Location == new Point(100, 100))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - ISprite Location is NOT somewhere between (200,200) and (100,100)!");
                        // The child's location stays (50,50) while the parent moves, because it is
                        // stored relative to the parent.
                        if (TestIGraphic.Location != new Point(50, 50))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - Child IGraphic Location is NOT moving with it's parent!");
                    },
                    () => { StateManager.WaitFor(Delay(1000)); },
                },
                () =>
                {
                    // After the second 1000 ms wait, the parent must have arrived.
                    if (RectSprite.Location != new Point(100, 100))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - ISprite Location is NOT (100,100) after being moved!");
                    if (TestIGraphic.Location != new Point(50, 50))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Child IGraphic Location did NOT move with it's parent!");
                }
                ));

            // The child moves to (300,100), relative to its parent, while the parent stays put.
            Tests.Add(new FrameworkTestRecord("Child Sprite Movement",
                "Does the arm Graphic move independent of the blue square to 6,4?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        TestIGraphic.Location = new Point(50, 50);
                    },
                    () =>
                    {
                        // Only the child is moved, over 2000 ms.
                        TestIGraphic.MoveTo(new Point(300, 100), 2000);
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        if (TestIGraphic.Location == new Point(50, 50) ||
                            TestIGraphic.Location == new Point(300, 100))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - Child IGraphic is NOT moving away from it's Parent IGraphic!");
                        // The parent must not move when only its child does.
                        if (RectSprite.Location != new Point(200, 200))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - Parent ISprite is NOT staying in it's original location when it's child IGraphic move is invoked!");
                        StateManager.WaitFor(Delay(1000));
                    },
                },
                () =>
                {
                    // The child must end at its relative target.
                    if (TestIGraphic.Location != new Point(300, 100))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Child IGraphic did NOT move to it's specified location!");
                    if (RectSprite.Location != new Point(200, 200))
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Parent ISprite did NOT stay in it's original location when it's child IGraphic move was invoked!");
                }
                ));

            // The parent bounces from (100,100) to (300,300) over 3000 ms, and the sampled path
            // must classify as "bounce".
            Tests.Add(new FrameworkTestRecord("Parent Sprite Bounce",
                "Do the blue square and arm Graphic do a bounce move together to 2,2?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        // Starts at (100,100), so the bounce covers a diagonal of 200 px on each
                        // axis.
                        RectSprite.Location = new Point(100, 100);
                        TestIGraphic.Location = new Point(50, 50);
                    },
                    () =>
                    {
                        // start is taken right before the bounce, so the sampling window lines up
                        // with it.
                        start = DateTime.Now;
                        // A 3000 ms bounce. The next action samples its path.
                        RectSprite.BounceTo(new Point(300, 300), 3000);
                    },
                    () =>
                    {
                        // Sampling runs 300 ms past the 3000 ms bounce.
                        if ((DateTime.Now - start).TotalMilliseconds < 3300)
                        {
                            // Sampled every interaction within the window. The enable step runs
                            // once the window ends.
                            rectPoints.Add(RectSprite.Location);
                            StateManager.RepeatInteraction();
                        }
                    }
                },
                () =>
                {
                    // Verification classifies the samples and clears them for the next sampling
                    // test.
                    string results = Verify.VerifyMovement(rectPoints);
                    rectPoints.Clear();
                    if (results != "bounce")
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestIGraphic MoveType was not 'bounce' - MoveType was: (" +
                            results + ")");
                }
                ));

            // The same setup as the bounce test, using SlideTo, and the path must classify as
            // "slide".
            Tests.Add(new FrameworkTestRecord("Parent Sprite Slide",
                "Do the blue square and arm Graphic do a Slide move together to 3,3?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(100, 100);
                        TestIGraphic.Location = new Point(50, 50);
                    },
                    () =>
                    {
                        start = DateTime.Now;
                        // A 3000 ms slide to (300,300), sampled over 3300 ms by the next action.
                        RectSprite.SlideTo(new Point(300, 300), 3000);
                    },
                    () =>
                    {
                        if ((DateTime.Now - start).TotalMilliseconds < 3300)
                        {
                            rectPoints.Add(RectSprite.Location);
                            StateManager.RepeatInteraction();
                        }
                    }
                },
                () =>
                {
                    // Classified and cleared the same way as in the bounce test.
                    string results = Verify.VerifyMovement(rectPoints);
                    rectPoints.Clear();
                    if (results != "slide")
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestIGraphic MoveType was not 'slide' - MoveType was: (" +
                            results + ")");
                }
                ));

            // The parent fades to 0.4, and both parent and child must report that opacity.
            Tests.Add(new FrameworkTestRecord("Parent Sprite Fade",
                "Do the blue square and arm Graphic do a Fade together?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(100, 100);
                        TestIGraphic.Location = new Point(50, 50);
                    },
                    () =>
                    {
                        start = DateTime.Now;
                        // Fades the parent to 0.4 opacity. The 3100 ms wait that follows covers
                        // the 3000 value passed here.
                        RectSprite.FadeTo( 3000, .4f);
                    },
                    () => { StateManager.WaitFor(Delay(3100)); }
                },
                () =>
                {
                    // Opacity is compared as float against 0.4, so the fade must land exactly on
                    // that value. The child is expected to report the parent's fade as well.
                    if ((float) TestIGraphic.Opacity != (float) 0.4)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestIGraphic Opacity did NOT 'Fade' to: (" + 0.4 + ") it is (" +
                            (float) TestIGraphic.Opacity + ")");
                    // The parent's own opacity must also be exactly 0.4.
                    if ((float) RectSprite.Opacity != (float) 0.4)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - RectSprite Opacity did NOT 'Fade' to: (" + 0.4 +
                            ") it is (" + (float) RectSprite.Opacity + ")");
                }
                ));

            // A 100x100 square is placed, and after 2000 ms it is resized instantly to 200x200.
            Tests.Add(new FrameworkTestRecord("Rectangle ISprite resize",
                "Did the blue rectangle change from 1x1 to 2x2 after 2 seconds?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        SpritesToBeCleanedUp.Add(RectSprite);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        // The 2000 ms pause lets the operator see the original size before the
                        // resize.
                        StateManager.WaitFor(Delay(2000));
                    },
                    () =>
                    {
                        // An instant resize. Verification runs after the enable step.
                        RectSprite.Resize(200, 200);
                    }
                },
                () =>
                {
                    if (RectSprite.Height != 200 && RectSprite.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Rectanble ISprite did NOT resize to 200, 200!");
                }
                ));

            // ResizeTo takes the square from 100x100 to 200x200 over 2000 ms, with a midpoint
            // check.
            Tests.Add(new FrameworkTestRecord("Rectangle ISprite gradual resize",
                "Did the blue rectangle gradually change from 1x1 to 2x2 over 2 seconds?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        SpritesToBeCleanedUp.Add(RectSprite);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        // The gradual resize starts in the same interaction as the placement.
                        RectSprite.ResizeTo(200, 200, 2000);
                        // The midpoint check runs after 1000 ms, halfway through the resize.
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        // Halfway through ResizeTo, each dimension should be strictly between 100
                        // and 200.
                        if ((RectSprite.Height <= 100 || RectSprite.Height >= 200) &&
                            (RectSprite.Width <= 100 || RectSprite.Width >= 200))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - Rectanble ISprite did NOT gradually resize!");
                        // A second 1000 ms lets the resize finish before verification.
                        StateManager.WaitFor(Delay(1000));
                    }
                },
                () =>
                {
                    if (RectSprite.Height != 200 && RectSprite.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Rectanble ISprite did NOT gradually resize!");
                }
                ));

            // The graphic is placed, then resized instantly to 200x200 after 2000 ms.
            Tests.Add(new FrameworkTestRecord("Graphic Sprite resize",
                "Did the robot arm change from 1x1 to 2x2 after 2 seconds?",
                new List<Action>
                {
                    () =>
                    {
                        TestIGraphic = InitializeGraphic("Graphic");
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        TestIGraphic.Location = new Point(200, 200);
                        StateManager.WaitFor(Delay(2000));
                    },
                    () =>
                    {
                        // An instant resize of the graphic.
                        TestIGraphic.Resize(200, 200);
                    }
                },
                () =>
                {
                    if (TestIGraphic.Height != 200 && TestIGraphic.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IGraphic ISprite did NOT resize to 200, 200!");

                }
                ));

            // The graphic resizes gradually to 200x200, checked against its own starting size.
            Tests.Add(new FrameworkTestRecord("Graphic Sprite gradual resize",
                "Did the robot arm gradually resize from 1x1 to 2x2 over 2 seconds?",
                new List<Action>
                {
                    () =>
                    {
                        // A fresh graphic. Its natural size becomes the lower bound for the
                        // midpoint check.
                        TestIGraphic = InitializeGraphic("Graphic");
                        // The original size is captured before resizing, because the graphic's
                        // natural size is not fixed here.
                        originalIGraphicHeight = TestIGraphic.Height;
                        originalIGraphicWidth = TestIGraphic.Width;
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        TestIGraphic.Location = new Point(200, 200);
                        // A 2000 ms resize to 200x200.
                        TestIGraphic.ResizeTo(200, 200, 2000);
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        // The lower bound is the captured original size rather than 100, because
                        // the graphic's starting size is its own.
                        if ((TestIGraphic.Height <= originalIGraphicHeight || TestIGraphic.Height >= 200) &&
                            (TestIGraphic.Width <= originalIGraphicWidth || TestIGraphic.Width >= 200))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - IGraphic ISprite did NOT gradually resize!");
                        // The second half of the 2000 ms resize.
                        StateManager.WaitFor(Delay(1000));
                    }
                },
                () =>
                {
                    if (TestIGraphic.Height != 200 && TestIGraphic.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IGraphic ISprite did NOT gradually resize!");
                }
                ));

            // The parent is resized instantly, and both it and its child are checked.
            Tests.Add(new FrameworkTestRecord("Parent Sprite resize",
                "Do the blue square and robot arm both increase in size?",
                new List<Action>
                {
                    () =>
                    {
                        // Same blue parent and child graphic as the other parent tests.
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        TestIGraphic.Location = new Point(50, 50);
                    },
                    () => { RectSprite.Resize(200, 200); }
                },
                () =>
                {
                    if (RectSprite.Height != 200 && RectSprite.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Parent ISprite did NOT resize!");
                    if (TestIGraphic.Height != 200 && TestIGraphic.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Child IGraphic ISprite did NOT resize!");
                }
                ));

            // The parent resizes gradually, and both sprites are checked at the midpoint and at
            // the end.
            Tests.Add(new FrameworkTestRecord("Parent Sprite gradual resize",
                "Do the blue square and robot arm both gradually increase in size?",
                new List<Action>
                {
                    () =>
                    {
                        RectSprite = Factory.RectangleFactory.Create();
                        RectSprite.Width = 100;
                        RectSprite.Height = 100;
                        RectSprite.SetColor(new Color(0, 0, 255));
                        TestIGraphic = InitializeGraphic("Graphic", RectSprite);
                        SpritesToBeCleanedUp.Add(RectSprite);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        RectSprite.Location = new Point(200, 200);
                        TestIGraphic.Location = new Point(50, 50);
                        // The child's size is captured after placement, as the baseline for the
                        // midpoint check.
                        originalIGraphicHeight = TestIGraphic.Height;
                        originalIGraphicWidth = TestIGraphic.Width;
                    },
                    () =>
                    {
                        // Only the parent is resized. The child is expected to grow with it.
                        RectSprite.ResizeTo(200, 200, 2000);
                        StateManager.WaitFor(Delay(1000));
                    },
                    () =>
                    {
                        if ((RectSprite.Height <= 100 || RectSprite.Height >= 200) &&
                            (RectSprite.Width <= 100 || RectSprite.Width >= 200))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - Parent ISprite did NOT gradually resize!");
                        // The child must also be between its captured size and 200 at the
                        // midpoint.
                        if ((TestIGraphic.Height <= originalIGraphicHeight || TestIGraphic.Height >= 200) &&
                            (TestIGraphic.Width <= originalIGraphicWidth || TestIGraphic.Width >= 200))
                            throw new FrameworkTestFailedException(
                                "**AUTOMATION TEST FAILED** - Child IGraphic ISprite did NOT gradually resize!");
                        // The second 1000 ms finishes the resize before verification.
                        StateManager.WaitFor(Delay(1000));
                    }
                },
                () =>
                {
                    if (RectSprite.Height != 200 && RectSprite.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Parent ISprite did NOT gradually resize!");
                    if (TestIGraphic.Height != 200 && TestIGraphic.Width != 200)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Child IGraphic ISprite did NOT gradually resize!");
                }
                ));

            #endregion

            #region Animation Sprite Tests

            // Plays the animation once, records each distinct frame, and times the play for the
            // later speed ratio test.
            Tests.Add(new FrameworkTestRecord("Animation Plays",
                "Do you see a cartoon monster slide up, unroll and wave a tentacle?",
                new List<Action>
                {
                    () =>
                    {
                        // A fresh animation each time, placed and started in the next interaction.
                        TestAnimation = InitializeAnimation("Animation");
                        SpritesToBeCleanedUp.Add(TestAnimation);
                    },
                    () =>
                    {
                        TestAnimation.Location = new Point(100, 100);
                        // start is taken right before Play. The verification subtracts it to get
                        // the play time used by the speed test.
                        start = DateTime.Now;
                        // Play is not waited on, so the next action can sample frames while the
                        // animation runs.
                        TestAnimation.Play();
                    },
                    () =>
                    {
                        // After the final frame has been seen on 10 consecutive interactions, the
                        // test advances. This gives the animation time to settle before the
                        // buttons are enabled.
                        if (MovingOn == 10)
                        {
                            MovingOn = 0;
                            StateManager.GoToNextInteraction();
                        }

                        if (TestAnimation.CurrentFrame < TestAnimation.TotalFrames - 1)
                        {
                            // Each distinct frame is recorded once, so the count is the number of
                            // different frames seen.
                            if (!animationFramesPlayed.Contains(TestAnimation.CurrentFrame))
                                animationFramesPlayed.Add(TestAnimation.CurrentFrame);
                            StateManager.RepeatInteraction();
                        }
                        else
                        {
                            if (!animationFramesPlayed.Contains(TestAnimation.CurrentFrame))
                                animationFramesPlayed.Add(TestAnimation.CurrentFrame);
                            // Counts interactions spent on the last frame, up to the 10 needed to
                            // move on.
                            MovingOn++;
                            StateManager.RepeatInteraction();
                        }
                    }
                },
                () =>
                {
                    // This elapsed time is read later by the speed ratio test. That test's window
                    // is meaningless unless this test ran first in the same dataset.
                    animationElapsedTime = DateTime.Now.Subtract(start);
                    // A missing frame only produces a warning that lists the frames that were
                    // seen.
                    if (animationFramesPlayed.Count != TestAnimation.TotalFrames)
                    {
                        string framesPlayed = "";
                        for (int i = 0; i < animationFramesPlayed.Count; i++)
                        {
                            // Builds a comma-separated list of the seen frames for the warning.
                            framesPlayed = framesPlayed + animationFramesPlayed[i] + ",";
                        }
                        // Removes the trailing comma left by the loop.
                        framesPlayed = framesPlayed.TrimEnd(',');
                        _logger.Warning("**AUTOMATION TEST WARNING** - Frames played (" + framesPlayed +
                                        ") did NOT match the total count expected (" + TestAnimation.TotalFrames +
                                        ")!");
                    }

                    // Mismatches are only logged as warnings. The test fails only if more than 4
                    // frames were never seen.
                    if (animationFramesPlayed.Count < TestAnimation.TotalFrames - 4)
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - Frames played (" +
                                                               animationFramesPlayed.Count +
                                                               ") did NOT match the total count (" +
                                                               TestAnimation.TotalFrames + ")!");
                }
                ));

            // Plays the same animation in reverse and samples frames down to 0.
            Tests.Add(new FrameworkTestRecord("Animation Plays reverse",
                "Does the previous animation play backwards (cartoon monster should end off screen after waving a tentacle then sliding down)?",
                new List<Action>
                {
                    () =>
                    {
                        TestAnimation = InitializeAnimation("Animation");
                        SpritesToBeCleanedUp.Add(TestAnimation);
                        // Cleared so that only frames seen in reverse are counted.
                        animationFramesPlayed.Clear();
                    },
                    () =>
                    {
                        TestAnimation.Location = new Point(100, 100);
                        // Play is not waited on, so sampling starts in the next interaction.
                        TestAnimation.Play(false);
                    },
                    () =>
                    {
                        if (MovingOn == 10)
                        {
                            MovingOn = 0;
                            StateManager.GoToNextInteraction();
                        }

                        // Mirrors the forward test: it samples while the frame is above 0, then
                        // counts 10 interactions at frame 0.
                        if (TestAnimation.CurrentFrame > 0)
                        {
                            if (!animationFramesPlayed.Contains(TestAnimation.CurrentFrame))
                                animationFramesPlayed.Add(TestAnimation.CurrentFrame);
                            StateManager.RepeatInteraction();
                        }
                        else
                        {
                            if (!animationFramesPlayed.Contains(TestAnimation.CurrentFrame))
                                animationFramesPlayed.Add(TestAnimation.CurrentFrame);
                            MovingOn++;
                            StateManager.RepeatInteraction();
                        }
                    }
                },
                () =>
                {
                    // Starts true. The check below can only clear it.
                    bool testFramesPlayedBackwards = true;

                    if (animationFramesPlayed.Count != TestAnimation.TotalFrames)
                    {
                        string framesPlayed = "";
                        for (int i = 0; i < animationFramesPlayed.Count; i++)
                        {
                            framesPlayed = framesPlayed + animationFramesPlayed[i] + ",";
                        }
                        framesPlayed = framesPlayed.TrimEnd(',');
                        _logger.Warning("**AUTOMATION TEST WARNING** - Frames played in Reverse (" + framesPlayed +
                                        ") did NOT match the total count expected (" + TestAnimation.TotalFrames +
                                        ")! Frames may have been dropped in the process of playing.");
                    }

                    for (int i = 0; i < animationFramesPlayed.Count; i++)
                    {
                        if (animationFramesPlayed[animationFramesPlayed.Count - 1] != 0)
                        {
                            testFramesPlayedBackwards = false;
                        }
                    }

                    if (!testFramesPlayedBackwards)
                    {
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IAnimation Frames did NOT play in Reverse order!");
                    }

                    // Like the forward test, more than 4 unseen frames is a failure.
                    if (animationFramesPlayed.Count < TestAnimation.TotalFrames - 4)
                    {
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - IAnimation Frames played (" +
                                                               animationFramesPlayed.Count +
                                                               ") did NOT match the total count (" +
                                                               TestAnimation.TotalFrames + ")!");
                    }
                }
                ));

            // Plays at half speed and checks that the play time scales from the normal run.
            Tests.Add(new FrameworkTestRecord("Animation Speed ratio test",
                "Does the same animation play, but this time much slower?",
                new List<Action>
                {
                    () =>
                    {
                        TestAnimation = InitializeAnimation("Animation");
                        SpritesToBeCleanedUp.Add(TestAnimation);
                    },
                    () =>
                    {
                        TestAnimation.Location = new Point(100, 100);
                        // The speed ratio of 0.5 is applied before Play.
                        TestAnimation.SpeedRatio = animationTestSpeed;
                        start = DateTime.Now;
                        // The wait returns once the play completes, so the verification's elapsed
                        // time covers the whole slowed play.
                        StateManager.WaitFor(TestAnimation.Play(true));
                    }
                },
                () =>
                {
                    // Window from the normal play time. For example, 2000 ms normal at 0.5 speed
                    // gives an expected 4000 ms, accepted between 3000 and 5000.
                    double cushion1000ms = animationElapsedTime.TotalMilliseconds / animationTestSpeed - 1000;
                    double cushion1500ms = animationElapsedTime.TotalMilliseconds / animationTestSpeed + 1000;
                    // The elapsed time is measured when verification runs, one step after the play
                    // wait ended.
                    animationAlteredElapsedTime = DateTime.Now.Subtract(start);
                    if (!(animationAlteredElapsedTime.TotalMilliseconds > cushion1000ms &&
                          animationAlteredElapsedTime.TotalMilliseconds < cushion1500ms))
                        throw new FrameworkTestFailedException("**AUTOMATION TEST FAILED** - IAnimation did NOT play at the altered speed! - Range (" + cushion1000ms + "-"+ cushion1500ms + ") - Actual Speed (" + animationAlteredElapsedTime.TotalMilliseconds + ")");
                }
                ));

            // The animation is resized to 100x200 before playing, and the size must read back
            // exactly.
            Tests.Add(new FrameworkTestRecord("Resize Animation Test", "Does the animation get smaller and still play?",
                new List<Action>
                {
                    () =>
                    {
                        TestAnimation = InitializeAnimation("Animation");
                        SpritesToBeCleanedUp.Add(TestAnimation);
                    },
                    () =>
                    {
                        // The resize happens before the location is set and before playing.
                        TestAnimation.Resize(100, 200);
                        TestAnimation.Location = new Point(100, 100);
                        StateManager.WaitFor(TestAnimation.Play(true));
                    }
                },
                () =>
                {
                    const double width = 100;
                    const double height = 200;
                    // Both dimensions must match exactly.
                    if (TestAnimation.Width != width || TestAnimation.Height != height)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - Width and height of resized animation not correct");
                }
                ));

            // The animation is flipped horizontally before playing, and the flip flag is checked.
            Tests.Add(new FrameworkTestRecord("Animation flip horizontally", "Does the animation look mirrored?",
                new List<Action>
                {
                    () =>
                    {
                        TestAnimation = InitializeAnimation("Animation");
                        SpritesToBeCleanedUp.Add(TestAnimation);
                    },
                    () =>
                    {
                        TestAnimation.Location = new Point(100, 100);
                        // The flip is applied before Play.
                        TestAnimation.FlipHorizontally();
                        StateManager.WaitFor(TestAnimation.Play(true));
                    }
                },
                () =>
                {
                    // Only the flag is checked. Whether the frames look mirrored is left to the
                    // operator.
                    if (!TestAnimation.IsFlippedHorizontally)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - IAnimation not flipped Correctly");
                }
                ));

            #endregion

            // All dataset 1 tests run, from the first.
            StartTest = 0;
        }

        private void SetUpVideoTestRecords()
        {
            // start and end bracket the second play in the replay test. start is also reused by
            // later timed video tests.
            DateTime start = new DateTime();
            DateTime end = new DateTime();
            // Samples of the video's position during a move. Each verification clears them.
            List<Point> rectPoints = new List<Point>();

            // Plays the video twice and checks that the second play lasted close to the reported
            // duration.
            Tests.Add(new FrameworkTestRecord("Video Replay Test", "Does the video play through twice?",
                new List<Action>
                {
                    () =>
                    {
                        // The first video asset is used only by this test. The rest use the
                        // second.
                        _testVideo = InitializeVideo("Video1");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        // Sets the video to 200x150 before the first play.
                        _testVideo.Resize(200, 150, true);
                        // The first play is waited on, so the pause and the second play come after
                        // it ends.
                        StateManager.WaitFor(_testVideo.Play());
                    },
                    () => { StateManager.WaitFor(Delay(1000)); },
                    () =>
                    {
                        // Only the second play is timed, after a 1000 ms pause, to check that
                        // replay runs the full length.
                        start = DateTime.Now;
                        StateManager.WaitFor(_testVideo.Play());
                    },
                    () => { end = DateTime.Now; }
                },
                () =>
                {
                    // Allows up to 1500 ms short of the reported duration. For example, for a
                    // 10000 ms video, 8500 ms or more passes.
                    if ((end - start).TotalMilliseconds < _testVideo.Duration.TotalMilliseconds - 1500)
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestVideo did not play all the way through the second time. " +
                            "Expected Duration:  (" + _testVideo.Duration.TotalMilliseconds + "). " +
                            "Actual Duration : (" + (end - start).TotalMilliseconds + ")");
                }
                ));

            // The video is moved while playing, and the sampled path must classify as "bounce".
            Tests.Add(new FrameworkTestRecord("Video Bounce test", "Does the video Bounce while playing?",
                new List<Action>
                {
                    () =>
                    {
                        // Each video test creates its own video object.
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        // Placed and sized before playing.
                        _testVideo.Location = new Point(200, 200);
                        _testVideo.Resize(200, 150, true);
                        // Play is not awaited, so movement is applied while the video is playing.
                        _testVideo.Play();
                    },
                    () => { StateManager.WaitFor(Delay(2000)); },
                    () =>
                    {
                        start = DateTime.Now;
                        // A 3000 ms bounce, started 2000 ms into playback.
                        _testVideo.BounceTo(new Point(300, 300), 3000);
                    },
                    () =>
                    {
                        // Sampling runs 300 ms past the bounce.
                        if ((DateTime.Now - start).TotalMilliseconds < 3300)
                        {
                            rectPoints.Add(_testVideo.Location);
                            StateManager.RepeatInteraction();
                        }
                    },
                    () => { _testVideo.Stop(); }
                },
                () =>
                {
                    // Classified and cleared, as in the sprite movement tests.
                    string results = Verify.VerifyMovement(rectPoints);
                    rectPoints.Clear();
                    if (results != "bounce")
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestVideo MoveType was not 'bounce' - MoveType was: (" +
                            results + ")");
                }
                ));

            // Same as the bounce test, using SlideTo, and the path must classify as "slide".
            Tests.Add(new FrameworkTestRecord("Video SlideTo test", "Does the video Slide while playing?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        _testVideo.Resize(200, 150, true);
                        _testVideo.Play();
                    },
                    () => { StateManager.WaitFor(Delay(2000)); },
                    () =>
                    {
                        start = DateTime.Now;
                        // A 3000 ms slide to (300,300).
                        _testVideo.SlideTo(new Point(300, 300), 3000);
                    },
                    () =>
                    {
                        if ((DateTime.Now - start).TotalMilliseconds < 3300)
                        {
                            rectPoints.Add(_testVideo.Location);
                            StateManager.RepeatInteraction();
                        }
                    },
                    () => { _testVideo.Stop(); }
                },
                () =>
                {
                    // This test requires "slide".
                    string results = Verify.VerifyMovement(rectPoints);
                    rectPoints.Clear();
                    if (results != "slide")
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestVideo MoveType was not 'slide' - MoveType was: (" +
                            results + ")");
                }
                ));

            // Same as the bounce test, using MoveTo, and the path must classify as "move".
            Tests.Add(new FrameworkTestRecord("Video MoveTo test", "Does the video Move while playing?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        _testVideo.Resize(200, 150, true);
                        _testVideo.Play();
                    },
                    () => { StateManager.WaitFor(Delay(2000)); },
                    () =>
                    {
                        start = DateTime.Now;
                        // A 3000 ms move to (300,300).
                        _testVideo.MoveTo(new Point(300, 300), 3000);
                    },
                    () =>
                    {
                        if ((DateTime.Now - start).TotalMilliseconds < 3300)
                        {
                            rectPoints.Add(_testVideo.Location);
                            StateManager.RepeatInteraction();
                        }
                    },
                    () => { _testVideo.Stop(); }
                },
                () =>
                {
                    string results = Verify.VerifyMovement(rectPoints);
                    rectPoints.Clear();
                    if (results != "move")
                        throw new FrameworkTestFailedException(
                            "**AUTOMATION TEST FAILED** - TestVideo MoveType was not 'slide' - MoveType was: (" +
                            results + ")");
                }
                ));

            // The video is placed at (200,200), sized 400x300 and played through.
            Tests.Add(new FrameworkTestRecord("Video resize test",
                "Is the video at position 200,200 and is it 400x300?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        // Sized 400x300 before playing.
                        _testVideo.Resize(400, 300, true);
                        // Verification runs after the play completes.
                        StateManager.WaitFor(_testVideo.Play());
                    }
                },
                () =>
                {
                    if (_testVideo.Location.X != 200 && _testVideo.Location.Y != 200 && _testVideo.Width != 400 &&
                        _testVideo.Height != 300)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo did was not positioned and sized correctly"));
                }
                ));

            // Plays at 400x300, then after 6000 ms switches instantly to 200x150 while playing.
            Tests.Add(new FrameworkTestRecord("Video resize test 2", "Does the video resize after playing a part of it?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        // Starts larger so the later shrink is visible.
                        _testVideo.Resize(400, 300, true);
                        // Not waited on, so the delays and the resize below happen during
                        // playback.
                        _testVideo.Play();
                    },
                    () => { StateManager.WaitFor(Delay(6000)); },
                    () => { _testVideo.Resize(200, 150, true); },
                    () => { StateManager.WaitFor(Delay(3000)); },
                    () => { _testVideo.Stop(); }
                },
                () =>
                {
                    // The resize must not move the video.
                    if (_testVideo.Location.X != 200 || _testVideo.Location.Y != 200)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo location is NOT in the correct location."));
                    if (_testVideo.Width != 200 && _testVideo.Height != 150)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo did NOT resize correctly part way through playing."));
                }
                ));

            // Like the previous test, but shrinks gradually with ResizeTo over 2000 ms.
            Tests.Add(new FrameworkTestRecord("Video ResizeTo test",
                "Does the video resize gradually to a new size while playing?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        // Starts at 400x300 and is played without waiting.
                        _testVideo.Location = new Point(200, 200);
                        _testVideo.Resize(400, 300, true);
                        _testVideo.Play();
                    },
                    () => { StateManager.WaitFor(Delay(6000)); },
                    () => { _testVideo.ResizeTo(200, 150, 2000); },
                    () => { StateManager.WaitFor(Delay(3000)); },
                    () => { _testVideo.Stop(); }
                },
                () =>
                {
                    // The gradual resize must not move the video either.
                    if (_testVideo.Location.X != 200 || _testVideo.Location.Y != 200)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo location is NOT in the correct location."));
                    if (_testVideo.Width != 200 && _testVideo.Height != 150)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo did NOT resize correctly part way through playing."));
                }
                ));

            // A graphic overlaps the video, and the graphic's ZIndex must not be below the
            // video's.
            Tests.Add(new FrameworkTestRecord("Video layering test", "Is the Graphic on top of the video?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        // The graphic is created alongside the video, and both are registered for
                        // cleanup.
                        TestIGraphic = InitializeGraphic("Graphic");
                        SpritesToBeCleanedUp.Add(_testVideo);
                        SpritesToBeCleanedUp.Add(TestIGraphic);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        _testVideo.Resize(300, 300, true);
                        TestIGraphic.Location = new Point(250, 175);
                        TestIGraphic.Visible = true;
                        // The graphic's ZIndex is set to 1, and the check compares it with the
                        // video's ZIndex.
                        TestIGraphic.ZIndex = 1;
                    },
                    () => { _testVideo.Play(); },
                    () => {StateManager.WaitFor(Delay(5000)); },
                    () => { _testVideo.Stop(); }
                },
                () =>
                {
                    // Passes when the video's ZIndex is not above the graphic's.
                    if (_testVideo.ZIndex > TestIGraphic.ZIndex)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo did not layer correctly"));
                }
                ));

            // A timer pauses the video, and verification checks that it is paused.
            Tests.Add(new FrameworkTestRecord("Video pause test",
                "Does the video pause after 3 seconds?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        _testVideo.Resize(300, 300, true);
                        // The timer pauses the video 3000 ms after it is started, here before Play
                        // is called in the next interaction.
                        IActivityTimer timer = InitializeActivityTimer(3000, (sender, args) => { _testVideo.Pause(); });
                        // This timer is local to the action and separate from TimeoutTimer.
                        timer.Start();
                    },
                    () =>
                    {
                        // start marks the play so the check below can tell whether 3 seconds have
                        // passed.
                        start = DateTime.Now;
                        _testVideo.Play();
                        // Waits 4000 ms, the value of END_STATE, so the 3000 ms pause timer has
                        // fired by verification.
                        StateManager.WaitFor(Delay(END_STATE));
                    }
                },
                () =>
                {
                    // Fails only when the video is not paused and more than 3 seconds have passed
                    // since Play.
                    if (!_testVideo.IsPaused && DateTime.Now.Subtract(start) >
                        new TimeSpan(0, 0, 3))
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo did not pause"));
                }
                ));

            // Shared with the closures below. _finished is reset in the first action, so each run
            // starts unfinished.
            VideoWaitEvent videoWaitEvent = null;
            // Set by the Finished handler. Verification requires it to be true.
            bool _finished = false;

            // Pauses the video by timer, waits, resumes it, and requires it to finish.
            Tests.Add(new FrameworkTestRecord("Video pause and resume test",
                "Does the video pause after 3 seconds then resume and finish?",
                new List<Action>
                {
                    () =>
                    {
                        _testVideo = InitializeVideo("Video2");
                        // Reset so a leftover value cannot make this run pass.
                        _finished = false;
                        SpritesToBeCleanedUp.Add(_testVideo);
                    },
                    () =>
                    {
                        _testVideo.Location = new Point(200, 200);
                        // The handler sets the captured flag when the video finishes.
                        _testVideo.Finished += (s,e)=> { _finished = true;};
                        _testVideo.Resize(300, 300, true);
                        // A second local timer, which pauses this test's video after 3000 ms.
                        IActivityTimer timer = InitializeActivityTimer(3000, (sender, args) => { _testVideo.Pause(); });
                        timer.Start();
                    },
                    () =>
                    {
                        start = DateTime.Now;
                        // The play wait event is kept so a later step can wait on it.
                        videoWaitEvent = _testVideo.Play();
                        StateManager.WaitFor(Delay(END_STATE));
                    },
                    () =>
                    {
                        // The same pause check as the previous test, made before resuming.
                        if (!_testVideo.IsPaused && DateTime.Now.Subtract(start) >
                            new TimeSpan(0, 0, 3))
                            throw new FrameworkTestFailedException(
                                string.Format("**AUTOMATION TEST FAILED** - IVideo did not pause"));
                        // Waits on the original Play event, then resumes. The Finished handler
                        // must set _finished before verification runs.
                        StateManager.WaitFor(videoWaitEvent);
                        // Resume is called in the same action that set up the wait.
                        _testVideo.Resume();
                    }
                },
                () =>
                {
                    // Fails if the video is still playing or never raised Finished.
                    if (_testVideo.IsPlaying || !_finished)
                        throw new FrameworkTestFailedException(
                            string.Format("**AUTOMATION TEST FAILED** - IVideo did not finish after pause"));
                }
                ));

            // All nine video tests run, from the first.
            StartTest = 0;
        }
    }
}
