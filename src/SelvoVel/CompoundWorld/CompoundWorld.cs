/*
 * Runs a compound-word lesson as a chain of numbered states. Each state is a method that switches
 * on StateManager.Interaction to do one step per interaction, and a step either waits on audio,
 * tweens or downloads or jumps to another state. For each loaded question the flow runs three
 * scored sections in turn: pick the compound word in a sentence, drag a splitter to divide it,
 * then choose its meaning from four shuffled answers. Each pick passes through
 * ClickCheckmarkState, and the check-mark handler that the section has subscribed (and later
 * removes) decides where the flow goes next. Fields are shared across states:
 * _currentQuestionIndex picks the question data, _incorrectCount drives hints and rewards, and
 * _answerStatus carries the verdict from the press handlers to the check mark. After each question
 * a final picture waits for the move-on arrow or a timer; after the last question a run-off video
 * plays and the per-skill scores are submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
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

namespace SelvoVel.CompoundWorld 
{
    [ProductFeature(Product.Core)]
    [ActivityVisibility(ReleaseLevel.Acceptance, ReleaseVisibility.Public)] 
    public class CompoundWorld : Activity 
    {
        /// <summary>
        /// Screen size used to center sprites horizontally and to park panels at or below the
        /// bottom edge; for example, the background's last scroll target in WordDivided is 0 - 600
        /// - 600 = -1200.
        /// </summary>
        private const int GameWidth = 800;
        private const int GameHeight = 600;

        // TEST properties for use by the unit test framework

        #region TEST PROPERTIES

        protected IButtonSprite test_checkMark
        {
            // Read-only accessors for the test framework. Each returns the matching private field
            // as it stands, so a value stays null until the state that creates it has run, as with
            // _cloud before the first SelectCompoundWord.
            get { return _checkMark; }
        }

        protected CompoundWorldData test_compoundWorldData
        {
            get { return _compoundWorldData; }
        }

        protected int test_currentQuestionIndex
        {
            get { return _currentQuestionIndex; }
        }

        protected string test_targetWord
        {
            get { return _targetWord; }
        }

        protected IText test_sentenceText
        {
            get { return _sentenceText; }
        }

        protected IGraphic test_cloud
        {
            get { return _cloud; }
        }

        /// <summary>
        /// The splitter behind this accessor is replaced in DivideWord for every question and
        /// disposed in WordDivided.
        /// </summary>
        protected IWordSplitter test_divider
        {
            get { return _wordSplitter; }
        }

        protected IGraphic test_wordBox
        {
            get { return _wordBox; }
        }

        protected IButtonSprite test_answerBox1
        {
            get { return _answerBox1; }
        }

        protected IButtonSprite test_answerBox2
        {
            get { return _answerBox2; }
        }

        protected IButtonSprite test_answerBox3
        {
            get { return _answerBox3; }
        }

        protected IButtonSprite test_answerBox4
        {
            get { return _answerBox4; }
        }

        #endregion // TEST PROPERTIES

        // CONSTANTS  ===========================================
        #region CONSTANTS

        protected const int IntroState = 10;
        /// <summary>
        /// State ids step by 10 from IntroState in the order of the nominal flow. The methods below
        /// are bound to them through the State attribute and reached with StateManager.GoToState.
        /// </summary>
        protected const int SelectCompoundWordState = IntroState + 10;
        protected const int ClickCheckmarkState = SelectCompoundWordState + 10;
        /// <summary>
        /// All three sections share ClickCheckmarkState: every press handler sends the flow there,
        /// and what a check-mark press then does depends on which Pressed handler the current
        /// section has attached.
        /// </summary>
        protected const int SelectCompoundWordCorrectState = ClickCheckmarkState + 10;
        protected const int SelectCompoundWordIncorrectState = SelectCompoundWordCorrectState + 10;
        protected const int DivideWordState = SelectCompoundWordIncorrectState + 10;
        protected const int DividerMovedCorrectState = DivideWordState + 10;
        protected const int DividerMovedIncorrectState = DividerMovedCorrectState + 10;
        protected const int WordDividedState = DividerMovedIncorrectState + 10;
        protected const int WhatDoesTheWordMeanState = WordDividedState + 10;
        protected const int WhatDoesTheWordMeanCorrectState = WhatDoesTheWordMeanState + 10;
        protected const int WhatDoesTheWordMeanIncorrectState = WhatDoesTheWordMeanCorrectState + 10;
        protected const int TargetIsState = WhatDoesTheWordMeanIncorrectState + 10;
        protected const int RunOffState = TargetIsState + 10;

        /// <summary>
        /// Layout constants; 570 is the y of the footer row that holds the progress dots and the
        /// check mark.
        /// </summary>
        private const int SentenceFontSize = 36;
        private const int FooterYPosition = 570;
        /// <summary>
        /// Offsets added to _currentQuestionIndex * 3 to address a question's progress dot: +0 for
        /// picking the word, +1 for dividing it, +2 for its meaning. For question index 2 the dots
        /// are 6, 7 and 8.
        /// </summary>
        private const int DivideWordQuestionOffset = 1;
        private const int WhatIsTargetWordQuestionOffset = 2;
        /// <summary>
        /// Pause passed to Delay after each base word is read aloud, in WordDivided and in the
        /// first meaning hint.
        /// </summary>
        private const int ReadThisWordDelay = 1250;

        #endregion // CONSTANTS

        // LOCAL MEMBERS  ========================================
        #region LOCAL MEMBERS

        // order of questions is: Q1 SelectCompoundWordState, Q1 DivideWordState, Q1 WhatDoesTheWordMeanState, Q2 SelectCompoundWordState, Q2 DivideWordState...
        private int _currentSkillSection = 1; // 1 = compound words, 2 = dividing, 3 = WhatDoesTheWordMean
        /// <summary>
        /// _currentQuestionIndex indexes QuestionDatas and the 'Q' + n media names (n = index + 1),
        /// and it advances only in OnMoveOnButton. _currentQuestion instead counts sections and is
        /// incremented at the start of each one, so question index 1 reports question numbers 4, 5
        /// and 6.
        /// </summary>
        private int _currentQuestionIndex;
        private int _currentQuestion;
        /// <summary>
        /// _incorrectCount is reset when each section starts and selects the reward color and the
        /// escalating hints. _attemptNumber counts every check-mark submission in the section and
        /// is sent with each scored response.
        /// </summary>
        private int _incorrectCount;
        private int _attemptNumber;
        /// <summary>
        /// Words already judged wrong in the current sentence, kept so that
        /// SelectTheCompoundWordAudioOnStopped can gray them again after the whole sentence is
        /// unhighlighted. The list is cleared when each question starts.
        /// </summary>
        private List<TextInstance> _grayedWordsInSentence = new List<TextInstance>(); // which sentences in the cloud are already attempted and wrong response
        /// <summary>
        /// Shuffled in place for each meaning question. Position i holds the index into the answer
        /// text and audio lists for box i + 1, and the box whose entry is 0 is correct.
        /// </summary>
        private readonly List<int> _answerOrder = new List<int> { 0, 1, 2, 3 }; // always answer 0 is the correct answer
        /// <summary>
        /// Verdict of the latest selection. The press handlers write it and whichever check-mark
        /// handler is attached reads it.
        /// </summary>
        private CorrectStatus _answerStatus = CorrectStatus.Unselected;
        /// <summary>
        /// Keyed by the skill name of the current question and section. SkillsScores creates
        /// entries on first use and ScoreData submits the whole dictionary.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scoreResponses = new Dictionary<string, ActivityPercentageData>(); // scores inside index == skill
        private AudioSequence _selectCompoundWordCorrectSequence;
        private AudioSequence _selectCompoundWordIncorrectSequence;
        private AudioSequence _divideWordIncorrectSequence;
        private AudioSequence _whatIsTargetWordIncorrectSequence;
        private AudioSequence _targetWordIsSequence;

        /// <summary>
        /// Loaded once in the constructor; every QuestionDatas lookup goes through
        /// _currentQuestionIndex.
        /// </summary>
        private readonly CompoundWorldData _compoundWorldData;
        /// <summary>
        /// Three dots per question, one per section; this sets how many progress dots are created.
        /// </summary>
        private int _numScorableQuestions;

        private readonly IProgressDotsFactory _progressDotsFactory;
        private IProgressDots _progressDots;

        private readonly ITickerTapeVisualizerFactory _tickerTapeVisualizerFactory;
        private ITickerTapeVisualizer _tickerTapeVisualizer;

        private readonly IWordSplitterFactory _wordSplitterFactory;

        /// <summary>
        /// Sentence audio sequence of the current question. It is also handed to the ticker-tape
        /// visualizer together with the sentence text.
        /// </summary>
        private AudioSequence _sequence;

        private IButtonSprite _checkMark;

        /// <summary>
        /// Whether the flashing check-mark prompt has played in the current section. DivideWord and
        /// WhatDoesTheWordMean clear it only in the first question, so the prompt plays at most
        /// once per section and only in the first question.
        /// </summary>
        private bool _clickHereInstructionsPlayed;

        private IGraphic _splashScreen;
        private IGraphic _background;
        private IGraphic _backgroundGrass;
        private IGraphic _cloud;
        private IGraphic _wordBox;
        private IGraphic _answerPanel;
        private IGraphic _finalPicture;
        private IButtonSprite _answerBox1;
        private IButtonSprite _answerBox2;
        private IButtonSprite _answerBox3;
        private IButtonSprite _answerBox4;

        private IAudio _backgroundMusic;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _laserCorrectSfx;
        private IAudio _laserIncorrectSfx;
        private IAudio _laserHumSfx;

        private IAudio _introAudio;
        private IAudio _sentenceAudio;
        private IAudio _selectTheCompoundWordAudio;
        private IAudio _greatJobAudio;
        private IAudio _clickHereAudio;
        private IAudio _thatsNotACompoundWordAudio;
        private IAudio _tryAgainAudio;
        private IAudio _rememberACompoundWordIsAudio;
        private IAudio _chooseThisOneAudio;
        private IAudio _targetWordAudio;
        private IAudio _isACompoundWordAudio;
        private IAudio _splitTheWordAudio;
        private IAudio _dragTheBarAudio;
        private IAudio _notQuiteAudio;
        private IAudio _theseAreTheTwoWordsAudio;
        private IAudio _listenToEachPartAudio;
        private IAudio _tryUsingContextAudio;
        private IAudio _readThisWordAudio;
        private IAudio _nowReadThisWordAudio;
        private IAudio _whatIsTargetWordAudio;
        private IAudio _answer1Audio;
        private IAudio _answer2Audio;
        private IAudio _answer3Audio;
        private IAudio _answer4Audio;
        private IAudio _targetWordIsAudio;
        private IAudio _correctSentenceAudio;
        private IAudio _targetBaseWord1Audio;
        private IAudio _targetBaseWord2Audio;
        private IAudio _readTheSentenceThenMoveOnAudio;
        private IAudio _letsGoAudio;

        private IText _sentenceText;
        private IText _targetWordText;
        private IText _targetBaseWord1;
        private IText _targetBaseWord2;
        private IText _answerText1;
        private IText _answerText2;
        private IText _answerText3;
        private IText _answerText4;
        private IVideo _runOffVideo;

        private IAnimation _wordSplitterLaserAnim;

        /// <summary>
        /// _correctAnswerNum is the 1-based box that holds the correct meaning. _selectedAnswerNum
        /// is the response sent with scoring, and its meaning depends on the section: the 1-based
        /// word position in the sentence, the letter count of the first base word, or the 1-based
        /// answer box.
        /// </summary>
        private int _correctAnswerNum;
        private int _selectedAnswerNum;
        /// <summary>
        /// Split position reported by the word splitter when the separator is released; it is
        /// compared with the length of the first base word.
        /// </summary>
        private int _selectedCharacterIndex;
        /// <summary>
        /// The word picked last, or null until the first press of each question. Its Text and
        /// WholeInstance are used to gray and disable it when the pick is wrong.
        /// </summary>
        private TextInstance _selectedWordInSentence;
        /// <summary>
        /// Set after the second wrong word pick, when only the target word is left enabled; it
        /// keeps SentenceTextOnPressed from unhighlighting the previous pick.
        /// </summary>
        private bool _onlyAllowTargetWordToBeSelected;
        private string _targetWord;

        /// <summary>
        /// The two halves of the word box that hold the base words after the split, and the strip
        /// on the final picture that holds the sentence. All three are replaced for each question.
        /// </summary>
        private IRectangleSprite _baseWord1Rect;
        private IRectangleSprite _baseWord2Rect;
        private IRectangleSprite _sentenceRect;

        private IWordSplitter _wordSplitter;
        /// <summary>
        /// Calls OnMoveOnButton when it fires, in case the move-on arrow on the final picture is
        /// not pressed.
        /// </summary>
        private IActivityTimer _moveOnTimer;

        /// <summary>
        /// Selection verdict. Unselected is set only by SetAnswerToUnselected, which DivideWord
        /// calls.
        /// </summary>
        protected enum CorrectStatus
        {
            Correct,
            Incorrect,
            Unselected
        }

        #endregion

        // CODE  =================================================
        #region CODE
        // constructor ------------------------
        public CompoundWorld(
            ActivityDependencies dependencies,
            IProgressDotsFactory progressDotsFactory,
            ITickerTapeVisualizerFactory tickerTapeVisualizerFactory,
            IWordSplitterFactory wordSplitterFactory)
            : base(dependencies)
        {
            // The factories are stored for later states. The question data is fetched at once
            // through the base class's DynamicDataProvider and DataSet, which are read after
            // base(dependencies) has run.
            _progressDotsFactory = progressDotsFactory;
            _tickerTapeVisualizerFactory = tickerTapeVisualizerFactory;
            _wordSplitterFactory = wordSplitterFactory;
            _compoundWorldData = new CompoundWorldDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        // states ---------------------------
        
        [State(IntroState)]
        public void Intro()
        {
            // Every state method is a switch over steps. StateManager.Interaction selects the
            // step, and a step that hands a task to WaitFor is meant to finish it before the next
            // step. Once the listed steps run out, the default branch calls RepeatInteraction, so
            // the state idles until a handler calls GoToState.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Media and counters are set up before anything is shown. LoadIntroMedia waits
                    // on the progress-dot download, and step 1 relies on that download before it
                    // calls Initialize.
                    LoadIntroMedia();
                    _currentQuestionIndex = 0;
                    _currentQuestion = 0;
                    _incorrectCount = 0;
                    _attemptNumber = 0;
                    break;

                case 1:
                    // The dots are initialized after the download waited on in step 0, hidden
                    // until the first question, and moved to x 45 on the footer line.
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    _progressDots.Hide();
                    _progressDots.Location = new Point(45, FooterYPosition);
                    _checkMark.Visible = false;
                    // Centers the check mark horizontally and on the footer line: an 80 by 60
                    // sprite lands at ((800 - 80) / 2, 570 - 30) = (360, 540).
                    _checkMark.Location = new Point(((GameWidth) - _checkMark.Width) / 2, FooterYPosition - (_checkMark.Height/2));
                    StateManager.WaitFor(AudioManager.Play(_introAudio, false));
                    break;

                case 2:
                    // The splash screen is removed once the intro audio waited on in step 1 is
                    // done.
                    _splashScreen.Dispose();
                    break;

                case 3:
                    StateManager.GoToState(SelectCompoundWordState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SelectCompoundWordState)]
        public void SelectCompoundWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Starts section 1 of the current question. In this step _currentSkillSection
                    // must be set to 1 before SkillsScores is read, so that the possible point is
                    // counted under this question's SkillName1.
                    DisableUserInput(true);
                    // Moves _currentQuestion to this section's number, for example from 3 to 4
                    // when the second question starts.
                    _currentQuestion++;
                    _grayedWordsInSentence.Clear();
                    _attemptNumber = 0;
                    _incorrectCount = 0;
                    _onlyAllowTargetWordToBeSelected = false;
                    _currentSkillSection = 1;
                    // Counts one possible point in the bucket chosen by the _currentSkillSection
                    // value set a few lines above.
                    SkillsScores.NumPossible++;
                    _progressDots.Show();
                    // Clearing the previous pick tells SentenceTextOnPressed that nothing is
                    // selected yet in this sentence.
                    _selectedWordInSentence = null;
                    _checkMark.Disable();

                    // Removes the final picture left over from the previous question's TargetIs.
                    if (_finalPicture != null) _finalPicture.Dispose();

                    // Resets the scrolling background to its first position.
                    // SelectCompoundWordCorrect later moves it to -813 and WordDivided moves it to
                    // -1200.
                    _background.Location = new Point(0, -515);
                    // Loaded for each question because the clip name carries the 1-based question
                    // number, for example Q3SentenceAudio for index 2.
                    _sentenceAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "SentenceAudio", AudioType.Dialog);

                        // on state 0, and first question
                    if (_currentQuestionIndex == 0)
                    {
                        // Created once, in the first question, and reused afterwards. Its start
                        // and stop handlers highlight the whole sentence while it plays and
                        // restore the grays when it stops.
                        _selectTheCompoundWordAudio = InitializeAudio("Instruct2", AudioType.Dialog);
                        _selectTheCompoundWordAudio.Started += SelectTheCompoundWordAudioOnStarted;
                        _selectTheCompoundWordAudio.Stopped += SelectTheCompoundWordAudioOnStopped;
                        _cloud = InitializeGraphic("Cloud");
                    }

                    // Disposes the previous question's sentence before a new one is built on the
                    // cloud.
                    if (_sentenceText != null) _sentenceText.Dispose();

                        // set default visibility
                    _cloud.Visible = true;
                    // The check mark is shown here but stays disabled until a word is picked.
                    _checkMark.Visible = true;

                        // hook up events
                    _checkMark.Pressed += SelectCompoundWordCheckMarkOnPressed;

                    // The sentence is laid out on the cloud, positioned in step 1 and kept hidden
                    // until step 2.
                    _sentenceText = InitializeText(_compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetSentence, _cloud);
                    _sentenceText.SetHighlightColor(Colors.OrangeRed);
                    _sentenceText.FontSize = SentenceFontSize;
                    _sentenceText.WordWrap = true;
                    _sentenceText.Pressed += SentenceTextOnPressed;
                    _sentenceText.Enable();
                    _sentenceText.Visible = false;

                    // Kept as a string for the exact comparison with the pressed word in
                    // SentenceTextOnPressed.
                    _targetWord = _compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetWord;
                    _sequence = InitializeAudioSequence(new[] { _sentenceAudio });
                    break;

                case 1:
                    // Centers the cloud horizontally at y 65, then lays the sentence out on it and
                    // lifts it by 25.
                    _cloud.Location = new Point((GameWidth - _cloud.Width) / 2, 65);
                    _sentenceText.CenterAndLeftJustifyOnParent(70);
                    _sentenceText.Location = new Point(_sentenceText.X, _sentenceText.Y - 25);
                    break;

                case 2:
                    // The visualizer is bound to the sentence sequence before that sequence plays
                    // in step 3, and step 4 disposes it once the sequence is done.
                    _tickerTapeVisualizer = _tickerTapeVisualizerFactory.Create(_sequence, _sentenceText);
                    _sentenceText.Visible = true;
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sequence));

                    break;

                case 4:
                    _tickerTapeVisualizer.Dispose();
                    // The selection instruction plays only after the sentence has been read.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectTheCompoundWordAudio));
                    break;

                case 5:
                    // _currentQuestion is 1 only in the first question's first section, so the
                    // looping background music starts once for the whole activity.
                    if (_currentQuestion == 1)
                    {
                        AudioManager.PlaySfx(_backgroundMusic, 1.5f, loop:true);
                    }

                    // Opens input; the state then idles until SentenceTextOnPressed moves the flow
                    // to ClickCheckmarkState.
                    EnableUserInput(15000);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ClickCheckmarkState)]
        public void ClickCheckmark()
        {
            switch (StateManager.Interaction)
            {
                // Reached after every pick in every section, so it can run many times per
                // question. Step 0 prepares the click-here prompt only in the first question and
                // only while it has not played in the current section; the prompt flashes the
                // check mark while it speaks.
                case 0:
                    // determine if "click here" is needed
                    if ((_currentQuestionIndex == 0) && (!_clickHereInstructionsPlayed))
                    {
                        _clickHereAudio = InitializeAudio("Instruct5", AudioType.Dialog);
                        _clickHereAudio.Started += (sender, args) => _checkMark.StartFlashing();
                        _clickHereAudio.Stopped += (sender, args) => _checkMark.StopFlashing();
                    }
                    break;
                    
                case 1:
                    // The test from step 0 is repeated because step 0 does not set the flag.
                    // Setting it here makes a second pick in the same section skip the prompt;
                    // otherwise the prompt created in the first question is only registered as the
                    // last instruction.
                    if ((_currentQuestionIndex == 0) && (!_clickHereInstructionsPlayed))
                    {
                        _clickHereInstructionsPlayed = true;
                        StateManager.WaitFor(AudioManager.PlayInstruction(_clickHereAudio));
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_clickHereAudio);
                    }

                    // The check mark is enabled on every path, so a press reaches whichever
                    // section handler is currently subscribed.
                    EnableUserInput(15000);
                    _checkMark.Enable();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SelectCompoundWordCorrectState)]
        public void SelectCompoundWordCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached from SelectCompoundWordCheckMarkOnPressed. Step 0 scores the section
                    // and waits on the correct sound; the dialog clips are loaded here because
                    // their names depend on the question number.
                    DisableUserInput(true);
                    _attemptNumber++;
                    _correctSfx = InitializeAudio("Correct_sfx", AudioType.ActionBefore);
                    _greatJobAudio = InitializeAudio("Instruct11", AudioType.Dialog);
                    _targetWordAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "TargetWordAudio", AudioType.Dialog);
                    _isACompoundWordAudio = InitializeAudio("Instruct12", AudioType.Dialog);

                    // The reward depends on the misses so far in this section. No miss gives a
                    // passed dot and a green bit, one gives a partially passed dot and a yellow
                    // bit, and two or more give a red bit and leave the failed dot set by the
                    // incorrect state. For question index 1 the dot is 3.
                    switch (_incorrectCount)
                    {
                        case 0:
                            _progressDots.SetStatus(ProgressStatus.Passed, _currentQuestionIndex * 3);  
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);   // first correct answer - add green
                            break;
                        case 1:
                            _progressDots.SetStatus(ProgressStatus.PartiallyPassed, _currentQuestionIndex * 3);  
                            RewardManager.AddBoosterBit(BoosterBitColor.Yellow);  // one incorrect answer - add yellow
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);     // if 2 or more incorrect answers - add red
                            break;
                    }
                    // Counts toward NumCorrect only when no wrong pick came before it.
                    ScoreQuestion(true, _incorrectCount == 0);

                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f));

                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_greatJobAudio));
                    break;

                case 2:
                    // Says the target word, then the is-a-compound-word clip.
                    _selectCompoundWordCorrectSequence = InitializeAudioSequence(new[] { _targetWordAudio, _isACompoundWordAudio});
                    StateManager.WaitFor(AudioManager.Play(_selectCompoundWordCorrectSequence));  
                    // The handler is removed here so that check-mark presses in the next section
                    // do not route back into this section's states.
                    _checkMark.Pressed -= SelectCompoundWordCheckMarkOnPressed;
                    _sentenceText.Disable();
                    break;

                case 3:
                    // Scrolls the background and lifts the cloud off the top in the same step;
                    // both tweens are handed to WaitFor.
                    StateManager.WaitFor(_background.MoveTo(new Point(0, -813), 2000, EaseType.Linear));
                    StateManager.WaitFor(_cloud.MoveTo(new Point(0, -400), 2000, EaseType.InSine)); // move cloud off screen
                    break;

                case 4:
                    // Clears the selection highlight before the sentence text is used again in
                    // TargetIs.
                    _sentenceText.UnHighlightAllText();
                    StateManager.WaitFor(Delay(500));
                    break;

                case 5:
                    StateManager.GoToState(DivideWordState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SelectCompoundWordIncorrectState)]
        public void SelectCompoundWordIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached when the check mark is pressed on a wrong word. The word is grayed
                    // and disabled so it cannot be picked again, and it is stored so its gray
                    // survives later full-sentence highlights.
                    DisableUserInput(true);
                    _attemptNumber++;
                    _incorrectCount++;
                    _sentenceText.GrayText(_selectedWordInSentence.Text, _selectedWordInSentence.WholeInstance);
                    _sentenceText.DisableWord(_selectedWordInSentence.Text, _selectedWordInSentence.WholeInstance);
                    _grayedWordsInSentence.Add(_selectedWordInSentence);

                    // initialize all the audio that start/stop callbacks use
                    if (_incorrectCount == 1)
                    {
                        // Created on the first miss of each question. The Started handler of the
                        // choose-this-one clip starts flashing the target word through the blink
                        // manager, and SentenceTextOnPressed stops the flashing.
                        _incorrectSfx = InitializeAudio("Incorrect_sfx", AudioType.ActionBefore);
                        _thatsNotACompoundWordAudio = InitializeAudio("Instruct13", AudioType.Dialog);
                        _rememberACompoundWordIsAudio = InitializeAudio("Instruct3", AudioType.Dialog);
                        _chooseThisOneAudio = InitializeAudio("Instruct14", AudioType.Dialog);
                        _chooseThisOneAudio.Started += (sender, args) => FlashWord(_sentenceText, _targetWord);
                    }
                    break;

                case 1:
                    // Every miss marks the dot as failed and records a wrong response with the
                    // current attempt number.
                    _progressDots.SetStatus(ProgressStatus.Failed, _currentQuestionIndex * 3);  
                    ScoreQuestion(false, _incorrectCount == 0);

                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f));

                    break;

                case 2:
                    // The state does not advance on its own: the sentence and input are enabled
                    // again and the flow waits for another pick.
                    _sentenceText.Enable();

                    EnableUserInput(15000);

                    // on first incorrect, say "that's not a compound word", then remember cw is...
                    if (_incorrectCount == 1)
                    {
                        // On the first miss the hint explains compound words and repeats the
                        // selection instruction. On later misses only the target word is left
                        // enabled and is pointed out, so the next pick has to be the target.
                        _selectCompoundWordIncorrectSequence = InitializeAudioSequence(new[] { _thatsNotACompoundWordAudio, _rememberACompoundWordIsAudio, _selectTheCompoundWordAudio });
                    } 
                    else  // otherwise, just say "that's not a compound word"
                    {
                        _selectCompoundWordIncorrectSequence = InitializeAudioSequence(new[] { _thatsNotACompoundWordAudio, _chooseThisOneAudio });
                        _sentenceText.DisableAllWords();
                        _sentenceText.EnableWord(_targetWord, 1); // ignoring for performance reasons, this is always an index == 1, no need to ignore case
                        _onlyAllowTargetWordToBeSelected = true;
                    }

                    // Played without WaitFor, so step 2 ends while the hint is still speaking; a
                    // new pick cuts it off through InterruptAudioSequence.
                    AudioManager.Play(_selectCompoundWordIncorrectSequence);

                    // Sets the last instruction: the selection instruction after one miss, the
                    // choose-this-one clip after more.
                    AudioManager.SetLastInstruction(_incorrectCount < 2 ? _selectTheCompoundWordAudio : _chooseThisOneAudio);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DivideWordState)]
        public void DivideWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Starts section 2. _currentSkillSection is set before SkillsScores is read so
                    // the possible point counts under SkillName2, and the answer status is reset
                    // so an earlier verdict cannot carry over.
                    DisableUserInput(true);
                    _currentQuestion++;
                    _attemptNumber = 0;
                    SetAnswerToUnselected();
                    _incorrectCount = 0;
                    _currentSkillSection = 2;
                    SkillsScores.NumPossible++;
                    // The cloud is hidden and parked just above the screen, and
                    // WhatDoesTheWordMeanIncorrect can slide it back down from there as a hint.
                    _cloud.Visible = false;
                    _cloud.Location = new Point(_cloud.X, -_cloud.Height);
 
                    // The instruction clips, the word box and the laser sounds are created in the
                    // first question and reused. The click-here flag is cleared so the check-mark
                    // prompt plays again in this section.
                    if (_currentQuestionIndex == 0)
                    {
                        _clickHereInstructionsPlayed = false;
                        _splitTheWordAudio = InitializeAudio("Instruct4", AudioType.Dialog);
                        _dragTheBarAudio = InitializeAudio("Instruct4x", AudioType.Dialog);
                        _wordBox = InitializeGraphic("WordBox");
                        _laserCorrectSfx = InitializeAudio("Laser_Correct_sfx", AudioType.ActionBefore);
                        _laserIncorrectSfx = InitializeAudio("Laser_Incorrect_sfx", AudioType.ActionBefore);
                        _laserHumSfx = InitializeAudio("Laser_Hum_sfx", AudioType.ActionBefore);
                    }

                    // Subscribes this section's check-mark handler; WordDivided removes it.
                    _checkMark.Pressed += DivideWordCheckMarkOnPressed;
                    _checkMark.Disable();
                    _checkMark.Visible = true;
                    if (_targetWordText != null) _targetWordText.Dispose();

                    // The whole target word, placed 10 above the box's center. It is hidden here
                    // and shown again in the meaning section.
                    _targetWordText = InitializeText(_compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetWord, _wordBox);
                    _targetWordText.CenterOnParent();
                    _targetWordText.Location = new Point(_targetWordText.X, _targetWordText.Y - 10);

                    _targetWordText.FontSize = 60;
                    _targetWordText.Visible = false;

                    _wordBox.Visible = true;
                    _wordBox.Location = new Point((GameWidth - _wordBox.Width) / 2, 100);

                    // A new laser animation is made for each question because DividerMovedCorrect
                    // disposes it.
                    _wordSplitterLaserAnim = InitializeAnimation("WordDividerLaser");

                    // The splitter has to finish downloading before step 1 lays it out.
                    _wordSplitter = _wordSplitterFactory.Create(_compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetWord, Point.Origin, MediaSet, 
                        "WordDivider", "WordDividerHi", _wordBox, 25, 60);
                    StateManager.WaitFor(_wordSplitter.Download());
                    break;

                case 1:
                    // Lays the splitter out after the download waited on in step 0, with the word
                    // lifted by 13.
                    _wordSplitter.WordLocationAdjustment = new Point(0, -13);
                    _wordSplitter.Layout();
                    // These lambdas read _wordSplitter when the clip plays, so they act on the
                    // current question's splitter.
                    _dragTheBarAudio.Started += (sender, args) => _wordSplitter.StartFlashingSeparator();
                    _dragTheBarAudio.Stopped += (sender, args) => _wordSplitter.StopFlashingSeparator();
                    // Press-began starts the laser hum; press-ended records the split and moves
                    // the flow to ClickCheckmarkState.
                    _wordSplitter.SeparatorPressBegan += WordSplitterOnSeparatorPressBegan;
                    _wordSplitter.SeparatorPressEnded += WordSplitterOnSeparatorPressEnded;

                    EnableUserInput(15000);

                    StateManager.WaitFor(AudioManager.PlayInstruction(_splitTheWordAudio));
          
                    break;

                case 2:
                    // The second instruction plays after the first one ends and flashes the
                    // separator while it speaks.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_dragTheBarAudio));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DividerMovedCorrectState)]
        public void DividerMovedCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached from DivideWordCheckMarkOnPressed when the split matches. Step 0
                    // centers the laser animation on the separator, scores the section, and plays
                    // the laser sound together with the animation.
                    DisableUserInput(true);
                    _attemptNumber++;
                    // Center alignment: a separator at x 300 and 20 wide, with a 100-wide
                    // animation, gives 300 + (10 - 50) = 260, so the two centers line up. The same
                    // is done for y.
                    Point locationPoint = new Point(_wordSplitter.SeparatorLocation.X + (_wordSplitter.SeparatorWidth / 2.0 - _wordSplitterLaserAnim.Width / 2.0), _wordSplitter.SeparatorLocation.Y + (_wordSplitter.SeparatorHeight / 2.0 - _wordSplitterLaserAnim.Height / 2.0));
                    _wordSplitterLaserAnim.Location = locationPoint;
                    _greatJobAudio = InitializeAudio("Instruct11", AudioType.Dialog);

                    switch (_incorrectCount)
                    {
                        case 0:
                            // Same reward rule as in the word-pick section, on dot
                            // _currentQuestionIndex * 3 + 1.
                            _progressDots.SetStatus(ProgressStatus.Passed, _currentQuestionIndex * 3 + DivideWordQuestionOffset);
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);   // first correct answer - add green
                            break;
                        case 1:
                            _progressDots.SetStatus(ProgressStatus.PartiallyPassed, _currentQuestionIndex * 3 + DivideWordQuestionOffset);
                            RewardManager.AddBoosterBit(BoosterBitColor.Yellow);  // one incorrect answer - add yellow
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);     // if 2 or more incorrect answers - add red
                            break;
                    }
                    ScoreQuestion(true, _incorrectCount == 0);
                    StateManager.WaitFor(AudioManager.PlaySfx(_laserCorrectSfx, 0.5f));

                        // start the laser anim, and stop the the flashing circle separator
                    _wordSplitter.HideSeparator();
                    // The separator is hidden while the laser plays and shown again in step 1.
                    StateManager.WaitFor(_wordSplitterLaserAnim.Play(true, -1, -1));
                    break;

                case 1:
                    _wordSplitterLaserAnim.Visible = false;
                    _wordSplitter.ShowSeparator();  // show the svg from the anim
                    StateManager.WaitFor(AudioManager.PlayInstruction(_greatJobAudio));
                    break;

                case 2:
                    // The animation is disposed after use, and DivideWord builds a new one for the
                    // next question.
                    _wordSplitterLaserAnim.Dispose(); // we can recycle only if we dispose and re-init
                    break;

                case 3:
                    StateManager.GoToState(WordDividedState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DividerMovedIncorrectState)]
        public void DividerMovedIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached when the split does not match. Only two tries are given: after the
                    // first miss, input reopens for another drag; after the second, the flow moves
                    // on without a correct split.
                    DisableUserInput(true);
                    _attemptNumber++;
                    _incorrectCount++;
                    _notQuiteAudio = InitializeAudio("Instruct16", AudioType.Dialog);
                    _tryAgainAudio = InitializeAudio("Instruct15", AudioType.Dialog);
                    break;

                case 1:
                        // only track progress dots on the first incorrect attempt
                    if (_incorrectCount == 1)
                    {
                        // The dot and the score are written only on the first miss, so a second
                        // miss adds no further response.
                        _progressDots.SetStatus(ProgressStatus.Failed, _currentQuestionIndex * 3 + DivideWordQuestionOffset);
                        ScoreQuestion(false, _incorrectCount == 0);
                    }
                    StateManager.WaitFor(AudioManager.PlaySfx(_laserIncorrectSfx, 0.5f));
                    break;

                case 2:
                    // Input comes back, together with the try-again clip, only after the first
                    // miss; the second miss just says not quite.
                    if (_incorrectCount == 1)
                    {
                        EnableUserInput(15000);
                        _divideWordIncorrectSequence = InitializeAudioSequence(new[] {_notQuiteAudio, _tryAgainAudio});
                    }
                    else
                    {
                        _divideWordIncorrectSequence = InitializeAudioSequence(new[] { _notQuiteAudio });
                    }

                    StateManager.WaitFor(AudioManager.Play(_divideWordIncorrectSequence));
                    AudioManager.SetLastInstruction(_dragTheBarAudio);
                    break;

                case 3:
                    // On the second miss a red bit is added here, because DividerMovedCorrect,
                    // which adds the bit otherwise, is skipped, and the word is then shown divided
                    // anyway. After the first miss the state waits for another drag.
                    if (_incorrectCount > 1)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);     // if 2 or more incorrect answers - add red
                        StateManager.GoToState(WordDividedState);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        [State(WordDividedState)]
        public void WordDivided()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Replaces the splitter with the two base words, each shown in its own half of
                    // the word box.
                    DisableUserInput(true);
                    _wordSplitter.Dispose();
                    if (_baseWord1Rect != null) _baseWord1Rect.Dispose();
                    if (_baseWord2Rect != null) _baseWord2Rect.Dispose();

                    // The halves start 42 in from the left and stop 42 short of the right. For a
                    // 600-wide box they are Rect(42, 0, 300, h) and Rect(300, 0, 258, h).
                    _baseWord1Rect = InitializeRectangleSprite(new Rect(42, 0, _wordBox.Width / 2, _wordBox.Height), _wordBox);
                    _baseWord2Rect = InitializeRectangleSprite(new Rect(_wordBox.Width / 2, 0, _wordBox.Width / 2 - 42, _wordBox.Height), _wordBox);

                    _targetBaseWord1 = InitializeText(_compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetBaseWord1, _baseWord1Rect);
                    _targetBaseWord1.FontSize = 60;
                    _targetBaseWord1.SetHighlightColor(Colors.OrangeRed);
                    CenterTextVertically(_targetBaseWord1);
                    // The first word sits 10 from the left edge of its half and 10 above its
                    // vertical center.
                    _targetBaseWord1.Location = new Point(10, _targetBaseWord1.Y - 10);

                    _targetBaseWord2 = InitializeText(_compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetBaseWord2, _baseWord2Rect);
                    _targetBaseWord2.FontSize = 60;
                    _targetBaseWord2.SetHighlightColor(Colors.OrangeRed);
                    CenterTextVertically(_targetBaseWord2);
                    // The second word is right-aligned 10 inside its half: with a 258-wide half
                    // and a 120-wide word, x = 258 - 10 - 120 = 128.
                    _targetBaseWord2.Location = new Point(_baseWord2Rect.Width - 10 - _targetBaseWord2.NaturalWidth, _targetBaseWord2.Y - 10);

                    // Unhooked so that a later check-mark press is not taken as a split.
                    _checkMark.Pressed -= DivideWordCheckMarkOnPressed;

                    _theseAreTheTwoWordsAudio = InitializeAudio("Instruct6", AudioType.Dialog);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_theseAreTheTwoWordsAudio));
                    // Each base word is highlighted while its clip plays.
                    _readThisWordAudio = InitializeAudio("Instruct7", AudioType.Dialog);
                    _nowReadThisWordAudio = InitializeAudio("Instruct8", AudioType.Dialog);

                    _readThisWordAudio.Started += (sender, args) => _targetBaseWord1.HighlightAllText();
                    _readThisWordAudio.Stopped += (sender, args) => _targetBaseWord1.UnHighlightAllText();

                    _nowReadThisWordAudio.Started += (sender, args) => _targetBaseWord2.HighlightAllText();
                    _nowReadThisWordAudio.Stopped += (sender, args) => _targetBaseWord2.UnHighlightAllText();
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_readThisWordAudio));
                    // Sound effects pause while the base words are read and resume in step 5,
                    // after the second delay.
                    AudioManager.PauseAllSfx();

                    break;

                case 3:
                    StateManager.WaitFor(Delay(ReadThisWordDelay));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_nowReadThisWordAudio));
                    break;

                case 5:
                    StateManager.WaitFor(Delay(ReadThisWordDelay));
                    AudioManager.ResumeAllSfx();
                    break;

                case 6:
                    // Scrolls the background to -600 - 600 = -1200 over 3000.
                    StateManager.WaitFor(_background.MoveTo(new Point(0, -GameHeight - GameHeight), 3000, EaseType.Linear));
                    break;

                case 7:
                    StateManager.GoToState(WhatDoesTheWordMeanState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WhatDoesTheWordMeanState)]
        public void WhatDoesTheWordMean()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Starts section 3. _currentSkillSection must be 3 before
                    // SkillsScores.NumPossible is touched, so that the point counts under
                    // SkillName3.
                    DisableUserInput(true);
                    _currentQuestion++;
                    _attemptNumber = 0;
                    if (_currentQuestionIndex == 0)
                    {
                        _clickHereInstructionsPlayed = false;
                    }
                    _incorrectCount = 0;
                    _currentSkillSection = 3;
                    SkillsScores.NumPossible++;

                        // set up base words
                    _targetWordText.Visible = true;
                    // Shows the whole target word again in place of the split halves;
                    // WhatDoesTheWordMeanIncorrect swaps them back as a hint.
                    _targetBaseWord1.Visible = false;
                    _targetBaseWord2.Visible = false;

                        // set up check mark
                    _checkMark.Disable();
                    // The question clip is loaded for each question by its number. The check mark
                    // gets this section's handler, which WhatDoesTheWordMeanCorrect removes.
                    _whatIsTargetWordAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "WhatIsTargetWordAudio", AudioType.Dialog);
                    _checkMark.Pressed += WhatDoesTheWordMeanCheckMarkOnPressed;
 
                        // init answers gfx
                    _answerPanel = InitializeGraphic("AnswerPanel");
                    // A new panel and four answer buttons are built for every question and
                    // disposed with the panel in TargetIs. Each box gets a dim sprite for graying,
                    // the shared press handler, and an isCorrect flag that step 1 turns on for one
                    // box.
                    _answerBox1 = InitializeButtonSprite("AnswerBox", "AnswerBoxHi", "AnswerBoxHi", _answerPanel, true);
                    _answerBox2 = InitializeButtonSprite("AnswerBox", "AnswerBoxHi", "AnswerBoxHi", _answerPanel, true);
                    _answerBox3 = InitializeButtonSprite("AnswerBox", "AnswerBoxHi", "AnswerBoxHi", _answerPanel, true);
                    _answerBox4 = InitializeButtonSprite("AnswerBox", "AnswerBoxHi", "AnswerBoxHi", _answerPanel, true);

                    _answerBox1.GraySprite = InitializeGraphic("AnswerBoxDim");
                    _answerBox2.GraySprite = InitializeGraphic("AnswerBoxDim");
                    _answerBox3.GraySprite = InitializeGraphic("AnswerBoxDim");
                    _answerBox4.GraySprite = InitializeGraphic("AnswerBoxDim");

                    _answerBox1.Pressed += AnswerBoxOnPressed;
                    _answerBox2.Pressed += AnswerBoxOnPressed;
                    _answerBox3.Pressed += AnswerBoxOnPressed;
                    _answerBox4.Pressed += AnswerBoxOnPressed;

                    _answerBox1.Enable();
                    _answerBox2.Enable();
                    _answerBox3.Enable();
                    _answerBox4.Enable();

                    _answerBox1.Vars.Add("isCorrect", false);
                    _answerBox2.Vars.Add("isCorrect", false);
                    _answerBox3.Vars.Add("isCorrect", false);
                    _answerBox4.Vars.Add("isCorrect", false);

                        // check if grass hasn't been crated, do so
                    if (_backgroundGrass == null) _backgroundGrass = InitializeGraphic("BackgroundGrass");
                    // The grass is created once and reused across questions.
                    break;

                case 1:
                        // set up grass bg
                    _backgroundGrass.Location = new Point(0, GameHeight - _backgroundGrass.Height);
                    // Stacking order is panel, then grass above it, then the check mark above the
                    // grass, so the rising panel passes behind the grass.
                    _backgroundGrass.ZIndex = _answerPanel.ZIndex + 1;
                    _backgroundGrass.Visible = true;
                        // set the check mark to one over the background
                    _checkMark.ZIndex = _backgroundGrass.ZIndex + 1;
                        // randomize the answers
                    _answerOrder.Shuffle(RandomFactory);
                    // Example: the shuffled order [2, 0, 3, 1] has 0 at index 1, so box 2 is
                    // correct; box 1 shows Distractors[1], box 3 shows Distractors[2] and box 4
                    // shows Distractors[0].
                    _correctAnswerNum = _answerOrder.IndexOf(0) + 1; // index is 0 based, display is 1 based

                        // set up base positions
                    _answerPanel.Location = new Point(_wordBox.X + _wordBox.Width / 2 - _answerPanel.Width / 2, GameHeight);

                    // The panel starts at y 600, just below the screen, and the boxes are stacked
                    // 65 apart inside it.
                    _answerBox1.Location = new Point(20, 30);
                    _answerBox2.Location = new Point(20, 95);
                    _answerBox3.Location = new Point(20, 160);
                    _answerBox4.Location = new Point(20, 225);

                    _answerBox1.GraySprite.Location = Point.Origin;
                    _answerBox2.GraySprite.Location = Point.Origin;
                    _answerBox3.GraySprite.Location = Point.Origin;
                    _answerBox4.GraySprite.Location = Point.Origin;

                    _answerBox1.GraySprite.Visible = false;
                    _answerBox2.GraySprite.Visible = false;
                    _answerBox3.GraySprite.Visible = false;
                    _answerBox4.GraySprite.Visible = false;

                        // init answer text
                    var textVals = new List<string>
                    {
                        _compoundWorldData.QuestionDatas[_currentQuestionIndex].CorrectAnswer, 
                        _compoundWorldData.QuestionDatas[_currentQuestionIndex].Distractors[0], 
                        _compoundWorldData.QuestionDatas[_currentQuestionIndex].Distractors[1],
                        _compoundWorldData.QuestionDatas[_currentQuestionIndex].Distractors[2],
                    };
                    // textVals index 0 is the correct answer, matching the 0 in _answerOrder; each
                    // box shows the entry that its position in _answerOrder names.
                    _answerText1 = InitializeText(textVals[_answerOrder[0]], _answerBox1);
                    _answerText2 = InitializeText(textVals[_answerOrder[1]], _answerBox2);
                    _answerText3 = InitializeText(textVals[_answerOrder[2]], _answerBox3);
                    _answerText4 = InitializeText(textVals[_answerOrder[3]], _answerBox4);
                    
                    _answerText1.SetHighlightColor(Colors.OrangeRed);
                    _answerText2.SetHighlightColor(Colors.OrangeRed);
                    _answerText3.SetHighlightColor(Colors.OrangeRed);
                    _answerText4.SetHighlightColor(Colors.OrangeRed);

                        // init vars
                    _answerBox1.Vars.Add("index", 1);
                    // The box numbers 1 to 4 stored on the sprites are read back by
                    // AnswerBoxOnPressed as the selected answer.
                    _answerBox2.Vars.Add("index", 2);
                    _answerBox3.Vars.Add("index", 3);
                    _answerBox4.Vars.Add("index", 4);

                    _answerText1.Location = _answerText2.Location = _answerText3.Location = _answerText4.Location = Point.Origin;
                    _answerText1.CenterOnParent();
                    _answerText2.CenterOnParent();
                    _answerText3.CenterOnParent();
                    _answerText4.CenterOnParent();

                    // If any answer wraps, all four drop to size 22 so they stay the same size.
                    if (_answerText1.IsWrapped || _answerText2.IsWrapped || _answerText3.IsWrapped || _answerText4.IsWrapped)
                    {
                        _answerText1.FontSize = _answerText2.FontSize = _answerText3.FontSize = _answerText4.FontSize = 22;
                    }

                        // set up "correct" property
                    switch (_correctAnswerNum)
                    {
                        // Marks only the box computed from the shuffle; the other three keep
                        // false.
                        case 1:
                            _answerBox1.Vars["isCorrect"] = true;
                            break;
                        case 2:
                            _answerBox2.Vars["isCorrect"] = true;
                            break;
                        case 3:
                            _answerBox3.Vars["isCorrect"] = true;
                            break;
                        case 4:
                            _answerBox4.Vars["isCorrect"] = true;
                            break;
                    }
                    
                    break;

                case 2:
                    // Slides the panel up until its top is 15 above the bottom edge of the word
                    // box.
                    StateManager.WaitFor(_answerPanel.MoveTo(new Point(_wordBox.X + _wordBox.Width/2 - _answerPanel.Width/2, _wordBox.Y+_wordBox.Height-15), 2000));
                    break;
           
                case 3:
                    // Input opens before the answers are read, so a box can be chosen while the
                    // clips play.
                    EnableUserInput(15000);
                    StateManager.WaitFor(Delay(500));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_whatIsTargetWordAudio));
     
                    break;

                
                case 5:
                    // The audio names follow the same order as textVals, so _answerOrder gives
                    // each box the clip for the text it shows. Each clip highlights its box's text
                    // while it plays.
                    var answerAudioString = new List<string>
                    {
                        "Q" + (_currentQuestionIndex + 1) + "CorrectAnswerAudio", 
                        "Q" + (_currentQuestionIndex + 1) + "Distractor1AnswerAudio",
                        "Q" + (_currentQuestionIndex + 1) + "Distractor2AnswerAudio", 
                        "Q" + (_currentQuestionIndex + 1) + "Distractor3AnswerAudio"
                    };
                    _answer1Audio = InitializeAudio(answerAudioString[_answerOrder[0]], AudioType.Dialog);
                    _answer2Audio = InitializeAudio(answerAudioString[_answerOrder[1]], AudioType.Dialog);
                    _answer3Audio = InitializeAudio(answerAudioString[_answerOrder[2]], AudioType.Dialog);
                    _answer4Audio = InitializeAudio(answerAudioString[_answerOrder[3]], AudioType.Dialog);

                    _answer1Audio.Started += (sender, args) => _answerText1.HighlightAllText();
                    _answer1Audio.Stopped += (sender, args) => _answerText1.UnHighlightAllText();
                    _answer2Audio.Started += (sender, args) => _answerText2.HighlightAllText();
                    _answer2Audio.Stopped += (sender, args) => _answerText2.UnHighlightAllText();
                    _answer3Audio.Started += (sender, args) => _answerText3.HighlightAllText();
                    _answer3Audio.Stopped += (sender, args) => _answerText3.UnHighlightAllText();
                    _answer4Audio.Started += (sender, args) => _answerText4.HighlightAllText();
                    _answer4Audio.Stopped += (sender, args) => _answerText4.UnHighlightAllText();

                    break;

                case 6:
                    // The answers are read one after another in box order.
                    StateManager.WaitFor(AudioManager.Play(_answer1Audio));
                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.Play(_answer2Audio));
                    break;

                case 8:
                    StateManager.WaitFor(AudioManager.Play(_answer3Audio));
                    break;

                case 9:
                    StateManager.WaitFor(AudioManager.Play(_answer4Audio));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WhatDoesTheWordMeanCorrectState)]
        public void WhatDoesTheWordMeanCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached from WhatDoesTheWordMeanCheckMarkOnPressed with the correct box. It
                    // unhooks that handler and scores with the same reward rule on dot index * 3 +
                    // 2; later steps read the target word with its meaning and slide the panel
                    // away.
                    DisableUserInput(true);
                    _attemptNumber++;
                    _checkMark.Pressed -= WhatDoesTheWordMeanCheckMarkOnPressed;
                    _greatJobAudio = InitializeAudio("Instruct11", AudioType.Dialog);

                    switch (_incorrectCount)
                    {
                        case 0:
                            _progressDots.SetStatus(ProgressStatus.Passed, _currentQuestionIndex * 3 + WhatIsTargetWordQuestionOffset);
                            RewardManager.AddBoosterBit(BoosterBitColor.Green);   // first correct answer - add green
                            break;
                        case 1:
                            _progressDots.SetStatus(ProgressStatus.PartiallyPassed, _currentQuestionIndex * 3 + WhatIsTargetWordQuestionOffset);
                            RewardManager.AddBoosterBit(BoosterBitColor.Yellow);  // one incorrect answer - add yellow
                            break;
                        default:
                            RewardManager.AddBoosterBit(BoosterBitColor.Red);     // if 2 or more incorrect answers - add red
                            break;
                    }
                    ScoreQuestion(true, _incorrectCount == 0);
                    // _correctSfx is the clip loaded in LoadIntroMedia and loaded again in
                    // SelectCompoundWordCorrect.
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f));
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_greatJobAudio));
                    // These clips are loaded while the great-job clip plays and are sequenced in
                    // step 2.
                    _targetWordIsAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "TargetWordIsAudio", AudioType.Dialog);
                    _correctSentenceAudio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "CorrectAnswerAudio", AudioType.Dialog);
                    break;

                case 2:
                    _targetWordIsSequence = InitializeAudioSequence(new[] {_targetWordIsAudio, _correctSentenceAudio});
                    StateManager.WaitFor(AudioManager.Play(_targetWordIsSequence));

                    break;

                case 3:
                    // Sends the panel back to y 600, below the screen.
                    StateManager.WaitFor(_answerPanel.MoveTo(new Point(_answerPanel.X, GameHeight), 2000));
                    break;

                case 4:
                    StateManager.WaitFor(Delay(500));
                    break;

                case 5:
                    StateManager.GoToState(TargetIsState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(WhatDoesTheWordMeanIncorrectState)]
        public void WhatDoesTheWordMeanIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached with a wrong box. The box is grayed and disabled so it cannot be
                    // picked again. The hints grow with each miss: the base words are read on the
                    // first, the sentence cloud returns on the second, and the correct box is
                    // pointed out on the third.
                    DisableUserInput(true);
                    _attemptNumber++;
                    _incorrectCount++;

                    switch (_selectedAnswerNum)
                    {
                        case 1:
                            _answerText1.UnHighlightAllText();
                            _answerBox1.Unhighlight();
                            _answerBox1.Disable();
                            _answerBox1.Gray();
                            break;
                        case 2:
                            _answerText2.UnHighlightAllText();
                            _answerBox2.Unhighlight();
                            _answerBox2.Disable();
                            _answerBox2.Gray();
                            break;
                        case 3:
                            _answerText3.UnHighlightAllText();
                            _answerBox3.Unhighlight();
                            _answerBox3.Disable();
                            _answerBox3.Gray();
                            break;
                        case 4:
                            _answerText4.UnHighlightAllText();
                            _answerBox4.Unhighlight();
                            _answerBox4.Disable();
                            _answerBox4.Gray();
                            break;
                    }

                    // initialize all the audio that start/stop callbacks use
                    if (_incorrectCount == 1)
                    {
                        // Created on the first miss of each question and reused by its later
                        // misses. The choose-this-one clip made here highlights the correct box
                        // while it plays.
                        _notQuiteAudio = InitializeAudio("Instruct16", AudioType.Dialog);
                        _tryAgainAudio = InitializeAudio("Instruct15", AudioType.Dialog);
                        _chooseThisOneAudio = InitializeAudio("Instruct14", AudioType.Dialog);
                        
                        _chooseThisOneAudio.Started += OnChooseThisOneAudioOnStarted;
                        _chooseThisOneAudio.Stopped += OnChooseThisOneAudioOnStopped;

                        _listenToEachPartAudio = InitializeAudio("Instruct9", AudioType.Dialog);
                        _tryUsingContextAudio = InitializeAudio("Instruct10", AudioType.Dialog);

                        // Base-word clips named by question number; each highlights its half of
                        // the split word while it plays.
                        _targetBaseWord1Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "TargetBaseWord1Audio", AudioType.Dialog);
                        _targetBaseWord2Audio = InitializeAudio("Q" + (_currentQuestionIndex + 1) + "TargetBaseWord2Audio", AudioType.Dialog);

                        _targetBaseWord1Audio.Started += (sender, args) => _targetBaseWord1.HighlightAllText();
                        _targetBaseWord1Audio.Stopped += (sender, args) => _targetBaseWord1.UnHighlightAllText();
                        _targetBaseWord2Audio.Started += (sender, args) => _targetBaseWord2.HighlightAllText();
                        _targetBaseWord2Audio.Stopped += (sender, args) => _targetBaseWord2.UnHighlightAllText();
                    }
                    break;

                case 1:
                    // Every miss sets a failed dot and records a wrong response.
                    _progressDots.SetStatus(ProgressStatus.Failed, _currentQuestionIndex * 3 + WhatIsTargetWordQuestionOffset);
                    ScoreQuestion(false, _incorrectCount == 0);
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f));
                    break;

                case 2:
                    if (_incorrectCount == 1) // first wrong answer
                    {
                        _whatIsTargetWordIncorrectSequence =
                            InitializeAudioSequence(new[] {_notQuiteAudio, _listenToEachPartAudio});

                        // First hint: the split halves replace the whole word while each part is
                        // read.
                        _targetWordText.Visible = false;
                        _targetBaseWord1.Visible = true;
                        _targetBaseWord2.Visible = true;

                        StateManager.WaitFor(AudioManager.PlayInstruction(_whatIsTargetWordIncorrectSequence));
                    }
                    else if (_incorrectCount == 2) // second wrong answer
                    {
                        _whatIsTargetWordIncorrectSequence =
                            InitializeAudioSequence(new[] { _notQuiteAudio, _tryUsingContextAudio });

                        StateManager.WaitFor(
                            AudioManager.PlayInstruction(_whatIsTargetWordIncorrectSequence));

                        // bring the cloud back in front of the answers
                        _cloud.ZIndex = _answerBox4.ZIndex + 1; // in front of answers
                        // Second hint: the cloud, which still holds this question's sentence,
                        // drops to y 0 in front of the answers. Step 3 reads the sentence and step
                        // 5 lifts the cloud back above the screen.
                        StateManager.WaitFor(_cloud.MoveTo(new Point((GameWidth - _cloud.Width)/2, 0), 2000,
                            EaseType.OutBack)); // move cloud onto screen
                        _cloud.Visible = true; // bring cloud back
                    }
                    break;

                case 3:
                    EnableUserInput(15000);
                    if (_incorrectCount == 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_targetBaseWord1Audio));
                        // Sound effects pause during the base-word hint and resume in step 8.
                        AudioManager.PauseAllSfx();
                    }
                    else if (_incorrectCount == 2)
                    {
                        StateManager.WaitFor(AudioManager.Play(_sentenceAudio));
                    }
                    break;

                case 4:
                    if (_incorrectCount == 1)
                    {
                        StateManager.WaitFor(Delay(ReadThisWordDelay));
                    }
                    break;

                case 5:
                    if (_incorrectCount == 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_targetBaseWord2Audio));
                    }
                    else if (_incorrectCount == 2)
                    {
                        StateManager.WaitFor(_cloud.MoveTo(new Point(_cloud.X, -_cloud.Height), 1000,
                            EaseType.OutExponential));
                    }
                    break;

                case 6:
                    if (_incorrectCount == 1)
                    {
                        StateManager.WaitFor(Delay(ReadThisWordDelay));
                    }
                    break;

                case 7:
                    // reset the ui back to normal if state's already been run once
                    if (_incorrectCount == 1)
                    {
                        // Restores the whole word after the first hint.
                        _targetBaseWord1.Visible = false;
                        _targetBaseWord2.Visible = false; 
                        _targetWordText.Visible = true;
                    }

                    // try again if under 3 incorrect attempts
                    if (_incorrectCount < 3)
                    {
                        // Under three misses the learner is told to try again and the state waits
                        // for another pick. On the third miss the correct box is pointed out and
                        // highlighted, and the state still waits for a pick.
                        StateManager.WaitFor(AudioManager.Play(_tryAgainAudio));
                        AudioManager.SetLastInstruction(_whatIsTargetWordAudio);
                    }
                    else // otherwise, show the correct answer
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_chooseThisOneAudio));
                        HighlightSelectedAnswer(_correctAnswerNum);
                    }
                    break;

                case 8:
                    // Resumes the effects paused in step 3.
                    AudioManager.ResumeAllSfx();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TargetIsState)]
        public void TargetIs()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Closes a question: clears the section visuals, shows the question's final
                    // picture with the sentence along its bottom, and waits for the move-on arrow
                    // or the timer.
                    DisableUserInput(true);
                    _incorrectCount = 0;
                        // clean up
                    _answerPanel.Dispose();
                    // Only these are disposed; the word box, cloud, grass and check mark are
                    // hidden and reused by the next question.
                    _baseWord1Rect.Dispose();
                    _baseWord2Rect.Dispose();
                    _wordBox.Visible = false;
                    _cloud.Visible = false;
                    _backgroundGrass.Visible = false;
                    _checkMark.Visible = false;
                    _progressDots.Hide();

                        // create final piture and set the sentence to the sentence rect
                    _finalPicture = InitializeGraphic("Q" + (_currentQuestionIndex + 1) + "FinalGraphic");
                    _readTheSentenceThenMoveOnAudio = InitializeAudio("Instruct25", AudioType.Dialog);
                    // The strip spans the full width and the picture's bottom 200 rows, y 400 to
                    // 600. The sentence is moved onto it, sized to it, and lifted 25 after layout.
                    _sentenceRect = InitializeRectangleSprite(new Rect(0, 400, GameWidth, 200), _finalPicture);
                    _sentenceText.ChangeParentTo(_sentenceRect);
                    _sentenceText.Visible = true;
                    _sentenceText.Width = _sentenceRect.Width;
                    _sentenceText.Height = _sentenceRect.Height;
                    _sentenceText.CenterAndLeftJustifyOnParent(30);
                    _sentenceText.Location = new Point(_sentenceText.X, _sentenceText.Y - 25);
                    break;

                case 1:
                    // do this independantly so that the other sentence above doesn't highlight
                    _sentenceText.UnHighlightAllText();
                    _finalPicture.Location = Point.Origin;
                    break;

                case 2:
                    EnableUserInput(15000);
                    // Turns on the move-on arrow; OnMoveOnButton handles the move on.
                    NavBar.EnableButton(NavBarButton.MoveOnArrow, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_readTheSentenceThenMoveOnAudio));
                    // When it fires, the timer calls OnMoveOnButton, so the activity advances even
                    // without a press; OnMoveOnButton stops it.
                    _moveOnTimer = InitializeActivityTimer(15000, (sender, args) => OnMoveOnButton(), false);
                    _moveOnTimer.Start();
              
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RunOffState)]
        public void RunOff()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Ends the activity: the move-on arrow is grayed out, and the let's-go clip
                    // flashes its target while it speaks.
                    DisableUserInput(true);
                    NavBar.DisableButton(NavBarButton.MoveOnArrow, true); // gray out the move on arrow
                    NavBar.LegacyShow(false, false);
                    _letsGoAudio = InitializeAudio("LetsGo", AudioType.Dialog);
                    _letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGoTarget);
                    _letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGoTarget);
                    _runOffVideo = InitializeVideo("RunOff");
                    break;

                case 1:
                    // Stops any audio still playing before the video starts; the scores are
                    // submitted in this same step.
                    AudioManager.InterruptAllAudio();
                    _runOffVideo.Location = Point.Origin;
                    StateManager.WaitFor(_runOffVideo.Play());
                    ScoreData();
                    break;

                case 2:
                    EnableUserInput(15000);
                    // Enables the let's-go target; the final press is handled in LetsGo.
                    NavBar.EnableButton(NavBarButton.LetsGoTarget, false); // make sure this button is grayed out
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        // HELPER METHODS  ======================================
        #region HELPER METHODS

        private void LoadIntroMedia()
        {
            // Loads media used across all questions. The background music name gets a random
            // number from RandomFactory.Next(1, 4).
            _introAudio = InitializeAudio("Intro", AudioType.Dialog);

            int randomBackgroundMusicNumber = RandomFactory.Next(1, 4);
            _backgroundMusic = InitializeAudio("CW_GBMusic" + randomBackgroundMusicNumber + "_sfx", AudioType.ActionBefore);

            _correctSfx = InitializeAudio("Correct_sfx", AudioType.ActionBefore);
            _incorrectSfx = InitializeAudio("Incorrect_sfx", AudioType.ActionBefore);

            _background = InitializeGraphic("Background");
            _background.Location = Point.Origin;

            _splashScreen = InitializeGraphic("SplashScreen");
            _splashScreen.Location = Point.Origin;

            // For example, 10 questions give 30 dots.
            _numScorableQuestions = _compoundWorldData.QuestionDatas.Count * 3; // 3 possible scorable responses per question

            _progressDots = _progressDotsFactory.Create(_numScorableQuestions, 5);  // this is a bit of a hack - but we've got over 30 progress dots, and we want to split them into 2 rows, so splitting by 5 show 6 dots on top and ~25 on bottom
            // Intro step 1 initializes the dots after this download.
            StateManager.WaitFor(_progressDots.Download());

            // Made once and reused; each section swaps in its own Pressed handler.
            _checkMark = InitializeButtonSprite("Check_button", "Check_button_hi", "Check_button_down");
        }
        
        private void SetAnswerToUnselected()
        {
            // The check mark is disabled together with the reset, so no press is possible until a
            // new choice sets _answerStatus.
            _checkMark.Disable();
            _answerStatus = CorrectStatus.Unselected;
        }

        private void HighlightSelectedAnswer(int selectedAnswer)
        {
            // All four boxes are cleared first, so at most one stays highlighted; a number outside
            // 1 to 4 leaves every box cleared.
            _answerText1.UnHighlightAllText();
            _answerBox1.Unhighlight();
            _answerText2.UnHighlightAllText();
            _answerBox2.Unhighlight();
            _answerText3.UnHighlightAllText();
            _answerBox3.Unhighlight();
            _answerText4.UnHighlightAllText();
            _answerBox4.Unhighlight();

            switch (selectedAnswer)
            {
                case 1:
                    _answerText1.HighlightAllText();
                    _answerBox1.Highlight();
                    break;
                case 2:
                    _answerText2.HighlightAllText();
                    _answerBox2.Highlight();
                    break;
                case 3:
                    _answerText3.HighlightAllText();
                    _answerBox3.Highlight();
                    break;
                case 4:
                    _answerText4.HighlightAllText();
                    _answerBox4.Highlight();
                    break;
            }
        }

        private void CenterTextVertically(IText text)
        {
            // Moves the text to the origin, stretches it to its parent's height and centers its
            // content vertically; text without a parent is left as it is.
            if (text.ParentSprite != null)
            {
                text.Location = Point.Origin;
                text.Height = text.ParentSprite.Height;
                text.VerticalContentAlignment = VerticalContentAlignment.Center;
            }
        }

        /// <summary>
        /// Returns the score bucket for the current question and section. _currentSkillSection 1, 2
        /// or 3 picks SkillName1, SkillName2 or SkillName3, and the bucket is created with zero
        /// counts on first use. Questions that share a skill name share one bucket.
        /// </summary>
        private ActivityPercentageData SkillsScores
        {
            get
            {
                string skillName = string.Empty;
                switch (_currentSkillSection)
                {
                    case 1:
                        skillName = _compoundWorldData.QuestionDatas[_currentQuestionIndex].SkillName1;
                        break;
                    case 2:
                        skillName = _compoundWorldData.QuestionDatas[_currentQuestionIndex].SkillName2;
                        break;
                    case 3:
                        skillName = _compoundWorldData.QuestionDatas[_currentQuestionIndex].SkillName3;
                        break;
                    default:
                        break;
                }

                if (!_scoreResponses.ContainsKey(skillName))
                {
                    _scoreResponses[skillName] = new ActivityPercentageData{NumCorrect = 0, NumPossible = 0};
                }
               
                return _scoreResponses[skillName];
            }
        }

        private void ScoreQuestion(bool isCorrect, bool isFirstAttempt)
        {
            // Adds one response per call with the selected answer, the attempt and the question
            // number. Each goes through Convert.ToInt16, which throws OverflowException above
            // 32767.
            ActivityQuestionInfo questionInfo = new ActivityQuestionInfo()
            {
                Response = Convert.ToInt16(_selectedAnswerNum),
                AttemptNumber = Convert.ToInt16(_attemptNumber),
                QuestionNumber = Convert.ToInt16(_currentQuestion)
            };
            SkillsScores.Responses.Add(questionInfo);

            // Only a correct first attempt earns a point; NumPossible is counted separately when
            // each section starts.
            if (isFirstAttempt && isCorrect)
            {
                SkillsScores.NumCorrect++;
            }
        }

        private void ScoreData()
        {
            // Hands every skill bucket to the base class in one call, made from RunOff.
            SetPercentageScoresData(_scoreResponses);
        }

        private void FlashWord(IText text, string word)
        {
            // The blink callback highlights the first instance of the word when b is true and
            // unhighlights it otherwise. Adding the text to the blink manager starts the toggling,
            // and SentenceTextOnPressed removes it.
            text.BlinkAction=delegate(bool b)
            {
                if (b)
                {
                    text.HighlightText(word, 1);
                }
                else
                {
                    text.UnHighlightText(word, 1);
                }
            };

            text.AddToBlinkManager();
        }


        #endregion 

        // EVENT HANDLERS ========================================
        #region EVENT HANDLERS

        // state callbacks -------------------
        private void SelectCompoundWordCheckMarkOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Disables the check mark first so a second press cannot submit again, then routes on
            // the verdict that SentenceTextOnPressed left.
            _checkMark.Disable();
            StateManager.GoToState( _answerStatus == CorrectStatus.Correct ?  SelectCompoundWordCorrectState : SelectCompoundWordIncorrectState);
        }

        private void DivideWordCheckMarkOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The split is correct when the index from the splitter equals the length of the first
            // base word; for two 4-letter base words, only index 4 passes. The response recorded
            // is that length.
            _checkMark.Disable();
            DisableUserInput(true);

            // find out how many characters are on the left of the divider
            int numCharsLeft = _compoundWorldData.QuestionDatas[_currentQuestionIndex].TargetBaseWord1.Length;
            
            // set the selected divide to a number to use getText(Max)
            _selectedAnswerNum = numCharsLeft;

            // set the answer status
            _answerStatus = numCharsLeft == _selectedCharacterIndex ? CorrectStatus.Correct : CorrectStatus.Incorrect;

            StateManager.GoToState( _answerStatus == CorrectStatus.Correct ? DividerMovedCorrectState : DividerMovedIncorrectState);
        }

        private void WhatDoesTheWordMeanCheckMarkOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Routes on the verdict that AnswerBoxOnPressed stored.
            _checkMark.Disable();
            StateManager.GoToState( _answerStatus == CorrectStatus.Correct ? WhatDoesTheWordMeanCorrectState : WhatDoesTheWordMeanIncorrectState);
        }

            // activity callbacks
        private void SentenceTextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Finds the word under the press. Presses off any word (Instance -1) or on a disabled
            // word, such as a grayed miss, are ignored.
            var text = _sentenceText.GetTextInstanceAtPoint(pressEventArgs.Point);

            // if the text is no good, break
            if (text == null || text.Instance == -1) return;

            // check enabled of push target
            if (!_sentenceText.IsWordEnabled(text.Text, text.WholeInstance)) return;

            // if no word is selected, unhighlight all
            if (_selectedWordInSentence == null) _sentenceText.UnHighlightAllText();

            // check if current push target is already happily highlighted, const true score for wasInteractedWith will keep
            if (_selectedWordInSentence != null)
            {
                // A press on the word that is already selected and still highlighted does nothing,
                // so repeat taps neither interrupt audio nor re-enter ClickCheckmarkState.
                if ((text.Instance == _selectedWordInSentence.Instance) &&
                    (text.Text == _selectedWordInSentence.Text) &&
                    _sentenceText.IsTextHighlighted(_selectedWordInSentence.Text, _selectedWordInSentence.WholeInstance, ignoreCase:false, audioHighlight:true))
                {
                    return; // if not disabled, grayed, and isn't the same, do stuff
                }
            }

            // Any hint or instruction sequence stops once a new word is chosen.
            AudioManager.InterruptAudioSequence();

                // enable the check mark on any full press
            _checkMark.Enable();

                // unhighlight and reset visibility (disables visible text anim), but only if the target word isn't selected
            if ((_selectedWordInSentence != null) && (_sentenceText.IsWordEnabled(_selectedWordInSentence.Text, _selectedWordInSentence.WholeInstance)))
                if (!_onlyAllowTargetWordToBeSelected)
                    _sentenceText.UnHighlightText(_selectedWordInSentence.Text, _selectedWordInSentence.WholeInstance);

            // Stops the target-word flashing that FlashWord started.
            _sentenceText.RemoveFromBlinkManager(); // if playing, stop viz anim        
            
                // highlight the current push target and set answer state
            _sentenceText.HighlightText(text.Text, text.Instance);
            // Exact, case-sensitive comparison with the target word.
            _answerStatus = text.Text == _targetWord ? CorrectStatus.Correct : CorrectStatus.Incorrect;
            // Stores the word's 1-based position in the whole sentence as the scored response.
            _selectedAnswerNum = FindWordInstance(_sentenceText.GetText(), text.Text, text.WholeInstance, true);
            _selectedWordInSentence = text;
            StateManager.GoToState(ClickCheckmarkState);
        }

        private int FindWordInstance(string actualText, string word, int occurrence, bool ignoreCase)
        {
            // Returns the 1-based position, among the words from SplitWords, of the given
            // occurrence of word. For 'the cat saw the dog' with word 'the' and occurrence 2,
            // positions 1 and 4 match, the loop stops at the second match, and the result is 4. If
            // fewer occurrences exist, the loop runs to the end and the result is the word count.
            int foundOccurrences = 0;
            int offset = 0;

            string[] rawWordArray = actualText.SplitWords();
            foreach (string wordtocheck in rawWordArray)
            {
                offset++;
                if (ignoreCase ? string.Equals(wordtocheck, word, StringComparison.OrdinalIgnoreCase) : wordtocheck == word)
                {
                    foundOccurrences++;
                    if (foundOccurrences == occurrence)
                    {
                        break;
                    }
                }
            }

            return offset;
        }

            // dyanmic audio callbacks
        private void SelectTheCompoundWordAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Highlights the whole sentence while the selection instruction plays.
            _sentenceText.HighlightAllText();
        }


        private void SelectTheCompoundWordAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            // Unhighlighting clears everything, so each earlier miss is grayed again afterwards.
            _sentenceText.UnHighlightAllText();
            foreach (TextInstance tempWord in _grayedWordsInSentence)
            {
                _sentenceText.GrayText(tempWord.Text, tempWord.WholeInstance);
            }
        }

        private void WordSplitterOnSeparatorPressBegan(object sender, SeparatorMoveEventArgs separatorMoveEventArgs)
        {
            // While the separator is held, the laser hum loops on a single channel and the
            // background music is paused.
            AudioManager.PlaySfx(_laserHumSfx, 0.5f, loop:true, singleChannel:true);
            _backgroundMusic.Pause();
        }

        private void WordSplitterOnSeparatorPressEnded(object sender, SeparatorMoveEventArgs separatorMoveEventArgs)
        {
            // Releasing stops the hum and resumes the music; the split index is stored for
            // DivideWordCheckMarkOnPressed.
            AudioManager.InterruptSingleChannelSfx();
            _backgroundMusic.Resume();
            _selectedCharacterIndex = separatorMoveEventArgs.CharacterSplitIndex;
            StateManager.GoToState(ClickCheckmarkState);
        }

                       
        private void AnswerBoxOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Shared by all four boxes; the sender has to be an IButtonSprite.
            var buttonSprite = sender as IButtonSprite;
            if (buttonSprite == null) throw new NullReferenceException("AnswerBoxOnPressed hooked up to an object that's not an IGraphic");

            buttonSprite.Highlight();

            object val;
            // Reads back the box number and the isCorrect flag set in WhatDoesTheWordMean.
            if (buttonSprite.Vars.TryGetValue("index", out val))
            {
                _selectedAnswerNum = (int)val;
            }

            // Clears every box and highlights only this one.
            HighlightSelectedAnswer((int)val);

            object val2;
            if (buttonSprite.Vars.TryGetValue("isCorrect", out val2))
            {
                _answerStatus = (bool) val2 ? CorrectStatus.Correct : CorrectStatus.Incorrect;
            }
            StateManager.GoToState(ClickCheckmarkState);
        }

        private void OnChooseThisOneAudioOnStopped(object sender, AudioEventArgs args)
        {
            // Removes the correct box's highlight when the choose-this-one clip stops; it pairs
            // with the Started handler below.
            switch (_correctAnswerNum)
            {
                case 1:
                    _answerText1.UnHighlightAllText();
                    _answerBox1.Unhighlight();
                    break;
                case 2:
                    _answerText2.UnHighlightAllText();
                    _answerBox2.Unhighlight();
                    break;
                case 3:
                    _answerText3.UnHighlightAllText();
                    _answerBox3.Unhighlight();
                    break;
                case 4:
                    _answerText4.UnHighlightAllText();
                    _answerBox4.Unhighlight();
                    break;
            }
        }

        private void OnChooseThisOneAudioOnStarted(object sender, AudioEventArgs args)
        {
            // Highlights the correct box's text and sprite while the choose-this-one clip plays.
            switch (_correctAnswerNum)
            {
                case 1:
                    _answerText1.Highlight();
                    _answerBox1.Highlight();
                    break;
                case 2:
                    _answerText2.Highlight();
                    _answerBox2.Highlight();
                    break;
                case 3:
                    _answerText3.Highlight();
                    _answerBox3.Highlight();
                    break;
                case 4:
                    _answerText4.Highlight();
                    _answerBox4.Highlight();
                    break;
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Highlights nav buttons by audio name: the move-on arrow while Instruct25 plays (the
            // clip loaded in TargetIs) and the let's-go target for Instruct26. Base handling still
            // runs afterwards.
            switch (e.AudioRecord.Name)
            {
                case "Instruct25":
                    NavBar.Highlight(NavBarButton.MoveOnArrow);
                    break;
                case "Instruct26":
                    NavBar.Highlight(NavBarButton.LetsGoTarget);
                    break;
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Mirrors AudioManager_AudioStarted and removes the highlight when the clip stops.
            switch (e.AudioRecord.Name)
            {
                case "Instruct25":
                    NavBar.Unhighlight(NavBarButton.MoveOnArrow);
                    break;
                case "Instruct26":
                    NavBar.Unhighlight(NavBarButton.LetsGoTarget);
                    break;
            }

            base.AudioManager_AudioStopped(sender, e);
        }
            // navbar stuff
        public override void OnMoveOnButton()
        {
            // Stops the timer so it cannot fire again, moves to the next question, and goes to its
            // first section, or to RunOff after the last one. With 10 questions, a press at index
            // 9 makes it 10 and leads to RunOff.
            _moveOnTimer.Stop();
            _currentQuestionIndex++;
            NavBar.DisableButton(NavBarButton.MoveOnArrow, true);
            NavBar.LegacyShow(false, false);
            StateManager.GoToState(_currentQuestionIndex < _compoundWorldData.QuestionDatas.Count
                ? SelectCompoundWordState
                : RunOffState);
        }

        public override void LetsGo()
        {
            // Disposes the move-on timer if TargetIs created one, then lets the base class finish.
            if (_moveOnTimer!=null) _moveOnTimer.Dispose();
            base.LetsGo();
        }

        #endregion 
    }
}
