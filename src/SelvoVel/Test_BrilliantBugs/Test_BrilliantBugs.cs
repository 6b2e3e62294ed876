/*
 * Drives the BrilliantBugs spelling activity under test automation by subclassing it and wrapping
 * each numbered state. Each wrapper first runs the activity's own state method. At chosen
 * interactions it then types a letter, taps an on-screen key, or clicks a word, picking right or
 * wrong answers from the test mode. _wordNumber, _letterIndex and _questionNum carry progress
 * across states, and State 9 moves on to the next word. Interaction 0 of most states calls
 * VerifyFlow against the "state.0" keys registered by setFlow, and reaching a wrong-answer state
 * in the opposite forced mode clears _passed. State 11 then posts that result over several
 * successive calls.
 */
using System;
using System.Collections.Generic;

using SelvoVel.BrilliantBugs;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Attributes;
using ValneRex.Enum.Automation;
using ValneRex.Factory;
using ValneRex.Primitives;

namespace SelvoVel.Test_BrilliantBugs
{
	[AutomationActivityTest]
	[AutomationMode(TestModes.ForcedCorrect, true)]
	[AutomationMode(TestModes.ForcedIncorrect, true)]
	public class Test_BrilliantBugs : BrilliantBugs.BrilliantBugs
	{
		#region Variables

		const int TWO = 2;

		/// <summary>
		/// Shared automation service: it supplies the test mode, the flow table, the script
		/// answers, the input controller and the error logging used by every state.
		/// </summary>
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private readonly IAutomationDetector _automationDetector;
		/// <summary>
		/// Key sprite chosen for the current letter, held across calls so the release step acts on
		/// the same key that was pressed.
		/// </summary>
		private IButtonSprite _keySpriteToUse;
		private DateTime _started = DateTime.Now;
		
		/// <summary>
		/// Maps straight onto the automation's EndTest flag; the class keeps no separate copy.
		/// </summary>
		private bool _letsGo
		{
			get{ return _automation.EndTest; }
			set{ _automation.EndTest = value; }
		}
		/// <summary>
		/// Copied from StateManager.Interaction at the start of each wrapper, after the activity's
		/// own state has run, and then used to pick the action.
		/// </summary>
		private int _currentInteraction = -1;
		
		private bool _passed = true;
		private bool _posted = false;
		private bool _debug = false;
		
		/// <summary>
		/// Index into Test_WordTexts of the word being spelled; State 9 increments it once the
		/// correct sentence is done.
		/// </summary>
		private int _wordNumber = 0;
		/// <summary>
		/// Position of the next letter within the current word; GetCorrectLetter advances it
		/// through a ref parameter and State 9 resets it to 0.
		/// </summary>
		private int _letterIndex = 0;
		/// <summary>
		/// One-based question counter, raised after each sentence state; it is also the key passed
		/// to GetAnswer in Script mode.
		/// </summary>
		private int _questionNum = 1;
		
		// for the sentences
		private int _currentSentence = 1;
		/// <summary>
		/// Media name of the last wrong word clicked, so the next wrong pick in a sentence is a
		/// different word.
		/// </summary>
		private string _previousGuess = "";
		
		// for clicking on the key board
		private string _letterToUse = "";
		/// <summary>
		/// Computed at one interaction and clicked at a later one, so it has to live across calls.
		/// </summary>
		private Point _pointToClick = default(Point);
		private DateTime _startTime;
		/// <summary>
		/// Filled in the constructor; GetIncorrectLetter scans it in order for a letter the word
		/// lacks.
		/// </summary>
		private List<Char> _vowelsAndMiscLetters = new List<Char>();
		/// <summary>
		/// True while no key press is pending; ClickOnKey clears it on press and sets it on
		/// release, so a new letter is chosen only after the previous key is released.
		/// </summary>
		private bool _runMe = true;
		private readonly IDateTime _dateTime;

		private int waitTime = 1000;
		#endregion Variables

		Dictionary<string,object> listScriptString = null;
		
		
		#region State Machine
		
		[State(1)]
		public void State1()
		{
			// States 1 and 2 need no input, so the automation's empty-state helper runs the
			// activity state on its own.
			_automation.EmptyAutomationState(Initialize_State, StateManager.State, StateManager.Interaction);
		}
		
