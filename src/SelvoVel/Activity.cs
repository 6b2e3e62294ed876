using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;

namespace SelvoVel
{
    /// <summary>
    /// Base of every activity. The StateManager runs the activity's [State] methods; the
    /// Initialize* helpers create sprites and audio from the activity's media set, keep them so
    /// Dispose releases them, and make the state manager wait until their media has downloaded.
    /// LetsGo ends the activity by raising Ended.
    /// </summary>
    public abstract class Activity : IActivity, IDisposable
    {
        /// <summary>
        /// From the third time-out on, the teacher time-out screen is shown instead of the
        /// instruction being replayed.
        /// </summary>
        private const int TimeOutsBeforeTeacherScreen = 3;

        /// <summary>
        /// The interaction a state starts at.
        /// </summary>
        protected const int FirstInteraction = 0;

        private readonly ActivityDependencies _dependencies;

        /// <summary>
        /// Everything the Initialize* helpers created that can be disposed, in creation order.
        /// </summary>
        private readonly List<IDisposable> _created = new List<IDisposable>();

        /// <summary>
        /// Completes once the activity's own media records are in MediaSet.
        /// </summary>
        private readonly Task<IMediaSet> _activityMediaLookup;

        /// <summary>
        /// Set by activities that are not part of the sequence, so their ending is not reported to
        /// the server as a completed activity.
        /// </summary>
        protected bool _nonSequencedActivity;

        /// <summary>
        /// Set once the activity has ended: it ends once, however often it is asked to (a test asks
        /// each frame until the next activity comes, which the server may take a while to name).
        /// </summary>
        private bool _ended;

        protected Activity(ActivityDependencies dependencies)
        {
            _dependencies = dependencies;
            MediaSet = dependencies.MediaSet;
            ActivityName = GetType().Name;
            // Persistent holds the name and dataset the activity is being loaded with.
            DataSet = Persistent.DataSet;

            // The activity's own media is looked up first, so media names used from the
            // constructors and the first state are found in MediaSet.
            _activityMediaLookup = AddRecordsFromMediaSet(ActivityName, true);
            StateManager.WaitFor(new TaskWaitEvent<IMediaSet>(_activityMediaLookup));
        }

        #region IActivity

        public event EventHandler<ActivityEndedEventArgs> Ended;

        public event EventHandler<SaveActivityProgressEventArgs> OnSaveActivityProgress;

        public string ActivityName { get; private set; }

        public int DataSet { get; private set; }

        public Dictionary<string, string> ActivitySpecific
        {
            get { return _dependencies.ActivitySpecific; }
        }

        /// <summary>
        /// Hands the activity to the state manager and starts it at its first state. Init runs
        /// before the first state; waits added by the constructors and Init hold that state back.
        /// </summary>
        public void StartActivityProcessing()
        {
            StateManager.Activity = this;
            ((AudioManager)AudioManager).MediaSet = MediaSet;

            AudioManager.AudioStarted += AudioManager_AudioStarted;
            AudioManager.AudioStopped += AudioManager_AudioStopped;
            NavBar.LetsGoButtonPressed += NavBar_LetsGoButtonPressed;
            NavBar.MoveOnButtonPressed += NavBar_MoveOnButtonPressed;
            NavBar.PlayAgainButtonPressed += NavBar_PlayAgainButtonPressed;
            NavBar.ListenButtonPressed += NavBar_ListenButtonPressed;
            NavBar.PrinterButtonPressed += NavBar_PrinterButtonPressed;
            NavBar.PauseButtonPressed += NavBar_PauseButtonPressed;
            UtilBar.LetsGoButtonPressed += NavBar_LetsGoButtonPressed;
            TimeOutManager.TimedOut += TimeOutManager_TimedOut;
            TimeOutManager.TimeOutScreenClicked += TimeOutManager_TimeOutScreenClicked;
            InputManager.PressBegan += InputManager_PressBegan;
            InputManager.PressMoved += InputManager_PressMoved;
            InputManager.PressEnded += InputManager_PressEnded;

            // The media is downloaded once the activity's media set has arrived, so DownloadMedia
            // sees (and may trim) the whole set.
            _activityMediaLookup.ContinueWith(task => DownloadMedia());

            StateManager.CreateStateMappings();
            Init();
            StateManager.Start();
        }

