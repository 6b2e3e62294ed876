/*
 * Runs a picture-matching activity as a set of numbered state methods, each of which branches on
 * the step counter read from StateManager.Interaction and moves on with StateManager.GoToState. An
 * introduction leads to a loop of questions. Each question shows a word bar, two correct and two
 * distractor option boxes, and two blanks. Dropping a box onto a blank routes to the correct or
 * incorrect state, and WaitForAnswer scores the question once both blanks are filled. After the
 * last question, the number of fully correct questions decides how many animals are offered. The
 * chosen animal is placed in a scene rebuilt from saved activity data. LetsGo writes the scene
 * back as three '$'-separated lists: animals, variants and locations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvoVel.Extensions;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Enum;

namespace SelvoVel.SillyAnimals
{
	/// <summary>
	/// Everything else in the activity is reached from the Introduction state, whose number is 1;
	/// the other states are entered through GoToState calls in the handlers and state methods
	/// below.
	/// </summary>
	[ActivitySequenceName("MatchingGame")]
	[ProductFeature(Product.Tadpole)]
	[ActivityVisibility(ReleaseLevel.GA, ReleaseVisibility.Public)]
	public class SillyAnimals : Activity
	{
		/// <summary>
		/// Introduction shows a still background when the activity has been seen before, and an
		/// intro video the first time. It then fades in the main background and disposes the intro
		/// sprite. Before handing over to AskQuestion, it sets _isFirstQuestion so that the shared
		/// instruction audio and progress dots are created once.
		/// </summary>
		[State(IntroductionStateNum)]
		public void Introduction()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// The cast to ISprite gives both branches of the conditional a common type, so
					// the field can hold either the graphic or the video.
					_introSprite = !IsFirstTimeEver
						? (ISprite) InitializeGraphic("introBackground", waitForDownload: false)
						: InitializeVideo("introVideo");
					_sillyAnimals = InitializeAudio("MG_52", AudioType.Narrator);
					_background = InitializeGraphic("background", waitForDownload: false);
					break;
				case 1:
					_introSprite.Location = Point.Origin;
					_introSprite.Resize(800, 600);
					_background.Location = Point.Origin;
					_background.Opacity = InvisibleOpacity;
					break;
				case 2:
					// A video carries its own soundtrack, so the MG_52 narration is played only
					// when the intro is a still graphic.
					if (_introSprite is IVideo)
						StateManager.WaitFor((_introSprite as IVideo).Play());
					else
						StateManager.WaitFor(AudioManager.Play(_sillyAnimals));
					break;
				case 3:
					StateManager.WaitFor(_background.FadeIn(StandardTweenDuration));
					break;
				case 4:
					_introSprite.Dispose();
					break;
				case 5:
					_isFirstQuestion = true;
					StateManager.GoToState(AskQuestionStateNum);

					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// These numbers tie the [State] attributes to GoToState targets, so each one must stay
		/// distinct.
		/// </summary>
		protected const int IntroductionStateNum = 1;
		protected const int AskQuestionStateNum = 2;
		protected const int WaitForAnswerState = 3;
		protected const int CorrectStateNum = 4;
		protected const int IncorrectStateNum = 5;
		protected const int ChooseAnimalStateNum = 6;
		protected const int PlaceAnimalStateNum = 7;
        protected const int SomeCorrectStateNum = 8;
		protected const int ZeroCorrectStateNum = 9;

		private ISprite _introSprite;
		private IGraphic _background;
		private IAudio _sillyAnimals;

		/// <summary>
		/// Case 0 creates the media for one question, case 1 lays it out and wires handlers, cases
		/// 2 to 4 play the prompts, and case 5 hands over to WaitForAnswer. The audio, sequences
		/// and progress dots created on the first question are reused for every later question.
		/// </summary>
		[State(AskQuestionStateNum)]
		public void AskQuestion()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (_isFirstQuestion)
					{
						_matchEachPictureToTheWords = InitializeAudio("MG_30", AudioType.Narrator);
                        _twoOfThesePicturesMatch = InitializeAudio("MG_54", AudioType.Narrator);
						_movethePicturesThatMatch = InitializeAudio("MG_31", AudioType.Narrator);
						_here = InitializeAudio("MG_32", AudioType.Narrator);
						// One progress dot is created per dataset question; WaitFor holds the
						// state until the dots have downloaded.
						_progressDots = _progressDotsFactory.Create(_datasetData.Questions.Count, 5);
						StateManager.WaitFor(_progressDots.Download());
					}
					_wordBox = MakeWordBox(_questionIndex, CurrentQuestion.TargetWord);
					_optionBoxes = new List<OptionBox>();

					// Targets are added before distractors and numbered from 0 within each group,
					// which gives media names such as Target1_q, Target2_q, Distractor1_q and
					// Distractor2_q. The shuffle in case 1 then hides this order on screen.
					for (int i = 0; i < NumTargets; i++)
					{
						_optionBoxes.Add(
							MakeOptionBox(_questionIndex, i, true, CurrentQuestion.TargetWordType));
					}
					for (int j = 0; j < NumDistractors; j++)
					{
						_optionBoxes.Add(
							MakeOptionBox(_questionIndex, j, false, CurrentQuestion.TargetWordType));
					}

					// There is one blank per target, so a question is complete when
					// _numCorrectPicks reaches _emptyOptionBoxes.Count.
					_emptyOptionBoxes = new List<IGraphic>();
					for (int k = 0; k < NumTargets; k++)
					{
						var emptyOptionBox = InitializeGraphic("box", waitForDownload: false);
						var emptyOptionBoxHighlight = InitializeGraphic("boxHi", waitForDownload: false);
						emptyOptionBox.HighlightSprite = emptyOptionBoxHighlight;
						// Parenting the highlight to its box lets the box's Highlight call show
						// it. The later location assignment is relative to the box.
						emptyOptionBoxHighlight.ChangeParentTo(emptyOptionBox, false);
						_emptyOptionBoxes.Add(emptyOptionBox);
					}

					break;

				case 1:
					// The sequences are built here rather than in case 0 because the word box's
					// audio is only usable once its download, awaited in case 0, has finished.
					_questionIntroAudioSequence = InitializeAudioSequence(
						_matchEachPictureToTheWords,
                        _twoOfThesePicturesMatch);
					_instructionAudioSequence = InitializeAudioSequence(
						_movethePicturesThatMatch,
						_wordBox.WordAudio,
						_here);
                    
					_wordBox.WordAudio.Started += WordAudioStarted;
					_wordBox.WordAudio.Stopped += WordAudioStopped;
					_movethePicturesThatMatch.Started += MovethePicturesThatMatchAudioStarted;

					// _here is created once and reused for every question, so subscribing again on
					// later questions would attach its handlers a second time to the same object.
					if (_isFirstQuestion)
					{
						_here.Started += Here_Started;
						_here.Stopped += Here_Stopped;
					}

					_wordBox.Initialize();
					_wordBox.Location = WordBarLocation;
					_wordBox.FontSize = WordBarFontSize;

					// The shuffle runs before positioning, so screen order follows the shuffled
					// list rather than the target-then-distractor build order.
					_optionBoxes.Shuffle(RandomFactory);
					for (int i = 0; i < _optionBoxes.Count; i++)
					{
						_optionBoxes[i].Initialize();
						_optionBoxes[i].ZIndex = OptionZIndex;
						_optionBoxes[i].PressBegan += OptionPressBegan;
						_optionBoxes[i].PressMoved += OptionPressMoved;
						_optionBoxes[i].PressEnded += OptionPressEnded;
					}

					for (int i = 0; i < _emptyOptionBoxes.Count; i++)
					{
						// The horizontal step is OptionBoxSide + BlankOptionBoxGridGap = 145 + 45
						// = 190, so the two blanks sit at x = 234 and x = 424, y = 110. The
						// highlight is offset so that its centre matches the box's centre.
						_emptyOptionBoxes[i].Location = BlankOptionBoxLocation + new Point (i * (OptionBoxSide + BlankOptionBoxGridGap), 0);
						_emptyOptionBoxes[i].HighlightSprite.Location = _emptyOptionBoxes[i].ScreenRect.RelativeCenter - _emptyOptionBoxes[i].HighlightSprite.ScreenRect.RelativeCenter;
					}

					for (int i = 0; i < _optionBoxes.Count; i++)
					{
						// With the same 190 step, the four options sit at x = 40, 230, 420 and 610
						// on y = 372; the last one ends at 755, inside the 800-wide screen.
						_optionBoxes[i].Location = OptionRowLocation + new Point(i * (OptionBoxSide + BlankOptionBoxGridGap), 0);
					}

					_progressDots.Initialize();
					_progressDots.CenterOnScreenAtY(555);
					NavBar.LegacyShow(false);
					break;

				case 2:
					EnableUserInput(15000, false);

					for (var i = 0; i < _optionBoxes.Count; i++)
					{
						// Only non-noun questions build AnimationOptionBox instances, so this
						// starts the animated pictures for verbs and other word types.
						if (_optionBoxes[i] is AnimationOptionBox)
						{
							(_optionBoxes[i] as AnimationOptionBox).Play();
						}
					}

					if (_isFirstQuestion)
					{
						StateManager.WaitFor(AudioManager.Play(_questionIntroAudioSequence));
					}
					break;
				case 3:
					// The word audio still has WordAudioStarted/Stopped attached at this point, so
					// the word bar is highlighted while the word is spoken.
					StateManager.WaitFor(AudioManager.Play(_wordBox.WordAudio));
					break;
				case 4:
					// The word-bar handlers are swapped out before the instruction sequence, which
					// plays the same word audio. During that sequence, "move the pictures that
					// match" highlights the options, and the end of the word clears them instead
					// of the word bar. The new handler stays attached until CleanupQuestion, so it
					// also fires inside the partial-answer sequence.
					_wordBox.WordAudio.Started -= WordAudioStarted;
					_wordBox.WordAudio.Stopped -= WordAudioStopped;

					_wordBox.WordAudio.Stopped += WordAudioStoppedInQuestionSequence;
					StateManager.WaitFor(AudioManager.PlayInstruction(_instructionAudioSequence));
					EnableUserInput(15000, false);
					break;
				case 5:
					StateManager.GoToState(WaitForAnswerState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		} // End 2 AskQuestion

        // Questions, OptionBoxes, WordBox
		private readonly Point WordBarLocation = new Point(50 + 150, 40 - 20);
		private const int WordBarFontSize = 40;

		private readonly Point BlankOptionBoxLocation = new Point(50 + 184, 150 - 40);
		private readonly Point OptionRowLocation = new Point(50 - 10, 372);

		private QuaviTix.DynamicDataPOCOs.SillyAnimalsDatasetData _datasetData;
		/// <summary>
		/// The dataset is loaded once here, and every question, and the progress-dot count, come
		/// from it.
		/// </summary>
		protected override void Init()
		{
			_datasetData = new SillyAnimalsDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
		}

		/// <summary>
		/// This is valid only while _questionIndex is below the question count. WaitForAnswer stops
		/// asking questions once the index reaches that count.
		/// </summary>
		private SillyAnimalsQuestion CurrentQuestion { get { return _datasetData.Questions[_questionIndex]; } }

		private int _totalQuestionsCorrect = 0;
		/// <summary>
		/// The protected test_ accessors expose private fields read-only to derived classes.
		/// </summary>
		protected int test_totalQuestionsCorrect { get { return _totalQuestionsCorrect; } }
		
		private readonly IProgressDotsFactory _progressDotsFactory;


		private const int NumTargets = 2;
		private const int NumDistractors = 2;
		/// <summary>
		/// 190 - 145 = 45 pixels between neighbouring boxes, giving the 190 pixel column pitch used
		/// for both rows.
		/// </summary>
		private const int BlankOptionBoxGridGap = 190 - OptionBoxSide;

		// IGraphics, AudioSequences
		private IGraphic _animalSceneBackground;
		private IGraphic _animalsBackground;
		private IGraphic _chooseOneText;
		private List<IGraphic> _animalsToChooseFrom;
		private List<IGraphic> _savedAnimals;
		/// <summary>
		/// These hold the saved animals that belong to already-full scenes. PlaceAnimal replaces
		/// them, and LetsGo writes them ahead of the animals on screen.
		/// </summary>
		private List<Animal> _completedSceneAnimals = new List<Animal>();
		private List<int> _completedSceneVariants = new List<int>();
		private List<Point> _completedScenePoints = new List<Point>();

		// IAudios
		private IAudio _sillyAnimalEarnedAudio;
		private IAudio _niceTryKeepPracticing;
		private IAudio _clickLetsGo;
		private IAudio _moveAnimalsOnTheScreen;
		private IAudio _whenYoureFinished;

		// AudioSequences
		private AudioSequence _questionIntroAudioSequence;
		private AudioSequence _instructionAudioSequence;
		private AudioSequence _moveAnimalsAudioSequence;

		private WordBox _wordBox;
		protected List<OptionBox> test_optionBoxes { get { return _optionBoxes; } }
		private List<OptionBox> _optionBoxes;
		protected List<IGraphic> test_emptyOptionBoxes { get { return _emptyOptionBoxes; } }
		private List<IGraphic> _emptyOptionBoxes;

		protected OptionBox test_pickedOption { get { return _pickedOption; } }
		private int _questionIndex = 0;
		/// <summary>
		/// Per-question counters; CleanupQuestion sets both back to zero.
		/// </summary>
		private int _numCorrectPicks;
		private int _numIncorrectPicks;
		private bool _isFirstQuestion;
		/// <summary>
		/// Set by OptionPressEnded just before it switches to the correct or incorrect state, which
		/// then read these two fields.
		/// </summary>
		private OptionBox _pickedOption;
		private IGraphic _pickedBlank;
		/// <summary>
		/// The remaining correct box found by MoveThisOneStarted; CorrectAnswer unhighlights it on
		/// the next correct drop.
		/// </summary>
		private OptionBox _lastOption;
		/// <summary>
		/// True from a correct drop until that drop's feedback audio has finished. While it is set,
		/// MoveThisOneStopped leaves the hint box unhighlighted.
		/// </summary>
		private bool _optionPlaced;


		//Audio - correct
		private IAudio _matchEachPictureToTheWords;
		private IAudio _correctSound;
		private IAudio _putTheOther;
		private IAudio _correctNarratorFeedback;
		private AudioSequence _answerCorrectFeedbackAudioSequence;
		private AudioSequence _partiallyAnsweredAudioSequence;


		//Audio - incorrect
		private IAudio _twoOfThesePicturesMatch;
		private IAudio _movethePicturesThatMatch;
		private IAudio _here;
		private IAudio _incorrectSound;
		private IAudio _moveThisOne;
		private IAudio _inThisPicture;
		private AudioSequence _inThisPictureAudioSequence;

		// Progress Dots
		private IProgressDots _progressDots;

		/// <summary>
		/// Case 0 does work only when every blank holds a correct box. Otherwise later interactions
		/// fall to RepeatInteraction, and the state idles until a drop handler calls GoToState.
		/// Scoring by wrong picks: 0 counts the question as correct; 1 marks it
		/// NeedsHelpGettingCorrect; 2 or more keeps the NeedsHelpGetting status already set by
		/// IncorrectAnswer and adds a NoGet bit.
		/// </summary>
		[State(WaitForAnswerState)]
		public void WaitForAnswer()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (_numCorrectPicks >= _emptyOptionBoxes.Count)
					{
						if (_numIncorrectPicks == 0)
						{
							_totalQuestionsCorrect++;
							_progressDots.SetStatus(ProgressStatus.Correct, _questionIndex);
							RewardManager.AddBoosterBit(BoosterBitColor.NoMistake);
						}
						else if (_numIncorrectPicks == 1)
						{
							_progressDots.SetStatus(ProgressStatus.NeedsHelpGettingCorrect, _questionIndex);
							RewardManager.AddBoosterBit(BoosterBitColor.MotorMistake);
						}
						else
						{
							RewardManager.AddBoosterBit(BoosterBitColor.NoGet);
						}

						// The index is advanced before the routing check. For example, with 5
						// questions, finishing index 4 makes it 5, and ChooseAnimal follows.
						_questionIndex++;
						_isFirstQuestion = false;
						CleanupQuestion();
						StateManager.GoToState(
							_questionIndex >= _datasetData.Questions.Count
								? ChooseAnimalStateNum
								: AskQuestionStateNum);
					}

					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

        // Options and Helper functions
		private OptionBox MakeOptionBox(int questionNum, int boxNum, bool isCorrectWord,
			WordType partOfSpeech)
		{
			OptionBoxData optionBoxData = new OptionBoxData {
				BoxRect = new Rect(0, 0, OptionBoxSide, OptionBoxSide),
				BoxDropShadowName = "boxShadow",
				BoxHighlightName = "boxHi",
				BoxAudioName = BoxAudioName(questionNum, boxNum, isCorrectWord),
				BoxSpriteName = BoxSpriteName(questionNum,boxNum,isCorrectWord),
				Correct = isCorrectWord
			};

			OptionBox optionBox;

			if(partOfSpeech != WordType.Noun)
				optionBox = new AnimationOptionBox(MediaSet, Factory.RectangleFactory, Factory.GraphicFactory, Factory.AnimationFactory, Factory.AudioFactory, Factory.ActivityTimerFactory, optionBoxData);
			else
				optionBox = new GraphicOptionBox (MediaSet, Factory.RectangleFactory, Factory.GraphicFactory, Factory.AudioFactory, Factory.ActivityTimerFactory, optionBoxData);

			StateManager.WaitFor(optionBox.Download());
			return optionBox;
		}

		private WordBox MakeWordBox(int questionIndex, string targetWord)
		{
			var wordBox = new WordBox(
				MediaSet,
				Factory.RectangleFactory,
				Factory.GraphicFactory,
				Factory.TextFactory,
				Factory.AudioFactory,
				new WordBoxData
				{
					BoxRect = new Rect(0, 0, 403, 59),
					WordBoxHighlightName = "targetBoxHi",
					WordText = targetWord,
					WordAudioName = TargetWordAudioName(questionIndex)
				});
			StateManager.WaitFor(wordBox.Download());
			return wordBox;
		}

		/// <summary>
		/// Question index 0 maps to "TargetWord1"; media names are one-based.
		/// </summary>
		private static string TargetWordAudioName(int questionNum)
		{
			return string.Format("TargetWord{0}", questionNum + 1);
		}

		private static string BoxSpriteName(int questionNum, int boxNum, bool isTarget)
		{
			return string.Format("{0}{1}_{2}", isTarget ? "Target" : "Distractor", boxNum + 1, questionNum + 1);
		}

		private static string BoxAudioName(int questionNum, int boxNum, bool isTarget)
		{
			return string.Format("{0}Sentence{1}_{2}", isTarget ? "Target" : "Distractor", boxNum + 1, questionNum + 1);
		}

		/// <summary>
		/// A new drag silences the narration and clears every highlight and flash, including the
		/// remaining-box hint set by the "move this one" handlers.
		/// </summary>
		private void OptionPressBegan(object sender, PressEventArgs e)
		{
			AudioManager.InterruptAllAudio();

			for (int j = 0; j < _optionBoxes.Count; j++)
			{
				_optionBoxes[j].Unhighlight();
				_optionBoxes[j].StopFlashing();
			}
		}

		private void OptionPressMoved(object sender, PressEventArgs e)
		{
			AudioManager.InterruptAllAudio();
		}

		/// <summary>
		/// A drop counts only when the box overlaps a blank that is still visible. CorrectAnswer
		/// hides a filled blank, so it cannot take a second box. A drop that touches no visible
		/// blank changes no state. A picked box is disabled so it cannot be dragged again.
		/// </summary>
		private void OptionPressEnded(object sender, PressEventArgs e)
		{
			OptionBox optionBox = sender as OptionBox;
			if (optionBox == null)
				return;
			for (int i = 0; i < _emptyOptionBoxes.Count; i++)
			{
				var blank = _emptyOptionBoxes[i];
				if (optionBox.IsCollidingWith(blank) && blank.Visible)
				{
					optionBox.Disable();
					optionBox.Picked = true;

					_pickedOption = optionBox;
					_pickedBlank = _emptyOptionBoxes[i];

					StateManager.GoToState(
						optionBox.Correct
							? CorrectStateNum
							: IncorrectStateNum);
				}
			}
		}

		/// <summary>
		/// These two handlers highlight the empty blanks while "here" is spoken, skipping blanks
		/// already hidden by a correct drop.
		/// </summary>
		private void Here_Started(object sender, AudioEventArgs e)
		{
			for (int i = 0; i < _emptyOptionBoxes.Count; i++)
			{
				if (_emptyOptionBoxes[i].Visible)
					_emptyOptionBoxes[i].Highlight ();
			}
		}
		
		private void Here_Stopped(object sender, AudioEventArgs e)
		{
			for (int i = 0; i < _emptyOptionBoxes.Count; i++)
			{
				if (_emptyOptionBoxes[i].Visible)
					_emptyOptionBoxes[i].Unhighlight ();
			}
		}

		private void WordAudioStarted(object sender, AudioEventArgs audioEventArgs)
		{
			_wordBox.Highlight();
		}

		private void WordAudioStopped(object sender, AudioEventArgs audioEventArgs)
		{
			_wordBox.Unhighlight();
		}

		/// <summary>
		/// Paired with MovethePicturesThatMatchAudioStarted: options are lit from the start of the
		/// instruction until the word has been spoken. Grayed wrong picks are left untouched.
		/// </summary>
		private void WordAudioStoppedInQuestionSequence(object sender, AudioEventArgs audioEventArgs)
		{
			for(int i = 0; i < _optionBoxes.Count; i++)
			{
				if(!_optionBoxes[i].IsGrayed)
					_optionBoxes[i].Unhighlight ();
			}
		}

		private void MovethePicturesThatMatchAudioStarted(object sender, AudioEventArgs audioEventArgs)
		{
			for(int i = 0; i < _optionBoxes.Count; i++)
			{
				if(!_optionBoxes[i].IsGrayed)
					_optionBoxes[i].Highlight ();
			}
		}

		/// <summary>
		/// Must run before the next question builds new boxes: it detaches the press handlers,
		/// disposes every box, blank and the word bar, and resets the per-question counters and
		/// picks. The _here handlers stay attached because _here is reused.
		/// </summary>
		private void CleanupQuestion()
		{
			for (int i = 0; i < _optionBoxes.Count; i++)
			{
				_optionBoxes[i].PressBegan -= OptionPressBegan;
				_optionBoxes[i].PressMoved -= OptionPressMoved;
				_optionBoxes[i].PressEnded -= OptionPressEnded;
				_optionBoxes[i].Dispose();
			}

			for (int i = 0; i < _emptyOptionBoxes.Count; i++)
			{
				_emptyOptionBoxes[i].Dispose();
			}

			_wordBox.WordAudio.Stopped -= WordAudioStoppedInQuestionSequence;
			_wordBox.Dispose();

			_numCorrectPicks = 0;
			_numIncorrectPicks = 0;
			_pickedOption = null;
			_pickedBlank = null;
		}

		/// <summary>
		/// Case 0 counts the pick, snaps the box onto the blank's location and hides the blank.
		/// When the count reaches the number of blanks (2), input is disabled so nothing more can
		/// be dropped while feedback plays.
		/// </summary>
		[State(CorrectStateNum)]
		public void CorrectAnswer()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (++_numCorrectPicks >= _emptyOptionBoxes.Count)
						DisableUserInput();

					_optionPlaced = true;

					if(_lastOption!=null)
						_lastOption.Unhighlight ();

					_pickedOption.Location = _pickedBlank.Location;
					_pickedBlank.Visible = false;
					break;
				case 1:
					_correctSound = InitializeAudio("MG_correct", AudioType.Sound);
					_putTheOther = InitializeAudio("MG_33", AudioType.Narrator);
					// The feedback sequence is the correct sound, a random praise clip, and the
					// picked box's own sentence.
					_correctNarratorFeedback = InitializeAudio(RandomFeedbackAudioName(RandomFactory), AudioType.Feedback);
					_answerCorrectFeedbackAudioSequence = InitializeAudioSequence(
						_correctSound,
						_correctNarratorFeedback,
						_pickedOption.BoxAudio);
				
					_partiallyAnsweredAudioSequence = InitializeAudioSequence(
						_putTheOther,
						_wordBox.WordAudio,
						_here);
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_answerCorrectFeedbackAudioSequence));
					break;
				case 3:
					_optionPlaced = false;
					// Only the first of the two correct picks gets the "put the other" prompt. For
					// example, after the first pick 1 < 2 plays it; after the second,
					// WaitForAnswer finds 2 >= 2 and scores the question.
					if(_numCorrectPicks < NumTargets)
						StateManager.WaitFor(AudioManager.PlayInstruction(_partiallyAnsweredAudioSequence));
					break;
				case 4:
					StateManager.GoToState(WaitForAnswerState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The clip name is built from the value the factory returns for bounds 1 and 6, such as
		/// "Reward_3".
		/// </summary>
		protected static string RandomFeedbackAudioName(IRandomFactory random)
		{
			return string.Format("Reward_{0}", random.Next(1, 6));
		}

		/// <summary>
		/// Each wrong drop creates new audio and a sequence naming the picked picture, and attaches
		/// handlers to them. It then plays the error sound followed by "in this picture" and the
		/// box's sentence, with the wrong box flashing. From the second wrong pick on, a further
		/// hint is played.
		/// </summary>
		[State(IncorrectStateNum)]
		public void IncorrectAnswer()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_numIncorrectPicks++;
					_pickedOption.GrayBoxSprite();
					// Any wrong pick marks the dot NeedsHelpGetting. WaitForAnswer may later
					// upgrade it to NeedsHelpGettingCorrect when there was exactly one wrong pick.
					_progressDots.SetStatus(ProgressStatus.NeedsHelpGetting, _questionIndex);
					break;
				case 1:
					_incorrectSound = InitializeAudio("MG_incorrect", AudioType.Sound);
					_moveThisOne = InitializeAudio("MG_35", AudioType.Narrator);
					_inThisPicture = InitializeAudio("MG_26", AudioType.Narrator);

					_inThisPictureAudioSequence = InitializeAudioSequence(_inThisPicture, _pickedOption.BoxAudio);
					break;
				case 2:
					_inThisPictureAudioSequence.Started += InThisPictureSequenceStarted;
					_inThisPictureAudioSequence.Stopped += InThisPictureSequenceStopped;
					
					_moveThisOne.Started += MoveThisOneStarted;
					_moveThisOne.Stopped += MoveThisOneStopped;
					break;
				case 3:
					DisableUserInput();

					if(_pickedOption is AnimationOptionBox)
					{
						(_pickedOption as AnimationOptionBox).Stop();
					}

					StateManager.WaitFor(AudioManager.Play(_incorrectSound));
					break;
				case 4:
					StateManager.WaitFor(AudioManager.Play(_inThisPictureAudioSequence));
					break;
				case 5:
					EnableUserInput(15000, false);

					// The hint depends on progress. For example, two wrong drops before any
					// correct one replay the full instruction, while a second wrong drop after one
					// correct pick plays "move this one" and flashes the remaining correct box.
					if (_numIncorrectPicks >= 2)
					{
						StateManager.WaitFor(_numCorrectPicks == 0
							? AudioManager.PlayInstruction(_instructionAudioSequence)
							: AudioManager.PlayInstruction(_moveThisOne));
					}
					break;
				case 6:
					StateManager.GoToState(WaitForAnswerState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Returns the first unpicked correct box in shuffled list order, or null once both targets
		/// have been placed.
		/// </summary>
		private OptionBox RemainingCorrectBox(List<OptionBox> boxes)
		{
			for (int i = 0; i < boxes.Count; i++)
			{
				if (!boxes[i].Picked && boxes[i].Correct)
				{
					return boxes[i];
				}
			}
			return null;
		}

		private void InThisPictureSequenceStarted(object sender, AudioSequenceEventArgs e)
		{
			_pickedOption.StartFlashing();
		}
				
		private void InThisPictureSequenceStopped(object sender, AudioSequenceEventArgs e)
		{
			_pickedOption.StopFlashing();
		}

		private void MoveThisOneStarted(object sender, AudioEventArgs e)
		{
			_lastOption = RemainingCorrectBox(_optionBoxes);
			if(_lastOption != null)
				_lastOption.StartFlashing ();
		}

		/// <summary>
		/// After flashing, the hint box stays highlighted as a pointer, unless a correct drop is
		/// being processed. CorrectAnswer case 0 removes that highlight.
		/// </summary>
		private void MoveThisOneStopped(object sender, AudioEventArgs e)
		{
			if(_lastOption != null)
			{
				_lastOption.StopFlashing ();

				if(!_optionPlaced)
					_lastOption.Highlight ();
			}
		}

		/// <summary>
		/// With zero correct questions this skips straight to PlaceAnimal. Otherwise it offers one
		/// animal per fully correct question. With one, that animal is taken automatically; with
		/// more, the state waits for AnimalPressedAsChoice.
		/// </summary>
		[State(ChooseAnimalStateNum)]
		public void ChooseAnimal()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (_totalQuestionsCorrect == 0)
					{
						StateManager.GoToState(PlaceAnimalStateNum);
					}
					break;
				case 1:
					// MG_59 is used when there is a single animal; MG_58 when there are several.
					string earnStickerAudioName = _totalQuestionsCorrect == 1 ? "MG_59" : "MG_58";
					_sillyAnimalEarnedAudio = InitializeAudio(earnStickerAudioName, AudioType.Narrator);

					_animalsBackground = InitializeGraphic("chooseOneBackground", waitForDownload: false);

					if (_totalQuestionsCorrect > 1)
					{
						_chooseOneText = InitializeGraphic("chooseOneText", waitForDownload: false);
					}
					
					_animalsToChooseFrom = new List<IGraphic>();

					// The ten indices 0 to 9 match the ten Animal values, so the offered animals
					// are all different. Indexing animalSpan assumes at most ten fully correct
					// questions. For example, with animalSpan shuffled to [3, 7, 0, ...] and
					// variantSpan to [2, 1, 3], the first three offers are "hermit2_shadow",
					// "rabbit1_shadow" and "crocodile3_shadow"; a fourth would reuse variant 2.
					List<int> animalSpan = Enumerable.Range(0, 10).ToList();
					List<int> variantSpan = Enumerable.Range(1, 3).ToList();
					animalSpan.Shuffle(RandomFactory);
					variantSpan.Shuffle(RandomFactory);

					for (int i = 0; i < _totalQuestionsCorrect; ++i)
					{
						string animalName = AnimalMediaName((Animal)animalSpan[i], variantSpan[i % variantSpan.Count]);
						IGraphic animal = InitializeGraphic(animalName, waitForDownload: false);
						_animalsToChooseFrom.Add(animal);
					}

					break;
				case 2:
					// Near-zero opacity keeps the background hidden until the FadeIn in case 3.
					_animalsBackground.Opacity = 0.01f;
					_animalsBackground.Location = Point.Origin;
					_animalsBackground.Resize(800, 600);
					
					_animalsToChooseFrom.EvenlyDistribute(
						new Point(0, 350), 
						new Point(800, 350));

					for (int i = 0; i < _animalsToChooseFrom.Count; ++i)
					{
						var animal = _animalsToChooseFrom[i];
						// Moves each animal up by half its height after EvenlyDistribute has
						// placed it on the y = 350 line.
						animal.Location += new Point(0, -(int)animal.Height/2);
						animal.Enable();
						animal.Pressed += AnimalPressedAsChoice;
					}

					if (_totalQuestionsCorrect > 1)
					{
						_chooseOneText.Resize(.25, true);
						_chooseOneText.Location = new Point(235.5, 60);
					}

					_sillyAnimalEarnedAudio.Started += ChooseSillyAnimalAudioSequenceStarted;
					_sillyAnimalEarnedAudio.Stopped += ChooseSillyAnimalAudioSequenceStopped;

					break;
				case 3:
					_animalsBackground.FadeIn(StandardTweenDuration);
					StateManager.WaitFor(AudioManager.PlayInstruction(_sillyAnimalEarnedAudio));
					break;
				case 4:
					// With one animal there is no choice to make, so its press handler is removed
					// and it goes straight to placement.
					if (_totalQuestionsCorrect == 1)
					{
						_pickedAnimal = _animalsToChooseFrom.First();
						_pickedAnimal.Pressed -= AnimalPressedAsChoice;
						StateManager.GoToState(PlaceAnimalStateNum);
					}
					else
					{
						EnableUserInput(15000, false);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void ChooseSillyAnimalAudioSequenceStarted(object sender, AudioEventArgs e)
		{
			for(int i = 0; i < _animalsToChooseFrom.Count; i++)
			{
				_animalsToChooseFrom[i].StartFlashing ();
			}
		}

		private void ChooseSillyAnimalAudioSequenceStopped(object sender, AudioEventArgs e)
		{
			for(int i = 0; i < _animalsToChooseFrom.Count; i++)
			{
				_animalsToChooseFrom[i].StopFlashing ();
			}
		}

		/// <summary>
		/// Keeps the pressed animal, disposes the other offers and the "choose one" caption, then
		/// moves to placement. The caption is created whenever more than one animal is offered.
		/// </summary>
		private void AnimalPressedAsChoice(object sender, PressEventArgs e)
		{
			_pickedAnimal = sender as IGraphic;
			_pickedAnimal.Pressed -= AnimalPressedAsChoice;
			_chooseOneText.Dispose ();
			
			for (int i = 0; i < _animalsToChooseFrom.Count; ++i)
			{
				if (_animalsToChooseFrom[i]  != _pickedAnimal)
					_animalsToChooseFrom[i].Dispose();
			}

			StateManager.GoToState(PlaceAnimalStateNum);
		}

		protected List<IGraphic> test_animalsToChooseFrom { get { return _animalsToChooseFrom; } }

		
		//Placing and waiting for answers
		private IGraphic _pickedAnimal;
		private Point _pickedAnimalPoint;

		/// <summary>
		/// Builds names such as Tiger, variant 2 → "tiger2_shadow". LetsGo reverses this by
		/// dropping the last 8 characters (the single variant digit plus "_shadow"), so variants
		/// must stay one digit.
		/// </summary>
		protected static string AnimalMediaName(Animal animal, int variant)
		{
			return string.Format("{0}{1}_shadow", animal.ToString().ToLowerInvariant(), variant);
		}

		/// <summary>
		/// Case 0 rebuilds the saved scene from the activity data. A scene holds MaxAnimalsInScene
		/// (11) animals, and full scenes are set aside rather than shown. For example, 25 saved
		/// animals give 25 / 11 = 2 full scenes: 22 are kept in the completed lists and the
		/// remaining 3 are shown on background "reward3".
		/// </summary>
		[State(PlaceAnimalStateNum)]
		public void PlaceAnimal()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_moveAnimalsOnTheScreen = InitializeAudio("MG_61", AudioType.Narrator);
					_whenYoureFinished = InitializeAudio("MG_62", AudioType.Narrator);
					_clickLetsGo = InitializeAudio("MG_25", AudioType.Narrator);

					_savedAnimals = new List<IGraphic>();
					var animals = UnpackAnimalListFromString(GetActivitySpecific("animals", string.Empty));
					var variants = UnpackVariantListFromString(GetActivitySpecific("variants", string.Empty));
					var points = UnpackAnimalLocationListFromString(GetActivitySpecific("locations", string.Empty));

					int numScenesCompleted = animals.Count/MaxAnimalsInScene;

					_completedSceneAnimals = animals.Take(numScenesCompleted*MaxAnimalsInScene).ToList();
					_completedSceneVariants = variants.Take(numScenesCompleted*MaxAnimalsInScene).ToList();
					_completedScenePoints = points.Take(numScenesCompleted*MaxAnimalsInScene).ToList();

					animals = animals.Skip(numScenesCompleted*MaxAnimalsInScene).ToList();
					variants = variants.Skip(numScenesCompleted*MaxAnimalsInScene).ToList();
					points = points.Skip(numScenesCompleted*MaxAnimalsInScene).ToList();

					// The three saved lists are read by the same index, so they must have equal
					// lengths in the same order, as LetsGo writes them.
					for (int i = 0; i < animals.Count; ++i)
					{
						IGraphic animal = InitializeGraphic(AnimalMediaName(animals[i], variants[i]), waitForDownload: false);
						animal.Location = points[i];
						_savedAnimals.Add(animal);
					}

					_animalSceneBackground = InitializeGraphic(
						AnimalSceneBackgroundName(numScenesCompleted + 1),
						waitForDownload: false);
					break;
				case 1:
					_clickLetsGo.Started += ClickLetsGoStarted;
					_clickLetsGo.Stopped += ClickLetsGoStopped;
					_whenYoureFinished.Started += ClickLetsGoStarted;
					_whenYoureFinished.Stopped += ClickLetsGoStopped;

					_moveAnimalsOnTheScreen.Started += MoveTheAnimalsStarted;
					_moveAnimalsOnTheScreen.Stopped += MoveTheAnimalsStopped;

					_moveAnimalsAudioSequence = InitializeAudioSequence(_moveAnimalsOnTheScreen, _whenYoureFinished);
					
					_animalSceneBackground.Opacity = 0.01f;
					_animalSceneBackground.Location = Point.Origin;
					_animalSceneBackground.Resize(800, 600);

					// _pickedAnimal is set only when at least one question was fully correct.
					if (_totalQuestionsCorrect > 0)
					{
						_pickedAnimal.ZIndex = AnimalZIndex;
					}

					for (int i = 0; i < _savedAnimals.Count; ++i)
					{
						var animal = _savedAnimals[i];
						animal.Opacity = 0.01f;
						animal.Resize(AnimalScaleFactor, true);
						animal.ZIndex = AnimalZIndex;
						animal.PressMoved += AnimalPressMoved;
					}

					break;
				case 2:
					StateManager.WaitFor(_animalSceneBackground.FadeIn(StandardTweenDuration));
					for (int i = 0; i < _savedAnimals.Count; ++i)
					{
						StateManager.WaitFor(_savedAnimals[i].FadeIn(StandardTweenDuration));
					}
					break;
				case 3:
					if (_totalQuestionsCorrect > 0)
					{
						_savedAnimals.Add(_pickedAnimal);
						_pickedAnimal.Resize(AnimalScaleFactor, true);
						_pickedAnimal.PressMoved += AnimalPressMoved;

						// The target point puts the animal's centre at (400, 400), using its size
						// at this point. For a 100 by 80 animal the location becomes (350, 360).
						_pickedAnimalPoint = new Point(400, 400) -
							new Point (_pickedAnimal.Width/2.0, _pickedAnimal.Height/2.0);
						
						StateManager.WaitFor(_pickedAnimal.SlideTo(_pickedAnimalPoint, StandardTweenDuration));
						StateManager.WaitFor(_pickedAnimal.ResizeTo(AnimalScaleFactor, StandardTweenDuration));
					}
					break;
				case 4:
					// Every placement run ends in one of the two closing states, chosen by whether
					// any animal was earned.
					StateManager.GoToState(_totalQuestionsCorrect > 0 ? SomeCorrectStateNum : ZeroCorrectStateNum);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void MoveTheAnimalsStarted(object sender, AudioEventArgs e)
		{
			for(int i = 0; i < _savedAnimals.Count; i++)
			{
				_savedAnimals[i].StartFlashing ();
			}
		}

		private void MoveTheAnimalsStopped(object sender, AudioEventArgs e)
		{
			for(int i = 0; i < _savedAnimals.Count; i++)
			{
				_savedAnimals[i].StopFlashing ();
			}
		}

		/// <summary>
		/// The GoAhead button stops flashing while the "click let's go" or "when you're finished"
		/// narration plays, and resumes when it ends.
		/// </summary>
		private void ClickLetsGoStarted(object sender, AudioEventArgs e)
		{
			NavBar.StopFlashing(NavBarButton.GoAhead);
		}

		private void ClickLetsGoStopped(object sender, AudioEventArgs e)
		{
			NavBar.StartFlashing(NavBarButton.GoAhead);
		}

		/// <summary>
		/// Centres the animal on the press point, but only when the whole moved rectangle stays
		/// inside the 800 by 600 screen. For example, a 100 by 80 animal pressed at (30, 300) would
		/// start at x = -20, so it does not move.
		/// </summary>
		private void AnimalPressMoved(object sender, PressEventArgs e)
		{
			var animal = sender as IGraphic;
			if (animal != null)
			{
				Point pt = e.Point - animal.ScreenRect.RelativeCenter;
				Rect rect = animal.ScreenRect;
				rect.X = pt.X;
				rect.Y = pt.Y;

				if(FullScreenRect.Contains(rect))
					animal.Location = e.Point - animal.ScreenRect.RelativeCenter;
			}
		}

		/// <summary>
		/// The entries use the names written by LetsGo. Empty entries, including the one after the
		/// trailing '$', are dropped, so an empty saved string gives an empty list. An entry that
		/// is not an Animal name makes Enum.Parse throw.
		/// </summary>
		private List<Animal> UnpackAnimalListFromString(string intString)
		{
			string[] animalString = intString.Split(new []{ListSeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
			List<Animal> stickers = new List<Animal>();

			for (int i = 0; i < animalString.Count(); ++i)
			{
				stickers.Add((Animal) Enum.Parse(typeof(Animal), animalString.ElementAt(i)));
			}

			return stickers;
		}

		private List<int> UnpackVariantListFromString(string intString)
		{
			string[] variantString = intString.Split(new []{ListSeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
			List<int> ints = new List<int>();

			for (int i = 0; i < variantString.Count(); ++i)
			{
				ints.Add(int.Parse(variantString.ElementAt(i)));
			}

			return ints;
		}

		/// <summary>
		/// Each entry is a Point as written by LetsGo. Splitting on brackets, commas and spaces
		/// leaves the two coordinates, which become X and Y.
		/// </summary>
		private List<Point> UnpackAnimalLocationListFromString(string pointString)
		{
			string[] sizeDataPairs = pointString.Split(new []{ListSeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
			List<Point> pointList = new List<Point>();

			for (int i = 0; i < sizeDataPairs.Count(); ++i)
			{
				string[] values = sizeDataPairs.ElementAt(i).Split(new[] { '(', ')', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				pointList.Add(new Point(double.Parse(values[0]), double.Parse(values[1])));
			}

			return pointList;
		}

		/// <summary>
		/// The count must stay ten to match Enumerable.Range(0, 10) in ChooseAnimal. Saved data
		/// holds the names, so lowercase names must keep matching media names, and capitalised
		/// names must keep matching these values.
		/// </summary>
		protected enum Animal
		{
			Crocodile,
			Elephant,
			Goat,
			Hermit,
			Monkey,
			Mouse,
			Panda,
			Rabbit,
			Snake,
			Tiger
		}

		protected string AnimalSceneBackgroundName(int sceneNum)
		{
			return string.Format("reward{0}", sceneNum);
		}

		private const int StandardTweenDuration = 500;
		private const double InvisibleOpacity = .01;

		/// <summary>
		/// Enables dragging for every scene animal, including the new one, shows GoAhead and plays
		/// the move instructions. The timer in case 2 repeats: each firing disables the animals and
		/// prompts to click "let's go". LetsGo stops the timer.
		/// </summary>
		[State(SomeCorrectStateNum)]
		public void SomeCorrectState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					for(int i = 0; i < _savedAnimals.Count; i++)
					{
						_savedAnimals[i].Enable();
					}
					NavBar.EnableButton(NavBarButton.GoAhead, false);
					NavBar.LegacyShow(false, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_moveAnimalsAudioSequence));
					break;
				case 1:
					EnableUserInput(15000, false);
					break;
				case 2://Wait 15 seconds
					_someCorrectTimer = InitializeActivityTimer(15000, (object sender, ActivityTimerEventArgs args) =>
					{
						for (int i = 0; i < _savedAnimals.Count; i++)
						{
							_savedAnimals[i].Disable ();
						}
						AudioManager.PlayInstruction(_clickLetsGo);
					}, repeats: true);
					_someCorrectTimer.Start();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}

		}
		private IActivityTimer _someCorrectTimer = null;

		[State(ZeroCorrectStateNum)]
		public void ZeroCorrectState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_niceTryKeepPracticing = InitializeAudio("MG_60", AudioType.Narrator);
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_niceTryKeepPracticing));
					break;
				case 2:
					NavBar.EnableButton(NavBarButton.GoAhead, false);
					NavBar.LegacyShow(false, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_clickLetsGo));
					break;
				case 3:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Stops the reminder timer, then saves the scene if PlaceAnimal has run. Completed-scene
		/// entries come first, then the animals on screen, in the same order in all three keys, so
		/// index i refers to one animal. For example, "rabbit1_shadow" adds "Rabbit$" to animals
		/// and "1$" to variants, and its location plus "$" to locations.
		/// </summary>
		public override void LetsGo()
		{
			if(_someCorrectTimer != null)
			{	
				_someCorrectTimer.Stop ();
				_someCorrectTimer.Dispose ();
			}

			if (_savedAnimals != null)
			{
				var dict = new Dictionary<string, string>();

				var sbAnimals = new StringBuilder();
				for (int i = 0; i < _completedSceneAnimals.Count; i++)
				{
					sbAnimals.Append(_completedSceneAnimals[i]);
					sbAnimals.Append(ListSeparatorChar);
				}
				for (int i = 0; i < _savedAnimals.Count; i++)
				{
					var mediaName = _savedAnimals[i].MediaName;
					// Removing 8 characters strips the variant digit and "_shadow"; for
					// "tiger2_shadow", "tiger" is left, and the next step turns it into "Tiger".
					var s = mediaName.Remove(mediaName.Length - 8);

					//Making the names consistent with our enums
					s = char.ToUpper(s[0]) + s.Substring(1);

					object enumed = Enum.Parse(typeof(Animal), s);
					sbAnimals.Append(enumed);
					sbAnimals.Append(ListSeparatorChar);
				}
				dict.Add("animals", sbAnimals.ToString());

				var sbVariants = new StringBuilder();
				for (int i = 0; i < _completedSceneVariants.Count; i++)
				{
					sbVariants.Append(_completedSceneVariants[i]);
					sbVariants.Append(ListSeparatorChar);
				}
				for (int i = 0; i < _savedAnimals.Count; i++)
				{
					var mediaName = _savedAnimals[i].MediaName;
					// In a name built by AnimalMediaName, the character 8 places from the end is
					// the single variant digit.
					var s = mediaName[mediaName.Length - 8];
					sbVariants.Append(s);
					sbVariants.Append(ListSeparatorChar);
				}
				dict.Add("variants", sbVariants.ToString());

				var sbPoints = new StringBuilder();
				for (int i = 0; i < _completedScenePoints.Count; i++)
				{
					sbPoints.Append(_completedScenePoints[i]);
					sbPoints.Append(ListSeparatorChar);
				}
				for (int i = 0; i < _savedAnimals.Count; i++)
				{
					var pt = _savedAnimals[i].Location;
					sbPoints.Append(pt);
					sbPoints.Append(ListSeparatorChar);
				}
				dict.Add("locations", sbPoints.ToString());



				SetSavedData(dict);
			}

			base.LetsGo();

		}

		private const int OptionZIndex = 1;
		private const int AnimalZIndex = 1;
		/// <summary>
		/// When the saved animals reach this count, the next PlaceAnimal run treats them as a full
		/// scene and opens the next reward background.
		/// </summary>
		private const int MaxAnimalsInScene = 11;
		private const double AnimalScaleFactor = .5;
		private readonly Rect FullScreenRect = new Rect(0, 0, 800, 600);

		private const int OptionBoxSide = 145;

		/// <summary>
		/// The separator must not appear in animal names, variant digits or the text of a Point, or
		/// the unpack methods would split entries wrongly.
		/// </summary>
		private readonly char ListSeparatorChar = '$';

		/// <summary>
		/// The progress-dot factory is kept so that AskQuestion can create the dots once the
		/// question count is known.
		/// </summary>
		public SillyAnimals(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory) 
			: base(dependencies)
		{
			_progressDotsFactory = progressDotsFactory;
		}
	}
}
