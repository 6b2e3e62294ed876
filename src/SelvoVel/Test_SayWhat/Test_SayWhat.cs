/*
 * Drives the SayWhat activity automatically. Each state first checks whether the run should end,
 * then runs the base state in its own try so that activity errors are logged apart from automation
 * errors, then performs the simulated step for that interaction. SelectPhrase is a small step
 * machine kept in the automation's State: step 0 clicks each of the three phrase buttons, step 1
 * picks an answer by test mode and data set, and step 2 presses the check mark. Incorrect and
 * Correct reset that step, and Finish checks the visited flow against the one SetFlow set up
 * before posting the result once.
 */
using System;
using Automation = Lanvania.Automation;
using SelvoVel.AutomationClientMenu;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

using ValneRex.Sprites;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;

namespace SelvoVel.Test_SayWhat
{
	[AutomationActivityTest]
	[AutomationMode(TestModes.CorrectAnswersTest, true)]
    [AutomationMode(TestModes.SelectOneQuickTest, true)]
	public class Test_SayWhat : SayWhat.SayWhat
    {
        ///AUTOMATION VARS
        private int testQuestionCount;
        int _currentInteraction = -1;
        int currentAnswer = 0;
        /// <summary>
        /// Counts the phrase buttons already clicked in step 0; at 3, step 1 begins and the count
        /// resets to 0.
        /// </summary>
        int buttonIndex = 0;
        private bool _passed = true;
        /// <summary>
        /// Marks the last completed click or the start of interaction 3; SelectPhrase waits 750
        /// milliseconds past it before each phrase click, and 500 before the check mark.
        /// </summary>
        private DateTime _started = DateTime.Now;
        private bool _posted = false;
        /// <summary>
        /// Records whether the last chosen answer was meant to be right, so Correct and Incorrect
        /// can tell whether the activity responded as intended.
        /// </summary>
        private bool correctAnswerExpected = true;
        private bool answerCorrect = false;
        private bool _answerOneWrongAlready = false;
        private bool _replayDone = false;
        private readonly IDateTime _dateTime;
        private readonly Automation.IAutomation _automation;
        private readonly ILogger _logger;
        ///////////////////////////////////////////////////////////      

        public Test_SayWhat(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, Automation.IAutomation auto, IDateTime dateTime)
            : base(dependencies, progressDotsFactory)
		{
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _started = _dateTime.Now;
			_automation.SetupAutomation(this, true);	
			// Fills the expected state.interaction keys for the current test mode before any state
			// runs.
			SetFlow();			
	    }

		[State(1)]
		public void Introduction()
		{
			_automation.EmptyAutomationState(base.Introduction, base.StateManager.State, base.StateManager.Interaction);
		}
		
		[State(2)]
        public void TestPhrase()
		{
			// When the automation says to end the activity, the state leaves at once without
			// running the base state.
			if (_automation.CheckToEndActivity()){ LetsGo(); return;}
			
			try
			{
				////ACTIVITY
			    _currentInteraction = base.StateManager.Interaction;
                // The interaction is read before the base state runs, so the switch acts on the
                // interaction just handled even if the base call moves the state manager on. The
                // inner catch keeps a base failure from skipping the automation step.
                try
                {
				base.TestPhrase();
                }
                catch(Exception ex)
                {
                    _automation.LogActivityError(ex, base.StateManager.State, base.StateManager.Interaction);
                }
				
				///AUTOMATION
				switch (_currentInteraction)
				{
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        testQuestionCount++;
                        // CorrectAnswersTest always aims for the right answer, and
                        // SelectOneQuickTest first picks a wrong one. TestPattern looks up
                        // question number testQuestionCount; a wrong pick in that mode adds the
                        // Incorrect key "4.0" to Flow, which SetFlow leaves out for TestPattern.
                        if (_automation.TestMode == TestModes.CorrectAnswersTest)
                            answerCorrect = true;
                        else if (_automation.TestMode == TestModes.SelectOneQuickTest)
                            answerCorrect = false;
                        else if (_automation.TestMode == TestModes.TestPattern)
                        {
                            if (_automation.GetAnswer(testQuestionCount.ToString()))
                            {
                                answerCorrect = true;
                            }
                            else
                            {
                                answerCorrect = false;
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", 4, 0)))
                                {
                                    _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                                }
                            }
                        }

                        break;

                    case 3:
                        // Restarts the timer that SelectPhrase measures its click delays from.
                        _started = _dateTime.Now;
                        break;

                    case 4:
                        // The replay button is clicked until ClickPic reports the press released,
                        // and only then does interaction 4 go on to choosing phrases; Replay's
                        // interaction 0 clears the flag again.
                        if (_replayDone)
                            SelectPhrase();
                        else
                        {
                            if (ClickPic(test_replayButton)) _replayDone = true;
                            
                        }
                        break;

					default:
						break;
					}
				}
	            catch (Exception ex)
	            {
	                _automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
	            }
		}

