using System;

using UnityEngine;

using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

using Lanvania.Automation;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_ALeer
{
    [AutomationMode(TestModes.HTMLResults, Language.Spanish, true)]
    [AutomationMode(TestModes.LoggerResults, false)]
    [AutomationActivityTest]

    public class Test_ALeer : ALeer.ALeer
    {
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;

        /// <summary>
        /// Guards the final interaction of state 6. The first pass posts the result, and every
        /// later pass hands control back through AutomationLetsGo, so the result is posted only
        /// once.
        /// </summary>
        private bool posted = false;                                     // detects terminal state error condition
        private int _currentInteraction = -1;                            // maintain current interaction
        /// <summary>
        /// Index into test_puzzles for the next piece to click. It advances only when a click is
        /// released, so it must stay below the length of test_puzzles for as many release cycles as
        /// the script runs.
        /// </summary>
        private int _currentPuzzlePiece = 0;                             // maintain number of pieces in current puzzle
        private int _recordingCount = 0;                                 // maintain recording count
        /// <summary>
        /// Compared against _recordingCount when state 6 begins. Each released click on the record
        /// button adds one, so changing how many recording interactions the script visits means
        /// changing this number too.
        /// </summary>
        private int _expectedRecordingsCount = 8;                        // !!very important - total number of recordings expected
        /// <summary>
        /// Starts true and only ever becomes false here. VerifyFlowAtEnd receives the value, so an
        /// earlier recording-count failure carries into the final verdict.
        /// </summary>
        private bool _passed = true;
        public Test_ALeer(    ActivityDependencies dependencies
                                        , IAutomation auto
                                        , IDateTime datetime
               		              	    , IAutomationDetector automationDetector
                           ) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            // The automation must be set up before Flow is filled and before any state method
            // runs, since every state checks _automation first.
            _automation.SetupAutomation(this, true);


            // Initialize your automation test states.  This is where you "write your test script".
            _automation.State = 0;
            // Each entry is "state.interaction". The order of entries is the order in which
            // VerifyFlow expects the states to arrive. Each state calls VerifyFlow at its
            // interaction 0, so every state listed here needs a matching [State(n)] method that
            // reaches interaction 0.
            _automation.Flow.Add(String.Format("{0}.{1}", 1, 0));    // Intro interactions

            _automation.Flow.Add(String.Format("{0}.{1}", 2, 0));    // Choose the puzzle interactions 
            _automation.Flow.Add(String.Format("{0}.{1}", 3, 0));    // Puzzle Recording / completion interactions

            _automation.Flow.Add(String.Format("{0}.{1}", 4, 0));    // Sentence Start recording interaction
            _automation.Flow.Add(String.Format("{0}.{1}", 5, 0)); ;  // Sentence Recording interactions

            // The last entry must be state 6, because that state compares the recording count and
            // posts the result.
            _automation.Flow.Add(String.Format("{0}.{1}", 6, 0));    // Post Final Result 
        }


        #region Intro_State
        [State(1)]
        public override void Intro_State()
        {
            // Checked before the product code runs, so a requested end stops the activity without
            // driving another frame of the state.
            if(_automation.CheckToEndActivity())
            {
                LetsGo();                                                                      // call activity end method - 2 methods can end the activity - CheckToEndActivity or the call to base class LetsGo
                return;
            }

            try
            {
                // The interaction is captured before base.Intro_State runs. The switch below then
                // acts on the interaction this frame started in, even if the base call moves it
                // on.
                _currentInteraction = StateManager.Interaction;

                // A throw from the product code is logged and posted as a failure. Execution still
                // falls through to the scripted interactions, so the switch runs even after such a
                // throw.
                try
                {
                    base.Intro_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format(@"Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                // This runs on every pass through the state. The click helpers below are called
                // repeatedly while the interaction lasts, which lets them press on one pass and
                // release on a later one.
                switch (_currentInteraction)
                {
                    //----------------------------------------- All your interactions are performed in this switch block ------------------------------------------------------------------------------------------
                    case 0:          // First will always be named 0. The rest are arbitrary and may be the name of your choosing.  
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 8:
                        // Interaction 8 of the intro clicks a piece. _currentPuzzlePiece starts at
                        // 0, so the first released click picks test_puzzles[0].
                        ClickOnPuzzlePiece();
                        break;
                    //--------------------------------------------------------------------------- End of interactions -------------------------------------------------------------------------------------------
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", new string[] { StateManager.State.ToString(), StateManager.Interaction.ToString(), ex.Message, _automation.State.ToString() }));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }
        #endregion

        #region PuzzleChosen_State
        [State(2)]
        public override void PuzzleChosen_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();                                                                      // call activity end method - 2 methods can end the activity - CheckToEndActivity or the call to base class LetsGo
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.PuzzleChosen_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format(@"Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                switch (_currentInteraction)
                {
                    //----------------------------------------- All your interactions are performed in this switch block ------------------------------------------------------------------------------------------
                    case 0:          // First will always be named 0. The rest are arbitrary and may be the name of your choosing.  
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 2 of state 2 makes a recording, which adds one to
                    // _recordingCount once the button is released.
                    case 2:
                        ClickRecordButton();
                        break;
                    //--------------------------------------------------------------------------- End of interactions -------------------------------------------------------------------------------------------
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", new string[] { StateManager.State.ToString(), StateManager.Interaction.ToString(), ex.Message, _automation.State.ToString() }));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }
        #endregion

        #region PuzzleRecording_State
        [State(3)]              
        public override void PuzzleRecording_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();                                                                      // call activity end method - 2 methods can end the activity - CheckToEndActivity or the call to base class LetsGo
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.PuzzleRecording_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format(@"Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                switch (_currentInteraction)
                {
                    //----------------------------------------- All your interactions are performed in this switch block ------------------------------------------------------------------------------------------
                    case 0:          // First will always be named 0. The rest are arbitrary and may be the name of your choosing.  
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 4 of state 3 clicks the next piece in order. Each completed
                    // click moves the index by one, so repeated visits walk through test_puzzles.
                    case 4:
                        ClickOnPuzzlePiece();
                        break;
                    //--------------------------------------------------------------------------- End of interactions -------------------------------------------------------------------------------------------
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", new string[] { StateManager.State.ToString(), StateManager.Interaction.ToString(), ex.Message, _automation.State.ToString() }));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }
        #endregion

        #region SentenceStart_State
        [State(4)]
        public override void SentenceStart_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();                                                                      // call activity end method - 2 methods can end the activity - CheckToEndActivity or the call to base class LetsGo
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.SentenceStart_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format(@"Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                switch (_currentInteraction)
                {
                    //----------------------------------------- All your interactions are performed in this switch block ------------------------------------------------------------------------------------------
                    case 0:          // First will always be named 0. The rest are arbitrary and may be the name of your choosing.  
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 3 of state 4 records.
                    case 3:
                        ClickRecordButton();
                        break;
                    //--------------------------------------------------------------------------- End of interactions -------------------------------------------------------------------------------------------
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", new string[] { StateManager.State.ToString(), StateManager.Interaction.ToString(), ex.Message, _automation.State.ToString() }));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }
        #endregion

        #region SentenceRecording_State
        [State(5)]
        public override void SentenceRecording_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();                                                                      // call activity end method - 2 methods can end the activity - CheckToEndActivity or the call to base class LetsGo
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.SentenceRecording_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format(@"Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                switch (_currentInteraction)
                {
                    //----------------------------------------- All your interactions are performed in this switch block ------------------------------------------------------------------------------------------
                    case 0:          // First will always be named 0. The rest are arbitrary and may be the name of your choosing.  
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 13 of state 5 records. All recording interactions across states
                    // 2, 4 and 5 together must add up to _expectedRecordingsCount.
                    case 13:
                        ClickRecordButton();
                        break;
                    //--------------------------------------------------------------------------- End of interactions -------------------------------------------------------------------------------------------
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", new string[] { StateManager.State.ToString(), StateManager.Interaction.ToString(), ex.Message, _automation.State.ToString() }));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }
        #endregion

        #region LetsGo_State
        [State(6)]
        public override void LetsGo_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();                                                                      // call activity end method - 2 methods can end the activity - CheckToEndActivity or the call to base class LetsGo
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.LetsGo_State();
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format(@"Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", ex.Message, StateManager.State, StateManager.Interaction));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                }

                switch (_currentInteraction)
                {
                    //----------------------------------------- All your interactions are performed in this switch block ------------------------------------------------------------------------------------------
                    case 0:          // First will always be named 0. The rest are arbitrary and may be the name of your choosing.  
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The count is checked at interaction 0 of state 6, so recordings made
                        // after this point are not counted. A mismatch marks the test failed but
                        // does not post the result yet. Posting happens at interaction 3.
                        if (_expectedRecordingsCount != _recordingCount)
                        {
                            _logger.Error(String.Format("**AUTOMATION TEST FAILED** - Expected Recording Count -({0}) is NOT equal to actual recording count, ({1})", _expectedRecordingsCount, _recordingCount));
                            _passed = false;
                        }
                        break;
                    case 3:
                        if (!posted)
                        {
                            // VerifyFlowAtEnd takes the current verdict, so both a flow mismatch
                            // and a count mismatch can end in a failing result.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *", false);
                            _automation.PostFinalResult(_passed);
                            posted = true;
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                    //--------------------------------------------------------------------------- End of interactions -------------------------------------------------------------------------------------------
                }
            }
            catch (Exception ex)
            {
                _logger.Error(String.Format(@"Script error in State: {0} Interaction: {1} Automation State {3} : {2}", new string[] { StateManager.State.ToString(), StateManager.Interaction.ToString(), ex.Message, _automation.State.ToString() }));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
            }
        }
        #endregion

        #region Test_ALeer Specific Methods
        /// <summary>
        /// Works as a two-step action across successive calls. If no click is in progress, it
        /// presses on the current piece. If a click is in progress, it releases the button and
        /// counts that piece as done. One full piece click therefore needs at least two calls in
        /// the same interaction.
        /// </summary>
        public void ClickOnPuzzlePiece()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _logger.Info(String.Format("        @@@@@@  Clicked Puzzle Piece ({0})  @@@@@@", _currentPuzzlePiece), false);
                // The index moves only after the release, so the press and the release both refer
                // to the same piece.
                _currentPuzzlePiece++;
            }
            else
                _automation.Controller.ClickOnSprite(test_puzzles[_currentPuzzlePiece], true);
        }

        /// <summary>
        /// Uses the same press-then-release pattern as ClickOnPuzzlePiece. A recording is counted
        /// only on release, so a press that never gets a second call in its interaction is not
        /// counted.
        /// </summary>
        public void ClickRecordButton()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                _recordingCount++;
                _logger.Info(String.Format("        @@@@@@  Recording Count = ({0})  @@@@@@", _recordingCount), false);
            }
            else
                _automation.Controller.ClickOnSprite(test_recordButton, true);
        }
        #endregion
    }
}
