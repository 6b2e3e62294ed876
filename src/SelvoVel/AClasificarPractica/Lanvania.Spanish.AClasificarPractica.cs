/*
 * Runs a sorting game in which each dataset word rides a bouncing ball and the player drags it
 * onto one of two hoops labelled with the two category names. The [State] methods are stepped by
 * StateManager, one case per interaction. SplashScreen loads shared assets, Introduction builds
 * and stages the hoops and balls, then Play waits while the press handlers compare the dragged
 * ball's category with the chosen hoop's text and jump to Correct or Incorrect. Those handlers and
 * states share _selectedBallIndex, _selectedBasket and _nothingSelected. Correct returns to Play
 * until every ball is sorted, then EndOfActivity records the first-try score and plays a review of
 * each hoop's words.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.AClasificarPractica;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.AClasificarPractica
{
	/// <summary>
	/// The left hoop's category comes from the first dataset entry and the right hoop's from the
	/// last, and InitializeBalls files any ball whose category differs from the left hoop's under
	/// the right hoop.
	/// </summary>
	[ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.Support)]
	[ProductFeature(Product.L1Support)]
	public class AClasificarPractica : Activity
	{
		#region States

		/// <summary>
		/// State ids, used both by the [State] attributes and by every StateManager.GoToState call.
		/// </summary>
		protected const int SplashScreen = 1;
		protected const int Introduction = 2;
		protected const int Play = 3;
		protected const int Incorrect = 4;
		protected const int Correct = 5;
		protected const int EndOfActivity = 6;

		#endregion

		#region Constants

		/// <summary>
		/// Bounce floor per ball size, used by GetMovingPoints; Incorrect_State and
		/// RectOnPressEnded use this large value but their own literals 466 and 488 for normal and
		/// small balls.
		/// </summary>
		private const int LowestYForRegularBall = 463;
		private const int LowestYForSmallBall = 485;
		private const int LowestYForLargeBall = 428;
		private const int BallFontSize = 20;
		private const int HoopFontSize = 24;
		/// <summary>
		/// Base interval of each ball's move timer; InitializeBalls adds RandomFactory.Next(-250,
		/// 500), so an offset of 300 gives 1800 ms between moves.
		/// </summary>
		private const int StartSpeedMillis = 1500;
		#endregion

		#region Instance Variables

		private IGraphic _background;

		private IGraphic _rightHoop;
		private IGraphic _splashScreen;

		private IGraphic _leftHoop;

		/// <summary>
		/// Hoop the dragged ball last overlapped, or null; set by RectOnPressMoved and read by
		/// Correct, Incorrect and RectOnPressEnded to choose targets, audio and the hoop to flash.
		/// </summary>
		private IGraphic _selectedBasket;

		private IGraphic _rightNamePlate;
		private IGraphic _leftNamePlate;

		private IAudio _splashscreenAudio;
		private IAudio _instruct1;
		private IAudio _leftHoopAudio;
		private IAudio _rightHoopAudio;
		private IAudio _correctSfx;
		private IAudio _incorrectSfx;
		private IAudio _instruct2;
		private IAudio _instruct3;
		private IAudio _letsGo;
		private IAudio _leftHoopAudioWrong;
		private IAudio _rightHoopAudioWrong;
		private IAudio _leftHoopArticleAudio;
		private IAudio _rightHoopArticleAudio;

		/// <summary>
		/// All balls in shuffled dataset order; a ball's index also picks its start point and
		/// bounce path, and is what _selectedBallIndex points into.
		/// </summary>
		private List<Ball> _allBalls;
		/// <summary>
		/// Balls split by category for the end review; the two lists together hold the same balls
		/// as _allBalls.
		/// </summary>
		protected List<Ball> BallsForRightHoop;
		protected List<Ball> BallsForLeftHoop;
		/// <summary>
		/// These test_ accessors expose private fields read-only to subclasses.
		/// </summary>
		protected List<Ball> test_allBalls
		{
			get { return _allBalls; }
		}
		protected IGraphic test_leftHoop
		{
			get { return _leftHoop; }
		}
		protected IGraphic test_rightHoop
		{
			get { return _rightHoop; }
		}

		private readonly Point _leftHoopLocation = new Point(162, 36);
		private readonly Point _rightHoopLocation = new Point(435, 36);
		/// <summary>
		/// Nameplates start at y = -475 and End_State slides each to its lower location at y = -50
		/// to show the review list.
		/// </summary>
		private readonly Point _leftNamePlateLocation = new Point(0, -475);
		private readonly Point _leftNamePlateLowerLocation = new Point(0, -50);
		private readonly Point _rightNamePlateLocation = new Point(584, -475);
		private readonly Point _rightNamePlateLowerLocation = new Point(584, -50);

		/// <summary>
		/// PlaceBalls indexes this by ball position, so the dataset can hold at most seven words.
		/// </summary>
		private readonly Point[] _initialBallPoints = new[] { new Point(801, 141), new Point(801, 130), new Point(801, 147), new Point(-200, 115), new Point(-200, 95), new Point(-200, 115), new Point(-200, 105) };
		/// <summary>
		/// Four slots per side: SetUpReview and SetUpText index these by position in a hoop's list,
		/// and Correct_State indexes the four checkmarks the same way, so each category can hold at
		/// most four balls.
		/// </summary>
		private readonly Point[] _leftReviewTextPoints = new[] { new Point(105, 166), new Point(105, 262), new Point(105, 363), new Point(105, 464) };
		private readonly Point[] _rightReviewTextPoints = new[] { new Point(20, 166), new Point(20, 262), new Point(20, 363), new Point(20, 464) };
		private readonly Point[] _leftReviewBallPoints = new[] { new Point(8, 134), new Point(8, 230), new Point(8, 331), new Point(8, 432) };
		private readonly Point[] _rightReviewBallPoints = new[] { new Point(118, 134), new Point(118, 230), new Point(118, 331), new Point(118, 432) };
		private readonly Point[] _checkmarkLocations = new[] { new Point(26, 545), new Point(70, 545), new Point(114, 545), new Point(158, 545) };
		private List<IGraphic> _rightCheckmarks;
		private List<IGraphic> _leftCheckmarks;

		private List<IText> _rightTexts;
		private List<IText> _leftTexts;

		/// <summary>
		/// True while the drag is over no hoop, or after a retry dropped on the wrong hoop;
		/// RectOnPressEnded then returns without changing state.
		/// </summary>
		private bool _nothingSelected = true;
		private readonly EaseType[] _bounceEaseTypes = { EaseType.CubicInOut, EaseType.QuarticIn };

		/// <summary>
		/// During play, index in _allBalls of the pressed ball; End_State reuses it as the cursor
		/// over a hoop's review list.
		/// </summary>
		private int _selectedBallIndex;
		private int _numBallsSorted;
		/// <summary>
		/// Per-hoop sorted counts, each also the index of the next checkmark to show on that side.
		/// </summary>
		private int _numRightBallsSorted;
		private int _numLeftBallsSorted;
		/// <summary>
		/// Score pair sent to SetPercentageScoresData: _numCorrect counts only balls sorted without
		/// a miss, _numPossible is the word count.
		/// </summary>
		private short _numPossible;
		private short _numCorrect;
		private IText _rightHoopText;
		private IText _leftHoopText;
		protected IText test_rightHoopText
		{
			get { return _rightHoopText; }
		}
		protected IText test_leftHoopText
		{
			get { return _leftHoopText; }
		}
		private readonly AClasificarPracticaDatasetData _datasetData;
		/// <summary>
		/// Maps one skill name to {correct, possible}.
		/// </summary>
		private readonly Dictionary<string, short[]> _scores;
		private string _scoringString;

		#endregion

		#region Constructors
		/// <summary>
		/// Loads the word data for DataSet here because every state from Introduction on reads
		/// _datasetData.
		/// </summary>
		public AClasificarPractica(ActivityDependencies dependencies)
			: base(dependencies)
		{
			//Create datasetData
			_datasetData = new AClasificarPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
			_scores = new Dictionary<string, short[]>();
		}
		#endregion

		#region States

		#region SplashScreen
		[State(SplashScreen)]
		public void SplashScreen_State()
		{
			// Each case is one interaction step; a step that calls WaitFor holds the next until
			// the awaited audio, animation or delay is done, and the default keeps repeating the
			// current step.
			switch (StateManager.Interaction)
			{
				case 0:
					_splashScreen = InitializeGraphic("splashscreen");
					_splashscreenAudio = InitializeAudio("splashscreenAudio", AudioType.Effect);
					_background = InitializeGraphic("background");
					_correctSfx = InitializeSfx("correct");
					_incorrectSfx = InitializeSfx("incorrect");
					break;

				case 1:
					_splashScreen.Location = Point.Origin;
					// ZIndex 5 keeps the splash above the artwork placed underneath it in
					// Introduction until it fades out.
					_splashScreen.ZIndex = 5;

					StateManager.WaitFor(AudioManager.Play(_splashscreenAudio));
					break;

				case 2:
					StateManager.GoToState(Introduction);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region Intro State
		[State(Introduction)]
		public void Intro_State()
		{
			// Order matters: InitializeAudios and InitializeHoops read the first and last WordData
			// entries before InitializeBalls shuffles that list, and InitializeBalls needs
			// _leftHoopText to split balls by category.
			switch (StateManager.Interaction)
			{
				case 0:
					//Initialize artwork
					InitializeAudios();
					InitializeHoops();
					InitializeBalls();
					break;

				case 1:
					//Place artwork
					_background.Location = Point.Origin;
					PlaceHoops();
					PlaceBalls();
					break;

				case 2:
					StateManager.WaitFor(_splashScreen.FadeOut(500));
					break;

				case 3:
					// Disposed only after the 500 ms fade in step 2 has finished.
					_splashScreen.Dispose();
					foreach (var ball in _allBalls)
					{
						ball.Highlight();
					}
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
					break;

				case 4:
					// Timers are created here but not started; steps 6 and 8 start them, half the
					// balls at a time.
					foreach (var ball in _allBalls)
					{
						ball.Unhighlight();
						//The ball is moved down every fixed number of milliseconds
						ball.MoveBallTimer = InitializeActivityTimer((int)ball.MovingMillis, ball.Move, true);
					}
					StateManager.WaitFor(Delay(200));
					break;

				case 5:
					//Flash the left hoop and audio plays
					_leftHoop.Highlight();
					// English support plays the hoop name before its article audio; any other
					// first language hears the article first.
					if (IsEnglishSupport())
					{
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_leftHoopAudio, _leftHoopArticleAudio)));
					}
					else
					{
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_leftHoopArticleAudio, _leftHoopAudio)));
					}
					break;

				case 6:
					//Enable the correct ball to press because the
					//left hoop audio is done and all the balls moving
					for (int i = 0; i < _allBalls.Count; i += 2)
					{
						// Even-indexed balls start once the left hoop has been announced and
						// odd-indexed ones in step 8, so the balls start moving in two waves; the
						// split is by index, not by category.
						_allBalls[i].Enable();
						_allBalls[i].MoveBallTimer.Start();
					}
					//Unhighlight the left hoop and flash the right hoop and audio plays
					_leftHoop.Unhighlight();
					_rightHoop.Highlight();
					if (IsEnglishSupport())
					{
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_rightHoopAudio, _rightHoopArticleAudio)));
					}
					else
					{
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_rightHoopArticleAudio, _rightHoopAudio)));
					}
					break;

				case 7:
					//Enable the hoop and nameplates
					_rightHoop.Enable();
					_leftHoop.Enable();
					_rightNamePlate.Enable();
					_leftNamePlate.Enable();

					// Input opens here, before the odd-indexed balls start moving in step 8.
					EnableUserInput(15000);
					StateManager.WaitFor(Delay(500));
					break;

				case 8:
					//Unhighlight the right hoop
					_rightHoop.Unhighlight();
					for (int i = 1; i < _allBalls.Count; i += 2)
					{
						_allBalls[i].Enable();
						_allBalls[i].MoveBallTimer.Start();
					}
					break;

				case 9:
					StateManager.GoToState(Play);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region Play State
		[State(Play)]
		public void Play_State()
		{
			// Play has no steps of its own; the ball press handlers leave it by calling
			// GoToState(Correct) or GoToState(Incorrect).
			switch (StateManager.Interaction)
			{
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion
		
		#region Wrong State
		[State(Incorrect)]
		public void Incorrect_State()
		{
			switch (StateManager.Interaction)
			{
				// NumTries above zero makes RectOnPressEnded reject the wrong hoop outright and
				// keeps Correct from counting the ball toward _numCorrect.
				case 0:
					DisableUserInput();
					UnhighlightHoops();
					_allBalls[_selectedBallIndex].NumTries++;
					_instruct2 = InitializeAudio("instruct2");
					_allBalls[_selectedBallIndex].Zindex(3);
					// Every other ball is paused and stopped so only the missed ball moves during
					// the feedback.
					for (int i = 0; i < _allBalls.Count; i++)
					{
						if (i != _selectedBallIndex)
						{
							_allBalls[i].MoveBallTimer.Pause();
							_allBalls[i].StopMovement();
							_allBalls[i].AdjustLocation();
						}
					}
					break;

				case 1:
					// Drop point by size: normal (333, 466), large (314, 428), small (344, 488);
					// any other size string keeps the normal values.
					int x = 333;
					int y = 466;
					switch (_allBalls[_selectedBallIndex].Size)
					{
						case "large":
							x = 314;
							y = LowestYForLargeBall;
							break;
						case "small":
							x = 344;
							y = 488;
							break;
					}
					AudioManager.PlaySfx(_incorrectSfx, 0.5f);
					StateManager.WaitFor(_allBalls[_selectedBallIndex].MoveTo(new Point(x, y), 500, EaseType.BounceOut));
					break;

				case 2:
					// Waits one extra 500 ms if audio is still playing, so instruct2 does not
					// start over it.
					if (!AudioManager.IsFinished)
					{
						StateManager.WaitFor(Delay(500));
					}
					break;

				case 3:
					StateManager.WaitFor(AudioManager.Play(_instruct2));
					break;

				case 4:
					// Plays the "no" audio for the hoop the player picked, label1_no for left and
					// label2_no for right.
					StateManager.WaitFor(ReferenceEquals(_selectedBasket, _leftHoop)
						? AudioManager.Play(_leftHoopAudioWrong)
						: AudioManager.Play(_rightHoopAudioWrong));
					break;

				case 5:
					//Allow the user to guess again and instead of
					//pulse the hoop that was correct, flash the ball
					_allBalls[_selectedBallIndex].StartFlashing();
					break;

				case 6:
					//Flash the correct hoop
					if (_rightHoop == _selectedBasket)
					{
						_leftHoop.StartFlashing();
					}
					else
					{
						_rightHoop.StartFlashing();
					}
					break;

				case 7:
					//Start pulsing again
					EnableUserInput(15000);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region Correct State
		[State(Correct)]
		public void Correct_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					//Disable all the input 
					UserInput.Disable();
					// Counted before the checks in steps 5 and 6, which compare it with the total
					// ball count.
					_numBallsSorted++;
					_selectedBasket.StopFlashing();
					_allBalls[_selectedBallIndex].Disable();
					UnhighlightHoops();
					_allBalls[_selectedBallIndex].Sorted = true;
					break;

				case 1:
					//Resume bouncing if it was ever incorrect.
					if (_allBalls[_selectedBallIndex].NumTries == 0)
					{
						// Only first-try balls score; with 6 words and two missed once, the score
						// ends as {4, 6}.
						_numCorrect++;
					}
					else
					{
						//Resume bouncing for each other ball in thge array if 
						//the player has incorrectly dragged any balls
						foreach (var ball in _allBalls)
						{
							// Undoes the pause Incorrect_State put on the other balls, as only a
							// missed ball leads here.
							ball.ResumeBouncing();
						}
					}

					//Start animation for a ball to move to its list location
					if (_allBalls[_selectedBallIndex].Size == "normal")
					{
						// Moves the ball to that hoop's rim in 100 ms; x and y differ by size, and
						// any size other than normal or small takes the large coordinates.
						StateManager.WaitFor(ReferenceEquals(_selectedBasket, _leftHoop)
							? _allBalls[_selectedBallIndex].MoveTo(new Point(216, 31), 100)
							: _allBalls[_selectedBallIndex].MoveTo(new Point(445, 31), 100));
					}
					else if (_allBalls[_selectedBallIndex].Size == "small")
					{
						StateManager.WaitFor(ReferenceEquals(_selectedBasket, _leftHoop)
							? _allBalls[_selectedBallIndex].MoveTo(new Point(226, 43), 100)
							: _allBalls[_selectedBallIndex].MoveTo(new Point(456, 43), 100));
					}

					else
					{
						StateManager.WaitFor(ReferenceEquals(_selectedBasket, _leftHoop)
							? _allBalls[_selectedBallIndex].MoveTo(new Point(206, 19), 100)
							: _allBalls[_selectedBallIndex].MoveTo(new Point(433, 19), 100));
					}
					break;

				case 2:
					AudioManager.PlaySfx(_correctSfx, 0.5f);

					//Show in corner of nameplate
					//Resize the ball, then move it (to simulate a perspective change)
					_allBalls[_selectedBallIndex].ResizeToFitInBasket(92, 92, 200);

					if (ReferenceEquals(_selectedBasket, _leftHoop))
					{
						StateManager.WaitFor(_allBalls[_selectedBallIndex].MoveTo(new Point(238, 53), 200));
					}
					else
					{
						StateManager.WaitFor(_allBalls[_selectedBallIndex].MoveTo(new Point(468, 53), 200));
					}
					break;

				case 3:
					StateManager.WaitFor(Delay(1000));
					break;

				case 4:
					//Fade out the ball completely to disappear that it was ever there
					_allBalls[_selectedBallIndex].Zindex(0);
					_allBalls[_selectedBallIndex].FadeOut(200);
					break;

				case 5:
					//Right or left green checkmark under green name plate and number plate

					if (ReferenceEquals(_selectedBasket, _leftHoop))
					{
						// The counter picks the next of the four checkmarks on that side, then
						// advances.
						_leftCheckmarks[_numLeftBallsSorted].FadeIn(500);
						_numLeftBallsSorted++;
					}
					else
					{
						_rightCheckmarks[_numRightBallsSorted].FadeIn(500);
						_numRightBallsSorted++;
					}

					//If current thrown is not last, allow input again
					if (_numBallsSorted < _allBalls.Count)
					{
						UserInput.Enable();
					}
					else
					{
						//Or wait until fade out (500) plus a little extra (100)
						StateManager.WaitFor(Delay(600));
					}
					break;

				case 6:
					if (_numBallsSorted < _allBalls.Count)
					{
						//If user input is going to be allowed again, speed remaining balls up		
						foreach (var ball in _allBalls)
						{
							// Only balls still in play are sped up, so each correct sort raises
							// the pace of the rest.
							if (!ball.Sorted)
								ball.SpeedUp();
						}
						StateManager.GoToState(Play);
					}
					else
					{
						StateManager.GoToState(EndOfActivity);
					}
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}


		#endregion

		#region End State
		[State(EndOfActivity)]
		public void End_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					//Disable the balls
					DisableUserInput();

					//Disable the hoops
					_rightHoop.Disable();
					_leftHoop.Disable();

					//Disable the nameplates
					_rightNamePlate.Disable();
					_leftNamePlate.Disable();

					//Initialize audio and let NavBar know this is another bell activity
					_instruct3 = InitializeAudio("instruct3");
					_letsGo = InitializeAudio("letsGo", AudioType.Effect);

					//Set up scoring information
					_scoringString = _datasetData.WordData[0].SkillName;
					_numPossible = (short)_datasetData.WordData.Count;
					_scores[_scoringString] = new[] { _numCorrect, _numPossible };

					// Must run before SetUpText in step 1, which loops over the text lists built
					// here.
					SetUpReview();

					break;

				case 1:
					SetUpText();
					SetPercentageScoresData(_scores);
					StateManager.WaitFor(AudioManager.Play(_instruct3));
					break;

				case 2:
					//Fade out and move the left hoop text so the balls fly down
					StateManager.WaitFor(_leftHoopText.FadeOut(500));
					// Slides the left nameplate from y = -475 down to y = -50 over 500 ms.
					StateManager.WaitFor(_leftNamePlate.MoveTo(_leftNamePlateLowerLocation, 500));
					break;

				case 3:
					//Place and show the left hoop text and ball icons
					if (_leftHoopText.GetHeight() > 30)
					{
						// Category text taller than 30 sits at y = 60, shorter text at y = 75.
						_leftHoopText.Location = new Point(0, 60);
					}
					else
					{
						_leftHoopText.Location = new Point(0, 75);
					}
					// _leftTexts was built one per entry of BallsForLeftHoop, so the same index is
					// valid in both lists.
					for (int i = 0; i < _leftTexts.Count; i++)
					{
						BallsForLeftHoop[i].FadeIn(500);
						_leftTexts[i].FadeIn(500);
					}
					StateManager.WaitFor(_leftHoopText.FadeIn(500));
					break;

				case 4:
					//Play the left hoop audio
					_leftHoopText.HighlightAllText();
					// Review cursor restarts at 0 for the left list.
					_selectedBallIndex = 0;
					StateManager.WaitFor(AudioManager.Play(_leftHoopAudio));
					break;

				case 5:
					//Play the audio for each ball and highlight the icon and text for the ball being played
					_leftHoopText.Unhighlight();
					BallsForLeftHoop[_selectedBallIndex].Highlight();
					_leftTexts[_selectedBallIndex].HighlightAllText();
					// Step 5 reads index 0 first, so each hoop needs at least one ball for the
					// review to run.
					StateManager.WaitFor(AudioManager.Play(BallsForLeftHoop[_selectedBallIndex].WordAudio));
					break;

				case 6:
					BallsForLeftHoop[_selectedBallIndex].Unhighlight();
					_leftTexts[_selectedBallIndex].Unhighlight();

					//If there are still more balls and their texts, go back, else move on
					_selectedBallIndex++;
					// Loops back to step 5 for each remaining ball; with three left balls, steps 5
					// and 6 run for indices 0, 1 and 2, then fall through to step 7.
					if (_selectedBallIndex < BallsForLeftHoop.Count)
						StateManager.GoToInteraction(5);

					break;

				case 7:
					//Move the left hoop text and ball icons away
					foreach (var ball in BallsForLeftHoop)
					{
						ball.Unhighlight();
					}
					// Same reveal for the right side: nameplate slides down while its category
					// text fades out to be repositioned in step 8.
					StateManager.WaitFor(_rightNamePlate.MoveTo(_rightNamePlateLowerLocation, 500));
					StateManager.WaitFor(_rightHoopText.FadeOut(500));
					break;

				case 8:
					//Place and show the right hoop text and ball icons
					if (_rightHoopText.GetHeight() > 30)
					{
						_rightHoopText.Location = new Point(5, 60);
					}
					else
					{
						_rightHoopText.Location = new Point(5, 75);
					}
					for (int i = 0; i < _rightTexts.Count; i++)
					{
						BallsForRightHoop[i].FadeIn(500);
						_rightTexts[i].FadeIn(500);
					}
					StateManager.WaitFor(_rightHoopText.FadeIn(500));
					break;

				case 9:
					//Play the right hoop audio
					_rightHoopText.HighlightAllText();
					// Cursor restarts at 0 for the right list.
					_selectedBallIndex = 0;
					StateManager.WaitFor(AudioManager.Play(_rightHoopAudio));
					break;
				case 10:
					//Play the audio for each ball and highlight the icon and text for the ball being played
					_rightHoopText.Unhighlight();
					BallsForRightHoop[_selectedBallIndex].Highlight();
					_rightTexts[_selectedBallIndex].HighlightAllText();
					StateManager.WaitFor(AudioManager.Play(BallsForRightHoop[_selectedBallIndex].WordAudio));
					break;

				case 11:
					BallsForRightHoop[_selectedBallIndex].Unhighlight();
					_rightTexts[_selectedBallIndex].Unhighlight();

					//If there are still more balls and their texts, go back, else move on
					_selectedBallIndex++;
					// Same loop as step 6, over the right list.
					if (_selectedBallIndex < BallsForRightHoop.Count)
						StateManager.GoToInteraction(10);
					break;

				case 12:
					StateManager.WaitFor(Delay(1000));
					break;

				case 13:
					_rightNamePlate.Unhighlight();
					//Move the right hoop text and ball icons away
					foreach (var ball in BallsForRightHoop)
					{
						ball.Unhighlight();
					}
					EnableUserInput();
					NavBar.EnableButton(NavBarButton.DirectionsRight);
					NavBar.LegacyShow(false);
					// Starting letsGo makes AudioManager_AudioStarted flash the directions-right
					// button, and its stop ends the flashing.
					AudioManager.Play(_letsGo);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#endregion

		#region Events
		/// <summary>
		/// The sender is ignored; the ball comes from _selectedBallIndex set in RectOnPressBegan.
		/// The right hoop is checked first, so a ball overlapping both hoops selects the right one.
		/// </summary>
		private void RectOnPressMoved(object sender, PressEventArgs pressEventArgs)
		{
			//Deselect both
			UnhighlightHoops();

			if (_allBalls[_selectedBallIndex].CollidingRect.IsCollidingWith(_rightHoop))
			{
				_nothingSelected = false;
				_selectedBasket = _rightHoop;
				_selectedBasket.Highlight();
			}
			else if (_allBalls[_selectedBallIndex].CollidingRect.IsCollidingWith(_leftHoop))
			{
				_nothingSelected = false;
				_selectedBasket = _leftHoop;
				_selectedBasket.Highlight();
			}
			else
			{
				_nothingSelected = true;
				_selectedBasket = null;
			}
		}

		/// <summary>
		/// Finds the ball whose collision rect raised the press; if none matches,
		/// _selectedBallIndex is left as it was. Resetting _nothingSelected means a press with no
		/// move never reaches a state change.
		/// </summary>
		private void RectOnPressBegan(object sender, PressEventArgs pressEventArgs)
		{
			_nothingSelected = true;
			for (int i = 0; i < _allBalls.Count; i++)
			{
				// The lifted ball stops, its timer pauses, and Zindex 3 draws it above balls at
				// ZIndex 2 while dragged.
				if (ReferenceEquals(_allBalls[i].CollidingRect, sender as IRectangleSprite))
				{
					_allBalls[i].StopMovement();
					_allBalls[i].MoveBallTimer.Pause();
					_allBalls[i].Zindex(3);
					_allBalls[i].StopFlashing();
					_selectedBallIndex = i;

					AudioManager.Play(_allBalls[i].WordAudio);
					return;
				}
			}
		}

		/// <summary>
		/// After a miss, dropping on the wrong hoop again only flashes the ball and counts as no
		/// selection, so the ball can leave the retry only through the correct hoop.
		/// </summary>
		private void RectOnPressEnded(object sender, PressEventArgs pressEventArgs)
		{
			//Correct or incorrect state will replace interactivity when done

			if (_allBalls[_selectedBallIndex].NumTries > 0)
			{
				UnhighlightHoops();
				// A hoop's text is the category label, so this string comparison decides the
				// match.
				if ((ReferenceEquals(_selectedBasket, _leftHoop) && _allBalls[_selectedBallIndex].Category != _leftHoopText.GetText()) ||
					(ReferenceEquals(_selectedBasket, _rightHoop) && _allBalls[_selectedBallIndex].Category != _rightHoopText.GetText()))
				{
					_allBalls[_selectedBallIndex].StartFlashing();
					_nothingSelected = true;
				}
			}

			if (_nothingSelected)
			{
				// A ball never missed goes back to ZIndex 2 and resumes its timer; a missed ball
				// has no running path, so it drops straight down to its size's floor at its
				// current x over 100 ms.
				if (_allBalls[_selectedBallIndex].NumTries == 0)
				{
					_allBalls[_selectedBallIndex].Zindex(2);
					_allBalls[_selectedBallIndex].MoveBallTimer.Resume();
				}
				else
				{
					int yCoordinate = 466;
					switch (_allBalls[_selectedBallIndex].Size)
					{
						case "large":
							yCoordinate = LowestYForLargeBall;
							break;
						case "small":
							yCoordinate = 488;
							break;
					}
					_allBalls[_selectedBallIndex].MoveTo(new Point(_allBalls[_selectedBallIndex].GetLocation().X, yCoordinate), 100);
				}
				return;
			}

			// A ball whose category equals the hoop text goes to Correct, otherwise to Incorrect.
			if (ReferenceEquals(_selectedBasket, _leftHoop))
			{
				StateManager.GoToState(_leftHoopText.GetText() == _allBalls[_selectedBallIndex].Category ? Correct : Incorrect);
			}
			else if (ReferenceEquals(_selectedBasket, _rightHoop))
			{
				StateManager.GoToState(_rightHoopText.GetText() == _allBalls[_selectedBallIndex].Category ? Correct : Incorrect);
			}
		}

		/// <summary>
		/// Hoops and nameplates both use these handlers; AudioManager_AudioStopped removes the
		/// highlight when the label audio ends.
		/// </summary>
		private void RightHoopOnPressBegan(object sender, PressEventArgs e)
		{
			_rightHoop.Highlight();
			AudioManager.Play(_rightHoopAudio);
		}

		private void LeftHoopOnPressBegan(object sender, PressEventArgs pressEventArgs)
		{
			_leftHoop.Highlight();
			AudioManager.Play(_leftHoopAudio);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Detects the end audio by its name, since letsGo is created by InitializeAudio.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			string audioName = e.Audio.AudioName;
			//If the audio started was that the game is done, start flashing the directions right button
			if (audioName == "letsGo") NavBar.StartFlashing(NavBarButton.DirectionsRight);
		}

		/// <summary>
		/// Hoop audio is matched by reference, so only the label1 and label2 objects clear their
		/// hoop's highlight.
		/// </summary>
		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			string audioName = e.Audio.AudioName;

			//If the audio stopped was the voiceover audio to let the user go, stop flashing
			if (audioName == "letsGo") NavBar.StopFlashing(NavBarButton.DirectionsRight);
			//If the audio stopped was right or left hoop audio, unpulse that hoop
			else if (ReferenceEquals(e.Audio, _rightHoopAudio)) _rightHoop.Unhighlight();
			else if (ReferenceEquals(e.Audio, _leftHoopAudio)) _leftHoop.Unhighlight();
		}

		/// <summary>
		/// Moves each review text onto its nameplate at the slot matching its ball, 90 wide and
		/// centred, and leaves it invisible so End_State steps 3 and 8 can fade it in.
		/// </summary>
		private void SetUpText()
		{
			for (int i = 0; i < _leftTexts.Count; i++)
			{
				_leftTexts[i].ChangeParentTo(_leftNamePlate);
				_leftTexts[i].Location = _leftReviewTextPoints[i];
				_leftTexts[i].Width = 90;
				_leftTexts[i].TextAlignment = TextAlignment.Center;
				_leftTexts[i].Opacity = 0;
			}
			for (int i = 0; i < _rightTexts.Count; i++)
			{
				_rightTexts[i].ChangeParentTo(_rightNamePlate);
				_rightTexts[i].Location = _rightReviewTextPoints[i];
				_rightTexts[i].Width = 90;
				_rightTexts[i].TextAlignment = TextAlignment.Center;
				_rightTexts[i].Opacity = 0;
			}
		}

		/// <summary>
		/// Rebuilds each ball as a review icon: its word text is removed, its collision rect moves
		/// onto the nameplate at the slot for its list index, and a new size-18 text copies the
		/// word for SetUpText to place.
		/// </summary>
		private void SetUpReview()
		{
			_rightTexts = new List<IText>();
			_leftTexts = new List<IText>();

			for (int i = 0; i < BallsForLeftHoop.Count; i++)
			{
				BallsForLeftHoop[i].RemoveText();
				BallsForLeftHoop[i].CollidingRect.ChangeParentTo(_leftNamePlate);
				BallsForLeftHoop[i].SetLocation(_leftReviewBallPoints[i]);
				BallsForLeftHoop[i].Zindex(3);
				BallsForLeftHoop[i].HighlightEffect(new GlowEffect { GlowColor = Colors.Yellow, GlowAmount = 0.01f });
				IText ballText = InitializeText(BallsForLeftHoop[i].Text.GetText(), 18);
				_leftTexts.Add(ballText);
			}
			for (int i = 0; i < BallsForRightHoop.Count; i++)
			{
				BallsForRightHoop[i].RemoveText();
				BallsForRightHoop[i].CollidingRect.ChangeParentTo(_rightNamePlate);
				BallsForRightHoop[i].SetLocation(_rightReviewBallPoints[i]);
				BallsForRightHoop[i].Zindex(3);
				BallsForRightHoop[i].HighlightEffect(new GlowEffect { GlowColor = Colors.Yellow, GlowAmount = 0.01f });
				IText ballText = InitializeText(BallsForRightHoop[i].Text.GetText(), 18);
				_rightTexts.Add(ballText);
			}
		}

		/// <summary>
		/// True only when the student's first language is English.
		/// </summary>
		private bool IsEnglishSupport()
		{
			if (Student.L1 == Language.English) return true;
			else return false;
		}

		private void UnhighlightHoops()
		{
			_leftHoop.Unhighlight();
			_rightHoop.Unhighlight();
		}

		/// <summary>
		/// label1 and label2 belong to the left and right hoops; each article clip name is
		/// "AC_transition_" plus the article of the first or last entry, read before
		/// InitializeBalls shuffles.
		/// </summary>
		private void InitializeAudios()
		{
			_instruct1 = InitializeAudio("instruct1");
			_leftHoopAudio = InitializeAudio("label1");
			_rightHoopAudio = InitializeAudio("label2");
			_leftHoopAudioWrong = InitializeAudio("label1_no");
			_rightHoopAudioWrong = InitializeAudio("label2_no");
			_leftHoopArticleAudio = InitializeAudio("AC_transition_" + _datasetData.WordData[0].Artcle);
			_rightHoopArticleAudio = InitializeAudio("AC_transition_" + _datasetData.WordData[_datasetData.WordData.Count - 1].Artcle);
		}

		/// <summary>
		/// Hoops sit at ZIndex 1, below balls at 2 and nameplates at 3. Nameplate presses share the
		/// hoop handlers, and one checkmark per _checkmarkLocations entry is made for each side.
		/// </summary>
		private void InitializeHoops()
		{
			_leftHoop = InitializeGraphic("ring_left");
			_rightHoop = InitializeGraphic("ring_right");
			_leftNamePlate = InitializeGraphic("panel_left");
			_rightNamePlate = InitializeGraphic("panel_right");
			_leftHoop.ZIndex = 1;
			_rightHoop.ZIndex = 1;
			_leftNamePlate.ZIndex = 3;
			_rightNamePlate.ZIndex = 3;

			_leftHoopText = InitializeText(_datasetData.WordData[0].Category, 24);
			_rightHoopText = InitializeText(_datasetData.WordData[_datasetData.WordData.Count - 1].Category, 24);

			//Add press events
			_leftHoop.PressBegan += LeftHoopOnPressBegan;
			_rightHoop.PressBegan += RightHoopOnPressBegan;
			_leftNamePlate.PressBegan += LeftHoopOnPressBegan;
			_rightNamePlate.PressBegan += RightHoopOnPressBegan;

			//Add pulse effects
			_leftHoop.HighlightSprite = InitializeGraphic("ring_left_hi");
			_rightHoop.HighlightSprite = InitializeGraphic("ring_right_hi");

			//Initialize green checkmarks for each nameplate
			_rightCheckmarks = new List<IGraphic>();
			_leftCheckmarks = new List<IGraphic>();
			for (int i = 0; i < _checkmarkLocations.Length; i++)
			{
				_rightCheckmarks.Add(InitializeGraphic("checkmark"));
				_leftCheckmarks.Add(InitializeGraphic("checkmark"));
			}
		}

		/// <summary>
		/// numSizes maps each word to its 1-based position before the shuffle, so "icon" + n
		/// follows the word and not its shuffled slot; a repeated word makes Dictionary.Add throw.
		/// </summary>
		private void InitializeBalls()
		{
			_allBalls = new List<Ball>();
			BallsForLeftHoop = new List<Ball>();
			BallsForRightHoop = new List<Ball>();

			Dictionary<string, int> numSizes = new Dictionary<string, int>();
			int x;
			for (x = 0; x < _datasetData.WordData.Count; x++)
			{
				numSizes.Add(_datasetData.WordData[x].Word, x + 1);
			}

			//Shuffle so the text sizes are not always randomly ascending
			_datasetData.WordData.Shuffle(RandomFactory);


			foreach (var wordData in _datasetData.WordData)
			{
				IGraphic ballBackground;
				IRectangleSprite rectSprite;
				// DataSet 1 makes every ball large (172 square) and DataSet 2 every ball medium
				// (134); otherwise a word longer than 8 letters is large, under 5 letters small
				// (111 by 112), else medium, so "gato" gets a small ball.
				switch (DataSet)
				{
					case 1:
						ballBackground = InitializeGraphic("ball_large");
						rectSprite = InitializeRectangleSprite(new Rect(0, 0, 172, 172));
						break;
					case 2:
						ballBackground = InitializeGraphic("ball_medium");
						rectSprite = InitializeRectangleSprite(new Rect(0, 0, 134, 134));
						break;
					default:
						if (wordData.Word.Length > 8)
						{
							ballBackground = InitializeGraphic("ball_large");
							rectSprite = InitializeRectangleSprite(new Rect(0, 0, 172, 172));
						}
						else if (wordData.Word.Length < 5)
						{
							ballBackground = InitializeGraphic("ball_small");
							rectSprite = InitializeRectangleSprite(new Rect(0, 0, 111, 112));
						}
						else
						{
							ballBackground = InitializeGraphic("ball_medium");
							rectSprite = InitializeRectangleSprite(new Rect(0, 0, 134, 134));
						}
						break;
				}

				//Add correct icon, text
				IGraphic ballIcon = InitializeGraphic("icon" + (numSizes[wordData.Word]));
				IText ballText = InitializeText(wordData.Word, BallFontSize);
				IAudio wordAudio = InitializeAudio(wordData.Word, AudioType.Effect);

				//Add press effects to the rect sprite
				rectSprite.PressBegan += RectOnPressBegan;
				rectSprite.PressMoved += RectOnPressMoved;
				rectSprite.PressEnded += RectOnPressEnded;
				// ZIndex 2 sits above the hoops at 1, and a pressed ball is raised to 3.
				rectSprite.ZIndex = 2;

				Ball ball = new Ball(ballBackground, ballIcon, ballText, wordAudio, rectSprite, wordData.Category);

				//For a different moving speed, add between -250 and 500 milliseconds for variation
				var randomMovingMillis = RandomFactory.Next(-250, 500);
				// Each ball gets its own random interval, so the balls bounce out of step.
				ball.MovingMillis = StartSpeedMillis + randomMovingMillis;
				//Add to the correct list for the correct category
				if (ball.Category == _leftHoopText.GetText())
				{
					// Every category other than the left hoop's lands in the right list.
					BallsForLeftHoop.Add(ball);
				}
				else
				{
					BallsForRightHoop.Add(ball);
				}

				ball.AddBounceNoise(AudioManager, InitializeSfx("bounce"));

				_allBalls.Add(ball);
			}
		}

		/// <summary>
		/// Each category text spans the nameplate width minus 15 from x = 10, centred; text taller
		/// than 30 starts at y = 480, shorter at 495. All checkmarks begin hidden.
		/// </summary>
		private void PlaceHoops()
		{
			_leftHoop.Location = _leftHoopLocation;
			_rightHoop.Location = _rightHoopLocation;
			_leftNamePlate.Location = _leftNamePlateLocation;
			_rightNamePlate.Location = _rightNamePlateLocation;

			_leftHoopText.ChangeParentTo(_leftNamePlate);
			_leftHoopText.X = 10;
			_leftHoopText.Width = _leftNamePlate.Width - 15;
			_leftHoopText.TextAlignment = TextAlignment.Center;
			if (_leftHoopText.NaturalHeight > 30)
			{
				_leftHoopText.Y = 480;
			}
			else
			{
				_leftHoopText.Y = 495;
			}

			_rightHoopText.X = 10;
			_rightHoopText.ChangeParentTo(_rightNamePlate);
			_rightHoopText.Width = _rightNamePlate.Width - 15;
			_rightHoopText.TextAlignment = TextAlignment.Center;
			if (_rightHoopText.NaturalHeight > 30)
			{
				_rightHoopText.Y = 480;
			}
			else
			{
				_rightHoopText.Y = 495;
			}

			//Place all the green checkmarks with appropriate opacities
			for (int i = 0; i < _checkmarkLocations.Length; i++)
			{
				_rightCheckmarks[i].ChangeParentTo(_rightNamePlate);
				_rightCheckmarks[i].Location = _checkmarkLocations[i];
				_rightCheckmarks[i].Opacity = 0;
				_leftCheckmarks[i].ChangeParentTo(_leftNamePlate);
				_leftCheckmarks[i].Location = _checkmarkLocations[i];
				_leftCheckmarks[i].Opacity = 0;
			}
		}

		/// <summary>
		/// Ball i gets start point i and bounce path i, so both depend on the shuffled order.
		/// </summary>
		private void PlaceBalls()
		{
			for (int i = 0; i < _allBalls.Count; i++)
			{
				_allBalls[i].PlaceTextAndIcons();

				_allBalls[i].SetLocation(_initialBallPoints[i]);
				_allBalls[i].AddMovingPoints(GetMovingPoints(i, _allBalls[i].Size), _bounceEaseTypes);
			}
		}

		/// <summary>
		/// Get list of points for a ball to hit whenever it moves down
		/// Doesn't even matter if a ball starts on a "incorrect" hit because it gets
		/// a new set storing in the ball type anyways.
		/// This presumes the balls always start positions from left to right.
		/// </summary>
		/// <param name="i"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		private Point[] GetMovingPoints(int i, string size)
		{
			//Large balls must reach their lowest points before the others or they will be covered by the hoops

			//Only large balls and small balls (not normal sized balls) should change starting height

			int yCoordinate = LowestYForRegularBall;
			// Floor by size: normal 463, small 485, large 428; each path alternates a high point
			// with a floor point at this y.
			if (size == "small") yCoordinate = LowestYForSmallBall;
			else if (size == "large") yCoordinate = LowestYForLargeBall;

			//These are to the left/right of the hoop
			//And the first two points are the startting points
			switch (i)
			{
				// Index 0 is the only path that differs by size, a wider path for a large ball.
				case 0:
					//View left
					if (size == "large")
						return new[]
						{
							new Point(660, 175),
							new Point(610, yCoordinate),
							new Point(510, 175),
							new Point(660, yCoordinate)
						};
					//View Center
					return new[]
					{
						new Point(690, 175),
						new Point(650, yCoordinate),
						new Point(600, 175),
						new Point(650, yCoordinate)
					};
				// Index 1 bounces between x 425 and 625 over a 230 high point.
				case 1:
					//View Right
					return new[]
					{
						new Point(525, 230),
						new Point(575, yCoordinate),
						new Point(625, 230),
						new Point(575, yCoordinate),
						new Point(525,230),
						new Point(475,yCoordinate),
						new Point(425, 230),
						new Point(475, yCoordinate)
					};
				// Index 2 sweeps from x 525 left to 150 and back to 375.
				case 2:
					//Off view left
					return new[]
					{
						new Point(450, 170),
						new Point(525, yCoordinate),
						new Point(450, 170),
						new Point(375, yCoordinate),
						new Point(300, 170),
						new Point(225, yCoordinate),
						new Point(150, 170),
						new Point(225, yCoordinate),
						new Point(300, 170),
						new Point(375, yCoordinate)
					};
				// Index 3 bounces between x 175 and 375.
				case 3:
					//Off view right
					return new[]
					{
						new Point(175, 200),
						new Point(315, yCoordinate),
						new Point(375, 200),
						new Point(315, yCoordinate),
						new Point(275, 200),
						new Point(215, yCoordinate)
					};
				// Index 4 runs from x 250 down to 0 and back to 150.
				case 4:
					//Off screen left, maybe view depending on size
					return new[]
					{
						new Point(200, 155),
						new Point(250, yCoordinate),
						new Point(200, 155),
						new Point(150, yCoordinate),
						new Point(100, 155),
						new Point(50, yCoordinate),
						new Point(0, 155),
						new Point(50, yCoordinate),
						new Point(100, 155),
						new Point(150, yCoordinate)
					};
				// Index 5 makes a short bounce between x 75 and 125.
				case 5:
					//Off screen right, maybe view depending on size
					return new[]
					{
						new Point(75, 220),
						new Point(100, yCoordinate),
						new Point(125, 220),
						new Point(100, yCoordinate),
					};
				// Index 6 and above share one long path from x -10 across to 640 and back to 40.
				default:
					//Off screen, large enough to not think about it
					return new[]
					{
						new Point(-10, 250),
						new Point(40, yCoordinate),
						
						new Point(90, 250),
						new Point(140, yCoordinate),
						
						new Point(190, 250),
						new Point(240, yCoordinate),
						
						new Point(290, 250),
						new Point(340, yCoordinate),
						
						new Point(390, 250),
						new Point(440, yCoordinate),
						
						new Point(490, 250),
						new Point(540, yCoordinate),

						new Point(590, 250),
						new Point(640, yCoordinate),
						
						new Point(590, 250),
						new Point(540, yCoordinate),
						
						new Point(490, 250),
						new Point(440, yCoordinate),
						
						new Point(390, 250),
						new Point(340, yCoordinate),
						
						new Point(290, 250),
						new Point(240, yCoordinate),
						
						new Point(190, 250),
						new Point(140, yCoordinate),
						
						new Point(90, 250),
						new Point(40, yCoordinate)
					};
			}
		}
		#endregion
	}
}
