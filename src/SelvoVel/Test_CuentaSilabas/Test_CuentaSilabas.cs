/*
 * Drives the syllable-counting activity through automated test runs by hooking each numbered
 * activity state. Every state handler first lets the base activity run its own step. It then acts
 * on the current interaction number: it presses sprites, checks that the state reached fits the
 * test mode, or posts the result. The constructor registers the expected states in the automation
 * flow map. Handlers report each visited state through VerifyFlow, and the final state checks the
 * map with VerifyFlowAtEnd. Click progress for the current word lives in shared counters that are
 * reset at set interactions, and each press and each release takes a separate callback.
 */
using System;
using System.Collections.Generic;
using SelvoVel.CuentaSilabas;
using SelvoVel.FiccionYNoFiccionIntroduccion;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;
using Lanvania.Services;
using UnityEngine;

namespace SelvoVel.Test_CuentaSilabas
{
	
	/// <summary>
	/// The attributes declare the test modes this class runs in. For each base state handler the
	/// class defines a handler with the same name that calls the base one and then runs the script
	/// for that state.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode( TestModes.AllCorrect,Language.Spanish,  true)]
	[AutomationMode( TestModes.AllIncorrect,Language.Spanish,  true)]
	[AutomationMode( TestModes.AllCorrect_Level3,1,  true)]
	[AutomationMode( TestModes.AllIncorrect_Level3,1,  true)]
	[AutomationMode( TestModes.AllCorrect_NoPath,false)]
	[AutomationMode( TestModes.AllIncorrect_NoPath,false)]
	
	public class Test_CuentaSilabas : Activities.CuentaSilabas.CuentaSilabas
	{
		#region Fields 
		/// <summary>
		/// Interaction number read at the start of each state call, before the base step runs. The
		/// switch uses this snapshot, so a change the base step makes to StateManager.Interaction
		/// does not redirect the script within the same call.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Count of words begun, raised at Syllable_State interaction 7. Its string form ("1", "2",
		/// ...) is the key passed to GetAnswer in data-driven mode.
		/// </summary>
		private int questionNum = 0;
		/// <summary>
		/// Buttons to press for a right answer, set to the current word's syllable count.
		/// </summary>
		private int numCorrctClicks = 0;
		/// <summary>
		/// Buttons to press for a wrong answer. It is chosen at interaction 7 so that it never
		/// equals the syllable count.
		/// </summary>
		private int numInCorrectClicks = 0;
		/// <summary>
		/// Buttons fully pressed and released in the current attempt. It is also the index of the
		/// next button in test_buttonRecList, so buttons are pressed in list order starting from 0.
		/// </summary>
		private int numberTimesClickButton = 0;
		/// <summary>
		/// Press/release phase for answer buttons: 0 means the next clickButton call presses, 1
		/// means it releases.
		/// </summary>
		private int switchCountClickButton = 0;
		/// <summary>
		/// Press/release phase for the done button: 0 press, 1 release. At 2 the submit for this
		/// attempt is finished and clickSubmit does nothing.
		/// </summary>
		private int switchCountSubmitButton = 0;
		/// <summary>
		/// Set once the final result is posted, so Final_State posts only once.
		/// </summary>
		private bool _posted = false;
		/// <summary>
		/// Outcome of this script's own state checks. It starts true, any wrong-state check sets it
		/// false, and it is handed to VerifyFlowAtEnd in Final_State.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// True once the current word has reached First_Incorrect_State in a mode where a miss is
		/// allowed. Correct_State reads it to tell a wrongly accepted answer from a recovery after
		/// a miss, and interaction 7 clears it for each new word.
		/// </summary>
		private bool missedOnce = false;
		private Dictionary<string, object> listScriptString = null;
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		#endregion Fields 

			
			#region Constructor 
			/// <summary>
			/// SetFlow reads the test mode, so the flow keys are in place before any state handler
			/// calls VerifyFlow.
			/// </summary>
			public Test_CuentaSilabas(ActivityDependencies dependencies, IAutomation auto, ISpanishRewardScreenFactory spanishRewardScreenFactory, IProgressDotsFactory progressDotsFactory) : base(dependencies, spanishRewardScreenFactory, progressDotsFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			SetFlow(); 
		}// End of Constructor  
			#endregion Constructor 


			#region Script 
			#region State 1 

