/*
 * Drives an automated test run of the word-and-picture activity by overriding each of its eight
 * state methods. Each override first asks the harness whether to end the activity. Otherwise it
 * records the current interaction and runs the base state inside its own try/catch, then feeds
 * scripted mouse input chosen by that interaction number. Any exception, from the product or from
 * the script, marks the run failed and asks the harness to end the test. Shared fields carry drag
 * progress and step counters across repeated calls. The constructor registers the expected flow
 * checkpoints, and state 8 posts the final result once.
 */
using System;
using System.Collections.Generic;

using SelvoVel.PalabrasYSorpresas;
using ValneRex.Attributes;
using SelvoVel;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;
using Lanvania.Automation;

namespace SelvoVel.Test_PalabrasYSorpresas
{
    /// <summary>
    /// Marks the class as an automation activity test and lists the test modes it is run in; modes
    /// 0/3/5 and modes 1/4/6 take different picture-matching paths in Select_Rebus_State.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.TestMode0, Language.English1, true)]
    [AutomationMode(TestModes.TestMode1, Language.English1, true)]
    [AutomationMode(TestModes.TestMode3, 1, true)]
    [AutomationMode(TestModes.TestMode4, 1, true)]
    [AutomationMode(TestModes.TestMode5, false)]
    [AutomationMode(TestModes.TestMode6, false)]


    public class Test_PalabrasYSorpresas : PalabrasYSorpresas.PalabrasYSorpresas
    {
        #region Instance Variables

        /// <summary>
        /// Harness handle used for input (Controller), the flow checklist (Flow), pass/fail flags
        /// and posting the final result.
        /// </summary>
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Starts at -1 and is overwritten from StateManager.Interaction at the start of every
        /// state's try block, before the base state runs.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Guards the final-result post in state 8: the first pass at interaction 8 posts and sets
        /// it, and later passes only call AutomationLetsGo.
        /// </summary>
        bool _posted = false;
        /// <summary>
        /// Set to true only when state 7 selects its last picture move (step 3 in modes 0/3/5, step
        /// 5 in modes 1/4/6), then handed to VerifyFlowAtEnd in state 8.
        /// </summary>
        bool _passed = false;

        /// <summary>
        /// Together with _mouseWalkDone this forms the drag state shared by both walk helpers: both
        /// false means the next call presses, and pressed with the walk not done means the next
        /// calls keep walking.
        /// </summary>
        bool _mousePressed = false;
        bool _mouseWalkDone = false;

        /// <summary>
        /// Start point of the current drag; WalkToPoint takes it by ref, so it is moved along
        /// during the walk rather than staying at the press position.
        /// </summary>
        Point beginPoint;
        Point endPoint;

        /// <summary>
        /// Click step for ClickHandle: 0 clicks the button sprite, 1 releases the mouse, and 2 or
        /// more does nothing; it is reset to 0 one interaction before each click sequence.
        /// </summary>
        int switchClickSprite;

        /// <summary>
        /// Index into both test_crayonLocs and test_iconHolderList; it goes up by one after each
        /// finished crayon drag and is not reset in this class.
        /// </summary>
        int crayonToMove;

        /// <summary>
        /// 1-based step number for state 7's picture moves; WalkPictureToSentence raises it after
        /// each completed drag, which makes the next pass pick the next begin/end pair.
        /// </summary>
        int loopCountMovePicture = 1;

        /// <summary>
        /// Filled from _automation.Script in state 1, interaction 0, only when a script exists and
        /// the test type lacks the DrawBoxParty flag; otherwise it stays null.
        /// </summary>
        Dictionary<string, object> listScriptString = null;

        #endregion

        #region Constructors

        public Test_PalabrasYSorpresas(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;

            _logger = dependencies.Logger;

            // Registers this activity with the harness before the mode is logged or the flow list
            // is built.
            _automation.SetupAutomation(this, true);
            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode), false);

