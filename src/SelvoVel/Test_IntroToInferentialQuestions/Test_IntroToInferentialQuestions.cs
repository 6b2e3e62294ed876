/*
 * Runs the inferential-questions activity automatically by subclassing it and pairing each
 * numbered state with a handler that first runs the activity's own step for that state and then
 * performs clicks keyed to the current interaction. Answer choice flows from the question data
 * through GetAnswers and AnswerToClick into _CorrectAnswer or _inCorrectAnswer, which the click
 * cases of states 8, 9, 10, 12, 14, 15, 17 and 18 press. In Debug mode _incorrectAnswerCount
 * carries over from one state to the next and tells AnswerToClick which button to pick. The
 * constructor registers the expected states through SetFlow, and state 19 posts the final result
 * once.
 */
using SelvoVel.IntroToInferentialQuestions;



namespace SelvoVel.Test_IntroToInferentialQuestions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Lanvania.Automation;
    using ValneRex.Attributes;
    using ValneRex.Framework;
    using ValneRex.Primitives;
    using ValneRex.Sprites;

    /// <summary>
    /// The class is registered for both Debug and Correct test modes, and every branch below that
    /// reads _automation.TestMode splits on exactly these two values: Correct clicks the right
    /// answer straight away, while Debug clicks a wrong answer, or in state 9 the brain graphic,
    /// and records that in _incorrectAnswerCount.
    /// </summary>
    [AutomationModeAttribute(TestModes.Debug)]
    [AutomationModeAttribute(TestModes.Correct)]
    [AutomationActivityTest]
    public class Test_IntroToInferentialQuestions : SelvoVel.IntroToInferentialQuestions.IntroToInferentialQuestions
    {
        #region Constants

        private const int TWO = 2;
        private const int THREE = 3;

        #endregion

        #region Fields

        private readonly IAutomation _automation;

        private readonly ILogger _logger;
        /// <summary>
        /// _letsGo holds no value of its own: both accessors go straight to _automation.EndTest, so
        /// reading or writing it reads or writes that flag on the automation object.
        /// </summary>
        private bool _letsGo
        {
            get
            {
                return _automation.EndTest;
            }
            set
            {
                _automation.EndTest = value;
            }
        }
        /// <summary>
        /// The initializer takes the system clock, but the constructor then overwrites this with
        /// the injected IDateTime's Now, so the stored start time comes from the supplied clock.
        /// </summary>
        private DateTime _started = DateTime.Now;

        /// <summary>
        /// Copy of StateManager.Interaction taken near the start of each handler that has a switch;
        /// the initial -1 matches no case in any of them.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is only reassigned in state 19, where VerifyFlowAtEnd's return value
        /// replaces it just before it is posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// State 19 sets this after the first post at interaction 8, and any later call at that
        /// interaction goes to AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;   // don't post more than once
        /// <summary>
        /// Debug-mode hand-off between states: click cases set it, and the next AnswerToClick reads
        /// it to choose a button (0 = first wrong button, 2 = second wrong button, 1 = the correct
        /// button). States 17 and 18 also overwrite it at interaction 0, before their own
        /// AnswerToClick at interaction 1.
        /// </summary>
        private int _incorrectAnswerCount = 0;


        /// <summary>
        /// Button the click cases press for the right answer; it keeps whatever the last
        /// AnswerToClick chose until the current state's AnswerToClick runs again.
        /// </summary>
        private IButtonSprite _CorrectAnswer;
        /// <summary>
        /// Wrong-answer button pressed in Debug mode; AnswerToClick sets it to the first or second
        /// non-correct button depending on _incorrectAnswerCount.
        /// </summary>
        private IButtonSprite _inCorrectAnswer;
        /// <summary>
        /// Scratch lists rebuilt on each AnswerToClick call; only their first element, or for
        /// _incorrect possibly the second, is read.
        /// </summary>
        private List<IButtonSprite> _incorrect;
        private List<IButtonSprite> _correct;
        private int _currentQuestionIndex;
        private ISprite _picToClick;
        private int[] _currentAnswerArray;
        int ClickBrain = 0;

        bool[] IncorrectStatesVisited = new bool[4];

        int waitTime = 300;

        #endregion


        private DateTime _startTime;
        /// <summary>
        /// Two-phase counter for the answer click cases: 0 means the answer button still has to be
        /// clicked and released, any higher value means the following calls go to the submit
        /// button. Every state with a click case resets it to 0 at an earlier interaction.
        /// </summary>
        int selectCnt = 0;
        /// <summary>
        /// Injected clock; in the code here it is only read in the constructor.
        /// </summary>
        readonly IDateTime _dateTime;
        int _questionNumber = 1;


        /// <summary>
        /// The order matters: the base activity is built first, then the clock and logger are
        /// captured, SetupAutomation receives this instance, and only then does SetFlow register
        /// the expected states, reading _automation.TestMode to decide whether the Debug-only
        /// states are added.
        /// </summary>
        public Test_IntroToInferentialQuestions(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _started = _dateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);

            SetFlow();
        }


        #region States

        /// <summary>
        /// State 1 runs the activity's Introduction step, then by interaction: at 0 records the
        /// flow and hides the UtilBar, at 8 clicks Test_InferentialText, at 9 releases the mouse
        /// button if a click is still in progress.
        /// </summary>
        [StateAttribute(1)]
        public void State1()
        {
            // Each full handler checks this first; when it returns true, LetsGo replaces all
            // activity and automation work for this call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is read before the activity step runs, so the switch acts on
                    // the interaction that was current on entry even if the step moves
                    // StateManager on.
                    _currentInteraction = this.StateManager.Interaction;

                    // The inner try keeps activity failures apart from automation failures: an
                    // exception from Introduction is logged with LogActivityError and the switch
                    // below still runs, while anything thrown by the automation steps reaches the
                    // outer catch and LogAutomationError.
                    try
                    {
                        Introduction();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    // Each interaction in this state requires different processing for testing.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Disable is only called while IsShowing is true, so a bar that is
                            // already hidden is left alone.
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            break;

                        case 8:
                            // In each Interaction (State), this is when we click on the Sprites and Buttons to do the test.
                            // Click on the EXERCISE.
                            _automation.Controller.ClickOnSprite(Test_InferentialText, true);
                            break;

                        case 9:
                            // If we are processing a click, we need to release it.
                            if (this._automation.Controller.IsProcessingClick) this._automation.Controller.ReleaseMouseButton(0, true);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(2)]
        public void State2()
        {
            // States 2, 3, 4, 6, 7, 11, 13 and 16 have no click steps: EmptyAutomationState
            // receives the activity's own method together with the current state and interaction.
            _automation.EmptyAutomationState(SetupPagesAndQuestion, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(3)]
        public void State3()
        {
            _automation.EmptyAutomationState(ShowQuestionAndAnswers, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(4)]
        public void State4()
        {
            _automation.EmptyAutomationState(Question1Instructions, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(5)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;

                    try
                    {
                        Question1InstructionsForLookInBrain();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    // Each interaction in this state requires different processing for testing.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // Interaction 4 clicks Test_BrainGraphic and interaction 5 releases it if
                        // the controller still reports a click; no other interaction of this state
                        // clicks anything.
                        case 4:
                            // In each Interaction (State), this is when we click on the Sprites and Buttons to do the test.
                            // EXERCISE - second.
                            _automation.Controller.ClickOnSprite(Test_BrainGraphic, true);
                            break;

                        case 5:
                            // Release mouse button.
                            if (this._automation.Controller.IsProcessingClick) this._automation.Controller.ReleaseMouseButton(0, true);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(6)]
        public void State6()
        {
            _automation.EmptyAutomationState(ReadBookToStudent, StateManager.State, StateManager.Interaction);
        }

        [StateAttribute(7)]
        public void State7()
        {
            _automation.EmptyAutomationState(Question3Instructions, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// This state is the first question.
        /// </summary>
        [StateAttribute(8)]
        public void State8()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = this.StateManager.Interaction;
                    {

                        try
                        {
                            Question1ChooseAnswer();
                        }
                        catch (Exception ex)
                        {
                            _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        }

                        // Each interaction in this state requires different processing for testing.
                        switch (_currentInteraction)
                        {
                            // Interaction 0 picks the button for this question: AnswerToClick
                            // reads the question data through GetAnswers and, in Debug mode, the
                            // _incorrectAnswerCount left by earlier states.
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                AnswerToClick();

                                break;

                            // Resets the two-phase counter so the click case at interaction 2
                            // starts with the answer button, not the submit button.
                            case 1:
                                selectCnt = 0;
                                break;

                            // The same interaction is handled over several calls: with selectCnt
                            // at 0, a call with no click in progress clicks the chosen answer and
                            // the next call, seeing the click in progress, releases it and raises
                            // selectCnt; after that, calls alternate between clicking
                            // Test_SubmitButton and releasing it.
                            case 2:
                                // Click on the Answer buttons.
                                // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                                if (selectCnt == 0)
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        // Release mouse button.
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                        selectCnt++;
                                    }
                                    else
                                    {
                                        // The two mode checks are separate ifs, not else-if;
                                        // Correct mode clicks the right answer, Debug mode clicks
                                        // the wrong button AnswerToClick chose and sets
                                        // _incorrectAnswerCount to 1, so a following AnswerToClick
                                        // refreshes the correct button.
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Correct)
                                            this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Debug)
                                        {
                                            this._automation.Controller.ClickOnSprite(_inCorrectAnswer, true);
                                            _incorrectAnswerCount = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    // Once the answer has been released, selectCnt stays above 0
                                    // for the rest of this interaction, so every later call lands
                                    // here and either releases or clicks the submit button.
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                    }
                                }
                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// question 2
        /// </summary>
        [StateAttribute(9)]
        public void State9()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    {
                        try
                        {
                            Question2ChooseAnswer();
                        }
                        catch (Exception ex)
                        {
                            _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        }

                        // Each interaction in this state requires different processing for testing.
                        switch (_currentInteraction)
                        {
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                // With the count at 0, AnswerToClick fills _inCorrectAnswer with
                                // the first wrong button; with 1 it refreshes _CorrectAnswer; in
                                // Correct mode it always refreshes _CorrectAnswer.
                                AnswerToClick();
                                break;

                            case 1:
                                selectCnt = 0;
                                break;

                            // Question 2's answer click waits until interaction 5; the press,
                            // release and submit sequence is the same as in state 8.
                            case 5:
                                // Click on the Answer buttons.
                                // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                                if (selectCnt == 0)
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        // Release mouse button.
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                        selectCnt++;
                                    }
                                    else
                                    {
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Correct)
                                            this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                        // In Debug mode this state clicks Test_BrainGraphic
                                        // instead of an answer button and sets
                                        // _incorrectAnswerCount to 0, so a following AnswerToClick
                                        // picks the first wrong button.
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Debug)
                                        {
                                            this._automation.Controller.ClickOnSprite(Test_BrainGraphic, true);
                                            _incorrectAnswerCount = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                    }
                                }
                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// question 3
        /// </summary>
        [StateAttribute(10)]
        public void State10()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    {
                        try
                        {
                            Question3ChooseAnswer();
                        }
                        catch (Exception ex)
                        {
                            _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        }

                        // Each interaction in this state requires different processing for testing.
                        switch (_currentInteraction)
                        {
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                // Both the counter reset and the answer choice happen at
                                // interaction 0 here, since this state's click case is already
                                // interaction 1.
                                selectCnt = 0;
                                AnswerToClick();
                                break;

                            case 1:
                                // Click on the Answer buttons.
                                // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                                if (selectCnt == 0)
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        // Release mouse button.
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                        selectCnt++;
                                    }
                                    else
                                    {
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Correct)
                                            this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                        // Debug mode clicks the wrong button and sets the count to
                                        // 1; states 17 and 18 overwrite the count at their
                                        // interaction 0 (to 2 and to 1), so the value set here is
                                        // not what their AnswerToClick reads.
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Debug)
                                        {
                                            this._automation.Controller.ClickOnSprite(_inCorrectAnswer, true);
                                            _incorrectAnswerCount = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                    }
                                }
                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// question 1, look in brain
        /// </summary>
        [StateAttribute(11)]
        public void State11()
        {
            _automation.EmptyAutomationState(Question1LookInBrain, StateManager.State, StateManager.Interaction);
        }
        /// <summary>
        /// question 1, incorrect answer
        /// </summary>
        [StateAttribute(12)]
        public void State12()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    {
                        try
                        {
                            Question1IncorrectAnswer();
                        }
                        catch (Exception ex)
                        {
                            _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        }

                        // Each interaction in this state requires different processing for testing.
                        switch (_currentInteraction)
                        {
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                break;

                            // In Correct mode AnswerToClick sets _CorrectAnswer; in Debug mode it
                            // does so only when _incorrectAnswerCount is 1, the value state 8 sets
                            // after its wrong click.
                            case 1:
                                selectCnt = 0;
                                AnswerToClick();
                                break;

                            case 6:
                                // Click on the Answer buttons.
                                // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                                if (selectCnt == 0)
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        // Release mouse button.
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                        selectCnt++;
                                    }
                                    else
                                    {
                                        // This click does not check the test mode: the correct
                                        // answer is pressed in both modes, and the count returns
                                        // to 0 so a following AnswerToClick in Debug mode picks
                                        // the first wrong button again.
                                        this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                        _incorrectAnswerCount = 0;
                                    }
                                }
                                else
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                    }
                                }
                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        [StateAttribute(13)]
        public void State13()
        {
            _automation.EmptyAutomationState(Question1CorrectAnswer, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// question 2, extra help
        /// </summary>
        [StateAttribute(14)]
        public void State14()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    {
                        try
                        {
                            Question2ExtraHelp();
                        }
                        catch (Exception ex)
                        {
                            _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        }

                        // Each interaction in this state requires different processing for testing.
                        switch (_currentInteraction)
                        {
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                // AnswerToClick runs before selectCnt is reset; the order does not
                                // matter here because AnswerToClick never reads or writes
                                // selectCnt.
                                AnswerToClick();
                                selectCnt = 0;
                                break;

                            case 4:
                                // Click on the Answer buttons.
                                // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                                if (selectCnt == 0)
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        // Release mouse button.
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                        selectCnt++;
                                    }
                                    else
                                    {
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Correct)
                                            this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                        // Debug mode clicks the wrong button and sets the count to
                                        // 1, so the AnswerToClick that state 15 runs at
                                        // interaction 1 switches to the correct button.
                                        if (this._automation.TestMode == ValneRex.Attributes.TestModes.Debug)
                                        {
                                            this._automation.Controller.ClickOnSprite(_inCorrectAnswer, true);
                                            _incorrectAnswerCount = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                    }
                                }

                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// question 2, incorrect answer
        /// </summary>
        [StateAttribute(15)]
        public void State15()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    {
                        try
                        {
                            Question2IncorrectAnswer();
                        }
                        catch (Exception ex)
                        {
                            _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        }

                        // Each interaction in this state requires different processing for testing.
                        switch (_currentInteraction)
                        {
                            case 0:
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                break;



                            case 1:
                                selectCnt = 0;
                                AnswerToClick();

                                break;
                            case 5:
                                // Click on the Answer buttons.
                                // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                                if (selectCnt == 0)
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        // Release mouse button.
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                        selectCnt++;
                                    }
                                    else
                                    {
                                        // Clicks the correct answer in either mode and resets the
                                        // count to 0.
                                        this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                        _incorrectAnswerCount = 0;
                                    }
                                }
                                else
                                {
                                    if (this._automation.Controller.IsProcessingClick)
                                    {
                                        this._automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                    }
                                }
                                break;

                        }
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        [StateAttribute(16)]
        public void State16()
        {
            _automation.EmptyAutomationState(Question2CorrectAnswer, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// question 3, incorrect answer
        /// </summary>
        [StateAttribute(17)]
        public void State17()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    try
                    {
                        Question3FirstIncorrect();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // Each interaction in this state requires different processing for testing.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Forces the count to 2 at interaction 0 so that the AnswerToClick at
                            // interaction 1 fills _inCorrectAnswer with the second wrong button,
                            // _incorrect[1], whatever value earlier states left.
                            _incorrectAnswerCount = 2;
                            break;



                        case 1:
                            selectCnt = 0;
                            AnswerToClick();
                            break;

                        // This click case waits until interaction 12; in Debug mode it presses
                        // that second wrong button and sets the count to 1, which state 18 then
                        // sets again to the same value at its interaction 0.
                        case 12:
                            // Click on the Answer buttons.
                            // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                            if (selectCnt == 0)
                            {
                                if (this._automation.Controller.IsProcessingClick)
                                {
                                    // Release mouse button.
                                    this._automation.Controller.ReleaseMouseButton(0, true);
                                    selectCnt++;
                                }
                                else
                                {
                                    if (this._automation.TestMode == ValneRex.Attributes.TestModes.Correct)
                                        this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                    if (this._automation.TestMode == ValneRex.Attributes.TestModes.Debug)
                                    {
                                        this._automation.Controller.ClickOnSprite(_inCorrectAnswer, true);
                                        _incorrectAnswerCount = 1;
                                    }
                                }
                            }
                            else
                            {
                                if (this._automation.Controller.IsProcessingClick)
                                {
                                    this._automation.Controller.ReleaseMouseButton(0, true);
                                }
                                else
                                {
                                    this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                }
                            }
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
        /// question 3, last,second incorrect answer
        /// </summary>
        [StateAttribute(18)]
        public void State18()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    try
                    {
                        Question3SecondIncorrect();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // Each interaction in this state requires different processing for testing.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Sets the count to 1 regardless of what came before, so the
                            // AnswerToClick at interaction 1 refreshes _CorrectAnswer in Debug
                            // mode.
                            _incorrectAnswerCount = 1;
                            break;



                        case 1:
                            selectCnt = 0;
                            AnswerToClick();
                            break;

                        case 4:
                            // Click on the Answer buttons.
                            // This will simulate the student clicking on correct sprites and buttons as this activity is designed to have the student do it.
                            if (selectCnt == 0)
                            {
                                if (this._automation.Controller.IsProcessingClick)
                                {
                                    // Release mouse button.
                                    this._automation.Controller.ReleaseMouseButton(0, true);
                                    selectCnt++;
                                }
                                else
                                {
                                    // Clicks the correct answer in either mode and resets the
                                    // count to 0.
                                    this._automation.Controller.ClickOnSprite(_CorrectAnswer, true);
                                    _incorrectAnswerCount = 0;
                                }
                            }
                            else
                            {
                                if (this._automation.Controller.IsProcessingClick)
                                {
                                    this._automation.Controller.ReleaseMouseButton(0, true);
                                }
                                else
                                {
                                    this._automation.Controller.ClickOnSprite(Test_SubmitButton, true);
                                }
                            }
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
        /// question 3 correct answer (either the first or last),
        /// post the results at the end
        /// </summary>
        [StateAttribute(19)]
        public void State19()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    _currentInteraction = this.StateManager.Interaction;
                    try
                    {
                        Question3CorrectAnswer();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    // Each interaction in this state requires different processing for testing.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // The first call at interaction 8 verifies the recorded flow, posts that
                        // result once and sets _posted; every later call at the same interaction
                        // calls AutomationLetsGo instead.
                        case 8:
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd receives the running _passed value and its
                                // return replaces it, so the logged and posted value is the
                                // verified one.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Automation Post Final Results (" + _passed + ").");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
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
        }
        #endregion

        /// <summary>
        /// Builds a map from the three answer buttons to whether each is correct for
        /// Test_currentQuestionIndex. CorrectAnswerLetter is compared exactly against "A", "B" and
        /// "C"; for "B" the map is {button 0: false, button 1: true, button 2: false}. Any other
        /// value, including lowercase or null, matches no case and leaves all three false.
        /// </summary>
        Dictionary<IButtonSprite, bool> GetAnswers()
        {
            bool A = false;
            bool B = false;
            bool C = false;
            string answers = Test_introToInferentialQuestionsData.QuestionDatas[Test_currentQuestionIndex].CorrectAnswerLetter;
            switch (answers)
            {
                case "A":
                    A = true;
                    break;
                case "B":
                    B = true;
                    break;
                case "C":
                    C = true;
                    break;
            }
            Dictionary<IButtonSprite, bool> Answers = new Dictionary<IButtonSprite, bool>
            {
                {Test_AnswerButtons[0], A},
                {Test_AnswerButtons[1], B},
                {Test_AnswerButtons[2], C}
            };

            return Answers;
        }


        /// <summary>
        /// Chooses the button the next click case will press. With correct letter "B", the true
        /// button is button 1 and the false buttons are buttons 0 and 2, so Correct mode or count 1
        /// picks button 1, and counts 0 and 2 take the false buttons in the dictionary's
        /// enumeration order.
        /// </summary>
        void AnswerToClick()
        {
            if (_automation.TestMode == ValneRex.Attributes.TestModes.Correct)
            {
                _correct = new List<IButtonSprite>();
                // If the question's letter is not A, B or C, no key passes the filter, _correct
                // stays empty and the [0] index throws ArgumentOutOfRangeException, which the
                // calling state's outer catch logs as an automation error.
                foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
                    _correct.Add(answer);
                // With exactly one letter matched there is exactly one true button, so index 0 is
                // that button.
                this._CorrectAnswer = _correct[0];
            }


            // The three ifs below test distinct values of _incorrectAnswerCount and none of them
            // changes it, so at most one runs per call; any other count leaves both chosen buttons
            // as they were.
            if (_automation.TestMode == ValneRex.Attributes.TestModes.Debug)
            {
                if (_incorrectAnswerCount == 0)         // bring down first incorrect answer,incorrectAnswerCount is back to 0
                {
                    _incorrect = new List<IButtonSprite>();
                    foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => !GetAnswers()[answer]))
                        _incorrect.Add(answer);
                    this._inCorrectAnswer = _incorrect[0];
                }

                if (_incorrectAnswerCount == 2) //bring down second incorrect answer
                {
                    _incorrect = new List<IButtonSprite>();
                    foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => !GetAnswers()[answer]))
                        _incorrect.Add(answer);
                    // Index 1 needs two false buttons, which holds when exactly one of the three
                    // letters matched.
                    this._inCorrectAnswer = _incorrect[1];
                }

                if (_incorrectAnswerCount == 1) //bring down correct answer
                {
                    _correct = new List<IButtonSprite>();
                    foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
                        _correct.Add(answer);
                    this._CorrectAnswer = _correct[0];
                }
            }
        }



        #region SetFlow

        /// <summary>
        /// Registers each state the run is expected to reach under a key of the form
        /// state.interaction, for example "8.0", with the value false; every key ends in .0,
        /// matching the interaction 0 at which the full handlers call VerifyFlow. The fourteen
        /// states listed first are added in both modes. Debug mode also adds 12, 14, 15, 17 and 18,
        /// the states whose doc comments mark incorrect answers or extra help; Correct mode leaves
        /// them out.
        /// </summary>
        private void SetFlow()   
        {
            
                                // Each numbered state has at least the first interaction.
                                _automation.Flow.Add(String.Format("{0}.0", 1), false);
                                _automation.Flow.Add(String.Format("{0}.0", 2), false);
                                _automation.Flow.Add(String.Format("{0}.0", 3), false);
                                _automation.Flow.Add(String.Format("{0}.0", 4), false);
                                _automation.Flow.Add(String.Format("{0}.0", 5), false);
                                _automation.Flow.Add(String.Format("{0}.0", 6), false);
                                _automation.Flow.Add(String.Format("{0}.0", 7), false);
                                _automation.Flow.Add(String.Format("{0}.0", 8), false);
                                _automation.Flow.Add(String.Format("{0}.0", 9), false);
                                _automation.Flow.Add(String.Format("{0}.0", 10), false);
                                _automation.Flow.Add(String.Format("{0}.0", 11), false);
                                _automation.Flow.Add(String.Format("{0}.0", 13), false);
                                _automation.Flow.Add(String.Format("{0}.0", 16), false);
                                _automation.Flow.Add(String.Format("{0}.0", 19), false);

                                if (_automation.TestMode == ValneRex.Attributes.TestModes.Debug)
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", 12), false);
                                    _automation.Flow.Add(String.Format("{0}.0", 14), false);
                                    _automation.Flow.Add(String.Format("{0}.0", 15), false);
                                    _automation.Flow.Add(String.Format("{0}.0", 17), false);
                                    _automation.Flow.Add(String.Format("{0}.0", 18), false);
                                }
        }
        #endregion
    }
}
