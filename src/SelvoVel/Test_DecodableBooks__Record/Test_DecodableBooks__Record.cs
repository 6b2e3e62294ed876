using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SelvoVel.DecodableBooks;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.Test_DecodableBooks__Record
{
	/// <summary>
	/// Automation test for the record-and-playback reading activity. Each state override runs the
	/// base activity step, then drives the next simulated click from _automation.State.
	/// </summary>
	[AutomationActivityTestAttribute]
	public class Test_DecodableBooks__Record : DecodableBooks.DecodableBooks
	{
		#region properties 

		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private readonly IDateTime _dateTime;
		private DateTime _start;
		private bool _letsGo
		{
			get { return _automation.EndTest; }
			set { _automation.EndTest = value; }
		}
		private int _currentInteraction = -1;
		private int _wordIndex;
		private bool _passed = true;
		private bool _turnPageTouchScreen;
		private bool _posted;
		private bool _turningPage;

		private int _delay;
		bool _perfect;
		private bool _shortRecording;
		private bool _longRecording;
		private string _imageBeingCompared;

		#endregion properties

		#region Constructor

		/// <summary>
		/// The flow list holds every "state.interaction" key the run must visit. Each entry starts
		/// false and VerifyFlow marks it when that state reaches interaction 0.
		/// </summary>
		public Test_DecodableBooks__Record(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IPreviousActivityData previousActivityData, IBookFactory bookFactory)
		: base(dependencies, dateTime, previousActivityData, bookFactory)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_dateTime = dateTime;
			_automation.SetupAutomation(this);

			// Setup flow list
			_automation.Flow.Add(string.Format("{0}.0", DB_STATE_INIT), false);
			// Setup cover screen
			_automation.Flow.Add(string.Format("{0}.0", REC_STATE_COVER), false);
			// Setup read
			_automation.Flow.Add(string.Format("{0}.0", REC_STATE_DISPLAY_PAGE), false);
			_automation.Flow.Add(string.Format("{0}.0", REC_STATE_BAD_RECORD), false);
			_automation.Flow.Add(string.Format("{0}.0", REC_STATE_PLAY_BACK), false);
			// Setup Complete
			_automation.Flow.Add(string.Format("{0}.0", STATE_LETS_GO), false);

			// The step counter starts at 0 so the cover state can add Book_Show to the flow once.
			_automation.State = 0;
		}

		#endregion

		#region states

		[State(DB_STATE_INIT)]
		public void InitializationState()
		{
			_automation.EmptyAutomationState(delegate
			{
				base.InitializationState();
			}, StateManager.State, StateManager.Interaction);
		}

		[State(REC_STATE_COVER)]
		public void REC_STATE_COVER_1201()
		{
			_automation.EmptyAutomationState(delegate
			{
				IntroReadableREC();
			}, StateManager.State, StateManager.Interaction);

			//This has to happen after IntroReadableREC otherwise it pulls the start page graphic from the graphic manager
			if (_automation.State == 0)
			{
				// Only decodable books are expected to reach Book_Show, so only they add it to the
				// flow. Otherwise VerifyFlowAtEnd would count it as unvisited.
				if(_bookType == BookType.Decodable)
					_automation.Flow.Add(string.Format("{0}.0", REC_STATE_END), false);
				// Moving the step counter off 0 stops the Book_Show entry from being added again
				// on later calls to this state.
				_automation.State++;
			}
		}

		[State(REC_STATE_DISPLAY_PAGE)]
		public void REC_STATE_DISPLAY_PAGE_1203()
		{
			// Once the automation asks to end, every state skips its own work and goes straight to
			// LetsGo.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;
				// The inner try keeps an activity exception apart from an automation exception, so
				// each is logged by its own kind.
				try
				{
					ReadPageREC();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						_wordIndex = 0;
						// Each new page restarts word clicking at the first selectable word and
						// ProcessPage at step 0.
						_automation.State = 0;
						break;

					case 5: // ReadAndRec_Display_Page__Post_VO
						ProcessPage();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(REC_STATE_BAD_RECORD)]
		public void REC_STATE_BAD_RECORD_1204()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;
				try
				{
					BadRecordREC();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
					case 6: // Bad_Record__Post_VO
						// A delay of exactly 200 ms means this bad-record prompt followed the
						// short recording. Any other delay means the long one, which also moves on
						// to the next step.
						if (_delay == 200)
						{
							_shortRecording = true;
							_logger.Info("Short Recording Passed");
						}
						else
						{
							_longRecording = true;
							_logger.Info("Long Recording Passed");
							// Moving past step 5 lets ProcessPage stop re-recording after the long
							// bad recording.
							_automation.State += 1;
						}

						break;
					case 7: // Bad_Record__Page_Clicked
						ProcessPage();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(REC_STATE_PLAY_BACK)]
		public void REC_STATE_PLAY_BACK_1205()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;
				try
				{
					PlayBackRec();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						// Reset for each playback so a touch-screen page turn is tried again on
						// this page.
						_turnPageTouchScreen = false;
						break;
					case 11: // PlayBack__Post_VO
						// Both recording checks must have fired by the time page 1 plays back.
						// Otherwise the run fails here.
						if (Book.CurrentPage == 1)
						{
							if (!_shortRecording)
							{
								_logger.Error("Short recording failed on page " + Book.CurrentPage);
								_passed = false;
							}
							if (!_longRecording)
							{
								_logger.Error("Long recording failed on page " + Book.CurrentPage);
								_passed = false;
							}
						}
						break;
					case 12: // PlayBack__Page_Clicked
						TurnPage();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(REC_STATE_END)]
		public void REC_STATE_END_1208()
		{
			_automation.EmptyAutomationState(delegate
			{
				ReadBookRec();
			}, StateManager.State, StateManager.Interaction);
		}

		[State(REC_PRINT_STATE)]
		public void REC_PRINT_STATE_1207()
		{
			_automation.EmptyAutomationState(delegate
			{
				PrintRec();
			}, StateManager.State, StateManager.Interaction);
		}

		[State(STATE_LETS_GO)]
		public void StateLetsGo()
		{
			// Handles the scenario where an exception was thrown before this state had a chance to remove all
			// of the flows. The Activity is still active and therefore still generating errors.
			// Since we know we want to end the activity we can skip all of the remaining flows and proceed
			// to the end of the test
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;

				try
				{
					LetsGo();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						// Test that all states have been handled
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
					case 2:
						// The first pass at interaction 2 posts the result once. Later passes only
						// let the activity finish. A run passes only if the flow passed and both
						// the short and long recordings were seen.
						if (!_posted)
						{
							_passed = _automation.VerifyFlowAtEnd(_passed);
							_logger.Info("***DEBUG*** - Final result posted");
							_posted = true;
							_automation.PostFinalResult(_passed && _longRecording && _shortRecording);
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

		#endregion states

		#region helpers

		/// <summary>
		/// Reads pages 1 and 2 reads all words plus 100 after hitting record and clicks stop after the wait
		/// </summary>
		private void ProcessPage()
		{
			// Step machine, one step per frame. -2 and -1 wait for the mouse to be released after
			// a click. 0 takes a screenshot. 1 clicks each word. 2 picks the delay. 3 presses
			// Record. 4 presses Stop after the delay. 5 decides whether to record again. 6 waits
			// for the playback prompt.
			switch (_automation.State)
			{
				// After a word or glossary click, this step waits until the button is seen as
				// pressed, releases it, then goes back to the step that came before.
				case -2:
					if (_automation.Controller.IsMouseButtonPressed(0))
					{
						_automation.Controller.ReleaseMouseButton(0);
						_automation.PreviousState();
					}
					break;

				// Releases any held button, then goes back to the previous step plus one.
				case -1:
					if (_automation.Controller.IsMouseButtonPressed(0))
					{
						_automation.Controller.ReleaseMouseButton(0);
					}
					_automation.PreviousState();
					_automation.State += 1;
					break;

				case 0:
					//Attempt to clear mouse button flag in Unity framework
					if (_automation.Controller.IsMouseButtonPressed(0))
						_automation.Controller.ReleaseMouseButton(0);

					_turningPage = false;

					// Take screenshot for test framework to verify image
					_automation.State += 1;
					_automation.TakeScreenshot(ScreenshotDone);
					break;

				case 1:
					// Hack to wait 0.5sec to let screenshot finish and then move on regardless of result
					if ((_dateTime.Now - _start).TotalMilliseconds < 500)
						return;

					if (GlossaryBoxIsShowing())
					{
						_logger.Info("Closing Glossary Bok");
						_start = _dateTime.Now;
						_automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton, false);
						// -2 returns here after the glossary closes, so the same word index
						// carries on.
						_automation.State = -2;
					}
					else
					{
						if (!AudioManager.IsFinished) return;

						// After the last selectable word, moves on to recording. An empty word
						// list goes there at once.
						if (_wordIndex >= Book.Pages[Book.CurrentPage].SelectableWords.Count)
						{
							_automation.State += 1;
						}
						else
						{
							_logger.Info("Clicking on " + Book.Pages[Book.CurrentPage].SelectableWords[_wordIndex]);
							ClickOnWord(Book.Pages[Book.CurrentPage].SelectableWords[_wordIndex].Word,
								Book.Pages[Book.CurrentPage].SelectableWords[_wordIndex].Occurrence);

							// Setup states so that if we click on the glossary box it can be closed and then state reset to continue
							_automation.State = -2;
							_wordIndex++;
						}
					}
					break;
					
				// Page 1 starts with a 200 ms short recording. Later pages go straight to a
				// normal-length recording.
				case 2:
					// Determine delay based on book type and state
					if (Book.CurrentPage == 1)
					{
						// Short recording
						SetRecordDelay(1);
						_perfect = false;
					}
					else
					{
						// Perfect Recording
						SetRecordDelay(3);
						_perfect = true;
					}
					_automation.State += 1;
					break;

				case 3:
					if (((ISprite)_buttonPanel.Record.Button).IsClickable && ((ISprite)_buttonPanel.Record.Button).IsEnabled)
						ClickButton(_buttonPanel.Record.Button, -1);
					break;

				case 4:
					if ((_dateTime.Now - _start).TotalMilliseconds > _delay)
					{
						// The -1 process makes the Stop click land on step 5.
						ClickButton(_buttonPanel.Stop.Button, -1);
					}

					break;

				case 5:
					// Determine delay based on book type and state
					if (!_perfect)
					{
						// Book 1 Bad recording
						SetRecordDelay(2);
						_perfect = true;
					}
					else
					{
						// Only the long bad-record delay is followed by one more normal-length
						// recording. Any other delay ends the re-recording.
						if (_delay != Book.CurrentPageWordCount*1000 + 8100)
						{
							_automation.State += 1;
							break;
						}

						// Perfect Recording
						SetRecordDelay(3);
					}
					// Based on delay redo rec
					_automation.State = 3;
					break;

				//Handles waiting for RE_REC_PLAY_AUDIO_END VO promt
				case 6:
					// Allows 15 s for the end-of-playback prompt.
					TimeOutManager.Start(15000);
					break;
			}
		}

		/// <summary>
		/// Sets the record length in ms: 1 gives short, 2 gives long bad, 3 gives normal for the
		/// book type. Other values keep the previous delay.
		/// </summary>
		private void SetRecordDelay(int state)
		{
			switch (state)
			{
				// Page 1 (short recording state)
				case 1:
					_delay = 200;
					break;
				// Book 1 (Bad recording state)
				case 2:
					_delay = Book.CurrentPageWordCount * 1000 + 8100; //Add Book 1 buffer
					break;

				//Decodable or Predictable book (default state)
				case 3:
					if(_bookType == BookType.Decodable)
					{
						// Book 2
						_delay = Book.CurrentPageWordCount*1000/5 + 1100; //add Book 2 buffer
					}
					else
					{
						// Book 3
						_delay = Book.CurrentPageWordCount*1000/7 + 1100; //add Book 3 buffer
					}
					break;
			}
			//Verify the delay is no greater than the RE_REC_PLAY_AUDIO_END timeout
			if (_delay > 15000)
			{
				TimeOutManager.Stop();
			}
		}

		public void ClickButton(ISprite button, int process)
		{
			// Hack to wait 0.5sec to move on
			if ((_dateTime.Now - _start).TotalMilliseconds < 500)
				return;

			_start = _dateTime.Now;
			// Sets the step before the click so the frame that sees the press handles it.
			_automation.State = process;
			_automation.Controller.ClickOnSprite(button, true);
		}

		public void TurnPage()
		{
			// Touch screens use a drag gesture that is tried until it reports success. Otherwise
			// the forward indicator is clicked once and then released.
			if (IsTouchScreen)
			{
				if (!_turnPageTouchScreen)
				{
					_turnPageTouchScreen = _automation.Controller.PageTurn(Book.Pages[Book.CurrentPage].BackgroundImage, this, _automation);
				}
			}
			else
			{
				if (!_turningPage)
				{
					if (!_automation.Controller.IsMouseButtonPressed(0))
					{
						_start = _dateTime.Now;
						_automation.Controller.ClickOnSprite(Book.ForwardPageTurnIndicatorGraphic, true, 0, 0, -10);
						_turningPage = true;
						return;
					}
				}
				if (_automation.Controller.IsMouseButtonPressed(0))
				{
					_automation.Controller.ReleaseMouseButton(0, true);
				}
			}
		}

		public void ClickOnWord(string word, int occurrence = 1)
		{
			// Strip the word of any punctuation, then get X and Y of word with respect to sceen
			word = Regex.Replace(word, "[\\.?!]", string.Empty);
			Rect[] wordRects = Book.Pages[Book.CurrentPage].GetWordRects(word, occurrence);
			double x = wordRects[0].Center.X;
			double y = wordRects[0].Center.Y;
			Point point = new Point(x, y);
			_start = _dateTime.Now;
			_automation.Controller.ClickOnPoint(point);
		}

		public void CheckLetsGo()
		{
			if (_letsGo)
				LetsGo();
		}

		#endregion helpers

		#region ScreenshotVerification

		/// <summary>
		/// Capture the screenshot and act upon the result from automation test
		/// </summary>
		/// <param name="image">screenshot as using Unit Rect</param>
		private void ScreenshotDone(byte[] image)
		{
			if (_automation.Controller.Verbose)
				_logger.Info("Screenshot Done");

			// Setup list of image names to compare
			string description = "Page-" + Book.CurrentPage;
			// The baseline name is tied to the page number, so each page compares against its own
			// image.
			List<string> imageNames = new List<string> { "Test_DecodableBooks__Record" + "_" + description };

			// Used only for the output message
			_imageBeingCompared = DataSet + "-" + description + ".png";

			_automation.CompareImage(image, imageNames, "DecodableBooks__Record", DataSet, ImageCompareDone);
		}

		/// <summary>
		/// Evaluate the result returned from the automation server
		/// </summary>
		/// <param name="result">result from server consisting of Pass, Fail, Pass - New Image Saved, or Screenshots Disabled</param>
		private void ImageCompareDone(string result)
		{
			if (_automation.Controller.Verbose)
				_logger.Info("Compare Image Done: " + result);

			// The server result is matched without regard to case. Any text not listed fails the
			// run.
			switch (result.ToLower())
			{
				case "pass":
					_logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
					break;
				case "fail":
					_logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
					_passed = false;
					break;
				case "pass - new image saved":
					_logger.Warning("New baseline image saved.");
					break;
				case "disabled":
				case "screenshots disabled":
					_logger.Info("Image compare disabled.");
					break;
				case "not connected to automation server":
					_logger.Info("Not Connected to Automation Server.");
					break;
				default:
					_logger.Error("Unknown result returned from ImageCompare: " + result);
					_passed = false;
					break;
			}
		}

		#endregion 

	}
}