        #endregion

        #region Properties

        public IStateManager StateManager
        {
            get { return _dependencies.StateManager; }
        }

        public IAudioManager AudioManager
        {
            get { return _dependencies.AudioManager; }
        }

        public ITimeOutManager TimeOutManager
        {
            get { return _dependencies.TimeOutManager; }
        }

        public IPauseManager PauseManager
        {
            get { return _dependencies.PauseManager; }
        }

        public IRecordingManager RecordingManager
        {
            get { return _dependencies.RecordingManager; }
        }

        public IInputManager InputManager
        {
            get { return _dependencies.InputManager; }
        }

        /// <summary>
        /// Starts as the activity's own media set; an activity may replace it.
        /// </summary>
        public IMediaSet MediaSet { get; protected set; }

        public NavBar NavBar
        {
            get { return _dependencies.NavBar; }
        }

        public UtilBar UtilBar
        {
            get { return _dependencies.UtilBar; }
        }

        public Dictionary<string, object> SessionVariables
        {
            get { return _dependencies.SessionVariables; }
        }

        /// <summary>
        /// The value stored under the key in SessionVariables; throws when there is none.
        /// </summary>
        public object GetSessionVariable(string key)
        {
            return SessionVariables[key];
        }

        public IDynamicDataProvider DynamicDataProvider
        {
            get { return _dependencies.DynamicDataProvider; }
        }

        public IFactory Factory
        {
            get { return _dependencies.Factory; }
        }

        public ILogger LoggingManager
        {
            get { return _dependencies.Logger; }
        }

        public IMediaElementLoaderFactory MediaElementLoaderFactory
        {
            get { return _dependencies.MediaElementLoaderFactory; }
        }

        public IRandomFactory RandomFactory
        {
            get { return _dependencies.RandomFactory; }
        }

        public IApplication Application
        {
            get { return _dependencies.Application; }
        }

        public IPreferenceScreen PreferenceScreen
        {
            get { return _dependencies.PreferenceScreen; }
        }

        public IPauseScreen PauseScreen
        {
            get { return _dependencies.PauseScreen; }
        }

        public IRewardManager RewardManager
        {
            get { return _dependencies.RewardManager; }
        }

        public IBlinkManager BlinkManager
        {
            get { return _dependencies.BlinkManager; }
        }

        /// <summary>
        /// How many times the student has been through this activity before.
        /// </summary>
        public int TimesThrough
        {
            get { return Persistent.TimesThrough; }
        }

        public virtual bool IsFirstTimeEver
        {
            get { return TimesThrough == 0; }
        }

        /// <summary>
        /// The level of the activity's content, which the teacher time-out screen shows; the
        /// program has one level.
        /// </summary>
        public ContentLevel ContentLevel
        {
            get { return ContentLevel.Level1; }
        }

        /// <summary>
        /// True when a student, rather than a staff user or nobody, is logged in.
        /// </summary>
        public bool IsStudentMode
        {
            get { return _dependencies.AuthenticationInfo.IsStudentLoggedIn; }
        }

        public virtual bool IsTouchScreen
        {
            get { return Application.IsTouchScreen; }
        }

        public virtual bool IsPrintingEnabled
        {
            get { return _dependencies.SessionData.PrintingEnabled; }
        }

        #endregion

        #region Creating sprites and audio

        /// <summary>
        /// The activity waits for the download unless waitForDownload or loadImmediately is false.
        /// </summary>
        public IAudio InitializeAudio(string audioName, AudioType audioType = AudioType.L2, AudioRequirement requirement = AudioRequirement.Required, bool waitForDownload = true, bool loadImmediately = true)
        {
            return TrackDownload(Factory.AudioFactory.Create(MediaSet, audioName, audioType, requirement), waitForDownload && loadImmediately);
        }

        /// <summary>
        /// An audio of another media set than the activity's own.
        /// </summary>
        public IAudio InitializeAudio(IMediaSet mediaSet, string audioName, AudioType audioType = AudioType.L2, AudioRequirement requirement = AudioRequirement.Required, bool waitForDownload = true)
        {
            return TrackDownload(Factory.AudioFactory.Create(mediaSet, audioName, audioType, requirement), waitForDownload);
        }

        public IAudio InitializeSfx(string audioName)
        {
            return InitializeAudio(audioName, AudioType.Sfx);
        }

