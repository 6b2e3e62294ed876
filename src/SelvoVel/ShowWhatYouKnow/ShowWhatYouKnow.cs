/*
 * Runs a multi-question word quiz as a numbered-state activity driven by StateManager, with Init
 * loading locations and per-question word data before state 1. State 1 loads all media once, then
 * for each question shows a cloze video and three shuffled word choices, reads the words aloud
 * left to right, plays the cloze and waits for a press. Pressing the video routes through state 11
 * and back to state 1 interaction 13. Pressing the target word goes to Correct, any other word to
 * Wrong, and Correct loops back to state 1 interaction 3 for the next question. After the last
 * question, End speaks the score and saves mastery data, and ActivityComplete plays the closing
 * prompt.
 */
using System;
using System.Collections.Generic;
using ValneRex.Attributes;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Factory;
using System.Text.RegularExpressions;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Manager;
using ValneRex.Event;
using System.IO;
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Static;

namespace SelvoVel.ShowWhatYouKnow
{
    [ActivityVisibility(ReleaseLevel.Rework)]
    [ProductFeature(Product.CoRe)]
    public class ShowWhatYouKnow : Activity
    {
        /// <summary>
        /// State numbers used by GoToState and the State attributes; state 1 (question loop) and
        /// state 11 (cloze replay) are used as literals instead.
        /// </summary>
        protected const int WrongState = 2;
        protected const int CorrectState = 3;
        protected const int EndState = 4;
        protected const int ActivityCompleteState = 5;

        /// <summary>
        /// Pixel positions in the activity's 800x600 space; the video spot is shared by the cloze,
        /// the answer video and the end-screen score label.
        /// </summary>
        private readonly Point _videoLoc = new Point(181, 80);
        private readonly Point _zeroZero = new Point(0, 0);
        /// <summary>
        /// Index is the on-screen slot (left, middle, right), not the word index; words are placed
        /// into slots through _shuffleArray, and speakers sit at the matching slot positions.
        /// </summary>
        private readonly Point[] _wordLocs = new Point[3] { new Point(38, 440), new Point(305, 440), new Point(576, 440) };
        private readonly Point[] _speakerLocs = new Point[3] { new Point(132, 420), new Point(399, 420), new Point(666, 420) };
        private const int VIDEO_WIDTH = 435;
        private const int VIDEO_HEIGHT = 242;
        private const int WORD_WIDTH = 186;
        private const int WORD_HEIGHT = 118;
        /// <summary>
        /// Used as the RegPoint of speakers and speaker frames, so their Location refers to that
        /// offset into the sprite rather than its corner.
        /// </summary>
        private const int SPEAKER_CENTER = 30;
        /// <summary>
        /// Keeps the cloze video well below the frames (97–99) and speakers (100).
        /// </summary>
        private const int CLOZE_ZINDEX = 5;

        /// <summary>
        /// Size of the white backdrop rectangle that covers the whole activity area.
        /// </summary>
        private const int MAX_WIDTH = 800;
        private const int MAX_HEIGHT = 600;

        /// <summary>
        /// Shared by RandomNumber for both the slot shuffle and the reward pick.
        /// </summary>
        private static readonly Random _random = new Random();

        private readonly IProgressDotsFactory _progressDotsFactory;

        /// <summary>
        /// Named positions from the data provider; keys read here are smframe1–3, smart1–3,
        /// largeframe_hi and videospot, so a data set missing one throws KeyNotFoundException in
        /// state 1.
        /// </summary>
        private Dictionary<String, QuaviTix.Point> _locations;

