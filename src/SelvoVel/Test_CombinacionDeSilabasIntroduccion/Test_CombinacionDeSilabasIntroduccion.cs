/*
 * Automates a run of the syllable-combination activity by subclassing it. Each state method hides
 * its base version and first checks whether automation wants the activity ended. Otherwise it runs
 * the base state and then does scripted input for the current interaction number. Product and
 * script exceptions are both logged and mark the run failed with EndTest set, but a product
 * failure still lets that state's switch run. SetFlow records the expected state keys at
 * construction, and each state's interaction 0 calls VerifyFlow. The end state's interaction 4
 * checks the flow and posts the result once. DragCars does every drag, spreading it over repeated
 * calls through the shared _automation.State counter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SelvoVel.CombinacionDeSilabasIntroduccion;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using CombinacionDeSilabasIntroduccionBase = SelvoVel.CombinacionDeSilabasIntroduccion.CombinacionDeSilabasIntroduccion;

namespace SelvoVel.Test_CombinacionDeSilabasIntroduccion
{
    /// <summary>
    /// Flow: {1..7}.0
    /// </summary>
    [AutomationModeAttribute(TestModes.WalkThrough, 1, Language.English, false)]
    [AutomationModeAttribute(TestModes.Functionality, 1, true)]
    [AutomationModeAttribute(TestModes.Tutorial, 1, false)]
    [AutomationActivityTestAttribute]
    [AutomationModeAttribute(TestModes.Device, Language.English, true)]
    public class Test_CombinacionDeSilabasIntroduccion : CombinacionDeSilabasIntroduccionBase
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// _startingPoint is the pointer position during a drag: ClickOnSprite sets it, then
        /// WalkToPoint moves it by ref on each call until it reaches _endingPoint.
        /// </summary>
        private Point _startingPoint;
        /// <summary>
        /// Drop target fixed on the call that starts a drag; later calls to DragCars ignore their
        /// EndPoint argument and use this value.
        /// </summary>
        private Point _endingPoint;

        private readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Set from StateManager.Interaction at the start of every state call; -1 until the first
        /// one.
        /// </summary>
        private int _currentInteraction = -1;

        //Cars and trains definition
        private int currentBlueCar = 0;
        /// <summary>
        /// Red cars start at index 3 of test_engageCars, so row 2 uses indices 3 and 4 while row 1
        /// uses blue indices 0 and 1.
        /// </summary>
        private int currentRedCar = 3;

        //Train cars in neutral location
        private int trainCarsPlaced = 1;

        //Check if the activity has been already finalized
        private bool _posted = false;
        //Check activity result
        private bool _passed = true;

        //Cars into wrong areas - by default no
        private bool placedWrongBlue = false;
        /// <summary>
        /// Each flag turns true after its row's first drag, which goes beside the other colour's
        /// engine. Until then the car index is not advanced, so the same car is dragged again to
        /// its correct slot.
        /// </summary>
        private bool placedWrongRed = false;

        /// <summary>
        /// Holds the script captured in Introduction interaction 0; stays null when no script is
        /// given or the run is a Sequence.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// _automation is assigned before SetupAutomation and SetFlow because SetFlow reads
        /// TestMode and Flow from it.
        /// </summary>
        public Test_CombinacionDeSilabasIntroduccion(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);

            _automationDetector = automationDetector;

            SetFlow();
        }

        #region States

        /// <summary>
        /// On interaction 0, outside GUI mode and only in WalkThrough or Tutorial modes,
        /// initializes the graphic named redCar_3syl after the base splash state has run.
        /// </summary>
        [StateAttribute(1)]
        public new void SplashScreen_State()
        {
            // Checked first so an ending run skips both the base state and the scripted input.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner catch records a product exception as a failure yet lets the scripted
                // switch below still run for this interaction.
                try
                {
                    base.SplashScreen_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {

                    case 0:
                        #region Interaction 0

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        if (!_automationDetector.IsGUIMode) //Run Graphic mode
                        {
                            if (_automation.TestMode == TestModes.WalkThrough || _automation.TestMode == TestModes.Tutorial)
                            {
                                this.InitializeGraphic("redCar_3syl", null, false, true);
                            }
                        }

                        #endregion
                        break;

                }

            }
            catch (Exception ex)
            {
                // Placeholder {3} takes the automation State and {2} the exception message, so the
                // message is printed last.
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Interaction 0 verifies the flow and captures the script; interaction 12 places cars on
        /// the two train rows, one drag per sequence of calls.
        /// </summary>
        [StateAttribute(2)]
        public new void Introduction_State()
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
                    base.Introduction_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    //------------- INTRODUCTION -------------                            
                    #region Interaction 0
                    case 0:

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Sequence runs ignore the script even when one is given.
                        if (_automation.Script != null && !_automation.TestType.HasFlag(TestTypes.Sequence))
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }

                        break;
                    #endregion

                    #region Interaction 12
                    // This case is re-entered on every call while interaction 12 lasts.
                    // trainCarsPlaced goes 1→3 during row 1 (blue) and 3→5 during row 2 (red); at
                    // 5 neither branch runs and nothing more is dragged.
                    case 12:

                        #region Row1
                        // One blue car in a wrong location, then the blue cars in the right location
                        if (trainCarsPlaced < 3)
                        {
                            //Location for correct blue cars
                            Point test_correctLocationTarget = test_engageBlueTargets[test_blueEngageCarsInRightLocation].Location;
                            // Drop point is the centre of the correct blue slot: a target at (100,
                            // 200) sized 40×60 gives (120, 230). The point is recomputed on every
                            // call, but DragCars keeps only the one passed when a drag starts.
                            test_correctLocationTarget.X += test_engageBlueTargets[test_blueEngageCarsInRightLocation].Width * 0.5f;
                            test_correctLocationTarget.Y += test_engageBlueTargets[test_blueEngageCarsInRightLocation].Height * 0.5f;

                            //Check if we need to place wrong cars
                            if (!placedWrongBlue)
                            {
                                // The row's first drag goes beside the red engine instead. X is
                                // the engine's right edge plus one car width per red car already
                                // in place, and Y is the engine's vertical middle. Engine at (10,
                                // 50), 80×40, car width 30 and two red cars placed gives (150,
                                // 70).
                                test_correctLocationTarget = test_redEngine.Location;
                                test_correctLocationTarget.X += test_redEngine.Width + (test_engageCars[currentRedCar].Width * test_redEngageCarsInRightLocation);
                                test_correctLocationTarget.Y += test_redEngine.Height / 2;
                            }

                            //Drag the Blue car from bin and drop it on car slot
                            if (DragCars(test_engageCars[currentBlueCar], test_correctLocationTarget))
                            {
                                //Info to show current blue car on slot
                                _logger.Info(String.Format("########## currentBlueCar  ({0}), NumBlueEngageCars ({1})  ##########", currentBlueCar, 3), false);

                                //Info loggers to trace the current car being moved
                                _logger.Info(String.Format("########## DropLocation - ({0}), test_engageCars[currentBlueCar].Location - ({1})  ##########", test_correctLocationTarget, test_engageCars[currentBlueCar].Location), false);

                                //The first wrong car should be placed in the right spot
                                if (!placedWrongBlue) placedWrongBlue = true;
                                else
                                {
                                    // Only a correct drop advances the count and the car index, so
                                    // after row 1 currentBlueCar is 2.
                                    trainCarsPlaced++;
                                    currentBlueCar++;
                                }
                            }
                        }

                        #endregion

                        #region Row2
                        else if (trainCarsPlaced < 5)
                        {
                            //Calculate correct location for red incomplete cars - first target
                            Point test_correctLocationTarget = test_engageRedTargets[test_redEngageCarsInRightLocation].Location;
                            // Centre of the correct red slot, computed the same way as for blue
                            // cars in row 1.
                            test_correctLocationTarget.X += test_engageRedTargets[test_redEngageCarsInRightLocation].Width * 0.5f;
                            test_correctLocationTarget.Y += test_engageRedTargets[test_redEngageCarsInRightLocation].Height * 0.5f;

                            //Check if we need to place wrong cars
                            if (!placedWrongRed)
                            {
                                // Wrong spot for the red row is beside the blue engine. The slot
                                // width comes from the car at currentBlueCar, which is 2 after row
                                // 1, multiplied by the blue cars already in place.
                                test_correctLocationTarget = test_blueEngine.Location;
                                test_correctLocationTarget.X += test_blueEngine.Width + (test_engageCars[currentBlueCar].Width * test_blueEngageCarsInRightLocation);
                                test_correctLocationTarget.Y += test_blueEngine.Height / 2.0f;
                            }

                            //Drag the Red car from bin and drop it on correct location
                            if (DragCars(test_engageCars[currentRedCar], test_correctLocationTarget))
                            {
                                //Info to show current red car on slot
                                _logger.Info(String.Format("########## currentRedCar  ({0}), NumRedEngageCars ({1})  ##########", currentRedCar, 2), false);

                                //Info loggers to trace the current car being moved
                                _logger.Info(String.Format("########## DropLocation - ({0}), test_engageCars[currentRedCar].Location - ({1})  ##########", test_correctLocationTarget, test_engageCars[currentRedCar].Location), false);

                                //The first wrong car should be placed in the right spot
                                if (!placedWrongRed) { placedWrongRed = true; }
                                else
                                {
                                    // Mirrors row 1: the wrong drop leaves the index alone, and
                                    // each correct drop moves to the next red car.
                                    trainCarsPlaced++;
                                    currentRedCar++;
                                }

                            }
                        }

                        #endregion

                        break;
                    #endregion
                }

            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Beyond the base transition, only verifies the flow on interaction 0.
        /// </summary>
        [StateAttribute(3)]
        public new void Transition_State()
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
                    base.Transition_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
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
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Beyond the base tutorial, only verifies the flow on interaction 0.
        /// </summary>
        [StateAttribute(4)]
        public new void PracticeTutorial_State()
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
                    base.PracticeTutorial_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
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
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Interaction 0 verifies the flow; interaction 7 drags the practice cars in index order.
        /// </summary>
        [ValneRex.Attributes.State(5)]
        public new void Practice_State()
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
                    base.Practice_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    #region Interaction 7
                    case 7:
                        // Once test_numPracticeCarsPlaced reaches the car count, nothing more is
                        // dragged.
                        if (test_numPracticeCarsPlaced < test_practiceCars.Count)
                        {
                            // Drops 20 units right and below the target's top-left corner, so a
                            // target at (300, 150) gives (320, 170). The count is read here but
                            // not advanced, so the same car is dragged again until the count
                            // changes.
                            Point test_correctLocationTarget = new Point(test_practiceTargets[test_numPracticeCarsPlaced].Location.X + 20, test_practiceTargets[test_numPracticeCarsPlaced].Location.Y + 20);

                            if (DragCars(test_practiceCars[test_numPracticeCarsPlaced], test_correctLocationTarget))
                            {
                                _logger.Info(String.Format("########## test_numPracticeCarsPlaced  ({0})  ##########", test_numPracticeCarsPlaced), false);
                            }
                        }
                        break;
                        #endregion
                }

            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Beyond the base state, only verifies the flow on interaction 0.
        /// </summary>
        [StateAttribute(6)]
        public new void PracticeTransition_State()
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
                    base.PracticeTransition_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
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
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        /// <summary>
        /// Interaction 4 finishes the run: it checks the recorded flow, logs the result and posts
        /// it.
        /// </summary>
        [StateAttribute(7)]
        public new void EndOfActivity_State()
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
                    base.EndOfActivity_State();
                }
                catch (Exception exp)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exp.Message));
                    _logger.Error(exp.StackTrace);
                    _automation.Passed = false;
                    //Fail the test
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    #region Interaction 0
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    #endregion

                    #region Interaction 4
                    case 4:
                        // Posting happens on the first call in interaction 4 only; _posted makes
                        // later calls skip it and call AutomationLetsGo instead.
                        if (!_posted)
                        {
                            // _passed starts true and changes only here, to whatever
                            // VerifyFlowAtEnd returns for it.
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            //If script don't allow to end for any reason the script should be posted
                            _posted = true;
                            // The log line holds the result, the test mode and the DataSet, in
                            // that order.
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            //Emergency step to end automation test
                            _automation.AutomationLetsGo(this);
                        }

                        break;
                        #endregion
                }

            }
            catch (Exception ex)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.Passed = false;
                //Fail the test
                _automation.EndTest = true;
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Performs one drag over several calls, driven by _automation.State. In state 0 it stores
        /// EndPoint, presses on the sprite and moves to state 1. In state 1, while the controller
        /// is processing the click, it walks the pointer toward the stored end. When WalkToPoint
        /// reports arrival, it releases the button, resets State to 0 and returns true. Every other
        /// call, including any State other than 0 or 1, returns false.
        /// </summary>
        private bool DragCars(IButtonSprite carToDrag, Point EndPoint)
        {
            switch (_automation.State)
            {
                case 0:
                    //Store the End Point
                    _endingPoint = EndPoint;

                    //Move mouse to OBJECT1 position and Press down the left Mouse button (1)
                    _startingPoint = _automation.Controller.ClickOnSprite(carToDrag, true);

                    //Next state
                    _automation.State++;
                    break;

                case 1:
                    float speed = 5f; //SPEED = 0, click - just works with the small screen, 

                    //If the previuos action has finished continue (11).
                    if (_automation.Controller.IsProcessingClick)
                    {

                        //Move the mouse to position (OBJECT2), and release the left button (3)
                        if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, speed, true))
                        {
                            //Release the mouse button
                            _automation.Controller.ReleaseMouseButton(0);
                            // Resetting to 0 lets the next call start a fresh drag with a new
                            // EndPoint.
                            _automation.State = 0;

                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Registers each expected state.interaction key as not yet reached. WalkThrough and
        /// Tutorial runs omit 2.0 and 3.0, leaving 1.0 and 4.0 to 7.0.
        /// </summary>
        private void SetFlow()
        {
            //Introduction
            _automation.Flow.Add("1.0", false);

            // Transition and PracticeTutorial keys are expected only outside WalkThrough and
            // Tutorial modes.
            if (_automation.TestMode != TestModes.WalkThrough && _automation.TestMode != TestModes.Tutorial)
            {
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
            }

            //Practice
            _automation.Flow.Add("4.0", false);
            _automation.Flow.Add("5.0", false);
            _automation.Flow.Add("6.0", false);
            _automation.Flow.Add("7.0", false);
        }

        /// <summary>
        /// Never plays the intro in WalkThrough or Tutorial modes. Otherwise it plays while
        /// TimesThrough is 4 or less, so TimesThrough 5 skips it.
        /// </summary>
        public override bool PlayIntro()
        {
            //walk & in mano not mod times before it exist.
            if (this._automation.TestMode == global::ValneRex.Attributes.TestModes.WalkThrough ||
                this._automation.TestMode == global::ValneRex.Attributes.TestModes.Tutorial)
            {
                return false;
            }
            return this.TimesThrough <= 4;
        }

        #endregion
    }
}