		[State(3)]
        public void Replay()
		{
			if (_automation.CheckToEndActivity()){ LetsGo(); return;}

			try
			{
                _currentInteraction = base.StateManager.Interaction;
                try
                {
				base.Replay();
                }
                catch(Exception ex)
                {
                    _automation.LogActivityError(ex, base.StateManager.State, base.StateManager.Interaction);
                }
				
				switch (_currentInteraction)
				{
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        // Cleared so that the next TestPhrase interaction 4 clicks replay again
                        // before choosing.
                        _replayDone = false;
                        break;

					default:
						break;

					case 4:
						SelectPhrase();
						break;
				}
			}
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
		}

		[State(4)]
        public void Incorrect()
		{
			if (_automation.CheckToEndActivity()){ LetsGo(); return;}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
                try
                {
	    		base.Incorrect();
                }
                catch(Exception ex)
                {
                    _automation.LogActivityError(ex, base.StateManager.State, base.StateManager.Interaction);
                }
				
				switch (_currentInteraction)
				{
				case 0:
                    _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
					if (correctAnswerExpected) 
					{
						_logger.Error("**AUTOMATION TEST FAILED** - In InCorrect State when trying to select the Correct answer!");
						_passed = false;
					}
					// Step 1 skips the phrase-button walk, and with _answerOneWrongAlready set the
					// retry chooses answer 0 and expects it to be correct. For example,
					// SelectOneQuickTest on DataSet 4 first picks index 2, lands here, then clicks
					// index 0 from interaction 3.
					_automation.State = 1;
					_answerOneWrongAlready = true;
					break;

				default:
					break;

				case 3:
					SelectPhrase();
					break;
				}
			}
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
		}
		