        /// <summary>
        /// The graphic starts hidden when visible or isVisible is false or startHidden or hide is
        /// true. gray marks a graphic the activity grays at times (MyKindOfArt's Venn regions, on a
        /// miss); it starts ungrayed all the same. A hidden one (isHidden) is created invisible until
        /// it is placed (its Location set) or shown; one not enabled takes no presses until the
        /// activity enables it.
        /// </summary>
        public IGraphic InitializeGraphic(string mediaName, ISprite parent = null, bool readable = false, bool waitForDownload = true, bool visible = true, bool startHidden = false, bool isVisible = true, bool gray = false, bool isHidden = false, bool enabled = true, bool hide = false)
        {
            var graphic = TrackDownload(Factory.GraphicFactory.Create(MediaSet, mediaName, parent, readable), waitForDownload);
            if (!visible || startHidden || !isVisible || hide)
            {
                graphic.Visible = false;
            }
            if (isHidden)
            {
                graphic.Visible = false;
                var sprite = graphic as Sprites.Sprite;
                if (sprite != null)
                {
                    sprite.HiddenUntilPlaced = true;
                }
            }
            if (!enabled)
            {
                graphic.Disable();
            }
            return graphic;
        }

        /// <summary>
        /// A graphic of another media set than the activity's own, such as one LoadMediaSet gave.
        /// </summary>
        public IGraphic InitializeGraphic(IMediaSet mediaSet, string mediaName, ISprite parent = null, bool readable = false, bool waitForDownload = true)
        {
            return TrackDownload(Factory.GraphicFactory.Create(mediaSet, mediaName, parent, readable), waitForDownload);
        }

        public IVideo InitializeVideo(string videoName, ISprite parent = null, bool waitForDownload = true)
        {
            return TrackDownload(Factory.VideoFactory.Create(AudioManager, MediaSet, videoName, parent), waitForDownload);
        }

        /// <summary>
        /// The animation starts hidden when visible is false or startHidden is true.
        /// </summary>
        public IAnimation InitializeAnimation(string mediaName, ISprite parent = null, bool waitForDownload = true, bool visible = true, bool startHidden = false)
        {
            var animation = TrackDownload(Factory.AnimationFactory.Create(MediaSet, mediaName, parent), waitForDownload);
            if (!visible || startHidden)
            {
                animation.Visible = false;
            }
            return animation;
        }

        /// <summary>
        /// A null highlight or depressed name gives a button with only the normal graphic.
        /// </summary>
        public IButtonSprite InitializeButtonSprite(string normalName, string highlightName = null, string depressedName = null, ISprite parent = null, bool waitForDownload = true)
        {
            return TrackDownload(Factory.ButtonFactory.Create(MediaSet, normalName, highlightName, depressedName, parent), waitForDownload);
        }

        /// <summary>
        /// A button of another media set than the activity's own.
        /// </summary>
        public IButtonSprite InitializeButtonSprite(IMediaSet mediaSet, string normalName, string highlightName = null, string depressedName = null, ISprite parent = null, bool waitForDownload = true)
        {
            return TrackDownload(Factory.ButtonFactory.Create(mediaSet, normalName, highlightName, depressedName, parent), waitForDownload);
        }

        public IText InitializeText(string text = "")
        {
            return Track(Factory.TextFactory.Create(text));
        }

        public IText InitializeText(string text, ISprite parent)
        {
            return Track(Factory.TextFactory.Create(text, parent));
        }

        public IText InitializeText(string text, double fontSize, ISprite parent = null)
        {
            var textSprite = InitializeText(text, parent);
            textSprite.FontSize = fontSize;
            return textSprite;
        }

        /// <summary>
        /// The colour is given as red, green and blue from 0 to 255; the default is black.
        /// </summary>
        public IText InitializeText(string text, double fontSize, bool wordWrap, ISprite parent = null, int red = 0, int green = 0, int blue = 0)
        {
            var textSprite = InitializeText(text, fontSize, parent);
            textSprite.WordWrap = wordWrap;
            textSprite.SetColor(red, green, blue);
            return textSprite;
        }

