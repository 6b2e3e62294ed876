/*
 * Runs a listening quiz as a set of numbered states: an introduction, then for each phrase set a
 * muted video and a choice among phrase buttons, with an optional replay, an incorrect path and a
 * correct path, and finally a finish state that submits scores. Each state method switches on
 * StateManager.Interaction to step through its numbered interactions. WaitFor is given a download,
 * playback or delay to wait on, GoToState jumps to another state, and the default branches repeat
 * the current interaction. Per-set objects are built in TestPhrase and released by Reset, which
 * also advances _currPhraseSet, the index every state uses into _phrases. Button 0 always holds
 * the correct phrase, and _firstResponseCorrect decides whether picking it scores as a first-try
 * success in _scoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Util;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.SayWhat
{
    [ProductFeature(Product.Starter)]
    [ActivitySequenceName("SayWhat")]
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.InternalNightly)]
    public class SayWhat : Activity
    {
        /// <summary>
        /// State numbers bind the state methods through the State attribute and serve as GoToState
        /// targets, so each value must be distinct.
        /// </summary>
        protected const int IntroductionStateNum = 1;
        protected const int TestPhraseStateNum = 2;
        protected const int ReplayStateNum = 3;
        protected const int IncorrectStateNum = 4;
        protected const int CorrectStateNum = 5;
        protected const int FinishStateNum = 6;

        /// <summary>
        /// Gray channel value that DisableButton applies to distracter text, with alpha 255.
        /// </summary>
        private const int RGBGrayValue = 190;
        private const double CheckMarkSize = 0.6;
        private const double CheckMarkOpacity = 0.5;

        /// <summary>
        /// Every video is resized to this size and placed at _videoLocation before it plays.
        /// </summary>
        private const int VideoWidth = 668;
        private const int VideoHeight = 375;
        private const int FontSize = 20;
        private const int TextWrapSize = 200;
        /// <summary>
        /// The progress dots end up at y 566, and the check mark is centered vertically on y 572.
        /// </summary>
        private const int ProgressDotsYPosition = 566;
        private const int CheckmarkYPosition = 572;

        #region Properties and Instance Objects
        /// <summary>
        /// Completion of the correct phrase's audio, set when button 0 is pressed. Correct waits on
        /// it so the phrase finishes before the screen changes.
        /// </summary>
        private WaitEvent _audioFinished;

        private IGraphic _background;
        private IGraphic _stillShot;
        private SayWhatDatasetData _datasetData;
        /// <summary>
        /// Phrase sets in play order. _currPhraseSet indexes into this list, and reaching its Count
        /// ends the activity.
        /// </summary>
        private List<SayWhatPhraseData> _phrases;
        private IVideo _missingTargetPhraseVideo;
        private IVideo _targetPhraseVideo;

        private IAudio _testWhatLearned;
        private IAudio _goingSeeVideo;
        private IAudio _whichPhrase;
        private IAudio _close;
        private IAudio _clickToHearCorrect;
        private IAudio _clickLetsGo;
        private IAudio _affirmation;
        private IAudio _ding;

        /// <summary>
        /// These are parallel lists rebuilt for each phrase set in TestPhrase. Index 0 is the
        /// correct phrase and later indices are distracters, and the same index in
        /// _phraseButtonsDisabled, _phraseNames and _phraseAudios belongs to the same choice.
        /// </summary>
        private List<IButtonSprite> _phraseButtons;
        private List<IButtonSprite> _phraseButtonsDisabled;

        private readonly IProgressDotsFactory _progressDotsFactory;
        private IProgressDots _progressDots;
        private List<IText> _phraseNames;
        private List<IAudio> _phraseAudios;

        private IButtonSprite _replayButton;
        private IButtonSprite _checkMark;

        private readonly Point _videoLocation = new Point(59, 17);

        private readonly Point _replayButtonLocation = new Point(300, 140);

        private readonly Point _checkMarkLocation = new Point(620, 423);

        /// <summary>
        /// Asset names of the affirmation audio. Correct shuffles this array in place and plays the
        /// first entry.
        /// </summary>
        private readonly string[] _affirmations = { "SW_2_lily",
                                                    "SW_39_lily",
                                                    "SW_3_lily",
                                                    "SW_4_lily" };

        /// <summary>
        /// Three slots for the choice buttons, shuffled in place for each phrase set so the correct
        /// answer moves. After the shuffle, slot i is where button i sits, and DisableButton relies
        /// on that.
        /// </summary>
        private readonly Point[] _phraseLocations = {
            new Point(16, 438), new Point(279, 438), new Point(540, 438)
        };

        /// <summary>
        /// Stays true until a wrong choice is confirmed. When false, pressing button 0 jumps
        /// straight to Correct, which scores the set as missed and then sets this back to true for
        /// the next set.
        /// </summary>
        private bool _firstResponseCorrect = true;

        /// <summary>
        /// Set by the which-phrase Started handler when a button was already highlighted, so the
        /// Stopped handler leaves flashing alone. It is cleared on every stop.
        /// </summary>
        private bool _buttonClicked;

        private int _currPhraseSet;
        /// <summary>
        /// Number of choices per set, computed once in Introduction from the set at index 0 and
        /// reused for every later set.
        /// </summary>
        private int _totalPhrases;

        /// <summary>
        /// Maps each set's scoring key to whether the first confirmed choice was correct. Finish
        /// hands it to SetMasteryScoresData.
        /// </summary>
        Dictionary<string, bool> _scoring;
        #endregion

        #region Unit Test Accessors

        /// <summary>
        /// Exposes internals to tests. The values are null until the states that create them have
        /// run.
        /// </summary>
        protected List<IText> test_phraseNames
        {
            get { return _phraseNames; }
        }

        protected List<IButtonSprite> test_phraseButtons
        {
            get { return _phraseButtons; }
        }

        protected IButtonSprite test_replayButton
        {
            get { return _replayButton; }
        }

        protected IButtonSprite test_checkMark
        {
            get { return _checkMark; }
        }

        #endregion

        /// <summary>
        /// Keeps the factory for Introduction, which builds the progress dots from it.
        /// </summary>
        public SayWhat(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory) :
            base(dependencies)
		{
            _progressDotsFactory = progressDotsFactory;
        }

        protected override void Init()
        {
            // Loads the phrase sets for the current DataSet. Every state indexes _phrases, so this
            // must run before any of them.
            _datasetData = new SayWhatDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _phrases = _datasetData.Phrases;
            _scoring = new Dictionary<string, bool>();
        }

        [State(IntroductionStateNum)]
        public void Introduction()
        {
            // Steps: load assets and start the progress-dot download, lay out the screen and play
            // the first prompt, play the second prompt, optionally play a ding, then release the
            // prompts and move to TestPhrase.
            switch (StateManager.Interaction)
            {
                case 0:
                    _background = InitializeGraphic("background");
                    // Still shot shown in the video frame between videos. _currPhraseSet is still
                    // 0 here.
                    _stillShot = InitializeGraphic(_phrases[_currPhraseSet].PhraseStillShot);

                    _testWhatLearned = InitializeAudio("SW_5_lily");                    
                    _goingSeeVideo = InitializeAudio("SW_6_lily");
                    _ding = InitializeAudio("DingSfx", AudioType.Sfx);

                    _checkMark = InitializeButtonSprite("checkmark",
                        "checkmark_hi", "checkmark");
                    _checkMark.Visible = false;
                    // The check mark serves every phrase set, so its handler is attached once.
                    _checkMark.Pressed += (sender, args) =>
                    {
                        _checkMark.StopFlashing();
                        // Confirming counts as correct only when button 0, the correct phrase, is
                        // the highlighted one. Any other highlighted choice leads to Incorrect.
                        StateManager.GoToState(_phraseButtons[0].IsHighlighted ? CorrectStateNum : IncorrectStateNum);
                    };

                    // Example: one correct phrase plus two distracters gives 3, which matches the
                    // three entries of _phraseLocations.
                    _totalPhrases = _phrases[_currPhraseSet].DistracterPhrases.Count + _phrases[_currPhraseSet].CorrectPhrase.Count;
                    // One dot per phrase set. SetStatus later marks the dot at _currPhraseSet.
                    _progressDots = _progressDotsFactory.Create(_phrases.Count, 5);
                    
                    // The next interaction initializes the dots, so it has to wait for this
                    // download.
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 1:
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(ProgressDotsYPosition - 11);
                    _progressDots.Hide();
                    // This assignment replaces the position produced by the centering call,
                    // leaving the dots at x 45.
                    _progressDots.Location = new Point(45, ProgressDotsYPosition);

                    // Centers the check mark horizontally in an 800-wide span and vertically on
                    // CheckmarkYPosition, using the sprite's own width and height.
                    _checkMark.Location = new Point((800 - _checkMark.Width) / 2, CheckmarkYPosition - _checkMark.Height / 2);

                    _background.Location = Point.Origin;
                    _stillShot.Location = _videoLocation;
                    StateManager.WaitFor(AudioManager.Play(_testWhatLearned));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_goingSeeVideo));
                    break;
                case 3:
                    // The ding is skipped when the student's L1 is Spanish10, and this case then
                    // finishes without waiting on anything.
                    if (Student.L1 != Language.Spanish10)
                        StateManager.WaitFor(AudioManager.Play(_ding));
                    break;
                case 4:
                    // Both intro prompts have played by now and are not used again.
                    _testWhatLearned.Dispose();
                    _goingSeeVideo.Dispose();
                    StateManager.GoToState(TestPhraseStateNum);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TestPhraseStateNum)]
        public void TestPhrase()
        {
            // Runs once per phrase set. It builds the choices, shuffles and shows them while the
            // muted video plays, then asks the question and enables input.
            switch (StateManager.Interaction)
            {
                case 0:
                    _progressDots.Show();
                    _checkMark.Disable();
                    // Video of the scene with the target phrase missing. It is disposed in case 2
                    // after it plays.
                    _missingTargetPhraseVideo = InitializeVideo(_phrases[_currPhraseSet].MissingPhraseVideoName);

                    _whichPhrase = InitializeAudio("SW_7_lily");                    

                    _phraseNames = new List<IText>();
                    _phraseAudios = new List<IAudio>();
                    _phraseButtons = new List<IButtonSprite>();
                    _phraseButtonsDisabled = new List<IButtonSprite>();
                    // Index 0 takes CorrectPhrase[0] and index j takes DistracterPhrases[j - 1].
                    // For _totalPhrases 3, that gives the correct phrase and the first two
                    // distracters.
                    for (int j = 0; j < _totalPhrases; j++)
                    {
                        _phraseButtons.Add(InitializeButtonSprite("phrase_button",
                            "phrase_button_hi", "phrase_button_hi"));
                        _phraseButtonsDisabled.Add(InitializeButtonSprite("phrase_button_dim"));

                        IText phrase;
                        IAudio audio;
                        if (j == 0)
                        {
                            phrase = InitializeText(_phrases[_currPhraseSet].CorrectPhrase[j].PhraseName);
                            audio = InitializeAudio(_phrases[_currPhraseSet].CorrectPhrase[j].PhraseAudioName,
                                AudioType.VO);
                        }
                        else
                        {
                            phrase = InitializeText(_phrases[_currPhraseSet].DistracterPhrases[j - 1].PhraseName);
                            audio = InitializeAudio(_phrases[_currPhraseSet].DistracterPhrases[j - 1].PhraseAudioName,
                                AudioType.VO);
                        }
                        
                        _phraseAudios.Add(audio);
                        _phraseNames.Add(phrase);
                    }

                    // The replay button is recreated for each set because Incorrect and Correct
                    // dispose it.
                    _replayButton = InitializeButtonSprite("replay",
                        "replay_hi", "replay_hi_bak");

                    break;
                case 1:
                    _checkMark.Visible = false;
                    // Shuffling in place means the correct button, always index 0, lands in a
                    // random slot each set.
                    _phraseLocations.Shuffle(RandomFactory);

                    for (int i = 0; i < _phraseButtons.Count; i++)
                    {
                        _phraseButtons[i].Visible = true;
                        _phraseButtons[i].Location = _phraseLocations[i];
                        _phraseButtons[i].CenterRegPoint();

                        // Text is sized, wrapped to TextWrapSize and centered before it is moved
                        // onto its button's location, so the label sits over the button.
                        _phraseNames[i].FontSize = FontSize;
                        _phraseNames[i].Center();
                        _phraseNames[i].WordWrap = true;
                        _phraseNames[i].Width = TextWrapSize;
                        _phraseNames[i].CenterRegPoint();
                        _phraseNames[i].Location = _phraseButtons[i].Location;

                        // One handler is added per button. The buttons are new for each set, so
                        // handlers do not pile up across sets.
                        _phraseButtons[i].Pressed += (sender, args) =>
                        {
                            if (_whichPhrase.IsPlaying)
                                _whichPhrase.Stop();
                            // Only one choice stays highlighted, because every visible button is
                            // cleared before the pressed one is highlighted.
                            foreach (IButtonSprite button in _phraseButtons.Where(button => button.Visible))
                            {
                                button.StopFlashing();
                                button.Unhighlight();
                            }

                            if (sender == _phraseButtons[0])
                            {
                                _phraseButtons[0].Highlight();
                                _audioFinished = AudioManager.Play(_phraseAudios[0], false);

                                // After a wrong confirmation the student only needs to click the
                                // correct phrase, and there is no check mark step.
                                if (!_firstResponseCorrect)
                                {
                                    StateManager.GoToState(CorrectStateNum);
                                    return;
                                }

                                // On the first-try path the student must still confirm with the
                                // check mark, whose handler sees button 0 highlighted and goes to
                                // Correct.
                                _checkMark.Visible = true;
                                _checkMark.Enable();
                                _checkMark.StartFlashing();
                            }
                            else
                            {
                                _checkMark.Visible = true;
                                _checkMark.Enable();
                                _checkMark.StartFlashing();

                                // Only buttons 1 and 2 are told apart here. Any non-zero sender
                                // other than button 1 is handled as button 2.
                                if (sender == _phraseButtons[1])
                                {
                                    _phraseButtons[1].Highlight();
                                }
                                else
                                {
                                    _phraseButtons[2].Highlight();
                                }
                                // Distracter audio is not tracked, unlike button 0's playback,
                                // which feeds _audioFinished.
                                AudioManager.Play(sender == _phraseButtons[1] ? _phraseAudios[1] : _phraseAudios[2], false);
                            }
                        };
                    }

                    _missingTargetPhraseVideo.Visible = true;
                    _stillShot.Visible = false;
                    _missingTargetPhraseVideo.Location = _videoLocation;
                    _missingTargetPhraseVideo.Resize(VideoWidth, VideoHeight);
                    // The next interaction, which removes the video, waits for it to finish.
                    StateManager.WaitFor(_missingTargetPhraseVideo.Play());
                    break;

                case 2:
                    _missingTargetPhraseVideo.Visible = false;
                    // This first showing is disposed here. Replay creates its own instance.
                    _missingTargetPhraseVideo.Dispose();
                    _stillShot.Visible = true;

                    _replayButton.Location = _replayButtonLocation;
                    // The replay and prompt handlers are attached once per set, since both objects
                    // are new for each set.
                    _replayButton.Pressed += (sender, args) => StateManager.GoToState(ReplayStateNum);
                    _whichPhrase.Started += _whichPhrase_Started;
                    _whichPhrase.Stopped += _whichPhrase_Stopped;
                    // Unlike the video above, this playback is not passed to WaitFor. Its Started
                    // and Stopped handlers drive the button flashing.
                    AudioManager.PlayInstruction(_whichPhrase, false);
                    break;

                case 3:
                    foreach (IButtonSprite button in _phraseButtons)
                    {
                        button.Enable();
                    }
                    _replayButton.Enable();
                    // From here the state is left only through a button handler: a phrase click,
                    // the check mark or replay.
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ReplayStateNum)]
        public void Replay()
        {
            // Replays the muted video after stopping all audio and clearing any selection, then
            // restores the still shot, repeats the question and waits for input again. It moves to
            // no other state itself, so the next move comes from a button handler.
            switch(StateManager.Interaction)
            {
                case 0:

                    foreach (IButtonSprite button in _phraseButtons)
                    {
                        button.Unhighlight();
                    }
                    _checkMark.StopFlashing();
                    _checkMark.Visible = false;
                    AudioManager.InterruptAllAudio();
                    // A fresh video instance is needed because TestPhrase disposed the first one.
                    _missingTargetPhraseVideo = InitializeVideo(_phrases[_currPhraseSet].MissingPhraseVideoName);
                    DisableUserInput(true);
                    break;

                case 1:
                    // Hidden while the video plays so it cannot be pressed again during the
                    // replay.
                    _replayButton.Visible = false;

                    _missingTargetPhraseVideo.Location = _videoLocation;
                    _missingTargetPhraseVideo.Resize(VideoWidth, VideoHeight);
                    _missingTargetPhraseVideo.Visible = true;
                    _stillShot.Visible = false;
                    StateManager.WaitFor(_missingTargetPhraseVideo.Play());
                    break;
                case 2:
                    _missingTargetPhraseVideo.Visible = false;
                    _stillShot.Visible = true;

                    // Case 0 cleared every highlight, so the Started handler attached in
                    // TestPhrase finds none and starts the buttons flashing.
                    AudioManager.Play(_whichPhrase, false);

                    _replayButton.Visible = true;
                    break;
                case 3:
                    // Disposed only after the previous interaction has hidden it.
                    _missingTargetPhraseVideo.Dispose();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        [State(IncorrectStateNum)]
        public void Incorrect()
        {
            // Entered from the check mark when a distracter is highlighted.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Marks the current set's dot as missed.
                    _progressDots.SetStatus(ProgressStatus.Incorrect, _currPhraseSet);
                    _checkMark.Visible = false;
                    // Makes the next press of button 0 jump straight to Correct and score the set
                    // as false.
                    _firstResponseCorrect = false;
                    DisableUserInput(true);
                    _close = InitializeAudio("SW_8_lily");
                    _clickToHearCorrect = InitializeAudio("SW_9_lily");
                    break;

                case 1:
                    _replayButton.Visible = false;
                    _replayButton.Dispose();
                    // Grays out both distracters, leaving only the correct choice, which the next
                    // interaction starts flashing.
                    DisableButton(1);
                    DisableButton(2);

                    StateManager.WaitFor(AudioManager.Play(_close));
                    break;
                case 2:
                    AudioManager.PlayInstruction(_clickToHearCorrect);
                    _phraseButtons[0].StartFlashing();
                    _close.Dispose();
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectStateNum)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // This is null on a first-try success in the first set, since only Incorrect
                    // creates it.
                    if (_clickToHearCorrect != null)
                        _clickToHearCorrect.Dispose();

                    DisableUserInput(true);

                    if (_firstResponseCorrect)
                    {
                        _progressDots.SetStatus(ProgressStatus.Correct, _currPhraseSet);
                        RewardManager.AddBoosterBit(BoosterBitColor.Gold);
                        // The key comes from the correct phrase's displayed text. Example: the
                        // text "Thank you!" gives the key "thank you". A later set with the same
                        // key overwrites the entry.
                        _scoring[GetScoringString(_phraseNames[0].GetText())] = true;
                        // Shuffling and then taking the first entry picks one affirmation at
                        // random.
                        _affirmations.Shuffle(RandomFactory);
                        _affirmation = InitializeAudio(_affirmations[0], AudioType.VO);
                    }
                    else
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Red);
                        _scoring[GetScoringString(_phraseNames[0].GetText())] = false;
                    }

                    _targetPhraseVideo = InitializeVideo(_phrases[_currPhraseSet].TargetPhraseVideoName);
                    // Waits for the correct phrase's audio started in the button handler, so the
                    // affirmation does not overlap it.
                    StateManager.WaitFor(_audioFinished);
                    break;

                case 1:
                    _checkMark.Visible = false;
                    // Button 0 is swapped for its dim version but keeps its normal text color,
                    // since DisableButton grays only the other indices.
                    DisableButton(0);

                    // Distracters disappear entirely here, including any dim versions shown by
                    // Incorrect.
                    for (int i = 1; i < _phraseButtons.Count; i++)
                    {
                        _phraseButtonsDisabled[i].Visible = false;
                        _phraseButtons[i].Visible = false;
                        _phraseNames[i].Visible = false;
                    }

                    if (_replayButton != null)
                        _replayButton.Dispose();

                    if (_firstResponseCorrect)
                        StateManager.WaitFor(AudioManager.Play(_affirmation));

                    break;
                case 2:
                    // After a miss, this restores first-try status for the next set.
                    if (_firstResponseCorrect)
                        _affirmation.Dispose();
                    else
                        _firstResponseCorrect = true;

                    _stillShot.Visible = false;

                    _targetPhraseVideo.Visible = true;
                    _targetPhraseVideo.Location = _videoLocation;
                    _targetPhraseVideo.Resize(VideoWidth, VideoHeight);

                    StateManager.WaitFor(_targetPhraseVideo.Play());
                    break;

                case 3:
                    _targetPhraseVideo.Visible = false;
                    _stillShot.Visible = true;
                    _targetPhraseVideo.Dispose();
                    // Reset disposes the set's buttons, labels and audios and increments
                    // _currPhraseSet, so the check below sees the next index.
                    Reset();

                    // Example: with 4 sets, after the last set _currPhraseSet is 4, so no new
                    // still shot is loaded and the current one stays on screen.
                    if (_currPhraseSet < _phrases.Count)
                    {
                        if (_stillShot != null)
                            _stillShot.Dispose();

                        _stillShot = InitializeGraphic(_phrases[_currPhraseSet].PhraseStillShot);
                        _stillShot.Location = _videoLocation;
                        _stillShot.Visible = true;
                    }

                    break;

                case 4:
                    // Uses the same bound as above: a remaining set goes back to TestPhrase, and
                    // otherwise the activity moves to Finish.
                    StateManager.GoToState(_currPhraseSet < _phrases.Count ? TestPhraseStateNum : FinishStateNum);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FinishStateNum)]
        public void Finish()
        {
            // Submits the collected scores and pauses. It then enables the March nav button and
            // plays a prompt to click it while the button is highlighted.
            switch (StateManager.Interaction)
            {
                case 0:

                    SetMasteryScoresData(_scoring);
                    break;
                case 1:

                    // Pause of 1000 before the closing prompt.
                    StateManager.WaitFor(Delay(1000, true));
                    break;

                case 2:
                    NavBar.EnableButton(NavBarButton.March);
                    _clickLetsGo = InitializeAudio("SW_10_lily");
                    // The March button is highlighted while the prompt plays and unhighlighted
                    // when it stops.
                    _clickLetsGo.Started += LetsGoAudio_Started;
                    _clickLetsGo.Stopped += LetsGoAudio_Stopped;

                    break;
                case 3:
                    EnableUserInput(15000);
                    NavBar.Highlight(NavBarButton.March);

                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickLetsGo));
                    break;

                case 4:
                    // Clears the highlight once the prompt's playback, waited on above, has
                    // finished.
                    NavBar.Unhighlight(NavBarButton.March);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds the mastery key for a phrase. It starts with convo_, turns each whitespace
        /// character into an underscore, drops punctuation, keeps letters, digits and symbols,
        /// lowercases the result, and then maps known phrases to fixed keys.
        /// </summary>
        public string GetScoringString(string s)
        {
            var scoringString = new StringBuilder();
            scoringString.Append("convo_");
            foreach (char t in s)
            {
                if (Char.IsWhiteSpace(t))
                    scoringString.Append('_');
                else if (!Char.IsPunctuation(t))
                    scoringString.Append(t);
            }

            string lowerCaseString = scoringString.ToString().ToLower();
            // Mapped keys come in two forms: plain words without the prefix, or names with the
            // prefix. Example: "It's 11:45" drops the apostrophe and colon, giving convo_its_1145
            // and then convo_its_eleven_forty_five. Text that matches nothing is returned with its
            // prefix, and empty input gives convo_.
            if (lowerCaseString == "convo_i_dont_understand")
                return "i dont understand";
            else if (lowerCaseString == "convo_im_sorry" )
                return "im sorry";
            else if (lowerCaseString == "convo_its_1145" )
                return "convo_its_eleven_forty_five";
            else if (lowerCaseString == "convo_its_1130" )
                return "convo_its_eleven_thirty";
            else if (lowerCaseString == "convo_its_1100" )
                return "convo_its_eleven_oclock";
            else if (lowerCaseString == "convo_its_your_turn")
                return "its your turn";
            else if (lowerCaseString == "convo_my_name_is_")
                return "convo_my_name_is";
            else if (lowerCaseString == "convo_these_are_my_friends__and_")
                return "convo_these_are_my_friends";
            else if (lowerCaseString == "convo_thank_you"  )
                return "thank you";
            else if (lowerCaseString == "convo_i_dont_like_it")
                return "i dont like it";
            else if(lowerCaseString == "convo_excuse_me")
                return "excuse me";
            else if (lowerCaseString == "convo_hello")
                return "hello";
            else if (lowerCaseString == "convo_how_are_you")
                return "how are you";
            else if (lowerCaseString == "convo_goodbye")
                return "goodbye";
            else
                return lowerCaseString;
        }

        /// <summary>
        /// Releases every per-set object created in TestPhrase and moves on to the next set. The
        /// four lists must have the same length, as TestPhrase builds them together, and they keep
        /// their disposed entries until TestPhrase replaces them.
        /// </summary>
        public void Reset()
        {
            for(int i = 0; i < _phraseButtons.Count; i++)
            {
                int iCopy = i;
                _phraseButtons[iCopy].Dispose();
                _phraseButtonsDisabled[iCopy].Dispose();
                _phraseNames[iCopy].Dispose();
                _phraseAudios[iCopy].Dispose();
            }
            // This increment is what advances the activity. Correct compares the new value with
            // _phrases.Count.
            _currPhraseSet++;
        }

        /// <summary>
        /// Shows the dim version of a choice in place of its active button. The index must be valid
        /// in the parallel lists and in _phraseLocations.
        /// </summary>
        public void DisableButton(int index)
        {
            _phraseButtons[index].Visible = false;
            // After TestPhrase's shuffle, _phraseLocations[index] is the spot assigned to button
            // index, so the dim sprite lands exactly over it.
            _phraseButtonsDisabled[index].Location = _phraseLocations[index];
            _phraseButtonsDisabled[index].Visible = true;
            
            if(index != 0)
                _phraseNames[index].SetColor(RGBGrayValue, RGBGrayValue, RGBGrayValue, 255);

            // The label is re-centered on the hidden button's location so it stays over the dim
            // sprite.
            _phraseNames[index].CenterRegPoint();
            _phraseNames[index].Location = _phraseButtons[index].Location;
        }

        /// <summary>
        /// Highlights March while the closing prompt plays, alongside the highlight set in Finish.
        /// </summary>
        private void LetsGoAudio_Started(object sender, AudioEventArgs e)
        {
            NavBar.Highlight(NavBarButton.March);
        }

        private void LetsGoAudio_Stopped(object sender, AudioEventArgs e)
        {
            NavBar.Unhighlight(NavBarButton.March);
        }

        /// <summary>
        /// When the question prompt starts, flashing begins only if no choice is highlighted yet. A
        /// highlighted choice sets _buttonClicked so the stop handler leaves the buttons as they
        /// are.
        /// </summary>
        void _whichPhrase_Started(object sender, AudioEventArgs e)
        {
            foreach (IButtonSprite buttonSprite in _phraseButtons)
            {
                if (buttonSprite.IsHighlighted)
                {
                    _buttonClicked = true;
                    break;
                }
            }

            if (_buttonClicked) return;
            foreach (IButtonSprite buttonSprite in _phraseButtons)
            {
                buttonSprite.StartFlashing();
            }
        }

        /// <summary>
        /// Stops flashing only when the start handler began it, then clears the flag so the next
        /// playback of the prompt starts fresh.
        /// </summary>
        void _whichPhrase_Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            if (!_buttonClicked)
            {
                foreach (IButtonSprite buttonSprite in _phraseButtons)
                {
                    buttonSprite.StopFlashing();
                }
            }

            _buttonClicked = false;
        }

    }
}
