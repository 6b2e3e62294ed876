/*
 * Runs the read-along comprehension activity under automation by overriding its numbered state
 * handlers. Each handler runs the base activity step, then acts on the current interaction number:
 * it checks the flow, reads and validates texts, and drags an answer onto the question's light
 * spot. The fields correctAnswer, answerIndex and currentWrongAnswer carry the choice made in
 * state 3 to states 4 and 5, which judge whether the drop took the expected path. Failures clear
 * _passed, and state 7 posts that result once. The constructor registers with the automation and
 * seeds the flow table before any state runs.
 */
using System;
using SelvoVel.ReadAlongComprehension;
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;

namespace SelvoVel.Test_ReadAlongComprehension
{
    /// <summary>
    /// Subclasses the activity itself, so the handlers can call the base state methods and read its
    /// G-prefixed fields directly.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Full, true)]
    [AutomationMode(TestModes.MechanicsOnly, true)]
    public class Test_ReadAlongComprehension : Activities.ReadAlongComprehension.ReadAlongComprehension
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /* Local activity variables */
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is cleared by each failed check; the only other assignment is the
        /// combined result from VerifyFlowAtEnd in state 7.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Index in GanswerTexts whose text matches the current question's stored answer; stays -1
        /// until a match is found.
        /// </summary>
        private int correctAnswer = -1;
        /// <summary>
        /// Index of the answer actually dragged; equals correctAnswer on the correct path.
        /// </summary>
        private int answerIndex = -1;
        /// <summary>
        /// Index of the last wrong answer dragged, or -1 on the correct path; states 4 and 5 read
        /// it to decide whether the outcome they reached was expected.
        /// </summary>
        private int currentWrongAnswer = -1;

        /* Mouse movement variables */

        private Point walkingPoint;
        /// <summary>
        /// Drop target: the centre of the graphic light spot when it is visible, otherwise the
        /// centre of the text light spot.
        /// </summary>
        private Point dropSpot;

        /* Post Result variable */
        private bool posted = false;

        /// <summary>
        /// Selects the wrong-answer pathway; state 3 forces it on in MechanicsOnly mode.
        /// </summary>
        private bool ChooseWrongAnswer = false;

