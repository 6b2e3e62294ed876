/*
 * Drives the WhatsTheProblem activity automatically under two test modes. Each state method of the
 * base class is hidden by a wrapper that runs the base step and then acts for the current
 * interaction number. Most wrappers first check whether the run should end. They then run the base
 * step inside its own try, so its errors are logged apart from automation errors, verify the flow
 * at interaction 0, and at later interactions click sprites or release a held mouse button. The
 * drag-and-drop passage states share the _problemOrSolution tag, the click offsets and a start
 * time, so the helpers form a small state machine: a Setup...Click method clicks a sentence,
 * ProblemLocation or SolutionLocation picks up the resulting popup and fixes its start and target
 * points, and WalkToProblem or WalkToSolution drags it there and lets go. SetFlow records the
 * expected state order in the constructor, and WrapUp posts the final result once.
 */
using System;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_WhatsTheProblem
{
    /// <summary>
    /// Registers the class for both NoSkip and Controller runs; the state methods read
    /// _automation.TestMode to choose which buttons and sentences to click in each mode.
    /// </summary>
    [AutomationMode(TestModes.NoSkip, true)]
    [AutomationMode(TestModes.Controller, true)]
    [AutomationActivityTest]
    public class Test_WhatsTheProblem : WhatsTheProblem.WhatsTheProblem
    {
        /// <summary>
        /// Automation service given to the constructor; every state method routes its clicks, error
        /// logging and flow checks through it.
        /// </summary>
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Consulted for IsGUIMode; outside GUI mode the code sets fixed sprite sizes and disposes
        /// animations itself.
        /// </summary>
        readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Current position of the dragged popup. It starts at the popup centre and is moved by
        /// WalkToPoint, through its ref argument, on each call until the target is reached.
        /// </summary>
        Point _boxLocation;
        /// <summary>
        /// Centre of area one, the drop target for the problem sentence, set by ProblemLocation.
        /// </summary>
        Point _problemBoxLocation;
        /// <summary>
        /// Centre of area two, the drop target for the solution sentence, set by SolutionLocation.
        /// </summary>
        Point _solutionBoxLocation;
        /// <summary>
        /// Tag that links the passage steps. It is set by the Setup...Click methods, the walk
        /// methods and the DownloadAfterClick cases, and read by DownloadAfterClick to choose
        /// between Problem, Solution, Distractor, Solution1 and DistractorAfterCorrectSolution
        /// handling. It starts null, which matches none of the cases.
        /// </summary>
        string _problemOrSolution;
        /// <summary>
        /// Index into Passages[0].Solutions used when the correct solution is clicked again after a
        /// distractor; this class never assigns it, so it stays 0.
        /// </summary>
        int _solutionIndex;
        /// <summary>
        /// Text-based point at the middle of the chosen sentence, from GetSentencePointToClick,
        /// before the offsets are added.
        /// </summary>
        Point _clickPoint;
        /// <summary>
        /// Point actually clicked: _clickPoint shifted by _xOffset and _yOffset.
        /// </summary>
        Point _pointToClick;
        /// <summary>
        /// Time of the last sentence click; the Setup...Click methods compare it to now to decide
        /// whether a held click has lasted longer than WaitTimeBeforeAction.
        /// </summary>
        DateTime _startTime;
        /// <summary>
        /// Milliseconds a sentence click may stay in progress before it is released and retried
        /// with larger offsets.
        /// </summary>
        const int WaitTimeBeforeAction = 2000;
        /// <summary>
        /// Interaction number captured before each base call; -1 until the first state runs.
        /// </summary>
        int _currentInteraction = -1;
        readonly IDateTime _dateTime;
        /// <summary>
        /// Guards WrapUp so the final result is posted only once.
        /// </summary>
        bool _posted = false;
        /// <summary>
        /// Overall result handed to VerifyFlowAtEnd; it starts true and no other line in this class
        /// sets it.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// When true, the constructor adds a grid and a mouse indicator and the helpers write @@@@
        /// DEBUG @@@@ log lines.
        /// </summary>
        bool _debug = false;
        /// <summary>
        /// Counter for the signal-word click sequence: SignalWords sets it to 1, and PlayWordAudio
        /// advances it from 1 to 5 and then back to 0, clicking one textbox per visit.
        /// </summary>
        int _signalWordsClick = 0;
        /// <summary>
        /// Counter for the three smile clicks: MoreThanOneSolution clicks the first smile and sets
        /// it to 1, and MoreThanOneSolutionClick clicks the second and third and resets it to 0.
        /// </summary>
        int _smileClickCount = 0;
        bool _readText = false;
        /// <summary>
        /// Pixels added to each sentence click point. Both offsets grow by one each time a held
        /// click times out, so a retry lands at a slightly different spot, for example 7,10 and
        /// then 8,11.
        /// </summary>
        int _xOffset = 7;
        int _yOffset = 10;

        /// <summary>
        /// Wires the automation to this activity and then builds the expected flow. The debug
        /// helpers are created only when _debug is true, and _debug is initialised to false.
        /// </summary>
        public Test_WhatsTheProblem(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, ISelectableTextFactory selectableTextFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IAutomationDetector automationDetector)
            : base(dependencies, selectableTextFactory, audioSyncHighlighterFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Registers this activity with the automation before any state method can run.
            _automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            //An extra mouse is created for debugging purposes to help create better test. This mouse will not affect a test
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }
            _dateTime = datetime;
            // Must run after _automation is assigned, because SetFlow fills _automation.Flow.
            SetFlow();
        }

        /// <summary>
        /// Intro wrapper. At interaction 3 it answers the opening question: NoSkip clicks the yes
        /// button and Controller clicks the no button. Interaction 4 releases any click still in
        /// progress, so the next state starts with the button up.
        /// </summary>
        [State(100)]
        public new void Intro()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                // When the end control has been used, LetsGo is called and the base step is
                // skipped entirely for this interaction.
                LetsGo();
                return;
            }

            try
            {
                // Captured before the base step, so the switch acts on the interaction that was
                // just run even if the base step moves StateManager.Interaction on.
                _currentInteraction = StateManager.Interaction;
                // Inner try: a failure in the activity itself is logged as an activity error, and
                // the automation switch below still runs.
                try
                {
                    base.Intro();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                //Sets up the automation at this point in the task
                switch (_currentInteraction)
                {
                    case 0:
                        // At interaction 0 of each state, the state and interaction are reported
                        // to VerifyFlow, to be checked against the list built in SetFlow.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        //Test_Yes mode clicks on the yes button
                        if (_automation.TestMode == TestModes.NoSkip)
                        {
                            _automation.Controller.ClickOnSprite(test_yesButton);
                        }
                        //Test_No mode clicks on the no button
                        if (_automation.TestMode == TestModes.Controller)
                        {
                            _automation.Controller.ClickOnSprite(test_noButton);
                        }
                        break;
                    // Interaction 4 only releases the mouse if the button click is still being
                    // processed; otherwise it does nothing.
                    case 4:
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Outer catch: failures of the automation actions are logged separately from
                // activity errors, and the state method returns normally.
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Narrated state; the automation only verifies the flow at interaction 0.
        /// </summary>
        [State(101)]
        public new void ATaleOfProblemsAndSolutions()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.ATaleOfProblemsAndSolutions();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Wraps ClickProbAndSoluState but runs base.ClickProblem as its step. Interaction 3 clicks
        /// the problem text, and interaction 4 releases the button if that click is still in
        /// progress.
        /// </summary>
        [State(200)]
        public new void ClickProbAndSoluState()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.ClickProblem();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        //Clicks on the problem text once it is on screen
                        _automation.Controller.ClickOnSprite(test_problemText);
                        break;
                    case 4:
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 2 clicks the solution text, and interaction 3 releases a click that is still
        /// in progress.
        /// </summary>
        [State(201)]
        public new void ClickProbState()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.ClickProbState();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // Clicks on the solution text once it is on screen
                        _automation.Controller.ClickOnSprite(test_solutionText);
                        break;
                    case 3:
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 6 clicks the problem signal-word box and arms _signalWordsClick at 1, so
        /// that PlayWordAudio continues with the next box.
        /// </summary>
        [State(202)]
        public new void SignalWords()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.SignalWords();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        //Clicks on the problem signal words once they are on screen
                        _automation.Controller.ClickOnSprite(test_problemTextbox);
                        _signalWordsClick = 1;
                        break;
                    case 7:
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Reached once per signal word; each time interaction 1 runs, the counter picks the next
        /// textbox. Trace: after SignalWords the counter is 1, so successive visits click
        /// challenge, difficulty, solution, fix and resolve in turn, and the counter ends at 0.
        /// After that, interaction 1 matches no case and clicks nothing.
        /// </summary>
        [State(203)]
        public new void PlayWordAudio()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.PlayWordAudio();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        switch (_signalWordsClick)
                        {
                            //clicks on the challenge
                            case 1:
                                _automation.Controller.ClickOnSprite(test_challengeTextbox);
                                _signalWordsClick = 2;
                                break;
                            //clicks on the difficulty
                            case 2:
                                _automation.Controller.ClickOnSprite(test_difficultyTextbox);
                                _signalWordsClick = 3;
                                break;
                            //clicks on the solution
                            case 3:
                                _automation.Controller.ClickOnSprite(test_solutionTextbox);
                                _signalWordsClick = 4;
                                break;
                            //clicks on the fix
                            case 4:
                                _automation.Controller.ClickOnSprite(test_fixTextbox);
                                _signalWordsClick = 5;
                                break;
                            //clicks on the resolve
                            case 5:
                                _automation.Controller.ClickOnSprite(test_resolveTextbox);
                                _signalWordsClick = 0;
                                break;
                        }
                        break;
                    case 2:
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Narrated state; only the flow check at interaction 0 is added.
        /// </summary>
        [State(204)]
        public new void NotAlwaysProblemsSoltuions()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.NotAlwaysProblemsSoltuions();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// EmptyAutomationState is handed the base step plus the current state and interaction;
        /// this state has no automation actions of its own.
        /// </summary>
        [State(300)]
        public new void FirstPassage()
        {
            _automation.EmptyAutomationState(base.FirstPassage, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Starts the drag-and-drop practice. Interaction 0 also fixes sprite sizes outside GUI
        /// mode. Interaction 3 clicks the first sentence to drag: the problem in NoSkip mode and
        /// distractor 0 in Controller mode. In both modes the tag is Problem, so DownloadAfterClick
        /// drags the sentence toward area one.
        /// </summary>
        [State(301)]
        public new void FirstPassagePractice()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.FirstPassagePractice();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Outside GUI mode these sizes are set to fixed values, and the centre
                        // points used as drag targets are computed from them; with area one at 323
                        // by 206, the target is X+161, Y+103.
                        if (!_automationDetector.IsGUIMode)
                        {
                            test_textBackground.Width = 715;
                            test_textBackground.Height = 315;
                            test_areaOneBackground.Width = 323;
                            test_areaOneBackground.Height = 206;
                            test_areaTwoBackground.Width = 323;
                            test_areaTwoBackground.Height = 206;
                        }
                        break;
                    case 3:
                        //Test_Yes Mode is passed in
                        if (_automation.TestMode == TestModes.NoSkip)
                        {
                            SetupProblemClick();
                        }
                        //Test_No Mode is passed in
                        if (_automation.TestMode == TestModes.Controller)
                        {
                            // Controller mode starts with distractor 0 but tags it Problem, so it
                            // is dragged into area one first; WalkToProblem retags it Distractor
                            // after the drop.
                            SetupDistractorClick(0);
                            _problemOrSolution = "Problem";
                        }
                        break;
                    case 4:
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// At interaction 2, NoSkip clicks solution 0 and Controller clicks distractor 0. Both tag
        /// the drag as Solution, so it heads for area two.
        /// </summary>
        [State(302)]
        public new void FirstPassageSolution()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.FirstPassageSolution();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        //Test_Yes Mode is passed in
                        if (_automation.TestMode == TestModes.NoSkip)
                        {
                            SetupSolutionClick(0);
                            _problemOrSolution = "Solution";
                        }
                        //Test_No Mode is passed in
                        if (_automation.TestMode == TestModes.Controller)
                        {
                            SetupDistractorClick(0);
                            _problemOrSolution = "Solution";
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Pass-through state like FirstPassage, with no automation actions.
        /// </summary>
        [State(303)]
        public new void FirstPassageFinal()
        {
            _automation.EmptyAutomationState(base.FirstPassageFinal, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Pass-through state like FirstPassage, with no automation actions.
        /// </summary>
        [State(304)]
        public new void ReadThePassage()
        {
            _automation.EmptyAutomationState(base.ReadThePassage, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// The drag loop for the passage; it is entered repeatedly. Interaction 1 picks up the
        /// popup created for the clicked sentence and fixes its start and target points, and
        /// interaction 2 drags it. _problemOrSolution chooses the target area and the follow-up: a
        /// correct sentence is simply dropped, while a dropped distractor whose popup is later
        /// disposed leads to a new sentence click.
        /// </summary>
        [State(305)]
        public new void DownloadAfterClick()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.DownloadAfterClick();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        // Outside GUI mode the popup gets a fixed 300 by 153 size, so its centre,
                        // used as the drag start, is X+150, Y+76 after integer division.
                        if (!_automationDetector.IsGUIMode)
                        {
                            test_textDragAndDrop.CurrentPopup.Width = 300;
                            test_textDragAndDrop.CurrentPopup.Height = 153;
                        }
                        break;
                    case 1:
                        // Both test modes take the same path for Problem and Solution; the mode
                        // guards only limit these labels to NoSkip and Controller runs.
                        switch (_problemOrSolution)
                        {
                            //Problem case in Test_Yes mode
                            case "Problem" when _automation.TestMode == TestModes.NoSkip:
                            //Problem case in Test_No mode
                            case "Problem" when _automation.TestMode == TestModes.Controller:
                                if (_debug) _logger.Info($"@@@@ DEBUG @@@@ Entered Problem case");
                                // ProblemLocation may only release a held click on this call and
                                // then pick up the popup on the next one.
                                ProblemLocation();
                                break;
                            //Solution case in Test_Yes mode
                            case "Solution" when _automation.TestMode == TestModes.NoSkip:
                            //Solution case in Test_No mode
                            case "Solution" when _automation.TestMode == TestModes.Controller:
                                if (_debug) _logger.Info($"@@@@ DEBUG @@@@ Entered solution case");
                                SolutionLocation();
                                break;
                            //Distractor case if the automation has input a distractor (in Test_No mode)
                            case "Distractor":
                                if (_debug) _logger.Info($"@@@@ DEBUG @@@@ Entered Distractor case");
                                if (test_textDragAndDrop.AreaOneEnabled)
                                {
                                    //input into area one
                                    _problemOrSolution = "Problem";
                                    ProblemLocation();
                                }
                                else
                                {
                                    //input into area two
                                    _problemOrSolution = "Solution";
                                    SolutionLocation();
                                }
                                break;
                            //Case if the automation has input a distractor and then input the correct solution
                            case "DistractorAfterCorrectSolution":
                                // Treated as a solution drag toward area two from here on.
                                _problemOrSolution = "Solution";
                                SolutionLocation();
                                break;
                        }
                        break;
                    case 2:
                        // Interaction 2 either keeps dragging a correct sentence or, after a
                        // distractor drop, chooses the next sentence to click.
                        switch (_problemOrSolution)
                        {
                            //Moves the problem sentence into the activity
                            case "Problem":
                                WalkToProblem();
                                break;
                            //Moves the solution sentence into the activity
                            case "Solution":
                                WalkToSolution();
                                break;
                            //If the automation has input a distractor and then moves it back out to pick a new sentence
                            case "Distractor":
                                // A new sentence is clicked only once the dropped popup has been
                                // disposed; while it still exists, this step does nothing.
                                if (test_textDragAndDrop.CurrentPopup.IsDisposed)
                                {
                                    // While area one is enabled, the next click serves the problem
                                    // side; otherwise it serves the solution side. When
                                    // test_isBeingGivenAnswer is true the correct sentence is
                                    // clicked; otherwise distractor 0 is clicked again.
                                    if (test_textDragAndDrop.AreaOneEnabled)
                                    {
                                        if (test_isBeingGivenAnswer)
                                        {
                                            SetupProblemClick();
                                        }
                                        else
                                        {
                                            SetupDistractorClick(0);
                                        }
                                    }
                                    else
                                    {
                                        if (test_isBeingGivenAnswer)
                                        {
                                            SetupSolutionClick(_solutionIndex);
                                        }
                                        else 
                                        {
                                            SetupDistractorClick(0);
                                        }
                                    }
                                }
                                break;
                            //If the automation has already put in the solution and then put in a distractor it then goes to pick a new sentence
                            case "Solution1":
                                // Clicks solution _solutionIndex again; SetupSolutionClick then
                                // sets the tag to Solution.
                                SetupSolutionClick(_solutionIndex);
                                break;
                            //If the automation has already put in the solution and then put in a distractor it then goes to pick a new sentence
                            case "DistractorAfterCorrectSolution":
                                // SetupDistractorClick leaves the tag unchanged, so the next
                                // interaction 1 handles it under DistractorAfterCorrectSolution
                                // and drags it toward area two.
                                SetupDistractorClick(0);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 0 also releases any click left held from the drag states. Interaction 4
        /// clicks the first small smile and sets _smileClickCount to 1 for
        /// MoreThanOneSolutionClick.
        /// </summary>
        [State(400)]
        public new void MoreThanOneSolution()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.MoreThanOneSolution();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        //Shuts down a click if the setup is still processing
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                    case 4:
                        _automation.Controller.ClickOnSprite(test_smallSmile);
                        _smileClickCount = 1;
                        break;
                    //Shuts down a click if the setup is still processing
                    case 5:
                        if (_automation.Controller.IsProcessingClick)
                            _automation.Controller.ReleaseMouseButton();
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Each visit to interaction 1 clicks the next smile. Count 1 clicks the second smile and
        /// moves to 2; count 2 clicks the third and resets to 0; count 0 clicks nothing.
        /// </summary>
        [State(401)]
        public new void MoreThanOneSolutionClick()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.MoreThanOneSolutionClick();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        switch (_smileClickCount)
                        {
                            case 1:
                                _automation.Controller.ClickOnSprite(test_smallSmile2);
                                _smileClickCount = 2;
                                break;
                            case 2:
                                _automation.Controller.ClickOnSprite(test_smallSmile3);
                                _smileClickCount = 0;
                                break;
                        }
                        break;
                    //Shuts down a click if the setup is still processing
                    case 2:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 3 clears random animations outside GUI mode. Interaction 4 posts the result
        /// on its first run and calls AutomationLetsGo on later runs.
        /// </summary>
        [State(500)]
        public new void WrapUp()
        {
            //Checks if the end button was clicked
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.WrapUp();
                }
                catch (Exception ex)
                {
                    _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        AccountForRandomAnimations();
                        break;
                    case 4:
                        //Posts the final result
                        if (!_posted)
                        {
                            // VerifyFlowAtEnd receives the running result, and its return value is
                            // what gets logged and posted. Setting _posted here keeps a repeated
                            // interaction 4 from posting twice.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info($"Final result: {_passed} TestMode: {_automation.TestMode} Dataset: {DataSet}");
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            // Later runs of interaction 4 hand control on through AutomationLetsGo
                            // instead of posting again.
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Prepares a solution drag. If a click is still in progress, it only releases it and
        /// returns, leaving the pick-up for the next call. Otherwise it sets the drag start to the
        /// popup centre and the target to the centre of area two, then clicks the popup. Example: a
        /// popup at 400,300 sized 300 by 153 starts the drag at 550,376.
        /// </summary>
        void SolutionLocation()
        {
            //Shuts down a click if the setup is still processing
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                return;
            }
            //Sets up the click to pick up the solution sentence
            _boxLocation = new Point(test_textDragAndDrop.CurrentPopup.X + test_textDragAndDrop.CurrentPopup.Width / 2, test_textDragAndDrop.CurrentPopup.Y + test_textDragAndDrop.CurrentPopup.Height / 2);
            _solutionBoxLocation = new Point(test_areaTwoBackground.X + test_areaTwoBackground.Width / 2, test_areaTwoBackground.Y + test_areaTwoBackground.Height / 2);
            //Clicks on the sentence to pick it up
            _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup);
            if (_debug) _logger.Info($"@@@@ DEBUG @@@@ setup Solution popup and solution box locations and click popup");
        }

        /// <summary>
        /// Called on each interaction 2. While button 0 is held and the popup is enabled, each call
        /// moves _boxLocation toward the area two centre. When WalkToPoint reports arrival and a
        /// click is in progress, the button is released. The tag becomes Solution in NoSkip mode or
        /// when the answer is being given, and Distractor otherwise, which routes the next steps
        /// through the distractor handling. If the button is not held, the popup is clicked to pick
        /// it up again.
        /// </summary>
        void WalkToSolution()
        {
            //The solution sentence has been picked up start to walk into the activity
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                //Only walks while the solution sentence is still visible
                if (test_textDragAndDrop.CurrentPopup.IsEnabled)
                {
                    //walks the solution sentence into the activity
                    if (_automation.Controller.WalkToPoint(ref _boxLocation, _solutionBoxLocation, 2))
                    {
                        if (_debug) _logger.Info($"@@@@ DEBUG @@@@ Click Solution start walk to point");
                        //Releases the click after it finished walking to the point
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            if (_automation.TestMode == TestModes.NoSkip || test_isBeingGivenAnswer)
                            {
                                _problemOrSolution = "Solution";
                            }
                            else
                            {
                                _problemOrSolution = "Distractor";
                            }
                        }
                    }
                }
            }
            else
            {
                //Clicks on the problem or soltuion sentence
                _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup);
            }
        }

        /// <summary>
        /// Mirror of SolutionLocation aimed at the centre of area one; with area one at 50,120
        /// sized 323 by 206, the target is 211,223.
        /// </summary>
        void ProblemLocation()
        {
            //Shuts down a click if the setup is still processing
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                return;
            }
            //Sets up the click to pick up the problem sentence
            _boxLocation = new Point(test_textDragAndDrop.CurrentPopup.X + test_textDragAndDrop.CurrentPopup.Width / 2, test_textDragAndDrop.CurrentPopup.Y + test_textDragAndDrop.CurrentPopup.Height / 2);
            _problemBoxLocation = new Point(test_areaOneBackground.X + test_areaOneBackground.Width / 2, test_areaOneBackground.Y + test_areaOneBackground.Height / 2);
            _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup);
            if (_debug) _logger.Info($"@@@@ DEBUG @@@@ setup Solution popup and solution box locations and click popup");
        }

        /// <summary>
        /// Same drag as WalkToSolution, but toward area one. After the release, only Controller
        /// mode retags to Distractor; in NoSkip mode the tag stays Problem.
        /// </summary>
        void WalkToProblem()
        {
            //The problem sentence has been picked up start to walk into the activity
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                //Only walks while the problem sentence is still visible
                if (test_textDragAndDrop.CurrentPopup.IsEnabled)
                {
                    //walks the problem sentence into the activity
                    if (_automation.Controller.WalkToPoint(ref _boxLocation, _problemBoxLocation, 2))
                    {
                        if (_debug)
                        {
                            _logger.Info($"@@@@ DEBUG @@@@ Click problem start walk to point");
                            _logger.Info($"@@@@ DEBUG @@@@ Problem box location {_problemBoxLocation}");
                        }
                        //Releases the click after it finished walking to the point
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                            if (_automation.TestMode == TestModes.Controller)
                            {
                                _problemOrSolution = "Distractor";
                            }
                        }
                    }
                }
            }
            else
            {
                //Clicks on the problem or solution sentence
                _automation.Controller.ClickOnSprite(test_textDragAndDrop.CurrentPopup);
            }
        }

        /// <summary>
        /// Clicks the middle of solution index in the passage text. If a click is still in
        /// progress, it waits: once more than 2000 ms have passed since _startTime, it releases the
        /// button and raises both offsets by one. In that branch it always returns without
        /// clicking, so the retry happens on a later call. Otherwise it clicks, restarts the timer
        /// and tags the drag as Solution.
        /// </summary>
        void SetupSolutionClick(int index)
        {
            //Starts to drag the solution popup back into the selection area
            if (_automation.Controller.IsProcessingClick)
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                {
                    _automation.Controller.ReleaseMouseButton();
                    //addresses the offsetted click point if the mouse is already over the popup box
                    _xOffset++;
                    _yOffset++;
                }
                return;
            }
            // Example: a sentence whose middle maps to 120,80 is clicked at 127,90 with the
            // starting offsets.
            _clickPoint = GetSentencePointToClick(test_activityData.Passages[0].Solutions[index]);
            _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
            _automation.Controller.ClickOnPoint(_pointToClick);
            if (_debug) _logger.Info($"@@@@ DEBUG @@@@ Click Solution sentence");
            //Start the timer
            _startTime = _dateTime.Now;
            _problemOrSolution = "Solution";
        }

        /// <summary>
        /// Same timing and offset rules as SetupSolutionClick, applied to Passages[0].Problem and
        /// tagging the drag as Problem.
        /// </summary>
        void SetupProblemClick()
        {
            //Starts to drag the problem popup back into the selection area
            if (_automation.Controller.IsProcessingClick)
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                {
                    _automation.Controller.ReleaseMouseButton();
                    //addresses the offsetted click point if the mouse is already over the popup box
                    _xOffset++;
                    _yOffset++;
                }
                return;
            }
            _clickPoint = GetSentencePointToClick(test_activityData.Passages[0].Problem);
            _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
            _automation.Controller.ClickOnPoint(_pointToClick);
            if (_debug) _logger.Info($"@@@@ DEBUG @@@@ Click Problem sentence");
            //Start the timer
            _startTime = _dateTime.Now;
            _problemOrSolution = "Problem";
        }

        /// <summary>
        /// Same timing and offset rules, applied to distractor index. Unlike the other two, it
        /// leaves _problemOrSolution unchanged, so callers set the tag themselves.
        /// </summary>
        void SetupDistractorClick(int index)
        {
            //Starts to drag the distractor popup back into the selection area
            if (_automation.Controller.IsProcessingClick)
            {
                if ((_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction)
                {
                    _automation.Controller.ReleaseMouseButton();
                    //addresses the offsetted click point if the mouse is already over the popup box
                    _xOffset++;
                    _yOffset++;
                }
                return;
            }
            _clickPoint = GetSentencePointToClick(test_activityData.Passages[0].Distractors[index]);
            _pointToClick = new Point(_clickPoint.X + _xOffset, _clickPoint.Y + _yOffset);
            _automation.Controller.ClickOnPoint(_pointToClick);
            //Start the timer
            _startTime = _dateTime.Now;
        }

        /// <summary>
        /// Finds the first occurrence of choice in the passage text and converts the position of
        /// its middle character to a location. It then shifts that location by the text background
        /// location. Example: a 30-character sentence starting at index 40 gives position 55.
        /// </summary>
        Point GetSentencePointToClick(string choice)
        {
            var challengeTargetPosition = test_textDragAndDrop.Passage.GetText().IndexOf(choice);
            var sentenceToClickOn = test_textDragAndDrop.Passage.ConvertPositionToLocation(challengeTargetPosition + (choice.Length / 2));
            return sentenceToClickOn + test_textBackground.Location;
        }

        /// <summary>
        /// Builds the expected order of states as state.interaction strings, one for each State
        /// attribute in this class, each with interaction 0. The order follows the state numbers
        /// from 100 to 500; a new state needs its entry added here in sequence.
        /// </summary>
        void SetFlow()
        {
            _automation.Flow.Add("100.0");
            _automation.Flow.Add("101.0");
            _automation.Flow.Add("200.0");
            _automation.Flow.Add("201.0");
            _automation.Flow.Add("202.0");
            _automation.Flow.Add("203.0");
            _automation.Flow.Add("204.0");
            _automation.Flow.Add("300.0");
            _automation.Flow.Add("301.0");
            _automation.Flow.Add("302.0");
            _automation.Flow.Add("303.0");
            _automation.Flow.Add("304.0");
            _automation.Flow.Add("305.0");
            _automation.Flow.Add("400.0");
            _automation.Flow.Add("401.0");
            _automation.Flow.Add("500.0");
        }

        /// <summary>
        /// Outside GUI mode, disposes the final animation if it is not already disposed. It then
        /// creates and immediately disposes each named Frown and Smile video through
        /// InitializeVideo with a null second argument. In GUI mode it does nothing.
        /// </summary>
        void AccountForRandomAnimations()
        {
            if (_automationDetector.IsGUIMode == false)
            {
                //Disposes of the random animation video makes it so a random animation does not interfer with the tests
                //It does so by finding all of the random animations and disposing of it
                if (!test_finalAnimation.IsDisposed)
                {
                    test_finalAnimation.Dispose();
                }

                var animation = InitializeVideo("Frown1", null);
                animation.Dispose();

                animation = InitializeVideo("Frown2", null);
                animation.Dispose();

                animation = InitializeVideo("Frown3", null);
                animation.Dispose();

                animation = InitializeVideo("Frown4", null);
                animation.Dispose();

                animation = InitializeVideo("Frown6", null);
                animation.Dispose();

                animation = InitializeVideo("Frown7", null);
                animation.Dispose();

                animation = InitializeVideo("Smile1", null);
                animation.Dispose();

                animation = InitializeVideo("Smile2", null);
                animation.Dispose();

                animation = InitializeVideo("Smile3", null);
                animation.Dispose();

                animation = InitializeVideo("Smile4", null);
                animation.Dispose();

                animation = InitializeVideo("Smile5", null);
                animation.Dispose();

                animation = InitializeVideo("Smile6", null);
                animation.Dispose();

                animation = InitializeVideo("Smile7", null);
                animation.Dispose();
            }
        }
    }
}
