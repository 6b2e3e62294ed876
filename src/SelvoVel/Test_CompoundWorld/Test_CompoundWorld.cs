/*
 * Drives the compound-word activity with scripted input for automated testing. It subclasses
 * CompoundWorld and wraps each base state method in a [State(n)] handler: the handler lets the
 * base method run, then acts on particular StateManager.Interaction values by clicking words,
 * dragging the word divider, picking answers or releasing the mouse. The constructor hooks the
 * instance into IAutomation, and SetFlow registers which states each test mode expects to visit.
 * Counters shared across states (_incorrectCount, _randomNumber, _questionAnswerCount) set how
 * many wrong attempts come before a right one in each mode, so the handlers depend on being
 * entered in the activity's order. State14 ends the run by verifying the flow, then logging and
 * posting the result.
 */
using SelvoVel.CompoundWorld;
using ValneRex.Attributes;
using QuaviTix;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Factory;
using System.Collections.Generic;
using ValneRex.Sprites;
using System.Linq;
using ValneRex.Framework;

namespace SelvoVel.Test_CompoundWorld
{
    /// <summary>
    /// Marks the class as an automation activity test and lists the three modes it is declared for.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.TestClicks, true)]
    [AutomationMode(TestModes.Regression, true)]
    [AutomationMode(TestModes.FullCourse, true)]


    public class Test_CompoundWorld : CompoundWorld.CompoundWorld
    {
		#region Fields

		/// <summary>
		/// Holds no state of its own; both accessors go through _automation.EndTest.
		/// </summary>
		bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }
		/// <summary>
		/// Snapshot of StateManager.Interaction, taken at the start of each input handler once the
		/// end check has passed. It stays -1 until the first handler runs.
		/// </summary>
		int _currentInteraction = -1;
		/// <summary>
		/// Becomes true on the fourth pass through State14's closing sequence. After that, State14
		/// calls AutomationLetsGo instead of stepping.
		/// </summary>
		bool _posted = false;
		/// <summary>
		/// Running pass/fail result. It starts true and is replaced by the return of
		/// VerifyFlowAtEnd before it is logged and posted.
		/// </summary>
		bool _passed = true;
		readonly IAutomation _automation;
		readonly IAutomationDetector _automationDetector;
		readonly ILogger _logger;
		/// <summary>
		/// Letter offsets that MoveSlider adds to the first base word's length. 0 aims at the true
		/// split, -2 at two letters earlier and 2 at two letters later.
		/// </summary>
		const int _IncorrectPosition1 = -2, _IncorrectPosition2 = 2, _CorrectPosition = 0;
		/// <summary>
		/// Last screen point computed by GetCorrectWord or GetIncorrectWords; each call overwrites
		/// it.
		/// </summary>
		Point _wordlocation;
		/// <summary>
		/// Rebuilt from the current sentence text on every GetIncorrectWords call.
		/// </summary>
		List<string> _wordList;
		/// <summary>
		/// Drag endpoints set by MoveSlider. _start is passed by ref to WalkToPoint, so it moves
		/// toward _end across calls. MoveSlider must therefore run before the walk in State6 or
		/// State8.
		/// </summary>
		Point _start;
		Point _end;
		/// <summary>
		/// Wrong-word counter. State2 sets it to 1 after the first wrong click, State5 advances it,
		/// and it returns to 0 once the target word is clicked.
		/// </summary>
		int _incorrectCount = 0;
		/// <summary>
		/// Wrong answer buttons collected in State10. State12 reads indexes 1 and 2, so FullCourse
		/// needs at least three of the four boxes to be incorrect.
		/// </summary>
		List<IButtonSprite> _incorrect;
		/// <summary>
		/// Counts wrong meaning answers. State10 sets it to 1, State12 advances it, and it resets
		/// to 0 after the correct boxes are clicked.
		/// </summary>
		int _questionAnswerCount = 0;
		/// <summary>
		/// Regression step marker. At 0, the next word selection clicks a wrong word. At 1, the
		/// divider is next dragged to a wrong split. At 2, that drag is done. State12 resets it to
		/// 0 for the next question.
		/// </summary>
		int _randomNumber = 0;

