/*
 * Each [State(n)] method is a step-by-step script for one demo screen: StateManager.Interaction
 * picks which case runs, and each case does one stage of setup, waiting or showing. Loading and
 * creation come first. A case passes a wait event or Download() task to StateManager.WaitFor, and
 * a later case reads its Value or uses the downloaded object. That makes the case order a hard
 * dependency. The fields _mediaSetWaitEvent, _mediaSet and _mediaRecords are shared by several of
 * these states, and each state's case 0 or 1 reassigns or extends them. The press handlers for the
 * multiple-choice and resizable-box demos keep their own counters (_qnum, _pressedCounter) across
 * presses.
 */
using System.Collections.Generic;
using ValneRex;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Attributes;
using ValneRex.Enum;

using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.ComponentTester
{
    using Media = ValneRex.Media;

    public partial class ComponentTester : Activity
    {

        #region FallingItems
        /// <summary>
        /// Demo script for the falling-items component: it creates the component, loads its media,
        /// initializes it, places its click and foreground areas, then starts the fall.
        /// </summary>
        [State(9)]
        public void FallingItemsComponent()
        {
            // The default branch catches every interaction index past 5, so extra interactions
            // call RepeatInteraction instead of re-running setup.
            switch(StateManager.Interaction)
            {
                case 0:
                    // The component is created before any media exists. Case 1 then hands it the
                    // media set that this case starts loading.
                    _fallingItems = _fallingItemsComponentFactory.CreateWithGraphicForeground();
                    _mediaSetWaitEvent = LoadMediaSet("VowelDrop", 1);
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;
                case 1:
                    var answers = new List<string>{"parachute"};
                    var wordGraphics = new List<string>{"Word1Graphic1", "Word1Graphic2", "Word2Graphic1", "Word2Graphic2"};
                    var allGraphics = new List<string> {"dad", "pot", "mat", "mop"};
                    // _mediaSetWaitEvent.Value is only read here, one interaction after the
                    // WaitFor in case 0, so this case relies on that load having finished.
                    // Initialize's own wait event is then registered so the layout cases run
                    // afterwards.
                    StateManager.WaitFor(
                            _fallingItems.Initialize(_mediaSetWaitEvent.Value, answers, wordGraphics, new Point(0, 0), new Point(600, LARGE_GRAPHIC_WIDTH),
                                                     true, 5000, 10, 3, 1000, new List<string> {"dad", "mat"}, 0, 0, 0, 0, allGraphics));
                    break;
                case 2:
                    _fallingItems.SetClickableArea(210, 180, new Point(66, 293), Colors.Red);
                    break;
                case 3:
                    // The foreground container and the foreground position in case 4 use the same
                    // point, (88, 346), so the foreground starts aligned with its container.
                    _fallingItems.SetForegroundAreaContainer(105, 105, new Point(88, 346));
                    break;
                case 4:
                    _fallingItems.SetForegroundPosition(new Point(88, 346));
                    break;
                case 5:
                    // Input is enabled in the same interaction that starts the fall, so the user
                    // can act as soon as items begin dropping.
                    EnableUserInput(15000, false);
                    _fallingItems.StartFall();
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region MultipleCorrect

        /// <summary>
        /// Demo script for a multiple-correct question: it loads two media sets, adds five of their
        /// records to the activity's MediaSet, builds the question, wires four text buttons and
        /// lays everything out.
        /// </summary>
        [State(10)]
        public void MultipleCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _bgRect = InitializeRectangleSprite(new Rect(0,0, LARGE_GRAPHIC_WIDTH, 600));
                    _bgRect.SetColor(Colors.Beige);
                    _bgRect.ZIndex = -1;
                    // Both lookups are started together, and case 0 waits on both at once, so case
                    // 1 can read both Values without waiting again.
                    _veMediaWaitEvent = new TaskWaitEvent<Media.IMediaSet>(_mediaSetFactory.LookupMedia("VowelExplorer", 6));
                    _wmmMediaWaitEvent = new TaskWaitEvent<Media.IMediaSet>(_mediaSetFactory.LookupMedia("WordMaze", 1));
                    _showTxt = InitializeText("Show Next");
                    _playTxt = InitializeText("Play Animation");
                    _gradeTxt = InitializeText("Grade");
                    _resetTxt = InitializeText("Reset");
                    StateManager.WaitFor(_veMediaWaitEvent, _wmmMediaWaitEvent);
                    break;
                case 1:
                    var veSet = _veMediaWaitEvent.Value;
                    var wmmSet = _wmmMediaWaitEvent.Value;
                    // The activity's MediaSet property gets these records. It is a different
                    // object from the _mediaSet field used by other states. "Instruct2s" is among
                    // them, and the "Animation" question part in case 2 names that same record.
                    MediaSet.AddMediaRecords(new Media.MediaRecord[] {veSet.Animations["Instruct42s"],
                                             veSet.Animations["Instruct2s"],
                                             wmmSet.Graphics["Sentence_Panel1"],
                                             wmmSet.Graphics["Sentence_Panel2"],
                                             wmmSet.Graphics["TargetSentenceGraphic1"]});
                    break;
                case 2:
                    // The question dictionary keys "Text", "Graphic" and "Animation" are the names
                    // that ShowTxtOnPressed and PlayTxtOnPressed pass back to the component.
                    // Renaming a key here breaks those calls. The first Answer argument marks
                    // correctness, so red, blue and yellow are correct and purple and orange are
                    // not.
                    _multipleCorrectWaitEvent = _multipleCorrectFactory.Create(
                            new MultCorrectData(new Dictionary<string,Question>
                                {
                                    {"Text", new Question("Which of these are primary colors?", null, null, null, null, null, null, null, null)},
                                    {"Graphic", new Question(null, null, "DummyGraphicsForDatasets", null, null, null, null, null, null)},
                                    {"Animation", new Question(null, null, null, null, "Instruct2s", null, null, null, null)},
                                },
                                new List<Answer>
                                {
                                    new Answer(true, "red", null, null, null, null, null, null, null, null),
                                    new Answer(true, "blue", null, null, null, null, null, null, null, null),
                                    new Answer(true, "yellow", null, null, null, null, null, null, null, null),
                                    new Answer(false, "purple", null, null, null, null, null, null, null, null),
                                    new Answer(false, "orange", null, null, null, null, null, null, null, null)
                                })
                            {
                                // The object initializer passes the activity's MediaSet, which
                                // case 1 has just extended. The box names pick which graphic shows
                                // each answer state.
                                MediaSet = MediaSet,
                                AnswerBoxName = "BoxEmpty",
                                AnswerBoxHighlightName = "BoxChecked",
                                AnswerBoxDimName = "BoxEmpty",
                                QuestionAreaWidth = 400,
                                QuestionAreaHeight = 250,
                                AnswerAreaWidth = 400,
                                AnswerAreaHeight = 350,
                                CorrectBoxName = "BoxCorrect",
                                IncorrectBoxName = "BoxIncorrect",
                                Orientation = Orientation.Horizontal
                            });
                    // _multipleCorrectWaitEvent is read as a Value in case 3, so the factory
                    // result must be complete before that interaction.
                    StateManager.WaitFor(_multipleCorrectWaitEvent);

                    break;
                case 3:
                    // The component exists only from here on. Every press handler below
                    // dereferences _multipleCorrect, so they must not fire before this case runs.
                    _multipleCorrect = _multipleCorrectWaitEvent.Value;
                    StateManager.WaitFor(_multipleCorrect.Download());
                    _showTxt.Location = new Point(100, SCROLL_PANE_WIDTH);
                    _showTxt.Enable();
                    _showTxt.Pressed += ShowTxtOnPressed;
                    _playTxt.Location = new Point(100, 300);
                    _playTxt.Enable();
                    // Play Animation starts hidden. ShowTxtOnPressed makes it visible only while
                    // the "Animation" part is the one shown.
                    _playTxt.Visible = false;
                    _playTxt.Pressed += PlayTxtOnPressed;
                    _gradeTxt.Location = new Point(100, 400);
                    _gradeTxt.Enable();
                    _gradeTxt.Pressed += GradeTxtOnPressed;
                    _resetTxt.Location = new Point(100, 500);
                    _resetTxt.Enable();
                    _resetTxt.Pressed += ResetTxtOnPressed;
                    
                    break;
                case 4:
                    // The answer handler is attached just before layout and Show. Every placement
                    // and font value is assigned before LayoutQuestionAndAnswers runs.
                    _multipleCorrect.AnswerSelected += OnAnswerSelected;
                    _multipleCorrect.QuestionAreaLocation = new Point(400, 0);
                    _multipleCorrect.QuestionJustification = Justification.Center;
                    _multipleCorrect.AnswerJustification = Justification.Center;
                    _multipleCorrect.AnswerBoxAdjustment = new Point(60, 7);
                    _multipleCorrect.AnswerAreaLocation = new Point(450, 225);
                    _multipleCorrect.TextFontSize = 18;
                    _multipleCorrect.QuestionFontSize = 18;
                    _multipleCorrect.LayoutQuestionAndAnswers();
                    _multipleCorrect.Show();
                    break;
                case 5:
                    // This enables user input with the same arguments the other states pass
                    // (15000, false).
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Returns the question to an unanswered state: grades, selections and highlights are
        /// cleared and the answers are made pressable again.
        /// </summary>
        private void ResetTxtOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _multipleCorrect.ClearAllAnswerGrades();
            _multipleCorrect.DeselectAllAnswers();
            _multipleCorrect.UnhighlightAnswers();
            _multipleCorrect.EnableAnswers();
        }

        /// <summary>
        /// Grades only the answers that are currently selected. The meaning of the true argument is
        /// not visible in this code.
        /// </summary>
        private void GradeTxtOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _multipleCorrect.GradeSelectedAnswers(true);
        }

        private void PlayTxtOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // "Animation" is the question-part key built in case 2, whose media is the
            // "Instruct2s" record added in case 1.
            _multipleCorrect.PlayQuestionMedia("Animation");
        }

        private void ShowTxtOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // _qnum++ is postfix, so the switch sees the old value. Presses go 0 → Text (_qnum
            // becomes 1), 1 → Graphic (becomes 2), 2 → Animation, and the loop then starts again
            // at Text.
            switch (_qnum++)
            {
                case 0:
                    _multipleCorrect.ShowQuestionPart("Text");
                    _playTxt.Visible = false;
                    break;
                case 1:
                    _multipleCorrect.ShowQuestionPart("Graphic");
                    _playTxt.Visible = false;
                    break;
                case 2:
                    _multipleCorrect.ShowQuestionPart("Animation");
                    _playTxt.Visible = true;
                    // Setting _qnum to 0 after the postfix increment overrides the 3 it would
                    // otherwise hold. The next press therefore shows "Text" again.
                    _qnum = 0;
                    break;
            }
        }

        /// <summary>
        /// Each press flips the answer's selection, and the highlight is then set from the new
        /// state. Pressing an unselected answer selects and highlights it; pressing it again
        /// deselects and unhighlights it.
        /// </summary>
        private void OnAnswerSelected(object sender, AnswerSelectedEventArgs args)
        {
            // The toggle has to come before the IsAnswerSelected check, because the highlight
            // follows the state after the toggle.
            _multipleCorrect.ToggleAnswer(args.Index);
            if(_multipleCorrect.IsAnswerSelected(args.Index))
                _multipleCorrect.HighlightAnswer(args.Index);
            else
                _multipleCorrect.UnhighlightAnswer(args.Index);
        }
        #endregion

        #region ResizableBox

        /// <summary>
        /// These read-only protected accessors expose the fields that the ResizableBox state and
        /// its handlers set.
        /// </summary>
        protected IResizableBox test_resizableBox { get { return _resizableBox; } }
        protected int test_pressCounter { get { return _pressedCounter; } }
        protected Point test_boxLocation { get { return _boxLocation; } }

        /// <summary>
        /// Demo script for a resizable box of 250 by 100 at the origin: it downloads the box, wires
        /// its press events, then enables input and shows the prompt.
        /// </summary>
        [State(11)]
        public void ResizableBox()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // The box is only created here. Its events are attached in case 1, after the
                    // Download wait finishes.
                    _resizableBox = _resizableBoxFactory.Create(Point.Origin, 250, 100);
                    StateManager.WaitFor(_resizableBox.Download());
                    break;
                case 1:
                    // Two handlers share one box. PressBegan always ungrays the sender, while
                    // Pressed grays or ungrays it depending on _pressedCounter.
                    _resizableBox.Pressed += ResizableBoxOnPressed;
                    _resizableBox.PressBegan += ResizableBoxOnPressBegan;
                    _resizableBox.Enable();
                    EnableUserInput(15000, false);
                    break;
                case 2:
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Whenever a press begins, the sender is ungrayed regardless of the press count.
        /// </summary>
        private void ResizableBoxOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            var resizableBox = sender as IResizableBox;
            // The sender is cast rather than using _resizableBox, so a sender that is not an
            // IResizableBox is ignored.
            if (resizableBox == null) return;
            resizableBox.Ungray();
        }

        /// <summary>
        /// Alternates the box's look on each completed press and counts presses in _pressedCounter.
        /// </summary>
        private void ResizableBoxOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            var resizableBox = sender as IResizableBox;
            if (resizableBox == null) return;
            // With the counter at 0 the box is grayed and the counter becomes 1. At 1 it is
            // ungrayed and becomes 2, so even counts gray and odd counts ungray.
            if (_pressedCounter%2 == 0)
            {
                resizableBox.Gray();
            }
            else
            {
                resizableBox.Ungray();
            }
            _pressedCounter++;
        }

        #endregion

        #region WordSplitter

        /// <summary>
        /// These read-only protected accessors expose the word splitter and the word it was created
        /// with.
        /// </summary>
        protected IWordSplitter test_wordSplitter { get { return _wordSplitter; } }
        protected string test_WordToSplit { get { return _wordToSplit; } }

        /// <summary>
        /// Demo script for a word splitter: it loads the "CompoundWorld" set, registers the divider
        /// graphics, builds and centers the splitter, then steps the separator through hidden,
        /// flashing and steady states.
        /// </summary>
        [State(12)]
        public void WordSplitter()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // This reassigns the _mediaSetWaitEvent shared with the other states. The
                    // previous state's event is no longer reachable through this field.
                    _mediaSetWaitEvent = new TaskWaitEvent<Media.IMediaSet>(_mediaSetFactory.LookupMedia("CompoundWorld", 2));
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;
                case 1:
                    // _mediaSet keeps the looked-up set, because case 2 passes it to the factory
                    // along with the two graphic names registered below.
                    _mediaSet = _mediaSetWaitEvent.Value;
                    Media.GraphicRecord graphicRecord = _mediaSet.Graphics["WordDivider"];
                    _mediaRecords.Add(graphicRecord);
                    graphicRecord = _mediaSet.Graphics["WordDividerHi"];
                    _mediaRecords.Add(graphicRecord);
                    // _mediaRecords is a shared field and is not cleared here. Records added by an
                    // earlier state stay in the list and are passed to AddMediaRecords again.
                    MediaSet.AddMediaRecords(_mediaRecords);
                    break;
                case 2:
                    // The names "WordDivider" and "WordDividerHi" must match the graphic records
                    // added to MediaSet in case 1.
                    _wordSplitter = _wordSplitterFactory.Create(_wordToSplit, new Point(400, 300), _mediaSet, "WordDivider", "WordDividerHi");
                    _wordSplitter.FontColor = Colors.White;
                    // The separator handlers are attached before Download in case 3.
                    _wordSplitter.SeparatorPressMoved += WordInputSelector_SeparatorEntered;
                    _wordSplitter.SeparatorPressBegan += WordInputSelector_SeparatorEnteredOnInvalid;
                    _wordSplitter.SeparatorPressEnded += WordInputSelector_SeparatorExited;
                    break;
                case 3:
                    StateManager.WaitFor(_wordSplitter.Download());
                    break;
                case 4:
                    // The splitter is centered on (400, 300) by offsetting half its size. For
                    // example, a 200 by 80 splitter is placed at (300, 260). Width and Height are
                    // read after the download in case 3, and Layout runs after the move.
                    _wordSplitter.Location = new Point(400 - _wordSplitter.Width / 2, 300 - _wordSplitter.Height / 2);
                    _wordSplitter.Layout();
                    break;
                case 5:
                    EnableUserInput(15000, false);
                    break;
                case 6:
                    // Cases 6 to 8 each change the separator once per interaction: hide it, show
                    // it and start flashing, then stop flashing.
                    _wordSplitter.HideSeparator();
                    break;
                case 7:
                    _wordSplitter.ShowSeparator();
                    _wordSplitter.StartFlashingSeparator();
                    break;
                case 8:
                    _wordSplitter.StopFlashingSeparator();
                    break;
                case 9:
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region TickerTapeVisualizer

        /// <summary>
        /// These read-only protected accessors expose the ticker tape, the sentence text and the
        /// sentence string.
        /// </summary>
        protected ITickerTapeVisualizer test_tickerTapeVisualizer { get { return _tickerTapeVisualizer; } }
        protected IText test_sentenceText { get { return _sentenceText; } }
        protected string test_sentence { get { return _sentence; } }

        /// <summary>
        /// Demo script for a ticker-tape display: it places sentence text on a cloud graphic,
        /// builds a one-item audio sequence, ties the two together, then plays the audio as an
        /// instruction.
        /// </summary>
        [State(13)]
        public void TickerTapeVisualizer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Same pattern as WordSplitter, but this state looks up "CompoundWorld" entry
                    // 1 and overwrites the same shared wait-event and media-set fields.
                    _mediaSetWaitEvent = new TaskWaitEvent<Media.IMediaSet>(_mediaSetFactory.LookupMedia("CompoundWorld", 1));
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;
                case 1:
                    _mediaSet = _mediaSetWaitEvent.Value;
                    Media.GraphicRecord graphicRecord = _mediaSet.Graphics["Cloud"];
                    _mediaRecords.Add(graphicRecord);
                    // The sentence audio is looked up for English. The name "Q2SentenceAudio" is
                    // reused by InitializeAudio in case 3.
                    Media.AudioRecord audioRecord = _mediaSet.LookupAudio("Q2SentenceAudio", Language.English);
                    _mediaRecords.Add(audioRecord);
                    MediaSet.AddMediaRecords(_mediaRecords);
                    break;
                case 2:
                    // The cloud is created first because the text below is created with it as its
                    // parent.
                    _cloudGraphic = InitializeGraphic("Cloud");
                    // The text is parented to the cloud, so CenterAndLeftJustifyOnParent in case 3
                    // positions it against the cloud graphic.
                    _sentenceText = InitializeText(_sentence, _cloudGraphic);
                    _sentenceText.SetColor(Colors.Black);
                    _sentenceText.FontSize = 36;
                    _sentenceText.WordWrap = true;
                    break;
                case 3:
                    _cloudGraphic.Width = 400;
                    // With the width fixed at 400, x is half the leftover LARGE_GRAPHIC_WIDTH,
                    // which centers the cloud horizontally, 65 from the top.
                    _cloudGraphic.Location = new Point((LARGE_GRAPHIC_WIDTH - _cloudGraphic.Width) / 2, 65);
                    var q2Sentence = InitializeAudio("Q2SentenceAudio", AudioType.Selectable, AudioRequirement.Mandatory, true);
                    // The text is centered only after the cloud has been resized and moved, so it
                    // is centered against the cloud's final bounds.
                    _sentenceText.CenterAndLeftJustifyOnParent();
                    _sentenceAudioSequence = InitializeAudioSequence(new[] { q2Sentence });
                    // The ticker tape takes the same audio sequence that case 4 plays and the text
                    // it is tied to.
                    _tickerTapeVisualizer = _tickerTapeVisualizerFactory.Create(_sentenceAudioSequence, _sentenceText);
                    break;
                case 4:
                    // The next case, which enables input, waits until this instruction playback
                    // task finishes.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_sentenceAudioSequence, false));
                    break;
                case 5:
                    EnableUserInput(15000, false);
                    break;
                case 6:
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region AudioPlayer

        /// <summary>
        /// These read-only protected accessors expose the two audio players.
        /// </summary>
        protected IAudioPlayer Test_audioPlayer1 { get { return _audioPlayer1; } }
        protected IAudioPlayer Test_audioPlayer2 { get { return _audioPlayer2; } }

        /// <summary>
        /// Demo script for two audio players built from the same MediaSet graphics: each plays its
        /// own audio record, and they are stacked 200 apart.
        /// </summary>
        [State(14)]
        public void AudioPlayer()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The two calls differ only in the audio record name. The backdrop, slider,
                    // play and pause graphics are shared.
                    _audioPlayer1 = _audioPlayerFactory.CreateWithMediaset(MediaSet, "AudioPlayer_audio1", "AudioPlayer_backdrop", 
                        "AudioPlayer_slider", "AudioPlayer_sliderBackdrop", "AudioPlayer_play", "AudioPlayer_pause", 
                        null, null, null, null, null, null, null, null, default(Point), 500);
                    _audioPlayer2 = _audioPlayerFactory.CreateWithMediaset(MediaSet, "AudioPlayer_audio2", "AudioPlayer_backdrop",
                        "AudioPlayer_slider", "AudioPlayer_sliderBackdrop", "AudioPlayer_play", "AudioPlayer_pause", 
                        null, null, null, null, null, null, null, null, default(Point), 500);
                    // Both players' Download tasks are passed to WaitFor before case 1 lays them
                    // out.
                    StateManager.WaitFor(_audioPlayer1.Download());
                    StateManager.WaitFor(_audioPlayer2.Download());
                    break;
                case 1:
                    // Layout runs before the positions below are assigned.
                    _audioPlayer1.Layout();
                    _audioPlayer2.Layout();
                    // Only the containers differ, at y 100 and 300. Every inner offset set below
                    // is the same for both players.
                    _audioPlayer1.ContainerSprite.Location = new Point(100, 100);
                    _audioPlayer2.ContainerSprite.Location = new Point(100, 300);
                    // Chained assignment gives both players the same play-button position,
                    // slider-backdrop position and slider y-offset of -18.
                    _audioPlayer1.PlayButtonLocation = _audioPlayer2.PlayButtonLocation = new Point(71, 21);
                    _audioPlayer1.SliderBackdropLocation = _audioPlayer2.SliderBackdropLocation = new Point(157, 50);
                    _audioPlayer1.SliderYOffset = _audioPlayer2.SliderYOffset = -18;
                    break;
                case 2:
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
    }
}
