using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using SelvoVel;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

using UnityEngine;
using SelvoVel.SilabasPracticaAvanzada;


namespace SelvoVel.Test_SilabasPracticaAvanzada
{	
	[AutomationActivityTest()]
	[AutomationMode(TestModes.VideoExtraction, 1, true)] //pattern 1  (all random patterns)
	[AutomationMode(TestModes.DataCollection, 1, false)]
	[AutomationMode(TestModes.ForVideoSplitting, Language.Spanish, true)]
	[AutomationMode(TestModes.ForVisualMocks, Language.Spanish, true)]
	[AutomationMode(TestModes.GenerateTTSFiles, false)]
	public class Test_SilabasPracticaAvanzada : SelvoVel.SilabasPracticaAvanzada.SilabasPracticaAvanzada
	{
		private IAutomation _automation;
		private readonly IAutomationDetector _automationDetector;
		private ILogger _logger;
		
		private string 			_imageName;
		private DateTime        _startTime;
		private IDateTime       _dateTime;
		
		private Boolean posted = false;
		/// <summary>
		/// This is -1 until the first state handler reads the interaction.
		/// </summary>
		private int _currentInteraction = -1;
		private string _imageBeingCompared = string.Empty;
		
		/// <summary>
		/// This starts true and is set false only by a wrong state, a failed image compare, or the
		/// flow check at the end.
		/// </summary>
		private Boolean _passed = true;
		private Boolean _correctAnswerExpected = true;
		/// <summary>
		/// This holds the index from FindCorrectTile, or -1 when no tile matched, and is used in
		/// the failure message in State 6.
		/// </summary>
		private int _currentSelectedTile = 0;
		
		/// <summary>
		/// This counts up to 2 and is used only in data collection mode.
		/// </summary>
		private int _correctSoundCount = 0;
		
		public Test_SilabasPracticaAvanzada(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, IDateTime dateTime) : base(dependencies)
		{
			_automation = auto;
			_automationDetector = automationDetector;
			_logger = dependencies.Logger;
			_dateTime = dateTime;				

			// This is the first value of the end-state timer; End_State sets it again at
			// interaction 1 before it is used.
			_startTime = _dateTime.Now;

			//tell ids which activity we're going to test
			_automation.SetupAutomation(this);
					
			//nudge to initial state
			_automation.State = 0;
			
			SetFlow();
		}
		