		#endregion

		#region Constructors

		/// <summary>
		/// Stores the collaborators, registers this activity with the automation object, and builds
		/// the expected flow as the last step.
		/// </summary>
		public Test_CompoundWorld(ActivityDependencies dependencies, IAutomation auto, IProgressDotsFactory progressDotsFactory, ITickerTapeVisualizerFactory tickerTapeVisualizerFactory, IWordSplitterFactory wordSplitterFactory, IAutomationDetector automationDetector)
            : base(dependencies, progressDotsFactory, tickerTapeVisualizerFactory, wordSplitterFactory)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            // Starts at 0 because State14's closing switch begins at case 0 and uses this value as
            // its step counter.
            _automation.State = 0;
            SetFlow();
        }

        #endregion

        #region AutomationStates

        [State(10)]
        public void State1()
        {
            // Intro needs no input, so the base Intro method is handed to EmptyAutomationState
            // together with the current state and interaction.
            _automation.EmptyAutomationState(Intro, StateManager.State, StateManager.Interaction);
        }

		[State(20)]
		public void State2()
		{
            // Every input handler follows this pattern: end via LetsGo if the automation asks for
            // it, otherwise run the scripted steps. Inside, the base state runs in an inner try
            // whose failures are logged as activity errors. The outer try logs failures of the
            // scripted input as automation errors, so each kind is reported separately.
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Read before the base method runs, so the switch acts on the interaction at
                    // entry even if SelectCompoundWord advances it.
                    _currentInteraction = StateManager.Interaction;

                    try { SelectCompoundWord(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Outside GUI mode, the cloud sprite is given fixed dimensions before
                            // the flow is checked.
                            if(!_automationDetector.IsGUIMode)
                            {
								test_cloud.Width = 796;
								test_cloud.Height = 294;
							}
                               
                            // Interaction 0 of each state is where entry into that state is
                            // checked against the flow registered in SetFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

							break;
						// Interaction 5 picks a word. Wrong clicks use distractor index 3 from
						// GetIncorrectWords, and the counters set here decide what State5 does
						// next.
						case 5:
							//If TestClicks - SHOULD be correct. CHECK
							if (_automation.TestMode == TestModes.TestClicks)
							{
								_automation.Controller.ClickOnPoint(GetCorrectWord());
							}

							//If FullCourse - SHOULD be incorrect. CHECK
							if (_automation.TestMode == TestModes.FullCourse && _incorrectCount == 0)
							{
								// FullCourse clicks a wrong word only while _incorrectCount is 0,
								// that is, on the first attempt; State5 then handles the retries.
								_automation.Controller.ClickOnPoint(GetIncorrectWords(3));
                                _incorrectCount = 1;
							}

							//If Regression - SHOULD be incorrect/correct/incorrect. CHECK
							if (_automation.TestMode == TestModes.Regression)
							{
                                // Regression makes one wrong word click per question, guarded by
                                // _randomNumber, which State12 later resets to 0.
                                if(_randomNumber == 0)
                                {
									_automation.Controller.ClickOnPoint(GetIncorrectWords(3));
                                    _randomNumber = 1;
								}
							}

							//If questionAnswering - If Incorrect ContinueTE = False. CheckPhasePassFail() = False
							if (_automation.TestMode == TestModes.QuestionAnswering)
							{
								// The answer keyed by the target word decides between clicking the
								// target word and clicking a distractor.
								if (_automation.GetAnswer(test_targetWord))
									_automation.Controller.ClickOnPoint(GetCorrectWord());
								else
								{
									_automation.Controller.ClickOnPoint(GetIncorrectWords(3));
									_incorrectCount = 1;
								}
							}
							break;
						// Interaction 6 releases the press from interaction 5 if it is still being
						// processed.
						case 6:
							if (_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
            }
		}

		[State(30)]
		public void State3()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					// Interaction 1 clicks the checkmark sprite, and interaction 2 releases that
					// press.
					try { ClickCheckmark(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						case 1:
							_automation.Controller.ClickOnSprite(test_checkMark, true);
							break;
						case 2:
							if (_automation.Controller.IsProcessingClick)
							{
								_automation.Controller.ReleaseMouseButton();
							}
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

        [State(40)]
        public void State4()
        {
        	// Correct-selection feedback needs no input.
        	_automation.EmptyAutomationState(SelectCompoundWordCorrect, StateManager.State, StateManager.Interaction);
        }

		[State(50)]
		public void State5()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					try { SelectCompoundWordIncorrect(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							// On entry to the incorrect-word feedback, any press still held from
							// the wrong click in State2 is also released.
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if (_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							break;
						// Interaction 2 retries after a wrong word, and this first block runs in
						// every mode. FullCourse trace: State2 left _incorrectCount at 1, so the
						// first visit clicks distractor 2 and sets it to 2. The next visit clicks
						// the target word and resets it to 0.
						case 2:
							if (_incorrectCount == 1)
							{
								_automation.Controller.ClickOnPoint(GetIncorrectWords(2));
								_incorrectCount = 2;
							}
							else if (_incorrectCount == 2)
							{
								_automation.Controller.ClickOnPoint(GetCorrectWord());
								_incorrectCount = 0;
							}

							//If Regression - SHOULD be correct. CHECK
							if (_automation.TestMode == TestModes.Regression)
							{
								// Regression releases the earlier press and clicks the target word
								// on its one retry. It then adds the divider-incorrect key to the
								// flow; ContainsKey keeps the Add from repeating an existing key.
								if (_automation.Controller.IsProcessingClick)
									_automation.Controller.ReleaseMouseButton();

								_automation.Controller.ClickOnPoint(GetCorrectWord());
								_incorrectCount = 0;
								if(!_automation.Flow.ContainsKey(string.Format("{0}.0", DividerMovedIncorrectState))) _automation.Flow.Add(string.Format("{0}.0", DividerMovedIncorrectState), false);
							}

							//If questionAnswering - If Incorrect ContinueTE = False. CheckPhasePassFail() = False
							if(_automation.TestMode == TestModes.QuestionAnswering)
							{
								// Steps through distractors 2 and 3 before the target word, one
								// step per visit.
								if (_incorrectCount == 1)
								{
									_automation.Controller.ClickOnPoint(GetIncorrectWords(2));
									_incorrectCount = 2;
								}
								else if (_incorrectCount == 2)
								{
									_automation.Controller.ClickOnPoint(GetIncorrectWords(3));
									_incorrectCount = 3;
								}
								else if (_incorrectCount == 3)
								{
									_automation.Controller.ClickOnPoint(GetCorrectWord());
									_incorrectCount = 0;
								}

							}			
							break;
						case 3:
							// Interaction 3 releases the retry click.
							if (_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

		[State(60)]
		public void State6()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;
					try { DivideWord(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// Interaction 2 starts the divider drag. MoveSlider only presses on the
						// separator; interaction 3 walks the pointer to _end.
						case 2:
							
							if (!_automationDetector.IsGUIMode)
							{
								// Outside GUI mode, the word box and its first rectangle child get
								// fixed sizes. First throws if there is no IRectangleSprite child,
								// and the outer catch logs that.
								test_wordBox.Width = 688;
								test_wordBox.Height = 168;
								IRectangleSprite _box = (IRectangleSprite)this.test_wordBox.Children.First((ISprite x) => x is IRectangleSprite);
								_box.Width = 267;
								_box.Height = 74;
							}				

							//If TestClicks - The divider is automatically set to correct position. CHECK
							if (_automation.TestMode == TestModes.TestClicks)
							{
								MoveSlider(_CorrectPosition);
							}

							//If FullCourse - This is set to incorrect automatically. CHECK
							if (_automation.TestMode == TestModes.FullCourse)
							{
								MoveSlider(_IncorrectPosition1);
							}

							//If Regression - This is set to incorrect + random automatically. CHECK
							if (_automation.TestMode == TestModes.Regression)
							{
								// Regression drags to a wrong split only after State2 made its
								// wrong word click (_randomNumber is 1), then marks the drag as
								// done with 2.
								if (_randomNumber == 1)
								{
									MoveSlider(_IncorrectPosition1);
									_randomNumber = 2;
								}
							}

							//If questionAnswering - RandomQuestions will determine this. CHECK
							if (_automation.TestMode == TestModes.QuestionAnswering)
							{
								// The answer keyed "worddivider" chooses between the true split
								// and the first wrong offset.
								if(_automation.GetAnswer("worddivider"))
								{
									MoveSlider(_CorrectPosition);
								}
								else
								{
									MoveSlider(_IncorrectPosition1);
								}
							}
							break;
						case 3:
							// The held button is released only when WalkToPoint returns true, so
							// the drop happens at _end rather than partway along the walk.
							if (_automation.Controller.WalkToPoint(ref _start, _end))
							{
								if (_automation.Controller.IsProcessingClick)
									_automation.Controller.ReleaseMouseButton();
							}
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

		[State(70)]
		public void State7()
		{
			// Correct-divider feedback needs no input.
			_automation.EmptyAutomationState(DividerMovedCorrect, StateManager.State, StateManager.Interaction);
		}

		[State(80)]
		public void State8()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					try { DividerMovedIncorrect(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// Interaction 3 starts a second drag after a wrong split. FullCourse tries
						// the other wrong split, two letters past the true one; Regression drags
						// to the true split.
						case 3:
							//If FullCourse - set the divider to another incorrect position. CHECK
							if (_automation.TestMode == TestModes.FullCourse)
							{
								MoveSlider(_IncorrectPosition2);
								_randomNumber = 2;
							}

							//If Regression - divide the word correctly. CHECK
							if (_automation.TestMode == TestModes.Regression)
							{
								MoveSlider(_CorrectPosition);
							}

							break;
						case 4:
							// The walk and release run only while button 0 is held, which means a
							// MoveSlider press from interaction 3 is still active. In modes that
							// made no press, nothing happens here.
							if (_automation.Controller.IsMouseButtonPressed(0))
							{
								if (_automation.Controller.WalkToPoint(ref _start, _end))
								{
									if (_automation.Controller.IsProcessingClick)
										_automation.Controller.ReleaseMouseButton();
								}
							}
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

		[State(90)]
		public void State9()
		{
			// The word-divided state needs no input.
			_automation.EmptyAutomationState(WordDivided, StateManager.State, StateManager.Interaction);
		}

		[State(100)]
		public void State10()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					try { WhatDoesTheWordMean(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							if (_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							break;
						// Interaction 9 chooses among the four answer boxes using the isCorrect
						// flags read by GetAnswers.
						case 9:
							//If testclicks - Correct. CHECK
							if (_automation.TestMode == TestModes.TestClicks)
							{
								// Clicks every box flagged correct. GetAnswers is rebuilt for each
								// key the filter tests.
								foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
								{
									_automation.Controller.ClickOnSprite(answer, true);
								}
							}

							//If FullCourse - Wrong. CHECK
							if (_automation.TestMode == TestModes.FullCourse)
							{
								// Gathers every wrong box in the order GetAnswers enumerates them
								// and clicks the first; State12 clicks the others in turn.
								_incorrect = new List<IButtonSprite>();
								foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => !GetAnswers()[answer]))
								{
									_incorrect.Add(answer);
								}
								_automation.Controller.ClickOnSprite(_incorrect[0], true);
								_questionAnswerCount = 1;
							}

							//If Regression - Wrong. CHECK
							if (_automation.TestMode == TestModes.Regression)
							{
								// Regression clicks one wrong box only if no wrong meaning answer
								// has been given yet for this question.
								if (_questionAnswerCount == 0)
								{
									_incorrect = new List<IButtonSprite>();
									foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => !GetAnswers()[answer]))
									{
										_incorrect.Add(answer);
									}
									_automation.Controller.ClickOnSprite(_incorrect[0], true);
									_questionAnswerCount = 1;
								}
							}

							//If questionAnswering - If Incorrect ContinueTE = False. CheckPhasePassFail() = False. CHECK
							if (_automation.TestMode == TestModes.QuestionAnswering)
							{
								// The answer keyed "answer" chooses between the correct boxes and
								// the first wrong one.
								if (_automation.GetAnswer("answer"))
								{

									foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
									{
										_automation.Controller.ClickOnSprite(answer, true);
									}
								}
								else
								{
									_incorrect = new List<IButtonSprite>();
									foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => !GetAnswers()[answer]))
									{
										_incorrect.Add(answer);
									}
									_automation.Controller.ClickOnSprite(_incorrect[0], true);
									_questionAnswerCount = 1;
								}
							}
							break;
						case 10:
							// Interaction 10 releases the answer click.
							if (_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

		[State(110)]
		public void State11()
		{
			// Correct-meaning feedback needs no input.
			_automation.EmptyAutomationState(WhatDoesTheWordMeanCorrect, StateManager.State, StateManager.Interaction);
		}

		[State(120)]
		public void State12()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					try { WhatDoesTheWordMeanIncorrect(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// Interaction 5 answers again after a wrong meaning. FullCourse trace:
						// count 1 clicks _incorrect[1] and sets 2; count 2 clicks _incorrect[2]
						// and sets 3; count 3 clicks the correct boxes and resets to 0. So all
						// three wrong answers are tried before the right one.
						case 5:
							if (_automation.TestMode == TestModes.FullCourse)
							{
								if(_questionAnswerCount == 1)
								{
									_automation.Controller.ClickOnSprite(_incorrect[1], true);
									_questionAnswerCount = 2;
								}
								else if(_questionAnswerCount == 2)
								{
									_automation.Controller.ClickOnSprite(_incorrect[2], true);
									_questionAnswerCount = 3;
								}   
								else if(_questionAnswerCount == 3)
								{
									foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
									{
										_automation.Controller.ClickOnSprite(answer, true);
									}
									_questionAnswerCount = 0;
								}	
							}

                            // Regression gives the correct meaning on its one retry and resets
                            // both counters, so the next question again starts with a wrong word
                            // click in State2. _randomNumber is reset inside the loop, so the
                            // reset happens only if at least one box is flagged correct.
                            if (_automation.TestMode == TestModes.Regression)
                            {
                                if (_questionAnswerCount == 1)
                                {
                                    foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
                                    {
                                        _automation.Controller.ClickOnSprite(answer, true);
                                        _randomNumber = 0;
                                    }
                                    _questionAnswerCount = 0;
                                }
                            }

							// Same stepping as FullCourse, reached after a wrong answer chosen in
							// State10.
							if (_automation.TestMode == TestModes.QuestionAnswering)
							{
								if (_questionAnswerCount == 1)
								{
									_automation.Controller.ClickOnSprite(_incorrect[1], true);
									_questionAnswerCount = 2;
								}
								else if (_questionAnswerCount == 2)
								{
									_automation.Controller.ClickOnSprite(_incorrect[2], true);
									_questionAnswerCount = 3;
								}
								else if (_questionAnswerCount == 3)
								{
									foreach (IButtonSprite answer in GetAnswers().Keys.Where(answer => GetAnswers()[answer]))
									{
										_automation.Controller.ClickOnSprite(answer, true);
									}
									_questionAnswerCount = 0;
								}
							}
							break;
						case 6:
							// Interaction 6 releases the last answer click.
							if (_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

		[State(130)]
		public void State13()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					try { TargetIs(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						case 2:
							// Interaction 2 calls OnMoveOnButton directly instead of clicking a
							// sprite.
							OnMoveOnButton();
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

		[State(140)]
		public void State14()
		{
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{
					_currentInteraction = StateManager.Interaction;

					try { RunOff(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						// Interaction 3 finishes the test one step per call, using
						// _automation.State as the step counter: verify the flow, log the result
						// with mode and dataset, post it, then set _posted. Later calls pass
						// control to AutomationLetsGo.
						case 3:
							if (!_posted)
							{
								switch (_automation.State)
								{
									case 0:
										// The running result is passed in, and the return value
										// replaces it.
										_passed = _automation.VerifyFlowAtEnd(_passed);
										_automation.State++;
										break;
									case 1:
										_logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet, false);
										_automation.State++;
										break;
									case 2:
										_automation.PostFinalResult(_passed);
										_automation.State++;
										break;
									case 3:
										_posted = true;
										break;
								}

							}
							else
							_automation.AutomationLetsGo(this);
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
            
		}

        [State(-9999)]
        public void RewardScreenState()
        {
            if(_automation.CheckToEndActivity())
                LetsGo();
            else
            {
				try
				{ 
					_currentInteraction = StateManager.Interaction;

					try { base.RewardScreenState(); } catch (System.Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
					switch (_currentInteraction)
					{
						// On the reward screen, interaction 53 hands control to AutomationLetsGo.
						case 53:
							_automation.AutomationLetsGo(this);
							break;
					}
				}
				catch (System.Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}   
        }

        #endregion

        #region Utilities

        //Flow is set depending on the TestMode.
        private void SetFlow()
        {
            // Every mode expects the intro and run-off states. Keys are the state value followed
            // by ".0", the same form State5 checks with ContainsKey. Within each mode every key is
            // added once.
            _automation.Flow.Add(string.Format("{0}.0", IntroState), false);
            _automation.Flow.Add(string.Format("{0}.0", RunOffState), false);

            // TestClicks expects only the correct-answer path, so no incorrect-feedback state is
            // registered.
            if (_automation.TestMode == TestModes.TestClicks)
            {
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordState), false);
				_automation.Flow.Add(string.Format("{0}.0", ClickCheckmarkState), false);
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", DivideWordState), false);
				_automation.Flow.Add(string.Format("{0}.0", DividerMovedCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", WordDividedState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", TargetIsState), false);
			}

            if (_automation.TestMode == TestModes.FullCourse)
            {
                // FullCourse registers every state except DividerMovedCorrect, since its drags in
                // State6 and State8 both go to wrong splits.
                _automation.Flow.Add(string.Format("{0}.0", DivideWordState), false);
                _automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordState), false);              
				_automation.Flow.Add(string.Format("{0}.0", ClickCheckmarkState), false);
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordIncorrectState), false);
                _automation.Flow.Add(string.Format("{0}.0", DividerMovedIncorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanIncorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", WordDividedState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", TargetIsState), false);
            }

            if (_automation.TestMode == TestModes.Regression)
            {              
				// Regression registers both the correct and the incorrect feedback states, because
				// each question passes through a wrong attempt and then a right one.
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordState), false);
				_automation.Flow.Add(string.Format("{0}.0", ClickCheckmarkState), false);
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", SelectCompoundWordIncorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", DivideWordState), false);
				_automation.Flow.Add(string.Format("{0}.0", DividerMovedCorrectState), false);
                _automation.Flow.Add(string.Format("{0}.0", DividerMovedIncorrectState), false);
                _automation.Flow.Add(string.Format("{0}.0", WordDividedState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanCorrectState), false);
				_automation.Flow.Add(string.Format("{0}.0", TargetIsState), false);
				_automation.Flow.Add(string.Format("{0}.0", WhatDoesTheWordMeanIncorrectState), false);
            }
		}

		//Checks if the answers are correct or incorrect. Compares answers to this to check functionality as well. 
		private Dictionary<IButtonSprite, bool> GetAnswers()
		{
            // Reads the isCorrect variable of each of the four answer boxes. A missing key leaves
            // the out value null, and unboxing null to bool throws; the calling state's outer
            // catch logs that. A new dictionary is built on every call.
            object _answer1;
            test_answerBox1.Vars.TryGetValue("isCorrect", out _answer1);
            bool _answerBoxState1=(bool)_answer1;
            object _answer2;
            test_answerBox2.Vars.TryGetValue("isCorrect", out _answer2);
            bool _answerBoxState2 = (bool)_answer2;
			object _answer3;
			test_answerBox3.Vars.TryGetValue("isCorrect", out _answer3);
			bool _answerBoxState3 = (bool)_answer3;
			object _answer4;
			test_answerBox4.Vars.TryGetValue("isCorrect", out _answer4);
			bool _answerBoxState4 = (bool)_answer4;

			return new Dictionary<IButtonSprite, bool>
            {
                { test_answerBox1, _answerBoxState1 },
                { test_answerBox2, _answerBoxState2 },
                { test_answerBox3, _answerBoxState3 },
                { test_answerBox4, _answerBoxState4 }
            };
        }

        //Makes location where correct answer will be when _automation.Controller.ClickOnPoint is called.
        private Point GetCorrectWord()
        {
            // Takes the first rectangle GetTextRects returns for the target word and adds the text
            // sprite's screen offset to its centre, giving the screen point passed to
            // ClickOnPoint. An empty result throws on index 0.
            Rect[] _word = test_sentenceText.GetTextRects(test_targetWord, 1, 0, false);
            _wordlocation = new Point(_word[0].Center.X + test_sentenceText.ScreenX, _word[0].Center.Y + test_sentenceText.ScreenY);
            return _wordlocation;
        }

        //Makes location where incorrect answer will be when _automation.Controller.ClickOnPoint is called. Changing the distractor number will make different incorrect answers though they are all incorrect. 
        private Point GetIncorrectWords(int _distractorNum)
        {                    
			// Builds the distractors from the sentence: strip commas and periods, split on spaces,
			// tabs and newlines, then remove the first occurrence of the target word. Example: "We
			// saw a rainbow today." with target "rainbow" gives [We, saw, a, today], so distractor
			// 3 is "today" and 2 is "a". Other punctuation stays attached to its word, consecutive
			// separators leave empty entries, and an index past the end throws.
			string _wordBoxText = test_sentenceText.GetTextMeshText(false);
			var _puncRemoval = _wordBoxText.Replace(",", string.Empty);
			var _periodRemoval = _puncRemoval.Replace(".", string.Empty);
			string[] _words = _periodRemoval.Split(new char[] { ' ', '\t', '\n' });

            _wordList = new List<string>();
            foreach (var _word in _words)
            {
                _wordList.Add(_word);
            }

            _wordList.Remove(test_targetWord);
            _wordList.RemoveAll(item => item == null);
            // The chosen distractor is located and converted to screen coordinates the same way
            // GetCorrectWord handles the target.
            Rect[] _incorrectWord = test_sentenceText.GetTextRects(_wordList[_distractorNum], 1, 0, false);
            _wordlocation = new Point(_incorrectWord[0].Center.X + test_sentenceText.ScreenX, _incorrectWord[0].Center.Y + test_sentenceText.ScreenY);
            return _wordlocation;
        }

        //The slider is set to different locations in order to move a certain amount of letters over in order to set the divider correctly or incorrectly. 
        private void MoveSlider(int _number)
        {
            // _start is the centre of the separator handle.
            _start = new Point(test_divider.SeparatorLocation.X + (test_divider.SeparatorWidth / 2), test_divider.SeparatorLocation.Y + (test_divider.SeparatorHeight / 2));
            // num counts the letters up to the split. With first base word "sun" (length 3),
            // offset 0 gives num 3, so the index is 2 (n) and the drop is 80% across n. Offset -2
            // gives index 0 (s), and offset 2 gives index 4. num must stay between 1 and the
            // character count, or the index throws.
            int num = test_compoundWorldData.QuestionDatas[test_currentQuestionIndex].TargetBaseWord1.Length + _number;
            double _letter = test_divider.Characters[num - 1].Text.ScreenX + (test_divider.Characters[num - 1].Text.Width * 0.8);
            _end = new Point(_letter, test_divider.SeparatorLocation.Y + (test_divider.SeparatorHeight / 2));
            // Only the press happens here. The drag to _end and the release are done by
            // WalkToPoint in the following interaction.
            _automation.Controller.ClickOnPoint(_start);
        }
        #endregion
    }
}
