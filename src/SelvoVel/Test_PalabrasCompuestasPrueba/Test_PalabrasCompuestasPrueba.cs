/*
 * Plays a compound-word plank activity automatically. It subclasses the activity and wraps each of
 * its state methods. Every wrapper first gives the automation a chance to end the run, then calls
 * the base state, then acts on the interaction number read before that call. At interaction 0 it
 * reports the state to the flow check, and at set interactions it starts or continues a mouse
 * drag. DragPlank and DragIcon share the begin and end points, the answer flags and the counters,
 * so a target chosen while the button is up is reached by later calls while it is held. The answer
 * states compare the flag set by the last drag with the state the activity entered, and End_State
 * folds these checks into one posted result.
 */
using System;
using System.Collections.Generic;
using SelvoVel.PalabrasCompuestasPrueba;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using SelvoVel.PalabrasCompuestasIntroduccion;


namespace SelvoVel.Test_PalabrasCompuestasPrueba
{
    /// <summary>
    /// The constructor and both drag helpers branch on these modes. HappyPath only drags to
    /// matching targets, while IncorrectCorrectAnswers and Exhaustive also make wrong drops.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.HappyPath, Language.Spanish, true)]
    [AutomationMode(TestModes.IncorrectCorrectAnswers, Language.Spanish, true)]
    [AutomationMode(TestModes.Exhaustive, Language.English, false)]
    public class Test_PalabrasCompuestasPrueba : PalabrasCompuestasPrueba.PalabrasCompuestasPrueba
    {
       #region Fields

        /// <summary>
        /// Automation service given by the host. It supplies the test mode, the flow record, the
        /// mouse controller and result posting.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;

        /// <summary>
        /// Cursor point of the drag in progress. It is set from ClickOnSprite's return value and
        /// then passed by reference to WalkToPoint on each later call.
        /// </summary>
        private Point beginPoint;
        /// <summary>
        /// Drop point chosen when a drag is planned. It is reused by every later call until the
        /// button is released.
        /// </summary>
        private Point endPoint;
        /// <summary>
        /// Indices into test_brokenPlanks, split by each plank's LeftSide flag in
        /// KarateKidAnim1_State. DragPlank reads _leftSidePlanks, so interaction 2 of that state
        /// must run before any plank drag.
        /// </summary>
        private List<int> _rightSidePlanks;
        private List<int> _leftSidePlanks;

        /// <summary>
        /// Set after End_State posts the final result, so the result is posted only once.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Interaction number captured at the start of each state call, before the base state runs.
        /// It is -1 until the first call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Running pass flag. Any answer-state mismatch clears it, and End_State passes it to
        /// VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Position in _leftSidePlanks of the next plank to drag. KarateKidAnim2_State resets it to
        /// 0, and so does DragPlank once the last counted wrong drag is made.
        /// </summary>
        private int _currentPlankToDrag = 0;
        /// <summary>
        /// Index of the next icon plank to drag and of the large plank text it must match. Only a
        /// correct icon drag advances it.
        /// </summary>
        private int _currentIconToDrag = 0;
        /// <summary>
        /// Counted wrong plank drags in the two incorrect-answer modes. It stops growing at half
        /// the plank count.
        /// </summary>
        private int _wrongPlanksDraggedCount = 0;

        /// <summary>
        /// Set after a wrong drop so that the next choice in DragPlank or DragIcon goes to the
        /// matching target. Cleared again when that match is chosen.
        /// </summary>
        private bool _itemDroppedWrongOnce = false;
        /// <summary>
        /// What the last planned drag should make the activity show. The Correct, Incorrect and
        /// SetIntoPlace states check it.
        /// </summary>
        private bool _correctAnswerExpected = true;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Stores the services, hands this activity to the automation and records which states the
        /// run is expected to reach. Each key is the state number plus ".0"; for example, state 7
        /// gives "7.0", which matches the VerifyFlow(state, 0) calls made at interaction 0.
        /// </summary>
        public Test_PalabrasCompuestasPrueba(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector) : base(dependencies)

        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);

            // The script-error log prints this automation state as its fourth argument.
            _automation.State = 0;

