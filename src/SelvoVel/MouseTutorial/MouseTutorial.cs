/*
 * Runs a scripted mouse-skills lesson as a chain of numbered states. Each state is a switch on the
 * StateManager interaction index that plays narration, shows or hides scene sprites, and waits on
 * delays, audio or video before the next step. The lesson moves from pointing to clicking, then
 * dragging, then loading, aiming and firing the bananapult, and then into the free game and the
 * won state; the game dataset skips the lesson and goes straight to GAME. Every step that needs
 * the learner to act calls WaitForInput, which stores a success check, a reinstruct target and a
 * next state in shared fields, then hands control to WAIT_FOR_INPUT, which polls that check each
 * frame and escalates to a reprompt, then reinstruction, then a timeout. ConfigureMedia must run
 * before any lesson state, because it finds the scene objects, hides them and wires narration
 * Started/Stopped events to flashing cues.
 */
#region

using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;
using Point = QuaviTix.Point;

#endregion

namespace SelvoVel.MouseTutorial
{
	/// <summary>
	/// Activity whose public methods tagged with State attributes are keyed by the integer
	/// constants below; the StateManager dispatches to them and tracks the interaction index inside
	/// each one.
	/// </summary>
	[ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Private)]
	public class MouseTutorial : Activity
	{
		// State declarations
		protected const int INITIALIZE = 1;
		protected const int INTRO = 100;
		protected const int MOVE_TO_TARGET_2 = 200;
		protected const int MOVE_TO_TARGET_3 = 300;
		protected const int MOVE_TO_MULTIPLE_TARGETS = 400;
		protected const int CLICKING = 500;
		protected const int CLICK_ON_MULTIPLE_TARGETS = 600;
		protected const int DRAG_BANANAPULT = 700;
		protected const int DRAG_FRUIT = 800;
		protected const int DRAG_BLENDER = 900;
		protected const int TEACH_LOAD = 1000;
		protected const int TEACH_AIM = 1100;
		protected const int TEACH_FIRE = 1200;
		protected const int EVALUATE_FIRST_SHOT = 1300;
		protected const int TEACH_RELOAD_BUTTON = 1400;
		/// <summary>
		/// The two helper states below are shared by every lesson step that waits on the learner;
		/// they read the settings WaitForInput stored rather than taking arguments.
		/// </summary>
		protected const int WAIT_FOR_INPUT = 4000;
		protected const int REPROMPT_1 = 4100;
		/// <summary>
		/// GAME and GAME_WON are numbered above every lesson and helper state, so TimedIn can tell
		/// game play from the lesson with a single State &gt;= GAME test.
		/// </summary>
		protected const int GAME = 9000;
		protected const int GAME_WON = 9100;

		/// <summary>
		/// Seconds of accumulated Time.deltaTime before WaitForInputState escalates one step; each
		/// 15 s without success moves from reprompt to reinstruct to timeout.
		/// </summary>
		private const float WAIT_FOR_INPUT_TIME = 15f;

		// Datasets
		private const int GAME_DATASET = 0;

		// Video Settings
		private const int _videoWidth = 700;
		/// <summary>
		/// Used by PlayVideo; a 700 by 525 clip at (50, 25) spans x 50 to 750 on the 800-wide
		/// layout, centring it horizontally, and y 25 to 550.
		/// </summary>
		private const int _videoHeight = 525;
		private readonly Point _videoLocation = new Point(50, 25);

		// Learned Waits
		private int _videoAudioDelay = 350;

		// Positions
		private readonly Point _offscreenLocation = new Point(-1000, -1000);
		/// <summary>
		/// Point the pointer must come within 35 units of, in the 800x600 space
		/// CurrentMousePosition returns; set by each pointing step's firstInstruction and read by
		/// DidMouseMoveToTarget.
		/// </summary>
		private Point Target;

		// MEDIA
		private IScene _scene;
		/// <summary>
		/// Source for both pointer position and button-down checks; the click-lesson checks poll
		/// button index 1 through it.
		/// </summary>
		private IInput _input;

		/// <summary>
		/// Shown full screen during Initialize and disposed before the first lesson or game state.
		/// </summary>
		private IGraphic _splashScreen;
		private IGraphic _bananapultHighlight;
		private IGraphic _highlightFruitButtons;
		private IVideo _video;
		/// <summary>
		/// Narration clips loaded in InitializeMedia; several also drive flashing cues through
		/// Started/Stopped handlers attached in ConfigureMedia.
		/// </summary>
		private IAudio _splashScreenAudio, _weHaveToHelpMonkey;
		private IAudio _weWillUseMouse, _thisIsAMouse, _putHandOnMouse, _thisIsAPointer, _moveTheMouse, _tryItNow;
		private IAudio _movePointerHere, _howThePointerMoves, _practicePointing, _goodJob, _remouseInstruction, _niceWork,
			_letsTryAFewMore;
		private IAudio _moveMouseToFruit, _nowLetsTryClicking, _howToClick, _tryClickingTheTarget,
			_clickTargetsToFindThings;
		private IAudio _setUpGame, _thisIsACatapult, _banapultIsTooClose, _youNeedToClickAndDrag, _howToDrag1,
			_howToDrag2;
		private IAudio _moveBananapultToTarget, _youDidIt, _moveFruitToRightSpot, _moveBlenderToMonkey, _helpMonkeyCollectFruit;
		private IAudio _howToLoadBananapult, _dragFruitToBananapult, _toSendFruitToMonkey;
		private IAudio _howToAimTheBananapult, _aimAtTheBlender, _nowItsYourTurn, _aimTheBananapult, _releaseButtonToLaunch, _greatWork;
		private IAudio _aimFruitAtBlenderReminder, _howToUseReloadButton;
		private IAudio _getFruitInBlenderToMakeASmoothie, _clickBlenderToMakeSmoothie, _clickLetsGo;
		/// <summary>
		/// Plain scene objects toggled with SetActive rather than sprite visibility.
		/// </summary>
		private GameObject _bananapultPlacementIndicatorGO, _progressBarGO;

		/// <summary>
		/// Found with FindObjectOfType in ConfigureMedia; _mouseTamer locks and unlocks the cursor
		/// around the intro narration.
		/// </summary>
		private CameraController _camera;
		private MouseTamer _mouseTamer;
		/// <summary>
		/// Supplies FruitsRequiredToWin, MakeCount, MissCount, GameWon and StartGame for the
		/// shooting part.
		/// </summary>
		private IMouseTutorialGameManager _game;
		private IReloadButton _reloadButton;

		/// <summary>
		/// Pointer marker for the intro; parked at _offscreenLocation when not in use, not hidden.
		/// </summary>
		private IMercurySprite _simpleCircle;
		private IMercurySprite _bananapult;
		private IMercurySprite _blender, _realBlender;
		private IMercurySprite _fruitDragArrow, _fruitShadows;
		private IMercurySprite _draggableLime, _draggablePomegranate, _draggableBananas;

		// The arrow to help people drag the bananapult from its tower
		private IMercurySprite _dragBananapultArrow;

		// The arrow to help people drag the blender to the monkey
		private IMercurySprite _blenderDragArrow;

		/// <summary>
		/// Pointing targets for the move-to-target steps; hidden in ConfigureMedia and made visible
		/// one step at a time.
		/// </summary>
		private IMercurySprite _bananaSprite, _limeSprite, _pomegranateSprite;
		/// <summary>
		/// Hides itself on Pressed, and that hidden state is what WasFirstClickSuccesful reports as
		/// success.
		/// </summary>
		private IMercurySprite _firstClickTarget;
		/// <summary>
		/// One entry per child of the HiddenObjects container; pressing a sprite reveals its hidden
		/// object and hides the sprite, so the count of hidden sprites is the click-lesson
		/// progress.
		/// </summary>
		private List<IRevealHiddenObjectSprite> _hiddenObjectSprites;

		/// <summary>
		/// Cursor demonstrations kept hidden until DoModelling runs in the load and aim lessons.
		/// </summary>
		private ICursorModelling _fruitDragModelling;
		private ICursorModelling _aimModelling;

		// Drags
		private IEnable _draggableLimeDrag, _draggablePomegranateDrag, _draggableBananasDrag, _draggableBlenderDrag,
			_bananapultDrag;

		// Loaders
		private IEnable _limeLoader, _pomegranateLoader, _bananaLoader;

		/// <summary>
		/// Its IsLoaded, IsAiming and IsFiring flags are the success checks for the three launch
		/// lessons.
		/// </summary>
		private ILaunchNode _launchNode;

		/// <summary>
		/// Set only by the video Pressed handler in GameWonState; interaction 1 of that state
		/// repeats until it turns true.
		/// </summary>
		private bool _blenderClicked;

		/// <summary>
		/// Raised around video playback and the intro so listeners can hold the monkey still while
		/// instructions play.
		/// </summary>
		public event Action FreezeMonkey;

		public event Action UnFreezeMonkey;

		/// <summary>
		/// The test_ properties expose private references to subclasses, read-only.
		/// </summary>
		protected IReloadButton test_reloadButton => _reloadButton;

		protected IMercurySprite test_simpleCircle => _simpleCircle;

		protected IMercurySprite test_bananaSprite => _bananaSprite;

		protected IMercurySprite test_limeSprite => _limeSprite;

		protected IMercurySprite test_pomegranateSprite => _pomegranateSprite;

		protected IMercurySprite test_firstClickTarget => _firstClickTarget;

		protected List<IRevealHiddenObjectSprite> test_hiddenObjectSprite => _hiddenObjectSprites;

		protected IMercurySprite test_bananapult => _bananapult;

		protected IEnable test_bananapultDrag => _bananapultDrag;

		protected IMercurySprite test_draggableBananas => _draggableBananas;

		protected IMercurySprite test_draggablePomegranate => _draggablePomegranate;

		protected IMercurySprite test_draggableLime => _draggableLime;

		protected IEnable test_draggableLimeDrag => _draggableLimeDrag;

		protected IMercurySprite test_fruitShadows => _fruitShadows;

		protected IMercurySprite test_realBlender => _realBlender;

		protected IEnable test_limeLoader => _limeLoader;

		/// <summary>
		/// Switches the 2D camera to depth-only and disables its audio listener; media and scene
		/// are not loaded here but in Initialize.
		/// </summary>
		public MouseTutorial(ActivityDependencies dependencies, ICameras cameras, IInput input) : base(dependencies)
		{
			cameras.Camera2D.SwitchToDepthOnly();
			cameras.Camera2D.DisableAudioListener();
			_input = input;
		}

		#region States

		/// <summary>
		/// Interaction 0 loads narration and the splash graphic, 1 sizes the splash to 800x600 and
		/// loads the scene, 2 plays splash audio and wires scene objects, 3 disposes the splash and
		/// routes by dataset.
		/// </summary>
		[State(INITIALIZE)]
		public void Initialize()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_nonSequencedActivity = true;
					NavBar.Disable();
					InitializeMedia();
					// On the game dataset no intro video is created, so _video stays null until
					// GAME; that is why DisposeVideo checks for null.
					if (DataSet != GAME_DATASET) _video = InitializeVideo("ThisIsAMouse");
					break;
				case 1:
					_splashScreen.Resize(800, 600);
					_splashScreen.Location = Point.Origin;
					StateManager.WaitFor(Delay(350));
					_scene = InitializeScene("MouseTutorial");
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_splashScreenAudio));
					// Must come after InitializeScene in the previous interaction, since
					// ConfigureMedia locates everything with GameObject.Find.
					ConfigureMedia();
					break;
				case 3:
					_splashScreen.Dispose();
					if (DataSet == GAME_DATASET) StateManager.GoToState(GAME);
					else StateManager.GoToState(INTRO);

					break;
				default:
					// Any interaction past the handled cases just repeats, so the state idles
					// until something calls GoToState.
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Intro: locks the cursor, plays the mouse and pointer videos with narration, then hands
		/// the first pointing target to WaitForInput.
		/// </summary>
		[State(INTRO)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_mouseTamer.LockCursor();
					StateManager.WaitFor(Delay(CLICKING));
					// Set only on the lesson path; the game dataset goes from Initialize to GAME
					// without passing here.
					_game.FruitsRequiredToWin = 4;
					break;

				case 1:
					StateManager.WaitFor(AudioManager.Play(_weHaveToHelpMonkey));
					break;

				case 2:
					FreezeMonkey.RaiseAction();
					_camera.EaseOut();
					StateManager.WaitFor(Delay(CLICKING));
					break;

				case 3:
					StateManager.WaitFor(AudioManager.Play(_weWillUseMouse));
					break;

				case 4:
					PlayVideo();
					StateManager.WaitFor(Delay(TEACH_LOAD));
					break;

				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_thisIsAMouse));
					break;

				case 6:
					StateManager.WaitFor(Delay(1500));
					break;

				case 7:
					StateManager.WaitFor(AudioManager.Play(_putHandOnMouse));
					// Also waits on the wait event that PlayVideo stored for the current clip.
					WaitForVideo();
					break;

				case 8:
					// Each lesson segment uses its own clip; the old one is disposed before the
					// next is created.
					_video.Dispose();
					_video = InitializeVideo("MoveTheMouse");
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;

				case 9:
					StateManager.WaitFor(AudioManager.Play(_thisIsAPointer));

					_mouseTamer.UnlockCursor();
					// Places the circle under the current pointer, converted to 800x600 space, so
					// the pointer narration has a visible marker.
					_simpleCircle.Location = CurrentMousePosition();
					_simpleCircle.StartFlashing();
					break;
				case 10:
					StateManager.WaitFor(Delay(1250));
					break;
				case 11:
					_simpleCircle.StopFlashing();
					PlayVideo();
					StateManager.WaitFor(Delay(_videoAudioDelay));
					_mouseTamer.LockCursor(); // we have to make sure they're not real close the the first target
					break;
				case 12:
					StateManager.WaitFor(AudioManager.Play(_moveTheMouse));
					break;
				case 13:
					// The video is moved offscreen rather than disposed; it is disposed when the
					// next segment creates its clip.
					_video.Location = _offscreenLocation;
					UnFreezeMonkey.RaiseAction();
					_mouseTamer.UnlockCursor();
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;

				case 14:
					StateManager.WaitFor(AudioManager.Play(_tryItNow));
					break;

				case 15:
					// A reinstruct after two timeouts returns to INTRO interaction 11, replaying
					// the move-the-mouse video and narration before waiting again.
					InputReceivedCheck inputReceivedCheck = DidMouseMoveToTarget;
					int ReinstructState = INTRO;
					int ReinstructInteraction = 11;
					int AfterInputState = MOVE_TO_TARGET_2;
					Action firstInstruction = () =>
						{
							AudioManager.Play(_movePointerHere);
							// Sets circle and Target together; since REPROMPT_1 reruns this
							// action, every reprompt puts the circle back on the same point.
							_simpleCircle.Location = Target = new Point(500, 285);
						};
					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(MOVE_TO_TARGET_2)]
		public void MoveToTarget2()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					// The circle is parked offscreen because the next target is the banana sprite.
					_simpleCircle.Location = _offscreenLocation;
					StateManager.WaitFor(AudioManager.PlayInstruction(_howThePointerMoves));
					break;
				case 1:
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_practicePointing));
					break;
				case 3:
					InputReceivedCheck inputReceivedCheck = DidMouseMoveToTarget;
					int ReinstructState = INTRO;
					int ReinstructInteraction = 11;
					int AfterInputState = MOVE_TO_TARGET_3;
					Action firstInstruction = () =>
						{
							_bananaSprite.Visible = true;
							AudioManager.Play(_movePointerHere);
							// Target follows the banana's scene location instead of a fixed point.
							Target = _bananaSprite.Location;
						};

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(MOVE_TO_TARGET_3)]
		public void MoveToTarget3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_video.Dispose();
					_video = InitializeVideo("Remouse");
					_video.Finished += (s, e) => _video.Stop(); // Cut the video off at the black spot to avoid black flash
					_bananaSprite.Visible = false;
					StateManager.WaitFor(AudioManager.Play(_goodJob));
					break;

				case 1:
					StateManager.WaitFor(Delay(250));
					break;
				case 2:
					// The Remouse clip replayed here is also the reinstruct target, since
					// interaction 2 is where the wait in case 5 sends the learner back.
					PlayVideo();
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;

				case 3:
					StateManager.WaitFor(AudioManager.Play(_remouseInstruction));
					WaitForVideo();
					break;
				case 4:
					_video.Location = _offscreenLocation;
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;

				case 5:
					InputReceivedCheck inputReceivedCheck = DidMouseMoveToTarget;
					int ReinstructState = MOVE_TO_TARGET_3;
					// Reinstructing to interaction 2 of this same state replays the Remouse video
					// and its narration.
					int ReinstructInteraction = 2;
					int AfterInputState = MOVE_TO_MULTIPLE_TARGETS;
					Action firstInstruction = () =>
						{
							_limeSprite.Visible = true;
							AudioManager.Play(_movePointerHere);
							Target = _limeSprite.Location;
						};

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(MOVE_TO_MULTIPLE_TARGETS)]
		public void MoveToMultipleTargets()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateManager.WaitFor(AudioManager.Play(_niceWork));
					_limeSprite.Visible = false;
					break;
				case 1:
					StateManager.WaitFor(Delay(250));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_letsTryAFewMore));
					break;
				case 3:
					// The banana and lime are moved to new spots for the multi-target round; the
					// pomegranate keeps its scene position.
					_bananaSprite.Location = new Point(150, 150);
					_limeSprite.Location = new Point(650, 250);
					_bananaSprite.Visible = true;
					_limeSprite.Visible = true;
					_bananaSprite.Visible = true;
					_pomegranateSprite.Visible = true;
					break;
				case 4:
					// Success needs all three fruit hidden, and DidMouseMoveToAllFruitTargets
					// hides each as it is reached, so the fruit can be visited in any order over
					// many frames.
					InputReceivedCheck inputReceivedCheck = DidMouseMoveToAllFruitTargets;
					int ReinstructState = MOVE_TO_TARGET_3;
					int ReinstructInteraction = 2;
					int AfterInputState = CLICKING;
					// The action only plays audio; the Started handlers on _moveMouseToFruit flash
					// all three fruit while it plays.
					Action firstInstruction = () => { AudioManager.Play(_moveMouseToFruit); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(CLICKING)]
		public void Clicking()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_video.Dispose();
					_video = InitializeVideo("ClickTheMouse");
					StateManager.WaitFor(AudioManager.Play(_goodJob));
					break;

				case 1:
					StateManager.WaitFor(Delay(250));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_nowLetsTryClicking));
					break;
				case 3:
					PlayVideo();
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;

				case 4:
					StateManager.WaitFor(AudioManager.Play(_howToClick));
					break;

				case 5:
					_video.Location = _offscreenLocation;
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;

				case 6:
					// A press of button index 1 while the target is still visible jumps straight
					// to the reinstruct at CLICKING interaction 3, without waiting for the timer.
					InputReceivedCheck inputReceivedCheck = WasFirstClickSuccesful;
					int ReinstructState = CLICKING;
					int ReinstructInteraction = 3;
					int AfterInputState = CLICK_ON_MULTIPLE_TARGETS;
					Action firstInstruction = () =>
						{
							// Shown here and hidden by its own Pressed handler from
							// ConfigureMedia, which completes the check.
							_firstClickTarget.Visible = true;
							AudioManager.Play(_tryClickingTheTarget);
						};

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(CLICK_ON_MULTIPLE_TARGETS)]
		public void ClickOnMultipleTargets()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					StateManager.WaitFor(AudioManager.Play(_goodJob));
					break;

				case 1:
					StateManager.WaitFor(Delay(250));
					break;

				case 2:
					// Turn up the highlighting on the hidden objects
					foreach (var hiddenObject in _hiddenObjectSprites)
					{
						hiddenObject.Visible = true;
					}
					break;

				case 3:
					// Reinstruct also returns to CLICKING interaction 3, so a failing learner sees
					// the click video again.
					InputReceivedCheck inputReceivedCheck = HaveAllHiddenObjectsBeenFound;
					int ReinstructState = CLICKING;
					int ReinstructInteraction = 3;
					int AfterInputState = DRAG_BANANAPULT;
					Action firstInstruction = () => { AudioManager.Play(_clickTargetsToFindThings); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(DRAG_BANANAPULT)]
		public void DragBananapult()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_bananapult.Visible = true;
					_video.Dispose();
					_video = InitializeVideo("ClickAndDrag");
					StateManager.WaitFor(AudioManager.Play(_niceWork));
					break;
				case 1:
					StateManager.WaitFor(Delay(250));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_setUpGame));
					break;
				case 3:
					StateManager.WaitFor(Delay(250));
					break;
				case 4:
					_bananapult.StartFlashing();
					StateManager.WaitFor(AudioManager.Play(_thisIsACatapult));
					break;
				case 5:
					StateManager.WaitFor(Delay(450));
					break;
				case 6:
					_bananapult.StopFlashing();
					_bananapultPlacementIndicatorGO.SetActive(true);
					_dragBananapultArrow.Visible = true;
					StateManager.WaitFor(AudioManager.Play(_banapultIsTooClose));
					break;
				case 7:
					StateManager.WaitFor(Delay(250));
					break;
				case 8:
					StateManager.WaitFor(AudioManager.Play(_youNeedToClickAndDrag));
					break;
				case 9:
					StateManager.WaitFor(Delay(CLICKING));
					break;
				case 10:
					StateManager.WaitFor(AudioManager.Play(_howToDrag1));
					break;
				case 11:
					StateManager.WaitFor(Delay(250));
					break;
				case 12:
					PlayVideo();
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;
				case 13:
					StateManager.WaitFor(AudioManager.Play(_howToDrag2));
					WaitForVideo();
					break;
				case 14:
					_video.Location = _offscreenLocation;
					StateManager.WaitFor(Delay(_videoAudioDelay));
					break;
				case 15:
					// Drag is enabled on the first pass only; when a reinstruct re-enters at
					// interaction 8 the wait is still active and the drag is already on.
					if (!_waitingForInput) _bananapultDrag.Enable(true);
					break;
				case 16:
					// Passes once BananapultPlaced has been called; reinstruct returns to
					// interaction 8 to replay the drag narration and video.
					InputReceivedCheck inputReceivedCheck = () => _bananpultPlaced;
					int ReinstructState = DRAG_BANANAPULT;
					int ReinstructInteraction = 8;
					int AfterInputState = DRAG_FRUIT;
					Action firstInstruction = () => { AudioManager.Play(_moveBananapultToTarget); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Sets the flag that ends the bananapult wait; nothing in this class ever clears it.
		/// </summary>
		public void BananapultPlaced()
		{
			_bananpultPlaced = true;
		}

		[State(DRAG_FRUIT)]
		public void DragFruit()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					// Every hidden object is made active, whichever ones the learner revealed in
					// the click lesson.
					foreach (var hiddenObject in _hiddenObjectSprites)
					{
						hiddenObject.GetHiddenObject().SetActive(true);
					}
					_bananapultPlacementIndicatorGO.SetActive(false);
					_dragBananapultArrow.Visible = false;
					StateManager.WaitFor(AudioManager.Play(_youDidIt));
					break;
				case 1:
					StateManager.WaitFor(Delay(250));
					break;
				case 2:
					// Shadows mark the drop spots; the drags are enabled only outside an active
					// wait, matching the bananapult step.
					if (!_waitingForInput)
					{
						_fruitShadows.Visible = true;
						_draggableLimeDrag.Enable(true);
						_draggableBananasDrag.Enable(true);
						_draggablePomegranateDrag.Enable(true);
					}
					break;

				case 3:
					// Because WaitForInput keeps stored settings while a wait is active,
					// reinstructing into DRAG_BANANAPULT replays its drag video but still waits on
					// this fruit check and fruit prompt.
					InputReceivedCheck inputReceivedCheck = WereFruitPlaced;
					int ReinstructState = DRAG_BANANAPULT;
					int ReinstructInteraction = 8;
					int AfterInputState = DRAG_BLENDER;
					Action firstInstruction = () => { AudioManager.Play(_moveFruitToRightSpot); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(DRAG_BLENDER)]
		public void DragBlender()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					StateManager.WaitFor(AudioManager.Play(_goodJob));
					break;

				case 1:
					StateManager.WaitFor(Delay(250));
					break;

				case 2:
					// Enabled each time interaction 2 runs; the blender counts as placed once its
					// GameObject becomes inactive.
					_draggableBlenderDrag.Enable(true);
					break;

				case 3:
					// Same reinstruct target as the earlier drag steps, replaying the
					// click-and-drag narration and video.
					InputReceivedCheck inputReceivedCheck = WasBlenderPlaced;
					int ReinstructState = DRAG_BANANAPULT;
					int ReinstructInteraction = 8;
					int AfterInputState = TEACH_LOAD;
					Action firstInstruction = () => { AudioManager.Play(_moveBlenderToMonkey); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(TEACH_LOAD)]
		public void TeachLoadBananapult()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					// The launch lessons each reset the bananapult to this local position on
					// entry, so a reinstruct re-entry also restores it.
					_bananapult.GameObject.transform.localPosition = new Vector3(-5f, -0.5f, 0);
					_reloadButton.Visible = true;
					_progressBarGO.SetActive(true);
					_realBlender.Visible = true;
					StateManager.WaitFor(AudioManager.Play(_niceWork));
					break;

				case 1:
					StateManager.WaitFor(Delay(250));
					break;

				case 2:
					StateManager.WaitFor(AudioManager.Play(_helpMonkeyCollectFruit));
					break;
				case 3:
					// Interaction 3 has no wait and falls straight through; it is not a reinstruct
					// target.
					break;
				case 4:
					// Only stores the wait event, so the narration keeps playing through the 1200
					// delay and the modelling start; interaction 6 then waits for it to finish.
					_loadInstructionFinished = AudioManager.Play(_howToLoadBananapult);
					break;

				case 5:
					StateManager.WaitFor(Delay(1200));
					break;

				case 6:
					_fruitDragModelling.DoModelling();
					StateManager.WaitFor(_loadInstructionFinished);
					break;

				case 7:
					StateManager.WaitFor(Delay(1000));
					break;

				case 8:
					// Loaders are enabled on the first pass only; a reinstruct returns to
					// interaction 4, replaying narration and modelling with the loaders still on.
					if (!_waitingForInput)
					{
						_limeLoader.Enable(true);
						_pomegranateLoader.Enable(true);
						_bananaLoader.Enable(true);
					}

					InputReceivedCheck inputReceivedCheck = () => _launchNode.IsLoaded;
					int ReinstructState = TEACH_LOAD;
					int ReinstructInteraction = 4;
					int AfterInputState = TEACH_AIM;
					Action firstInstruction = () => { AudioManager.Play(_dragFruitToBananapult); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(TEACH_AIM)]
		public void Aim()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_bananapult.GameObject.transform.localPosition = new Vector3(-5f, -0.5f, 0);
					StateManager.WaitFor(AudioManager.Play(_niceWork));
					break;

				case 1:
					StateManager.WaitFor(Delay(350));
					break;

				case 2:
					StateManager.WaitFor(AudioManager.Play(_toSendFruitToMonkey));
					break;

				case 3:
					break;

				case 4:
					// Stored without waiting, as in the load lesson, so the following delay runs
					// while the aim narration plays.
					_aimInstructionFinished = AudioManager.Play(_howToAimTheBananapult);
					break;

				case 5:
					StateManager.WaitFor(Delay(CLICK_ON_MULTIPLE_TARGETS));
					break;

				case 6:
					StateManager.WaitFor(_aimInstructionFinished);
					_aimModelling.DoModelling();
					break;

				case 7:
					StateManager.WaitFor(Delay(250));
					break;

				case 8:
					_realBlender.StartFlashing();
					StateManager.WaitFor(AudioManager.Play(_aimAtTheBlender));
					break;

				case 9:
					StateManager.WaitFor(Delay(250));
					break;

				case 10:
					_realBlender.StopFlashing();
					StateManager.WaitFor(AudioManager.Play(_nowItsYourTurn));
					break;
				case 11:
					StateManager.WaitFor(Delay(MOVE_TO_TARGET_2));
					break;
				case 12:
					// Reinstruct restarts the whole aim lesson from interaction 0, praise
					// included; enabling the launch node inside firstInstruction means every
					// reprompt re-enables it too.
					InputReceivedCheck inputReceivedCheck = () => _launchNode.IsAiming;
					int ReinstructState = TEACH_AIM;
					int ReinstructInteraction = 0;
					int AfterInputState = TEACH_FIRE;
					Action firstInstruction = () =>
						{
							_launchNode.Enable(true);
							AudioManager.Play(_aimTheBananapult);
						};

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(TEACH_FIRE)]
		public void TeachFire()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_bananapult.GameObject.transform.localPosition = new Vector3(-5f, -0.5f, 0);

					// The whole lesson is one interaction: the prompt plays from WaitForInput, and
					// reinstructing to interaction 0 re-enters this same setup.
					InputReceivedCheck inputReceivedCheck = () => _launchNode.IsFiring;
					int ReinstructState = TEACH_FIRE;
					int ReinstructInteraction = 0;
					int AfterInputState = EVALUATE_FIRST_SHOT;
					Action firstInstruction = () => { AudioManager.Play(_releaseButtonToLaunch); };

					WaitForInput(inputReceivedCheck, ReinstructState, ReinstructInteraction, AfterInputState, firstInstruction);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(EVALUATE_FIRST_SHOT)]
		public void EvaluateFirstShot()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_bananapult.GameObject.transform.localPosition = new Vector3(-5f, -0.5f, 0);
					// Praise on a make, a reminder on a miss; while neither count has moved,
					// interaction 0 repeats each frame until the first shot lands, and either way
					// the next step is the reload lesson.
					if (_game.MakeCount > 0) StateManager.WaitFor(AudioManager.Play(_niceWork));
					else if (_game.MissCount > 0) StateManager.WaitFor(AudioManager.Play(_aimFruitAtBlenderReminder));
					else StateManager.RepeatInteraction();
					break;
				case 1:
					StateManager.GoToState(TEACH_RELOAD_BUTTON);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(TEACH_RELOAD_BUTTON)]
		public void TeachReloadButton()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_bananapult.GameObject.transform.localPosition = new Vector3(-5f, -0.5f, 0);
					break;
				case 1:
					_reloadButton.Visible = true;
					_reloadButton.StartFlashing();
					// The handler stops the flashing when the learner presses the button.
					_reloadButton.Pressed += (s, e) => _reloadButton.StopFlashing();
					StateManager.WaitFor(AudioManager.PlayInstruction(_howToUseReloadButton));
					break;

				case 2:
					StateManager.WaitFor(Delay(250));
					break;

				case 3:
					StateManager.GoToState(GAME);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(GAME)]
		public void Game()
		{
			switch (StateManager.Interaction)
			{

				// Brings the scene to its final game layout from scratch, because the game dataset
				// arrives here directly from Initialize with everything still hidden and disabled.
				case 0:
					_camera.JumpOut();
					_mouseTamer.UnlockCursor();
					_bananapult.Visible = true;
					_bananapult.GameObject.SetActive(true);
					_bananapult.GameObject.transform.localPosition = new Vector3(-5f, -0.5f, 0);
					_reloadButton.Visible = true;
					_progressBarGO.SetActive(true);
					_realBlender.Visible = true;
					_fruitShadows.Visible = true;
					_limeLoader.Enable(true);
					_pomegranateLoader.Enable(true);
					_bananaLoader.Enable(true);
					_launchNode.Enable(true);
					DisposeVideo();
					_game.StartGame();
					UnFreezeMonkey.RaiseAction();
					// This clip is created now but shown only in GAME_WON, where it serves as the
					// clickable blender.
					_video = InitializeVideo("BlenderSmoothie");
					AudioManager.PlayInstruction(_getFruitInBlenderToMakeASmoothie);
					NavBar.EnableButton(NavBarButton.ReplayInstruction, false);
					NavBar.LegacyShow(false, false);
					EnableUserInput(15000);
					TimeOutManager.Stop();
					break;
				case 1:
					// Seconds since the game began; after 90 s the leave prompt plays once and the
					// replay button flashes, and after 100 s LetsGo is called.
					_gameTimer += Time.deltaTime;
					if (_gameTimer > 90 && !_hasStudentBeenToldToLeave)
					{
						_hasStudentBeenToldToLeave = true;
						AudioManager.Play(_clickLetsGo);
						NavBar.StartFlashing(NavBarButton.ReplayInstruction);
					}

					if (_gameTimer > 100) LetsGo();

					StateManager.RepeatInteraction();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Reached through the public GameWon; shows the smoothie video at the origin, waits for it
		/// to be clicked, plays it, then calls LetsGo.
		/// </summary>
		[State(GAME_WON)]
		public void GameWonState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_video.Location = new Point(0, 0);
					_video.Pressed += (s, e) =>
						{
							// A click cuts off any prompt still playing before the video starts in
							// interaction 2.
							AudioManager.InterruptAllAudio();
							_blenderClicked = true;
						};

					AudioManager.Play(_clickBlenderToMakeSmoothie);
					_video.Enable();
					EnableUserInput(15000);
					break;

				case 1:
					if (!_blenderClicked) StateManager.RepeatInteraction();
					break;

				case 2:
					StateManager.WaitFor(_video.Play());
					break;
				case 3:
					LetsGo();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// During the lesson, whose states are all below GAME, a time-in resets the reprompt count
		/// and goes to REPROMPT_1, which replays the stored prompt and resumes the current wait.
		/// </summary>
		public override void TimedIn()
		{
			if (DataSet == GAME_DATASET || StateManager.State >= GAME)
			{
				base.TimedIn();
			}
			else
			{
				_timedOut = false;
				_repromptCount = 0;
				StateManager.GoToState(REPROMPT_1);
			}
		}

		/// <summary>
		/// Called by WaitForInputState after the third unanswered 15 s period; the count argument
		/// is passed as 3 there.
		/// </summary>
		public override void TimedOut(int times)
		{
			_timedOut = true;
			TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel.Partial);
			PauseManager.Pause();
		}

		public void GameWon()
		{
			StateManager.GoToState(GAME_WON);
		}

		#endregion

		#region Wait for Input

		/// <summary>
		/// Success test polled by WaitForInputState on every frame; some implementations also call
		/// GoToState themselves on a wrong click.
		/// </summary>
		private delegate bool InputReceivedCheck();

		/// <summary>
		/// Set by TimedOut and cleared when TimedIn resumes a lesson wait.
		/// </summary>
		private bool _timedOut;
		private InputReceivedCheck _inputReceivedCheck;
		/// <summary>
		/// Seconds since the last reset; WaitForInput, REPROMPT_1 and progress in the hidden-object
		/// and fruit checks all set it back to 0.
		/// </summary>
		private float _inputTimer;
		private float _gameTimer;
		private bool _hasStudentBeenToldToLeave;
		/// <summary>
		/// 0 before the first reprompt, 1 after it, 2 after the reinstruct; a further timeout then
		/// calls TimedOut.
		/// </summary>
		private int _repromptCount;
		private int _afterInputState;
		private int _reinstructState;
		private int _reinstructInteraction;
		/// <summary>
		/// True from WaitForInput until the check passes; while true, re-entering a step neither
		/// re-enables its controls nor replaces the stored wait settings.
		/// </summary>
		private bool _waitingForInput;
		private Action _firstInstruction;
		/// <summary>
		/// Narration wait events held across interactions so a later interaction can wait on audio
		/// started earlier.
		/// </summary>
		private WaitEvent _loadInstructionFinished;
		private WaitEvent _aimInstructionFinished;

		/// <summary>
		/// When the check passes it clears the waiting flag and goes to the stored next state;
		/// otherwise each 15 s of waiting escalates: first to REPROMPT_1, then to the reinstruct
		/// state and interaction, then to TimedOut.
		/// </summary>
		[State(WAIT_FOR_INPUT)]
		public void WaitForInputState()
		{
			var interaction = StateManager.Interaction;
			if (_inputReceivedCheck())
			{
				_waitingForInput = false;
				StateManager.GoToState(_afterInputState);
			}

			_inputTimer += Time.deltaTime;

			if (_inputTimer > WAIT_FOR_INPUT_TIME)
			{
				_inputTimer = 0;

				// Trace: 15 s idle sends to REPROMPT_1 with the count at 1, another 15 s sends to
				// reinstruct with the count at 2, and a third 15 s calls TimedOut.
				if (_repromptCount == 0)
				{
					_repromptCount++;
					StateManager.GoToState(REPROMPT_1);
				}
				else if (_repromptCount == 1)
				{
					_repromptCount++;
					StateManager.GoToState(_reinstructState, _reinstructInteraction);
				}
				else
				{
					TimedOut(3);
				}
			}
			else
			{
				StateManager.RepeatInteraction();
			}
		}

		/// <summary>
		/// Interaction 0 reruns the stored first instruction, so the prompt audio and any marker
		/// placement repeat; interaction 1 zeros the timer and resumes polling.
		/// </summary>
		[State(REPROMPT_1)]
		public void Reprompt1State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_firstInstruction.Invoke();
					break;
				case 1:
					_inputTimer = 0;
					StateManager.GoToState(WAIT_FOR_INPUT);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Stores the wait settings only when no wait is active; a reinstruct re-entry keeps the
		/// original check, next state and reprompt count, so after reinstructing the next 15 s
		/// timeout goes straight to TimedOut.
		/// </summary>
		private void WaitForInput(InputReceivedCheck inputReceivedCheck, int ReinstructState, int ReinstructInteraction,
			int afterInputState, Action firstInstruction)
		{
			if (!_waitingForInput)
			{
				_inputReceivedCheck = inputReceivedCheck;
				_repromptCount = 0;
				_reinstructState = ReinstructState;
				_reinstructInteraction = ReinstructInteraction;
				_afterInputState = afterInputState;
				_firstInstruction = firstInstruction;
			}

			_inputTimer = 0;
			_waitingForInput = true;
			EnableUserInput(15000);
			TimeOutManager.Stop();
			// The stored instruction is invoked on every call, so the learner hears the prompt on
			// first entry and again at the end of every reinstruct replay.
			_firstInstruction.Invoke();
			StateManager.GoToState(WAIT_FOR_INPUT);
		}

		#endregion

		#region Video Utilities

		/// <summary>
		/// Sizes and places the current clip, optionally adds a loop handler, restarts it from a
		/// stop, freezes the monkey until Finished, and keeps the play wait event for WaitForVideo.
		/// </summary>
		private void PlayVideo(bool repeat = false)
		{
			_video.Height = _videoHeight;
			_video.Width = _videoWidth;
			_video.Location = _videoLocation;
			if (repeat)
			{
				_video.Finished += (s, e) =>
					{
						_video.Stop();
						_video.Play();
					};
			}
			_video.Stop();
			FreezeMonkey.RaiseAction();
			_video.Finished += (s, e) => UnFreezeMonkey.RaiseAction();
			_videoWaitEvent = _video.Play();
		}

		private WaitEvent _videoWaitEvent;

		/// <summary>
		/// Waits on the event from the latest PlayVideo call, so it must follow PlayVideo for the
		/// same clip.
		/// </summary>
		private void WaitForVideo()
		{
			StateManager.WaitFor(_videoWaitEvent);
		}

		/// <summary>
		/// Null check covers the game dataset, where no lesson video was ever created.
		/// </summary>
		private void DisposeVideo()
		{
			if (_video != null) _video.Dispose();
		}

		#endregion

		#region Initiailize Media

		/// <summary>
		/// Loads every narration clip and the splash graphic by asset name; runs in Initialize
		/// interaction 0, before the scene exists.
		/// </summary>
		private void InitializeMedia()
		{
			_splashScreenAudio = InitializeAudio("000SplashScreen");
			_weHaveToHelpMonkey = InitializeAudio("005WeHaveToHelpMonkey");
			_weWillUseMouse = InitializeAudio("010WeWillUseMouse");
			_thisIsAMouse = InitializeAudio("015ThisIsAMouse");
			_putHandOnMouse = InitializeAudio("020PutHandOnMouse");
			_thisIsAPointer = InitializeAudio("025ThisIsAPointer");
			_moveTheMouse = InitializeAudio("030MoveTheMouse");
			_tryItNow = InitializeAudio("035TryItNow");
			_movePointerHere = InitializeAudio("040MovePointerHere");
			_howThePointerMoves = InitializeAudio("045SeeHowThePointerMoves");
			_practicePointing = InitializeAudio("050NowPracticePointing");
			_goodJob = InitializeAudio("055GoodJob");
			_remouseInstruction = InitializeAudio("060ReMouseInstruction");
			_niceWork = InitializeAudio("065NiceWork");
			_letsTryAFewMore = InitializeAudio("075LetsTryAFewMore");
			_moveMouseToFruit = InitializeAudio("080MoveMouseToFruit");
			_nowLetsTryClicking = InitializeAudio("085NowLetsTryClicking");
			_howToClick = InitializeAudio("090HowToClick");
			_tryClickingTheTarget = InitializeAudio("093TryClickingTheTarget");
			_clickTargetsToFindThings = InitializeAudio("095ClickTargetsToFindThings");
			_setUpGame = InitializeAudio("105SetupGame");
			_thisIsACatapult = InitializeAudio("108ThisIsACatapult");
			_banapultIsTooClose = InitializeAudio("110BananapultIsTooClose");
			_youNeedToClickAndDrag = InitializeAudio("112YouNeedToClickAndDrag");
			_howToDrag1 = InitializeAudio("115HowToDrag1");
			_howToDrag2 = InitializeAudio("120HowToDrag2");
			_moveBananapultToTarget = InitializeAudio("125MoveBanapultToTarget");
			_youDidIt = InitializeAudio("130YouDidIt");
			_moveFruitToRightSpot = InitializeAudio("135MoveFruitToRightSpot");
			_moveBlenderToMonkey = InitializeAudio("140MoveBlenderToMonkey");
			_helpMonkeyCollectFruit = InitializeAudio("145HelpMonkeyCollectFruit");
			_howToLoadBananapult = InitializeAudio("150HowToLoadTheBananapult");
			_dragFruitToBananapult = InitializeAudio("155DragFruitToBananapult");
			_toSendFruitToMonkey = InitializeAudio("163ToSendFruitToMonkey");
			_howToAimTheBananapult = InitializeAudio("165HowToAimTheBananapult");
			_aimAtTheBlender = InitializeAudio("167AimAtTheBlender");
			_nowItsYourTurn = InitializeAudio("170NowItsYourTurn");
			_aimTheBananapult = InitializeAudio("175AimTheBananapult");
			_releaseButtonToLaunch = InitializeAudio("180ReleaseButtonToLaunch");
			_greatWork = InitializeAudio("185GreatWork");
			_aimFruitAtBlenderReminder = InitializeAudio("190AimFruitAtBlenderReminder");
			_howToUseReloadButton = InitializeAudio("195ReloadButton");
			_getFruitInBlenderToMakeASmoothie = InitializeAudio("197GetFruitInBlenderToMakeASmoothie");
			_clickBlenderToMakeSmoothie = InitializeAudio("200ClickBlenderToMakeSmoothie");
			_clickLetsGo = InitializeAudio("205ClickLetsGo");

			_splashScreen = InitializeGraphic("SplashScreen");
		}

		/// <summary>
		/// Looks up scene objects by name and component, hides or disables each until its lesson
		/// step, and attaches the event handlers; a missing object makes GameObject.Find return
		/// null and the following GetComponent call throw.
		/// </summary>
		private void ConfigureMedia()
		{
			_game = GameObject.Find("Game").GetComponent<IMouseTutorialGameManager>();
			_simpleCircle = GameObject.Find("SimpleCircle").GetComponent<IMercurySprite>();
			_simpleCircle.Location = _offscreenLocation;
			_camera = GameObject.FindObjectOfType<CameraController>();
			_mouseTamer = GameObject.FindObjectOfType<MouseTamer>();
			_bananapult = GameObject.Find("Bananapult").GetComponent<IMercurySprite>();
			_bananapultDrag = GameObject.Find("BananapultDrag").GetComponent<IEnable>();
			_bananapultDrag.Enable(false);
			_launchNode = GameObject.Find("LaunchNode").GetComponent<ILaunchNode>();
			_dragBananapultArrow = GameObject.Find("BananapultDragArrow").GetComponent<IMercurySprite>();
			_dragBananapultArrow.Visible = false;
			_bananapultPlacementIndicatorGO = GameObject.Find("BananapultPlacementIndicator");
			_bananapultPlacementIndicatorGO.SetActive(false);
			_progressBarGO = GameObject.Find("ProgressBarUI");
			_progressBarGO.SetActive(false);
			_reloadButton = GameObject.Find("ReloadButton").GetComponent<IReloadButton>();
			// Replays the reload narration whenever the button asks for a reprompt, unless the
			// game is already won.
			_reloadButton.ReloadRepromptNeeded += () =>
				{
					if (!_game.GameWon)
					{
						AudioManager.PlayInstruction(_howToUseReloadButton);
					}
				};
			_reloadButton.Visible = false;

			// The blender lives under the HiddenObject path; its drag component sits on the same
			// GameObject, whose activeSelf is what WasBlenderPlaced tests.
			_blender = GameObject.Find("HiddenObject/Blender").GetComponent<IMercurySprite>();
			_draggableBlenderDrag = _blender.GameObject.GetComponent<IEnable>();
			_draggableBlenderDrag.Enable(false);
			_realBlender = GameObject.Find("RealBlender").GetComponent<IMercurySprite>();
			_realBlender.Visible = false;
			_fruitDragArrow = GameObject.Find("FruitDragArrow").GetComponent<IMercurySprite>();
			_fruitDragArrow.Visible = false;
			_blenderDragArrow = GameObject.Find("BlenderDragArrow").GetComponent<IMercurySprite>();
			_blenderDragArrow.Visible = false;

			_fruitShadows = GameObject.Find("FruitAmmo/FruitShadows").GetComponent<IMercurySprite>();
			_fruitShadows.Visible = false;
			_bananaSprite = GameObject.Find("BananaSprite").GetComponent<IMercurySprite>();
			_bananaSprite.Visible = false;
			_limeSprite = GameObject.Find("LimeSprite").GetComponent<IMercurySprite>();
			_limeSprite.Visible = false;
			_pomegranateSprite = GameObject.Find("PomegranateSprite").GetComponent<IMercurySprite>();
			_pomegranateSprite.Visible = false;
			_limeLoader = GameObject.Find("LimeClickToLoad").GetComponent<IEnable>();
			_limeLoader.Enable(false);
			_pomegranateLoader = GameObject.Find("PomegranateClickToLoad").GetComponent<IEnable>();
			_pomegranateLoader.Enable(false);
			_bananaLoader = GameObject.Find("BananasClickToLoad").GetComponent<IEnable>();
			_bananaLoader.Enable(false);
			_firstClickTarget = GameObject.Find("FirstClickTarget").GetComponent<IMercurySprite>();
			// Hiding on press is the success signal polled by WasFirstClickSuccesful.
			_firstClickTarget.Pressed += (s, e) => _firstClickTarget.Visible = false;
			_firstClickTarget.Visible = false;

			_draggableLime = GameObject.Find("HiddenObject/Lime").GetComponent<IMercurySprite>();
			_draggableLimeDrag = _draggableLime.GameObject.GetComponent<IEnable>();
			_draggableLimeDrag.Enable(false);
			_draggablePomegranate = GameObject.Find("HiddenObject/Pomegranate").GetComponent<IMercurySprite>();
			_draggablePomegranateDrag = _draggablePomegranate.GameObject.GetComponent<IEnable>();
			_draggablePomegranateDrag.Enable(false);
			_draggableBananas = GameObject.Find("HiddenObject/Bananas").GetComponent<IMercurySprite>();
			_draggableBananasDrag = _draggableBananas.GameObject.GetComponent<IEnable>();
			_draggableBananasDrag.Enable(false);

			_hiddenObjectSprites = new List<IRevealHiddenObjectSprite>();
			var hiddenObjectsContainerGO = GameObject.Find("HiddenObjects");
			// Every child of HiddenObjects must carry an IRevealHiddenObjectSprite; the loop-local
			// variable gives each Pressed handler its own sprite.
			for (int i = 0; i < hiddenObjectsContainerGO.transform.childCount; i++)
			{
				var hiddenObjectSprite = hiddenObjectsContainerGO.transform.GetChild(i).gameObject.GetComponent<IRevealHiddenObjectSprite>();
				hiddenObjectSprite.Pressed += (s, e) =>
					{
						hiddenObjectSprite.GetHiddenObject().SetActive(true);
						hiddenObjectSprite.Visible = false;
					};
				// Hidden objects start inactive and are revealed by clicks, or all at once when
				// DragFruit begins.
				hiddenObjectSprite.GetHiddenObject().SetActive(false);
				hiddenObjectSprite.Visible = false;
				_hiddenObjectSprites.Add(hiddenObjectSprite);
			}

			_fruitDragModelling = GameObject.Find("FruitDragModelling").GetComponent<ICursorModelling>();
			_fruitDragModelling.Hide();
			_aimModelling = GameObject.Find("AimModelling").GetComponent<ICursorModelling>();
			_aimModelling.Hide();

			// these have to be anonymous methods because the click targets and simple circle all all flashed using this method.
			_moveMouseToFruit.Started += (s, e) => _limeSprite.StartFlashing();
			_moveMouseToFruit.Stopped += (s, e) => _limeSprite.StopFlashing();
			_moveMouseToFruit.Started += (s, e) => _bananaSprite.StartFlashing();
			_moveMouseToFruit.Stopped += (s, e) => _bananaSprite.StopFlashing();
			_moveMouseToFruit.Started += (s, e) => _pomegranateSprite.StartFlashing();
			_moveMouseToFruit.Stopped += (s, e) => _pomegranateSprite.StopFlashing();


			// This clip serves both single-target pointing steps, so all three markers get
			// handlers; the circle is parked offscreen and the unused fruit are hidden, so only
			// the current target is seen flashing.
			_movePointerHere.Started += (s, e) => _limeSprite.StartFlashing();
			_movePointerHere.Stopped += (s, e) => _limeSprite.StopFlashing();
			_movePointerHere.Started += (s, e) => _simpleCircle.StartFlashing();
			_movePointerHere.Stopped += (s, e) => _simpleCircle.StopFlashing();
			_movePointerHere.Started += (s, e) => _bananaSprite.StartFlashing();
			_movePointerHere.Stopped += (s, e) => _bananaSprite.StopFlashing();

			_tryClickingTheTarget.Started += (s, e) => _firstClickTarget.StartFlashing();
			_tryClickingTheTarget.Stopped += (s, e) => _firstClickTarget.StopFlashing();

			// The foreach variable is scoped per iteration, so each pair of handlers flashes its
			// own sprite.
			foreach (var sprite in _hiddenObjectSprites)
			{
				_clickTargetsToFindThings.Started += (s, e) => sprite.StartFlashing();
				_clickTargetsToFindThings.Stopped += (s, e) => sprite.StopFlashing();
			}

			_moveBananapultToTarget.Started += (s, e) =>
				{
					_bananapult.StartFlashing();
					_dragBananapultArrow.StartFlashing();
				};
			_moveBananapultToTarget.Stopped += (s, e) =>
				{
					_bananapult.StopFlashing();
					_dragBananapultArrow.StopFlashing();
				};

			_moveFruitToRightSpot.Started += (s, e) => _draggableLime.StartFlashing();
			_moveFruitToRightSpot.Stopped += (s, e) => _draggableLime.StopFlashing();
			_moveFruitToRightSpot.Started += (s, e) => _draggablePomegranate.StartFlashing();
			_moveFruitToRightSpot.Stopped += (s, e) => _draggablePomegranate.StopFlashing();
			_moveFruitToRightSpot.Started += (s, e) => _draggableBananas.StartFlashing();
			_moveFruitToRightSpot.Stopped += (s, e) => _draggableBananas.StopFlashing();
			_moveFruitToRightSpot.Started += (s, e) => _fruitShadows.StartFlashing();
			_moveFruitToRightSpot.Stopped += (s, e) => _fruitShadows.StopFlashing();
			// The fruit drag arrow is visible only while this narration plays.
			_moveFruitToRightSpot.Started += (s, e) =>
				{
					_fruitDragArrow.StartFlashing();
					_fruitDragArrow.Visible = true;
				};
			_moveFruitToRightSpot.Stopped += (s, e) =>
				{
					_fruitDragArrow.StopFlashing();
					_fruitDragArrow.Visible = false;
				};

			_moveBlenderToMonkey.Started += (s, e) =>
				{
					_blender.StartFlashing();
					_blenderDragArrow.Visible = true;
					_blenderDragArrow.StartFlashing();
				};
			_moveBlenderToMonkey.Stopped += (s, e) =>
				{
					_blender.StopFlashing();
					_blenderDragArrow.Visible = false;
					_blenderDragArrow.StopFlashing();
				};

			_howToUseReloadButton.Started += (s, e) => _reloadButton.StartFlashing();
			_howToUseReloadButton.Stopped += (s, e) => _reloadButton.StopFlashing();
		}
		#endregion

		#region Private Helpers

		/// <summary>
		/// Compares the converted pointer position with Target against the 35-unit radius that all
		/// pointing checks share.
		/// </summary>
		private bool DidMouseMoveToTarget()
		{
			return CurrentMousePosition().DistanceFrom(Target) < 35;
		}

		private bool DidMouseMoveToAllFruitTargets()
		{
			// Each fruit is hidden once the pointer comes within 35 units; the hidden state
			// persists, so success arrives when the last of the three has been reached.
			if (CurrentMousePosition().DistanceFrom(_limeSprite.Location) < 35) _limeSprite.Visible = false;
			if (CurrentMousePosition().DistanceFrom(_bananaSprite.Location) < 35) _bananaSprite.Visible = false;
			if (CurrentMousePosition().DistanceFrom(_pomegranateSprite.Location) < 35) _pomegranateSprite.Visible = false;
			return !_limeSprite.Visible && !_bananaSprite.Visible && !_pomegranateSprite.Visible;
		}

		private bool WasFirstClickSuccesful()
		{
			// A button index 1 press while the target is still showing counts as a miss and jumps
			// to reinstruct; the check still returns false for that frame.
			if (_input.GetMouseButtonDown(1) && _firstClickTarget.Visible)
			{
				// They got it wrong!  Go back!
				StateManager.GoToState(_reinstructState, _reinstructInteraction);
			}

			return !_firstClickTarget.Visible;
		}

		/// <summary>
		/// Number of hidden sprites seen on the previous poll, starting at 0; used to spot progress
		/// between frames.
		/// </summary>
		private int _hiddenObjectsFoundAsOfLastFrame;

		/// <summary>
		/// Counts hidden sprites; a rise since the last frame resets the timer, and a button index
		/// 1 press with no rise sends the learner to reinstruct. Example: 3 found last frame, a
		/// click reveals a fourth, so 4 &gt; 3 and the timer restarts. Success needs exactly 5
		/// hidden.
		/// </summary>
		private bool HaveAllHiddenObjectsBeenFound()
		{
			int numberNotVisibile = 0;
			foreach (var hiddenObjectSprite in _hiddenObjectSprites)
			{
				if (!hiddenObjectSprite.Visible) numberNotVisibile++;
			}

			if (numberNotVisibile > _hiddenObjectsFoundAsOfLastFrame) _inputTimer = 0;

			if (_input.GetMouseButtonDown(1) && numberNotVisibile == _hiddenObjectsFoundAsOfLastFrame)
			{
				StateManager.GoToState(_reinstructState, _reinstructInteraction);
			}

			_hiddenObjectsFoundAsOfLastFrame = numberNotVisibile;
			return numberNotVisibile == 5;
		}

		/// <summary>
		/// Maps input pixels to the 800x600 layout with y flipped to grow downward. Example on a
		/// 1600x1200 screen: input (400, 900) gives x = 800*400/1600 = 200 and y =
		/// 600*(1200-900)/1200 = 150.
		/// </summary>
		private Point CurrentMousePosition()
		{
			// Convert mouse position to screen coordinates
			float mouseX = 800f * (_input.MousePosition.x / UnityEngine.Screen.width);
			float mouseY = 600f * (UnityEngine.Screen.height - _input.MousePosition.y) / UnityEngine.Screen.height;
			return new Point(mouseX, mouseY);
		}

		/// <summary>
		/// Set only by BananapultPlaced and read by the DRAG_BANANAPULT wait.
		/// </summary>
		private bool _bananpultPlaced;

		/// <summary>
		/// Counts draggable fruit that have turned invisible; a rise resets the wait timer so a
		/// learner making progress is not reprompted, and success needs all 3.
		/// </summary>
		public bool WereFruitPlaced()
		{
			int numberNotVisibile = 0;
			if (!_draggableLime.Visible) numberNotVisibile++;
			if (!_draggablePomegranate.Visible) numberNotVisibile++;
			if (!_draggableBananas.Visible) numberNotVisibile++;

			if (numberNotVisibile > _fruitsPlacedAsOfLastFrame) _inputTimer = 0;

			_fruitsPlacedAsOfLastFrame = numberNotVisibile;
			return numberNotVisibile == 3;
		}

		/// <summary>
		/// Fruit count from the previous poll, starting at 0.
		/// </summary>
		private int _fruitsPlacedAsOfLastFrame;

		/// <summary>
		/// The blender counts as placed once its GameObject has been deactivated.
		/// </summary>
		private bool WasBlenderPlaced()
		{
			return (!_blender.GameObject.activeSelf);
		}

		#endregion
	}
}
