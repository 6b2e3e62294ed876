/*
 * Drives the MyKindOfArt activity through a scripted run by overriding each numbered state. Each
 * full handler first runs the activity's own step for that state, then does mouse input or checks
 * based on the current interaction number. Press-then-release input relies on a handler being
 * called again within the same interaction, so progress is kept in fields between calls. Glossary
 * state 4 advances an index that state 5 reads back, and the Venn drag helper records a dropped
 * location that states 13, 16 and 17 check. Any failed check clears _passed, which state 18
 * combines with the flow record and the image comparison before posting the final result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using SelvoVel;

namespace SelvoVel.Test_MyKindOfArt
{
	/// <summary>
	/// Inherits the activity itself, so each state can call the real step methods through base and
	/// reach its test_ sprites and buttons directly.
	/// </summary>
	[AutomationActivityTest]
	public class Test_MyKindOfArt : MyKindOfArt.MyKindOfArt
	{
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private DateTime _startTime;
		private readonly IDateTime _dateTime;
		/// <summary>
		/// Stays -1 until a full handler copies StateManager.Interaction into it; it is read only
		/// by the switch in the same call.
		/// </summary>
		private int _currentInteraction = -1;
		/// <summary>
		/// Index into test_glossaryWords. State 4 advances it on each press, state 5 reads the
		/// previous entry, and states 8 and 9 reset it to 0.
		/// </summary>
		private int currentGlossaryWord = 0;
		/// <summary>
		/// Index into test_vennButtons. Only state 17 advances it, so the incorrect-answer states
		/// 13 and 16 still check the word that was just dropped.
		/// </summary>
		private int currentVennWord = 0;
		/// <summary>
		/// Chooses the next drop target: 0 Left, 1 Center, 2 Right. It wraps to 0 after Right, and
		/// state 17 resets it to 0.
		/// </summary>
		private int vennDropLocation = 0;
		/// <summary>
		/// Counts the bolded words whose click has been released in state 8, and is reset to 0 once
		/// the page-corner click is released.
		/// </summary>
		private int glossaryWordClickCount = 0;
		private bool _passed = true;
		/// <summary>
		/// Together with mouseMovedToVenn, this marks which step of a Venn drag the next call
		/// performs: press, move, or release.
		/// </summary>
		private bool clickedVennWord = false;
		private bool mouseMovedToVenn = false;
		/// <summary>
		/// Ensures the final result is posted once; later calls in state 18 leave the activity
		/// instead.
		/// </summary>
		private bool posted = false;
		/// <summary>
		/// Starts as "Left", so the skip rule in ClickAndDropVennWord can already apply to the
		/// first word.
		/// </summary>
		private string droppedVennLocation = "Left";
		private string ImageName = string.Empty;
		private string ImageBeingCompared = string.Empty;
		/// <summary>
		/// Set only by the ImageCompareDone callback; state 18 waits on it before posting.
		/// </summary>
		private bool imageCompareDone = false;

		public Test_MyKindOfArt(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies)
		{
			_dateTime = dateTime;
			_automation = auto;
			_logger = dependencies.Logger;

			// SetFlow runs last. The base constructor has already run by then, so base.DataSet is
			// available when choosing between state 14 and state 15.
			_automation.SetupAutomation(this, true);
			_automation.State = 0;
			SetFlow();
		}

		[State(1)]
		public void State1()
		{
			// States handled through EmptyAutomationState receive no scripted input; the helper is
			// given the activity step along with the current state and interaction.
			_automation.EmptyAutomationState(base.IntroAnimation, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(2)]
		public void State2()
		{
			// Shared pattern of every full handler: once an end is requested, LetsGo leaves and
			// nothing else runs. Otherwise the activity step runs in its own try, so a fault there
			// is logged as an activity error and the scripted part still runs. Faults in the
			// scripted part go to the outer automation-error log.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.IntroVideo();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						// Interaction 0 is where each full handler reports to VerifyFlow, matching
						// the "n.0" keys that SetFlow registers.
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 3:
						// Interaction 4 presses move-on only after the nav bar shows and more than
						// 1000 ms have passed since this stamp. For example, with a stamp at 0 ms,
						// a call at 800 ms does nothing and a call at 1200 ms presses.
						_startTime = _dateTime.Now;
						break;
					case 4:
						if (base.NavBar.IsShowing == true && (_dateTime.Now - _startTime).TotalMilliseconds > 1000d)
						{
							base.OnMoveOnButton();
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(3)]
		public void State3()
		{
			_automation.EmptyAutomationState(base.GlossaryFrontLoad, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(4)]
		public void State4()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.GlossaryUserInput();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 1:
						// Alternates across calls: one call presses the current word and advances
						// the index, and the next call sees the click in progress and releases it.
						if (_automation.Controller.IsProcessingClick)
						{
							_automation.Controller.ReleaseMouseButton(0, false);
						}
						else
						{
							_logger.Info("@@@@@ DEBUG @@@@@ - Clicking GlossaryWord (" + base.test_glossaryWords[currentGlossaryWord].GetText() + ")", false);
							_automation.Controller.ClickOnSprite(base.test_glossaryWords[currentGlossaryWord], true, 0, 0f, 0f, 10, null);
							// Advanced at press time, so after word 0 is clicked the index is 1.
							currentGlossaryWord++;
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(5)]
		public void State5()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.GlossaryDefinitions();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 4:
						// Subtracting one picks the word pressed last in state 4; an index of 1
						// gives word 0. With an index of 0 this reads entry -1, which throws and
						// is logged by the outer catch.
						var clickedWord = base.test_glossaryWords[currentGlossaryWord - 1];
						// A word still enabled after its click counts as a failure. No check in
						// this class sets _passed back to true.
						if (clickedWord.IsEnabled)
						{
							_logger.Error("**AUTOMATION TEST FAILED** - Glossary Word (" + clickedWord.GetText() + ") was NOT marked Disabled after clicking it!");
							_passed = false;
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(6)]
		public void State6()
		{
			_automation.EmptyAutomationState(base.CompareContrastSkillsStart, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(7)]
		public void State7()
		{
			_automation.EmptyAutomationState(base.ReadPage, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(8)]
		public void State8()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.PageUserInput();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 1:
						_logger.Info("@@@@@ DEBUG @@@@@ - Beginning of 5.7 - BoldWordCount = (" + base.test_boldedWords.Count + ")", false);
						// Unlike state 4, the counter advances on release, so the press and its
						// release use the same bolded word. With 2 words the sequence is: press 0,
						// release (count 1), press 1, release (count 2), press the page corner,
						// release (count back to 0).
						if (glossaryWordClickCount < base.test_boldedWords.Count)
						{
							if (_automation.Controller.IsProcessingClick)
							{
								_logger.Info("@@@@@ DEBUG @@@@@ - RELEASING MOUSEBUTTON OF GLOSSARY WORD CLICK!!!!!!!!!!", false);
								glossaryWordClickCount++;
								_automation.Controller.ReleaseMouseButton(0, false);
							}
							else
							{
								_logger.Info("@@@@@ DEBUG @@@@@ - Clicking Glossary Word (" + glossaryWordClickCount + ")", false);
								_automation.Controller.ClickOnSprite(base.test_boldedWords[glossaryWordClickCount], true, 0, 0f, 0f, 10, null);
							}
						}
						else
						{
							_logger.Info("@@@@@ DEBUG @@@@@ - BEGINNING OF PAGE TURN!!!!!!!!!!", false);
							if (_automation.Controller.IsProcessingClick)
							{
								_logger.Info("@@@@@ DEBUG @@@@@ - RELEASING MOUSEBUTTON OF PAGE TURN!!!!!!!!!!", false);
								glossaryWordClickCount = 0;
								_automation.Controller.ReleaseMouseButton(0, false);
							}
							else
							{
								_logger.Info("@@@@@ DEBUG @@@@@ - Clicking pageCorner!", false);
								_automation.Controller.ClickOnSprite(base.test_pageCornerR, true, 0, 0f, 0f, 10, null);
								// The glossary index restarts at 0 once the page is turned.
								currentGlossaryWord = 0;
							}
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(9)]
		public void State9()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.GlossaryWordBox();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 6:
						// Decides whether to release by the pressed state of mouse button 0, not
						// by IsProcessingClick as the other states do.
						if (_automation.Controller.IsMouseButtonPressed(0))
						{
							_automation.Controller.ReleaseMouseButton(0, false);
						}
						else
						{
							_logger.Info("@@@@@ DEBUG @@@@@ - Clicking Close button on Glossary Dialog!", false);
							_automation.Controller.ClickOnSprite(base.test_glossBox_close, true, 0, 0f, 0f, 10, null);
							currentGlossaryWord = 0;
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(10)]
		public void State10()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.VennScreen();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 8:
						// The Venn drag is spread over three calls within this interaction; state
						// 12 uses the same helper.
						ClickAndDropVennWord();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(11)]
		public void State11()
		{
			_automation.EmptyAutomationState(base.VennPlacementScreen, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(12)]
		public void State12()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.VennPlacementUserInput();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 1:
						ClickAndDropVennWord();
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(13)]
		public void State13()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.FirstIncorrectCommon();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				if (_currentInteraction == 0)
				{
					_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
					// In an incorrect-answer state, the word's correct location must differ from
					// where it was dropped, so equality is recorded as a failure.
					var buttonLoc = base.test_vennButtons[currentVennWord].ButtonLoc;
					if (buttonLoc.ToString() == droppedVennLocation)
					{
						_logger.Error("**AUTOMATION TEST FAILED** - 1st Incorrect, Venn diagram location (" + buttonLoc + ") was NOT as expected (" + droppedVennLocation + ")");
						_passed = false;
					}
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(14)]
		public void State14()
		{
			_automation.EmptyAutomationState(base.FirstIncorrectDS1, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(15)]
		public void State15()
		{
			_automation.EmptyAutomationState(base.FirstIncorrectDS2_5, base.StateManager.State, base.StateManager.Interaction);
		}

		[State(16)]
		public void State16()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.SecondIncorrect();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				if (_currentInteraction == 0)
				{
					_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
					// Same check as state 13, for the second wrong drop of the same word.
					var buttonLoc = base.test_vennButtons[currentVennWord].ButtonLoc;
					if (buttonLoc.ToString() == droppedVennLocation)
					{
						_logger.Error("**AUTOMATION TEST FAILED** - 2nd Incorrect, Venn diagram location (" + buttonLoc + ") was NOT as expected (" + droppedVennLocation + ")");
						_passed = false;
					}
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(17)]
		public void State17()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.Correct();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				if (_currentInteraction == 0)
				{
					_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
					// Resets the drag state so the next word starts with a press and the Left
					// target. droppedVennLocation is kept and feeds the skip rule for the next
					// word.
					clickedVennWord = false;
					vennDropLocation = 0;
					var buttonLoc = base.test_vennButtons[currentVennWord].ButtonLoc;
					if (buttonLoc.ToString() != droppedVennLocation)
					{
						_logger.Error("**AUTOMATION TEST FAILED** - Venn diagram location (" + buttonLoc + ") was NOT as expected (" + droppedVennLocation + ")");
						_passed = false;
					}
					// The location check above must read this word before the index moves on to
					// the next one.
					currentVennWord++;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		[State(18)]
		public void State18()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = base.StateManager.Interaction;
				try
				{
					base.Finish();
				}
				catch (Exception e)
				{
					_automation.LogActivityError(e, base.StateManager.State, base.StateManager.Interaction);
				}

				switch (_currentInteraction)
				{
					case 0:
						_automation.VerifyFlow(base.StateManager.State, _currentInteraction);
						break;
					case 1:
						// Must be set before the screenshot, because ScreenshotDone builds the
						// compared image's label from it.
						ImageName = "FinalVennDiagram";
						if (_automation.Verbose)
						{
							_logger.Info("@@@@ DEBUG @@@@ - 12.1 - automation.state = " + _automation.State + " ScreenShot - (" + ImageName + ")", false);
						}
						// The result arrives through callbacks: ScreenshotDone calls CompareImage,
						// whose result goes to ImageCompareDone, which sets the flag that
						// interaction 3 waits on.
						_automation.TakeScreenshot(ScreenshotDone, null, null);
						break;
					case 3:
						// Polled until the comparison callback has run. The first ready call posts
						// the result, and later calls leave the activity.
						if (imageCompareDone)
						{
							if (!posted)
							{
								// VerifyFlowAtEnd receives the accumulated result, and its return
								// value replaces it.
								_passed = _automation.VerifyFlowAtEnd(_passed);
								_logger.Info("Final result: " + _passed + " Dataset: " + base.DataSet, false);
								posted = true;
								_automation.PostFinalResult(_passed);
							}
							else
							{
								_automation.AutomationLetsGo(this);
							}
						}
						else
						{
							_logger.Info("@@@@ DEBUG @@@@ - Waiting for imageCompareDone to be true!", false);
						}
						break;
				}
			}
			catch (Exception e)
			{
				_automation.LogAutomationError(e, base.StateManager.State, base.StateManager.Interaction);
			}
		}

		/// <summary>
		/// One drag takes three calls. The first presses the word's graphic, the second moves the
		/// mouse to a target, and the third releases and clears both flags. The drag ends at the
		/// release, so the order of these branches matters.
		/// </summary>
		private void ClickAndDropVennWord()
		{
			if (mouseMovedToVenn)
			{
				clickedVennWord = false;
				mouseMovedToVenn = false;
				_automation.Controller.ReleaseMouseButton(0, false);
				return;
			}

			var vennButton = base.test_vennButtons[currentVennWord];
			if (!clickedVennWord)
			{
				clickedVennWord = true;
				_logger.Info("@@@@@ DEBUG @@@@@ - Clicking on Word (" + vennButton.Text.GetText() + ")", false);
				_automation.Controller.ClickOnSprite(vennButton.Graphic, true, 0, 0f, 0f, 10, null);
				return;
			}

			Point dropPoint = new Point(0d, 0d);
			// Skip rule: if the word belongs Left and the last drop was also Left, Left is
			// skipped. Trace for a Left word with the starting values: the first drop goes to
			// Center (incorrect), the second to Right (incorrect, index wraps to 0), and the third
			// to Left (correct). A Left word whose previous drop was Center or Right goes to Left
			// at once.
			if (vennButton.ButtonLoc.ToString() == "Left" && vennDropLocation == 0 && droppedVennLocation == "Left")
			{
				vennDropLocation++;
			}

			switch (vennDropLocation)
			{
				case 0:
					_logger.Info("@@@@@ DEBUG @@@@@ - Drop on Left Venn LeftUpperCorner = " + base.test_vennLeft.Location + ", Height/Width = (" + base.test_vennLeft.Height + "/" + base.test_vennLeft.Width + ")", false);
					dropPoint = base.test_vennLeft.GetMidPoint();
					droppedVennLocation = "Left";
					vennDropLocation++;
					break;
				case 1:
					_logger.Info("@@@@@ DEBUG @@@@@ - Drop on Center Venn LeftUpperCorner = " + base.test_vennCenter.Location + ", Height/Width = (" + base.test_vennCenter.Height + "/" + base.test_vennCenter.Width + ")", false);
					dropPoint = base.test_vennCenter.GetMidPoint();
					droppedVennLocation = "Center";
					vennDropLocation++;
					break;
				case 2:
					_logger.Info("@@@@@ DEBUG @@@@@ - Drop on Right Venn LeftUpperCorner = " + base.test_vennRight.Location + ", Height/Width = (" + base.test_vennRight.Height + "/" + base.test_vennRight.Width + ")", false);
					dropPoint = base.test_vennRight.GetMidPoint();
					droppedVennLocation = "Right";
					vennDropLocation = 0;
					break;
			}

			// The drop point sits 5 units to the right of the target's midpoint, at the same
			// height.
			dropPoint = new Point(dropPoint.X + 5d, dropPoint.Y);
			_logger.Info("@@@@@ DEBUG @@@@@ - Dropping at Point " + dropPoint, false);
			_automation.Controller.SetMousePosition(dropPoint);
			mouseMovedToVenn = true;
		}

		/// <summary>
		/// Matching is done on the lowercased result, so case does not matter. "fail" and any
		/// unknown string clear both pass flags, while the other known results only log. The done
		/// flag is set in every case, so state 18 can move on even after a failure.
		/// </summary>
		private void ImageCompareDone(string result)
		{
			if (_automation.Verbose)
			{
				_logger.Info("Compare Image Done: " + result, false);
			}

			switch (result.ToLower())
			{
				case "pass":
					_logger.Info("Image compare passed for (" + ImageBeingCompared + ")!", false);
					break;
				case "fail":
					_logger.Error("Image compare failed for (" + ImageBeingCompared + ")!");
					_automation.Passed = false;
					_passed = false;
					break;
				case "pass - new image saved":
					_logger.Warning("New baseline image saved.");
					break;
				case "disabled":
				case "screenshots disabled":
					_logger.Info("Image compare disabled.", false);
					break;
				case "not connected to automation server":
					_logger.Info("Not Connected to Automation Server.", false);
					break;
				default:
					_logger.Error("Unknown result returned from ImageCompare: " + result);
					_automation.Passed = false;
					_passed = false;
					break;
			}

			_logger.Info("SETTING imageCompareDone to true!!!!!!!!", false);
			imageCompareDone = true;
		}

		/// <summary>
		/// ImageBeingCompared is only a label for the log messages in ImageCompareDone. For
		/// example, dataset 2 gives "2-FinalVennDiagram.png". The comparison itself uses the single
		/// baseline name in the list.
		/// </summary>
		private void ScreenshotDone(byte[] image)
		{
			if (_automation.Verbose)
			{
				_logger.Info("Screenshot Done", false);
			}

			List<string> baselineNames = new List<string> { "MKOA_FinalVennDiagram" };
			ImageBeingCompared = base.DataSet + "-" + ImageName + ".png";
			_automation.CompareImage(image, baselineNames, "MyKindOfArt", base.DataSet, ImageCompareDone, 15, 1f);
		}

		/// <summary>
		/// Registers each expected state as a "state.0" key such as "4.0", all starting false.
		/// State 11 is never registered. State 14 is added only for dataset 1 and state 15 only for
		/// datasets above 1, so a dataset of 0 or below gets neither. States 16 to 18 are always
		/// added.
		/// </summary>
		private void SetFlow()
		{
			int[] commonStates = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 13 };
			foreach (int state in commonStates)
			{
				_automation.Flow.Add(string.Format("{0}.0", state), false);
			}

			if (base.DataSet == 1)
			{
				_automation.Flow.Add(string.Format("{0}.0", 14), false);
			}
			if (base.DataSet > 1)
			{
				_automation.Flow.Add(string.Format("{0}.0", 15), false);
			}

			_automation.Flow.Add(string.Format("{0}.0", 16), false);
			_automation.Flow.Add(string.Format("{0}.0", 17), false);
			_automation.Flow.Add(string.Format("{0}.0", 18), false);
		}
	}
}
