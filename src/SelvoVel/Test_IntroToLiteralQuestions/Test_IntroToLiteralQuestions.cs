/*
 * Drives the IntroToLiteralQuestions activity through automation by running each base state step
 * and then acting at set interaction numbers. Each handler calls the base activity's own method
 * for that state, then clicks sprites or releases the mouse through the automation controller. In
 * ChooseAnswer, AnswerToClick uses GetAnswers to pick a button from the first question's correct
 * letter. LetsGo mode clicks the right answer at once. FailOnFirstAccepted mode clicks a wrong one
 * first, then the right one in IncorrectAnswer. CorrectAnswer posts the final result once and on
 * later visits hands control back to AutomationLetsGo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.IntroToLiteralQuestions;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_IntroToLiteralQuestions
{
    /// <summary>
    /// The two AutomationMode values here are the ones the handlers and AnswerToClick branch on;
    /// any other mode clicks no answer at all.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.LetsGo)]
    [AutomationMode(TestModes.FailOnFirstAccepted)]
    public class Test_IntroToLiteralQuestions : IntroToLiteralQuestions.IntroToLiteralQuestions
    {
        /// <summary>
        /// IntroToLiteralQuestions' state numbers, by the names this test gives them.
        /// </summary>
        private static class State
        {
            /// <summary>
            /// No constant is 3, and the handlers below are bound only to these five numbers.
            /// </summary>
            public const int Intro = 1;
            public const int LetsStart = 2;
            public const int ChooseAnswer = 4;
            public const int IncorrectAnswer = 5;
            public const int CorrectAnswer = 6;
        }

        #region Fields
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Set by AnswerToClick and clicked at interaction 3 of ChooseAnswer in LetsGo mode, or at
        /// interaction 7 of IncorrectAnswer.
        /// </summary>
        IButtonSprite _CorrectAnswer;
        /// <summary>
        /// Set by AnswerToClick only in FailOnFirstAccepted mode while _incorrectAnswerCount is 0,
        /// and clicked at interaction 3 of ChooseAnswer.
        /// </summary>
        IButtonSprite _inCorrectAnswer;
        List<IButtonSprite> _incorrect;
        List<IButtonSprite> _correct;
        DateTime _startTime;
        readonly IDateTime _dateTime;
        /// <summary>
        /// Guards the final post so PostFinalResult is sent once; after that, interaction 8 of
        /// CorrectAnswer calls AutomationLetsGo instead.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Starts true and is passed to VerifyFlowAtEnd, whose return value becomes the result that
        /// is posted.
        /// </summary>
        bool _passed = true;
        int _currentInteraction = -1;
        /// <summary>
        /// 0 means the answer button has not yet been clicked and released in the current state;
        /// once it is 1, the same interaction clicks Submit instead.
        /// </summary>
        int selectCnt = 0;
        /// <summary>
        /// Set to 1 after a wrong answer is clicked, which makes the next AnswerToClick pick the
        /// correct button; reset to 0 once the correct one is clicked.
        /// </summary>
        int _incorrectAnswerCount = 0;

        #endregion                

        #region Constructors
        public Test_IntroToLiteralQuestions(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            // the SetupAutomation command sets up the automation.

            _automation.SetupAutomation(this);

            // Expected order of visits, each written as "State.Interaction". VerifyFlow at
            // interaction 0 of each state checks against this list, so the entries must follow the
            // order in which the states are entered. The IncorrectAnswer entry is listed only in
            // FailOnFirstAccepted mode, the one mode that clicks a wrong answer.
            _automation.Flow.Add(string.Format("{0}.{1}", State.Intro, 0));
            _automation.Flow.Add(string.Format("{0}.{1}", State.LetsStart, 0));
            _automation.Flow.Add(string.Format("{0}.{1}", State.ChooseAnswer, 0));
            if (_automation.TestMode == TestModes.FailOnFirstAccepted)
                _automation.Flow.Add(string.Format("{0}.{1}", State.IncorrectAnswer, 0));
            _automation.Flow.Add(string.Format("{0}.{1}", State.CorrectAnswer, 0));

        }
        #endregion

        #region States for the unit test...
        [State(State.Intro)]
        public void State1()
        {
            // When the automation says the activity should end, LetsGo runs and the rest of this
            // state, including the base step, is skipped for this call.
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
                    // Wrapped in its own try so a failure in the activity is logged as an activity
                    // error and the automation steps below still run.
                    base.Introduction();
                }
                catch (Exception e)
                {
                    //  All exceptions in the functions within the environment are gathered and become reportable from automation.

                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                #region INTRO
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);  
                        break;
                    
                    // Each call at interaction 9 does one step: if a click is still being
                    // processed it releases the button, otherwise it clicks the literal text
                    // sprite.
                    case 9:
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(base._LiteralText);
                        }

                        break;
                    default:
                        break;

                }
                #endregion
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(State.LetsStart)]
        public void State2()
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
                    base.StoryPage();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                if (_currentInteraction == 0)
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);  //VERIFY FLOW AFTER every CALLING EVERY STATE CALL
                else if (_currentInteraction == 18)
                {
                    // Releases a button still held down by the time this state reaches interaction
                    // 18; nothing is clicked in this state.
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                        _automation.Controller.ReleaseMouseButton();
                    }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(State.ChooseAnswer)]
        public void State4()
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
                    base.ChooseAnswer();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                if (_currentInteraction == 0)
                { 
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);     //VERIFY FLOW AFTER every CALLING EVERY STATE CALL
                    // Picks the target button at interaction 0 so it is ready before interaction 3
                    // clicks it.
                    AnswerToClick();
                }
                else if (_currentInteraction == 2)
                {
                    // Reset at interaction 2 so the first click at interaction 3 goes to an answer
                    // rather than to Submit.
                    selectCnt = 0;
                }

                #region CHOOSE ANSWER

                switch (_currentInteraction)
                {
                    case 3:
                        // Each call at interaction 3 takes one step. With selectCnt 0 and no click
                        // in progress, it clicks the answer. The next call with a click in
                        // progress releases it and sets selectCnt to 1. After that, calls
                        // alternate between clicking Submit and releasing.
                        if(selectCnt==0)
                        {
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                                selectCnt++;
                            }
                            else
                            {
                                // The two mode checks are separate ifs; exactly one matches when
                                // the mode is LetsGo or FailOnFirstAccepted.
                                if (_automation.TestMode == TestModes.LetsGo)
                                {
                                    _automation.Controller.ClickOnSprite(_CorrectAnswer);
                                }
                                if (_automation.TestMode == TestModes.FailOnFirstAccepted)
                                {
                                    _automation.Controller.ClickOnSprite(_inCorrectAnswer);
                                    // Marks that a wrong answer was submitted so the AnswerToClick
                                    // call at interaction 6 of IncorrectAnswer picks the correct
                                    // button.
                                    _incorrectAnswerCount =1;
                                }
                            }
                        }
                        else
                        {
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(base._SubmitButton);
                            }
                        }
                        break;
                    default:
                        break;
                }
                #endregion
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(State.IncorrectAnswer)]
        public void State5()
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
                    base.IncorrectAnswer();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                if (_currentInteraction == 0)
                {
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    // Releases any click still in progress when this state is entered.
                    if(_automation.Controller.IsProcessingClick)
                    {
                        _automation.Controller.ReleaseMouseButton();
                    }
                }
                else if (_currentInteraction == 6)
                {
                    selectCnt = 0;
                    // Recomputes the target after the wrong answer. Because _incorrectAnswerCount
                    // is now 1, FailOnFirstAccepted mode fills _CorrectAnswer instead of
                    // _inCorrectAnswer.
                    AnswerToClick();
                }

                #region INCORRECT ANSWER

                switch (_currentInteraction)
                {
                    // Same click, release and Submit sequence as interaction 3 of ChooseAnswer,
                    // but always on the correct answer.
                    case 7:
                        if (selectCnt == 0)
                        {
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                                selectCnt++;
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(_CorrectAnswer);
                                // Cleared so a repeated run in FailOnFirstAccepted mode starts
                                // again by choosing a wrong answer.
                                _incorrectAnswerCount = 0;
                            }
                        }
                        else
                        {
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(base._SubmitButton);
                            }
                        }
                        break;
                    default:
                        break;
                }
                #endregion

            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(State.CorrectAnswer)]
        public void State6()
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
                    base.CorrectAnswer();

                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                if (_currentInteraction == 0)
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);  //VERIFY FLOW AFTER every CALLING EVERY STATE CALL


                #region CORRECT ANSWER

                switch (_currentInteraction)
                {
                    case 8:
                        // Post final results at the end of Correct Answer state.
                        if (!posted)
                        {
                            // VerifyFlowAtEnd receives the current result and returns the value
                            // that is logged and posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            posted = true;
                            _logger.Info("Automation Post Final Results (" + _passed + ").", false);
                            _automation.PostFinalResult(_passed);
                        }

                        // Once Post Final Result has been sent, call the AutomationLetsGo() in case the activity is to be repeated.
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                   
                        break;

                    default:
                        break;
                }

                #endregion

            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        /// <summary>
        /// Maps the three answer buttons, in order, to the letters A, B and C, and flags which one
        /// matches the first question's correct letter. For example, "B" gives button0 false,
        /// button1 true and button2 false. Any other letter leaves all three false. Dictionary.Add
        /// throws if the same sprite object appears twice.
        /// </summary>
        private Dictionary<IButtonSprite,bool> GetAnswers()
        {
            bool answerATrue = false;
            bool answerbTrue = false;
            bool answerCTrue = false;

            var CorrectAnswer = test_introToLiteralQuestionsData.QuestionDatas[0].CorrectAnswerLetter;

            // The comparison is case-sensitive, so a lowercase letter matches no case.
            switch (CorrectAnswer)
            {
                case "A":
                    answerATrue = true;
                    break;

                case "B":
                    answerbTrue = true;
                    break;

                case "C":
                    answerCTrue = true;
                    break;
            }

            var Answers = new Dictionary<IButtonSprite, bool>();

            Answers.Add(test_answerButton[0], answerATrue);
            Answers.Add(test_answerButton[1], answerbTrue);
            Answers.Add(test_answerButton[2], answerCTrue);

            return Answers;
        }

        /// <summary>
        /// Fills _CorrectAnswer from the buttons flagged true, or _inCorrectAnswer from those
        /// flagged false, depending on mode and on _incorrectAnswerCount, and uses element 0 of the
        /// list. In LetsGo mode it always picks the correct button. In FailOnFirstAccepted mode it
        /// picks a wrong button first and the correct one after a wrong submission.
        /// </summary>
        private void AnswerToClick()
        {
            if (_automation.TestMode == TestModes.LetsGo)
            {

                _correct = new List<IButtonSprite>();

                // GetAnswers is rebuilt for the key source and again inside the filter for each
                // key; each call makes a new dictionary from the same buttons, so the lookup still
                // finds the key.
                foreach (var answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
                {
                    _correct.Add(answer);
                }

                // If the letter is not A, B or C the list is empty and indexing throws, which the
                // calling state handler logs as an automation error.
                _CorrectAnswer = _correct[0];
            }

            if (_automation.TestMode == TestModes.FailOnFirstAccepted)
            {

                if (_incorrectAnswerCount == 0)
                {
                    _incorrect = new List<IButtonSprite>();

                    foreach (var answer in GetAnswers().Keys.Where(answer => !GetAnswers()[answer]))
                    {
                        _incorrect.Add(answer);
                    }

                    // With one correct letter among three buttons there are two wrong ones, and
                    // element 0 of the filtered list is used.
                    _inCorrectAnswer = _incorrect[0];
                }

                else
                {
                    _correct = new List<IButtonSprite>();

                    foreach (var answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
                    {
                        _correct.Add(answer);
                    }

                    _CorrectAnswer = _correct[0];
                }
            }
        }
    }
}
