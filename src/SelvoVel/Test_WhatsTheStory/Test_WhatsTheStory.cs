/*
 * Runs an automated test of the story activity by subclassing it and acting on each tick of its
 * numbered states. Most state methods first run the matching base state logic, then script input
 * for chosen interaction numbers: glossary clicks, page turns, story map picks and dragging
 * answers into drop boxes. The constructor hands the instance to the automation service and builds
 * the expected state flow from test mode and dataset; interaction 0 of most states checks against
 * that flow, and states 11 and 12 post one final pass or fail. Progress lives in fields shared
 * across ticks, and the click helpers only report success on a later call, so callers poll them
 * every tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.WhatsTheStory;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Attributes;
using Lanvania.Automation;

using ValneRex.Primitives;
using QuaviTix;
using QuaviTix.Extensions;

namespace SelvoVel.Test_WhatsTheStory
{
	/// <summary>
	/// Marks the class for the automation harness; the mode attributes name Linear and Falicious,
	/// while SetFlow also builds a flow for Random mode.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Linear, true)]
	[AutomationMode(TestModes.Falicious, true)]
	public class Test_WhatsTheStory : WhatsTheStory.WhatsTheStory
	{
		/// <summary>
		/// Exclusive upper bound given to RandomHelper, so the coin flip yields 0 or 1.
		/// </summary>
		private const int TWO = 2;
		/// <summary>
		/// Compared with StateManager.State: in state 7 FindIncorrect uses the first distractor, in
		/// any other state the second.
		/// </summary>
		private const int SEVEN = 7;
		/// <summary>
		/// Compared with StateManager.State in FindAnswerToClick, so state 9 also searches for the
		/// correct answer outside Linear mode.
		/// </summary>
		private const int NINE = 9;
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
	
		/// <summary>
		/// Filled at interaction 17 of state 1 and indexed by the glossary and page scan in states
		/// 3 and 4, so it is null until that interaction has run.
		/// </summary>
		private List<String> _glossaryWords;
		/// <summary>
		/// Start of the drag; passed by ref to WalkToPoint, which moves it toward toPoint on each
		/// tick.
		/// </summary>
		private QuaviTix.Point fromPoint;
		private QuaviTix.Point toPoint;
		
		/// <summary>
		/// Baseline for the click delay in ClickPic and ClickWord; its default DateTime value makes
		/// the first delay check pass at once.
		/// </summary>
		private DateTime _startTime;
		private int _currentInteraction = -1;
		/// <summary>
		/// Milliseconds that must pass since _startTime before ClickPic will click.
		/// </summary>
		private int waitTime_PicClicks = 500;
		/// <summary>
		/// Milliseconds that must pass since _startTime before ClickWord will click.
		/// </summary>
		private int waitTime_Glossary = 2000;
		/// <summary>
		/// Cleared by any failing branch and never set back to true by this class; it is later
		/// passed through VerifyFlowAtEnd outside Random mode.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// Makes the final result post once; later ticks of the final interaction call
		/// AutomationLetsGo instead.
		/// </summary>
		private bool _posted = false;
		
		private readonly IDateTime _dateTime;
		
		private readonly Random _randomInt = new Random();
		/// <summary>
		/// Set and cleared by the glossary audio handlers; state 1 will not click the next word
		/// while it is true.
		/// </summary>
		private bool _audioPlaying = false;
		/// <summary>
		/// Drag flags: pressed once the source sprite is clicked, walk done once the pointer
		/// reaches the drop box and the button is released.
		/// </summary>
		private bool mousePressed = false;
		private bool mouseWalkDone = false;
		/// <summary>
		/// Stops the page scan from clicking the same glossary word again once ClickWord has
		/// reported success.
		/// </summary>
		private bool _clickWordDone = false;
		
		private int _glossaryIndex = 0;
		/// <summary>
		/// Page offset added to Test_Book.CurrentLeftPage: 0 scans the left page, 1 the right.
		/// </summary>
		private int _leftOrRightPage = 0;
		/// <summary>
		/// One of "setting", "characters", "problem" or "solution", chosen in state 6 and read by
		/// the answer setup in states 7 to 9.
		/// </summary>
		private string _questionType = "";
		private string correctAnswer = "";
		private string distractor1 = "";
		private string distractor2 = "";
		/// <summary>
		/// Answer button to drag, chosen by FindAnswerToClick; it keeps its old value if no button
		/// matches.
		/// </summary>
		private ISprite _spriteToClick = null;
		/// <summary>
		/// Drop box the answer is dragged onto, chosen by FindAnswerDropBox.
		/// </summary>
		private ISprite answerBoxToClick = null;

		/// <summary>
		/// _automation must be assigned before SetFlow, which reads its TestMode and Flow along
		/// with the base DataSet.
		/// </summary>
		public Test_WhatsTheStory(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies)
		{
			_dateTime = dateTime;
			_automation = auto;
			_logger = dependencies.Logger;
			
			_automation.SetupAutomation(this, true);
			SetFlow();
		}
		
		#region StateMethods
   		/// <summary>
   		/// Each tick: if the harness says to end, LetsGo is called; otherwise the base
   		/// IntroductionState runs inside its own try so its errors are logged as activity errors,
   		/// apart from the automation errors of the scripted steps below.
   		/// </summary>
   		[State(1)]
		public void State1()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							IntroductionState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	// Interaction 0 checks this state against the expected flow, except in Random
		        	// mode.
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            if (_automation.TestMode != TestModes.Random)
									_automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        // Word audio starting sets _audioPlaying and definition audio stopping
					        // clears it, so state 1 waits from the word through the end of its
					        // definition before the next click.
					        case 17:
					        	_glossaryWords = Test_Data.GetGlossaryWords();
					        	for(int i = 0; i < _glossaryWords.Count; i++)
					        		{
					        			Test_DictionaryOfWords[_glossaryWords[i]].WordAudio.Started += new AudioEventHandler(Glossary_AudioStarted);
					        			Test_DictionaryOfWords[_glossaryWords[i]].DefinitionAudio.Stopped += new AudioEventHandler(Glossary_AudioEnded);
					        		}
					            break;
					        
					        case 18:
								// The index only advances when ClickPic returns true, which takes
								// at least two polls: one to click and one to release after the
								// controller reports the click.
								if(!_audioPlaying && _glossaryIndex < _glossaryWords.Count)
					            {
					            	if (ClickPic(Test_DictionaryOfWords[_glossaryWords[_glossaryIndex]].Word))
					            		_glossaryIndex++;
					            }
					            break;

				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		/// <summary>
		/// Delegates this tick to the automation service with the base GlossaryWordsState and the
		/// current state and interaction.
		/// </summary>
		[State(2)]
		public void State2()
		{
			_automation.EmptyAutomationState(GlossaryWordsState, StateManager.State, StateManager.Interaction);
		}
		
		[State(3)]
		public void State3()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							ReadBookState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        // Interaction 0 also restarts the glossary scan at the first word.
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            _glossaryIndex = 0;
					            break;
					        case 2:
					            // The page scan starts on the left page.
					            _leftOrRightPage = 0;
					            break;
					        case 5:
					            // Stamping the time here makes the first glossary click wait the
					            // full waitTime_Glossary.
					            _startTime = _dateTime.Now;
					            break;
					        case 6:
					        	// One step of the glossary and page scan per tick; see
					        	// ClickGlossaryAndPageTurns.
					        	ClickGlossaryAndPageTurns();
					        	break;



				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(4)]
		public void State4()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							EndBookState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 3:
					            // Same timing and scan as state 3, without resetting the word
					            // index or page side.
					            _startTime = _dateTime.Now;
					            break;
					        case 4:
					        	ClickGlossaryAndPageTurns();
					            break;

				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(5)]
		public void State5()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							ShowGlossaryBoxState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 7:
					        	// Only a clickable close button is clicked; once ClickPic reports
					        	// success the time is stamped again, so the next glossary click is
					        	// delayed from the close.
					        	if(Test_GlossaryBox.GlossaryGraphics.CloseGlossaryButton.IsClickable)
					        		{
					        			if(ClickPic(Test_GlossaryBox.GlossaryGraphics.CloseGlossaryButton))
					        				_startTime = _dateTime.Now;
					        		}
					            break;
				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		
		[State(6)]
		public void State6()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							StoryMapState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 2:
					            break;
					        case 5:
					            // Picks the first clickable part in the fixed order setting,
					            // characters, problem, solution and records its type for the
					            // answer states; if none is clickable the test is marked failed.
					            if(Test_SettingGraphic.IsClickable)
					            	{
					            		_questionType = "setting";
					            		ClickPic(Test_SettingGraphic);
					            	}
					            else if(Test_CharactersGraphic.IsClickable)
					            	{
					            		_questionType = "characters";
					            		ClickPic(Test_CharactersGraphic);
					            	}
								else if(Test_ProblemGraphic.IsClickable)
					            	{
					            		_questionType = "problem";
					            		ClickPic(Test_ProblemGraphic);
					            	}
					            else if(Test_SolutionGraphic.IsClickable)
					            	{
					            		_questionType = "solution";
					            		ClickPic(Test_SolutionGraphic);
					            	}
					            else
					            	{
					            		_passed = false;
					            		_logger.Error("None of the story maps parts were clickable. Failing test.");
					            	}
					            break;
					        case 1:
					        	break;

				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(7)]
		public void State7()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							MultipleChoiceState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        // Order matters: SetupBeforeNextAnswer loads the answer strings that
					        // FindAnswerToClick compares against, and resets the drag flags so
					        // WalkSprite starts a new drag.
					        case 2:
					            SetupBeforeNextAnswer(_questionType, ref correctAnswer, ref distractor1, 
					            					  ref distractor2, ref mousePressed, ref mouseWalkDone);
					            FindAnswerToClick(ref _spriteToClick);
					            FindAnswerDropBox(ref answerBoxToClick, _questionType);
					            break;
					            
					        case 3:
					        	// Called once per tick until the drag finishes; see WalkSprite.
					        	WalkSprite(_spriteToClick, ref mousePressed, ref mouseWalkDone, ref answerBoxToClick);
					            break;

				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(8)]
		public void State8()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							FirstIncorrectState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 3:
					            // Same answer setup and drag as state 7, one interaction later;
					            // FindIncorrect uses the second distractor here.
					            SetupBeforeNextAnswer(_questionType, ref correctAnswer, ref distractor1, 
					            					  ref distractor2, ref mousePressed, ref mouseWalkDone);
					            FindAnswerToClick(ref _spriteToClick);
					            FindAnswerDropBox(ref answerBoxToClick, _questionType);
					            break;
					        case 4:
					            WalkSprite(_spriteToClick, ref mousePressed, ref mouseWalkDone, ref answerBoxToClick);
					            break;

				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(9)]
		public void State9()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							SecondIncorrectState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 3:
					            // Same setup and drag as state 8; FindAnswerToClick also searches
					            // for the correct answer in this state.
					            SetupBeforeNextAnswer(_questionType, ref correctAnswer, ref distractor1, 
					            					  ref distractor2, ref mousePressed, ref mouseWalkDone);
					            FindAnswerToClick(ref _spriteToClick);
					            FindAnswerDropBox(ref answerBoxToClick, _questionType);
					            break;
					        case 4:
					            WalkSprite(_spriteToClick, ref mousePressed, ref mouseWalkDone, ref answerBoxToClick);
					            break;

				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(10)]
		public void State10()
		{
			// Delegates this tick to the automation service with the base CorrectChoiceState.
			_automation.EmptyAutomationState(CorrectChoiceState, StateManager.State, StateManager.Interaction);
		}
		
		[State(11)]
		public void State11()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							OddDatasetFinaleState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
								if(_automation.TestMode != TestModes.Random)
									_automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 6: //setup final pass/fail pass variable. 
					        	if(!_posted)
					        		{
					        			// In Random mode the flow is not checked at the end, so
					        			// the posted result reflects only the failures flagged
					        			// during the run.
					        			if(_automation.TestMode != TestModes.Random)
					        				{
					        					_passed = _automation.VerifyFlowAtEnd(_passed);
					        				}
					        			_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
					        			_posted = true;
					        			_automation.PostFinalResult(_passed);
					        		}
					        	else
					            	_automation.AutomationLetsGo(this);
					            break;
				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		
		[State(12)]
		public void State12()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
        	try
        		{
					_currentInteraction = StateManager.Interaction;
					try
						{	
							EvenDatasetFinaleState();
						}
					catch (Exception e)
						{
    						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
						}
	
		        	switch(_currentInteraction)
		        		{
					        case 0:
					            _automation.VerifyFlow(StateManager.State, _currentInteraction);
					            break;
					        case 5: //setup final pass/fail pass variable. 
					        	if(!_posted)
					        		{
					        			// Unlike state 11, this state checks the flow at the end
					        			// in every mode.
					        			_passed = _automation.VerifyFlowAtEnd(_passed);
					        			_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet, false);
					        			_posted = true;
					        			_automation.PostFinalResult(_passed);
					        		}
					        	else
					            	_automation.AutomationLetsGo(this);
					            break;
				    	}
					}
   				catch (Exception e)
    				{
    					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
    				}
		        }
		}
		#endregion

		
		#region automationHelpers
		/// <summary>
		/// Random.Next treats min as inclusive and max as exclusive, so RandomHelper(_randomInt,
		/// TWO) returns 0 or 1.
		/// </summary>
		private int RandomHelper(Random range, int max, int min=0)
		{
			return range.Next(min, max);
		}
		
		/// <summary>
		/// Clicks picture. 
		/// </summary>
		/// <returns>True if click done, False if sprite is processing click</returns>
		private bool ClickPic(ISprite IGraphic, bool centered=true)
		{
			if((_dateTime.Now - _startTime).TotalMilliseconds > waitTime_PicClicks)
				{
					if(!_automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ClickOnSprite(IGraphic, centered);
							return false;
						}
					else
						{
							_automation.Controller.ReleaseMouseButton(0, true);
							_startTime = _dateTime.Now;
							return true;
						}
				}
			else
				return false;
		}
		
		private void FindAnswerToClick(ref ISprite spriteToClick)
		{
    		// Linear mode, and state 9 in any mode, search for the correct answer first.
    		if(_automation.TestMode == TestModes.Linear || StateManager.State == NINE)
    			{
    				FindCorrect(ref spriteToClick);
    			}
    		
			// Falicious mode then runs FindIncorrect, which replaces the choice whenever a
			// clickable button matches the distractor; Random mode picks correct or incorrect on a
			// coin flip.
			if(_automation.TestMode == TestModes.Falicious)
				FindIncorrect(ref spriteToClick);
			else if(_automation.TestMode == TestModes.Random)
				{
					if(RandomHelper(_randomInt, TWO) == 0)
						FindCorrect(ref spriteToClick);
					else
						FindIncorrect(ref spriteToClick);
				}
		}
		
		/// <summary>
		/// Takes the first clickable button whose text equals correctAnswer exactly; with no match
		/// the ref argument is left unchanged.
		/// </summary>
		private void FindCorrect(ref ISprite sprite_to_click)
		{
			foreach(StoryMapButton button in Test_Buttons)
				{
					//Relying on initial text being the same as the full answers.
					if(button.IText.GetText() == correctAnswer && button.Button.IsClickable)
						{
							sprite_to_click = button.Button;
							break;
						}
				}
		}
		
		/// <summary>
		/// Same search as FindCorrect, but against the first distractor in state 7 and the second
		/// distractor in every other state.
		/// </summary>
		private void FindIncorrect(ref ISprite sprite_to_click)
		{
			string incorrectAnswer = "";
    		if(StateManager.State == SEVEN)
    			incorrectAnswer = distractor1;
    		else
    			incorrectAnswer = distractor2;
    			
    		foreach(StoryMapButton button in Test_Buttons)
				{
					//Relying on initial text being the same as the full answers.
					if(button.IText.GetText() == incorrectAnswer && button.Button.IsClickable)
						{
							sprite_to_click = button.Button;
							break;
						}
				}
		}
		
		/// <summary>
		/// First call (neither flag set): records the centres of the answer and drop box, using
		/// integer division of width and height, and clicks on the answer. Later calls walk the
		/// pointer from fromPoint toward toPoint with a step argument of 10 until WalkToPoint
		/// returns true, then release the button. Once done, calls do nothing until
		/// SetupBeforeNextAnswer clears the flags. Example: ScreenX 100, Width 51 gives centre x
		/// 125.
		/// </summary>
		private void WalkSprite(ISprite spriteToWalk, ref bool _mousePressed, ref bool _mouseWalkDone, ref ISprite _answerBoxToClick)
		{
			if(!_mousePressed && !_mouseWalkDone)
				{
					fromPoint = new QuaviTix.Point(spriteToWalk.ScreenX + (spriteToWalk.Width/2), spriteToWalk.ScreenY + (spriteToWalk.Height/2));
					toPoint = new QuaviTix.Point(_answerBoxToClick.ScreenX + (_answerBoxToClick.Width/2), _answerBoxToClick.ScreenY + (_answerBoxToClick.Height/2));
				
					_automation.Controller.ClickOnSprite(spriteToWalk);
					_mousePressed = true;
				}
			else if(_mousePressed && !_mouseWalkDone)
				{
					if(_automation.Controller.WalkToPoint(ref fromPoint, toPoint, 10, true))
						{
							_mouseWalkDone = true;
							_automation.Controller.ReleaseMouseButton(0, true);
						}
				}
		}
		
		private void FindAnswerDropBox(ref ISprite _answerBox, string _questionType)
		{
			// Maps the question type to a short code; an unknown type returns "", and since every
			// string contains "", the first graphic is then chosen.
			string setupForQuestionDropZones = SetupForQuestionDropZones(_questionType);
			
			foreach(IGraphic dropBox in Test_StoryMapDetailGraphics)
				{
					// Substring match on the media name; the first matching graphic wins and a
					// miss leaves the ref argument unchanged.
					if(dropBox.MediaName.Contains(setupForQuestionDropZones))
						{
							_answerBox = dropBox;
							break;
						}
				}
		}
		
		/// <summary>
		/// Clears both drag flags and loads the correct text and two distractors for the question
		/// type; an unknown type empties all three strings and fails the test.
		/// </summary>
		private void SetupBeforeNextAnswer(string _questionType, ref string _correct, ref string _distractor1, ref string _distractor2, ref bool _mousePressed, ref bool _mouseWalkDone)
		{
			_mousePressed = false;
			_mouseWalkDone = false;
			
			if(_questionType == "setting")
				{
					_correct = Test_Data.GetSettingCorrectText();
					_distractor1 = Test_Data.GetSettingDistractor1();
					_distractor2 = Test_Data.GetSettingDistractor2();
				}
			else if(_questionType == "problem")
				{
					_correct = Test_Data.GetProblemCorrectText();
					_distractor1 = Test_Data.GetProblemDistractor1();
					_distractor2 = Test_Data.GetProblemDistractor2();	
				}
			else if(_questionType == "solution")
				{
					_correct = Test_Data.GetSolutionCorrectText();
					_distractor1 = Test_Data.GetSolutionDistractor1();
					_distractor2 = Test_Data.GetSolutionDistractor2();
				}
			else if(_questionType == "characters")
				{
					_correct = Test_Data.GetCharacterCorrectText();
					_distractor1 = Test_Data.GetCharacterDistractor1();
					_distractor2 = Test_Data.GetCharacterDistractor2();
				}
			else
				{
					_correct = "";
					_distractor1 = "";
					_distractor2 = "";
					_passed = false;
					_logger.Error("Couldn't find correct answer in data");
				}
		}
		
		/// <summary>
		/// Returns the code that FindAnswerDropBox looks for in drop box media names; an unknown
		/// type fails the test and returns "".
		/// </summary>
		private string SetupForQuestionDropZones(string _questionType)
		{
			if(_questionType == "setting")
				{
					return "set";
				}
			else if(_questionType == "problem")
				{	
					return "prob";
				}
			else if(_questionType == "solution")
				{
					return "sol";
				}
			else if(_questionType == "characters")
				{
					return "char";
				}
			else
				{
					_passed = false;
					_logger.Error("Wasn't able to find one of the given question types in SetupForQuestionDropZones()");	
					return "";
				}
		}
		
		/// <summary>
		/// Same polled handshake as ClickPic, using waitTime_Glossary. The click point is the
		/// centre of the first rectangle from GetTextRects, offset by the text box's screen
		/// position; the word's start index is found in the text with its HTML formatting stripped.
		/// </summary>
		private bool ClickWord(IText text, string word)
		{
			if((_dateTime.Now - _startTime).TotalMilliseconds > waitTime_Glossary)
				{
					if(!_automation.Controller.IsProcessingClick)
						{
							int wordStart = text.GetText().StripHtmlFormatting().IndexOf(word);
							QuaviTix.Rect[] letters = text.GetTextRects(word, 1, wordStart);
							QuaviTix.Point clickPoint = new QuaviTix.Point(text.ScreenX + letters[0].Center.X, text.ScreenY + letters[0].Center.Y);	
					
							_automation.Controller.ClickOnPoint(clickPoint);
							return false;
						}
					else
						{
							_startTime = _dateTime.Now;
							_automation.Controller.ReleaseMouseButton(0, true);
							return true;
						}
				}
			else
				return false;
		}
		
		/// <summary>
		/// Does one step per tick on the first text box of the page in view. If the current word is
		/// in the text, bolded and not yet clicked, it clicks it. Otherwise it moves to the next
		/// word; after the last word it switches from left to right page, and after the right page
		/// it turns the page with the nav bar button or, failing that, the page curl. Example: with
		/// 3 words the index runs 0, 1, 2, and at index 2 the page side changes.
		/// </summary>
		private void ClickGlossaryAndPageTurns()
		{
			IText textBox =Test_Book.Pages[Test_Book.CurrentLeftPage + _leftOrRightPage].TextBoxes[0];
			
			// After a successful click _clickWordDone is true, so the next tick falls through to
			// advancing the index.
			if(textBox.GetText().Contains(_glossaryWords[_glossaryIndex]) && textBox.IsBolded(_glossaryWords[_glossaryIndex], 1, true) && !_clickWordDone)
				{
					//clicking done in next state
					if(ClickWord(textBox, _glossaryWords[_glossaryIndex]))
						{
							_clickWordDone = true;
						}
				}
			else if(_glossaryIndex < _glossaryWords.Count - 1)
				{
					_glossaryIndex++;
					_clickWordDone = false;
				}
			else
				{
					// Only switching to the right page and turning with the page curl reset the
					// index and the page side.
					if(_leftOrRightPage == 0)
						{
							_leftOrRightPage = 1;
							_glossaryIndex = 0;
							_clickWordDone = false;
						}
					else
						{
							if (NavBar.IsButtonEnabled(ValneRex.Enum.NavBarButton.NextPage))
								OnMoveOnButton();
							else if (ClickPic(Test_PageCurl))
								{
									_leftOrRightPage = 0;
									_glossaryIndex = 0;
									_clickWordDone = false;
								}
						}
				}
		}

		/// <summary>
		/// Fills the expected flow with "state.0" strings, for example string.Format("{0}.0", 10)
		/// gives "10.0". Linear lists states 1 to 7, 10 and 11, plus 12 for even datasets;
		/// Falicious adds 8 and 9; dataset 9 omits state 5 in both modes. Random lists all twelve,
		/// passing false only for state 6.
		/// </summary>
		private void SetFlow()
		{
			if(_automation.TestMode == TestModes.Linear)
				{
					if(DataSet%2 == 0)
						{
							_automation.Flow.Add(string.Format("{0}.0", 1));
							_automation.Flow.Add(string.Format("{0}.0", 2));
							_automation.Flow.Add(string.Format("{0}.0", 3));
							_automation.Flow.Add(string.Format("{0}.0", 4));
							_automation.Flow.Add(string.Format("{0}.0", 5));
							_automation.Flow.Add(string.Format("{0}.0", 6));
							_automation.Flow.Add(string.Format("{0}.0", 7));
							_automation.Flow.Add(string.Format("{0}.0", 10));
							_automation.Flow.Add(string.Format("{0}.0", 11));
							_automation.Flow.Add(string.Format("{0}.0", 12));
						}
					else
						{
							if(DataSet == 9)
								{
									_automation.Flow.Add(string.Format("{0}.0", 1));
									_automation.Flow.Add(string.Format("{0}.0", 2));
									_automation.Flow.Add(string.Format("{0}.0", 3));
									_automation.Flow.Add(string.Format("{0}.0", 4));
									_automation.Flow.Add(string.Format("{0}.0", 6));
									_automation.Flow.Add(string.Format("{0}.0", 7));
									_automation.Flow.Add(string.Format("{0}.0", 10));
									_automation.Flow.Add(string.Format("{0}.0", 11));
								}
							else
								{
									_automation.Flow.Add(string.Format("{0}.0", 1));
									_automation.Flow.Add(string.Format("{0}.0", 2));
									_automation.Flow.Add(string.Format("{0}.0", 3));
									_automation.Flow.Add(string.Format("{0}.0", 4));
									_automation.Flow.Add(string.Format("{0}.0", 5));
									_automation.Flow.Add(string.Format("{0}.0", 6));
									_automation.Flow.Add(string.Format("{0}.0", 7));
									_automation.Flow.Add(string.Format("{0}.0", 10));
									_automation.Flow.Add(string.Format("{0}.0", 11));
								}
						}
				}
			
			if(_automation.TestMode == TestModes.Falicious)
				{
					if(DataSet%2 == 1)
						{
							if(DataSet == 9)
								{
									_automation.Flow.Add(string.Format("{0}.0", 1));
									_automation.Flow.Add(string.Format("{0}.0", 2));
									_automation.Flow.Add(string.Format("{0}.0", 3));
									_automation.Flow.Add(string.Format("{0}.0", 4));
									_automation.Flow.Add(string.Format("{0}.0", 6));
									_automation.Flow.Add(string.Format("{0}.0", 7));
									_automation.Flow.Add(string.Format("{0}.0", 8));
									_automation.Flow.Add(string.Format("{0}.0", 9));
									_automation.Flow.Add(string.Format("{0}.0", 10));
									_automation.Flow.Add(string.Format("{0}.0", 11));
								}
							else
								{
									_automation.Flow.Add(string.Format("{0}.0", 1));
									_automation.Flow.Add(string.Format("{0}.0", 2));
									_automation.Flow.Add(string.Format("{0}.0", 3));
									_automation.Flow.Add(string.Format("{0}.0", 4));
									_automation.Flow.Add(string.Format("{0}.0", 5));
									_automation.Flow.Add(string.Format("{0}.0", 6));
									_automation.Flow.Add(string.Format("{0}.0", 7));
									_automation.Flow.Add(string.Format("{0}.0", 8));
									_automation.Flow.Add(string.Format("{0}.0", 9));
									_automation.Flow.Add(string.Format("{0}.0", 10));
									_automation.Flow.Add(string.Format("{0}.0", 11));
								}
						}
					else
						{
							_automation.Flow.Add(string.Format("{0}.0", 1));
							_automation.Flow.Add(string.Format("{0}.0", 2));
							_automation.Flow.Add(string.Format("{0}.0", 3));
							_automation.Flow.Add(string.Format("{0}.0", 4));
							_automation.Flow.Add(string.Format("{0}.0", 5));
							_automation.Flow.Add(string.Format("{0}.0", 6));
							_automation.Flow.Add(string.Format("{0}.0", 7));
							_automation.Flow.Add(string.Format("{0}.0", 8));
							_automation.Flow.Add(string.Format("{0}.0", 9));
							_automation.Flow.Add(string.Format("{0}.0", 10));
							_automation.Flow.Add(string.Format("{0}.0", 11));
							_automation.Flow.Add(string.Format("{0}.0", 12));
						}
				}
			
			if(_automation.TestMode == TestModes.Random)
				{
						_automation.Flow.Add(string.Format("{0}.0", 1), true);
						_automation.Flow.Add(string.Format("{0}.0", 2), true);
						_automation.Flow.Add(string.Format("{0}.0", 3), true);
						_automation.Flow.Add(string.Format("{0}.0", 4), true);
						_automation.Flow.Add(string.Format("{0}.0", 5), true);
						_automation.Flow.Add(string.Format("{0}.0", 6), false); //action choiceSelection
						_automation.Flow.Add(string.Format("{0}.0", 7), true);
						_automation.Flow.Add(string.Format("{0}.0", 8), true);
						_automation.Flow.Add(string.Format("{0}.0", 9), true);
						_automation.Flow.Add(string.Format("{0}.0", 10), true);
						_automation.Flow.Add(string.Format("{0}.0", 11), true);
						_automation.Flow.Add(string.Format("{0}.0", 12), true);
				}
		}
		
		#region glossary_sounds
		/// <summary>
		/// Subscribed to every glossary word's audio start in state 1; blocks further glossary
		/// clicks there.
		/// </summary>
		private void Glossary_AudioStarted(object sender, AudioEventArgs e)
		{
			_audioPlaying = true;
		}
		/// <summary>
		/// Subscribed to every glossary definition's audio stop; lets state 1 click the next word.
		/// </summary>
		private void Glossary_AudioEnded(object sender, AudioEventArgs e)
		{
			_audioPlaying = false;
		}
		#endregion
		#endregion
	}
}
