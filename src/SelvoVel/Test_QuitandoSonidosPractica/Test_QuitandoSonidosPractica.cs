/*
 * Drives the QuitandoSonidosPractica activity as an automated test by subclassing it and
 * overriding each state handler. Every handler first asks the automation whether to stop. If not,
 * it runs the base handler inside its own try block, then acts on the interaction number captured
 * beforehand. At interaction 0 it checks the state reached against the expected flow built in the
 * constructor. WaitForUser interaction 1 clicks stars, answer choices and the done button one step
 * per call, and EndActivity interaction 2 posts the pass/fail result once. The fields
 * _correctAnswerExpected and _passed carry the answer the script chose into the Correct and
 * Incorrect handlers, which mark the run failed on a mismatch.
 */
using System;
using System.Linq;
using SelvoVel;
using SelvoVel.QuitandoSonidosPractica;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Attributes;
using ValneRex.Primitives;
using QuaviTix;

namespace SelvoVel.Test_QuitandoSonidosPractica
{
    /// <summary>
    /// Marks the class as an automation test and lists the modes it runs in; the constructor and
    /// WaitForUser read the active test mode to shape the expected flow and the answers chosen.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.QuickTest, Language.ES, true )]
    [AutomationMode(TestModes.RegressionTest, Language.ES, true )]
    [AutomationMode(TestModes.MultipleDataSet1, 1, false)]
    public class Test_QuitandoSonidosPractica : QuitandoSonidosPractica.QuitandoSonidosPractica
    {
        /// <summary>
        /// Supplied by the constructor; every handler goes through it to decide whether to stop, to
        /// check the flow, to click sprites and to post results.
        /// </summary>
        readonly IAutomation                _automation;
        readonly IAutomationDetector        _automationDetector;
        /// <summary>
        /// Taken from the activity dependencies, so test messages go to the same logger as the
        /// activity's own.
        /// </summary>
        readonly ILogger                     _logger;

        /// <summary>
        /// Set once the final result has been posted in EndActivity interaction 2, so later calls
        /// in that interaction go to AutomationLetsGo instead of posting again.
        /// </summary>
        bool  posted = false;
        /// <summary>
        /// Which outcome the last answer click should produce; set in WaitForUser when the answer
        /// is chosen and checked by Correct, FirstIncorrect and SecondIncorrect.
        /// </summary>
        bool  _correctAnswerExpected = true;
        /// <summary>
        /// Interaction number captured at the start of each handler, before the base handler runs;
        /// -1 until the first handler runs.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Index into test_stars of the next star to click during WaitForUser step 0; reset to 0
        /// after the last star.
        /// </summary>
        int _currentStar = 0;
        /// <summary>
        /// Shared by two steps: while clicking through every answer choice it is the next index,
        /// and while answering it is the index last chosen, which also counts attempts (0, then 1,
        /// then 2, then back to 0).
        /// </summary>
        int _currentAnswerChoice = 0;



        /// <summary>
        /// Starts true and is only ever cleared, when a Correct or Incorrect state is reached
        /// against expectation; it goes through VerifyFlowAtEnd before being posted.
        /// </summary>
        bool _passed = true;

