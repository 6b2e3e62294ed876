/*
 * Runs a video-choice activity as a state machine. Each state method is called once per
 * StateManager.Interaction step; WaitFor holds a step until its media finishes, and GoToState
 * jumps to another state. After an intro, each set loads three thumbnails, and the learner watches
 * the three previews in turn, then picks one, hears it, may replay it, and confirms with the
 * decision button. A correct confirmation rewards and moves to the next set, a wrong one dims that
 * thumbnail for a retry, and a second wrong one forces the correct answer. Per-set results collect
 * in _masteryData, which FinishActivity saves after the last set.
 */
namespace SelvoVel.WhatShouldYouSay
{
    using SelvoVel.Extensions;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Components;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Factory;
    using ValneRex.Framework;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using ValneRex.Static;
    using System;
    using System.Collections.Generic;

    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Hidden)]
    [ProductFeature(Product.Academic)]
    public class WhatShouldYouSay : Activity
    {
        // TEST hooks allows the test project to check specific values
        protected IGraphic Test_BigScreen { get { return _bigScreen; } }
        protected List<IGraphic> Test_Thumbnails { get { return _thumbnails; } }
        protected int Test_CorrectIndex { get { return _correctIndex; } }
        protected IButtonSprite Test_DecisionButton { get { return _decisionButton; } }
        protected int Test_TotalTimesThrough { get { return _totalTimesThrough; } }

        // STATES
        protected const int INTRO = 1;
        protected const int WATCH_VIDEOS = 2;
        /// <summary>
        /// Sub-states are the parent state's number followed by a digit, so 21 and 22 belong to
        /// WATCH_VIDEOS and 31 and 32 belong to PICK_VIDEO. ThumbnailPress and TimedOut branch on
        /// these exact values.
        /// </summary>
        protected const int WATCH_VIDEOS_CLICK = 21;
        protected const int WATCH_VIDEOS_PLAY = 22;
        protected const int PICK_VIDEO = 3;
        protected const int PICK_VIDEO_PICKED = 31;
        protected const int PICK_VIDEO_PLAY = 32;
        protected const int CORRECT_ANSWER = 4;
        protected const int INCORRECT_ANSWER = 5;
        protected const int FORCE_CORRECT = 6;

        // LOCAL VARIABLES
        private IVideo _video;
        private IVideo _introVideo;
        private IAudio _introAudio;
        private IAudio _correctAudio;
        private IAudio _incorrectSFX;
        private IAudio _correctSFX;
        private IAudio _splashAudio;
        private IAudio _reward;
        private IAudio _clickHere;
        private IAudio _instruct0;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct7;
        private IAudio _instruct9;
        /// <summary>
        /// _thumbnailAudios, _thumbnails and _videoNames are three-entry lists rebuilt for each set
        /// by LoadWatchVideos, and the code treats index i in each list as the same choice.
        /// </summary>
        private List<IAudio> _thumbnailAudios;
        /// <summary>
        /// Wrong-answer prompt built once per set in LoadPickVideo: Instruct5, then that set's
        /// correct audio, then Instruct5b.
        /// </summary>
        private AudioSequence _instruct5;

        private List<IGraphic> _thumbnails;
        private IGraphic _splashScreenText;
        private IGraphic _blueBackground;
        private IGraphic _bigScreen;
        private IGraphic _thumbnailScreens;
        private IGraphic _playButton;
        /// <summary>
        /// Three white boxes and three dark play buttons that decorate only the splash screen,
        /// placed from _whiteBoxLocations and _playButtonMiniLocations.
        /// </summary>
        private IGraphic[] _whiteBoxes;
        private IGraphic[] _playButtonMinis;
        /// <summary>
        /// Created once in ConfigureGeneralMedia and reassigned to each new set's thumbnails in
        /// PlaceThumbnails.
        /// </summary>
        private List<IRectangleSprite> _thumbnailHighlights;

        private IButtonSprite _decisionButton;
        /// <summary>
        /// The grey copy is shown at _decisionButtonLocation whenever the real button is disabled,
        /// and HideDecisionButton moves both offscreen.
        /// </summary>
        private IButtonSprite _decisionButtonGrey;

        private IText _loadingMessage;

        /// <summary>
        /// Position of the correct choice after shuffling, found in ConfigurePickVideo by matching
        /// _correctAudio.
        /// </summary>
        private int _correctIndex;
        /// <summary>
        /// A value of -1 means nothing has been picked in this set yet; LoadWatchVideos and
        /// NextQuestion reset it.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Counts previews watched in the current set, from 0 to 3; reaching 3 moves to PICK_VIDEO.
        /// </summary>
        private int _previewsWatched;
        /// <summary>
        /// Wrong decisions in the current set: 0 earns gold, 1 earns silver, and 2 forces the
        /// correct answer.
        /// </summary>
        private int _incorrectClicks;
        /// <summary>
        /// 1-based number of the current set, used in asset names, as the progress dot index minus
        /// one, and as the column of the mastery key.
        /// </summary>
        private int _totalTimesThrough;
        private int _totalSets;
        private bool _watchVideosConfigured;
        private bool _isSelectionMade;
        /// <summary>
        /// Decides whether PickVideoPicked disposes and reloads _video or reuses the one already
        /// loaded.
        /// </summary>
        private bool _selectionChanged;
        /// <summary>
        /// Maps a gCorrectScoreItems key to true for a first-try correct decision or false once a
        /// wrong decision is made.
        /// </summary>
        private Dictionary<string, bool> _masteryData;
        private List<string> _videoNames;
        private string _regionSuffix;

        private IProgressDots _progressDots;

        private Point _decisionButtonLocation = new Point(668, 173);

        private Point[] _playButtonMiniLocations = 
        {
            new Point(147, 415),
            new Point(352, 415),
            new Point(554, 415)
        };

        private Point[] _whiteBoxLocations = 
        {
            new Point(106, 392),
            new Point(306, 392),
            new Point(509, 392)
        };

        // using an array instead of a 2d list to establish mastery score keys based off databases
        private string[][] gCorrectScoreItems = 
        {
            new string[] {"hello", "goodbye", "come here", "what is this", "please", "thank you", "what is your name"},
            new string[] {"where is it", "here it is", "i dont like it", "i like it", "i dont understand", "its your turn", "excuse me", "im sorry"},
            new string[] {"hello", "goodbye", "come here", "what is this", "please", "thank you", "what is your name"},
            new string[] {"where is it", "here it is", "i dont like it", "i like it", "i dont understand", "its your turn", "excuse me", "im sorry"},
            new string[] {"how are you", "what do you want to do", "hows the weather", "where are you going", "what happens next"},
        };

        /// <summary>
        /// Used in Intro to create the progress dots, which needs _totalSets already set by Init.
        /// </summary>
        private readonly IProgressDotsFactory _progressDotsFactory;

        public WhatShouldYouSay(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
        }

        protected override void Init()
        {
            _masteryData = new Dictionary<string, bool>();
            // the idea is to have USA only script selection throughout the entire activity. We'll use regionSuffix for this.
            _regionSuffix = Student.L1 == Language.English ? "USA" : "FGN";

            StateManager.LoadingScreenWaitTime = 5000;

            _totalTimesThrough = 1;

            _previewsWatched = 0;
            _totalTimesThrough = 1;
            _selectedIndex = -1;

            _isSelectionMade = false;
            _selectionChanged = true;
            _watchVideosConfigured = false;

            // _totalSets matches the length of this data set's gCorrectScoreItems row: 7, 8, 7, 8
            // and 5. This keeps the mastery key gCorrectScoreItems[DataSet - 1][_totalTimesThrough
            // - 1] in range for every set; for example, DataSet 2 gives 8 sets and columns 0 to 7.
            // A DataSet outside 1 to 5 leaves _totalSets at 0.
            switch (DataSet)
            {
                case 1:
                    _totalSets = 7;
                    break;
                case 2:
                    _totalSets = 8;
                    break;
                case 3:
                    _totalSets = 7;
                    break;
                case 4:
                    _totalSets = 8;
                    break;
                case 5:
                    _totalSets = 5;
                    break;

            }
        }

        #region State Methods

        // STATE 1
        /// <summary>
        /// Introducing the activity with a standard video and instruction.
        /// </summary>
        [State(INTRO)]
        public void Intro()
        {
            // Step 0 loads shared media and waits for the dots to download. Step 1 lays out the
            // dots, hides the nav bar, shows the splash screen and waits for its audio. Step 2
            // pauses with Delay(750). Step 3 plays the intro video and audio. Step 4 starts the
            // first set.
            switch (StateManager.Interaction)
            {
                case 0:
                    LoadGeneralMedia();

                    _progressDots = _progressDotsFactory.Create(_totalSets, 5);
                    StateManager.WaitFor(_progressDots.Download());
                    break;
                case 1:

                    // Initialization comes one step after the download that step 0 waited on.
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);

                    // hide the menu bar
                    NavBar.LegacyShow(false);
                    NavBar.LegacyShow(false);
                    // The dots stay hidden through the intro and are shown again in WatchVideos.
                    _progressDots.Hide();

                    ConfigureGeneralMedia();

                    PlaceBackgroundElements();
                    ShowSplashScreenElements();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_splashAudio, false));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(750, true));
                    break;
                case 3:

                    HideBackgroundElements();
                    HideSplashScreenElements();

                    // Both the video and its audio are started in the same step and registered
                    // with WaitFor.
                    StateManager.WaitFor(_introVideo.Play());
                    StateManager.WaitFor(AudioManager.Play(_introAudio, false));

                    break;
                case 4:
                    // The intro video is not played again, so it is disposed before the first set.
                    _introVideo.Dispose();
                    StateManager.GoToState(WATCH_VIDEOS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 2
        /// <summary>
        /// Loads the thumbnails and videos of the current set.
        /// </summary>
        [State(WATCH_VIDEOS)]
        public void WatchVideos()
        {
            switch (StateManager.Interaction)
            {
                // Runs at the start of every set, including after NextQuestion, and loads that
                // set's audio, thumbnails and video names.
                case 0:
                    LoadWatchVideos();
                    PlaceBackgroundElements();
                    _progressDots.Show();
                    break;
                case 1:
                    StateManager.GoToState(WATCH_VIDEOS_CLICK);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 21
        /// <summary>
        /// Prompts a click on the next preview, whose video is then played.
        /// </summary>
        [State(WATCH_VIDEOS_CLICK)]
        public void WatchVideosClick()
        {
            // Runs once per preview, and _previewsWatched (0, 1, then 2) names the thumbnail the
            // learner is asked to press.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    // Only the first call in a set places the thumbnails; later calls return early
                    // because of _watchVideosConfigured.
                    ConfigureWatchVideos();

                    // The previous preview's video is disposed before the next is loaded at step
                    // 1, so one preview video is held at a time.
                    if (_video != null) _video.Dispose();

                    break;
                case 1:
                    // The guard keeps the index within the three entries of _videoNames.
                    if (_previewsWatched <= 2)
                    {
                        _video = InitializeVideo(_videoNames[_previewsWatched]);
                    }
                    break;
                case 2:
                    // The opening instruction plays only before the first preview: Instruct0 for
                    // DataSet 1, otherwise Instruct1. AudioManager_AudioStarted flashes every
                    // thumbnail while either one plays.
                    if (_previewsWatched == 0)
                    {
                        StateManager.WaitFor(DataSet == 1 ? AudioManager.PlayInstruction(_instruct0) : AudioManager.PlayInstruction(_instruct1));
                    }

                    // Outside DataSet 1, the current thumbnail becomes pressable now, before the
                    // click-here prompt at step 3.
                    if (DataSet != 1)
                    {
                        _thumbnails[_previewsWatched].Enable();
                    }

                    break;
                case 3:
                    _thumbnails[_previewsWatched].StartFlashing();
                    _thumbnails[_previewsWatched].Enable();

                    AudioManager.PlayInstruction(_clickHere);

                    EnableUserInput(15 * 1000, false);
                    break;
                // Step 4 does nothing itself; a press reaches ThumbnailPress_WatchVideos, which
                // leaves for WATCH_VIDEOS_PLAY.
                case 4:
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 22
        /// <summary>
        /// The video that is clicked is the one that plays, all others are disabled until its played.
        /// </summary>
        [State(WATCH_VIDEOS_PLAY)]
        public void WatchVideosPlay()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The thumbnail is disabled while its video plays, and step 1 removes the
                    // highlight afterwards.
                    _thumbnails[_previewsWatched].Highlight();
                    _thumbnails[_previewsWatched].Disable();

                    PlaceVideo();

                    StateManager.WaitFor(_video.Play());
                    break;
                case 1:
                    _thumbnails[_previewsWatched].Unhighlight();
                    // The video is moved offscreen but kept; WatchVideosClick disposes it before
                    // loading the next preview.
                    _video.Location = SpriteConstants.OffscreenLocation;

                    ++_previewsWatched;

                    // After the third preview, _previewsWatched is 3 and picking starts; for
                    // example, a value of 1 returns to WATCH_VIDEOS_CLICK for the second
                    // thumbnail.
                    if (_previewsWatched > 2)
                    {
                        StateManager.GoToState(PICK_VIDEO);
                    }
                    else
                    {
                        StateManager.GoToState(WATCH_VIDEOS_CLICK);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 3
        /// <summary>
        /// The thumbnails are enabled so one of the videos can be picked.
        /// </summary>
        [State(PICK_VIDEO)]
        public void PickVideo()
        {
            switch (StateManager.Interaction)
            {
                // LoadPickVideo runs only at step 0. IncorrectAnswer resumes at step 1, so
                // _instruct5 is built once per set.
                case 0:
                    DisableUserInput();
                    LoadPickVideo();
                    break;
                case 1:
                    ConfigurePickVideo();
                    // DataSet 1 waits for Instruct3 and enables input at step 2. Other sets enable
                    // input at once, so a thumbnail can be pressed while the instruction plays.
                    // During Instruct3 only enabled thumbnails flash, so ones disabled after a
                    // wrong answer stay still.
                    if (DataSet != 1)
                    {
                        EnableUserInput(15 * 1000, false);
                        AudioManager.PlayInstruction(_instruct3);
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                    }
                    break;
                case 2:
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 31
        /// <summary>
        /// It plays the instruction to listen to the audio picked from these videos, then initializes a Video of this audio content, which is played via a play button.
        /// It also enables the decision buttons
        /// </summary>
        [State(PICK_VIDEO_PICKED)]
        public void PickVideoPicked()
        {
            switch (StateManager.Interaction)
            {
                // Entered from ThumbnailPress_PickVideo, which has already set _selectedIndex and
                // _selectionChanged.
                case 0:
                    DisableUserInput();

                    _loadingMessage.Location = new Point(347, 180);
                    // The learner hears the chosen thumbnail's audio while the loading text is
                    // shown.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_thumbnailAudios[_selectedIndex]));
                    _thumbnails[_selectedIndex].Highlight();

                    // Pressing the same thumbnail again keeps the loaded video; only a new choice
                    // disposes it so step 1 can load the matching one.
                    if (_selectionChanged)
                    {
                        if (_video != null) _video.Dispose();
                    }
                    break;
                case 1:
                    if (_selectionChanged)
                    {
                        _video = InitializeVideo(_videoNames[_selectedIndex]);
                    }
                    break;
                case 2:

                    // Once the video is loaded, the loading text goes offscreen, and the play and
                    // decision buttons become usable.
                    EnableUserInput(15 * 1000, false);
                    EnableDecisionButton();

                    _loadingMessage.Location = SpriteConstants.OffscreenLocation;
                    PlaceVideo();
                    PlacePlayButton();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 32
        /// <summary>
        /// The play button plays the selected video while the decision button is grayed out.
        /// </summary>
        [State(PICK_VIDEO_PLAY)]
        public void PickVideoPlay()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    // The decision button stays grey until the video ends, and the play button is
                    // removed during playback.
                    _decisionButton.StopFlashing();
                    _decisionButton.Gray();
                    _playButton.Location = SpriteConstants.OffscreenLocation;

                    StateManager.WaitFor(_video.Play());
                    break;
                case 1:
                    _decisionButton.Ungray();

                    _decisionButton.StartFlashing();
                    EnableUserInput(15 * 1000, false);

                    // The play button is placed back above the video so the choice can be
                    // replayed.
                    PlacePlayButton();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 4
        /// <summary>
        /// The activity corrects them with corresponding media.
        /// </summary>
        [State(CORRECT_ANSWER)]
        public void CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                // Reached only with 0 or 1 wrong decisions, because a second wrong decision leads
                // to FORCE_CORRECT. Zero wrong decisions mark the dot Collected and one marks it
                // Required; for example, the third set updates dot index 2.
                case 0:
                    HideDecisionButton();
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSFX, 0.5f, false));
                    _playButton.Location = SpriteConstants.OffscreenLocation;

                    if (_incorrectClicks == 0)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Gold);
                        _progressDots.SetStatus(ProgressStatus.Collected, _totalTimesThrough - 1);
                    }
                    else if (_incorrectClicks == 1)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Silver);
                        _progressDots.SetStatus(ProgressStatus.Required, _totalTimesThrough - 1);
                    }

                    // The reward audio is chosen here so step 1 can play it.
                    LoadReward();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_reward));
                    break;
                case 2:
                    // show the video again
                    StateManager.WaitFor(_video.Play());
                    break;
                case 3:
                    Advance();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 5
        /// <summary>
        /// After one incorrect click they get another try, after two the correct answer is forced.
        /// Corrects them and takes them back to pick video
        /// </summary>
        [State(INCORRECT_ANSWER)]
        public void IncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // The wrong thumbnail is dimmed to 0.2 opacity and disabled.
                    // ConfigurePickVideo re-enables thumbnails only when _incorrectClicks is 0, so
                    // this one stays out for the rest of the set.
                    ++_incorrectClicks;
                    _thumbnails[_selectedIndex].Opacity = 0.2;
                    _thumbnails[_selectedIndex].Disable();
                    _thumbnails[_selectedIndex].Unhighlight();

                    HidePickedVideo();

                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSFX, 0.5f, false));

                    _progressDots.SetStatus(ProgressStatus.Checked, _totalTimesThrough - 1);

                    break;
                case 1:
                    // After the first wrong decision, the Instruct5 sequence replays the correct
                    // audio before step 2 returns to picking. A second wrong decision goes to
                    // FORCE_CORRECT.
                    if (_incorrectClicks >= 2)
                    {
                        StateManager.GoToState(FORCE_CORRECT);
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
                    }
                    break;
                case 2:
                    // Resuming at step 1 skips LoadPickVideo, so the sequence built for this set
                    // is reused.
                    StateManager.GoToState(PICK_VIDEO, 1);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // STATE 6
        /// <summary>
        /// Its solely decisions they've gotten wrong. Its run the same as a correct answer, with the exception of no mastery scores being rewarded.
        /// </summary>
        [State(FORCE_CORRECT)]
        public void ForceCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // The correct video is loaded and its thumbnail flashes while Instruct7 plays.
                    // The learner gets a red booster bit and no mastery change.
                    HideDecisionButton();
                    _playButton.Location = SpriteConstants.OffscreenLocation;

                    _thumbnails[_correctIndex].StartFlashing();

                    if (_video != null) _video.Dispose();

                    _video = InitializeVideo(_videoNames[_correctIndex]);

                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));

                    LoadReward();

                    RewardManager.AddBoosterBit(BoosterBitColor.Red);

                    _progressDots.SetStatus(ProgressStatus.Checked, _totalTimesThrough - 1);

                    break;
                case 1:
                    EnableUserInput(15 * 1000, false);
                    break;
                // Step 2 repeats until a thumbnail is pressed. ThumbnailPress then calls
                // GoToNextInteraction for this state without checking which thumbnail sent the
                // press.
                case 2:
                    StateManager.RepeatInteraction();
                    break;
                case 3:
                    DisableUserInput();

                    // After the press, the correct video is shown, followed by the correct sound,
                    // the reward audio and playback, then Advance.
                    _thumbnails[_correctIndex].StopFlashing();
                    PlaceVideo();

                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSFX, 0.5f, false));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_reward));
                    break;
                case 5:
                    StateManager.WaitFor(_video.Play());
                    break;
                case 6:
                    Advance();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region UI Callbacks
        /// <summary>
        /// If this activity is just watching the videos, bring the video to the state for playing these clips.
        /// </summary>
        private void ThumbnailPress(object sender, PressEventArgs e)
        {
            // Audio and the current video stop before routing by state. The default branch covers
            // PICK_VIDEO_PICKED and PICK_VIDEO_PLAY, so the learner can switch choices there.
            InterruptMedia();
            // if any flashing is occurring still, stop it.
            foreach (IGraphic image in _thumbnails)
            {
                image.StopFlashing();
            }
            switch (StateManager.State)
            {
                case WATCH_VIDEOS_CLICK:
                    ThumbnailPress_WatchVideos(sender, e);
                    break;
                case PICK_VIDEO:
                    ThumbnailPress_PickVideo(sender, e);
                    break;
                case FORCE_CORRECT:
                    StateManager.GoToNextInteraction();
                    break;
                default:
                    ThumbnailPress_PickVideo(sender, e);
                    break;
            }
        }

        private void ThumbnailPress_WatchVideos(object sender, PressEventArgs e)
        {
            // not sure why the sender is never the appropriate image. This is a work around for now.
            if (UserInput.IsEnabled) ++_selectedIndex;

            // WatchVideosPlay acts on _thumbnails[_previewsWatched], so the thumbnail that is
            // played does not depend on sender.
            DisableUserInput();
            StateManager.GoToState(WATCH_VIDEOS_PLAY);
        }

        private void ThumbnailPress_PickVideo(object sender, PressEventArgs e)
        {
            DisableUserInput();
            DisableDecisionButton();

            // Vars["index"] is set in ConfigurePickVideo, so this handler relies on PICK_VIDEO
            // having configured the thumbnails first.
            IGraphic image = (IGraphic)sender;

            // if this index is already selected, don't do the same thing twice.
            int index = (int)image.Vars["index"];
            if (_selectedIndex != index)
            {
                _selectionChanged = true;

                _playButton.Location = SpriteConstants.OffscreenLocation;

                // The unhighlight is guarded because _selectedIndex is -1 before the first pick of
                // a set.
                if (_isSelectionMade)
                {
                    _thumbnails[_selectedIndex].Unhighlight();
                    if (_video != null) _video.Location = SpriteConstants.OffscreenLocation;
                }
            }
            else
            {
                // A repeated press on the same thumbnail marks the selection unchanged, and
                // PickVideoPicked keeps the loaded video.
                _selectionChanged = false;
            }

            _selectedIndex = index;
            _isSelectionMade = true;

            StateManager.GoToState(PICK_VIDEO_PICKED);
        }

        private void PlayButtonPressed(object sender, PressEventArgs e)
        {
            StateManager.GoToState(PICK_VIDEO_PLAY);
        }

        private void DecisionMade(object sender, PressEventArgs e)
        {
            InterruptMedia();

            DisableUserInput();
            DisableDecisionButton();

            // The mastery key is gCorrectScoreItems[DataSet - 1][_totalTimesThrough - 1]; for
            // example, DataSet 5 in set 2 uses row 4, column 1.
            if (_selectedIndex == _correctIndex)
            {
                // if incorrect clicked at all, no mastery score
                if (_incorrectClicks == 0)
                {
                    _masteryData.Add(gCorrectScoreItems[DataSet - 1][_totalTimesThrough - 1], true);
                }

                StateManager.GoToState(CORRECT_ANSWER);
            }
            else
            {
                // ContainsKey stops a second wrong decision in a set from calling Dictionary.Add
                // with the same key again, which would throw. A later correct decision leaves
                // false in place because the true branch needs _incorrectClicks to be 0.
                if (!_masteryData.ContainsKey(gCorrectScoreItems[DataSet - 1][_totalTimesThrough - 1]))
                {
                    _masteryData.Add(gCorrectScoreItems[DataSet - 1][_totalTimesThrough - 1], false);
                }
                StateManager.GoToState(INCORRECT_ANSWER);
            }
        }
        #endregion

        public override void TimedOut(int timedOutTimes)
        {
            // reprompt the instruction if state is PICK_VIDEO_PICKED or PICK_VIDEO_PLAY
            if (StateManager.State == PICK_VIDEO_PICKED || StateManager.State == PICK_VIDEO_PLAY)
            {
                HidePickedVideo();
                DisableDecisionButton();

                AudioManager.SetLastInstruction(_instruct3);
            }
            base.TimedOut(timedOutTimes);
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Instruct0 and Instruct1 flash every thumbnail, while Instruct3 flashes only enabled
            // ones. AudioManager_AudioStopped undoes the same set.
            if (e.AudioRecord.Name == "Instruct0" || e.AudioRecord.Name == "Instruct1" || e.AudioRecord.Name == "Instruct3")
            {
                foreach (IGraphic image in _thumbnails)
                {
                    if (image.IsEnabled || e.AudioRecord.Name == "Instruct0" || e.AudioRecord.Name == "Instruct1") image.StartFlashing();
                }
            }
            // Each nav-bar highlight lasts only as long as its audio, and it is cleared in
            // AudioManager_AudioStopped.
            if (e.AudioRecord.Name == "Instruct8MoveOn") NavBar.Highlight(NavBarButton.DS1_Right);
            if (e.AudioRecord.Name == "Instruct9") NavBar.Highlight(NavBarButton.DS1_Right_Think);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "Instruct0" || e.AudioRecord.Name == "Instruct1" || e.AudioRecord.Name == "Instruct3")
            {
                foreach (IGraphic image in _thumbnails)
                {
                    if (image.IsEnabled || e.AudioRecord.Name == "Instruct0" || e.AudioRecord.Name == "Instruct1") image.StopFlashing();
                }
            }

            if (e.AudioRecord.Name == "Instruct8MoveOn")
            {
                NavBar.Unhighlight(NavBarButton.DS1_Right);
            }

            if (e.AudioRecord.Name == "Instruct9")
            {
                NavBar.Unhighlight(NavBarButton.DS1_Right_Think);
            }
        }

        private void LoadGeneralMedia()
        {
            // Loads media used across all sets once, during Intro step 0; per-set media comes from
            // LoadWatchVideos and LoadPickVideo.
            _introVideo = InitializeVideo("IntroVideo");
            _introAudio = InitializeAudio("IntroAudio", AudioType.Kid, AudioRequirement.Required);
            _incorrectSFX = InitializeAudio("incorrect_sfx", AudioType.Kid, AudioRequirement.Required);

            _correctSFX = InitializeAudio("correct_sfx", AudioType.Kid, AudioRequirement.Required);
            _splashAudio = InitializeAudio("splash_audio", AudioType.Instruction, AudioRequirement.Required);

            _blueBackground = InitializeGraphic("blue_bkg");
            _bigScreen = InitializeGraphic("big_screen");
            _splashScreenText = InitializeGraphic("splash_screen_text");
            _thumbnailScreens = InitializeGraphic("thumbnail_screens");

            _instruct0 = InitializeAudio("Instruct0", AudioType.Interrupt, AudioRequirement.Required);
            _instruct1 = InitializeAudio("Instruct1", AudioType.Interrupt, AudioRequirement.Required);
            _instruct2 = InitializeAudio("Instruct2", AudioType.Interrupt, AudioRequirement.Required);

            _loadingMessage = InitializeText("Loading...");

            _clickHere = InitializeAudio("click_here", AudioType.Interrupt, AudioRequirement.Required);

            // init all instance variables that are a list.
            _thumbnailHighlights = new List<IRectangleSprite>(new IRectangleSprite[3]);
            _decisionButton = InitializeButtonSprite("decision_button", "decision_button_highlight");
            _decisionButtonGrey = InitializeButtonSprite("decision_button_grey");

            _instruct3 = InitializeAudio("Instruct3", AudioType.Interrupt, AudioRequirement.Required);
            _instruct7 = InitializeAudio("Instruct7", AudioType.Interrupt, AudioRequirement.Required);

            _instruct9 = InitializeAudio("Instruct9", AudioType.Interrupt, AudioRequirement.Required);

            _playButton = InitializeGraphic("play_button");

            // The three white boxes and three dark play buttons reuse the same graphic names. The
            // loop bound, _playButtonMinis.Length, is also used by the splash show and hide
            // methods.
            _whiteBoxes = new IGraphic[3];
            _playButtonMinis = new IGraphic[3];

            for (int i = 0; i < _playButtonMinis.Length; ++i)
            {
                _whiteBoxes[i] = InitializeGraphic("white_box");
                _playButtonMinis[i] = InitializeGraphic("play_button_dark");
            }
        }

        private void ConfigureGeneralMedia()
        {
            // Runs in Intro step 1, after LoadGeneralMedia's assets were waited for.
            _introVideo.Location = new Point(0, 0);
            _bigScreen.Width = 479;
            _bigScreen.Height = 309;
            _thumbnailScreens.Height = 205;
            _splashScreenText.Height *= 0.87;

            double miniScale = 1;
            foreach (IGraphic imageMini in _playButtonMinis)
            {
                imageMini.Resize(miniScale, true);
            }

            // init all thumbnail highlights. They'll be placed on the screen relative to the thumbnails

            for (int i = 0; i < _thumbnailHighlights.Count; ++i)
            {
                // Fills the three null slots LoadGeneralMedia reserved in _thumbnailHighlights
                // with 193 by 156 yellow rectangles.
                _thumbnailHighlights[i] = InitializeRectangleSprite();
                _thumbnailHighlights[i].SetColor(Colors.Yellow);
                _thumbnailHighlights[i].Width = 193;
                _thumbnailHighlights[i].Height = 156;
            }

            _playButton.RegPoint = new Point(_playButton.Width / 2, _playButton.Height / 2);
            _playButton.Enable();
            // Handlers are attached once here; the play and decision buttons persist across sets,
            // so they are not attached again.
            _playButton.Pressed += PlayButtonPressed;

            _decisionButtonGrey.Opacity = 0.6;
            _decisionButton.Pressed += DecisionMade;
        }

        private void LoadWatchVideos()
        {
            _selectedIndex = -1;
            _thumbnailAudios = new List<IAudio>(new IAudio[3]);
            // Names carry the set number; for example, set 3 loads CorrectAudio3,
            // Distractor1Audio3 and Distractor2Audio3, with the correct one in entry 0 before
            // shuffling.
            _thumbnailAudios[0] = InitializeAudio(String.Format("CorrectAudio{0}", _totalTimesThrough), AudioType.Instruction, AudioRequirement.Required);
            _thumbnailAudios[1] = InitializeAudio(String.Format("Distractor1Audio{0}", _totalTimesThrough), AudioType.Instruction, AudioRequirement.Required);
            _thumbnailAudios[2] = InitializeAudio(String.Format("Distractor2Audio{0}", _totalTimesThrough), AudioType.Instruction, AudioRequirement.Required);

            _thumbnails = new List<IGraphic>(new IGraphic[3]);
            _videoNames = new List<string>(new string[3]);

            // init all thumbnails
            for (int i = 0; i < _thumbnails.Count; ++i)
            {
                // All three thumbnails load the same name, for example Set3ThumbnailUSA, while the
                // video names differ: Set3Vid1USA, Set3Vid2USA and Set3Vid3USA.
                _thumbnails[i] = InitializeGraphic(String.Format("Set{0}Thumbnail{1}", _totalTimesThrough, _regionSuffix));
                _thumbnails[i].Pressed += ThumbnailPress;
                _videoNames[i] = String.Format("Set{0}Vid{1}{2}", _totalTimesThrough, i + 1, _regionSuffix);
            }

            // The correct audio is held by reference before Shuffle runs, so ConfigurePickVideo
            // can find it with Equals in whatever position it ends up.
            _correctAudio = _thumbnailAudios[0];
            _thumbnails.Shuffle(_thumbnailAudios, _videoNames, RandomFactory);
        }

        private void ConfigureWatchVideos()
        {
            if (_watchVideosConfigured) return;

            HideSplashScreenElements();
            PlaceThumbnails();

            _watchVideosConfigured = true;
        }

        private void LoadPickVideo()
        {
            // Recreated for each set so the middle clip is that set's CorrectAudio.
            _instruct5 = InitializeAudioSequence(new[]
            {
                InitializeAudio("Instruct5", AudioType.Interrupt, AudioRequirement.RequiredSequence),
                InitializeAudio(String.Format("CorrectAudio{0}", _totalTimesThrough), AudioType.Instruction, AudioRequirement.Required),
                InitializeAudio("Instruct5b", AudioType.Interrupt, AudioRequirement.RequiredSequence)
            });
        }

        private void ConfigurePickVideo()
        {
            // only configure the undiscovered video decisions if its the first incorrect click (what you see at the pick video state)
            if (_incorrectClicks == 0)
            {
                // Also stores each thumbnail's position in Vars["index"], which
                // ThumbnailPress_PickVideo reads to set _selectedIndex.
                for (int i = 0; i < _thumbnails.Count; ++i)
                {
                    if (_thumbnailAudios[i].Equals(_correctAudio)) _correctIndex = i;
                    _thumbnails[i].Vars["index"] = i;
                    _thumbnails[i].Enable();
                }
            }

            // Shows the grey decision button until a thumbnail is picked.
            DisableDecisionButton();
        }

        private void LoadReward()
        {
            // The reward clip name is "Reward" followed by a number drawn from RandomFactory, so
            // the clip can change on each reward.
            _reward = InitializeAudio("Reward" + RandomFactory.Next(1, 10), AudioType.Instruction, AudioRequirement.Required);
        }

        private void PlaceBackgroundElements()
        {
            _blueBackground.Location = new Point(0, 0);
            _bigScreen.Location = new Point(164, 47);
            _thumbnailScreens.Location = new Point(75, 369);
        }

        private void HideBackgroundElements()
        {
            _blueBackground.Location = SpriteConstants.OffscreenLocation;
            _bigScreen.Location = SpriteConstants.OffscreenLocation;
            _thumbnailScreens.Location = SpriteConstants.OffscreenLocation;
        }

        private void PlaceThumbnails()
        {
            Point[] thumbnailLocations = 
            {
                new Point(106, 398),
                new Point(312, 398),
                new Point(517, 398)
            };

            Point[] thumbnailHighlightsLocations = 
            {
                new Point(100, 392),
                new Point(306, 392),
                new Point(511, 392)
            };

            // Each highlight box sits 6 pixels left of and above its thumbnail, for example at
            // 100,392 for a thumbnail at 106,398, and starts hidden.
            for (int i = 0; i < _thumbnails.Count; ++i)
            {
                _thumbnails[i].Location = thumbnailLocations[i];
                _thumbnails[i].HighlightSprite = _thumbnailHighlights[i];
                _thumbnailHighlights[i].ElementVisible = false;
                _thumbnailHighlights[i].Location = thumbnailHighlightsLocations[i];
            }
        }

        private void PlaceVideo()
        {
            // Returns early if the video is already disposed, which leaves it unplaced.
            if (_video.IsDisposed) return;

            _video.Location = new Point(407, 202);
            _video.RegPoint = new Point(210, 140);
            _video.Height = 278;
            _video.Width = 417;
        }

        private void PlacePlayButton()
        {
            _playButton.Location = new Point(400, 200);
            // Five z levels above the video keeps the play button drawn over it.
            _playButton.ZIndex = _video.ZIndex + 5;
        }

        private void Advance()
        {
            _video.Location = SpriteConstants.OffscreenLocation;

            _thumbnails[_selectedIndex].Unhighlight();

            // For example, DataSet 5 has 5 sets, so once _totalTimesThrough reaches 5 the activity
            // finishes instead of loading another set.
            if (_totalTimesThrough >= _totalSets)
            {
                FinishActivity();
            }
            else
            {
                NextQuestion();
            }
        }

        private void FinishActivity()
        {
            _playButton.Disable();
            DisableDecisionButton();

            foreach (IGraphic image in _thumbnails)
            {
                image.Disable();
            }

            // Mastery results are saved once, here, covering every set played.
            SetMasteryScoresData(_masteryData);
            TimeOutManager.Stop();

            // While Instruct9 plays, AudioManager_AudioStarted highlights the think button that is
            // enabled right after.
            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
            NavBar.EnableButton(NavBarButton.DS1_Right_Think, false);
            EnableUserInput(15 * 1000, false);
        }

        private void NextQuestion()
        {
            DisableUserInput();

            NavBar.DisableButton(NavBarButton.DS1_Right, true);
            HideDecisionButton();
            _previewsWatched = 0;
            _incorrectClicks = 0;
            // Per-set counters and flags are reset before the set number moves up, so
            // WatchVideosClick places the new thumbnails again.
            _totalTimesThrough++;
            _isSelectionMade = false;
            _selectedIndex = -1;
            _watchVideosConfigured = false;

            // dispose of old thumbnails
            for (int i = 0; i < _thumbnails.Count; ++i) _thumbnails[i].Dispose();

            // The disposed thumbnails are replaced when WATCH_VIDEOS calls LoadWatchVideos for the
            // new set.
            StateManager.GoToState(WATCH_VIDEOS);
        }

        private void EnableDecisionButton()
        {
            // The grey copy goes offscreen and the real button takes its spot, flashing and
            // enabled.
            _decisionButtonGrey.Location = SpriteConstants.OffscreenLocation;
            _decisionButton.Location = _decisionButtonLocation;
            _decisionButton.StartFlashing();
            _decisionButton.Enable();
        }

        private void DisableDecisionButton()
        {
            // The real button goes offscreen and stops responding, and the grey copy takes its
            // spot.
            _decisionButton.Location = SpriteConstants.OffscreenLocation;
            _decisionButtonGrey.Location = _decisionButtonLocation;
            _decisionButton.StopFlashing();
            _decisionButton.Disable();
        }

        private void HideDecisionButton()
        {
            _decisionButton.Location = SpriteConstants.OffscreenLocation;
            _decisionButtonGrey.Location = SpriteConstants.OffscreenLocation;
        }

        private void HidePickedVideo()
        {
            // The play button is moved only when a video exists, and both go offscreen together.
            if (_video != null)
            {
                _video.Location = SpriteConstants.OffscreenLocation;
                _playButton.Location = SpriteConstants.OffscreenLocation;
            }
        }

        private void ShowSplashScreenElements()
        {
            for (int i = 0; i < _playButtonMinis.Length; ++i)
            {
                _whiteBoxes[i].Location = _whiteBoxLocations[i];
                _playButtonMinis[i].Location = _playButtonMiniLocations[i];
            }
            _splashScreenText.Location = new Point(268, 71);
        }

        private void HideSplashScreenElements()
        {
            for (int i = 0; i < _playButtonMinis.Length; ++i)
            {
                _whiteBoxes[i].Location = SpriteConstants.OffscreenLocation;
                _playButtonMinis[i].Location = SpriteConstants.OffscreenLocation;
            }
            _splashScreenText.Location = SpriteConstants.OffscreenLocation;
        }

        private void InterruptMedia()
        {
            // Used before handling a thumbnail or decision press, so no instruction or video keeps
            // playing under the next step.
            AudioManager.InterruptAllAudio();
            if (_video != null) _video.Stop();
        }
    }
}
