/*
 * Runs a drag-and-drop fill-in-the-blank game: the player drags one of three soccer balls carrying
 * candidate words into a blank in a sentence, and a goal or blocked video follows. Each [State]
 * method is a switch on StateManager.Interaction with one case per step, and
 * StateManager.GoToState hands control to another state. The flow is intro, slide-in, one modelled
 * question, the main answer loop, a redo loop over missed questions, and a trophy screen. Ball
 * drops go through HandleResponseToQuestion and MoveCompleted into GoToAnswerState, and the result
 * states return through GoToNextQuestion, which advances the shared _currentQuestionNum. The
 * instance fields carry questions, sprites, counters and mastery data between steps.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Static;

namespace SelvoVel.WordCup
{
	/// <summary>
	/// Activity that owns every sprite, video and audio clip of the game and keeps the question
	/// index, score counters and mastery flags across states and replays.
	/// </summary>
	[ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Staff)]
	[ProductFeature(Product.StickyNice)]
	public class WordCup : Activity
	{
		/// <summary>
		/// Built once in the constructor and used only in the intro to load the question list for
		/// the current media and data set.
		/// </summary>
		private readonly WordCupDataProvider _wordCupDataProvider;	
	
		private IGraphic _soccerInterfaceBackground;
		private IGraphic _rewardGraphic;
		/// <summary>
		/// White band behind the sentence; it is disposed and rebuilt for each question, and it is
		/// null until the slide-in state first creates it.
		/// </summary>
		private IRectangleSprite _sentenceBackground;
		
		private IVideo _introVideo;
		private IVideo _correctVideo; 
		private IVideo _incorrectVideo;

		/// <summary>
		/// Trophy voice clip chained with instruction index 25, chosen by score in the final state.
		/// </summary>
		private AudioSequence _rewardSequenceAudio;
		/// <summary>
		/// Instruction clips indexed by clip number minus one, so WCU_1 sits at index 0; slots 22,
		/// 24 and 29 hold null so that later clips keep their positions.
		/// </summary>
		private List<IAudio> _instructions;
		private IAudio _stadiumSfx;
		
		/// <summary>
		/// Full question list; index 0 is the modelled question on a first run, and scoring starts
		/// at index 1.
		/// </summary>
		private List<WordCupQuestion> Questions;
		/// <summary>
		/// Questions answered wrong in the main loop, replayed in the redo states and cleared on
		/// Play Again.
		/// </summary>
		private List<WordCupQuestion> MissedQuestions;
		
		private ScoreBoard _scoreboard;
		private WordCupQuestion _currentQuestion;
		private List<SoccerBall> _soccerBalls;
		/// <summary>
		/// Ball last pressed, set by the press handler and read by the drop, animation and reset
		/// code.
		/// </summary>
		private SoccerBall _soccerBallSelected;
		/// <summary>
		/// Where a dropped ball snaps back to if it misses the blank; X comes from the ball and Y
		/// is always SOCCERBALLPOINT.Y.
		/// </summary>
		private Point _selectedSoccerBallOriginalLocationPoint;
		/// <summary>
		/// Set by Play Again; while true, correct and incorrect answers add no booster bits.
		/// </summary>
		private bool _secondTimePlaying = false;
		
		private readonly Point ORIG = new Point(0,0);
		private readonly Point SENTENCEPOINT = new Point(40, 200);
		private readonly Point SOCCERBALLPOINT = new Point(42, 398);
		private readonly Point SCOREBOARDLOCATION = new Point(0,0);
		
		/// <summary>
		/// Clip numbers in this list are loaded as AudioType.L1, and all other clips as
		/// AudioType.Instruction.
		/// </summary>
		private List<int> _lOneAudios = new List<int>() {1, 12, 29, 33, 6};
	
		//The index of the question the player is currently trying to answer
		private int _currentQuestionNum = 0;
		//The total number of correct answers in the main loop
		private int _totalCorrect = 0;
		//How many times they have played through the loop
		private int _timesThrough = 0;
		/// <summary>
		/// Built lazily in the answer state and reset to null on Play Again; missed targets are
		/// flipped to false in the redo state.
		/// </summary>
		private Dictionary<string, bool> _masteryScoresData = null;
		
		/// <summary>
		/// Spacing value passed to question Setup when balls are laid out.
		/// </summary>
		private const double BALLBUFFER = 88; //88 scored the least amount of collisions
		//How many soccer balls will be displayed on the playfield
		private const double NUMBEROFSOCCERBALLS = 3;
		
		//Where the ball should be placed in the book
		private const double SOCCER_BALL_SCORE_X = 400;
		/// <summary>
		/// Landing point for the ball's flight after a drop; the ball is centered on it by
		/// subtracting half its size.
		/// </summary>
		private const double SOCCER_BALL_SCORE_Y = 275;
		
		//Used to compare divide by zero errors for if the sentence just has a target, a blank, and punctuation ex: " {He is...} "
		private const double BLANK_BUFFER = 44; //44 is the length of one character
		
		//The time it takes to fade in soccer balls and the sentance
		private const int FADE_TIME = 400;
		
		//The time before the user times out
		private const int TIMEOUT_TIME = 25000;
		//The time before the user hears the repeat instruction during modelling
		private const int MODELLING_TIMEOUT_TIME = 10000;
		
		//States
		private const int INTRO_STATE = 1;
		/// <summary>
		/// The state numbers are the keys GoToNextQuestion and GoToAnswerState compare against, and
		/// ANSWER_STATE through CORRECT_ANSWER_STATE are range-checked as the main loop.
		/// </summary>
		private const int MODELLING_STATE = 2;
		private const int MODELLING_CORRECT_STATE = 3;
		private const int ANSWER_STATE = 5;
		private const int INCORRECT_ANSWER_STATE = 7;
		private const int CORRECT_ANSWER_STATE = 8;
		private const int REDO_ANSWER_STATE = 9;
		private const int REDO_INCORRECT_ANSWER_STATE = 11;
		private const int REDO_CORRECT_ANSWER_STATE = 12;
		private const int LETS_GO_STATE = 13;
		/// <summary>
		/// Entered from the intro and from Play Again; it animates the first question onto the
		/// screen.
		/// </summary>
		private const int SLIDE_PIECES_STATE = 100;
		
		/// <summary>
		/// Flight duration is distance divided by this speed, so a 378 px flight takes about 315
		/// ms.
		/// </summary>
		private const double BALL_SLIDE_VELOCITY = 1.2; //pixels per millesecond
	
	
		public WordCup(ActivityDependencies dependencies) : base(dependencies)
		{
			// The data provider wraps the dynamic data provider from the dependencies and is the
			// only source of questions.
			_wordCupDataProvider = new WordCupDataProvider(dependencies.DynamicDataProvider);
		}
		
		
		protected List<SoccerBall> SoccerBalls
		{
			get { return _soccerBalls; }
		}
		
		protected IRectangleSprite SentenceBackground
		{
			get	{ return _sentenceBackground; }
		}
		
		protected WordCupQuestion CurrentQuestion
		{
			get	{ return _currentQuestion; }
		}
		
		protected IGraphic RewardGraphic
		{
			get	{ return _rewardGraphic; }
		}
		
		
		#region Tutorial
		
		/*
		 * Activity intro
		 * State: 1
		 */
		[State(INTRO_STATE)]
		public void State1()
		{
			// Intro: load assets, play the intro video while the balls are built, start the
			// stadium sound, then hand off to the slide-in state.
			switch (StateManager.Interaction)
			{
				// Questions, the scoreboard and every instruction clip are loaded here so that
				// later states can index _instructions freely.
				case 0:
					//Initialize the questions
					Questions = _wordCupDataProvider.GetQuestionsForDataset(Factory.TextFactory, Factory.AudioFactory, MediaSet, DataSet);
					
					MissedQuestions = new List<WordCupQuestion>();
					InitializeSoccerInterface();
					InitializeScoreBoardInterface();
					
					_introVideo = InitializeVideo("Intro", null, true);
					
					//Initialize the instructions
					_instructions = new List<IAudio>();
					
					// Loads clips 1 to 34 into list slots 0 to 33 in order; the null slots keep
					// every later clip at the index of its number minus one.
					for(int i = 1; i <= 34; i++)
					{						
						if(i == 23 || i == 25 || i == 30)
							_instructions.Add(null);
						else
							_instructions.Add(InitializeAudio("WCU_" + i + "_vinny", _lOneAudios.Contains(i) ? AudioType.L1 : AudioType.Instruction, AudioRequirement.Required, true));	
					}
					
					_stadiumSfx = InitializeAudio("WCU_BG_sfx", AudioType.Sfx, AudioRequirement.Required, true);	
					
					break;
					
				// Balls must exist before the slide-in state, which lays out the first question
				// onto them.
				case 1:
					_introVideo.Location = ORIG;
					_introVideo.ZIndex = 99;
					StateManager.WaitFor(_introVideo.Play());
					
					SetupSoccerBalls();
					break;

				// The stadium sound starts here, under the fading intro, and is not stopped
				// anywhere in this class.
				case 2:
					if(_introVideo != null)
						StateManager.WaitFor(_introVideo.FadeOut(1500, 0));
						
					AudioManager.PlaySfx(_stadiumSfx, .7f, true, false);
					
					ShowSoccerInterface();
					break;
					
				// The intro video is moved off screen and disposed once its fade is done, and then
				// the first question slides in.
				case 3:
					_introVideo.Location = SpriteConstants.OffscreenLocation;
					_introVideo.Dispose();
					_introVideo = null;
					
					StateManager.GoToState(SLIDE_PIECES_STATE);
					break;
					
				case 5:
					StateManager.GoToState(MODELLING_STATE);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
			
		}
		
		
	
		/*
		 * Modelling the wrong answer
		 * State 2
		 */
		[State(MODELLING_STATE)]
		public void State2()
		{
			// Modelling: voice clips walk the player through the first question; only a drop
			// leaves this state, and GoToAnswerState sends any drop to MODELLING_CORRECT_STATE
			// whether it was right or not.
			switch (StateManager.Interaction)
			{
				// Only handlers are attached here; they fire when the sentence audio plays in the
				// later step that plays the sentence.
				case 0: //Highlight the sentance bar while the sentance audio is playing
					IAudio sBActive = _currentQuestion.SentenceWithBlankAudio;
					sBActive.Started += delegate(object s, AudioEventArgs e) {
						_currentQuestion.SentenceWithBlank.Highlight();
					};
					
					break;
					
				case 1: //Unhighlight the sentance bar after the sentance audio has finished
					IAudio sBInactive = _currentQuestion.SentenceWithBlankAudio;
					sBInactive.Stopped += delegate(object s, AudioEventArgs e) {
						_currentQuestion.SentenceWithBlank.Unhighlight();
					};
					
					break;
					
				case 2:
					StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instructions[0], _instructions[28], _instructions[33]), false));
					break;
					
				case 3:
					StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_currentQuestion.SentenceWithBlankAudio, _instructions[1]), false));
					break;
					
				// The target ball stays highlighted from here until the step that re-enables
				// input.
				case 4:
					StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_currentQuestion.TargetAudio, _instructions[2]), false));
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						if(soccerBall.IsTarget)
						{
							soccerBall.Highlight();
							break;
						}
					}
					
					break;
				
				case 5:					
					StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[30], _currentQuestion.TargetAudio, _instructions[31]), false));
					break;
					
				// Input is enabled with the shorter modelling timeout.
				case 6:
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						if(soccerBall.IsTarget)
						{
							soccerBall.Unhighlight();
							break;
						}
					}
					
					EnableUserInput(MODELLING_TIMEOUT_TIME, true);
					_currentQuestion.EnableSoccerBalls(_soccerBalls, false);
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Modelling the correct answer
		 * State 3
		 */
		[State(MODELLING_CORRECT_STATE)]
		public void State3()
		{
			// Modelling result: plays the goal video and the target's definition, flashes the
			// other balls, then advances to the main loop.
			switch (StateManager.Interaction)
			{
				// Stops any flashing left from modelling, and locks balls and input before the
				// video plays.
				case 0:
					//Stop flashing the soccer balls
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						soccerBall.StopFlashing();
					}
					
					//Load the video right away
					_correctVideo = InitializeVideo("Goal", null, true);
					
					_currentQuestion.DisableSoccerBalls(_soccerBalls);
					DisableUserInput(true);
					
					break;
					
				case 1:
					ShowCorrectAnimation();
					
					StateManager.WaitFor(_correctVideo.Play());
					break;
					
				// Empty step left between starting the video and disposing it.
				case 2:
					break;
					
				case 3:
					_correctVideo.Visible = false;
					_correctVideo.Dispose();
					_correctVideo = null;
					
					break;
					
				case 4:
					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetDefinitionAudio, false));
					break;
					
				case 5:
					StateManager.WaitFor(AudioManager.Play(_instructions[3], false));
					
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						if(!soccerBall.IsTarget)
							soccerBall.StartFlashing();
					}
					
					break;
					
				// GoToNextQuestion from this state always goes to ANSWER_STATE, with
				// _currentQuestionNum now 1.
				case 6:
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						if(!soccerBall.IsTarget)
							soccerBall.StopFlashing();
					}
					
					GoToNextQuestion(StateManager.State);

					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Main Answer State
		 * State 5
		 */
		[State(ANSWER_STATE)]
		public void State5()
		{
			// Main loop question: fade out the old question, set up the next, fade in balls, band
			// and sentence, play instructions, then wait for a drop.
			switch (StateManager.Interaction)
			{
				// The old question's band and sprites fade out before the index is used to swap in
				// the next one.
				case 0:
					if(_sentenceBackground != null)
						StateManager.WaitFor(_sentenceBackground.FadeOut(FADE_TIME));
						
					_currentQuestion.FadeOut(FADE_TIME, _soccerBalls);
					break;
					
				// The new sentence is laid out 800 px left of SENTENCEPOINT (x = -760) so it stays
				// off screen until the fade-in step moves it into place.
				case 1:
					if(_sentenceBackground != null)
						_sentenceBackground.Dispose();
					
					_currentQuestion = Questions[_currentQuestionNum];
					
					StateManager.WaitFor(_currentQuestion.Setup(SENTENCEPOINT.AddX(-800), SOCCERBALLPOINT, _soccerBalls, BALLBUFFER, RandomFactory)); 
					break;
					
				case 2:
					_currentQuestion.FadeInSoccerBalls(FADE_TIME, _soccerBalls);
					break;
					
				// The band spans the full 800 px width and pads the sentence rectangle by 8 px
				// above and below, hence the -8 and +16.
				case 3:
					if(_sentenceBackground != null)
						_sentenceBackground.Dispose();
					
					Rect blankRect = _currentQuestion.GetSentenceRect();
					_sentenceBackground = InitializeRectangleSprite();
					_sentenceBackground.Location = new Point(0, blankRect.Y - 8);
					_sentenceBackground.Width = 800;
					_sentenceBackground.Height = blankRect.Height + 16;
					_sentenceBackground.SetColor(Colors.White);
					_sentenceBackground.Opacity = 0;
					break;
					
				// Raises opacity by 0.02 and repeats this step until it reaches 0.3, which takes
				// about fifteen passes from 0.
				case 4:
					if(_sentenceBackground.Opacity < .3)
					{
						_sentenceBackground.Opacity += .02;
						StateManager.RepeatInteraction();
					}
					
					break;
					
				// Opacity is zeroed and the sentence moved into place before the fade so it does
				// not flash at full strength.
				case 5:
					_currentQuestion.SentenceWithBlank.Opacity = 0;
					_currentQuestion.SentenceWithBlank.Location = SENTENCEPOINT;
					_currentQuestion.FadeInSentence(FADE_TIME);
					break;
					
				// Entering the answer loop is the first point where mastery data is needed, and it
				// is built again after Play Again clears it.
				case 6:
					if(_masteryScoresData == null) //In this case, _masteryScoresData is initialized to null, and then this if statement is used to set it to the master scores data
					{
						_masteryScoresData = GetSkills();
					}
					
					// Only question indices 0 and 1 get the spoken lead-in; in this flow the first
					// answered question is index 1. A first run plays three clips, a replay plays
					// one.
					if(_currentQuestionNum < 2)
					{
						if(_timesThrough == 0)
							StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instructions[4], _instructions[5], _instructions[6]), false));
						else
							StateManager.WaitFor(AudioManager.Play(_instructions[4], false));
					}
					
					break;
					
				case 7:
					StateManager.WaitFor(Delay(500, true));
					break;
					
				// Sets the instruction clip to repeat and arms the timeout; the state then waits
				// for a ball drop.
				case 8:
					EnableUserInput(TIMEOUT_TIME);
					_currentQuestion.EnableSoccerBalls(_soccerBalls, true);
					
					AudioManager.SetLastInstruction(_instructions[5]);
					
					break;
				
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Incorrect Answer
		 * State 7
		 */
		[State(INCORRECT_ANSWER_STATE)]
		public void State7()
		{
			// Main loop wrong answer: record the miss, show the blocked video, mark the
			// scoreboard, then replay the target word and its definition before moving on.
			switch (StateManager.Interaction)
			{
				case 0:
					//Load the video right away
					_incorrectVideo = InitializeVideo("Blocked", null, true);
					
					// The question is queued for the redo loop at once, before any video plays.
					MissedQuestions.Add(_currentQuestion);
					
					break;
					
				case 1:
					_currentQuestion.AnsweredIncorrectly = true;
					break;
					
				case 2:
					if(!_secondTimePlaying)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Red);
					}
					
					ShowIncorrectAnimation();
					
					StateManager.WaitFor(_incorrectVideo.Play());
					break;
					
				// Scoreboard slots start at 0 while main-loop questions start at index 1, so
				// question 1 marks slot 0.
				case 3:
					_incorrectVideo.Visible = false;
					_incorrectVideo.Dispose();
					_incorrectVideo = null;
					
					_scoreboard.Score(_currentQuestionNum - 1, false);
					
					break;
					
				case 4:
					StateManager.WaitFor(AudioManager.Play(_instructions[12], false));
					break;
					
				// The target point is the ball's recorded spot plus half its size, which is the
				// center of where the ball sat.
				case 5: //Gray the selected soccer ball text and move it to the center of the blank
					_soccerBallSelected.BallText.Gray();
					Point moveToPoint = new Point(_selectedSoccerBallOriginalLocationPoint.X + _soccerBallSelected.Ball.Width / 2, _selectedSoccerBallOriginalLocationPoint.Y + _soccerBallSelected.Ball.Height / 2);
					StateManager.WaitFor(_soccerBallSelected.TextBar.MoveTo(moveToPoint, 500, EaseType.EaseOut));
					StateManager.WaitFor(_soccerBallSelected.BallText.MoveTo(moveToPoint, 500, EaseType.EaseOut));
					break;
					
				case 6:
					break;
					
				case 7:
					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetAudio, false));
					//Highlight the target soccer ball and the area it fell into
					AddEmphasisToCorrectAnswer();
					break;
					
				case 8:
					StateManager.WaitFor(AudioManager.Play(_instructions[8], false));
					break;
					
				case 9:
					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetDefinitionAudio, false));
					break;
					
				case 10:
					StateManager.WaitFor(AudioManager.Play(_instructions[10], false));
					break;
					
				// Restores all balls before the next question; the index then advances and decides
				// between another question, the redo loop or the end.
				case 11:
					ResetSoccerBalls();
					
					GoToNextQuestion(StateManager.State);
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
	
		
		/*
		 * Correct Answer
		 * State 8
		 */
		[State(CORRECT_ANSWER_STATE)]
		public void State8()
		{
			// Main loop right answer: play the goal video, add a booster bit on a first run, mark
			// the scoreboard, count the correct answer and advance.
			switch (StateManager.Interaction)
			{
				case 0: //Load the video
					DisableUserInput(true);
					_correctVideo = InitializeVideo("Goal", null, true);
					
					break;
					
				case 1: //Gray the other soccer balls
					_currentQuestion.DisableSoccerBalls(_soccerBalls);
					break;
					
				case 2:
					ShowCorrectAnimation();
					
					StateManager.WaitFor(_correctVideo.Play());
					
					if(!_secondTimePlaying)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Blue);
					}
					
					break;
					
				case 3: //Update the scoreboard
					_scoreboard.Score(_currentQuestionNum - 1, true);
					break;
					
				case 4:
					_correctVideo.Visible = false;
					_correctVideo.Dispose();
					_correctVideo = null;
					
					break;
					
				// _totalCorrect feeds the trophy choice in the final state and is only raised
				// here, never in the redo loop.
				case 5:
					_totalCorrect++;
					GoToNextQuestion(StateManager.State);
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Review Modelling Slides
		 * State 9
		 */
		[State(REDO_ANSWER_STATE)]
		public void State9()
		{
			// Redo loop question: shows each missed question again with its redo sentence and
			// waits for a drop; it is entered at interaction 0 once, and at interaction 1 for each
			// later missed question.
			switch (StateManager.Interaction)
			{
				// Runs once per redo pass: flags each missed target false in the mastery data,
				// plays the lead-in and resets the index so it counts through MissedQuestions.
				case 0:
					DisableUserInput(true);
					
					//Mark the missed questions in the mastery data
					foreach(WordCupQuestion question in MissedQuestions)
					{
						// The indexer adds the key if it is missing, so a missed question whose
						// target matches the first question's target is added here even though
						// GetSkills skipped it.
						_masteryScoresData["wba_" + question.Target.GetText().ToLower()] = false;
					}
					
					_currentQuestion.DisableSoccerBalls(_soccerBalls);
					
					StateManager.WaitFor(AudioManager.Play(_instructions[11], false));
					
					_currentQuestionNum = 0;
					
					if(_sentenceBackground != null)
						StateManager.WaitFor(_sentenceBackground.FadeOut(FADE_TIME));
						
					_currentQuestion.FadeOut(FADE_TIME, _soccerBalls);
					break;
					
				// From here on _currentQuestionNum indexes MissedQuestions, not Questions.
				case 1:
					if(_sentenceBackground != null)
						_sentenceBackground.Dispose();
					
					_currentQuestion = MissedQuestions[_currentQuestionNum];
					
					StateManager.WaitFor(_currentQuestion.Setup(SENTENCEPOINT.AddX(-800), SOCCERBALLPOINT, _soccerBalls, BALLBUFFER, RandomFactory));
					break;
					
				case 2:
					_currentQuestion.FadeInSoccerBalls(FADE_TIME, _soccerBalls);
					break;
					
				case 3:
					Rect blankRect = _currentQuestion.GetSentenceRect();
					_sentenceBackground = InitializeRectangleSprite();
					_sentenceBackground.Location = new Point(0, blankRect.Y - 8);
					_sentenceBackground.Width = 800;
					_sentenceBackground.Height = blankRect.Height + 16;
					_sentenceBackground.SetColor(Colors.White);
					_sentenceBackground.Opacity = 0;
					break;
					
				case 4:
					if(_sentenceBackground.Opacity < .3)
					{
						_sentenceBackground.Opacity += .02;
						StateManager.RepeatInteraction();
					}
					
					break;
					
				// The redo loop shows RedoSentence instead of SentenceWithBlank.
				case 5:
					_currentQuestion.RedoSentence.Opacity = 0;
					_currentQuestion.RedoSentence.Location = SENTENCEPOINT;
					_currentQuestion.FadeInSentence(FADE_TIME);
					break;
					
				case 6:
					StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[5], _instructions[33], _currentQuestion.SentenceWithBlankAudio), false));
					break;
					
				// The extra clip plays only for the first missed question; while it plays,
				// AudioManager_AudioStarted highlights the Listen button.
				case 7:
					NavBar.LegacyShow(false, false);
					
					if(_currentQuestionNum < 1)
						StateManager.WaitFor(AudioManager.Play(_instructions[32], false));
					
					AudioManager.SetLastInstruction(InitializeAudioSequence(_instructions[5], _instructions[32]));

					break;
					
				// Input is enabled directly here, and the timeout is started, rather than through
				// EnableUserInput.
				case 8:
					UserInput.Enable();
					TimeOutManager.Start(TIMEOUT_TIME);
					
					_currentQuestion.EnableSoccerBalls(_soccerBalls, true);
					
					break;
				
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Review the incorrect answer
		 * State 11
		 */
		[State(REDO_INCORRECT_ANSWER_STATE)]
		public void State11()
		{
			// Redo wrong answer: plays the blocked video, grays and recenters the chosen word,
			// highlights the target, then makes the player try again; no step here advances the
			// question.
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					
					_incorrectVideo = InitializeVideo("Blocked", null, true); //Load the video right away
					
					break;
					
				case 1: //Gray the other soccer balls
					_currentQuestion.DisableSoccerBalls(_soccerBalls);
					break;
					
				case 2: //Play the incorrect animation
					ShowIncorrectAnimation();
					
					StateManager.WaitFor(_incorrectVideo.Play());
					break;
					
				case 3:
					_incorrectVideo.Visible = false;
					_incorrectVideo.Dispose();
					_incorrectVideo = null;
					
					break;
					
				case 4:
					StateManager.WaitFor(AudioManager.Play(_instructions[12], false));
					break;
					
				case 5: //Load the selected soccer ball with gray text and a gray bar
					_soccerBallSelected.BallText.Gray();
					break;
					
				// Same centering as the main-loop miss: the ball's recorded spot plus half its
				// width and height.
				case 6: //Move the selected ball to the center of the blank
					Point moveToPoint = new Point(_selectedSoccerBallOriginalLocationPoint.X + _soccerBallSelected.Ball.Width / 2, _selectedSoccerBallOriginalLocationPoint.Y + _soccerBallSelected.Ball.Height / 2);
					StateManager.WaitFor(_soccerBallSelected.TextBar.MoveTo(moveToPoint, 500, EaseType.EaseOut));
					StateManager.WaitFor(_soccerBallSelected.BallText.MoveTo(moveToPoint, 500, EaseType.EaseOut));
					break;
					
				case 7: //Display the gray area
					AddEmphasisToCorrectAnswer();
					break;
					
				case 8:
					StateManager.WaitFor(AudioManager.Play(_currentQuestion.TargetAudio, false));
					break;
					
				case 9:
					StateManager.WaitFor(AudioManager.Play(_instructions[8], false));
					break;
					
				// The target ball flashes until it is pressed or the correct state clears it.
				case 10: //Heard the right answer, now gotta hear the right answer in the word bank
					StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[13], false));
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						if(soccerBall.IsTarget) 
						{
							soccerBall.StartFlashing();
						}
					}
				
					break;
					
				// A new drop goes through GoToAnswerState again from this state, which keeps the
				// player in the redo correct or redo incorrect states.
				case 11:
					EnableUserInput(TIMEOUT_TIME);
					_currentQuestion.EnableSoccerBalls(_soccerBalls, false);
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Review the correct answer
		 * State 12
		 */
		[State(REDO_CORRECT_ANSWER_STATE)]
		public void State12()
		{
			// Redo right answer: stops flashing, hides the other balls, plays the goal video,
			// restores the balls and advances through the missed list.
			switch (StateManager.Interaction)
			{
				case 0:
					//Stop flashing the soccer balls
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						soccerBall.StopFlashing();
					}
					
					//Load the video right away
					_correctVideo = InitializeVideo("Goal", null, true);
					
					DisableUserInput(true);
					
					break;
					
				case 1:
					_currentQuestion.DisableSoccerBalls(_soccerBalls);
					
					//Hide the other soccer balls
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						if(!soccerBall.IsTarget) 
						{
							soccerBall.Hide();
						}
					}
					
					break;
					
				case 2:
					ShowCorrectAnimation();
					
					StateManager.WaitFor(_correctVideo.Play());
					
					break;
					
				case 3:
					_correctVideo.Visible = false;
					_correctVideo.Dispose();
					_correctVideo = null;
					
					break;
					
				// GoToNextQuestion from here reopens the redo state at interaction 1 while missed
				// questions remain, and otherwise goes to the final state.
				case 4:
					ResetSoccerBalls();
					_currentQuestion.Hide(_soccerBalls);
					
					GoToNextQuestion(StateManager.State);
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		
		
		/*
		 * Done with main loop
		 * State 13
		 */
		[State(LETS_GO_STATE)]
		public void State13()
		{
			// Final screen: picks a trophy from _totalCorrect, hides the game, plays the result
			// audio, then offers Menu and Play Again.
			switch (StateManager.Interaction)
			{
				case 0:
					break;
					
				// Five or more correct skips the lower-trophy steps and jumps to the first-place
				// step at 10.
				case 1:
					if(_totalCorrect >= 5)
					{
						StateManager.GoToInteraction(10);
					}
					
					break;
					
				// Score bands: 0 gives no trophy, 1 to 3 third place, and 4 second place (5 or
				// more has already jumped away).
				case 2: //Load the reward graphic and audio
					if(_totalCorrect == 0)
					{
						_rewardGraphic = InitializeGraphic("WC_TrophiesNone");
						_rewardSequenceAudio = InitializeAudioSequence(InitializeAudio("WCU_notrophies_vinny", AudioType.Instruction, AudioRequirement.Required, true), _instructions[25]);
					}
					else if(_totalCorrect <= 3)
					{
						_rewardSequenceAudio = InitializeAudioSequence(InitializeAudio("WCU_bronze_vinny", AudioType.Instruction, AudioRequirement.Required, true), _instructions[25]);
						_rewardGraphic = InitializeGraphic("WC_Trophies3rdplace");
					}
					else
					{
						_rewardSequenceAudio = InitializeAudioSequence(InitializeAudio("WCU_silver_vinny", AudioType.Instruction, AudioRequirement.Required, true), _instructions[25]);
						_rewardGraphic = InitializeGraphic("WC_Trophies2ndplace");
					}
					
					break;
					
				case 3:
					_rewardGraphic.Location = ORIG;
					_currentQuestion.Hide(_soccerBalls);
					
					HideSoccerInterface();
					HideScoreBoardInterface();

					StateManager.WaitFor(AudioManager.Play(_rewardSequenceAudio, false));
					break;
					
				// After the lower-trophy audio, jumps past the first-place steps to the shared
				// button step.
				case 4:
					StateManager.GoToInteraction(13);
					break;
					
				case 10:
					_rewardGraphic = InitializeGraphic("WC_Trophies1stplace");
					break;
					
				case 11:
					_currentQuestion.Hide(_soccerBalls);
					
					HideSoccerInterface();
					HideScoreBoardInterface();
					
					_rewardGraphic.Location = ORIG;
					break;
					
				case 12:
					StateManager.WaitFor(AudioManager.Play(_instructions[21], false));
					break;
					
				// The Started and Stopped handlers are attached only on the first run, because the
				// instruction clips are kept across replays and attaching again would add
				// duplicate handlers.
				case 13:
					NavBar.EnableButton(NavBarButton.PlayAgain, false);
					
					//Emphasize the menu and play again buttons when the instructions are playing
					if(_timesThrough == 0)
					{
						_instructions[26].Started += delegate(object s, AudioEventArgs e) { 
							NavBar.Highlight(NavBarButton.Menu);
						};
						
						_instructions[26].Stopped += delegate(object s, AudioEventArgs e) { 
							NavBar.Unhighlight(NavBarButton.Menu);
						};
						
						_instructions[27].Started += delegate(object s, AudioEventArgs e) { 
							NavBar.Highlight(NavBarButton.PlayAgain);
						};
						
						_instructions[27].Stopped += delegate(object s, AudioEventArgs e) { 
							NavBar.Unhighlight(NavBarButton.PlayAgain);
						};
						
						_instructions[23].Started += delegate(object s, AudioEventArgs e) { 
							NavBar.Highlight(NavBarButton.PlayAgain);
						};
						
						_instructions[23].Stopped += delegate(object s, AudioEventArgs e) { 
							NavBar.Unhighlight(NavBarButton.PlayAgain);
						};
					}
					
					// On replays, only clip index 23 plays and the Menu button is enabled.
					// The first run plays indices 26 and 27 and enables Menu.
					if(_timesThrough >= 1)
					{
						NavBar.EnableButton(NavBarButton.Menu, false);
						
						StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[23]), false));
					}
					else
					{
						NavBar.EnableButton(NavBarButton.Menu, false);
						
						StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[26], _instructions[27]), false));
					}
					
					EnableUserInput(TIMEOUT_TIME);
					break;
									
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		#endregion
		
		
		
		/*
		 * Slide Pieces 
		 * State 100
		 */
		[State(SLIDE_PIECES_STATE)]
		public void State100()
		{
			// Slide-in: sets up the current question, moves balls, scoreboard, band and sentence
			// off screen, slides them back over one second, then routes to modelling or the main
			// loop.
			switch (StateManager.Interaction)
			{
				// Setup uses SENTENCEPOINT directly here; the 800 px shift is applied by hand in
				// the next step.
				case 0:
					ShowSoccerInterface();
		
					_currentQuestion = Questions[_currentQuestionNum];
				
					//Initialize sprites for first question
					StateManager.WaitFor(_currentQuestion.Setup(SENTENCEPOINT, SOCCERBALLPOINT, _soccerBalls, BALLBUFFER, RandomFactory));
					break;
					
				// Scoreboard shifts 300 px left, sentence 800 px left and balls 300 px down, so
				// the next steps can slide each back to where it started.
				case 1:
					ShowScoreBoardInterface();
					_scoreboard.ScoreBoardGraphic.Location = new Point(_scoreboard.ScoreBoardGraphic.Location.X - 300, _scoreboard.ScoreBoardGraphic.Location.Y);
					
					
					
					_currentQuestion.Show(_soccerBalls);
					
					_currentQuestion.SentenceWithBlank.Location = new Point(_currentQuestion.SentenceWithBlank.X - 800, _currentQuestion.SentenceWithBlank.Y);
				
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						soccerBall.Location = new Point(soccerBall.Location.X, soccerBall.Location.Y + 300);
						soccerBall.Ball.Visible = true;
						soccerBall.Ball.Opacity = 1;
					}
				
					break;
				
				case 2:
					foreach(SoccerBall soccerBall in _soccerBalls)
					{
						StateManager.WaitFor(soccerBall.Ball.SlideTo(new Point(soccerBall.Location.X, soccerBall.Location.Y - 300), 1000)); 
					}
					
					StateManager.WaitFor(_scoreboard.ScoreBoardGraphic.SlideTo(new Point(_scoreboard.ScoreBoardGraphic.Location.X + 300, _scoreboard.ScoreBoardGraphic.Location.Y), 1000));
					
					break;
					
				// The band starts 800 px left at 0.3 opacity, the same end value the answer state
				// fades up to.
				case 3:
					Rect blankRect = _currentQuestion.GetSentenceRect();
					_sentenceBackground = InitializeRectangleSprite();
					_sentenceBackground.Location = new Point(-800, blankRect.Y - 8);
					_sentenceBackground.Width = 800;
					_sentenceBackground.Height = blankRect.Height + 16;
					_sentenceBackground.SetColor(Colors.White);
					_sentenceBackground.Opacity = .3;
					break;
					
				case 4:
					StateManager.WaitFor(_sentenceBackground.SlideTo(new Point(_sentenceBackground.Location.X + 800, _sentenceBackground.Location.Y), 1000));

					_currentQuestion.SentenceWithBlank.Opacity = 0;
					break;
					
				// The sentence moves back by the same 800 px it was shifted, then fades in.
				case 5:
					_currentQuestion.SentenceWithBlank.Location = new Point(_currentQuestion.SentenceWithBlank.Location.X + 800, _currentQuestion.SentenceWithBlank.Location.Y);
					StateManager.WaitFor(_currentQuestion.SentenceWithBlank.FadeIn(1000));
					break;
					
				case 6:
					NavBar.LegacyShow(false, false);
					
					StateManager.WaitFor(Delay(500, true));
					break;
					
				// Index 0 means a first run and goes to modelling; after Play Again the index is
				// 1, and the main loop is entered at interaction 6, skipping the steps that would
				// set the question up again.
				case 7:
					if(_currentQuestionNum <= 0)
						StateManager.GoToState(MODELLING_STATE);
					else
						StateManager.GoToState(ANSWER_STATE, 6); //Go to the regular main loop
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		#region Helper Functions
		
		//This is copied from RedoQuestionsActivity
		private Dictionary<string, bool> GetSkills()
		{
			// Builds a "wba_" + lowercase target key set to true for each question whose target
			// differs from the first question's target; an empty list throws at Questions[0], and
			// a repeated target other than the first throws on Add.
			Dictionary<string, bool> theDictionary = new Dictionary<string, bool>(Questions.Count);
			
			string compareTarget = Questions[0].Target.GetText().ToLower();
			string thisTarget = "";
			foreach(WordCupQuestion question in Questions)
			{
				thisTarget = question.Target.GetText().ToLower();
				if(thisTarget != compareTarget)
				{
					theDictionary.Add("wba_" + thisTarget, true);
				}
			}
			
			return theDictionary;
		}
		
		/// <summary>
		/// Highlights every part of the target ball and grays every part of the other balls, so the
		/// player sees which word fit the blank.
		/// </summary>
		public void AddEmphasisToCorrectAnswer()
		{
			foreach(SoccerBall soccerBall in _soccerBalls)
			{
				if(soccerBall.IsTarget)
				{
					soccerBall.Ball.Highlight();
					soccerBall.BallText.Highlight();
					soccerBall.TextBar.Highlight();
				}
				else
				{
					soccerBall.Ball.Gray();
					soccerBall.BallText.Gray();
					soccerBall.TextBar.Gray();
				}
			}
		}
		
		
		/// <summary>
		/// Undoes AddEmphasisToCorrectAnswer and lowercases each ball's text, which removes any
		/// capital added when the word was dropped at a sentence start.
		/// </summary>
		public void ResetSoccerBalls()
		{
			foreach(SoccerBall soccerBall in _soccerBalls)
			{
				//Make the text on the ball lowercase
				soccerBall.BallText.SetText(soccerBall.BallText.GetText().ToLower());
				
				if(soccerBall.IsTarget)
				{
					soccerBall.Ball.Unhighlight();
					soccerBall.BallText.Unhighlight();
					soccerBall.TextBar.Unhighlight();
				}
				else
				{
					soccerBall.Ball.Ungray();
					soccerBall.BallText.Ungray();
					soccerBall.TextBar.Ungray();
				}
			}
		}
		
		
		/// <summary>
		/// The background starts hidden and is shown by ShowSoccerInterface during the intro.
		/// </summary>
		public void InitializeSoccerInterface()
		{
			_soccerInterfaceBackground = base.InitializeGraphic("Background");
			_soccerInterfaceBackground.Visible = false;
			_soccerInterfaceBackground.Location = ORIG;
		}
		
		
		public void InitializeScoreBoardInterface()
		{
			// Builds the scoreboard from four graphic names in the media set.
			_scoreboard = new ScoreBoard(Factory.GraphicFactory, MediaSet, "Scoreboard_correct_light", "Scoreboard_incorrect_light", "Scoreboard", "Scoreboard_neutral_light");
			
			// The download is registered with the current step's WaitFor, so this must be called
			// from inside a state step; here that is the intro's first step.
			StateManager.WaitFor(_scoreboard.Download());
			_scoreboard.Setup(SCOREBOARDLOCATION);
		}
		
		
		/// <summary>
		/// Creates three ball sprites and wires their press handlers; it runs in the intro before
		/// any question setup uses _soccerBalls.
		/// </summary>
		private void SetupSoccerBalls()
		{
			_soccerBalls = new List<SoccerBall>();
				
			for(int i = 0; i < NUMBEROFSOCCERBALLS; i++)
			{
				//Create an empty soccer ball
				SoccerBall theSoccerBall = new SoccerBall(base.InitializeGraphic("SoccerBallpng"), base.InitializeGraphic("YellowBar"));
				
				// Stores the wrapper on its graphic so the shared press handler can get from the
				// sender back to the SoccerBall.
				theSoccerBall.Ball.Vars["soccerBallRef"] = theSoccerBall;
				
				//Select behavior
				theSoccerBall.Ball.PressBegan += delegate(object sender, PressEventArgs e) { 
					SoccerBall selectedBall = (SoccerBall)((IGraphic)sender).Vars["soccerBallRef"];
					
					_soccerBallSelected = selectedBall; 
					// Y is pinned to the ball row rather than read from the ball, so the snap-back
					// point is always on the ball row.
					_selectedSoccerBallOriginalLocationPoint = new Point(selectedBall.Location.X, SOCCERBALLPOINT.Y); 
					selectedBall.StopFlashing();
				};
				
				//Show the answer & deselect behavior
				theSoccerBall.Ball.Dragging.IsEnabled = true;
				// Each release, whatever state is active, goes to HandleResponseToQuestion with
				// the release point.
				theSoccerBall.Ball.PressEnded += delegate(object sender, PressEventArgs e) { HandleResponseToQuestion(e.Point); };
	
				_soccerBalls.Add(theSoccerBall); //Adding this to master list of sprites for deallocation
			}
		}
		
		
		
		/// <summary>
		/// Null checks let this run before the band or a ball's text parts exist, as in the intro.
		/// </summary>
		public void ShowSoccerInterface()
		{
			if(_soccerInterfaceBackground != null)
				_soccerInterfaceBackground.Visible = true;
			if(_sentenceBackground != null)	
				_sentenceBackground.Visible = true;
			
			foreach(SoccerBall soccerBall in _soccerBalls)
			{
				if(soccerBall.Ball != null)
					soccerBall.Ball.Visible = true;
				
				if(soccerBall.TextBar != null)
					soccerBall.TextBar.Visible = true;
					
				if(soccerBall.BallText != null)
					soccerBall.BallText.Visible = true;
			}
		}
		
		
		/// <summary>
		/// Same null checks as ShowSoccerInterface, used before the trophy graphic is shown.
		/// </summary>
		public void HideSoccerInterface()
		{
			if(_soccerInterfaceBackground != null)
				_soccerInterfaceBackground.Visible = false;
			if(_sentenceBackground != null)	
				_sentenceBackground.Visible = false;
			
				
			foreach(SoccerBall soccerBall in _soccerBalls)
			{
				if(soccerBall.Ball != null)
					soccerBall.Ball.Visible = false;
				
				if(soccerBall.TextBar != null)
					soccerBall.TextBar.Visible = false;
					
				if(soccerBall.BallText != null)
					soccerBall.BallText.Visible = false;
			}
		}
		
		
		public void ShowScoreBoardInterface()
		{
			if(_scoreboard != null)
				_scoreboard.Show();
		}
		
		public void HideScoreBoardInterface()
		{
			if(_scoreboard != null)
				_scoreboard.Hide();
		}
		
		
		
		/// <summary>
		/// Needs _correctVideo already loaded; the caller's first step does that. The ball fades
		/// out over one second while the video shows.
		/// </summary>
		private void ShowCorrectAnimation()
		{
			_correctVideo.Location = ORIG;
			_soccerBallSelected.Ball.FadeOut(1000);
			_correctVideo.Visible = true;
		}
		
		
		/// <summary>
		/// Needs _incorrectVideo already loaded; unlike the correct case, the ball is hidden at
		/// once.
		/// </summary>
		private void ShowIncorrectAnimation()
		{	
			_incorrectVideo.Location = ORIG;
			_soccerBallSelected.Ball.Visible = false;
			_incorrectVideo.Visible = true;
		}
		
		
		/// <summary>
		/// Handles a ball release: inside the blank the word is placed and the ball flies to the
		/// score point, outside it the ball snaps back. The state change waits for MoveCompleted.
		/// </summary>
		private void HandleResponseToQuestion(Point pressPoint)
		{
			// A release with no ball pressed first does nothing.
			if(_soccerBallSelected != null)
			{
				if(_currentQuestion.IsInBlank(pressPoint, BLANK_BUFFER))
				{
					//Check if we need a capital, and capitalize the first letter if so
					if(_currentQuestion.CurrentSentenceNeedsCapitilizationForAnswer())
					{
						string selectedBallString = _soccerBallSelected.BallText.GetText();
						selectedBallString = selectedBallString.Substring(0, 1).ToUpper() + selectedBallString.Substring(1);
						_soccerBallSelected.BallText.SetText(selectedBallString);
					}
					
					//The ball was dropped into the blank
					_soccerInterfaceBackground.Disable();
					
					// Input stays off from the drop until the next state enables it again, so a
					// second drop cannot start during the flight.
					DisableUserInput(true);
					
					Rect blankRect = _currentQuestion.GetBlankRect();
					// The word lands at the blank's horizontal center and 26 px below its top.
					Point moveToPoint = new Point(blankRect.X + (blankRect.Width / 2), blankRect.Y + 26); 
					
					// Text and bar are detached from the ball so they stay in the blank while the
					// ball flies away.
					_soccerBallSelected.TextBar.ChangeParentTo(null, false);
					_soccerBallSelected.BallText.ChangeParentTo(null, false);
					
					_soccerBallSelected.Zindex = 0;
					_soccerBallSelected.TextBar.Location = new Point(moveToPoint.X, moveToPoint.Y);
					_soccerBallSelected.BallText.Location = new Point(moveToPoint.X, moveToPoint.Y);
					
					// Attached for this one flight; MoveCompleted removes it once the flight is
					// done.
					_soccerBallSelected.Ball.MoveCompleted += new EventHandler(MoveCompleted);
					
					//Calculate the point the soccer ball should fly to
					Point ballInBookPoint = new Point(SOCCER_BALL_SCORE_X - (_soccerBallSelected.Ball.Width / 2), SOCCER_BALL_SCORE_Y - (_soccerBallSelected.Ball.Height / 2));
					// Distance is measured from the ball's current Location to the score point;
					// e.g. from (42, 398) it is about 378 px.
					double distanceToBook = Math.Sqrt(Math.Pow(SOCCER_BALL_SCORE_X - _soccerBallSelected.Location.X, 2) + Math.Pow(SOCCER_BALL_SCORE_Y - _soccerBallSelected.Location.Y, 2));
					
					_soccerBallSelected.Ball.MoveTo(ballInBookPoint, (float)(distanceToBook / BALL_SLIDE_VELOCITY), EaseType.EaseOut);
					
					AudioManager.InterruptAudioSequence();
				}
				else
				{
					//The point was in the chalkboard
					_soccerBallSelected.Location = _selectedSoccerBallOriginalLocationPoint;
				}
			}
		}
		
		
		/// <summary>
		/// Picks the result state from the current state and whether the ball was the target, then
		/// detaches itself; a new delegate on the same method compares equal, so the removal works.
		/// </summary>
		private void MoveCompleted(object sender, EventArgs eventArgs)
		{
			GoToAnswerState(StateManager.State, _soccerBallSelected.IsTarget);
			_soccerBallSelected.Ball.MoveCompleted -= new EventHandler(MoveCompleted);
		}
		
		/// <summary>
		/// Advances the index and routes. From modelling it always goes to the main loop. In the
		/// main loop it asks, in order, whether questions remain, whether any were missed, or
		/// whether to end. In the redo loop it reopens REDO_ANSWER_STATE at interaction 1, skipping
		/// its reset step, while missed questions remain.
		/// </summary>
		public void GoToNextQuestion(int stateManagerCurrentState)
		{
			_currentQuestionNum++;
			
			if(stateManagerCurrentState == MODELLING_CORRECT_STATE)
			{
				StateManager.GoToState(ANSWER_STATE);
			}
			else if(stateManagerCurrentState <= CORRECT_ANSWER_STATE && stateManagerCurrentState >= ANSWER_STATE)
			{
				if(_currentQuestionNum < Questions.Count)
				{
					StateManager.GoToState(ANSWER_STATE);
				}
				else if(MissedQuestions.Count > 0)
				{
					// With 5 questions (index 0 modelled) and one miss, reaching index 5 lands
					// here and starts the redo loop.
					StateManager.GoToState(REDO_ANSWER_STATE);
				}
				else
				{
					StateManager.GoToState(LETS_GO_STATE);
				}
			
			}
			else
			{
				if(_currentQuestionNum < MissedQuestions.Count)
				{
					StateManager.GoToState(REDO_ANSWER_STATE, 1);
				}
				else
				{
					StateManager.GoToState(LETS_GO_STATE);
				}
			}
		}
		
		/// <summary>
		/// Maps a finished drop to a result state: modelling always counts as correct, the main
		/// loop picks CORRECT or INCORRECT, and any other state picks the redo variants.
		/// </summary>
		public void GoToAnswerState(int stateManagerCurrentState, bool isCorrect)
		{
			if(stateManagerCurrentState == MODELLING_STATE)
			{
				StateManager.GoToState(MODELLING_CORRECT_STATE);
			}
			else if(stateManagerCurrentState <= CORRECT_ANSWER_STATE && stateManagerCurrentState >= ANSWER_STATE)
			{
				if(isCorrect)
				{
					StateManager.GoToState(CORRECT_ANSWER_STATE);
				}
				else
				{
					StateManager.GoToState(INCORRECT_ANSWER_STATE);	
				}
			}
			else
			{
				if(isCorrect)
				{
					StateManager.GoToState(REDO_CORRECT_ANSWER_STATE);
				}
				else
				{
					StateManager.GoToState(REDO_INCORRECT_ANSWER_STATE);
				}
			}
		}
		
		#endregion
		
		#region Overrides
		
		/// <summary>
		/// Hands the mastery flags to the base activity when it finishes; they are null if the
		/// answer state never built them.
		/// </summary>
		protected override void FinalActivityActions()
		{
			SetMasteryScoresData(_masteryScoresData);
		}
		
		
		/// <summary>
		/// While the redo question state plays instruction index 32, the Listen button is
		/// highlighted, and the stopped handler removes it.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			if(StateManager.State == REDO_ANSWER_STATE)
			{
				if(e.Audio.Equals(_instructions[32]))
				{
					NavBar.Highlight(NavBarButton.Listen);
				}
			}
			
			base.AudioManager_AudioStarted(sender, e);
		}
		
		
		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			if(StateManager.State == REDO_ANSWER_STATE)
			{
				if(e.Audio.Equals(_instructions[32]))
				{
					NavBar.Unhighlight(NavBarButton.Listen);
				}
			}
			
			base.AudioManager_AudioStopped(sender, e);
		}
		
		//Called when the listen button is pressed
		public override void OnListenButton()
		{
			// In the redo question state, Listen replays the current question's sentence audio; in
			// every other state the base behaviour runs.
			if(StateManager.State == REDO_ANSWER_STATE)
			{
				AudioManager.Play(_currentQuestion.SentenceWithBlankAudio, false);
			}
			else
			{
				base.OnListenButton();
			}
		}


		#region Timeout a few more times and eventually give excellent score
		
		//Called when the user times out
		public override void TimedOut(int timedOutTimes)
		{
			// Reports one more timeout than it was given to the base handling.
			base.TimedOut(timedOutTimes + 1);
		}	
		#endregion


		#region Reset all variables and play the activity again


		//Called when the player hits the 'Play Again!' button on the activity is done / gotten a score
		public override void OnPlayAgainButton()
		{
			//Reset any unstable data variables
			AudioManager.InterruptAudioSequence();
			// From now on no booster bits are added, and the intro and modelling are skipped
			// because the index restarts at 1.
			_secondTimePlaying = true;
			
			foreach(SoccerBall soccerBall in _soccerBalls)
				soccerBall.BallText = null;
			
			_currentQuestion.Hide(_soccerBalls);
			_currentQuestion = null;
			
			NavBar.DisableButton(NavBarButton.PlayAgain, true);
			NavBar.DisableButton(NavBarButton.Menu, true);
			
			DisableUserInput(true);
			
			// Index 1 makes the slide-in state route straight to the main loop.
			_currentQuestionNum = 1;
			
			foreach(WordCupQuestion question in MissedQuestions)
				question.AnsweredIncorrectly = false;
			
			// Clearing the flags makes the answer state rebuild them with GetSkills.
			_masteryScoresData = null;
			_totalCorrect = 0;
			
			_sentenceBackground.Visible = false;
			_sentenceBackground.Dispose();
			
			MissedQuestions = new List<WordCupQuestion>();
			
			// A nonzero count shortens the answer-loop lead-in and changes the final-screen audio
			// and handlers.
			_timesThrough++;
			
			//_instructions is not reset, this saves a lot of loading time to prevent having to recreate all of the instructions
			
			//Reset what states may have been altered
			_soccerInterfaceBackground.Visible = true;
			
			_rewardGraphic.Visible = false;
			_rewardGraphic.Dispose();
			
			// The slide-in sets up Questions[1] on the existing balls and then enters the main
			// loop.
			StateManager.GoToState(SLIDE_PIECES_STATE);
			
			//Get rid of the left over sprite
			if(_sentenceBackground != null)
			{ 
				_sentenceBackground.Visible = false;
				_sentenceBackground.Dispose();
			}
		}
		#endregion
		
			
		#endregion
			
	}
}
