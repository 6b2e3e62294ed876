#region Using Statements

using System;
using UnityEngine;
using QuaviTix;
using SelvoVel.VocalesPractica;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Sprites;

#endregion

namespace SelvoVel.Test_VocalesPractica
{
	/// <summary>
	/// Registers this test for at-class trials and scheduled runs in Spanish. Workshop mode is
	/// passed false here, yet the constructor still adds the incorrect-answer states to the flow
	/// for Workshop.
	/// </summary>
	[AutomationActivityTestAttribute]
    [AutomationModeAttribute(TestModes.AtClassTrials, Language.Spanish)]
    [AutomationModeAttribute(TestModes.Schedule, Language.Spanish)]
    [AutomationModeAttribute(TestModes.Workshop, false)]
	public class Test_VocalesPractica : VocalesPractica.VocalesPractica
	{
		/// <summary>
		/// Supplied by the constructor and used by every state handler to click, verify the flow
		/// and post the result.
		/// </summary>
		private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;

		#region Member Variables 
			/// <summary>
			/// Guards End_State so the final result is posted once. Later passes through
			/// interaction 3 hand control back to automation instead.
			/// </summary>
			private bool posted = false;
			
			/// <summary>
			/// Starts at -1 so no switch case matches until a state handler has read the real
			/// interaction.
			/// </summary>
			private int _currentInteraction = -1;
			
			// Test flow state info
			private bool _passed = true;
			
			/// <summary>
			/// Index of the next audio button to click. It is incremented after each click, so it
			/// equals the button count once every button has been pressed.
			/// </summary>
			private int _cycleThroughAudioBtns = 0;
			private int _vowelIndexToSelect = 0;
			
			/// <summary>
			/// Tells Correct_State and the incorrect states which outcome the last check-mark press
			/// should lead to. Reaching the other state clears _passed.
			/// </summary>
			private bool _correctAnswerExpected = true;
			/// <summary>
			/// Together with _secondWrongAnswerDone, tracks the two wrong picks per question: first
			/// wrong, then second wrong, then correct.
			/// </summary>
			private bool _firstWrongAnswerDone = false;
			private bool _secondWrongAnswerDone = false;

			/// <summary>
			/// The steps of MakeSelections, kept in _automation.State.
			/// </summary>
			private static class AutomationStates
			{
				public const int PlayLikeKid = 0;
				public const int SelectCorrectAnswer = 1;
				public const int ClickCheckMark = 2;
			}

		#endregion

        #region Activity Constructor
        /// <summary>
        /// Constructor which is called when an activity is instantiated.
        /// The default constructor just takes the dependencies object, but
        /// since this is a test activity we also take an automation object.
        /// </summary>
        /// <param name="dependencies"></param>
        /// <param name="auto"></param>
        public Test_VocalesPractica(ActivityDependencies dependencies,
                                    IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            // Perform automation setup.  All activities should call this
            // function so the automation goals, result writing, etc. work properly.
            _automation.SetupAutomation(this, true);
            _automation.State = AutomationStates.PlayLikeKid;

            // The expected order of states that VerifyFlow and VerifyFlowAtEnd compare against.
            // Each entry is "state.interaction", here always interaction 0.
            _automation.Flow.Add(string.Format("{0}.0", (int)SplashScreen));
            _automation.Flow.Add(string.Format("{0}.0", (int)IntroductionState));
            _automation.Flow.Add(string.Format("{0}.0", (int)QuestionState));
            _automation.Flow.Add(string.Format("{0}.0", (int)CorrectState));

            // In-class trials answer correctly at once, so the two incorrect-answer states are
            // expected only in the other modes.
            if(_automation.TestMode == TestModes.Schedule || _automation.TestMode == TestModes.Workshop)
			{
	            _automation.Flow.Add(string.Format("{0}.0", (int)FirstIncorrectState));
	            _automation.Flow.Add(string.Format("{0}.0", (int)SecondIncorrectState));
			}
			    
            _automation.Flow.Add(string.Format("{0}.0", (int)EndState));
        }
        #endregion

		#region "Overridden Virtual Methods"
		
