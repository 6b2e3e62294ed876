/*
 * Drives the TextTypes activity through scripted play by hiding each numbered state with a version
 * that runs the activity's own state first and then acts on the interaction number read just
 * before it. Each wrapper first asks the automation whether to end the activity. Otherwise,
 * interaction 0 checks the state against the flow list built in the constructor, and chosen
 * interactions click a sprite, press the move-on button or change the pass/fail and pass-count
 * bookkeeping. The fields _testPass and _passed, and the automation's own State value, are shared
 * across states: State1 and State11 write the State value and State9 reads it to choose which
 * shelf sprite to click. State13 checks the whole flow and posts the result once, then calls
 * AutomationLetsGo on later calls.
 */
using System;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_TextTypes
{
    /// <summary>
    /// Inherits the activity's state methods and sprites (test_litBook1, test_litShelf and the
    /// rest) and hides each state it drives with a `new` method that calls back into the base one.
    /// </summary>
    [AutomationActivityTest]
    public class Test_TextTypes : TextTypes.TextTypes
    {
        /// <summary>
        /// The mouse button this test presses.
        /// </summary>
        private static class MouseButtons
        {
            /// <summary>
            /// Button id 0 is used both to test and release a held button and as the button passed
            /// to ClickOnSprite in clickSomethingNow.
            /// </summary>
            public const int LeftMouseButton = 0;
        }

        /// <summary>
        /// The interaction where each state of this test checks the flow.
        /// </summary>
        private static class InteractionEnum
        {
            /// <summary>
            /// Each wrapper treats interaction 0 as the flow check; every other interaction it acts
            /// on is matched as a bare number in its switch.
            /// </summary>
            public const int VerifyFlow = 0;
        }

        /// <summary>
        /// TextTypes's state numbers, by the names this test gives them.
        /// </summary>
        private static class StateEnum
        {
            /// <summary>
            /// Values follow the base activity's state numbering; there is no constant for 12, so
            /// setFlow registers twelve states: 1 through 11 and 13.
            /// </summary>
            public const int State1 = 1;
            public const int State10 = 10;
            public const int State11 = 11;
            public const int State13 = 13;
            public const int State2 = 2;
            public const int State3 = 3;
            public const int State4 = 4;
            public const int State5 = 5;
            public const int State6 = 6;
            public const int State7 = 7;
            public const int State8 = 8;
            public const int State9 = 9;
        }

        /// <summary>
        /// Besides running the clicks and checks, the automation object carries a State value that
        /// this test writes in State1 and State11 and reads in State9 as a branch flag.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Clock read only by State11's one-second throttle.
        /// </summary>
        private IDateTime _dateTime;
        /// <summary>
        /// Starts true; State9 interaction 3 clears it, any State10 interaction other than 0 sets
        /// it back to true, and State13 replaces it with VerifyFlowAtEnd's result before posting.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Guards State13 so the final result is checked and posted only on the first interaction-4
        /// call.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Taken from the system clock at construction; State11 compares it against _dateTime.Now
        /// and resets it to _dateTime.Now each time its throttle lets a click through.
        /// </summary>
        private DateTime _startTime = DateTime.Now;
        /// <summary>
        /// -1 matches no case in any switch; each wrapper overwrites it before its switch reads it.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// 1 until State11 clicks test_litShelf once, then 2; on pass 2 State9 always picks
        /// test_litShelf and State11 picks test_infoShelf.
        /// </summary>
        int _testPass = 1;
        /// <summary>
        /// False here, which turns off every debug log line and the grid and mouse indicator that
        /// State1 would set up.
        /// </summary>
        bool printDebug = false;
        #region .ctor

        ///
        /// Constructor for the visual activity.
        public Test_TextTypes(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime) : base(dependencies)
        {
            // The fields are set before setFlow runs, because setFlow writes through _automation
            // and logs through _logger.
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            // 0 is neither value State1 writes (1 or 2), so if State9 reached interaction 4 before
            // State1 had run, pass 1 would take the test_infoShelf branch.
            _automation.State = 0;
            _dateTime = datetime;
            // Builds the flow list once, before any state runs, so interaction 0 of every state
            // has entries to check against.
            setFlow();
        }
        #endregion

        #region Activity States

        /// <summary>
        /// Automation States
        /// </summary>
        [State((int)StateEnum.State1)]
        public new void State1()
        {
            // When the automation says the activity should end, both the base state and the switch
            // are skipped and LetsGo is called instead; every wrapper except State4 starts this
            // way.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    // The inner try keeps a failure in the base state apart: it is logged as an
                    // activity error and the switch below still runs, while an exception from the
                    // test's own steps reaches the outer catch.
                    try
                    {
                        base.State1();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    // The switch reads the captured value, not StateManager.Interaction, because
                    // the base call may already have moved the interaction on.
                    switch (_currentInteraction)
                    {
                        // Interaction 0 passes the current state and the captured interaction to
                        // VerifyFlow, matching the "state.0" keys that setFlow added.
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // Debug view only: turns on verbose output and draws a grid and a
                            // mouse indicator over this activity.
                            if (printDebug)
                            {
                                _automation.Verbose = true;
                                _automation.Controller.CreateGrid(this);
                                _automation.Controller.CreateMouseIndicator(this);
                            }
                            if (printDebug)
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            // Data sets 1 and 3 set the automation State to 2, so State9 on pass 1
                            // clicks test_infoShelf; any other data set sets 1, and State9 clicks
                            // test_litShelf.
                            if (DataSet == 1 || DataSet == 3)
                            {
                                if (printDebug)
                                    _logger.Warning(string.Format("   ~~~~~~~~~~ Dataset: ({0}), answer incorrectly ~~~~~~~~~~ ", DataSet));
                                // This is the automation's State value, a flag for State9, not a
                                // jump to state 2 of the activity.
                                _automation.State = (int)StateEnum.State2;
                            }
                            else
                                _automation.State = (int)StateEnum.State1;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception outside the base call, the clicks included, is logged as an
                    // automation error with the state and interaction current at that moment,
                    // which may differ from _currentInteraction.
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Interactions other than 0 and 4 only run the base state.
        /// </summary>
        [State((int)StateEnum.State2)]
        public new void State2()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State2();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 4 clicks the first book sprite; because of how
                        // clickSomethingNow handles a held button, this call may only release the
                        // button.
                        case 4:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% Literature selection %%%%%%", false);
                            }
                            clickSomethingNow(test_litBook1);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }

        }

        /// <summary>
        /// Same wrapper as State2, acting at interaction 6 on the second book sprite.
        /// </summary>
        [State((int)StateEnum.State3)]
        public new void State3()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State3();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // States 3, 5, 6 and 7 each act at interaction 6 and differ only in the
                        // sprite they click.
                        case 6:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% Literature second selection %%%%%%", false);
                            }
                            clickSomethingNow(test_litBook2);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)StateEnum.State4)]
        public new void State4()
        {
            // Passes the base state as a delegate to EmptyAutomationState with the current state
            // and interaction; this state has no end check, flow check or clicks of its own here.
            _automation.EmptyAutomationState(base.State4, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Clicks test_internet at interaction 6; every other interaction except 0 only runs the
        /// base state.
        /// </summary>
        [State((int)StateEnum.State5)]
        public new void State5()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State5();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 6:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% internet %%%%%%", false);
                            }
                            clickSomethingNow(test_internet);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Clicks test_newspaper at interaction 6, in the same pattern as State5.
        /// </summary>
        [State((int)StateEnum.State6)]
        public new void State6()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State6();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 6:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% newspaper %%%%%%", false);
                            }
                            clickSomethingNow(test_newspaper);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Clicks test_textbook at interaction 6, in the same pattern as State5.
        /// </summary>
        [State((int)StateEnum.State7)]
        public new void State7()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State7();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 6:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% textbook %%%%%%", false);
                            }
                            clickSomethingNow(test_textbook);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)StateEnum.State8)]
        public new void State8()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State8();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 8 calls the activity's own move-on handler directly instead
                        // of clicking a sprite, so the mouse state plays no part.
                        case 8:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% Click move on.. %%%%%%", false);
                            }
                            OnMoveOnButton();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)StateEnum.State9)]
        public new void State9()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State9();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 3 marks the run as failed; State10 later sets _passed back
                        // to true if it runs an interaction other than 0.
                        case 3:
                            _passed = false;
                            break;
                        case 4:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Info("INFO: %%%%%% pick the answer %%%%%%", false);
                                _logger.Info("INFO: ------ automation state is:  " + _automation.State, false);
                            }
                            // On pass 2 the data set no longer matters; on pass 1 the automation
                            // State decides: 1 gives test_litShelf, any other value
                            // test_infoShelf.
                            if (_testPass == 2)
                                clickSomethingNow(test_litShelf);
                            else
                            {
                                // _automation.State here is the value this test writes in State1
                                // or State11, not StateManager.State.
                                if (_automation.State == 1)
                                    clickSomethingNow(test_litShelf);
                                else
                                    clickSomethingNow(test_infoShelf);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)StateEnum.State10)]
        public new void State10()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State10();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    // This state has no click of its own; its only work besides the flow check is
                    // resetting _passed.
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        default:
                            // Every interaction except 0 sets _passed to true, which undoes a
                            // false set by State9 interaction 3.
                            _passed = true;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)StateEnum.State11)]
        public new void State11()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State11();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            if (printDebug)
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            // Throttle: at most one click attempt per 1000 ms of _dateTime time.
                            // Example: calls 400 ms and 900 ms after _startTime do nothing; a call
                            // at 1100 ms goes through and resets _startTime to now.
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                            {
                                _startTime = _dateTime.Now;
                                // Pass 1 clicks test_litShelf once, switches to pass 2 and sets
                                // the automation State to 2; later throttled calls click
                                // test_infoShelf.
                                if (_testPass == 1)
                                {
                                    clickSomethingNow(test_litShelf);
                                    _testPass = 2;
                                    // The same flag State1 writes; after this, State9 is on pass 2
                                    // and no longer reads it.
                                    _automation.State = (int)StateEnum.State2;
                                }
                                else
                                    clickSomethingNow(test_infoShelf);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int)StateEnum.State13)]
        public new void State13()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // get the interaction grabbed before the switch is triggered as the automation item for the state run
                    // will likely increment internally, which would throw off the switch interaction for the action verification
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State13();
                    }
                    catch (Exception ie)
                    {
                        _automation.LogActivityError(ie, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case (int)InteractionEnum.VerifyFlow:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // First interaction-4 call only: VerifyFlowAtEnd folds the flow check
                            // into _passed, and the result is logged with the data set and test
                            // mode and posted; posted keeps it from being posted twice.
                            if (!posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                if (printDebug) _logger.Info(string.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})", StateManager.State, StateManager.Interaction), false);
                                _logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]",
                                    _passed, DataSet, _automation.TestMode.ToString()), false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // Every later interaction-4 call goes to AutomationLetsGo instead
                                // of posting again.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// A call made while the left button is reported held only releases it, so the sprite is
        /// clicked on a later call made with the button up; a caller that runs once per interaction
        /// may therefore only release.
        /// </summary>
        private void clickSomethingNow(ValneRex.Sprites.IGraphic whatToclick)
        {
            if (_automation.Controller.IsMouseButtonPressed(MouseButtons.LeftMouseButton))
                _automation.Controller.ReleaseMouseButton(MouseButtons.LeftMouseButton);
            else
                _automation.Controller.ClickOnSprite(whatToclick, buttonid: MouseButtons.LeftMouseButton);
        }

        /// <summary>
        /// Fills the automation's flow list with one key per StateEnum state, formatted as the
        /// state number followed by ".0" (State10 gives "10.0"), each added with false; each
        /// wrapper's interaction-0 call to VerifyFlow uses the same state number.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<", false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State1), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State2), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State3), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State4), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State5), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State6), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State7), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State8), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State9), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State10), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State11), false);
            // State13 is registered last, as the state where the whole flow is checked and the
            // result is posted.
            _automation.Flow.Add(string.Format("{0}.0", (int)StateEnum.State13), false);
        }

        #endregion
    }
}
