/*
 * An automation test that subclasses the CuentameUnCuento activity and drives it state by state:
 * on each page it clicks every selectable word and then every hotspot, takes screenshots for image
 * comparison, and finally posts a pass or fail result. Each state method follows the same pattern.
 * It first checks whether the activity should end, then runs the product logic inside its own try
 * so product exceptions are logged as test failures. It then switches on the current interaction
 * number to take script actions. Shared fields carry progress between calls: _passed collects
 * failures, _startTime, _waitTime and _snapshotDone pace the screenshots, and the indices walk
 * through the words and hotspots. Once Move On is pressed, _playAgainDone is set, screenshots are
 * skipped, and the last page leads to LetsGo.
 */
using System;
using System.Collections.Generic;
using SelvoVel.CuentameUnCuento;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.UI;

using Thread = System.Threading.Thread;

namespace SelvoVel.Test_CuentameUnCuento
{
	[AutomationActivityTest]
	[AutomationModeAttribute(TestModes.GUIMode, false)]
	[AutomationMode(TestModes.RealUserMode, Language.espanol, true)]
	[AutomationModeAttribute(TestModes.TimingMeasurementMode, 1, true)]
	public class Test_CuentameUnCuento : SelvoVel.CuentameUnCuento.CuentameUnCuento
	{
		/// <summary>
		/// Stays -1 until a state method copies StateManager.Interaction into it.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Starts true and is only ever set to false, so one failure from an exception, image
		/// compare or flow check fails the whole run.
		/// </summary>
		private bool _passed = true;

		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		/// <summary>
		/// Set when the final result is posted; after that ClickLetsGo only repeats the Let's Go
		/// click.
		/// </summary>
		private bool _posted;
		/// <summary>
		/// Cleared when a screenshot is sent for comparison and set again when the compare callback
		/// returns.
		/// </summary>
		private bool _imageCompareDone;
		private string _imageBeingCompared = string.Empty;
		private string _imageName = string.Empty;
		/// <summary>
		/// Milliseconds to wait before a screenshot or the next page step. It is set to 99 outside
		/// GUI mode or 3000 in GUI mode, to 500 at the start of each page, and to 0 once every word
		/// and hotspot on the page has been clicked.
		/// </summary>
		private int _waitTime = 2000;
		private Point _walkingPoint;
		private Point _dropSpot;
		private DateTime _startTime;
		private readonly IDateTime _autoDateTime;
		private readonly IAutomationDetector _automationDetector;
		/// <summary>
		/// Set by the MoveOnOnPressed handler; from then on no screenshots are taken and the last
		/// page goes to LetsGo.
		/// </summary>
		private bool _playAgainDone;

		// Script specific members
		private bool _snapshotDone;
		/// <summary>
		/// Position in _wordsAndInstances of the next word to click; reset to 0 on each page.
		/// </summary>
		private int _wordIndex;
		private int _hotspotIndex;
		private bool _allWordsOnPageClicked;
		private bool _allHotspotsOnPageClicked;
		/// <summary>
		/// Taken from the current page at ReadPage interaction 0, so it always matches the page
		/// being processed.
		/// </summary>
		private List<WordOccurrence> _wordsAndInstances;
		private List<IHotSpot> _hotspots;

		/// <summary>
		/// Always true for this test.
		/// </summary>
		public override bool IsPrintingEnabled
		{
			get
			{
  				return true; 
			}
		}

		#region public
		
		public Test_CuentameUnCuento(ActivityDependencies dependencies,
                                                   IAutomation auto,
                                                  IDateTime dateTime,
                                                    IAutomationDetector automationDetector,
                                                    IBookFactory bookFactory,
                                                    IDynamicDataProvider dynamicDataProvider)
            : base(dependencies, bookFactory, dynamicDataProvider)
		{
			_autoDateTime = dateTime;
			_automationDetector = automationDetector;
			_automation = auto;
			_logger = dependencies.Logger;
			// Links the automation to this activity before the expected flow is registered below.
			_automation.SetupAutomation(this, true);

			_automation.Verbose = false;

			UtilBar.Disable();

			// Registers interaction 0 of each of the four states in order; each state's case 0
			// checks off its entry, and ClickLetsGo checks the whole flow before posting.
			_automation.Flow.Add(String.Format("{0}.0", IntroState), false);
			_automation.Flow.Add(String.Format("{0}.0", LetsGoState), false);
			_automation.Flow.Add(String.Format("{0}.0", SetupBookState), false);
			_automation.Flow.Add(String.Format("{0}.0", ReadPageState), false);
		}

		#endregion public

