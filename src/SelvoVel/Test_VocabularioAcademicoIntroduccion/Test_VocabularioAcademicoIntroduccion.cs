/*
 * Runs a scripted automated test of the academic-vocabulary introduction activity by overriding
 * each numbered state handler of the base activity. Every handler first asks the automation object
 * whether the activity should end, then runs the base state's own logic, then performs the test
 * step chosen by the current interaction number. Interaction 0 reports the state to the flow
 * checker; certain interactions drive a shared click sequence that presses three buttons, the
 * question mark and the record button in turn. Results accumulate in `_passed` and the automation
 * object, and are posted once from the final state.
 */
using SelvoVel.VocabularioAcademicoIntroduccion;
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using System;
using System.Collections.Generic;

namespace SelvoVel.Test_VocabularioAcademicoIntroduccion
{
  [AutomationModeAttribute(ValneRex.Attributes.TestModes.Launch, false)]
    [AutomationActivityTest]
        [AutomationModeAttribute(ValneRex.Attributes.TestModes.Create, Language.Spanish, true)]
    public class Test_VocabularioAcademicoIntroduccion : VocabularioAcademicoIntroduccion.VocabularioAcademicoIntroduccion
    {
        /// <summary>
        /// Set once in the constructor and used by every handler to verify flow, drive clicks and
        /// post results.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Interaction of the most recent handler call, copied from StateManager at the start of
        /// each handler; -1 until the first handler runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// State number that the last button click should lead to (4, 5 or 6), compared by the
        /// three HearAndSee handlers; 0 before any button is clicked.
        /// </summary>
        private int _expectedState = 0;
        /// <summary>
        /// Guards End so the final result is computed and posted at most once.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and only ever turns false, when a HearAndSee handler sees a state other than
        /// `_expectedState`; it then feeds VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Receives the automation script during Setup_State when a script exists and bit 2 of
        /// TestType is clear; otherwise it stays null.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// The automation object is handed this activity and its State is reset to 0 before SetFlow
        /// runs, so the click sequence starts at button 1 and the flow table is filled before any
        /// state handler can call VerifyFlow.
        /// </summary>
        public Test_VocabularioAcademicoIntroduccion(ActivityDependencies dependencies, IRandomFactory randomFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IAutomation automation)
          : base(dependencies, randomFactory, audioSyncHighlighterFactory)
        {
            _automation = automation;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            SetFlow();
        }