		[State(2)]
		public void State2()
		{
			_automation.EmptyAutomationState(Word_Intro_State, StateManager.State, StateManager.Interaction);
		}
		
		[State(3)]
		public void State3()
		{
			if (_automation.CheckToEndActivity())
				LetsGo();
			else
			{
				// The outer try logs faults in the automation code; the inner try logs faults
				// thrown by the activity state, so a failing activity step still lets the
				// automation input below run.
				try
				{
					_currentInteraction = StateManager.Interaction;
					
					try
					{
						Word_Typing_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
						
						case 3:
							// Touch screens need a visible key sprite to be pressed and then
							// released across calls. Other platforms get a single SendKey, which
							// picks a fresh letter, and so advances _letterIndex, on each call.
							if(IsTouchScreen)
							{
								if(_runMe)
								{
									// Guarded by _runMe so the letter index moves only once per
									// key press, not on the call that releases the key.
									_letterToUse = FindLetterToType(_wordNumber, ref _letterIndex).ToString();
									_keySpriteToUse = Test_keyboardSprite.GetKeyButton(_letterToUse[0]
																						.ToLanvaniaKeyCode());
								}
								
								if(_debug)
								{
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Letter to use {0}", _letterToUse));
									// Children[3] of the key sprite is read only for this debug
									// line; it is never executed unless _debug is true.
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Code Name to use {0}", _keySpriteToUse.Children[3].SpriteController.Name));
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Sprite to use {0}", _keySpriteToUse));
								}
								
								ClickOnKey(_keySpriteToUse);
							}
							else
							{
								_automation.Controller.SendKey(FindLetterToType(_wordNumber, ref _letterIndex), KeyboardEvent.Changed);
							}
						break;
					}
				}
				catch(Exception e)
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
						Incorrect_Letter_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0: 
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							// State 4 is the wrong-letter feedback, so in ForcedCorrect mode
							// reaching it means the activity took a correct key as wrong.
							if(_automation.TestMode == TestModes.ForcedCorrect)
							{
								_logger.Error(string.Format("@@@@ DEBUG @@@@ IncorrectLetterState -- FAILED -- TestMode: {0} -- An incorrect answer was picked while and should not have been -- quesiton {1}", _automation.TestMode, _questionNum));
								_passed = false;
							}
						}							
						break;
						
						// Same typing sequence as State 3 case 3, run here at interaction 4 so the
						// next letter is typed after wrong-letter feedback.
						case 4:
						{
							if(IsTouchScreen)
							{
								if(_runMe)
								{
									_letterToUse = FindLetterToType(_wordNumber, ref _letterIndex).ToString();
									_keySpriteToUse = Test_keyboardSprite.GetKeyButton(_letterToUse[0]
																						.ToLanvaniaKeyCode());
								}
								
								if(_debug)
								{
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Letter to use {0}", _letterToUse));
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Code Name to use {0}", _keySpriteToUse.Children[3].SpriteController.Name));
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Sprite to use {0}", _keySpriteToUse));
								}
								
								ClickOnKey(_keySpriteToUse);
							}
							else
							{
								_automation.Controller.SendKey(FindLetterToType(_wordNumber, ref _letterIndex), KeyboardEvent.Changed);
							}
						}							
						break;
					}
				}
				catch(Exception e)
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
						Correct_Letter_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0: 
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							// Mirror of State 4: in ForcedIncorrect every typed letter is wrong,
							// so reaching correct-letter feedback fails the run.
							if(_automation.TestMode == TestModes.ForcedIncorrect)
							{
								_logger.Error(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- FAILED -- TestMode: {0} -- A correct answer was picked and should not have been -- question {1}", _automation.TestMode, _questionNum));
								_passed = false;
							}
						}
						break;
						