        /// <summary>
        /// Zero-based index into _data and into the _words lists; also picks the ClozeN and
        /// ClozeAnswerN media with N = _currentQuestion + 1.
        /// </summary>
        private int _currentQuestion;
        private int _rightAnswers;
        /// <summary>
        /// Slot (0–2) of the last pressed word, used to light the matching small highlight frame in
        /// Correct and Wrong.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Keyed by the VT_ number; keys 9 and 10 are never added, so reading them would throw.
        /// </summary>
        Dictionary<int, IAudio> _instructions;
        List<IAudio> _instruct10;
        List<IAudio> _reward;
        List<IAudio> _score;
        /// <summary>
        /// One entry per question, appended by InitQuestionMedia, so _words1[_currentQuestion] is
        /// valid only after that question's media has been loaded. Lists 1, 2 and 3 hold the audio
        /// for the target, Distractor1 and Distractor2.
        /// </summary>
        List<IAudio> _words1;
        List<IAudio> _words2;
        List<IAudio> _words3;
        IAudio _correct;
        IAudio _incorrect;
        IAudio _letsgo;
        IVideo _cloze;
        IVideo _clozeAnswer;
        List<IGraphic> _smallFrameHi;
        List<IGraphic> _smallFrameArt;
        IGraphic _largeFrameHi;
        IGraphic _largeFrameArt;
        IGraphic _background;
        IButtonSprite[] _speakers;
        IGraphic[] _speakerFrames;
        List<IText> _textWords;
        IText _scoreText;
        IText _correctText;
        IText _outOfText;
        IText _totalText;
        private IRectangleSprite _backgroundRectangle;
        private IProgressDots _progressDots;

        /// <summary>
        /// Maps word index to slot: _shuffleArray[i] is the screen slot of word i (0 = target).
        /// GetIndex inverts it.
        /// </summary>
        int[] _shuffleArray;
        /// <summary>
        /// Set on the first wrong press of a question and cleared when the next question starts; it
        /// stops mastery, score and progress dots from counting a later correct press as a
        /// first-try success.
        /// </summary>
        bool _failedQuestion;
        /// <summary>
        /// Skill name to first-try result; Wrong adds false or Correct adds true, once per
        /// question, and End hands the whole map to SetMasteryScoresData.
        /// </summary>
        Dictionary<string, bool> _masteryData;
        private ShowWhatYouKnowData[] _data;
        private readonly ShowWhatYouKnowDataProvider _dataProvider;


        /// <summary>
        /// Read-only views of internal state for subclasses.
        /// </summary>
        protected List<IText> test_textWords { get { return _textWords; } }
        protected int test_rightAnswers { get { return _rightAnswers; } }
        protected IGraphic test_background { get { return _background; } }
        protected int test_currentQuestion { get { return _currentQuestion; } }
        protected int test_numberOfQuestions { get { return NumberOfQuestions; } }
        protected IVideo test_cloze { get { return _cloze; } }

        /// <summary>
        /// Valid only after Init has filled _data; it sets the progress dot count, the
        /// end-of-questions test and the score denominator.
        /// </summary>
        private int NumberOfQuestions
        { 
            get
            {
                return _data.Length;
            }
        }

        /// <summary>
        /// Only stores dependencies; all data and media are loaded later in Init and state 1.
        /// </summary>
        public ShowWhatYouKnow(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory): base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
            _dataProvider = new ShowWhatYouKnowDataProvider(DynamicDataProvider);
        }

        //! [actvinit]
        protected override void Init()
        {
            // Resets per-run state so a rerun starts from an empty mastery map and a zero score.
            _masteryData = new Dictionary<string, bool>();
            _locations = _dataProvider.GetLocations(DataSet);
            _data = _dataProvider.GetWordsForDataSet(DataSet);
            _currentQuestion = 0;
            _rightAnswers = 0;
        }
        //! [actvinit]

