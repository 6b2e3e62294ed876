/*
 * Runs a vocabulary lesson as numbered states, each a method that switches on
 * StateManager.Interaction to do one step per interaction and passes long media to
 * StateManager.WaitFor. State 1 shows an intro, builds a grid of NumHotspots clip stills and wires
 * their Pressed handlers, then hands over to state 2, which waits for a press. A press stores the
 * 1-based clip number in _lastClipClicked and jumps to state 3, which plays that clip, the word
 * and sentence audio and a replay, and may detour to state 5 for a cue animation. Both routes end
 * in EndOfWordTearDown, which returns to state 2 until every clip has been played and then moves
 * to state 4 to review each word and wait for Let's Go. The grid lists, _clipPlayed and
 * _layoutData are built in Init and state 1 and read by every later state, so that order must
 * hold.
 */
using System;
using System.Collections.Generic;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix.Effects;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Static;

namespace SelvoVel.WordVideos
{
    [ActivitySequenceName("IntroductionToVocabulary")]
    [ActivityVisibility(ReleaseLevel.Released, ReleaseVisibility.Tutorial)]
    [ProductFeature(Product.Lanvania)]
    public class WordVideos : Activity
    {
        /// <summary>
        /// Protected read-only views of private state for derived classes; test_textHighlightColor
        /// reads _layoutData, so it only has a value after Init has run.
        /// </summary>
        protected IGraphic test_clipStill { get { return _clipStill; } }
        protected List<IGraphic> test_clipSmallHighlightList { get { return _clipSmallStillList; } }
        protected IText test_text { get { return _text; } }
        protected WordVideosData[] test_wordsList { get { return _wordData; } }
        protected Color test_textHighlightColor { get { return _layoutData.TextHighlightColor; } }
        protected WordVideosDataProvider test_dynamicDataProvider { get { return _dynamicDataProvider; } }
        protected int test_lastClipClicked { get { return _lastClipClicked; } }

        /// <summary>
        /// The booster screen and cue sit above the large clip still (20) and the clip video (21)
        /// set in state 3, so the cue covers them while it is shown.
        /// </summary>
        const int CUE_SCREEN_ZINDEX = 31;
        const int CUE_ZINDEX = 32;

        IGraphic _background1;
        IGraphic _background2;
        IGraphic _cueBackground;
        IRectangleSprite _blackBackground;
        IGraphic _clipStill;
        /// <summary>
        /// Both lists are filled together in state 1, so index i in each, and in _clipPlayed,
        /// refers to hotspot i + 1.
        /// </summary>
        List<IGraphic> _clipFrameList;
        List<IGraphic> _clipSmallStillList;

        IVideo _introAnimation;
        IVideo _clip;
        IVideo _replay;

        IAnimation _cue;
        IText _text;

        IAudio _introAudio;
        IAudio _ITV_5;
        IAudio _ITV_6;
        IAudio _ITV_7;
        IAudio _ITV_8;
        IAudio _ITV_9;
        IAudio _letsGo;
        IAudio _wordTest;
        IAudio _wordTestTranslation;
        IAudio _contextSentence;
        IAudio _contextSentenceTranslation;
        IAudio _reward;

        /// <summary>
        /// One flag per hotspot, indexed by clip number minus one; EndOfWordTearDown checks them
        /// all to choose between state 2 and state 4.
        /// </summary>
        List<bool> _clipPlayed;
        /// <summary>
        /// Counts passes through interaction 1 of state 2, so only the first pass uses the ITV_5 or
        /// ITV_6 prompt and every later pass plays ITV_7.
        /// </summary>
        int _timesThroughState2 = 0;
        /// <summary>
        /// Walks 1, 2, 3 and on through the hotspots during the reward review in state 4; it is
        /// never reset.
        /// </summary>
        int _finalWordsLearnedCounter = 0;
        /// <summary>
        /// 1-based number of the most recently pressed clip and 0 before any press; media names
        /// append it directly, while word data, cue list and flags index it minus one.
        /// </summary>
        int _lastClipClicked = 0;
        readonly WordVideosDataProvider _dynamicDataProvider;
        WordVideosLayoutData _layoutData;
        WordVideosData[] _wordData;