            // Builds the flow checklist once per instance, so every state's interaction 0 check
            // has an entry to match.
            SetFlow();
        }

        #endregion

        #region State Methods

        //-----------------------------------
        //   State1(Set Script Interaction)
        //-----------------------------------
        [State(1)]
        public void Intro_State()
        {
            // When the harness wants the activity over, LetsGo is called and the state returns at
            // once, skipping both the base state logic and any scripted input.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return; 
            }

            try
            {
                // Captured before the base state runs, so the switch below acts on the interaction
                // as it was on entry even if the base call moves it on.
                _currentInteraction = StateManager.Interaction;

                // The inner try keeps product exceptions apart from script exceptions: a product
                // failure is logged as such and marks the run failed, but execution still falls
                // through to the switch.
                try
                {
                    base.Intro_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // Hides the utility bar at the start of the run when it is showing.
                        if (UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                            UtilBar.Disable();
                        }

                        // Bitmask test: the script is kept only if the DrawBoxParty bits are not
                        // all set in TestType, so a test type that includes DrawBoxParty leaves
                        // listScriptString null.
                        if (_automation.Script != null && ((_automation.TestType & TestTypes.DrawBoxParty) != TestTypes.DrawBoxParty))
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
                            listScriptString = _automation.Script;
                        }

                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
                        }

                        break;

                    // Resets the click sequence so that the passes at interaction 5 click and then
                    // release.
                    case 4:
                        switchClickSprite = 0;
                        break;

                    case 5:
                        // Runs on each pass at interaction 5: the first pass clicks
                        // test_buttonToClick, the second releases the mouse, and later passes do
                        // nothing.
                        ClickHandle();

                        break;
                }
            }
            catch (Exception x)
            {
                // Outer catch for errors in this test's own scripted steps; it reports the harness
                // state as well, and fails and ends the test the same way as a product error.
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(2)]
        public void Crank_State()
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
                    base.Crank_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;

                    // Same click reset and click/release pair as in state 1, here on interactions
                    // 11 and 12.
                    case 11:
                        switchClickSprite = 0;
                        break;

                    case 12:
                        ClickHandle();
                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(3)]
        public void Draw_State()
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
                    base.Draw_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(4)]
        public void Select_Icon_Draw_State()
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
                    base.Select_Icon_Draw_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 4:
                        // this just walks to all the crayons
                        WalkCrayonToPoint();

                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(5)]
        public void Draw_Icon_State()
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
                    base.Draw_Icon_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(6)]
        public void Rebus_State()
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
                    base.Rebus_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(7)]
        public void Select_Rebus_State()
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
                    base.Select_Rebus_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 3:
                        // match up the colored pictures and put them into the sentence boxes


                        // ---------------------
                        //   TestMode0/3/5
                        // ---------------------
                        if (_automation.TestMode == TestModes.TestMode0 || _automation.TestMode == TestModes.TestMode3 || _automation.TestMode == TestModes.TestMode5)
                        {
                            if (loopCountMovePicture == 1)
                            {
                                beginPoint = new Point(test_colorIcon1.X, test_colorIcon1.Y);
                                endPoint = new Point(test_box1.X, test_box1.Y);
                            }

                            if (loopCountMovePicture == 2)
                            {
                                beginPoint = new Point(test_colorIcon2.X, test_colorIcon2.Y);
                                endPoint = new Point(test_box2.X, test_box2.Y);
                            }

                            if (loopCountMovePicture == 3)
                            {
                                beginPoint = new Point(test_colorIcon3.X, test_colorIcon3.Y);
                                endPoint = new Point(test_box3.X, test_box3.Y);

                                _passed = true;
                            }
                        }


                        // ---------------------
                        //   TestMode1/4/6
                        // ---------------------
                        if (_automation.TestMode == TestModes.TestMode1 || _automation.TestMode == TestModes.TestMode4 || _automation.TestMode == TestModes.TestMode6)
                        {
                            if (loopCountMovePicture == 1)
                            {
                                beginPoint = new Point(test_colorIcon2.X, test_colorIcon2.Y);
                                endPoint = new Point(test_box1.X, test_box1.Y);
                            }

                            if (loopCountMovePicture == 2)
                            {
                                beginPoint = new Point(test_colorIcon1.X, test_colorIcon1.Y);
                                endPoint = new Point(test_box1.X, test_box1.Y);
                            }

                            if (loopCountMovePicture == 3)
                            {
                                beginPoint = new Point(test_colorIcon3.X, test_colorIcon3.Y);
                                endPoint = new Point(test_box2.X, test_box2.Y);
                            }

                            if (loopCountMovePicture == 4)
                            {
                                beginPoint = new Point(test_colorIcon2.X, test_colorIcon2.Y);
                                endPoint = new Point(test_box2.X, test_box2.Y);

                            }

                            if (loopCountMovePicture == 5)
                            {
                                beginPoint = new Point(test_colorIcon3.X, test_colorIcon3.Y);
                                endPoint = new Point(test_box3.X, test_box3.Y);

                                _passed = true;
                            }

                        }

                        // Called on every pass, whatever the mode; once the counter is past the
                        // last step no branch above assigns, so the points left by the last walk
                        // are reused.
                        WalkPictureToSentence();

                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(8)]
        public void Correct_Rebus_State()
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
                    base.Correct_Rebus_State();
                }
                catch (Exception x)
                {
                    _logger.Error(String.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, x.Message));
                    _logger.Error(x.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        break;

                    case 8:

                        // The first pass at interaction 8 computes and posts the result, and later
                        // passes at interaction 8 only return control through AutomationLetsGo.
                        if (!_posted)
                        {
                            // _passed is replaced by what VerifyFlowAtEnd returns when given the
                            // value gathered in state 7.
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            _posted = true;

                            _logger.Info(string.Format("Final Result = {0} -- Dataset = {1} -- TestMode = {2}", _passed, DataSet, _automation.TestMode.ToString()), false);

                            // On failure, the mode and dataset are logged again on their own lines
                            // next to the combined result line.
                            if (_passed != true)
                            {
                                _logger.Info("TestMode = " + _automation.TestMode.ToString(), false);
                                _logger.Info("Dataset = " + DataSet, false);
                            }

                            _automation.PostFinalResult(_passed);
                        }

                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }

                        break;
                }
            }
            catch (Exception x)
            {
                _logger.Error(String.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, x.Message, _automation.State));
                _logger.Error(x.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }

        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Spreads one button press over two calls, so the click and the release happen on separate
        /// passes of the state.
        /// </summary>
        void ClickHandle()
        {
            switch (switchClickSprite)
            {
                case 0:
                    _automation.Controller.ClickOnSprite(test_buttonToClick, true);
                    switchClickSprite++;
                    break;
                case 1:
                    _automation.Controller.ReleaseMouseButton();
                    switchClickSprite++;
                    break;
            }
        }

        void WalkCrayonToPoint()
        {
                // Recomputed on every call from crayonToMove, so the target follows the index even
                // while a drag is under way.
                endPoint = new Point(test_iconHolderList[crayonToMove].X, test_iconHolderList[crayonToMove].Y);

                if (!_mousePressed && !_mouseWalkDone)
                {
                    // Start point is set only when pressing; during the walk it holds the position
                    // WalkToPoint has reached.
                    beginPoint = new Point(test_crayonLocs[crayonToMove].X, test_crayonLocs[crayonToMove].Y);
                    _automation.Controller.ClickOnPoint(beginPoint, null);
                    _mousePressed = true;
                    _mouseWalkDone = false;
                }
                else if (_mousePressed == true && _mouseWalkDone == false)
                {
                    // A true return means the walk has reached endPoint: the drag state is
                    // cleared, the button is released and the next crayon becomes current.
                    if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 20, true))
                    {
                        _mouseWalkDone = false;
                        _mousePressed = false;
                        _automation.Controller.ReleaseMouseButton();

                        crayonToMove++;
                    }
                }
        }

        /// <summary>
        /// Same press/walk/release cycle as WalkCrayonToPoint, but it uses the begin and end points
        /// chosen in state 7 and raises loopCountMovePicture when a drag completes.
        /// </summary>
        void WalkPictureToSentence()
        {
                if (!_mousePressed && !_mouseWalkDone)
                {
                    _automation.Controller.ClickOnPoint(beginPoint, null);
                    _mousePressed = true;
                    _mouseWalkDone = false;
                }
                else if (_mousePressed == true && _mouseWalkDone == false)
                {
                    if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint, 20, true))
                    {
                        _mouseWalkDone = false;
                        _mousePressed = false;
                        _automation.Controller.ReleaseMouseButton();

                        loopCountMovePicture++;
                    }
                }

        }

        /// <summary>
        /// Adds one entry per state, 1 through 8, keyed "state.0". For example,
        /// string.Format("{0}.0", 3) gives "3.0", the same state/interaction pair that state 3
        /// passes to VerifyFlow at interaction 0. Each entry starts as false.
        /// </summary>
        void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
            _automation.Flow.Add(string.Format("{0}.0", 8), false);
        }

        #endregion
    }
}