		[State(IntroState)]
		public void State1()
		{
			// When automation says the activity should end, every state method skips its work and
			// goes straight to LetsGo.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;

				// This inner try separates product exceptions ("Test FAILED") from script errors
				// caught by the outer try; both fail the test and set EndTest.
				try
				{
					base.Intro();
				}
				catch (Exception e)
				{
					_logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" +
					              StateManager.Interaction + " due to Product exception : " + e.Message);
					_logger.Error(e.StackTrace);
					_passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						if (!_automationDetector.IsGUIMode)
						{
							// Without the GUI, a 99 ms wait is enough before the cover screenshot.
							_waitTime = 99;
						// ReSharper disable once RedundantIfElseBlock
						}
						else
							_waitTime = 3000;

						AccountForSpecialAudioFilesThatAreNotUsedYet();
						// The subscription is made once, at Intro interaction 0; the handler
						// removes itself.
						NavBar.GetButtonSprite(NavBarButton.MoveOn).Pressed += MoveOnOnPressed;
						break;
				}
			}
			catch (Exception e)
			{
				_logger.Error("Script error in State:Interaction " + StateManager.State + ":" + StateManager.Interaction +
				              " : " + e.Message);
				_logger.Error(e.StackTrace);
				_passed = false;
				_automation.EndTest = true;
			}
		}

		private void MoveOnOnPressed(object sender, PressEventArgs pressEventArgs)
		{
			// Unsubscribing here means only the first Move On press sets _playAgainDone.
			NavBar.GetButtonSprite(NavBarButton.MoveOn).Pressed -= MoveOnOnPressed;
			_playAgainDone = true;
		}

		private void AccountForSpecialAudioFilesThatAreNotUsedYet()
		{
			// Registers the "emptyaudio" sound effect as not required.
			InitializeAudio("emptyaudio", AudioType.Sfx, AudioRequirement.NotRequired, true);
		}

		[State(LetsGoState)]
		public void State11()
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
					base.LetsGo();
				}
				catch (Exception e)
				{
					_logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" +
					              StateManager.Interaction + " due to Product exception : " + e.Message);
					_logger.Error(e.StackTrace);
					_passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;

					// Runs on every call at interaction 3; ClickLetsGo itself decides between
					// posting the result and clicking Let's Go.
					case 3:
						ClickLetsGo();
						break;
				}
			}
			catch (Exception e)
			{
				_logger.Error("Script error in State:Interaction " + StateManager.State + ":" + StateManager.Interaction +
				              " : " + e.Message);
				_logger.Error(e.StackTrace);
				_passed = false;
				_automation.EndTest = true;
			}
		}

		/// <summary>
		/// Does nothing until the Let's Go button is enabled, so repeated calls simply wait.
		/// </summary>
		private void ClickLetsGo()
		{
			if (NavBar.IsButtonEnabled(NavBarButton.LetsGo))
			{
				// The first time Let's Go is enabled, the flow is verified and the result posted.
				// Later passes only repeat the Lets Go click, so the result is never posted twice.
				if (!_posted)
				{
					_passed = _automation.VerifyFlowAtEnd(_passed);
					_logger.Info("***DEBUG*** - Final result posted");

					_posted = true;
					_automation.PostFinalResult(_passed);
				}
				else
				{
					_automation.AutomationLetsGo(this);
				}
			}
		}

		[State(SetupBookState)]
		public void State300()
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
					SetupFirstPage();
				}
				catch (Exception e)
				{
					_logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" +
					              StateManager.Interaction + " due to Product exception : " + e.Message);
					_logger.Error(e.StackTrace);
					_passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;

					// Interaction 6 gets ready for the cover screenshot: it hides the utility bar,
					// starts the wait timer and releases any held mouse button.
					case 6:
						if (UtilBar.IsShowing == true)
							UtilBar.LegacyHide();

						_startTime = _autoDateTime.Now;
						_snapshotDone = false;

						if (_automation.Controller.IsProcessingClick)
							_automation.Controller.ReleaseMouseButton(0, true);
						break;

					// Each call waits until _waitTime has passed (for example more than 99 ms
					// outside GUI mode) and then requests the cover screenshot. Its callback sets
					// _snapshotDone, and after that every call goes to PageTurn.
					case 7:
						if (!_snapshotDone)
						{
							if ((_autoDateTime.Now - _startTime).TotalMilliseconds > _waitTime)
							{
								if (!_playAgainDone)
								{
									_imageName = "CoverPage";
									if (_automation.Verbose)
										_logger.Info("@@@@ DEBUG @@@@ - 300.5 - automation.state = " + _automation.State +
										             " ScreenShot - (" +
										             _imageName +
										             ")");
									// Stays false until FirstScreenshotDone runs, so the same call
									// cannot move on to the page turn before the screenshot
									// arrives.
									_snapshotDone = false;
									_automation.TakeScreenshot(FirstScreenshotDone);
									_startTime = _autoDateTime.Now;
								}
								if (_playAgainDone)
								{
									_snapshotDone = true;
									_startTime = _autoDateTime.Now;
								}
							}
						}
						else
						{
							PageTurn();
						}
						break;
				}
			}
			catch (Exception e)
			{
				_logger.Error("Script error in State:Interaction " + StateManager.State + ":" + StateManager.Interaction +
				              " : " + e.Message);
				_logger.Error(e.StackTrace);
				_passed = false;
				_automation.EndTest = true;
			}
		}

		[State(ReadPageState)]
		public void ReadPage()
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
					base.ReadPage();
				}
				catch (Exception e)
				{
					_logger.Error("Test FAILED in State:Interaction " + StateManager.State + ":" +
					              StateManager.Interaction + " due to Product exception : " + e.Message);
					_logger.Error(e.StackTrace);
					_passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						_allWordsOnPageClicked = false;
						_allHotspotsOnPageClicked = false;
						_wordIndex = 0;
						_hotspotIndex = 0;

						// Book.CurrentPage indexes Pages directly, the same as in ClickOnWord and
						// PageTurn.
						_wordsAndInstances = Book.Pages[Book.CurrentPage].SelectableWords;
						_hotspots = Book.Pages[Book.CurrentPage].HotSpots;
						_automation.State = 0;
						break;

					case 1:
						if (UtilBar.IsShowing == true)
							UtilBar.LegacyHide();

						_startTime = _autoDateTime.Now;
						// Each page waits 500 ms before its screenshot and between click steps.
						_waitTime = 500;

						_snapshotDone = false;
						break;

					case 2:
						// Once the page is fully clicked, the turn or last-page action runs on the
						// next call with no delay.
						if (_allWordsOnPageClicked && _allHotspotsOnPageClicked)
							_waitTime = 0;

						if (!_snapshotDone)
						{
							if ((_autoDateTime.Now - _startTime).TotalMilliseconds > _waitTime)
							{
								if (!_playAgainDone)
								{
									_imageName = "Page-" + Book.CurrentPage;

									if (_automation.Verbose)
									{
										_logger.Info("@@@@ DEBUG @@@@ - 300.5 - automation.state = " + _automation.State +
										             " ScreenShot - (" + _imageName + ")");
									}

									_snapshotDone = false;
									_automation.TakeScreenshot(FirstScreenshotDone);
									_startTime = _autoDateTime.Now;
								}
								if (_playAgainDone)
								{
									_snapshotDone = true;
									_startTime = _autoDateTime.Now;
								}
							}
						}
						else
						{
							// After the screenshot, ProcessPage runs one click step at a time,
							// spaced by _waitTime; for example, with 500 ms it makes at most one
							// step each half second.
							if ((_autoDateTime.Now - _startTime).TotalMilliseconds > _waitTime)
							{
								ProcessPage();
								_startTime = DateTime.Now;
							}
						}
						break;
				}
			}
			catch (Exception e)
			{
				_logger.Error("Script error in State:Interaction " + StateManager.State + ":" + StateManager.Interaction +
				              " : " + e.Message);
				_logger.Error(e.StackTrace);
				_passed = false;
				_automation.EndTest = true;
			}
		}

		/// <summary>
		/// Each call does half of a click: if the mouse is held it releases it, otherwise it
		/// presses on Move On. Two calls therefore make one complete press.
		/// </summary>
		private void ClickMoveOn()
		{
			if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
			{
				if (_automation.Controller.IsMouseButtonPressed())
					_automation.Controller.ReleaseMouseButton(0, false);
				else
					_automation.Controller.ClickOnSprite(NavBar.GetButtonSprite(NavBarButton.MoveOn), true);
			}
		}

		/// <summary>
		/// Words are handled first, then hotspots, and only then the page turn or last-page action;
		/// each call performs at most one step.
		/// </summary>
		private void ProcessPage()
		{
			if (!_allWordsOnPageClicked)
				ProcessWordClicks();
			else if (!_allHotspotsOnPageClicked)
				ProcessHotspotClicks();
			else
			{
				// Reaching the last page triggers Move On once; on the repeat pass, when
				// _playAgainDone is set, the script goes to LetsGo, where the final result is
				// posted.
				if (Book.CurrentPage == Book.PageCount)
				{
					// last page 
					if (!_playAgainDone)
						ClickMoveOn();
					else
						StateManager.GoToState(LetsGoState);
				}
				else
					PageTurn();
			}
		}

		/// <summary>
		/// One step per call: release a held button, mark the words as done once the index passes
		/// the end, or click the next word. For example, with three words and clicks that leave the
		/// button held, this takes seven calls: click, release, click, release, click, release,
		/// done.
		/// </summary>
		private void ProcessWordClicks()
		{
			if (!_allWordsOnPageClicked)
			{
				// We're not done yet, continue clicking
				if (_automation.Controller.IsMouseButtonPressed())
				{
					_automation.Controller.ReleaseMouseButton(0, false);
				}
				else if (_wordIndex >= (_wordsAndInstances.Count))
				{
					_allWordsOnPageClicked = true;
				}
				else
				{
					ClickOnWord(_wordsAndInstances[_wordIndex].Word, _wordsAndInstances[_wordIndex].Occurrence);
					_wordIndex++;
				}
			}
		}

		/// <summary>
		/// Clicks the centre of the first rectangle returned for the given occurrence of the word
		/// on the current page.
		/// </summary>
		private void ClickOnWord(string word, int occurrence = 1)
		{
			Rect[] rects = Book.Pages[Book.CurrentPage].GetWordRects(word, occurrence);
			double x = rects[0].Center.X;
			double y = rects[0].Center.Y;

			Point pointToClick = new Point(x, y);

			_automation.Controller.ClickOnPoint(pointToClick);
		}

		/// <summary>
		/// Uses the same one-step pattern as ProcessWordClicks, walking _hotspots with
		/// _hotspotIndex.
		/// </summary>
		private void ProcessHotspotClicks()
		{
			if (!_allHotspotsOnPageClicked)
			{
				// We're not done yet, continue clicking
				if (_automation.Controller.IsMouseButtonPressed())
				{
					_automation.Controller.ReleaseMouseButton(0, false);
				}
				else if (_hotspotIndex >= (_hotspots.Count))
				{
					_allHotspotsOnPageClicked = true;
				}
				else
				{
					ClickOnHotspot();
					_hotspotIndex++;
				}
			}
		}

		private void ClickOnHotspot()
		{
			_automation.Controller.ClickOnSprite(_hotspots[_hotspotIndex].Graphic, false);
		}

		/// <summary>
		/// On touch screens it hands the page turn to the controller and returns true. Otherwise,
		/// if no click is in progress, it clicks the page curl when it can be clicked and returns
		/// false; if a click is in progress, it releases the button and returns true.
		/// </summary>
		public bool PageTurn()
		{
			if (IsTouchScreen)
			{
				// START WORKAROUND -- Goes to touch automation on PC (Desktop) platform to do testing.
				_automation.Controller.PageTurn(Book.Pages[Book.CurrentPage].BackgroundImage, this, _automation);
				// END WORKAROUND
			}
			else
			{
				if (!_automation.Controller.IsProcessingClick)
				{
					if (pageCurl.IsClickable)
					{
						_automation.Controller.ClickOnSprite(pageCurl, false);
					}

					return false;
				}
				_automation.Controller.ReleaseMouseButton(0, true);
			}

			return true;
		}

		/// <summary>
		/// Sends the image to be compared against the baseline "Test_CuentameUnCuento_" plus
		/// _imageName, for example "Test_CuentameUnCuento_Page-3". Setting _snapshotDone here is
		/// what lets the state loop continue.
		/// </summary>
		private void FirstScreenshotDone(byte[] image)
		{
			_imageCompareDone = false;
			if (_automation.Verbose)
				_logger.Info("Screenshot Done");

			List<string> imageNames;
			var list = new List<string>();
			list.Add("Test_CuentameUnCuento_" + _imageName);
			imageNames = list;

			// Used only in the pass and fail log messages, for example DataSet + "-Page-3.png".
			_imageBeingCompared = DataSet + "-" + _imageName + ".png";
			_automation.CompareImage(image, imageNames, "CuentameUnCuento", DataSet, ImageCompareDone);
			_snapshotDone = true;
		}

		private void ImageCompareDone(string result)
		{
			if (_automation.Verbose)
				_logger.Info("Compare Image Done: " + result);

			// Results are matched ignoring case. Only "fail" or an unknown string clears _passed;
			// the disabled, not-connected and new-baseline results are logged without failing the
			// test.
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

			_imageCompareDone = true;
		}
		
		/// <summary>
		/// Ignores the timeout the caller asks for and passes int.MaxValue milliseconds (about 24.8
		/// days), so input is never timed out during the run.
		/// </summary>
		public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
		{
			base.EnableUserInput(int.MaxValue, showNavBarMinimized);
		}
    }
}