        public WordVideos(ActivityDependencies dependencies) : base(dependencies)
        {
            _dynamicDataProvider = new WordVideosDataProvider(DynamicDataProvider);
        }

        protected override void Init()
        {
            // The layout depends on the vocab type derived from DataSet; _wordData is later
            // indexed by clip number minus one, so it needs an entry for each hotspot.
            _layoutData = _dynamicDataProvider.GetLayoutData(DataSet, GetVocabType());
            _wordData = _dynamicDataProvider.GetWordsForDataSet(DataSet);
        }

        [State(1)]
        public void Introduction()
        {
            //Instruction ShowBackground, States Complete
            //AudioRequirement required set to none in these task reports because it does not seem like it is.
            // So, user should not see a repeat button. 
            switch (StateManager.Interaction)
            {
                // Media is created here and placed later; HasIntroAnimation is asked again in
                // interactions 1 and 3 with the same DataSet, so whichever of _introAnimation or
                // _introAudio is loaded here is the one used there.
                case 0:
                    _background1 = InitializeGraphic("Background");
                    if (_dynamicDataProvider.HasIntroAnimation(DataSet))
                    {
                        _introAnimation = InitializeVideo("IntroAnimation");
                    }
                    else
                    {
                        _introAudio = InitializeAudio("IntroAudio", AudioType.Instruction);
                    }
                    DisableUserInput(true);
                    break;

                case 1:
                    if (_dynamicDataProvider.HasIntroAnimation(DataSet))
                    {
						_introAnimation.Location = new Point (0, 0);
                        StateManager.WaitFor(_introAnimation.Play());
                    }
                    break;

                case 2:
                    //This background will be black with grey squares on it that are clipped images from the animation that play 
                    // when the square is clicked.              
                    _blackBackground = InitializeRectangleSprite();
                    // A full-screen black cover of the 800 by 600 area the text and cue are
                    // centred in; State2TearDown places and shows it behind the chosen clip.
                    _blackBackground.SetColor(Colors.Black);
                    _blackBackground.Width = 800;
                    _blackBackground.Height = 600;
                    _clipFrameList = new List<IGraphic>();
                    _clipSmallStillList = new List<IGraphic>();
                    //Instruction ShowClipGridSquares, States Complete 
                    for (int i = 1; i <= _layoutData.NumHotspots; i++)
                    {
                        var clipFrame = InitializeGraphic("ClipSmallFrame");

                        IGraphic clipHighlight = InitializeGraphic("ClipSmallHighlight", clipFrame);
                        clipFrame.HighlightSprite = clipHighlight;

                        _clipFrameList.Add(clipFrame);

                        //Instruction ShowClipImagesOnClipGridSquares, States Incomplete 
                        var clipImage = InitializeGraphic("ClipStill" + i, clipFrame);
                        clipImage.HighlightSprite = clipHighlight;
                        _clipSmallStillList.Add(clipImage);

                    }
                    break;

                case 3:
                    if (!_dynamicDataProvider.HasIntroAnimation(DataSet))
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_introAudio));
                    }
                    else
                    {
                        _introAnimation.Dispose();
                    }

                    _background1.Location = new Point(0, 0);