        public Test_ReadAlongComprehension(ActivityDependencies dependencies, IAutomation auto, IProgressDotsFactory progressDotsFactory) : base(dependencies, progressDotsFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            // Registers this activity with the automation before SetFlow fills the shared flow
            // table.
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        [State(1)]public void State1()
        {
            // Hands the base SetupAndIntro step and the current state and interaction to the
            // automation helper instead of adding test logic here.
            _automation.EmptyAutomationState(SetupAndIntro, StateManager.State, StateManager.Interaction);
        }

        [State(2)]public void State2()
        {
            _automation.EmptyAutomationState(ReadQuestion, StateManager.State, StateManager.Interaction);
        }

        [State(3)]public void State3()
        {
            // Each hand-written state first asks whether the run should end, so nothing else runs
            // once the tests are finished.
            if (_automation.CheckToEndActivity())
            {
                LetsGo(); //kills all the active threads in this activity if we're done running the tests
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner catch logs base activity failures separately, so the automation step
                // below still runs after the activity itself throws.
                try
                {
                    WaitForDrop();

                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Interaction 8 is entered repeatedly. While no click is in progress it picks
                    // an answer and presses on it; while the controller reports a click in
                    // progress, later calls walk the pointer instead.
                    case 8:
                        if (!_automation.Controller.IsProcessingClick)
                        {
                            string answerText = "";

                            // Validates every answer text and records the one matching the
                            // question's answer. If none matches, correctAnswer and answerIndex
                            // keep their previous values.
                            for (int i = 0; i < GanswerTexts.Count; i++)
                            {
                                answerText = GanswerTexts[i].GetText();
                                VerifyAnswerText(answerText);

                                if (answerText == Gdata.Questions[GcurrentQuestion].AnswerText)
                                {
                                    correctAnswer = i;
                                    answerIndex = correctAnswer;
                                }
                            }

                            if (_automation.TestMode == TestModes.MechanicsOnly)
                                ChooseWrongAnswer = true;

                            if (ChooseWrongAnswer)
                            {
                                // State 5 is left out of SetFlow, so its key is added only when
                                // the wrong-answer path will actually visit it.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))   //adds the flow check for the wrong answer pathway before answering
                                    _automation.Flow.Add(string.Format("{0}.0", 5), false);

                                // The first wrong pick rotates from the correct index: 0 to 1, 1
                                // to 2, 2 to 0. For example, correct answer 2 gives a first wrong
                                // pick of 0.
                                if (currentWrongAnswer == -1)
                                {
                                    if (answerIndex == 0)
                                        answerIndex = 1;
                                    else if (answerIndex == 1)
                                        answerIndex = 2;
                                    else if (answerIndex == 2)
                                        answerIndex = 0;

                                    currentWrongAnswer = answerIndex;

                                }
                                else if (GnumberOfIncorrects < 2)
                                {
                                    // While fewer than two incorrects are recorded, picks the one
                                    // index that is neither the correct answer nor the previous
                                    // wrong one. For example, correct 2 and previous wrong 0 give
                                    // 1.
                                    if (currentWrongAnswer == 0 && correctAnswer == 1 || currentWrongAnswer == 1 && correctAnswer == 0)
                                        answerIndex = 2;
                                    else if (currentWrongAnswer == 0 && correctAnswer == 2 || currentWrongAnswer == 2 && correctAnswer == 0)
                                        answerIndex = 1;
                                    else if (currentWrongAnswer == 1 && correctAnswer == 2 || currentWrongAnswer == 2 && correctAnswer == 1)
                                        answerIndex = 0;
                                    currentWrongAnswer = answerIndex;

                                }
                                else
                                {
                                    // After two incorrects, resetting to -1 makes states 4 and 5
                                    // treat the next drop as the correct path.
                                    currentWrongAnswer = -1;
                                    answerIndex = correctAnswer;
                                }
                            }

                            // The excerpt is checked only when the graphic light spot is hidden;
                            // the same condition selects the drop target below.
                            if (!GquestionGraphicLightSpot.Visible)
                                VerifyQuestionText(GcurrentQuestionExcerptText.GetText());

                            VerifyQuestionText(GcurrentQuestionText.GetText());


                            // Pressing on the chosen answer begins the drag, and walkingPoint
                            // starts from that answer's centre.
                            _automation.Controller.ClickOnSprite(GanswerTexts[answerIndex]);    //grab the center of the current selected answer text
                            walkingPoint =
                                _automation.Controller.GetCenterPoint(GanswerTexts[answerIndex]);
                            if (GquestionGraphicLightSpot.Visible)
                                dropSpot =
                                    _automation.Controller.GetCenterPoint(GquestionGraphicLightSpot);
                            else
                                dropSpot =
                                    _automation.Controller.GetCenterPoint(GquestionTextLightSpot);
                        }
                        else
                        {
                            // walkingPoint is passed by ref, so the pointer's position carries
                            // over between calls until WalkToPoint returns true.
                            if (_automation.Controller.WalkToPoint(ref walkingPoint, dropSpot)) //After the answer text locations are obtained, the walkingPoint is walked to the answer and grabs it
                            {
                                _automation.Controller.ReleaseMouseButton(); //after the text is grabbed, release the mouse button so the answer is dragged to and dropped at the dropSpot
                            }
                        }
                        break;

                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        [State(4)]public void State4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo(); //kills all the active threads in this activity if we're done running the tests
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    CorrectDrop();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Reaching the correct-drop state with a wrong answer still recorded means
                        // the activity accepted that wrong answer.
                        if (currentWrongAnswer != -1)   //on the particular wrong path, this is where it fails, which is expected and correct
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - In CorrectDrop State when dropping the wrong answer word (" +
                                      GanswerTexts[answerIndex].GetText() + ").");
                            _passed = false;
                        }
                        // Moves on in both cases, so the run continues whether or not the check
                        // failed.
                        OnMoveOnButton();

                        break;

                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }


        [State(5)]public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo(); //kills all the active threads in this activity if we're done running the tests
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    IncorrectDrop();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Checks state 5 against the flow table; its key exists only if state 3
                        // added it for the wrong-answer path.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (currentWrongAnswer == -1)   //only when answering correctly should an incorrect test fail
                        {
                            _logger.Error("**AUTOMATION TEST FAILED** - In InCorrectDrop State when dropping the wrong answer word (" +
                                      GanswerTexts[answerIndex].GetText() + ").");
                            _passed = false;
                        }
                        break;

                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(6)]public void State6()
        {

            _automation.EmptyAutomationState(QuestionEnd, StateManager.State, StateManager.Interaction);
        }


        [State(7)]public void State7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo(); //kills all the active threads in this activity if we're done running the tests
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    EndState();

                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // The first pass through interaction 3 computes and posts the result; any
                        // later pass only hands control back through AutomationLetsGo.
                        if (!posted)
                        {
                            // Combines the running result with the end-of-run flow check, so a
                            // skipped expected state can also fail the run.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                            posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }


                        break;

                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }

        }


        /// <summary>
        /// Reward screen handler; interaction 53 ends the automation for this activity.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo(); //kills all the active threads in this activity if we're done running the tests
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.RewardScreenState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;

                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Fails any answer under two characters, so an empty string or a single letter such as "A"
        /// fails.
        /// </summary>
        private void VerifyAnswerText(string text)
        {
            if (text.Length < 2)
            {
                _logger.Error("**AUTOMATION TEST FAILED** - Answer Text is most likely too short to be valid (" +
                              text + ").");
                _passed = false;
            }
        }

        private void VerifyQuestionText(string text)
        {
            if (text.Length < 2)
            {
                _logger.Error("**AUTOMATION TEST FAILED** - Answer Text is most likely too short to be valid (" +
                              text + ").");
                _passed = false;
            }

            // An empty string throws here after the length error is logged. State 3's outer catch
            // then records an automation error and skips the drag. A one-character text starting
            // with a quote throws the same way at text[1].
            char letter = text[0];
            decimal charValue = (Decimal)letter;
            // 34 is the straight double quote and 8220 the left curly quote; a leading quote is
            // skipped so the character after it is checked instead.
            if (charValue == 34 || charValue == 8220)
            {
                letter = text[1];
                charValue = (Decimal)letter;

            }
            // The accepted first characters are A to Z, underscore and '<'. For example, "The"
            // passes, while "the" fails and logs a decimal value of 116.
            if ((letter < 'A' || letter > 'Z') && letter != '_' && letter != '<')
            {
                _logger.Error("**AUTOMATION TEST FAILED** - Question text (" + text + ") did not start with a capital letter. Decimal value - (" + charValue + ")");
                _passed = false;
            }

        }

        /// <summary>
        /// Seeds every state expected on the correct path; state 5 is left out because only the
        /// wrong-answer path visits it.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
        }
    }
}
