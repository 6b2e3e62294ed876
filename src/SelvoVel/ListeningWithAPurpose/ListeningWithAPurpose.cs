/*
 * Runs a listening lesson as a state machine. Each [State] method is called with
 * StateManager.Interaction counting up from 0, and its switch does one step per interaction,
 * holding the next step with WaitFor, WaitForAudio or WaitForInstruction until animations or audio
 * finish. Five media-type cards are flipped first. Then the audio player, brain and pencil panels
 * slide in for a tutorial question, a main-idea question, a hunt for the question word and
 * important words in selectable text, and a second question, with a 3D reward in between. Press
 * handlers and audio start/stop overrides advance the machine through GoToCorrectState and
 * GoToIncorrectState, and objects built in one state are used by later ones, so the states must
 * run in their fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using UnityEngine;
using AudioType = ValneRex.Enum.AudioType;
using Color = QuaviTix.Color;
using Object = UnityEngine.Object;
using TextAlignment = QuaviTix.TextAlignment;

namespace SelvoVel.ListeningWithAPurpose {
	/// <summary>
	/// Students listen to audio passages, identify the main idea and the important words, and answer questions about them.
	/// </summary>
	[ProductFeature(Product.CPAC)]
	[ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Dev)]
	public class ListeningWithAPurpose : Activity {
		/*********************************
		 * CONSTS
		 *********************************/
		/// <summary>
		/// Introduction state
		/// </summary>
		protected const int STATE_INTRO = 1;
		/// <summary>
		/// Click types state
		/// </summary>
		protected const int STATE_CLICK_TYPES = 2;
		/// <summary>
		/// Play selected media type
		/// </summary>
		protected const int STATE_PLAY_TYPE = 3;
		/// <summary>
		/// Introduce the audio player
		/// </summary>
		protected const int STATE_AUDIOPLAYER_INTRO = 4;
		/// <summary>
		/// Tell the user to play and pause the audio
		/// </summary>
		protected const int STATE_TUTORIAL_PLAYPAUSE = 5;
		/// <summary>
		/// Tell the user that they can move the slider 
		/// </summary>
		protected const int STATE_TUTORIAL_SLIDER = 6;
		/// <summary>
		/// State for a correct answer during the tutorial
		/// </summary>
		protected const int STATE_TUTORIAL_CORRECT = 7;
		/// <summary>
		/// State for an incorrect answer during the tutorial
		/// </summary>
		protected const int STATE_TUTORIAL_INCORRECT = 8;
		/// <summary>
		/// After 3 incorrect answers in a row, highlight the correct answer and move on.
		/// </summary>
		protected const int STATE_TUTORIAL_FORCECORRECT = 9;
		/// <summary>
		/// Introduce the two buttons
		/// </summary>
		protected const int STATE_MAIN_IDEA_INTRO = 10;
		/// <summary>
		/// Show a passage and prime the user to listen to the passage
		/// </summary>
		protected const int STATE_MAIN_IDEA_PASSAGE = 11;
		/// <summary>
		/// Prompt the user to answer the first question
		/// </summary>
		protected const int STATE_QUESTION_ONE = 12;
		/// <summary>
		/// State for an incorrect answer during the first question
		/// </summary>
		protected const int STATE_Q1_INCORRECT = 13;
		/// <summary>
		/// State for a correct answer during the first question
		/// </summary>
		protected const int STATE_Q1_CORRECT = 14;
		/// <summary>
		/// Causes the correct answer to be highlighted if the user gets 3 incorrect answers in a row.
		/// </summary>
		protected const int STATE_Q1_FORCECORRECT = 15;
		/// <summary>
		/// Play the reward animation when a correct answer is given
		/// </summary>
		protected const int STATE_FIRST_REWARD = 16;
		/// <summary>
		/// Prompt the user to identify the pivotal word in the passage
		/// </summary>
		protected const int STATE_QUESTION_WORD = 17;
		/// <summary>
		/// State for an incorrect answer when identifying the pivotal word
		/// </summary>
		protected const int STATE_QWORD_INCORRECT = 18;
		/// <summary>
		/// State for a correct answer when identifying the pivotal word
		/// </summary>
		protected const int STATE_QWORD_CORRECT = 19;
		/// <summary>
		/// After 3 consecutive incorrect answers, this state highlights the correct answer.
		/// </summary>
		protected const int STATE_QWORD_FORCECORRECT = 20;
		/// <summary>
		/// Prompt the user to identify the important words in the text
		/// </summary>
		protected const int STATE_KEY_WORDS = 21;
		/// <summary>
		/// State for an incorrect answer when identifying important words
		/// </summary>
		protected const int STATE_KEY_INCORRECT = 22;
		/// <summary>
		/// State for a correct answer when identifying important words
		/// </summary>
		protected const int STATE_KEY_CORRECT = 23;
		/// <summary>
		/// Prompt the user to answer the second question
		/// </summary>
		protected const int STATE_QUESTION_TWO = 25;
		/// <summary>
		/// State for an incorrect answer during the second question
		/// </summary>
		protected const int STATE_Q2_INCORRECT = 26;
		/// <summary>
		/// State for a correct answer during the second question
		/// </summary>
		protected const int STATE_Q2_CORRECT = 27;
		/// <summary>
		/// Causes the correct answer to be highlighted if the user gets 3 incorrect answers in a row.
		/// </summary>
		protected const int STATE_Q2_FORCECORRECT = 28;
		/// <summary>
		/// Play the reward animation when a correct answer is given
		/// </summary>
		protected const int STATE_SECOND_REWARD = 29;
		/// <summary>
		/// Outro state, explain the buttons
		/// </summary>
		protected const int STATE_OUTRO = 30;

		/// <summary>
		/// ZIndex layers in rising order: background, the pencil panel beneath elements, elements,
		/// text, and above text.
		/// </summary>
		private const int Z_BG = 1;
		private const int Z_UNDER_ELEMENTS = 2;
		private const int Z_ELEMENTS = 3;
		private const int Z_TEXT = 4;
		private const int Z_OVERTEXT = 5;
		/// <summary>
		/// Duration of each half of a card flip. PlayTypeState collapses the back over 250 and then
		/// grows the front over another 250.
		/// </summary>
		private const int FLIP_TIME = 250;
		/// <summary>
		/// Scale of the type cards. PlayTypeState treats NaturalHeight * BTN_RESIZE as a card's
		/// shown height, so a 557-pixel natural height shows as 222.8.
		/// </summary>
		private const double BTN_RESIZE = .4;
		private const int TYPE_BTN_WIDTH = 600;
		private const int TYPE_BTN_HEIGHT = 557;
		private const int TYPE_BTN_MARGIN = 15;
		private const int NAVBAR_HEIGHT = 46;
		// The screen's size.
		private const int WIDTH = 800;
		/// <summary>
		/// HEIGHT anchors the check button to the bottom edge. WIDTH sets where the audio card
		/// parks and how far the other cards slide off.
		/// </summary>
		private const int HEIGHT = 600;
		private const int AUDIOPLAYER_BTN_INDEX = 1;
		/// <summary>
		/// Keys into a text's Vars. On an answer they hold whether it is correct and which clip
		/// belongs to it (-1 when clips are not used); on a letter they hold the answer text it
		/// stands for.
		/// </summary>
		private const string KEY_ANSCORRECT = "ANS_CORRECT";
		private const string KEY_AUDIOINDEX = "AUDIO_INDEX";
		private const string KEY_ANSWERTEXT = "ANSWER_TEXT";

		/// <summary>
		/// The states under the names the automated test gives them, and the interactions at which it
		/// acts.
		/// </summary>
		protected enum States {
			/// <summary>
			/// The STATE_ members mirror the state constants so the two cannot drift apart. The
			/// INTERACTION_ members are interaction numbers inside a state, not state numbers, so
			/// several share a value, which a C# enum allows.
			/// </summary>
			STATE_INTRO = ListeningWithAPurpose.STATE_INTRO,
			STATE_CLICKTYPES = ListeningWithAPurpose.STATE_CLICK_TYPES,
			STATE_PLAYEXPLAIN = ListeningWithAPurpose.STATE_PLAY_TYPE,
			STATE_PLAYICONFIRSTTIME = ListeningWithAPurpose.STATE_AUDIOPLAYER_INTRO,
			STATE_TUTORIALPLAYPAUSE = ListeningWithAPurpose.STATE_TUTORIAL_PLAYPAUSE,
			STATE_TUTORIALSLIDER = ListeningWithAPurpose.STATE_TUTORIAL_SLIDER,
			STATE_TUTORIALCORRECT = ListeningWithAPurpose.STATE_TUTORIAL_CORRECT,
			STATE_TUTORIALINCORRECT = ListeningWithAPurpose.STATE_TUTORIAL_INCORRECT,
			STATE_TUTORIALFORCECORRECT = ListeningWithAPurpose.STATE_TUTORIAL_FORCECORRECT,
			STATE_MAINIDEAINTRO = ListeningWithAPurpose.STATE_MAIN_IDEA_INTRO,
			STATE_MAINIDEAPASSAGE = ListeningWithAPurpose.STATE_MAIN_IDEA_PASSAGE,
			STATE_QUESTIONONE = ListeningWithAPurpose.STATE_QUESTION_ONE,
			STATE_Q1INCORRECT = ListeningWithAPurpose.STATE_Q1_INCORRECT,
			STATE_Q1CORRECT = ListeningWithAPurpose.STATE_Q1_CORRECT,
			STATE_Q1FORECCORRECT = ListeningWithAPurpose.STATE_Q1_FORCECORRECT,
			STATE_FIRSTREWARD = ListeningWithAPurpose.STATE_FIRST_REWARD,
			STATE_QUESTIONWORD = ListeningWithAPurpose.STATE_QUESTION_WORD,
			STATE_QWORDINCORRECT = ListeningWithAPurpose.STATE_QWORD_INCORRECT,
			STATE_QWORDCORRECT = ListeningWithAPurpose.STATE_QWORD_CORRECT,
			STATE_QWORDFORCECORRECT = ListeningWithAPurpose.STATE_QWORD_FORCECORRECT,
			STATE_KEYWORDS = ListeningWithAPurpose.STATE_KEY_WORDS,
			STATE_KEYWORDSINCORRECT = ListeningWithAPurpose.STATE_KEY_INCORRECT,
			STATE_KEYWORDSCORRECT = ListeningWithAPurpose.STATE_KEY_CORRECT,
			STATE_QUESTIONTWO = ListeningWithAPurpose.STATE_QUESTION_TWO,
			STATE_Q2INCORRECT = ListeningWithAPurpose.STATE_Q2_INCORRECT,
			STATE_Q2CORRECT = ListeningWithAPurpose.STATE_Q2_CORRECT,
			STATE_Q2FORECCORRECT = ListeningWithAPurpose.STATE_Q2_FORCECORRECT,
			STATE_SECONDREWARD = ListeningWithAPurpose.STATE_SECOND_REWARD,
			STATE_OUTRO = ListeningWithAPurpose.STATE_OUTRO,
			// The intro waits on its first audio.
			INTERACTION_WAIT0 = 1,
			// The type tiles wait for a click.
			INTERACTION_KEYTILE = 2,
			// After a type is played, the tiles wait again.
			INTERACTION_KEYDRAG = 4,
			// The audio player waits for play and pause.
			INTERACTION_DRAG = 8,
			// After the correct sound.
			INTERACTION_AFTERCELEBRATE = 2,
			// After a wrong answer, the answers wait again.
			INTERACTION_CLICK = 3,
			// The main idea and important words buttons wait.
			INTERACTION_MAINIDEAVISITED = 6,
			// The passage waits to be played and answered.
			INTERACTION_PLAYAUDIO = 9,
			// A question waits for its answer.
			INTERACTION_INTROENTER = 3,
			// The correct sound.
			INTERACTION_CELEBTEXT = 1,
			// The correct answer is shown.
			INTERACTION_FORECORRECTREVEAL = 2,
			// The correct answer is shown.
			INTERACTION_FORCECORRECTREVEAL = 2,
			// The reward moves in.
			INTERACTION_CELEBTEXT2 = 2,
			// After a wrong word, the words wait again.
			INTERACTION_INCORRECTCLICK = 3,
			// After a right important word, the words wait for the next.
			INTERACTION_KEYWORDSCORRECTREVEAL = 4,
			// The outro waits on the nav bar.
			INTERACTION_ELEMENTSEXIT = 5
		}

		/// <summary>
		/// The question of the dataset that asks for its question word and important words.
		/// </summary>
		protected enum Questions {
			/// <summary>
			/// Matches data index 2, the question that carries a question word and important words;
			/// the same index also supplies the second on-screen question.
			/// </summary>
			WORD = 2
		}

		/// <summary>
		/// The reward screen's state.
		/// </summary>
		protected enum DefaultStates {
			STATE_REWARD = -9999
		}

		/// <summary>
		/// Every state begins at interaction 0.
		/// </summary>
		protected enum DefaultStateInteractions {
			INTERACTION_STATEENTER = 0
		}

		/// <summary>
		/// The reward screen's interaction once its last voice has played.
		/// </summary>
		protected enum ReinforcementModels {
			INTERACTION_VOICECOMPLETED = 53
		}

		/// <summary>
		/// Top-left slots of the five type cards, in TYPE_BTN_NAMES order: two along the top, one
		/// centered, two below. Index 1 is the card that stays on screen and grows while the others
		/// leave.
		/// </summary>
		private readonly Point[] TYPE_BTN_LOCS = {
			new Point(30, 15),
			new Point(530, 15),
			new Point(280, 188.6),
			new Point(30, 316.2),
			new Point(530, 316.2)
		};

		/// <summary>
		/// The brain and pencil start at x 850, past the 800-wide screen, and slide in to x 0. The
		/// audio player container drops from y -125 to 0.
		/// </summary>
		private readonly Point BRAIN_START_LOC = new Point(850, -20);
		private readonly Point BRAIN_END_LOC = new Point(0, -20);
		private readonly Point EAR_START_LOC = new Point(164, -125);
		private readonly Point EAR_END_LOC = new Point(164, 0);
		private readonly Point PENCIL_START_LOC = new Point(850, 207);
		private readonly Point PENCIL_END_LOC = new Point(0, 207);
		/// <summary>
		/// The clue buttons also wait at x 850 and slide in to x 251, with main idea above
		/// important words.
		/// </summary>
		private readonly Point MAINIDEA_END_LOC = new Point(251, 250);
		private readonly Point KEYWORDS_END_LOC = new Point(251, 400);
		private readonly Point MAINIDEA_START_LOC = new Point(850, 250);
		private readonly Point KEYWORDS_START_LOC = new Point(850, 400);
		/// <summary>
		/// 3D reward positions indexed by DataSet - 1, so dataset 1 uses the first entry and
		/// dataset 2 the second. The end point shares its x of 1000 with the 3D camera placed in
		/// SetUp3DElements.
		/// </summary>
		private readonly Vector3[] REWARD_START_LOCS = { new Vector3(997.045f, 0f, 0f), new Vector3(996.657f, 0f, 0f) };
		private readonly Vector3 REWARD_END_LOC = new Vector3(1000f, 0f, 0f);
		/// <summary>
		/// Position of the slider arrow highlight. It is applied in TutorialPlayPauseState
		/// interaction 3, after the container sprite is in place.
		/// </summary>
		private readonly Point SLIDER_ARROW_LOC = new Point(536, -38);

		/// <summary>
		/// Graphic names of the card fronts. Their order is the card index that PlayTypeState maps
		/// to instruct3 through instruct7.
		/// </summary>
		private readonly string[] TYPE_BTN_NAMES = { "typeVideo", "typeAudio", "typeDiscussion", "typeTeacher", "typeStudent" };
		/// <summary>
		/// Orange marks selected answers and labels, green the question word, blue the important
		/// words, and gray a wrongly picked word.
		/// </summary>
		private readonly Color HIGHLIGHT_COLOR = Colors.DarkOrange;
		private readonly Color QWORD_COLOR = Colors.Green;
		private readonly Color KWORD_COLOR = Colors.Blue;
		private readonly Color WRONG_COLOR = Colors.Gray;

		/// <summary>
		/// VARIABLES
		/// </summary>
		#region Variables

		/// <summary>
		/// The audio objects for each answer, indexed by answer number
		/// </summary>
		private readonly IAudio[] ANSWER_AUDIOS;

		/// <summary>
		/// The data collection for this activity
		/// </summary>
		private readonly ListeningWithAPurposeDataCollection _data;

		/// <summary>
		/// The buttons for which media type to play
		/// </summary>
		private List<ISprite> _typeButtonsBack;

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected ListeningWithAPurposeDataCollection Test_data { get { return _data; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected List<ISprite> Test_typeButtonsBack { get { return _typeButtonsBack; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected List<ISprite> Test_typeButtonsFront { get { return _typeButtonsFront; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected List<IText> Test_answerTexts { get { return _answerTexts; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected IAudioPlayer Test_audioPlayer { get { return _audioPlayer; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected ISprite Test_mainIdeaSprite { get { return _mainIdeaBtn; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected ISelectableText Test_selText { get { return _selText; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected ISprite Test_correctAnswer { get { return _answerTexts[CorrectAnswerIndex]; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected List<IText> Test_incorrectAnswers { get { return _answerTexts.Where(a => a != Test_correctAnswer).ToList(); } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected IText Test_questionText { get { return _questionText; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected IGraphic Test_checkBtn { get { return _checkBtn; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected IGraphic Test_mainIdeaBtn { get { return _mainIdeaBtn; } }

		/// <summary>
		/// Want to test private fields, in my defense this was an awesome NE task
		/// </summary>
		protected IGraphic Test_keyWordsBtn { get { return _keyWordsBtn; } }

		/// <summary>
		/// The buttons for playing the check answer
		/// </summary>
		private IGraphic _checkBtn;

		/// <summary>
		/// Button for activating the main idea
		/// </summary>
		private IGraphic _mainIdeaBtn;
		/// <summary>
		/// Button for activating the key words
		/// </summary>
		private IGraphic _keyWordsBtn;

		/// <summary>
		/// The selectable text object for key words
		/// </summary>
		private ISelectableText _selText;

		/// <summary>
		/// Text objects for each answer
		/// </summary>
		private List<IText> _answerTexts;
		/// <summary>
		/// Text objects that represent the lettering for each answer
		/// </summary>
		private List<IText> _letterTexts;

		/// <summary>
		/// The clicked graphic on the front of the buttons
		/// </summary>
		private List<ISprite> _typeButtonsFront;

		/// <summary>
		/// The background
		/// </summary>
		private ISprite _bg;

		/// <summary>
		/// The splash screen, background for intro
		/// </summary>
		private ISprite _splash;

		/// <summary>
		/// The question itself, in text form
		/// </summary>
		private IText _questionText;

		/// <summary>
		/// Index of the button that was clicked
		/// </summary>
		private int _btnClicked;

		/// <summary>
		/// Index of the next type of media to play
		/// </summary>
		private int _numClicked;

		/// <summary>
		/// Number of incorrect answers the student has given in a row.
		/// </summary>
		private int _numIncorrect;

		/// <summary>
		/// The highlighted answer
		/// </summary>
		private IText _clickedAnswer;

		/// <summary>
		/// The handler for the reward DASS object
		/// </summary>
		private RewardBehavior _rewardGameObject;

		/// <summary>
		/// The factory used to create new selectable text
		/// </summary>
		private readonly ISelectableTextFactory _selTextFactory;

		/// <summary>
		/// Factory used to create instances of IAudioPlayer
		/// </summary>
		private readonly IAudioPlayerFactory _audioPlayerFactory;
		/// <summary>
		/// The audio player for like a million different times in this activity
		/// </summary>
		private IAudioPlayer _audioPlayer;
		/// <summary>
		/// True when a block should flash on the audio player during the tutorial.
		/// </summary>
		private bool _flashPause = false;
		/// <summary>
		/// Whether or not we're playing the answers or question audio instruction
		/// </summary>
		private bool _answerPlayback = false;

		#region Intro Instructions

		/// <summary>
		/// Introduces the activity
		/// </summary>
		private IAudio _instruct1;
		/// <summary>
		/// Explains the different types of media
		/// </summary>
		private IAudio _instruct2;
		/// <summary>
		/// The intro audio played over the splash screen.
		/// </summary>
		private IAudio _intro;
		/// <summary>
		/// Sound effects loaded once in IntroState and replayed at half volume by many later
		/// states.
		/// </summary>
		private IAudio _rewardAnimationSfx;
		private IAudio _rewardAnimationShortSfx;
		private IAudio _panelLowerSfx;
		private IAudio _panelRemoveSfx;
		private IAudio _panelSwitchSfx;
		private IAudio _uiAssembleSfx;
		private IAudio _cardFlipSfx;
		/// <summary>
		/// _instruct3 to _instruct7 describe the five cards and are loaded in IntroState;
		/// _instruct8 to _instruct12 are loaded in AudioPlayerState.
		/// </summary>
		private IAudio _instruct3;
		private IAudio _instruct4;
		private IAudio _instruct5;
		private IAudio _instruct6;
		private IAudio _instruct7;
		private IAudio _instruct8;
		private IAudio _instruct9;
		private IAudio _instruct10;
		private IAudio _instruct11;
		private IAudio _instruct12;
		/// <summary>
		/// The brain and pencil panels, created in TutorialPlayPauseState. The brain holds the
		/// brain prompts and the selectable text; the pencil holds the question, answer and letter
		/// texts.
		/// </summary>
		private IGraphic _brain;
		private IGraphic _pencil;

		#endregion

		#region Tutorial/Audio Player Tutorial Variables

		private IAudio _instruct13;
		private IAudio _instruct14;
		private IAudio _instruct15;
		private IAudio _instruct16;
		/// <summary>
		/// Set by the first slider move in the tutorial. Answers open only once this is true and
		/// the player is playing.
		/// </summary>
		private bool _sliderdragged = false;
		private IAudio _correctSfx;
		private IAudio _instruct17;
		/// <summary>
		/// An audio explanation when you got the question correct after those 3 frustrating incorrect answers
		/// </summary>
		private IAudio _instruct18;
		private IAudio _incorrectSfx;
		private IText _mainIdeaText;
		private IText _keyWordsText;
		private IAudio _instruct20;
		private IAudio _instruct21;
		private IAudio _instruct22;
		private IAudio _instruct23;
		private IAudio _instruct24;
		private IAudio _instruct25;
		private IAudio _instruct26;
		private IAudio _instruct27;
		private IAudio _passageAudio;
		private IText _brainText1;
		private IText _brainText2;
		/// <summary>
		/// Holds the wait for an instruction started in one interaction, so the next interaction
		/// can wait on it alongside a slide.
		/// </summary>
		private AudioWaitEvent _instructWait;
		/// <summary>
		/// _newOrder[i] is the data answer index shown in on-screen slot i. Each
		/// SetQuestionAnswerText call rebuilds it.
		/// </summary>
		private List<int> _newOrder;
		private IAudio _instruct28;
		private IAudio _questionAudio;
		private IAudio _ans1Audio;
		private IAudio _ans2Audio;
		private IAudio _ans3Audio;
		private IAudio _ans4Audio;
		private IAudio _instruct29;
		private IAudio _instruct30;
		private IAudio _instruct31;
		private IAudio _instruct32;
		private IAudio _instruct33;
		private IAudio _instruct34;
		private IAudio _instruct36;
		private IAudio _instruct35;
		private IAudio _instruct37;
		private IAudio _instruct38;
		private IAudio _instruct39;
		private IAudio _instruct40;
		private IAudio _instruct41;
		private IAudio _instruct42;
		private IAudio _instruct43;

		private IAudio _instruct44;
		private IAudio _instruct45;

		private IAudio _instruct46;
		private IAudio _instruct47;
		private IAudio _instruct48;
		private IAudio _letsgo;

		/// <summary>
		/// The index of the answer that is correct.
		/// </summary>
		private int CorrectAnswerIndex { get; set; }
		/// <summary>
		/// Whether the question and answer audio is played for this dataset.
		/// </summary>
		private bool PlayQuestionAnswerAudio { get { return DataSet == 1; } }
		/// <summary>
		/// True when none of the important words are left as choices.
		/// </summary>
		private bool AllImportantWordsSelected { get { return _data.Questions[2].ImportantWordsArray.All(w => !_selText.GetChoices().Contains(w)); } }

		#endregion

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dependencies">The Activity Dependencies</param>
		/// <param name="selTextFactory">Interface that represents the PluginFactory being used</param>
		/// <param name="audioPlayerFactory">Interface that represents the factory used to create audio players</param>
		public ListeningWithAPurpose(ActivityDependencies dependencies, ISelectableTextFactory selTextFactory, IAudioPlayerFactory audioPlayerFactory) : base(dependencies) {
			_selTextFactory = selTextFactory;
			_audioPlayerFactory = audioPlayerFactory;
			// The dataset number selects the passage, questions and answers; the data is read once
			// here and shared by every state.
			_data = new ListeningWithAPurposeDataProvider(DynamicDataProvider, LoggingManager).GetDatasetData(DataSet);
			// The four answer clip fields are still null at this point, so ANSWER_AUDIOS starts as
			// four nulls. InitializeQuestionAnswerAudio later writes each loaded clip into its
			// slot of this same array.
			ANSWER_AUDIOS = new[] { _ans1Audio, _ans2Audio, _ans3Audio, _ans4Audio };
		}

		/// <summary>
		/// The intro, played at the beginning of the activity
		/// </summary>
		[State(STATE_INTRO)]
		public void IntroState() {
			// Interaction 0 loads assets and the 3D scene. Interaction 1 shows the splash over a
			// hidden background while the intro plays, and 2 swaps them. Interactions 3 and 4
			// build and place the five cards, 5 plays the first instruction, and 6 moves on to
			// card clicking.
			switch (StateManager.Interaction) {
				case 0:
					Initialize3DElements();
					// Counts played cards; PlayTypeState moves on to the audio player after the
					// fifth.
					_numClicked = 0;
					_bg = InitializeGraphic("background");
					_splash = InitializeGraphic("splashscreen");
					_intro = InitializeAudio("intro");
					_instruct1 = InitializeAudio("instruct1");
					_instruct2 = InitializeAudio("instruct2");
					_instruct3 = InitializeAudio("instruct3");
					_instruct4 = InitializeAudio("instruct4");
					_instruct5 = InitializeAudio("instruct5");
					_instruct6 = InitializeAudio("instruct6");
					_instruct7 = InitializeAudio("instruct7");
					_rewardAnimationSfx = InitializeAudio("rewardAnimation", audioType: AudioType.Sfx);
					_rewardAnimationShortSfx = InitializeAudio("rewardAnimationShort", audioType: AudioType.Sfx);
					_panelLowerSfx = InitializeAudio("panelLower", audioType: AudioType.Sfx);
					_panelRemoveSfx = InitializeAudio("panelRemove", audioType: AudioType.Sfx);
					_panelSwitchSfx = InitializeAudio("panelSwitch", audioType: AudioType.Sfx);
					_uiAssembleSfx = InitializeAudio("uiAssemble", audioType: AudioType.Sfx);
					_cardFlipSfx = InitializeAudio("cardFlip", audioType: AudioType.Sfx);
					break;
				case 1:
					// The scene requested in interaction 0 is positioned one interaction later.
					SetUp3DElements();
					_splash.ZIndex = Z_BG;
					_splash.Location = Point.Origin;
					_splash.Visible = true;
					_bg.ZIndex = Z_BG;
					_bg.Location = Point.Origin;
					_bg.Visible = false;
					WaitForAudio(_intro);
					break;
				case 2:
					_bg.Visible = true;
					// The splash is disposed rather than hidden, because no later state shows it.
					_splash.Dispose();
					break;
				case 3:
					_typeButtonsBack = new List<ISprite>();
					_typeButtonsFront = new List<ISprite>();
					for (int i = 0; i < 5; i++) {
						_typeButtonsBack.Add(InitializeGraphic("typeBlank"));
						_typeButtonsFront.Add(InitializeGraphic(TYPE_BTN_NAMES[i]));
					}
					break;
				case 4:
					for (int i = 0; i < _typeButtonsBack.Count; i++) {
						var img = _typeButtonsBack[i];
						img.Visible = true;
						img.Resize(BTN_RESIZE, true);
						img.Location = TYPE_BTN_LOCS[i];
						img.ZIndex = Z_ELEMENTS;
						// Only the back cards take presses. TypeButton_Pressed finds the card by
						// its index in _typeButtonsBack.
						img.Pressed += TypeButton_Pressed;
						img.Enable();
						var imgFront = _typeButtonsFront[i];
						imgFront.Visible = true;
						imgFront.Resize(BTN_RESIZE, true);
						// Each front starts at zero height at its card's vertical center, so it
						// can open like the second half of a flip. A shown height of 222.8 puts
						// the front 111.4 below the slot.
						imgFront.Location = TYPE_BTN_LOCS[i] + new Point(0, imgFront.Height / 2);
						// The audio card is layered above the others so it stays on top while it
						// crosses them later.
						imgFront.ZIndex = i == 1 ? Z_TEXT : Z_ELEMENTS;
						imgFront.Height = 0;
					}
					break;
				case 5:
					WaitForAudio(_instruct1);
					break;
				case 6:
					StateManager.GoToState(STATE_CLICK_TYPES);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// State for telling the student that they need to click a type to proceed
		/// </summary>
		[State(STATE_CLICK_TYPES)]
		public void ClickTypesState() {
			// Plays the card instruction, then opens input with a 15000 timeout. A card press
			// leaves this state through TypeButton_Pressed to PlayTypeState.
			switch (StateManager.Interaction) {
				case 0:
					//instruct
					WaitForInstruction(_instruct2);
					break;
				case 1:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// This function plays the media types by flipping the cards and then stating what it is
		/// </summary>
		[State(STATE_PLAY_TYPE)]
		public void PlayTypeState() {
			// Flips the pressed card. Interaction 0 stops all audio and squashes the back to zero
			// height while moving it down by half its shown height. Interaction 1 grows the front
			// to full shown height while moving it up by the same amount. Interaction 2 plays that
			// card's description, and 3 reopens input or moves on.
			switch (StateManager.Interaction) {
				case 0:
					// Input stays closed through the flip and reopens in interaction 3.
					DisableUserInput(true);
					AudioManager.InterruptAllAudio();
					var f = _typeButtonsBack[_btnClicked];
					StateManager.WaitFor(f.ResizeTo(f.Width, 0, FLIP_TIME, EaseType.Linear, 0, true));
					StateManager.WaitFor(f.MoveTo(f.Location + new Point(0, f.NaturalHeight * BTN_RESIZE / 2), FLIP_TIME, EaseType.Linear));
					AudioManager.PlaySfx(_cardFlipSfx, .5f, false, false);
					break;
				case 1:
					var b = _typeButtonsFront[_btnClicked];
					StateManager.WaitFor(b.ResizeTo(b.Width, b.NaturalHeight * BTN_RESIZE, FLIP_TIME, EaseType.Linear, 0, true));
					StateManager.WaitFor(b.MoveTo(b.Location - new Point(0, b.NaturalHeight * BTN_RESIZE / 2), FLIP_TIME, EaseType.Linear));
					break;
				case 2:
					IAudio audio = null;
					// The card index picks the description in TYPE_BTN_NAMES order: 0 video, 1
					// audio, 2 discussion, 3 teacher, 4 student.
					switch (_btnClicked) {
						case 0:
							audio = _instruct3;
							break;
						case 1:
							audio = _instruct4;
							break;
						case 2:
							audio = _instruct5;
							break;
						case 3:
							audio = _instruct6;
							break;
						case 4:
							audio = _instruct7;
							break;
					}
					WaitForAudio(audio);
					break;
				case 3:
					// The count rises once per completed play. With five cards, the fifth play
					// moves to the audio player intro; any earlier play reopens input for another
					// card.
					if (++_numClicked >= _typeButtonsFront.Count)
						StateManager.GoToState(STATE_AUDIOPLAYER_INTRO);
					else
						EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// This function introduces the audio player and teaches the user how it works
		/// This function also removes the buttons that played the different types of media
		/// </summary>
		[State(STATE_AUDIOPLAYER_INTRO)]
		public void AudioPlayerState() {
			// Loads the audio player instructions, then slides every card away except card 1,
			// which moves to the right and grows to 80% while instructions play.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_instruct8 = InitializeAudio("instruct8");
					_instruct9 = InitializeAudio("instruct9");
					_instruct10 = InitializeAudio("instruct10");
					_instruct11 = InitializeAudio("instruct11");
					_instruct12 = InitializeAudio("instruct12");
					break;
				case 1:
					// Card 1's registration point and location are reset to its slot before the
					// next interaction moves and resizes it.
					_typeButtonsFront[1].RegPoint = Point.Origin;
					_typeButtonsFront[1].Location = TYPE_BTN_LOCS[1];
					WaitForAudio(_instruct8, _instruct9, _instruct10);
					break;
				case 2:
					for (int i = 0; i < _typeButtonsFront.Count; i++) {
						var btn = _typeButtonsFront[i];
						if (i == 1) {
							double resize = .8;
							// Card 1's right edge ends 30 from the screen's right at 80% of
							// natural size. A natural width of 600 gives x = 800 - 480 - 30 = 290.
							StateManager.WaitFor(btn.MoveTo(new Point(WIDTH - btn.NaturalWidth * resize - 30, btn.Y), 2000f, EaseType.InOutQuad));
							StateManager.WaitFor(btn.ResizeTo(resize, 2000, EaseType.InOutQuad, 0, true));
						}
						else {
							// The other cards slide left until fully off screen. WIDTH / 15 is
							// integer division and gives 53, so a card 240 wide ends at x -293.
							StateManager.WaitFor(btn.MoveTo(new Point(-btn.Width - WIDTH / 15, btn.Y), 2000f, EaseType.Linear));
						}
					}
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					WaitForAudio(_instruct11, _instruct12);
					break;
				case 3:
					StateManager.GoToState(STATE_TUTORIAL_PLAYPAUSE);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// flashPause
		[State(STATE_TUTORIAL_PLAYPAUSE)]
		public void TutorialPlayPauseState() {
			// Clears the cards and builds the audio player for the sample clip, the check button,
			// the brain and the pencil. It slides the panels in and asks for play and pause. No
			// case here leaves the state; AudioManager_AudioStopped moves on to the slider
			// tutorial when the sample stops.
			switch (StateManager.Interaction) {
				case 0:
					var ip = _typeButtonsFront[1];
					StateManager.WaitFor(ip.MoveTo(new Point(850, ip.Y), 500f));
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					break;
				case 1:
					// The back cards are unsubscribed before they are disposed, so
					// TypeButton_Pressed is no longer attached to them.
					foreach (var backButton in _typeButtonsBack) {
						backButton.Pressed -= TypeButton_Pressed;
						backButton.Dispose();
					}
					_brain = InitializeGraphic("brain");
					_pencil = InitializeGraphic("pencil");
					_audioPlayer = _audioPlayerFactory.CreateWithMediaset(MediaSet, "sample1", "Player_backdrop", "Player_slider", "Player_sliderBackdrop", "Player_play", "Player_pause", "", "", "", "", "", "", "", "", default(Point),
						100);
					// The player's download is waited on before interaction 2 lays it out.
					StateManager.WaitFor(_audioPlayer.Download());
					_checkBtn = InitializeGraphic("checkbtn");
					_instruct13 = InitializeAudio("instruct13");
					break;
				case 2:
					// Centers the check button at the bottom: a 100 by 50 button lands at (350,
					// 545).
					_checkBtn.Location = new Point(400 - _checkBtn.Width / 2, HEIGHT - _checkBtn.Height - 5);
					_checkBtn.ZIndex = Z_ELEMENTS;
					_checkBtn.Visible = true;
					// It stays gray and disabled until OnAnswerTextPressed enables it, so
					// _clickedAnswer is set whenever CheckBtnOnPressed runs.
					_checkBtn.Gray();
					_checkBtn.Disable();
					_checkBtn.Pressed += CheckBtnOnPressed;
					_checkBtn.PressBegan += OnHighlightablePressBegan;
					_checkBtn.PressEnded += OnHighlightablePressEnded;

					_brain.ZIndex = Z_ELEMENTS;
					_brain.Location = BRAIN_START_LOC;
					_brain.Visible = true;

					_pencil.ZIndex = Z_UNDER_ELEMENTS;
					_pencil.Location = PENCIL_START_LOC;
					_pencil.Visible = true;

					//need to layout so that the other parts don't move.
					_audioPlayer.Layout();
					_audioPlayer.ContainerSprite.ZIndex = Z_ELEMENTS;
					_audioPlayer.ContainerSprite.Location = EAR_START_LOC;
					
					_audioPlayer.SliderYOffset = -18;
					_audioPlayer.PlayButtonLocation = new Point(71, 21);
					_audioPlayer.SliderBackdropLocation = new Point(157, 50);

					//have to init after container sprite is in place.
					_audioPlayer.ContainerSprite.HighlightSprite = InitializeGraphic("sliderArrow");

					//supporting flashing pause button while instructing the user to click it
					_flashPause = true;

					break;
				case 3:
					//move the slider arrow into place
					_audioPlayer.ContainerSprite.HighlightSprite.Location = SLIDER_ARROW_LOC;

					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					// Container, brain and pencil each arrive in their own interaction with a
					// panel sound, one after another.
					StateManager.WaitFor(_audioPlayer.ContainerSprite.MoveTo(EAR_END_LOC, 500f));
					break;
				case 4:
					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					StateManager.WaitFor(_brain.MoveTo(BRAIN_END_LOC, 500f));
					break;
				case 5:
					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_END_LOC, 750f));
					break;
				case 6:
					WaitForInstruction(_instruct13);
					break;
				case 7:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The activity will explain the slider to the student and get them through the first question.
		/// </summary>
		[State(STATE_TUTORIAL_SLIDER)]
		public void TutorialSliderState() {
			// Builds the tutorial question and answers hidden under the pencil, then teaches the
			// slider. The student must drag it before play works, and answers open only after drag
			// plus play.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_flashPause = false;
					_sliderdragged = false;

					_instruct14 = InitializeAudio("instruct14");
					_instruct15 = InitializeAudio("instruct15");
					_instruct16 = InitializeAudio("instruct16");
					// Question and answer clips exist only for dataset 1; other datasets skip
					// loading and playing them.
					if (PlayQuestionAnswerAudio) {
						InitializeQuestionAnswerAudio(0);
					}

					_answerTexts = new List<IText>();
					_letterTexts = new List<IText>();

					// The question and answer texts are children of the pencil, so they travel
					// with it when it slides.
					_questionText = InitializeText(_data.Questions[0].Question, 22, _pencil);
					for (int i = 0; i < 4; i++) {
						//answer
						var text = InitializeText("", 22, _pencil);
						text.SetHighlightColor(HIGHLIGHT_COLOR);

						_answerTexts.Add(text);

						//letter
						text = InitializeText(string.Format("{0}.", (char)(65 + i)), 22, _pencil);
						text.SetHighlightColor(HIGHLIGHT_COLOR);

						_letterTexts.Add(text);
					}

					//done after creating so that some things can stay hidden for later
					SetQuestionAnswerText(0);

					break;
				case 1:
					foreach (var letterText in _letterTexts)
						letterText.Enable();

					//under the hand
					PlaceQuestionsAndAnswers();
					// The answers are placed but dimmed and disabled. AudioPlayerOnSliderMoved and
					// AudioPlayerOnAudioPlayerStarted open them later.
					DisableQuestionAndAnswers();

					_audioPlayer.SliderMovedByUser += AudioPlayerOnSliderMoved;
					_audioPlayer.AudioPlayerStarted += AudioPlayerOnAudioPlayerStarted;
					WaitForAudio(_instruct14, _instruct15);
					// Play is disabled here, and the first slider move re-enables it.
					_audioPlayer.DisablePlayButton();
					break;
				case 2:
					EnableUserInput(15000, false);
					if (PlayQuestionAnswerAudio) {
						PlayQuestionAndAnswerAudio(_newOrder);
					}

					break;
				case 3:
					// Resets the wrong-answer count, shortens the input timeout to 5000, and
					// records instruct16 as the last instruction.
					_numIncorrect = 0;
					EnableUserInput(5000, false);
					AudioManager.SetLastInstruction(_instruct16);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(STATE_TUTORIAL_CORRECT)]
		public void TutorialCorrectState() {
			// The ?? loads the correct sound only once, since several correct states share it and
			// any one of them may run first.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_correctSfx = _correctSfx ?? InitializeAudio("correctSfx", audioType: AudioType.Sfx);
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f, false, false));
					break;
				case 2:
					// The tutorial's question clips are freed before the next question loads its
					// own into the same fields.
					if (PlayQuestionAnswerAudio) {
						DisposeQuestionAnswerAudio();
					}
					StateManager.WaitFor(Delay(500));
					break;
				case 3:
					StateManager.GoToState(STATE_MAIN_IDEA_INTRO);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The user got it wrong, so tell them how to be correct.
		/// </summary>
		[State(STATE_TUTORIAL_INCORRECT)]
		public void TutorialIncorrectState() {
			// After the feedback this stays the current state with input open, so the next answer
			// is judged from here. A right answer goes to the correct state with a white booster
			// bit, and a wrong one goes to force-correct.
			switch (StateManager.Interaction) {
				case 0:
					_numIncorrect++;
					_instruct17 = _instruct17 ?? InitializeAudio("instruct17");
					_incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrectSfx", audioType: AudioType.Sfx);
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					AudioManager.Play(_instruct17);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// If the user gets 3 incorrect in a row, highlight the correct answer and go on
		/// </summary>
		[State(STATE_TUTORIAL_FORCECORRECT)]
		public void TutorialForceCorrectState() {
			// GoToIncorrectState reaches this state from the incorrect state, so it follows the
			// second wrong answer in a row. It dims every answer, highlights the right one,
			// explains, and moves on.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_instruct18 = InitializeAudio("instruct18");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					// _incorrectSfx needs no ?? guard here: the incorrect state, the only way into
					// this state, has already loaded it.
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					HighlightCorrectAnswer();
					WaitForAudio(_instruct18);
					break;
				case 3:
					StateManager.WaitFor(Delay(500));
					break;
				case 4:
					StateManager.GoToState(STATE_MAIN_IDEA_INTRO);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Brings the buttons up to explain the listening type
		/// </summary>
		[State(STATE_MAIN_IDEA_INTRO)]
		public void MainIdeaIntroState() {
			// Hides the tutorial question and builds the two clue buttons with labels. The pencil
			// slides away and the buttons slide in, then the state waits: main idea moves on,
			// while important words only points the student back to main idea.
			switch (StateManager.Interaction) {
				case 0:
					_audioPlayer.Disable();
					_questionText.Visible = false;
					_checkBtn.Visible = false;
					_mainIdeaBtn = InitializeGraphic("clueButton");
					_keyWordsBtn = InitializeGraphic("clueButton");
					_mainIdeaText = InitializeText("Main Idea", 32, _mainIdeaBtn);
					_keyWordsText = InitializeText("Important Words", 32, _keyWordsBtn);
					_instruct20 = InitializeAudio("instruct20");
					_instruct21 = InitializeAudio("instruct21");
					_instruct22 = InitializeAudio("instruct22");
					_instruct23 = InitializeAudio("instruct23");
					break;
				case 1:
					_mainIdeaBtn.ZIndex = Z_TEXT;
					_mainIdeaBtn.Location = MAINIDEA_START_LOC;
					_keyWordsBtn.ZIndex = Z_TEXT;
					_keyWordsBtn.Location = KEYWORDS_START_LOC;
					// Labels are centered on their buttons, then nudged down by 3.
					_mainIdeaText.CenterOnParent();
					_keyWordsText.CenterOnParent();
					_mainIdeaText.Y += 3;
					_keyWordsText.Y += 3;
					_mainIdeaText.SetHighlightColor(HIGHLIGHT_COLOR);
					_keyWordsText.SetHighlightColor(HIGHLIGHT_COLOR);
					_mainIdeaBtn.Pressed += MainIdeaBtnOnPressed;
					_mainIdeaBtn.PressBegan += OnHighlightablePressBegan;
					_mainIdeaBtn.PressEnded += OnHighlightablePressEnded;
					_keyWordsBtn.Pressed += KeyWordsBtnOnPressed;
					_keyWordsBtn.PressBegan += OnHighlightablePressBegan;
					_keyWordsBtn.PressEnded += OnHighlightablePressEnded;

					_mainIdeaBtn.Enable();
					_keyWordsBtn.Enable();
					break;
				case 2:
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_START_LOC, 750f));
					break;
				case 3:
					// Answers are cleared and hidden once the pencil has left; the same text
					// objects are refilled for the next question.
					foreach (var answerText in _answerTexts) {
						answerText.Unhighlight();
						answerText.Visible = false;
					}

					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					StateManager.WaitFor(_mainIdeaBtn.MoveTo(MAINIDEA_END_LOC, 1000f));
					StateManager.WaitFor(_keyWordsBtn.MoveTo(KEYWORDS_END_LOC, 1000f));
					WaitForAudio(_instruct20, _instruct21, _instruct22);
					break;
				case 4:
					WaitForInstruction(_instruct23);
					break;
				case 5:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The student listens to the passage before answering the first question.
		/// </summary>
		[State(STATE_MAIN_IDEA_PASSAGE)]
		public void MainIdeaPassageState() {
			// Brings up the brain prompts, loads the passage into the player, and fills the texts
			// with question index 1. After the prompts, the main idea button leaves and the pencil
			// returns; finishing the passage leads to QuestionOneState.
			switch (StateManager.Interaction) {
				case 0:
					_checkBtn.Visible = true;
					_brainText1 = InitializeText("What is the topic?", 18, _brain);
					_brainText2 = InitializeText("What is being said <i><b>most</b></i> about the topic?", 18, _brain);
					_instruct24 = InitializeAudio("instruct24");
					_instruct25 = InitializeAudio("instruct25");
					_instruct26 = InitializeAudio("instruct26");
					_instruct27 = InitializeAudio("instruct27");
					_passageAudio = InitializeAudio("sample2");
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					// The important-words button leaves first, so only main idea remains while the
					// prompts play.
					StateManager.WaitFor(_keyWordsBtn.MoveTo(KEYWORDS_START_LOC, 1000f));
					break;
				case 1:
					_brainText1.Width = 200;
					_brainText2.Width = 200;
					_brainText1.TextAlignment = TextAlignment.Center;
					_brainText2.TextAlignment = TextAlignment.Center;
					_brainText1.Location = new Point(160, 160);
					_brainText2.Location = new Point(450, 150);
					_brainText1.ZIndex = Z_TEXT;
					_brainText2.ZIndex = Z_TEXT;
					_brainText1.SetHighlightColor(HIGHLIGHT_COLOR);
					_brainText2.SetHighlightColor(HIGHLIGHT_COLOR);
					_audioPlayer.SetAudio(_passageAudio);
					// AudioPlayerOnAudioStopped moves to question one only when the passage
					// reaches its end while this state is current; an early stop does nothing.
					_audioPlayer.AudioPlayerStopped += AudioPlayerOnAudioStopped;
					_questionText.SetText(_data.Questions[1].Question);
					// The answers are shuffled into the same text objects and stay dimmed until
					// QuestionOneState enables them.
					SetQuestionAnswerText(1);
					DisableQuestionAndAnswers();
					PlaceQuestionsAndAnswers();
					break;
				case 2:
					WaitForAudio(_instruct24, _instruct25);
					break;
				case 3:
					StateManager.WaitFor(Delay(500));
					break;
				case 4:
					WaitForAudio(_instruct26);
					break;
				case 5:
					StateManager.WaitFor(Delay(500));
					break;
				case 6:
					_audioPlayer.Enable();
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					StateManager.WaitFor(_mainIdeaBtn.MoveTo(MAINIDEA_START_LOC, 1000f));
					_questionText.Visible = true;
					foreach (var answerText in _answerTexts)
						answerText.Visible = true;
					// The instruction's wait is kept so interaction 7 can wait on it together with
					// the pencil's slide.
					_instructWait = AudioManager.PlayInstruction(_instruct27);
					break;
				case 7:
					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_END_LOC, 750f));
					StateManager.WaitFor(_instructWait);
					break;
				case 8:
					// Input opens, but answers stay disabled until the passage has been heard to
					// its end.
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// First question state, asks the first question.
		/// </summary>
		[State(STATE_QUESTION_ONE)]
		public void QuestionOneState() {
			// Enables the answers, resets the wrong count, plays the prompt, and for dataset 1
			// plays the question and answer clips in on-screen order.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_instruct28 = InitializeAudio("instruct28");
					if (PlayQuestionAnswerAudio) {
						InitializeQuestionAnswerAudio(1);
					}

					break;
				case 1:
					_numIncorrect = 0;
					EnableQuestionAndAnswers();
					WaitForInstruction(_instruct28);
					break;
				case 2:
					EnableUserInput(15000, false);
					if (PlayQuestionAnswerAudio) {
						PlayQuestionAndAnswerAudio(_newOrder);
					}

					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got it wrong on the first question
		/// </summary>
		[State(STATE_Q1_INCORRECT)]
		public void Q1IncorrectState() {
			// Same steps as the tutorial's incorrect state, with instruct29 as feedback. A further
			// wrong answer from here goes to Q1 force-correct.
			switch (StateManager.Interaction) {
				case 0:
					_numIncorrect++;
					_instruct29 = _instruct29 ?? InitializeAudio("instruct29");
					_incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrectSfx", audioType: AudioType.Sfx);
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					AudioManager.Play(_instruct29);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got the first question correct
		/// </summary>
		[State(STATE_Q1_CORRECT)]
		public void Q1CorrectState() {
			// Plays the correct sound, frees dataset 1's question clips, pauses briefly, then goes
			// to the first reward.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_correctSfx = _correctSfx ?? InitializeAudio("correctSfx", audioType: AudioType.Sfx);
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f, false, false));
					break;
				case 2:
					if (PlayQuestionAnswerAudio) {
						DisposeQuestionAnswerAudio();
					}
					StateManager.WaitFor(Delay(500));
					break;
				case 3:
					StateManager.GoToState(STATE_FIRST_REWARD);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got 3 incorrect in a row. Tell them to move on.
		/// </summary>
		[State(STATE_Q1_FORCECORRECT)]
		public void Q1ForceCorrectState() {
			// Dims all answers and shows the right one, then skips the reward and goes straight to
			// the question word step.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_instruct30 = InitializeAudio("instruct30");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					HighlightCorrectAnswer();
					WaitForAudio(_instruct30);
					break;
				case 3:
					StateManager.WaitFor(Delay(500));
					break;
				case 4:
					StateManager.GoToState(STATE_QUESTION_WORD);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// First Reward state, moves and spins the 3D reward
		/// </summary>
		[State(STATE_FIRST_REWARD)]
		public void FirstRewardState() {
			// Panels slide out. The reward slides to REWARD_END_LOC over 2.5 while turning 720
			// degrees around Y over 5, and the delays track those times: the move stops after
			// 2500, the spin after another 2500. After a 1000 pause the reward slides back over 2,
			// with 2100 allowed before it stops.
			switch (StateManager.Interaction) {
				case 0:
					_checkBtn.Visible = false;
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					StateManager.WaitFor(_audioPlayer.ContainerSprite.MoveTo(EAR_START_LOC, 750f));
					break;
				case 1:
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					StateManager.WaitFor(_brain.MoveTo(BRAIN_START_LOC, 750f));
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_START_LOC, 750f));
					break;
				case 2:
					AudioManager.PlaySfx(_rewardAnimationShortSfx, .5f, false, false);
					_rewardGameObject.StartMove(REWARD_END_LOC, 2.5f);
					_rewardGameObject.StartRotate(new Vector3(0, 720, 0), 5);
					break;
				case 3:
					StateManager.WaitFor(Delay(2500));
					break;
				case 4:
					_rewardGameObject.StopMove(true);
					StateManager.WaitFor(Delay(2500));
					break;
				case 5:
					_rewardGameObject.StopRotate(true);
					StateManager.WaitFor(Delay(1000));
					break;
				case 6:
					// Returns the reward to the start point SetUp3DElements gave it for this
					// dataset.
					_rewardGameObject.StartMove(REWARD_START_LOCS[DataSet - 1], 2f);
					break;
				case 7:
					StateManager.WaitFor(Delay(2100));
					break;
				case 8:
					_rewardGameObject.StopMove(true);
					StateManager.GoToState(STATE_QUESTION_WORD);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The student needs to click on the key word
		/// </summary>
		[State(STATE_QUESTION_WORD)]
		public void QuestionWordState() {
			// Builds the selectable text from question index 2, makes every word a choice, brings
			// the brain and player back, and asks for the question word.
			switch (StateManager.Interaction) {
				case 0:
					_checkBtn.Visible = false;
					_audioPlayer.Disable();
					_instruct31 = InitializeAudio("instruct31");
					_instruct32 = InitializeAudio("instruct32");
					_instruct33 = InitializeAudio("instruct33");
					_instruct34 = InitializeAudio("instruct34");
					_selText = _selTextFactory.Create(_data.Questions[2].Question);
					_keyWordsText.Ungray();
					break;
				case 1:
					_brainText1.Dispose();
					_brainText2.Dispose();
					_selText.ChangeParentTo(_brain, false);
					// Every word becomes a choice; SelTextOnChoicePressed compares each press with
					// QuestionWord.
					_selText.AddAllWordsAsChoices(false);
					_selText.ChoicePressed += SelTextOnChoicePressed;
					// Kept hidden until interaction 3, after the brain has slid in and the first
					// prompt has played.
					_selText.Visible = false;
					_selText.Location = new Point(111, 160);
					_selText.TextObject.Width = 640;
					_selText.TextObject.TextAlignment = TextAlignment.Center;
					_selText.TextObject.FontSize = 22;
					_selText.ZIndex = Z_TEXT;
					_selText.HighlightColor = QWORD_COLOR;
					_selText.Enable();
					AudioManager.PlaySfx(_uiAssembleSfx, .5f, false, false);
					StateManager.WaitFor(_brain.MoveTo(BRAIN_END_LOC, 750f));
					StateManager.WaitFor(_keyWordsBtn.MoveTo(KEYWORDS_END_LOC, 750f));
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_START_LOC, 750f));
					_instructWait = AudioManager.Play(_instruct31);
					break;
				case 2:
					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					StateManager.WaitFor(_audioPlayer.ContainerSprite.MoveTo(EAR_END_LOC, 1000f));
					StateManager.WaitFor(_instructWait);
					break;
				case 3:
					_selText.Visible = true;
					WaitForAudio(_instruct32, _instruct33);
					break;
				case 4:
					EnableUserInput(15000, false);
					WaitForInstruction(_instruct34);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got it wrong on the key word question
		/// </summary>
		[State(STATE_QWORD_INCORRECT)]
		public void QWordIncorrectState() {
			// No wrong count and no booster bit here. SelTextOnChoicePressed has already grayed
			// the wrong word and removed it as a choice, and a further wrong word from this state
			// goes to force-correct.
			switch (StateManager.Interaction) {
				case 0:
					_incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrectSfx", audioType: AudioType.Sfx);
					_instruct36 = _instruct36 ?? InitializeAudio("instruct36");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					AudioManager.Play(_instruct36);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got the key word question correct
		/// </summary>
		[State(STATE_QWORD_CORRECT)]
		public void QWordCorrectState() {
			// Plays the correct sound and instruct35, then moves to the important words step.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_correctSfx = _correctSfx ?? InitializeAudio("correctSfx", audioType: AudioType.Sfx);
					_instruct35 = _instruct35 ?? InitializeAudio("instruct35");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f, false, false));
					break;
				case 2:
					WaitForAudio(_instruct35);
					break;
				case 3:
					StateManager.GoToState(STATE_KEY_WORDS);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got it wrong 3 times in a row, just highlight the correct answer and move on to key words
		/// </summary>
		[State(STATE_QWORD_FORCECORRECT)]
		public void QWordForceCorrectState() {
			// Clears all highlights, selects the question word for the student, explains, and
			// continues to important words.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_instruct37 = _instruct37 ?? InitializeAudio("instruct37");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					_selText.TextObject.UnHighlightAllText();
					_selText.SelectChoice(_data.Questions[2].QuestionWord);
					WaitForAudio(_instruct37);
					break;
				case 3:
					StateManager.GoToState(STATE_KEY_WORDS);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The state where the student needs to select the key words on the seltext
		/// </summary>
		[State(STATE_KEY_WORDS)]
		public void KeyWordsState() {
			// Rebuilds the choices from every word, so words grayed in the last step can be
			// pressed again. The question word is redrawn in the current green before the color
			// switches to blue for important words.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_selText.TextObject.UnHighlightAllText();
					_selText.RemoveAllChoices();
					_selText.AddAllWordsAsChoices(false);
					// In dataset 2 the two words of the plant's name become one choice, so the
					// name is picked as a single word.
					if (DataSet == 2) {
						_selText.RemoveChoice("Venus");
						_selText.RemoveChoice("Flytraps");
						_selText.AddChoice("Venus Flytraps", 1, true, false, false, true);
					}
					_selText.HighlightChoice(_data.Questions[2].QuestionWord);
					_selText.HighlightColor = KWORD_COLOR;

					_instruct38 = InitializeAudio("instruct38");
					_instruct39 = InitializeAudio("instruct39");
					_instruct40 = InitializeAudio("instruct40");
					break;
				case 1:
					WaitForAudio(_instruct38, _instruct39);
					break;
				case 2:
					AudioManager.PlayInstruction(_instruct40);
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got the key word incorrect
		/// </summary>
		[State(STATE_KEY_INCORRECT)]
		public void KeyIncorrectState() {
			// Important-word mistakes never force an answer. Each wrong word returns here with
			// input open until every important word is found.
			switch (StateManager.Interaction) {
				case 0:
					_incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrectSfx", audioType: AudioType.Sfx);
					_instruct41 = _instruct41 ?? InitializeAudio("instruct41");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					AudioManager.Play(_instruct41);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// User got the key word correct
		/// </summary>
		[State(STATE_KEY_CORRECT)]
		public void KeyCorrectState() {
			// Runs after each important word. While some remain as choices, it plays the correct
			// sound and keeps input open; after the last one it closes input, plays instruct42 and
			// goes to question two. AllImportantWordsSelected becomes true because every pressed
			// word is removed as a choice.
			switch (StateManager.Interaction) {
				case 0:
					if (AllImportantWordsSelected) {
						DisableUserInput(true);
					}

					_correctSfx = _correctSfx ?? InitializeAudio("correctSfx", audioType: AudioType.Sfx);
					_instruct42 = _instruct42 ?? InitializeAudio("instruct42");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f, false, false));
					break;
				case 2:
					if (AllImportantWordsSelected) {
						WaitForAudio(_instruct42);
					}
					break;
				case 3:
					if (AllImportantWordsSelected) {
						StateManager.GoToState(STATE_QUESTION_TWO);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Second question state
		/// </summary>
		[State(STATE_QUESTION_TWO)]
		public void QuestionTwoState() {
			// Freezes the selectable text with the question word in green and the important words
			// in blue, loads question index 2 into the pencil texts, and opens the answers. Clip
			// names are question3 and answer3_1 to answer3_4.
			switch (StateManager.Interaction) {
				case 0:
					_checkBtn.Visible = true;
					_audioPlayer.Enable();
					DisableUserInput(true);
					_selText.Disable();
					_selText.TextObject.UnHighlightAllText();
					// The color is set before each HighlightText call: green for the question
					// word, then blue for every important word.
					_selText.HighlightColor = QWORD_COLOR;
					_selText.TextObject.HighlightText(_data.Questions[2].QuestionWord);
					_selText.HighlightColor = KWORD_COLOR;
					foreach (var word in _data.Questions[2].ImportantWordsArray) {
						_selText.TextObject.HighlightText(word);
					}

					_numIncorrect = 0;
					_instruct43 = InitializeAudio("instruct43");
					_questionText.SetText(_data.Questions[2].Question);
					SetQuestionAnswerText(2);
					EnableQuestionAndAnswers();
					PlaceQuestionsAndAnswers();
					if (PlayQuestionAnswerAudio) {
						InitializeQuestionAnswerAudio(2);
					}

					break;
				case 1:
					AudioManager.PlaySfx(_panelSwitchSfx, .5f, false, false);
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_END_LOC, 750f));
					StateManager.WaitFor(_keyWordsBtn.MoveTo(KEYWORDS_START_LOC, 750f));
					WaitForInstruction(_instruct43);
					break;
				case 2:
					EnableUserInput(15000, false);
					if (PlayQuestionAnswerAudio) {
						PlayQuestionAndAnswerAudio(_newOrder);
					}

					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Q2 Incorrect
		/// </summary>
		[State(STATE_Q2_INCORRECT)]
		public void Q2IncorrectState() {
			// Same steps as the other incorrect states, with instruct44. A further wrong answer
			// goes to Q2 force-correct with a red booster bit.
			switch (StateManager.Interaction) {
				case 0:
					_numIncorrect++;
					_incorrectSfx = _incorrectSfx ?? InitializeAudio("incorrectSfx", audioType: AudioType.Sfx);
					_instruct44 = _instruct44 ?? InitializeAudio("instruct44");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					AudioManager.Play(_instruct44);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Q2 Correct. Dispose off question and answer audios
		/// </summary>
		[State(STATE_Q2_CORRECT)]
		public void Q2CorrectState() {
			// Plays the correct sound, frees dataset 1's question clips, then goes to the second
			// reward.
			switch (StateManager.Interaction) {
				case 0:
					_correctSfx = _correctSfx ?? InitializeAudio("correctSfx", audioType: AudioType.Sfx);
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f, false, false));
					break;
				case 2:
					if (PlayQuestionAnswerAudio) {
						DisposeQuestionAnswerAudio();
					}
					break;
				case 3:
					StateManager.GoToState(STATE_SECOND_REWARD);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Q2 Forced Correct
		/// </summary>
		[State(STATE_Q2_FORCECORRECT)]
		public void Q2ForceCorrectState() {
			// Dims all answers, shows the right one, explains, and goes to the outro without a
			// reward.
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_instruct45 = _instruct45 ?? InitializeAudio("instruct45");
					break;
				case 1:
					AudioManager.InterruptAllAudio();
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					HighlightCorrectAnswer();
					WaitForAudio(_instruct45);
					break;
				case 3:
					StateManager.WaitFor(Delay(1000));
					break;
				case 4:
					StateManager.GoToState(STATE_OUTRO);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Second Reward State
		/// </summary>
		[State(STATE_SECOND_REWARD)]
		public void SecondRewardState() {
			// Panels slide out. The reward enters over 2.5, with the short sound only in dataset
			// 1, then plays its own animation for 5 while the state waits 5000. It returns over
			// 2.5 with 2600 allowed before it stops.
			switch (StateManager.Interaction) {
				case 0:
					_checkBtn.Visible = false;
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					StateManager.WaitFor(_audioPlayer.ContainerSprite.MoveTo(EAR_START_LOC, 750f));
					break;
				case 1:
					AudioManager.PlaySfx(_panelRemoveSfx, .5f, false, false);
					StateManager.WaitFor(_brain.MoveTo(BRAIN_START_LOC, 750f));
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_START_LOC, 750f));
					break;
				case 2:
					if (DataSet == 1) {
						AudioManager.PlaySfx(_rewardAnimationShortSfx, .5f, false, false);
					}
					_rewardGameObject.StartMove(REWARD_END_LOC, 2.5f);
					StateManager.WaitFor(Delay(2500));
					break;
				case 3:
					AudioManager.PlaySfx(_rewardAnimationSfx, .5f, false, false);
					_rewardGameObject.StopMove(true);
					_rewardGameObject.StartRewardAnimation(5);
					StateManager.WaitFor(Delay(5000));
					break;
				case 4:
					_rewardGameObject.StartMove(REWARD_START_LOCS[DataSet - 1], 2.5f);
					StateManager.WaitFor(Delay(2600));
					break;
				case 5:
					_rewardGameObject.StopMove(true);
					StateManager.GoToState(STATE_OUTRO);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Outro State
		/// </summary>
		[State(STATE_OUTRO)]
		public void OutroState() {
			// FinalCleanup runs first, so none of the answer, button, player or selectable-text
			// handlers stays attached during the outro.
			switch (StateManager.Interaction) {
				case 0:
					FinalCleanup();
					_checkBtn.Visible = false;
					DisableUserInput(true);
					_instruct46 = InitializeAudio("instruct46");
					_instruct47 = InitializeAudio("instruct47");
					_instruct48 = InitializeAudio("instruct48");
					_letsgo = InitializeAudio("letsgo");
					// The player container, then the brain and pencil, slide back to their start
					// points.
					StateManager.WaitFor(_audioPlayer.ContainerSprite.MoveTo(EAR_START_LOC, 750f));
					break;
				case 1:
					StateManager.WaitFor(_brain.MoveTo(BRAIN_START_LOC, 750f));
					StateManager.WaitFor(_pencil.MoveTo(PENCIL_START_LOC, 750f));
					break;
				case 2:
					// The four cards other than index 1 return to their slots. They were only
					// moved off screen in AudioPlayerState, never disposed.
					for (int i = 0; i < _typeButtonsFront.Count; i++) {
						var btn = _typeButtonsFront[i];
						if (i != 1) {
							StateManager.WaitFor(btn.MoveTo(TYPE_BTN_LOCS[i], 750f));
						}
					}
					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					break;
				case 3:
					// Card 1 returns from x 850 and shrinks back to the card scale while the
					// closing instructions play.
					StateManager.WaitFor(_typeButtonsFront[1].MoveTo(TYPE_BTN_LOCS[1], 2000f, EaseType.InOutQuad));
					StateManager.WaitFor(_typeButtonsFront[1].ResizeTo(BTN_RESIZE, 2000, EaseType.InOutQuad, 0, true));
					AudioManager.PlaySfx(_panelLowerSfx, .5f, false, false);
					WaitForAudio(_instruct46, _instruct47, _instruct48);
					break;
				case 4:
					EnableUserInput(15000, false);
					AudioManager.PlayInstruction(_letsgo);
					// The help button is enabled and the nav bar shown; the letsgo clip makes the
					// help button flash through the audio start and stop overrides.
					NavBar.EnableButton(NavBarButton.HELP, false);
					NavBar.LegacyShow(false, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Button pressed, so flip through animations
		/// </summary>
		/// <param name="sender">The sprite pressed</param>
		/// <param name="e">Press arguments</param>
		private void TypeButton_Pressed(object sender, PressEventArgs e) {
			// The sender's position in _typeButtonsBack is the card index that PlayTypeState flips
			// and describes.
			IGraphic img = sender as IGraphic;

			_btnClicked = _typeButtonsBack.IndexOf(img);

			StateManager.GoToState(STATE_PLAY_TYPE);
		}

		
		/// <summary>
		/// Skips the timeout while the audio player is playing.
		/// </summary>
		public override void TimedOut(int timedOutTimes) {
			// While the audio player is playing, the base timeout handling is skipped.
			if (_audioPlayer != null && _audioPlayer.IsPlaying) return;

			base.TimedOut(timedOutTimes);
		}

		/// <summary>
		/// Overridden method to supply the highlighting for different states.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e) {
			// Highlights follow the clip that starts, matched by clip name, and the same case in
			// AudioManager_AudioStopped clears each one. The base handler runs after the local
			// case.
			switch (e.Audio.AudioName) {
				case "instruct13":
				case "instruct43":
					_audioPlayer.PlayHighlighter.StartFlashing();
					break;
				case "instruct16":
				case "instruct17":
					_audioPlayer.ContainerSprite.StartFlashing();
					TimeOutManager.ChangeInterval(15000); //players can sit for a while without clicking, nonboosterably
					break;
				case "sample1":
					// The pause control flashes only while _flashPause is set, during the
					// play-and-pause step.
					if (_flashPause) _audioPlayer.PauseHighlighter.StartFlashing();
					break;
				case "instruct15":
					_audioPlayer.SliderHighlighter.StartFlashing();
					break;
				case "instruct21":
				case "instruct23":
					_mainIdeaText.Highlight();
					break;
				case "instruct22":
					_keyWordsText.Highlight();
					break;
				case "instruct25":
					_brainText1.Highlight();
					break;
				case "instruct26":
					_brainText2.Highlight();
					break;
				case "instruct27":
					_audioPlayer.PlayHighlighter.StartFlashing();
					break;
				case "answer1_1":
				case "answer2_1":
				case "answer3_1":
					// Answer clips are named answer<question>_<data index + 1>, and the slot
					// showing a data answer is _newOrder.IndexOf of that index. With order [2, 0,
					// 3, 1], answer1_1 lights slot 1.
					_answerTexts[_newOrder.IndexOf(0)].Highlight();
					break;
				case "answer1_2":
				case "answer2_2":
				case "answer3_2":
					_answerTexts[_newOrder.IndexOf(1)].Highlight();
					break;
				case "answer1_3":
				case "answer2_3":
				case "answer3_3":
					_answerTexts[_newOrder.IndexOf(2)].Highlight();
					break;
				case "answer1_4":
				case "answer2_4":
				case "answer3_4":
					_answerTexts[_newOrder.IndexOf(3)].Highlight();
					break;
                case "letsgo":
                    NavBar.StartFlashing(NavBarButton.HELP);
                    break;
			}

			base.AudioManager_AudioStarted(sender, e);
		}

		/// <summary>
		/// Unhighlight things
		/// </summary>
		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
			switch (e.Audio.AudioName) {
				case "instruct13":
				case "instruct43":
					_audioPlayer.PlayHighlighter.StopFlashing();
					break;
				case "instruct16":
				case "instruct17":
					_audioPlayer.ContainerSprite.StopFlashing();
					break;
				case "sample1":
					_audioPlayer.PauseHighlighter.StopFlashing();
					// The play-and-pause step ends here: a stop of the sample clip while that
					// state is current starts the slider tutorial. In other states the stop only
					// clears the flash.
					if (StateManager.State == STATE_TUTORIAL_PLAYPAUSE) StateManager.GoToState(STATE_TUTORIAL_SLIDER);
					break;
				case "instruct15":
					_audioPlayer.SliderHighlighter.StopFlashing();
					break;
				case "instruct21":
				case "instruct23":
					_mainIdeaText.Unhighlight();
					break;
				case "instruct22":
					_keyWordsText.Unhighlight();
					break;
				case "instruct25":
					_brainText1.Unhighlight();
					break;
				case "instruct26":
					_brainText2.Unhighlight();
					break;
				case "instruct27":
					_audioPlayer.PlayHighlighter.StopFlashing();
					break;
				case "answer1_1":
				case "answer2_1":
				case "answer3_1":
					// _answerPlayback is true only during the question and answer sequence, so the
					// clip played after an answer press leaves that answer highlighted.
					if (_answerPlayback)
						foreach (var text in _answerTexts) text.Unhighlight();
					break;
				case "answer1_2":
				case "answer2_2":
				case "answer3_2":
					if (_answerPlayback)
						foreach (var text in _answerTexts) text.Unhighlight();
					break;
				case "answer1_3":
				case "answer2_3":
				case "answer3_3":
					if (_answerPlayback)
						foreach (var text in _answerTexts) text.Unhighlight();
					break;
				case "answer1_4":
				case "answer2_4":
				case "answer3_4":
					if (_answerPlayback)
						foreach (var text in _answerTexts) text.Unhighlight();
					break;
                case "letsgo":
                    NavBar.StopFlashing(NavBarButton.HELP);
                    break;
			}

			base.AudioManager_AudioStopped(sender, e);
		}

		/// <summary>
		/// When main idea passage audio stops
		/// </summary>
		private void AudioPlayerOnAudioStopped(object sender, AudioPlayerEventArgs e) {
			// Only a stop at the end of the passage counts, and only while the passage state is
			// current.
			if (!e.EndReached) return;
			if (StateManager.State == STATE_MAIN_IDEA_PASSAGE) {
				StateManager.GoToState(STATE_QUESTION_ONE);
			}
		}

		/// <summary>
		/// Runs once, because it unsubscribes itself. It enables play; if the sample is already
		/// playing, it opens the answers and drops the start handler, and otherwise
		/// AudioPlayerOnAudioPlayerStarted opens them on the next play.
		/// </summary>
		private void AudioPlayerOnSliderMoved(object sender, PressEventArgs pressEventArgs) {
			_sliderdragged = true;
			_audioPlayer.EnablePlayButton();
			_audioPlayer.SliderMovedByUser -= AudioPlayerOnSliderMoved;
			if (!_audioPlayer.IsPlaying) return;

			EnableQuestionAndAnswers();
			_audioPlayer.AudioPlayerStarted -= AudioPlayerOnAudioPlayerStarted;
		}

		/// <summary>
		/// Ignores starts before the slider has been dragged. The first start after a drag opens
		/// the answers and unsubscribes.
		/// </summary>
		private void AudioPlayerOnAudioPlayerStarted(object sender, AudioPlayerEventArgs audioPlayerEventArgs) {
			if (!_sliderdragged) return;
			EnableQuestionAndAnswers();
			_audioPlayer.AudioPlayerStarted -= AudioPlayerOnAudioPlayerStarted;
		}

		/// <summary>
		/// Ends sequence mode and clears every answer highlight before highlighting the pressed
		/// one, so only one answer is selected at a time. It opens the check button and, for
		/// dataset 1, plays that answer's clip through its KEY_AUDIOINDEX.
		/// </summary>
		private void OnAnswerTextPressed(object sender, PressEventArgs pressEventArgs) {
			_answerPlayback = false;
			foreach (var text in _answerTexts)
				text.Unhighlight();

			_clickedAnswer = sender as IText;
			if (_clickedAnswer == null) return;

			_clickedAnswer.Highlight();
			_checkBtn.Enable();
			_checkBtn.Ungray();
			if (PlayQuestionAnswerAudio) AudioManager.Play(ANSWER_AUDIOS[(int)_clickedAnswer.Vars[KEY_AUDIOINDEX]]);
		}

		/// <summary>
		/// When the letters are pressed, highlight the corresponding answer text as if it were pressed.
		/// </summary>
		private void OnLetterTextPressed(object sender, PressEventArgs pressEventArgs) {
			IText letterText = sender as IText;
			if (letterText == null) return;

			IText answerText = letterText.Vars[KEY_ANSWERTEXT] as IText;
			// A disabled answer, one already tried and dimmed, cannot be picked through its letter
			// either.
			if (answerText == null || !answerText.IsEnabled) return;

			OnAnswerTextPressed(answerText, pressEventArgs);
		}

		/// <summary>
		/// The check button closes again after each press. A correct answer is shown and leads to
		/// the correct state; a wrong one leads to the incorrect state.
		/// </summary>
		private void CheckBtnOnPressed(object sender, PressEventArgs pressEventArgs) {
			_checkBtn.Gray();
			_checkBtn.Disable();

			if ((bool)_clickedAnswer.Vars[KEY_ANSCORRECT]) {
				HighlightCorrectAnswer();
				GoToCorrectState();
			}
			else {
				// The wrong answer is disabled and dimmed to 0.25 so it cannot be picked again for
				// this question.
				_clickedAnswer.Disable();
				_clickedAnswer.Opacity = 0.25;
				GoToIncorrectState();
			}
		}

		/// <summary>
		/// Highlights a button while it is held down; OnHighlightablePressEnded clears it on
		/// release.
		/// </summary>
		private void OnHighlightablePressBegan(object sender, PressEventArgs e) {
			IHighlightable h = sender as IHighlightable;
			if (h == null) return;

			h.Highlight();
		}

		private void OnHighlightablePressEnded(object sender, PressEventArgs e) {
			IHighlightable h = sender as IHighlightable;
			if (h == null) return;

			h.Unhighlight();
		}

		/// <summary>
		/// Acts only in the main idea intro: it disables the button, dims its label, and replays
		/// instruct23, whose start highlights the main idea label.
		/// </summary>
		private void KeyWordsBtnOnPressed(object sender, PressEventArgs pressEventArgs) {
			if (StateManager.State == STATE_MAIN_IDEA_INTRO) {
				_keyWordsBtn.Disable();
				_keyWordsText.Opacity = .25;
				AudioManager.Play(_instruct23);
			}
		}

		/// <summary>
		/// Closes input before leaving for the passage state.
		/// </summary>
		private void MainIdeaBtnOnPressed(object sender, PressEventArgs pressEventArgs) {
			DisableUserInput(true);
			StateManager.GoToState(STATE_MAIN_IDEA_PASSAGE);
		}

		/// <summary>
		/// Judges a selectable-text press by the current state: the question word step compares it
		/// with QuestionWord, and the important words step checks it against ImportantWordsArray.
		/// </summary>
		private void SelTextOnChoicePressed(object sender, ChoicePressEventArgs e) {
			switch (StateManager.State) {
				case STATE_QUESTION_WORD:
				case STATE_QWORD_INCORRECT:
					// A right question word keeps only the pressed occurrence highlighted and
					// restores every word as a choice.
					if (e.ChoicePressed == _data.Questions[2].QuestionWord) {
						_selText.TextObject.UnHighlightAllText();
						_selText.HighlightChoice(e.ChoicePressed, e.ChoiceOccurrence);
						_selText.RemoveAllChoices();
						_selText.AddAllWordsAsChoices(false);
						GoToCorrectState();
					}
					else {
						// A wrong word is redrawn in gray, with the color switched around that one
						// call, and removed so it cannot be pressed again.
						_selText.UnHighlightChoice(e.ChoicePressed, e.ChoiceOccurrence);

						_selText.HighlightColor = WRONG_COLOR;
						_selText.HighlightChoice(e.ChoicePressed, e.ChoiceOccurrence);
						_selText.HighlightColor = QWORD_COLOR;
						_selText.RemoveChoice(e.ChoicePressed, e.ChoiceOccurrence, false);
						GoToIncorrectState();
					}
					break;
				case STATE_KEY_WORDS:
				case STATE_KEY_INCORRECT:
				case STATE_KEY_CORRECT:
					// Every pressed word is removed as a choice, right or wrong. This is what lets
					// AllImportantWordsSelected become true once the last important word is
					// pressed.
					_selText.UnHighlightChoice(e.ChoicePressed, e.ChoiceOccurrence);
					_selText.RemoveChoice(e.ChoicePressed, e.ChoiceOccurrence, false);
					if (_data.Questions[2].ImportantWordsArray.Contains(e.ChoicePressed)) {
						_selText.HighlightColor = KWORD_COLOR;
						_selText.HighlightChoice(e.ChoicePressed, e.ChoiceOccurrence);
						GoToCorrectState();
					}
					else {
						_selText.HighlightColor = WRONG_COLOR;
						_selText.HighlightChoice(e.ChoicePressed, e.ChoiceOccurrence);
						GoToIncorrectState();
					}
					break;
			}
		}

		/// <summary>
		/// Highlights the correct answer
		/// </summary>
		private void HighlightCorrectAnswer() {
			// Dims and disables every answer, then highlights the one flagged correct. Single
			// needs exactly one flag, and SetQuestionAnswerText sets it only for data answer 0.
			foreach (var answer in _answerTexts) {
				answer.Disable();
				answer.Opacity = .25;
			}

			_answerTexts.Single(a => (bool)a.Vars[KEY_ANSCORRECT])
				.Highlight();
		}

		/// <summary>
		/// finishes setting up the questions and answers
		/// </summary>
		private void PlaceQuestionsAndAnswers() {
			// The question sits at (110, 67) with each letter under the text above it. If the
			// question is 30 tall, A sits at y 107; if answer A is 52 tall, B sits at 107 + 59 =
			// 166. Each answer shares its letter's y at x 150.
			_questionText.Location = new Point(110, 67);
			_questionText.Width = 600;
			_questionText.ZIndex = Z_TEXT;
			for (int i = 0; i < _answerTexts.Count; i++) {
				IText letterText = _letterTexts[i];
				if (i == 0)
					letterText.Location = _questionText.Location + new Point(0, _questionText.Height + 10);
				else
					letterText.Location = _letterTexts[i - 1].Location + new Point(0, _answerTexts[i - 1].Height + 7);
				letterText.ZIndex = Z_TEXT;
				// Removing before adding keeps exactly one subscription, since this runs once per
				// question on the same objects.
				letterText.Pressed -= OnLetterTextPressed;
				letterText.Pressed += OnLetterTextPressed;

				IText text = _answerTexts[i];
				text.Location = new Point(150, letterText.Y);
				// Answers wider than 600 are cut to 600, so they end at x 750.
				if (text.Width > 600) text.Width = 600;
				text.ZIndex = Z_TEXT;
				text.Pressed -= OnAnswerTextPressed;
				text.Pressed += OnAnswerTextPressed;

				// Links the letter to its answer so OnLetterTextPressed can forward the press.
				letterText.Vars[KEY_ANSWERTEXT] = text;
			}
		}

		/// <summary>
		/// Disables questions and answers and appiles regularity (opacity alteration)
		/// </summary>
		private void DisableQuestionAndAnswers() {
			// Letters are dimmed but not disabled; OnLetterTextPressed turns them away because
			// their answer is disabled.
			_questionText.Opacity = .25;
            foreach (var text in _answerTexts)
            {
				text.Opacity = .25;
				text.Disable();
			}
			foreach (var text in _letterTexts) {
				text.Opacity = .25;
			}
		}

		/// <summary>
		/// enables questions and answers and appiles regularity (opacity alteration)
		/// </summary>
		private void EnableQuestionAndAnswers() {
			// Restores full opacity and enables the answers. Letters need only opacity, since they
			// act through their answers.
			_questionText.Opacity = 1;
			foreach (var text in _answerTexts) {
				text.Opacity = 1;
				text.Enable();
			}
			foreach (var text in _letterTexts) {
				text.Opacity = 1;
			}
		}

		/// <summary>
		/// Determines which question the user is on and activates the matching incorrect or force correct state
		/// </summary>
		private void GoToIncorrectState() {
			// Picks the next state from the current one. A first wrong answer goes to the
			// question's incorrect state. A wrong answer while already there goes to
			// force-correct, with a red booster bit except for the question word. Important-word
			// mistakes always return to the key incorrect state.
			switch (StateManager.State) {
				case STATE_TUTORIAL_SLIDER:
					StateManager.GoToState(STATE_TUTORIAL_INCORRECT);
					break;
				case STATE_TUTORIAL_INCORRECT:
					RewardManager.AddBoosterBit(BoosterBitColor.Red);
					StateManager.GoToState(STATE_TUTORIAL_FORCECORRECT);
					break;
				case STATE_QUESTION_ONE:
					StateManager.GoToState(STATE_Q1_INCORRECT);
					break;
				case STATE_Q1_INCORRECT:
					RewardManager.AddBoosterBit(BoosterBitColor.Red);
					StateManager.GoToState(STATE_Q1_FORCECORRECT);
					break;
				case STATE_QUESTION_TWO:
					StateManager.GoToState(STATE_Q2_INCORRECT);
					break;
				case STATE_Q2_INCORRECT:
					RewardManager.AddBoosterBit(BoosterBitColor.Red);
					StateManager.GoToState(STATE_Q2_FORCECORRECT);
					break;
				case STATE_QUESTION_WORD:
					StateManager.GoToState(STATE_QWORD_INCORRECT);
					break;
				case STATE_QWORD_INCORRECT:
					StateManager.GoToState(STATE_QWORD_FORCECORRECT);
					break;
				case STATE_KEY_WORDS:
				case STATE_KEY_INCORRECT:
				case STATE_KEY_CORRECT:
					StateManager.GoToState(STATE_KEY_INCORRECT);
					break;
			}
		}

		/// <summary>
		/// Determines which question the user is on and activates the correct state
		/// </summary>
		private void GoToCorrectState() {
			// A right answer on the first try adds a Hint booster bit, and one after a wrong
			// answer adds White. The word steps add none.
			switch (StateManager.State) {
				case STATE_TUTORIAL_SLIDER:
				case STATE_TUTORIAL_INCORRECT:
					RewardManager.AddBoosterBit(StateManager.State == STATE_TUTORIAL_SLIDER ? BoosterBitColor.Hint : BoosterBitColor.White);
					StateManager.GoToState(STATE_TUTORIAL_CORRECT);
					break;
				case STATE_QUESTION_ONE:
				case STATE_Q1_INCORRECT:
					RewardManager.AddBoosterBit(StateManager.State == STATE_QUESTION_ONE ? BoosterBitColor.Hint : BoosterBitColor.White);
					StateManager.GoToState(STATE_Q1_CORRECT);
					break;
				case STATE_QUESTION_TWO:
				case STATE_Q2_INCORRECT:
					RewardManager.AddBoosterBit(StateManager.State == STATE_QUESTION_TWO ? BoosterBitColor.Hint : BoosterBitColor.White);
					StateManager.GoToState(STATE_Q2_CORRECT);
					break;
				case STATE_QUESTION_WORD:
				case STATE_QWORD_INCORRECT:
					StateManager.GoToState(STATE_QWORD_CORRECT);
					break;
				case STATE_KEY_WORDS:
				case STATE_KEY_CORRECT:
				case STATE_KEY_INCORRECT:
					StateManager.GoToState(STATE_KEY_CORRECT);
					break;
			}
		}

		/// <summary>
		/// Initializes the q and q&a audios for this activity - specific indexes for the arrays.
		/// </summary>
		private void InitializeQuestionAnswerAudio(int questionNum) {
			// Clip names use questionNum + 1, so question index 2 loads question3 and answer3_1 to
			// answer3_4. Each answer clip goes into its field and its ANSWER_AUDIOS slot, which is
			// indexed by data answer number.
			_questionAudio = InitializeAudio(string.Format("question{0}", questionNum + 1));
			ANSWER_AUDIOS[0] = _ans1Audio = InitializeAudio(string.Format("answer{0}_1", questionNum + 1));
			ANSWER_AUDIOS[1] = _ans2Audio = InitializeAudio(string.Format("answer{0}_2", questionNum + 1));
			ANSWER_AUDIOS[2] = _ans3Audio = InitializeAudio(string.Format("answer{0}_3", questionNum + 1));
			ANSWER_AUDIOS[3] = _ans4Audio = InitializeAudio(string.Format("answer{0}_4", questionNum + 1));
		}

		/// <summary>
		/// Used to dispose of the audio objects that play the q and a's.
		/// </summary>
		private void DisposeQuestionAnswerAudio() {
			// Disposes the current question's clips; InitializeQuestionAnswerAudio loads new ones
			// before the next sequence plays.
			_questionAudio.SafeDispose();
			_ans1Audio.SafeDispose();
			_ans2Audio.SafeDispose();
			_ans3Audio.SafeDispose();
			_ans4Audio.SafeDispose();
		}

		/// <summary>
		/// Plays the question followed by the answers
		/// </summary>
		private void PlayQuestionAndAnswerAudio(List<int> order) {
			// _answerPlayback is set before the dataset check. The sequence plays the question,
			// then the answers in on-screen order A to D, because order[i] is the data answer
			// shown in slot i.
			_answerPlayback = true;
			if (!PlayQuestionAnswerAudio) {
				LoggingManager.Warning("Attempted to play Question/Answer audio in a dataset that shouldn't play it.");
				return;
			}
			AudioManager.Play(new AudioSequence(_questionAudio, ANSWER_AUDIOS[order[0]], ANSWER_AUDIOS[order[1]],
				ANSWER_AUDIOS[order[2]], ANSWER_AUDIOS[order[3]]));
		}

		/// <summary>
		/// Last step for intializing question answer text objects.
		/// </summary>
		private void SetQuestionAnswerText(int questionNum) {
			//generate index order
			var possibleNumbers = new List<int> { 0, 1, 2, 3 };
			// Shuffles without repeats: each pick removes its number from the pool. Picks 2, 0, 1
			// and 0 on pools of 4, 3, 2 and 1 give _newOrder [2, 0, 3, 1], putting data answer 0
			// in slot 1.
			_newOrder = new List<int>();
			for (int i = 0; i < 4; i++) {
				int index = RandomFactory.Next(possibleNumbers.Count); //random index below the count of remaining numbers
				int num = possibleNumbers[index];
				possibleNumbers.RemoveAt(index);
				_newOrder.Add(num);

				//set text 
				string questionAnswer = _data.Questions[questionNum].GetAnswersAsArray()[num];
				_answerTexts[i].SetText(questionAnswer);

				//set whether or not it is correct
				_answerTexts[i].Vars[KEY_ANSCORRECT] = (num == 0);
				// -1 marks that no clip exists; the value is read only when clips are played.
				_answerTexts[i].Vars[KEY_AUDIOINDEX] = PlayQuestionAnswerAudio ? num : -1;
				if (num == 0)
					CorrectAnswerIndex = i;
			}
		}

		/// <summary>
		/// Initializes elements for the classroom scene and saves them for later.
		/// </summary>
		private void Initialize3DElements() {
			// Each dataset loads its own 3D reward scene; any other dataset loads none.
			switch (DataSet) {
				case 1:
					InitializeScene("LWAP_piano3DAssets");
					break;
				case 2:
					InitializeScene("LWAP_venusflytrap3DAssets");
					break;

			}
		}

		/// <summary>
		/// Positions camera in 3D element location
		/// </summary>
		private void SetUp3DElements() {
			// Puts the 3D camera at x 1000, the x of REWARD_END_LOC, tilted down 10 degrees. It
			// renders at depth 60 and clears only depth, so the 3D reward draws over the 2D scene.
			var camera = GameObject.Find("3D Camera");
			camera.transform.position = new Vector3(1000f, 1.3f, -2.8f);
			camera.transform.rotation = Quaternion.Euler(10, 0, 0);
			var c = camera.GetComponent<Camera>();
			c.depth = 60;
			c.clearFlags = CameraClearFlags.Depth;

			GameObject rewardObj = null;
			switch (DataSet) {
				case 1:
					rewardObj = GameObject.Find("Piano");
					// The component added here becomes _rewardGameObject, which both reward states
					// drive.
					_rewardGameObject = rewardObj.AddComponent<PianoBehavior>();
					break;
				case 2:
					rewardObj = GameObject.Find("Venus Flytrap");
					_rewardGameObject = rewardObj.AddComponent<VenusFlytrapBehavior>();
					break;

			}
			// With no matching dataset there is no reward object, so nothing is positioned.
			if (rewardObj == null) return;
			rewardObj.transform.position = REWARD_START_LOCS[DataSet-1];
		}

		/// <summary>
		/// Unregisters all events.
		/// </summary>
		private void FinalCleanup() {
			// Removes every handler attached during the activity. Each object here must already
			// exist, which holds when the states have run in their order.
			_checkBtn.PressBegan -= OnHighlightablePressBegan;
			_checkBtn.PressEnded -= OnHighlightablePressEnded;
			_checkBtn.Pressed -= CheckBtnOnPressed;
			_audioPlayer.SliderMovedByUser -= AudioPlayerOnSliderMoved;
			_audioPlayer.AudioPlayerStarted -= AudioPlayerOnAudioPlayerStarted;
			_audioPlayer.AudioPlayerStopped -= AudioPlayerOnAudioStopped;
			_mainIdeaBtn.Pressed -= MainIdeaBtnOnPressed;
			_mainIdeaBtn.PressBegan -= OnHighlightablePressBegan;
			_mainIdeaBtn.PressEnded -= OnHighlightablePressEnded;
			_keyWordsBtn.Pressed -= KeyWordsBtnOnPressed;
			_keyWordsBtn.PressBegan -= OnHighlightablePressBegan;
			_keyWordsBtn.PressEnded -= OnHighlightablePressEnded;
			_selText.ChoicePressed -= SelTextOnChoicePressed;

			foreach (var text in _answerTexts) {
				text.Pressed -= OnAnswerTextPressed;
			}

			foreach (var letterText in _letterTexts) {
				letterText.Pressed -= OnLetterTextPressed;
			}
		}
	}
}