                    //Instruction EnableClipGridSquares, States Complete
                    _clipPlayed = new List<bool>();
                    // Sizes and places each frame, its highlight and its still from the layout,
                    // with the still offset inside its parent frame.
                    for (int i = 0; i < _layoutData.NumHotspots; i++)
                    {
                        _clipFrameList[i].Resize(_layoutData.ClipFrameWidth, _layoutData.ClipFrameHeight);
                        _clipFrameList[i].Location = _layoutData.ClipFrameLocs[i];

                        _clipFrameList[i].HighlightSprite.Resize(_layoutData.ClipFrameHiWidth, _layoutData.ClipFrameHiHeight);
                        _clipFrameList[i].HighlightSprite.RegPoint = _layoutData.ClipFrameHighlightOffset;
                        _clipFrameList[i].HighlightSprite.Location = new Point(0, 0);

                        _clipSmallStillList[i].Resize(_layoutData.ClipSmallWidth, _layoutData.ClipSmallHeight);
                        _clipSmallStillList[i].Location = _layoutData.ClipOffset;

                        // The effect Gray applies to pressed and reviewed stills.
                        _clipSmallStillList[i].GrayEffect = new BrightnessContrastEffect { Brightness = 0.08f, Contrast = 0.12f };
                        _clipPlayed.Add(false);

                        // Each still gets this handler once; pressing it records the clip number,
                        // marks that clip played, disables and grays the still so it cannot be
                        // chosen again, then leaves state 2.
                        _clipSmallStillList[i].Pressed += (s, e) =>
                        {
                            var g = (IGraphic)s;
                            // Index 9 is the single character after the nine-letter ClipStill
                            // prefix the stills were created with, so a still made as ClipStill3
                            // gives 3.
                            _lastClipClicked = Convert.ToInt32(g.MediaName.Substring(9, 1));
                            _clipPlayed[_lastClipClicked - 1] = true;
                            g.Disable();
                            g.Gray();
                            State2TearDown();
                        };

                    }


                    break;

