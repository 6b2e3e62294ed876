/*
 * Runs a four-state picture-choice activity. An intro video plays, then the learner drags either
 * the cat button or the dog button onto a speech bubble. A cat drop goes to the correct state,
 * which plays feedback and re-enters the introduction at step 5 to play a second video and a Let's
 * Go instruction. A dog drop goes to the incorrect state, which plays feedback and returns to play
 * at step 1. Each state method switches on StateManager.Interaction to handle one step per value,
 * and the graphic fields and _duringVideo are shared across states.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.IntroductionToPointsAndReasons
{
	[ProductFeature(Product.Essentials)]
	[ActivityVisibility(ReleaseLevel.Bleeding, ReleaseVisibility.Hidden)]
	public class IntroductionToPointsAndReasons : Activity
	{
		#region Member Variables

		// states
		protected const int IntroductionState = 1;
		protected const int NonGuidedPlayState = 2;
		protected const int CorrectAnswerState = 3;
		protected const int IncorrectAnswerState = 4;

		// audio
		private IAudio _dragYourAnswerRuthAudio;
		private IAudio _noISaidDogsAudio;
		private IAudio _thatsRightCatsAudio;
		private IAudio _letsGoAudio;

		// video
		private IVideo _introVideo;
		private IVideo _introPartTwoVideo;

		// graphics		
		private IGraphic _backgroundGraphic;
		private IGraphic _screenshotGraphic;
		private IGraphic _speechBubbleGraphic;
		private IGraphic _speechBubbleHighGraphic;
		private IGraphic _catIconGraphic;

		private IGraphic _catPicGraphic;
		private IGraphic _dogPicGraphic;

		/// <summary>
		/// Starts true so the first pass through introduction step 5 goes to non-guided play.
		/// Correct_State3 sets it false before jumping back to step 5, so the second pass prepares
		/// the part-two video instead.
		/// </summary>
		private bool _duringVideo = true;

		#endregion

		#region Constructor

		// lets the lanvania core initialize the activity
		public IntroductionToPointsAndReasons(ActivityDependencies dependencies) : base(dependencies) {}

		#endregion

		#region Properties
		/// <summary>
		/// Protected read-only access to three of the graphics for derived classes.
		/// </summary>
		protected IGraphic test_speechBubbleGraphic { get { return _speechBubbleGraphic; } }
		protected IGraphic test_dogPicGraphic { get { return _dogPicGraphic; } }
		protected IGraphic test_catPicGraphic { get { return _catPicGraphic; } }
		#endregion

		#region State Machine

        #region State 1 Introduction

		/// <summary>
		/// Introduction State
		/// </summary>
		[State(IntroductionState)]
		public void Introduction_State1()
		{
			switch (StateManager.Interaction)
			{
				case 0: // setup
					_dragYourAnswerRuthAudio = this.InitializeAudio("Drag_Answer", AudioType.WAV, AudioRequirement.Mandatory, true);
					_introVideo = this.InitializeVideo("instruction_vid");
					_backgroundGraphic = this.InitializeGraphic("background1"); // video background
					_screenshotGraphic = this.InitializeGraphic("screenshot");
					_speechBubbleGraphic = this.InitializeGraphic("speech_bubble");
					_speechBubbleHighGraphic = this.InitializeGraphic("speech_bubble_hi", _speechBubbleGraphic); 
					// Hidden here and attached as the bubble's HighlightSprite in the arrange
					// step.
					_speechBubbleHighGraphic.Visible = false; 
					_catIconGraphic = this.InitializeGraphic("cat_icon");
					_catPicGraphic = this.InitializeGraphic("cat_button");
					_dogPicGraphic = this.InitializeGraphic("dog_button");
					break;
				case 1: // arrange			
					_backgroundGraphic.Location = new Point(0, 0); // top left
					_backgroundGraphic.Visible = false;

					_screenshotGraphic.Location = Point.Origin; 
					_screenshotGraphic.Resize(800, 600);
					_screenshotGraphic.Visible = false;

					_speechBubbleGraphic.HighlightSprite = _speechBubbleHighGraphic;
					_speechBubbleGraphic.Resize(.25);
					_speechBubbleGraphic.Location = new Point(425, 50);
					_speechBubbleGraphic.Visible = false;  

					_catPicGraphic.Resize(282, 92);
					_dogPicGraphic.Resize(282, 92);
					_catIconGraphic.Resize(.25);

					// Width and Height are read after the Resize calls above, so each registration
					// point is the centre of the resized image. For example, the 282 by 92 buttons
					// get (141, 46).
					_catIconGraphic.RegPoint = new Point(_catIconGraphic.Width / 2, _catIconGraphic.Height / 2);
					_catPicGraphic.RegPoint = new Point(_catPicGraphic.Width / 2, _catPicGraphic.Height / 2);
					_dogPicGraphic.RegPoint = new Point(_dogPicGraphic.Width / 2, _dogPicGraphic.Height / 2);
				
					// These home positions are repeated in TextOnPressEnded and SelectionHandler,
					// which snap buttons back to them, so all three places must agree.
					_catPicGraphic.Location = new Point(196, 523.25);
					_dogPicGraphic.Location = new Point(606, 523.25);
					_catPicGraphic.Visible = false;
					_dogPicGraphic.Visible = false;

					_introVideo.Location = Point.Origin;

					break;
				case 2: // act
					StateManager.WaitFor(_introVideo.Play());
					break;
				case 3: // react
					// These reveal the play screen when the video is disposed. They are registered
					// before the Dispose call below so that call can trigger them.
					_introVideo.Disposed += (sender, args) => _dogPicGraphic.Visible = true;
					_introVideo.Disposed += (sender, args) => _catPicGraphic.Visible = true;
					_introVideo.Disposed += (sender, args) => _speechBubbleGraphic.Visible = true;
					_introVideo.Disposed += (sender, args) => _screenshotGraphic.Visible = true;
					AudioManager.SetLastInstruction(_dragYourAnswerRuthAudio);
					_introVideo.Dispose();
					break;
				case 4:
					_introPartTwoVideo = this.InitializeVideo("instruction_vid2");
					break;
				case 5:
					// On the second visit, after a correct answer, the play screen is hidden and
					// the part-two video is placed above everything with ZIndex 100.
					if (_duringVideo) { StateManager.GoToState(NonGuidedPlayState); }
					else
					{
						DisableUserInput();

						_speechBubbleGraphic.Visible = false;
						_catPicGraphic.Visible = false;
						_dogPicGraphic.Visible = false;
						_screenshotGraphic.Visible = false;
						_catIconGraphic.Visible = false;

						_introPartTwoVideo.ZIndex = 100;
						_introPartTwoVideo.Location = new Point(0, 0);
						NavBar.EnableButton(NavBarButton.LetsGo, false);
						_letsGoAudio = this.InitializeAudio("InstructLetsGo", AudioType.WAV, AudioRequirement.Mandatory, true);
					}
					break;
				case 6:
					// The Let's Go button flashes for as long as the Let's Go instruction audio is
					// playing.
					_letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
					_letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
					StateManager.WaitFor(_introPartTwoVideo.Play());
					break;
				case 7:
					NavBar.LegacyShow(false, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio, false));
					EnableUserInput(15000, false);
					break;
				// Any step past the last case repeats, keeping the activity parked in this state.
				default: // all done, repeat state
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

        #region State 2 Non-Guided Play
		// non-guided activity
		[State(NonGuidedPlayState)]
		public void NonGuidedPlay_State2()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_catPicGraphic.Enable();
					_dogPicGraphic.Enable();
					_speechBubbleGraphic.Enable();
					// The bubble flashes while the drag instruction plays. The incorrect state
					// re-enters at step 1, so that path skips these subscriptions and the Enable
					// calls.
					_dragYourAnswerRuthAudio.Started += (sender, args) => HighlightableHelperMethods.StartFlashing(_speechBubbleGraphic);
					_dragYourAnswerRuthAudio.Stopped += (sender, args) => HighlightableHelperMethods.StopFlashing(_speechBubbleGraphic);
					break;
				case 1:
					_catPicGraphic.PressEnded += TextOnPressEnded;
					_catPicGraphic.PressMoved += TextOnPressMoved;
					_dogPicGraphic.PressEnded += TextOnPressEnded;
					_dogPicGraphic.PressMoved += TextOnPressMoved;
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void TextOnPressMoved(object sender, PressEventArgs pressEventArgs)
		{
			var theSelectedBox = sender as IGraphic;

			// Dragging is switched on by movement and switched off again in TextOnPressEnded when
			// the drop misses. The bubble is highlighted only while the dragged button overlaps
			// it.
			theSelectedBox.Dragging.IsEnabled = true;
			if (theSelectedBox.IsCollidingWith(_speechBubbleGraphic))
			 	 HighlightableHelperMethods.Highlight(_speechBubbleGraphic);
			else  HighlightableHelperMethods.Unhighlight(_speechBubbleGraphic);
		}

		private void TextOnPressEnded(object sender, PressEventArgs pressEventArgs)
		{
			var theSelectedBox = sender as IGraphic;

			// A release off the bubble sends the button back home.
			if (!theSelectedBox.IsCollidingWith(_speechBubbleGraphic))
			{
				// The reference check picks the home position: the cat button goes to (196,
				// 523.25), and any other sender goes to the dog's spot.
				theSelectedBox.Location = ReferenceEquals(theSelectedBox, _catPicGraphic) ? new Point(196, 523.25) : new Point(606, 523.25);
				theSelectedBox.Dragging.IsEnabled = false;
			}
			else SelectionHandler(theSelectedBox, null, _speechBubbleGraphic);
		}

		/// Selection Handler method handles box -- text collision checks -- drag & drop events logic, so the actual value is calculated here.
		private void SelectionHandler(IGraphic theSelectedBox, IText theSelectedText, IGraphic theCollidedGraphic)
		{
			// The cat is the right answer and the dog the wrong one. The highlight is cleared
			// first so the bubble never stays lit after a drop.
			HighlightableHelperMethods.Unhighlight(_speechBubbleGraphic);

			if (ReferenceEquals(theSelectedBox, _catPicGraphic))
			{
				// The icon is offset from the bubble's location. With the bubble at (425, 50), the
				// icon lands at (484, 106).
				_catIconGraphic.Location = new Point(_speechBubbleGraphic.Location.X + 59, _speechBubbleGraphic.Location.Y + 56);
				theSelectedBox.Visible = false;
				StateManager.GoToState(CorrectAnswerState); 
			}
			else
			{
				// The dog button is disabled and sent home. Nothing in non-guided step 1
				// re-enables it, so after one wrong answer only the cat can be dragged.
				theSelectedBox.Disable();
				theSelectedBox.Location = new Point(606, 523.25);
				StateManager.GoToState(IncorrectAnswerState);
			}
		}

        #endregion

        #region State 3 

		/// <summary>
		/// it is the correct answer state named as "State_3."
		/// it is going to play the audio and go back to the introduction state to play the second video.
		/// </summary>
		[State(CorrectAnswerState)]
		public void Correct_State3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Input stays off while the feedback plays; step 1 waits for the audio before
					// step 2 moves on.
					_thatsRightCatsAudio = this.InitializeAudio("Cat_choice", AudioType.WAV, AudioRequirement.Mandatory, true);
					DisableUserInput();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_thatsRightCatsAudio));
					break;
				case 2:
					_duringVideo = false;
					// Clearing the flag first makes step 5 take its second branch. Jumping
					// straight to step 5 also skips re-initialising and re-arranging the graphics.
					StateManager.GoToState(IntroductionState, 5); // go to activity back again
					break;
				default: 
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

        #region State 4 
		[State(IncorrectAnswerState)]
		public void Incorrect_State4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Input is disabled during feedback, and re-enabled when non-guided step 1
					// calls EnableUserInput.
					_noISaidDogsAudio = this.InitializeAudio("Dog_choice", AudioType.WAV, AudioRequirement.Mandatory, true);
					DisableUserInput();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_noISaidDogsAudio));
					break;
				case 2:
					// Re-entry at step 1 re-subscribes the press handlers and re-enables input
					// while skipping step 0.
					StateManager.GoToState(NonGuidedPlayState, 1);
					break;
				default: 
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		#endregion
	}
}
