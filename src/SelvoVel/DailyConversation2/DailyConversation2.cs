/*
 * Runs a speaking practice activity as a numbered state machine: an intro video, a menu of three
 * video thumbnails, and after each video a recording room. In the recording room the student hears
 * each conversation phrase, records a reply and hears it played back. Each [State] method switches
 * on StateManager.Interaction, so its cases run as successive steps, and GoToState calls or event
 * handlers move between states. The thumbnails unlock in turn: FirstVideo, then SecondVideo and
 * PlayVideo2, then ThirdVideo and PlayVideo3. NextState tells RecordingRoom where to go once
 * _currentPhrase has counted down to zero. Graphics, audio, the current video and the recording
 * name are fields shared by all states, so later states rely on earlier ones having created them,
 * and hidden items are mostly moved off screen rather than disposed.
 */
using System;
using System.Linq;

using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Static;


namespace SelvoVel.DailyConversation2
{
    [ProductFeature(Product.Comprehension)]
    [ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.Customer)]
    public class DailyConversation2 : Activity
    {
        #region Constants
        /// <summary>
        /// State ids used both in the [State] attributes and in GoToState calls; the usual path is
        /// 1, 3, then 2, 6, 7 repeated per phrase, then 4, 8, 2 and so on, then 5, 9, 2 and so on,
        /// and finally 10.
        /// </summary>
        protected const int IntroState = 1;
        protected const int RecordingRoom = 2;
        protected const int FirstVideo = 3;
        protected const int SecondVideo = 4;
        protected const int ThirdVideo = 5;
        protected const int Record = 6;
        protected const int Playback = 7;
        protected const int PlayVideo2 = 8;
        protected const int PlayVideo3 = 9;
        protected const int Conclusion = 10;
        /// <summary>
        /// Animation frame index that draws a button as pushed; Playback seeks both buttons back to
        /// frame 0 to release them.
        /// </summary>
        private const int DEPRESSEDFRAME = 2;
        #endregion
        #region Fields
        private IGraphic _background;
        private IGraphic _recorderBackground;

        /// <summary>
        /// One marquee per thumbnail, created in Introduction case 3; index i always belongs to
        /// _dailyConGraphics[i].
        /// </summary>
        private IGraphic[] _marqueeGraphics;

        /// <summary>
        /// Separate highlights for the record and stop buttons; the audio start and stop handlers
        /// blink them and park them at (1000, 1000) to hide them.
        /// </summary>
        private IGraphic _recordHighlight;
        private IGraphic _stopHighlight;
        private IGraphic _introGraphic;
        /// <summary>
        /// Thumbnails of the data set's three videos in playing order; the one just watched is
        /// enlarged during recording and its size is later copied back from a sibling.
        /// </summary>
        private IGraphic[] _dailyConGraphics;

        private IAnimation _recordButton;
        private IAnimation _stopButton;
        private IAnimation _reels;
        /// <summary>
        /// Record creates this anew for every recording, and Playback plays it, disposes it and
        /// sets it to null.
        /// </summary>
        private IAnimation _mikeStop;

        private IGraphic _waveFormGraphic;
        private IMicVisualizer _micVisualizer;

        /// <summary>
        /// Conversation phrases in the order a, b, c, sized by InitializeScreenshotGraphics;
        /// RecordingRoom plays them from the last index down to index 0.
        /// </summary>
        private IAudio[] _conversationAudios;
        private IAudio _instruct1;
        private IAudio _instruct2;
        /// <summary>
        /// Instruct10 and Instruct11 form the recording tutorial, Instruct7 opens each video's
        /// turn, Instruct8 precedes each phrase and Instruct9 precedes playback; all five are
        /// loaded in FirstVideo case 0, so RecordingRoom depends on FirstVideo having run.
        /// </summary>
        private IAudio _instruct10;
        private IAudio _instruct11;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _introAudio;
        private IAudio _instructLetsGo;

        private IVideo _mikeIntro;
        /// <summary>
        /// The video to play next; after each video is watched, the following number is loaded
        /// ahead while the student records.
        /// </summary>
        private IVideo _dailyConVideo;


        /// <summary>
        /// Where RecordingRoom goes once every phrase of the current video is recorded; SecondVideo
        /// sets it to ThirdVideo and PlayVideo3 sets it to Conclusion.
        /// </summary>
        private int NextState = SecondVideo;
        /// <summary>
        /// Cleared when Instruct11 stops, which ends the tutorial sequence for the rest of the run;
        /// it also needs IsFirstTimeEver to play at all.
        /// </summary>
        private bool _firstRecording = true;
        /// <summary>
        /// Lets Instruct7 play only on the first RecordingRoom pass for each video; SecondVideo and
        /// ThirdVideo reset it.
        /// </summary>
        private bool _firstYourTurn = true;

        /// <summary>
        /// Set in Record and read back in Playback, so the recording played is the one just made.
        /// </summary>
        private string _currentRecordingName;
        /// <summary>
        /// Phrases still to record for the current video: reset to the phrase count at each video
        /// menu and decremented in RecordingRoom case 3 as each phrase is played.
        /// </summary>
        private int _currentPhrase;
        /// <summary>
        /// Absolute video number, starting at DataSet * 3 - 2 and incremented once after each of
        /// the first two videos.
        /// </summary>
        private int _videoNumber;

        /// <summary>
        /// Six-second cutoff for a recording; both stop paths stop and dispose it.
        /// </summary>
        private IActivityTimer _recordTimer;
        #endregion
        #region Properties

        /// <summary>
        /// Read-only access for derived classes; the backing fields are private, so only this class
        /// assigns them.
        /// </summary>
        protected IAnimation RecordButton
        {
            get { return _recordButton; }
        }

        protected IAnimation StopButton
        {
            get { return _stopButton; }
        }

        protected IGraphic[] DailyConGraphics
        {
            get { return _dailyConGraphics; }
        }

        #endregion
        #region HelperMethods

        /// <summary>
        /// Places each marquee 69 pixels above its thumbnail's top, 77 to 81 pixels to its left and
        /// five layers above it; the offsets match the thumbnail positions (60, 100), (460, 100)
        /// and (260, 360) that callers set, so the two must change together.
        /// </summary>
        private void ShowMarquee()
        {
            _marqueeGraphics[0].Location = new Point(-21, 31);
            _marqueeGraphics[0].ZIndex = _dailyConGraphics[0].ZIndex + 5;

            _marqueeGraphics[1].Location = new Point(383, 31);
            _marqueeGraphics[1].ZIndex = _dailyConGraphics[1].ZIndex + 5;

            _marqueeGraphics[2].Location = new Point(180, 291);
            _marqueeGraphics[2].ZIndex = _dailyConGraphics[2].ZIndex + 5;
        }

        /// <summary>
        /// Hides every marquee by moving it to (2000, 2000), well outside the 800 by 600 area the
        /// videos fill, instead of changing visibility.
        /// </summary>
        private void Hidemarquee()
        {
            for (int i = 0; i < 3; i++)
            {
                _marqueeGraphics[i].Location = new Point(2000, 2000);
            }
        }

        /// <summary>
        /// Videos are numbered in groups of three, so startNum 2 gives videoNum 4 and loads
        /// Video4Thumbnail, Video5Thumbnail and Video6Thumbnail.
        /// </summary>
        private void InitializeScreenshotGraphics(int startNum)
        {
            int videoNum = startNum * 3 - 2;
            for (int i = 0; i < 3; i++)
            {
                _dailyConGraphics[i] = InitializeGraphic("Video" + videoNum + "Thumbnail");
                videoNum++;
            }

            // The flag records that the array has been allocated. The size comes from the highest
            // suffix found in the student's L2 audio set, checked c before b before a; with c
            // missing but a and b present, b allocates IAudio[2] and fills index 1, and a fills
            // index 0.
            bool arrayOfSize3 = false;
            string audioName = "DC_" + startNum + "_c";
            if (MediaSet.Audios.ContainsKey(new AudioLookup(audioName, Student.L2)))
            {
                _conversationAudios = new IAudio[3];
                _conversationAudios[2] = InitializeAudio(audioName, AudioType.Narration);
                arrayOfSize3 = true;
            }

            audioName = "DC_" + startNum + "_b";
            if (MediaSet.Audios.ContainsKey(new AudioLookup(audioName, Student.L2)))
            {
                if (!arrayOfSize3)
                    _conversationAudios = new IAudio[2];
                _conversationAudios[1] = InitializeAudio(audioName, AudioType.Narration);
                arrayOfSize3 = true;
            }

            audioName = "DC_" + startNum + "_a";
            if (MediaSet.Audios.ContainsKey(new AudioLookup(audioName, Student.L2)))
            {
                if (!arrayOfSize3)
                    _conversationAudios = new IAudio[1];
                _conversationAudios[0] = InitializeAudio(audioName, AudioType.Narration);
            }

            // Starts the countdown at the phrase count, 2 in the example above, which
            // RecordingRoom uses to choose the phrase to play.
            _currentPhrase = _conversationAudios.Count();
        }

        /// <summary>
        /// Only changes visibility; ShowRecordingPage restores visibility and positions. _reels
        /// must already exist, which FirstVideo ensures.
        /// </summary>
        private void HideRecordingPage()
        {
            _recorderBackground.Visible = false;
            _recordHighlight.Visible = false;
            _stopHighlight.Visible = false;
            _recordButton.Visible = false;
            _stopButton.Visible = false;
            _reels.Visible = false;
            _micVisualizer.Visible = false;
        }

        /// <summary>
        /// Attaches each purple highlight to its button as HighlightSprite; the highlights start
        /// with ElementVisible false, and the Instruct10 and Instruct11 audio handlers set it true.
        /// </summary>
        private void ShowRecordingPage()
        {
            _recorderBackground.Visible = true;
            _recorderBackground.Location = Point.Origin;

            _recordHighlight.Visible = true;
            _recordHighlight.Location = new Point(352, 524);
            _recordHighlight.RegPoint = new Point(58, 40);
            _recordHighlight.ElementVisible = false;

            _stopHighlight.Visible = true;
            _stopHighlight.Location = new Point(466, 524);
            _stopHighlight.RegPoint = new Point(58, 40);
            _stopHighlight.ElementVisible = false;

            _recordButton.Visible = true;
            _recordButton.Location = new Point(315, 494);
            _recordButton.HighlightSprite = _recordHighlight;

            _stopButton.Visible = true;
            _stopButton.Location = new Point(428, 494);
            _stopButton.HighlightSprite = _stopHighlight;

            _reels.Visible = true;
            _reels.Location = new Point(116, 482);
        }
        #endregion
        #region Constructor

        /// <summary>
        /// The zero set here is overwritten by InitializeScreenshotGraphics during Introduction.
        /// </summary>
        public DailyConversation2(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _currentPhrase = 0;
        }

        #endregion
        #region States

        /// <summary>
        ///  Introduction screen
        /// </summary>
        [State(IntroState)]
        public void Introduction()
        {
            // Media created in cases 0 and 1 are placed and played in later cases, so the order of
            // the cases matters.
            switch (StateManager.Interaction)
            {
                case 0: //Initialization
                    //Instantiate graphics and audio  
                    _introGraphic = InitializeGraphic("DCSplashScreen");
                    _introAudio = InitializeAudio("DCIntroMic", AudioType.Narration);

                    DisableUserInput(true);

                    // A result of 0 picks MikeIntro, and any other value picks MikeIntro2.
                    int introVid = RandomFactory.Next(0, 2);

                    if (introVid == 0)
                        _mikeIntro = InitializeVideo("MikeIntro");
                    else
                        _mikeIntro = InitializeVideo("MikeIntro2");

                    _background = InitializeGraphic("mikeBackground");
                    _recorderBackground = InitializeGraphic("background");
                    _recordHighlight = InitializeGraphic("purpleHighlight");
                    _stopHighlight = InitializeGraphic("purpleHighlight");
                    _recordButton = InitializeAnimation("rec");
                    _stopButton = InitializeAnimation("stop");
                    _waveFormGraphic = InitializeGraphic("waveForm");
                    
                    // The array must exist before InitializeScreenshotGraphics fills it; DataSet
                    // selects the group of three videos.
                    _dailyConGraphics = new IGraphic[3];
                    InitializeScreenshotGraphics(DataSet);
                    break;

                case 1://Introduction Audio and Mic Visualizer
                    // Created hidden and stopped; Record shows and starts it, and Playback stops
                    // and hides it again.
                    _micVisualizer = InitializeMicVisualizer(_waveFormGraphic, MediaSet, "waveForm", VisualizationType.WaveForm);
                    _micVisualizer.Location = new Point(618, 522);
                    _micVisualizer.Visible = false;
                    _micVisualizer.Stop();

                    _introGraphic.Location = Point.Origin;
                    // Passing the play result to WaitFor holds the next step until it ends, so the
                    // splash stays up for the whole intro audio.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_introAudio));
                    StateManager.LoadingScreenWaitTime = 2000;
                    break;

                case 2://Mike Intro Video
                    // The video is started and placed while the splash is disposed in the same
                    // step; the video itself is disposed only in case 4.
                    StateManager.WaitFor(_mikeIntro.Play());
                    _mikeIntro.Location = Point.Origin;
                    _introGraphic.Dispose();
                    break;

                case 3://Initialize list of marquees for Daily Conversation state
                    _background.Location = Point.Origin;
                    _marqueeGraphics = new IGraphic[3];

                    for (int i = 0; i < _marqueeGraphics.Length; i++)
                    {
                        _marqueeGraphics[i] = InitializeGraphic("marquee");
                        // Each marquee gets its own marquee_hi highlight, created with that
                        // marquee as the second argument.
                        _marqueeGraphics[i].HighlightSprite = InitializeGraphic("marquee_hi", _marqueeGraphics[i]);
                    }
                    break;

                case 4://Daily Conversation Display
                    // Case 2 waited on this video, so it has finished playing before it is
                    // disposed.
                    _mikeIntro.Dispose();

                    //Setup Graphics
                    _dailyConGraphics[0].Location = new Point(60, 100);
                    _dailyConGraphics[1].Location = new Point(460, 100);
                    _dailyConGraphics[2].Location = new Point(260, 360);
                    ShowMarquee();
                    break;

                case 5://Episode Instruct 1
                    // First video of the group, e.g. DataSet 1 gives Video1; PlayVideo2 and
                    // PlayVideo3 play the next two numbers.
                    _videoNumber = DataSet * 3 - 2;
                    _dailyConVideo = InitializeVideo("Video" + _videoNumber);

                    //Set up info about audios
                    _instruct1 = InitializeAudio("Instruct1", AudioType.Instruction);

                    _instruct2 = InitializeAudio("Instruct2", AudioType.Instruction);
                    break;

                case 6://Episode Instruct 1 - Notes
                    //Audio - Instruct 1
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));

                    // Added once and never removed; case 7 enables the thumbnail, and
                    // RecordingRoom disables all three again.
                    _dailyConGraphics[0].Pressed += (s, e) => StateManager.GoToState(FirstVideo);
                    break;

                case 7:
                    // Not waited on, so the marquee flashes and input opens while Instruct2 plays;
                    // FirstVideo interrupts the audio if the thumbnail is pressed early.
                    AudioManager.PlayInstruction(_instruct2);

                    _marqueeGraphics[0].StartFlashing();
                    _dailyConGraphics[0].Enable();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RecordingRoom)]
        public void RecordingRoomState()
        {
            // Entered after every video and every playback; each visit records at most one phrase,
            // and once _currentPhrase reaches zero it hands over to NextState.
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudio();
                    for (int i = 0; i < 3; i++)
                    {
                        _dailyConGraphics[i].Disable();
                    }
                    ShowRecordingPage();
                    _recorderBackground.Location = Point.Origin;
                    // Every phrase of this video is done, so the state moves on even though the
                    // recording page was just shown.
                    if (_currentPhrase == 0)
                    {
                        StateManager.GoToState(NextState);
                    }
                    break;

                case 1:
                    if (_firstYourTurn)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                        _firstYourTurn = false;
                    }
                    break;

                case 2:
                    // The record-and-stop tutorial plays only for a first-time student and only
                    // until Instruct11 has once finished.
                    if (_firstRecording && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct10, _instruct11)));
                    }
                    break;

                case 3:
                    // The checks run in ascending order so a decrement can't fall into a later
                    // branch: with _currentPhrase 2, the second branch plays
                    // _conversationAudios[1] and sets it to 1, and the third check fails. Each
                    // visit plays one phrase, last phrase first.
                    if (_currentPhrase == 1)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct8, _conversationAudios[0])));
                        _currentPhrase--;
                    }
                    if (_currentPhrase == 2)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct8, _conversationAudios[1])));
                        _currentPhrase--;
                    }
                    if (_currentPhrase == 3)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct8, _conversationAudios[2])));
                        _currentPhrase--;
                    }
                    break;

                case 4:
                    // Added on every visit, which relies on each handler being removed when it
                    // runs, so neither is ever attached twice.
                    _recordButton.Pressed += RecordButtonPressed;
                    _stopButton.Pressed += StopButtonPressed;
                    // Only record is enabled here; Record enables stop once recording begins.
                    _recordButton.Enable();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FirstVideo)]
        public void FirstVideoState()
        {
            // Plays the first video full screen, then shrinks its thumbnail beside the recorder
            // and loads what RecordingRoom and the next video need.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    AudioManager.InterruptAudio();
                    _marqueeGraphics[0].StopFlashing();
                    Hidemarquee();
                    // The other thumbnails are pushed 1000 pixels right to clear the screen; case
                    // 2 pushes them again, and SecondVideo puts them back with absolute locations.
                    _dailyConGraphics[1].X += 1000;
                    _dailyConGraphics[2].X += 1000;

                    _dailyConVideo.Location = Point.Origin;
                    _dailyConVideo.Width = 800;
                    _dailyConVideo.Height = 600;
                    // Reels are created here, so ShowRecordingPage and HideRecordingPage depend on
                    // this step having run.
                    _reels = InitializeAnimation("reels");

                    //Set up Recordings
                    _instruct10 = InitializeAudio("Instruct10", AudioType.Instruction);
                    _instruct11 = InitializeAudio("Instruct11", AudioType.Instruction);

                    _instruct7 = InitializeAudio("Instruct7", AudioType.Instruction);
                    _instruct8 = InitializeAudio("Instruct8", AudioType.Instruction);
                    _instruct9 = InitializeAudio("Instruct9", AudioType.Narration);
                    break;

                case 1:
                    StateManager.WaitFor(_dailyConVideo.Play());
                    break;

                case 2:
                    // The watched thumbnail becomes a 400 by 250 picture at (200, 100), layered
                    // above the recorder background; SecondVideo copies its original size back
                    // from thumbnail 1.
                    _dailyConGraphics[0].X = 200;
                    _dailyConGraphics[0].Y = 100;
                    _dailyConGraphics[0].Width = 400;
                    _dailyConGraphics[0].Height = 250;
                    _dailyConGraphics[0].ZIndex = _recorderBackground.ZIndex + 5;

                    _dailyConGraphics[1].X += 1000;
                    _dailyConGraphics[2].X += 1000;
                    _background.X += 1000;


                    _dailyConVideo.Dispose();
                    break;

                case 3:
                    _recorderBackground.Location = Point.Origin;
                    // Preloads the second video, e.g. Video2 after Video1, so PlayVideo2 can place
                    // and play it at once.
                    _videoNumber++;
                    _dailyConVideo = InitializeVideo("Video" + _videoNumber);
                    break;

                case 4:
                    StateManager.GoToState(RecordingRoom);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondVideo)]
        public void SecondVideoState()
        {
            // Returns to the menu for the second video: it resets the phrase count and the
            // Instruct7 flag, restores thumbnail 0, and wires thumbnail 1 to PlayVideo2.
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudio();
                    DisableUserInput(true);
                    // Set on entry so that after the second video's phrases RecordingRoom goes on
                    // to ThirdVideo.
                    NextState = ThirdVideo;
                    _currentPhrase = _conversationAudios.Count();
                    HideRecordingPage();
                    _background.Location = Point.Origin;
                    // Thumbnail 1 has not been resized yet, so its size is the original one to
                    // give back to thumbnail 0.
                    _dailyConGraphics[0].Width = _dailyConGraphics[1].Width;
                    _dailyConGraphics[0].Height = _dailyConGraphics[1].Height;

                    //Setup Graphics
                    _dailyConGraphics[0].Location = new Point(60, 100);
                    _dailyConGraphics[1].Location = new Point(460, 100);
                    _dailyConGraphics[2].Location = new Point(260, 360);
                    ShowMarquee();
                    _firstYourTurn = true;

                    StateManager.WaitFor(Delay(200));
                    break;

                case 1:
                    _recorderBackground.Visible = true;
                    // Made visible again but placed five layers beneath the menu background.
                    _recorderBackground.ZIndex = _background.ZIndex - 5;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;

                case 2:
                    _dailyConGraphics[1].Pressed += (s, e) => StateManager.GoToState(PlayVideo2);
                    break;

                case 3:
                    _marqueeGraphics[1].StartFlashing();
                    break;

                case 4:
                    // Not waited on, as in Introduction, so the thumbnail can be pressed while
                    // Instruct2 plays.
                    AudioManager.PlayInstruction(_instruct2);
                    _dailyConGraphics[1].Enable();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ThirdVideo)]
        public void ThirdVideoState()
        {
            // Same menu sequence as SecondVideo, for thumbnail 2; NextState stays ThirdVideo here
            // and becomes Conclusion in PlayVideo3.
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudio();
                    DisableUserInput(true);
                    _currentPhrase = _conversationAudios.Count();
                    HideRecordingPage();
                    _background.Location = Point.Origin;
                    // Thumbnail 2 still has its original size, so it restores thumbnail 1 after
                    // the second video's shrink.
                    _dailyConGraphics[1].Width = _dailyConGraphics[2].Width;
                    _dailyConGraphics[1].Height = _dailyConGraphics[2].Height;

                    //Setup Graphics
                    _dailyConGraphics[0].Location = new Point(60, 100);
                    _dailyConGraphics[1].Location = new Point(460, 100);
                    _dailyConGraphics[2].Location = new Point(260, 360);
                    ShowMarquee();
                    _firstYourTurn = true;

                    StateManager.WaitFor(Delay(200));
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;

                case 2:
                    _dailyConGraphics[2].Pressed += (s, e) => StateManager.GoToState(PlayVideo3);
                    break;

                case 3:
                    _marqueeGraphics[2].StartFlashing();
                    break;

                case 4:
                    AudioManager.PlayInstruction(_instruct2);
                    _dailyConGraphics[2].Enable();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Record)]
        public void RecordState()
        {
            // Runs after a record press: the button is drawn pushed, the visualizer and reels run,
            // stop is enabled, and a timer bounds the recording.
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    _mikeStop = InitializeAnimation("mike_stop");
                    break;

                case 1:
                    _recordButton.Seek(DEPRESSEDFRAME);
                    break;

                case 2:
                    _micVisualizer.Visible = true;
                    _micVisualizer.Start();
                    _reels.Loop = true;
                    _reels.Play();
                    // Stop is enabled before the timer and recording start in case 3, but user
                    // input opens only in case 5.
                    _stopButton.Enable();
                    break;

                case 3:
                    // Uses _currentPhrase after RecordingRoom decremented it, so the name carries
                    // the index of the phrase just heard. DataSet 1 after phrase index 2 gives
                    // DC_1_2_Recording, and the same names recur for each of the group's three
                    // videos.
                    _currentRecordingName = String.Concat("DC_", DataSet, "_", _currentPhrase, "_Recording");
                    // After 6000 ms RecordTimer_Fired ends the recording as the stop button would.
                    _recordTimer = InitializeActivityTimer(6000, RecordTimer_Fired);
                    _recordTimer.Start();
                    RecordingManager.Start(_currentRecordingName);
                    break;

                case 4:
                    // One second of recording passes before input is enabled in case 5.
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 5:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Playback)]
        public void Playback_State()
        {
            // Plays mike_stop, resets the buttons, reels and visualizer, then plays Instruct9 and
            // the student's recording with the reels turning, and returns to RecordingRoom.
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAudio();
                    _mikeStop.Location = Point.Origin;
                    StateManager.WaitFor(_mikeStop.Play());
                    break;

                case 1:
                    // Nulled after disposal; Record creates a fresh one for the next recording.
                    _mikeStop.Dispose();
                    _mikeStop = null;
                    break;

                case 2:
                    _stopButton.Seek(0);
                    _recordButton.Seek(0);
                    _reels.Stop();
                    _micVisualizer.Stop();
                    _micVisualizer.Visible = false;
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
                    break;

                case 4:
                    _reels.Play();
                    break;

                case 5:
                    // Plays the name Record stored, so _currentRecordingName must not change
                    // between the two states.
                    StateManager.WaitFor(RecordingManager.PlayRecording(_currentRecordingName));
                    break;

                case 6:
                    _reels.Stop();
                    break;

                case 7:
                    // RecordingRoom then either plays the next phrase or, with _currentPhrase at
                    // zero, moves to NextState.
                    StateManager.GoToState(RecordingRoom);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayVideo2)]
        public void PlayVideo2State()
        {
            // Plays the second video full screen and, like FirstVideo, shrinks its thumbnail
            // beside the recorder and preloads the next video.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    AudioManager.InterruptAudio();
                    _marqueeGraphics[1].StopFlashing();
                    Hidemarquee();
                    _dailyConGraphics[0].X += 1000;
                    _dailyConGraphics[2].X += 1000;

                    _dailyConVideo.Location = Point.Origin;
                    _dailyConVideo.Width = 800;
                    _dailyConVideo.Height = 600;

                    StateManager.WaitFor(Delay(200));
                    break;

                case 1:
                    StateManager.WaitFor(_dailyConVideo.Play());
                    break;

                case 2:
                    _dailyConGraphics[1].X = 200;
                    _dailyConGraphics[1].Y = 100;
                    _dailyConGraphics[1].Width = 400;
                    _dailyConGraphics[1].Height = 250;
                    _dailyConGraphics[1].ZIndex = _recorderBackground.ZIndex + 5;

                    _dailyConVideo.Dispose();
                    // The menu background goes off screen while the recorder background is placed
                    // at the origin.
                    _background.Location = new Point(1000, 1000);
                    _recorderBackground.Location = Point.Origin;
                    break;

                case 3:
                    // Third video of the group, e.g. Video3 for DataSet 1; PlayVideo3 plays it and
                    // loads no further video.
                    _videoNumber++;
                    _dailyConVideo = InitializeVideo("Video" + _videoNumber);
                    break;

                case 4:
                    StateManager.GoToState(RecordingRoom);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayVideo3)]
        public void PlayVideo3State()
        {
            // Sets NextState to Conclusion so the last RecordingRoom pass ends the video sequence.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    AudioManager.InterruptAudio();
                    NextState = Conclusion;
                    _marqueeGraphics[2].StopFlashing();
                    Hidemarquee();
                    _dailyConGraphics[0].X += 1000;
                    _dailyConGraphics[1].X += 1000;
                    _background.X += 1000;

                    _dailyConVideo.Location = Point.Origin;
                    _dailyConVideo.Width = 800;
                    _dailyConVideo.Height = 600;
                    StateManager.WaitFor(Delay(200));
                    break;

                case 1:
                    StateManager.WaitFor(_dailyConVideo.Play());
                    break;

                case 2:
                    _dailyConGraphics[2].X = 200;
                    _dailyConGraphics[2].Y = 100;
                    _dailyConGraphics[2].Width = 400;
                    _dailyConGraphics[2].Height = 250;
                    _dailyConGraphics[2].ZIndex = _recorderBackground.ZIndex + 5;

                    // No later state plays _dailyConVideo again.
                    _dailyConVideo.Dispose();
                    break;

                case 3:
                    StateManager.GoToState(RecordingRoom);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Conclusion)]
        public void ConclusionState()
        {
            // Restores the three-thumbnail menu, disposes the recorder controls, and plays
            // Instruct6 while the audio handler flashes Forward.
            switch (StateManager.Interaction)
            {
                case 0:
                    _dailyConGraphics[0].Location = new Point(60, 100);
                    _dailyConGraphics[1].Location = new Point(460, 100);
                    _dailyConGraphics[2].Location = new Point(260, 360);
                    _background.Location = Point.Origin;

                    // No GoToState follows from Conclusion, so RecordingRoom, the only user of
                    // these recorder parts, is not entered again.
                    _recorderBackground.Dispose();
                    _reels.Dispose();
                    _recordButton.Dispose();
                    _stopButton.Dispose();
                    _micVisualizer.Dispose();
                    _recordHighlight.Dispose();
                    _stopHighlight.Dispose();

                    // Thumbnail 0 was restored in SecondVideo, so its size is the original one to
                    // give back to thumbnail 2.
                    _dailyConGraphics[2].Width = _dailyConGraphics[0].Width;
                    _dailyConGraphics[2].Height = _dailyConGraphics[0].Height;
                    _instructLetsGo = InitializeAudio("Instruct6", AudioType.Narration);
                    ShowMarquee();
                    break;

                case 1:
                    NavBar.EnableButton(NavBarButton.Forward, false);
                    EnableUserInput(15000);
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instructLetsGo));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region EventHandlers

        /// <summary>
        /// Asks for recording permission, then disables and detaches itself so a second press can't
        /// start another recording; Record starts the capture.
        /// </summary>
        private void RecordButtonPressed(object o, PressEventArgs args)
        {
            RecordingManager.RequestPermission();
            _recordButton.Disable();
            DisableUserInput(true);
            _recordButton.Pressed -= RecordButtonPressed;
            StateManager.GoToState(Record);
        }

        /// <summary>
        /// Stops and disposes the timer first so RecordTimer_Fired can't also end this recording,
        /// and detaches itself so RecordingRoom can attach it again.
        /// </summary>
        private void StopButtonPressed(object o, PressEventArgs args)
        {
            _stopButton.Seek(DEPRESSEDFRAME);
            _stopButton.Disable();
            _recordTimer.Stop();
            _recordTimer.Dispose();
            DisableUserInput(true);
            RecordingManager.Stop();
            _stopButton.Pressed -= StopButtonPressed;
            StateManager.GoToState(Playback);
        }

        /// <summary>
        /// Timer path that matches StopButtonPressed after six seconds; it detaches the stop
        /// handler so a later press can't stop the recording again, then stops and disposes its own
        /// timer.
        /// </summary>
        protected void RecordTimer_Fired(object sender, ActivityTimerEventArgs e)
        {
            _stopButton.Seek(DEPRESSEDFRAME);
            _stopButton.Disable();
            DisableUserInput(true);
            RecordingManager.Stop();
            _stopButton.Pressed -= StopButtonPressed;
            _recordTimer.Stop();
            _recordTimer.Dispose();
            StateManager.GoToState(Playback);
        }
        #endregion
        #region Audio Highlighting

        /// <summary>
        /// Drives highlights from audio names: Instruct8 shows the record highlight for each phrase
        /// prompt, Instruct10 and Instruct11 blink record and then stop during the tutorial, and
        /// Instruct6 flashes Forward.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct8":
                    // Moved back on screen because the Instruct8 and Instruct11 handlers park it
                    // at (1000, 1000).
                    _recordHighlight.Location = new Point(352, 524);
                    _recordHighlight.StartBlinking();
                    break;

                case "Instruct10":
                    _recordHighlight.ElementVisible = true;
                    _recordHighlight.StartBlinking();
                    break;

                case "Instruct11":
                    _recordHighlight.StopBlinking();
                    _recordHighlight.Location = new Point(1000, 1000);
                    _stopHighlight.ElementVisible = true;
                    _stopHighlight.StartBlinking();
                    break;

                case "instruct11":
                    NavBar.StartFlashing(NavBarButton.Repeat);
                    break;

                case "Instruct6":
                    NavBar.StartFlashing(NavBarButton.Forward);
                    break;
            }
        }

        /// <summary>
        /// Undoes the start handler for the same names; the end of Instruct11 also clears
        /// _firstRecording, which ends the tutorial for the rest of the run.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct8":
                    _recordHighlight.Location = new Point(1000, 1000);
                    _recordHighlight.StopBlinking();
                    break;

                case "Instruct11":
                    _stopHighlight.StopBlinking();
                    _stopHighlight.Location = new Point(1000, 1000);
                    _firstRecording = false;
                    break;

                case "Instruct6":
                    NavBar.StopFlashing(NavBarButton.Forward);
                    break;
            }
        }
        #endregion
    }
}
