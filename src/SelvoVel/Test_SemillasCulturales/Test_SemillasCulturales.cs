/*
 * Runs the SemillasCulturales activity as an automated test by overriding its four numbered
 * states. Each override runs the base state and then acts on the current interaction number. Every
 * state first asks the automation whether to stop. It then wraps the base call and its own script
 * in separate try blocks, and any exception is logged and marks the automation failed and ended.
 * Page_State and Clicked_Image share clickItem, whose two counters persist between calls, so
 * successive interactions press, release and step through test_clickableList before pressing move
 * on. SetFlow registers one flow key per state at construction, and Finished_State posts the final
 * result once.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;
using SelvoVel;
using SelvoVel.SemillasCulturales;
using ValneRex.Attributes;
using Lanvania.Automation.Interface;
using ValneRex.Sprites;
using Lanvania.Automation;
using System;
using UnityEngine;
using System.Linq;
using Point = QuaviTix.Point;
using ValneRex.Static;

namespace SelvoVel.Test_SemillasCulturales
{
    [AutomationMode(TestModes.Correct, Language.Spanish, true)]
    [AutomationActivityTest]
    [AutomationMode(TestModes.Observe, false)]
    [AutomationMode(TestModes.Alternate, 1, true)]
    public class Test_SemillasCulturales : SemillasCulturales.SemillasCulturales
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Starts at -1 until a state runs. Each state overwrites it with StateManager.Interaction
        /// before switching on it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set once the final result is posted. Later interaction 4 calls in Finished_State then go
        /// to AutomationLetsGo instead of posting again.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is only reassigned from VerifyFlowAtEnd in this class. Exceptions mark
        /// _automation.Passed instead.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Gates every @@@@ DEBUG @@@@ trace line in the states and clickItem. Nothing in this
        /// class changes it.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Step of the clickItem sequence: 0 press, 1 release, 2 decide, 3 press move on. It is
        /// reset to 0 at Page_State interaction 7 and after every item except the last.
        /// </summary>
        private int _switchClickSprite = 0;
        /// <summary>
        /// Index in test_clickableList of the item being clicked. It only grows, one per finished
        /// item, until Page_State interaction 7 resets it.
        /// </summary>
        private int _clickOnSpriteIndex = 0;
        
        /// <summary>
        /// _automation must be assigned before SetFlow, which writes to its Flow. _logger must be
        /// assigned before the banner line logs through it.
        /// </summary>
        public Test_SemillasCulturales(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            SetFlow();

            _logger.Info("             @@@@@@@@@@@@@@@  Language = (" + Student.L1 + "), TestMode = (" + _automation.TestMode + ")  @@@@@@@@@@@@@@");

        }

        #region States

        [State(1)]
        public void Intro_State()
        {
            // When the automation says the activity should end, LetsGo is called and nothing else
            // runs, not even the base state.
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                // Read before the base state runs, so the switch acts on the interaction this call
                // was entered with.
                _currentInteraction = StateManager.Interaction;

                // Product exceptions are caught apart from script exceptions so the log shows
                // which side threw. After a product failure the switch below still runs.
                try
                {
                    base.Intro_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + productException.Message);
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        // Interaction 0 of each state checks the pair that SetFlow registered for
                        // it, here "1.0".
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception automationException)
            {
                // The format places the automation state at {3} and the exception message at {2},
                // matching the argument order.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(2)]
        public void Page_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Page_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + productException.Message);
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Resets the sequencer so the clicks on this page start at item 0 with a
                    // press.
                    case 7:
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ State 2 Page_State -- Clickable Items on Page = (" + base.test_clickableList.Count + ")");
                        }
                        
                        _switchClickSprite = 0;
                        _clickOnSpriteIndex = 0;
                        break;
                    case 8:
                        // Each interaction 8 advances clickItem by exactly one step.
                        clickItem(_clickOnSpriteIndex); 
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(3)]
        public void Clicked_Image()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Clicked_Image();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + productException.Message);
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 7:
                        // Continues the same click sequence as Page_State, because both use the
                        // shared counters.
                        clickItem(_clickOnSpriteIndex);
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(4)]
        public void Finished_State()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.Finished_State();
                }
                catch (Exception productException)
                {
                    _logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" + StateManager.Interaction + " due to Product exception : " + productException.Message);
                    _logger.Error(productException.StackTrace);

                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:

                        // The first interaction 4 posts the result. Every later one only hands
                        // control back through AutomationLetsGo.
                        if (!_posted)
                        {
                            // The running result goes through VerifyFlowAtEnd, and its return
                            // value is logged with DataSet and posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception automationException)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, automationException.Message, _automation.State));
                _logger.Error(automationException.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        #endregion States

        /// <summary>
        /// One call performs one step, chosen by _switchClickSprite. With three clickable items,
        /// twelve calls press and release items 0, 1 and 2 in turn, deciding after each one. The
        /// call after that presses move on.
        /// </summary>
        private void clickItem(int spriteIndex)
        {
            switch (_switchClickSprite)
            {
                case 0:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ clickItem() -- CASE 0 ");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 0 -- Click spriteIndex (" + spriteIndex + ") in test_clickableList.");
                    }
                    
                    var clickThisIndex = spriteIndex;
                    // For DataSet 11 the first two items are swapped: index 0 clicks item 1 and
                    // index 1 clicks item 0. Later indices are unchanged.
                    if (DataSet == 11 && spriteIndex == 0)
                        clickThisIndex = 1;
                    else if (DataSet == 11 && spriteIndex == 1)
                        clickThisIndex = 0;
                    
                    // Only the press is sent here. The release is the next call's step, so the
                    // press and the release land in separate interactions.
                    _automation.Controller.ClickOnSprite(test_clickableList[clickThisIndex], true, 0, 0f, 0f, 10, null);
                    _switchClickSprite++;
                    break;
                case 1:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ clickItem() -- CASE 1 ");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 1 -- Release mouse from spriteIndex (" + spriteIndex + ") in test_clickableList.");
                    }
                    
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _switchClickSprite++;
                    break;
                case 2:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ clickItem() -- CASE 2 ");
                        _logger.Info("@@@@ DEBUG @@@@ CASE 2 -- Check values -- test_clickableList.Count (" + test_clickableList.Count + ") == (spriteIndex + 1) (" + (spriteIndex + 1) + ").");
                    }
                    
                    // The last-item test uses the unswapped spriteIndex. With a Count of 3,
                    // spriteIndex 2 moves on to step 3, while 0 or 1 move to the next item and
                    // restart at the press.
                    if (test_clickableList.Count == (spriteIndex + 1))
                    {
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ clickItem() -- CASE 2 ");
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 -- Increment _switchClickSprite from (" + _switchClickSprite + ") to (" + (_switchClickSprite + 1) + ").");
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 -- Switch to OnMoveOn call ");
                        }

                        _switchClickSprite++;
                    }
                    else
                    {
                        if (_debug)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ clickItem() -- CASE 2 ");
                            _logger.Info("@@@@ DEBUG @@@@ CASE 2 -- Increment _clickOnSpriteIndex from (" + _clickOnSpriteIndex + ") to (" + (_clickOnSpriteIndex + 1) + ").");
                        }

                        _clickOnSpriteIndex++;
                        _switchClickSprite = 0;
                    }
                    break;
                case 3:
                    if (_debug)
                    {
                        _logger.Info("@@@@ DEBUG @@@@ clickItem() -- CASE 3 -- Clicking OnMoveOn");
                    }

                    // _switchClickSprite is not advanced. Any further call while it stays at 3
                    // presses move on again.
                    OnMoveOnButton();
                    break;
            }
        }

        private void SetFlow()
        {
            // Keys are built as "state.0", for example "2.0", one per state. Each matches the
            // state and interaction 0 pair passed to VerifyFlow, and each starts as false.
            _automation.Flow.Add(1 + ".0", false);
            _automation.Flow.Add(2 + ".0", false);
            _automation.Flow.Add(3 + ".0", false);
            _automation.Flow.Add(4 + ".0", false);
        }
    }
}