        /// <summary>
        /// Text in a box of the given size at the given location. Without a font size the text
        /// keeps its own; center centres the text in the box. With autoResize the text wraps at
        /// the width and the box is as high as its lines.
        /// </summary>
        public IText InitializeText(string text, double width, double height, Point location, ISprite parent = null, double? fontSize = null, int red = 0, int green = 0, int blue = 0, bool center = false, bool autoResize = false)
        {
            var textSprite = InitializeText(text, parent);
            textSprite.Width = width;
            textSprite.Height = autoResize ? 0 : height;
            textSprite.WordWrap |= autoResize;
            textSprite.Location = location;
            if (fontSize.HasValue)
            {
                textSprite.FontSize = fontSize.Value;
            }
            textSprite.SetColor(red, green, blue);
            if (center)
            {
                textSprite.TextAlignment = TextAlignment.Center;
            }
            return textSprite;
        }

        public IRectangleSprite InitializeRectangleSprite(ISprite parent = null)
        {
            return Track(Factory.RectangleFactory.Create(parent));
        }

        public IRectangleSprite InitializeRectangleSprite(Rect rect, ISprite parent = null)
        {
            return Track(Factory.RectangleFactory.Create(rect, parent));
        }

        public IDrawableRectangle InitializeDrawableRectangle(int width, int height, ISprite parent = null)
        {
            var drawableRectangle = Track(Factory.RectangleFactory.CreateDrawable(parent));
            drawableRectangle.Width = width;
            drawableRectangle.Height = height;
            drawableRectangle.PrepareForDrawing(width, height);
            return drawableRectangle;
        }

        /// <summary>
        /// A graphic that can be drawn on. With addToList it is disposed with the activity's other
        /// sprites; otherwise its caller disposes it.
        /// </summary>
        public IDrawableGraphic InitializeDrawableGraphic(string mediaName, ISprite parent = null, bool addToList = false, bool waitForDownload = true)
        {
            var graphic = Factory.GraphicFactory.CreateDrawable(MediaSet, mediaName, false, Point.Origin, parent);
            if (addToList)
            {
                Track(graphic);
            }
            if (waitForDownload)
            {
                StateManager.WaitFor(graphic.Download());
            }
            return graphic;
        }

        /// <summary>
        /// Booster, the guide character that walks in, points and speaks.
        /// </summary>
        public IBooster InitializeBooster(bool waitForDownload = true)
        {
            var booster = Track(Factory.BoosterFactory.Create(_dependencies.MediaSetFactory, StateManager, RandomFactory, AudioManager, Factory, MediaElementLoaderFactory));
            if (waitForDownload)
            {
                StateManager.WaitFor(new DownloadBoosterWaitEvent(booster));
            }
            return booster;
        }

        public IPointer InitializePointer(string mediaName, ISprite parent = null, bool waitForDownload = true)
        {
            return TrackDownload(Factory.GraphicFactory.CreatePointer(MediaSet, mediaName, parent), waitForDownload);
        }

        /// <summary>
        /// The counter waits for its own number graphics when waitForDownload is set.
        /// </summary>
        public IGraphicalCounter InitializeGraphicalCounter(string mediaName, Point location, int number, int digitOffset, int minimumNumberOfDigits, bool visibility = true, bool waitForDownload = true)
        {
            return Factory.GraphicFactory.CreateGraphicalCounter(MediaSet, mediaName, location, number, digitOffset, minimumNumberOfDigits, visibility, waitForDownload);
        }

        /// <summary>
        /// Without spacebar graphics the keyboard has no spacebar.
        /// </summary>
        public IKeyboardSprite InitializeKeyboard(string background, string keyButtonNormal, string keyButtonHighlight, string keyButtonDepressed, string spacebarNormal = null, string spacebarHighlight = null, string spacebarDepressed = null, bool readable = false)
        {
            if (spacebarNormal == null)
            {
                return Track(Factory.KeyboardFactory.Create(MediaSet, background, keyButtonNormal, keyButtonHighlight, keyButtonDepressed, null, readable));
            }
            return Track(Factory.KeyboardFactory.Create(MediaSet, background, keyButtonNormal, keyButtonHighlight, keyButtonDepressed, spacebarNormal, spacebarHighlight, spacebarDepressed, null, readable));
        }

        public ITextInput InitializeTextInput(ISprite parent = null)
        {
            return Track(Factory.TextInputFactory.Create(parent));
        }