						case 2:
						{
							if(IsTouchScreen)
							{
								if(_runMe)
								{
									_letterToUse = FindLetterToType(_wordNumber, ref _letterIndex).ToString();
									_keySpriteToUse = Test_keyboardSprite.GetKeyButton(_letterToUse[0]
																						.ToLanvaniaKeyCode());
								}
								
								if(_debug)
								{
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Letter to use {0}", _letterToUse));
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Code Name to use {0}", _keySpriteToUse.Children[3].SpriteController.Name));
									_logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Sprite to use {0}", _keySpriteToUse));
								}
								
								ClickOnKey(_keySpriteToUse);
							}
							else
							{
								_automation.Controller.SendKey(FindLetterToType(_wordNumber, ref _letterIndex), KeyboardEvent.Changed);
							}
						}							
						break;
					}
				}
				catch(Exception e)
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
						Word_Sentence_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0: 
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							// Each sentence round counts as its own question, so Script mode looks
							// up a separate answer for it.
							_questionNum++;
						break;
						
						case 4:
							// The target point is computed at interaction 4 and the click happens
							// at interaction 5, when the sentence words are placed on screen.
							_pointToClick = FindWordToClick(_wordNumber, ref _previousGuess);
						break;
						
						case 5:
							// ClickLocation returns true only on the call that releases the mouse,
							// so the sentence counter goes up once per completed click.
							if(ClickLocation(_pointToClick))
								_logger.Info(string.Format("          @@@@@@@@@  ClickingWord in Sentence ({0})  @@@@@@@@", _currentSentence++), false);
						break;
					}
				}
				catch(Exception e)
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
						First_Incorrect_Sentence_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							if(_automation.TestMode == TestModes.ForcedCorrect)
							{
								_logger.Error(string.Format("@@@@ DEBUG @@@@ FirstIncorrectSentenceState -- FAILED -- TestMode: {0} -- An incorrect word was selected in the sentence and should not have been -- quesiton {1}", _automation.TestMode, _questionNum));
								_passed = false;
							}
						}							
						break;

						case 1:
							_pointToClick = FindWordToClick(_wordNumber, ref _previousGuess);
						break;
						
						case 2:
							ClickLocation(_pointToClick);
						break;
					}
				}
				catch(Exception e)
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
						Second_Incorrect_Sentence_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0:
						{
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							
							if(_automation.TestMode == TestModes.ForcedCorrect)
							{
								_logger.Error(string.Format("@@@@ DEBUG @@@@ SecondIncorrectSentenceState -- FAILED -- TestMode: {0} -- An incorrect word was selected in the sentence and should not have been -- quesiton {1}", _automation.TestMode, _questionNum));
								_passed = false;
							}
						}							
						break;

						case 2:
							// Passing true forces the correct word whatever the test mode, so the
							// question is answered correctly at this point.
							_pointToClick = FindWordToClick(_wordNumber, ref _previousGuess, true);
						break;
						
						case 3:
							ClickLocation(_pointToClick);
						break;
					}
				}
				catch(Exception e)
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
						Correct_Sentence_State();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0: 
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							_questionNum++;
							// The correct sentence finishes a word: move to the next entry in
							// Test_WordTexts and restart its spelling at the first letter.
							_wordNumber++;
							_letterIndex = 0;
						break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
		}
		
		[State(10)]
		public void State10()
		{
			_automation.EmptyAutomationState(Review_Word_State, StateManager.State, StateManager.Interaction);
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
						End_State();
					}
					
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						case 0: 
							_automation.VerifyFlow(StateManager.State, _currentInteraction);
							// Resets the automation's step counter so the posting sequence in case
							// 3 starts from step 0.
							_automation.State = 0;
						break;
						
						case 3:
							// Runs one step per call: check the flow and fold the result into
							// _passed, log the summary, post the result, then mark it posted.
							// Later calls hand control to AutomationLetsGo.
							if (!_posted)
							{
								switch (_automation.State)
								{
									case 0:
										_passed = _automation.VerifyFlowAtEnd(_passed);
										_automation.State += 1;
									break;
									
									case 1:
										_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet + ", Ending Question Number = " + _questionNum, false);
										_automation.State += 1;
									break;
									
									case 2:
										
										_automation.PostFinalResult(_passed);
										_automation.State += 1;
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
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
		}
		
		[State(-9999)]
		public void RewardScreenState()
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
						base.RewardScreenState();
					}
					catch(Exception e)
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}
					
					switch (_currentInteraction)
					{
						// The reward screen ends the run at its interaction 53 by handing control
						// back to the automation.
						case 53:  _automation.AutomationLetsGo(this);      break;
					}
				}
				catch(Exception e)
				{
					_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
				}
			}
		}
		
		#endregion State Machine
		
		#region LetsGo
		public override void LetsGo()
		{
			_automation.LetsGo(this);
		}
		#endregion LetsGo
		
		#region Methods
		
		public Test_BrilliantBugs(
			ActivityDependencies dependencies, 
			IAutomationDetector automationDetector, 
			IRandomFactory randomFactory, 
			IAudioSyncHighlighterFactory audioSyncHighlighterFactory, 
			IProgressDotsFactory progressDotsFactory,
			IAutomation auto,
			IDateTime dateTime)
			: 
			base(dependencies, randomFactory, audioSyncHighlighterFactory, progressDotsFactory)
		{
			_dateTime = dateTime;
			// Overwrites the field initialiser with the injected clock, so timings go through
			// IDateTime.
			_started = _dateTime.Now;
			
			_automation = auto;
			_logger = dependencies.Logger;
			this._automationDetector = automationDetector;
			
			_automation.SetupAutomation(this, true);
			
			// _debug is a constant false here, so the grid and mouse indicator appear only if that
			// field is edited.
			if (_debug)
			{
				_automation.Controller.CreateGrid(this);
				_automation.Controller.CreateMouseIndicator(this);
			}
			
			setFlow();
			setupScripting();
			
			// Candidate wrong letters, tried in this order; the first one not found in the target
			// word is typed.
			_vowelsAndMiscLetters.Add('a');
			_vowelsAndMiscLetters.Add('e');
			_vowelsAndMiscLetters.Add('i');
			_vowelsAndMiscLetters.Add('o');
			_vowelsAndMiscLetters.Add('u');
			_vowelsAndMiscLetters.Add('z');
			_vowelsAndMiscLetters.Add('x');
			_vowelsAndMiscLetters.Add('v');
		}

		/// <summary>
		/// Two-phase click across successive calls. The first call presses at the location and
		/// returns false; the next call, with the click still processing, releases button 0 and
		/// returns true.
		/// </summary>
		private bool ClickLocation(Point location)
		{
			if(!_automation.Controller.IsProcessingClick)
			{
				_automation.Controller.ClickOnPoint(location);
				return false;
			}
			_automation.Controller.ReleaseMouseButton(0, true);
			return true;

		}
		
		/// <summary>
		/// Registers the flow keys that VerifyFlow checks. 1 + ".0" concatenates to "1.0", meaning
		/// state 1, interaction 0. States 1–3, 6 and 9–11 are always expected; state 5 only in
		/// ForcedCorrect or ForcedRandom; states 4, 7 and 8 only in ForcedIncorrect.
		/// </summary>
		private void setFlow()
		{
			_automation.Flow.Add(1+ ".0", false);
			_automation.Flow.Add(2+ ".0", false);
			_automation.Flow.Add(3+ ".0", false);
			_automation.Flow.Add(6+ ".0", false);
			_automation.Flow.Add(9+ ".0", false);
			_automation.Flow.Add(10+ ".0", false);
			_automation.Flow.Add(11+ ".0", false);

			if (_automation.TestMode == TestModes.ForcedCorrect || _automation.TestMode == TestModes.ForcedRandom)
			{
				 _automation.Flow.Add(5+ ".0", false);
			}
				
			if (_automation.TestMode == TestModes.ForcedIncorrect)
			{
				_automation.Flow.Add(4+ ".0", false);
				_automation.Flow.Add(7+ ".0", false);
				_automation.Flow.Add(8+ ".0", false);
			}
		}

		private void setupScripting()
		{
			// The script is used only when one exists and the Sequence bit is not set in TestType;
			// a bitwise AND isolates that flag.
			if(_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
			{
				_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
				listScriptString = _automation.Script;
			}
			else 
				_logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);
			
			
			if(listScriptString != null)
			{
				if(listScriptString.Count >= 1)
					_logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
			}
			else
				_logger.Info("**** DEBUG **** listScriptString = null", false);
		
		}
		
		/// <summary>
		/// Chooses the letter by test mode. ForcedCorrect types the next letter of the word, and
		/// ForcedIncorrect a letter absent from it. ForcedRandom chooses between them by
		/// RandomFactory.Next(1). Script mode asks GetAnswer for the current question and adds the
		/// matching flow key (5.0 for correct, 4.0 for wrong) if missing. Any other mode fails the
		/// test and returns '\0'.
		/// </summary>
		private char FindLetterToType(int wordNumber, ref int letterIndex)
		{
			if(_automation.TestMode == TestModes.ForcedCorrect)
				return 		(GetCorrectLetter(wordNumber, ref letterIndex));
			else
				if(_automation.TestMode == TestModes.ForcedIncorrect)
					return  (GetIncorrectLetter(wordNumber));
				else
					if(_automation.TestMode == TestModes.ForcedRandom)
					{
						if(RandomFactory.Next(1) == 0)
							return 	(GetCorrectLetter(wordNumber, ref letterIndex));
						else
							return  (GetIncorrectLetter(wordNumber));
					}
					else
						if(_automation.TestMode == TestModes.Script)
						{
							if(_automation.GetAnswer(_questionNum.ToString()))
							{
								if(!_automation.Flow.ContainsKey(5+ ".0"))
								{
									_automation.Flow.Add(5+ ".0", false);
								}
								return 	(GetCorrectLetter(wordNumber, ref letterIndex));
							}
							else
							{
								if(!_automation.Flow.ContainsKey(4+ ".0"))
								{
									_automation.Flow.Add(4+ ".0", false);
								}
								return  (GetIncorrectLetter(wordNumber));
							}
						}
						else
						{
							_passed = false;
							_logger.Error("Test mode was invalid. Didn't return a letter to type.");
							return '\0';
						}
			
		}
						
		/// <summary>
		/// Returns the letter at letterIndex in the word's media name and advances the caller's
		/// index. For "ant" with index 1 it returns 'n' and leaves index at 2.
		/// </summary>
		private char GetCorrectLetter(int wordNumber, ref int letterIndex)
		{
			var media = Test_WordTexts[wordNumber].MediaName;
			char currentLetter = media[letterIndex];
			
			if(_debug)
			{
				_logger.Warning(string.Format("@@@@ DEBUG @@@@ Keyboard Position A {0}", Test_keyboardSprite.GetKeyButton(media[letterIndex].ToLanvaniaKeyCode())));
			}
			
			letterIndex++;
			
			return currentLetter;
		}
		
		/// <summary>
		/// Returns the first letter in _vowelsAndMiscLetters that the word does not contain. For
		/// "cat", 'a' is present and 'e' is not, so 'e' is returned. If the word holds all eight
		/// letters, chosenIndex stays 0 and 'a' is returned.
		/// </summary>
		private char GetIncorrectLetter(int wordNumber)
		{
			var media = Test_WordTexts[wordNumber].MediaName;
			int chosenIndex = 0;
			
			for(int i = 0; i < _vowelsAndMiscLetters.Count; i++)
			{
				if(!media.Contains(_vowelsAndMiscLetters[i].ToString()))
				{
					chosenIndex = i;
					break;
				}
			}
			
			return _vowelsAndMiscLetters[chosenIndex];
		}
		
		/// <summary>
		/// Pressing and releasing happen on separate calls. If no click is processing, it presses
		/// the sprite, clears _runMe and stamps _startTime. Otherwise it releases and sets _runMe
		/// again; in debug mode it waits until the key has been held over 200 ms.
		/// </summary>
		private void ClickOnKey(ISprite skey)
		{
			if (_automation.Controller.IsProcessingClick)
			{
				if(_debug)
				{
					if((_dateTime.Now - _startTime).TotalMilliseconds > 200)
					{
						_automation.Controller.ReleaseMouseButton(0, true);
						_runMe = true;
					}
				}
				else
				{
					_automation.Controller.ReleaseMouseButton(0, true);
					_runMe = true;
				}
			}
			else
			{
				_automation.Controller.ClickOnSprite(skey);
				_runMe = false;
				_startTime = _dateTime.Now;
			}
		}
		
		/// <summary>
		/// Same mode dispatch as FindLetterToType, returning a screen point instead. forcedCorrect
		/// overrides the mode, and an invalid mode fails the test and yields (0,0).
		/// </summary>
		private Point FindWordToClick(int wordNumber, ref string previousGuess, bool forcedCorrect = false)
		{
			if(_automation.TestMode == TestModes.ForcedCorrect || forcedCorrect)
				return 			(GetCorrectWord(wordNumber));
			
			else if(_automation.TestMode == TestModes.ForcedIncorrect)
				return  (GetIncorrectWord(wordNumber, ref previousGuess));
				
			else if(_automation.TestMode == TestModes.ForcedRandom)
			{
				if(RandomFactory.Next(1) == 0)
					return (GetCorrectWord(wordNumber));
				else
					return  (GetIncorrectWord(wordNumber, ref previousGuess));
			}
			
			else if(_automation.TestMode == TestModes.Script)
			{
				if(_automation.GetAnswer(_questionNum.ToString()))
				{
					if(!_automation.Flow.ContainsKey(5+ ".0"))
					{
						_automation.Flow.Add(5+ ".0", false);
					}
					return (GetCorrectWord(wordNumber));
				}
				else
				{
					if(!_automation.Flow.ContainsKey(4+ ".0"))
					{
						_automation.Flow.Add(4+ ".0", false);
					}
					return  (GetIncorrectWord(wordNumber, ref previousGuess));
				}
			}
						
			else
			{
				_passed = false;
				_logger.Error("Test mode was invalid. Didn't return a letter to type.");
				return new Point(0,0);
			}
		}
		
		/// <summary>
		/// The result is the centre of the matching word's screen rectangle: its ScreenLocation
		/// plus half its width and height.
		/// </summary>
		private Point GetCorrectWord(int wordNumber)
		{
			Point pointToClick = new Point(0,0);
			Point nextLocation = new Point(0,0);
			
			// Outside GUI mode the sentence words are laid out here left to right with an 11-unit
			// gap. "." and "," are first pulled back 11 units so they sit against the previous
			// word. Each word also starts flashing.
			if(!_automationDetector.IsGUIMode)
			{
				foreach(IText sentenceUsed in Test_SentenceWords)
				{
					
					if(sentenceUsed.GetText() == "." || sentenceUsed.GetText() == ",")
					{
						nextLocation.X -= 11;
					}
					sentenceUsed.Location = nextLocation;
					nextLocation = new Point(sentenceUsed.X+sentenceUsed.Width+11, sentenceUsed.Y);
					HighlightableHelperMethods.StartFlashing(sentenceUsed);
					
					pointToClick = sentenceUsed.ScreenLocation;
					pointToClick.X += sentenceUsed.Width*0.5f;
					pointToClick.Y += sentenceUsed.Height*0.5f;
				
					_logger.Info(string.Format("          @@@@@@@@@  Word In Current Sentence ({0}), WordLocation = {1}, (Width,Height) = ({2},{3})  @@@@@@@@", sentenceUsed.MediaName, pointToClick, sentenceUsed.Width, sentenceUsed.Height), false);
				}
			}
			
			foreach(IText wordUsed in Test_SentenceWords)
			{
				// Matches by media name against the target word and stops at the first hit.
				if(wordUsed.MediaName == Test_WordTexts[wordNumber].MediaName)
				{
					pointToClick = wordUsed.ScreenLocation;
					pointToClick.X += wordUsed.Width*0.5f;
					pointToClick.Y += wordUsed.Height*0.5f;
					
					_logger.Info(string.Format("          @@@@@@@@@  CorrectWord to Click ({0}), wordNumber = ({1}), PointToClick = {2}  @@@@@@@@", wordUsed.MediaName, wordNumber, pointToClick), false);
					
					break;
				}
			}
			
			// (0,0) doubles as the not-found marker, so the test is failed and the error logged.
			if(pointToClick == new Point(0,0))
			{
				_passed = false;
				_logger.Error("Couldn't find correct word to click");
			}
			
			return pointToClick;
		}
		
		/// <summary>
		/// Picks the first sentence word that is neither the target nor the last wrong guess, and
		/// records it as the new previous guess. For "the bug ran" with target "bug", the first
		/// call picks "the" and the next picks "ran".
		/// </summary>
		private Point GetIncorrectWord(int wordNumber, ref string previousGuess)
		{
			Point pointToClick = new Point(0,0);
			
			foreach(IText wordUsed in Test_SentenceWords)
			{
				if(wordUsed.MediaName != Test_WordTexts[wordNumber].MediaName && wordUsed.MediaName != previousGuess)
				{
					previousGuess = wordUsed.MediaName;
					// Centre point from ScreenX/ScreenY plus half the width and height; (0,0)
					// afterwards means no eligible word was found.
					pointToClick = new Point(wordUsed.ScreenX + wordUsed.Width/2, wordUsed.ScreenY + wordUsed.Height/2);
						
					break;
				}
			}
			
			if(pointToClick == new Point(0,0))
			{
				_passed = false;
				_logger.Error("Couldn't find incorrect word to click");
			}
			
			return pointToClick;
		}
		
		#endregion Methods
	}
}
