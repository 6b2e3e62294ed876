using System;
using System.Collections.Generic;
using UnityEngine;
using QuaviTix;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Attributes;
using SelvoVel;
using SelvoVel.MouseTutorial;
using Lanvania.Automation;

namespace SelvoVel.Test_MouseTutorial
{
	/// <summary>
	/// Runs as an automated test of the MouseTutorial activity: each [State] method below wraps the
	/// matching base-class step, lets the base step run first, then drives a simulated cursor and
	/// records the visited state for flow verification.
	/// </summary>
	[AutomationModeAttribute(TestModes.None, true)]
	[AutomationActivityTestAttribute]
	public class Test_MouseTutorial : MouseTutorial.MouseTutorial
	{
		#region Private Fields

		private const int CursorSpeed = 10;

		private const int BananapultOffset = 100;

		private readonly IAutomation _automation;

		private readonly ILogger _logger;

		private readonly IInput _input;

		private readonly ICameras _cameras;

		private Point _beginPoint;

		private Point _endPoint;

		private Point _currentMousePosition;

		private int _currentInteraction = -1;

		private bool _debug = false;

		private bool _posted = false;

		private bool _passed = true;

		private int _currentState = 0;

		private int _hiddenObjectsRevealed = (int)HiddenObjects.Bananapult;

		private int _hiddenObjectIndex = (int)HiddenObjects.Bananapult;

		private bool _mousePressed = false;

		private bool _mouseWalkDone = false;

		private Dictionary<string, object> listScriptString = null;

		private enum HiddenObjects
		{
			Bananapult = 0,
			Blender = 1,
			Lime = 2,
			Pomegranate = 3,
			Bananas = 4
		}

		// The interactions the states below act on: each state's step 0, where its flow is
		// verified, the intro's wait for the first pointer move, and the won game's wait for the
		// blender click.
		private enum InitializationStates
		{
			Delay = 0
		}

		private enum Delay
		{
			Delay = 0
		}

		private enum Exit
		{
			Interaction = 15
		}

		private enum CloseGame
		{
			Delay = 0
		}

		private enum WaitForMouse
		{
			WaitForInput = 1
		}

		#endregion

		#region Constructors

		public Test_MouseTutorial(ActivityDependencies dependencies, ICameras cameras, IAutomation automation, IInput input)
			: base(dependencies, cameras, input) {
			_automation = automation;

			// Registered before SetFlow, which fills _automation.Flow with the expected order.
			_automation.SetupAutomation(this, true);

			_logger = dependencies.Logger; // Required for logging

			// required for unprojecting mouse 
			_cameras = cameras;
			_input = input;

			// required for mouse using mouse pointer
			_automation.Controller.CreateMouseIndicator(this);

			// Verbose output stays on for the whole run.
			_automation.Verbose = true;

			SetFlow();
		}

		#endregion

		#region Setup Logic

		[State(1)]
		public void InitializeState1() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				// Read the interaction before the base step runs, so the switch acts on the
				// interaction that entered this call.
				_currentInteraction = StateManager.Interaction;