        public ITextArea InitializeTextArea()
        {
            return Track(Factory.TextAreaFactory.Create());
        }

        public IMicVisualizer InitializeMicVisualizer(IGraphic visualizationGraphic, IMediaSet mediaSet, string visualizationGraphicMediaName, VisualizationType visualizationType = VisualizationType.Bar)
        {
            return Track(Factory.MicVisualizerFactory.Create(visualizationGraphic, mediaSet, visualizationGraphicMediaName, visualizationType));
        }

        public IParticleSystem InitializeParticleSystem(string mediaName, ISprite parent = null)
        {
            return Track(Factory.ParticleSystemFactory.Create(mediaName, parent));
        }

        public IScene InitializeScene(string mediaName)
        {
            return TrackDownload(Factory.SceneFactory.Create(MediaSet, mediaName), true);
        }

        /// <summary>
        /// The timer is created stopped; repeats makes it fire every interval rather than once.
        /// </summary>
        /// <summary>
        /// The timer is started at once when shouldStartTimer is true.
        /// </summary>
        public IActivityTimer InitializeActivityTimer(int intervalMs, ActivityTimerEventHandler handler, bool repeats = true, bool shouldStartTimer = false)
        {
            var timer = Track(Factory.ActivityTimerFactory.Create(intervalMs, handler, repeats));
            if (shouldStartTimer)
            {
                timer.Start();
            }
            return timer;
        }

        /// <summary>
        /// The audios play one after another when the sequence is played.
        /// </summary>
        public AudioSequence InitializeAudioSequence(params IAudio[] audios)
        {
            return new AudioSequence(audios);
        }

        /// <summary>
        /// A sequence of the one named audio.
        /// </summary>
        public AudioSequence InitializeAudioSequence(string audioName, AudioType audioType = AudioType.L2, bool waitForDownload = true)
        {
            return InitializeAudioSequence(InitializeAudio(audioName, audioType, AudioRequirement.Required, waitForDownload));
        }

        /// <summary>
        /// Keeps what was created so Dispose can release it.
        /// </summary>
        private T Track<T>(T created) where T : class
        {
            var disposable = created as IDisposable;
            if (disposable != null)
            {
                _created.Add(disposable);
            }
            return created;
        }

        /// <summary>
        /// Keeps what was created and, when asked, holds the next interaction until its media has
        /// downloaded.
        /// </summary>
        private T TrackDownload<T>(T created, bool waitForDownload) where T : class, IDownloadable
        {
            Track(created);
            if (waitForDownload)
            {
                StateManager.WaitFor(created.Download());
            }
            return created;
        }

        #endregion

        #region Media sets

        /// <summary>
        /// Adds the records of another media set, for this activity's dataset, to MediaSet. The
        /// returned event finishes once they are in.
        /// </summary>
        public WaitEvent AddMediaFromAnotherMediaSet(string mediaSetName, bool lookupActivityType = true)
        {
            return new TaskWaitEvent<IMediaSet>(AddRecordsFromMediaSet(mediaSetName, lookupActivityType));
        }

        /// <summary>
        /// Looks a media set up without adding it to MediaSet; its Value is the set once the event
        /// has finished.
        /// </summary>
        public TaskWaitEvent<IMediaSet> LoadMediaSet(string mediaSetName, int dataSet = 1, bool lookupActivityType = true)
        {
            return new TaskWaitEvent<IMediaSet>(_dependencies.MediaSetFactory.LookupMedia(mediaSetName, dataSet, lookupActivityType));
        }

        private Task<IMediaSet> AddRecordsFromMediaSet(string mediaSetName, bool lookupActivityType)
        {
            return _dependencies.MediaSetFactory.LookupMedia(mediaSetName, DataSet, lookupActivityType).ContinueWith(task =>
            {
                MediaSet.AddMediaRecords(task.Result.GetMediaRecords());
                return task.Result;
            });
        }

        #endregion

        #region Waiting

        /// <summary>
        /// A wait of the given length for StateManager.WaitFor (a second when none is given, the
        /// delay most callers ask for). An interruptible delay also ends when the wait is
        /// interrupted.
        /// </summary>
        public TimerWaitEvent Delay(int milliseconds = 1000, bool interruptible = true)
        {
            return new TimerWaitEvent(Factory.ActivityTimerFactory, milliseconds, interruptible);
        }