        /// <summary>
        /// Wires up the automation and records the expected flow as "state.interaction" strings,
        /// one per state at interaction 0, in the order the run should visit them.
        /// </summary>
        public Test_QuitandoSonidosPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, IRandomFactory randomFactory)
            : base(dependencies,  randomFactory)
        {
            _automation = auto;
  
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

           

              //This is for determining when to end automation;
              _automation.SetupAutomation(this, true);
   
               // Automation.State is the sub-step counter used by WaitForUser interaction 1; it
               // starts at the star-clicking step.
               _automation.State = 0;          

              //Adding this for automation flow listing...
               _automation.Flow.Add(string.Format("{0}.{1}", (int)ActivitySetup, 0));

                // Demo is expected only when DataSet is 1; for other data sets the flow goes
                // straight from setup to SetupQuestion.
                if (DataSet == 1)
                    _automation.Flow.Add(string.Format("{0}.{1}", (int)Demo, 0));
				
                _automation.Flow.Add(string.Format("{0}.{1}", (int)SetupQuestion, 0));
                _automation.Flow.Add(string.Format("{0}.{1}", (int)Question, 0));

                _automation.Flow.Add(string.Format("{0}.{1}", (int)WaitForUser, 0));
                _automation.Flow.Add(string.Format("{0}.{1}", (int)Correct, 0));
                // QuickTest only ever picks the correct choice, so the two wrong-answer states are
                // expected only in the other modes, where the script answers wrong twice before
                // the right choice.
                if (_automation.TestMode != TestModes.QuickTest)              
                {
                    _automation.Flow.Add(string.Format("{0}.{1}", (int)FirstIncorrect, 0));
                    _automation.Flow.Add(string.Format("{0}.{1}", (int)SecondIncorrect, 0));
                }
                  
                // DisplayNewWord and EndActivity close the expected flow in every mode.
                _automation.Flow.Add(string.Format("{0}.{1}", (int)DisplayNewWord, 0));
                _automation.Flow.Add(string.Format("{0}.{1}", (int)EndActivity, 0));
               //End of Automation flow setup...

             
        }

       
        /// <summary>
        /// Same shape as every handler below: stop via LetsGo when CheckToEndActivity says so,
        /// otherwise run the base state and report the flow at interaction 0.
        /// </summary>
        [State((int)ActivitySetup)]
        public void ActivitySetup_State()
        {
            // When the automation says to stop, LetsGo is called instead of the base handler, so
            // no state logic or flow check runs on this call.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {

                try
                {

                    // Captured before the base call so the switch acts on the interaction seen on
                    // entry, not on any value the base handler leaves behind.
                    _currentInteraction = StateManager.Interaction;

                    // An exception from the base handler is logged as a product failure and posts
                    // a failing result, but the switch below still runs afterwards.
                    try
                    {

                        base.ActivitySetup_State();
                    }
                    catch(Exception e)
                    {
                        // The placeholders are out of order: {0} is the message, {1} the state and
                        // {2} the interaction.
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);

                        _automation.PostFinalResult(false);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:

                            // Reports the state and interaction reached to the automation's flow
                            // check; the flow list holds only interaction 0 entries, so only this
                            // case is reported.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        
                        
                        
                    }

             
                   
                }
                catch (Exception ex)
                {
                     // The outer catch covers errors in the script's own code; {3} is the
                     // automation sub-step, which places a failure inside WaitForUser's click
                     // sequence.
                     _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                     _logger.Error(ex.StackTrace);

                     _automation.PostFinalResult(false);

                }
            
            }
            

        }

  
        /// <summary>
        /// Listed in the expected flow only when DataSet is 1; otherwise handled exactly like
        /// ActivitySetup_State.
        /// </summary>
        [State((int)Demo)]
        public void Demo_State()
        {
            if (_automation.CheckToEndActivity())
            {

                LetsGo();

            }
            else
            {
                try
                {

                      // Captured before base.Demo_State runs, for the same reason as in
                      // ActivitySetup_State.
                      _currentInteraction = StateManager.Interaction;

                      try
                      {

                          base.Demo_State();
                      }
                      catch(Exception e)
                      {
                          _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                          _logger.Error(e.StackTrace);

                          _automation.PostFinalResult(false);
                      }
                      switch (_currentInteraction)
                      {
                          case 0:

                              // Reports the Demo state at interaction 0 to the flow check.
                              _automation.VerifyFlow(StateManager.State, _currentInteraction);

                              break;
                        
                        

                      }

                    
                     
                }
                catch (Exception ex)
                {
                     _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                     _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }
            }

           
        }

        /// <summary>
        /// Wraps the base SetupQuestion state; only interaction 0 is reported to the flow check.
        /// </summary>
        [State((int)SetupQuestion)]
        public void SetupQuestion_State()
        {
            if (_automation.CheckToEndActivity())
            {

                LetsGo();

            }
            else
            {
                try
                {

                    _currentInteraction = StateManager.Interaction;

                    
                    try
                    {

                        // A product exception here posts a failing result, but the flow check
                        // below still runs.
                        base.SetupQuestion_State();

                   }
                   catch(Exception e)
                   {
                       _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                       _logger.Error(e.StackTrace);

                       _automation.PostFinalResult(false);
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
                     _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                     _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }

           
        }


        /// <summary>
        /// Wraps the base Question state; only interaction 0 is reported to the flow check.
        /// </summary>
        [State((int)Question)]
        public void Question_State()
        {
            if (_automation.CheckToEndActivity())
            {

                LetsGo();

            }
            else
            {
                try
                {

                    _currentInteraction = StateManager.Interaction;


                    try
                    {

                        // A product exception here posts a failing result, but the flow check
                        // below still runs.
                        base.Question_State();

                   }
                   catch(Exception e)
                   {
                       _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                       _logger.Error(e.StackTrace);

                       _automation.PostFinalResult(false);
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
                     _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                     _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }

            
        }


        /// <summary>
        /// Interaction 0 only reports the flow. Interaction 1 performs at most one mouse action per
        /// call, stepping Automation.State through 0 (stars), 1 (answer choices), 2 (choose an
        /// answer) and 3 (press done).
        /// </summary>
        [State((int)WaitForUser)]
        public void WaitForUser_State()
        {
            if (_automation.CheckToEndActivity())
            {

                LetsGo();

            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try
                    {

                        base.WaitForUser_State();

                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);

                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;

                        case 1:

                            // While a click is still in progress, this call only releases the
                            // button, so presses and releases alternate across calls and each step
                            // below runs on a call with no click pending.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            else
                            {
                                

                                // The sub-step persists in _automation.State across calls, so each
                                // call resumes where the previous one left off.
                                switch (_automation.State)
                                {
                                    case 0:

                                        // Clicks one star per call; with three stars, three calls
                                        // click indices 0, 1 and 2, then the index resets to 0 and
                                        // the step advances.
                                        _automation.Controller.ClickOnSprite(test_stars[_currentStar++].Graphic, true, 0, 0.0f, 0.0f, 10, null);

                                        if (_currentStar == test_stars.Count)
                                        {
                                            _currentStar = 0;
                                            _automation.State++;
                                        }

                                        break;

                                    case 1:

                                        // Clicks every answer choice once in order; the reset to 0
                                        // after the last one is what the answer step relies on as
                                        // its starting index.
                                        _automation.Controller.ClickOnSprite(test_answerChoices[_currentAnswerChoice++].Button, true, 0, 0.0f, 0.0f, 10, null);

                                        if (_currentAnswerChoice == test_answerChoices.Count)
                                        {
                                            _currentAnswerChoice = 0;
                                            _automation.State++;
                                        }

                                        break;

                                    // Trace for RegressionTest and MultipleDataSet1: entering with
                                    // index 0 picks index 1 (wrong), the next attempt picks index
                                    // 2 (wrong), and the next sees 2 and picks index 0 (right).
                                    // QuickTest picks index 0 at once. The script therefore
                                    // expects choice 0 to be judged correct.
                                    case 2:
                                        //Choose answer;

                                        if (_automation.TestMode == TestModes.QuickTest
                                            || ((_automation.TestMode == TestModes.RegressionTest || _automation.TestMode == TestModes.MultipleDataSet1)
                                                && _currentAnswerChoice == 2)) //Choose correct answer
                                        {
                                            // Resetting to 0 both selects the correct choice and
                                            // restarts the attempt count for the next question.
                                            _currentAnswerChoice = 0; 
                                            _correctAnswerExpected = true;
                                        }
                                        else //Choose incorrect answers
                                        {
                                            // Moves to the next wrong choice; this index is also
                                            // the attempt count checked after the done click.
                                            _currentAnswerChoice = _currentAnswerChoice + 1;
                                            _correctAnswerExpected = false;
                                        }

                                        //Choose answer
                                        _automation.Controller.ClickOnSprite(test_answerChoices[_currentAnswerChoice].Button, true, 0, 0.0f, 0.0f, 10, null);

                                        // Every answer click is followed by the done step on a
                                        // later call.
                                        _automation.State++;

                                        break;

                                    // Presses done, then picks the next sub-step. A correct answer
                                    // returns to step 0 for the next question's stars. A wrong
                                    // answer with index 1 or 2 (below 3) in the non-quick modes
                                    // returns to step 2 for another attempt. If neither applies,
                                    // State stays 3.
                                    case 3:

                                        _automation.Controller.ClickOnSprite(test_doneButton, true, 0, 0.0f, 0.0f, 10, null);

                                        //Determine what happens next.  
                                        if (_correctAnswerExpected)
                                            //Correct answer - move to self-assessment
                                            _automation.State = 0;
                                        else if ((_automation.TestMode == TestModes.RegressionTest
                                                  || _automation.TestMode == TestModes.MultipleDataSet1)
                                                 && _currentAnswerChoice < 3)
                                            //Incorrect answer - check for another attempt
                                            _automation.State = 2;

                                        break;
                                }
                            }
                            break;

                    }

                    
                }
                catch (Exception ex)
                {
                     _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                     _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }

            
        }

        
        /// <summary>
        /// Logs which question reached the Correct state and fails the run if the last answer
        /// chosen was expected to be wrong; the run continues either way.
        /// </summary>
        [State((int)Correct)]
        public void Correct_State()
        {

             if (_automation.CheckToEndActivity())
             {
                 LetsGo();

             }
             else
             {
                 try
                 {
                     _currentInteraction = StateManager.Interaction;


                     try
                     {

                         base.Correct_State();

                     }
                     catch (Exception e)
                     {
                         _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                         _logger.Error(e.StackTrace);

                         _automation.PostFinalResult(false);
                     }

                     switch (_currentInteraction)
                     {
                         case 0:

                             _automation.VerifyFlow(StateManager.State, _currentInteraction);

                             // test_currQuestionNum identifies the question in the log so a
                             // mismatch can be matched to it.
                             _logger.Info(String.Format("               @@@@@@@@@@@  Correct State for Question - ({0})  @@@@@@@@@@@", test_currQuestionNum), false);


                             if (!_correctAnswerExpected)
                             {
                                     _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected for question ({0}), TestMode ({1})!",
                                         test_currQuestionNum, _automation.TestMode.ToString()));
                                     // Only the flag is cleared here; the result is posted later,
                                     // at EndActivity interaction 2.
                                     _passed = false;
                                   
                             }

                             break;

                             

                     }

                     

                 }
                 catch (Exception ex)
                 {
                     _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                     _logger.Error(ex.StackTrace);

                     _automation.PostFinalResult(false);
                 }

             }
        }

        /// <summary>
        /// Expected after a wrong attempt in the non-quick modes; fails the run if the script had
        /// chosen the correct answer.
        /// </summary>
        [State((int)FirstIncorrect)]
        public void FirstIncorrect_State()
        {

            if (_automation.CheckToEndActivity())
            {
                LetsGo();

            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try
                    {

                        base.FirstIncorrect_State();

                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);

                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _logger.Info(String.Format("               @@@@@@@@@@@  1st InCorrect State for Question - ({0})  @@@@@@@@@@@", test_currQuestionNum), false);

                            // _correctAnswerExpected still holds the value set when the answer was
                            // clicked in WaitForUser.
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for question ({0}), TestMode ({1})!",
                                        test_currQuestionNum, _automation.TestMode.ToString()));
                                    // Only the flag is cleared; the run goes on to the following
                                    // states.
                                    _passed = false;
                            
                            }        
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }
        }


        /// <summary>
        /// Expected after the second wrong attempt in the non-quick modes; applies the same check
        /// as FirstIncorrect_State.
        /// </summary>
        [State((int)SecondIncorrect)]
        public void SecondIncorrect_State()
        {

            if (_automation.CheckToEndActivity())
            {
                LetsGo();

            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try
                    {

                        base.SecondIncorrect_State();

                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);

                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _logger.Info(String.Format("               @@@@@@@@@@@  2nd InCorrect State for Question - ({0})  @@@@@@@@@@@", test_currQuestionNum), false);

                            // A correct answer expected here means the script and the activity
                            // disagree about the chosen choice.
                            if (_correctAnswerExpected)
                            {

                                _logger.Error(String.Format("**AUTOMATION TEST FAILED** - In Wrong Answer State when Correct answer was expected for question ({0}), TestMode ({1})!",
                                        test_currQuestionNum, _automation.TestMode.ToString()));
                                _passed = false;
                            
                            }
                                   
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }
        }


        /// <summary>
        /// Wraps the base DisplayNewWord state; only interaction 0 is reported to the flow check.
        /// </summary>
        [State((int)DisplayNewWord)]
        public void DisplayNewWord_State()
        {

            if (_automation.CheckToEndActivity())
            {
                LetsGo();

            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try
                    {

                        // A product exception here posts a failing result, but the flow check
                        // below still runs.
                        base.DisplayNewWord_State();

                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);

                        _automation.PostFinalResult(false);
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
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }


        }

        /// <summary>
        /// Interaction 0 reports the flow. Interaction 2 posts the overall result on its first call
        /// and hands control back to the automation on later calls.
        /// </summary>
        [State((int)EndActivity)]
        public void EndActivity_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;


                    try
                    {

                        base.EndActivity_State();

                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);

                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        

                        case 2:

                            // posted keeps the result from being posted more than once if
                            // interaction 2 is handled again.
                            if (!posted)
                            {
                                

                                // VerifyFlowAtEnd receives the pass flag gathered so far, and its
                                // return value becomes the result that is logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                _logger.Info("* * * * * Pass/Fail state = " + _passed + " * * * * *", false);
                                _automation.PostFinalResult(_passed);                            



                                // Set after posting, so any further call in interaction 2 takes
                                // the AutomationLetsGo branch instead.
                                posted = true;

                            }
                            else
                            {

                                // Reached only after the result has been posted.
                                _automation.AutomationLetsGo(this);

                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Script errors at the very end still post a failing result, even if a passing
                    // one was already posted above.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);

                    _automation.PostFinalResult(false);
                }

            }

            
        }
    }
}
