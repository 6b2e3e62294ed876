/*
 * Runs a timed syllable-recognition game: each stage names a target syllable by audio, and birds
 * or fish carrying syllable text fly across three lanes while the player presses the ones that
 * match. Init loads the dataset, and the Intro state builds the play order, sprites and timers.
 * ChooseNextWord, GameLoop and FadeOutIcons then repeat once per stage until Conclusion shows the
 * reward screen. A repeating move timer launches one MovingBird per tick, a 20-second word timer
 * ends each stage, and correct presses shorten the launch interval. Per-stage press handlers on
 * the shared text objects are attached in SetMovingObjects and removed in ResetMovingObjects, so
 * those two calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Velosilabas
{
	[ActivitySequenceName("Velosílabas")]
	[ProductFeature(Product.SpanishActivity)]
	[ActivityVisibility(ReleaseLevel.Org, ReleaseVisibility.Authenticated)]
	public class Velosilabas : Activity
	{
		protected const int IntroStateNum = 1;
		protected const int ChooseNextWord = 2;
		protected const int GameLoop = 3;
		protected const int FadeOutIcons = 4;
		protected const int Conclusion = 5;

		private const int LetterTimeInMillis = 20000;
		private const int RepeatTargetLetterTimeInMillis = 7500;
		private const int NumExtraCorrectAnswers = 2;

		private const double BackgroundResizeFactor = .75;
		private const int TopSpeed = 800;
		private const int MinSpeed = 1100;
		private const int MovingObjectRate = 11;
		private const int SpeedUpRate = 25;
		private const int SpeedRange = 175;
		private const int TransitionSpeed = 6000;
		private const int TextSize = 45;

		private IGraphic _background;

		private int _numCopiesOfWords = 3;
		private string[] _movingObjectBackgroundNames;
		private List<IGraphic> _movingObjectBackgrounds;

		private readonly Point[] _startingPoints;
		private readonly Point[] _endingPoints;
		private readonly Point _timerLocation;

		private VelosilabasDatasetData _datasetData;
				
		private IAudio _instruct1;
		private IAudio _avanzar;
		private IAudio _targetWordAudio;
		private IAudio _correctClickAudio;
		private AudioSequence _instruct2;
		private AudioSequence _incorrectClickAudioSequence;
		private List<string> _allSyllables;
		private List<string> _allSyllableAudios;
		private string _targetWord;

		private IProgressTimer _progressTimer;
		private ISpanishRewardScreen _rewardScreen;

		private readonly IProgressTimerFactory _progressTimerFactory;
		private readonly ISpanishRewardScreenFactory _rewardFactory;

		private List<MovingBird> _movingBirds;
		private List<IText> _movingBirdText;
		private double _yForegroundOffset;
		private double _xForegroundOffset;
		private int _numCorrectClicks;
		private int _currWordIndex;
		private int _speed;
		private int _movingBirdLocationIndex;
		private int _numWords;
		private int _currMovingBirdIndex;
		private int _totalTime;
		private int _totalPointsToEarn;
		private int _totalStages;

		private IActivityTimer _moveWordTimer;
		private IActivityTimer _wordTimer;
		private IActivityTimer _repeatTargetWordTimer;
		private IActivityTimer _gameTimer;
        private bool _isOddDataset;
        private IGraphic _transitionGraphic;

		protected List<MovingBird> test_movingBirds { get { return _movingBirds; } }
		protected int test_numCorrectClicks { get { return _numCorrectClicks; } }

		public Velosilabas(ActivityDependencies dependencies, IProgressTimerFactory progressTimerFactory, ISpanishRewardScreenFactory rewardFactory) : base(dependencies)
		{
			// Three lanes share these heights; sprites start beyond the right edge and travel past
			// the left edge.
			_startingPoints = new Point[3] { new Point(825, 15), new Point(825, 210), new Point(825, 400) };
			_endingPoints = new Point[3] { new Point(-500, 15), new Point(-500, 210), new Point(-500, 400) };

			_timerLocation = new Point(25, 550);

			StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_ProgressTimer"));
			StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen"));

			_rewardFactory = rewardFactory;
			_progressTimerFactory = progressTimerFactory;
		}

		protected override void Init()
		{
			_datasetData = new VelosilabasDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

			_allSyllables = new List<string>();
			_allSyllableAudios = new List<string>();
			_movingBirds = new List<MovingBird>();
			_movingBirdText = new List<IText>();
			_movingObjectBackgrounds = new List<IGraphic>();

			_currWordIndex = 0;
			_numCorrectClicks = 0;
			_allSyllableAudios = new List<string>();

			// In Intro, odd dataset numbers pick the bird art and even ones the fish art.
			if (DataSet % 2 == 1)
			{
				_isOddDataset = true;
			}
		}



		[State(IntroStateNum)]
		public void Intro()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Fewer syllables get more copies of each on screen: one or two syllables give
					// 8, three give 5, and four or more keep the default 3.
					if (_datasetData.Syllables.Count < 3)
					{
						_numCopiesOfWords = 8;
					}
					else if (_datasetData.Syllables.Count < 4)
					{
						_numCopiesOfWords = 5;
					}

                    if (_isOddDataset)
                    {
                        _background = InitializeGraphic("bird_background");
                        _movingObjectBackgroundNames = new[] {"bird1", "bird2", "bird3"};
                        _xForegroundOffset = 22;
                        _yForegroundOffset = 20;
                        _transitionGraphic = InitializeGraphic("bird_plane");
                    }
                    else
                    {
						_background = InitializeGraphic("fish_background");
						_movingObjectBackgroundNames = new[] { "fish1", "fish2", "fish3" };
						_xForegroundOffset = 12;
						_yForegroundOffset = 0;
                        _transitionGraphic = InitializeGraphic("fish_ray");
                    }

					SetUpTargetWords();
					
					// create audios and sfx
					_instruct1 = InitializeAudio("instruct1", AudioType.Instruction);
					_correctClickAudio = InitializeAudio("correct_sfx", AudioType.Sfx);

					_speed = MinSpeed;

					// Each stage is budgeted 22 seconds, so 6 stages give 132000 ms; the game
					// timer fires FlashTimer 15 seconds before that total runs out.
					_totalTime = 22000 * _totalStages;
					
					_progressTimer = _progressTimerFactory.Create(MediaSet, false);
					_gameTimer = InitializeActivityTimer(_totalTime - 15000, FlashTimer);

					break;
				case 1:
					// This must run before interaction 2, because SetMovingObjects indexes the
					// MovingBird list built here.
					ResizeObjects();
					break;
				case 2:
					GetNextTargetWord();
					SetMovingObjects();
					_background.Location = Point.Origin;
					_progressTimer.ZIndex(1);
					_progressTimer.Location(_timerLocation);
					_progressTimer.Opacity(0);

					StateManager.WaitFor(_progressTimer.Download());

					break;
				case 3:
					_progressTimer.FadeIn(1000, 1);
					_movingBirdLocationIndex = 0;
					// Fires every _speed milliseconds and launches one sprite per tick; it is
					// started in the next interaction, after the instruction audio.
					_moveWordTimer = InitializeActivityTimer(_speed, NextMovingBird, true);
					StateManager.WaitFor(AudioManager.Play(_instruct1, false));
					break;
				case 4:
					_gameTimer.Start();
					_moveWordTimer.Start();
					StateManager.GoToState(ChooseNextWord);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(ChooseNextWord)]
		public void NextWord()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_instruct2 = new AudioSequence(InitializeAudio("instruct2", AudioType.Instruction), _targetWordAudio);
					_wordTimer = InitializeActivityTimer(LetterTimeInMillis, LastWordTimedOut);
					_repeatTargetWordTimer = InitializeActivityTimer(RepeatTargetLetterTimeInMillis, RepeatWord, true);
					
					_incorrectClickAudioSequence = InitializeAudioSequence(InitializeAudio("incorrect_sfx", AudioType.Sfx), _targetWordAudio);

					break;
				case 1:
					AudioManager.PlayInstruction(_instruct2, false);
					break;
				case 2:
					// On the first stage the move timer is already running from Intro, so only the
					// progress timer starts here; later stages start the timer that FadeOutIcons
					// created.
					if (_currWordIndex == 0)
					{
						_progressTimer.Start(_totalTime);
					}
					else
					{
						_moveWordTimer.Start();
					}

					_repeatTargetWordTimer.Start();
					_wordTimer.Start();
					EnableUserInput(15000, false);

					StateManager.GoToState(GameLoop);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(GameLoop)]
		public void GameLoopState()
		{
			switch (StateManager.Interaction)
			{
				// The stage is driven entirely by timer callbacks and press handlers;
				// LastWordTimedOut is what leaves this state.
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(FadeOutIcons)]
		public void FadeOutState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);

					// Disposing the per-stage timers stops launches, reminders and timeouts during
					// the transition; new ones are made in interaction 6 and in ChooseNextWord.
					_wordTimer.Dispose();
					_moveWordTimer.Dispose();
					_repeatTargetWordTimer.Dispose();

					_transitionGraphic.Location = _startingPoints[1];

					break;
				case 1:
					foreach (var movingBird in _movingBirds)
					{
						var bird = movingBird;
						// A correct sprite still visible on screen when the stage ends is removed
						// from the points the reward screen treats as possible.
						if (bird.IsCorrect && bird.BackgroundImage.Location.IsXBetween(0, 800) && bird.BackgroundImage.Visible)
						{
							_totalPointsToEarn--;
						}

                        bird.FadeTo(1500, 0);
					}

					StateManager.WaitFor(Delay(1000));

					break;
				case 2:
					// The transition sprite crosses along the middle lane.
					_transitionGraphic.MoveTo(_endingPoints[1], TransitionSpeed);
					StateManager.WaitFor(Delay(500));
					break;
				case 3:
					foreach (var movingBird in _movingBirds)
					{
						var bird = movingBird;
						bird.StopMoving();
					}

					StateManager.WaitFor(Delay(500));
					break;
				case 4:
					// This also resets _speed to MinSpeed, so each stage starts at the slowest
					// launch rate.
					ResetMovingObjects();

					// After the last stage there is no next syllable to load, and interaction 7
					// goes to Conclusion.
					if (_currWordIndex != _totalStages)
					{
						_movingBirdLocationIndex = 0;
						GetNextTargetWord();
					}
					break;
				case 5:
					if (_currWordIndex != _totalStages)
					{
						SetMovingObjects();
					}
					break;
				case 6:
					// Built with the speed that was just reset; ChooseNextWord starts it.
					_moveWordTimer = InitializeActivityTimer(_speed, NextMovingBird, true);
					break;
				case 7:
					StateManager.GoToState(_currWordIndex == _totalStages ? Conclusion : ChooseNextWord);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(Conclusion)]
		public void ConclusionState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_gameTimer.Dispose();
					_progressTimer.StopFlashing();

					// The score compares correct presses with _totalPointsToEarn, as reduced in
					// FadeOutIcons.
					_rewardScreen = _rewardFactory.Create(MediaSet, _numCorrectClicks, _totalPointsToEarn, false);
					StateManager.WaitFor(_rewardScreen.Download());

					_moveWordTimer.Dispose();

					_avanzar = InitializeAudio("letsgo", AudioType.Instruction);

					// The LetsGo button stays highlighted while the closing audio plays.
					_avanzar.Started += AvanzarOnStarted;
					_avanzar.Stopped += AvanzarOnStopped;
					break;
				case 1:
					_progressTimer.Dispose();
					_rewardScreen.Show();
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_rewardScreen.PlayAudio(), false));
					break;
				case 3:
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					NavBar.LegacyShow(false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_avanzar, false));
					break;
				case 4:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}


		private void FlashTimer(object sender, ActivityTimerEventArgs e)
		{
			_progressTimer.StartFlashing();
		}

		private void RepeatWord(object sender, ActivityTimerEventArgs e)
		{
			// The reminder is skipped while other audio is still playing, so the two don't
			// overlap.
			if (AudioManager.IsFinished) AudioManager.Play(_targetWordAudio, false);
		}

		private void LastWordTimedOut(object sender, ActivityTimerEventArgs e)
		{
			// A stage ends on time alone, 20 seconds after the word timer starts, however many
			// presses were made.
			_currWordIndex++;
			StateManager.GoToState(FadeOutIcons);
		}

		private void NextMovingBird(object sender, ActivityTimerEventArgs e)
		{
			// Once every sprite has launched, further ticks only advance the index.
			if (_currMovingBirdIndex < _movingBirds.Count)
			{
				// A sprite's travel time is the launch interval minus a random offset bounded by
				// SpeedRange, scaled by MovingObjectRate: at _speed 1100 with an offset of 100,
				// (1100 - 100) * 11 = 11000 is passed as the move speed.
				var a = RandomFactory.Next(SpeedRange);
				_movingBirds[_currMovingBirdIndex].SetSpeed((_speed - a) * MovingObjectRate);
				_movingBirds[_currMovingBirdIndex].StartMoving(_movingBirdLocationIndex);
				// StartMoving advances the lane index, so with three lanes successive launches use
				// lanes 0, 2, 1, 0 and so on, and the next sprite continues from where this one
				// left off.
				_movingBirdLocationIndex = _movingBirds[_currMovingBirdIndex].GetStartPointIndex();
			}

			_currMovingBirdIndex++;
		}

		

		private void CorrectGraphicOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
		{
			// This handler shares the Pressed event with MovingBird's own handler, which hides the
			// sprite.
			_numCorrectClicks++;

			// Each correct press shortens the launch interval by 25 ms down to 800, so a stage
			// starting at 1100 reaches 800 after 12 correct presses.
			if (_speed > TopSpeed)
			{
				_speed -= SpeedUpRate;
			}
			else
			{
				_speed = TopSpeed;
			}

			if(_moveWordTimer != null) _moveWordTimer.Interval = _speed;
			AudioManager.PlaySfx(_correctClickAudio);
		}

		private void WrongGraphicOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
		{
			// Restarting delays the next reminder, since the incorrect sequence already replays
			// the target syllable.
			_repeatTargetWordTimer.Restart();
			AudioManager.Play(_incorrectClickAudioSequence, false);
		}
		
		private void AvanzarOnStopped(object sender, AudioEventArgs audioEventArgs)
		{
			NavBar.Unhighlight(NavBarButton.LetsGo);
		}

		private void AvanzarOnStarted(object sender, AudioEventArgs audioEventArgs)
		{
			NavBar.Highlight(NavBarButton.LetsGo);
		}

		private void ResizeObjects()
		{
			_transitionGraphic.Resize(.85);
			foreach (var textBird in _movingObjectBackgrounds)
			{
				textBird.Resize(BackgroundResizeFactor);
				// The argument order matches the constructor's (yOffset, xOffset) parameters.
				var mb = new MovingBird(textBird, _startingPoints, _endingPoints, _yForegroundOffset, _xForegroundOffset);
				_movingBirds.Add(mb);
			}

			foreach (var text in _movingBirdText)
			{
				text.FontSize = TextSize;
			}
		}

		public override void LetsGo()
		{
			_rewardScreen.Dispose();
			base.LetsGo();
		}

		private void SetUpTargetWords()
		{
			var nextWordsIndexes = new List<int>();

			var dontMatch = -1;
			// Two passes each add every syllable once in random order, so every syllable is the
			// target in two stages.
			for (var k = 0; k < 2; k++)
			{
				for (var j = 0; j < _datasetData.Syllables.Count; j++)
				{
					if (j != dontMatch) nextWordsIndexes.Add(j);
				}

				while (nextWordsIndexes.Count > 0)
				{
					var nextIndex = RandomFactory.Next(0, nextWordsIndexes.Count);

					_allSyllables.Add(_datasetData.Syllables[nextWordsIndexes[nextIndex]].Syllable);
					_allSyllableAudios.Add(_datasetData.Syllables[nextWordsIndexes[nextIndex]].Audio);

					if (dontMatch != -1)
					{
						nextWordsIndexes.Add(dontMatch);
						dontMatch = -1;
					}

					// In the first pass, the last syllable drawn is held out of the second pass's
					// starting pool and returned after the first draw there, so one syllable
					// cannot be the target in two consecutive stages. With a single syllable, the
					// second pass has an empty pool and adds nothing.
					if (nextWordsIndexes.Count == 1 && k == 0) dontMatch = nextWordsIndexes[nextIndex];

					nextWordsIndexes.RemoveAt(nextIndex);
				}
			}

			// One sprite is made for each syllable copy plus two extra target copies: three
			// syllables give 5 * 3 + 2 = 17.
			_numWords = _numCopiesOfWords * (_allSyllables.Count / 2) + NumExtraCorrectAnswers;
			_movingObjectBackgroundNames.Shuffle(RandomFactory);
			var currIndex = 0;

			var numObjectsLeftToCreate = _numWords;
			// Sprite art is dealt round-robin from the three names and reshuffled after each full
			// round.
			while (numObjectsLeftToCreate > 0)
			{
				if (currIndex >= _movingObjectBackgroundNames.Count())
				{
					_movingObjectBackgroundNames.Shuffle(RandomFactory);
					currIndex = 0;
				}
				_movingObjectBackgrounds.Add(InitializeGraphic((_movingObjectBackgroundNames[currIndex])));
				currIndex++;
				numObjectsLeftToCreate--;
			}

			for (var j = 0; j < _numWords; j++)
			{
				_movingBirdText.Add(InitializeText(""));
			}



			_totalStages = _allSyllables.Count;
			// Each stage's target appears _numCopiesOfWords times among the cycled texts plus the
			// two extras, so 6 stages with 3 copies give 30.
			_totalPointsToEarn = (_numCopiesOfWords + NumExtraCorrectAnswers) * _totalStages;
		}

		private void GetNextTargetWord()
		{
			_targetWordAudio = InitializeAudio(_allSyllableAudios[_currWordIndex], AudioType.Narration);
			_targetWord = _allSyllables[_currWordIndex];

			var totalCorrectAnswers = _numCopiesOfWords * (_allSyllables.Count / 2);

			var val = 0;
			// The first copies * N texts cycle through the two-pass play order of 2N entries.
			// Since each pass holds every syllable once, each syllable gets exactly
			// _numCopiesOfWords texts: N = 4 with 3 copies fills 12 texts with one full cycle (two
			// each) plus the first pass (one each).
			for (var i = 0; i < totalCorrectAnswers; i++)
			{
				if (val == _allSyllables.Count)
				{
					val = 0;
				}
				_movingBirdText[i].SetText(_allSyllables[val]);
				val++;
			}

			for (var i = 0; i < NumExtraCorrectAnswers; i++)
			{
				_movingBirdText[totalCorrectAnswers + i].SetText(_targetWord);
			}

			// Shuffling the texts randomises launch order; the sprite list keeps its order and is
			// paired with texts by index in SetMovingObjects.
			_movingBirdText.Shuffle(RandomFactory);
			_currMovingBirdIndex = 0;
		}

		private void SetMovingObjects()
		{
			for (var i = 0; i < _movingBirdText.Count; i++)
			{
				// Correctness is decided by text equality, the same test MovingBird uses to choose
				// its own handler.
				if (_movingBirdText[i].GetText() == _targetWord)
				{
					_movingBirdText[i].Pressed += CorrectGraphicOnPressed;
				}
				else
				{
					_movingBirdText[i].Pressed += WrongGraphicOnPressed;
				}

				_movingBirds[i].SetForegroundText(_movingBirdText[i], _targetWord);
			}
		}

		private void ResetMovingObjects()
		{
			_speed = MinSpeed;
			foreach (var movingBird in _movingBirds)
			{
				movingBird.Reset();
			}

			foreach (var birdText in _movingBirdText)
			{
				birdText.Pressed -= WrongGraphicOnPressed;
				birdText.Pressed -= CorrectGraphicOnPressed;
			}
		}
	}
}
