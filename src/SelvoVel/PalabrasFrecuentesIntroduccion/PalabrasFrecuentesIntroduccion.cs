/*
 * Runs a Spanish high-frequency-word introduction on top of the BrilliantBugs activity by
 * overriding its hooks and adding two states of its own. Progress is shown as a grey "1 2 3" text
 * rather than dots. Each call to AddProgressForSpanish moves the highlight along that text and
 * records a per-word score in _scoring. State 10 reviews words one at a time: a bug carries each
 * word in from the left, the word is spoken, and the bug leaves to the right. State 11 submits the
 * scores, shows every bug and word, reads the first three words aloud and then waits for the Let's
 * Go button.
 */
using SelvoVel.BrilliantBugs;
using System.Collections.Generic;
using System;
using SelvoVel;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Attributes;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Factory;

namespace SelvoVel.PalabrasFrecuentesIntroduccion
{
    [ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.HideInRelease)]
    [ProductFeature(Product.Literacy)]
    public class PalabrasFrecuentesIntroduccion : BrilliantBugs.BrilliantBugs
    {
        /// <summary>
        /// DataSet values below this limit, for a learner whose L1 is English, select
        /// Instruction-type prompt audio and the longer incorrect-find feedback. Every other case
        /// uses VoiceOver audio and the shorter feedback.
        /// </summary>
        private const int NoMoreEngDataset = 5;

        /// <summary>
        /// Character index into the "1 2 3" progress text. It starts at -2 so that the first
        /// AddProgressForSpanish lands on 0 ("1"), then 2 ("2"), then 4 ("3").
        /// </summary>
        private int progressIndex;
        private IText _progressText;
        private int _currentSentence;
        /// <summary>
        /// Misses on the current sentence: 1 or 2 when set by the incorrect-sentence hooks, and
        /// back to 0 after each scoring call. The value -1 exists only before the first scoring
        /// call.
        /// </summary>
        private int _incorrectSentenceCount;
        /// <summary>
        /// Maps a word's SkillName to {points earned, points possible}. End_State hands it to
        /// SetPercentageScoresData.
        /// </summary>
        private Dictionary<string, short[]> _scoring;
        /// <summary>
        /// Index into _data.Words of the next sentence to score. Starting at -1 makes the first
        /// AddScoringForSentence call only a priming step that adds nothing.
        /// </summary>
        private int _currentSentenceIndex;

        public PalabrasFrecuentesIntroduccion(ActivityDependencies dependencies, IRandomFactory randomFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IProgressDotsFactory progressDotsFactory)
            : base(dependencies, randomFactory, audioSyncHighlighterFactory, progressDotsFactory)
        {
            progressIndex = -2;
            _currentSentence = -1;
            _incorrectSentenceCount = -1;
            _currentSentenceIndex = -1;

            // The state manager waits until the BrilliantBugs media set has been added, so assets
            // shared with the base activity are available.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("BrilliantBugs"));

            _scoring = new Dictionary<string, short[]>();
        }

        /// <summary>
        /// Runs once per word, re-entering itself until _currentWordIndex reaches the last word and
        /// then moving to state 11.
        /// </summary>
        [State(10)]
        public void Review_Word_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Scores the sentence just finished while fewer than three have been scored.
                    // After the third score the call changes nothing, so later passes through this
                    // state add no scores.
                    AddScoringForSentence();
                    _wordTexts[_currentWordIndex].Visible = true;
                    // Places the bug fully off the left edge, at x = -Width, so it can crawl in.
                    _bugs[_currentWordIndex].Location = new Point(-_bugs[_currentWordIndex].Width, GetRandomYCoordinate());
                    break;
                case 1:
                    // Example: a word text with X = -100 and NaturalWidth 120 gives dist = 100 +
                    // 60 = 160.
                    var dist = Math.Abs(_wordTexts[_currentWordIndex].X) + _wordTexts[_currentWordIndex].NaturalWidth / 2;
                    // With dist 160 the bug moves over 2000 ms to x = 240, vertically centred on y
                    // = 300.
                    StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(400 - dist, 300 - _bugs[_currentWordIndex].Height / 2), 2000));

                    // Tilts the bug 8 degrees about its centre over 500 ms to give the crawling
                    // look.
                    _bugs[_currentWordIndex].RotateToAroundPoint(8, 500, new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2), EaseType.Linear, 0, Axis.Z);

                    _bugTimer.Start();
                    // Crawl sound loops at 0.7 volume until case 2 interrupts the SFX channel.
                    AudioManager.PlaySfx(_bugCrawlSfx, .7f, true);
                    break;
                case 2:
                    AudioManager.InterruptSfxChannel();
                    // Straightens the bug over 250 ms before the word is spoken.
                    _bugs[_currentWordIndex].RotateToAroundPoint(0, 250, new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2), EaseType.Linear, 0, Axis.Z);

                    StateManager.WaitFor(AudioManager.Play(_wordAudios[_currentWordIndex]));
                    break;
                case 3:
                    var say_word_sentence_audio = new AudioSequence(_sayAudio, _wordAudios[_currentWordIndex]);
                    StateManager.WaitFor(AudioManager.Play(say_word_sentence_audio));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 5:
                    // Sends the bug off to the right at x = 800 at a new random height. The crawl
                    // sound and tilt restart just as they did on the way in.
                    StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(800, GetRandomYCoordinate()), 2000));
                    AudioManager.PlaySfx(_bugCrawlSfx, .7f, true);
                    _bugs[_currentWordIndex].RotateToAroundPoint(8, 500, new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2), EaseType.Linear, 0, Axis.Z);

                    _bugTimer.Start();
                    break;
                case 6:
                    AudioManager.InterruptSfxChannel();
                    _bugs[_currentWordIndex].RotateToAroundPoint(0, 250, new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2), EaseType.Linear, 0, Axis.Z);

                    // The last word leads to the ending; any other word hides its text and
                    // re-enters state 10 for the next one.
                    if (_currentWordIndex ==_numWords - 1)
                        StateManager.GoToState(11);
                    else
                    {
                        // The post-increment hides the word just reviewed and then advances
                        // _currentWordIndex.
                        _wordTexts[_currentWordIndex++].Visible = false;
                        StateManager.GoToState(10);
                    }
                    break;
                default:
                    // Any interaction past 6 repeats, keeping the state in place until it changes
                    // state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(11)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Submits the {earned, possible} pairs gathered by AddScoringForSentence.
                    SetPercentageScoresData(_scoring);
                    
                    var p = 0;
                    // Bugs take positions from _endingPositions in order, and that list has three
                    // entries, so this loop needs no more than three bugs.
                    foreach (var bug in _bugs)
                    {
                        bug.ChangeParentTo(_background);
                        bug.Location = _endingPositions[p++];
                        // Opacity starts at 0 so that case 1 can fade the bugs in.
                        bug.Opacity = 0;
                    }

                    for (var k = 0; k < _numWords; k++) {
                        _wordTexts[k].Visible = true;
                        _wordBoxes[k].Visible = false;
                    }
                    break;
                case 1:
                    foreach (var bug in _bugs)
                        StateManager.WaitFor(bug.FadeIn(1500));
                    break;
                case 2:
                    // Cases 2 to 7 use word indices 0, 1 and 2 directly, so at least three words
                    // must exist. Each word is highlighted while its audio plays, followed by a
                    // pause of 750, 750 and then 500 ms.
                    _wordTexts[0].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordAudios[0]));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(750));
                    break;
                case 4:
                    _wordTexts[0].Unhighlight();
                    _wordTexts[1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordAudios[1]));
                    break;
                case 5:
                    StateManager.WaitFor(Delay(750));
                    break;
                case 6:
                    _wordTexts[1].Unhighlight();
                    _wordTexts[2].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordAudios[2]));
                    break;
                case 7:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 8:
                    _wordTexts[2].Unhighlight();
                    AudioManager.PlayInstruction(_letsGoAudio);
                    AudioManager.SetLastInstruction(_letsGoLastInst);
                    // Input is enabled for 15000 ms, and the Let's Go button flashes to direct
                    // the learner onward.
                    EnableUserInput(15000, false);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected override void RemoveSpanishProgress()
        {
            // Releases the progress text made by CreateProgressText.
            _progressText.Dispose();
        }

        protected override void InitProgressDots()
        {
            // Places the progress text near the lower-left corner at (15, 550).
            _progressText.Location = new Point(15, 550);
        }

        protected override void CreateProgressDots()
        {
            // _progressText stays null until this runs, so InitProgressDots, AddProgressForSpanish
            // and RemoveSpanishProgress all depend on it having run first.
            CreateProgressText();
        }

        protected override void SetupFontForWord(IText word)
        {
            word.FontFamily = FontFamily.Arial;
        }

        /// <summary>
        /// Letter-level progress hooks do nothing here; progress and scoring advance per sentence.
        /// </summary>
        protected override void IncorrectLetterIncorrectProgress() {}
        protected override void IncorrectLetterProgressIncrement() {}
        protected override void CorrectLetterProgress() {}

        /// <summary>
        /// Read by AddScoringForSentence: one miss earns 6 of 10 points.
        /// </summary>
        protected override void SetFirstIncorrectSentenceProgress() {
            _incorrectSentenceCount = 1;
        }

        /// <summary>
        /// Two or more misses earn 0 of 10 points.
        /// </summary>
        protected override void SetSecondIncorrectSentenceProgress() {
            _incorrectSentenceCount = 2;
        }

        protected override void CorrectSentenceProgress() {
        }

        private void CreateProgressText()
        {
            // The three digits are separated by spaces, so they sit at character indices 0, 2 and
            // 4, which is why progressIndex moves in steps of 2.
            _progressText = InitializeText("1 2 3", 35);
            _progressText.FontFamily = FontFamily.Arial;
            _progressText.SetColor(128, 128, 128);
            _progressText.HighlightSubstring(progressIndex, 1);
        }

        protected override void AudioAfterSentence()
        {
        }

        protected override void AddProgressForSpanish()
        {
            // Example: -2 becomes 0 and highlights "1"; the third call reaches 4 and highlights
            // "3".
            progressIndex += 2;
            _progressText.UnHighlightAllText();
            _progressText.HighlightSubstring(progressIndex, 1);
            // Each progress step also scores the sentence that preceded it.
            AddScoringForSentence();
        }

        /// <summary>
        /// Example: after priming, count 0 adds {10, 10} for Words[0], and index becomes 1. Count 1
        /// then adds {6, 10} for Words[1]. Once the index reaches 3, the method does nothing.
        /// </summary>
        void AddScoringForSentence() {
            if (_currentSentenceIndex < 3) {
               if (_incorrectSentenceCount == 0) {
                    // Dictionary.Add throws an ArgumentException if two of the first three words
                    // share a SkillName.
                    _scoring.Add(_data.Words[_currentSentenceIndex].SkillName, new short[] {10, 10});
                } else if (_incorrectSentenceCount == 1) {
                    _scoring.Add(_data.Words[_currentSentenceIndex].SkillName, new short[] {6, 10});
                } else if (_incorrectSentenceCount >= 2) {
                    _scoring.Add(_data.Words[_currentSentenceIndex].SkillName, new short[] {0, 10});
                } 

                _currentSentenceIndex++;
                _incorrectSentenceCount = 0;
            }
        }

        protected override WaitEvent PlayAudioToFindWordInSentence()
        {
            // Speaks "now find", then the word, then "in sentence" as an instruction.
            var find_word_audio = new AudioSequence(_nowFindWordAudio, _wordAudios[_currentWordIndex], _inSentenceAudio);
            AudioManager.PlayInstruction(find_word_audio);
            // The caller waits a fixed 1000 ms rather than for the audio to end, so the activity
            // resumes while the instruction may still be playing.
            return Delay(1000);
        }

        protected override AudioSequence GetAudioSequenceForIncorrectFind()
        {
            // Same condition as the audio-type branch in InitializeActivity: only this case adds
            // the find-word prompt before the word.
            if (ValneRex.Static.Student.L1 == Language.English && DataSet < NoMoreEngDataset)
                return new AudioSequence(_nopeAudio, _findWordAudio, _wordAudios[_currentWordIndex]);
            else
                return new AudioSequence(_nopeAudio, _wordAudios[_currentWordIndex]);
        }

        protected override AudioSequence GetLastInstForIncorrectFind()
        {
            // Replayed later as the last instruction, without the "nope".
            return new AudioSequence(_findWordAudio, _wordAudios[_currentWordIndex]);
        }

        protected override void InitializeActivity()
        {
            _introVideo = InitializeVideo("intro");

            _background = InitializeGraphic("bkg");
            _bugs = new List<IGraphic>();
            // Bug graphics are named "bug1" to "bugN", one per word, in word order.
            for(var i = 0; i < _numWords; i++)
                _bugs.Add(InitializeGraphic("bug" + (i+1)));

            _wordBoxes = new List<IRectangleSprite>();
            for(var i = 0; i < _numWords; i++)
                _wordBoxes.Add(InitializeRectangleSprite(new Rect(0, 0, _wordBoxWidths[i], 65)));

            _wordTexts = new List<IText>();
            for(var i = 0; i < _numWords; i++)
                _wordTexts.Add(InitializeText(_data.Words[i].Text));

            _wordAudios = new List<IAudio>();
            for(var i = 0; i < _numWords; i++)
                _wordAudios.Add(InitializeAudio(("PFI_target_" + _data.Words[i].Text + "_esp"), AudioType.VoiceOver, requirement: AudioRequirement.Optional));

            _leaf = InitializeGraphic("leaf");

            _keyboardSprite = InitializeKeyboard("keyboard_base", "keyboard_key", "keyboard_key","keyboard_key");

            _sentenceTexts = new List<IText>();
            for(var i = 0; i < _numWords; i++)
                _sentenceTexts.Add(InitializeText(_data.Words[i].Sentence));

            _sentenceAudios = new List<IAudio>();
            // Only three sentence audios are loaded, from Words[0] to Words[2], even though
            // sentence texts are made for all _numWords.
            for(var i = 0; i < 3; i++)
                _sentenceAudios.Add(InitializeAudio(("PFI_sentence_" + _data.Words[i].Text + "_esp"), AudioType.VoiceOver, requirement: AudioRequirement.Optional));

            _letsGoAudio = InitializeAudio("lets_go", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
            _letsGoLastInst = InitializeAudio("Lets_go_Last_Inst", AudioType.VoiceOver, requirement: AudioRequirement.Optional);

            // Picks the audio type for every prompt: Instruction in this branch, VoiceOver in the
            // other, with the same file names in both.
            if (ValneRex.Static.Student.L1 == Language.English && DataSet < NoMoreEngDataset) {
                _brilliantAudio = InitializeAudio("brilliant", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _findWordAudio = InitializeAudio("find_word", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _youSpelledAudio = InitializeAudio("great_spelled", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _inSentenceAudio = InitializeAudio("in_sentence", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _nopeAudio = InitializeAudio("nope", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _nowFindWordAudio = InitializeAudio("now_find", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _sayAudio = InitializeAudio("say", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _thisIsAudio = InitializeAudio("this_is", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _useKeyboardAudio = InitializeAudio("use_keyboard", AudioType.Instruction, requirement: AudioRequirement.Optional);
                _yesAudio = InitializeAudio("yes", AudioType.Instruction, requirement: AudioRequirement.Optional);
            } else {
                _brilliantAudio = InitializeAudio("brilliant", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _findWordAudio = InitializeAudio("find_word", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _youSpelledAudio = InitializeAudio("great_spelled", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _inSentenceAudio = InitializeAudio("in_sentence", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _nopeAudio = InitializeAudio("nope", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _nowFindWordAudio = InitializeAudio("now_find", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _sayAudio = InitializeAudio("say", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _thisIsAudio = InitializeAudio("this_is", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _useKeyboardAudio = InitializeAudio("use_keyboard", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
                _yesAudio = InitializeAudio("yes", AudioType.VoiceOver, requirement: AudioRequirement.Optional);
            }

            _correctSfx = InitializeAudio("correct", AudioType.Sfx, requirement: AudioRequirement.Optional);
            _incorrectSfx = InitializeAudio("incorrect", AudioType.Sfx, requirement: AudioRequirement.Optional);
            _bugCrawlSfx = InitializeAudio("bug_crawl", AudioType.Sfx, requirement: AudioRequirement.Optional);

            // One ending spot per bug for End_State, stacked at x = 250 with y values of -50, 140
            // and 290.
            _endingPositions = new List<Point>()
            {
                new Point(250, -50),
                new Point(250, 140),
                new Point(250, 290)
            };
        }
    }
}