		[State(1)]
		public void IntroPart1_State(){
		
			// When the automation asks for the activity to end, the base state is skipped and
			// control goes back to the launcher.
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					// Product exceptions are caught on their own, so the failure is posted and
					// then the flow check below still runs for this interaction.
					try
					{
						base.IntroPart1_State();
					}
					catch (Exception e)
					{
						// Format indices are in a different order: {0} is the message, {1} the
						// state and {2} the interaction.
						_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
						_logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
					}
					
					switch (_currentInteraction)
					{
						case 0:
						{
		
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0
	
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					// {3} is the automation's own step counter, not the lesson state, and it comes
					// after the message in the argument list.
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end IntroPart1_State
		
		[State(2)]
		public void IntroPart2_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.IntroPart2_State();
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
						{
		
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0
	
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end IntroPart2_State
		
		[State(3)]
		public void LightUpPart1_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.LightUpPart1_State();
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
						{
		
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0
	
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end LightUpPart1_State
		
		[State(4)]
		public void Listen_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.Listen_State();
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
						{
		
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0
	
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end Listen_State
		
		[State(5)]
		public void Play_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.Play_State();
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
						{
						
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0
						
						case 2:
						{
							// A click started on an earlier pass of interaction 2 is finished
							// first; a new answer is chosen only once no click is in progress.
							if(_automation.Controller.IsProcessingClick)
								_automation.Controller.ReleaseMouseButton();
							else
							{
								// This is reset on every pass, so a wrong-answer choice never
								// carries over into the next round.
								_correctAnswerExpected = true;
								string  _colorPicked = "Red";
									
								// NEW LOGIC HERE TO SET WHETHER THE ANSWER WE WILL CHOOSE IS RIGHT OR WENT - depending on the settings of the group we can just pick correct answer and be done
								if(_automation.TestMode == TestModes.ForVisualMocks || _automation.TestMode == TestModes.VideoExtraction || (_automation.TestMode == TestModes.DataCollection && _correctSoundCount >= 2))
									_correctAnswerExpected = false;
								
								// this will effectively mean the for the first 2 failing soundsets
								// DataCollection - doesnt know until the answer is given as its a sound pattern not just a visual so we run 4 random but add a 2nd layer of protection in
								if(_automation.TestMode == TestModes.DataCollection)
								{
									// The counter stops at 2, and Incorrect_State resets it to 0
									// in data collection, so each wrong answer is followed by two
									// more rounds before the next wrong one.
									if(_correctSoundCount < 2)
										_correctSoundCount++;
								}
								
								// FindCorrectTile returns -1 when no tile text matches the
								// expected syllable; no case handles -1, so nothing is clicked and
								// only the log line below runs.
								switch(_currentSelectedTile = FindCorrectTile())
								{
									// A wrong answer is always the tile after the correct one
									// (0→Yellow, 1→Blue, 2→Green, 3→Red), so a wrong pick never
									// lands on the correct tile.
									case 0:
									{
										
										if(_correctAnswerExpected)
										{
											_colorPicked = "Red";
											
											_automation.Controller.ClickOnSprite(test_redButton);
											
										}
										else
										{
											_colorPicked = "Yellow";	
											
											_automation.Controller.ClickOnSprite(test_yellowButton);

										}
									}
									break;
									
									case 1:
									{
										if(_correctAnswerExpected)
										{
											_colorPicked = "Yellow";	
											_automation.Controller.ClickOnSprite(test_yellowButton);
											
										}
										else
										{
											_colorPicked = "Blue";	
											_automation.Controller.ClickOnSprite(test_blueButton);
										}
									}
									break;
									
									case 2:
									{
										if(_correctAnswerExpected)
										{
											_colorPicked = "Blue";
											
											_automation.Controller.ClickOnSprite(test_blueButton);
											
										}
										else
										{
											// demo table we need to be Red, as we don't have 4 colors there
											if(DataSet != 5)
											{
												_colorPicked = "Green";
												
												_automation.Controller.ClickOnSprite(test_greenButton);
											}
											else
											{
												_colorPicked = "Red";
												
												_automation.Controller.ClickOnSprite(test_redButton);
											}											
										}
									}
									break;
									
									case 3:
									{
										if(_correctAnswerExpected)
										{
											_colorPicked = "Green";
											
											_automation.Controller.ClickOnSprite(test_greenButton);
											
										}
										else
										{
											_colorPicked = "Red";
											
											
											_automation.Controller.ClickOnSprite(test_redButton);
											
										}
									}
									break;
								}
								
								// The syllable is read with test_clickCount again; this depends on
								// the click above not having moved the count on yet in this pass.
								_logger.Info(string.Format("@@@@@@@  Pattern = ({0}), Color Picked = ({1}), Sylable = ({2}), TestMode = ({3})  @@@@@@@", test_pattern, _colorPicked, test_patternList[test_pattern][test_clickCount], _automation.TestMode), false);
							}
							break;
						} // case 2
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end Play_State
		
		
		[State(6)]
		public void Incorrect_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.Incorrect_State();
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
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							// only when expecting the correct answer is this an error
							if(_correctAnswerExpected)
							{
								_logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Incorrect Answer State 6 when Correct answer was expected for current selected Tile - ({0})", _currentSelectedTile));
								_passed = false;
							}
							
							// A wrong answer in data collection resets the count, so the next two
							// rounds are answered correctly before another wrong one.
							if(_automation.TestMode == TestModes.DataCollection)
								_correctSoundCount = 0;
							
							break;
						}// end interaction : 0
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end Incorrect_State
		
		
		[State(7)]
		public void LightUpPart2_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.LightUpPart2_State();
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
						{
		
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0
	
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end LightUpPart2_State
		
		[State(8)]
		public void End_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.End_State();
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
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						} // End interaction  #0
						
						case 1:
						{
							// This restarts the 750 ms wait used by interaction 2.
							_startTime = _dateTime.Now;
							break;	
						} // end interaction 1
						
						case 2:
						{
							if(!posted)
							{
								// Each step below runs on a separate pass, and only after 750 ms
								// have passed since interaction 1 stamped _startTime, giving the
								// end state time to settle before results are sent.
								if((_dateTime.Now - _startTime).TotalMilliseconds > 750)
								{
									// _automation.State moves through four steps, one per pass:
									// check the flow, log the result, post it, then mark it
									// posted. This order means the posted result already includes
									// the flow check.
									switch (_automation.State)
									{
										case 0:
											// The flow check can turn _passed false, so it has to
											// run before the result is logged or posted.
											_passed = _automation.VerifyFlowAtEnd(_passed);
											_automation.State++;
											break;
										case 1:
											_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
											_automation.State++;
											break;
										case 2:
											_automation.PostFinalResult(_passed);
											_automation.State++;
											break;
										case 3:
											posted = true;
											break;
									} // end switch _automation.State
								}
							}
							else
							{
								// Once the result has been posted, each later pass at interaction
								// 2 hands control back to the automation.
								_automation.AutomationLetsGo(this);
							}
						}
						break;
					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end End_State
		
		[State(9)]
		public void Win_State(){
		
			if (_automation.CheckToEndActivity())
			{
				// we are sending the app back to the launcher because IDS had issues
				this.LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = StateManager.Interaction;	
					try
					{
						base.Win_State();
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
						{
						
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							break;
						}// end interaction : 0

					} // end switch (_currentInteraction)
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
					_logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
				} // end try/catch
			} //end if CheckToEndActivity
		} // end Win_State

    	// Go through current pattern and check for correct answer, return the index of the correct tile
		
    	private int FindCorrectTile()
    	{
    		int tileSelected = -1;
    		// The expected syllable is the entry at the current click within the chosen pattern;
    		// the loop checks the four shown tiles against it and stops at the first match.
    		string correctTileName = test_patternList[test_pattern][test_clickCount];
    		string currentTileName = test_buttonTextList[test_textButtonSet][0].GetText();
    			
    		// The tile count is fixed at 4, so each button set needs at least four entries.
    		for(int p=0; p < 4; p++ )
    		{
    			currentTileName = test_buttonTextList[test_textButtonSet][p].GetText();
    
    			if(currentTileName.Equals(correctTileName))
    			{
    				tileSelected = p;
    				break;
    			}
    		} // end for loop
    		
    		return tileSelected;
    	} // end FindCorrectTile
    	
		private void ScreenshotDone(byte[] image)
		{
			if (_automation.Verbose) _logger.Info("Screenshot Done", false);
			// Only the last dot-separated part of the type name is used as the image name prefix.
			string[] temp = Regex.Split(this.ToString(), @"\."); // because getting the type name with . notation from the reflection classes does not work
			List<string> images = new List<string>();
			images.Add(temp[temp.Length-1]+_imageName);
			// The comparison result comes back through ImageCompareDone, so _passed may change
			// after this method returns.
			_automation.CompareImage(image, images, "Test_Template", DataSet, ImageCompareDone, 5, 0.1f);
			// The automation step is moved back and then forward again once the compare has been
			// requested.
			_automation.PreviousState();
			_automation.State++;
		}
		
		private void ImageCompareDone(string result)
		{
			if (_automation.Verbose) _logger.Info("Compare Image Done: " + result, false);
			
			// Matching is done on lower case, so the result text is compared without regard to
			// case. Any result not listed here counts as a failure.
			switch(result.ToLower())
			{
				case "pass":
				{
					_logger.Info("Image compare passed for (" + _imageBeingCompared + ")!", false);
				}
				break;
				case "fail":
				{
					_logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
					_passed = false;
				}
				break;
				// Saving a new baseline counts as a pass and only logs a warning.
				case "pass - new image saved":
				{
					_logger.Warning("New baseline image saved.");
				}
				break;
				case "disabled":
				case "screenshots disabled":
				{
					_logger.Info("Image compare disabled.", false);
				}
				break;
				// Without an automation server the compare is skipped and does not fail the test.
				case "not connected to automation server":
				{
					_logger.Info("Not Connected to Automation Server.", false);
				}
				break;
				default :
				{
					_logger.Error("Unknown result returned from ImageCompare: " + result);
					_passed = false;
				}
				break;
			} // end switch(result.ToLower())
		}
		
		
		//**************************************Setflow
		private void SetFlow()
		{
			// The expected order of states, each at interaction 0, is checked against VerifyFlow
			// calls as the lesson runs. Its contents depend on the test mode, so it has to be
			// built after SetupAutomation.
			_automation.Flow.Add(string.Format("{0}.0", IntroPart1), false);
			_automation.Flow.Add(string.Format("{0}.0", IntroPart2), false);
			_automation.Flow.Add(string.Format("{0}.0", LightUpPart1), false);
			_automation.Flow.Add(string.Format("{0}.0", Listen), false);
			_automation.Flow.Add(string.Format("{0}.0", Play), false);
			
			// Only the modes that answer wrongly on purpose expect the Incorrect state in the
			// flow.
			if(_automation.TestMode == TestModes.ForVisualMocks || _automation.TestMode == TestModes.VideoExtraction || _automation.TestMode == TestModes.DataCollection)
				_automation.Flow.Add(string.Format("{0}.0", Incorrect), false);
		
			_automation.Flow.Add(string.Format("{0}.0", LightUpPart2), false);
			_automation.Flow.Add(string.Format("{0}.0", End), false);
		
			// Only the modes that always answer correctly expect the Win state after End.
			if(_automation.TestMode == TestModes.ForVideoSplitting || _automation.TestMode == TestModes.GenerateTTSFiles)
				_automation.Flow.Add(string.Format("{0}.0", Win), false);
		}
	}
}