			[State(1)]
			public void Intro_State()
			{
				// When the automation decides the activity should end, the handler only calls
				// LetsGo and skips both the base step and the script.
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 // Inner try: a failure in the product's own step is logged as a test
						 // failure and ends the test, but the script switch below still runs for
						 // this call.
						 try{ 
							base.Intro_State(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 

								 if(UtilBar.IsShowing == true)
								{		// NOTE!!! Disable the UtilBar so it does not interfere with automation
									// Dont do this  - UtilBar.IsShowing = false;  - It will ENABLE the UtilBar if it is disabled
									if(_automation.Verbose) _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
									UtilBar.Disable();
								}

								// The script is copied only when one exists and TestType does not
								// include the Sequence flag.
								if(_automation.Script != null &&  (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence )
								{
									_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
									
									// The script is kept only for non-sequence test types;
									// otherwise the field stays null.
									listScriptString = _automation.Script;

								}else{
									_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
								}

								 break; 
							}// End of Case 0 
							#endregion Interaction 0   
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						// Outer catch: an error thrown by the script itself fails and ends the
						// test, with the automation State in the message.
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State Intro
			#endregion State 1 
			
			#region State 2 

			[State(2)]
			public void Syllable_State()
			{
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 try{ 
							// Same two-level handling as Intro_State: product failures are caught
							// here, script failures by the outer catch.
							base.Syllable_State(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 
								break; 
							}// End of Case 0 
							#endregion Interaction 0  

							#region Interaction 7 
							case 7: 
							{ 
								// Interaction 7 starts a new word. It advances the question number
								// and resets all click counters, so the next clicks start from
								// button 0 with fresh press and release phases.
								questionNum++;
								switchCountClickButton = 0;
								switchCountSubmitButton = 0;
								numberTimesClickButton = 0;
								missedOnce = false;
								numCorrctClicks = test_currentWordNumOfSyllables;
								// The wrong count always differs from the syllable count: a
								// one-syllable word gets 2 presses, any longer word gets 1.
								// Example: a 3-syllable word takes 3 presses to answer right and 1
								// to answer wrong.
								if(test_currentWordNumOfSyllables == 1)
								{
									numInCorrectClicks = 2;
								}else{
									numInCorrectClicks = 1;
								}

								 break; 
							}// End of Case 7
							#endregion Interaction 7  

							#region Interaction 8 
							case 8: 
							{ 
								// Each call at this interaction does one step. While fewer than
								// the target number of buttons have been pressed and released, it
								// presses or releases the next one; after that it presses and then
								// releases the done button. Example with 2 syllables: press 0,
								// release 0, press 1, release 1, press done, release done.
								if(_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AllCorrect_Level3 || _automation.TestMode == TestModes.AllCorrect_NoPath)
								{															
									if(numberTimesClickButton < numCorrctClicks)
									{																		
										clickButton(numberTimesClickButton);										
									}else{										
										clickSubmit();										
									}									
								} 
								
								if(_automation.TestMode == TestModes.AllIncorrect || _automation.TestMode == TestModes.AllIncorrect_Level3 || _automation.TestMode == TestModes.AllIncorrect_NoPath)
								{
									if(numberTimesClickButton < numInCorrectClicks)
									{									
										clickButton(numberTimesClickButton);										
									}else{										
										clickSubmit();
									}
								}

								// In data-driven mode the answer key for this question picks the
								// right or the wrong click count.
								if(_automation.TestMode == TestModes.DataDriven)
								{
									if(_automation.GetAnswer(questionNum.ToString()) == true)
									{									
										if(numberTimesClickButton < numCorrctClicks)
										{																		
											clickButton(numberTimesClickButton);										
										}else{										
											clickSubmit();										
										}									
									}else{
									
										if(numberTimesClickButton < numInCorrectClicks)
										{										
											clickButton(numberTimesClickButton);										
										}else{										
											clickSubmit();										
										}
										
										// A planned miss leads through states 4, 5 and 6, which
										// SetFlow does not register in data-driven mode, so their
										// keys are added here. The ContainsKey checks keep a later
										// missed question from adding the same key again.
										if(!_automation.Flow.ContainsKey(string.Format("{0}.0", 4))){
											_automation.Flow.Add(string.Format("{0}.0", 4), false);
										}
										if(!_automation.Flow.ContainsKey(string.Format("{0}.0", 5))){
											_automation.Flow.Add(string.Format("{0}.0", 5), false);
										}
										if(!_automation.Flow.ContainsKey(string.Format("{0}.0", 6))){
											_automation.Flow.Add(string.Format("{0}.0", 6), false);
										}
										
									}									
								} 								
								break; 
							}// End of Case 8
							#endregion Interaction 8   
							
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State Syllable
			#endregion State 2 
			
			#region State 3 

			[State(3)]
			public void Correct_State()
			{
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 try{ 
							base.Correct_State(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 
								// In AllIncorrect mode, reaching the correct state before any miss
								// means a wrong answer was accepted.
								if(_automation.TestMode == TestModes.AllIncorrect && missedOnce == false)
								{
									_logger.Error(string.Format("Test should not be in State 3 (Correct_State) unless missing the question at least one time. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord)); 
									_passed = false;
								}
								if(_automation.TestMode == TestModes.DataDriven)
								{
									// In data-driven mode, a question keyed false must have been
									// missed before it can reach the correct state.
									if(_automation.GetAnswer(questionNum.ToString()) == false && missedOnce == false)
									{
										_logger.Error(string.Format("Test should not be in State 3 (Correct_State) unless missing the question at least one time. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord)); 
										_passed = false;
									}
								}					
								 break; 
							}// End of Case 0 
							#endregion Interaction 0   
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State Correct
			#endregion State 3 
			
			#region State 4 

			[State(4)]
			public void First_Incorrect_State()
			{
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 try{ 
							base.First_Incorrect_State(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 
								// All-correct modes should never reach a wrong-answer state. In
								// data-driven mode this state is allowed only for questions keyed
								// false. Otherwise the miss is recorded so that Correct_State
								// accepts the later recovery.
								if(_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AllCorrect_Level3 || _automation.TestMode == TestModes.AllCorrect_NoPath)
								{									
									_logger.Error(string.Format("Should not be in State 4 (First_Incorrect_State. We are in the AllCorrect test mode and missed a question. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord)); 
									_passed = false;
								}else if(_automation.TestMode == TestModes.DataDriven)
								{
									if(_automation.GetAnswer(questionNum.ToString()) == true)
									{
										_logger.Error(string.Format("Should not be in State 4 (First_Incorrect_State). In DataDriven TestMode and the answer key for the question was set to true. TestMode is: {0} -- Dataset is: {1} -- Test Word is: {2}", _automation.TestMode, DataSet, test_currentWord)); 									 
										_passed = false;
									}else{
										missedOnce = true;
									}
								}else{
									missedOnce = true;
								}
								 break; 
							}// End of Case 0 
							#endregion Interaction 0    

							#region Interaction 6 
							case 6: 
							{ 
								// Interaction 6 resets the counters for a second attempt.
								// switchCountClickButton is already 0 here because the last button
								// step was a release.
								numberTimesClickButton = 0;
								switchCountSubmitButton = 0; 
								 break; 
							}// End of Case 6
							#endregion Interaction 6    

							#region Interaction 7 
							case 7: 
							{ 
								// The second attempt also presses the wrong number of buttons, one
								// step per call as in Syllable_State.
								if(numberTimesClickButton < numInCorrectClicks)
								{									
									clickButton(numberTimesClickButton);								 
								}else{									
									clickSubmit();									
								}
								 break; 
							}// End of Case 7
							#endregion Interaction 7   
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State First_Incorrect
			#endregion State 4 
			
			#region State 5 

			[State(5)]
			public void Second_IncorrectState()
			{
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 try{ 
							base.Second_IncorrectState(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 								 
								break; 
							}// End of Case 0 
							#endregion Interaction 0    

							#region Interaction 3 
							case 3: 
							{ 
								// Counters are reset before the answer given at interaction 4.
								numberTimesClickButton = 0;
								switchCountSubmitButton = 0;		
								 break; 
							}// End of Case 3
							#endregion Interaction 3    

							#region Interaction 4 
							case 4: 
							{ 
								// After two misses the script answers with the right syllable
								// count, one step per call.
								if(numberTimesClickButton < numCorrctClicks)
								{									
									clickButton(numberTimesClickButton);							 
								}else{									
									clickSubmit();
								}	
								 break; 
							}// End of Case 4
							#endregion Interaction 4   
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State Second_Incorrect
			#endregion State 5 
			
			#region State 6 

			[State(6)]
			public void Second_Incorrect_Instruct_State()
			{
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 try{ 
							base.Second_Incorrect_Instruct_State(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 								 
								break; 
							}// End of Case 0 
							#endregion Interaction 0   

							#region Interaction 2 
							case 2: 
							{ 
								// Presses the right number of buttons, continuing from whatever
								// the shared counters hold, since this state does not reset them.
								if(numberTimesClickButton < numCorrctClicks)
								{									
									clickButton(numberTimesClickButton);																		
								}else{									
									clickSubmit();									
								}
								 break; 
							}// End of Case 2
							#endregion Interaction 2   
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State Second_Incorrect_Instruct
			#endregion State 6 
			
			#region State 7 

			[State(7)]
			public void Final_State()
			{
				if(_automation.CheckToEndActivity())
				{
					LetsGo(); 
				}else{	
					try{ 
						_currentInteraction = StateManager.Interaction; 
						 try{ 
							base.Final_State(); 
						}catch( Exception e ) 
						{ 
							_logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message ) );
							_logger.Error( e.StackTrace );
							_automation.Passed = false; 
							_automation.EndTest = true; 
						} 
						switch( _currentInteraction ) 	
						{ 
							#region Interaction 0 
							case 0: 
							{ 
								_automation.VerifyFlow(StateManager.State,_currentInteraction ); 								 
								break; 
							}// End of Case 0 
							#endregion Interaction 0    

							#region Interaction 5 
							case 5: 
							{ 
								// The first call at interaction 5 checks the flow, logs the result
								// and posts it. Later calls only hand control back through
								// AutomationLetsGo.
								if(!_posted){
									// The script's own result is passed to VerifyFlowAtEnd, and
									// its return value is what gets logged and posted.
									_passed = _automation.VerifyFlowAtEnd(_passed);
									_posted = true;
									_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
									_automation.PostFinalResult(_passed);
								} else {
									_automation.AutomationLetsGo(this);
								} 
								 break; 
							}// End of Case 5
							#endregion Interaction 5   
						}// End of switch on the interaction 

					}catch( Exception e ) 
					{ 
						_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
						_logger.Error( e.StackTrace );
						_automation.Passed = false; 
						_automation.EndTest = true; 
					}// End of Catch	 
				}// End of Else the test is complete
			}// End of State Final
			#endregion State 7 
			#endregion Script 
			
			#region Methods 

		/// <summary>
		/// Does half of a button click per call: it presses on test_buttonRecList[buttonIndex],
		/// then releases on the next call. Only the release counts the button as done, so callers
		/// compare numberTimesClickButton against their target before each step.
		/// </summary>
		private void clickButton(int buttonIndex)
		{
			switch(switchCountClickButton)
			{
				case 0:
					_automation.Controller.ClickOnSprite(test_buttonRecList[buttonIndex]);
					switchCountClickButton = 1;
					break;
				case 1:
					_automation.Controller.ReleaseMouseButton();
					switchCountClickButton = 0;
					numberTimesClickButton++;
					break;			
			}
		}

		/// <summary>
		/// Press and then release of the done button over two calls. After that the counter is past
		/// 1, no case matches, and further calls do nothing until a state handler resets it to 0.
		/// </summary>
		private void clickSubmit()
		{
			switch(switchCountSubmitButton)
			{
				case 0:
					_automation.Controller.ClickOnSprite(test_doneButtonRec);
					switchCountSubmitButton++;
					break;
				case 1:
					_automation.Controller.ReleaseMouseButton();
					switchCountSubmitButton++;
					break;			
			}
		}

		    /// <summary>
		    /// Keys are "state.0", for example string.Format("{0}.0", 3) gives "3.0", and all start
		    /// false. All-correct modes expect states 1, 2, 3 and 7; all-incorrect modes add 4, 5
		    /// and 6. Data-driven mode starts with the correct path, and Syllable_State adds 4 to 6
		    /// when a question is keyed false. Any other mode registers no keys here.
		    /// </summary>
		    private void SetFlow()
			{
				if(_automation.TestMode == TestModes.AllCorrect || _automation.TestMode == TestModes.AllCorrect_Level3 || _automation.TestMode == TestModes.AllCorrect_NoPath)
				{
					_automation.Flow.Add(string.Format("{0}.0", 1), false);	// Intro_State
					_automation.Flow.Add(string.Format("{0}.0", 2), false);	// Syllable_State
					_automation.Flow.Add(string.Format("{0}.0", 3), false);	// Correct_State
					_automation.Flow.Add(string.Format("{0}.0", 7), false);	// Final_State
				}else if(_automation.TestMode == TestModes.AllIncorrect || _automation.TestMode == TestModes.AllIncorrect_Level3 || _automation.TestMode == TestModes.AllIncorrect_NoPath){
					_automation.Flow.Add(string.Format("{0}.0", 1), false); // Intro_State
					_automation.Flow.Add(string.Format("{0}.0", 2), false); // Syllable_State
					_automation.Flow.Add(string.Format("{0}.0", 3), false); // Correct_State
					_automation.Flow.Add(string.Format("{0}.0", 4), false); // First_Incorrect_State
					_automation.Flow.Add(string.Format("{0}.0", 5), false); // Second_IncorrectState
					_automation.Flow.Add(string.Format("{0}.0", 6), false); // Second_Incorrect_Instruct_State
					_automation.Flow.Add(string.Format("{0}.0", 7), false); // Final_State
				}else if(_automation.TestMode == TestModes.DataDriven){	
					_automation.Flow.Add(string.Format("{0}.0", 1), false); // Intro_State
					_automation.Flow.Add(string.Format("{0}.0", 2), false); // Syllable_State
					_automation.Flow.Add(string.Format("{0}.0", 3), false); // Correct_State
					_automation.Flow.Add(string.Format("{0}.0", 7), false);	// Final_State
				}
			} // End of SetFlow
				
			#endregion Methods 
	}// End of Test_CuentaSilabas class
}// End of namespace
