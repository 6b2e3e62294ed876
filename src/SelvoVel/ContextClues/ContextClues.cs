/*
 * Runs a context-clue vocabulary activity as a state machine. Each [State] method is called once
 * per interaction and switches on StateManager.Interaction; WaitFor and WaitForAudio hold an
 * interaction until its media ends, and any interaction with no case falls to RepeatInteraction,
 * so the state waits there until an event handler jumps it forward. First-time players see a title
 * video, an intro video, a shark example where they drag a magnifying glass over clue words, and
 * one or two strategy examples, all driven by _exampleData. After a transition video, _questionNum
 * is reset and indexes _data.Questions through the new-question, correct and incorrect states
 * until the outro submits the per-strategy scores. The _answerTexts slots, _articleText and
 * _questionNum are shared by every state, and the handlers for glass collisions, answer presses
 * and the move-on button re-enter states at chosen interactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ContextClues {
    [ProductFeature(Product.Fluency)]
    [ActivityVisibility(ReleaseLevel.In_HouseDevelopment, ReleaseVisibility.Invisible)]
    public class ContextClues : Activity {
        /// <summary>
        /// State ids used both in the [State] attributes and in StateManager.GoToState calls made
        /// by the handlers and OnMoveOnButton.
        /// </summary>
        protected const int STATE_TITLE = 1;
        protected const int STATE_SHARKEXAMPLE = 2;
        protected const int STATE_STRATEGIES = 3;
        protected const int STATE_TRANSITION = 4;
        protected const int STATE_NEWQUESTION = 5;
        protected const int STATE_CORRECT = 6;
        protected const int STATE_INCORRECT = 7;
        protected const int STATE_OUTRO = 8;
        /// <summary>
        /// Interaction numbers that only the glass-collision and example-answer handlers jump to.
        /// They sit above the sequential case numbers, so the normal advance never reaches them and
        /// the state repeats its last waiting interaction until the handler fires.
        /// </summary>
        private const int CLUE_1_FOUND = 100;
        private const int CLUE_2_FOUND = 200;
        private const int CLUE_3_FOUND = 300;
        private const int EXAMPLE_ANSWER = 400;

        /// <summary>
        /// Draw order from back to front: board, article background, page elements, magnifying
        /// glass, then full-screen video on top.
        /// </summary>
        private const int Z_BOARD = 10;
        private const int Z_BG = 20;
        private const int Z_ELEMENT = 30;
        private const int Z_GLASS = 40;
        private const int Z_VIDEO = 50;

        private const int EXAMPLE_FONTSIZE = 30;
        private const int ARTICLE_FONTSIZE = 26;

        /// <summary>
        /// Article backgrounds articleBg1 to articleBg3 are cycled through, one per question, by
        /// taking the question index modulo this count.
        /// </summary>
        private const int NUM_BOARDS = 3;
        /// <summary>
        /// Number of answer text slots and choice buttons. SetAnswers writes one slot per answer,
        /// so a question's Definition plus its Distractors has to fit in this many slots.
        /// </summary>
        private const int NUM_ANSWERS = 4;

        /// <summary>
        /// WORD_COLOR marks the target word and selected answers, and CLUE_COLOR marks clue
        /// phrases. _articleText switches between the two before each HighlightText call.
        /// </summary>
        private readonly Color WORD_COLOR = Colors.Orange;
        private readonly Color CLUE_COLOR = Colors.DarkCyan;

        /// <summary>
        /// Creates highlighters that follow an AudioSequence across _articleText while it plays.
        /// </summary>
        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        private readonly ContextCluesDataProvider _dynamicDataProvider;

        /// <summary>
        /// _data holds the scored questions of the current DataSet. _exampleData is loaded only on
        /// the first-time path: its Questions[0] is the shark example, and Questions[1] and [2] are
        /// the strategy examples.
        /// </summary>
        private ContextCluesDatasetData _data, _exampleData;
        private IVideo _video;
        private ISpriteAssetManager<IGraphic> _graphics;
        private IAudioAssetManager _audio;
        private IText _articleText, _questionText;
        /// <summary>
        /// Answer slots created once in the title state and reused by the strategy examples and
        /// every scored question.
        /// </summary>
        private List<IText> _answerTexts;
        /// <summary>
        /// Draggable magnifying glass. Its targets are thin rectangles built by AddTargets under
        /// the words of a clue, and touching one raises OnCollisionWithTarget.
        /// </summary>
        private CollidableSprite _glass;
        /// <summary>
        /// Translucent yellow box behind the article text. _blinkTimer toggles it while a glass
        /// instruction plays, and the audio-stopped handler hides it again.
        /// </summary>
        private IRectangleSprite _articleBg;
        private IActivityTimer _blinkTimer;
        /// <summary>
        /// _syncHi highlights _articleText in step with _syncSeq. The pair is rebuilt for each
        /// example passage, and for each question at grade 2.
        /// </summary>
        private IAudioSyncHighlighter _syncHi;
        private AudioSequence _syncSeq;
        /// <summary>
        /// Per-strategy score records keyed by GetScoreName, filled by ScoreQuestion and submitted
        /// by ScoreData in the outro.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _scoreResponses;

        /// <summary>
        /// Index into the current example question's ContextClues. It selects which clue the
        /// collision handler highlights and which interaction it jumps to.
        /// </summary>
        private int _clueNum;
        private bool _isAssessment, _isFirsttime;
        private int _gradeLvl;
        /// <summary>
        /// Set by Answer_Pressed and read by the check, correct and incorrect paths. Both are
        /// cleared at the start of each question, and the incorrect state clears _clickedBtn again.
        /// </summary>
        private IText _clickedAnswer;
        private IGraphic _clickedBtn;

        /// <summary>
        /// _answerToRead counts the grade 2 read-aloud loop. _questionNum indexes _exampleData
        /// during the examples and _data from the transition on. _incorrectNum counts wrong checks
        /// on the current question.
        /// </summary>
        private int _answerToRead, _questionNum, _incorrectNum;

        public ContextClues(ActivityDependencies dependencies, IAudioSyncHighlighterFactory audioSyncHighlighterFactory) : base(dependencies) {
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;
            _dynamicDataProvider = new ContextCluesDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Returns the score record for the current question's strategy and creates a 0/0 record
        /// the first time that strategy appears. For example, the first Comparison question adds
        /// "context_strategies_comparison" with NumCorrect 0 and NumPossible 0.
        /// </summary>
        private ActivityPercentageData PercentageData {
            get {
                var strategyName = GetScoreName(_data.Questions[_questionNum].Strategy);
                if (!_scoreResponses.ContainsKey(strategyName)) _scoreResponses[strategyName] = new ActivityPercentageData { NumCorrect = 0, NumPossible = 0 };
                return _scoreResponses[strategyName];
            }
        }

        /// <summary>
        /// Hint level for the incorrect state. An assessment skips the first level. Non-assessment:
        /// first wrong gives 1 (strategy hint), second gives 2 (clue highlight), third gives 3
        /// (answer reveal). Assessment: first wrong already gives 2.
        /// </summary>
        private int FeedbackNum { get { return _isAssessment ? _incorrectNum + 1 : _incorrectNum; } }
        private ContextCluesQuestionData CurrQuestion { get { return _data.Questions[_questionNum]; } }

        /// <summary>
        /// Loads the dataset and the asset managers before any state runs; State1_Intro reads _data
        /// in its first interaction.
        /// </summary>
        protected override void Init() {
            _data = _dynamicDataProvider.GetDatasetData(DataSet);
            _graphics = Factory.AssetManagerFactory.CreateSpriteManager<IGraphic>(MediaSet);
            _audio = Factory.AssetManagerFactory.CreateAudioManager(MediaSet);
            _answerTexts = new List<IText>();
            _scoreResponses = new Dictionary<string, ActivityPercentageData>();
        }

        /// <summary>
        /// Protected read-only views of private fields for derived classes.
        /// </summary>
        protected ContextCluesDatasetData Test_data { get { return _data; } }
        protected ContextCluesDatasetData Test_exampleData { get { return _exampleData; } }
        protected ContextCluesQuestionData Test_CurrQuestion { get { return _data.Questions[_questionNum]; } }
        protected CollidableSprite Test_glass { get { return _glass; } }
        protected ISpriteAssetManager<IGraphic> Test_graphics { get { return _graphics; } }
        protected bool Test_isFirsttime { get { return _isFirsttime; } }
        protected bool Test_isAssessment { get { return _isAssessment; } }
        protected List<IText> Test_answerTexts { get { return _answerTexts; } }
        protected IText Test_clickedAnswer { get { return _clickedAnswer; } }
        protected int Test_questionNum { get { return _questionNum; } }
        protected IText Test_articleText { get { return _articleText; } }
        protected IText Test_questionText { get { return _questionText; } }
        protected Dictionary<string, ActivityPercentageData> Test_scoreResponses { get { return _scoreResponses; } }

        [State(STATE_TITLE)]
        public void State1_Intro() {
            switch(StateManager.Interaction) {
                case 0:
                    // The examples are shown when the player has never run the activity or when
                    // the dataset marks the first set in a grade.
                    _isFirsttime = IsFirstTimeEver || _data.FirstInGrade;
                    _isAssessment = _data.Assessment;
                    _gradeLvl = _data.Grade;

                    _video = InitializeVideo("titleVid");

                    _graphics.Add("boardBg");
                    _graphics.Add("articleBg1");
                    _graphics.Add("articleBg2");
                    _graphics.Add("questionBox");

                    _audio.Add("instruct_moveon", true);

                    _articleText = InitializeText("", EXAMPLE_FONTSIZE);
                    // The four answer slots are created only here, at 24 pt. Later states only
                    // re-text and move them.
                    for(int i = 0; i < NUM_ANSWERS; i++) _answerTexts.Add(InitializeText("", 24));
                break;
                case 1:
                    _video.Location = Point.Origin;
                    _video.ZIndex = Z_VIDEO;
                    _video.Visible = true;
                break;
                case 2:
                    StateManager.WaitFor(_video.Play());
                break;
                case 3:
                    _video.Dispose();
                break;
                case 4:
                    // On the non-first-time path no new video is made here; case 5 leaves for the
                    // transition, which creates its own video.
                    if(_isFirsttime) _video = InitializeVideo("nickintroVid");
                break;
                case 5:
                    if(!_isFirsttime) {
                        StateManager.GoToState(STATE_TRANSITION);
                    }
                    else {
                        _video.Location = Point.Origin;
                        _video.ZIndex = Z_VIDEO;
                        _video.Visible = true;
                    }
                break;
                case 6:
                    // Example passages are chosen by grade and are needed as soon as the shark
                    // state starts.
                    _exampleData = _dynamicDataProvider.GetExampleData(_data.Grade);
                    StateManager.WaitFor(_video.Play());
                break;
                case 7:
                    _video.Dispose();
                    StateManager.GoToState(STATE_SHARKEXAMPLE);
                break;
                // Any interaction without a case repeats here until a wait finishes or a handler
                // moves the state.
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_SHARKEXAMPLE)]
        public void State2_Shark() {
            switch(StateManager.Interaction) {
                case 0:
                    _video.Dispose();

                    // Loads instruct1 to instruct8. The strategies state disposes all of them
                    // except instruct4, which it plays again.
                    for(int i = 1; i <= 8; i++) _audio.Add(String.Format("instruct{0}", i), true);

                    _graphics.Add("sharkImg");
                    _glass = new CollidableSprite(InitializeGraphic("glass"), 75, 30, 115, 115);

                    // Questions[0] of the example data is the shark passage.
                    _articleText.SetText(_exampleData.Questions[0].Passage);
                break;
                case 1:
                    _graphics["boardBg"].Location = Point.Origin;
                    _graphics["boardBg"].Resize(800, 600);
                    _graphics["boardBg"].ZIndex = Z_BOARD;
                    _graphics["boardBg"].Visible = true;

                    _graphics["articleBg1"].Location = Point.Origin;
                    _graphics["articleBg1"].Resize(800, 600);
                    _graphics["articleBg1"].ZIndex = Z_BG;
                    _graphics["articleBg1"].Visible = true;

                    _graphics["sharkImg"].Location = new Point(145, 115);
                    _graphics["sharkImg"].ZIndex = Z_ELEMENT;
                    _graphics["sharkImg"].Visible = true;

                    _articleText.Location = new Point(105, 415);
                    _articleText.Width = 600;
                    _articleText.ZIndex = Z_ELEMENT;
                    _articleText.Visible = true;

                    // The blink box copies the text's current bounds, shifted 5 px left, and stays
                    // hidden until the blink timer toggles it.
                    _articleBg = Factory.RectangleFactory.Create(new Rect(_articleText.X - 5, _articleText.Y, _articleText.Width, _articleText.Height));
                    // Yellow with alpha 100, so the article stays readable through it.
                    _articleBg.SetColor(new Color(255, 255, 0, 100));
                    _articleBg.ZIndex = _articleText.ZIndex - 1;
                    _articleBg.Visible = false;

                    // The glass starts off-screen at x -240; case 6 slides it in.
                    _glass.Location = new Point(-240, 250);
                    _glass.ZIndex = Z_GLASS;
                    // Subscribed only once; CleanupExampleStates removes it after the examples.
                    _glass.OnCollisionWithTarget += Glass_OnCollisionWithTarget;
                break;
                case 2:
                    WaitForAudio(_audio, "instruct1");
                break;
                case 3:
                    _articleText.SetHighlightColor(WORD_COLOR);
                    _articleText.HighlightText(_exampleData.Questions[0].TargetWord, 1, false, true, true, 0);
                    WaitForAudio(_audio, "instruct2");
                break;
                case 4:
                    // instruct5 is the narration the highlighter follows over the article. It
                    // plays in case 5, after instruct3 and instruct4 have finished.
                    _syncSeq = new AudioSequence(_audio["instruct5"]);
                    _syncHi = _audioSyncHighlighterFactory.Create(_syncSeq, _articleText);
                    WaitForAudio(_audio, "instruct3", "instruct4");
                break;
                case 5:
                    WaitForAudio(_syncSeq);
                    // The blink timer is created here but started only by
                    // AudioManager_AudioStarted for instruct6 or a stratInstruct clip.
                    // CLUE_3_FOUND (300) is passed as its first argument.
                    _blinkTimer = InitializeActivityTimer(CLUE_3_FOUND, BlinkTimerHandler, true);
                break;
                case 6:
                    // After the narration highlighter is disposed, the target word is highlighted
                    // again in WORD_COLOR.
                    _syncHi.Dispose();

                    _articleText.HighlightText(_exampleData.Questions[0].TargetWord, 1, false, true, true, 0);

                    WaitForInstruction(_audio, "instruct6");
                    // The glass slides in to (-7, 320) over 2 seconds while instruct6 plays and
                    // the blink box flashes.
                    StateManager.WaitFor(_glass.SlideTo(new Point(-7, 320), 2000));

                    // Every clue of the shark passage becomes a target. _clueNum is 0 in this
                    // state, though, so whichever target is touched, the collision handler
                    // highlights ContextClues[0].
                    foreach(var clue in _exampleData.Questions[0].ContextClues) AddTargets(clue);
                break;
                case 7:
                    _clueNum = 0;
                    _glass.EnableCollision();
                    _glass.EnableDragging();
                    EnableUserInput();
                break;
                // Reached only from Glass_OnCollisionWithTarget. Until then interaction 8 repeats
                // through the default case.
                case CLUE_1_FOUND:
                    StateManager.GoToInteraction(10);
                break;
                case 10:
                    // A 1 second pause lets the child see the highlighted clue before the glass
                    // leaves.
                    StateManager.WaitFor(Delay(1000));
                break;
                case 11:
                    DisableUserInput();
                    WaitForAudio(_audio, "instruct7", "instruct8");
                    // The glass slides off to the right while instruct7 and instruct8 play.
                    StateManager.WaitFor(_glass.SlideTo(new Point(640, 315), 1000));
                break;
                case 12:
                    StateManager.GoToState(STATE_STRATEGIES);
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_STRATEGIES)]
        public void State3_Strategies() {
            switch(StateManager.Interaction) {
                case 0:
                    // 1 selects the first strategy example in _exampleData; interaction 40 raises
                    // it to 2.
                    _questionNum = 1;

                    _graphics["sharkImg"].Dispose();
                    _graphics["articleBg1"].Visible = false;

                    _audio.Add("instruct9", true);
                    _audio.Add("instruct10", true);

                    _questionText = InitializeText("", EXAMPLE_FONTSIZE);
                    _articleText.Visible = false;

                    //first strat example
                    _audio.Add("stratEx1", String.Format("stratEx_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    _audio.Add("stratPrompt1", String.Format("stratPrompt_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    _audio.Add("strategy1", String.Format("strategy_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    _audio.Add("stratInstruct1a", String.Format("stratInstructA_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    _audio.Add("stratClue1a", String.Format("stratClueA_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    // Audio for a second clue is loaded only when the example has more than one
                    // clue; interaction 12 checks the same count.
                    if(_exampleData.Questions[1].ContextClues.Count > 1) {
                        _audio.Add("stratInstruct1b", String.Format("stratInstructB_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                        _audio.Add("stratClue1b", String.Format("stratClueB_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    }
                    // Spoken question audio is loaded only for grades below 4, matching the check
                    // in interaction 22.
                    if(_gradeLvl < 4) {
                        _audio.Add("stratQuestion1a", String.Format("stratQuestionA_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                        _audio.Add("stratQuestion1b", String.Format("stratQuestionB_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    }
                    _audio.Add("stratAnswer1", String.Format("stratAnswer_{0}", _exampleData.Questions[1].Strategy), AudioType.Instruction, null, true);
                    _graphics.Add("articleImg1", String.Format("articleImg_{0}", _exampleData.Questions[1].Strategy), null, null, false);

                    // instruct4 is kept because interaction 4 plays it again after instruct9.
                    for(int i = 1; i <= 8; i++) {
                        if(i == 4) continue;
                        _audio["instruct" + i].Dispose();
                    }

                    //second strat example, grade 4 and above
                    if(_gradeLvl > 3) {
                        _audio.Add("stratEx2", String.Format("stratEx_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        _audio.Add("stratPrompt2", String.Format("stratPrompt_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        _audio.Add("strategy2", String.Format("strategy_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        _audio.Add("stratInstruct2a", String.Format("stratInstructA_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        _audio.Add("stratClue2a", String.Format("stratClueA_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        if(_exampleData.Questions[2].ContextClues.Count > 1) {
                            _audio.Add("stratInstruct2b", String.Format("stratInstructB_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                            _audio.Add("stratClue2b", String.Format("stratClueB_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        }
                        _audio.Add("stratAnswer2", String.Format("stratAnswer_{0}", _exampleData.Questions[2].Strategy), AudioType.Instruction, null, true);
                        _graphics.Add("articleImg2", String.Format("articleImg_{0}", _exampleData.Questions[2].Strategy), null, null, false);
                    }
                break;
                case 1:
                    _graphics["articleBg2"].Location = Point.Origin;
                    _graphics["articleBg2"].Resize(800, 600);
                    _graphics["articleBg2"].ZIndex = Z_BG;
                    _graphics["articleBg2"].Visible = true;

                    _graphics["articleImg1"].Location = new Point(65, 115);
                    _graphics["articleImg1"].ZIndex = Z_ELEMENT;
                    _graphics["articleImg1"].Visible = true;
                    if(_gradeLvl > 3) {
                        _graphics["articleImg2"].Location = new Point(65, 115);
                        _graphics["articleImg2"].ZIndex = Z_ELEMENT;
                        _graphics["articleImg2"].Visible = false;
                    }

                    // The question box is centred horizontally at y 650, below the 600 px screen.
                    // Interaction 22 slides it up 250 px to y 400.
                    _graphics["questionBox"].Location = new Point(400 - _graphics["questionBox"].Width / 2, 650);
                    _graphics["questionBox"].ZIndex = Z_ELEMENT;
                    _graphics["questionBox"].Visible = true;

                    // The article moves to the right half at the smaller article font, next to the
                    // strategy picture.
                    _articleText.FontSize = ARTICLE_FONTSIZE;
                    _articleText.Location = new Point(410, 110);
                    _articleText.Width = 350;

                    _glass.ZIndex = Z_GLASS;
                    _glass.DisableDragging();

                    _questionText.ZIndex = Z_ELEMENT;
                    _questionText.Visible = true;
                break;
                case 2:
                    // Re-entry point of the example loop. _questionNum is 1 on the first pass and
                    // 2 on the second.
                    _articleText.SetText(_exampleData.Questions[_questionNum].Passage);
                    _articleText.Visible = true;

                    _articleBg.Location = _articleText.Location - new Point(5, 0);
                    _articleBg.Width = _articleText.Width + 5;
                    _articleBg.Height = _articleText.Height;
                    _articleBg.ZIndex = _articleText.ZIndex - 1;

                    // The glass is parked just past the right edge (x 805), 50 px below the
                    // passage.
                    _glass.Location = new Point(805, _articleText.Y + _articleText.Height + 50);

                    SetExampleAnswers();
                break;
                case 3:
                    foreach(var t in _answerTexts) {
                        var answerText = t;
                        answerText.Unhighlight();
                        answerText.ZIndex = _graphics["questionBox"].ZIndex + 1;
                        answerText.Visible = true;
                        // The press handler is attached only on the first pass, so the second pass
                        // does not add a second subscription to the same slots.
                        if(_questionNum == 1) answerText.Pressed += ExampleAnswer_Pressed;
                        answerText.SetHighlightColor(WORD_COLOR);
                    }

                    // Builds the key "stratEx1" or "stratEx2" from _questionNum.
                    _syncSeq = new AudioSequence(_audio["stratEx" + _questionNum]);
                    _syncHi = _audioSyncHighlighterFactory.Create(_syncSeq, _articleText);

                    _articleText.SetHighlightColor(WORD_COLOR);
                break;
                case 4:
                    WaitForAudio(_audio, "instruct9", "instruct4");
                break;
                case 5:
                    WaitForAudio(_syncSeq);
                break;
                case 6:
                    _syncHi.Dispose();
                    _articleText.HighlightText(_exampleData.Questions[_questionNum].TargetWord, 1, false, true, true, 0);
                    WaitForAudio(_audio, "stratPrompt" + _questionNum, "strategy" + _questionNum);
                break;
                case 7:
                    // The audio handlers treat any stratInstruct clip as instruct_glass, so this
                    // clip starts the blink timer.
                    WaitForInstruction(_audio, "stratInstruct" + _questionNum + "a");
                    StateManager.WaitFor(_glass.SlideTo(new Point(600, _articleText.Y + _articleText.Height - 25), 2000));
                    // Removes the shark targets. Only the words of the first clue are targets at
                    // this step.
                    _glass.ClearTargets();
                    AddTargets(_exampleData.Questions[_questionNum].ContextClues[0]);
                break;
                case 8:
                    _clueNum = 0;
                    _glass.EnableCollision();
                    _glass.EnableDragging();
                    EnableUserInput();
                break;
                // Reached from the collision handler while _clueNum is 0.
                case CLUE_2_FOUND:
                    StateManager.GoToInteraction(10);
                break;
                case 10:
                    StateManager.WaitFor(Delay(1000));
                break;
                case 11:
                    DisableUserInput();
                    WaitForAudio(_audio, "stratClue" + _questionNum + "a");
                    StateManager.WaitFor(_glass.SlideTo(new Point(600, _articleText.Y + _articleText.Height - 25), 2000));
                break;
                case 12:
                    // Lays out the answer row off-screen at y 740, ready to slide up with the
                    // question box.
                    PlaceExampleAnswers();
                    if(_exampleData.Questions[_questionNum].ContextClues.Count > 1) {
                        WaitForInstruction(_audio, "stratInstruct" + _questionNum + "b");
                        AddTargets(_exampleData.Questions[_questionNum].ContextClues[1]);
                    }
                    else {
                        // A one-clue example skips the second glass search and goes straight to
                        // the question.
                        StateManager.GoToInteraction(22);
                    }
                break;
                case 13:
                    // _clueNum 1 makes the next collision highlight the second clue and jump to
                    // CLUE_3_FOUND.
                    _clueNum++;
                    _glass.EnableCollision();
                    _glass.EnableDragging();
                    EnableUserInput();
                break;
                case CLUE_3_FOUND:
                    StateManager.GoToInteraction(20);
                break;
                case 20:
                    StateManager.WaitFor(Delay(1000));
                break;
                case 21:
                    DisableUserInput();
                    WaitForAudio(_audio, "stratClue" + _questionNum + "b");
                    StateManager.WaitFor(_glass.SlideTo(new Point(600, _articleText.Y + _articleText.Height - 25), 2000));
                break;
                case 22:
                    _glass.DisableCollision();
                    _glass.DisableDragging();

                    StateManager.WaitFor(_glass.SlideTo(new Point(-240, 300), 2000));

                    // Moving up 250 px brings the box from 650 to 400, the question from 690 to
                    // 440, and the answers from 740 to 490.
                    var moveUp = new Point(0, -250);
                    StateManager.WaitFor(_graphics["questionBox"].SlideTo(_graphics["questionBox"].Location + moveUp, 1000));
                    StateManager.WaitFor(_questionText.SlideTo(_questionText.Location + moveUp, 1000));
                    foreach(var answerText in _answerTexts) StateManager.WaitFor(answerText.SlideTo(answerText.Location + moveUp, 1000));

                    if(_gradeLvl < 4) WaitForAudio(_audio, "stratQuestion" + _questionNum + "a", "stratQuestion" + _questionNum + "b");
                break;
                case 23:
                    WaitForInstruction(_audio, "instruct10");
                    // Slots that SetExampleAnswers left blank stay disabled.
                    foreach(var answerText in _answerTexts.Where(t => t.GetText() != "")) answerText.Enable();
                    EnableUserInput();
                break;
                // Reached from ExampleAnswer_Pressed. Any choice is accepted; the correct answer
                // is then revealed and nothing is scored.
                case EXAMPLE_ANSWER:
                    StateManager.GoToInteraction(30);
                break;
                case 30:
                    DisableUserInput();
                    WaitForAudio(_audio, "stratAnswer" + _questionNum);
                break;
                case 31:
                    foreach(var answerText in _answerTexts) {
                        answerText.Disable();
                        // The correct slot is found by matching its text to the example
                        // Definition.
                        if(answerText.GetText() == _exampleData.Questions[_questionNum].Definition) answerText.Highlight();
                        else answerText.Unhighlight();
                    }
                    StateManager.WaitFor(Delay(500));
                break;
                case 32:
                    // Below grade 4 the examples end after one; from grade 4 they end after the
                    // second. The move-on button then leads to the transition.
                    if(_gradeLvl < 4 || _questionNum > 1) {
                        MoveOnSequence();
                    }
                    else {
                        StateManager.GoToInteraction(40);
                    }
                break;
                case 40:
                    // Sliding everything down 250 px returns it off-screen so the second example
                    // can be laid out again.
                    var moveDown = new Point(0, 250);
                    StateManager.WaitFor(_graphics["questionBox"].SlideTo(_graphics["questionBox"].Location + moveDown, 1000));
                    StateManager.WaitFor(_questionText.SlideTo(_questionText.Location + moveDown, 1000));
                    foreach(var answerText in _answerTexts) StateManager.WaitFor(answerText.SlideTo(answerText.Location + moveDown, 1000));

                    _graphics["articleImg1"].Visible = false;
                    _graphics["articleImg2"].Visible = true;
                    _questionNum++;
                break;
                case 41:
                    // With _questionNum now 2, the loop restarts from interaction 2.
                    StateManager.GoToInteraction(2);
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_TRANSITION)]
        public void State4_Transition() {
            switch(StateManager.Interaction) {
                case 0:
                    foreach(var answerText in _answerTexts) answerText.Unhighlight();

                    // Assessment wins over first time, and first time wins over the reminder
                    // video.
                    if(_isAssessment) _video = InitializeVideo("assessVid");
                    else if(_isFirsttime) _video = InitializeVideo("transVid");
                    else _video = InitializeVideo("remindVid");
                break;
                case 1:
                    _video.Location = Point.Origin;
                    _video.ZIndex = Z_VIDEO;
                    _video.Visible = true;
                break;
                case 2:
                    // The example sprites and handlers exist only when the examples ran.
                    if(_isFirsttime) CleanupExampleStates();
                    StateManager.WaitFor(_video.Play());
                break;
                case 3:
                    // From here _questionNum indexes _data.Questions instead of the examples.
                    _questionNum = 0;
                    MoveOnSequence();
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_NEWQUESTION)]
        public void State5_NewQuestion() {
            switch(StateManager.Interaction) {
                case 0:
                    // The first question does the one-time layout; later questions reuse it.
                    if(_questionNum == 0) {
                        _articleText.Location = new Point(120, 105);
                        _articleText.Width = 560;
                        _articleText.ZIndex = Z_ELEMENT;
                        _articleText.Visible = true;
                        _articleText.FontSize = ARTICLE_FONTSIZE;

                        // Only grade 2 can tap the passage to replay its narration; the outro
                        // removes this handler under the same grade check.
                        if(_gradeLvl == 2) _articleText.Pressed += _articleText_Pressed;

                        _audio.Add("instruct11", true);
                        _audio.Add("instruct12", true);
                        _audio.Add("instruct18", true);
                        if(_gradeLvl == 2) _audio.Add("instruct19", true);

                        _graphics.Add("choiceBtn1");
                        _graphics.Add("choiceBtn2");
                        _graphics.Add("choiceBtn3");
                        _graphics.Add("choiceBtn4");
                        _graphics.Add("check_btn");
                        // Only articleBg3 is added; articleBg1 and articleBg2 were loaded in the
                        // title state.
                        for(int i = 3; i <= 3; i++) _graphics.Add("articleBg" + i);

                        foreach(var t in _answerTexts) {
                            var answerText = t;
                            answerText.Visible = true;
                            answerText.ZIndex = Z_ELEMENT;
                            answerText.SetHighlightColor(WORD_COLOR);
                        }
                    }

                    // Every slot is reset each question, undoing the graying and disabling left by
                    // wrong answers on the previous question.
                    for(int i = 0; i < _answerTexts.Count; i++) {
                        var answerText = _answerTexts[i];
                        answerText.Ungray();
                        answerText.Unhighlight();
                        answerText.Enable();
                        _graphics["choiceBtn" + (i + 1)].Enable();
                    }

                    _clickedAnswer = null;
                    _clickedBtn = null;

                    // Per-question clips are numbered from 1, so question index 0 uses "target1"
                    // and the second distractor of that question is "distractor1_2".
                    if(_gradeLvl < 4) _audio.Add("target" + (_questionNum + 1), true);
                    if(_gradeLvl == 2) {
                        _audio.Add("passage" + (_questionNum + 1), true);
                        _audio.Add("definition" + (_questionNum + 1), true);
                        for(int i = 0; i < CurrQuestion.Distractors.Count; i++) _audio.Add("distractor" + (_questionNum + 1) + "_" + (i + 1), true);
                    }
                break;
                case 1:
                    for(int i = 1; i <= 3; i++) {
                        _graphics["articleBg" + i].Location = Point.Origin;
                        _graphics["articleBg" + i].Resize(800, 600);
                        _graphics["articleBg" + i].ZIndex = Z_BG;
                        _graphics["articleBg" + i].Visible = false;
                    }

                    // Without the examples, the board was never placed, so it is placed here.
                    if(!_isFirsttime) {
                        _graphics["boardBg"].Location = Point.Origin;
                        _graphics["boardBg"].Resize(800, 600);
                        _graphics["boardBg"].ZIndex = Z_BOARD;
                        _graphics["boardBg"].Visible = true;
                    }

                    if(_questionNum == 0) {
                        for(int i = 0; i < _answerTexts.Count; i++) {
                            var btn = _graphics["choiceBtn" + (i + 1)];
                            // Buttons are stacked every 45 px from y 325: 325, 370, 415 and 460.
                            btn.Location = new Point(80, 325 + i * 45);
                            btn.ZIndex = Z_ELEMENT;
                            btn.Visible = true;
                            // The slot index stored here is how Answer_Pressed finds the text that
                            // belongs to the pressed button.
                            btn.Vars["btn"] = i;
                            btn.Pressed += Answer_Pressed;
                            btn.Enable();

                            _answerTexts[i].Location = btn.Location + new Point(60, 6.5);
                            _answerTexts[i].ZIndex = btn.ZIndex + 1;
                            _answerTexts[i].PassthroughEvents = true;
                            _answerTexts[i].Enable();
                        }

                        // The check button is centred at y 500 and stays grayed and disabled until
                        // an answer is picked.
                        _graphics["check_btn"].Location = new Point(400 - _graphics["check_btn"].Width / 2, 500);
                        _graphics["check_btn"].ZIndex = Z_ELEMENT;
                        _graphics["check_btn"].Visible = true;
                        _graphics["check_btn"].Gray();
                        _graphics["check_btn"].Disable();
                        _graphics["check_btn"].Pressed += CheckBtn_Pressed;
                    }
                break;
                case 2:
                    // Disposes whichever video is still alive, usually the transition video on the
                    // first question.
                    if(!_video.IsDisposed) _video.Dispose();

                    _incorrectNum = 0;

                    // Boards cycle with the question index. At index 4, for example, articleBg1
                    // (from (3 % 3) + 1) is hidden and articleBg2 (from (4 % 3) + 1) is shown.
                    if(_questionNum > 0) _graphics["articleBg" + ((_questionNum - 1) % NUM_BOARDS + 1)].Visible = false;
                    _graphics["articleBg" + (_questionNum % NUM_BOARDS + 1)].Visible = true;

                    _articleText.SetText(CurrQuestion.Passage);

                    SetAnswers();

                    _articleText.SetHighlightColor(WORD_COLOR);

                    if(_gradeLvl == 2) {
                        // The old handler is removed before the old highlighter is disposed, so it
                        // cannot fire for the new question.
                        if(_syncHi != null) { 
                            _syncHi.Stopped -= _syncSeq_Stopped;
                            _syncHi.Dispose();
                        }
                        _syncSeq = new AudioSequence(_audio["passage" + (_questionNum + 1)]);
                        _syncHi = _audioSyncHighlighterFactory.Create(_syncSeq, _articleText);
                        _syncHi.Stopped += _syncSeq_Stopped;

                        _articleText.Enable();
                        WaitForAudio(_syncSeq);
                    }
                break;
                case 3:
                    // From grade 3 the target word is marked now; at grade 2 it is marked after
                    // the narration ends, in _syncSeq_Stopped.
                    if(_gradeLvl > 2) _articleText.HighlightText(CurrQuestion.TargetWord, 1, false, true, true, 0);
                    // Plays instruct11, then the spoken target word (grades below 4), then
                    // instruct12, as one sequence.
                    var audioSeq = new AudioSequence(_audio["instruct11"]);
                    if(_gradeLvl < 4) audioSeq.Audios.Add(_audio["target" + (_questionNum + 1)]);
                    audioSeq.Audios.Add(_audio["instruct12"]);
                    WaitForAudio(audioSeq);

                    if(_questionNum > 0) EnableUserInput();
                break;
                case 4:
                    // Only grade 2 stays to hear the answers read; other grades skip to
                    // interaction 10.
                    if(_gradeLvl > 2) StateManager.GoToInteraction(10);
                    _answerToRead = 0;
                break;
                case 5:
                    // Interactions 5 to 7 loop once per slot and end when _answerToRead reaches
                    // the slot count.
                    if(_answerToRead >= _answerTexts.Count) StateManager.GoToInteraction(10);
                break;
                case 6:
                    _answerTexts[_answerToRead].Highlight();
                    // "ans" is 0 for the definition and a 1-based distractor number otherwise, as
                    // set by SetAnswers.
                    int ans = Convert.ToInt32(_answerTexts[_answerToRead].Vars["ans"]);
                    WaitForAudio(_audio, ans > 0 ? "distractor" + (_questionNum + 1) + "_" + ans : "definition" + (_questionNum + 1));
                break;
                case 7:
                    _answerTexts[_answerToRead].Unhighlight();
                    _answerToRead++;
                    StateManager.GoToInteraction(5);
                break;
                case 10:
                    if(_gradeLvl == 2) WaitForAudio(_audio, "instruct19");
                break;
                case 11:
                    // instruct18 makes the check button flash through AudioManager_AudioStarted.
                    WaitForInstruction(_audio, "instruct18");
                break;
                case 12:
                    // Hooks the narration's end on the sequence built for this question, so
                    // replays from a passage tap re-highlight the word.
                    if(_gradeLvl == 2) _syncSeq.Stopped += _syncSeq_Stopped;
                    EnableUserInput();
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_CORRECT)]
        public void State6_Correct() {
            switch(StateManager.Interaction) {
                case 0:
                    DisableUserInput();
                    // TryAdd because this state is entered once per correctly answered question.
                    _audio.TryAdd("instruct13");
                break;
                case 1:
                break;
                case 2:
                    for(int i = 0; i < _answerTexts.Count; i++) _graphics["choiceBtn" + (i + 1)].Disable();
                    _articleText.Disable();

                    // No wrong tries earns green, one earns yellow, and two or more earn red.
                    if(_incorrectNum == 0) RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    else if(_incorrectNum == 1) RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
                    else RewardManager.AddBoosterBit(BoosterBitColor.Red);

                    _clickedAnswer.Highlight();
                    WaitForAudio(_audio, "instruct13");
                break;
                case 3:
                    // Disposes the highlighter only when one exists.
                    if(_syncHi != null) _syncHi.Dispose();
                    MoveOnSequence();
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_INCORRECT)]
        public void State7_Incorrect() {
            switch(StateManager.Interaction) {
                case 0:
                    DisableUserInput();
                    // Incremented before FeedbackNum is read, so a first wrong answer gives level
                    // 1 (or 2 in an assessment).
                    _incorrectNum++;
                    _audio.TryAdd("instruct14");
                    _clickedAnswer.Gray();
                    _clickedAnswer.Disable();
                    _clickedBtn.Disable();
                    // With no button selected, the end of instruct18 grays the check button again.
                    _clickedBtn = null;
                break;
                case 1:
                    // Level 1 gives the strategy reminder, level 2 highlights the clues, and level
                    // 3 or higher reveals the answer.
                    if(FeedbackNum == 1) StateManager.GoToInteraction(10);
                    else if(FeedbackNum == 2) StateManager.GoToInteraction(20);
                    else StateManager.GoToInteraction(30);
                break;
                case 10:
                    // Names are built from the strategy's enum name, such as "strat_Comparison1".
                    // Only Sentence and Restatement_Definition have a second part.
                    _audio.TryAdd("strat_" + CurrQuestion.Strategy + "1");
                    if(CurrQuestion.Strategy == Strategy.Sentence || CurrQuestion.Strategy == Strategy.Restatement_Definition) {
                        _audio.TryAdd("strat_" + CurrQuestion.Strategy + "2");
                    }
                    _audio.TryAdd("target" + (_questionNum + 1));
                break;
                case 11:
                    var clue1AudioSeq = new AudioSequence(_audio["instruct14"], _audio["strat_" + CurrQuestion.Strategy + "1"], _audio["target" + (_questionNum + 1)]);
                    if(CurrQuestion.Strategy == Strategy.Sentence || CurrQuestion.Strategy == Strategy.Restatement_Definition) {
                        clue1AudioSeq.Audios.Add(_audio["strat_" + CurrQuestion.Strategy + "2"]);
                    }
                    WaitForAudio(clue1AudioSeq);
                break;
                case 12:
                    EnableUserInput();
                break;
                case 20:
                    // The clip is chosen by the number of clues, one clue or several.
                    _audio.TryAdd(CurrQuestion.ContextClues.Count == 1 ? "instruct15" : "instruct16");
                    if(_gradeLvl < 4) _audio.Add("clues" + (_questionNum + 1), true);
                break;
                case 21:
                    HighlightClues();
                    var audioClip = CurrQuestion.ContextClues.Count == 1 ? _audio["instruct15"] : _audio["instruct16"];
                    var clueAudioSeq = new AudioSequence(audioClip);
                    if(_gradeLvl < 4) clueAudioSeq.Audios.Add(_audio["clues" + (_questionNum + 1)]);
                    WaitForAudio(clueAudioSeq);
                break;
                case 22:
                    EnableUserInput();
                break;
                case 30:
                _audio.TryAdd("target" + (_questionNum + 1));
                _audio.TryAdd("instruct17");
                _audio.TryAdd("definition" + (_questionNum + 1));

                // A revealed answer always earns a red bit here, and the correct state is not
                // entered for this question.
                RewardManager.AddBoosterBit(BoosterBitColor.Red);
                break;
                case 31:
                    for(int i = 0; i < _answerTexts.Count; i++) {
                        _graphics["choiceBtn" + (i + 1)].Disable();
                    }
                    // First throws when no slot matches, but SetAnswers always puts the Definition
                    // in a slot, so a match exists.
                    var correctAnswerText = _answerTexts.First(t => t.GetText() == CurrQuestion.Definition);
                    correctAnswerText.Highlight();
                    correctAnswerText.Disable();
                    WaitForAudio(_audio, "instruct14", "target" + (_questionNum + 1), "instruct17", "definition" + (_questionNum + 1));
                break;
                case 32:
                    MoveOnSequence();
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        [State(STATE_OUTRO)]
        public void State8_Outro() {
            switch(StateManager.Interaction) {
                case 0:
                    // Scores are sent before the handlers and assets are torn down.
                    ScoreData();

                    if(_gradeLvl == 2) _articleText.Pressed -= _articleText_Pressed;
                    _graphics["check_btn"].Pressed -= CheckBtn_Pressed;
                    if(_blinkTimer != null) _blinkTimer.Dispose();

                    for(int i = 0; i < NUM_ANSWERS; i++) {
                        var btn = _graphics["choiceBtn" + (i + 1)];
                        btn.Pressed -= Answer_Pressed;
                    }

                    _video = InitializeVideo("outroVid");
                    _audio.Add("instruct_letsgo", true);
                break;
                case 1:
                    _video.Location = Point.Origin;
                    _video.ZIndex = Z_VIDEO;
                    _video.Visible = true;
                break;
                case 2:
                    StateManager.WaitFor(_video.Play());
                break;
                case 3:
                    EnableUserInput();

                    // The LetsGo button flashes while instruct_letsgo plays.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);

                    AudioManager.PlayInstruction(_audio["instruct_letsgo"]);
                break;
                default:
                    StateManager.RepeatInteraction();
                break;
            }
        }

        /// <summary>
        /// Each tick flips the blink box, so it flashes for as long as the timer runs.
        /// </summary>
        private void BlinkTimerHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs) {
            _articleBg.Visible = !_articleBg.Visible;
        }

        /// <summary>
        /// Collision is disabled first, so one drag produces only one jump. The clue at _clueNum in
        /// the current example is highlighted; then the current state and _clueNum choose the
        /// interaction: CLUE_1_FOUND in the shark state, and CLUE_2_FOUND or CLUE_3_FOUND in the
        /// strategies state.
        /// </summary>
        private void Glass_OnCollisionWithTarget(object sender, CollidableSprite.CollisionEventArgs e) {
            _glass.DisableCollision();
            _articleText.SetHighlightColor(CLUE_COLOR);
            _articleText.HighlightText(_exampleData.Questions[_questionNum].ContextClues[_clueNum], 1, false, true, true, 0);

            if(StateManager.State == STATE_SHARKEXAMPLE) {
                StateManager.GoToState(STATE_SHARKEXAMPLE, CLUE_1_FOUND);
            }
            else if(StateManager.State == STATE_STRATEGIES && _clueNum == 0) {
                StateManager.GoToState(STATE_STRATEGIES, CLUE_2_FOUND);
            }
            else if(StateManager.State == STATE_STRATEGIES && _clueNum == 1) {
                StateManager.GoToState(STATE_STRATEGIES, CLUE_3_FOUND);
            }
        }

        /// <summary>
        /// Highlights whichever example answer was pressed and jumps to EXAMPLE_ANSWER; example
        /// answers are never scored.
        /// </summary>
        private void ExampleAnswer_Pressed(object sender, PressEventArgs e) {
            (sender as IText).Highlight();
            StateManager.GoToState(STATE_STRATEGIES, EXAMPLE_ANSWER);
        }

        /// <summary>
        /// Grade 2 passage tap: sets the word colour and replays the current question's narration.
        /// </summary>
        private void _articleText_Pressed(object sender, PressEventArgs e) {
            _articleText.SetHighlightColor(WORD_COLOR);
            AudioManager.Play(_syncSeq);
        }

        /// <summary>
        /// After narration ends, the target word is marked again. At hint level 2 the clues are
        /// marked too, so a replay keeps the clue hint visible.
        /// </summary>
        private void _syncSeq_Stopped(object sender, AudioSequenceEventArgs e) {
            _articleText.SetHighlightColor(WORD_COLOR);
            _articleText.HighlightText(CurrQuestion.TargetWord, 1, false, true, true, 0);
            if(FeedbackNum == 2) HighlightClues();
        }

        /// <summary>
        /// The slot index stored on the button selects the answer text. Disabled slots (earlier
        /// wrong answers) are grayed, and the choice is highlighted. At grade 2 the chosen answer
        /// is spoken: "ans" 0 plays the definition clip, and 2 plays distractor 2 of the current
        /// question.
        /// </summary>
        private void Answer_Pressed(object sender, PressEventArgs e) {
            _clickedBtn = (sender as IGraphic);
            int btn = Convert.ToInt32(_clickedBtn.Vars["btn"]);
            _clickedAnswer = _answerTexts[btn];
            int ans = Convert.ToInt32(_clickedAnswer.Vars["ans"]);

            _graphics["check_btn"].Enable();
            _graphics["check_btn"].Ungray();
            foreach(var answerText in _answerTexts) {
                answerText.Unhighlight();
                if(!answerText.IsEnabled) answerText.Gray();
            }
            _clickedAnswer.Highlight();

            if(_gradeLvl == 2) {
                var clip = ans > 0 ? "distractor" + (_questionNum + 1) + "_" + ans : "definition" + (_questionNum + 1);
                AudioManager.Play(_audio[clip]);
            }
        }

        /// <summary>
        /// Right or wrong is decided by text equality with the Definition. A check is a first
        /// attempt only while _incorrectNum is 0, so only first attempts add to NumPossible and
        /// NumCorrect.
        /// </summary>
        private void CheckBtn_Pressed(object sender, PressEventArgs e) {
            var correct = _clickedAnswer.GetText() == CurrQuestion.Definition;
            ScoreQuestion(correct, _incorrectNum == 0);

            _graphics["check_btn"].Disable();
            _graphics["check_btn"].Gray();

            StateManager.GoToState(correct ? STATE_CORRECT : STATE_INCORRECT);
        }

        /// <summary>
        /// Every stratInstruct clip is mapped to instruct_glass, so one case starts the blink timer
        /// for all glass instructions.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e) {
            var clip = e.Audio.AudioName;

            if(clip.Contains("stratInstruct")) clip = "instruct_glass";

            switch(clip) {
                case "instruct6":
                case "instruct_glass":
                    _blinkTimer.Start();
                break;
                case "instruct18":
                    _graphics["check_btn"].Ungray();
                    _graphics["check_btn"].StartFlashing();
                break;
                case "instruct_moveon":
                    NavBar.StartFlashing(NavBarButton.Advance);
                break;
                case "instruct_letsgo":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                break;
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted. The blink stops with the box hidden, and when
        /// instruct18 ends with no answer selected, the check button is grayed again.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
            var clip = e.Audio.AudioName;

            if(clip.Contains("stratInstruct")) clip = "instruct_glass";

            switch(clip) {
                case "instruct6":
                case "instruct_glass":
                    _blinkTimer.Stop();
                    _articleBg.Visible = false;
                break;
                case "instruct18":
                    _graphics["check_btn"].StopFlashing();
                    if(_clickedBtn == null) {
                        _graphics["check_btn"].Unhighlight();
                        _graphics["check_btn"].Gray();
                    }
                break;
                case "instruct_moveon":
                    NavBar.StopFlashing(NavBarButton.Advance);
                break;
                case "instruct_letsgo":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                break;
            }

            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Routes the move-on button: strategies to transition, transition to the first question,
        /// and correct or incorrect to the next question or the outro.
        /// </summary>
        public override void OnMoveOnButton() {
            NavBar.DisableButton(NavBarButton.Advance);
            DisableUserInput();

            if(StateManager.State == STATE_STRATEGIES) StateManager.GoToState(STATE_TRANSITION);
            else if(StateManager.State == STATE_TRANSITION) StateManager.GoToState(STATE_NEWQUESTION);
            else if(StateManager.State == STATE_CORRECT || StateManager.State == STATE_INCORRECT) {
                // _questionNum is advanced before the comparison. With 5 questions, finishing
                // index 4 makes it 5, which is not below 5, so the outro follows.
                StateManager.GoToState((_questionNum = _questionNum + 1) < _data.Questions.Count ? STATE_NEWQUESTION : STATE_OUTRO);
            }

            base.OnMoveOnButton();
        }

        /// <summary>
        /// Adds a glass target under each word of the phrase. The search starts where the whole
        /// phrase occurs, or at 0 when IndexOf returns -1. Each target starts 5 px right of the
        /// word's first character, 20 px below it, and is 10 px tall, spanning to the last
        /// character less 5 px.
        /// </summary>
        private void AddTargets(string phrase) {
            var parts = phrase.Trim().Split(' ');
            var minIndex = Math.Max(0, _articleText.GetText().IndexOf(phrase));
            foreach(var part in parts) {
                var index = _articleText.GetText().IndexOf(part, minIndex);
                var length = part.Length;
                var p1 = _articleText.ConvertPositionToLocation(index) + _articleText.Location;
                var p2 = _articleText.ConvertPositionToLocation(index + length - 1) + _articleText.Location;
                _glass.AddTarget(p1.X + 5, p1.Y + 20, p2.X - p1.X - 5, 10);
            }
        }

        /// <summary>
        /// Opens input and shows the advance button; instruct_moveon makes it flash through the
        /// audio handlers.
        /// </summary>
        private void MoveOnSequence() {
            EnableUserInput();

            NavBar.EnableButton(NavBarButton.Advance, false);
            NavBar.LegacyShow(false, false);

            AudioManager.PlayInstruction(_audio["instruct_moveon"]);
        }

        /// <summary>
        /// Spreads the filled answer slots evenly across 750 px with 25 px margins, assuming the
        /// filled slots come first. For widths 150, 200 and 100, the 300 px left over split four
        /// ways gives 75 px gaps, so x is 100, 325 and 600. The question is centred at y 690.
        /// </summary>
        private void PlaceExampleAnswers() {
            double width = 750;
            int num = _answerTexts.Count(t => t.GetText() != "");
            for(int i = 0; i < num; i++) width -= _answerTexts[i].Width;
            width /= num + 1;

            _answerTexts[0].Location = new Point(25 + width, 740);
            for(int i = 1; i < num; i++) _answerTexts[i].Location = _answerTexts[i - 1].Location + new Point(_answerTexts[i - 1].Width + width, 0);

            _questionText.Location = new Point(400 - _questionText.Width / 2, 690);
        }

        /// <summary>
        /// Builds the example answers from the Definition and the non-empty distractors, shuffles
        /// them, and blanks the unused slots, which interaction 23 then leaves disabled.
        /// </summary>
        private void SetExampleAnswers() {
            var question = _exampleData.Questions[_questionNum];
            var answers = new List<string> { question.Definition };
            answers.AddRange(question.Distractors.Where(d => d != ""));
            answers.Shuffle(RandomFactory);

            for(int i = 0; i < answers.Count; i++) {
                _answerTexts[i].SetText(answers[i]);
            }
            for(int i = answers.Count; i < _answerTexts.Count; i++) {
                _answerTexts[i].SetText("");
            }
            _questionText.SetText(String.Format("What does '{0}' mean?", _exampleData.Questions[_questionNum].TargetWord));
        }

        /// <summary>
        /// Shuffles the Definition with all distractors and records each slot's answer number:
        /// distractor index plus one, or 0 for the Definition, because IndexOf returns -1. For
        /// distractors ["small", "fast", "red"], "fast" is stored as 2.
        /// </summary>
        private void SetAnswers() {
            var answers = new List<string> { CurrQuestion.Definition };
            answers.AddRange(CurrQuestion.Distractors);
            answers.Shuffle(RandomFactory);

            for(int i = 0; i < answers.Count; i++) {
                _answerTexts[i].SetText(answers[i]);
                _answerTexts[i].Vars["ans"] = CurrQuestion.Distractors.IndexOf(answers[i]) + 1;
            }
        }

        /// <summary>
        /// Switches to the clue colour and highlights every clue of the current question.
        /// </summary>
        private void HighlightClues() {
            _articleText.SetHighlightColor(CLUE_COLOR);
            foreach(var clue in CurrQuestion.ContextClues) _articleText.HighlightText(clue, 1, true, true, true, 0);
        }

        /// <summary>
        /// Removes the example handlers and disposes the example-only sprites; articleImg2 exists
        /// only from grade 4.
        /// </summary>
        private void CleanupExampleStates() {
            _glass.OnCollisionWithTarget -= Glass_OnCollisionWithTarget;
            _graphics["articleImg1"].Dispose();
            if(_graphics.ContainsKey("articleImg2")) _graphics["articleImg2"].Dispose();
            foreach(var answerText in _answerTexts) answerText.Pressed -= ExampleAnswer_Pressed;
            _questionText.Dispose();
            _graphics["questionBox"].Dispose();
        }

        /// <summary>
        /// Logs every check as a response: 0 for correct or the 1-based distractor number, with
        /// 1-based attempt and question numbers. A second wrong try on question index 2, for
        /// example, logs attempt 2 and question 3. Only a first attempt adds to the totals.
        /// </summary>
        private void ScoreQuestion(bool correct, bool first) {
            PercentageData.Responses.Add(new ActivityQuestionInfo {
                Response = correct ? (short)0 : (short)(_data.Questions[_questionNum].Distractors.IndexOf(_clickedAnswer.GetText()) + 1),
                AttemptNumber = (short)(_incorrectNum + 1),
                QuestionNumber = (short)(_questionNum + 1)
            });
            if(first) {
                PercentageData.NumPossible++;
                if(correct) PercentageData.NumCorrect++;
            }
        }

        private void ScoreData() {
            SetPercentageScoresData(_scoreResponses);
        }

        /// <summary>
        /// Maps each strategy to its score key; any other value throws ArgumentException.
        /// </summary>
        private static string GetScoreName(Strategy s) {
            switch(s) {
                case Strategy.Sentence:
                    return "context_strategies_sentence";
                case Strategy.Comparison:
                    return "context_strategies_comparison";
                case Strategy.Restatement_Definition:
                    return "context_strategies_restatement_definition";
                case Strategy.Example:
                    return "context_strategies_example";
                case Strategy.Cause_effect:
                    return "context_strategies_cause_effect";
                default:
                    throw new ArgumentException("Invalid strategy name.", "s");
            }
        }
    }
}
