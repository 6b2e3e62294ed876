/*
 * Drives the WordATron activity with scripted mouse input and checks its responses. Each state
 * method overrides the activity's own: it runs the base version, then acts on the interaction
 * number that was current before that call. The constructor registers expected state.interaction
 * keys with the automation flow. VerifyFlow is called at interaction 0 of each state, and in
 * GameOver VerifyFlowAtEnd combines the flow check with _passed before the result is posted.
 * Clicks and drags span several calls, with IsProcessingClick deciding whether a call presses,
 * walks or releases. answerCorrect, chosen from the test mode, steers drags toward right or wrong
 * targets, and correctAnswerExpected records that choice so the feedback states can clear _passed
 * when the activity reacts the other way.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using UnityEngine;
using ValneRex.UI;
using ValneRex.Sprites;
using ValneRex.Primitives;
using ValneRex.Attributes;
using QuaviTix;
using ValneRex.Static;
using Lanvania.Automation;
using SelvoVel.WordATron;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_WordATron
{
	/// <summary>
	/// Runs under the AllAlwaysWin and AllAlwaysLose modes named here; the code below also treats
	/// TestModes.Test like AllAlwaysWin when it chooses answerCorrect.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.AllAlwaysWin, true)]
	[AutomationMode(TestModes.AllAlwaysLose, true)]
	public class Test_WordATron : Activities.WordATron.WordATron
	{		
		/// <summary>
		/// WordATron's state numbers, by the names this test gives them.
		/// </summary>
		private static class StateIndex
		{
			/// <summary>
			/// Each constant copies the base activity's own state index, so the State attributes
			/// below carry the same numbers the base activity uses for its states.
			/// </summary>
			public const int DefineWordOrPhraseState = DefineWordOrPhraseStateIndex;
			public const int DefinitionShowoffState = DefinitionShowoffStateIndex;
			public const int DefinitionTranslationState = DefinitionTranslationStateIndex;
			public const int GameOverState = GameOverStateIndex;
			public const int IntroVideoState = IntroVideoStateIndex;
			public const int MatchingGameDoneState = MatchingGameDoneStateIndex;
			public const int MatchingGameFirstCorrectState = MatchingGameFirstCorrectStateIndex;
			public const int MatchingGameFirstIncorrectState = MatchingGameFirstIncorrectStateIndex;
			public const int MatchingGameSecondIncorrectState = MatchingGameSecondIncorrectStateIndex;
			public const int MatchingGameSetupState = MatchingGameSetupStateIndex;
			public const int MatchingGameShowoffState = MatchingGameShowoffStateIndex;
			public const int MatchingGameState = MatchingGameStateIndex;
			public const int MoreWordsState = MoreWordsStateIndex;
			public const int PutWordInSentenceCorrectState = PutWordInSentenceCorrectStateIndex;
			public const int PutWordInSentenceIncorrectState = PutWordInSentenceIncorrectStateIndex;
			public const int PutWordInSentenceState = PutWordInSentenceStateIndex;
			public const int WordTranslationState = WordTranslationStateIndex;
			/// <summary>
			/// Not taken from the base class: this state number is a fixed literal, and only the
			/// RewardScreenState attribute uses it.
			/// </summary>
			public const int RewardScreenState = -9999;
		}

		#region Variables
		/// <summary>
		/// Injected clock; every timed wait below measures against _started with this instead of
		/// the system clock.
		/// </summary>
		readonly IDateTime _dateTime;
		readonly IAutomation _automation;
		readonly ILogger _logger;
		/// <summary>
		/// Interaction number captured at the top of each state method before the base call; -1
		/// until the first state runs.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Counts of correct and incorrect tiles already dragged in the matching game;
		/// WalkTileWordToLandingLocation compares each with 2 and uses it as the next index into
		/// its list.
		/// </summary>
		private int _correctWordClickCount = 0;
		private int _incorrectWordClickCount = 0;
		/// <summary>
		/// Next tile to press during the opening tour at MatchingGame interaction 4;
		/// post-incremented on each press and reset to 0 once it reaches 4.
		/// </summary>
		private int _tileWordPressedIndexCount = 0;
		
		/// <summary>
		/// Positions in test_matchingTiles split by each tile's first child's "isCorrect" var,
		/// filled at MatchingGame interaction 3; entries are only ever appended.
		/// </summary>
		private List<int> _correctWordIndex = new List<int>();
		private List<int> _incorrectWordIndex = new List<int>();
		
		/// <summary>
		/// Drag start and end points. WalkToPoint receives _BeginPoint by ref, so it can update it
		/// from call to call until it returns true; resetting it in the middle of a drag would move
		/// the start.
		/// </summary>
		private QuaviTix.Point _BeginPoint;
		private QuaviTix.Point _EndPoint;
		
		/// <summary>
		/// Overall pass flag: it starts true, every check can only set it false, and
		/// VerifyFlowAtEnd supplies the final value that gets posted.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// Overwritten from the injected clock in the constructor, so this system time is never
		/// used for a wait.
		/// </summary>
		private DateTime _started = DateTime.Now;
		/// <summary>
		/// Makes GameOver post the final result once; later calls at that interaction hand control
		/// back through AutomationLetsGo.
		/// </summary>
		private bool posted = false;
		/// <summary>
		/// Records what the last drag aimed for; the Correct and Incorrect feedback states compare
		/// it with the state the activity actually entered.
		/// </summary>
		private bool correctAnswerExpected = true;
		/// <summary>
		/// Whether the next drags should aim at the right answer; set from the test mode at
		/// interaction 0 of IntroVideo and MatchingGameDone, and forced true after a second wrong
		/// match.
		/// </summary>
		private bool answerCorrect = false;
		/// <summary>
		/// Set once MatchingGame has pressed its four tiles; cleared whenever PutWordInSentence
		/// runs interaction 0, so the tour is repeated the next time.
		/// </summary>
		private bool _pressedEveryWordTile = false;
		/// <summary>
		/// One-shot flags: each title button is clicked a second time only once, and nothing here
		/// sets the flag back to false.
		/// </summary>
		private bool _clickedDefinitionAgain = false;
		private bool _clickedMatchingAgain = false;
		private readonly IAutomationDetector _automationDetector;
		
		#endregion
		
		#region Constructor
		
		public Test_WordATron ( ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, 
		                       IAutomationDetector automationDetector ) : base( dependencies )
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_dateTime = dateTime;
			// Taken from the injected clock so the first wait is measured on the same clock the
			// waits read.
			_started = _dateTime.Now;
			_automationDetector = automationDetector;
			
			// Setup Automation
			_automation.SetupAutomation( this, true );
			
			// Translation states are expected only when the first language is not Zulu, and
			// DefinitionTranslation is the one registered with true. Keys are the state number
			// plus the interaction, so a state numbered 7 gives "7.0".
			if (Student.L1 != QuaviTix.Language.Zulu)
			{
				_automation.Flow.Add( ((int)StateIndex.DefinitionTranslationState).ToString() + ".0", true );
				_automation.Flow.Add( ((int)StateIndex.WordTranslationState).ToString() + ".0", false );
				ActivitySpecific.Add( "IsFirstTimeEver", "true" );
			}
			
			// Each state the run should reach is registered at interaction 0, matching the
			// VerifyFlow call that each state method makes there.
			_automation.Flow.Add( ((int)StateIndex.IntroVideoState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.DefineWordOrPhraseState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.PutWordInSentenceState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.PutWordInSentenceCorrectState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameSetupState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameState).ToString() + ".0", false );
			// MatchingGameFirstCorrect is registered at interactions 0 through 3 because its state
			// method calls VerifyFlow at each of those four.
			_automation.Flow.Add( ((int)StateIndex.MatchingGameFirstCorrectState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameFirstCorrectState).ToString() + ".1", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameFirstCorrectState).ToString() + ".2", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameFirstCorrectState).ToString() + ".3", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameDoneState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.MatchingGameShowoffState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.MoreWordsState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.GameOverState).ToString() + ".0", false );
			_automation.Flow.Add( ((int)StateIndex.DefinitionShowoffState).ToString() + ".0", false );
			
			// Wrong-answer states are expected only in AllAlwaysLose, where answerCorrect starts
			// false.
			if (_automation.TestMode == TestModes.AllAlwaysLose)
			{
				_automation.Flow.Add( ((int)StateIndex.PutWordInSentenceIncorrectState).ToString() + ".0", false );
				_automation.Flow.Add( ((int)StateIndex.MatchingGameFirstIncorrectState).ToString() + ".0", false );
				_automation.Flow.Add( ((int)StateIndex.MatchingGameSecondIncorrectState).ToString() + ".0", false );
			}
			
			_logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@",
			                           Student.L1, _automation.TestMode) );
		}
		#endregion
		
		
		
		
		#region STATES
		
		/// <summary>
		/// Same shape as every scripted state below. If the automation asks to end, it calls LetsGo
		/// and returns before the base runs. The inner catch logs a base failure as an activity
		/// error and still lets the scripted step run; the outer catch logs failures in the test's
		/// own steps.
		/// </summary>
		[State( (Int32)StateIndex.IntroVideoState )]
		public void IntroVideo()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				// Captured before the base call, so the switch acts on the interaction just
				// handled even if that call changes StateManager.Interaction.
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.IntroVideo();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0: 
					{
						_logger.Info("                  ################ First Language = (" + Student.L1 + ") ################");
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						
						if ( UtilBar.IsShowing == true )  
						{
							_logger.Info("**** DEBUG **** -- Disable the UtilBar!");
							UtilBar.Disable();
						}
						
						// Chooses the answer direction: win and Test modes aim at correct targets,
						// AllAlwaysLose at wrong ones, and any other mode keeps the earlier value.
						if ( _automation.TestMode == TestModes.AllAlwaysWin || _automation.TestMode == TestModes.Test )
							answerCorrect = true;
						else if ( _automation.TestMode == TestModes.AllAlwaysLose )
							answerCorrect = false;
						
						// Resets the automation step counter that interaction 15 below advances.
						_automation.State = 0;
						break;
					}
					case 15: 
					{
						if (Student.L1 != QuaviTix.Language.Zulu)
						{
							// Presses on one call and releases on the next, each step bumping
							// _automation.State; from 2 onward nothing more happens at this
							// interaction.
							switch ( _automation.State )
							{
								case 0: 
								{
									_logger.Info( "***** " + "Pressing button for Translation of Title" + " ***** (" + test_wordTransBtn.ToString() + "), (" + test_wordTransBtn.GetHashCode() + ")");
									_automation.Controller.ClickOnSprite(test_wordTransBtn, true, 0, 0, 0, 10);
									++_automation.State;
									break;
								}
								case 1: 
								{
									_logger.Info("***** " + "Releasing mouse button for Translation of Title" + " *****");
									_automation.Controller.ReleaseMouseButton(0,true);
									++_automation.State;
									break;
								}
							}
						}
						break;
					}
					case 103: 
					{
						// Clears the step counter and both drag counters. The button click then
						// alternates: a call that finds a click in progress releases it, and
						// otherwise it presses the definition title button.
						_automation.State = 0;
						_correctWordClickCount = 0;
						_incorrectWordClickCount = 0;
						
						if ( _automation.Controller.IsProcessingClick )
						{
							_logger.Info("***** " + "Releasing mouse button for Definition Click" + " *****");
							_automation.Controller.ReleaseMouseButton(0,true);
						}
						else
						{
							_automation.Controller.ClickOnSprite(test_definitionTitleOnBtn, true, 0, 0, 0, 10);
						}
						
						break;
					}
					default: { break; }
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.DefineWordOrPhraseState )]
		public void DefineWordOrPhrase()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{	
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.DefineWordOrPhrase();
				} 
				catch ( Exception e ) 
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 4:
					{
						// Fails the run if the definition text is still hidden by the time this
						// interaction runs.
						if ( ((IVisibleComponent)test_definitionText).Visible != true )
						{
							_logger.Error("**AUTOMATION TEST FAILED** - Definition Text Visible is still false and shouldn't be - (" 
							              + test_definitionText.GetText() + ")");
							_passed = false;
						}
						break;
					}
					case 9:
					{
						// The definition translation button is clicked only for first languages
						// other than Zulu, using the same press-then-release alternation.
						if (Student.L1 != QuaviTix.Language.Zulu)
						{
							if ( _automation.Controller.IsProcessingClick )
							{
								_logger.Info("***** " + "Releasing mouse button for Translation of Title" + " *****");
								_automation.Controller.ReleaseMouseButton(0,true);
							}
							else
							{
								_automation.Controller.ClickOnSprite(test_defTransBtn, true, 0, 0, 0, 10);
							}
						}
						break;
					}
					case 10:
					{
						if ( _automation.Controller.IsProcessingClick )
						{
							_logger.Info("***** " + "Releasing mouse button for Matching Click" + " *****");
							_automation.Controller.ReleaseMouseButton(0,true);
						}
						else
						{
							_automation.Controller.ClickOnSprite(test_matchingTitleOnBtn, true, 0, 0, 0, 10);
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.DefinitionTranslationState )]
		public void DefinitionTranslation()
		{
			// Handed to EmptyAutomationState with the current state and interaction; this test
			// adds no steps of its own here.
			_automation.EmptyAutomationState( delegate(){ base.DefinitionTranslation(); }, StateManager.State, StateManager.Interaction);
		}
		
		
		
		
		
		[State( (Int32)StateIndex.PutWordInSentenceState )]
		public void PutWordInSentence()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.PutWordInSentence();
				} 
				catch ( Exception e ) 
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						_pressedEveryWordTile = false;
						break;
					}
					case 2:
					{
						// Midpoints of the correct sentence slot and of the target word, each
						// found as location plus half the size; for example, X 100 and width 80
						// give 140.
						_EndPoint.X =  ((IVisibleComponent)test_clozeSentenceTexts[ test_correctLocation ]).Location.X + ((ISprite)test_clozeSentenceTexts[ test_correctLocation ]).NaturalWidth / 2d;
						_EndPoint.Y =  ((IVisibleComponent)test_clozeSentenceTexts[ test_correctLocation ]).Location.Y + ((ISprite)test_clozeSentenceTexts[ test_correctLocation ]).Height / 2d;
						_BeginPoint.X =  ((IVisibleComponent)test_targetWordText).Location.X + ((ISprite)test_targetWordText).Width / 2d;
						_BeginPoint.Y =  ((IVisibleComponent)test_targetWordText).Location.Y + ((ISprite)test_targetWordText).Height / 2d;
						break;
					}
					case 4:
					{
						// Starts the 500 ms wait that interaction 6 checks.
						_started = _dateTime.Now;
						break;
					}
					case 6:
					{
						// Each step waits 500 ms after _started. First it presses and then
						// releases the definition title button once, restarting the timer. Next it
						// presses the target word at _BeginPoint and picks the drop slot. It then
						// walks the pointer until WalkToPoint reports arrival, releases the button
						// and restarts the timer.
						if ( (_dateTime.Now - _started).TotalMilliseconds > 500 )
						{
							if ( ! _clickedDefinitionAgain )
							{
								if ( ! _automation.Controller.IsProcessingClick )
								{
									_automation.Controller.ClickOnSprite(test_definitionTitleActiveBtn, true, 0, 0, 0, 10);
								}
								else
								{
									_clickedDefinitionAgain = true;
									_started = _dateTime.Now;
									_automation.Controller.ReleaseMouseButton(0, true);
								}
								
							}
							else
							{
								if ( ! _automation.Controller.IsProcessingClick )
								{
									_logger.Info("***** " + "Initial Click on Target Word moving to Sentence" + " ***** - (" + test_targetWordText.GetText() + ")");
									_automation.Controller.ClickOnPoint(_BeginPoint, test_targetWordText, 0);
									_logger.DebugFormat("Begin point: {0}; End point: {1}; target text: {2}, {3}, {4}", _BeginPoint, _EndPoint, ((ISprite)test_targetWordText).ScreenLocation, ((ISprite)test_targetWordText).NaturalWidth, ((ISprite)test_targetWordText).Height);
									// answerCorrect picks the slot, and correctAnswerExpected
									// records that choice for the feedback state that follows.
									if ( answerCorrect == true ) 
									{ 
										correctAnswerExpected = true;
										_EndPoint.X =  ((IVisibleComponent)test_clozeSentenceTexts[ test_correctLocation ]).Location.X + ((ISprite)test_clozeSentenceTexts[ test_correctLocation ]).NaturalWidth / 2d;
										_EndPoint.Y =  ((IVisibleComponent)test_clozeSentenceTexts[ test_correctLocation ]).Location.Y + ((ISprite)test_clozeSentenceTexts[ test_correctLocation ]).Height / 2d;
									} 
									else 
									{ 
										correctAnswerExpected = false;
										_EndPoint.X =  ((IVisibleComponent)test_clozeSentenceTexts[ test_incorrectLocation ]).Location.X + ((ISprite)test_clozeSentenceTexts[ test_incorrectLocation ]).NaturalWidth / 2d;
										_EndPoint.Y =  ((IVisibleComponent)test_clozeSentenceTexts[ test_incorrectLocation ]).Location.Y + ((ISprite)test_clozeSentenceTexts[ test_incorrectLocation ]).Height / 2d;
									}
								}
								else
								{
									// The walk speed is 10 in GUI mode and 0.5 otherwise.
									float speedMultiplier = 10;
									if (!_automationDetector.IsGUIMode) speedMultiplier = 0.5f; 
									
									if ( _automation.Controller.WalkToPoint( ref _BeginPoint, _EndPoint, speedMultiplier, true ) == true )
									{
										_logger.Debug("@@@@ DEBUG @@@@ - MOUSE Release after WalkToPoint " + _EndPoint);
										_started = _dateTime.Now;
										_automation.Controller.ReleaseMouseButton(0,true);
									}
								}
							}
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.PutWordInSentenceCorrectState )]
		public void PutWordInSentenceCorrect()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.PutWordInSentenceCorrect();
				} 
				catch ( Exception e ) 
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						
						// Reaching the correct feedback after a deliberate wrong drop fails the
						// run.
						if ( correctAnswerExpected == false )
						{
							_logger.Error("**AUTOMATION TEST FAILED** - In PutWordInSentenceCorrectStateIndex when placing the word in the wrong sentence!");
							_passed = false;
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.PutWordInSentenceIncorrectState )]
		public void PutWordInSentenceIncorrect()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.PutWordInSentenceIncorrect();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 2:
					{
						// Reaching the wrong feedback after aiming correctly fails the run; the
						// flag is then set back to true for the next drag.
						if ( correctAnswerExpected == true )
						{
							_logger.Error("**AUTOMATION TEST FAILED** - In PutWordInSentenceIncorrectStateIndex when placing the word in the correct sentence!");
							_passed = false;
						}
						correctAnswerExpected = true;
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameSetupState )]
		public void MatchingGameSetup()
		{
			 // Handed to EmptyAutomationState; no scripted steps run in this state.
			 _automation.EmptyAutomationState( delegate(){ base.MatchingGameSetup(); }, StateManager.State, StateManager.Interaction);			
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameState )]
		public void MatchingGame()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.MatchingGame();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 3:
					{
						// Sorts each tile by its first child's "isCorrect" var; the cast throws if
						// that var is missing or not a bool, and the outer catch logs it. It also
						// starts the 200 ms timer for interaction 4.
						for ( int i=0; i<test_matchingTiles.Count; ++i )
						{
							if ( (bool)((Dictionary<string, object>)((ISprite)test_matchingTiles[ i ]).Children[ 0 ].Vars)[ "isCorrect" ] == true )
							{
								_correctWordIndex.Add( i );
							}
							else
							{
								_incorrectWordIndex.Add( i );
							}
						}
						_started = _dateTime.Now;
						break;
					}
					case 4:
					{
						// Presses tiles 0 to 3 in turn, one press or release per call. Each press
						// waits 200 ms after the previous release, and the release after the
						// fourth press, with the count now 4, ends the tour, so test_matchingTiles
						// needs at least four entries. After that, each call continues a drag.
						if ( ! _pressedEveryWordTile )
						{
							if ( (_dateTime.Now - _started).TotalMilliseconds > 200 )
							{
								if ( _automation.Controller.IsProcessingClick )
								{
									_automation.Controller.ReleaseMouseButton(0,true);
									if ( _tileWordPressedIndexCount == 4 )
									{
										_pressedEveryWordTile = true;
										_tileWordPressedIndexCount = 0;
									}
									else
										_started = _dateTime.Now;
								}
								else
								{
									_automation.Controller.ClickOnSprite(test_matchingTiles[ _tileWordPressedIndexCount++ ], true, 0, 0, 0, 10);
								}
							}
						}
						else
						{
							WalkTileWordToLandingLocation();
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameFirstIncorrectState )]
		public void MatchingGameFirstIncorrect()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.MatchingGameFirstIncorrect();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						
						break;
					}
					case 4:
					{
						// Aiming correctly yet landing in this state fails the run.
						if ( correctAnswerExpected == true )
						{
							_logger.Error("**AUTOMATION TEST FAILED** - In MatchingGameFirstIncorrect when placing the wrong word in the correct Tile location.");
							_passed = false;
						}
						
						// _incorrectWordClickCount - 1 indexes the tile dragged last, so at least
						// one wrong drag must come first; the run fails if that tile is still
						// Visible.
						if ( ((IVisibleComponent)test_matchingTiles[ _incorrectWordIndex[ (_incorrectWordClickCount-1) ] ]).Visible == true ) 
						{
							_logger.Error("**AUTOMATION TEST FAILED** - Word Tile in Matching mode should have been set to Grayed on a wrong choice and wasn't.");
							_passed = false;
						}
						break;
					}
					case 9:
					{
						if ( _automation.Controller.IsProcessingClick )
						{
							_logger.Info("***** " + "Releasing mouse button for Matching Click" + " *****");
							_automation.Controller.ReleaseMouseButton(0,true);
						}
						else
						{
							_automation.Controller.ClickOnSprite(test_matchingTitleOnBtn, true, 0, 0, 0, 10);
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameSecondIncorrectState )]
		public void MatchingGameSecondIncorrect()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.MatchingGameSecondIncorrect();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						// One wrong match has already happened, so arriving here while aiming
						// correctly fails the run.
						if ( correctAnswerExpected == true )
						{
							_logger.Error("**AUTOMATION TEST FAILED** - In MatchingGameSecondIncorrect when placing the correct word in the correct Tile location.");
							_passed = false;
						}
						break;
					}
					case 1:
					{
						// After the second wrong match the run switches to correct drags,
						// restarting the correct count at 0 so the first correct tile is used
						// next.
						answerCorrect = true;
						_correctWordClickCount = 0;
						break;
					}
					case 2:
					{
						WalkTileWordToLandingLocation();
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameFirstCorrectState )]
		public void MatchingGameFirstCorrect()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.MatchingGameFirstCorrect();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					// Interactions 0 to 3 each call VerifyFlow, matching the four keys registered
					// in the constructor; interactions 4 and 5 continue drags.
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 1:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 2:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 3:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 4:
					case 5:
					{
						WalkTileWordToLandingLocation();
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameDoneState )]
		public void MatchingGameDone()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.MatchingGameDone();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						// Sets answerCorrect from the test mode again, undoing the switch made in
						// MatchingGameSecondIncorrect before the next section.
						if ( _automation.TestMode == TestModes.AllAlwaysWin || _automation.TestMode == TestModes.Test )
							answerCorrect = true;
						else if ( _automation.TestMode == TestModes.AllAlwaysLose )
							answerCorrect = false;
						break;
					}
					case 2:
					{
						if ( _automation.Controller.IsProcessingClick )
						{
							_logger.Info("***** " + "Releasing mouse button for Sentence Click" + " *****");
							_automation.Controller.ReleaseMouseButton(0,true);
						}
						else
						{
							_automation.Controller.ClickOnSprite(test_sentenceTitleOnBtn, true, 0, 0, 0, 10);
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.MatchingGameShowoffState )]
		public void MatchingGameShowoff()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.MatchingGameShowoff();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 4:
					{
						if ( _automation.Controller.IsProcessingClick )
						{
							_logger.Info("***** " + "Releasing mouse button for Sentence Click" + " *****");
							_automation.Controller.ReleaseMouseButton(0,true);
						}
						else
						{
							_automation.Controller.ClickOnSprite(test_sentenceTitleActiveBtn, true, 0, 0, 0, 10);
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		[State( (Int32)StateIndex.MoreWordsState )]
		public void MoreWords()
		{
			// Handed to EmptyAutomationState; no scripted steps run in this state.
			_automation.EmptyAutomationState( delegate(){ base.MoreWords(); }, StateManager.State, StateManager.Interaction);
		}
		
		
		
		
		
		[State( (Int32)StateIndex.GameOverState )]
		public void GameOver()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.GameOver();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 2:
					{
						// The first call folds the flow check into _passed and posts it; every
						// later call at this interaction calls AutomationLetsGo instead.
						if ( ! posted )
						{
							_passed = _automation.VerifyFlowAtEnd(_passed);
							posted = true;
							_logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
							_automation.PostFinalResult(_passed);        
						}
						else
						{
							_automation.AutomationLetsGo(this);
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.DefinitionShowoffState )]
		public void DefinitionShowoff()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.DefinitionShowoff();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				
				switch ( _currentInteraction )
				{
					case 0:
					{
						_automation.VerifyFlow( StateManager.State, _currentInteraction );
						break;
					}
					case 4:
					{
						// Clicks the matching title button once: one call presses it, the next
						// call releases it, sets the flag and stamps _started, and later calls do
						// nothing.
						if ( _clickedMatchingAgain == false )
						{
							if ( ! _automation.Controller.IsProcessingClick )
							{
								_automation.Controller.ClickOnSprite(test_matchingTitleActiveBtn, true, 0, 0, 0, 10);
							}
							else
							{
								_clickedMatchingAgain = true;
								_started = _dateTime.Now;
								_automation.Controller.ReleaseMouseButton(0, true);
							}
						}
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		
		
		
		
		
		[State( (Int32)StateIndex.WordTranslationState )]
		public void WordTranslation()
		{
			// Handed to EmptyAutomationState; no scripted steps run in this state.
			_automation.EmptyAutomationState( delegate(){ base.WordTranslation(); }, StateManager.State, StateManager.Interaction);
		}

		/// <summary>
		/// Registered under the fixed literal state number; only interaction 53 acts, handing
		/// control back through AutomationLetsGo.
		/// </summary>
		[State( (Int32)StateIndex.RewardScreenState )]
		public void RewardScreenState()
		{
			if ( _automation.CheckToEndActivity() )
			{
				LetsGo();
				return;
			}
			
			try
			{
				_currentInteraction = StateManager.Interaction;
				try 
				{
					base.RewardScreenState();
				} 
				catch ( Exception e ) 
				{ 
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction); 
				}
				switch ( _currentInteraction )
				{
					case 53: 
					{
						_automation.AutomationLetsGo(this);
						break;
					}
					default:
					{
						break;
					}
				}
			} 
			catch ( Exception e ) 
			{ 
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); 
			}
		}
		#endregion
		
		
		#region FUNCTIONS
		
		/// <summary>
		/// Maps 1, 2 and 3 to the definition, matching and sentence title buttons, and fails the
		/// run if the chosen button is neither highlighted nor flashing; any other value checks
		/// nothing.
		/// </summary>
		public void TestForCorrectButtonHighlighted( int btnPosition )
		{
			if ( btnPosition == 1 )
			{
				if ( ((IHighlightable)test_definitionTitleOnBtn).IsHighlighted != true 
				    && ((IHighlightable)test_definitionTitleOnBtn).IsFlashing != true )
				{
					_logger.Error("**AUTOMATION TEST FAILED** - (definition) Title Button is NOT highlighted Or flashing and should be!");
					_passed = false;
				}
			}
			else if ( btnPosition == 2 )
			{
				if ( ((IHighlightable)test_matchingTitleOnBtn).IsHighlighted != true 
				    && ((IHighlightable)test_matchingTitleOnBtn).IsFlashing != true )
				{
					_logger.Error("**AUTOMATION TEST FAILED** - (matching) Title Button is NOT highlighted Or flashing and should be!");
					_passed = false;
				}
			}
			else if ( btnPosition == 3 )
			{
				if ( ((IHighlightable)test_sentenceTitleOnBtn).IsHighlighted != true 
				    && ((IHighlightable)test_sentenceTitleOnBtn).IsFlashing != true )
				{
					_logger.Error("**AUTOMATION TEST FAILED** - (sentence) Title Button is NOT highlighted Or flashing and should be!");
					_passed = false;
				}
			}
		}
		
		/// <summary>
		/// A drag in two phases across calls. With no click in progress, it presses the next
		/// correct or incorrect tile according to answerCorrect, records that tile's midpoint as
		/// the start, and sets the target. With a click in progress, it walks at speed 10 and
		/// releases on arrival.
		/// </summary>
		public void WalkTileWordToLandingLocation()
		{
			if ( ! _automation.Controller.IsProcessingClick )
			{
				// Each kind is dragged at most twice. With _correctWordIndex holding 1 and 3,
				// count 0 drags tile 1 and count 1 drags tile 3; once the count reaches 2 no tile
				// is pressed, though _EndPoint is still chosen.
				if ( answerCorrect == true && _correctWordClickCount < 2 )
				{
					_logger.Info("***** " + "Initial Click on Correct Tile Word" + " ***** _correctWordIndex (" + _correctWordIndex[ _correctWordClickCount ] + ")");
					_automation.Controller.ClickOnSprite( test_matchingTiles[ _correctWordIndex[ _correctWordClickCount ] ], true, 0, 0, 0, 10);
					_BeginPoint = test_matchingTiles[ _correctWordIndex[ _correctWordClickCount ] ].GetMidPoint();
					_correctWordClickCount += 1;
					correctAnswerExpected = true;
				}
				else if ( answerCorrect == false && _incorrectWordClickCount < 2 )
				{
					_logger.Info("***** " + "Initial Click on InCorrect Tile Word" + " ***** _inorrectWordIndex (" + _incorrectWordIndex[ _incorrectWordClickCount ] + ")");
					_automation.Controller.ClickOnSprite( test_matchingTiles[ _incorrectWordIndex[ _incorrectWordClickCount ] ], true, 0, 0, 0, 10);
					_BeginPoint = test_matchingTiles[ _incorrectWordIndex[ _incorrectWordClickCount ] ].GetMidPoint();
					_incorrectWordClickCount += 1;
					correctAnswerExpected = false;
				}
				
				// Aims at the first highlight tile unless its "filled" var is true, otherwise at
				// the second; the cast throws if the var is missing or not a bool, and the calling
				// state's outer catch logs it.
				if ( ! (bool)((Dictionary<string, object>)((ISprite)test_correctTileHi1).Vars)[ "filled" ] )
				{
					_EndPoint = test_correctTileHi1.GetMidPoint();
				}
				else
				{
					_EndPoint = test_correctTileHi2.GetMidPoint();
				}
			} 
			else 
			{
				if ( _automation.Controller.WalkToPoint( ref _BeginPoint, _EndPoint, 10f, true ) == true )
				{
					_logger.Debug("@@@@ DEBUG @@@@ - MOUSE Release after WalkToPoint " + _EndPoint);
					_automation.Controller.ReleaseMouseButton(0,true);
				}
			}
		}
		
		#endregion
	}
}