            _automation.Flow.Add(String.Format("{0}.0", 1), false);
            _automation.Flow.Add(String.Format("{0}.0", 2), false);
            _automation.Flow.Add(String.Format("{0}.0", 3), false);
            _automation.Flow.Add(String.Format("{0}.0", 4), false);
            _automation.Flow.Add(String.Format("{0}.0", 7), false);
            _automation.Flow.Add(String.Format("{0}.0", 8), false);
            _automation.Flow.Add(String.Format("{0}.0", 10), false);
            _automation.Flow.Add(String.Format("{0}.0", 100), false);
            _automation.Flow.Add(String.Format("{0}.0", 101), false);

            // States 5 and 9 are the incorrect plank and incorrect icon states. Only the modes
            // that make wrong drops are expected to reach them.
            if (_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                _automation.TestMode == TestModes.Exhaustive)
            {
                _automation.Flow.Add(String.Format("{0}.0", 5), false);
                _automation.Flow.Add(String.Format("{0}.0", 9), false);
            }
        }
        #endregion Constructors
    #region States

    [State(1)]
    public void SplashScreen_State()
    {
        // The same wrapper opens every state below. If CheckToEndActivity returns true, LetsGo is
        // called and neither the base state nor the switch runs.
        if (_automation.CheckToEndActivity())
        {
            LetsGo();
            return;
        }

        try
        {
            // Read before the base call, so the switch acts on the interaction this call started
            // in, even if the base state changes it.
            _currentInteraction = StateManager.Interaction;

            // Product errors are caught apart from script errors. A failure is posted, but the
            // switch below still runs.
            try
            {
                base.SplashScreen_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            // Interaction 0 is where each state reports its arrival to the flow check.
            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);

                    break;
                default:

                    break;
            }
        }
        catch (Exception e)
        {
            // Errors from the test's own steps, including VerifyFlow and the drag helpers, land
            // here and post a failure. {2} is the message and {3} the automation state.
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps the base PruebaIntro_State. Only interaction 0 is acted on.
    /// </summary>
    [State(2)]
    public void Intro_State()
    {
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
                base.PruebaIntro_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    break;
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps PruebaKarateKidAnim1_State. Interaction 2 sorts the planks by side, and interaction 11
    /// drives the first plank drags.
    /// </summary>
    [State(3)]
    public void KarateKidAnim1_State()
    {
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
                base.PruebaKarateKidAnim1_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);

                    break;
                case 2:

                    // New lists on each pass through interaction 2, so no indices from an earlier
                    // sort remain. Example: LeftSide true at 0 and 2 and false at 1 and 3 gives
                    // _leftSidePlanks [0, 2] and _rightSidePlanks [1, 3].
                    _rightSidePlanks = new List<int>();
                    _leftSidePlanks = new List<int>();
                    
                    for (int i = 0; i < test_brokenPlanks.Count; i++)
                    {
                        if (test_brokenPlanks[i].LeftSide == false)
                            _rightSidePlanks.Add(i);
                        else
                            _leftSidePlanks.Add(i);
                    }
                    break;
                case 11:

                    // Each call at this interaction either plans a new drag or moves the held one;
                    // see DragPlank.
                    DragPlank(test_brokenPlanks);
                    break;

                case 1:
                    break;

                default:

                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Entered after a plank drop that the activity judged correct.
    /// </summary>
    [State(4)]
    public void Correct_State()
    {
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
                base.Correct_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    // A correct-state arrival after a drag planned to be wrong clears _passed. The
                    // run still goes on.
                    if (!_correctAnswerExpected)
                    {
                        _passed = false;
                        _logger.Error(String.Format("FAIL - In the Correct Plank Answer State when an incorrect answer was given."));
                    }

                    break;
                // Plank drags continue from this state at interaction 8.
                case 8:
                    DragPlank(test_brokenPlanks);
                    break;

                default:
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Entered after a plank drop that the activity judged incorrect. The constructor only expects
    /// it in the two incorrect-answer modes.
    /// </summary>
    [State(5)]
    public void Incorrect_State()
    {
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
                base.Incorrect_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    // An incorrect-state arrival after a drag planned to be correct clears
                    // _passed.
                    if (_correctAnswerExpected)
                    {
                        _passed = false;
                        _logger.Error(String.Format("FAIL - In the InCorrect Plank Answer State when a Correct answer was given."));
                    }

                    break;

                // Plank drags continue from this state at interaction 3.
                case 3:
                    DragPlank(test_brokenPlanks);
                    break;

                default:
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps KarateKidAnim2_State. Interaction 0 also rewinds the plank order, and interaction 7
    /// drives plank drags.
    /// </summary>
    [State(6)]
    public void KarateKidAnim2_State()
    {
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
                base.KarateKidAnim2_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);

                    // Plank drags start over at the first left plank, whatever the counter reached
                    // before.
                    _currentPlankToDrag = 0;

                    break;
                case 7:
                    DragPlank(test_brokenPlanks);
                    break;

                default:

                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps AddIcons_State. Interaction 5 begins the icon drags.
    /// </summary>
    [State(7)]
    public void AddIcons_State()
    {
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
                base.AddIcons_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);

                    break;
                case 5:

                    // Each call either plans an icon drag or moves the held icon; see DragIcon.
                    DragIcon();
                    break;

                default:

                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Entered after an icon drop that the activity judged correct.
    /// </summary>
    [State(8)]
    public void IconCorrect_State()
    {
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
                base.IconCorrect_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    // An arrival here after an icon drag planned to be wrong clears _passed.
                    if (!_correctAnswerExpected)
                    {
                        _passed = false;
                        _logger.Error(String.Format("FAIL - In the Correct Icon Answer State when an incorrect answer was given."));

                    }
                    break;

                // Icon drags continue from this state at interaction 3.
                case 3:

                    DragIcon();

                    break;

                default:
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Entered after an icon drop that the activity judged incorrect. It is expected only in the
    /// two incorrect-answer modes.
    /// </summary>
    [State(9)]
    public void IconIncorrect_State()
    {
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
                base.IconIncorrect_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    // An arrival here after an icon drag planned to be correct clears _passed.
                    if (_correctAnswerExpected)
                    {
                        _passed = false;
                        _logger.Error(String.Format("FAIL - In the InCorrect Icon Answer State when a Correct answer was given."));

                    }

                    break;

                // Icon drags continue from this state at interaction 3.
                case 3:
                    DragIcon();

                    break;

                default:

                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps End_State and posts the run's result.
    /// </summary>
    [State(10)]
    public void End_State()
    {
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
                base.End_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    break;
                case 5:
                    // Interaction 5 can be handled on more than one call. The first call merges
                    // the flow check into _passed and posts it. Later calls only call
                    // AutomationLetsGo.
                    if (!posted)
                    {
                        _passed = _automation.VerifyFlowAtEnd(_passed);
                        _logger.Info("* * * * * Pass/Fail state = " +
                                           _passed +
                                           " * * * * *", false);
                        _automation.PostFinalResult(_passed);
                        posted = true;
                    }
                    else
                    {
                        _automation.AutomationLetsGo(this);
                    }
                    break;

                default:
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps SetIntoPlace_State. Interaction 1 checks the drop, and interaction 2 drives plank
    /// drags.
    /// </summary>
    [State(100)]
    public void SetIntoPlace_State()
    {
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
                base.SetIntoPlace_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);

                    break;
                case 1:
                    // test_nothingSelected comes from the base activity. If it is set while a
                    // correct drop was expected, _passed is cleared.
                    if (_correctAnswerExpected && test_nothingSelected)
                    {
                        _passed = false;
                        _logger.Error(String.Format("FAIL - In the InCorrect Answer State when a Correct answer was given."));
                    }

                    break;

                case 2:

                    // Plank drags continue from this state at interaction 2.
                    DragPlank(test_brokenPlanks);

                    break;

                default:

                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

    /// <summary>
    /// Wraps SetIconIntoPlace_State. Only the interaction-0 flow check is made.
    /// </summary>
    [State(101)]
    public void SetIconIntoPlace_State()
    {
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
                base.SetIconIntoPlace_State();
            }
            catch (Exception e)
            {
                _logger.Error(String.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                                              e.Message, StateManager.State, StateManager.Interaction));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
            }

            switch (_currentInteraction)
            {
                case 0:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    
                    break;
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.PostFinalResult(false);
        }
    }

       

    #endregion States
        #region Functions

        /// <summary>
        /// Each call does one of two things. If the left mouse button is up, it chooses a target
        /// plank for the current left plank, sets endPoint and calls ClickOnSprite on the source.
        /// If the button is held, it walks beginPoint toward endPoint and releases the button once
        /// WalkToPoint returns true.
        /// </summary>
        private void DragPlank(List<BrokenPlank> brokenPlanks)
        {
            // Both stay 0 if the search takes no plank, and then plank 0 is used as both source
            // and target.
            int _correctPlankIndex = 0;
            int _correctPlankStart = 0;

            if (_automation.Controller.IsMouseButtonPressed(0) == false)
            {
                // The search runs from the last index down, so the highest-indexed plank that
                // qualifies is taken. The source plank is compared too, and its word always equals
                // its own.
                for (int i = (brokenPlanks.Count - 1); i >= 0; i--)
                {
                    // Go through the planks and compare their full words with the left side plank currently to be dragged
                    if (brokenPlanks[_leftSidePlanks[_currentPlankToDrag]].FullWord == brokenPlanks[i].FullWord)
                    {
                        _logger.Info("              @@@@@@  Planks Match  = (" + brokenPlanks[i].FullWord + "), LeftSide.FullWord = (" + brokenPlanks[_leftSidePlanks[_currentPlankToDrag]].FullWord + ")  @@@@@@", false);

                        // && binds tighter than ||. HappyPath always takes a matching plank, while
                        // the other two modes take one only right after a wrong drop.
                        if (_automation.TestMode == TestModes.HappyPath ||
                            (_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                             _automation.TestMode == TestModes.Exhaustive) &&
                             _itemDroppedWrongOnce == true)
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  CORRECT PLANK DRAG  @@@@@@@@@@@@@", false);

                            _itemDroppedWrongOnce = false;
                            _correctAnswerExpected = true;
                            _correctPlankIndex = i;
                            _correctPlankStart = _leftSidePlanks[_currentPlankToDrag];
                            break;
                        }
                    }
                    else
                    {
                        _logger.Info("              @@@@@@  Planks Don't Match = (" + brokenPlanks[i].FullWord + "), LeftSide.FullWord = (" + brokenPlanks[_leftSidePlanks[_currentPlankToDrag]].FullWord + ")  @@@@@@", false);

                        // In the incorrect-answer modes with no wrong drop pending, the first
                        // non-matching plank found becomes the target, and a wrong answer is now
                        // expected.
                        if ((_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                            _automation.TestMode == TestModes.Exhaustive) &&
                            _itemDroppedWrongOnce == false)
                        {
                            _logger.Info("          @@@@@@@@@@@@@@  INCORRECT PLANK DRAG  @@@@@@@@@@@@@", false);

                            _correctAnswerExpected = false;
                            _correctPlankIndex = i;
                            _correctPlankStart = _leftSidePlanks[_currentPlankToDrag];
                            break;
                        }
                    }
                }

                _logger.Info("              @@@@@@  FullWord = (" + brokenPlanks[_correctPlankIndex].FullWord + "), LeftSide = (" + _correctPlankStart + "), RightSide = (" + _correctPlankIndex +")  @@@@@@", false);

                // The drop point is the left edge of the target's clickable rectangle, halfway
                // down its height.
                endPoint.Y = brokenPlanks[_correctPlankIndex].ClickableRectangle.Y + brokenPlanks[_correctPlankIndex].ClickableRectangle.Height * 0.5;
                endPoint.X = brokenPlanks[_correctPlankIndex].ClickableRectangle.X;

                // Correct drags always take this branch. Wrong drags take it while fewer than
                // Count / 2 have been counted; with 8 planks that is 4, using integer division.
                if ((_correctAnswerExpected == true) ||
                    ((_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                     _automation.TestMode == TestModes.Exhaustive) &&
                     _wrongPlanksDraggedCount < (brokenPlanks.Count / 2)))
                {
                    if (((_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                         _automation.TestMode == TestModes.Exhaustive) &&
                        _correctAnswerExpected == false))
                        _wrongPlanksDraggedCount++;

                    beginPoint = _automation.Controller.ClickOnSprite(brokenPlanks[_correctPlankStart].ClickableRectangle, true);
                    _currentPlankToDrag++;

                    // Hitting the limit on a wrong drag rewinds to the first left plank. Trace
                    // with 8 planks: calls 1 to 4 make counted wrong drags and reach the limit, so
                    // the index goes to 0. Call 5 picks a wrong plank but fails the limit and
                    // takes the else branch. Call 6 then drags left plank 0 to its match.
                    if ((_wrongPlanksDraggedCount == (brokenPlanks.Count / 2)) && _correctAnswerExpected == false)
                        _currentPlankToDrag = 0;
                }
                else
                {
                    // Past the limit, a wrong drop is still made, but it is not counted and the
                    // index does not advance. The next plan then sends the same left plank to its
                    // match.
                    _itemDroppedWrongOnce = true;
                    beginPoint = _automation.Controller.ClickOnSprite(brokenPlanks[_correctPlankStart].ClickableRectangle, true);
                }
            }
            else
            {
                // 15 is passed as WalkToPoint's step argument, and beginPoint is updated through
                // ref. After the release, the next call sees the button up and plans the next
                // drag.
                if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15, true))
                    _automation.Controller.ReleaseMouseButton(0, false);
            }
        }

        /// <summary>
        /// Follows the same two-phase pattern as DragPlank, but for icons. The source is always
        /// icon plank _currentIconToDrag, and the target is a large plank chosen by the search.
        /// </summary>
        private void DragIcon()
        {
            // Stays 0 if the search takes nothing, so large plank 0 is then the target.
            int _correctPlankIndex = 0;

            if (_automation.Controller.IsMouseButtonPressed(0) == false)
            {
                // The search runs in ascending order. Each icon plank's word is compared with the
                // text of large plank _currentIconToDrag, and the index i found is then used as
                // the drop target in test_largePlanks.
                for (int i = 0; i < test_iconPlanks.Count; i++)
                {
                    // Go through all of the icon planks and compare their full words with the text of the large plank being dragged
                    if (test_iconPlanks[i].FullWord == test_largePlankTexts[_currentIconToDrag].GetText())
                    {
                        // As in DragPlank, HappyPath always takes the match, and the other modes
                        // take it only right after a wrong drop.
                        if (_automation.TestMode == TestModes.HappyPath ||
                            (_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                             _automation.TestMode == TestModes.Exhaustive) &&
                             _itemDroppedWrongOnce == true)
                        {

                            _logger.Info("          @@@@@@@@@@@@@@  CORRECT ICON DRAG  @@@@@@@@@@@@@", false);
                            _itemDroppedWrongOnce = false;
                            _correctAnswerExpected = true;
                            _correctPlankIndex = i;
                            break;
                        }
                    }
                    else
                    {
                        // With no wrong drop pending, the incorrect-answer modes take the first
                        // non-matching index.
                        if ((_automation.TestMode == TestModes.IncorrectCorrectAnswers ||
                            _automation.TestMode == TestModes.Exhaustive) &&
                            _itemDroppedWrongOnce == false)
                        {

                            _logger.Info("          @@@@@@@@@@@@@@  INCORRECT ICON DRAG  @@@@@@@@@@@@@", false);
                            _correctAnswerExpected = false;
                            _correctPlankIndex = i;
                            break;
                        }
                    }
                }

                _logger.Info("              @@@@@@  FullWord = (" + test_iconPlanks[_correctPlankIndex].FullWord + "), DropTarget Index = (" + _correctPlankIndex + ")  @@@@@@", false);

                // The drop point is the centre of the chosen large plank's rectangle.
                endPoint.Y = test_largePlanks[_correctPlankIndex].Y + test_largePlanks[_correctPlankIndex].Height * 0.5;
                endPoint.X = test_largePlanks[_correctPlankIndex].X + test_largePlanks[_correctPlankIndex].Width * 0.5;

                // Only a correct drag advances the icon index, through the post-increment. There
                // is no wrong-drag limit here, so in the incorrect-answer modes each icon is first
                // dropped wrong, which sets _itemDroppedWrongOnce, and then dropped on its match
                // by the next plan.
                if (_correctAnswerExpected == true)
                {
                    beginPoint = _automation.Controller.ClickOnSprite(test_iconPlanks[_currentIconToDrag++].ClickableRectangle, true);
                }
                else
                {
                    _itemDroppedWrongOnce = true;
                    beginPoint = _automation.Controller.ClickOnSprite(test_iconPlanks[_currentIconToDrag].ClickableRectangle, true);
                }
            }
            else
            {
                // Once WalkToPoint returns true, the button is released, and the next call plans
                // the following icon drag.
                if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 15, true))
                    _automation.Controller.ReleaseMouseButton(0, false);
            }
        }
		#endregion Functions
    }
}