        /// <summary>
        /// Each handler repeats one pattern: an early exit when the test should end, a separate try
        /// for the product code so its failures are logged apart from script failures, then a
        /// switch on the interaction number.
        /// </summary>
        [ValneRex.Attributes.State(1)]
        public void Setup_State()
        {
            // When the automation signals the end, the base activity is told to proceed and none
            // of the steps below run for this call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner catch logs the failure and marks the test failed and ended, but does
                // not rethrow, so the automation step after it still runs for this call.
                try
                {
                    base.ActivitySetup_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                // Only interaction 0 does anything here; other interactions of the setup state
                // fall through the switch untouched.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // The script is kept only when it exists and bit 2 of TestType is clear;
                        // for example, TestType 3 gives 3 & 2 = 2, so the script is skipped even
                        // when present.
                        if (_automation.Script != null && ((int)_automation.TestType & 2) != 2)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
                            this.listScriptString = _automation.Script;
                            break;
                        }
                        // Reached when the store branch above was not taken, whether because there
                        // is no script or because bit 2 of TestType is set.
                        _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the automation steps themselves, including VerifyFlow, and
                // also ends the test.
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(2)]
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
                    base.ActivityIntro_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                // The intro state has no click step, so any interaction other than 0 returns right
                // after the base logic.
                if (_currentInteraction != 0)
                    return;
                _automation.VerifyFlow(StateManager.State, _currentInteraction);
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(3)]
        public void ActivityMainMenu_State()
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
                    base.ActivityMainMenu_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                // Interaction 3 of the main menu starts or continues the shared click sequence,
                // which with `_automation.State` at 0 presses button 1.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        this.ClickOn_Buttons_QuestionMark_Record();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(4)]
        public void HearAndSeeWord_State()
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
                    base.HearAndSeeWord_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // After button 1 the expected state is 4, so reaching this handler with
                        // any other state number counts as a failure but does not stop the test.
                        if (_expectedState != StateManager.State)
                        {
                            this._logger.Error(string.Format("AUTOMATION ERROR - _expectedState ({0}), should equal StateManager.State ({1})", _expectedState, StateManager.State));
                            this._passed = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(5)]
        public void HearAndSeeDef_State()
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
                    base.HearAndSeeDef_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Same check as in HearAndSeeWord_State; button 2 sets the expected state
                        // to 5.
                        if (_expectedState != StateManager.State)
                        {
                            this._logger.Error(string.Format("AUTOMATION ERROR - _expectedState ({0}), should equal StateManager.State ({1})", _expectedState, StateManager.State));
                            this._passed = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(6)]
        public void HearAndSeeSent_State()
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
                    base.HearAndSeeSent_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Same check again; button 3 sets the expected state to 6.
                        if (_expectedState != StateManager.State)
                        {
                            this._logger.Error(string.Format("AUTOMATION ERROR - _expectedState ({0}), should equal StateManager.State ({1})", _expectedState, StateManager.State));
                            this._passed = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(7)]
        public void FindQuestionMark_State()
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
                    base.FindQuestionMark_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                // Interaction 3 here continues the click sequence, normally reaching the question
                // mark step when `_automation.State` is 3.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        this.ClickOn_Buttons_QuestionMark_Record();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(8)]
        public void SetupToRecordWord_State()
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
                    base.SetupToRecordWord_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // In this state the click step is taken at interaction 5 instead of 3,
                    // normally pressing the record button when `_automation.State` is 4.
                    case 5:
                        this.ClickOn_Buttons_QuestionMark_Record();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(9)]
        public void RecordWord_State()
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
                    base.RecordWord_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                // Recording needs no scripted click; only the flow check at interaction 0 runs.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(10)]
        public void ThinkAboutQuestion_State()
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
                    base.ThinkAboutQuestion_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                // Only the flow check runs here.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        [ValneRex.Attributes.State(11)]
        public void EndOrGoAgain_State()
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
                    base.EndOrGoAgain_State();
                }
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Resetting the click counter first restarts the sequence, so this click
                    // presses button 1 again and sets the expected state back to 4, unless a click
                    // is still held.
                    case 2:
                        _automation.State = 0;
                        this.ClickOn_Buttons_QuestionMark_Record();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        /// <summary>
        /// Final state: interaction 0 checks the flow like the others, while interaction 2 posts
        /// the result on its first call and hands control back on later calls.
        /// </summary>
        [ValneRex.Attributes.State(12)]
        public void End()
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
                catch (Exception ex)
                {
                    LogActivityError(ex);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        // VerifyFlowAtEnd gets the accumulated `_passed` and its return value
                        // replaces it, so the logged and posted result is the combined outcome.
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + this._passed + " TestMode: " + this._automation.TestMode + " Dataset: " + DataSet, false);
                            _automation.PostFinalResult(_passed);
                            break;
                        }
                        // Any call at interaction 2 after the result is posted goes here instead
                        // of posting again.
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogAutomationError(ex);
            }
        }

        /// <summary>
        /// Advances one step per call by alternating between clicking and releasing. For example,
        /// with State 0 and no click in progress it clicks button 1 and sets `_expectedState` to 4;
        /// on the next call, while the click is still processing, it releases the mouse and moves
        /// State to 1, so the following call clicks button 2.
        /// </summary>
        private void ClickOn_Buttons_QuestionMark_Record()
        {
            // A held click is released before anything new is clicked, and only that release
            // advances the counter. The step number therefore changes once per completed click,
            // not once per call.
            if (this._automation.Controller.IsProcessingClick)
            {
                this._automation.Controller.ReleaseMouseButton(0, true);
                this._automation.State += 1;
            }
            else
            {
                // Steps 0 to 2 press the three buttons, 3 the question mark and 4 the record
                // button; a counter above 4 clicks nothing.
                switch (this._automation.State)
                {
                    case 0:
                        this._logger.Info(string.Format("            @@@@@@@@  PRESSING BUTTON 1  @@@@@@@@"), false);
                        // Recorded before the click so that the state the button leads to can be
                        // checked against it by the matching HearAndSee handler.
                        this._expectedState = 4;
                        this._automation.Controller.ClickOnSprite(test_button1, true, 0, 0.0f, 0.0f, 10, null);
                        break;
                    case 1:
                        this._logger.Info(string.Format("            @@@@@@@@  PRESSING BUTTON 2  @@@@@@@@"), false);
                        this._expectedState = 5;
                        this._automation.Controller.ClickOnSprite(test_button2, true, 0, 0.0f, 0.0f, 10, null);
                        break;
                    case 2:
                        this._logger.Info(string.Format("            @@@@@@@@  PRESSING BUTTON 3  @@@@@@@@"), false);
                        this._expectedState = 6;
                        this._automation.Controller.ClickOnSprite(test_button3, true, 0, 0.0f, 0.0f, 10, null);
                        break;
                    // The question mark and record steps leave `_expectedState` unchanged, because
                    // their target states do not check it.
                    case 3:
                        this._logger.Info(string.Format("            @@@@@@@@  PRESSING QUESTIONMARK  @@@@@@@@"), false);
                        this._automation.Controller.ClickOnSprite(this.test_questionMarkText, true, 0, 0.0f, 0.0f, 10, null);
                        break;
                    case 4:
                        this._logger.Info(string.Format("            @@@@@@@@  PRESSING RECORD  @@@@@@@@"), false);
                        this._automation.Controller.ClickOnSprite(this.test_recordingButton, true, 0, 0.0f, 0.0f, 10, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Registers one flow key per numbered state, 1 through 12, each for interaction 0 and each
        /// starting as false. A key such as "4.0" pairs a state number with interaction 0, the same
        /// pair that each handler passes to VerifyFlow.
        /// </summary>
        private void SetFlow()
        {
            this._automation.Flow.Add(string.Format("{0}.0", 1), false);
            this._automation.Flow.Add(string.Format("{0}.0", 2), false);
            this._automation.Flow.Add(string.Format("{0}.0", 3), false);
            this._automation.Flow.Add(string.Format("{0}.0", 4), false);
            this._automation.Flow.Add(string.Format("{0}.0", 5), false);
            this._automation.Flow.Add(string.Format("{0}.0", 6), false);
            this._automation.Flow.Add(string.Format("{0}.0", 7), false);
            this._automation.Flow.Add(string.Format("{0}.0", 8), false);
            this._automation.Flow.Add(string.Format("{0}.0", 9), false);
            this._automation.Flow.Add(string.Format("{0}.0", 10), false);
            this._automation.Flow.Add(string.Format("{0}.0", 11), false);
            this._automation.Flow.Add(string.Format("{0}.0", 12), false);
        }

        /// <summary>
        /// Used for exceptions thrown by the base activity's state code. Both this and
        /// LogAutomationError mark the test failed and request that it end, so the next handler
        /// call exits through CheckToEndActivity.
        /// </summary>
        private void LogActivityError(Exception e)
        {
            _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;

        }

        private void LogAutomationError(Exception e)
        {
            // Placeholders are filled out of order: {2} is the message and {3} the automation
            // click counter. State 4, interaction 0 and counter 1 therefore give "Script error in
            // State: 4 Interaction: 0 Automation State 1 : message".
            _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", (object)StateManager.State, (object)StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }
    }
}