		/// <summary>
		///   Custom states to perform automation on.
		/// </summary>
		[State((int) SplashScreen)]
		public void SplashScreen_State()
		{
			// If this is an auto-restart and there were too many errors, just end this round of the test.
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			
			// The outer try catches errors in this script. The inner try catches exceptions thrown
			// by the product's own state code. Both post a failed result, but the test logic below
			// still runs after a product error.
			try
			{
				_currentInteraction = StateManager.Interaction;
				
				try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.SplashScreen_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",flowError.Message,
												StateManager.State,StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );
				}

				// Only interaction 0 is checked against the expected flow, once on entering the
				// state.
				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					
				}	
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		
		[State((int) IntroductionState)]
		public void Introduction_State()
		{
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				                
                try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.Introduction_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",flowError.Message,
												StateManager.State,StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );	
				}

				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					
				}	
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		
		[State((int) QuestionState)]
		public void Question_State()
		{
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				
                try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.Question_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",flowError.Message,StateManager.State,StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );	
				}

				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					// Interaction 4 is where the question waits for input. MakeSelections is
					// called on each pass and performs one click step per call.
					case 4:
					{
						MakeSelections();
						break;
					}
				}
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		
		[State((int) CorrectState)]
		public void Correct_State()
		{
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			try
			{
				_currentInteraction = StateManager.Interaction;
				
                try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.Correct_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                        flowError.Message, StateManager.State, StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );	
				}

				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						// Entering Correct_State after a deliberate wrong pick means the product
						// judged the answer wrongly.
						if( ! _correctAnswerExpected )
						{
							_logger.Error( string.Format( "**AUTOMATION TEST FAILED** - In Correct Answer State when Incorrect answer was expected." ) );
							_passed = false;
						}
						
						break;
					}
				}
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		
		[State((int) FirstIncorrectState)]
		public void FirstIncorrect_State()
		{
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				
                try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.FirstIncorrect_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",
                        flowError.Message, StateManager.State, StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );
				}

				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						if( _correctAnswerExpected )
						{
							_logger.Error( string.Format( "**AUTOMATION TEST FAILED** - In Incorrect Answer State when Correct answer was expected." ) );
							_passed = false;
						}
						break;
					}
					// After the first wrong answer, the question accepts input again at
					// interaction 5.
					case 5:
					{
						MakeSelections();
						break;
					}
				}
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		
		[State((int) SecondIncorrectState)]
		public void SecondIncorrect_State()
		{
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				
                try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.SecondIncorrect_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",flowError.Message,StateManager.State,StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );					
				}

				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						if( _correctAnswerExpected )
						{
							_logger.Error( string.Format( "**AUTOMATION TEST FAILED** - In Incorrect Answer State when Correct answer was expected." ) );
							_passed = false;
						}
						break;
					}
					// After the second wrong answer, input is taken at interaction 3.
					case 3:
					{
						MakeSelections();
						break;
					}
				}
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		
		[State((int) EndState)]
		public void End_State()
		{
			if (_automation.CheckToEndActivity()) { LetsGo(); return; }
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				
                try
				{
					// This is the name of the state from the base (VocalesPractica.cs).
					// This is how you refactor it back down in the case there are future changes in the base.
					base.End_State();
					
					//Trap for product exceptions.
				}
				catch( Exception flowError )
				{
					_logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}",flowError.Message,StateManager.State,StateManager.Interaction));
					_logger.Error(flowError.StackTrace);
					_automation.PostFinalResult( false );					
				}

				switch( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 3:
					{
						// The first pass checks the whole recorded flow and posts the pass or fail
						// result. Any later pass only tells automation to continue.
						if( ! posted )
						{
							_passed = _automation.VerifyFlowAtEnd( _passed );
							_logger.Info( "* * * * * Pass/Fail state = " + _passed + " * * * * *", false );
							_automation.PostFinalResult( _passed );
							posted = true;
						}
						else
						{
							_automation.AutomationLetsGo( this );
						}
						break;
					}
				}
			}
			catch( Exception flowError )
			{
				_logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				                              StateManager.State, StateManager.Interaction, flowError.Message,_automation.State ) );
                _logger.Error(flowError.StackTrace);
				_automation.PostFinalResult( false );
			}
		}
		#endregion
		
		#region Custom Automation Functions

		/// <summary>
		/// Runs as a small state machine driven by _automation.State. Each call either clicks a
		/// sprite or releases the button held by the previous click. So every click takes two
		/// calls: press on one pass, release on the next. The order is: play all audio buttons,
		/// then pick a vowel, then press the check mark. After a correct answer it returns to
		/// playing audio buttons; after a wrong one it picks again.
		/// </summary>
		private void MakeSelections()
		{
			switch( _automation.State )
			{
				case AutomationStates.PlayLikeKid:
					{
						// Clears the second-wrong marker so the next question starts again with
						// two wrong picks.
						_secondWrongAnswerDone = false;
		                
						if( _automation.Controller.IsProcessingClick )
						{
							_automation.Controller.ReleaseMouseButton(0);
							// The comparison happens after the release, so the last audio button
							// is fully clicked before vowel selection begins. With 3 buttons, the
							// change comes after the release that follows the click on index 2.
							if( _cycleThroughAudioBtns == test_audioButtons.Length )
							{
								_cycleThroughAudioBtns = 0;
								_automation.State = AutomationStates.SelectCorrectAnswer;
							}
						}
						else
						{
							_logger.Info( string.Format( "          @@@@@@@@  _currQuestion - ({0}), Clicking AudioBtn ({1})  @@@@@@@@", test_currQuestion, _cycleThroughAudioBtns) );
							
			                _automation.Controller.ClickOnSprite( (ISprite)test_audioButtons[ _cycleThroughAudioBtns++ ], true );
						}
						break;
					}
				case AutomationStates.SelectCorrectAnswer:
					{
						if( _automation.Controller.IsProcessingClick )
						{
							_automation.Controller.ReleaseMouseButton(0);
							_automation.State = AutomationStates.ClickCheckMark;
						}
						else
						{
							// Pick the correct vowel in in-class trials, or once both wrong picks
							// have been made.
							if( _automation.TestMode == TestModes.AtClassTrials || _secondWrongAnswerDone )
							{
								_vowelIndexToSelect = test_correctVowelIndex;
								_correctAnswerExpected = true;
								_secondWrongAnswerDone = false;
							}
							else
							{
								_correctAnswerExpected = false;
								
								if( ! _firstWrongAnswerDone )
								{
									// Picks the next index after the correct one, wrapping around.
									// Correct 2 gives 0. This assumes exactly three choices; for
									// any other correct index, the previous selection stays.
									if(test_correctVowelIndex == 0)       _vowelIndexToSelect = 1;
									else if(test_correctVowelIndex == 1)  _vowelIndexToSelect = 2;
									else if(test_correctVowelIndex == 2)  _vowelIndexToSelect = 0;
									
									_firstWrongAnswerDone = true;
								}
								else
								{
									// Picks the index two after the correct one, wrapping around.
									// Correct 0 gives 2, so the two wrong picks are always
									// different from each other.
									if(test_correctVowelIndex == 0)       _vowelIndexToSelect = 2;
									else if(test_correctVowelIndex == 1)  _vowelIndexToSelect = 0;
									else if(test_correctVowelIndex == 2)  _vowelIndexToSelect = 1;
									
									_firstWrongAnswerDone = false;
									_secondWrongAnswerDone = true;
								}
								
							}
							
							_logger.Info( string.Format( "          @@@@@@@@  _currQuestion - ({0}), Clicking Vowel ({1})  @@@@@@@@", test_currQuestion, _vowelIndexToSelect) );
	                
			                // The vowel choices are the same sprites as the audio buttons, so the
			                // index selects from test_audioButtons.
			                _automation.Controller.ClickOnSprite( (ISprite)test_audioButtons[ _vowelIndexToSelect ], true );
						}
						break;
					}
				
				case AutomationStates.ClickCheckMark:
					{
						if( _automation.Controller.IsProcessingClick )
						{
			                _automation.Controller.ReleaseMouseButton(0);
			                
			                // A wrong answer sends the flow back to choosing, so the next pick is
			                // made in the same question.
			                if( _correctAnswerExpected )
			                {
				                _automation.State = AutomationStates.PlayLikeKid;
			                }
			                else
			                {
				                _automation.State = AutomationStates.SelectCorrectAnswer;
			                }
						}
						else
						{
							_automation.Controller.ClickOnSprite( (ISprite)test_checkmarkButton, true );
						}
						break;
					}
			}	
		}

		#endregion

	}
}