        /// <summary>
        /// Plays the audios one after another and holds the next interaction until they end.
        /// </summary>
        public void WaitForAudio(params IAudio[] audios)
        {
            WaitForAudio(InitializeAudioSequence(audios));
        }

        public void WaitForAudio(AudioSequence audioSequence)
        {
            StateManager.WaitFor(AudioManager.Play(audioSequence));
        }

        /// <summary>
        /// Plays the audios kept under the given keys.
        /// </summary>
        public void WaitForAudio(IAudioAssetManager audioAssetManager, params string[] keys)
        {
            WaitForAudio(keys.Select(key => audioAssetManager[key]).ToArray());
        }

        /// <summary>
        /// Like WaitForAudio, and the audios become the last instruction that Listen replays.
        /// </summary>
        public void WaitForInstruction(params IAudio[] audios)
        {
            WaitForInstruction(InitializeAudioSequence(audios));
        }

        public void WaitForInstruction(AudioSequence audioSequence)
        {
            StateManager.WaitFor(AudioManager.PlayInstruction(audioSequence));
        }

        public void WaitForInstruction(IAudioAssetManager audioAssetManager, params string[] keys)
        {
            WaitForInstruction(keys.Select(key => audioAssetManager[key]).ToArray());
        }

        #endregion

        #region User input

        /// <summary>
        /// Turns user input on, starts the time-out manager with the given interval and shows the
        /// nav bar.
        /// </summary>
        public virtual void EnableUserInput(int timeOutIntervalMs = TimeOutManagerConstants.DEFAULT_TIMEOUT_INTERVAL_MS, bool showNavBarMinimized = false)
        {
            UserInput.Enable();
            TimeOutManager.Start(timeOutIntervalMs);
            NavBar.LegacyShow(showNavBarMinimized);
        }

        /// <summary>
        /// Turns user input off and stops the time-out manager; the nav bar is hidden unless told
        /// otherwise.
        /// </summary>
        public virtual void DisableUserInput(bool hideNavBar = true)
        {
            UserInput.Disable();
            TimeOutManager.Stop();
            if (hideNavBar)
            {
                NavBar.LegacyHide();
            }
        }

        #endregion

        #region Ending

        /// <summary>
        /// Ends the activity normally; the orchestrator chooses what comes next.
        /// </summary>
        public virtual void LetsGo()
        {
            LetsGo((SkipType?)null);
        }

        /// <summary>
        /// Ends the activity; skippedType tells how it was skipped, or is null for a normal end. A
        /// normal end with rewards to display shows the reward screen first (its states run as
        /// state -9999); the next LetsGo, its Let's Go, ends the activity.
        /// </summary>
        public virtual void LetsGo(SkipType? skippedType)
        {
            if (skippedType == null && RewardManager.NeedToDisplayRewards && !RewardManager.RewardScreenIsShowing)
            {
                RewardManager.ShowRewardScreen();
                return;
            }

            End(new ActivityEndedEventArgs
            {
                DataSet = DataSet,
                ActivitySpecific = ActivitySpecific,
                SkippedType = skippedType,
                NonSequencedActivity = _nonSequencedActivity
            });
        }

        /// <summary>
        /// Ends the activity and asks for the given activity and dataset to come next.
        /// </summary>
        public void LetsGo(string activity, int dataSet = 0, Dictionary<string, string> activitySpecific = null, Guid? reviewableActivityNode = null)
        {
            End(new ActivityEndedEventArgs
            {
                Activity = activity,
                DataSet = dataSet,
                ActivitySpecific = activitySpecific,
                ReviewableActivityNode = reviewableActivityNode,
                NonSequencedActivity = _nonSequencedActivity
            });
        }

        private void End(ActivityEndedEventArgs activityEndedEventArgs)
        {
            if (_ended)
            {
                return;
            }

            _ended = true;
            FinalActivityActions();
            Ended.RaiseEvent(this, activityEndedEventArgs);
        }

        /// <summary>
        /// Runs just before the activity ends, to store scores and recordings.
        /// </summary>
        protected virtual void FinalActivityActions()
        {
        }

        #endregion

        #region Scores and saved data

        public void SetPercentageScoresData(Dictionary<string, ActivityPercentageData> percentageScores)
        {
            _dependencies.SequenceDataProvider.PercentageScores = percentageScores;
        }

