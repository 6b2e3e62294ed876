/*
 * Runs an automated test of the stamp activity by subclassing it and driving its state handlers
 * from numbered state methods. Each state method first calls the activity's own handler, then on
 * chosen interaction numbers it simulates mouse presses, drags and releases through the automation
 * controller, spacing the steps with the injected clock. Fields carry progress from call to call:
 * which stamp group and item is being moved, where the dragged icon started, and how far the erase
 * check has got. A move is counted as failed when the last dropped icon's rectangle equals its
 * start rectangle or is empty, which clears _passed. State4 posts that result, and the image
 * comparison callback can also clear it.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ExploreEverydayWords;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_ExploreEverydayWords
{
	[AutomationActivityTest]
	public class Test_ExploreEverydayWords : ExploreEverydayWords.ExploreEverydayWords
	{
		/* Automation Variables */
		private DateTime _startTime;
		/// <summary>
		/// Injected clock, compared with _startTime to wait 1000 ms or 750 ms between simulated
		/// actions.
		/// </summary>
		private readonly IDateTime _dateTime;
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		/// <summary>
		/// _BeginPoint is passed by ref to WalkToPoint on every held-button call, so it carries the
		/// drag position forward; _EndPoint is computed once per drag when the icon is pressed.
		/// </summary>
		private Point _BeginPoint, _EndPoint;
		/// <summary>
		/// startStampLocation is captured when an icon is pressed; endStampLocation is read from
		/// the group's last dropped icon on a later call to check that the drag moved it.
		/// </summary>
		private Rect startStampLocation, endStampLocation;

		/// <summary>
		/// Stays -1 until a state method has run.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// _stampGroupIndex indexes test_stampGroups; _movingStampNum (1 to 3) chooses the drag
		/// target X for the item being moved.
		/// </summary>
		private int _stampGroupIndex = 0, _movingStampNum = 1;
		/// <summary>
		/// _timesThrough counts completed force-place drags, capped at 5; _previousItem keeps the
		/// group of the last drag so the next pass can check where it landed.
		/// </summary>
		private int _timesThrough = 0, _previousItem = 0;
		private bool _passed = true;
		/// <summary>
		/// posted makes State4 post the result only once.
		/// </summary>
		private bool posted = false, doneWithObjectClick = false, doneWithDragCorrectObject = false;
		/// <summary>
		/// eraseTestClick marks that the eraser was just pressed, so the next held-button call
		/// releases it instead of walking; eraseTestDone stops the eraser from being pressed again
		/// during this pass.
		/// </summary>
		private bool eraseTestDone = false, eraseTestClick = false;
		/// <summary>
		/// Skips the screenshot on the first eraser release only.
		/// </summary>
		private bool first = true;
		string ImageBeingCompared = string.Empty;

		/// <summary>
		/// A last-dropped rectangle equal to this all-zero rect is treated as no drop.
		/// </summary>
		private Rect emptyRec = new Rect(0.0, 0.0, 0.0, 0.0);

		public Test_ExploreEverydayWords(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;
			_dateTime = dateTime;

			_automation.SetupAutomation(this, true); //this needs to be included to enable automation

			// Identify activity specific flow
			_automation.Flow.Add($"{Introduction}.0", /*optional*/false);
			// Each entry names a state at interaction 0, which VerifyFlow checks on entry; none of
			// them are optional.
			_automation.Flow.Add($"{ForcePlaceItems}.0", /*optional*/false);
			_automation.Flow.Add($"{FreePlay}.0", /*optional*/false);
			_automation.Flow.Add($"{Finish}.0", /*optional*/false);
			// End Flow
		}

		/// <summary>
		/// Starting State of the Activity, Introduce sequence or Automation Test Harness
		/// </summary>
		[State(1)]
		public void State1()
		{
			// No simulated input here; the intro handler is handed to the automation helper.
			_automation.EmptyAutomationState(Introduction_State, base.StateManager.State, base.StateManager.Interaction); 
		}

		/// <summary>
		/// State that does the force place items test
		/// </summary>
		[State(2)]
		public void State2()
		{
			//Automaation Intergration
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					// Stored before the handler runs so the switch below acts on the interaction
					// this call began in.
					_currentInteraction = base.StateManager.Interaction;
					// Activity Portion I
					try
					{
						//this section must be included, it replace the OnReady_State of the activity
						ForcePlaceItems_State();
					}
					catch (Exception error)
					{
						// Activity errors are logged separately, so the automation steps below
						// still run after a handler failure.
						_automation.LogActivityError(error, base.StateManager.State, base.StateManager.Interaction);
					}


					// Automation Portion
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
							// Starts the pacing clock for the first press in interaction 3.
							_startTime = _dateTime.Now;
							break;
						case 3:
							#region ForcePlaceItems Automation
							// Phase one presses and releases the current icon of groups 0 to 4 in
							// turn: one call presses and advances the index, and a later call
							// releases. Once the press on group 4 is released, the index is 5, so
							// the phase ends and the index resets to 0.
							if (!doneWithObjectClick)
							{
								if (_automation.Controller.IsProcessingClick)
								{
									_automation.Controller.ReleaseMouseButton(); //release held mouse button
									if (_stampGroupIndex == 5)
									{
										doneWithObjectClick = true;
										_stampGroupIndex = 0;
									}
								}
								else
								{
									if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
									{
										var RectOfCurrentIcon = test_stampGroups[_stampGroupIndex].GetRectangleOfCurrentIcon();
										_automation.Controller.ClickOnPoint(RectOfCurrentIcon.Center); //press mouse button down and hold it
										_startTime = _dateTime.Now;
										_stampGroupIndex++;
									}
								}
							}
							else if (!doneWithDragCorrectObject)
							{
								// Phase two points the index at test_targetGroup; if no group
								// matches, the index keeps its previous value.
								for (var i = 0; i < test_stampGroups.Count; i++)
								{
									if (test_stampGroups[i] == test_targetGroup)
									{
										_stampGroupIndex = i;
									}
								}
								if (!_automation.Controller.IsProcessingClick)
								{
									// A new drag starts only 750 ms after the last release and
									// while the index is a valid group below 5.
									if ((_dateTime.Now - _startTime).TotalMilliseconds > 750 && _stampGroupIndex < 5)
									{
										// Before each drag after the first, the previous drag's
										// landing rect is checked against its recorded start.
										if (_timesThrough > 0)//check last movement
										{
											endStampLocation = test_stampGroups[_previousItem].GetRectangleOfLastDroppedIcon();
											_logger.Info("@@@@ DEBUG @@@@ - FORCE PLACE ITEMS Starting location = " + startStampLocation
												+ ", Ending location = " + endStampLocation + ".");
											if (startStampLocation == endStampLocation || endStampLocation == emptyRec)
											{
												_logger.Error("**AUTOMATION TEST FAILED** - Stamp Object did not move in StampGroup,Item - ("
													+ (_stampGroupIndex - 1) + "," + _movingStampNum + "), Starting location = (" + startStampLocation
													+ "), Ending location = (" + endStampLocation + ").");
												_passed = false;
											}
										}
										_logger.Info("@@@@ DEBUG @@@@ - FIRST STAMP -- Initial Click on item ("
											+ _stampGroupIndex + "," + _movingStampNum + ")");
										startStampLocation = test_stampGroups[_stampGroupIndex].GetRectangleOfCurrentIcon();
										_automation.Controller.ClickOnPoint(startStampLocation.Center); //press mouse button down and hold it
										_BeginPoint = startStampLocation.Center;
										// Target X for item 1 is 1*200+250 = 450; for item 2 it is
										// 2*200+100 = 500, and for item 3 it is 700. For group 4
										// the target is raised by a quarter of the icon height.
										_EndPoint.Y = startStampLocation.Center.Y;
										if (_stampGroupIndex == 4) _EndPoint.Y = _EndPoint.Y - (startStampLocation.Height * 0.25);
										if (_movingStampNum == 1) _EndPoint.X = _movingStampNum * 200 + 250;//offset for first items
										else _EndPoint.X = _movingStampNum * 200 + 100;
									}
								}
								else
								{
									// Only the first 5 drags are walked; each arrival releases the
									// button, counts the drag and restarts the pacing clock.
									if (_timesThrough < 5)
									{
										if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 20f))
										{
											_automation.Controller.ReleaseMouseButton(); //release held mouse button
											_timesThrough++;
											_previousItem = _stampGroupIndex;
											_startTime = _dateTime.Now;
										}
									}
								}
							}
							#endregion
							break;
					}
				}
				catch (Exception error)
				{
					_automation.LogAutomationError(error, base.StateManager.State, base.StateManager.Interaction);
				}
			}
		}

		/// <summary>
		/// State that does the free play test
		/// </summary>
		[State(3)]
		public void State3()
		{
			//Automaation Intergration
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = base.StateManager.Interaction;
					// Activity Portion I
					try
					{
						//this section must be included, it replace the OnReady_State of the activity
						FreePlay_State();
					}
					catch (Exception error)
					{
						_automation.LogActivityError(error, base.StateManager.State, base.StateManager.Interaction);
					}


					// Automation Portion
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
							// On entering free play, checks the last force-place drop in group 4
							// against the start rect left by State2.
							endStampLocation = test_stampGroups[4].GetRectangleOfLastDroppedIcon();
							_logger.Info("@@@@ DEBUG @@@@ - FREE PLAY Starting location = " + startStampLocation
								+ ", Ending location = " + endStampLocation + ".");
							if (startStampLocation == endStampLocation || endStampLocation == emptyRec)
							{
								_logger.Error("**AUTOMATION TEST FAILED** - Stamp Object did not move in StampGroup,Item - (4,1), Starting location = ("
									+ startStampLocation + "), Ending location = (" + endStampLocation + ").");
								_passed = false;
							}
							// Free play begins at group 0, item 2.
							_movingStampNum = 2;
							_stampGroupIndex = 0;
							break;

						default:
							// Simulated input runs only while the ShowHint button is disabled.
							if (!base.NavBar.IsButtonEnabled(NavBarButton.ShowHint))
							{
								if (!_automation.Controller.IsProcessingClick)
								{
									if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
									{
										// The eraser is pressed when visible and not yet used this
										// pass; the item order then restarts at group 0, item 1.
										if (test_eraser.Visible && !eraseTestDone)
										{
											_logger.Info("@@@@ DEBUG @@@@ - PRESSING ERASER!!!!!!!!!!");
											_automation.Controller.ClickOnSprite(test_eraser); //press eraser
											eraseTestClick = true;
											_movingStampNum = 1;//set front item
											_stampGroupIndex = 0;
										}
										else
										{
											// Checks the previous group's last drop; it is skipped
											// while the index is 0.
											if (_stampGroupIndex > 0)//so first time through we will skip
											{
												endStampLocation = test_stampGroups[_stampGroupIndex - 1].GetRectangleOfLastDroppedIcon();
												_logger.Info("@@@@ DEBUG @@@@ - Starting location = " + startStampLocation
													+ ", Ending location = " + endStampLocation + ".");
												if (startStampLocation == endStampLocation || endStampLocation == emptyRec)
												{
													_logger.Error("**AUTOMATION TEST FAILED** - Stamp Object did not move in StampGroup,Item - ("
														+ (_stampGroupIndex - 1) + "," + (_movingStampNum - 1) + "), Starting location = "
														+ startStampLocation + ", Ending location = " + endStampLocation + ".");
													_passed = false;
												}
											}
											_logger.Info("@@@@ DEBUG @@@@ - FREE PLAY -- Initial Click on item ("
												+ _stampGroupIndex + "," + _movingStampNum + ")");
											startStampLocation = test_stampGroups[_stampGroupIndex].GetRectangleOfCurrentIcon();
											_automation.Controller.ClickOnPoint(startStampLocation.Center); //press mouse button down and hold it
											_BeginPoint = startStampLocation.Center;
											_EndPoint.Y = startStampLocation.Y;
											if (_stampGroupIndex == 4) _EndPoint.Y = _EndPoint.Y - (startStampLocation.Height * 0.25);
											if (_movingStampNum == 1) _EndPoint.X = _movingStampNum * 200 + 250;//offset for first items
											else _EndPoint.X = _movingStampNum * 200 + 100;
										}
									}
								}
								else
								{
									// The call after an eraser press releases the button instead
									// of walking a drag.
									if (eraseTestClick)
									{
										//now take screen shot
										if (!first)
										{
											_automation.TakeScreenshot(ScreenshotDone);
										}
										else
										{
											first = false;
										}
										eraseTestDone = true;
										eraseTestClick = false;
										_automation.Controller.ReleaseMouseButton(); //release held mouse button
									}
									else
									{
										if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 20f))
										{
											_automation.Controller.ReleaseMouseButton(); //release held mouse button

											// Items advance 1, 2, 3, then move to the next group,
											// starting at item 1 if the erase is done or item 2 if
											// not. After group 4, item 3, eraseTestDone is cleared
											// and the order returns to group 0, item 1, so the
											// eraser is pressed again if visible.
											if (_movingStampNum < 3) _movingStampNum++;
											else
											{
												//go to next stampGroup
												if (_stampGroupIndex < 4)
												{
													_stampGroupIndex++;
													if (eraseTestDone) _movingStampNum = 1;
													else _movingStampNum = 2;
												}
												else
												{
													//erase this item
													eraseTestDone = false;
													_movingStampNum = 1;//set front item
													_stampGroupIndex = 0;
												}
											}
										}
									}

									// Reset on every held-button call, so the 1000 ms wait counts
									// from the release.
									_startTime = _dateTime.Now;
								}
							}
							break;
					}
				}
				catch (Exception error)
				{
					_automation.LogAutomationError(error, base.StateManager.State, base.StateManager.Interaction);
				}
			}
		}

		/// <summary>
		/// State where the activity can end
		/// </summary>
		[State(4)]
		public void State4()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
			}
			else
			{
				try
				{
					_currentInteraction = base.StateManager.Interaction;
					// Activity Portion I
					try
					{
						//this section must be included, it replace the OnReady_State of the activity
						Finish_State();
					}
					catch (Exception error)
					{
						_automation.LogActivityError(error, base.StateManager.State, base.StateManager.Interaction);
					}


					// Automation Portion
					switch (_currentInteraction)
					{
						case 0:
							_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
							break;
						// The first call combines _passed with the end-of-flow check and posts it;
						// later calls go to AutomationLetsGo.
						case 2:
							if (!posted)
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
				catch (Exception error)
				{
					_automation.LogAutomationError(error, base.StateManager.State, base.StateManager.Interaction);
				}
			}
		}

		/// <summary>
		/// Screenshot callback: compares the capture with the baseline for this DataSet while
		/// ignoring the listed sprite, and records the file name for the result log.
		/// </summary>
		private void ScreenshotDone(byte[] image)
		{
			List<string>  ignoredSprites = new List<string>();
			ignoredSprites.Add("EEW_StartingPage");
			ImageBeingCompared = DataSet + "-EEWS_StartingPage.png";
			_automation.CompareImage(image, ignoredSprites, "ExploreEverydayWords", DataSet, ImageCompareDone);
		}

		#region Automation Client Events

		/// <summary>
		/// Matches the result without regard to case. Only "fail" or an unknown string clears
		/// _passed; the disabled and not-connected results only log.
		/// </summary>
		private void ImageCompareDone(string result)
		{
			switch (result.ToLower())
			{
				case "pass":
					_logger.Info("Image compare passed! (" + ImageBeingCompared + ")!");
					break;
				case "fail":
					_logger.Error("Image compare failed! (" + ImageBeingCompared + ")!");
					_passed = false;
					break;
				case "pass - new image saved":
					_logger.Warning("New baseline image saved. (" + ImageBeingCompared + ")!");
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
