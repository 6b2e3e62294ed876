/*
 * Runs a reading activity in stages: the learner opens six puzzle pieces one at a time, records
 * the word under each, then records two target sentences, which are played back with word
 * highlighting and an animated mouth. Each [State] method is a switch on StateManager.Interaction,
 * one case per step, and a step that passes a delay or a playback to StateManager.WaitFor waits on
 * it. Control runs from Intro to PuzzleChosen (reached by a press or a timeout), then to
 * PuzzleRecording, which loops back to piece selection until every piece is hidden, then
 * SentenceStart, SentenceRecording (run once per sentence) and LetsGo. The press, record and
 * timeout handlers are shared by these stages and use _selected, _isInSentenceState and
 * _isInPuzzleSelection to decide which state comes next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.ALeer
{
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.ReadyForDeployment, ReleaseVisibility.Allowed)]
    public class ALeer : Activity
    {
        #region StateConstants

        /// <summary>
        /// State ids bound to the methods below through their [State] attributes and passed to
        /// StateManager.GoToState to switch stages.
        /// </summary>
        protected const int Intro = 1;
        protected const int PuzzleChosenState = 2;
        protected const int PuzzleRecordingState = 3;
        protected const int SentenceStartState = 4;
        protected const int SentenceRecordingState = 5;
        /// <summary>
        /// SentenceRecording_State jumps here with the literal 6, so renumbering this state means
        /// changing that call too.
        /// </summary>
        protected const int LetsGoState = 6;

        #endregion

        /// <summary>
        /// Record button positions: indexes 0 to 5 match the puzzle piece at the same index in
        /// _selected, and index 6 is the spot used for the sentence recording step.
        /// </summary>
        private readonly List<Point> _recordButtonLocations = new List<Point>
        {
            new Point(70, 105),
            new Point(365, 105),
            new Point(657, 105),
            new Point(70, 426),
            new Point(365, 426),
            new Point(657, 426),
            new Point(27, 457),
        };

        /// <summary>
        /// Top-left corners of the six pieces, in the same order as _puzzles, which is the order
        /// puzzle1 to puzzle6 are created in.
        /// </summary>
        private readonly List<Point> _puzzleLocations = new List<Point>
        {
            new Point(0, 0),
            new Point(205, 0),
            new Point(528, 0),
            new Point(0, 270),
            new Point(205, 192),
            new Point(528, 270),
        };

        /// <summary>
        /// Positions of the target words, one per piece; word i is placed at index i, so the
        /// dataset can supply at most six target words.
        /// </summary>
        private readonly List<Point> _textLocations = new List<Point>
        {
            new Point(110, 70),
            new Point(400, 70),
            new Point(690, 70),
            new Point(110, 390),
            new Point(400, 390),
            new Point(690, 390),
        };
        /// <summary>
        /// Holds puzzle1 to puzzle6 in that order, so a piece's list index is its number minus one,
        /// which OnPressed and TimedOut both rely on.
        /// </summary>
        private readonly List<IGraphic> _puzzles;
        /// <summary>
        /// Parallel to _puzzles: the word at index _selected is the one shown and recorded for the
        /// chosen piece.
        /// </summary>
        private readonly List<IText> _words;
        /// <summary>
        /// Four mouth frames, shown one at a time; OnVolumeLevelUpdated picks index 0 for the
        /// quietest level and index 3 for the loudest.
        /// </summary>
        private readonly List<IGraphic> _mouths;
        private IGraphic _splash;
        private IGraphic _background;
        private IGraphic _recordButton;
        private IGraphic _textBox;
        private IText _sentence;
        /// <summary>
        /// Playback of the learner's current sentence recording, created in SentenceRecording_State
        /// step 7.
        /// </summary>
        private IAudio recording;
        private IAudio test;
        private IAudio _sentenceAudio1;
        private IAudio _sentenceAudio2;
        private IAudio _characterAudio;
        private IAudio _splashAudio;
        private IAudio _instruct1;
        private IAudio _instruct2;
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
        private IAudio _instruct13;
        /// <summary>
        /// Index of the piece lit during the intro sweep; changed by Intro_State steps 5 and 6.
        /// </summary>
        private int _highlightEachPuzzlePieceIndex;
        /// <summary>
        /// 0 while the first sentence is handled and 1 for the second; recording names add one to
        /// it, giving Sentence_1 and Sentence_2.
        /// </summary>
        private int _sentenceIndex;
        /// <summary>
        /// Position in the lowercased sentence where the cue handler starts searching for the next
        /// spoken word.
        /// </summary>
        private int _highlightIndex;
        /// <summary>
        /// Index of the chosen piece and word; stays -1 until a press or a timeout picks one.
        /// </summary>
        private int _selected = -1;

        /// <summary>
        /// Set after the first intro sweep so that step 6 runs the sweep only one more time.
        /// </summary>
        private bool _hasHighlightedThrough;
        /// <summary>
        /// Set once every piece is hidden; after that the record button leads to sentence recording
        /// and TimedOut no longer picks pieces.
        /// </summary>
        private bool _isInSentenceState;
        /// <summary>
        /// True only while the learner may choose a piece, which is the only time TimedOut makes a
        /// choice for them.
        /// </summary>
        private bool _isInPuzzleSelection;
        /// <summary>
        /// Set after the first word recording so that later passes through PuzzleChosen_State
        /// register instruct3 as the last instruction instead of playing it again.
        /// </summary>
        private bool _isAudioAlreadyPlayed;
        /// <summary>
        /// Counts how often each lowercased word has been cued in the current sentence, so a
        /// repeated word highlights the matching occurrence.
        /// </summary>
        private Dictionary<string, int> _wordIndex;
        private readonly Common.DynamicDataPOCOs.ALeerDatasetData _datasetData;

        /// <summary>
        /// Read-only access to the record button and the pieces for derived classes.
        /// </summary>
        protected IGraphic test_recordButton
        {
            get { return _recordButton; }
        }

        protected List<IGraphic> test_puzzles
        {
            get { return _puzzles; }
        }

        /// <summary>
        /// Loads the dataset for the current DataSet; the media lists stay empty until Intro_State
        /// step 0 fills them.
        /// </summary>
        public ALeer(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _datasetData = new Activities.ALeer.ALeerDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _mouths = new List<IGraphic>();
            _puzzles = new List<IGraphic>();
            _words = new List<IText>();
            _wordIndex = new Dictionary<string, int>();
        }

        /// <summary>
        /// Loads the media, shows the splash and plays the first instruction, sweeps a highlight
        /// over the pieces twice, then opens piece selection.
        /// </summary>
        [State(Intro)]
        public virtual void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                // Creates every graphic, the sentence text and all audio; the background, mouth
                // and character media are all named after the dataset's BackgroundType.
                case 0:
                    for (int i = 0; i < 6; i++)
                    {
                        IGraphic piece = InitializeGraphic("puzzle" + (i + 1));
                        piece.HighlightSprite = InitializeGraphic("puzzleHi" + (i + 1));
                        _puzzles.Add(piece);
                    }
                    _background = InitializeGraphic("AL_" + _datasetData.BackgroundType);
                    _recordButton = InitializeGraphic("record");
                    _splash = InitializeGraphic("Splash");
                    _mouths.Add(InitializeGraphic("AL_" + _datasetData.BackgroundType + "_mouth1"));
                    _mouths.Add(InitializeGraphic("AL_" + _datasetData.BackgroundType + "_mouth2"));
                    _mouths.Add(InitializeGraphic("AL_" + _datasetData.BackgroundType + "_mouth3"));
                    _mouths.Add(InitializeGraphic("AL_" + _datasetData.BackgroundType + "_mouth4"));
                    _textBox = InitializeGraphic("textBox");
                    // The sentence starts as the first target sentence, placed within the text
                    // box; step 10 of SentenceRecording_State swaps in the second one.
                    _sentence = InitializeText(_datasetData.TargetSentence[0], 30, _textBox);
                    InitializeAudios();
                    break;

                case 1:
                    foreach (IGraphic puzzle in _puzzles)
                    {
                        puzzle.ZIndex = 3;
                        // IndexOf gives each piece's own index here because the list holds six
                        // distinct objects, so piece n gets position n.
                        puzzle.Location = _puzzleLocations[_puzzles.IndexOf(puzzle)];
                        puzzle.Enable();
                        puzzle.Pressed += OnPressed;
                    }
                    foreach (IGraphic mouth in _mouths)
                    {
                        mouth.ZIndex = 1;
                        // Every mouth frame sits at the same dataset location, so switching
                        // Visible swaps the frames in place.
                        mouth.Location = new Point(Convert.ToDouble(_datasetData.TypeLocationX),
                            Convert.ToDouble(_datasetData.TypeLocationY));
                        mouth.Visible = false;
                    }
                    // One text object per target word, hidden until its piece is chosen.
                    for (int i = 0; i < _datasetData.TargetWords.Count; i++)
                    {
                        var word = InitializeText(_datasetData.TargetWords[i], 36);
                        word.Location = _textLocations[i];
                        word.CenterRegPoint(false, true, false);
                        word.Center();
                        word.ZIndex = 3;
                        word.Visible = false;
                        _words.Add(word);
                    }
                    // Frame 0 is the resting mouth shown while nothing is speaking.
                    _mouths[0].Visible = true;
                    _recordButton.HighlightSprite = InitializeGraphic("record_hi");
                    _recordButton.GraySprite = InitializeGraphic("record_red");
                    _recordButton.ZIndex = 3;
                    _textBox.ZIndex = 2;
                    _sentence.ZIndex = 2;
                    _background.Location = Point.Origin;
                    _splash.Location = Point.Origin;
                    _splash.ZIndex = 4;
                    _recordButton.Pressed += RecordButtonOnPressed;
                    // The splash stays in front at ZIndex 4 until its audio ends and step 2
                    // disposes it.
                    StateManager.WaitFor(AudioManager.Play(_splashAudio));
                    break;

                case 2:
                    _splash.Dispose();
                    StateManager.WaitFor(Delay(500));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                // Lights the current piece for 100 ms; step 5 turns it off and, while the sweep is
                // not over, sends control back here.
                case 4:
                    _puzzles[_highlightEachPuzzlePieceIndex].Highlight();
                    StateManager.WaitFor(Delay(100));
                    break;

                case 5:
                    _puzzles[_highlightEachPuzzlePieceIndex].Unhighlight();
                    // Sweep order is 0, 1, 2, then 5, 4, 3, which runs left to right along the top
                    // row and right to left along the bottom one; at index 3 no jump is made, so
                    // control moves on to step 6.
                    if (_highlightEachPuzzlePieceIndex != 3)
                    {
                        if (_highlightEachPuzzlePieceIndex < 2)
                        {
                            _highlightEachPuzzlePieceIndex++;
                        }
                        else if (_highlightEachPuzzlePieceIndex == 2)
                        {
                            _highlightEachPuzzlePieceIndex = 5;
                        }
                        else
                        {
                            _highlightEachPuzzlePieceIndex--;
                        }
                        StateManager.GoToInteraction(4);
                    }
                    break;

                case 6:
                    // The first arrival resets to index 0 and sweeps again; on the second arrival
                    // the flag is already set, so control moves on to step 7.
                    if (!_hasHighlightedThrough)
                    {
                        _highlightEachPuzzlePieceIndex = 0;
                        _hasHighlightedThrough = true;
                        StateManager.GoToInteraction(4);
                    }
                    break;

                case 7:
                    // Opens a 15-second input window; if it expires, TimedOut chooses a piece
                    // because _isInPuzzleSelection is now set.
                    AudioManager.PlayInstruction(_instruct2, false);
                    EnableUserInput(15000);
                    _isInPuzzleSelection = true;
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PuzzleChosenState)]
        public virtual void PuzzleChosen_State()
        {
            switch (StateManager.Interaction)
            {
                // Puts the record button over the chosen piece, shows that piece's word and
                // disables every piece, so the record button is the only thing that can be
                // pressed.
                case 0:
                    _isInPuzzleSelection = false;
                    DisableUserInput(true);
                    _recordButton.Location = _recordButtonLocations[_selected];
                    // The highlight sprite sits 2 pixels above the button.
                    _recordButton.HighlightSprite.Location = new Point(_recordButton.Location.X,
                        _recordButton.Location.Y - 2);
                    _words[_selected].Visible = true;
                    _recordButton.Enable();
                    _recordButton.Ungray();
                    _recordButton.StartFlashing();
                    foreach (IGraphic puzzle in _puzzles)
                    {
                        puzzle.Disable();
                    }
                    break;

                case 1:
                    // On the first word, instruct3 is played; on later words it is only registered
                    // as the last instruction, so it is not played at this point.
                    if (!_isAudioAlreadyPlayed)
                    {
                        AudioManager.PlayInstruction(_instruct3, false);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instruct3);
                    }
                    EnableUserInput(20000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PuzzleRecordingState)]
        public virtual void PuzzleRecording_State()
        {
            switch (StateManager.Interaction)
            {
                // The recording starts in this step, under the word's name with accents removed,
                // and step 1 stops it after the 3000 ms wait.
                case 0:
                    AudioManager.InterruptAudio();
                    DisableUserInput(true);
                    StateManager.WaitFor(Delay(3000));
                    RecordingManager.Start(RemoveAccents(_words[_selected].GetText()));
                    break;

                case 1:
                    RecordingManager.Stop();
                    StateManager.WaitFor(Delay(500));
                    _recordButton.Ungray();
                    break;

                case 2:
                    // Plays the take back only if one was stored under that name; otherwise
                    // nothing is waited on and the step ends at once.
                    if (RecordingManager.Contains(RemoveAccents(_words[_selected].GetText())))
                    {
                        StateManager.WaitFor(RecordingManager.PlayRecording(RemoveAccents(_words[_selected].GetText())));
                    }
                    break;

                // Hides the finished piece and its word and moves the button off screen; hidden
                // pieces stay disabled and only the visible ones are enabled again.
                case 3:
                    _puzzles[_selected].Visible = false;
                    _words[_selected].Visible = false;
                    _recordButton.Location = new Point(-100, -100);
                    bool allPuzzlePiecesInvisible = true;
                    foreach (IGraphic puzzle in _puzzles)
                    {
                        if (puzzle.Visible)
                        {
                            puzzle.Enable();
                            allPuzzlePiecesInvisible = false;
                        }
                    }
                    // With no piece left, the sentence stage starts; otherwise selection reopens
                    // with instruct2 registered as the last instruction but not replayed.
                    if (allPuzzlePiecesInvisible)
                    {
                        _isInSentenceState = true;
                        _isAudioAlreadyPlayed = false;
                        StateManager.GoToState(SentenceStartState);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instruct2);
                        _isAudioAlreadyPlayed = true;
                        _isInPuzzleSelection = true;
                        EnableUserInput(15000);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SentenceStartState)]
        public virtual void SentenceStart_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stores all word takes joined into one recording named "ALeer - Words" before
                    // the sentence instructions play.
                    StoreRecordings(new[] {new RecordingInfo() {
                    RawAudioData = GetWordsByteArray(),
                    RecordingName = "ALeer - Words" } });

                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct4, _instruct5,_characterAudio, _instruct6)));
                    break;

                case 1:
                    // Moves the text box and the sentence to the bottom of the screen and puts the
                    // record button at its sentence position, index 6.
                    _textBox.Location = new Point(18, 449);
                    _sentence.Location = new Point(100, 20);
                    _recordButton.Location = _recordButtonLocations[6];
                    _recordButton.HighlightSprite.Location = new Point(_recordButton.Location.X,
                        _recordButton.Location.Y - 2);
                    _recordButton.Enable();
                    _recordButton.Ungray();
                    _recordButton.StartFlashing();
                    break;

                // Opens a 20-second input window; pressing the record button now leads to
                // SentenceRecording_State because _isInSentenceState is set.
                case 2:
                    AudioManager.PlayInstruction(_instruct7, false);
                    EnableUserInput(20000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SentenceRecordingState)]
        public virtual void SentenceRecording_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudio();
                    DisableUserInput(true);
                    // SentenceRecordingLength is a number of seconds: a value of "4" gives a 4000
                    // ms recording window, which step 1 ends by stopping the recorder.
                    int recordLength = Convert.ToInt32(_datasetData.SentenceRecordingLength);
                    StateManager.WaitFor(Delay(recordLength * 1000));
                    RecordingManager.Start("Sentence_" + (_sentenceIndex + 1));
                    break;

                case 1:
                    RecordingManager.Stop();
                    break;

                // Steps 2 to 4 flash the text box on, off and on again, 330 ms each.
                case 2:
                    _recordButton.Ungray();
                    _recordButton.Unhighlight();
                    _textBox.Highlight();
                    StateManager.WaitFor(Delay(330));
                    break;

                case 3:
                    _textBox.Unhighlight();
                    StateManager.WaitFor(Delay(330));
                    break;

                case 4:
                    _textBox.Highlight();
                    StateManager.WaitFor(Delay(330));

                    // The take is stored only if the recorder holds it under the same Sentence_N
                    // name used when it started.
                    if (RecordingManager.Contains("Sentence_" + (_sentenceIndex + 1)))
                    {
                        StoreRecordings(new[] {new RecordingInfo() {
                            	RawAudioData = RecordingManager.GetRawAudioData("Sentence_" + (_sentenceIndex+1)),
                                RecordingName = "ALeer - Sentence" } });
                    }
                    break;

                case 5:
                    _textBox.Unhighlight();
                    // Plays the model sentence with the cue handler attached so each word is
                    // highlighted as it is spoken; for the second sentence the handler is moved
                    // from the first audio to the second so the first one no longer triggers it.
                    if (_sentenceIndex == 0)
                    {
                        _sentenceAudio1.CuePointReached += SentenceAudio1OnCuePointReached;
                        StateManager.WaitFor(AudioManager.Play(_sentenceAudio1));
                    }
                    else
                    {
                        _sentenceAudio1.CuePointReached -= SentenceAudio1OnCuePointReached;
                        _sentenceAudio2.CuePointReached += SentenceAudio1OnCuePointReached;
                        StateManager.WaitFor(AudioManager.Play(_sentenceAudio2));
                    }
                    break;

                case 6:
                    // Clears the highlight state so the next sentence starts its search at
                    // position 0 with fresh word counts.
                    _sentence.Unhighlight();
                    _wordIndex.Clear();
                    _highlightIndex = 0;
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    break;

                case 7:
                    // Loads the learner's take for the current sentence as an audio object, and
                    // the mouth follows its volume while it plays.
                    recording = InitializeAudio("Recording_Sentence_" + (_sentenceIndex + 1), AudioType.Recording,
                        AudioRequirement.Mandatory);
                    recording.VolumeLevelUpdated += OnVolumeLevelUpdated;
                    StateManager.WaitFor(AudioManager.Play(recording));
                    // Pitch is set right after playback is started, using the dataset value.
                    recording.SetPitch(Convert.ToDouble(_datasetData.Pitch));
                    break;

                case 8:
                    // Detaches the mouth animation and returns to the resting frame so no partly
                    // open frame stays on screen.
                    recording.VolumeLevelUpdated -= OnVolumeLevelUpdated;
                    _mouths[0].Visible = true;
                    _mouths[1].Visible = false;
                    _mouths[2].Visible = false;
                    _mouths[3].Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_instruct9));
                    break;

                case 9:
                    StateManager.WaitFor(_sentence.FadeOut());
                    // After the second sentence (index 1) control jumps to LetsGo_State; after the
                    // first it goes on to step 10.
                    if (_sentenceIndex == 1)
                    {
                        StateManager.GoToState(6);
                    }
                    break;

                case 10:
                    _sentence.SetText(_datasetData.TargetSentence[1]);
                    StateManager.WaitFor(_sentence.FadeIn());
                    break;

                case 11:
                    // English-L1 learners still within the fade-L1 count hear only instruct10; all
                    // others hear instruct10, then the character audio, then instruct11.
                    if (Student.L1 == Language.English && TimesThrough < AudioManager.GetFadeL1TimesThrough())
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct10));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct10, _characterAudio, _instruct11)));
                    }
                    // Advancing the index makes the next pass record Sentence_2 and play the
                    // second model sentence.
                    _sentenceIndex++;
                    break;

                case 12:
                    // Turns the record button back on for the second sentence; pressing it comes
                    // back to step 0 of this state.
                    _recordButton.Enable();
                    _recordButton.Ungray();
                    _recordButton.StartFlashing();
                    AudioManager.PlayInstruction(_instruct7, false);
                    EnableUserInput(20000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Closing stage: two character lines with the mouth animated, then the LetsGo button is
        /// shown and flashing.
        /// </summary>
        [State(LetsGoState)]
        public virtual void LetsGo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(Delay(1000));
                    DisableUserInput(true);
                    break;

                case 1:
                    _instruct12.VolumeLevelUpdated += OnVolumeLevelUpdated;
                    StateManager.WaitFor(AudioManager.Play(_instruct12));
                    // Pitch comes from the dataset, as it does for the learner playback.
                    _instruct12.SetPitch(Convert.ToDouble(_datasetData.Pitch));
                    break;

                case 2:
                    _instruct12.VolumeLevelUpdated -= OnVolumeLevelUpdated;
                    // instruct13 is started through PlayInstruction, so its pitch is applied in
                    // AudioManager_AudioStarted instead of here.
                    _instruct13.VolumeLevelUpdated += OnVolumeLevelUpdated;
                    AudioManager.PlayInstruction(_instruct13, false);
                    EnableUserInput(15000);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    NavBar.LegacyShow();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Applies the dataset pitch to instruct13 whenever the audio manager reports that
            // audio starting, then lets the base class handle the event.
            if (e.Audio == _instruct13)
            {
                _instruct13.SetPitch(Convert.ToDouble(_datasetData.Pitch));
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Detaches this class's handlers and disposes the activity's graphics, including the
        /// highlight and gray sprites, before the base class handles the button.
        /// </summary>
        public override void OnLetsGoButton()
        {
            _sentenceAudio2.CuePointReached -= SentenceAudio1OnCuePointReached;
            _instruct13.VolumeLevelUpdated -= OnVolumeLevelUpdated;
            _background.Dispose();
            _textBox.Dispose();
            foreach (IText text in _words)
            {
                text.Dispose();
            }
            foreach (IGraphic mouth in _mouths)
            {
                IGraphic graphic = mouth;
                graphic.Dispose();
            }
            foreach (IGraphic puzzle in _puzzles)
            {
                IGraphic graphic = puzzle;
                graphic.Pressed -= OnPressed;
                graphic.HighlightSprite.Dispose();
                graphic.Dispose();
            }
            _recordButton.Pressed -= RecordButtonOnPressed;
            _recordButton.GraySprite.Dispose();
            _recordButton.HighlightSprite.Dispose();
            _recordButton.Dispose();

            base.OnLetsGoButton();
        }

        /// <summary>
        /// Only while a piece may be chosen, and only outside the sentence stage, a timeout picks
        /// the first visible piece as if it had been pressed; the base handler runs in every case.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            if (!_isInSentenceState)
            {
                if (_isInPuzzleSelection)
                {
                    bool foundResult = false;
                    // Example: with pieces 0 and 2 already hidden, the loop sets _selected to 1
                    // and ignores the later visible pieces.
                    for (int i = 0; i < _puzzles.Count; i++)
                    {
                        if (_puzzles[i].Visible)
                        {
                            if (!foundResult)
                            {
                                _selected = i;
                                foundResult = true;
                            }
                        }
                    }

                    // Registers instruct3 as the last instruction before PuzzleChosen_State runs.
                    AudioManager.SetLastInstruction(_instruct3);
                    StateManager.GoToState(PuzzleChosenState);
                }
            }
            base.TimedOut(timedOutTimes);
        }

        /// <summary>
        /// Highlights the word named by each cue point. e.Text is lowercased and searched for from
        /// _highlightIndex onward, and a hit moves that index forward; the per-word count then
        /// picks which occurrence to highlight.
        /// </summary>
        private void SentenceAudio1OnCuePointReached(object sender, CuePointReachedEventArgs e)
        {
            IText audio = _sentence;
            audio.Unhighlight();
            string word = e.Text.ToLower();
            string audioText = audio.GetText().ToLower();
            int wordIndex = audioText.IndexOf(word, _highlightIndex, StringComparison.Ordinal);

            if (wordIndex >= 0)
                _highlightIndex = wordIndex;

            // Example: in "el gato y el perro" the second cue for "el" raises its count to 2, so
            // the second "el" is highlighted.
            if (_wordIndex.ContainsKey(word))
                _wordIndex[word] = _wordIndex[word] + 1;
            else
                _wordIndex.Add(word, 1);

            // The previous highlight is cleared above, so only the current word is shown in this
            // fixed RGB color.
            audio.SetHighlightColor(255, 69, 0);
            audio.HighlightText(word, _wordIndex[word]);
        }

        /// <summary>
        /// Maps each volume sample to one mouth frame: below 0.1 gives frame 0, below 0.3 frame 1,
        /// below 0.7 frame 2, and anything else frame 3; for example, 0.5 shows frame 2.
        /// </summary>
        private void OnVolumeLevelUpdated(object sender, AudioSampledEventArgs audioSampledEventArgs)
        {
            if (audioSampledEventArgs.Level < 0.1)
            {
                _mouths[0].Visible = true;
                _mouths[1].Visible = false;
                _mouths[2].Visible = false;
                _mouths[3].Visible = false;
            }
            else if (audioSampledEventArgs.Level < 0.3)
            {
                _mouths[0].Visible = false;
                _mouths[1].Visible = true;
                _mouths[2].Visible = false;
                _mouths[3].Visible = false;
            }
            else if (audioSampledEventArgs.Level < 0.7)
            {
                _mouths[0].Visible = false;
                _mouths[1].Visible = false;
                _mouths[2].Visible = true;
                _mouths[3].Visible = false;
            }
            else
            {
                _mouths[0].Visible = false;
                _mouths[1].Visible = false;
                _mouths[2].Visible = false;
                _mouths[3].Visible = true;
            }
        }

        /// <summary>
        /// Works out the piece from the seventh character of its media name: "puzzle4" gives '4',
        /// so _selected becomes 3. If that character is not a digit, _selected keeps its previous
        /// value, and only single-digit piece numbers can be read this way.
        /// </summary>
        private void OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            IGraphic puzzle = sender as IGraphic;
            if (puzzle == null) return;
            char c = puzzle.MediaName[6];
            int i = 0;
            if (Int32.TryParse(c.ToString(), out i))
            {
                _selected = i - 1;
            }
            StateManager.GoToState(PuzzleChosenState);
        }

        /// <summary>
        /// Grays and disables the button at once so the same recording cannot be started twice,
        /// then picks the word or sentence recording state according to _isInSentenceState.
        /// </summary>
        private void RecordButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _recordButton.StopFlashing();
            _recordButton.Gray();
            _recordButton.Disable();
            _recordButton.Unhighlight();
            if (_isInSentenceState)
            {
                StateManager.GoToState(SentenceRecordingState);
            }
            else
            {
                StateManager.GoToState(PuzzleRecordingState);
            }
        }

        /// <summary>
        /// Joins the raw audio of every word that has a take, in _words order; a word without a
        /// take adds no bytes. Example: takes of 100 and 250 bytes give a 350-byte array, with the
        /// second take starting at offset 100.
        /// </summary>
        private byte[] GetWordsByteArray()
        {
            List<byte[]> nameBytes = _words.Where(word => RecordingManager.Contains(RemoveAccents(word.GetText()))).
               Select(word => RecordingManager.GetRawAudioData(RemoveAccents(word.GetText()))).ToList();

            byte[] removeBytes = new byte[nameBytes.Sum(a => a.Length)];
            int offset = 0;
            foreach (byte[] array in nameBytes)
            {
                // The running offset places each take directly after the one before it.
                Buffer.BlockCopy(array, 0, removeBytes, offset, array.Length);
                offset += array.Length;
            }

            return removeBytes;
        }

        /// <summary>
        /// Builds the key used to start, look up, play and fetch word takes, so all those calls
        /// must pass the word through this method. Only the first accented letter found, checked in
        /// the order ñ, é, ú, á, í, ó, is replaced (every occurrence of that letter), so in a word
        /// with both ñ and ó only the ñ changes.
        /// </summary>
        private string RemoveAccents(string word)
        {
            string updatedWord = word;

            if (updatedWord.Contains("ñ"))
            {
                updatedWord = updatedWord.Replace("ñ", "n");
            }
            else if (updatedWord.Contains("é"))
            {
                updatedWord = updatedWord.Replace("é", "e");
            }
            else if (updatedWord.Contains("ú"))
            {
                updatedWord = updatedWord.Replace("ú", "u");
            }
            else if (updatedWord.Contains("á"))
            {
                updatedWord = updatedWord.Replace("á", "a");
            }
            else if (updatedWord.Contains("í"))
            {
                updatedWord = updatedWord.Replace("í", "i");
            }
            else if (updatedWord.Contains("ó"))
            {
                updatedWord = updatedWord.Replace("ó", "o");
            }
            return updatedWord;
        }

        /// <summary>
        /// Loads every audio as Mandatory; the character audio is named after the dataset's
        /// BackgroundType, like the background and mouth graphics.
        /// </summary>
        private void InitializeAudios()
        {
            _splashAudio = InitializeAudio("splashAudio", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _instruct1 = InitializeAudio("instruct1", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct2 = InitializeAudio("instruct2", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct3 = InitializeAudio("instruct3", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct4 = InitializeAudio("instruct4", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _instruct5 = InitializeAudio("instruct5", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct6 = InitializeAudio("instruct6", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct7 = InitializeAudio("instruct7", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct8 = InitializeAudio("instruct8", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct9 = InitializeAudio("instruct9", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct10 = InitializeAudio("instruct10", AudioType.Instructional, AudioRequirement.Mandatory);
            _instruct11 = InitializeAudio("instruct11", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _instruct12 = InitializeAudio("instruct12", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _instruct13 = InitializeAudio("instruct13", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _sentenceAudio1 = InitializeAudio("sentence1", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _sentenceAudio2 = InitializeAudio("sentence2", AudioType.LocalEffect, AudioRequirement.Mandatory);
            _characterAudio = InitializeAudio("AL_" + _datasetData.BackgroundType, AudioType.Instructional,
                AudioRequirement.Mandatory);
        }
    }
}