        /// <summary>
        /// Each entry holds the number correct and then the number possible.
        /// </summary>
        public void SetPercentageScoresData(Dictionary<string, short[]> percentageScores)
        {
            SetPercentageScoresData(percentageScores.ToDictionary(
                score => score.Key,
                score => new ActivityPercentageData { NumCorrect = score.Value[0], NumPossible = score.Value[1] }));
        }

        public void SetMasteryScoresData(Dictionary<string, bool> masteryScores)
        {
            _dependencies.SequenceDataProvider.MasteryScores = masteryScores;
        }

        public void SetMasteryScoresData(Dictionary<string, ActivityMasteryData> masteryScores)
        {
            _dependencies.SequenceDataProvider.MasteryScoresWithResponseData = masteryScores;
        }

        /// <summary>
        /// Saved with the completed activity.
        /// </summary>
        public void SetSavedData(Dictionary<string, string> savedData)
        {
            _dependencies.SequenceDataProvider.SavedData = savedData;
        }

        /// <summary>
        /// Saves partial progress now, while the activity runs.
        /// </summary>
        public void SendActivityProgressInformation(Dictionary<string, string> progress)
        {
            OnSaveActivityProgress.RaiseEvent(this, new SaveActivityProgressEventArgs { SavedData = progress });
        }

        /// <summary>
        /// Queues the student's recordings for upload.
        /// </summary>
        public void StoreRecordings(params RecordingInfo[] recordings)
        {
            _dependencies.RecordingsUploader.QueueRecording(recordings);
        }

        /// <summary>
        /// The keys of the activity specific values; none when there are none.
        /// </summary>
        public IEnumerable<string> GetActivitySpecificKeys()
        {
            return ActivitySpecific != null ? ActivitySpecific.Keys : Enumerable.Empty<string>();
        }

        /// <summary>
        /// A random integer below max.
        /// </summary>
        public int Random(int max)
        {
            return RandomFactory.Next(max);
        }

        /// <summary>
        /// A random integer from min up to max (max not included).
        /// </summary>
        public int Random(int min, int max)
        {
            return RandomFactory.Next(min, max);
        }

        /// <summary>
        /// The activity specific value under the key, or the default when there is none.
        /// </summary>
        public string GetActivitySpecific(string key, string defaultValue = null)
        {
            string value;
            if (ActivitySpecific != null && ActivitySpecific.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        #endregion

        #region States

        [State((int)RewardScreenStates.StartScreen)]
        public void RewardScreenState()
        {
            RewardManager.RewardScreenState();
        }

        /// <summary>
        /// The student chose a museum exhibit: the activity ends, and the orchestrator starts the
        /// reward visit when it is time for one.
        /// </summary>
        [State((int)RewardScreenStates.MuseumExhibitSelected)]
        public void MuseumExhibitSelectedState()
        {
            if (StateManager.Interaction == FirstInteraction)
            {
                LetsGo();
            }
        }

        #endregion

        #region Hooks

        /// <summary>
        /// Runs after construction, before the first state.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Loads every media record of MediaSet ahead of use. Activities remove records they will
        /// not need before calling this.
        /// </summary>
        protected virtual void DownloadMedia()
        {
            foreach (var mediaRecord in MediaSet.GetMediaRecords().ToList())
            {
                MediaElementLoaderFactory.Create(mediaRecord).Load();
            }
        }

        public virtual void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
        }

        public virtual void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
        }

        public virtual void OnLetsGoButton()
        {
            LetsGo();
        }

        public virtual void OnMoveOnButton()
        {
        }

        public virtual void OnPlayAgainButton()
        {
        }

        public virtual void OnListenButton()
        {
            AudioManager.ReplayLastInstruction();
        }

        public virtual void OnPrinterButton()
        {
            _dependencies.PrintManager.GenerateAndPrint(this);
        }

        /// <summary>
        /// The first time-outs replay the last instruction; from the third on the teacher time-out
        /// screen covers the activity, which pauses what it needs to itself (LetterShapesAndSounds
        /// its timers) until the screen is pressed away.
        /// </summary>
        public virtual void TimedOut(int timedOutTimes)
        {
            if (timedOutTimes < TimeOutsBeforeTeacherScreen)
            {
                AudioManager.ReplayLastInstructionTimeOut();
            }
            else
            {
                TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel);
            }
        }