		[State(5)]
        public void Correct()
		{
			if (_automation.CheckToEndActivity()){ LetsGo(); return;}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
                try
                {
				base.Correct();
                }
                catch(Exception ex)
                {
                    _automation.LogActivityError(ex, base.StateManager.State, base.StateManager.Interaction);
                }
				
				switch (_currentInteraction)
				{
				case 0:
                    _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
					if (!correctAnswerExpected) 
					{
						_logger.Error("**AUTOMATION TEST FAILED** - In Correct State when trying to select an Incorrect answer!");
						_passed = false;
					}
					// Step 0 makes the next question start with the full phrase-button walk, and
					// the wrong-answer flag is cleared for that question.
					_automation.State = 0;
					_answerOneWrongAlready = false;
					break;

				default:
					break;
				}
			}
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
		}

		[State(6)]
        public void Finish()
		{
			if (_automation.CheckToEndActivity()){ LetsGo(); return;}
			
			try
			{
				_currentInteraction = base.StateManager.Interaction;
                try
                {
				base.Finish();
                }
                catch(Exception ex)
                {
                    _automation.LogActivityError(ex, base.StateManager.State, base.StateManager.Interaction);
                }

				
				switch (_currentInteraction)
				{
                    case 0:
                        _automation.VerifyFlow(base.StateManager.State, _currentInteraction);
                        break;

					case 5:
						
						// The result is posted only on the first pass through interaction 5, after
						// VerifyFlowAtEnd folds the flow check into _passed; any later pass calls
						// AutomationLetsGo instead.
						if (!_posted)
						{
							_passed = _automation.VerifyFlowAtEnd(_passed);
							_posted = true;
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
							_automation.PostFinalResult(_passed);
						}
						else
						{
							//Ensure we move on after this screen
							_automation.AutomationLetsGo(this);
						}
						break;

					default:
						break;
					
					}
			}
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
		}


        [State(-9999)]
        public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity()){ LetsGo(); return;}

            try
            {
                _currentInteraction = base.StateManager.Interaction;
                try
                {
                    base.RewardScreenState();
                }
                catch(Exception ex)
                {
                    _automation.LogActivityError(ex, base.StateManager.State, base.StateManager.Interaction);
                }
                
                switch (_currentInteraction)
                {
                    // Interaction 53 of the reward screen hands control back to the automation to
                    // move on.
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, base.StateManager.State, base.StateManager.Interaction);
            }
        }
		
		
		//////////////////////////////////
		//////////////////////////////////
		////////HELPER FUNCTIONS//////////
		//////////////////////////////////
		//////////////////////////////////

		private void SelectPhrase()
		{
			// A step advances only when a click completes, so one step spans several calls; values
			// of 3 and above do nothing.
			switch (_automation.State)
			{
			case 0:
				// Step 0 clicks buttons 0, 1 and 2 in order, each at least 750 milliseconds after
				// the previous release, then resets buttonIndex and moves to step 1.
				if (buttonIndex >= 3)
				{
					_automation.State++;
					buttonIndex = 0;
				}
				else
				{
					if ((_dateTime.Now - _started).TotalMilliseconds > 750) 
					{
						if (ClickPic(test_phraseButtons[buttonIndex])) buttonIndex++;
						
					}
				}
				break;
				
			case 1:
				// Index 0 is treated as the correct phrase. A first wrong pick uses index 2 for an
				// even DataSet and 1 for an odd one, so DataSet 7 picks 1; after one wrong answer
				// the retry uses 0.
				if (answerCorrect)
				{
					currentAnswer = 0;
					correctAnswerExpected = true;
				}
				else
				{
					if (!_answerOneWrongAlready)
					{
						if ((DataSet % 2) == 0)
							currentAnswer = 2;
						else
							currentAnswer = 1;
						correctAnswerExpected = false;
					}
					else
					{
						currentAnswer = 0;
						correctAnswerExpected = true;
					}
				}
				if ((_dateTime.Now - _started).TotalMilliseconds > 750) 
				{
					if (ClickPic(test_phraseButtons[currentAnswer])) 
					{
					    _logger.Info("                  ###############  Selecting Answer Index = (" + currentAnswer + "), Text = (" + test_phraseNames[currentAnswer].GetText() + ")  ##############");
						_automation.State++;
					}
				}
				break;
				
			case 2:
				// The check mark is clicked only once it is enabled and 500 milliseconds have
				// passed since the last click.
				if ((_dateTime.Now - _started).TotalMilliseconds > 500)
					if (test_checkMark.IsEnabled) 
						if (ClickPic(test_checkMark)) _automation.State++;
				break;
				
			}
		}

		/// <summary>
		/// A click takes two calls. The first starts a click on the sprite and returns false; a
		/// later call, once the controller reports the click in progress, releases the button,
		/// restarts the _started timer and returns true. Callers advance their state only on true.
		/// </summary>
		private bool ClickPic (ISprite IGraphic, bool centered = true)
		{
			if (!_automation.Controller.IsProcessingClick)
			{
                _automation.Controller.ClickOnSprite(IGraphic, centered);
				return false;
			}
			else
			{
				_automation.Controller.ReleaseMouseButton();
				_started = _dateTime.Now;
				return true;
			}
		}
		
		private void SetFlow()
		{
			// Keys are "state.interaction" strings, such as "5.0" for Correct's first interaction,
			// and each starts false. Only SelectOneQuickTest expects Incorrect ("4.0") here;
			// TestPattern adds "4.0" later when it plans a wrong answer.
			if (_automation.TestMode == TestModes.CorrectAnswersTest)
			{
				_automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);	//Introduction
				_automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);	//TestPhrase
				_automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);	//Replay
				_automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);	//Correct
				_automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);	//Finish
			}

            if (_automation.TestMode == TestModes.SelectOneQuickTest)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);	//Introduction
                _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);	//TestPhrase
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);	//Replay
                _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);	//Incorrect
                _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);	//Correct
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);	//Finish
            }

            if (_automation.TestMode == TestModes.TestPattern)
			{
				_automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);	//Introduction
				_automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);	//TestPhrase
				_automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);	//Replay
				_automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);	//Correct
				_automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);	//Finish
			}

		}
	}
}