                case 4:
                    // The grid is ready, so control moves to the choosing state.
                    StateManager.GoToState(2);
                    break;
            }
        }

        [State(2)]
        public void ChooseVid()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // State 2 is entered again after each word, so the null checks load each
                    // prompt and subscribe its handlers only once.
                    if (_ITV_5 == null)
                    {
                        _ITV_5 = InitializeAudio("ITV_5", AudioType.Instruction);
						_ITV_5.Started += _ITV_5_Started;
						_ITV_5.Stopped += _ITV_5_Stopped;
					}
                    if (_ITV_6 == null)
                    {
                        _ITV_6 = InitializeAudio("ITV_6", AudioType.Instruction);
						_ITV_6.Started += _ITV_6_Started;
						_ITV_6.Stopped += _ITV_6_Stopped;
                    }
                    if (_ITV_7 == null)
                    {
                        _ITV_7 = InitializeAudio("ITV_7", AudioType.Instruction);
						_ITV_7.Started += _ITV_7_Started;
						_ITV_7.Stopped += _ITV_7_Stopped;
                    }
                    break;

                case 1:
                    //Instruction EnableClipGridSquares, Presses Incomplete
                    for (int i = 0; i < _layoutData.NumHotspots; i++)
                    {
                        // Stills already played stay disabled, so only unchosen clips can be
                        // pressed.
                        if (!_clipPlayed[i])
                            _clipSmallStillList[i].Enable();
                    }

                    _timesThroughState2++;
                    // On the first pass the prompt is ITV_5 for a first-ever run or ITV_6
                    // otherwise, set as the last instruction rather than played here; later passes
                    // play ITV_7 and wait for it.
                    if (_timesThroughState2 == 1)
                    {
                        if (IsFirstTimeEver)
                            AudioManager.SetLastInstruction(_ITV_5);
                        else
                            AudioManager.SetLastInstruction(_ITV_6);
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ITV_7));
                    }
                    break;

                case 2:
                    //Should not set axIdleTimeBeforeRepeatSecs because instructions for learning to operate the activity, done automatically with fading in of clickable items
                    EnableUserInput(15000, false);
                    break;

                case 3:
                    //Always RepeatInteraction, states never complete, play this instruction for a maximum of 15 seconds.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(3)]
        public void PlayVid()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Instruction HideClipGridSquaresAndPlayClip, States Incomplete, clip still is of the user's selection of a clip
                    DisableUserInput(true);
                    _background2 = InitializeGraphic("Background2");
                    _clipStill = InitializeGraphic("ClipStill" + _lastClipClicked);
                    break;

                case 1:
                    _background2.Location = new Point(0, 0);
                    _clipStill.Resize(_layoutData.ClipWidth, _layoutData.ClipHeight);
                    _clipStill.Location = _layoutData.ClipLoc;
                    // The still sits just under the clip video, so it shows through once the clip
                    // is hidden and during the gap before the replay.
                    _clipStill.ZIndex = 20;

                    _clip = InitializeVideo("Clip" + _lastClipClicked);
                    _clip.ZIndex = 21;

                    //Instruction ShowVocabularyWord, States Complete, difference in activity packages for determing how text will be highlighted (this statement is clearer)
                    _text = InitializeText(String.Empty);
                    _text.TextAlignment = TextAlignment.HorizontalCenter;
                    _text.VerticalContentAlignment = VerticalContentAlignment.Center;
                    _text.SetText(_wordData[_lastClipClicked - 1].Word);
                    _text.Width = 590;
                    // The text box fills the layout's vertical band; with width 590, x becomes
                    // (800 - 590) / 2 = 105, centring it.
                    _text.Height = _layoutData.TextMaxY - _layoutData.TextMinY;
                    _text.FontSize = _layoutData.WordFontSize;
                    _text.SetColor(_layoutData.TextColor.R, _layoutData.TextColor.G, _layoutData.TextColor.B, 255);
                    _text.SetHighlightColor(_layoutData.TextHighlightColor.R, _layoutData.TextHighlightColor.G, _layoutData.TextHighlightColor.B);
                    _text.Location = new Point((800 - _text.Width) / 2, _layoutData.TextMinY);
                    _text.Visible = true;
                    break;

                case 2:
                    _wordTest = InitializeAudio("Word" + _lastClipClicked, AudioType.Instruction);
                    //Instruction Play:ClipAudioWord, States Incomplete
                    _contextSentence = InitializeAudio("Sentence" + _lastClipClicked, AudioType.Instruction);
                    // Translations are loaded only for non-English learners: the word translation
                    // for nouns and verbs, the sentence translation for prepositions; interactions
                    // 4 and 10 test the same two conditions, so only loaded audio is played.
                    if (Student.L1 != Language.English)
                    {
                        if (_layoutData.VocabTypeNum != VocabType.Prep)
                        {
                            _wordTestTranslation = InitializeAudio("WordTranslation" + _lastClipClicked, AudioType.TranslationAudio);
                        }
                        else
                        {
                            _contextSentenceTranslation = InitializeAudio("SentenceTranslation" + _lastClipClicked, AudioType.TranslationAudio);
                        }
                    }
                    //Instruction Play:ITV_8, States Complete
                    _ITV_8 = InitializeAudio("ITV_8", AudioType.Instruction);

                    _clip.Resize(_layoutData.ClipWidth, _layoutData.ClipHeight);
                    _clip.Location = _layoutData.ClipLoc;
                    StateManager.WaitFor(_clip.Play());
                    break;

                case 3:
                    // The clip video is disposed once it finishes; the replay in interaction 11
                    // builds a new video from the same name.
                    _clip.Visible = false;
                    _clip.Dispose();
                    StateManager.WaitFor(AudioManager.Play(_wordTest));
                    break;

                case 4:
                    // When neither condition holds nothing is waited on and the sequence moves
                    // straight to the delay.
                    if (_layoutData.VocabTypeNum != VocabType.Prep)
                    {
                        if (Student.L1 != Language.English)
                        {
                            StateManager.WaitFor(AudioManager.Play(_wordTestTranslation));
                        }
                    }
                    break;

                case 5:
                    //Instruction Delay:.5s, States Complete
                    StateManager.WaitFor(Delay(500));
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.Play(_ITV_8));
                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.Play(_wordTest));
                    break;

                case 8:
                    //Instruction Delay:2.5s, States Complete
                    StateManager.WaitFor(Delay(2500));
                    break;

                case 9:
                    //Only singular being <-> plural of verb being replaced, all other cases directly match the word 
					var formedWord = _wordData[_lastClipClicked - 1].Word;
					formedWord = PrepWordForHighlighting (formedWord);

                    //Instruction ShowVocabularyContextSentence, States Complete, difference in activity packages regarding where sentence sits on page
                    _text.SetText(_wordData[_lastClipClicked - 1].Sentence);
                    _text.FontSize = _layoutData.SentenceFontSize;
                    // A wrapped sentence is left-aligned; interaction 11 restores centre alignment
                    // and the word font size.
                    if (_text.IsWrapped)
                        _text.TextAlignment = TextAlignment.Left;
                    _text.HighlightText(formedWord, 1, true, true, true);

                    StateManager.WaitFor(AudioManager.Play(_contextSentence));
                    break;

                case 10:
                    if (_layoutData.VocabTypeNum == VocabType.Prep)
                    {
                        if (Student.L1 != Language.English)
                        {
                            StateManager.WaitFor(AudioManager.Play(_contextSentenceTranslation));
                        }
                    }
                    break;

                case 11:
                    _text.SetText(_wordData[_lastClipClicked - 1].Word);
                    _text.TextAlignment = TextAlignment.HorizontalCenter;
                    _text.FontSize = _layoutData.WordFontSize;

                    _replay = InitializeVideo("Clip" + _lastClipClicked);
                    break;

                case 12:
                    // The still is hidden while the replay runs and shown again in interaction 13
                    // when the replay is hidden.
                    _clipStill.Visible = false;
                    _replay.Location = _layoutData.ClipLoc;
                    _replay.Resize(_layoutData.ClipWidth, _layoutData.ClipHeight);
                    _replay.Visible = true;
                    StateManager.WaitFor(_replay.Play());
                    break;

                case 13:
                    _clipStill.Visible = true;
                    _replay.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_wordTest));
                    break;

                case 14:
                    // The cue list is indexed by clip number minus one; when it is null or that
                    // entry is false, interaction 15 tears down the word, otherwise state 5 shows
                    // a cue first and does the teardown itself.
                    var cueList = _dynamicDataProvider.GetCueList(DataSet);
                    if (cueList != null && cueList[_lastClipClicked - 1])
                    {
                        StateManager.GoToState(5);
                    }
                    break;

                case 15:
                    EndOfWordTearDown();
                    break;
            }
        }

        [State(4)]
        public void Reward()
        {

            switch (StateManager.Interaction)
            {
                case 0:
                    // One is added so the names run from Reward_1 upward.
                    int rewardNum = RandomFactory.Next(7) + 1;
                    _reward = InitializeAudio("Reward_" + rewardNum, AudioType.Instruction);
                    _ITV_9 = InitializeAudio("ITV_9", AudioType.Instruction);
                    _letsGo = InitializeAudio("LetsGo", AudioType.Instruction);
					// These handlers only highlight and unhighlight the Let's Go button while the
					// prompt plays.
					_letsGo.Started += Lets_Go_Started;
					_letsGo.Stopped += Lets_Go_Stopped;
                    break;

                case 1:
                    //Instruction Play:Reward_#, States Complete
                    StateManager.WaitFor(AudioManager.Play(_reward));
                    break;

                case 2:
                    //Instruction Play:ITV_9, States Complete
                    StateManager.WaitFor(AudioManager.Play(_ITV_9));
                    break;

                case 3:
                    //Instruction Play:ClipAudioWord, States Complete
                    _finalWordsLearnedCounter++;
                    _wordTest = InitializeAudio("Word" + _finalWordsLearnedCounter, AudioType.Instruction);
                    break;

                case 4:
                    // The still for the current word is ungrayed and highlighted while its word
                    // plays, then grayed and unhighlighted in interaction 5.
                    _clipSmallStillList[_finalWordsLearnedCounter - 1].Ungray();
                    _clipSmallStillList[_finalWordsLearnedCounter - 1].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_wordTest));
                    break;

                case 5:
                    _clipSmallStillList[_finalWordsLearnedCounter - 1].Gray();
                    _clipSmallStillList[_finalWordsLearnedCounter - 1].Unhighlight();
                    StateManager.WaitFor(Delay(500));
                    break;

                case 6:
                    // Loops back to interaction 3 until every word is reviewed; with 4 hotspots,
                    // words 1 to 4 are played, then counter 4 is not below 4 and control jumps to
                    // 10, skipping interactions 7 to 9.
                    if (_finalWordsLearnedCounter < _layoutData.NumHotspots)
                        StateManager.GoToInteraction(3);
                    else
                        StateManager.GoToInteraction(10);
                    break;

                case 10:
                    // The Let's Go button is enabled only after the review has finished.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    // Let's Go is enabled here, and Lets_Go_Started and Lets_Go_Stopped only
                    // highlight and unhighlight it.
                    EnableUserInput(15000, false); //Careful setting times initially, report times were often wrong which caused us to experience a null reference that wasn't helpful
                    break;

                case 11:
                    // This is not awaited. The following interactions hit the default case and
                    // repeat, so the state stays here until the learner presses Let's Go.
                    AudioManager.PlayInstruction(_letsGo);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(5)]
        public void CueBooster()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Instruction ShowCue, States Complete, but AudioRequirement of No.
                    _cueBackground = InitializeGraphic("BoosterScreen");
                    _cue = InitializeAnimation("Cue" + _lastClipClicked, _cueBackground);
                    break;

                case 1:
                    //Instruction FadeInCueScreen, UpdateScreen of Yes.
                    break;

                case 2:
                    // The booster screen starts one screen height above view so interaction 3 can
                    // slide it down to the origin.
                    _cueBackground.Location = new Point(0, -600);
                    _cueBackground.ZIndex = CUE_SCREEN_ZINDEX;
                    // Scale cue to fit on the screen
                    {
                        double w = _cue.Width;
                        double h = _cue.Height;
                        const double maxW = 618;
                        const double maxH = 464;
                        if (w > maxW || h > maxH)
                        {
                            double xr = w != 0 ? maxW / w : 1;
                            double yr = h != 0 ? maxH / h : 1;
                            double r = 1;
                            if (xr < yr)
                                r = xr;
                            else
                                r = yr;
                            w *= r;
                            h *= r;
                            _cue.Resize((int)w, (int)h);
                        }
                    }
                    // Setting the registration point to the cue's centre and its location to 400,
                    // 300 centres it on screen whatever its size after scaling.
                    _cue.RegPoint = new Point(_cue.Width / 2, _cue.Height / 2);
                    _cue.Location = new Point(400, 300);
                    _cue.ZIndex = CUE_ZINDEX;
                    break;

                case 3:
                    //Instruction SlideDownCueBackground, Slide12sIn
                    StateManager.WaitFor(_cueBackground.SlideTo(new Point(0, 0), 1500f));
                    break;

                case 4:
                    //Instruction Play:Cueanimation, States Complete
                    StateManager.WaitFor(_cue.Play());
                    break;

                case 5:
                    //Instruction SlideUpCueBackground, States Complete
                    StateManager.WaitFor(_cueBackground.SlideTo(new Point(0, -600), 1500f));
                    break;

                case 6:
                    _cue.Dispose();
                    _cueBackground.Dispose();
                    break;

                case 7:
                    // Finishes the word the same way interaction 15 of state 3 does.
                    EndOfWordTearDown();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;

            }
        }

        #region Helper Methods and Event Handlers

        VocabType GetVocabType()
        {
            // DataSet selects the vocab type by range: 12 gives Noun, 40 gives Verb and 60 or more
            // gives Prep.
            if (DataSet < 26)
                return VocabType.Noun;
            else if (DataSet >= 26 && DataSet < 60)
                return VocabType.Verb;
            else
                return VocabType.Prep;
        }

        void State2TearDown()
        {
            // Hides the grid frames and shows the black cover, then leaves state 2 for playback;
            // EndOfWordTearDown reverses both.
            foreach (IGraphic clipFrame in _clipFrameList)
            {
                clipFrame.Visible = false;
            }

            _blackBackground.Location = new Point(0, 0);
            _blackBackground.Visible = true;

            StateManager.GoToState(3);
        }

        void EndOfWordTearDown()
        {
            // Frees the media created for one word; _cue and _cueBackground are null until state 5
            // has run once, hence the checks.
            _replay.Dispose();
            _clipStill.Dispose();
            _background2.Dispose();
            _text.Dispose();
            if (_cue != null)
                _cue.Dispose();
            if (_cueBackground != null)
                _cueBackground.Dispose();
            if (_blackBackground != null)
                _blackBackground.Visible = false;

            // True only when every hotspot flag is set, which decides whether the lesson moves on
            // to the reward.
            bool allHaveBeenPlayed = true;
            foreach (bool played in _clipPlayed)
            {
                if (!played)
                    allHaveBeenPlayed = false;
            }

            // Restores the grid hidden by State2TearDown so state 2 or the reward review can show
            // it again.
            foreach (IGraphic clipFrame in _clipFrameList)
            {
                clipFrame.Visible = true;
            }

            foreach (IGraphic still in _clipSmallStillList)
            {
                still.Visible = true;
            }

            if (allHaveBeenPlayed)
                StateManager.GoToState(4);
            else
                StateManager.GoToState(2);
        }

		private string PrepWordForHighlighting (string word)
		{
			// The word is trimmed, then for the listed DataSet and clip pairs a letter is
			// appended; for example DataSet 13 clip 1 gains s and DataSet 55 clip 1 gains d, and
			// every other pair keeps the trimmed word unchanged.
			word = word.Trim ();

			//Only singular being <-> plural of verb have cases being removed if  TextHighlight contains a letter which does not
			// exist in the original text, and otherwise, as previously done it would highlight the entire word to highlight the sound made
			// in the sound files.
			switch (DataSet) {
			case 4: 
				if (_lastClipClicked == 1 || _lastClipClicked == 5) {
					word += "s";
				}
				break;
			case 13:
				if (_lastClipClicked == 1) {
					word += "s";
				}
				break;
			case 14:
				if (_lastClipClicked == 2) {
					word += "s";
				}
				break;
			case 18:
				if (_lastClipClicked == 5) {
					word += "s";
				}
				break;
			case 20:
				if (_lastClipClicked == 2 || _lastClipClicked == 5) {
					word += "s";
				}
				break;
			case 24:
				if (_lastClipClicked == 2) {
					word += "s";
				}
				break;
			case 55: 
				if (_lastClipClicked == 1) {
					word += "d";
				}
				break;

                // 19 Fixed in the content. Conveyor belt should only leave 'belt' highlighted and in the last 3 clips,
                // 'conveyor' in words has been replaced with 'this', which won't highlight anything.
			}
			return word;
		}

		void Lets_Go_Started(object sender, AudioEventArgs e)
		{
			// The Let's Go button is highlighted while its prompt plays and unhighlighted when the
			// prompt stops.
			NavBar.Highlight (NavBarButton.LetsGo);
		}

		void Lets_Go_Stopped(object sender, AudioEventArgs e)
		{
			NavBar.Unhighlight (NavBarButton.LetsGo);
		}

		void _ITV_5_Started(object sender, AudioEventArgs e)
		{
			// ITV_5 and ITV_6 are first-pass prompts, so they highlight every still while they
			// play.
			foreach (IGraphic g in _clipSmallStillList)
				g.Highlight ();
		}

		void _ITV_5_Stopped(object sender, AudioEventArgs e)
		{
			foreach (IGraphic g in _clipSmallStillList)
				g.Unhighlight ();
		}

		void _ITV_6_Started(object sender, AudioEventArgs e)
		{
			foreach (IGraphic g in _clipSmallStillList)
				g.Highlight ();
		}

		void _ITV_6_Stopped(object sender, AudioEventArgs e)
		{
			foreach (IGraphic g in _clipSmallStillList)
				g.Unhighlight ();
		}

		void _ITV_7_Started(object sender, AudioEventArgs e)
		{
			// ITV_7 plays on later passes, so only stills whose clips have not been played are
			// highlighted.
			for (int i = 0; i < _layoutData.NumHotspots; i++) 
			{
				if (!_clipPlayed [i])
					_clipSmallStillList [i].Highlight ();
			}
		}

		void _ITV_7_Stopped(object sender, AudioEventArgs e)
		{
			// Every still is unhighlighted on stop, including those that were not highlighted.
			foreach (IGraphic g in _clipSmallStillList)
				g.Unhighlight ();
		}
        #endregion
    }
}