        /// <summary>
        /// The teacher time-out screen was closed.
        /// </summary>
        public virtual void TimedIn()
        {
            AudioManager.ReplayLastInstructionTimeOut();
        }

        public virtual void PressBegan(Point pressPoint, ISprite sprite)
        {
        }

        public virtual void PressMoved(Point pressPoint, ISprite sprite)
        {
        }

        public virtual void PressEnded(Point pressPoint, ISprite sprite)
        {
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// A press that carries a skip type skips the activity; a plain press is the Let's Go
        /// button.
        /// </summary>
        private void NavBar_LetsGoButtonPressed(object sender, LetsGoButtonPressedEventArgs e)
        {
            if (e.SkippedType.HasValue)
            {
                LetsGo(e.SkippedType);
            }
            else
            {
                OnLetsGoButton();
            }
        }

        private void NavBar_MoveOnButtonPressed(object sender, EventArgs e)
        {
            OnMoveOnButton();
        }

        private void NavBar_PlayAgainButtonPressed(object sender, EventArgs e)
        {
            OnPlayAgainButton();
        }

        private void NavBar_ListenButtonPressed(object sender, EventArgs e)
        {
            OnListenButton();
        }

        private void NavBar_PrinterButtonPressed(object sender, EventArgs e)
        {
            OnPrinterButton();
        }

        private void NavBar_PauseButtonPressed(object sender, EventArgs e)
        {
            PauseManager.Pause();
            PauseScreen.Show(PauseScreenMode.Activity);
        }

        private void TimeOutManager_TimedOut(object sender, TimedOutEventArgs e)
        {
            TimedOut(e.Times);
        }

        private void TimeOutManager_TimeOutScreenClicked(object sender, EventArgs e)
        {
            TimedIn();
        }

        private void InputManager_PressBegan(object sender, PressEventArgs e)
        {
            PressBegan(e.Point, e.SpritesUnderPoint.TopSprite);
        }

        private void InputManager_PressMoved(object sender, PressEventArgs e)
        {
            PressMoved(e.Point, e.SpritesUnderPoint.TopSprite);
        }

        private void InputManager_PressEnded(object sender, PressEventArgs e)
        {
            PressEnded(e.Point, e.SpritesUnderPoint.TopSprite);
        }

        #endregion

        #region IDisposable

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops listening to the shared managers and bars, releases what the Initialize* helpers
        /// created, the activity's media set and its recording manager, and ends its run on the
        /// state manager.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            AudioManager.AudioStarted -= AudioManager_AudioStarted;
            AudioManager.AudioStopped -= AudioManager_AudioStopped;
            NavBar.LetsGoButtonPressed -= NavBar_LetsGoButtonPressed;
            NavBar.MoveOnButtonPressed -= NavBar_MoveOnButtonPressed;
            NavBar.PlayAgainButtonPressed -= NavBar_PlayAgainButtonPressed;
            NavBar.ListenButtonPressed -= NavBar_ListenButtonPressed;
            NavBar.PrinterButtonPressed -= NavBar_PrinterButtonPressed;
            NavBar.PauseButtonPressed -= NavBar_PauseButtonPressed;
            UtilBar.LetsGoButtonPressed -= NavBar_LetsGoButtonPressed;
            TimeOutManager.TimedOut -= TimeOutManager_TimedOut;
            TimeOutManager.TimeOutScreenClicked -= TimeOutManager_TimeOutScreenClicked;
            InputManager.PressBegan -= InputManager_PressBegan;
            InputManager.PressMoved -= InputManager_PressMoved;
            InputManager.PressEnded -= InputManager_PressEnded;

            foreach (var created in _created)
            {
                // A sprite disposed with its parent, or by the activity itself, is skipped.
                var sprite = created as ISprite;
                if (sprite == null || !sprite.IsDisposed)
                {
                    created.Dispose();
                }
            }
            _created.Clear();

            _dependencies.MediaSet.Dispose();
            RecordingManager.Dispose();
            // The time-out period and the reward screen end with the activity.
            TimeOutManager.Stop();
            RewardManager.Dispose();

            // Ends this activity's run on the shared state manager, which then waits for the next
            // activity's Start.
            StateManager.Dispose();
        }

        #endregion
    }
}
