/*
 * Runs an automated test of the picture-ordering reading activity by hiding each of its state
 * handlers with a version that first runs the activity's own handler and then, at set interaction
 * numbers, drives simulated mouse input. The constructor registers with the automation and records
 * the states each test mode is expected to pass through. MainPlay, ReturnToQuestion and
 * ForcedCorrect drag three pictures into their boxes and press the done button through
 * DragPicture. Incorrect taps an arrow sprite, and Review and MovePage hand off to BookPages,
 * which maximizes and minimizes book pages and steps through them with arrows. DragPicture and
 * BookPages advance one step per call, keeping their progress in fields that persist across calls
 * and across states, so they rely on being called again while the interaction stays the same.
 * Reward posts the collected pass or fail result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.OrdenandoLaLectura;
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;


namespace SelvoVel.Test_OrdenandoLaLectura
{
    /// <summary>
    /// The attributes declare which test modes the automation runner may use with this activity;
    /// the correct-answer and incorrect-answer modes are tied to Spanish.
    /// </summary>
    [AutomationMode(TestModes.CorrectAnswer, Common.Language.Spanish)]
    [AutomationMode(TestModes.FreeMode)]
    [AutomationMode(TestModes.IncorrectForceCorrectAnswer)]
    [AutomationMode(TestModes.IncorrectAnswer, Common.Language.Spanish)]
    [AutomationActivityTest]
    public class Test_OrdenandoLaLectura :Activities.OrdenandoLaLectura.OrdenandoLaLectura
    {
        #region Private Variables***********************

        /// <summary>
        /// Drives the simulated mouse, holds the expected-flow table and the test mode, and
        /// receives the pass or fail result.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the activity's dependencies, so test logging goes to the same logger as the
        /// product.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Copy of StateManager.Interaction taken when a handler is entered; -1 until the first
        /// handler runs.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is cleared only by VerifyMax or VerifyMin; those failures do not stop
        /// the test and are reported only when Reward posts the final result.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// Gates the verbose logging; while false, the box count in DragPicture step 0 is also
        /// skipped.
        /// </summary>
        bool _debug = false;

        /// <summary>
        /// Indexed by _choiceIndex, so entry i is the picture dragged into box i; refilled at
        /// MainPlay interaction 0 as 0, 1, 2.
        /// </summary>
        List<int> _correctOrder = new List<int>();
        /// <summary>
        /// Wrong order used in incorrect modes: box 0 gets picture 1, box 1 gets picture 2 and box
        /// 2 gets picture 0.
        /// </summary>
        List<int> _incorrectOrder = new List<int>();

        /// <summary>
        /// Set after the first post in Reward so the result is posted only once; later Reward calls
        /// hand control back with AutomationLetsGo instead.
        /// </summary>
        bool _posted;
        /// <summary>
        /// True from the moment a picture is pressed until it is released over its box; it
        /// separates the press phase from the walking phase of DragPicture step 1.
        /// </summary>
        bool _mousePressed;
        bool _mouseWalkDone;
        /// <summary>
        /// Index into test_choices of the picture being dragged for the current box, chosen in
        /// DragPicture step 0.
        /// </summary>
        int _targetPictureIndex;
        /// <summary>
        /// Box currently being filled; at 3 all boxes are filled and the done button is pressed,
        /// after which it goes back to 0.
        /// </summary>
        int _choiceIndex;
        /// <summary>
        /// Current mouse position during a drag; it starts at the point ClickOnSprite returns and
        /// WalkToPoint moves it by ref.
        /// </summary>
        QuaviTix.Point _beginPoint;
        /// <summary>
        /// Centre of the target box for the current drag.
        /// </summary>
        QuaviTix.Point _endPoint;
        /// <summary>
        /// Step counter of DragPicture: 0 picks the picture, 1 drags it and 2 presses the done
        /// button.
        /// </summary>
        int _switchDragPicture;
        /// <summary>
        /// Step counter of BookPages. The shown code never sets it back to 0, so the stray-release
        /// step 0 runs only on the first BookPages pass; later uses in another state continue from
        /// wherever it was left.
        /// </summary>
        int _switchBookPages;
        /// <summary>
        /// Index into test_bookPages of the page to maximize, taken from TestCurrPageMinimized in
        /// BookPages step 1 and possibly raised by one in ClickToMaximizeBookPage.
        /// </summary>
        int _pageToUse;
        /// <summary>
        /// Index of the last book page, test_numPages - 1; with 4 pages it is 3.
        /// </summary>
        int _zeroBasedNumPages;
        /// <summary>
        /// Set at ForcedCorrect interaction 5; it makes DragPicture use the correct order in every
        /// mode it checks, and nothing shown clears it again.
        /// </summary>
        bool _forceCorrect;
        /// <summary>
        /// Set when a click on a page or arrow is released; it is only ever set to true here and is
        /// checked by BookPages steps 7 and 8 before they leave an arrow phase.
        /// </summary>
        bool _mouseReleased;
        /// <summary>
        /// Set in BookPages step 5 once the next-to-last page has been minimized, so that the next
        /// maximize click moves on to the last page.
        /// </summary>
        bool _nextToLastPageComplete;

        /// <summary>
        /// Holds the automation script when one was given and the test type lacks the Initial flag;
        /// filled at MainPlay interaction 0.
        /// </summary>
        Dictionary<string, object> _listScriptString = null;
        /// <summary>
        /// Question number sent as the key to GetAnswer in scripted mode and written into the
        /// final-result log.
        /// </summary>
        int _questionNum = 1;

        /// <summary>
        /// Number of hot spots whose value is true, counted only for the debug log in DragPicture
        /// step 0.
        /// </summary>
        int _boxesFilled;

        #endregion Private Variables********************


        /// <summary>
        /// The base activity is built first; SetupAutomation then receives this instance, and
        /// SetFlow runs afterwards because it reads the test mode and writes into the automation's
        /// Flow table.
        /// </summary>
        public Test_OrdenandoLaLectura(ActivityDependencies dependencies, ISpanishRewardScreenFactory rewardFactory, IAutomation auto) : base(dependencies, rewardFactory)
        {
            this._automation = auto;
            this._logger = dependencies.Logger;
            this._automation.SetupAutomation(this);

            SetFlow();
        }


        //////////////////////////////////////////////////////////////////////////////////         
        // --------------Override the methods of the parent with the same state names---- 
        //////////////////////////////////////////////////////////////////////////////////
        #region Overridden States
        #region MainPlay_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // MainPlay_State  
        // --Set up the picture orders
        // --Drag pictures to the boxes
        // --End
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)MainPlay)]
        new public void MainPlay_State()
        {

            // When the automation asks to end, LetsGo runs and neither the product state nor any
            // scripted action is executed on this call.
            if (this._automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            // The outer try catches errors in the test's own actions, while the inner try around
            // the base call catches product errors, so the log says which side failed; both mark
            // the test failed and end it.
            try
            {
                // Taken before the base handler runs, so the switch below acts on the interaction
                // this call started in even if the product moves it on.
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    // The product's own state logic runs first on every call, so the test acts on
                    // the screen as the product has just left it.
                    base.MainPlay_State();
                }
                catch (System.Exception ex)
                {
                    // A product exception does not skip the switch below; the scripted action for
                    // this interaction still runs after the failure is logged.
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:
                        // Reports that this state was reached at interaction 0, which matches the
                        // "state.0" key form that SetFlow adds to the Flow table.
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        // The bitwise test is true when the Initial flag is absent from TestType,
                        // so a script is taken only for tests without that flag.
                        if (this._automation.Script != null && (this._automation.TestType & TestTypes.Initial) != TestTypes.Initial)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");

                            _listScriptString = this._automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }

                        // Clearing first keeps a second pass through interaction 0 from appending
                        // another three entries and shifting the indexes DragPicture uses.
                        _correctOrder.Clear();
                        _incorrectOrder.Clear();
                        _correctOrder.Add(0);
                        _correctOrder.Add(1);
                        _correctOrder.Add(2);
                        _incorrectOrder.Add(1);
                        _incorrectOrder.Add(2);
                        _incorrectOrder.Add(0);
                        break;

                    case 5:

                        break;

                    case 6:
                        // Called on every call while the interaction is 6, each call performing
                        // one step of picking, dragging or pressing done.
                        DragPicture();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }

        }

        #endregion MainPlay_State

        #region Incorrect_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // Incorrect_State 
        // Tap Incorrect arow to move story pane down
        // End... 
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)Incorrect)]
        new public void Incorrect_State()
        {
            // Same end check as in MainPlay: when it fires, only LetsGo runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }


            try
            {
                // Recorded before the base handler so the switch uses the interaction this call
                // began in.
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    base.Incorrect_State();
                }
                catch (System.Exception ex)
                {
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:

                        // Marks the Incorrect state as reached, matching the key SetFlow adds for
                        // the incorrect modes.
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        break;

                    case 6:
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@  In First Incorrect **********");
                        }

                        // Alternates between calls: one call clicks the arrow sprite and the next
                        // call, finding the click in progress, releases it.
                        ClickOnDownArrowSprite();

                        break;

                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }


        }
        #endregion Incorrect_State


        #region Review_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // Review_State 
        // Tap book page arrows
        // End...             
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)Review)]
        new public void Review_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    // The product's review logic runs before the test acts, as in the other
                    // handlers.
                    base.Review_State();
                }
                catch (System.Exception ex)
                {
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:

                        // Marks Review as reached; in scripted mode its key exists only if
                        // DragPicture added it after a wrong answer.
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        break;

                    case 4:
                        // Starts or continues the page-walking sequence; progress stays in
                        // _switchBookPages between calls.
                        BookPages();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion Review_State


        #region MovePage_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // MovePage_State 
        // Tap book pages and page arrows
        // End...
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)MovePageState)]
        new public void MovePage_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }


            try
            {
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    // Product logic for page movement runs before any scripted clicks.
                    base.MovePage_State();
                }
                catch (System.Exception ex)
                {
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:

                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        break;

                    case 2:
                        // Continues the same BookPages sequence used in Review, picking up from
                        // the step Review last reached.
                        BookPages();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion MovePage_State


        #region ReturnToQuestion_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // ReturnToQuestion_State 
        // Drag pictures to the boxes
        // End...
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)ReturnToQuestion)]
        new public void ReturnToQuestion_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    // Product logic for returning to the question runs before the test drags
                    // anything.
                    base.ReturnToQuestion_State();
                }
                catch (System.Exception ex)
                {
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:

                        // Marks ReturnToQuestion as reached for the flow check.
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        break;

                    case 2:

                        break;

                    case 3:
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@  In State 5 - Return to Question **********");
                        }

                        // The previous done press reset _choiceIndex and the step counter to 0, so
                        // dragging starts again from box 0; _forceCorrect is still false here, so
                        // incorrect modes drag the wrong order once more.
                        DragPicture();

                        break;

                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }


        }
        #endregion ReturnToQuestion_State


        #region ForcedCorrect_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // ForcedCorrect_State 
        // Drag pictures to the boxes
        // End 
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)ForcedCorrect)]
        new public void ForcedCorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    // Product logic for the forced-correct state runs first.
                    base.ForcedCorrect_State();
                }
                catch (System.Exception ex)
                {
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:

                        // Marks ForcedCorrect as reached for the flow check.
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        break;

                    case 3:

                        break;

                    case 5:
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@  In State 6 - Return to Question **********");
                        }
                        // Set before DragPicture so the order chosen in its step 0 is the correct
                        // one in each mode it checks.
                        _forceCorrect = true;
                        DragPicture();

                        break;

                    case 4:

                        break;
                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        #endregion ForcedCorrect_State


        #region Reward_State

        ////////////////////////////////////////////////////////////////////////////////                 
        // Reward_State  
        //  - Post the final results
        //  - End the state
        //////////////////////////////////////////////////////////////////////////////// 
        [State((int)Reward)]
        new public void Reward_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = this.StateManager.Interaction;

                //Run Product State Function
                try
                {
                    // Product reward logic runs before the result is posted.
                    base.Reward_State();
                }
                catch (System.Exception ex)
                {
                    this._logger.Error("Test FAILED in State:Interaction " + this.StateManager.State + ":" + this.StateManager.Interaction + " due to Product exception : " + ex.Message);
                    this._logger.Error(ex.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {

                    case 0:

                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);

                        break;

                    case 6:
                        // The first call at interaction 6 merges the flow check into _passed and
                        // posts it; every later call at that interaction only hands control back.
                        if (!_posted)
                        {
                            // VerifyFlowAtEnd receives the page-check result and returns the
                            // combined verdict that gets posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("<>><><><><><><><><><> Final result: " + _passed + ", Ending Question Number " + _questionNum + " in Dataset " + DataSet + " <>><><><><><><><><><>");
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                this._logger.Error("Script error in State: " + this.StateManager.State + " Interaction: " + this.StateManager.Interaction + " Automation State " + _automation.State + " : " + ex.Message);
                this._logger.Error(ex.StackTrace);

                _automation.Passed = false;
                _automation.EndTest = true;
            }

        }
        #endregion Reward_State
        #endregion Overridden States

        #region Private Methods  ***********************

        #region BookPages

        ////////////////////////////////////////////////////////////////////////////////                 
        // BookPages
        // Click right arrow
        // Click left arrow
        // Click book pages   
        //////////////////////////////////////////////////////////////////////////////// 
        void BookPages()
        {
            // Page-walking sequence: release any held click, maximize the current page, release,
            // verify, minimize, release, verify, then move right with the arrow until the last
            // page, and left back to page 0. Each call does one step.
            switch (_switchBookPages)
            {
                case 0:                 // Release the mouse held down from the previous state
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 0 of bookPages()");
                    }

                    // A click held over from the previous state is released first; the step only
                    // moves on once no click is being processed.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton();
                    }
                    else
                    {
                        _switchBookPages = 1;
                    }

                    break;

                case 1:
                    // Remembers which page to maximize before clicking, so later steps and error
                    // logs refer to the page that was clicked.
                    _pageToUse = TestCurrPageMinimized;
                    _zeroBasedNumPages = test_numPages - 1;

                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                        _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                    }

                    // Nothing is in progress after step 0, so this call clicks the page; the
                    // release comes in step 2.
                    ClickToMaximizeBookPage();

                    _switchBookPages = 2;

                    break;

                case 2:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ Case 2 of bookPages() -- released mouse click");
                            _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                            _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                        }

                        // The release is conditional, but the step advances either way, so
                        // verification follows on the next call.
                        _automation.Controller.ReleaseMouseButton();
                    }

                    _switchBookPages = 3;
                    break;

                case 3:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 3 bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ Verify page was maximized ");
                    }

                    // Only logs and clears _passed if the book did not maximize; the sequence goes
                    // on regardless.
                    VerifyMax();

                    //Go back to Normal pages
                    _switchBookPages = 4;  // Switch to minimize 
                    break;

                case 4:

                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 4 bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMaximized);
                        _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                    }


                    // Clicks the page at TestCurrPageMaximized, the page the product reports as
                    // enlarged.
                    ClickToMinimizeBookPage();
                    _switchBookPages = 5;
                    break;

                case 5:
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ Case 5  of bookPages() -- released mouse click");
                            _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMaximized);
                            _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                        }

                        _automation.Controller.ReleaseMouseButton();

                        // Example with 4 pages: _zeroBasedNumPages is 3, so minimizing page 2 sets
                        // the flag that lets the next maximize click target page 3.
                        if (TestCurrPageMaximized == _zeroBasedNumPages - 1)
                        {
                            _nextToLastPageComplete = true;
                        }
                    }

                    _switchBookPages = 6;
                    break;

                case 6:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 6 of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ Verify page was minimized ");
                    }

                    // Only logs and clears _passed if the book is still maximized.
                    VerifyMin();

                    //Click Right arrow and release
                    //Click Left arrow and release
                    //Click top arrow and release
                    _switchBookPages = 7;
                    break;

                case 7:

                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 7 of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                        _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                        _logger.Info("@@@@ DEBUG @@@@ Move to next page if _pageToUse (" + _pageToUse + ") != _zeroBasedNumPages (" + _zeroBasedNumPages + ")");
                    }

                    // Keeps pressing the right arrow while the last page has not been handled or
                    // no release has been recorded; ClickRightArrow sends the sequence back to
                    // step 1 on release, so each page reached is maximized and minimized in turn.
                    if (_pageToUse != _zeroBasedNumPages || !_mouseReleased)
                    {
                        ClickRightArrow();
                    }
                    else
                    {
                        _switchBookPages = 8;
                    }

                    break;

                case 8:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ CASE 6 of bookPages()");
                        _logger.Info("@@@@ DEBUG @@@@ test_currPage = " + TestCurrPageMinimized);
                    }

                    // Walks back with the left arrow until the product reports page 0, then
                    // presses the bottom arrow sprite; ClickLeftArrow leaves the step at 8, so
                    // this check repeats after each release.
                    if (TestCurrPageMinimized != 0 || !_mouseReleased)
                    {
                        ClickLeftArrow();
                    }
                    else
                    {
                        ClickOnUpArrowSprite();
                    }

                    break;

            }
        }
        #endregion BookPages


        #region Arrows Click
        /// <summary>
        /// Each call either releases a click in progress, recording the release in _mouseReleased,
        /// or starts a new click on test_topArrow.
        /// </summary>
        void ClickOnDownArrowSprite()  // Move Story pane down - show arrow at bottom
        {
            if (_debug)
            {
                _logger.Info("@@@@ DEBUG @@@@ Clicking on top arrow to move story pane down");
            }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _mouseReleased = true;
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_topArrow);
            }
        }

        /// <summary>
        /// A click is started on test_bottomArrow on one call and released on the next; the release
        /// sends BookPages back to step 6, which verifies the minimized page before the arrow steps
        /// run again.
        /// </summary>
        void ClickOnUpArrowSprite() // Move Story pane up - show arrow at top
        {
            if (_debug)
            {
                _logger.Info("@@@@ DEBUG @@@@ Clicking on bottom arrow to move story pane up **********");
            }

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _switchBookPages = 6;
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_bottomArrow);
            }
        }


        #endregion Arrows Click

        #region DragPicture

        ////////////////////////////////////////////////////////////////////////////////                 
        // DragPicture
        // Click on the next picture in order and release it on its box 
        // Click on the Done Button
        //////////////////////////////////////////////////////////////////////////////// 
        void DragPicture()
        {
            // One step per call; box filling repeats steps 0 and 1 three times, then step 2
            // presses done and resets the counters for the next use.
            switch (_switchDragPicture)
            {
                case 0: // Set up the choices generation.        
                    if (_debug)
                    {
                        // Counts hot spots marked true, for the debug log only.
                        _boxesFilled = 0;

                        foreach (KeyValuePair<IRectangleSprite, bool> item in test_hotSpots)
                        {
                            if (item.Value)
                            {
                                ++_boxesFilled;
                            }
                        }

                        _logger.Info("@@@@ DEBUG @@@@ CASE 0 of dragPicture()");

                        _logger.Info("@@@@ DEBUG @@@@ Number of boxes filled = " + _boxesFilled);
                    }

                    // Three boxes have been filled once _choiceIndex reaches 3, so the next step
                    // presses done instead of picking another picture.
                    if (_choiceIndex == 3)
                    {
                        _switchDragPicture = 2;
                    }
                    else
                    {
                        // In free and correct modes, or once _forceCorrect is set, box i gets
                        // picture _correctOrder[i].
                        if (_automation.TestMode == TestModes.FreeMode || _automation.TestMode == TestModes.CorrectAnswer || _forceCorrect)
                        {
                            _targetPictureIndex = _correctOrder[_choiceIndex];
                        }

                        // && binds tighter than ||, so this reads as either incorrect mode while
                        // not forced.
                        if (_automation.TestMode == TestModes.IncorrectAnswer && !_forceCorrect || _automation.TestMode == TestModes.IncorrectForceCorrectAnswer && !_forceCorrect)
                        {
                            _targetPictureIndex = _incorrectOrder[_choiceIndex];
                        }

                        if (_automation.TestMode == TestModes.ScriptedAnswer)
                        {
                            // GetAnswer is asked with the question number as text, here "1"; a
                            // false answer drags the wrong order unless the drag is forced.
                            if (_automation.GetAnswer(_questionNum.ToString()) || _forceCorrect)
                            {
                                _targetPictureIndex = _correctOrder[_choiceIndex];
                            }
                            else
                            {
                                _targetPictureIndex = _incorrectOrder[_choiceIndex];

                                // After a scripted wrong answer the wrong-answer states must also
                                // appear in the Flow table; the ContainsKey checks keep Add from
                                // being called twice for a key, since step 0 runs once per box.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)Incorrect)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", (int)Incorrect), false);
                                }

                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)Review)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", (int)Review), false);
                                }

                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)MovePageState)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", (int)MovePageState), false);
                                }

                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)ReturnToQuestion)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", (int)ReturnToQuestion), false);
                                }

                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)ForcedCorrect)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.0", (int)ForcedCorrect), false);
                                }
                            }
                        }

                        // Centre of the target box; a box at X 100, Y 200 with width 80 and height
                        // 60 gives the point (140, 230).
                        _endPoint = new Point(test_targetBoxes[_choiceIndex].X + test_targetBoxes[_choiceIndex].Width / 2, test_targetBoxes[_choiceIndex].Y + test_targetBoxes[_choiceIndex].Height / 2);

                        _switchDragPicture = 1;
                    }

                    break;

                case 1:                 // Drag the chosen picture to its box

                    // First call of a drag: press on the chosen picture. The last two arguments
                    // are a tenth of the picture's position, so a picture at X 300, Y 150 passes
                    // 30 and 15.
                    if (!_mousePressed && !_mouseWalkDone)
                    {
                        var endX = Convert.ToSingle((double)test_choices[_targetPictureIndex].X * 0.1);
                        var endY = Convert.ToSingle((double)test_choices[_targetPictureIndex].Y * 0.1);

                        // The returned point becomes the starting mouse position that WalkToPoint
                        // then moves.
                        _beginPoint = _automation.Controller.ClickOnSprite(test_choices[_targetPictureIndex], false, 0, endX, endY);

                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ CASE 1 of dragPicture()");
                            _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex);
                            _logger.Info("@@@@ DEBUG @@@@ Clicking on picture index: " + _targetPictureIndex);
                        }

                        _mousePressed = true;
                        _mouseWalkDone = false;

                    }
                    else if (_mousePressed && !_mouseWalkDone)
                    {

                        // Called once per tick with a step size of 20; when it returns true the
                        // button is released over the box.
                        if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 20.0f))
                        {
                            _mouseWalkDone = false;
                            _mousePressed = false;
                            _automation.Controller.ReleaseMouseButton();

                            if (_debug)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ CASE 1 of dragPicture()");
                                _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex);
                                _logger.Info("@@@@ DEBUG @@@@ Releasing mouse on picture index: " + _targetPictureIndex);
                            }

                            // Moves on to the next box and back to step 0 to pick its picture.
                            ++_choiceIndex;
                            _switchDragPicture = 0;
                        }
                    }
                    break;

                case 2:                 // Click on the Done Button to Complete
                    // The previous call clicked the done button, so this call releases it and
                    // resets both counters so a later DragPicture use starts again at box 0.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton();

                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 of dragPicture()");
                            _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex);
                            _logger.Info("@@@@ DEBUG @@@@ Releasing mouse on done button");
                        }

                        _switchDragPicture = 0;
                        _choiceIndex = 0;
                    }
                    else
                    {
                        if (_debug)
                        {
                            if (test_doneButton.IsEnabled)
                            {
                                _logger.Info("@@@@ DEBUG @@@@ CASE 2 of dragPicture()");
                                _logger.Info("@@@@ DEBUG @@@@ Done Button: Enabled");
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ CASE 2 of dragPicture()");
                                _logger.Info("@@@@ DEBUG @@@@ DONE BUTTON: NOT ENABLED");
                            }
                        }

                        // The done button is clicked only while the product has it enabled;
                        // otherwise this step simply waits for a later call.
                        if (test_doneButton.IsEnabled)
                        {
                            _automation.Controller.ClickOnSprite(test_doneButton);
                        }
                    }
                    break;
            }
        }
        #endregion DragPicture


        #region Min/Max Book Page

        void ClickToMaximizeBookPage()
        {
            if (_debug)
            {
                _logger.Info("@@@@ DEBUG @@@@ clickToMaximizeBookPage");
            }

            // Second call of a page click: release and record it. The first call, below, does the
            // click.
            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ clickToMaximizeBookPage -- released mouse click");
                }

                _automation.Controller.ReleaseMouseButton();
                _mouseReleased = true;
            }
            else
            {
                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ BEFORE CHECK TO SEE IF NEXT TO LAST PAGE ");
                    _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                    _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                }

                // When the minimized page is the next-to-last one and that page was already
                // handled, the target moves one page on; with 4 pages, page 2 and the flag set
                // give _pageToUse 3.
                if (TestCurrPageMinimized == _zeroBasedNumPages - 1)
                {
                    if (_nextToLastPageComplete)
                    {
                        _pageToUse = _pageToUse + 1;
                    }
                }

                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ ADJUSTED VALUE IF NEXT TO LAST PAGE");
                    _logger.Info("@@@@ DEBUG @@@@ Current Book Page: " + TestCurrPageMinimized);
                    _logger.Info("@@@@ DEBUG @@@@ _pageToUse: " + _pageToUse);
                }

                // No bounds check: _pageToUse must stay within test_bookPages, which holds while
                // it does not pass _zeroBasedNumPages.
                _automation.Controller.ClickOnSprite(test_bookPages[_pageToUse]);
            }
        }

        void ClickToMinimizeBookPage()
        {
            if (_debug)
            {
                _logger.Info("@@@@ DEBUG @@@@ clickToMinimizeBookPage");
            }

            // Same click-then-release pattern as maximizing, but the page clicked is the one the
            // product reports as maximized.
            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ clickToMinimizeBookPage -- released mouse click");
                }

                _automation.Controller.ReleaseMouseButton();
                _mouseReleased = true;
            }
            else
            {
                _automation.Controller.ClickOnSprite(test_bookPages[TestCurrPageMaximized]);
            }
        }

        #endregion Min/Max Book Page


        #region Right/Left Click

        void ClickRightArrow()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ Releasing right arrow");
                }

                // Releasing the right arrow sends BookPages back to step 1, so the newly shown
                // page is maximized and minimized before the arrow is pressed again.
                _automation.Controller.ReleaseMouseButton();

                _mouseReleased = true;
                _switchBookPages = 1;
            }
            else
            {
                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ Clicking right arrow");
                }

                _automation.Controller.ClickOnSprite(test_rightArrow);
            }
        }

        void ClickLeftArrow()
        {
            // Unlike the right arrow, the release keeps BookPages at step 8, so the left arrow is
            // pressed again until page 0 is reached.
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton();
                _mouseReleased = true;
            }
            else
            {
                if (_debug)
                {
                    _logger.Info("@@@@ DEBUG @@@@ Clicking left arrow");
                }

                _automation.Controller.ClickOnSprite(test_leftArrow);
            }
        }

        #endregion Right/Left Click

        #region Verify

        /// <summary>
        /// Reads test_isMaximized after the maximize click has been released; a false value fails
        /// the test but does not end it.
        /// </summary>
        void VerifyMax()
        {
            if (_debug)
            {
                _logger.Info("@@@@ DEBUG @@@@ Verify page has been maximized");
                _logger.Info("@@@@ DEBUG @@@@ IsMaximized = " + test_isMaximized);
            }

            if (!test_isMaximized)
            {
                _logger.Error("Book was not maximized when clicking on page " + _pageToUse + " --- Dataset: " + DataSet);
                _passed = false;
            }
        }

        /// <summary>
        /// The counterpart of VerifyMax: test_isMaximized must be false once the minimize click has
        /// been released.
        /// </summary>
        void VerifyMin()
        {
            if (_debug)
            {
                _logger.Info("@@@@ DEBUG @@@@ Verify page has been minimized");
                _logger.Info("@@@@ DEBUG @@@@ IsMaximized = " + test_isMaximized);
            }

            if (test_isMaximized)
            {
                _logger.Error("Book was not minimized when clicking on page " + _pageToUse + " --- Dataset: " + DataSet);
                _passed = false;
            }
        }

        #endregion Verify

        ////////////////////////////////////////////////////////////////////////////////                 
        // SetFlow         
        //////////////////////////////////////////////////////////////////////////////// 
        void SetFlow()
        {
            // Each key has the form "state.0" with the value false; a state value of N gives the
            // key "N.0". Free and correct modes expect only MainPlay and Reward.
            if (_automation.TestMode == TestModes.FreeMode || _automation.TestMode == TestModes.CorrectAnswer)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)MainPlay), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)Reward), false);
            }

            // Both incorrect modes expect the whole wrong-answer path, from Incorrect through
            // ForcedCorrect, between MainPlay and Reward.
            if (_automation.TestMode == TestModes.IncorrectAnswer || _automation.TestMode == TestModes.IncorrectForceCorrectAnswer)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)MainPlay), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)Incorrect), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)Review), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)MovePageState), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)ReturnToQuestion), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)ForcedCorrect), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)Reward), false);
            }

            // Scripted mode starts with the correct-path keys only; DragPicture adds the
            // wrong-answer keys if the script's answer is false.
            if (_automation.TestMode == TestModes.ScriptedAnswer)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)MainPlay), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)Reward), false);
            }
        }

        #endregion Private Methods  ************************
    }
}
