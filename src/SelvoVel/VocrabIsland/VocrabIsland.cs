/*
 * Runs a four-word vocabulary lesson as a chain of [State] methods. Each one switches on
 * StateManager.Interaction, and its steps load media, lay it out, wait on audio, video or delays,
 * then pass control on through GoToState or to a press handler. For each word a bottle opens and
 * the word is shown. If the student says they know it, they take a definition quiz, and a right
 * answer goes straight to the next bottle. A "no" or a wrong answer leads through read-aloud, a
 * click-the-word-in-a-sentence task, an illustration and a second quiz. After the fourth word one
 * word is chosen, favouring those not known, and the student writes a sentence and ticks a
 * three-item checklist before submitting. Progress strings in _persistentData are sent after most
 * steps and read back in Intro, so a session resumes at the first word without a saved gloss
 * result; SubmitScores turns them into scores at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.VocrabIsland
{
    /// <summary>
    /// The attributes tie the activity to a product and a release level; nothing in the class body
    /// reads them.
    /// </summary>
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Public)]
    public class VocrabIsland : Activity
    {

        #region variables
        /// <summary>
        /// These are state ids for the [State] attributes. CheckButtonPress compares
        /// StateManager.State with the raw numbers 5, 11 and 14, so QuizState1, QuizState2 and
        /// WriteSentenceState must keep those values.
        /// </summary>
        protected const int IntroState = 1;
        protected const int OpenBottleState = 2;
        protected const int ShowWordState = 3;
        protected const int RecognizeWordState = 4;
        protected const int QuizState1 = 5;
        protected const int Quiz1CorrectState = 6;
        protected const int Quiz1WrongState = 7;
        protected const int ReadWordState = 8;
        protected const int ShowInSentenceState = 9;
        /// <summary>
        /// AnimationState (10) is also used as the ZIndex given to the crab animations and as the
        /// amount added to the wave's ZIndex, so renumbering it changes layering as well.
        /// </summary>
        protected const int AnimationState = 10;
        protected const int QuizState2 = 11;
        protected const int Quiz2ResultState = 12;
        protected const int FlashWordsState = 13;
        protected const int WriteSentenceState = 14;
        protected const int SubmitToTeacherState = 15;
        protected const int CloseBottleState = 16;
        /// <summary>
        /// This is the canvas size used to stretch full-screen backgrounds and to size the submit
        /// overlay. An 800-pixel width makes 400 the horizontal centre that FlashWords and the
        /// submit panel line up on.
        /// </summary>
        private const int ActivityHeight = 600;
        private const int ActivityWidth = 800;
        //used to reference name of question in Quiz1
        private string _questionName;
        /// <summary>
        /// Holds "1" or "0" for the current word, set by NoClicked, Quiz1Correct and Quiz1Wrong;
        /// CloseBottle appends it to the correct-words string. Quiz2Result never changes it, so a
        /// word first answered "no" or wrongly stays "0" even after a right second quiz.
        /// </summary>
        private string _gotWordRight;
        /// <summary>
        /// The question set is loaded once in the constructor. QuestionData is indexed by
        /// _currentWord - 1, and the loops in Intro, FlashWords and SubmitScores read indexes 0 to
        /// 3, so it needs at least four entries, each with at least two SkillNames.
        /// </summary>
        private readonly VocrabIslandData _data;
        /// <summary>
        /// The open- and close-bottle videos are loaded again for each word. The crab and wave
        /// animations are kept and only shown, moved and rewound between uses.
        /// </summary>
        private IVideo _openBottleVideo;
        private IVideo _wordVideo;
        private IVideo _closeBottleVideo;
        private IAnimation _waveAnimation;
        private IAnimation _yesNoCrabInAnimation;
        private IAnimation _yesNoCrabOutAnimation;
        private IAnimation _clappingAnimation;
        private IAnimation _wordAnimation;
        private IAnimation _screenInCrabAnimation;
        private IAnimation _screenOutCrabAnimation;
        //has the first quiz been taken or not
        private bool _quiz1Taken;
        /// <summary>
        /// Never cleared, not even by ResetValues, so the "read this sentence" instruction plays
        /// only on the first sentence of the run.
        /// </summary>
        private bool _playedReadSentenceInstruction;
        /// <summary>
        /// Holds the last answer chosen in a quiz. MultipleChoiceSelected sets it, and
        /// CheckButtonPress and Quiz2Result read IsCorrect from it.
        /// </summary>
        private Answer _selectedAnswer;
        /// <summary>
        /// Holds the text areas for the student's sentence. InitializeWriteToTeacher adds one, and
        /// index 0 is the one whose text SubmitToTeacher saves.
        /// </summary>
        private List<ITextArea> _userInputs = new List<ITextArea>();
        //keeps track of what word we're on
        private int _currentWord = 1;
        /// <summary>
        /// The four word tiles from FlashWords, laid out two by two: 0 top left, 1 top right, 2
        /// bottom left, 3 bottom right. _wordList holds the text placed in each tile at the same
        /// index.
        /// </summary>
        private List<IRectangleSprite> _rectangleList;
        private List<IText> _wordList;
        /// <summary>
        /// These are parallel lists built in SubmitToTeacher; the box sprite at index i toggles the
        /// check graphic at the same index in ChangeCheckVisibility.
        /// </summary>
        private List<IGraphic> _checkGraphicsList;
        private List<IRectangleSprite> _checkBoxSpriteList;
        private readonly ILogger _logger;
        private IMultipleChoice _multipleChoice;
        /// <summary>
        /// Holds the pending result of the multiple-choice factory. InitQuiz sets it, and the quiz
        /// states wait on it before reading Value.
        /// </summary>
        private TaskWaitEvent<IMultipleChoice> _multipleChoiceWaitEvent;
        private readonly IMultipleChoiceFactory _multipleChoiceFactory;
        /// <summary>
        /// Several of these graphics are shared across states: the paper from ShowWord is reused by
        /// FlashWords and disposed by CloseBottle, and the checkmark button serves both quizzes and
        /// the sentence task.
        /// </summary>
        private IGraphic _islandSceneGraphic;
        private IGraphic _emptyIslandGraphic;
        private IGraphic _bottleWithNoteGraphic;
        private IGraphic _highlightBottleGraphic;
        private IGraphic _paperGraphic;
        private IGraphic _wordGraphic;
        private IGraphic _yesNoCrabGraphic;
        private IGraphic _signCrabGraphic;
        private IGraphic _checkMarkButtonGraphic;
        private IGraphic _checkMarkButtonHiGraphic;
        private IGraphic _smallRubricGraphic;
        private IGraphic _rubricGraphic;
        private IGraphic _instructionsButtonGraphic;
        private IGraphic _instructionsButtonDimGraphic;
        private IGraphic _useCheckGraphic;
        private IGraphic _spellCheckGraphic;
        private IGraphic _sayCheckGraphic;
        private IGraphic _yesButtonGraphic;
        private IGraphic _yesButtonHiGraphic;
        private IGraphic _yesButtonDimGraphic;
        private IGraphic _noButtonGraphic;
        private IGraphic _noButtonHiGraphic;
        private IGraphic _noButtonDimGraphic;
        private IText _wordSprite;
        private IText _partOfSpeechText;
        private IText _areYouReadyText;
        private IText _yesText;
        private IText _noText;
        private IRectangleSprite _bottleRectangleSprite;
        private IRectangleSprite _wordBoxRectangleSprite;
        private IRectangleSprite _partOfSpeechSprite;
        private IRectangleSprite _yesBoxRectangleSprite;
        private IRectangleSprite _noBoxRectangleSprite;
        private IRectangleSprite _animationRectangleSprite;
        private IRectangleSprite _blueScreenSprite;
        private IRectangleSprite _instructionSprite;
        private IRectangleSprite _instructionHeaderSprite;
        private IRectangleSprite _useCheckBoxSprite;
        private IRectangleSprite _spellCheckBoxSprite;
        private IRectangleSprite _sayCheckBoxSprite;
        /// <summary>
        /// These are audio handles loaded per state. Strings such as "instruct_05" or "word3" are
        /// media names passed to InitializeAudio, where the digit in a "word" name is the 1-based
        /// word number.
        /// </summary>
        private IAudio _vocrabIslandAudio;
        private IAudio _messageInBottleAudio1;
        private IAudio _messageInBottleAudio2;
        private IAudio _readOutLoudAudio;
        private IAudio _wordAudio;
        private IAudio _wordInSentenceAudio;
        private IAudio _sayAudio;
        private IAudio _whatThisWordMeansAudio;
        private IAudio _writeOwnMessageAudio;
        private IAudio _sendToTeacherAudio;
        private IAudio _chooseDefinitionAudio;
        private IAudio _thenWordAudio;
        private IAudio _clickCheckmarkSubmitAudio;
        private IAudio _thatsRightAudio;
        private IAudio _workOnAnotherAudio;
        private IAudio _notQuiteAudio;
        private IAudio _learnMoreAboutAudio;
        private IAudio _clickTheWordAudio;
        private IAudio _whenDoneAudio;
        private IAudio _readThisSentenceAudio;
        private IAudio _theWordAudio;
        private IAudio _meansAudio;
        private IAudio _definitionAudio;
        private IAudio _noClickOnAudio;
        private IAudio _writeSentenceAudio;
        private IAudio _sentenceWordAudio;
        private IAudio _randomAudio;
        private IAudio _doThreeThingsAudio;
        private IAudio _rubricInstructionAudio;
        private IAudio _putChecksAudio;
        private IAudio _clickGreenButtonAudio;
        private IAudio _clickRedButtonAudio;
        private IAudio _makeSureAudio;
        private IAudio _iconAudio;
        private IAudio _letsGoAudio;
        private IAudio _translatedAudio;
        /// <summary>
        /// The feedback played when a wrong word in the sentence is clicked; ShowSentence builds it
        /// in its last step.
        /// </summary>
        private AudioSequence _incorrectSentenceSequence;
        /// <summary>
        /// Records the state at the moment the checkmark is released, which decides what
        /// CheckButtonPress does.
        /// </summary>
        private int _stateFlag;
        /// <summary>
        /// Counts the full highlight cycles run in FlashWords. It starts at 0, nothing resets it,
        /// and the cycle repeats while it is below 3.
        /// </summary>
        private int _counter;
        /// <summary>
        /// The zero-based index of the word chosen in FlashWords for the sentence task; audio names
        /// add 1 to it.
        /// </summary>
        private int _randNum;
        /// <summary>
        /// FlashWords replaces this with a new Random on every interaction.
        /// </summary>
        private Random _random;
        /// <summary>
        /// Builds the clickable sentence used in ShowSentence.
        /// </summary>
        private readonly ISelectableTextFactory _sentenceTextFactory;
        private ISelectableText _sentenceText;
        /// <summary>
        /// Maps a zero-based word index to whether the word counted as known. Intro fills it from
        /// saved data, NoClicked, Quiz1Correct and Quiz1Wrong update it, and FlashWords uses it to
        /// prefer unknown words.
        /// </summary>
        private Dictionary<int, bool> _correctWords;
        private List<int> _incorrectWordList;
        /// <summary>
        /// A flat string map sent whole by SendActivityProgressInformation. It holds the three keys
        /// below plus each word's two skill names, whose values are the gloss result ("true",
        /// "True" or "False") and the self-report level ("0", "1" or "2").
        /// </summary>
        private readonly Dictionary<string, string> _persistentData = new Dictionary<string, string>();
        /// <summary>
        /// currentString holds the 1-based word number, currentSentence the typed sentence, and
        /// correctWords one "1" or "0" per finished word in order, such as "101".
        /// </summary>
        private readonly string _currentWordKey = "currentString";
        private readonly string _currentSentenceKey = "currentSentence";
        private readonly string _correctWordsKey = "correctWords";
        /// <summary>
        /// SubmitScores fills these maps: each self-report skill name maps to {level, 2} and each
        /// gloss skill name to pass or fail. Intro creates both together when the first one is
        /// null.
        /// </summary>
        private Dictionary<string, short[]> _selfReportScoring;
        private Dictionary<string, bool> _glossScoring;
        #endregion

        #region test variables

        /// <summary>
        /// Protected read-only views of private fields, so a derived class can inspect the
        /// activity's sprites, inputs, quiz and word number; they add no behavior.
        /// </summary>
        protected List<ITextArea> test_userInputs
        {
            get
            {
                return _userInputs;
            }
        }

        protected IMultipleChoice test_multipleChoice
        {
            get
            {
                return _multipleChoice;
            }
        }

        protected IGraphic test_checkMarkButton
        {
            get
            {
                return _checkMarkButtonGraphic;
            }
        }

        protected IRectangleSprite test_bottleSprite
        {
            get
            {
                return _bottleRectangleSprite;
            }
        }

        protected IRectangleSprite test_wordBoxSprite
        {
            get
            {
                return _wordBoxRectangleSprite;
            }
        }

        protected IRectangleSprite test_partOfSpeechSprite
        {
            get
            {
                return _partOfSpeechSprite;
            }
        }

        protected IRectangleSprite test_yesBoxSprite
        {
            get
            {
                return _yesBoxRectangleSprite;
            }
        }

        protected IRectangleSprite test_noBoxSprite
        {
            get
            {
                return _noBoxRectangleSprite;
            }
        }

        protected ISelectableText test_sentenceText
        {
            get
            {
                return _sentenceText;
            }
        }

        protected IText test_wordSprite
        {
            get
            {
                return _wordSprite;
            }
        }

        protected IGraphic test_yesButtonGraphic
        {
            get
            {
                return _yesButtonGraphic;
            }
        }

        protected IGraphic test_noButtonGraphic
        {
            get
            {
                return _noButtonGraphic;
            }
        }

        protected IGraphic test_useCheckGraphic
        {
            get
            {
                return _useCheckGraphic;
            }
        }

        protected IGraphic test_spellCheckGraphic
        {
            get
            {
                return _spellCheckGraphic;
            }
        }

        protected IGraphic test_sayCheckGraphic
        {
            get
            {
                return _sayCheckGraphic;
            }
        }

        protected IRectangleSprite test_useCheckBoxSprite
        {
            get
            {
                return _useCheckBoxSprite;
            }
        }

        protected IRectangleSprite test_spellCheckBoxSprite
        {
            get
            {
                return _spellCheckBoxSprite;
            }
        }

        protected IRectangleSprite test_sayCheckBoxSprite
        {
            get
            {
                return _sayCheckBoxSprite;
            }
        }

        protected int test_currentWord
        {
            get
            {
                return _currentWord;
            }
        }

        protected IGraphic test_islandSceneGraphic
        {
            get
            {
                return _islandSceneGraphic;
            }
        }

        protected IGraphic test_rubricGraphic
        {
            get
            {
                return _rubricGraphic;
            }
        }

        /// <summary>
        /// Returns the whole question list, not just the current word's entry.
        /// </summary>
        protected List<VocrabIslandWordInfo> test_sentenceWord
        {
            get
            {
                return _data.QuestionData;
            }
        }
        #endregion

        /// <summary>The constructor for the Vocrab Island activity</summary>
        /// <param name="dependencies">Activity Dependences</param>
        /// <param name="multipleChoiceFactory">The factory to create multiple choice objects</param>
        /// <param name="logger">A logger</param>
        /// <param name="sentenceTextFactory">The factory to create selectable text objects</param>
        public VocrabIsland(
            ActivityDependencies dependencies,
            IMultipleChoiceFactory multipleChoiceFactory,
            ILogger logger,
            ISelectableTextFactory sentenceTextFactory
            ) : base(dependencies)
        {
            _logger = logger;
            _multipleChoiceFactory = multipleChoiceFactory;
            _sentenceTextFactory = sentenceTextFactory;
            // The question set for this activity's DataSet is loaded once here; every state reads
            // from _data afterwards.
            _data = new VocrabIslandDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            // These pause handlers are removed again in LetsGo.
            PauseManager.Paused += HideTextAreasOnPause;
            PauseManager.Resumed += ShowTextAreasOnResume;
        }

        /// <summary>
        /// Intro starts the activity by loading in images and playing audio and getting data from the flashvars file
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            // Step 0 loads scene media and rebuilds progress from saved data. Step 1 either
            // prepares the splash or jumps into the session where it stopped. Steps 2 and 3 play
            // the splash audio and then open the first bottle.
            switch (StateManager.Interaction)
            {
                case 0:
                    // load images
                    _islandSceneGraphic = InitializeGraphic("IslandScene");
                    _emptyIslandGraphic = InitializeGraphic("EmptyBeach");
                    // The wave is created only once; OpenBottle and CloseBottle reuse it for every
                    // word.
                    if (_waveAnimation == null)
                    {
                        _waveAnimation = InitializeAnimation("Wave");
                    }
                    // Create dictionary to hold scores for gloss questions and from teacher and checklist questions
                    if (_selfReportScoring == null)
                    {
                        _selfReportScoring = new Dictionary<string, short[]>();
                        _glossScoring = new Dictionary<string, bool>();
                    }
                    // Variables to hold current point of session and string with whether words were correct
                    // or incorrect upon first iteration
                    _persistentData[_currentWordKey] = string.Empty;
                    // Both progress keys start empty, so the correct-words string is rebuilt below
                    // from saved gloss results rather than carried over.
                    _persistentData[_correctWordsKey] = string.Empty;
                    // The map is rebuilt each time Intro runs, keyed by zero-based word index.
                    _correctWords = new Dictionary<int, bool>();
                    // Checks where student is in session (which questions they have completed or attempted)
                    // in case of lost session or start of subsequent session
                    var numToBeRight = 0;
                    var foundOpenQuestion = false;
                    var wordOn = -1;
                    // Scans the four words in order. Each word with a saved gloss result adds a
                    // "1" or "0" to the correct-words string. The first word without one ends the
                    // scan, and that word and every later one get empty values in _persistentData
                    // even if something was saved for them.
                    for (var i = 0; i < 4; i++)
                    {
                        var glossQName = _data.QuestionData[i].SkillNames[0].Trim();
                        var selfReportQName = _data.QuestionData[i].SkillNames[1].Trim();
                        // Saved values are read only up to the first open word; once
                        // foundOpenQuestion is set, the rest are blanked.
                        _persistentData[glossQName] = foundOpenQuestion ? "" : GetActivitySpecific(glossQName, string.Empty);
                        _persistentData[selfReportQName] = foundOpenQuestion ? "" : GetActivitySpecific(selfReportQName, string.Empty);

                        if (!foundOpenQuestion)
                        {
                            if (!string.IsNullOrEmpty(_persistentData[glossQName]))
                            {
                                numToBeRight++;
                                // The lower-cased compare accepts both "true" from Quiz1Correct
                                // and "True" from bool.ToString in Quiz2Result; any other value
                                // counts as "0".
                                _persistentData[_correctWordsKey] += _persistentData[glossQName].ToLower().Equals("true") ? "1" : "0";
                            }
                            else
                            {
                                foundOpenQuestion = true;
                                wordOn = i;
                            }
                        }
                    }
                    
                    // When every word has a gloss result, wordOn becomes 4, one past the last
                    // index.
                    if (!foundOpenQuestion)
                    {
                        wordOn = numToBeRight;
                    }
                    // Turns the string back into the map; for example, "10" gives {0: true, 1:
                    // false}.
                    if (!string.IsNullOrEmpty(_persistentData[_correctWordsKey]))
                    {
                        for (var i = 0; i < _persistentData[_correctWordsKey].Length; i++)
                        {
                            _correctWords.Add(i, _persistentData[_correctWordsKey][i].ToString() == "1");
                        }
                    }
                    // wordOn is a zero-based index and is made 1-based here. Example: results
                    // saved for words 1 and 2 but not 3 give wordOn 2, stored as "3"; all four
                    // saved gives "5". Index 0 is stored as null, so step 1 plays the splash.
                    if (wordOn == 0)
                    {
                        _persistentData[_currentWordKey] = null;
                    }
                    else
                    {
                        wordOn++;
                        _persistentData[_currentWordKey] = wordOn.ToString();
                    }
                    break;
                case 1:
                    // The splash scene is stretched to 800 by 600 at the origin before deciding
                    // where to go.
                    _islandSceneGraphic.Resize(ActivityWidth, ActivityHeight);
                    _islandSceneGraphic.Location = new Point(0, 0);
                    // Null or empty means a fresh start with the splash. Otherwise the splash
                    // audio is never loaded, and the branches below leave Intro for another state.
                    if (string.IsNullOrEmpty(_persistentData[_currentWordKey]))
                    {
                        _vocrabIslandAudio = InitializeAudio("SplashScreen", AudioType.Sound, AudioRequirement.Required);
                    }
                    else
                    {
                        // Done with the first four words, let user start writing sentences
                        if (Convert.ToInt32(_persistentData[_currentWordKey]) > 4)
                        {
                            // A stored value above 4 means all four words were answered, so the
                            // session resumes at the sentence-writing part with _currentWord at 4.
                            // CloseBottle later raises it to 5 to finish.
                            _currentWord = 4;
                            StateManager.GoToState(FlashWordsState);
                        }
                        else
                        {
                            // We already know some of the words, 
                            // start on the first unknown one
                            _currentWord = Convert.ToInt32(_persistentData[_currentWordKey]);
                            StateManager.GoToState(OpenBottleState);
                        }
                    }
                    break;
                case 2:
                    // The splash audio plays to its end before the first bottle opens.
                    StateManager.WaitFor(AudioManager.Play(_vocrabIslandAudio));
                    break;
                case 3:
                    StateManager.GoToState(OpenBottleState);
                    break;
                default:
                    // Interactions past the last case reach this branch. HandleYesButtonPress and
                    // HandleNoButtonPress jump to such unhandled numbers in other states.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Opens the bottle with a message inside it
        /// </summary>
        [State(OpenBottleState)]
        public void OpenBottle()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _bottleWithNoteGraphic = InitializeGraphic("BeachWithBottleNote");
                    _highlightBottleGraphic = InitializeGraphic("BottleGlow", _bottleWithNoteGraphic);
                    _bottleRectangleSprite = InitializeRectangleSprite(new Rect(135, 70, 250, 400), null);
                    _messageInBottleAudio1 = InitializeAudio("instruct_03", AudioType.Instruction, AudioRequirement.Required);
                    _messageInBottleAudio2 = InitializeAudio("instruct_04", AudioType.Instruction, AudioRequirement.Required);
                    // save data for interrupted sessions
                    _persistentData[_currentWordKey] = _currentWord.ToString();
                    // Sends the whole map, with currentString now naming the word about to be
                    // opened.
                    SendActivityProgressInformation(_persistentData);
                    break;
                case 1:
                    _emptyIslandGraphic.Resize(ActivityWidth, ActivityHeight);
                    _highlightBottleGraphic.Resize(ActivityWidth, ActivityHeight);
                    // The splash scene is no longer needed once the empty beach fills the screen.
                    _islandSceneGraphic.Dispose();
                    _emptyIslandGraphic.Location = new Point(0, 0);
                    _waveAnimation.Location = new Point(0, 0);
                    // Raises the wave's ZIndex by AnimationState (10) on each pass. CloseBottle
                    // adds another 10, so after one word has been opened and closed it has risen
                    // by 20.
                    _waveAnimation.ZIndex += AnimationState;
                    break;
                case 2:
                    _waveAnimation.Play();
                    // The wave plays for one second over the empty beach before the bottle scene
                    // replaces it.
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    // Hides the empty beach and places the bottle scene, with the glow hidden
                    // until step 5.
                    _emptyIslandGraphic.Visible = false;
                    _bottleWithNoteGraphic.Location = new Point(0, 0);
                    _highlightBottleGraphic.Location = new Point(0, 0);
                    _highlightBottleGraphic.Visible = false;
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // The two bottle instructions are spoken only on the student's first ever
                    // visit and only for word 1; otherwise the glow just blinks.
                    if (IsFirstTimeEver && _currentWord == 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_messageInBottleAudio1));
                    }
                    break;
                case 5:
                    _highlightBottleGraphic.Visible = true;
                    _highlightBottleGraphic.StartBlinking();
                    if (IsFirstTimeEver && _currentWord == 1)
                    {
                        _highlightBottleGraphic.StartBlinking();
                        StateManager.WaitFor(AudioManager.Play(_messageInBottleAudio2));
                    }
                    else
                    {
                        _highlightBottleGraphic.StartBlinking();
                    }
                    // The second instruction is set as the last instruction in both branches, even
                    // when it did not play.
                    AudioManager.SetLastInstruction(_messageInBottleAudio2);
                    EnableUserInput();
                    // The click area (250 by 400 at 135,70) covers the bottle; BottleClicked
                    // disposes it along with the glow.
                    _bottleRectangleSprite.Enable();
                    _bottleRectangleSprite.Pressed += BottleClicked;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        /// <summary>
        /// Stops the bottle audio, removes the glow and click area, blocks input and opens the
        /// note. The next OpenBottle creates the glow and area again.
        /// </summary>
        private void BottleClicked(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            _highlightBottleGraphic.Dispose();
            _bottleRectangleSprite.Dispose();
            DisableUserInput();
            StateManager.GoToState(ShowWordState);
        }

        /// <summary>
        /// Plays the video of the bottle opening and then shows a word with its part of speech
        /// </summary>
        [State(ShowWordState)]
        public void ShowWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The open-bottle video is loaded only when missing. Step 3 disposes it and
                    // sets it to null, so each word gets a fresh one.
                    if (_openBottleVideo == null)
                    {
                        _openBottleVideo = InitializeVideo("OpenBottle", null);
                    }
                    _paperGraphic = InitializeGraphic("Paper");
                    // The word box is 500 wide at x 150, so its centre is at 400. The
                    // part-of-speech box sits 50 below it inside the same parent, and its text is
                    // wrapped in parentheses, such as "(noun)".
                    _wordBoxRectangleSprite = InitializeRectangleSprite(new Rect(150, 75, 500, 50), null);
                    _wordSprite = InitializeText(_data.QuestionData[_currentWord - 1].TargetWord, _wordBoxRectangleSprite);
                    _partOfSpeechSprite = InitializeRectangleSprite(new Rect(0, 50, 500, 30), _wordBoxRectangleSprite);
                    _partOfSpeechText = InitializeText("(" + _data.QuestionData[_currentWord - 1].PartOfSpeech + ")", _partOfSpeechSprite);
                    _readOutLoudAudio = InitializeAudio("instruct_05", AudioType.Instruction, AudioRequirement.Required);
                    // Loads the word's own audio, named "word" plus the 1-based index, such as
                    // "word3". ReadWord, ShowSentence, Quiz2Result and WriteSentence all reuse
                    // this field.
                    _wordAudio = InitializeAudio("word" + _currentWord, AudioType.Instruction, AudioRequirement.Required);
                    break;
                case 1:
                    _openBottleVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_openBottleVideo.Play());
                    break;
                case 2:
                    _paperGraphic.Resize(ActivityWidth, ActivityHeight);
                    _wordSprite.FontSize = 50;
                    // Opacity starts at 0, so FadeIn(500) starts from invisible.
                    _paperGraphic.Opacity = 0;
                    _paperGraphic.Location = new Point(0, 0);
                    StateManager.WaitFor(_paperGraphic.FadeIn(500));
                    break;
                case 3:
                    _openBottleVideo.Dispose();
                    _openBottleVideo = null;
                    // Centering and fitting happen after the paper has faded in and the video has
                    // been disposed.
                    _wordSprite.CenterOnParent();
                    _wordSprite.FitTextToWidth();
                    _partOfSpeechText.CenterOnParent();
                    // The word is highlighted only while the read-aloud instruction plays; the
                    // handlers go on the audio created for this word.
                    _readOutLoudAudio.Started += (sender, args) => _wordSprite.Highlight();
                    _readOutLoudAudio.Stopped += (sender, args) => _wordSprite.Unhighlight();
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_readOutLoudAudio));
                    break;
                case 5:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 6:
                    StateManager.GoToState(RecognizeWordState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the word and a crab with a yes and no box over him asking if you recognize the word
        /// </summary>
        [State(RecognizeWordState)]
        public void RecognizeWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The crab-in and crab-out animations are created together once and afterwards
                    // only shown again. Step 1 resets their ZIndex to AnimationState when it
                    // differs.
                    if (_yesNoCrabInAnimation == null)
                    {
                        _yesNoCrabInAnimation = InitializeAnimation("YesNoCrabIn");
                        _yesNoCrabOutAnimation = InitializeAnimation("YesNoCrabOut");
                    }
                    else
                    {
                        _yesNoCrabInAnimation.Visible = true;
                    }
                    // A still crab graphic takes over once the in-animation ends; Quiz1 or
                    // ReadWord dispose it while the out-animation plays.
                    _yesNoCrabGraphic = InitializeGraphic("Crab");
                    // The yes and no boxes are 160 pixels square, side by side at x 250 and x 460.
                    _yesBoxRectangleSprite = InitializeRectangleSprite(new Rect(250, 250, 160, 160), null);
                    _noBoxRectangleSprite = InitializeRectangleSprite(new Rect(460, 250, 160, 160), null);
                    _whatThisWordMeansAudio = InitializeAudio("instruct_06", AudioType.Instruction, AudioRequirement.Required);
                    // A new checkmark button is created for each word here; the quiz states make
                    // it visible, and CheckButtonPress hides it again.
                    InitializeCheckMarkButton();
                    break;
                case 1:
                    if (_yesNoCrabInAnimation.ZIndex != AnimationState)
                    {
                        _yesNoCrabInAnimation.ZIndex = AnimationState;
                        _yesNoCrabOutAnimation.ZIndex = AnimationState;
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_whatThisWordMeansAudio));
                    break;
                case 2:
                    _yesNoCrabInAnimation.Location = new Point(0, 0);
                    StateManager.WaitFor(_yesNoCrabInAnimation.Play());
                    break;
                case 3:
                    _yesNoCrabGraphic.Location = new Point(0, 0);
                    _yesNoCrabInAnimation.Visible = false;
                    // Rewinding leaves the in-animation ready to play again for the next word.
                    _yesNoCrabInAnimation.Rewind();
                    break;
                case 4:
                    // The handlers are attached one step before the boxes are enabled.
                    _yesBoxRectangleSprite.Pressed += YesClicked;
                    _noBoxRectangleSprite.Pressed += NoClicked;
                    break;
                case 5:
                    _yesBoxRectangleSprite.Enable();
                    _noBoxRectangleSprite.Enable();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Marks the first quiz as taken, which makes ReadWord skip the crab exit and Quiz2 skip
        /// its spoken instructions for this word.
        /// </summary>
        private void YesClicked(object sender, PressEventArgs e)
        {
            DisableUserInput();
            _yesBoxRectangleSprite.Dispose();
            _noBoxRectangleSprite.Dispose();
            _quiz1Taken = true;
            StateManager.GoToState(QuizState1);
        }

        /// <summary>
        /// Counts the word as unknown without a quiz: self-report level "0", not correct, saved at
        /// once. The word's gloss result is stored later by Quiz2Result.
        /// </summary>
        private void NoClicked(object sender, PressEventArgs e)
        {
            DisableUserInput();
            _yesBoxRectangleSprite.Dispose();
            _noBoxRectangleSprite.Dispose();
            var wordName = _data.QuestionData[_currentWord - 1].SkillNames[1].Trim();
            _persistentData[wordName] = "0";
            _correctWords[_currentWord - 1] = false;
            _gotWordRight = "0";
            SendActivityProgressInformation(_persistentData);
            StateManager.GoToState(ReadWordState);
        }

        /// <summary>
        /// Displays a gloss quiz asking you to pick the correct definition for the targeted word
        /// </summary>
        [State(QuizState1)]
        public void Quiz1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _chooseDefinitionAudio = InitializeAudio("instruct_07", AudioType.Instruction, AudioRequirement.Required);
                    _thenWordAudio = InitializeAudio("instruct_08", AudioType.Instruction, AudioRequirement.Required);
                    _clickCheckmarkSubmitAudio = InitializeAudio("instruct_30", AudioType.Instruction, AudioRequirement.Required);
                    // InitQuiz builds the question for the current word and starts the factory;
                    // this step waits for it, so step 1 can read Value.
                    InitQuiz();
                    StateManager.WaitFor(_multipleChoiceWaitEvent);
                    break;
                case 1:
                    // _multipleChoice is replaced for each quiz, and DisplayQuiz subscribes to the
                    // new instance.
                    _multipleChoice = _multipleChoiceWaitEvent.Value;
                    _yesNoCrabOutAnimation.Location = new Point(0, 0);
                    _yesNoCrabOutAnimation.Visible = true;
                    _yesNoCrabGraphic.Dispose();
                    StateManager.WaitFor(_yesNoCrabOutAnimation.Play());
                    // Both the crab exit and the quiz media download are handed to WaitFor before
                    // the next step.
                    StateManager.WaitFor(_multipleChoice.Download());
                    break;
                case 2:
                    _yesNoCrabOutAnimation.Visible = false;
                    _yesNoCrabOutAnimation.Rewind();
                    // The checkmark becomes visible here; MultipleChoiceSelected enables it once
                    // an answer is chosen.
                    _checkMarkButtonGraphic.Visible = true;
                    DisplayQuiz();
                    break;
                case 3:
                    _multipleChoice.ShowAnswerArea();

                    // The spoken instructions and the flashing checkmark are used only for the
                    // first word (_currentWord 1); later words go straight to enabling the quiz.
                    if (_currentWord < 2)
                    {
                        _clickCheckmarkSubmitAudio.Started += (sender, args) => _checkMarkButtonGraphic.StartFlashing();
                        _clickCheckmarkSubmitAudio.Stopped += (sender, args) => _checkMarkButtonGraphic.StopFlashing();
                    }

                    break;
                case 4:
                    if (_currentWord < 2)
                    {
                        var audioToPlay = InitializeAudioSequence(new[] { _chooseDefinitionAudio, _thenWordAudio, _clickCheckmarkSubmitAudio });
                        StateManager.WaitFor(AudioManager.Play(audioToPlay));
                    }
                    AudioManager.SetLastInstruction(_chooseDefinitionAudio);
                    _multipleChoice.EnableQuestionBox();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays audio and animations to tell you that you put the correct answer for the quiz
        /// </summary>
        [State(Quiz1CorrectState)]
        public void Quiz1Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _thatsRightAudio = InitializeAudio("instruct_09", AudioType.Instruction, AudioRequirement.Required);
                    _workOnAnotherAudio = InitializeAudio("instruct_10", AudioType.Instruction, AudioRequirement.Required);
                    // The clap animation is created the first time here and shown again on later
                    // correct first quizzes.
                    if (_clappingAnimation == null)
                    {
                        _clappingAnimation = InitializeAnimation("CrabClap");
                    }
                    else
                    {
                        _clappingAnimation.Visible = true;
                    }
                    break;
                case 1:
                    if (_clappingAnimation.ZIndex != AnimationState)
                    {
                        _clappingAnimation.ZIndex = AnimationState;
                    }

                    _clappingAnimation.Location = new Point(0, 314);
                    // A right first quiz stores gloss "true" and self-report "2", the highest
                    // level this class uses, then saves at once.
                    var wordName1 = _data.QuestionData[_currentWord - 1].SkillNames[0].Trim();
                    _persistentData[wordName1] = "true";
                    var wordName2 = _data.QuestionData[_currentWord - 1].SkillNames[1].Trim();
                    _persistentData[wordName2] = "2";
                    _correctWords[_currentWord - 1] = true;
                    _gotWordRight = "1";
                    SendActivityProgressInformation(_persistentData);
                    break;
                case 2:
                    // On the last word only "that's right" plays, and the next state is
                    // FlashWords. For other words the clap and both audios play together before
                    // the bottle closes.
                    if (_currentWord == 4)
                    {
                        StateManager.WaitFor(AudioManager.Play(_thatsRightAudio), _clappingAnimation.Play());
                    }
                    else
                    {
                        var audioSequence1 = InitializeAudioSequence(new[] { _thatsRightAudio, _workOnAnotherAudio });
                        StateManager.WaitFor(_clappingAnimation.Play(), AudioManager.Play(audioSequence1));
                    }
                    break;
                case 3:
                    _clappingAnimation.Visible = false;
                    _clappingAnimation.Rewind();
                    if (_currentWord == 4)
                    {
                        StateManager.GoToState(FlashWordsState);
                    }
                    else
                    {
                        StateManager.GoToState(CloseBottleState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays audio to tell you that you were wrong in the first quiz and then shows the correct definition
        /// </summary>
        [State(Quiz1WrongState)]
        public void Quiz1Wrong()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _notQuiteAudio = InitializeAudio("instruct_11", AudioType.Instruction, AudioRequirement.Required);
                    _learnMoreAboutAudio = InitializeAudio("instruct_12", AudioType.Instruction, AudioRequirement.Required);
                    // A wrong first quiz stores self-report "1" and no gloss result; Quiz2Result
                    // supplies the gloss result after the learning steps.
                    var wordName2 = _data.QuestionData[_currentWord - 1].SkillNames[1].Trim();
                    _persistentData[wordName2] = "1";
                    _correctWords[_currentWord - 1] = false;
                    _gotWordRight = "0";
                    SendActivityProgressInformation(_persistentData);
                    break;
                case 1:
                    // As in Quiz1Correct, the last word leaves out the second audio.
                    if (_currentWord == 4)
                    {
                        StateManager.WaitFor(AudioManager.Play(_notQuiteAudio));
                    }
                    else
                    {
                        var audioToPlay = InitializeAudioSequence(new[] { _notQuiteAudio, _learnMoreAboutAudio });
                        StateManager.WaitFor(AudioManager.Play(audioToPlay));
                    }

                    break;
                case 2:
                    StateManager.GoToState(ReadWordState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reads the targeted word outloud and then outloud in the backup language if the language is not English
        /// </summary>
        [State(ReadWordState)]
        public void ReadWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _sayAudio = InitializeAudio("instruct_13", AudioType.Instruction, AudioRequirement.Required);
                    // After a quiz, Quiz1 has already played the crab exit, so steps 1 and 2 are
                    // skipped. GoToInteraction does not end this call, so the translation audio
                    // below still loads.
                    if (_quiz1Taken)
                    {
                        StateManager.GoToInteraction(3);
                    }
                    // When the student's L1 is not English, the word asset is loaded again as a
                    // Sound for step 5. For English, step 3 plays the word instead, and step 5 and
                    // the second delay do nothing.
                    if (Student.L1 != Language.English) {
                        _translatedAudio = InitializeAudio("word" + _currentWord, AudioType.Sound, AudioRequirement.Required);
                    }
                    break;
                case 1:
                    // This is reached only on the "no" path, where the still crab is still
                    // showing.
                    _yesNoCrabOutAnimation.Visible = true;
                    _yesNoCrabOutAnimation.Location = new Point(0, 0);
                    _yesNoCrabGraphic.Dispose();
                    StateManager.WaitFor(_yesNoCrabOutAnimation.Play());
                    break;
                case 2:
                    _yesNoCrabOutAnimation.Visible = false;
                    _yesNoCrabOutAnimation.Rewind();
                    break;
                case 3:
                    if (Student.L1 == Language.English) {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_wordAudio));
                    }
                    break;
                case 4:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 5:
                    if (Student.L1 != Language.English) {
                        StateManager.WaitFor(AudioManager.Play(_translatedAudio));
                    }
                    break;
                case 6:
                    if (Student.L1 != Language.English) {
                        StateManager.WaitFor(Delay(500));
                    }
                    break;
                case 7:
                    // The closing prompt pairs the "say" instruction with the word while the word
                    // is highlighted.
                    var readAloudAudios = new AudioSequence(_sayAudio, _wordAudio);
                    _wordSprite.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(readAloudAudios));
                    break;
                case 8:
                    _wordSprite.Unhighlight();
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 9:
                    StateManager.GoToState(ShowInSentenceState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the given sentence with an animation with the condition that the word you must click
        /// within the sentence is hidden.  You can click the real word enough to see the definition
        /// and how the word is spelled, but then you have to click on the hidden word within the sentence
        /// </summary>
        [State(ShowInSentenceState)]
        public void ShowSentence()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _readThisSentenceAudio = InitializeAudio("instruct_14", AudioType.Instruction, AudioRequirement.Required);
                    _clickTheWordAudio = InitializeAudio("instruct_15", AudioType.Instruction, AudioRequirement.Required);
                    _whenDoneAudio = InitializeAudio("instruct_16", AudioType.Instruction, AudioRequirement.Required);
                    _noClickOnAudio = InitializeAudio("instruct_28", AudioType.Instruction, AudioRequirement.Required);

                    // The selectable sentence is built from the full sentence text, and each word
                    // is then added to it as a choice.
                    _sentenceText = _sentenceTextFactory.Create(_data.QuestionData[_currentWord - 1].Sentence);

                    // Splits on space, hyphen, period, comma and semicolon with empty entries
                    // dropped, so "The tide-pool, at dusk." gives The, tide, pool, at, dusk.
                    var sentenceList = _data.QuestionData[_currentWord - 1].Sentence.Split(new[] { " ", "-", ".", ",", ";" }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var word in sentenceList)
                    {
                        // wordCount starts at 1 and adds what each choice already added reports
                        // from NumberOfInstances for this word, so the number passed to AddChoice
                        // rises when a word repeats.
                        var wordCount = 1;
                        foreach (var element in _sentenceText.GetChoices())
                        {
                            wordCount += element.NumberOfInstances(word);
                        }
                        _sentenceText.AddChoice(word, wordCount, false);
                    }

                    // When TargetWord and WordInSentence differ under an ordinal, case-sensitive
                    // compare, a separate audio is loaded, and the sequences below use it in place
                    // of _wordAudio.
                    if (!string.Equals(_data.QuestionData[_currentWord - 1].TargetWord, _data.QuestionData[_currentWord - 1].WordInSentence))
                    {
                        _wordInSentenceAudio = InitializeAudio("word" + _currentWord + "_in_sentence", AudioType.Instruction, AudioRequirement.Required);
                    }
                    
                    // The word and its part of speech are hidden during the sentence task; Quiz2
                    // shows them again.
                    _wordSprite.Visible = false;
                    _partOfSpeechText.Visible = false;
                    break;
                case 1:
                    // The sentence sits at 200,150 and wraps within 400 pixels at font size 40.
                    _sentenceText.Location = new Point(200, 150);
                    _sentenceText.TextObject.WordWrap = true;
                    _sentenceText.TextObject.FontSize = 40;
                    _sentenceText.Width = 400;
                    break;
                case 2:
                    // Plays once in the whole run, because the flag is never cleared.
                    if (!_playedReadSentenceInstruction)
                    {
                        _playedReadSentenceInstruction = true;
                        StateManager.WaitFor(AudioManager.PlayInstruction(_readThisSentenceAudio));
                    }
                    break;
                case 3:
                    var soundSequence = new AudioSequence();

                    if (_wordInSentenceAudio != null)
                    {
                        soundSequence.Audios.Add(_clickTheWordAudio);
                        soundSequence.Audios.Add(_wordInSentenceAudio);
                        soundSequence.Audios.Add(_whenDoneAudio);
                    }
                    else
                    {
                        soundSequence.Audios.Add(_clickTheWordAudio);
                        soundSequence.Audios.Add(_wordAudio);
                        soundSequence.Audios.Add(_whenDoneAudio);
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(soundSequence));
                    break;
                case 4:
                    // The wrong-click feedback names the form of the word the student has to find,
                    // using the same fallback as step 3.
                    var audioToPlay = new[] { _noClickOnAudio, (_wordInSentenceAudio ?? _wordAudio) };
                    _incorrectSentenceSequence = InitializeAudioSequence(audioToPlay);
                    EnableUserInput();
                    _sentenceText.Enable();
                    // The handler is attached last, after input and the sentence are enabled.
                    _sentenceText.ChoicePressed += WordClicked;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// When you click on the hidden word in the sentence a crab comes out holding a sign with a word depending on the word and
        /// an animation plays out
        /// </summary>
        [State(AnimationState)]
        public void Animation()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The sign-crab animations are created once and reused; the sign graphic and
                    // the 650 by 480 illustration area are new for each word.
                    if (_screenInCrabAnimation == null)
                    {
                        _screenInCrabAnimation = InitializeAnimation("SignCrabIn");
                    }
                    _signCrabGraphic = InitializeGraphic("SignCrab");
                    if (_screenOutCrabAnimation == null)
                    {
                        _screenOutCrabAnimation = InitializeAnimation("SignCrabOut");
                    }
                    _animationRectangleSprite = InitializeRectangleSprite(new Rect(75, 55, 650, 480), null);
                    // IllustrationType selects one illustration: "icon" is a graphic with its own
                    // audio, while "video" and "animation" are played media. Any other value loads
                    // nothing, and the later switches do nothing for it.
                    switch (_data.QuestionData[_currentWord - 1].IllustrationType)
                    {
                        case "icon":
                            _wordGraphic = InitializeGraphic("word" + _currentWord + "_graphic", _animationRectangleSprite);
                            _iconAudio = InitializeAudio("word" + _currentWord + "_icon_audio", AudioType.Instruction, AudioRequirement.Required);
                            break;
                        case "video":
                            _wordVideo = InitializeVideo("word" + _currentWord + "_video", _animationRectangleSprite);
                            break;
                        case "animation":
                            _wordAnimation = InitializeAnimation("word" + _currentWord + "_animation", _animationRectangleSprite);
                            break;
                    }
                    break;
                case 1:
                    _screenInCrabAnimation.ZIndex = AnimationState;
                    _screenOutCrabAnimation.ZIndex = AnimationState;
                    _screenInCrabAnimation.Visible = true;
                    _screenInCrabAnimation.Location = new Point(0, 0);
                    StateManager.WaitFor(_screenInCrabAnimation.Play());
                    break;
                case 2:
                    _screenInCrabAnimation.Visible = false;
                    _screenInCrabAnimation.Rewind();
                    _signCrabGraphic.Location = new Point(0, 0);
                    switch (_data.QuestionData[_currentWord - 1].IllustrationType)
                    {
                        case "icon":
                            _wordGraphic.CenterRegPoint();
                            // 325,240 is half of 650 by 480, so with its registration point
                            // centred the illustration sits in the middle of its area, which is
                            // placed at 75,55.
                            _wordGraphic.Location = new Point(325, 240);
                            StateManager.WaitFor(AudioManager.Play(_iconAudio));
                            break;
                        case "video":
                            // A video is first scaled to 600 by 450, then centred the same way.
                            _wordVideo.Resize(600, 450);
                            _wordVideo.CenterRegPoint();
                            _wordVideo.Location = new Point(325, 240);
                            StateManager.WaitFor(_wordVideo.Play());
                            break;
                        case "animation":
                            _wordAnimation.CenterRegPoint();
                            _wordAnimation.Location = new Point(325, 240);
                            StateManager.WaitFor(_wordAnimation.Play());
                            break;
                    }
                    break;
                case 3:
                    // A video has already been waited on to its end, so only the other types get a
                    // two-second hold.
                    if (_data.QuestionData[_currentWord - 1].IllustrationType != "video")
                    {
                        StateManager.WaitFor(Delay(2000));
                    }
                    break;
                case 4:
                    switch (_data.QuestionData[_currentWord - 1].IllustrationType)
                    {
                        case "icon":
                            _wordGraphic.Dispose();
                            break;
                        case "video":
                            _wordVideo.Dispose();
                            break;
                        case "animation":
                            _wordAnimation.Dispose();
                            break;
                    }
                    break;
                case 5:
                    _animationRectangleSprite.Dispose();
                    _signCrabGraphic.Dispose();
                    _screenOutCrabAnimation.Visible = true;
                    _screenOutCrabAnimation.Location = new Point(0, 0);
                    StateManager.WaitFor(_screenOutCrabAnimation.Play());
                    break;
                case 6:
                    _screenOutCrabAnimation.Visible = false;
                    _screenOutCrabAnimation.Rewind();
                    // The sign crab leaves before the second quiz starts.
                    StateManager.GoToState(QuizState2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Displays a quiz asking for the definition of the word if you have not taken this quiz yet,
        /// otherwise shows the word again and still asks for its definition.
        /// </summary>
        [State(QuizState2)]
        public void Quiz2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The word and part of speech hidden in ShowSentence come back above the quiz.
                    _wordSprite.Visible = true;
                    _partOfSpeechText.Visible = true;
                    // If Quiz1 ran for this word, its instruction audios are still loaded.
                    // Otherwise they are loaded here, because step 5 sets _chooseDefinitionAudio
                    // as the last instruction either way.
                    if (!_quiz1Taken)
                    {
                        _chooseDefinitionAudio = InitializeAudio("instruct_07", AudioType.Instruction, AudioRequirement.Required);
                        _thenWordAudio = InitializeAudio("instruct_08", AudioType.Instruction, AudioRequirement.Required);
                        _clickCheckmarkSubmitAudio = InitializeAudio("instruct_30", AudioType.Instruction, AudioRequirement.Required);
                    }
                    InitQuiz();
                    StateManager.WaitFor(_multipleChoiceWaitEvent);
                    break;
                case 1:
                    // The new quiz downloads its media before DisplayQuiz lays it out.
                    _multipleChoice = _multipleChoiceWaitEvent.Value;
                    StateManager.WaitFor(_multipleChoice.Download());
                    break;
                case 2:
                    _checkMarkButtonGraphic.Visible = true;
                    DisplayQuiz();
                    break;
                case 3:
                    _multipleChoice.ShowAnswerArea();
                    EnableUserInput();
                    // The instructions and checkmark flashing are used only when the student
                    // skipped the first quiz.
                    if (!_quiz1Taken)
                    {
                        _clickCheckmarkSubmitAudio.Started += (sender, args) => _checkMarkButtonGraphic.StartFlashing();
                        _clickCheckmarkSubmitAudio.Stopped += (sender, args) => _checkMarkButtonGraphic.StopFlashing();
                    }
                    break;
                case 4:
                    if (!_quiz1Taken)
                    {
                        var theQuestion = InitializeAudioSequence(new[] { _chooseDefinitionAudio, _thenWordAudio, _clickCheckmarkSubmitAudio });
                        StateManager.WaitFor(AudioManager.Play(theQuestion));
                    }
                    break;
                case 5:
                    AudioManager.SetLastInstruction(_chooseDefinitionAudio);
                    _multipleChoice.EnableQuestionBox();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the audio corresponding to the answer the user gave on if he was correct or not along with a clapping
        /// animation if the answer was correct
        /// </summary>
        [State(Quiz2ResultState)]
        public void Quiz2Result()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The gloss result is recorded in _glossScoring and copied to _persistentData
                    // with bool.ToString, giving "True" or "False"; Intro and SubmitScores read it
                    // back without regard to case.
                    var wordName = _data.QuestionData[_currentWord - 1].SkillNames[0].Trim();
                    if (_selectedAnswer.IsCorrect)
                    {
                        // A new clap animation is created for each correct second quiz.
                        _clappingAnimation = InitializeAnimation("CrabClap");
                        _thatsRightAudio = InitializeAudio("instruct_09", AudioType.Instruction, AudioRequirement.Required);
                        _glossScoring.Add(wordName, true);
                    }
                    else
                    {
                        _notQuiteAudio = InitializeAudio("instruct_11", AudioType.Instruction, AudioRequirement.Required);
                        _glossScoring.Add(wordName, false);
                    }
                    _persistentData[wordName] = _glossScoring[wordName].ToString();
                    _theWordAudio = InitializeAudio("instruct_17", AudioType.Instruction, AudioRequirement.Required);
                    // The word audio loaded in ShowWord is reused when present.
                    _wordAudio = _wordAudio ?? InitializeAudio("word" + _currentWord, AudioType.Instruction, AudioRequirement.Required);
                    _meansAudio = InitializeAudio("instruct_18", AudioType.Instruction, AudioRequirement.Required);
                    _definitionAudio = InitializeAudio("word" + _currentWord + "_def", AudioType.Instruction, AudioRequirement.Required);
                    break;
                case 1:
                    // The feedback is "that's right" or "not quite", followed by "the word", the
                    // word itself, "means" and the definition; the clap plays alongside a right
                    // answer.
                    if (_selectedAnswer != null && _selectedAnswer.IsCorrect)
                    {
                        var correctAudio = new[] { _thatsRightAudio, _theWordAudio, _wordAudio, _meansAudio, _definitionAudio };
                        var uniqueRightAudio = new AudioSequence(correctAudio);
                        _clappingAnimation.Location = new Point(0, 314);
                        _clappingAnimation.Play();
                        StateManager.WaitFor(AudioManager.PlayInstruction(uniqueRightAudio));
                    }
                    else if (_selectedAnswer != null && !_selectedAnswer.IsCorrect)
                    {
                        var incorrectAudio = new[] { _notQuiteAudio, _theWordAudio, _wordAudio, _meansAudio, _definitionAudio };
                        var uniqueWrongAudio = new AudioSequence(incorrectAudio);
                        StateManager.WaitFor(AudioManager.PlayInstruction(uniqueWrongAudio));
                    }
                    break;
                case 2:
                    // The quiz is disposed only now, so the correct answer highlighted by
                    // CheckButtonPress stays visible while the definition is read.
                    _multipleChoice.Dispose();
                    if (_currentWord == 4)
                    {
                        StateManager.GoToState(FlashWordsState);
                    }
                    else
                    {
                        StateManager.GoToState(CloseBottleState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Flashes the three words in a random order that you recognized after you have learned the definition and spelling
        /// between two and four times
        /// </summary>
        [State(FlashWordsState)]
        public void FlashWords()
        {
            // A new Random is made on every interaction, including each pass of the highlight
            // loop.
            _random = new Random();
            switch (StateManager.Interaction)
            {
                case 0:
                    // When Intro resumes straight into this state, the word box and paper do not
                    // exist yet, so the paper and checkmark button are created here.
                    if (_wordBoxRectangleSprite != null)
                    {
                        _wordBoxRectangleSprite.Visible = false;
                    }
                    if (_paperGraphic == null)
                    {
                        _paperGraphic = InitializeGraphic("Paper");
                        InitializeCheckMarkButton();
                    }
                    // The sentence text area is created here; WriteSentence later enables and
                    // shows it.
                    InitializeWriteToTeacher();
                    // Stores _currentWord + 1, normally 5, before saving.
                    _persistentData[_currentWordKey] = (_currentWord + 1).ToString();
                    SendActivityProgressInformation(_persistentData);
                    // Chooses one of four randomizer sounds, Randomizer1 to Randomizer4.
                    var randNum = _random.Next(0, 4);
                    _rectangleList = new List<IRectangleSprite>
                    {
                        InitializeRectangleSprite(new Rect(125, 75, 275, 75), null),
                        InitializeRectangleSprite(new Rect(400, 75, 275, 75), null),
                        InitializeRectangleSprite(new Rect(125, 150, 275, 75), null),
                        InitializeRectangleSprite(new Rect(400, 150, 275, 75), null)
                    };
                    _writeOwnMessageAudio = InitializeAudio("instruct_19", AudioType.Instruction, AudioRequirement.Required);
                    _writeSentenceAudio = InitializeAudio("instruct_20", AudioType.Instruction, AudioRequirement.Required);
                    _randomAudio = InitializeAudio("Randomizer" + (randNum + 1), AudioType.Sound, AudioRequirement.Required);
                    _wordList = new List<IText>();
                    for (var i = 0; i < 4; i++)
                    {
                        // Each target word goes into the tile with the same index.
                        _wordList.Add(InitializeText(_data.QuestionData[i].TargetWord, _rectangleList[i]));
                    }
                    break;
                case 1:
                    _paperGraphic.Location = new Point(0, 0);
                    _checkMarkButtonGraphic.Visible = true;
                    var wordAudioSequence = new AudioSequence(_writeOwnMessageAudio, _writeSentenceAudio);
                    // If any of the four words is longer than 12 characters, all four use size 36
                    // instead of 40.
                    var resize = DetermineIfTextNeedsResize(false, _wordList);
                    foreach (var sprite in _wordList)
                    {
                        // font size is hardcoded resolution to what sizes were in flash version
                        sprite.FontSize = resize ? 36 : 40;
                        sprite.CenterOnParent();
                        sprite.SetHighlightColor(Colors.SpringGreen);
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(wordAudioSequence));
                    break;
                case 2:
                    // The randomizer sound starts without a wait, so it plays over the highlight
                    // cycle.
                    AudioManager.PlaySfx(_randomAudio);
                    break;
                case 3:
                    // Highlights tiles 0, 3, 2 and 1 for 100 ms each: top left, bottom right,
                    // bottom left, top right. Step 6 counts a cycle, and step 7 jumps back here
                    // while fewer than 3 cycles have run, so the loop lasts about 1.2 seconds.
                    _wordList[0].Highlight();
                    StateManager.WaitFor(Delay(100));
                    break;
                case 4:
                    _wordList[0].Unhighlight();
                    _wordList[3].Highlight();
                    StateManager.WaitFor(Delay(100));
                    break;
                case 5:
                    _wordList[3].Unhighlight();
                    _wordList[2].Highlight();
                    StateManager.WaitFor(Delay(100));
                    break;
                case 6:
                    _wordList[2].Unhighlight();
                    _wordList[1].Highlight();
                    _counter++;
                    StateManager.WaitFor(Delay(100));
                    break;
                case 7:
                    _wordList[1].Unhighlight();
                    if (_counter < 3)
                    {
                        StateManager.GoToInteraction(3);
                    }
                    break;
                case 8:
                    // Collects the indexes of words not counted as known.
                    _incorrectWordList = new List<int>();
                    foreach (var entry in _correctWords)
                    {
                        if (!entry.Value)
                        {
                            _incorrectWordList.Add(entry.Key);
                        }
                    }
                    break;
                case 9:
                    // With no unknown words, any of the four is chosen. Otherwise a random unknown
                    // one is picked; starting _randNum at 4 forces at least one draw, and drawing
                    // repeats while the index is not below 4. Example: {0: true, 1: false, 2:
                    // true, 3: false} gives list [1, 3], so 1 or 3.
                    if (_incorrectWordList.Count == 0)
                    {
                        _randNum = _random.Next(0, 4);
                    }
                    else
                    {
                        _randNum = _wordList.Count;
                        while (!(_randNum < _wordList.Count))
                        {
                            var num = _random.Next(_incorrectWordList.Count);
                            _randNum = _incorrectWordList[num];
                        }
                    }
                    _wordList[_randNum].StartFlashing();
                    // Audio names are 1-based, so index 3 loads "word4".
                    _sentenceWordAudio = InitializeAudio("word" + (_randNum + 1), AudioType.Instruction, AudioRequirement.Required);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sentenceWordAudio));
                    break;
                case 10:
                    _wordList[_randNum].StopFlashing();
                    for (var i = 0; i < 4; i++)
                    {
                        // Only the chosen word stays, left-aligned; the others fade out over 500
                        // ms.
                        if (i == _randNum)
                        {
                            _wordList[i].TextAlignment = TextAlignment.Left;
                        }
                        else
                            _wordList[i].FadeOut(500);
                    }
                    // Moves the tile and scales its word by 1.25 together over 500 ms. The target
                    // x is 400 minus half the scaled width of the tile's first child: a natural
                    // width of 200 gives 400 − 125 = 275, so the 250-wide scaled word is centred
                    // on 400, at y 112.
                    StateManager.WaitFor(_rectangleList[_randNum].MoveTo(new Point(400 - ((_rectangleList[_randNum].Children[0].NaturalWidth / 2) * 1.25), 112), 500),
                        _wordList[_randNum].ScaleTo(1.25d, 500));
                    break;
                case 11:
                    StateManager.GoToState(WriteSentenceState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This allows the student to write a sentence on how to remember the word he didn't know.  It shows one example
        /// along with rubric on what needs to be written to pass
        /// </summary>
        [State(WriteSentenceState)]
        public void WriteSentence()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _doThreeThingsAudio = InitializeAudio("instruct_21", AudioType.Instruction, AudioRequirement.Required);
                    _sendToTeacherAudio = InitializeAudio("instruct_22", AudioType.Instruction, AudioRequirement.Required);
                    _rubricInstructionAudio = InitializeAudio("instruct_23", AudioType.Instruction, AudioRequirement.Required);

                    // The small rubric inset carries the instructions button, whose pressed look
                    // is the dim graphic set as its GraySprite.
                    _smallRubricGraphic = InitializeGraphic("Remember_inset");
                    _instructionsButtonGraphic = InitializeGraphic("Instruction_button", _smallRubricGraphic);
                    _instructionsButtonDimGraphic = InitializeGraphic("Instruction_button_press", _instructionsButtonGraphic);
                    _instructionsButtonGraphic.GraySprite = _instructionsButtonDimGraphic;

                    _doThreeThingsAudio.Started += (sender, args) => _smallRubricGraphic.StartFlashing();
                    _doThreeThingsAudio.Stopped += (sender, args) => _smallRubricGraphic.StopFlashing();
                    break;
                case 1:
                    // The inset goes in the bottom-left corner (220 by 160 at 0,440), with the
                    // button near its top right.
                    _smallRubricGraphic.Resize(220, 160);
                    _smallRubricGraphic.Location = new Point(0, 440);
                    _instructionsButtonGraphic.Resize(40, 40);
                    _instructionsButtonGraphic.Location = new Point(150, 20);
                    // The checkmark stays disabled until step 4, after the spoken instructions.
                    _checkMarkButtonGraphic.Disable();
                    break;
                case 2:
                    UserInput.Enable();
                    // Enables and shows each text area and records its current text under
                    // currentSentence.
                    foreach (var userInput in _userInputs)
                    {
                        userInput.Enable();
                        userInput.Visible = true;
                        _persistentData[_currentSentenceKey] = userInput.Text;
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_doThreeThingsAudio));
                    _instructionsButtonGraphic.PressBegan += HandleInstructionButtonPress;
                    _instructionsButtonGraphic.PressEnded += HandleInstructionButtonRelease;
                    break;
                case 3:
                    _checkMarkButtonGraphic.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sendToTeacherAudio));
                    // Replay and timeout both use "write a sentence" plus the chosen word's audio,
                    // and the timeout is set to 60 seconds.
                    AudioManager.SetLastInstruction(new AudioSequence(_writeSentenceAudio, _sentenceWordAudio));
                    TimeOutManager.Start(60000);
                    break;
                case 4:
                    _checkMarkButtonGraphic.StopFlashing();
                    // Only now can the student submit or hear the rubric instruction.
                    _checkMarkButtonGraphic.Enable();
                    _instructionsButtonGraphic.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The student can decide to finish up the word or keep going on it, but if he wants to send it to his teacher
        /// he must place check marks by the three instructions on whether he completed them or not.
        /// </summary>
        [State(SubmitToTeacherState)]
        public void SubmitToTeacher()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A full-screen 800 by 600 sprite holds a 450 by 500 panel at x 175, centred
                    // on 400, with a 25-pixel header strip at its top.
                    _blueScreenSprite = InitializeRectangleSprite(new Rect(0, 0, ActivityWidth, ActivityHeight), null);
                    _instructionSprite = InitializeRectangleSprite(new Rect(175, 50, 450, 500), _blueScreenSprite);
                    _instructionHeaderSprite = InitializeRectangleSprite(new Rect(0, 0, 450, 25), _instructionSprite);
                    // A second rubric graphic is created with three check marks and three 30 by 24
                    // hit boxes down its left side at y 72, 100 and 130.
                    _rubricGraphic = InitializeGraphic("Remember_inset");
                    _useCheckGraphic = InitializeGraphic("Check", _rubricGraphic);
                    _spellCheckGraphic = InitializeGraphic("Check", _rubricGraphic);
                    _sayCheckGraphic = InitializeGraphic("Check", _rubricGraphic);
                    _useCheckBoxSprite = InitializeRectangleSprite(new Rect(23, 72, 30, 24), _rubricGraphic);
                    _spellCheckBoxSprite = InitializeRectangleSprite(new Rect(23, 100, 30, 24), _rubricGraphic);
                    _sayCheckBoxSprite = InitializeRectangleSprite(new Rect(23, 130, 30, 24), _rubricGraphic);
                    _yesButtonGraphic = InitializeGraphic("Yes_button", _instructionSprite);
                    _yesButtonHiGraphic = InitializeGraphic("Yes_button_hi", _yesButtonGraphic);
                    _yesButtonDimGraphic = InitializeGraphic("Yes_button_dim", _yesButtonGraphic);
                    _noButtonGraphic = InitializeGraphic("No_button", _instructionSprite);
                    _noButtonHiGraphic = InitializeGraphic("No_button_hi", _noButtonGraphic);
                    _noButtonDimGraphic = InitializeGraphic("No_button_dim", _noButtonGraphic);
                    _areYouReadyText = InitializeText("Are you ready to send this to your teacher?", _instructionSprite);
                    _yesText = InitializeText("Yes, send to teacher", _yesButtonGraphic);
                    _noText = InitializeText("No, keep working", _noButtonGraphic);
                    _putChecksAudio = InitializeAudio("instruct_24", AudioType.Instruction, AudioRequirement.Required);
                    _clickGreenButtonAudio = InitializeAudio("instruct_25", AudioType.Instruction, AudioRequirement.Required);
                    _clickRedButtonAudio = InitializeAudio("instruct_26", AudioType.Instruction, AudioRequirement.Required);
                    _makeSureAudio = InitializeAudio("instruct_27", AudioType.Instruction, AudioRequirement.Required);
                    // The typed sentence from the first text area is saved before the checklist
                    // appears.
                    _persistentData[_currentSentenceKey] = _userInputs[0].Text;
                    SendActivityProgressInformation(_persistentData);
                    break;
                case 1:
                    EnableUserInput();
                    // The two lists must keep the same order, because ChangeCheckVisibility maps a
                    // box to its check by index.
                    _checkGraphicsList = new List<IGraphic>();
                    _checkBoxSpriteList = new List<IRectangleSprite>();
                    _checkGraphicsList.Add(_useCheckGraphic);
                    _checkGraphicsList.Add(_spellCheckGraphic);
                    _checkGraphicsList.Add(_sayCheckGraphic);
                    _checkBoxSpriteList.Add(_useCheckBoxSprite);
                    _checkBoxSpriteList.Add(_spellCheckBoxSprite);
                    _checkBoxSpriteList.Add(_sayCheckBoxSprite);
                    // Every check starts hidden, so the student must tick each one.
                    foreach (var graphic in _checkGraphicsList)
                    {
                        graphic.Visible = false;
                    }
                    foreach (var sprite in _checkBoxSpriteList)
                    {
                        sprite.Enable();
                    }
                    _yesButtonGraphic.Enable();
                    _noButtonGraphic.Enable();
                    _useCheckBoxSprite.Pressed += ChangeCheckVisibility;
                    _spellCheckBoxSprite.Pressed += ChangeCheckVisibility;
                    _sayCheckBoxSprite.Pressed += ChangeCheckVisibility;
                    break;
                case 2:
                    PlaceSubmissionImages();
                    break;
                case 3:
                    _putChecksAudio.Started += (sender, args) => _rubricGraphic.StartFlashing();
                    _putChecksAudio.Stopped += (sender, args) => _rubricGraphic.StopFlashing();
                    _clickGreenButtonAudio.Started += (sender, args) => _yesButtonGraphic.StartFlashing();
                    _clickGreenButtonAudio.Stopped += (sender, args) => _yesButtonGraphic.StopFlashing();
                    _clickRedButtonAudio.Started += (sender, args) => _noButtonGraphic.StartFlashing();
                    _clickRedButtonAudio.Stopped += (sender, args) => _noButtonGraphic.StopFlashing();
                    // Entering this state again after "no, keep working" runs step 0 once more,
                    // which creates new overlay sprites.
                    _noButtonGraphic.Pressed += HandleNoButtonPress;
                    _yesButtonGraphic.Pressed += HandleYesButtonPress;
                    break;
                case 4:
                    EnableUserInput();
                    var sequenceToPlay = InitializeAudioSequence(new[] { _putChecksAudio, _clickGreenButtonAudio, _clickRedButtonAudio });
                    // After the spoken checklist instructions, replay uses the "make sure" audio.
                    StateManager.WaitFor(AudioManager.Play(sequenceToPlay));
                    AudioManager.SetLastInstruction(_makeSureAudio);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The start of a press only highlights the button; the action waits for the end of the
        /// press in CheckButtonPress.
        /// </summary>
        private void HighlightCheckButton(object sender, PressEventArgs e)
        {
            _checkMarkButtonGraphic.Highlight();
        }

        /// <summary>
        /// One checkmark serves three states, and the current state decides the action. The
        /// literals 5, 11 and 14 equal QuizState1, QuizState2 and WriteSentenceState; in any other
        /// state only the input block and hiding above take place.
        /// </summary>
        private void CheckButtonPress(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            _checkMarkButtonGraphic.Unhighlight();
            _checkMarkButtonGraphic.Visible = false;
            _stateFlag = StateManager.State;
            switch (_stateFlag)
            {
                // First quiz: the quiz is removed at once, and the chosen answer's IsCorrect picks
                // the next state.
                case 5:
                    _multipleChoice.DisableAnswers();
                    _multipleChoice.Dispose();
                    if (_selectedAnswer.IsCorrect)
                    {
                        StateManager.GoToState(Quiz1CorrectState);
                    }
                    else
                    {
                        StateManager.GoToState(Quiz1WrongState);
                    }
                    break;
                case 11:
                    // Second quiz: every answer is grayed, then the correct one is ungrayed and
                    // highlighted before the result feedback.
                    _multipleChoice.DisableAnswers();
                    _multipleChoice.UnhighlightAnswers();
                    for (var i = 0; i < _multipleChoice.Answers().Count; i++)
                    {
                        _multipleChoice.GrayAnswer(i);
                    }
                    _multipleChoice.UngrayAnswer(_multipleChoice.CorrectAnswer());
                    _multipleChoice.HighlightAnswer(_multipleChoice.CorrectAnswer());
                    StateManager.GoToState(Quiz2ResultState);
                    break;
                case 14:
                    // Sentence writing: input and text areas are hidden under the checklist
                    // overlay.
                    UserInput.Disable();
                    foreach (var userInput in _userInputs)
                    {
                        userInput.Visible = false;
                    }
                    StateManager.GoToState(SubmitToTeacherState);
                    break;
            }
        }

        /// <summary>
        /// Highlights only the chosen answer, enables the checkmark and remembers the answer;
        /// choosing again replaces it. Replay then points to the "click the checkmark" instruction.
        /// </summary>
        private void MultipleChoiceSelected(Object sender, AnswerSelectedEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            _multipleChoice.UnhighlightAnswers();
            _multipleChoice.HighlightAnswer(e.Index);
            _checkMarkButtonGraphic.Enable();
            _selectedAnswer = e.AnswerSelected;
            AudioManager.SetLastInstruction(_clickCheckmarkSubmitAudio);
        }

        /// <summary>
        /// Checks the first selected word against WordInSentence split on spaces, so a multi-word
        /// entry accepts any of its words. Only the selection is lower-cased, so a click on "Swam"
        /// matches "swam". A match removes the sentence and goes on to the illustration.
        /// </summary>
        private void WordClicked(Object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            _sentenceText.HighlightChoiceWhenSelected = false;
            var userSelected = _sentenceText.GetSelectedChoices().ToList()[0];
            var rightChoice = false;
            var sentenceToCheckForCorrectWords = _data.QuestionData[_currentWord - 1].WordInSentence.Split(new[] { " " }, StringSplitOptions.None);
            foreach (var items in sentenceToCheckForCorrectWords)
            {
                if (items == userSelected.ToLower())
                {
                    rightChoice = true;
                    break;
                }
            }
            if (rightChoice)
            {
                _sentenceText.Dispose();
                DisableUserInput();
                StateManager.GoToState(AnimationState);
            }
            else
            {
                _sentenceText.ClearSelections();
                // The feedback plays without WaitFor, and input stays enabled, so the student can
                // click again at once.
                AudioManager.Play(_incorrectSentenceSequence);
            }
        }

        /// <summary>
        /// Plays the rubric instruction and shows the pressed look; releasing restores the normal
        /// look.
        /// </summary>
        private void HandleInstructionButtonPress(object sender, PressEventArgs e)
        {
            AudioManager.Play(_rubricInstructionAudio);
            _instructionsButtonGraphic.Gray();
        }

        private void HandleInstructionButtonRelease(object sender, PressEventArgs e)
        {
            _instructionsButtonGraphic.Ungray();
        }

        /// <summary>
        /// Each unchecked box plays "make sure" and jumps to SubmitToTeacher interaction 6, which
        /// only reaches the default branch, so the overlay stays. Only with all three checks
        /// visible are the overlay, inset, word tiles and text areas disposed and the bottle
        /// closed; two checks give checkedItemsList 2 and nothing is disposed.
        /// </summary>
        private void HandleYesButtonPress(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            _rubricGraphic.StopFlashing();
            _yesButtonGraphic.StopFlashing();
            _noButtonGraphic.StopFlashing();
            var checkedItemsList = 0;
            for (var i = 0; i < _checkGraphicsList.Count; i++)
            {
                if (!_checkGraphicsList[i].Visible)
                {
                    AudioManager.Play(_makeSureAudio);
                    StateManager.GoToState(SubmitToTeacherState, 6);
                }
                else
                {
                    checkedItemsList++;
                }
            }
            if (checkedItemsList == 3)
            {
                _blueScreenSprite.Dispose();
                _smallRubricGraphic.Dispose();
                foreach (var sprite in _rectangleList)
                {
                    sprite.Dispose();
                }
                foreach (var userInput in _userInputs)
                {
                    userInput.Dispose();
                }
                StateManager.GoToState(CloseBottleState);
            }
        }

        /// <summary>
        /// Hides the overlay without disposing it and restores the writing screen: checks cleared,
        /// instructions button, input and text areas back, and the 60-second timeout restarted. It
        /// jumps to WriteSentence interaction 5, past the steps that enable these, so the handler
        /// enables them itself.
        /// </summary>
        private void HandleNoButtonPress(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            _blueScreenSprite.Visible = false;
            _checkMarkButtonGraphic.Visible = true;
            _rubricGraphic.StopFlashing();
            _yesButtonGraphic.StopFlashing();
            _noButtonGraphic.StopFlashing();
            AudioManager.SetLastInstruction(new AudioSequence(_writeSentenceAudio, _sentenceWordAudio));
            TimeOutManager.Start(60000);
            foreach (var graphic in _checkGraphicsList)
            {
                graphic.Visible = false;
            }
            _instructionsButtonGraphic.Visible = true;
            UserInput.Enable();
            foreach (var userInput in _userInputs)
            {
                userInput.Enable();
                userInput.Visible = true;
                _persistentData[_currentSentenceKey] = userInput.Text;
            }
            _instructionsButtonGraphic.Enable();
            StateManager.GoToState(WriteSentenceState, 5);
        }

        /// <summary>
        /// The sender is one of the three box sprites; its index in _checkBoxSpriteList picks the
        /// check graphic whose visibility is flipped.
        /// </summary>
        private void ChangeCheckVisibility(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            var spriteClicked = (IRectangleSprite)sender;
            var indexClicked = _checkBoxSpriteList.IndexOf(spriteClicked);
            if (_checkGraphicsList[indexClicked].Visible)
            {
                _checkGraphicsList[indexClicked].Visible = false;
            }
            else
            {
                _checkGraphicsList[indexClicked].Visible = true;
            }
        }

        /// <summary>
        /// Closes the bottle back up
        /// </summary>
        [State(CloseBottleState)]
        public void CloseBottle()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A new close-bottle video is loaded for each word and disposed in step 3.
                    _closeBottleVideo = InitializeVideo("CloseBottle", null);
                    break;
                case 1:
                    _closeBottleVideo.Location = new Point(0, 0);
                    // Removes the paper from ShowWord or FlashWords. The word box is disposed only
                    // when it exists, which is not the case after resuming into FlashWords.
                    _paperGraphic.Dispose();
                    if (_wordBoxRectangleSprite != null)
                    {
                        _wordBoxRectangleSprite.Dispose();
                    }
                    _waveAnimation.Location = new Point(0, 0);
                    // This is the same ZIndex raise as in OpenBottle.
                    _waveAnimation.ZIndex += AnimationState;
                    StateManager.WaitFor(_closeBottleVideo.Play());
                    break;
                case 2:
                    // The empty beach, hidden since OpenBottle, shows again under the waves.
                    _emptyIslandGraphic.Location = new Point(0, 0);
                    _emptyIslandGraphic.Visible = true;
                    _waveAnimation.Play();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    DisableUserInput(true);
                    _closeBottleVideo.Dispose();
                    // The bottle scene is disposed only if it was created, which a resume into
                    // FlashWords skips.
                    if (_bottleWithNoteGraphic != null)
                    {
                        _bottleWithNoteGraphic.Dispose();
                    }
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // After the fourth bottle, scores are submitted and the Let's Go button is
                    // enabled. For earlier words, progress is saved and the next bottle opens.
                    _currentWord++;
                    // Example: after word 2, _currentWord becomes 3 and currentString "3", and a
                    // right answer turns correctWords "1" into "11". After word 4 the number
                    // reaches 5 and the run ends.
                    if (_currentWord > 4)
                    {
                        _letsGoAudio = InitializeAudio("instruct_29", AudioType.Instruction, AudioRequirement.Required);
                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                        SubmitScores();
                    }
                    else
                    {
                        if (_gotWordRight.Equals("1"))
                        {
                            _persistentData[_correctWordsKey] += "1";
                        }
                        else
                        {
                            _persistentData[_correctWordsKey] += "0";
                        }
                        _persistentData[_currentWordKey] = _currentWord.ToString();
                        SendActivityProgressInformation(_persistentData);
                        // ResetValues clears the per-word flags before the next bottle opens.
                        ResetValues();
                        StateManager.GoToState(OpenBottleState);
                    }
                    break;
                case 5:
                    // The Let's Go button flashes only while its audio plays.
                    _letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                    _letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
                case 6:
                    NavBar.LegacyShow(false, false);
                    // Input is enabled with 20000 passed before the final instruction plays.
                    EnableUserInput(20000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Creates the checkmark button at 0.8 size, hidden at 360,522 with its highlight child,
        /// and attaches both press handlers to the new instance. Callers make it visible when they
        /// need it.
        /// </summary>
        private void InitializeCheckMarkButton()
        {
            _checkMarkButtonGraphic = InitializeGraphic("Check_button");
            _checkMarkButtonHiGraphic = InitializeGraphic("Check_button_hi", _checkMarkButtonGraphic);
            _checkMarkButtonGraphic.HighlightSprite = _checkMarkButtonHiGraphic;
            _checkMarkButtonGraphic.Resize(.8, true);
            _checkMarkButtonGraphic.Visible = false;
            _checkMarkButtonGraphic.Location = new Point(360, 522);
            _checkMarkButtonGraphic.PressBegan += HighlightCheckButton;
            _checkMarkButtonGraphic.PressEnded += CheckButtonPress;
        }

        /// <summary>
        /// Adds a text area to _userInputs and configures index 0: a 400 by 200 white box at
        /// 210,235 with black 18-point Tahoma and a Capacity of 208. The settings target index 0,
        /// so they rely on this being the first area added.
        /// </summary>
        private void InitializeWriteToTeacher()
        {
            _userInputs.Add(InitializeTextArea());
            _userInputs[0].StartText = String.Empty;
            _userInputs[0].Location = new Point(210, 235);
            _userInputs[0].Width = 400;
            _userInputs[0].Height = 200;
            _userInputs[0].FontSize = 18;
            _userInputs[0].BackgroundColor = Colors.White;
            _userInputs[0].BorderColor = Colors.Gray;
            _userInputs[0].ActiveTextColor = Colors.Black;
            _userInputs[0].InactiveTextColor = Colors.Black;
            _userInputs[0].FontFamily = FontFamily.Tahoma;
            _userInputs[0].BorderThickness = 1;
            _userInputs[0].Capacity = 208;
        }

        /// <summary>
        /// Builds a one-question data set: the target word as the question text, the correct
        /// definition as the first answer, and each distractor after it as a wrong answer, with
        /// answer-box graphics from the media set. The factory returns the wait event the quiz
        /// states wait on.
        /// </summary>
        private void InitQuiz()
        {
            var glossItem = new Question();
            var distractors = new List<string>();

            // Question- "What is the definition of the word _____?"
            foreach (var wrongAnswer in _data.QuestionData[_currentWord - 1].Distractors)
            {
                distractors.Add(wrongAnswer);
            }
            _questionName = _data.QuestionData[_currentWord - 1].TargetWord;

            var glossAnswers = new List<Answer> { new Answer(true, _data.QuestionData[_currentWord - 1].CorrectDefinition) };
            glossAnswers.AddRange(distractors.Select(distractor => new Answer(false, distractor)));
            glossItem.Text = _questionName;

            var questionToAnswers = new Dictionary<string, Question> { { _questionName, glossItem } };

            var multipleChoiceData = new MultChoiceData(questionToAnswers, glossAnswers)
            {
                MediaSet = MediaSet,
                AnswerBoxName = "AnswerButton",
                AnswerBoxHighlightName = "AnswerButtonHi",
                AnswerBoxDimName = "AnswerButtonDim"
            };
            _multipleChoiceWaitEvent = _multipleChoiceFactory.Create(multipleChoiceData);
        }

        /// <summary>
        /// Subscribes MultipleChoiceSelected and lays the answers out vertically in a 481 by 348
        /// area at 175,170, with 481 by 87 boxes arranged by Space. The loop touches answers 0 to
        /// 3, so four answers are expected; text sits 10 pixels in, left-aligned, and drops to size
        /// 20 if any answer exceeds 70 characters.
        /// </summary>
        private void DisplayQuiz()
        {
            _multipleChoice.AnswerSelected += MultipleChoiceSelected;
            _multipleChoice.AnswerAreaLocation = new Point(175, 170);
            _multipleChoice.TextFontSize = 8u;
            _multipleChoice.AnswerAreaHeight = 348;
            _multipleChoice.AnswerAreaWidth = 481;
            _multipleChoice.Orientation = Orientation.Vertical;
            var resize = DetermineIfTextNeedsResize(true, new List<IText>(_multipleChoice.AnswerTexts));
            _multipleChoice.AnswerBoxWidth = 481;
            _multipleChoice.AnswerBoxHeight = 87;
            _multipleChoice.Answers().Space(Point.Origin, new Point(0, 1));
            for (var i = 0; i < 4; i++)
            {
                _multipleChoice.GetAnswerText(i).CenterOnParent();
                _multipleChoice.GetAnswerText(i).Location = new Point(10, 0);
                _multipleChoice.GetAnswerText(i).Width = 461;
                _multipleChoice.GetAnswerText(i).TextAlignment = TextAlignment.Left;
                if (resize)
                {
                    _multipleChoice.GetAnswerText(i).FontSize = 20;
                }
            }
        }

        /// <summary>
        /// Lays out the overlay built in SubmitToTeacher: a steel-blue screen at opacity 50, a
        /// white panel with a blue header, the rubric moved into the panel at 91,120, and checks at
        /// y 65, 95 and 125. The 300 by 100 yes and no buttons go at y 315 and 400 with their
        /// highlight and gray looks, and the instructions button is hidden.
        /// </summary>
        private void PlaceSubmissionImages()
        {
            _blueScreenSprite.SetColor(Colors.SteelBlue);
            _blueScreenSprite.Location = new Point(0, 0);
            _blueScreenSprite.Opacity = 50;
            _instructionSprite.SetColor(Colors.White);
            _instructionHeaderSprite.SetColor(Colors.CornflowerBlue);
            _instructionsButtonGraphic.Visible = false;
            _rubricGraphic.ChangeParentTo(_instructionSprite);
            _rubricGraphic.Location = new Point(91, 120);
            _rubricGraphic.Resize(268, 196);
            _useCheckGraphic.Location = new Point(25, 65);
            _spellCheckGraphic.Location = new Point(25, 95);
            _sayCheckGraphic.Location = new Point(25, 125);
            _areYouReadyText.SetColor(Colors.Black);
            _areYouReadyText.Width = 390;
            _areYouReadyText.WordWrap = true;
            _areYouReadyText.Location = new Point(40, 50);
            _yesButtonGraphic.HighlightSprite = _yesButtonHiGraphic;
            _yesButtonGraphic.GraySprite = _yesButtonDimGraphic;
            _noButtonGraphic.HighlightSprite = _noButtonHiGraphic;
            _noButtonGraphic.GraySprite = _noButtonDimGraphic;
            _yesButtonGraphic.Resize(300, 100);
            _noButtonGraphic.Resize(300, 100);
            _yesButtonGraphic.Location = new Point(75, 315);
            _noButtonGraphic.Location = new Point(75, 400);
            _yesText.SetColor(Colors.White);
            _noText.SetColor(Colors.White);
            _yesText.Width = 250;
            _noText.Width = 250;
            _yesText.Location = new Point(25, 30);
            _noText.Location = new Point(25, 30);
        }

        /// <summary>
        /// Pausing during sentence writing disables and hides the text areas; in every other state
        /// they are left as they are.
        /// </summary>
        private void HideTextAreasOnPause(object sender, EventArgs e)
        {
            if (StateManager.State == WriteSentenceState)
            {
                foreach (var userInput in _userInputs)
                {
                    userInput.Disable();
                    userInput.Visible = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the pause handler: the text areas come back only when the activity resumes in
        /// WriteSentenceState.
        /// </summary>
        private void ShowTextAreasOnResume(object sender, EventArgs e)
        {
            if (StateManager.State == WriteSentenceState)
            {
                foreach (var userInput in _userInputs)
                {
                    userInput.Enable();
                    userInput.Visible = true;
                }
            }
        }

        // for some of the longer text in sprites, make the font size smaller if necessary
        private bool DetermineIfTextNeedsResize(bool isSentence, List<IText> theTextList)
        {
            // Returns true if any of the first four texts is longer than the limit: 70 characters
            // for quiz answers, 12 for single words. Only indexes 0 to 3 are read, so the list
            // needs at least four items; "extraordinary", at 13 characters, would trigger it.
            var resize = false;
            var maxCharacterCount = isSentence ? 70 : 12;
            for (var i = 0; i < 4; i++)
            {
                if (theTextList[i].GetText().Length > maxCharacterCount)
                {
                    resize = true;
                    break;
                }
            }
            return resize;
        }

        /// <summary>
        /// Dispose of data
        /// </summary>
        public override void LetsGo()
        {
            // Detaches every handler the class attached, checking each sender for null because a
            // state may never have created it, then disposes the reused animations before the base
            // class runs.
            PauseManager.Paused -= HideTextAreasOnPause;
            PauseManager.Resumed -= ShowTextAreasOnResume;
            if (_bottleRectangleSprite != null)
            {
                _bottleRectangleSprite.Pressed -= BottleClicked;
            }
            if (_yesBoxRectangleSprite != null)
            {
                _yesBoxRectangleSprite.Pressed -= YesClicked;
            }
            if (_noBoxRectangleSprite != null)
            {
                _noBoxRectangleSprite.Pressed -= NoClicked;
            }
            if (_sentenceText != null)
            {
                _sentenceText.ChoicePressed -= WordClicked;
            }
            if (_instructionsButtonGraphic != null)
            {
                _instructionsButtonGraphic.PressBegan -= HandleInstructionButtonPress;
                _instructionsButtonGraphic.PressEnded -= HandleInstructionButtonRelease;
            }
            if (_useCheckBoxSprite != null) {
                _useCheckBoxSprite.Pressed -= ChangeCheckVisibility;
            }
            if (_spellCheckBoxSprite != null) {
                _spellCheckBoxSprite.Pressed -= ChangeCheckVisibility;
            }
            if (_sayCheckBoxSprite != null) {
                _sayCheckBoxSprite.Pressed -= ChangeCheckVisibility;
            }
            if (_yesButtonGraphic != null)
            {
                _yesButtonGraphic.Pressed -= HandleYesButtonPress;
            }
            if (_noButtonGraphic != null)
            {
                _noButtonGraphic.Pressed -= HandleNoButtonPress;
            }
            if (_checkMarkButtonGraphic != null) {
                _checkMarkButtonGraphic.PressBegan -= HighlightCheckButton;
                _checkMarkButtonGraphic.PressEnded -= CheckButtonPress;
            }
            if (_multipleChoice != null)
            {
                _multipleChoice.AnswerSelected -= MultipleChoiceSelected;
            }

            _waveAnimation?.Dispose();
            _clappingAnimation?.Dispose();
            _yesNoCrabInAnimation?.Dispose();
            _yesNoCrabOutAnimation?.Dispose();
            // Both sign-crab animations are first created in the same step of Animation, so one
            // null check covers both.
            if (_screenInCrabAnimation != null)
            {
                _screenInCrabAnimation.Dispose();
                _screenOutCrabAnimation.Dispose();
            }

            base.LetsGo();
        }

        /// <summary>
        /// Rebuilds both score maps from _persistentData for all four words, so results restored in
        /// Intro count alongside this session's. Gloss passes only on "true" in any case;
        /// self-report becomes {level, 2}, with an empty or unparsable level counted as 0, so
        /// "False" and "1" give false and {1, 2}.
        /// </summary>
        private void SubmitScores()
        {
            for (var i = 0; i < 4; i++)
            {
                var glossQName = _data.QuestionData[i].SkillNames[0].Trim();
                var selfReportQName = _data.QuestionData[i].SkillNames[1].Trim();

                if (string.Equals(_persistentData[glossQName], "true", StringComparison.OrdinalIgnoreCase))
                {
                    _glossScoring[glossQName] = true;
                }
                else
                {
                    _glossScoring[glossQName] = false;
                }

                short value;
                if (!short.TryParse(_persistentData[selfReportQName], out value))
                {
                    value = 0;
                }
                _selfReportScoring[selfReportQName] = new short[] { value, 2 };
            }

            var nilKeyValPairs = new Dictionary<string, string>
            {
                [_currentWordKey] = String.Empty,
                [_currentSentenceKey] = String.Empty,
                [_correctWordsKey] = String.Empty
            };

            // The three progress keys are saved as empty strings before the scores go out.
            SetSavedData(nilKeyValPairs);
            SetMasteryScoresData(_glossScoring);
            SetPercentageScoresData(_selfReportScoring);
        }

        /// <summary>
        /// Clears per-word state: the sentence-form audio, so the next word uses _wordAudio unless
        /// it loads its own, and the quiz flag, so ReadWord and Quiz2 treat the next word as
        /// untested.
        /// </summary>
        private void ResetValues()
        {
            _wordInSentenceAudio = null;
            _quiz1Taken = false;
        }
    }
}
