/*
 * Runs a two-choice quiz activity as a state machine. Each [State] method is called with a rising
 * StateManager.Interaction number, does one step per call, and jumps elsewhere with GoToState.
 * Intro loads the dataset and plays a video. AnswerQuestions and BeginNewQuestion show each
 * question, and the check button's press handler sends control to the correct or incorrect branch.
 * Those branches update progress dots, booster bits and a growing landmark. Questions missed on
 * the first pass get one shuffled second chance appended to _questionOrder. Every first-pass miss
 * is then reviewed in a click-through list laid out by QuestionMode, and the activity ends in
 * LetsGo_State.
 */
using SelvoVel.Extensions;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.StopTheTimeBugs
{
	/// <summary>
	/// Activity whose states are keyed by the integer constants below; the [State] attribute on
	/// each method binds it to one id, and GoToState calls use the same ids.
	/// </summary>
	[ProductFeature(Product.WL)]
	[ActivityVisibility(ReleaseLevel.Public)]
	public class StopTheTimeBugs : Activity
	{
		/// <summary>
		/// State ids; they must stay unique because each is used both in a [State] attribute and as
		/// a GoToState target.
		/// </summary>
		protected const int Intro_State = 1;
		protected const int AnswerQuestions_State = 2;
		protected const int BeginNewQuestion_State = 3;
		protected const int CorrectAnswerGeneral_State = 4;
		protected const int CorrectAnswerMode1_State = 5;
		protected const int CorrectAnswerMode2_State = 6;
		protected const int CorrectAnswerMode3_State = 7;
		protected const int CorrectAnswerGeneralEnd_State = 8;
		protected const int IncorrectAnswerGeneral_State = 9;
		protected const int ReviewOfIncorrectsGeneral_State = 10;
		protected const int ReviewOfIncorrectsMode1_State = 11;
		protected const int LeftColumnEnabledMode1_State = 12;
		protected const int LeftColumnClickedMode1_State = 13;
		protected const int RightColumnEnabledMode1_State = 14;
		protected const int RightColumnClickedMode1_State = 15;
		protected const int ReviewOfIncorrectsMode2_State = 16;
		protected const int ListItemClickedMode2_State = 17;
		protected const int ReviewOfIncorrectsMode3_State = 18;
		protected const int ListItemClickedMode3_State = 19;
		protected const int CorrectFeedback_State = 20;
		protected const int LetsGo_State = 21;
		/// <summary>
		/// Progress dot colors: dots start white, turn green on a first-try correct answer, orange
		/// on a first-pass miss, then yellow or red when a second-round answer is correct or wrong.
		/// </summary>
		private static readonly Color PROGRESS_GREEN_COLOR = new Color(50, 112, 14);
		private static readonly Color PROGRESS_ORANGE_COLOR = new Color(133, 56, 6);
		private static readonly Color PROGRESS_YELLOW_COLOR = new Color(215, 215, 0);
		private static readonly Color PROGRESS_RED_COLOR = new Color(197, 16, 26);
		//Sprites
		private IGraphic _background;
		/// <summary>
		/// Only created when _landmarkHasLayer is set by InitializeData, so it stays null for the
		/// other landmark layouts and every use is guarded by that flag.
		/// </summary>
		private IGraphic _additionalBGLayer;
		private IGraphic _landmark;
		private IGraphic _questionBox;
		private IGraphic _ansBox1;
		private IGraphic _ansBox2;
		/// <summary>
		/// Parent of the question box, both answer boxes, the check button and the question icon;
		/// hiding it hides the whole question UI at once.
		/// </summary>
		private IGraphic _trasptBoxMed;
		/// <summary>
		/// Shown in place of _trasptBoxMed after a correct answer and holds _correctFdbkText; the
		/// two boxes sit at the same location and are toggled rather than moved.
		/// </summary>
		private IGraphic _opaqueBoxMed;
		/// <summary>
		/// Created only when the review stage starts; the column headers and review texts are its
		/// children.
		/// </summary>
		private IGraphic _opaqueBoxLarge;
		private IGraphic _check;
		private IGraphic _icon;
		/// <summary>
		/// Transparent rectangle sized in PlaceInterfaceGraphics so the dots can be spread evenly
		/// across it.
		/// </summary>
		private IRectangleSprite _progressDotContainer;
		/// <summary>
		/// One dot per first-pass question, indexed by _questionCounter; second-round answers
		/// recolor the leftmost orange dot instead of indexing.
		/// </summary>
		private IGraphic[] _progressDots;
		//Text Sprites
		private IText _question;
		private IText _answer1;
		private IText _answer2;
		/// <summary>
		/// Child of _opaqueBoxMed; in QuestionMode 2 it holds the question and the feedback joined
		/// with a dash, so CorrectMode2 can highlight each half in turn.
		/// </summary>
		private IText _correctFdbkText;
		//Review Stage text sprite(s)
		private IText _leftColumnHeader;
		private IText _rightColumnHeader;
		/// <summary>
		/// Filled by CreateReviewTextsMode1 according to each missed question's correct answer; a
		/// text counts as reviewed once it is grayed.
		/// </summary>
		private List<IText> _leftColumnTexts;
		private List<IText> _rightColumnTexts;
		/// <summary>
		/// Single review list used by QuestionModes 2 and 3.
		/// </summary>
		private List<IText> _oneColumnTexts;
		/// <summary>
		/// Points at whichever review list the flash timer and StopFlashingCurrentColumn act on; it
		/// is set before the click-answer instruction plays.
		/// </summary>
		private List<IText> _currentReviewColumnTexts;
		//Review Stage icons
		private List<IGraphic> _reviewIcons;
		//Timers
		private IActivityTimer _columnFlashTimer;
		/// <summary>
		/// Phase of the column flash: true means the next timer tick highlights, false means it
		/// unhighlights.
		/// </summary>
		private Boolean _columnFlashOn;
		//Audio
		private IAudio _introAudio;
		private IAudio _summary1;
		/// <summary>
		/// Optional L1 clips; they stay null when the media set has no matching L1 entry, and the
		/// sequence builders check for null before adding them.
		/// </summary>
		private IAudio _summary1L1;
		private IAudio _summary1bL1;
		private IAudio _summary2;
		private IAudio _instruct1;
		private IAudio _instruct2;
		private IAudio _reminder1;
		private IAudio _reminder1B;
		private IAudio _reminder2;
		/// <summary>
		/// Replaced for every question by GetNextQuestion, which also attaches the handlers that
		/// highlight the question box while it plays.
		/// </summary>
		private IAudio _questionAudio;
		private IAudio _rewardAudio;
		private IAudio _youDidIt;
		private IAudio _answerChoice1Audio;
		private IAudio _answerChoice2Audio;
		private IAudio _anotherChance;
		private IAudio _correctFdbk1;
		private IAudio _correctFdbk2;
		private IAudio _dontForget;
		private IAudio _letsReview;
		private IAudio _leftReviewAudio;
		private IAudio _rightReviewAudio;
		private IAudio _clickAnswer;
		private IAudio _letsGo;
		private IAudio _incorrectSFX;
		private IAudio _correctSFX;
		private IAudio _allCorrectSFX;

		private IVideo _introVid;
		private IVideo _reward;

		/// <summary>
		/// Kept after the first question so BeginNewQuestion can register it as the last
		/// instruction for every later question.
		/// </summary>
		private AudioSequence _instructSequence;
		// Other gameplay related fields
		private int _questionCounter; // the question index position
		/// <summary>
		/// Counts correct answers from both rounds; it drives the landmark size and the all-correct
		/// check in CorrectEndState.
		/// </summary>
		private int _correctCounter;
		/// <summary>
		/// Reset on every correct answer and whenever a reminder is queued, so only an unbroken run
		/// of misses can reach the reminder threshold.
		/// </summary>
		private int _consecutiveIncorrects;
		// Review stage text that was clicked
		private IText _clickedToReview;
		/// <summary>
		/// Which answer box (1 or 2) holds the correct answer for the current question;
		/// _answerChosen compares the chosen box with it.
		/// </summary>
		private int _correctBox;
		private Boolean _landmarkHasLayer;
		/// <summary>
		/// Computed at the end of GetNextQuestion and read when the next question's audio sequence
		/// is built.
		/// </summary>
		private Boolean _giveReminder;
		private readonly StopTheTimeBugsDatasetData _datasetData;
		/// <summary>
		/// Written and read only by CorrectMode2.
		/// </summary>
		private string question;
		// This determines the order of the question numbers, shuffled with the random factory
		private List<int> _questionOrder;
		/// <summary>
		/// First-pass misses, added in Incorrect only while _questionCounter &lt;
		/// NumberOfQuestions; its Count extends the total number of questions asked.
		/// </summary>
		private List<int> _secondRoundQuestions;
		/// <summary>
		/// Same indices as _secondRoundQuestions, never trimmed, so the review lists every
		/// first-pass miss, including those answered correctly in round two.
		/// </summary>
		private List<int> _questionsToReview;
		/// <summary>
		/// Landmark position and full-size registration point chosen in InitializeData; the
		/// registration point is scaled by the same fraction as the landmark.
		/// </summary>
		private Point _landmarkLoc;
		private Point _landmarkRegPoint;
		/// <summary>
		/// Set once when the second round begins; it switches booster bits and dot recoloring to
		/// the second-round rules.
		/// </summary>
		private Boolean _onSecondChance;
		/// <summary>
		/// True when all questions share exactly two distinct answer strings; _staticAnswerBoxes
		/// then pins each string to one side of the screen.
		/// </summary>
		private Boolean _onlyTwoPossibleChoices;
		private Boolean _staticAnswerBoxes;
		private string _leftAnswerBoxString;

		/// <summary>
		/// Read-only protected accessors that expose private gameplay state to derived classes;
		/// they have no side effects.
		/// </summary>
		protected IGraphic test_ansBox1
		{
			get
			{
				return _ansBox1;
			}
		}

		protected IGraphic test_ansBox2
		{
			get
			{
				return _ansBox2;
			}
		}

		protected IGraphic test_check
		{
			get
			{
				return _check;
			}
		}

		protected IText test_question
		{
			get
			{
				return _question;
			}
		}

		protected int test_questionCounter
		{
			get
			{
				return _questionCounter;
			}
		}

		protected int test_correctBox
		{
			get
			{
				return _correctBox;
			}
		}

		protected int test_correctCounter
		{
			get
			{
				return _correctCounter;
			}
		}

		protected int test_consecutiveIncorrects
		{
			get
			{
				return _consecutiveIncorrects;
			}
		}

		protected List<int> test_secondRoundQuestions
		{
			get
			{
				return _secondRoundQuestions;
			}
		}

		protected List<IText> test_leftColumnTexts
		{
			get
			{
				return _leftColumnTexts;
			}
		}

		protected List<IText> test_rightColumnTexts
		{
			get
			{
				return _rightColumnTexts;
			}
		}

		protected List<IText> test_oneColumnTexts
		{
			get
			{
				return _oneColumnTexts;
			}
		}

		protected List<IText> test_currentReviewColumnTexts
		{
			get
			{
				return _currentReviewColumnTexts;
			}
		}

		protected StopTheTimeBugsDatasetData test_datasetData
		{
			get
			{
				return _datasetData;
			}
		}

		/// <summary>
		/// Loads the dataset rows for the current DataSet once; every state reads _datasetData, so
		/// it must be ready before Intro runs.
		/// </summary>
		public StopTheTimeBugs(ActivityDependencies dependencies) : base(dependencies)
		{
			var dataProvider = new StopTheTimeBugsDataProvider(dependencies.DynamicDataProvider);
			_datasetData = dataProvider.GetDatasetData(DataSet);
		}

		/// <summary>
		/// Interaction 0 prepares question order and landmark layout, 1 loads the intro video, 2
		/// places it on top (ZIndex 999) and waits for playback, 3 starts the quiz.
		/// </summary>
		[State(Intro_State)]
		public void Intro()
		{
			switch (StateManager.Interaction)
			{

				case 0:
					InitializeData();
					break;
				case 1:
					_introVid = InitializeVideo("intro", null, true);
					break;
				case 2:
					_introVid.Location = new Point(0, 0);
					_introVid.ZIndex = 999;
					StateManager.WaitFor(_introVid.Play());
					break;
				case 3:
					StateManager.GoToState(AnswerQuestions_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Shared entry for every question. Interactions 3–5 (intro, summary and instruction audio)
		/// run only for the first question, because interaction 2 jumps straight to
		/// BeginNewQuestion when _questionCounter is at least 1.
		/// </summary>
		[State(AnswerQuestions_State)]
		public void AnswerQuestions()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Initialize Graphics should happen before this point
					if (_questionCounter == 0)
					{
						// The first question builds all sprites and audio; GetNextQuestion below
						// depends on them.
						InitializeGameMedia();
					}
					else if (_questionCounter == _datasetData.NumberOfQuestions)
					{
						var randomOrder = new List<int>(_secondRoundQuestions);
						randomOrder.Shuffle(RandomFactory);
						for (int i = 0; i < randomOrder.Count; i++)
						{
							_questionOrder.Add(randomOrder[i]);
						}
						_anotherChance = InitializeAudio("giveAnotherChance");
						_onSecondChance = true;
					}

					GetNextQuestion();
					break;

				case 1:
					// PlaceInterfaceGraphics needs the sprites that InitializeGameMedia created in
					// interaction 0, so it runs here rather than earlier.
					if (_questionCounter == 0)
					{
						// Initialize location and form of graphics
						PlaceInterfaceGraphics();
						// fade out intro video
						StateManager.WaitFor(_introVid.FadeOut(1000));

					}
					else if (_questionCounter == _datasetData.NumberOfQuestions)
					{
						// Play "Another Chance" audio
						StateManager.WaitFor(AudioManager.Play(_anotherChance));
					}

					// Centers the icon and the question text as one group: the icon is shifted
					// left of center by half the text's natural width plus 10 px, and the text is
					// left-aligned 10 px to the right of the icon.
					if (_datasetData.HasQuestionIcons)
					{
						_icon.Location = new Point(_questionBox.X + _questionBox.Width / 2 - _icon.Width / 2 - _question.NaturalWidth / 2 - 10, _questionBox.Y + _questionBox.Height / 2 - _icon.Height / 2);
						_question.TextAlignment = TextAlignment.Left;
						_question.Location = new Point((_icon.X + _icon.Width) - _questionBox.X + 10, _question.Y);
					}
					break;
				case 2:
					// Highlighting is reapplied here after interaction 1 may have changed the
					// question's alignment and position.
					if (!String.IsNullOrEmpty(_datasetData.Questions[_questionOrder[_questionCounter]].PartOfQuestion))
					{
						_question.HighlightText(_datasetData.Questions[_questionOrder[_questionCounter]].PartOfQuestion, 1);
					}

					if (_questionCounter == 0)
					{
						// The intro video is released only after the fade-out in interaction 1 has
						// finished.
						_introVid.Dispose();
					}
					if (_questionCounter >= 1) StateManager.GoToState(BeginNewQuestion_State);
					break;

				case 3:
					// Play the intro audio
					if (DataSet != 1) StateManager.WaitFor(AudioManager.Play(_introAudio));
					break;

				case 4:
					var summaryAudio = GetSummaryAudioSequence();
					StateManager.WaitFor(AudioManager.Play(summaryAudio));
					break;

				case 5:
					// Stored in a field so later questions can set it as the last instruction
					// without rebuilding it.
					_instructSequence = GetInstructionAudioSequence();
					StateManager.WaitFor(AudioManager.Play(_instructSequence));
					break;

				case 6:
					StateManager.GoToState(BeginNewQuestion_State);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Plays instruct2 after instruct1 only when the optional L1 clip was found in
		/// InitializeGameMedia.
		/// </summary>
		private AudioSequence GetInstructionAudioSequence()
		{
			if (_instruct2 != null)
			{
				return InitializeAudioSequence(_instruct1, _instruct2);
			}
			else
			{
				return InitializeAudioSequence(_instruct1);
			}
		}

		/// <summary>
		/// Adds summary2 after summary1 only when the optional L2 clip was found.
		/// </summary>
		private AudioSequence GetSummaryAudioSequence()
		{
			if (_summary2 != null)
			{
				return InitializeAudioSequence(_summary1, _summary2);
			}
			else
			{
				return InitializeAudioSequence(_summary1);
			}
		}

		/// <summary>
		/// Plays the optional reminder and the question, then enables the boxes with the check
		/// button grayed and disabled until an answer box is pressed.
		/// </summary>
		[State(BeginNewQuestion_State)]
		public void BeginNewQuestion()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					var intro = GetReminderAndQuestionAudioSequence();
					StateManager.WaitFor(AudioManager.Play(intro));
					AudioManager.SetLastInstruction(_instructSequence);
					break;
				case 1:
					_questionBox.Enable();
					_ansBox1.Enable();
					_ansBox2.Enable();
					_check.Gray();
					_check.Disable();
					// From here on, input arrives through the answer box and check button press
					// handlers; the check handler moves the state machine on.
					EnableUserInput(15000, false);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Builds the spoken lead-in for a question. When a reminder is due it also zeroes
		/// _consecutiveIncorrects, so another reminder needs a fresh run of misses. Reminder1
		/// always comes first; the order of the two optional clips depends on whether the student's
		/// L1 is English. The question clip always comes last.
		/// </summary>
		private AudioSequence GetReminderAndQuestionAudioSequence()
		{
			var sequence = InitializeAudioSequence();
			if (_giveReminder)
			{
				_consecutiveIncorrects = 0;
				sequence.Audios.Add(_reminder1);
				if (Student.L1 != Language.English)
				{
					if (_reminder1B != null)
					{
						sequence.Audios.Add(_reminder1B);
					}
					if (_reminder2 != null)
					{
						sequence.Audios.Add(_reminder2);
					}
				}
				else
				{
					if (_reminder2 != null)
					{
						sequence.Audios.Add(_reminder2);
					}
					if (_reminder1B != null)
					{
						sequence.Audios.Add(_reminder1B);
					}
				}
			}
			sequence.Audios.Add(_questionAudio);
			return sequence;
		}

		/// <summary>
		/// Interaction 0 records the reward. In the first round it adds a green booster bit; in the
		/// second round it adds a yellow one and turns the leftmost orange dot yellow. That dot can
		/// be a different question's dot, but there are as many orange dots as second-round
		/// questions, so First always finds one.
		/// </summary>
		[State(CorrectAnswerGeneral_State)]
		public void CorrectGeneral()
		{
			Point iconLoc;
			switch (StateManager.Interaction)
			{
				case 0:
					if (!_onSecondChance)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Green);
					}
					else if (_onSecondChance)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
						_progressDots.First(x => x.GetColor() == PROGRESS_ORANGE_COLOR).SetColor(PROGRESS_YELLOW_COLOR);
					}
					_consecutiveIncorrects = 0;
					AudioManager.InterruptAllAudio();
					DisableUserInput(true);
					_check.StopFlashing();
					// Picks one of the numbered reward clips by Random(3) + 1.
					_rewardAudio = InitializeAudio("reward" + (Random(3) + 1));
					break;

				case 1:
					// Per-question dots exist only for first-pass positions; second-round dots
					// were already recolored in interaction 0.
					if (_questionCounter < _datasetData.NumberOfQuestions)
					{
						_progressDots[_questionCounter].SetColor(PROGRESS_GREEN_COLOR);
					}
					StateManager.WaitFor(AudioManager.Play(_rewardAudio));
					break;
				case 2:
					// Moves the icon into the opaque box before that box replaces the transparent
					// one. The saved screen Y minus the box's Y keeps the icon at the same height,
					// and X puts it 10 px left of the centered feedback text.
					if (_datasetData.HasQuestionIcons)
					{
						iconLoc = _icon.ScreenRect.TopLeft;
						_icon.ChangeParentTo(_opaqueBoxMed);
						_icon.Location = new Point(_correctFdbkText.Location.X + _correctFdbkText.Width / 2 - _correctFdbkText.NaturalWidth / 2 - _icon.NaturalWidth - 10, iconLoc.Y - _opaqueBoxMed.Y);
					}
					_trasptBoxMed.Visible = false;
					_opaqueBoxMed.Visible = true;
					// Only modes 1, 2 and 3 have a follow-up state.
					switch (_datasetData.QuestionMode)
					{
						case 1:
							StateManager.GoToState(CorrectAnswerMode1_State);
							break;
						case 2:
							StateManager.GoToState(CorrectAnswerMode2_State);
							break;
						case 3:
							StateManager.GoToState(CorrectAnswerMode3_State);
							break;
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}


		/// <summary>
		/// Plays the feedback clips for the question's 1-based number (index + 1) and then finishes
		/// the correct answer.
		/// </summary>
		[State(CorrectAnswerMode1_State)]
		public void CorrectMode1()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					InitializeCorrectFeedbackAudios(_questionOrder[_questionCounter] + 1);
					break;
				case 1:
					var audioSequence = GetCorrectFeedbackSequence();
					StateManager.WaitFor(AudioManager.Play(audioSequence));
					break;
				case 2:
					StateManager.GoToState(CorrectAnswerGeneralEnd_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Sequence of correctFdbk1 plus correctFdbk2 when InitializeCorrectFeedbackAudios found
		/// one; both fields must be set by that method first.
		/// </summary>
		private AudioSequence GetCorrectFeedbackSequence()
		{
			var audioSequence = InitializeAudioSequence(_correctFdbk1);
			if (_correctFdbk2 != null)
			{
				audioSequence.Audios.Add(_correctFdbk2);
			}
			return audioSequence;
		}

		private void InitializeCorrectFeedbackAudios(int questionNumber)
		{
			_correctFdbk1 = InitializeAudio("q" + questionNumber + "correctFdbk1");
			// The second feedback clip is optional and is looked up in L2. _correctFdbk2 is
			// cleared here, so a question with none plays no second clip.
			_correctFdbk2 = null;
			if (MediaSet.Audios.ContainsKey(new AudioLookup("q" + questionNumber + "correctFdbk2", Student.L2)))
			{
				_correctFdbk2 = InitializeAudio("q" + questionNumber + "correctFdbk2");
			}
		}

		/// <summary>
		/// Replays the whole question while highlighting the question half of the combined text,
		/// pauses 500 ms, then plays the feedback and highlights its half.
		/// </summary>
		[State(CorrectAnswerMode2_State)]
		public void CorrectMode2()
		{
			// play the really long question
			string qpartcorrectans;
			switch (StateManager.Interaction)
			{
				case 0:
					_correctFdbk1 = InitializeAudio("q" + (_questionOrder[_questionCounter] + 1) + "correctFdbk1");
					break;
				// We play the whole question, but we highlight only the part of the question that includes the answer
				case 1:
					question = _datasetData.Questions[_questionOrder[_questionCounter]].Question;
					StateManager.WaitFor(AudioManager.Play(_questionAudio));
					// We are never really sure of the audio level of the databased question audios, and we are using AudioManager.Play which
					// stops other audios. Other Question Audio is still playing at this point, so here we unhighlight the question before
					// highlighting only the part with the answer because things can be confusing otherwise
					_correctFdbkText.Unhighlight();
					_correctFdbkText.HighlightText(question, 1, true);
					break;
				case 2:
					StateManager.WaitFor(Delay(500));
					break;
				case 3:
					// we play the correct feedback and highlight the text
					qpartcorrectans = _datasetData.Questions[_questionOrder[_questionCounter]].CorrectFeedbackText;
					StateManager.WaitFor(AudioManager.Play(_correctFdbk1));
					_correctFdbkText.Unhighlight();
					_correctFdbkText.HighlightText(qpartcorrectans, 1, true);
					break;
				case 4:
					StateManager.GoToState(CorrectAnswerGeneralEnd_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(CorrectAnswerMode3_State)]
		public void CorrectMode3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_correctFdbk1 = InitializeAudio("q" + (_questionOrder[_questionCounter] + 1) + "correctFdbk1");
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_correctFdbk1));
					break;
				case 2:
					StateManager.GoToState(CorrectAnswerGeneralEnd_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Interaction 0 advances the counter and interaction 1 counts the correct answer before
		/// GrowLandmark uses it. With 10 questions and 2 first-pass misses, the total is 12. If
		/// both are answered correctly in round two, _correctCounter reaches 10 and the all-correct
		/// video plays before the review. If one is missed twice, the count ends at 9 and the
		/// review starts directly.
		/// </summary>
		[State(CorrectAnswerGeneralEnd_State)]
		public void CorrectEndState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Increment question counter to move onto the next question and start animation
					_questionCounter++;
					break;
				case 1:
					_correctCounter++;
					StateManager.WaitFor(AudioManager.Play(_correctSFX));
					StateManager.WaitFor(GrowLandmark());
					break;
				case 2:
					// if there are more questions, start a new question
					if (_questionCounter < (_datasetData.NumberOfQuestions + _secondRoundQuestions.Count)) StateManager.GoToState(AnswerQuestions_State);
					// Otherwise, determine whether to go to Correct or High Freq Feedback
					else if (_correctCounter == _datasetData.NumberOfQuestions) StateManager.GoToState(CorrectFeedback_State);
					else StateManager.GoToState(ReviewOfIncorrectsGeneral_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Handles a wrong answer in either round. First-pass misses are recorded for the second
		/// round and the review, and their dot turns orange. A second-round miss adds a red booster
		/// bit and turns the leftmost orange dot red, and nothing is recorded again.
		/// </summary>
		[State(IncorrectAnswerGeneral_State)]
		public void Incorrect()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (_onSecondChance)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Red);
						_progressDots.First(x => x.GetColor() == PROGRESS_ORANGE_COLOR).SetColor(PROGRESS_RED_COLOR);
					}
					_consecutiveIncorrects++;
					AudioManager.InterruptAllAudio();
					DisableUserInput(true);
					_check.StopFlashing();
					_check.Gray();
					if (_questionCounter < _datasetData.NumberOfQuestions)
					{
						_secondRoundQuestions.Add(_questionOrder[_questionCounter]);
						_questionsToReview.Add(_questionOrder[_questionCounter]);
						_progressDots[_questionCounter].SetColor(PROGRESS_ORANGE_COLOR);
					}
					break;
				case 1:
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSFX, 0.5f));
					break;
				// A first-pass miss enlarges the total, so missing the last first-pass question
				// still leads into the second round. For example, with 10 questions and one miss,
				// the counter reaches 10 and the total is 11.
				case 2:
					// Increment question counter to move onto the next question
					_questionCounter++;
					// If there are second round questions, then start a new question
					if (_questionCounter < (_datasetData.NumberOfQuestions + _secondRoundQuestions.Count)) StateManager.GoToState(AnswerQuestions_State);
					// Otherwise, go to Review Stage
					else StateManager.GoToState(ReviewOfIncorrectsGeneral_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Loads the review box and audio shared by all modes. The click-answer clip's Started and
		/// Stopped handlers start and stop the column flash, so every review instruction ending in
		/// that clip also ends the flash.
		/// </summary>
		[State(ReviewOfIncorrectsGeneral_State)]
		public void IncorrectReviewGeneral()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_opaqueBoxLarge = InitializeGraphic("opaque_box_large");
					_dontForget = InitializeAudio("dontforget", AudioType.Long);
					_letsReview = InitializeAudio("letsreview", AudioType.Long);
					_clickAnswer = InitializeAudio("clickanswer", AudioType.Long);
					_clickAnswer.Started += (object param0, AudioEventArgs param1) =>
					{
						StartFlashingCurrentColumn();
					};
					_clickAnswer.Stopped += (object param0, AudioEventArgs param1) =>
					{
						StopFlashingCurrentColumn();
					};
					break;
				case 1:
					// Shift to better location on screen and scale down to be usable with other lists
					// Initialize it to be hidden, and ShowLargeBox will be called in the review states
					_opaqueBoxLarge.Location = new Point(25, 20);
					_opaqueBoxLarge.Visible = false;
					// Get rid of the question and answer 
					_trasptBoxMed.Visible = false;
					_opaqueBoxMed.Visible = false;
					break;
				// Go to second stage of review
				case 2:
					switch (_datasetData.QuestionMode)
					{
						case 1:
							StateManager.GoToState(ReviewOfIncorrectsMode1_State);
							break;
						case 2:
							StateManager.GoToState(ReviewOfIncorrectsMode2_State);
							break;
						case 3:
							StateManager.GoToState(ReviewOfIncorrectsMode3_State);
							break;
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		/// <summary>
		/// Builds the two columns and restores partial highlights when the dataset's first question
		/// defines PartOfCorrect. After the lead-in audio it starts with the left column, or with
		/// the right one when no missed question has a left-column answer.
		/// </summary>
		[State(ReviewOfIncorrectsMode1_State)]
		public void IncorrectReviewMode1()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					CreateReviewTextsMode1();
					// For multi-part texts
					if (!String.IsNullOrEmpty(_datasetData.Questions[0].PartOfCorrect))
					{
						foreach (var text in _leftColumnTexts)
						{
							UnhighlightExceptForSpecialPart(text);
						}
						foreach (var text in _rightColumnTexts)
						{
							UnhighlightExceptForSpecialPart(text);
						}
					}
					break;
				case 1:
					ShowLargeBox(true);
					StateManager.WaitFor(AudioManager.Play(_dontForget));
					break;
				case 2:
					var summary = GetSummaryL1AudioSequence();
					StateManager.WaitFor(AudioManager.Play(summary));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_letsReview));
					break;
				case 4:
					if (_leftColumnTexts.Count > 0)
					{
						StateManager.GoToState(LeftColumnEnabledMode1_State);
					}
					else
					{
						StateManager.GoToState(RightColumnEnabledMode1_State);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Builds the review lead-in. It uses the L1 summary when one was found, otherwise
		/// summary1. summary1b plays before summary2 unless the L1 is English and DataSet is one of
		/// the numbers in ls, in which case the order is reversed; missing optional clips are
		/// skipped.
		/// </summary>
		private AudioSequence GetSummaryL1AudioSequence()
		{
			var ls = new List<int> {
				LetsGo_State,
				22,
				23,
				24,
				55,
				56,
				57,
				58
			};
			var sequence = InitializeAudioSequence();
			if (_summary1L1 != null)
			{
				sequence.Audios.Add(_summary1L1);
			}
			else
			{
				sequence.Audios.Add(_summary1);
			}
			if (Student.L1 != Language.English || !ls.Contains(DataSet))
			{
				if (_summary1bL1 != null)
				{
					sequence.Audios.Add(_summary1bL1);
				}
				if (_summary2 != null)
				{
					sequence.Audios.Add(_summary2);
				}
			}
			else
			{

				if (_summary2 != null)
				{
					sequence.Audios.Add(_summary2);
				}
				if (_summary1bL1 != null)
				{
					sequence.Audios.Add(_summary1bL1);
				}
			}
			return sequence;
		}

		/// <summary>
		/// Plays the left-column instruction with flashing, then enables only ungrayed left texts
		/// so already reviewed items cannot be picked again.
		/// </summary>
		[State(LeftColumnEnabledMode1_State)]
		public void LeftColumnEnabled()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_currentReviewColumnTexts = _leftColumnTexts;
					_leftReviewAudio = InitializeAudio("ReviewLeftColumn", AudioType.Long);
					break;
				case 1:
					// Flashing is started both here and by _clickAnswer's Started handler; the
					// null check in StartFlashingCurrentColumn keeps this to one timer.
					var sequence = InitializeAudioSequence(_leftReviewAudio, _clickAnswer);
					sequence.Started += (Object param0, AudioSequenceEventArgs param1) =>
					{
						StartFlashingCurrentColumn();
					};
					StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
					break;
				case 2:
					var textsToEnable = _leftColumnTexts.Where(text => !text.IsGrayed);
					textsToEnable.ToList().ForEach(text => text.Enable());
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Reviews one left-column item: it plays that question's feedback, grays the item to mark
		/// it done, then waits for the next press.
		/// </summary>
		[State(LeftColumnClickedMode1_State)]
		public void LeftColumnClicked()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_clickedToReview.Unhighlight();
					_clickedToReview.Disable();
					UnhighlightExceptForSpecialPart(_clickedToReview);
					InitializeCorrectFeedbackAudios((int)_clickedToReview.Vars["Index"] + 1);
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(GetCorrectFeedbackSequence()));
					break;
				case 2:
					_clickedToReview.Gray();
					EnableUserInput(15000, false);
					AudioManager.SetLastInstruction(_clickAnswer);
					break;
				case 3:
					// if everything is changed to gray, we can move on to RightColumn or a similar state
					if (_leftColumnTexts.All(text => text.IsGrayed))
					{
						if (_rightColumnTexts.Count == 0) StateManager.GoToState(LetsGo_State);
						else StateManager.GoToState(RightColumnEnabledMode1_State);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Input is disabled first because the left column's last clicked state left it enabled.
		/// </summary>
		[State(RightColumnEnabledMode1_State)]
		public void RightColumnEnabled()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_currentReviewColumnTexts = _rightColumnTexts;
					_rightReviewAudio = InitializeAudio("ReviewRightColumn", AudioType.Long);
					break;
				case 1:
					var sequence = InitializeAudioSequence(_rightReviewAudio, _clickAnswer);
					sequence.Started += (Object param0, AudioSequenceEventArgs param1) =>
					{
						StartFlashingCurrentColumn();
					};
					StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
					break;
				case 2:
					var textsToEnable = _rightColumnTexts.Where(text => !text.IsGrayed);
					textsToEnable.ToList().ForEach(text => text.Enable());
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Like LeftColumnClicked, except the item is grayed as its feedback starts and ends in
		/// LetsGo once every right-column item is grayed.
		/// </summary>
		[State(RightColumnClickedMode1_State)]
		public void RightColumnClicked()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_clickedToReview.Unhighlight();
					_clickedToReview.Disable();
					InitializeCorrectFeedbackAudios((int)_clickedToReview.Vars["Index"] + 1);
					break;
				case 1:
					_clickedToReview.Gray();
					StateManager.WaitFor(AudioManager.Play(GetCorrectFeedbackSequence()));
					break;
				case 2:
					EnableUserInput(15000, false);
					AudioManager.SetLastInstruction(_clickAnswer);
					break;
				case 3:
					if (_rightColumnTexts.All(text => text.IsGrayed)) StateManager.GoToState(LetsGo_State);
					break;
				default:
					StateManager.RepeatInteraction();
					break;

			}
		}

		/// <summary>
		/// Mode 2 review: one list of question-plus-feedback texts, with the same lead-in audio as
		/// mode 1 and then click-to-review input.
		/// </summary>
		[State(ReviewOfIncorrectsMode2_State)]
		public void IncorrectReviewMode2()
		{
			switch (StateManager.Interaction)
			{
				// Create text objects, and put them into one column
				case 0:
					CreateReviewTextsModes2And3();
					break;
				case 1:
					ShowLargeBox(false);
					StateManager.WaitFor(AudioManager.Play(_dontForget));
					break;
				case 2:
					var summary = GetSummaryL1AudioSequence();
					StateManager.WaitFor(AudioManager.Play(summary));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_letsReview));
					break;
				case 4:
					_currentReviewColumnTexts = _oneColumnTexts;
					break;
				// Play Click the Sentence to Review and start accepting input
				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_clickAnswer));
					break;
				case 6:
					var textsToEnable = _oneColumnTexts.Where(text => !text.IsGrayed);
					textsToEnable.ToList().ForEach(text => text.Enable());
					EnableUserInput(15000, false);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Review icons are children of their texts, so the negative X puts each icon to the left
		/// of its text. Two columns use 50×50 icons 60 px left, one column uses 30×30 icons 35 px
		/// left.
		/// </summary>
		private void ShowLargeBox(Boolean twoColumns)
		{
			if (_reviewIcons != null)
			{
				for (int i = 0; i < _reviewIcons.Count; i++)
				{
					if (twoColumns)
					{
						_reviewIcons[i].Resize(50, 50);
						_reviewIcons[i].Location = new Point(-60, 6.5);
					}
					else
					{
						_reviewIcons[i].Resize(30, 30);
						_reviewIcons[i].Location = new Point(-35, 6.5);
					}
				}
			}
			_opaqueBoxLarge.Visible = true;
		}

		/// <summary>
		/// Replays the clicked item's question and then its feedback with a 500 ms pause. The newly
		/// loaded question clip has no box-highlight handlers attached.
		/// </summary>
		[State(ListItemClickedMode2_State)]
		public void ListItemClickedMode2()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_clickedToReview.Unhighlight();
					_clickedToReview.Disable();
					UnhighlightExceptForSpecialPart(_clickedToReview);
					_questionAudio = InitializeAudio("question" + ((int)_clickedToReview.Vars["Index"] + 1));
					_correctFdbk1 = InitializeAudio("q" + ((int)_clickedToReview.Vars["Index"] + 1) + "correctFdbk1");
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_questionAudio));
					break;
				case 2:
					StateManager.WaitFor(Delay(500));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_correctFdbk1));
					break;
				case 4:
					_clickedToReview.Gray();
					EnableUserInput(15000, false);
					AudioManager.SetLastInstruction(_clickAnswer);
					break;
				case 5:
					if (_oneColumnTexts.All(text => text.IsGrayed))
					{
						StateManager.GoToState(LetsGo_State);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		// Used to simply highlight questionBox at beggining of _questionAudio
		// and unhighlight at end of _questionAudio
		private void _questionAudio_Started(object sender, AudioEventArgs e)
		{
			_questionBox.Highlight();
		}

		private void _questionAudio_Stopped(object sender, AudioEventArgs e)
		{
			_questionBox.Unhighlight();
		}

		/// <summary>
		/// Mode 3 review: same flow as mode 2, but each item plays only its feedback clip.
		/// </summary>
		[State(ReviewOfIncorrectsMode3_State)]
		public void IncorrectReviewMode3()
		{
			switch (StateManager.Interaction)
			{
				// Create text objects, and put them into one column
				case 0:
					CreateReviewTextsModes2And3();
					break;
				case 1:
					ShowLargeBox(false);
					StateManager.WaitFor(AudioManager.Play(_dontForget));
					break;
				case 2:
					var summary = GetSummaryL1AudioSequence();
					StateManager.WaitFor(AudioManager.Play(summary));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_letsReview));
					break;
				case 4:
					_currentReviewColumnTexts = _oneColumnTexts;
					break;
				// Play Click the Sentence to Review and start accepting input
				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_clickAnswer));
					break;
				case 6:
					var textsToEnable = _oneColumnTexts.Where(text => !text.IsGrayed);
					textsToEnable.ToList().ForEach(text => text.Enable());
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Plays only the clicked item's feedback, grays it, and moves to LetsGo once every item is
		/// grayed.
		/// </summary>
		[State(ListItemClickedMode3_State)]
		public void ListItemClickedMode3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_clickedToReview.Unhighlight();
					_clickedToReview.Disable();
					UnhighlightExceptForSpecialPart(_clickedToReview);
					_correctFdbk1 = InitializeAudio("q" + ((int)_clickedToReview.Vars["Index"] + 1) + "correctFdbk1");
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_correctFdbk1));
					break;
				case 2:
					_clickedToReview.Gray();
					EnableUserInput(15000, false);
					AudioManager.SetLastInstruction(_clickAnswer);
					break;
				case 3:
					if (_oneColumnTexts.All(text => text.IsGrayed))
					{
						StateManager.GoToState(LetsGo_State);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Reached only when _correctCounter equals NumberOfQuestions, which can include
		/// second-round fixes; it still goes to the review when any first-pass miss exists.
		/// </summary>
		[State(CorrectFeedback_State)]
		// Play the all correct video and You Did It
		public void CorrectFeedback()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_reward = InitializeVideo("allCorrect", null, true);
					_allCorrectSFX = InitializeAudio("all_correct_sfx", AudioType.SFX);
					_youDidIt = InitializeAudio("youdidit", AudioType.Answer);
					break;

				case 1:
					_trasptBoxMed.FadeOut(2000);
					StateManager.WaitFor(AudioManager.PlaySfx(_allCorrectSFX, 0.5f));
					break;
				case 2:
					// "You did it" starts without being awaited so it plays over the reward video;
					// the state waits only for the video.
					AudioManager.Play(_youDidIt);
					_reward.Location = new Point(0, 0);
					StateManager.WaitFor(_reward.Play());
					break;
				//Check to see if there are second round questions, if there are, go to review
				//state, otherwise to the final state
				case 3:
					if (_secondRoundQuestions.Count > 0)
					{
						StateManager.GoToState(ReviewOfIncorrectsGeneral_State);
					}
					else
					{
						StateManager.GoToState(LetsGo_State);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}


		/// <summary>
		/// Final state: it sets up the flashing Let's Go prompt and, when the dataset names a
		/// target skill, reports first-try correct answers out of NumberOfQuestions.
		/// </summary>
		[State(LetsGo_State)]
		public void LetsGoState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					_letsGo = InitializeAudio("letsgo", AudioType.Long);
					_letsGo.Started += (object sender, AudioEventArgs e) =>
					{
						NavBar.StartFlashing(NavBarButton.LetsGo);
					};
					_letsGo.Stopped += (object sender, AudioEventArgs e) =>
					{
						NavBar.StopFlashing(NavBarButton.LetsGo);
					};
					if (!String.IsNullOrEmpty(_datasetData.TargetSkill))
					{
						var scores = new Dictionary<string, short[]>();
						// First-pass misses count against the score even if fixed later: with 10
						// questions and 3 entries in _questionsToReview, the score is {7, 10}.
						// Convert.ToInt16 throws OverflowException for values outside the short
						// range.
						var score = new short[2] { Convert.ToInt16(_datasetData.NumberOfQuestions - _questionsToReview.Count), Convert.ToInt16(_datasetData.NumberOfQuestions) };
						scores.Add(_datasetData.TargetSkill, score);
						SetPercentageScoresData(scores);
					}
					break;
				case 1:
					EnableUserInput(15000, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Acts only when exactly one answer box is highlighted; with none or both highlighted the
		/// press is ignored.
		/// </summary>
		private void _check_Pressed(object sender, PressEventArgs e)
		{
			if (_ansBox1.IsHighlighted && !_ansBox2.IsHighlighted)
			{
				_answerChosen(1);
			}
			else if (!_ansBox1.IsHighlighted && _ansBox2.IsHighlighted)
			{
				_answerChosen(2);
			}
		}

		/// <summary>
		/// Any value other than 1 or 2 is ignored; otherwise it jumps to the correct or incorrect
		/// state by comparing with _correctBox.
		/// </summary>
		private void _answerChosen(int answerChosen)
		{
			if (answerChosen == 1 || answerChosen == 2)
			{
				if (answerChosen == _correctBox) StateManager.GoToState(CorrectAnswerGeneral_State);
				else StateManager.GoToState(IncorrectAnswerGeneral_State);
			}
		}

		/// <summary>
		/// Runs once from Intro. It works out whether answer boxes can be fixed to one side,
		/// shuffles the question order, resets the round lists and chooses the landmark layout from
		/// the dataset number.
		/// </summary>
		private void InitializeData()
		{
			var differentLeftSide = new HashSet<string>();
			var differentRightSide = new HashSet<string>();
			var differentAnswerChoices = new HashSet<string>();

			for (int i = 0; i < _datasetData.Questions.Count; i++)
			{
				differentLeftSide.Add(_datasetData.Questions[i].CorrectAnswer);
				differentRightSide.Add(_datasetData.Questions[i].Distractor);
				differentAnswerChoices.Add(_datasetData.Questions[i].CorrectAnswer);
				differentAnswerChoices.Add(_datasetData.Questions[i].Distractor);
			}

			// With fixed boxes, the first question's correct answer always sits in the left box.
			// If every question answers "Yes" or "No" and question 0's correct answer is "Yes",
			// "Yes" is always on the left.
			_onlyTwoPossibleChoices = differentAnswerChoices.Count == 2;
			_staticAnswerBoxes = _onlyTwoPossibleChoices && differentAnswerChoices.Count == 2;
			if (_staticAnswerBoxes)
			{
				_leftAnswerBoxString = _datasetData.Questions[0].CorrectAnswer;
			}

			// Initialize question number order using indices 0 - 9
			_questionOrder = new List<int>();
			// Indices run from 0 to Questions.Count - 1 and are shuffled with the activity's
			// RandomFactory.
			for (int i = 0; i < _datasetData.Questions.Count; i++) _questionOrder.Add(i);
			// Use RandomFactory to shuffle the indices to start random order of questions for this task
			_questionOrder.Shuffle(RandomFactory);

			_secondRoundQuestions = new List<int>();
			_questionsToReview = new List<int>();

			// The last digit selects the layout. Datasets from 77 up are shifted by 76 first, so
			// 77 maps to 1 and 85 to 9, while dataset 23 maps to 3.
			int dataSetRemainder = DataSet % 10;
			// We subtract 76 and get div remainder to make sure the extra datasets call the normal landmarks.
			// We have extra landmarks to accomodate the extra questions that have longer text.
			if (DataSet >= 77)
			{
				dataSetRemainder = (DataSet - 76) % 10;
			}
			switch (dataSetRemainder)
			{
				case 1:
					_landmarkHasLayer = false;
					_landmarkLoc = new Point(405, 378);
					_landmarkRegPoint = new Point(271, 334);
					break;

				case 2:
					_landmarkHasLayer = true;
					_landmarkLoc = new Point(405, 375);
					_landmarkRegPoint = new Point(137, 375);
					break;

				case 3:
					_landmarkHasLayer = false;
					_landmarkLoc = new Point(290, 305);
					_landmarkRegPoint = new Point(43, 294);
					break;

				case 4:
					_landmarkHasLayer = false;
					_landmarkLoc = new Point(443, 369);
					_landmarkRegPoint = new Point(364, 350);
					break;
				case 5:
					_landmarkHasLayer = true;
					_landmarkLoc = new Point(400, 378);
					_landmarkRegPoint = new Point(677.5, 364);
					break;

				case 6:
					_landmarkHasLayer = false;
					_landmarkLoc = new Point(400, 360);
					_landmarkRegPoint = new Point(524, 325);
					break;

				case 7:
					_landmarkHasLayer = true;
					_landmarkLoc = new Point(417, 335);
					_landmarkRegPoint = new Point(286, 330);
					break;

				case 8:
					_landmarkHasLayer = false;
					_landmarkLoc = new Point(520, 370);
					_landmarkRegPoint = new Point(122, 348);
					break;
				case 9:
					_landmarkHasLayer = true;
					_landmarkLoc = new Point(402, 385);
					_landmarkRegPoint = new Point(318, 422);
					break;
				case 0:
					_landmarkHasLayer = false;
					_landmarkLoc = new Point(400, 200);
					_landmarkRegPoint = new Point(440, 162);
					break;
			}
		}

		/// <summary>
		/// Creates every gameplay sprite and clip before the first question. The answer box
		/// handlers use _check even though it is created after them; this works because the lambdas
		/// read the field when pressed, not when registered.
		/// </summary>
		private void InitializeGameMedia()
		{
			_background = InitializeGraphic("background");
			_landmark = InitializeGraphic("landmark");
			if (_landmarkHasLayer) _additionalBGLayer = InitializeGraphic("landmarkLayer");
			_trasptBoxMed = InitializeGraphic("traspt_box_med");
			_opaqueBoxMed = InitializeGraphic("opaque_box_med");
			_questionBox = InitializeGraphic("question_box", _trasptBoxMed);
			_questionBox.HighlightSprite = InitializeGraphic("question_box_hi", _questionBox);
			_questionBox.Pressed += (object param0, PressEventArgs param1) =>
			{
				AudioManager.Play(_questionAudio);
			};
			_ansBox1 = InitializeGraphic("ans_box1", _trasptBoxMed);
			_ansBox1.HighlightSprite = InitializeGraphic("ans_box1_hi", _ansBox1);
			_ansBox1.Pressed += (object param0, PressEventArgs param1) =>
			{
				// Choosing either box enables the check button, starts it flashing if it is not
				// already, makes this box the only highlighted one, and speaks the choice.
				GrayableExtensionMethods.Enable(_check, true);
				if (!_check.IsFlashing) _check.StartFlashing();
				_ansBox1.Highlight();
				_ansBox2.Unhighlight();
				AudioManager.Play(_answerChoice1Audio);
			};
			_ansBox2 = InitializeGraphic("ans_box2", _trasptBoxMed);
			_ansBox2.HighlightSprite = InitializeGraphic("ans_box2_hi", _ansBox2);
			_ansBox2.Pressed += (object param0, PressEventArgs param1) =>
			{
				GrayableExtensionMethods.Enable(_check, true);
				if(!_check.IsFlashing) _check.StartFlashing();
				_ansBox2.Highlight();
				_ansBox1.Unhighlight();
				AudioManager.Play(_answerChoice2Audio);
			};
			_check = InitializeGraphic("check", _trasptBoxMed);
			_check.HighlightSprite = InitializeGraphic("check_hi", _check);
			_check.GraySprite = InitializeGraphic("check_dim", _check);
			_check.PressBegan += (object param0, PressEventArgs param1) =>
			{
				_check.Highlight();
			};
			_check.PressEnded += (object param0, PressEventArgs param1) =>
			{
				_check.Unhighlight();
			};


			// Check the chosen answer
			_check.Pressed += _check_Pressed;

			//Progress dots
			_progressDots = new IGraphic[_datasetData.NumberOfQuestions];
			_progressDotContainer = InitializeRectangleSprite();
			for (int i = 0; i < _progressDots.Length; i++)
			{
				_progressDots[i] = InitializeGraphic("progress_dot", _progressDotContainer);
			}
			_introAudio = InitializeAudio("introAudio");
			_summary1 = InitializeAudio("summary1");
			// Optional clips are loaded only when the media set has them for the student's L1 (or
			// L2 for summary2 and reminder2); otherwise they stay null.
			if (MediaSet.Audios.ContainsKey(new AudioLookup("summary1", Student.L1)))
			{
				_summary1L1 = InitializeAudio("summary1", AudioType.Long);
			}
			if (MediaSet.Audios.ContainsKey(new AudioLookup("summary1b", Student.L1)))
			{
				_summary1bL1 = InitializeAudio("summary1b", AudioType.Long);
			}
			if (MediaSet.Audios.ContainsKey(new AudioLookup("summary2", Student.L2)))
			{
				_summary2 = InitializeAudio("summary2");
			}
			_instruct1 = InitializeAudio("instruct1", AudioType.Long);
			if (MediaSet.Audios.ContainsKey(new AudioLookup("instruct2", Student.L1)))
			{
				_instruct2 = InitializeAudio("instruct2", AudioType.Long);
			}
			_reminder1 = InitializeAudio("reminder1", AudioType.Long);
			if (MediaSet.Audios.ContainsKey(new AudioLookup("reminder1b", Student.L1)))
			{
				_reminder1B = InitializeAudio("reminder1b", AudioType.Long);
			}
			if (MediaSet.Audios.ContainsKey(new AudioLookup("reminder2", Student.L2)))
			{
				_reminder2 = InitializeAudio("reminder2");
			}

			// Initialize quesiton, answer textfields, correct feedback text fields
			// They are added to questionBox and ansBox respectively

			_question = GetGenericText(_questionBox);
			_question.VerticalContentAlignment = VerticalContentAlignment.Center;
			_question.WordWrap = true;
			if (_datasetData.HasQuestionIcons)
			{
				_question.Width = 500;
				_question.Height = 106;
				_question.Location = new Point(200, 1);
			}
			else
			{
				_question.Width = 680;
				_question.Height = 106;
				_question.Location = new Point(28, 1);
			}

			_answer1 = GetGenericText(_ansBox1);
			_answer1.Width = 325;
			_answer1.Height = 55;
			_answer1.Location = new Point(5, 0);
			_answer2 = GetGenericText(_ansBox2);
			_answer2.Width = 325;
			_answer2.Height = 55;
			_answer2.Location = new Point(5, 0);


			_correctFdbkText = GetGenericText(_opaqueBoxMed);
			_correctFdbkText.WordWrap = true;
			if (_datasetData.HasQuestionIcons)
			{
				_correctFdbkText.Width = 500;
				_correctFdbkText.Height = 106;
				_correctFdbkText.Location = new Point(227, 20);
			}
			else
			{
				_correctFdbkText.Width = 680;
				_correctFdbkText.Height = 106;
				_correctFdbkText.Location = new Point(54, 20);
			}
			// Correct/Incorrect SFX
			_incorrectSFX = InitializeAudio("incorrect_sfx", AudioType.SFX);
			_correctSFX = InitializeAudio("enlarge_sfx", AudioType.SFX);
		}

		/// <summary>
		/// Loads the question at _questionCounter. It swaps the icon and question audio, resets the
		/// answer UI, places the correct and distractor texts and clips in the two boxes, prepares
		/// the feedback text, and decides whether the next lead-in includes a reminder.
		/// </summary>
		private void GetNextQuestion()
		{
			if (_datasetData.HasQuestionIcons)
			{
				// The previous question's icon is disposed before a new one is created.
				if (_icon != null) _icon.Dispose();
				_icon = InitializeGraphic("questionGraphic" + (_questionOrder[_questionCounter] + 1), _trasptBoxMed);
				_icon.PassthroughEvents = true;
			}
			_questionAudio = InitializeAudio("question" + (_questionOrder[_questionCounter] + 1));
			_questionAudio.Started += _questionAudio_Started;
			_questionAudio.Stopped += _questionAudio_Stopped;
			_question.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].Question);
			_opaqueBoxMed.Visible = false;
			_trasptBoxMed.Visible = true;
			GrayableExtensionMethods.Disable(_check, true);
			_ansBox1.Unhighlight();
			_ansBox2.Unhighlight();

			if (_staticAnswerBoxes)
			{
				_correctBox = _datasetData.Questions[_questionOrder[_questionCounter]].CorrectAnswer == _leftAnswerBoxString ? 1 : 2;
			}
			else
			{
				// Random side when the boxes are not fixed; the branch below treats any value
				// other than 1 as box 2.
				_correctBox = RandomFactory.Next(1, 3);
			}
			if (_correctBox == 1)
			{
				_answer1.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].CorrectAnswer);
				_answer2.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].Distractor);
				// For dataset 55, the question at index 6 has its two answer clips the other way
				// round relative to the texts shown; every other question uses the usual pairing.
				if (DataSet == 55)
				{
					if (_questionOrder[_questionCounter] != 6)
					{
						_answerChoice1Audio = InitializeAudio("correctAnswer" + (_questionOrder[_questionCounter] + 1));
						_answerChoice2Audio = InitializeAudio("distractor" + (_questionOrder[_questionCounter] + 1));
					}
					else
					{
						_answerChoice1Audio = InitializeAudio("distractor" + (_questionOrder[_questionCounter] + 1));
						_answerChoice2Audio = InitializeAudio("correctAnswer" + (_questionOrder[_questionCounter] + 1));
					}
				}
				else
				{
					_answerChoice1Audio = InitializeAudio("correctAnswer" + (_questionOrder[_questionCounter] + 1));
					_answerChoice2Audio = InitializeAudio("distractor" + (_questionOrder[_questionCounter] + 1));
				}

			}
			else
			{
				_answer1.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].Distractor);
				_answer2.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].CorrectAnswer);
				if (DataSet == 55)
				{
					if (_questionOrder[_questionCounter] != 6)
					{
						_answerChoice1Audio = InitializeAudio("distractor" + (_questionOrder[_questionCounter] + 1));
						_answerChoice2Audio = InitializeAudio("correctAnswer" + (_questionOrder[_questionCounter] + 1));
					}
					else
					{
						_answerChoice1Audio = InitializeAudio("correctAnswer" + (_questionOrder[_questionCounter] + 1));
						_answerChoice2Audio = InitializeAudio("distractor" + (_questionOrder[_questionCounter] + 1));
					}
				}
				else
				{
					_answerChoice1Audio = InitializeAudio("distractor" + (_questionOrder[_questionCounter] + 1));
					_answerChoice2Audio = InitializeAudio("correctAnswer" + (_questionOrder[_questionCounter] + 1));
				}

			}
			if (!String.IsNullOrEmpty(_datasetData.Questions[_questionOrder[_questionCounter]].PartOfQuestion))
			{
				_question.HighlightText(_datasetData.Questions[_questionOrder[_questionCounter]].PartOfQuestion, 1);
			}

			if (_datasetData.QuestionMode == 2)
				_correctFdbkText.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].Question + " — " + _datasetData.Questions[_questionOrder[_questionCounter]].CorrectFeedbackText);
			else
				_correctFdbkText.SetText(_datasetData.Questions[_questionOrder[_questionCounter]].CorrectFeedbackText);
			if (!String.IsNullOrEmpty(_datasetData.Questions[_questionOrder[_questionCounter]].PartOfCorrect))
			{
				_correctFdbkText.HighlightText(_datasetData.Questions[_questionOrder[_questionCounter]].PartOfCorrect, 1);
			}
			// A reminder follows a miss on the very first question (counter 1, one miss) or a run
			// of three or more misses once at least three questions have been asked.
			_giveReminder = ((_questionCounter == 1 && _consecutiveIncorrects == 1) || (_consecutiveIncorrects >= 3 && _questionCounter >= 3));
		}

		/// <summary>
		/// Lays out the screen for the first question. The landmark starts at 1/(N+1) of its
		/// natural size with its registration point scaled to match; with 10 questions that is
		/// 1/11. Requires at least one question because it reads _progressDots[0].
		/// </summary>
		private void PlaceInterfaceGraphics()
		{
			_landmark.RegPoint = _landmarkRegPoint;
			_landmark.Resize(_landmark.NaturalWidth / (_datasetData.NumberOfQuestions + 1), _landmark.NaturalHeight / (_datasetData.NumberOfQuestions + 1), true, true);
			_landmark.RegPoint = new Point(_landmarkRegPoint.X / (_datasetData.NumberOfQuestions + 1), _landmarkRegPoint.Y / (_datasetData.NumberOfQuestions + 1));
			_background.Location = new Point(0, 0);
			_landmark.Location = _landmarkLoc;
			if (_landmarkHasLayer) _additionalBGLayer.Location = new Point(0, 0);
			_trasptBoxMed.Location = new Point(4, 381);
			_opaqueBoxMed.Location = new Point(4, 381);
			_questionBox.Location = new Point(27, 18);
			_ansBox1.Location = new Point(24, 132);
			_ansBox2.Location = new Point(437, 132);
			_check.Location = new Point(361, 127);
			_progressDotContainer.SetColor(new Color(0, 0, 0, 0));
			// The container is twice as wide as the dots laid end to end and centered on an 800 px
			// width. For example, 10 dots 20 px wide give a 400 px container and a 200 px margin.
			_progressDotContainer.Width = _progressDots.Length * _progressDots[0].NaturalWidth * 2;
			int leftMargin = (int)(800 - _progressDotContainer.Width) / 2;
			_progressDotContainer.Height = 20;
			_progressDotContainer.Location = new Point(leftMargin, 580);

			for (int i = 0; i < _progressDots.Length; i++)
			{
				_progressDots[i].SetColor(Colors.White);
			}

			_progressDots.EvenlyDistribute(new Point(0, 3), new Point(_progressDotContainer.Width, 3));
		}

		/// <summary>
		/// Sets the registration point to the current scale, _correctCounter/(N+1), then animates
		/// the size to (_correctCounter+1)/(N+1) over 2000 ms. With 10 questions, every first-try
		/// correct answer ends at the natural size (11/11). Must be called after _correctCounter is
		/// incremented.
		/// </summary>
		private WaitEvent GrowLandmark()
		{
			_landmark.RegPoint = new Point((_correctCounter * _landmarkRegPoint.X / (_datasetData.NumberOfQuestions + 1)), (_correctCounter * _landmarkRegPoint.Y / (_datasetData.NumberOfQuestions + 1)));
			return _landmark.ResizeTo((_correctCounter + 1) * _landmark.NaturalWidth / (_datasetData.NumberOfQuestions + 1), (_correctCounter + 1) * _landmark.NaturalHeight / (_datasetData.NumberOfQuestions + 1), 2000, EaseType.BackInOut);
		}

		// Create the text field objects, position them, and place them in the column list at the end of the loop
		// Clicking one of them will start that item's review procedure
		private void CreateReviewTextsModes2And3()
		{
			// Row height comes from the 24 starting size: 24 × 1.575 = 37.8, so the third row
			// starts at Y = 30 + 2 × 37.8 = 105.6.
			double sizeOfAvgLine = 24;
			double smallestQuestionFontSize = sizeOfAvgLine;
			double totalBoxHeight = smallestQuestionFontSize * 1.575;

			_oneColumnTexts = new List<IText>();
			if (_datasetData.HasQuestionIcons)
			{
				_reviewIcons = new List<IGraphic>();
			}
			foreach (var i in _questionsToReview)
			{
				var questiontext = GetGenericText(_opaqueBoxLarge);
				questiontext.TextAlignment = TextAlignment.Left;
				// The question index is stored on the text so the press handlers and highlight
				// helpers can find its data.
				questiontext.Vars["Index"] = i;
				var text = _datasetData.QuestionMode == 2 ? _datasetData.Questions[i].Question + "--" + _datasetData.Questions[i].CorrectFeedbackText : _datasetData.Questions[i].CorrectFeedbackText;
				questiontext.SetText(text);
				questiontext.Width = 570;
				questiontext.Height = totalBoxHeight;
				if (_datasetData.HasQuestionIcons)
				{
					var icon = InitializeGraphic("questionGraphic" + (i + 1), questiontext);
					_reviewIcons.Add(icon);
				}
				questiontext.Location = new Point(110, (30 + _oneColumnTexts.Count * totalBoxHeight));
				questiontext.Pressed += (object s, PressEventArgs e) =>
				{
					var state = _datasetData.QuestionMode == 2 ? ListItemClickedMode2_State : ListItemClickedMode3_State;
					_clickedToReview = (IText)s;
					StateManager.GoToState(state);
				};
				_oneColumnTexts.Add(questiontext);
				// FitTextToWidth returns the size that fits this text; the smallest of these is
				// then applied to every row so the list looks uniform.
				var currentFontSize = questiontext.FitTextToWidth(questiontext.Width);
				smallestQuestionFontSize = currentFontSize < smallestQuestionFontSize ? currentFontSize : smallestQuestionFontSize;
			}

			_oneColumnTexts.ForEach(t => t.FontSize = smallestQuestionFontSize);
		}

		// Create the text field objects, position them, and place them in the column lists at the end of the loop
		// Clicking one of them will start that item's review procedure
		private void CreateReviewTextsMode1()
		{
			// Headers are fitted separately and both get the smaller of the two sizes.
			double sizeOfAvgLine = 40; // Font size of default text
			double smallestQuestionFontSize = sizeOfAvgLine;
			// Create the column headers
			_leftColumnHeader = GetGenericText(_opaqueBoxLarge);
			_leftColumnHeader.TextAlignment = TextAlignment.Left;
			_leftColumnHeader.SetText(_datasetData.ReviewHeaderLeft);
			_leftColumnHeader.Width = 310;
			_leftColumnHeader.Height = 55;
			_leftColumnHeader.Location = new Point(45, 45);
			var leftIndentFontSize = _leftColumnHeader.FitTextToWidth(_leftColumnHeader.Width);
			_rightColumnHeader = GetGenericText(_opaqueBoxLarge);
			_rightColumnHeader.TextAlignment = TextAlignment.Left;
			_rightColumnHeader.SetText(_datasetData.ReviewHeaderRight);
			_rightColumnHeader.Width = 310;
			_rightColumnHeader.Height = 55;
			_rightColumnHeader.Location = new Point(375, 45);
			var rightIndentFonstSize = _rightColumnHeader.FitTextToWidth(_rightColumnHeader.Width);
			var columnHeaderFontSize = leftIndentFontSize <= rightIndentFonstSize ? leftIndentFontSize : rightIndentFonstSize;
			_leftColumnHeader.FontSize = columnHeaderFontSize;
			_rightColumnHeader.FontSize = columnHeaderFontSize;

			_leftColumnTexts = new List<IText>();
			_rightColumnTexts = new List<IText>();
			if (_datasetData.HasQuestionIcons)
			{
				_reviewIcons = new List<IGraphic>();
			}

			foreach (var i in _questionsToReview)
			{
				var clickedText = GetGenericText(_opaqueBoxLarge);
				clickedText.TextAlignment = TextAlignment.Left;
				clickedText.Vars["Index"] = i;
				clickedText.SetText(_datasetData.Questions[i].CorrectFeedbackText);
				clickedText.Width = 235;
				clickedText.Height = 63;
				if (_datasetData.HasQuestionIcons)
				{
					var icon = InitializeGraphic("questionGraphic" + (i + 1), clickedText);
					_reviewIcons.Add(icon);
				}

				// This separates the types of questions into 2 columns by their correct answer
				var rightAnswer = _datasetData.Questions[i].CorrectAnswer;
				// Left column only when the correct answer is exactly one of these four strings;
				// any other answer goes to the right column.
				if (rightAnswer == "Yes" || rightAnswer == "Singular" || rightAnswer == "Past" || rightAnswer == "Past Tense")
				{
					// Each column stacks its rows 60 px apart from Y 110, with the left column at
					// X 120 and the right at X 425.
					clickedText.Location = new Point(120, 110 + _leftColumnTexts.Count * 60);
					clickedText.Pressed += (object s, PressEventArgs e) =>
					{
						_clickedToReview = (IText)s;
						StateManager.GoToState(LeftColumnClickedMode1_State);
					};
					_leftColumnTexts.Add(clickedText);
				}
				else
				{
					clickedText.Location = new Point(425, 110 + _rightColumnTexts.Count * 60);
					clickedText.Pressed += (object s, PressEventArgs e) =>
					{
						_clickedToReview = (IText)s;
						StateManager.GoToState(RightColumnClickedMode1_State);
					};
					_rightColumnTexts.Add(clickedText);
				}
				var currentFontSize = clickedText.FitTextToWidth(clickedText.Width);
				smallestQuestionFontSize = currentFontSize < smallestQuestionFontSize ? currentFontSize : smallestQuestionFontSize;
			}

			// Both columns share the smallest fitted size; anything below 18 is then raised to 18
			// with word wrap so long feedback stays readable.
			_leftColumnTexts.ForEach(t => t.FontSize = smallestQuestionFontSize);
			_rightColumnTexts.ForEach(t => t.FontSize = smallestQuestionFontSize);
			// Making sure any question feedback that has a smaller text length can get a minimum font size and word wrap
			// 18px text size, and word wrapping
			foreach (var text in _leftColumnTexts)
			{
				if (text.FontSize < 18)
				{
					text.FontSize = 18;
					text.WordWrap = true;
				}
			}
			foreach (var text in _rightColumnTexts)
			{
				if (text.FontSize < 18)
				{
					text.FontSize = 18;
					text.WordWrap = true;
				}
			}
		}

		private void HighlightWholeText(IText txt)
		{
			txt.Unhighlight();
			txt.HighlightAllText();
		}
		/// <summary>
		/// Clears all highlighting and then re-highlights the item's PartOfCorrect phrase, if it
		/// has one.
		/// </summary>
		private void UnhighlightExceptForSpecialPart(IText txt)
		{
			txt.Unhighlight();
			HighlightSection(txt);
		}

		private void HighlightSection(IText txt)
		{
			if (!String.IsNullOrEmpty(_datasetData.Questions[(int)txt.Vars["Index"]].PartOfCorrect))
			{
				txt.HighlightText(_datasetData.Questions[(int)txt.Vars["Index"]].PartOfCorrect, 1);
			}
		}

		/// <summary>
		/// A flash-on tick highlights just the PartOfCorrect phrase when one exists, otherwise the
		/// whole text.
		/// </summary>
		private void FlashHighlight(IText txt)
		{
			// Either highlight the part of the corect answer or the whole text
			if (!String.IsNullOrEmpty(_datasetData.Questions[(int)txt.Vars["Index"]].PartOfCorrect)) HighlightSection(txt);
			else HighlightWholeText(txt);
		}

		private void FlashUnhighlight(IText txt)
		{
			txt.Unhighlight();
		}

		/// <summary>
		/// Creates at most one 300 ms timer, so repeated starts from a sequence and its clip do not
		/// stack timers.
		/// </summary>
		private void StartFlashingCurrentColumn()
		{
			if (_columnFlashTimer == null)
			{
				_columnFlashOn = true;
				_columnFlashTimer = InitializeActivityTimer(300, _flashColumn);
				_columnFlashTimer.Start();
			}
		}

		/// <summary>
		/// Disposes the timer, resets the phase and leaves each ungrayed item with only its special
		/// part highlighted; grayed items are left alone.
		/// </summary>
		private void StopFlashingCurrentColumn()
		{
			if (_columnFlashTimer != null)
			{
				_columnFlashTimer.Stop();
				_columnFlashTimer.Dispose();
				_columnFlashTimer = null;
			}
			_columnFlashOn = false;
			if (_currentReviewColumnTexts != null)
			{
				var textsToUnHighlight = _currentReviewColumnTexts.Where(text => !text.IsGrayed);
				textsToUnHighlight.ToList().ForEach(UnhighlightExceptForSpecialPart);
			}
		}

		/// <summary>
		/// Toggles every ungrayed item of the current column on each tick, which gives the flashing
		/// effect.
		/// </summary>
		private void _flashColumn(object sender, ActivityTimerEventArgs e)
		{
			if (_columnFlashOn)
			{
				foreach (IText txt in _currentReviewColumnTexts)
				{
					if (!txt.IsGrayed) FlashHighlight(txt);
				}
				_columnFlashOn = false;
			}
			else
			{
				foreach (IText txt in _currentReviewColumnTexts)
				{
					if (!txt.IsGrayed) FlashUnhighlight(txt);
				}
				_columnFlashOn = true;
			}
		}

		/// <summary>
		/// Default text used throughout: black Helvetica at size 40, centered, no word wrap, with a
		/// blue highlight; callers override size, alignment and wrap as needed.
		/// </summary>
		private IText GetGenericText(ISprite parent = null)
		{
			IText t = InitializeText("", parent);
			t.SetColor(0, 0, 0, 255);
			t.SetHighlightColor(0, 169, 211);
			t.FontFamily = FontFamily.Helvetica;
			t.WordWrap = false;
			t.TextAlignment = TextAlignment.Center;
			t.FontSize = 40;
			return t;
		}
	}
}
