/*
 * Runs an automated pass over the FixItUp activity by subclassing it and wrapping each base state.
 * Each state handler runs the base state, logs any exception through the automation object, and on
 * one chosen interaction calls ProcessPage. ProcessPage is a step machine keyed by
 * _automation.State, and each call runs one step. Negative steps release the mouse button, then
 * call PreviousState and increment State, so a click step hands off to the step after the one that
 * clicked. The steps click the word's bullet dots and the affix, fill the blanks, and drag every
 * paragraph word twice (first offset by one hotspot, then to its correct hotspot), then verify the
 * flow and post the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel;
using SelvoVel.FixItUp;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_FixItUp
{
	[AutomationActivityTest()]
	public class Test_FixItUp : FixItUp.FixItUp
	{
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private IDateTime _dateTime;
		private readonly IAutomationDetector _automationDetector;

		/// <summary>
		/// Stays -1 until a state handler copies StateManager.Interaction into it.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Starts true; only VerifyFlowAtEnd in step 15 can change it, and step 16 posts it.
		/// </summary>
		private bool _passed = true;

		private Dictionary<string, bool> flow = new Dictionary<string, bool>();

		/// <summary>
		/// Screen positions of the bullet characters in WordText, rebuilt in step 0; indexed with
		/// CorrectBullet - 1, so CorrectBullet is used as a 1-based dot number.
		/// </summary>
		private List<Point> _dot;
		/// <summary>
		/// Index into WordList for the drag steps; it is reset to 0 only when the second, correct
		/// pass begins in step 12.
		/// </summary>
		private int _wordIndex = 0;
		/// <summary>
		/// Timestamp used by the timed waits in steps 7 and 12.
		/// </summary>
		private DateTime _clickTime;
		/// <summary>
		/// Passed by ref to WalkToPoint in step -8, so the drag position moves toward _endPoint
		/// over successive calls.
		/// </summary>
		private Point _startPoint;
		private Point _endPoint;
		/// <summary>
		/// Maps each blank's correct word, with edge punctuation stripped, to the order of that
		/// blank in the paragraph, which is also its hotspot index.
		/// </summary>
		private Dictionary<string, int> CorrectPlacement = new Dictionary<string, int>();
		/// <summary>
		/// False on the first drag pass, where each word goes one hotspot past its correct one;
		/// true on the second pass.
		/// </summary>
		private bool _dropCorrect = false;
		/// <summary>
		/// True when there is only one bullet, so step 0 skipped the wrong-dot click in step 1.
		/// </summary>
		private bool _skippedWordDot;

		public Test_FixItUp(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, IParagraphWithHotspotsFactory hotspotsFactory)
		: base(dependencies, hotspotsFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;

			// Registers this activity with the automation object before the Flow keys are added
			// and the step machine starts.
			_automation.SetupAutomation(this, true);

			// Step 0 is the bullet scan, so ProcessPage begins there on its first call.
			_automation.State = 0;

			// Flow keys are "state.interaction"; most match the interaction where that state's
			// handler calls ProcessPage, e.g. "1.10" for ChopIt_State case 10, while "6.0" and
			// "8.0" belong to states that never call ProcessPage.
			_automation.Flow.Add(string.Format("{0}.10", 1), false);

			_automation.Flow.Add(string.Format("{0}.4", 2), true);
			    
			_automation.Flow.Add(string.Format("{0}.8", 3), false);

			_automation.Flow.Add(string.Format("{0}.6", 4), false);

			_automation.Flow.Add(string.Format("{0}.5", 5), false);

			_automation.Flow.Add(string.Format("{0}.0", 6), false);

			_automation.Flow.Add(string.Format("{0}.2", 7), false);

			_automation.Flow.Add(string.Format("{0}.0", 8), false);

			_automation.Flow.Add(string.Format("{0}.7", 9), false);

			_automation.Flow.Add(string.Format("{0}.3", 10), false);

			_automation.Flow.Add(string.Format("{0}.5", 11), false);

			_automation.Flow.Add(string.Format("{0}.6", 12), true);
			
			_automation.Flow.Add(string.Format("{0}.8", 13), true);

			_dateTime = datetime;
			_automationDetector = automationDetector;
		}

		#region state states
		/// <summary>
		/// If CheckToEndActivity is true, LetsGo runs instead of the base state. Otherwise the base
		/// call has its own try, so activity errors are logged apart from automation errors and the
		/// ProcessPage switch still runs.
		/// </summary>
		[State(1)]
		public void ChopIt_State()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					// Read before the base state runs, so the switch acts on the interaction this
					// call started with, even if the base state moves it on.
					_currentInteraction = StateManager.Interaction;
					try
					{
						base.ChopIt_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 10:
							// The state passed here is StateManager.State read after the base
							// call, while the interaction is the value read before it.
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper as ChopIt_State; the step machine advances only on interaction 4.
		/// </summary>
		[State(2)]
		public void WrongChop_State()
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
						base.WrongChop_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 4:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 8.
		/// </summary>
		[State(3)]
		public void RightChop_State()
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
						base.RightChop_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 8:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 6.
		/// </summary>
		[State(4)]
		public void Meaning_State()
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
						base.Meaning_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 6:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 5.
		/// </summary>
		[State(5)]
		public void WrongWord_State()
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
						base.WrongWord_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 5:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Handled entirely by EmptyAutomationState with the base method; this state never advances
		/// the step machine.
		/// </summary>
		[State(6)]
		public void CorrectWord_State()
		{
			_automation.EmptyAutomationState(base.CorrectWord_State, StateManager.State, StateManager.Interaction);
		}


		/// <summary>
		/// Same wrapper; the step machine advances only on interaction 2.
		/// </summary>
		[State(7)]
		public void PlayWord_State()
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
						base.PlayWord_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch ( _currentInteraction )
					{
						case 2:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Like CorrectWord_State, delegated whole to EmptyAutomationState with no ProcessPage
		/// call.
		/// </summary>
		[State(8)]
		public void Pause_State()
		{
			_automation.EmptyAutomationState(base.Pause_State, StateManager.State, StateManager.Interaction);
		}


		/// <summary>
		/// Same wrapper; the step machine advances only on interaction 7.
		/// </summary>
		[State(9)]
		public void ReadParagraph_State()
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
						base.ReadParagraph_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 7:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 3.
		/// </summary>
		[State(10)]
		public void FillInTheBlank_State()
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
						base.FillInTheBlank_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 3:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 5.
		/// </summary>
		[State(11)]
		public void WrongParagraph_State()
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
						base.WrongParagraph_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 5:
							ProcessPage(StateManager.State, _currentInteraction);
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
		public void CorrectParagraph_State()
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
						base.CorrectParagraph_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 4:
							// For data sets divisible by 4 (e.g. DataSet 8), the flow must also
							// reach "14.1", the interaction where ActivityComplete calls
							// ProcessPage; ContainsKey keeps repeat visits from adding the key
							// twice.
							if (DataSet % 4 == 0)
							{
								if (!_automation.Flow.ContainsKey(string.Format("{0}.1", 14)))	
								{
									_automation.Flow.Add(string.Format("{0}.1", 14), false);
								}
							}
							break;
						case 6:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 8.
		/// </summary>
		[State(13)]
		public void Reminder_State()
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
						base.Reminder_State();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 8:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// Same wrapper; the step machine advances only on interaction 1, the "14.1" key added in
		/// CorrectParagraph_State.
		/// </summary>
		[State(14)]
		public void ActivityComplete()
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
						base.ActivityComplete();
					}
					catch( Exception e )
					{
						_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
					}

					switch (_currentInteraction)
					{
						case 1:
							ProcessPage(StateManager.State, _currentInteraction);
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
		/// On interaction 53 control is handed to AutomationLetsGo directly, with no ProcessPage
		/// step.
		/// </summary>
		[State(-9999)]
		public void RewardScreenState()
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
						base.RewardScreenState();
					}
					catch( Exception e )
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
		}
		#endregion

		private void ProcessPage(int state, int interaction)
		{
			// Flow is checked only for registered "state.interaction" keys; unregistered pairs
			// still run a step.
			if (_automation.Flow.ContainsKey(string.Format("{0}.{1}", state, interaction)))
				_automation.VerifyFlow(StateManager.State, interaction);

			switch (_automation.State)
			{
				#region drop steps

				case -8:
				// WalkToPoint moves _startPoint toward _endPoint with a step of 2 and returns true
				// on arrival; only then is the button released and the machine advanced.
				if (_automation.Controller.WalkToPoint(ref _startPoint, _endPoint, 2, true))
				{
					_automation.Controller.ReleaseMouseButton(0);
					_automation.PreviousState();
					_automation.State++;
				}
				break;

				case -2:
				_automation.Controller.ReleaseMouseButton(0, true);
				_automation.PreviousState();
				_automation.State++;
				break;

				case -1:
				_automation.Controller.ReleaseMouseButton(0);
				_automation.PreviousState();
				_automation.State++;
				break; 

				#endregion

				#region click steps
				case 0:
				// Each bullet character index starts with a (-2, -2) marker meaning "not yet
				// located"; the sweep below replaces it the first time a pixel maps to that index.
				var splits = new Dictionary<int, Point>();
				_dot = new List<Point>();
				for (var j = 0; j < WordText.GetText().Length; j++)
				{
					if (WordText.GetText()[j] == '\u2022')
					{
						splits.Add(j, new Point(-2, -2));
					}
				}

				// Sweeps x one pixel at a time across WordText at mid height, so each bullet gets
				// the leftmost x that maps to it, and _dot fills in left-to-right order. E.g. a
				// bullet at character 2 takes the first k whose position is 2.
				for (var k = 0; k < WordText.Width; k++)
				{
					var y = ( WordText.Height/2 );
					if (!_automationDetector.IsGUIMode)
					{
						// Outside GUI mode the natural height is used for the sweep row.
						y = ( WordText.NaturalHeight / 2 );
					}
					var point = new Point(k, y);
					var pos = WordText.ConvertLocationToCharacterPosition(point);

					if (splits.ContainsKey(pos) && splits[pos] == new Point(-2, -2))
					{
						var dotPoint = new Point(k, y);
						_logger.Info(string.Format("Adding dot at index {1} point {0}", dotPoint, pos));
						splits[pos] = dotPoint;
						// Offsetting by WordText.X and Y turns the local point into the point that
						// is clicked.
						_dot.Add(new Point(WordText.X+dotPoint.X, WordText.Y + dotPoint.Y));
					}
				}

				// With a single bullet there is no wrong dot to try, so step 1 is skipped and step
				// 2 clicks the correct one.
				if (Bullets.Count() == 1)
				{
					_automation.State = 2;
					_skippedWordDot = true;
				}
				else
				{
					_skippedWordDot = false;
					_automation.State++;
				}
                break;

                case 1:
                for(int z = 0; z < _dot.Count(); z++)
                {
                    // Clicks the first dot whose 1-based number differs from CorrectBullet; e.g.
                    // with CorrectBullet 1 this clicks _dot[1].
                    if ( z+1 != CorrectBullet )
                    {
                        _automation.Controller.ClickOnPoint(_dot[z]);
                        // After the release in step -2, PreviousState and the increment move the
                        // machine on from the click step.
                        _automation.State = -2;
                        break;
                    }
                }
                break;

				case 2:
                _logger.Info(string.Format("Clicking on: {0}", WordText.GetText()));
                _logger.Info(string.Format("Clickpoint {0}", _dot[CorrectBullet -1]));
				_automation.Controller.ClickOnPoint(_dot[CorrectBullet-1]);
				_automation.State = -2;
				break;
				
				case 3:
				_automation.Controller.ClickOnSprite(AffixText, true);
				_automation.State = -1;
				break;

				case 4:
				_automation.State++;
				break;
				#endregion

				#region drag and drop
				// Picks the first word whose text contains WrongText, compared in lower case.
				case 5:
				ISprite wordToRefself = null;
				foreach (var word in WordList)
				{
					if (word.GetText().ToLower().Contains(WrongText.ToLower()))
					{
						wordToRefself = word;
						break;
					}
				}
				_automation.Controller.ClickOnSprite(wordToRefself, true);
				_automation.State = -1;
				break;

				case 6:
				ISprite selectedWord = null;
				foreach(var word in WordList)
				{
					// Picks the first blank word that is not grayed; after the click, step -1
					// leads on to step 7, which waits 1000 ms and returns here, so blanks are
					// clicked one per second until none remain and step 8 begins.
					if( !word.IsGrayed && word.GetText().Contains("_") )
					{
						selectedWord = word;
						break;
					}
				}
				if( selectedWord == null )
				{
					_automation.State = 8;
					break;
				}
				_automation.Controller.ClickOnSprite(selectedWord, true);
				_clickTime = _dateTime.Now;
				_automation.State = -1;
				break;

				case 7:
				if( (_dateTime.Now - _clickTime).TotalMilliseconds > 1000 )
				{
					_automation.State = 6;
				}
				break;

				case 8:
				// Both strings are split on single spaces and matched by position, so token i of
				// the blanks text is taken to be blank i of CorrectPara.
				var wordsInPara = Regex.Split(CorrectPara, " ");
				var blanksArray = Regex.Split(Paragraph.CurrentParagraph.GetText(), " ");
				CorrectPlacement.Clear();
				var index = 0;
				_dropCorrect = false;

				_logger.Info("Doing incorrect drop pass");
				for (var i = 0; i < blanksArray.Length; i++)
				{
					if (blanksArray[i].Contains("_"))
					{
						var word = wordsInPara[i].Trim();

						// Strips punctuation from both ends, e.g. "(dog)," becomes "dog", so the
						// key can match the word sprite's text in step 9.
						while (Char.IsPunctuation(word[word.Length - 1]))
							word = word.Substring(0, word.Length - 1);

						while (Char.IsPunctuation(word[0]))
							word = word.Substring(1, word.Length - 1);

						// Dictionary.Add throws if the same stripped word fills two blanks; the
						// handler's outer catch then logs it.
						CorrectPlacement.Add(word, index);
						_logger.Info(string.Format("Word: {0}, Index: {1}", word, index));
						index++;
					}
				}
				_automation.State++;
				break;

				case 9:
				_startPoint = (WordList[_wordIndex]).Location;
				// The lookup uses the exact word text; the first pass shifts the target by one
				// with wraparound, e.g. with 3 hotspots a correct index of 2 becomes 0.
				var hotspotIndex = CorrectPlacement[WordList[_wordIndex].GetText()];
				if (!_dropCorrect)
				{
					hotspotIndex++;
					if (hotspotIndex >= Paragraph.HotSpots.Count)
						hotspotIndex = 0;
				}
				_logger.Info(string.Format("Setting up drop location for index {0}", hotspotIndex));
				// The hotspot center is local to the paragraph, so adding the paragraph location
				// gives the drop target.
				_endPoint = Paragraph.HotSpots[hotspotIndex].Rect.Center + Paragraph.CurrentParagraph.Location;
				_automation.Controller.ClickOnSprite(WordList[_wordIndex], true);
				_automation.State = -8;
				break;

				case 10:
				// Words are dragged for indices 0 through HotSpots.Count - 1, e.g. 4 hotspots drag
				// words 0 to 3, so WordList must hold at least that many entries.
				if (_wordIndex < Paragraph.HotSpots.Count - 1)
				{
					_automation.State = 9;
					_wordIndex++;
				}
				else
				{
					_automation.State++;
				}
				break;

				case 11:
				// Step -1 releases the button, and the machine then arrives at step 12 to wait.
				_automation.Controller.ClickOnSprite(CheckMark, true);
				_clickTime = _dateTime.Now;
				_automation.State = -1;
				break;

				case 12:
				// Waits 10 s after the check mark click; the first time it restarts at step 9 with
				// word 0 for the correct pass, and the second time it moves on.
				if ((_dateTime.Now - _clickTime).TotalMilliseconds > 10000)
				{
					//give it time to land so we can check the drop bounce
					if (!_dropCorrect)
					{
						_logger.Info("Doing Correct paragraph pass");
						_dropCorrect = true;
						_automation.State = 9;
						_wordIndex = 0;
					}
					else
					{
						_automation.State++;
					}
				}
				break;
				#endregion

				case 13:
				_automation.State++;
				break;

				case 14:
				_automation.State++;
				break;

				case 15:
				// Combines the running result with the end-of-flow check of the expected Flow
				// keys.
				_passed = _automation.VerifyFlowAtEnd(_passed);
				_automation.State++;
				break;

				case 16:
				_automation.PostFinalResult(_passed);
				_automation.State++;
				break;

				case 17:
				// Stays at step 17, so every later call hands control to AutomationLetsGo again.
				_automation.AutomationLetsGo(this);
				break;
			}
		}
	}
}
