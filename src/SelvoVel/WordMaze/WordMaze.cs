/*
 * Runs a two-phase word activity as a state machine: each handler is tagged with a state number
 * and branches on StateManager.Interaction, the step index within the current state, so the steps
 * run in order. In the select phase the player drags one of three shuffled words (the question
 * set's target and two distractors) onto the open-mouthed mazel graphic. In the drag phase the
 * same words are dropped into a blank in a sentence panel. _setIndex walks through
 * _wordMazeData.QuestionDatas once per phase, while _questionIndex keeps counting across both
 * phases to drive the progress dots. Every drop is scored per skill name in _scoreResponses, which
 * RewardScreen hands to SetPercentageScoresData.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.WordMaze
{
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.None)]
    [ProductFeature(Product.Lanvania)]
    public class WordMaze : Activity
    {
        /// <summary>
        /// State numbers used by the [State] attributes, by StateManager.GoToState and by the
        /// switch in WordPressEnded, which routes drops by the current state.
        /// </summary>
        protected const int IntroState = 1;
        protected const int SelectWordState = 10;
        protected const int SelectedCorrectState = 20;
        protected const int SelectedIncorrectState = 30;
        protected const int DragWordState = 50;
        protected const int DraggedCorrectState = 60;
        protected const int DraggedIncorrectState = 70;
        protected const int MazeState = 100;
        protected const int RewardScreenState = 120;
        /// <summary>
        /// Z-order runs sentence panel, then word backgrounds, then word text, so words dragged
        /// over the sentence stay above it.
        /// </summary>
        private const int SentenceZIndex = 70;
        private const int MazelSelectionPanelZIndex = 80;
        private const int WordBackgroundZIndex = 90;
        private const int WordZIndex = 100;
        private const int WordPartZIndex = 110;
        private const int MazeZIndex = 120;
        private const int WordFontSize = 36;
        private const int WordPartFontSize = 72;
        private const int MazelSlideTime = 1500;
        private const int MazelToMazeSlideTime = 250;
        /// <summary>
        /// Index into _wordMazeData.QuestionDatas for the current question; it is reset to 0 when
        /// the select phase hands over to the drag phase.
        /// </summary>
        private int _setIndex;
        /// <summary>
        /// Progress-dot index that is never reset: with N question sets it runs 0..N-1 in the
        /// select phase and N..2N-1 in the drag phase.
        /// </summary>
        private int _questionIndex;
        /// <summary>
        /// Wrong drops on the current question; 0 gives a blue booster bit, 1 green and 2 or more
        /// white, and from 2 on the correct button flashes as a hint.
        /// </summary>
        private int _incorrectCount;
        /// <summary>
        /// Counts drops that landed on a target; written into each ActivityQuestionInfo as
        /// AttemptNumber.
        /// </summary>
        private int _attemptNumber;
        /// <summary>
        /// Two dots per question set, one for each phase; set in LoadMedia.
        /// </summary>
        private int _numQuestions;
        private IGraphic _titleScreen;
        private IGraphic _background;
        private IRectangleSprite _wordPartRectangle;
        private IGraphic[] _wordIllustrations;
        /// <summary>
        /// Last button dropped on a target; ScoreQuestion reads its text to tell which distractor
        /// was chosen.
        /// </summary>
        private WordButton _selectedWordButton;
        /// <summary>
        /// The button whose text matches _correctWord, assigned in SetupWords and used for hints
        /// and to stop flashing after a correct drop.
        /// </summary>
        private WordButton _correctButton;
        /// <summary>
        /// The sound-effect lists are filled in LoadMedia by counting media keys, and one entry is
        /// picked at random on each correct answer.
        /// </summary>
        private readonly List<IGraphic> _mazelsClosedMouth = new List<IGraphic>();
        private readonly List<IGraphic> _mazelsOpenMouth = new List<IGraphic>();
        private readonly List<IAudio> _sentenceCorrectSfx = new List<IAudio>();
        private readonly List<IAudio> _mazelCorrectSfx = new List<IAudio>();
        private IGraphic _questionMazel;
        private IGraphic _questionClosedMazel;
        private IGraphic _questionIncorrectMazel;
        private IGraphic _questionMazelShadow;
        private IGraphic _wordIllustrationsBackground;
        private WordButton[] _words;
        /// <summary>
        /// Points at either _sentenceBackground1 or _sentenceBackground2, whichever panel fits the
        /// current sentence.
        /// </summary>
        private IGraphic _sentenceBackground;
        private IGraphic _sentenceBackground1;
        private IGraphic _sentenceBackground2;
        private IText _sentence;
        private IText _wordPart;
        private IAudio _introAudio;
        private IAudio _sentenceAudio;
        private IAudio _correctWordAudio;
        private IAudio _correctWordAudioL1;
        private IAudio _mazelIncorrectSfx;
        private IAudio _sentenceIncorrectSfx;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _instruct22;
        private IAudio _instruct23;
        private IAudio _instruct24;
        private IAudio _instruct25;
        private IAudio _instruct26;
        private IAudio _instruct27;
        private IAudio _instruct28;
        private IAudio _instruct29;
        private IAudio _instruct30;
        private IAudio _instruct31;
        private IAudio _letsGoAudio;
        private AudioSequence _selectInstructionSequence;
        private AudioSequence _dragInstructionSequence;

        private readonly IAccelerometerController _accelerometer;
        private readonly IApplication _application;
        private Point _firstMazelLocation = new Point(800, 0);
        private Point _questionMazelLocation;
        private IProgressDots _progressDots;
        private readonly IProgressDotsFactory _progressDotsFactory;
        private readonly IParagraphWithHotspotsFactory _paragraphWithHotspotsFactory;
        private IParagraphWithHotspots _paragraphWithHotspots;
        private readonly IAudioSyncHighlighterFactory _highlighterFactory;
        private IAudioSyncHighlighter _highlighter;
        private AudioSequence _sequence;
        private string _correctWord;
        private readonly WordMazeData _wordMazeData;
        /// <summary>
        /// Used with _questionMazelYLocation to build _questionMazelLocation and the shadow
        /// position in ConfigureMedia.
        /// </summary>
        private int _questionMazelXLocation = 240;
        private int _questionMazelYLocation = 50;
        private readonly Point _mazelSelectionLocation = new Point(40, 200);
        private IGraphic _mazelSelectionPanel;
        private IGraphic _selectedMazel;
        private IGraphic _mazeInstructionGraphic;
        /// <summary>
        /// Three slots, one per WordButton and in the same order as _words.
        /// </summary>
        private readonly Point[] _wordBackgroundLocations = new Point[] { new Point(25, 450), new Point(280, 450), new Point(535, 450) };
        /// <summary>
        /// Highlight panels sit slightly up and to the left of the matching word slots so they
        /// frame them.
        /// </summary>
        private readonly Point[] _wordBackgroundHighlightLocations = new Point[] { new Point(12, 435), new Point(267, 435), new Point(523, 435) };
        /// <summary>
        /// The single-line panel sits at y 350; the taller panel for long sentences starts higher,
        /// at y 305.
        /// </summary>
        private readonly Point _sentenceLocation1 = new Point(25, 350);
        private readonly Point _sentenceLocation2 = new Point(25, 305);
        private readonly Point _sentenceGraphicLocation = new Point(400, 50);
        private readonly Point _origin = new Point(0, 0);
        /// <summary>
        /// Per-skill score records keyed by SkillName, created lazily by SkillsScores.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scoreResponses;

        /// <summary>
        /// Loads the question data in the constructor, so QuestionDatas is available before
        /// LoadMedia sizes its arrays from its count.
        /// </summary>
        public WordMaze(ActivityDependencies dependencies, IAccelerometerController accelerometer,
            IApplication application, IProgressDotsFactory progressDotsFactory, IAudioSyncHighlighterFactory highlighterFactory,
            IParagraphWithHotspotsFactory paragraphWithHotspotsFactory)
            : base(dependencies)
        {
            _accelerometer = accelerometer;
            _application = application;
            _progressDotsFactory = progressDotsFactory;
            _highlighterFactory = highlighterFactory;
            _paragraphWithHotspotsFactory = paragraphWithHotspotsFactory;
            _questionMazelLocation = new Point(_questionMazelXLocation, _questionMazelYLocation);
            _questionMazelLocation = new Point(_questionMazelXLocation, _questionMazelYLocation);
            _wordMazeData = new WordMazeDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _scoreResponses = new Dictionary<string, ActivityPercentageData>();
        }

        /// <summary>
        /// Protected read-only views of private fields for derived classes; none of them changes
        /// state.
        /// </summary>
        protected int Test_setIndex
        {
            get { return _setIndex; }
        }

        protected IGraphic Test_sentenceBackground
        {
            get { return _sentenceBackground; }
        }

        protected WordMazeData Test_wordMazeData
        {
            get { return _wordMazeData; }
        }

        protected WordButton[] Test_words
        {
            get { return _words; }
        }

        protected IGraphic Test_questionMazel
        {
            get { return _questionMazel; }
        }

        protected IParagraphWithHotspots Test_paragraphWithHotspots
        {
            get { return _paragraphWithHotspots; }
        }

        #region States

        /// <summary>
        /// Loads media, then lays it out, then shows the title while the intro audio plays, then
        /// starts the first select question.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // LoadMedia also waits on the progress-dot download, so ConfigureMedia in step
                    // 1 runs only after that finishes.
                    LoadMedia();
                    break;
                case 1:
                    ConfigureMedia();
                    break;
                case 2:
                    _titleScreen.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_introAudio, false));
                    break;
                case 3:
                    // Starts the select phase on the first question set.
                    _setIndex = 0;
                    StateManager.GoToState(SelectWordState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sets up one select question, plays instructions with input disabled, then shows the open
        /// mazel and enables input; the drop itself is handled by WordPressEnded.
        /// </summary>
        [State(SelectWordState)]
        public void SelectWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off while instructions play and is turned back on in step 5.
                    DisableUserInput(true);
                    Show(_background);
                    Hide(_questionMazel);
                    Show(_questionClosedMazel);
                    Hide(_questionIncorrectMazel);
                    Show(_questionMazelShadow);
                    // The title screen is disposed when the first question starts.
                    _titleScreen.Dispose();
                    _progressDots.Show();
                    // Shuffles the three words for _setIndex and loads the target-word audio that
                    // steps 4 and later use.
                    SetupWords();
                    break;
                case 1:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    // The highlighted-word introduction and its pause only play for the first
                    // question set.
                    if (_setIndex == 0)
                    {
                        HighlightWords();
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    }
                    break;
                case 3:
                    if (_setIndex == 0)
                        StateManager.WaitFor(Delay(750));
                    break;
                case 4:
                    UnhighlightWords();
                    // Prompts get shorter as the player goes on: full wording for set 0, one
                    // lead-in for set 1, and only the word audio after that.
                    if (_setIndex == 0)
                        _selectInstructionSequence = InitializeAudioSequence(_instruct22, _correctWordAudio, _instruct23);
                    else if (_setIndex == 1)
                        _selectInstructionSequence = InitializeAudioSequence(_instruct24, _correctWordAudio);
                    else
                        _selectInstructionSequence = InitializeAudioSequence(_correctWordAudio);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectInstructionSequence));
                    break;
                case 5:
                    // The closed mazel shown during instructions is swapped for the open one,
                    // which is the drop target hit-tested in WordDragFinished.
                    Show(_questionMazel);
                    Hide(_questionClosedMazel);
                    Hide(_questionIncorrectMazel);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays a random eat sound plus the word, optionally the word's L1 audio, then moves to
        /// the next set or to the drag phase.
        /// </summary>
        [State(SelectedCorrectState)]
        public void SelectedCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _correctButton.StopFlashing();
                    _correctButton.Unhighlight();
                    Hide(_questionMazel);
                    Hide(_questionIncorrectMazel);
                    Show(_questionClosedMazel);
                    // RandomFactory.Next(count) yields an index from 0 to count-1 in the list
                    // loaded in LoadMedia.
                    int mazelCorrectIndex = RandomFactory.Next(_mazelCorrectSfx.Count);
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_mazelCorrectSfx[mazelCorrectIndex], _correctWordAudio)));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(250));
                    break;
                case 2:
                    // The L1 audio is loaded in SetupWords only for non-English students, and this
                    // condition also requires a non-English student; Hindi students skip it when
                    // the target word is "an".
                    if (Student.L1 != Language.English && !(Student.L1 == Language.Hindi && _wordMazeData.QuestionDatas[_setIndex].TargetWord == "an"))
                        StateManager.WaitFor(AudioManager.PlayInstruction(_correctWordAudioL1));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // Per-question counters are reset, and the dot index moves on to the next
                    // question.
                    _incorrectCount = 0;
                    _attemptNumber = 0;
                    _questionIndex++;
                    // With 3 sets, _setIndex 0 and 1 advance to the next select question; at 2 it
                    // resets to 0, hides the words and the drag phase begins with _questionIndex
                    // at 3.
                    if (_setIndex < _wordMazeData.QuestionDatas.Count - 1)
                    {
                        _setIndex++;
                        StateManager.GoToState(SelectWordState);
                    } else
                    {
                        _setIndex = 0;
                        HideWords();
                        StateManager.GoToState(DragWordState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the incorrect mazel with its sound, then either repeats the prompt or, after two
        /// misses, flashes the correct word.
        /// </summary>
        [State(SelectedIncorrectState)]
        public void SelectedIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_mazelIncorrectSfx));
                    Hide(_questionMazel);
                    Hide(_questionClosedMazel);
                    Show(_questionIncorrectMazel);
                    break;
                case 1:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    Show(_questionMazel);
                    Hide(_questionClosedMazel);
                    Hide(_questionIncorrectMazel);
                    // After one miss the prompt is repeated. After two misses both distractors
                    // have been grayed and disabled, so only the correct button is left, and it is
                    // flashed and highlighted.
                    if (_incorrectCount < 2)
                    {
                        _selectInstructionSequence = InitializeAudioSequence(_instruct30, _correctWordAudio);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_selectInstructionSequence));
                    }
                    else
                    {
                        _correctButton.StartFlashing();
                        _correctButton.Highlight();
                        AudioManager.PlayInstruction(new AudioSequence(_instruct29, _correctWordAudio));
                    }
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the illustration and the sentence with a blank, reads the sentence with
        /// synchronized highlighting, then prompts for the drop and enables input.
        /// </summary>
        [State(DragWordState)]
        public void DragWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // SetupWords must run first, because SetupSentence blanks out _correctWord,
                    // which SetupWords sets.
                    SetupWords();
                    SetupSentence();
                    Hide(_questionMazel);
                    Hide(_questionClosedMazel);
                    Hide(_questionIncorrectMazel);
                    Hide(_questionMazelShadow);
                    Hide(_sentenceBackground1);
                    Hide(_sentenceBackground2);
                    Show(_wordIllustrations[_setIndex]);
                    Show(_wordIllustrationsBackground);
                    Show(_sentenceBackground);
                    if (_setIndex == 0)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                    _sequence = InitializeAudioSequence(_sentenceAudio);
                    // The highlighter follows _sequence over the paragraph text while step 1 plays
                    // it, and it is disposed in step 2.
                    _highlighter = _highlighterFactory.Create(_sequence, _paragraphWithHotspots.CurrentParagraph, false);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sequence));
                    break;
                case 2:
                    _highlighter.Dispose();
                    HighlightWords();
                    // As in SelectWord, the prompt shrinks after the first two sets.
                    if (_setIndex == 0)
                        _dragInstructionSequence = InitializeAudioSequence(_instruct5, _correctWordAudio, _instruct6);
                    else if (_setIndex == 1)
                        _dragInstructionSequence = InitializeAudioSequence(_instruct5, _correctWordAudio);
                    else
                        _dragInstructionSequence = InitializeAudioSequence(_correctWordAudio);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_dragInstructionSequence));
                    break;
                case 3:
                    EnableUserInput(15000);
                    UnhighlightWords();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays a random success sound, reads the completed sentence with highlighting, then
        /// advances to the next sentence or to the reward screen.
        /// </summary>
        [State(DraggedCorrectState)]
        public void DraggedCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _correctButton.StopFlashing();
                    _correctButton.Unhighlight();
                    int sentenceCorrectIndex = RandomFactory.Next(_sentenceCorrectSfx.Count);
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_sentenceCorrectSfx[sentenceCorrectIndex])));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(1000));
                    // Builds a new sequence and highlighter over the paragraph, which
                    // SentenceDragFinished has already switched to the completed sentence.
                    _sequence = InitializeAudioSequence(_sentenceAudio);
                    _highlighter = _highlighterFactory.Create(_sequence, _paragraphWithHotspots.CurrentParagraph, false);
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sequence));
                    break;
                case 3:
                    _highlighter.Dispose();
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    _incorrectCount = 0;
                    _questionIndex++;
                    // After the last set all word buttons are disabled before the reward screen,
                    // so no further drags can start.
                    if (_setIndex < _wordMazeData.QuestionDatas.Count - 1)
                    {
                        _setIndex++;
                        StateManager.GoToState(DragWordState);
                    }
                    else
                    {
                        foreach (WordButton button in _words)
                            button.Disable();
                        StateManager.GoToState(RewardScreenState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Mirrors SelectedIncorrect for the sentence phase, but it always replays the full drag
        /// prompt and never the shortened one.
        /// </summary>
        [State(DraggedIncorrectState)]
        public void DraggedIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_sentenceIncorrectSfx));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    // The hint threshold matches SelectedIncorrect: the flashing correct word
                    // appears once both distractors are used up.
                    if (_incorrectCount < 2)
                    {
                        HighlightWords();
                        _dragInstructionSequence = new AudioSequence(_instruct5, _correctWordAudio, _instruct6);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_dragInstructionSequence));
                    }
                    else
                    {
                        _correctButton.StartFlashing();
                        _correctButton.Highlight();
                        AudioManager.PlayInstruction(new AudioSequence(_instruct29, _correctWordAudio));
                    }
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Submits the scores first, then enables input and plays the closing audio.
        /// </summary>
        [State(RewardScreenState)]
        public void RewardScreen()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hands every per-skill record collected in _scoreResponses to
                    // SetPercentageScoresData.
                    ScoreData();
                    break;
                case 1:
                    EnableUserInput(15000);
                    // The Star button is disabled while the closing audio plays; the handlers
                    // below highlight it during that clip.
                    NavBar.EnableButton(NavBarButton.Star, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region AudioManager Event Handling

        /// <summary>
        /// Matches on the audio record name, so the star is highlighted only while the clip loaded
        /// as "LetsGo" plays; the base handler still runs for every clip.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "LetsGo":
                    NavBar.Highlight(NavBarButton.Star);
                    break;
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Undoes the highlight from AudioManager_AudioStarted when the "LetsGo" clip stops.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "LetsGo":
                    NavBar.Unhighlight(NavBarButton.Star);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        #endregion

        #region WordActions

        /// <summary>
        /// Cuts off any prompt as soon as a word is grabbed and raises its text one z-level so it
        /// draws over the other words while dragged. The cast with "as" means a sender that is not
        /// a WordButton throws NullReferenceException on the next line.
        /// </summary>
        public void WordPressBegan(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAllAudio();
            UnhighlightWords();
            WordButton selectedWord = sender as WordButton;
            selectedWord.Text.ZIndex = WordZIndex + 1;
        }

        /// <summary>
        /// Input is disabled before the drop is judged, and each outcome re-enables it: a miss at
        /// once, an answer through the next state's EnableUserInput. Drops in any state other than
        /// the four listed are ignored.
        /// </summary>
        public void WordPressEnded(object sender, PressEventArgs e)
        {
            DisableUserInput(true);
            WordButton draggedWord = (WordButton)sender;
            // Puts the text back on its normal z-level after the drag.
            draggedWord.Text.ZIndex = WordZIndex;
            switch (StateManager.State)
            {
                case SelectWordState:
                case SelectedIncorrectState:
                    WordDragFinished(draggedWord, e);
                    break;
                case DragWordState:
                case DraggedIncorrectState:
                    SentenceDragFinished(draggedWord, e);
                    break;
            }
        }

        /// <summary>
        /// Hit-tests the drop point against the open mazel. A miss sends the word home with no
        /// scoring; a hit counts as an attempt and is scored right or wrong.
        /// </summary>
        private void WordDragFinished(WordButton dragged, PressEventArgs e)
        {
            if (!_questionMazel.HitTest(e.Point))
            {
                EnableUserInput(15000);
                dragged.Unhighlight();
                dragged.SlideHome();
            }
            else
            {
                _attemptNumber++;
                _selectedWordButton = dragged;
                bool isCorrect = dragged.IsCorrect;
                if (!isCorrect)
                {
                    _incorrectCount++;
                    // _incorrectCount has already been incremented here.
                    ScoreQuestion(isCorrect, _incorrectCount == 0);
                    dragged.Gray();
                    dragged.Disable();
                    dragged.SlideHome();
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _questionIndex);
                    StateManager.GoToState(SelectedIncorrectState);
                }
                else
                {
                    HideCorrectWord();
                    ScoreQuestion(isCorrect, _incorrectCount == 0);
                    // The dot and booster colour depend on how many misses came first; after two
                    // or more misses the dot keeps the Incorrect status set earlier.
                    if (_incorrectCount == 0)
                    {
                        _progressDots.SetStatus(ProgressStatus.Correct, _questionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                    }
                    else if (_incorrectCount == 1)
                    {
                        _progressDots.SetStatus(ProgressStatus.OnePlay, _questionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }
                    else
                        RewardManager.AddBoosterBit(BoosterBitColor.White);
                    StateManager.GoToState(SelectedCorrectState);
                }
            }
        }

        /// <summary>
        /// DropWordHitTest takes a point local to the paragraph, which is parented to the sentence
        /// panel, so both offsets are subtracted. For example, a drop at (300, 370) with the panel
        /// at (25, 350) and the paragraph at (10, 5) tests (265, 15). It returns -1 when no hotspot
        /// is hit.
        /// </summary>
        private void SentenceDragFinished(WordButton dragged, PressEventArgs e)
        {
            int index = _paragraphWithHotspots.DropWordHitTest(e.Point - (_sentenceBackground.Location + _paragraphWithHotspots.CurrentParagraph.Location), dragged.Text.GetText());
            if (index == -1)
            {
                EnableUserInput(15000);
                dragged.Unhighlight();
                dragged.SlideHome();
            }
            else
            {
                _attemptNumber++;
                _selectedWordButton = dragged;
                bool isCorrect = dragged.IsCorrect;
                if (!isCorrect)
                {
                    _incorrectCount++;
                    ScoreQuestion(isCorrect, _incorrectCount == 0);
                    dragged.Gray();
                    dragged.Disable();
                    dragged.SlideHome();
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _questionIndex);
                    StateManager.GoToState(DraggedIncorrectState);
                }
                else
                {
                    // The full sentence can be wider than the blanked one. If it comes within 30
                    // px of the single-line panel's width, the paragraph moves to the taller panel
                    // before its text is replaced.
                    _sentence.SetText(_wordMazeData.QuestionDatas[_setIndex].TargetSentenceText);
                    if (_sentence.Width >= _sentenceBackground1.Width - 30)
                    {
                        _sentenceBackground.Visible = false;
                        _sentenceBackground = _sentenceBackground2;
                        _sentenceBackground.Location = _sentenceLocation2;
                        _paragraphWithHotspots.CurrentParagraph.ChangeParentTo(_sentenceBackground, false);
                        _sentenceBackground.Visible = true;
                    }
                    // Puts the completed sentence into the paragraph and re-centers it on its
                    // current parent panel.
                    _paragraphWithHotspots.SetParagraphToCorrect(_sentence.GetText());
                    _paragraphWithHotspots.CurrentParagraph.CenterAndLeftJustifyOnParent();
                    HideCorrectWord();
                    ScoreQuestion(isCorrect, _incorrectCount == 0);
                    if (_incorrectCount == 0)
                    {
                        _progressDots.SetStatus(ProgressStatus.Correct, _questionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                    }
                    else if (_incorrectCount == 1)
                    {
                        _progressDots.SetStatus(ProgressStatus.OnePlay, _questionIndex);
                        RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    }
                    else
                        RewardManager.AddBoosterBit(BoosterBitColor.White);
                    StateManager.GoToState(DraggedCorrectState);
                }
            }
        }

        #endregion

        #region LetsGo

        /// <summary>
        /// Unhooks and disposes the word buttons before the base class continues.
        /// </summary>
        public override void LetsGo()
        {
            ActivityCleanUp();
            base.LetsGo();
        }

        #endregion

        #region Graphics

        /// <summary>
        /// Loads every graphic and clip, sizes per-question arrays from QuestionDatas.Count, and
        /// creates the three word buttons; it must run before ConfigureMedia.
        /// </summary>
        private void LoadMedia()
        {
            _titleScreen = InitializeGraphic("Title_Screen");
            _background = InitializeGraphic("background");
            int total = MediaSet.Graphics.Count(x => x.Key.Contains("Giant_Mazel_Open"));
            // Next(1, total + 1) yields 1..total; for example, with 3 open-mouth graphics it picks
            // 1, 2 or 3. The same number selects the matching closed and incorrect poses.
            int rand = RandomFactory.Next(1, total + 1);
            _questionMazel = InitializeGraphic("Giant_Mazel_Open" + rand, null, true);
            _questionClosedMazel = InitializeGraphic("Giant_Mazel_Closed" + rand);
            _questionIncorrectMazel = InitializeGraphic("Giant_Mazel_Incorrect" + rand);
            _questionMazelShadow = InitializeGraphic("Mazel_Shadow_Large");
            _questionMazel.ZIndex = 1;
            _questionClosedMazel.ZIndex = 1;
            _questionIncorrectMazel.ZIndex = 1;
            _sentenceBackground1 = InitializeGraphic("Sentence_Panel1");
            _sentenceBackground2 = InitializeGraphic("Sentence_Panel2");
            // One illustration per question set, numbered from 1 so that set i uses
            // TargetSentenceGraphic(i+1).
            _wordIllustrations = new IGraphic[_wordMazeData.QuestionDatas.Count];
            for (int i = 0; i < _wordIllustrations.Length; i++)
            {
                _wordIllustrations[i] = InitializeGraphic("TargetSentenceGraphic" + (i + 1));
                _wordIllustrations[i].ZIndex = 1;
            }
            _wordIllustrationsBackground = InitializeGraphic("Icon_Shadow");
            _introAudio = InitializeAudio("Title");
            // The number of numbered clips is found by counting matching media keys, and each one
            // is loaded as 1..count.
            int mazelCorrectCount = MediaSet.Audios.Count(x => x.Key.Name.Contains("MazelCorrectEat"));
            for (int i = 0; i < mazelCorrectCount; i++)
                _mazelCorrectSfx.Add(InitializeAudio("MazelCorrectEat" + (i + 1), AudioType.SoundEffect));
            int sentenceCorrectCount = MediaSet.Audios.Count(x => x.Key.Name.Contains("SentenceCorrect"));
            for (int i = 0; i < sentenceCorrectCount; i++)
                _sentenceCorrectSfx.Add(InitializeAudio("SentenceCorrect" + (i + 1), AudioType.SoundEffect));
            _sentenceIncorrectSfx = InitializeAudio("SentenceIncorrect", AudioType.SoundEffect);
            _mazelIncorrectSfx = InitializeAudio("MazelIncorrectEat", AudioType.SoundEffect);
            _instruct1 = InitializeAudio("instruct1");
            _instruct2 = InitializeAudio("instruct2");
            _instruct3 = InitializeAudio("instruct3");
            _instruct4 = InitializeAudio("instruct4");
            _instruct5 = InitializeAudio("instruct5");
            _instruct6 = InitializeAudio("instruct6");
            _instruct7 = InitializeAudio("instruct7");
            _instruct8 = InitializeAudio("instruct8");
            _instruct9 = InitializeAudio("instruct9");
            _instruct22 = InitializeAudio("instruct22");
            _instruct23 = InitializeAudio("instruct23");
            _instruct24 = InitializeAudio("instruct24");
            _instruct25 = InitializeAudio("instruct25");
            _instruct26 = InitializeAudio("instruct26");
            _instruct27 = InitializeAudio("instruct27");
            _instruct28 = InitializeAudio("instruct28");
            _instruct29 = InitializeAudio("instruct29");
            _instruct30 = InitializeAudio("instruct30");
            _instruct31 = InitializeAudio("instruct31");
            _letsGoAudio = InitializeAudio("LetsGo");
            // Each question set is asked twice, once per phase, so 3 sets give 6 dots.
            _numQuestions = _wordMazeData.QuestionDatas.Count * 2;
            _progressDots = _progressDotsFactory.Create(_numQuestions, 5);
            // The state machine waits for the progress-dot assets before the next interaction.
            StateManager.WaitFor(_progressDots.Download());
            // Three buttons, matching the target word plus two distractors that SetupWords puts in
            // them.
            _words = new WordButton[3];
            for (int i = 0; i < _words.Length; i++)
            {
                IGraphic wordBackground = InitializeGraphic("word_panel");
                IGraphic wordHighlight = InitializeGraphic("word_panel_highlight");
                wordBackground.ZIndex = WordBackgroundZIndex;
                wordHighlight.ZIndex = WordBackgroundZIndex;
                IText wordText = InitializeText("", WordFontSize);
                wordText.SetColor(Colors.White);
                wordText.ZIndex = WordZIndex;
                _words[i] = new WordButton(wordText, wordBackground, wordHighlight);
            }
        }

        /// <summary>
        /// Positions and hides everything loaded in LoadMedia and subscribes the word buttons'
        /// press events, which ActivityCleanUp later removes.
        /// </summary>
        private void ConfigureMedia()
        {
            SetLocationAndHide(_titleScreen, _origin);
            SetLocationAndHide(_background, _origin);
            foreach (WordButton button in _words)
            {
                button.PressBegan += WordPressBegan;
                button.PressEnded += WordPressEnded;
            }
            foreach (IGraphic graphic in _wordIllustrations)
            {
                // With the registration point at the top center, every illustration is centered
                // horizontally on x 400.
                graphic.RegPoint = new Point(graphic.Width / 2, 0);
                graphic.Location = _sentenceGraphicLocation;
                Hide(graphic);
            }
            _wordIllustrationsBackground.RegPoint = new Point(_wordIllustrationsBackground.Width / 2, 0);
            // The shadow sits 5 px below the illustrations; they all share
            // _sentenceGraphicLocation, so index 0 stands for all of them.
            _wordIllustrationsBackground.Location = new Point(_wordIllustrations[0].Location.X, _wordIllustrations[0].Location.Y + 5);
            Hide(_wordIllustrationsBackground);
            _sentenceBackground1.ZIndex = SentenceZIndex;
            _sentenceBackground2.ZIndex = SentenceZIndex;
            _progressDots.Initialize();
            _progressDots.CenterOnScreenAtY(555);
            NavBar.LegacyShow(false, false);
            _progressDots.Hide();
            SetLocationAndHide(_questionMazel, _questionMazelLocation);
            SetLocationAndHide(_questionClosedMazel, _questionMazelLocation);
            SetLocationAndHide(_questionIncorrectMazel, _questionMazelLocation);
            // Puts the shadow's vertical middle on the mazel's bottom edge; for example, mazel y
            // 50, height 300 and shadow height 40 give a shadow at y 330.
            SetLocationAndHide(_questionMazelShadow, new Point(_questionMazelXLocation, _questionMazel.Location.Y + _questionMazel.Height - _questionMazelShadow.Height / 2));
        }

        private void Show(ISprite sprite)
        {
            sprite.Visible = true;
        }

        private void ShowWords()
        {
            foreach (WordButton word in _words)
                word.Show();
        }

        private void Hide(ISprite sprite)
        {
            sprite.Visible = false;
        }

        private void HideWords()
        {
            foreach (WordButton word in _words)
                word.Hide();
        }

        /// <summary>
        /// First throws InvalidOperationException if no button has IsCorrect set.
        /// </summary>
        private void HideCorrectWord()
        {
            _words.First(word => word.IsCorrect).HideCorrectText();
        }

        private void SetLocationAndHide(ISprite sprite, Point location)
        {
            sprite.Location = location;
            Hide(sprite);
        }

        #endregion

        #region WordMaze Logic

        /// <summary>
        /// Counts one possible point for the current skill, then deals the target and two
        /// distractors into the three buttons in random order and resets their look and state.
        /// </summary>
        private void SetupWords()
        {
            // Because this runs once per question in each phase, every question set adds two to
            // NumPossible.
            SkillsScores.NumPossible++;
            List<string> possible = new List<string>() { _wordMazeData.QuestionDatas[_setIndex].TargetWord, _wordMazeData.QuestionDatas[_setIndex].DistractorOne, _wordMazeData.QuestionDatas[_setIndex].DistractorTwo};
            _correctWord = _wordMazeData.QuestionDatas[_setIndex].TargetWord;
            // The target-word clip is reloaded for each set by number, and the L1 clip uses the
            // same name with the Phrase audio type.
            _correctWordAudio = InitializeAudio("TargetWord" + (_setIndex + 1));
            if (Student.L1 != Language.English)
                _correctWordAudioL1 = InitializeAudio("TargetWord" + (_setIndex + 1), AudioType.Phrase);
            int i = 0;
            // Draws without replacement: from [T, D1, D2], drawing index 1 puts D1 in slot 0 and
            // leaves [T, D2]; drawing 1 again puts D2 in slot 1, and T goes to slot 2. The three
            // entries fill exactly the three buttons.
            while (possible.Count > 0)
            {
                int rand = RandomFactory.Next(0, possible.Count);
                string target = possible[rand];
                _words[i].SetLocation(_wordBackgroundLocations[i]);
                _words[i].SetBackgroundLocation(_wordBackgroundHighlightLocations[i]);
                _words[i].Enable();
                _words[i].Unhighlight();
                _words[i].Ungray();
                _words[i].SetText(target);
                // IsCorrect is set by exact text match with the target word, and _correctButton
                // keeps the last match.
                _words[i].IsCorrect = target == _correctWord;
                _words[i].SetDraggable(true);
                if (_words[i].IsCorrect)
                    _correctButton = _words[i];
                possible.RemoveAt(rand);
                i++;
            }
            ShowWords();
        }

        /// <summary>
        /// Blanks out the correct word in the current sentence, picks a panel by measured width,
        /// and rebuilds the hotspot paragraph on that panel.
        /// </summary>
        private void SetupSentence()
        {
            if (_sentence != null)
                _sentence.Dispose();
            _sentenceAudio = InitializeAudio("TargetSentence" + (_setIndex + 1));
            string sentence = _wordMazeData.QuestionDatas[_setIndex].TargetSentenceText;
            // Only the first case-insensitive match is replaced, for example "The cat sat" with
            // "cat" becomes "The _ sat". If the word is missing, IndexOf gives -1 and Remove
            // throws ArgumentOutOfRangeException.
            int index = sentence.IndexOf(_correctWord, StringComparison.OrdinalIgnoreCase);
            sentence = sentence.Remove(index, _correctWord.Length);
            sentence = sentence.Insert(index, "_");
            // Measures the sentence with a ten-underscore blank to leave room for the dropped
            // word; this text is used only for its width.
            IText test = InitializeText(sentence.Replace("_", "__________"));
            test.FontSize = WordFontSize;
            _sentence = InitializeText(sentence);
            _sentence.ZIndex = SentenceZIndex;
            _sentence.SetColor(Colors.White);
            _sentence.FontSize = WordFontSize;
            // The single-line panel is used only when the measured text is more than 40 px
            // narrower than it.
            if (test.Width < _sentenceBackground1.Width - 40)
            {
                _sentenceBackground = _sentenceBackground1; 
                _sentenceBackground.Location = _sentenceLocation1;
            }
            else
            {
                _sentenceBackground = _sentenceBackground2;
                _sentenceBackground.Location = _sentenceLocation2;
            }
            if (_paragraphWithHotspots != null)
                _paragraphWithHotspots.Dispose();
            // The only hotspot word is the correct word, and the paragraph is sized to the chosen
            // panel.
            _paragraphWithHotspots = _paragraphWithHotspotsFactory.Create(_sentence.GetText(), new List<string>() { _correctWord }, null, WordFontSize, (int)_sentenceBackground.Width, (int)_sentenceBackground.Height);
            _paragraphWithHotspots.CurrentParagraph.SetColor(Colors.White);
            _paragraphWithHotspots.Enable();
            _paragraphWithHotspots.CurrentParagraph.ChangeParentTo(_sentenceBackground, false);
            _paragraphWithHotspots.CurrentParagraph.CenterAndLeftJustifyOnParent();
            _paragraphWithHotspots.SetUpHotSpots();
            // Keeps the paragraph text one level above its panel.
            _paragraphWithHotspots.CurrentParagraph.ZIndex = _sentenceBackground.ZIndex + 1;
        }

        private void HighlightWords()
        {
            foreach (WordButton word in _words)
                word.Highlight();
        }

        private void UnhighlightWords()
        {
            foreach (WordButton word in _words)
                word.Unhighlight();
        }

        #endregion

        #region Scoring

        /// <summary>
        /// Returns, creating it on first use, the score record for the skill of the current
        /// question set; this makes the result depend on _setIndex.
        /// </summary>
        private ActivityPercentageData SkillsScores
        {
            get
            {
                string skillName = _wordMazeData.QuestionDatas[_setIndex].SkillName;
                if (!_scoreResponses.ContainsKey(skillName))
                    _scoreResponses[skillName] = new ActivityPercentageData 
                    {
                        NumCorrect = 0,
                        NumPossible = 0
                    };

                return _scoreResponses[skillName];
            }
        }

        private void ScoreQuestion(bool isCorrect, bool isFirstAttempt)
        {
            // Response code 0 means correct, 1 means DistractorOne was chosen, and 2 means any
            // other word.
            int responseType = 0;
            if(!isCorrect)
                responseType = _selectedWordButton.Text.GetText() == _wordMazeData.QuestionDatas[_setIndex].DistractorOne ? 1 : 2;

            ActivityQuestionInfo activityQuestionInfo = new ActivityQuestionInfo
            {
                Response = Convert.ToInt16(isCorrect ? 0 : responseType),
                AttemptNumber = Convert.ToInt16(_attemptNumber),
                QuestionNumber =  Convert.ToInt16(_setIndex + 1)
            };

            SkillsScores.Responses.Add(activityQuestionInfo);

            // A point is credited only for a correct answer with no earlier miss on that question.
            if (isFirstAttempt && isCorrect)
            {
                    SkillsScores.NumCorrect++;
            }
        }

        /// <summary>
        /// Sends the per-skill records collected by ScoreQuestion.
        /// </summary>
        private void ScoreData()
        {
            SetPercentageScoresData(_scoreResponses);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Unsubscribes the press handlers added in ConfigureMedia before disposing each button.
        /// </summary>
        private void ActivityCleanUp()
        {
            foreach (WordButton button in _words)
            {
                button.PressBegan -= WordPressBegan;
                button.PressEnded -= WordPressEnded;
                button.Dispose();
            }
        }

        #endregion
    }
}