        //! [state1]
        [State(1)]
        public void State1()
        {
            // Each case is one interaction step; a step that calls WaitFor holds the state machine
            // until that media or download finishes before the next interaction runs.
            switch (StateManager.Interaction)
            {
                // Loads every shared asset once; per-question media is loaded later in case 3
                // through InitQuestionMedia.
                case 0: // Load sprites
                    _correct = InitializeAudio("correct", AudioType.Sfx, AudioRequirement.Required);
                    _incorrect = InitializeAudio("incorrect", AudioType.Sfx, AudioRequirement.Required);
                    _instructions = new Dictionary<int, IAudio>();
                    // Loads VT_1 to VT_13 except 9 and 10, giving 11 instruction clips.
                    for (int i = 1; i <= 13; ++i)
                    {
                        if (i != 9 && i != 10)
                            _instructions.Add(i, InitializeAudio("VT_" + i, AudioType.Sfx, AudioRequirement.Required));
                    }
                    _instruct10 = new List<IAudio>();
                    // Clips VT_10a_0 to VT_10a_12, indexed by the number of right answers in End,
                    // so they cover 0 to 12 correct.
                    for (int i = 0; i <= 12; ++i)
                        _instruct10.Add(InitializeAudio("VT_10a_" + i, AudioType.Sfx, AudioRequirement.Required));
                    _reward = new List<IAudio>();
                    for (int i = 1; i <= 7; ++i)
                        _reward.Add(InitializeAudio("VT_reward_" + i, AudioType.Sfx, AudioRequirement.Required));
                    _score = new List<IAudio>();
                    // VT_score_1 to VT_score_12 sit at index N - 1 for N questions, so End's
                    // lookup needs 1 to 12 questions.
                    for (int i = 1; i <= 12; ++i)
                        _score.Add(InitializeAudio("VT_score_" + i, AudioType.Sfx, AudioRequirement.Required));
                    _words1 = new List<IAudio>();
                    _words2 = new List<IAudio>();
                    _words3 = new List<IAudio>();
                    _speakers = new IButtonSprite[3];
                    _speakerFrames = new IGraphic[3];
                    _smallFrameHi = new List<IGraphic>();
                    _smallFrameArt = new List<IGraphic>();
                    // Loop runs 1 to 3 to build asset names, so list index is i - 1; highlight
                    // frame k lights slot k.
                    for (int i = 1; i <= 3; ++i)
                    {
                        _smallFrameHi.Add(InitializeGraphic("SmallFrameHi" + i));
                        _smallFrameHi[i - 1].Location = _locations["smframe" + i];
                        _smallFrameHi[i - 1].ZIndex = 99;
                        _smallFrameHi[i - 1].Visible = false;
                        _smallFrameArt.Add(InitializeGraphic("SmallFrameArt" + i));
                    }
                    _largeFrameHi = InitializeGraphic("LargeFrameHi");
                    _largeFrameHi.Location = _locations["largeframe_hi"];
                    _largeFrameHi.Visible = false;
                    _largeFrameHi.ZIndex = 99;
                    _largeFrameArt = InitializeGraphic("LargeFrameArt");
                    _background = InitializeGraphic("Background");
                    _backgroundRectangle = InitializeRectangleSprite();
                    _backgroundRectangle.Location = _zeroZero;
                    _backgroundRectangle.Width = MAX_WIDTH;
                    _backgroundRectangle.Height = MAX_HEIGHT;
                    _backgroundRectangle.SetColor(Colors.White);
                    _backgroundRectangle.Visible = false;
                    // One speaker button per slot; the press handlers are attached later in
                    // SetTextWords.
                    for (int i = 0; i < _speakers.Length; ++i)
                    {
                        _speakers[i] = InitializeButtonSprite("speaker", "speaker_hi", "speaker_down");
                        _speakers[i].RegPoint = new Point(SPEAKER_CENTER, SPEAKER_CENTER);
                        _speakers[i].Location = _speakerLocs[i];
                        _speakers[i].ZIndex = 100;
                        _speakers[i].Enable();
                        // Shifts the pressed-state image slightly so the button appears pushed.
                        _speakers[i].ButtonDepressed.Location = new Point(2.5, 2.5);
                        _speakerFrames[i] = InitializeGraphic("speaker_frame");
                        _speakerFrames[i].RegPoint = new Point(SPEAKER_CENTER, SPEAKER_CENTER);
                        // Frame is offset a few pixels up and left of its speaker and drawn just
                        // beneath it (99 vs 100).
                        _speakerFrames[i].Location = new Point(_speakerLocs[i].X - 5.5, _speakerLocs[i].Y - 8.5);
                        _speakerFrames[i].ZIndex = 99;
                    }
                    // One dot per question; activity waits for the dot assets to download before
                    // case 1.
                    _progressDots = _progressDotsFactory.Create(NumberOfQuestions, 5);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 1: // Initial settings
                    _background.Location = _zeroZero;
                    _background.ZIndex = 98;
                    // Home stays disabled for the whole activity; nothing shown re-enables it.
                    NavBar.EnableButton(NavBarButton.Home, false);
                    for (int i = 0; i < 3; ++i)
                    {
                        _smallFrameArt[i].Location = _locations["smart" + (i + 1)];
                        _smallFrameArt[i].ZIndex = 97;
                    }
                    _largeFrameArt.Location = _locations["videospot"];
                    _largeFrameArt.ZIndex = 97;
                    _backgroundRectangle.Visible = true;
                    _currentQuestion = 0;
                    // Only this interaction resets the question index; the per-question loop
                    // re-enters at case 3 and keeps it.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[1]));
                    _progressDots.Initialize();
                    // Centers the dot row horizontally at y 555, below the word row at y 440.
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false);
                    break;
                case 2: // Play remaining state 1 audio
                    // Second intro clip is skipped for returning users.
                    if (IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[2]));
                    }
                    break;
                // Start of each question: Correct jumps here with GoToState(1, 3) after advancing
                // _currentQuestion.
                case 3:
                    InitQuestionMedia();
                    _failedQuestion = false;
                    break;
                case 4: // Reposition Cloze
                    // Video is forced to the fixed video box, whatever its native size.
                    _cloze.Width = VIDEO_WIDTH;
                    _cloze.Height = VIDEO_HEIGHT;
                    _cloze.Location = _videoLoc;
                    _cloze.ZIndex = CLOZE_ZINDEX;
                    break;
                // SetTextWords reshuffles slots and rebuilds the words; then frame art fades out
                // and input stays off during the read-out.
                case 5: // Setup text words
                    SetTextWords();
                    for (int i = 0; i < 3; ++i)
                        StateManager.WaitFor(_smallFrameArt[i].FadeOut(300));
                    StateManager.WaitFor(_largeFrameArt.FadeOut(300));
                    DisableUserInput(true);
                    break;
                case 6: // Instruct()
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[3]));
                    break;
                // Cases 7 to 9 light each slot's frame in turn and play the word shown there;
                // GetIndex(slot) finds which word is in that slot.
                case 7: // Cloze part A
                    _smallFrameHi[0].Visible = true;
                    // Example: with _shuffleArray {2, 0, 1}, slot 0 holds word 1, so GetIndex(0)
                    // is 1 and Word2 audio (Distractor1) plays.
                    PlayIndex(GetIndex(0));
                    break;
                case 8: // Cloze part B
                    _smallFrameHi[0].Visible = false;
                    _smallFrameHi[1].Visible = true;
                    PlayIndex(GetIndex(1));
                    break;
                case 9: // Cloze part C
                    _smallFrameHi[1].Visible = false;
                    _smallFrameHi[2].Visible = true;
                    PlayIndex(GetIndex(2));
                    break;
                // Turns off the last slot highlight, then waits for the full cloze video.
                case 10: // Play cloze audio
                    _smallFrameHi[2].Visible = false;
                    StateManager.WaitFor(_cloze.Play());
                    break;
                case 11: // Let child play
                    // Large frame highlight and its prompt appear only on the first question.
                    if (_currentQuestion < 1)
                    {
                        _largeFrameHi.Visible = true;
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[12]));
                    }
                    // Makes the video and words pressable; video presses lead to state 11, word
                    // presses to Correct or Wrong.
                    _cloze.Enable();
                    foreach (IText word in _textWords)
                    {
                        word.Enable();
                    }
                    break;
                case 12: // Re visit refused audio
                    _largeFrameHi.Visible = false;
                    // Played without WaitFor, so case 13 follows at once and input opens while
                    // this clip may still be playing.
                    AudioManager.PlayInstruction(_instructions[6]);
                    break;
                case 13:
                    // After this the default branch keeps repeating, so the state rests here until
                    // a press handler changes state.
                    EnableUserInput(15000);
                    break;
                default: // Repeat interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(11)]
        public void State11()
        {
            // Entered from the cloze PressBegan handler: replays the cloze from the start, then
            // returns to the waiting step of state 1 without rereading the words.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cuts off any word or instruction audio so it does not overlap the replay.
                    AudioManager.InterruptAllAudio();
                    break;
                case 1:
                    DisableUserInput(true);
                    break;
                case 2:
                    // Stop first so Play restarts from the beginning rather than resuming.
                    _cloze.Stop();
                    StateManager.WaitFor(_cloze.Play());
                    break;
                case 3:
                    EnableUserInput(15000);
                    // Goes to interaction 13, so the word read-out and instructions are not
                    // repeated.
                    StateManager.GoToState(1, 13);
                    break;
                default: // Repeat interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        //! [state1]

        //! [wrong]
        [State(WrongState)]
        public void Wrong()
        {
            IText text;
	        int index;
            switch (StateManager.Interaction)
            {
                // Records a miss once per question: mastery false and a dimmed dot on the first
                // wrong press only, because _failedQuestion is then set. A later correct press
                // cannot overwrite either.
                case 0: // Play incorrect
                    DisableUserInput(true);
                    _smallFrameHi[_selectedIndex].Visible = true;
                    if (_failedQuestion != true)
                    {
                        _masteryData.Add(_data[_currentQuestion].Skill, false);
                    }
                    _failedQuestion = true;
                    _progressDots.SetStatus(ProgressStatus.Dim, _currentQuestion);
                    StateManager.WaitFor(AudioManager.Play(_incorrect));
                    break;
                // Leaves the target enabled and grays and disables every other word, so after a
                // miss only the target stays pressable.
                case 1: // Gray out incorrect words & instruct
                    foreach (IText iText in _textWords)
                    {
                        text = iText;
                        // Here the raw TargetWord is compared with the raw shown word, while
                        // Correct and the audio lookup below replace underscores with spaces in
                        // both and ignore case.
                        if (_data[_currentQuestion].TargetWord == (string)text.Vars["word"])
                        {
                            continue;
                        }
                        text.Gray();
                        text.Disable();
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructions[8]));
                    break;
                case 2: // Clear hi art
                    _smallFrameHi[_selectedIndex].Visible = false;
                    break;
                // Finds the shown word matching the target (underscores as spaces, case ignored)
                // and plays instruction 13 followed by that word's audio.
                case 3: // Play instructions based upon target word
                    foreach (IText iText in _textWords)
                    {
                        text = iText;
                        if (Regex.Replace(_data[_currentQuestion].TargetWord, "_", " ").ToLower().Equals(Regex.Replace((string)text.Vars["word"], "_", " ").ToLower()))
                        {
                            // Index is the word index set in SetTextWords; 0, 1 and 2 select the
                            // _words1, _words2 or _words3 clip for this question.
                            index = (int)text.Vars["index"];
                            switch (index)
                            {
                                case 0:
                                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[13], _words1[_currentQuestion])));
                                    break;
                                case 1:
                                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[13], _words2[_currentQuestion])));
                                    break;
                                case 2:
                                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instructions[13], _words3[_currentQuestion])));
                                    break;
                            }
                        }
                    }
                    // Reopens input so the child can press the remaining target word.
                    EnableUserInput(15000);
                    break;
                default: // Repeat interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        //! [wrong]

        //! [correct]
        [State(CorrectState)]
        public void Correct()
        {
	        int i;

            switch (StateManager.Interaction)
            {
                // Booster is orange if this question had a miss, green on a first try; the
                // progress dot turns good only on a first try.
                case 0: // Play "correct" and highlight the choice
                    DisableUserInput(true);
                    RewardManager.AddBoosterBit((_failedQuestion == true) ? BoosterBitColor.OrangeScreen : BoosterBitColor.GreenScreen);
                    _smallFrameHi[_selectedIndex].Visible = true;
                    if (_failedQuestion != true)
                    {
                        _progressDots.SetStatus(ProgressStatus.Good, _currentQuestion);
                    }
                    StateManager.WaitFor(AudioManager.Play(_correct));
                    // Current question's cloze is released here; case 3 of state 1 builds a new
                    // one for the next question.
                    _cloze.Dispose();
                    break;
                case 1: // Gray unused choices
                    // Answer video uses the same 1-based question number as the cloze.
                    _clozeAnswer = InitializeVideo("ClozeAnswer" + (_currentQuestion + 1));
                    if (_failedQuestion != true)
                    {
                        _masteryData.Add(_data[_currentQuestion].Skill, true);
                    }
                    // Disables every word, grays all but the target, so the target stays visible
                    // as the answer.
                    foreach (IText text in _textWords)
                    {
                        text.Disable();
                        if (Regex.Replace(_data[_currentQuestion].TargetWord, "_", " ").ToLower().Equals(Regex.Replace((string)text.Vars["word"], "_", " ").ToLower()))
                        {
                            continue;
                        }
                        text.Gray();
                    }
                    // Only first-try answers count toward the score; 5 questions with two misses
                    // give 3.
                    if (!_failedQuestion)
                        _rightAnswers++;
                    break;
                case 2: // Initialize cloze answer
                    // Answer video goes into the same box as the cloze it replaces.
                    _clozeAnswer.Width = VIDEO_WIDTH;
                    _clozeAnswer.Height = VIDEO_HEIGHT;
                    _clozeAnswer.Location = _videoLoc;
                    break;
                case 3: // Display full sentence
                    StateManager.WaitFor(_clozeAnswer.Play());
                    break;
                case 4:
                    // Clears the highlight and brings the frame art back; state 1 case 5 fades it
                    // out again for the next question.
                    _smallFrameHi[_selectedIndex].Visible = false;
                    for (i = 0; i < 3; i++)
                        StateManager.WaitFor(_smallFrameArt[i].FadeIn(300));
                    StateManager.WaitFor(_largeFrameArt.FadeIn(300));
                    break;
                case 5: // increment question counter, repeat or goto end state
                    _clozeAnswer.Dispose();
                    // Pre-increment: with 5 questions, finishing index 4 makes it 5, which is not
                    // less than 5, so End follows.
                    if (++_currentQuestion < NumberOfQuestions)
                    {
                        StateManager.GoToState(1, 3);
                    }
                    else
                    {
                        StateManager.GoToState(EndState);
                    }
                    break;
                default: // Repeat interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        //! [correct]

        //! [end]
        [State(EndState)]
        public void End()
        {
	        int i;
            switch (StateManager.Interaction)
            {
                // Removes the word choices and speakers, then reuses the video box and the three
                // word slots for "Score" and "X out of Y".
                case 0: // Display the score as "X" out of "Y"
                    DisableUserInput(true);
                    foreach (IText iText in _textWords)
                        iText.Dispose();
                    foreach (IButtonSprite iSprite in _speakers)
                        iSprite.Dispose();
                    _letsgo = InitializeAudio("VT_letsgo", AudioType.Sfx, AudioRequirement.Required);
                    _scoreText = InitializeText("Score", VIDEO_WIDTH, VIDEO_HEIGHT, _videoLoc);
                    _scoreText.TextAlignment = TextAlignment.Center;
                    _scoreText.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _correctText = InitializeText(Convert.ToString(_rightAnswers), WORD_WIDTH, WORD_HEIGHT, _wordLocs[0]);
                    _correctText.TextAlignment = TextAlignment.Center;
                    _correctText.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _outOfText = InitializeText("out of", WORD_WIDTH, WORD_HEIGHT, _wordLocs[1]);
                    _outOfText.TextAlignment = TextAlignment.Center;
                    _outOfText.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _totalText = InitializeText(Convert.ToString(NumberOfQuestions), WORD_WIDTH, WORD_HEIGHT, _wordLocs[2]);
                    _totalText.TextAlignment = TextAlignment.Center;
                    _totalText.VerticalContentAlignment = VerticalContentAlignment.Center;

                    break;
                case 1:
                    for (i = 0; i < 3; i++)
                    {
                        StateManager.WaitFor(_smallFrameArt[i].FadeOut(300));
                    }
                    StateManager.WaitFor(_largeFrameArt.FadeOut(300));
                    break;
                case 2: // Wait for finish
                    // Plays the clip for the right-answer count, then the one for the question
                    // count; with 3 of 5 right this is VT_10a_3 then VT_score_5.
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instruct10[_rightAnswers], _score[NumberOfQuestions - 1])));
                    break;
                case 3:
                    // Mastery data is saved once, after all questions.
                    SetMasteryScoresData(_masteryData);
                    // Say specific things based on score
                    if (((double)_rightAnswers / (double)NumberOfQuestions) >= .8)
                    {
                        // Upper bound is exclusive, so this picks one of the 7 reward clips, index
                        // 0 to 6.
                        StateManager.WaitFor(AudioManager.Play(_reward[RandomNumber(0, 7)]));
                    }
                    break;
                case 4: // Go to activity complete
                    StateManager.GoToState(ActivityCompleteState);
                    break;
                default: // Repeat interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        //! [end]

        [State(ActivityCompleteState)]
        public void ActivityComplete()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Let's Go is disabled while its prompt plays; the audio start and stop
                    // handlers below flash it.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsgo));
                    NavBar.LegacyShow(false);
                    EnableUserInput(15000);
                    break;
                default: // Repeat interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //! [initmedia]
        private void InitQuestionMedia()
        {
            // Called once per question in order, so each Add lands at index _currentQuestion in
            // the _words lists that PlayIndex and Wrong read.
            _cloze = InitializeVideo("Cloze" + (_currentQuestion + 1));
            // A press on the video jumps to state 11 interaction 0 to replay it.
            _cloze.PressBegan += (s, e) => StateManager.GoToState(11, 0);
            _words1.Add(InitializeAudio("Word1." + (_currentQuestion + 1), AudioType.Sfx, AudioRequirement.Required));
            _words2.Add(InitializeAudio("Word2." + (_currentQuestion + 1), AudioType.Sfx, AudioRequirement.Required));
            _words3.Add(InitializeAudio("Word3." + (_currentQuestion + 1), AudioType.Sfx, AudioRequirement.Required));
        }
        //! [initmedia]

        //! [standardfunctions]
        private static int RandomNumber(int min, int max)
        {
            // Next's upper bound is exclusive, so the result is in [min, max).
            return _random.Next(min, max);
        }
        //! [standardfunctions]

        //! [maincode]
        /// <summary>
        /// Initalize the words and get times to resize
        /// </summary>
        void SetTextWords()
        {
            // Disposes the previous question's words before building new ones.
            if (_textWords != null)
            {
                foreach (IText iText in _textWords)
                {
                    iText.Dispose();
                }
            }
            _textWords = new List<IText>();
            // Starts above any fitted size so the first word sets it; the smallest fit is applied
            // to all three.
            double sizeToUse = 10000;
            _shuffleArray = Shuffle();
            for (int i = 0; i < 3; i++)
            {
                String word = GetWordByIndex(i);
                // Word i goes to slot _shuffleArray[i], so the target is not always in the same
                // place.
                _textWords.Add(InitializeText(word, WORD_WIDTH, WORD_HEIGHT, _wordLocs[_shuffleArray[i]], null, 40, 0, 0, 0, false));
                _textWords[i].TextAlignment = TextAlignment.Center;
                _textWords[i].VerticalContentAlignment = VerticalContentAlignment.Center;
                // Example: fits of 40, 32 and 36 leave sizeToUse at 32, and the loop below sets
                // all three words to 32.
                double size = _textWords[i].FitTextToWidth(WORD_WIDTH);
                if (sizeToUse > size)
                {
                    sizeToUse = size;
                }
                // Word text and word index stored for Correct and Wrong, which match the target by
                // text and pick audio by index.
                _textWords[i].Vars["word"] = word;
                _textWords[i].Vars["index"] = i;
                // Per-iteration copy so each handler keeps its own i rather than the loop
                // variable's final value.
                int x1 = i;

                // Handlers are added only on the first question because the speakers are never
                // recreated between questions; each one calls GetIndex, which reads the current
                // _shuffleArray.
                if (_currentQuestion == 0)
                {
                    _speakers[i].PressBegan += (s, e) =>
                    {
                        PlayIndex(GetIndex(x1), false);
                    };
                }

                // Word 0 is always the target, so its press leads to Correct and the two
                // distractors lead to Wrong.
                if (i == 0)
                {
                    _textWords[i].Pressed += (s, e) =>
                    {
                        // Stores the slot rather than the word index, because the highlight frames
                        // are per slot.
                        _selectedIndex = _shuffleArray[x1];
                        StateManager.GoToState(CorrectState);
                    };
                }
                else
                {
                    _textWords[i].Pressed += (s, e) =>
                    {
                        UserInput.Disable();
                        _selectedIndex = _shuffleArray[x1];
                        StateManager.GoToState(WrongState);
                    };
                }
            }

            // Applies the shared size and re-centers all three words.
            for (int i = 0; i < 3; i++)
            {
                _textWords[i].FontSize = sizeToUse;
                _textWords[i].TextAlignment = TextAlignment.Center;
            }

        }
        //! [maincode]

        //! [returnword]
        /// <summary>
        /// Return the target word or a distractor for the given index
        /// </summary>
        String GetWordByIndex(int index)
        {
            // Word index 0 is the target and 1 is Distractor1; any other value returns
            // Distractor2.
            if (index == 0)
                return _data[_currentQuestion].TargetWord;
            else if (index == 1)
                return _data[_currentQuestion].Distractor1;
            return _data[_currentQuestion].Distractor2;
        }
        //! [returnword]

        //! [shuffle]
        static int[] Shuffle()
        {
            // Takes a random remaining value each round and removes it, giving a permutation of 0,
            // 1, 2; e.g. picks at positions 2, 0, 0 give {2, 0, 1}.
            List<int> tempArray = new List<int>() { 0, 1, 2 };
            int[] returnArray = new int[3];
            for (int x = 0; x < 3; x++)
            {
                returnArray[x] = tempArray[RandomNumber(0, 3 - x)];
                tempArray.Remove(returnArray[x]);
            }
            return returnArray;
        }
        //! [shuffle]

        //! [playremainingaudio]
        void PlayIndex(int i, bool wait = true)
        {
            // i is a word index; the wait flag chooses whether the state machine blocks on the
            // clip, and speaker presses pass false. Values outside 0–2 play nothing.
            switch (i)
            {
                case 0: if (wait) { StateManager.WaitFor(AudioManager.Play(_words1[_currentQuestion])); } else { AudioManager.Play(_words1[_currentQuestion]); } break;
                case 1: if (wait) { StateManager.WaitFor(AudioManager.Play(_words2[_currentQuestion])); } else { AudioManager.Play(_words2[_currentQuestion]); } break;
                case 2: if (wait) { StateManager.WaitFor(AudioManager.Play(_words3[_currentQuestion])); } else { AudioManager.Play(_words3[_currentQuestion]); } break;
            }
        }
        //! [playremainingaudio]

        //! [getindex]
        int GetIndex(int x)
        {
            // Inverts _shuffleArray: returns the word index whose slot is x, so with {2, 0, 1},
            // GetIndex(2) is 0 (the target).
            for (int i = 0; i < 3; i++)
            {
                if (_shuffleArray[i] == x)
                {
                    return i;
                }
            }
            // Reached only when no word is in slot x, which cannot happen for x in 0–2 with a full
            // permutation.
            return -1;
        }
        //! [getindex]


        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The Let's Go button flashes only while the "let's go" prompt is playing.
            if (e.AudioRecord.Name == "VT_letsgo")
            {
                NavBar.StartFlashing(NavBarButton.LetsGo);
            }
        }

        /// <summary>
        /// Stops the flashing begun when VT_letsgo started, matched by the same audio name.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "VT_letsgo")
            {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }
        }
    }
}