				// Reload your initialization state
				try { Initialize(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				// Any base-step exception is logged and then the switch still runs, so flow
				// verification goes on after an activity error.
				switch (_currentInteraction) {
					case (int)InitializationStates.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						// A script is kept only when the test is not a sequence test.
						if (_automation.Script != null && !_automation.TestType.HasFlag(TestTypes.Sequence)) {
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            listScriptString = _automation.Script;
						}
						else {
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		#endregion

		#region Activity Logic

		[State(100)]
		public void IntroState100() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your intro state
				try { Intro_State(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
					case (int)Exit.Interaction:
						// Start position for the first walk in state 100.
						_currentMousePosition = test_simpleCircle.Location;
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		#region First Level

		[State(200)]
		public void MoveToTarget2State200() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { MoveToTarget2(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						_mouseWalkDone = false;
						// End point is CursorSpeed past the banana on X; on arrival the tracked
						// position snaps to the banana itself.
						_endPoint = test_bananaSprite.Location.AddX(CursorSpeed);
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(300)]
		public void MoveToTarget3State300() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { MoveToTarget3(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						_mouseWalkDone = false;
						// Set for later use only; state 300's walk in WaitForInputState4000 heads
						// to the lime location directly.
						_endPoint = test_limeSprite.Location.AddX(-CursorSpeed);
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(400)]
		public void MoveToMultipleTargetsState400() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { MoveToMultipleTargets(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						// Starts the chain pomegranate, banana, lime: each arrival sets _endPoint
						// to the next fruit, and the branch taken depends on which sprites are
						// still visible.
						_endPoint = test_pomegranateSprite.Location.AddY(CursorSpeed);
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(500)]
		public void ClickingState500() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { Clicking(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(600)]
		public void ClickOnMultipleTargetsState600() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { ClickOnMultipleTargets(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(700)]
		public void DragBananapultState700() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { DragBananapult(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						// The drag starts BananapultOffset to the left of the bananapult;
						// WaitForInputState4000 then places the bananapult at the walked point
						// plus BananapultOffset, so it stays at that fixed distance to the right
						// of the cursor for the whole drag.
						_beginPoint = test_bananapult.Location.AddX(-BananapultOffset);
						// AddX adds to the current X, so adding (-X + BananapultOffset) gives an
						// absolute X of BananapultOffset with Y unchanged; for a bananapult at X
						// 400 the drag ends at X 100, the same Y.
						_endPoint = test_bananapult.Location.AddX((int)-test_bananapult.Location.X + BananapultOffset);
						_automation.Controller.SetMousePosition(_beginPoint);
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(800)]
		public void DragFruitState800() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { DragFruit(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						// Set flow to the next level
						SetCurrentState();
						// Fruit dragging starts at Lime; Bananapult and Blender are handled by
						// their own drag states, so they are skipped here.
						_hiddenObjectsRevealed = (int)HiddenObjects.Lime;

						// Put the cursor on the first fruit before the drag in state 800 begins.
						_automation.Controller.SetMousePosition(test_hiddenObjectSprite[_hiddenObjectsRevealed].Location);

						// Reset so state 800 begins with a fresh press rather than carrying over
						// the flag from state 700.
						_mousePressed = false;
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(900)] 
		public void DragBlenderState900() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { DragBlender(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						_automation.Controller.SetMousePosition(test_hiddenObjectSprite[(int)HiddenObjects.Blender].Location);

						// Reset so state 900 begins with a fresh press, not with the flag left
						// over from the fruit drag.
						_mousePressed = false;
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(1000)]
		public void TeachLoadState1000() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { TeachLoadBananapult(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();

						// The draggable lime is enabled before the cursor is placed on it, so the
						// drag in state 1000 has something to act on.
						test_draggableLimeDrag.Enable(true);


						_automation.Controller.SetMousePosition(test_draggableLime.Location);
						_mousePressed = false;

						// Target is two offsets above and one offset left of the bananapult; with
						// BananapultOffset 100, that is (X - 100, Y - 200).
						_endPoint = test_bananapult.Location.AddY(-2 * BananapultOffset).AddX(-BananapultOffset);
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(1100)]
		public void TeachAimState1100() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { Aim(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(1200)]
		public void TeachFireState1200() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { TeachFire(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(1300)]
		public void EvaluateFirstShotState1300() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { EvaluateFirstShot(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(1400)]
		public void TeachReloadButtonState1400() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your method state
				try { TeachReloadButton(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						SetCurrentState();
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		#endregion

		#region WaitForInput State

		[State(4000)]
		public void WaitForInputState4000() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your waitForMouse state
				try { WaitForInputState(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }

				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						// Important
						// Insert your automation logic for progression of activity
						switch (_currentState) {
							case 100:
								if (!_mouseWalkDone) {
									// Walk from the tracked cursor position; on arrival snap to
									// the exact target so later walks start from it.
									if (_automation.Controller.WalkToPoint(ref _currentMousePosition, test_simpleCircle.Location)) {
										_mouseWalkDone = true;
										_currentMousePosition = test_simpleCircle.Location;
									}
								}
								break;

							case 200:
								if (!_mouseWalkDone) {
									if (_automation.Controller.WalkToPoint(ref _currentMousePosition, _endPoint)) {
										_mouseWalkDone = true;
										_currentMousePosition = test_bananaSprite.Location;
									}
								}
								break;
							case 300:
								if (!_mouseWalkDone) {
									if (_automation.Controller.WalkToPoint(ref _currentMousePosition, test_limeSprite.Location)) {
										_mouseWalkDone = true;
										_currentMousePosition = test_limeSprite.Location;
									}
								}
								break;
							case 400:
								// Moving to pomegranate check if still visible
								if (test_pomegranateSprite.Visible) {
									if (_automation.Controller.WalkToPoint(ref _currentMousePosition, _endPoint)) {
										_currentMousePosition = test_pomegranateSprite.Location;
										_logger.Info("@@@@ INFO @@@@ - Moved to pomegranate");

										// Set mouse to banana
										_endPoint = test_bananaSprite.Location.AddY(-CursorSpeed);
									}
								}
								// Moving to banana
								else if (test_bananaSprite.Visible) {
									if (_automation.Controller.WalkToPoint(ref _currentMousePosition, _endPoint)) {
										// Set mouse to lime
										_currentMousePosition = test_bananaSprite.Location;
										_logger.Info("@@@@ INFO @@@@ - Moved to banana");

										_endPoint = test_limeSprite.Location.AddX(CursorSpeed);
									}
								}
								// Moving to lime
								else if (test_limeSprite.Visible) {
									if (_automation.Controller.WalkToPoint(ref _currentMousePosition, _endPoint)) {
										_currentMousePosition = test_limeSprite.Location;
										_logger.Info("@@@@ INFO @@@@ - Moved to lime");

										// We are finished moving the mouse
									}
								}
								break;
							case 500:
								// A press and its release span two calls: if the controller still
								// holds a click, this call only releases the button, and the next
								// call sends the click.
								if (_automation.Controller.IsProcessingClick) {
									_automation.Controller.ReleaseMouseButton(0);
									_logger.Info($"@@@@ INFO @@@@ - Release mouse button");
								}
								else { // Need to be able to change target and don't use default
									// The click is sent straight to the target's GameObject as
									// OnMouseUpAsButton, so the activity's click handler runs
									// without a real pointer over the sprite; DontRequireReceiver
									// keeps a missing handler from raising an error.
									if (test_firstClickTarget.Visible) { // If you haven't clicked it so it is visible and not flashing
										test_firstClickTarget.GameObject.SendMessage("OnMouseUpAsButton", null,
											SendMessageOptions.DontRequireReceiver);
										_logger.Info($"@@@@ INFO @@@@ - Clicked on first target: {test_firstClickTarget.Location}");
									} // endif
								}
								break;
							case 600:
								// Did we press the mouse already
								if (_automation.Controller.IsProcessingClick) {
									_automation.Controller.ReleaseMouseButton(0);

									// State 600 moves on only once the release follows a reveal
									// that has pushed the index past Pomegranate; the index starts
									// at Bananapult (0), so Bananapult, Blender, Lime and
									// Pomegranate are each clicked before _currentState is bumped.
									if (_hiddenObjectsRevealed >= ((int)HiddenObjects.Pomegranate) + 1) {
										// This increments the local copy only, giving 601, which
										// no case matches, so the inner switch does nothing more
										// until SetCurrentState is called again by a new state.
										_currentState++;
									}
									_logger.Info($"@@@@ INFO @@@@ - Release mouse button");
								}
								else {
									test_hiddenObjectSprite[_hiddenObjectsRevealed].GameObject.SendMessage("OnMouseUpAsButton", null,
										SendMessageOptions.DontRequireReceiver);
									_hiddenObjectsRevealed++;
									// Clamp to the last enum entry so the array index never goes
									// past Bananas, even if clicks continue after all objects are
									// revealed.
									if (_hiddenObjectsRevealed > (int)HiddenObjects.Bananas) {
										_hiddenObjectsRevealed = (int)HiddenObjects.Bananas;
									}
								}
								break;
							case 700:
								// The first call in a drag state only marks the button as pressed;
								// the cursor starts walking on the next call, so the press and the
								// first move never happen in the same frame.
								if (!_mousePressed) {
									_mousePressed = true;
								}
								else {
									// WalkToPoint moves _beginPoint by reference at half
									// CursorSpeed per call and returns true on arrival; until then
									// the dragged object is moved along with the point.
									if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, CursorSpeed / 2f)) {
										_automation.Controller.ReleaseMouseButton(0);
										BananapultPlaced();
									}
									else
										test_bananapult.Location = _beginPoint.AddX(BananapultOffset);
								}
								break;
							case 800:
								// Need a mouse click to move first
								if (!_mousePressed) {
									_mousePressed = true;
									// The drag starts from the fruit's own location, so the fruit
									// does not jump when it begins to follow the walked point.
									_beginPoint = test_hiddenObjectSprite[_hiddenObjectsRevealed].Location;
								}
								else {
									// New location after 1/2 cursorSpeed
									if (_automation.Controller.WalkToPoint(ref _beginPoint, test_fruitShadows.Location, CursorSpeed / 2f)) {
										// have to tell automation to release the mouse button
										_automation.Controller.ReleaseMouseButton(0);
										// next fruit
										_hiddenObjectsRevealed++;
										// Same clamp as in state 600, so the index stays a valid
										// test_hiddenObjectSprite entry after the last fruit.
										if (_hiddenObjectsRevealed > (int)HiddenObjects.Bananas) {
											_hiddenObjectsRevealed = (int)HiddenObjects.Bananas;
										}

										// Clearing the flag makes the next call pick up the
										// following fruit's location as the new drag start.
										_mousePressed = false;
									}
									else
										test_hiddenObjectSprite[_hiddenObjectsRevealed].Location = _beginPoint;
								}
								break;
							case 900:
								if (!_mousePressed) {
									_mousePressed = true;
									_beginPoint = test_hiddenObjectSprite[(int)HiddenObjects.Blender].Location;
								}
								else {
									// New position after walking 1/2 cursorSpeed
									if (_automation.Controller.WalkToPoint(ref _beginPoint, test_realBlender.Location, CursorSpeed / 2f)) {
										// have to tell automation to release the mouse button
										_automation.Controller.ReleaseMouseButton(0);
									}
									else
										test_hiddenObjectSprite[(int)HiddenObjects.Blender].Location = _beginPoint;
								}
								break;
							case 1000:
								if (!_mousePressed) {
									_mousePressed = true;
									_beginPoint = test_draggableLime.Location;
									test_draggableLime.StartFlashing();
								}
								else {
									// New position after walking 1/2 cursorSpeed
									if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, CursorSpeed / 2f)) {
										// have to tell automation to release the mouse button
										_automation.Controller.ReleaseMouseButton(0);
										_mousePressed = false;

										// Stops flashing on the current hidden-object entry, which
										// after state 800 is the clamped index.
										test_hiddenObjectSprite[_hiddenObjectsRevealed].StopFlashing();
									}
									else {
										test_draggableLime.StartFlashing();
										test_draggableLime.Location = _beginPoint;
									}
								}
								break;
						}
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		#endregion

		#endregion

		#region End Logic

		[State(9000)]
		public void GameState9000() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your end state
				try { Game(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)CloseGame.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				} // end switch
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(9100)]
		public void GameWonState9100() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your end state
				try { GameWonState(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)Delay.Delay:
						// Required to verify flow by comparing expected results with actual results
						// Insert methods to check expected results, if any
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
					case (int)WaitForMouse.WaitForInput:
						// The final result is verified and posted once; _posted guards against
						// reposting on each later call.
						if (!_posted) {
							// Required to verify flow by comparing expected results with actual results
							_passed = _automation.VerifyFlowAtEnd(_passed);
							_posted = true;

							_logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
							_automation.PostFinalResult(_passed);
						}
						else {
							// After posting, a held click is released first; exit happens only on
							// a later call with no click pending, so OnMouseUp does not fire
							// twice.
							if (_automation.Controller.IsProcessingClick) { // required to avoid double OnMouseUp event
								_automation.Controller.ReleaseMouseButton(0);
							}

							// Required to check to quit completely and return control to Midas
							// This method terminates the activity if that action is pending
							else {
								_automation.AutomationLetsGo(this);
							}
						} // end else
						break;
				}	// end switch
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		[State(-9999)]
		public void RewardScreenState() {
			// Required to clean up and exit if error or user wants to leave prematurely
			if (_automation.CheckToEndActivity()) {
				LetsGo();
				return;
			}

			// Required to intercept error and report it
			try {
				_currentInteraction = StateManager.Interaction;

				// Reload your end state
				try { base.RewardScreenState(); }
				catch (Exception ex) { _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction); }
				switch (_currentInteraction) {
					case (int)RewardScreenInteractions.Finished:
						// Required to clean up and exit
						_automation.AutomationLetsGo(this);
						break;
				}
			}
			catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
		}

		#endregion

		#region Unimplemented Methods
		/// <summary>
		/// Moves the sprite to the mouse position
		/// </summary>
		/// <param name="transform">The transform to adjust on the x/y</param>
		/// <param name="offset">The amount to offset</param>
		/// <returns>The new position of the transform</returns>
		private Vector3 SimpleDrag(Transform transform, Vector3 offset) {
			// Falls back to the current local position when the mouse is off screen.
			var result = transform.localPosition;

			// Check that the mouse is inside the screen
			if (_input.MousePosition.x > 0 &&
				_input.MousePosition.x < Screen.width &&
				_input.MousePosition.y > 0 &&
				_input.MousePosition.y < Screen.height) {

				// Get the world position of the mouse
				var wp = _cameras.Main.ScreenToWorldPoint(_input.MousePosition);
				// Subtracting the offset keeps the grab point under the cursor instead of snapping
				// the object's origin to it.
				result = wp - offset;
			}

			return result;
		}

		/// <summary>
		/// Moves the sprite to the mouse position
		/// </summary>
		/// <param name="transform">The transform to adjust on the x/y</param>
		/// <returns>The new position of the transform</returns>
		private Vector3 SimpleDrag(Transform transform) {
			var result = transform.localPosition;

			// Check that the mouse is inside the screen
			if (_input.MousePosition.x > 0 &&
				_input.MousePosition.x < Screen.width &&
				_input.MousePosition.y > 0 &&
				_input.MousePosition.y < Screen.height) {

				// Get the world position of the mouse
				result = _cameras.Main.ScreenToWorldPoint(_input.MousePosition);
			}

			return result;
		}
		#endregion

		#region Helper Functions

		/// <summary>
		/// Helper function to keep the current state as a field
		/// </summary>
		private void SetCurrentState() {
			// Keeps the state number for WaitForInputState4000, which selects what to simulate by
			// this value.
			_currentState = StateManager.State;
		}

		private void MoveCursorToDestination(Point origin, Point destination) {
			// origin is a by-value copy, so the moved point is not kept between calls.
			if (_automation.Controller.WalkToPoint(ref origin, destination, CursorSpeed / 2f))
				_mouseWalkDone = true;
		}

		/// <summary>
		/// Only TestModes.None records an expected flow; Quick and Dataset_Scripted add no entries.
		/// </summary>
		private void SetFlow() {
			switch (_automation.TestMode) {
				case TestModes.None:
					// Each key is "<state>.0", meaning interaction 0 of that state, starting
					// unvisited (false); the order follows the tutorial states.
					_automation.Flow.Add(string.Format("{0}.0", 1), false);
					_automation.Flow.Add(string.Format("{0}.0", 100), false);
					_automation.Flow.Add(string.Format("{0}.0", 200), false);
					_automation.Flow.Add(string.Format("{0}.0", 300), false);
					_automation.Flow.Add(string.Format("{0}.0", 400), false);
					_automation.Flow.Add(string.Format("{0}.0", 500), false);
					_automation.Flow.Add(string.Format("{0}.0", 600), false);
					_automation.Flow.Add(string.Format("{0}.0", 700), false);
					_automation.Flow.Add(string.Format("{0}.0", 800), false);
					_automation.Flow.Add(string.Format("{0}.0", 900), false);
					_automation.Flow.Add(string.Format("{0}.0", 1000), false);
					_automation.Flow.Add(string.Format("{0}.0", 1100), false);
					_automation.Flow.Add(string.Format("{0}.0", 1200), false);
					_automation.Flow.Add(string.Format("{0}.0", 1300), false);
					_automation.Flow.Add(string.Format("{0}.0", 1400), false);
					_automation.Flow.Add(string.Format("{0}.0", 4000), false);
					_automation.Flow.Add(string.Format("{0}.0", 4100), false);
					_automation.Flow.Add(string.Format("{0}.0", 9000), false);
					_automation.Flow.Add(string.Format("{0}.0", 9100), false);
					break;
				case TestModes.Quick:
					break;
				case TestModes.Dataset_Scripted:
					break;
			}
		}
		#endregion
	}
}
