/*
 * A state-driven vocabulary activity. It loads a data set of words and plays an intro video, then
 * offers two word buttons. For the chosen word it shows the word, its part of speech and its
 * definition, with a Mel animation and audio. It then offers three context clips, which grow one
 * after another in a cover-flow effect and are played in order. Each state method switches on
 * StateManager.Interaction. The states share _currentData, which the word button handler sets, and
 * _currentVideo and _numWordsPlayed, which State4 advances. After two words, State5 gives a
 * closing instruction. State1 must run first, because it fills the data and creates the buttons
 * that every later state uses.
 */
using System;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.WordAlert
{
    [ProductFeatureAttribute(Product.Mel)]
    [ActivityVisibility(ReleaseLevel.Complete, ReleaseVisibility.Visible)]
    public class WordAlert : Activity
    {
        #region Fields

        /// <summary>
        /// Counts finished words. State4 increments it after a word's third clip; reaching 2 routes
        /// to State5, any other value routes back to State2.
        /// </summary>
        private Int32 _numWordsPlayed = 0;
        /// <summary>
        /// Index, 0 to 2, of the context clip being shown or played. It is reset in State3
        /// interaction 0 and after a word finishes, and advanced in State4 between clips.
        /// </summary>
        private Int32 _currentVideo = 0;

        /// <summary>
        /// Word records for the data set. SetupPickState reads entries 0 and 1 unconditionally, so
        /// the array needs at least two items.
        /// </summary>
        private WordAlertData[] _datasetData;
        /// <summary>
        /// Set by the word button handler. State3 and State4 build every per-word asset name from
        /// its Word passed through RemoveSpaces.
        /// </summary>
        private WordAlertData _currentData;

        /// <summary>
        /// WA_1 is the first pick prompt and WA_2 the later pick prompt. WA_3 plays before the
        /// definition and WA_4 before clip selection. AudioManager_AudioStarted watches for WA_1
        /// and WA_2 by name.
        /// </summary>
        private IAudio _wa1Mel;
        private IAudio _wa2Mel;
        private IAudio _wa3Mel;
        private IAudio _wa4Mel;
        /// <summary>
        /// Definition audio, reloaded for each word in State3 interaction 0.
        /// </summary>
        private IAudio _wordDefAudio;
        private IAudio _endMel;
        private IAudio _letsGoMel;

        /// <summary>
        /// _melWord is recreated for every word, while _melSay is created once and reused.
        /// </summary>
        private IAnimation _melWord;
        private IAnimation _melSay;

        /// <summary>
        /// Chooses WA_1 or WA_2 in State2 and decides whether SetupPickState enables the buttons.
        /// It is cleared by the first button press and again in State3.
        /// </summary>
        private bool _firstTimeThrough = true;
        /// <summary>
        /// Re-entry guard for DoCoverFlow, set and cleared within one call.
        /// </summary>
        private bool _locked = false;
        /// <summary>
        /// Set in State3 interaction 13. Interaction 14 calls DoCoverFlow while it is true, and
        /// DoCoverFlow clears it once the current icon is wide enough.
        /// </summary>
        private bool _doingCoverFlow = false;

        private IVideo _introVid;
        /// <summary>
        /// Three clip icons. Each holds Vars["Index"] so shared handlers and the cover-flow loop
        /// can tell them apart.
        /// </summary>
        private IGraphic[] _contextVids;
        private IVideo _contextVid;
        private IText _wordDef;
        private IText _word;
        private IText _wordType;
        /// <summary>
        /// Text overlays for the word buttons, rebuilt on every SetupPickState call.
        /// </summary>
        private IText[] _words;

        private WordAlertDataProvider _dynamicDataProvider;

        private IGraphic _background;
        private IGraphic _wordDefBackground;
        private IGraphic _wordDefBackgroundMask;
        private IGraphic _wordContextBackground;
        private IGraphic _wordPlayBackground;
        private IGraphic _melBody;
        private IGraphic _melHair;
        /// <summary>
        /// Two word buttons, parallel by index with _wordButtonsHi, which supplies their highlight
        /// sprites.
        /// </summary>
        private IGraphic[] _wordButtons;
        private IGraphic[] _wordButtonsHi;
        #endregion

        #region Testing Support

        /// <summary>
        /// Read-only access for subclasses, such as tests, to the sprites and the current word
        /// record.
        /// </summary>
        protected IGraphic[] test_wordButtons { get { return _wordButtons; } }
        protected IGraphic[] test_contextVids { get { return _contextVids; } }
        protected IVideo test_introVid { get { return _introVid; } }
        protected IVideo test_contextVid { get { return _contextVid; } }
        protected WordAlertData test_currentData { get { return _currentData; } }

        #endregion

        #region Constructor
        public WordAlert(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // Wraps the base class DynamicDataProvider; State1 uses it to fetch the data set.
            _dynamicDataProvider = new WordAlertDataProvider(DynamicDataProvider);
        }
        #endregion

        #region States

        #region State 1 : Loading State

        /// <summary>
        /// Interaction 0 loads data and assets, 1 plays the intro, and 2 disposes it and moves to
        /// State2.
        /// </summary>
        [StateAttribute(1)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _datasetData = _dynamicDataProvider.GetWordsForDataSetJson(DataSet);

                    _wordButtons = new IGraphic[2];
                    _wordButtonsHi = new IGraphic[2];

                    for (Int32 i = 0; i < _wordButtons.Length; i++)
                    {
                        // Asset names are 1-based, so index 0 loads "word_button1" and
                        // "word_button_hi1".
                        _wordButtons[i] = InitializeGraphic("word_button" + (i + 1));
                        _wordButtonsHi[i] = InitializeGraphic("word_button_hi" + (i + 1));
                    }

                    _background = InitializeGraphic("word_button_background");
                    _wordDefBackground = InitializeGraphic("word_def_background");
                    _wordDefBackgroundMask = InitializeGraphic("word_def_background_mask");
                    _wordPlayBackground = InitializeGraphic("context_vid_play_background");
                    _melBody = InitializeGraphic("Mel_Body");
                    _melHair = InitializeGraphic("Mel_Hair");

                    _introVid = InitializeVideo("word_alert_intro_vid");

                    _wa1Mel = InitializeAudio("WA_1_mel", AudioType.Mel);
                    _wa2Mel = InitializeAudio("WA_2_mel", AudioType.Mel);
                    _wa3Mel = InitializeAudio("WA_3_mel", AudioType.Mel);
                    _wa4Mel = InitializeAudio("WA_4_mel", AudioType.Mel);
                    break;

                case 1:
                    _introVid.Location = new Point(0, 0);
                    // The state does not advance until the intro video reports it has finished.
                    StateManager.WaitFor(_introVid.Play());
                    break;

                case 2:
                    // The intro is released once it has played, since nothing later refers to it.
                    _introVid.Dispose();
                    StateManager.GoToState(2);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 2 : Pick Words to play

        /// <summary>
        /// Lays out the pick screen, plays the pick prompt, then waits for a press. The button
        /// handler, not this method, moves on to State3.
        /// </summary>
        [StateAttribute(2)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    SetupPickState();
                    break;

                case 1:
                    // The first visit plays WA_1; every later visit, after _firstTimeThrough is
                    // cleared, plays WA_2.
                    StateManager.WaitFor(_firstTimeThrough
                         ? AudioManager.PlayInstruction(_wa1Mel)
                         : AudioManager.PlayInstruction(_wa2Mel));
                    break;

                case 2:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 3 : Word Meaning

        /// <summary>
        /// Word meaning screen. Interactions 0 to 11 present the word and definition with Mel, and
        /// 12 to 16 lay out the three clip icons, run the cover flow and wait for the icon to be
        /// pressed. State4 re-enters at interaction 12 for the next clip.
        /// </summary>
        [StateAttribute(3)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0 :
                    // A newly picked word always starts with its first clip.
                    _currentVideo = 0;
                    DisableUserInput();
                    // Moves the pick screen's text and buttons offscreen rather than disposing
                    // them, because State5 reuses them via SetupPickState.
                    foreach (IText words in _words)
                        words.Location = SpriteConstants.OffscreenLocation;

                    foreach (IGraphic wordButtons in _wordButtons)
                        wordButtons.Location = SpriteConstants.OffscreenLocation;

                    // Created lazily on the first word and reused for the rest.
                    if (_melSay == null)
                    {
                        _melSay = InitializeAnimation("mel_say_anim");
                    }
                    // Per-word assets are found by naming convention, so each word in the data set
                    // needs matching anim and audio assets.
                    _melWord = InitializeAnimation(_currentData.Word.RemoveSpaces() + "_vocab_anim");
                    _wordDefAudio = InitializeAudio("mel_" + _currentData.Word.RemoveSpaces() + "_def_vocab",
                                                    AudioType.Mel);

                    _firstTimeThrough = false;
                    break;

                case 1 :

                    //Play the Language audio if the languages are different
                    if (Student.L1 != Student.L2)
                    {
                        StateManager.WaitFor(AudioManager.Play(InitializeAudio("lang_" + _currentData.Word.RemoveSpaces() + "_vocab", AudioType.Language)));
                    }

                    //Set up the word definition background                    
                    _wordDefBackground.Location = new Point(0, 0);
                    // The definition background sits at the pick background's layer. The mask at
                    // 999 covers it, and the definition text at 1000 sits above the mask.
                    _wordDefBackground.ZIndex = _background.ZIndex;

                    _wordDefBackgroundMask.Location = new Point(0, 0);
                    _wordDefBackgroundMask.ZIndex = 999;

                    // Words of up to 15 characters use size 32 and longer ones use 28, so a
                    // 16-character word gets 28.
                    _word = InitializeText(_currentData.Word, _currentData.Word.Length <= 15 ? 32 : 28);
                    _word.TextAlignment = TextAlignment.Centered;
                    _word.VerticalContentAlignment = VerticalContentAlignment.Centered;
                    _word.Width = 262;
                    _word.Height = 50;
                    _word.Location = new Point(494, 81);
                    _word.SetHighlightColor(249, 163, 28);

                    _wordType = InitializeText(_currentData.PartOfSpeech, 18);
                    _wordType.SetColor(249, 163, 28);
                    _wordType.SetHighlightColor(255, 255, 255);
                    _wordType.FontFamily = FontFamily.Arial;
                    _wordType.Width = 138;
                    _wordType.Height = 32;
                    _wordType.TextAlignment = TextAlignment.Centered;
                    _wordType.VerticalContentAlignment = VerticalContentAlignment.Centered;
                    _wordType.Location = new Point(605, 168);
                    break;

                case 2 :
                    //Set up Mel
                    _melBody.Location = new Point(112, 185);
                    // Layering from back to front is body (+1), word animation (+2), then hair ten
                    // layers above the animation so it covers its top.
                    _melBody.ZIndex = _background.ZIndex + 1;

                    _melWord.Location = new Point(25, 68);
                    _melWord.ZIndex = _background.ZIndex + 2;

                    _melHair.Location = new Point(89, 105);
                    _melHair.ZIndex = _melWord.ZIndex + 10;
                    break;

                case 3 :

                    StateManager.WaitFor(_melWord.Play(true));
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.Play(_wa3Mel));
                    break;

                case 5 :
                    //Set up the word definition
                    _wordDef = InitializeText(_currentData.Definition, 20);
                    _wordDef.Width = 217;
                    _wordDef.Height = 300;
                    _wordDef.SetColor(255, 255, 255);
                    _wordDef.SetHighlightColor(245, 192, 126);
                    _wordDef.FontFamily = FontFamily.Arial;
                    _wordDef.ZIndex = 1000;
                    _wordDef.Location = new Point(515, 230);
                    _wordDef.VerticalContentAlignment = VerticalContentAlignment.Centered;
                    break;

                case 6 :
                    StateManager.WaitFor(AudioManager.Play(_wordDefAudio));
                    break;

                case 7 :
                    // The talking animation is laid exactly over the word animation, one layer
                    // higher, then the word animation is stopped.
                    _melSay.Location = _melWord.Location;
                    _melSay.ZIndex = (_melWord.ZIndex + 1);

                    StateManager.WaitFor(_melSay.Play(true));

                    _melWord.Stop();
                    break;

                case 8 :
                    // The talking overlay is moved away and the word animation is shown again.
                    _melSay.Location = SpriteConstants.OffscreenLocation;
                    StateManager.WaitFor(_melWord.Play(true));

                    // Only allocated here; interaction 9 fills it and interaction 12 lays it out.
                    _contextVids = new IGraphic[3];
                    break;

                case 9 :
                    _wordContextBackground = InitializeGraphic("context_vid_background");

                    // Icons are loaded as "<word>_context1_icon" through "<word>_context3_icon",
                    // matching the video names used in State4.
                    for (Int32 i = 0; i < 3; i++)
                    {
                        _contextVids[i] =
                            InitializeGraphic(_currentData.Word.RemoveSpaces() + "_context" + (i + 1) + "_icon");
                    }

                    // A 2000 ms pause before Mel and the definition panel are cleared.
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 10 :
                    _melWord.Location = SpriteConstants.OffscreenLocation;
                    _melBody.Location = SpriteConstants.OffscreenLocation;
                    _melHair.Location = SpriteConstants.OffscreenLocation;
                    break;

                case 11 :
                    _wordDefBackground.Location = SpriteConstants.OffscreenLocation;
                    _wordDefBackgroundMask.Location = SpriteConstants.OffscreenLocation;

                    // The context background takes the pick background's position, one layer above
                    // it.
                    _wordContextBackground.Location = _background.Location;
                    _wordContextBackground.ZIndex = _background.ZIndex + 1;
                    break;

                case 12 :
                    //Set up the context vids
                    #region context vid setup

                    _word.Location = new Point(75, 356);
                    _word.FontSize = 30;
                    _word.Width = 356;
                    _word.Height = 56;
                    _word.SetColor(0, 0, 0);
                    _word.ZIndex = _wordDef.ZIndex;

                    _wordType.SetColor(209, 228, 154);
                    _wordType.Width = 133;
                    _wordType.Height = 32;
                    _wordType.Location = new Point(540, 404);
                    _wordType.ZIndex = _wordDef.ZIndex;

                    _wordDef.Width = 673;
                    _wordDef.Height = 70;
                    _wordDef.FontSize = 22;
                    _wordDef.Location = new Point(67, 460);
                    _wordDef.VerticalContentAlignment = VerticalContentAlignment.Centered;

                    // One tint instance is shared as the highlight effect of all three icons.
                    var tint = new TintEffect { TintColor = new Color(255, 255, 220) };

                    _contextVids[0].Location = new Point(42, 156);
                    _contextVids[0].Vars["OrigPos"] = new Point(42, 156);
                    _contextVids[0].ZIndex = _background.ZIndex + 3;
                    _contextVids[0].HighlightEffect = tint;

                    _contextVids[1].Location = new Point(286, 156);
                    _contextVids[1].Vars["OrigPos"] = new Point(286, 156);
                    _contextVids[1].ZIndex = _background.ZIndex + 3;
                    _contextVids[1].HighlightEffect = tint;

                    _contextVids[2].Location = new Point(529, 156);
                    _contextVids[2].Vars["OrigPos"] = new Point(529, 156);
                    _contextVids[2].ZIndex = _background.ZIndex + 3;
                    _contextVids[2].HighlightEffect = tint;


                    for (Int32 i = 0; i < 3; i++)
                    {
                        // Each icon gets the same 226 by 128 starting size; Index lets the shared
                        // Pressed handler find which icon fired. Pressing stops that icon's
                        // flashing and jumps to State4, which plays clip _currentVideo.
                        _contextVids[i].Vars["Index"] = i;
                        _contextVids[i].Resize(226, 128, true, true, false);
                        _contextVids[i].Pressed += (s, e) =>
                        {
                            _contextVids[(Int32)((IGraphic)s).Vars["Index"]].StopFlashing();
                            StateManager.GoToState(4);
                        };
                    }

                    #endregion
                    break;

                case 13:
                    // This flag starts the cover-flow loop in interaction 14.
                    _doingCoverFlow = true;
                    break;

                case 14:
                    // Interaction 14 keeps repeating through DoCoverFlow until the flag is
                    // cleared, and only then does the state reach 15.
                    if (_doingCoverFlow)
                        DoCoverFlow();
                    break;

                case 15 :
                    // Only the icon for the current clip flashes and is enabled before the prompt.
                    _contextVids[_currentVideo].StartFlashing();
                    _contextVids[_currentVideo].Enable();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_wa4Mel));
                    break;

                case 16:
                    EnableUserInput(15000);
                    break;

                default :
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 4 : Play words
        /// <summary>
        /// Hides the icons, enlarges the chosen one into a 668 by 384 frame, plays the matching
        /// clip over it, then routes to the next clip, the next word or State5.
        /// </summary>
        [StateAttribute(4)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // All icons are disabled and hidden, then only the current one is made visible
                    // again below.
                    for (Int32 i = 0; i < 3; i++)
                    {
                        _contextVids[i].Disable();
                        _contextVids[i].Visible = false;
                    }

                    _wordContextBackground.Location = SpriteConstants.OffscreenLocation;
                    _wordPlayBackground.Location = new Point(0, 0);

                    //Set up the Word and its definition
                    _wordDef.Location = new Point(67, 495);
                    _wordDef.Width = 673;
                    _wordDef.Height = 70;
                    _wordDef.VerticalContentAlignment = VerticalContentAlignment.Centered;

                    _wordType.SetColor(253, 140, 205);
                    _wordType.Location = new Point(608, 18);

                    _word.SetColor(255, 255, 255);
                    _word.Location = new Point(71, 22);

                    //Play the video icon to be played
                    _contextVids[_currentVideo].Visible = true;
                    _contextVids[_currentVideo].Location = new Point(67, 70);
                    _contextVids[_currentVideo].Resize(668, 384);

                    // The clip is named from the same pattern as the icons, so _currentVideo 1
                    // loads "<word>_context2_vid".
                    _contextVid = InitializeVideo(_currentData.Word.RemoveSpaces() + "_context" + (_currentVideo + 1) + "_vid");
                    break;

                case 1 :
                    _contextVid.Location = _contextVids[_currentVideo].Location;
                    _contextVid.Resize(668, 384);
                    // The video is drawn one layer above its icon at the same place and size.
                    _contextVid.ZIndex = (_contextVids[_currentVideo].ZIndex + 1);

                    StateManager.WaitFor(_contextVid.Play());
                    break;

                case 2 :
                    // Each clip is disposed after playing; a new one is created on the next pass.
                    _contextVid.Dispose();

                    // Index 2 is the last of the three clips, so this branch finishes the word.
                    if (_currentVideo == 2)
                    {
                        //Send to game state
                        _word.Location = SpriteConstants.OffscreenLocation;
                        _wordType.Location = SpriteConstants.OffscreenLocation;
                        _wordDef.Location = SpriteConstants.OffscreenLocation;
                        _wordPlayBackground.Location = SpriteConstants.OffscreenLocation;

                        _numWordsPlayed++;

                        // After the second word the activity moves to State5. Otherwise it returns
                        // to State2, where the pressed button stays disabled and grayed.
                        if (_numWordsPlayed == 2)
                        {
                            _contextVids[_currentVideo].Location = SpriteConstants.OffscreenLocation;
                            StateManager.GoToState(5);
                        }
                        else
                        {
                            _contextVids[_currentVideo].Location = SpriteConstants.OffscreenLocation;
                            _currentVideo = 0;
                            StateManager.GoToState(2);
                        }
                    }
                    else
                    {
                        // The icon shrinks back to its small size and the clip screen is restored.
                        // After the index moves on, State3 resumes at interaction 12; for example,
                        // after clip 0 it resumes with _currentVideo 1, so the cover flow grows
                        // the second icon.
                        _contextVids[_currentVideo].Resize(226, 128, true, true, false);
                        _wordContextBackground.Location = new Point(0, 0);

                        _currentVideo++;

                        foreach (IGraphic vids in _contextVids)
                        {
                            vids.Visible = true;
                        }

                        StateManager.GoToState(3, 12);
                    }
                    break;

                default :
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 5 : Game Instruction

        /// <summary>
        /// Closing instruction. It redisplays the pick screen, plays an ending line, highlights and
        /// enables the Game1 nav button, then enables input.
        /// </summary>
        [StateAttribute(5)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0 :
                    _letsGoMel = InitializeAudio("letsgo", AudioType.Common);
                    // Game1 is highlighted only while the "letsgo" audio plays.
                    _letsGoMel.Started += (o, s) => NavBar.Highlight(NavBarButton.Game1);
                    _letsGoMel.Stopped += (o, s) => NavBar.Unhighlight(NavBarButton.Game1);
                    // Because _firstTimeThrough is now false, this layout does not enable the
                    // buttons.
                    SetupPickState();

                    // Data sets from 45 upward always get WA_10. Below that the name is WA_ plus
                    // Next(5) plus 5, so a result of 2 gives "WA_7_mel".
                    if (DataSet >= 45)
                        _endMel = InitializeAudio("WA_10_mel", AudioType.Mel);
                    else
                    {
                        _endMel = InitializeAudio("WA_" + (RandomFactory.Next(5) + 5) + "_mel", AudioType.Mel);
                    }
                    break;

                case 1 :
                    StateManager.WaitFor(AudioManager.Play(_endMel));
                    break;

                case 2 :
                    NavBar.EnableButton(NavBarButton.Game1, false);
                    NavBar.LegacyShow(false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoMel));
                    EnableUserInput(15000);
                    break;

                default :
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion
         
        #endregion

        #region Private methods

        /// <summary>
        /// Builds the two-button pick screen: positions, text overlays, highlight sprites, per-word
        /// audio and press handlers. Button 0 is at y 116 and button 1 at y 314; the text sits 17
        /// px lower and the highlight 13 px up and left.
        /// </summary>
        private void SetupPickState()
        {
            _background.Location = new Point(0, 0);

            // A new text array is created on every call, replacing the previous overlays in
            // _words.
            _words = new IText[_wordButtons.Length];

            for (Int32 i = 0; i < _wordButtons.Length; i++)
            {
                _wordButtons[i].HighlightSprite = _wordButtonsHi[i];
                _wordButtons[i].Location = new Point(142, i == 0 ? 116 : 314);
                _wordButtons[i].ZIndex = 1;

                //Setup word text 
                _words[i] = InitializeText(_datasetData[i].Word, 48);
                _words[i].SetHighlightColor(255, 132, 0);
                _words[i].FontFamily = FontFamily.Arial;
                _words[i].TextAlignment = TextAlignment.Centered;
                _words[i].FontSize = 53;
                _words[i].Width = 445;
                _words[i].Height = 68;
                _words[i].RegPoint = new Point(0, 0);
                _words[i].Location = new Point(142, i == 0 ? 133 : 331);
                _words[i].ZIndex = 1;

                _wordButtons[i].HighlightSprite.Location = new Point(129, i == 0 ? 103 : 301);
                _wordButtons[i].Vars["Index"] = i;

                _wordButtons[i].Vars["audio"] = InitializeAudio("mel_" + _datasetData[i].Word.RemoveSpaces() + "_vocab", AudioType.Mel);
                // The press handler stops every button and text flashing, picks the record by the
                // pressed button's Index, and disables and grays that button so it cannot be
                // chosen again. It then starts State3.
                _wordButtons[i].Pressed += (s, e) =>
                {
                    for (Int32 j = 0; j < _wordButtons.Length; j++)
                    {
                        _wordButtons[j].StopFlashing();
                        _words[j].StopFlashing();
                    }

                    _currentData = _datasetData[(Int32)((IGraphic)s).Vars["Index"]];
                    _wordButtons[(Int32)((IGraphic)s).Vars["Index"]].Disable();
                    _wordButtons[(Int32)((IGraphic)s).Vars["Index"]].Gray();

                    _firstTimeThrough = false;

                    StateManager.GoToState(3);
                };

                // Buttons are enabled here only on the first pass. On later passes their enabled
                // state is left as it was, so the word already played stays disabled.
                if (_firstTimeThrough)
                    _wordButtons[i].Enable();
            }
        }


        /// <summary>
        /// One cover-flow step. It widens the current icon by 16 px, splits the rest of a 678 px
        /// row between the other two, then re-lays the row with 18 px gaps, each icon vertically
        /// centered on y 219. It repeats the interaction until the current icon is at least 370
        /// wide. From 226, if Resize applies the width as given, nine steps reach 370 (with the
        /// others at 154 each), and the tenth call ends the loop.
        /// </summary>
        private void DoCoverFlow()
        {
            if (!_locked)
            {
                _locked = true;

                if (_contextVids[_currentVideo].Width < 370)
                {
                    // The two other icons share what remains after the grown icon. For a current
                    // width of 226 that is (678 - 242) / 2 = 218 each.
                    double normalWidth = (678 - (_contextVids[_currentVideo].Width + 16)) / 2;

                    // ACTIVATED EFFECT
                    foreach (IGraphic vid in _contextVids)
                    {
                        if ((Int32)vid.Vars["Index"] == _currentVideo)
                        {
                            vid.Resize((Int32)(vid.Width + 16), (Int32)(vid.Height * ((vid.Width + 16) / vid.Width)), true,
                                       true, false);
                        }
                        else
                        {
                            vid.Resize((Int32)normalWidth, (Int32)(vid.Height * (normalWidth / vid.Width)), true, true, false);
                        }
                    }

                    // The row starts at x 42, and each next icon starts 18 px after the previous
                    // one ends.
                    _contextVids[0].Location = new Point(42, 219 - _contextVids[0].Height / 2);
                    _contextVids[1].Location = new Point(_contextVids[0].Location.X + _contextVids[0].Width + 18,
                                                         219 - _contextVids[1].Height / 2);
                    _contextVids[2].Location = new Point(_contextVids[1].Location.X + _contextVids[1].Width + 18,
                                                         219 - _contextVids[2].Height / 2);

                    // Repeating the interaction brings State3 back to interaction 14 for the next
                    // step.
                    StateManager.RepeatInteraction();
                }
                else
                {
                    // Clearing the flag lets interaction 14 fall through so the state can go on to
                    // interaction 15.
                    _doingCoverFlow = false;
                }
                _locked = false;
            }
        }

        /// <summary>
        /// When either pick prompt starts, each enabled button that is not already flashing has its
        /// highlight placed and starts flashing with its text. The base handler then runs as usual.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.Audio.AudioName == "WA_1_mel" || e.Audio.AudioName == "WA_2_mel")
            {
                for (Int32 i = 0; i < _wordButtons.Length; i++)
                {
                    if (_wordButtons[i].IsEnabled &&
                        !_wordButtons[i].IsFlashing)
                    {
                        _wordButtons[i].HighlightSprite.Location = new Point(129, i == 0 ? 103 : 301);
                        _wordButtons[i].StartFlashing();
                        _words[i].StartFlashing();
                    }
                }
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        #endregion

    }
}
