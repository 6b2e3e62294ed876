/*
 * Runs a multi-step reward presentation that an external state manager drives by calling
 * RewardScreenState, which reads the current interaction number and does one step. The steps load
 * the media, play a one-time tutorial video, and lay out the booster bits of the current award
 * set. The bits then appear one at a time and are collected by the student, or by force after 3
 * seconds without a collection, while a meter animates toward the student's museum-visit progress.
 * Afterwards the screen moves to the next queued award set or to the museum prompt and menu.
 * DoRewardPresentation must supply the award sets before the award steps run, because those steps
 * read _currentAwardSet and _awardSets throughout.
 */
using System;
using Assets.Source.Framework.RewardScreen;
using SelvoVel.Framework;
using Lanvania.Automation;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Enum;

namespace SelvoVel
{
    public partial class RewardScreen : IDisposable, IRewardScreen, ISpritesUsed
    {
        /// <summary>
        /// SendRewardScreenAnalytics uses these names, through ToString, as the analytics action
        /// strings.
        /// </summary>
        private enum RewardScreenEventAction
        {
            EarnedRewardVisit,
            DidStudentChooseRewards,
        }

        /// <summary>
        /// Set to true by the MuseumMenu step and by ShowMuseumMenu; nothing here sets it back to
        /// false.
        /// </summary>
        public bool RewardsPresented { get; private set; }
        public IGraphic MuseumButton { get; set; }

        /// <summary>
        /// LayoutRewards uses the padding as grid spacing, and YPadding also as the gap between
        /// rows in the two-row layout.
        /// </summary>
        private readonly int XPadding = 5;
        private readonly int YPadding = 20;

        private int _runningNewCount;
        /// <summary>
        /// Every analytics event sent by SendRewardScreenAnalytics uses this category.
        /// </summary>
        private string _rewardScreenEventCategory = "RewardScreen";
        private IAudioFactory _audioFactory;

        /// <summary>
        /// Created only when the tutorial is unfinished and rewards are active for the user. It is
        /// disposed and nulled in SetupAwardScreen, so its null check decides whether the tutorial
        /// plays.
        /// </summary>
        private IVideo _tutorialVideo;

        private IGraphic _background;
        private IGraphic _meter;
        private IGraphic _meterFill;
        private IGraphic _meterFillLeftCap;
        private IGraphic _meterFillRightCap;
        private IGraphic _museumButton;
        private IGraphic _booster;
        private IGraphic _boosterBitPanel;
        private IGraphic _museumIcon;
        /// <summary>
        /// Exists only for users whose rewards are not active; SetupGraphics skips it when null.
        /// </summary>
        private IGraphic _antiMuseumButton;
        private IText _boosterBitValueText;
        private IText _activityName;
        private IText _goodWorkOn;
        private IRectangleSprite _boosterBitContainer;

        /// <summary>
        /// The set being shown now; _awardSets holds the sets still waiting, and ConcludeRewards
        /// takes them from the front of that list.
        /// </summary>
        private BoosterBitAwardSet _currentAwardSet;
        private List<BoosterBitAwardSet> _awardSets;

        /// <summary>
        /// The BoosterBitAppeared event advances this index, not the AppearBooster step, which
        /// repeats until the index reaches the bit count.
        /// </summary>
        private int _boosterBitsAppearedIndex;
        /// <summary>
        /// Counted up by each Collected event and reset to 0 for every award set in
        /// SetupAwardScreen.
        /// </summary>
        private int _boosterBitsCollected;
        private int _boosterBitCount { get { return _currentAwardSet.BoosterBits.Count; } }
        /// <summary>
        /// Uses &gt;= so any extra Collected events still count as complete; an award set with zero
        /// bits counts as complete at once.
        /// </summary>
        private bool _allBitsCollected { get { return _boosterBitsCollected >= _boosterBitCount; } }

        private IAudio _letsLookAtYourBoosterBits;
        private IAudio _youEarnedTeacherBits;
        private IAudio _teacherAwardSFX;
        private IAudio _noMuseumTrip;
        private IAudio _earnedMuseumTrip;
        private IAudio _clickHereToVisitMuseum;
        private IAudio _clickLetsGo;
        private IAudio _collectYourBoosterBits;
        private IAudio _boosterBitCollection;
        private IAudio _boosterBitPurpleCollection;
        private IAudio _boosterBitForceCollection;
        private IAudio _boosterBitAppearance;

        private ValneRex.Framework.IAnalytics _analytics;
        private IAudioManager _audioManager;
        private ILayoutManager _layoutManager;
        private INavBar _navBar;
        private ILogger _logger;
        private IStateManager _stateManager;
        private IMediaSet _mediaSet;

        private readonly IGraphicFactory _graphicFactory;
        private readonly IVideoFactory _videoFactory;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly ITextFactory _textFactory;
        private readonly IActivityTimerFactory _timerFactory;

        private IActivityTimer _museumButtonScaleTimer;
        private IActivityTimer _updateMeterTimer;
        private IActivityTimer _forceCollectionTimer;
        private MuseumMenu _museumMenu;
        /// <summary>
        /// The pixel width the fill is animating toward; UpdateMeterFill steps _meterFill.Width up
        /// to it.
        /// </summary>
        private int _meterFillTarget;
        /// <summary>
        /// While true, BoosterBitCollected plays no per-bit sound, so only the single
        /// forced-collection sound is heard; it is cleared for each award set.
        /// </summary>
        private bool _forcedCollection;
        /// <summary>
        /// Lets TransitionToMuseum tell whether _background was ever created, since ShowMuseumMenu
        /// can jump there without the Begin step having run.
        /// </summary>
        private bool _initialized;


        private IRewardInterceptor _rewardInterceptor;
        private global::IStudentData _studentData;
        private ITimeOutManager _timeOutManager;
        /// <summary>
        /// Kept across award sets, so the teacher-bits explanation plays only once per instance; it
        /// also decides whether the teacher SFX is waited on in full.
        /// </summary>
        private bool _teacherAwardExplained;

        public RewardScreen(IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory,
            IAudioFactory audioFactory, IVideoFactory videoFactory, ITextFactory textFactory, IActivityTimerFactory timerFactory, IAudioManager audioManager,
            ILayoutManager layoutManager, ValneRex.Framework.IAnalytics analytics, global::IStudentData studentData, IRewardInterceptor rewardInterceptor,
            INavBar navBar, ILogger logger, IStateManager stateManager, IMediaSetFactory mediaSetFactory, ITimeOutManager timeOutManager, MuseumMenu menu)
        {
            // The lookup is asynchronous, and SetMediaSet runs on the completing thread. _mediaSet
            // stays null until then, and InitializeGraphics and InitializeAudio pass it to every
            // factory call.
            mediaSetFactory.LookupMedia("RewardScreen").ContinueWith(x => SetMediaSet(x.Result), TaskContinuationOptions.ExecuteSynchronously);

            _graphicFactory = graphicFactory;
            _rectangleFactory = rectangleFactory;
            _audioFactory = audioFactory;
            _videoFactory = videoFactory;
            _textFactory = textFactory;
            _timerFactory = timerFactory;
            _audioManager = audioManager;
            _layoutManager = layoutManager;
            _navBar = navBar;
            _logger = logger;
            _analytics = analytics;
            _studentData = studentData;
            _rewardInterceptor = rewardInterceptor;
            _stateManager = stateManager;
            _timeOutManager = timeOutManager;

            _museumMenu = menu;
            // Subscribed once here, so one analytics report is sent on every Let's Go press.
            _navBar.LetsGoButtonPressed += SendRewardScreenAnalytics;
            _museumMenu.SelectionMade += MuseumExhibitSelected;
        }

        private void SetMediaSet(IMediaSet mediaSet)
        {
            _mediaSet = mediaSet;
        }
        
        
        



        /// <summary>
        /// Performs one step per call, chosen by _stateManager.Interaction. A step can hold the
        /// sequence with WaitFor, run again with RepeatInteraction, or jump with GoToInteraction; a
        /// step that does none of these leaves the next interaction to the state manager.
        /// </summary>
        public void RewardScreenState()
        {
            int interaction = _stateManager.Interaction;

            switch (interaction)
            {
                case int i when (i == (int)RewardScreenInteractions.Begin):
                    Initialize();
                    break;
                case int i when (i == (int)RewardScreenInteractions.SetupGraphicsAndAudio):
                    SetupGraphics();
                    SetupAudio();
                    break;
                case int i when (i == (int)RewardScreenInteractions.StartRewardScreenPresentation):
                    _logger.Debug("Starting Reward Presentation");
                    ClaimTheNavBar();
                    _logger.Debug("Interrupting all audio");
                    _audioManager.InterruptAllAudio();

                    _background.Visible = true;

                    // After the video starts, the flag is saved, so InitializeGraphics creates no
                    // tutorial video on later runs.
                    if (_tutorialVideo != null)
                    {
                        _tutorialVideo.Location = Point.Origin;
                        _stateManager.WaitFor(_tutorialVideo.Play());
                        _studentData.RewardSystemTutorialFinished = true;
                        _studentData.SaveChanges();
                    }

                    break;
                case int i when (i == (int)RewardScreenInteractions.SetupAwardScreen):
                    // clean up any assets we created for the tutorial
                    if (_tutorialVideo != null)
                    {
                        // The video is moved off-screen, disposed and nulled, so later passes
                        // through this step skip this block.
                        _tutorialVideo.Location = new Point(-1000, -1000);
                        _tutorialVideo.Dispose();
                        _tutorialVideo = null;
                    }
                    
                    // layout rewards 
                    SetBoosterBitTextReadout();
                    LayoutRewards();

                    if (_currentAwardSet.IsTeacherAwarded)
                    {
                        if (_activityName != null)
                        {
                            _activityName.Dispose();
                        }

                        _goodWorkOn.Visible = true;

                        // The previous activity label was disposed just above, so only one label
                        // exists when teacher sets follow each other.
                        _activityName = _textFactory.Create(_currentAwardSet.ActivityName + "!", _background);

                        _activityName.FontSize = 37;
                        _activityName.FitTextToWidth(750);
                        _activityName.TextAlignment = TextAlignment.Left;
                        _activityName.CenterRegPoint(false);

                        _activityName.Location = new Point(400, 95);
                        _activityName.SetLayer(SpriteConstants.UILayer);

                        // The first teacher award waits for the whole SFX, because the explanation
                        // audio follows in the next step. Later teacher awards play the SFX and
                        // wait a fixed 500 ms.
                        if (_teacherAwardExplained == false)
                        {
                            _stateManager.WaitFor(_audioManager.Play(_teacherAwardSFX));
                        }
                        else
                        {
                            _audioManager.Play(_teacherAwardSFX);
                            _stateManager.WaitFor(new TimerWaitEvent(_timerFactory, 500));
                        }

                    }
                    else
                    {
                        _goodWorkOn.Visible = false;

                        _stateManager.WaitFor(_audioManager.Play(_letsLookAtYourBoosterBits));

                    }
                    // The counters are reset after LayoutRewards has hooked the events of the new
                    // bits, so this set starts from zero appeared and zero collected.
                    _boosterBitsAppearedIndex = 0;
                    _boosterBitsCollected = 0;
                    _forcedCollection = false;

                    break;
                case int i when (i == (int)RewardScreenInteractions.YouEarnedTeacherBitsAudio):
                    // Plays only for a teacher-awarded set and only the first time; the flag is
                    // set before playback, so a repeat of this step cannot replay it.
                    if (_currentAwardSet.IsTeacherAwarded && _teacherAwardExplained == false)
                    {
                        _teacherAwardExplained = true;
                        _stateManager.WaitFor(_audioManager.Play(_youEarnedTeacherBits));
                    }

                    break;
                case int i when (i == (int)RewardScreenInteractions.AppearBooster):
                    // With 3 bits, repeated runs call Appear on bit 0 while it is hidden. Its
                    // Appeared event moves the index to 1, then the same happens for bits 1 and 2.
                    // Once the index reaches 3, collection starts and every bit flashes.
                    if (_boosterBitsAppearedIndex >= _boosterBitCount)
                    {
                        CollectBoosterBits();

                        foreach (var boosterBit in _currentAwardSet.BoosterBits)
                        {
                            boosterBit.Flash();
                        }
                    }
                    else
                    {
                        if (_currentAwardSet.BoosterBits[_boosterBitsAppearedIndex].Sprite.ElementVisible == false)
                        {
                            _logger.Debug("Adding BoosterBit");
                            _currentAwardSet.BoosterBits[_boosterBitsAppearedIndex].Appear();
                        }

                        _stateManager.RepeatInteraction();
                    }

                    break;
                case int i when (i == (int)RewardScreenInteractions.CollectYourBoosterBitsAudio):
                    _stateManager.WaitFor(_audioManager.Play(_collectYourBoosterBits));
                    break;
                case int i when (i == (int)RewardScreenInteractions.EnableInput):
                    // Input is enabled and a 3-second force-collection timer starts; each
                    // collection restarts that timer.
                    UserInput.Enable();

                    StartForceCollectionTimer();

                    break;
                case int i when (i == (int)RewardScreenInteractions.CollectRewardCoin):
                    _logger.Debug("Collect Reward Coin");
                    // BoosterBitCollected jumps here after every collection. Only the last
                    // collection moves on to the settling wait; earlier ones stop here until the
                    // next Collected event.
                    if (_allBitsCollected)
                    {
                        _stateManager.GoToInteraction((int)RewardScreenInteractions.WaitUntilRewardAssetsComeToRest);
                    }
                    break;
                case int i when (i == (int)RewardScreenInteractions.WaitUntilRewardAssetsComeToRest):
                    _stateManager.WaitFor(new TimerWaitEvent(_timerFactory, 750));
                    break;
                case int i when (i == (int)RewardScreenInteractions.CheckToSeeIfThereAreMoreAwards):
                    // Always goes to ConcludeRewards, which is where the remaining sets are
                    // checked.
                    _stateManager.GoToInteraction((int)RewardScreenInteractions.ConcludeRewards);
                    break;
                case int i when (i == (int)RewardScreenInteractions.ForceCollectRemainingBoosterBits):
                    // Entered when the force-collection timer fires. The flag silences per-bit
                    // sounds, the timer is dropped, and Collect is called on every bit while the
                    // forced-collection sound plays.
                    _forcedCollection = true;
                    _logger.Debug("Collect all coins");
                    if (_forceCollectionTimer != null)
                    {
                        _forceCollectionTimer.Dispose();
                    }
                    _stateManager.WaitFor(_audioManager.Play(_boosterBitForceCollection));

                    foreach (var boosterBit in _currentAwardSet.BoosterBits)
                    {
                        boosterBit.Collect();
                    }

                    break;
                case int i when (i == (int)RewardScreenInteractions.ValidateAllBitsCollected):
                    // Repeats until the Collected events from the forced collection have counted
                    // every bit.
                    if (_allBitsCollected)
                    {
                        _stateManager.GoToInteraction((int)RewardScreenInteractions.ConcludeRewards);
                    }
                    else
                    {
                        _stateManager.RepeatInteraction();
                    }
                    break;
                case int i when (i == (int)RewardScreenInteractions.ConcludeRewards):
                    // With [A, B] left, the bits of the current set are disposed, A becomes
                    // current, [B] remains, and the sequence returns to SetupAwardScreen. With
                    // nothing left, it goes to the museum step.
                    if (_awardSets.Count > 0)
                    {
                        Dispose(_currentAwardSet);

                        _currentAwardSet = _awardSets[0];
                        _awardSets.RemoveAt(0);

                        _stateManager.GoToInteraction((int)RewardScreenInteractions.SetupAwardScreen);
                    }
                    else
                    {
                        _stateManager.GoToInteraction((int)RewardScreenInteractions.MuseumMenu);
                    }
                    break;
                case int i when (i == (int)RewardScreenInteractions.MuseumMenu):
                    _goodWorkOn.Visible = false;

                    if (_activityName != null)
                        _activityName.Visible = false;

                    // The teacher award is recorded and saved once, after every award set has been
                    // shown.
                    _studentData.TeacherBitsAwarded();
                    _studentData.SaveChanges();

                    RewardsPresented = true;

                    // The museum button and its audio appear only when a visit was earned and
                    // rewards are active for this user.
                    if (_studentData.EarnedRewardVisit && _rewardInterceptor.RewardsActiveForThisUser())
                    {
                        EnableMuseumButton();
                        _stateManager.WaitFor(_audioManager.Play(_earnedMuseumTrip));
                    }

                    break;
                case int i when (i == (int)RewardScreenInteractions.ClickLetsGoAudio):
                    // Let's Go is disabled while the instruction plays. The handlers hooked in
                    // SetupAudio flash the museum button and the Let's Go button as each clip
                    // starts.
                    _navBar.EnableButton(NavBarButton.LetsGo, false);

                    AudioSequence sequence;
                    if (_studentData.EarnedRewardVisit && _rewardInterceptor.RewardsActiveForThisUser())
                    {
                        sequence = new AudioSequence(_clickHereToVisitMuseum, _clickLetsGo);
                    }
                    else
                    {
                        sequence = new AudioSequence(_clickLetsGo);

                    }
                    _stateManager.WaitFor(_audioManager.PlayInstruction(sequence));
                    break;
                case int i when (i == (int)RewardScreenInteractions.StartTimeout) :
                // Starts a 15000 ms time-out for the waiting screen.
                _timeOutManager.Start(15000);
                break;
                
                case int i when (i == (int)RewardScreenInteractions.TransitionToMuseum):
                    // Reached from the museum button press or from ShowMuseumMenu. It disables
                    // input, hides the background only if it was created, disposes this screen's
                    // assets, and then prepares the museum menu.
                    UserInput.Disable();
                    if (_initialized)
                    {
                        _background.Visible = false;
                    }

                    Dispose();
                    _museumMenu.InitializeAudio();
                    _museumMenu.InitializeGraphics();
                    break;

                case int i when (i == (int)RewardScreenInteractions.ShowMuseumMenu):
                    // Shows the menu, re-enables input and starts a fresh 15000 ms time-out.
                    _museumMenu.Show();
                    UserInput.Enable();

                    _timeOutManager.Start(15000);
                    break;

                default:
                    // Interaction numbers without a case, such as Finished, repeat, so the screen
                    // stays idle on that step.
                    _stateManager.RepeatInteraction();
                    break;
            }
        }

        private void Initialize()
        {
            _initialized = true;
            // Videos held by the layout manager are disposed before this screen creates its own
            // assets.
            _layoutManager.DisposeVideos();

            InitializeGraphics();
            InitializeAudio();
        }

        

        #region Event Handlers

        /// <summary>
        /// Passes the chosen exhibit to the interceptor and then moves the state manager to the
        /// exhibit-selected state.
        /// </summary>
        private void MuseumExhibitSelected(object sender, RewardSelectionEventArgs e)
        {
            _rewardInterceptor.StudentChoseToVisitRewards(e.Selection);
            _stateManager.GoToState((int)RewardScreenStates.MuseumExhibitSelected);
        }

        #endregion

        #region Graphics & Audio

        /// <summary>
        /// Each asset is created and its download is handed to WaitFor. Children are parented to
        /// _background or _meter, so moving the meter in CollectBoosterBits moves the fill, caps,
        /// icon, readout and museum button with it.
        /// </summary>
        private void InitializeGraphics()
        {
            _background = _graphicFactory.Create(_mediaSet, "RewardBG");
            _stateManager.WaitFor(_background.Download());

            _meter = _graphicFactory.Create(_mediaSet, "BoosterBitMeter", _background);
            _stateManager.WaitFor(_meter.Download());

            _meterFill = _graphicFactory.Create(_mediaSet, "BoosterBitMeterFill", _meter);
            _stateManager.WaitFor(_meterFill.Download());

            _meterFillLeftCap = _graphicFactory.Create(_mediaSet, "BoosterBitMeterFillLeftCap", _meter);
            _stateManager.WaitFor(_meterFillLeftCap.Download());

            _meterFillRightCap = _graphicFactory.Create(_mediaSet, "BoosterBitMeterFillRightCap", _meter);
            _stateManager.WaitFor(_meterFillRightCap.Download());

            _museumIcon = _graphicFactory.Create(_mediaSet, "MuseumIcon", _meter);
            _stateManager.WaitFor(_museumIcon.Download());

            _boosterBitValueText = _textFactory.Create(string.Empty, _meter);
            
            _boosterBitPanel = _graphicFactory.Create(_mediaSet, "BoosterBitPanel", _background);
            _stateManager.WaitFor(_boosterBitPanel.Download());

            _booster = _graphicFactory.Create(_mediaSet, "Booster", _background);
            _stateManager.WaitFor(_booster.Download());

            if (!_rewardInterceptor.RewardsActiveForThisUser())
            {
                _antiMuseumButton = _graphicFactory.Create(_mediaSet, "RewardFullColor", _meter);
                _stateManager.WaitFor(_antiMuseumButton.Download());
            }

            _museumButton = _graphicFactory.Create(_mediaSet, "NavBar_GoToMuseumRewards", _meter);
            _stateManager.WaitFor(_museumButton.Download());

            // LayoutRewards reads this container's width, 330, to decide between one grid and two
            // rows.
            _boosterBitContainer = _rectangleFactory.Create(new Rect(317, 291, 330, 110), _background);

            if (_studentData.RewardSystemTutorialFinished == false && _rewardInterceptor.RewardsActiveForThisUser())
            {
                _tutorialVideo = _videoFactory.Create(_audioManager, _mediaSet, "RewardSystemTutorial", _background);
                _stateManager.WaitFor(_tutorialVideo.Download());
            }
            
            _museumMenu.Parent = _background;
        }

        /// <summary>
        /// Must run after InitializeGraphics because it positions the downloaded assets. It also
        /// creates the _goodWorkOn label and hooks the museum button and Let's Go handlers.
        /// </summary>
        private void SetupGraphics()
        {
            _background.Location = Point.Origin;
            _background.ZIndex = 1000;

            _background.Resize(800, 600);

            _meter.Location = new Point(210, 225);

            _meterFill.Location = new Point(154, 40);
            // The width starts at 0, and then the fill jumps straight to the saved progress, so
            // the starting level shows without animation. Growth after collections is animated by
            // UpdateMeterFill.
            _meterFill.Width = 0;

            _meterFillLeftCap.Location = new Point(147,40);

            SetMeterFillTarget();
            AdjustMeterFill(_meterFillTarget);

            

            _museumIcon.Resize(.69, true);

            _museumIcon.Location = new Point(342, 40);

            _boosterBitValueText.Visible = true;
            _boosterBitValueText.Width = 200;
            _boosterBitValueText.TextAlignment = TextAlignment.Right;
            _boosterBitValueText.SetColor(new Color(246, 199, 17));

            SetBoosterBitTextReadout();

            _goodWorkOn = _textFactory.Create("You earned some Booster Bits from your teacher for your work on", _background);

            _goodWorkOn.FontSize = 24;
            _goodWorkOn.CenterRegPoint(false);
            _goodWorkOn.Location = new Point(400, 45);
            _goodWorkOn.Visible = false;

            _boosterBitPanel.Location = new Point(117, 172);
            _booster.Location = new Point(4, 176);
            _booster.Resize(1.05, true);
            _booster.Rotate(-10, true);

            if (_antiMuseumButton != null)
            {
                _antiMuseumButton.Visible = true;
                _antiMuseumButton.Location = new Point(324, 21);
                _antiMuseumButton.Resize(80, 80);
            }

            _museumButton.Location = new Point(299, -1);
            _museumButton.CenterRegPoint(true);

            // Shrunk to 5% of natural size and hidden, so EnableMuseumButton can grow it from
            // almost nothing.
            Resize(_museumButton, 0.05f, 10, 0);
            _museumButton.Visible = false;

            // Pressing the button hides it, cuts off any audio and jumps to TransitionToMuseum.
            _museumButton.PressEnded += (s, e) =>
            {
                _museumButton.Visible = false;
                _audioManager.InterruptAllAudio();
                _stateManager.GoToInteraction((int)RewardScreenInteractions.TransitionToMuseum);
            };

            _navBar.LetsGoButtonPressed += (sender, args) =>
            {
                _audioManager.InterruptAllAudio();
            };
            
            _background.SetLayer(SpriteConstants.UILayer);
            // Hidden until StartRewardScreenPresentation shows it.
            _background.Visible = false;
        }

        /// <summary>
        /// Instruction clips are spoken prompts, and Sfx clips are effects; each download is handed
        /// to WaitFor in turn.
        /// </summary>
        private void InitializeAudio()
        {
            _letsLookAtYourBoosterBits = _audioFactory.Create(_mediaSet, "LetsLookAtYourBoosterBits", AudioType.Instruction);
            _stateManager.WaitFor(_letsLookAtYourBoosterBits.Download());

            _youEarnedTeacherBits = _audioFactory.Create(_mediaSet, "YouEarnedTeacherBits", AudioType.Instruction);
            _stateManager.WaitFor(_youEarnedTeacherBits.Download());

            _teacherAwardSFX = _audioFactory.Create(_mediaSet, "TeacherAwardSFX", AudioType.Sfx);
            _stateManager.WaitFor(_teacherAwardSFX.Download());

            _earnedMuseumTrip = _audioFactory.Create(_mediaSet, "EarnedMuseumTrip", AudioType.Instruction);
            _stateManager.WaitFor(_earnedMuseumTrip.Download());

            _clickHereToVisitMuseum = _audioFactory.Create(_mediaSet, "ClickHereForMuseum", AudioType.Instruction);
            _stateManager.WaitFor(_clickHereToVisitMuseum.Download());

            _collectYourBoosterBits = _audioFactory.Create(_mediaSet, "CollectYourBoosterBits", AudioType.Instruction);
            _stateManager.WaitFor(_collectYourBoosterBits.Download());

            _clickLetsGo = _audioFactory.Create(_mediaSet, "BoosterClickLetsGo", AudioType.Instruction);
            _stateManager.WaitFor(_clickLetsGo.Download());

            _boosterBitAppearance = _audioFactory.Create(_mediaSet, "BoosterBitAppearance", AudioType.Sfx);
            _stateManager.WaitFor(_boosterBitAppearance.Download());

            _boosterBitCollection = _audioFactory.Create(_mediaSet, "BoosterBitCollection", AudioType.Sfx);
            _stateManager.WaitFor(_boosterBitCollection.Download());

            _boosterBitPurpleCollection = _audioFactory.Create(_mediaSet, "BoosterBitPurpleCollection", AudioType.Sfx);
            _stateManager.WaitFor(_boosterBitPurpleCollection.Download());

            _boosterBitForceCollection = _audioFactory.Create(_mediaSet, "BoosterBitForcedCollection", AudioType.Sfx);
            _stateManager.WaitFor(_boosterBitForceCollection.Download());
        }

        /// <summary>
        /// Ties the flashing of buttons to playback: the museum button shows and flashes while
        /// ClickHereForMuseum plays, and Let's Go flashes, with the nav bar shown, while
        /// BoosterClickLetsGo plays.
        /// </summary>
        private void SetupAudio()
        {
            _clickHereToVisitMuseum.Stopped += (s, e) =>
            {
                _museumButton.StopFlashing();
            };

            _clickHereToVisitMuseum.Started += (s, e) =>
            {
                _museumButton.Visible = true;
                _museumButton.StartFlashing();

            };

            _clickLetsGo.Started += (s, e) =>
            {
                _navBar.LegacyShow(false, false);
                _navBar.StartFlashing(NavBarButton.LetsGo);
            };

            _clickLetsGo.Stopped += (s, e) =>
            {
                _navBar.StopFlashing(NavBarButton.LetsGo);
            };
        }
        #endregion

        #region React
        /// <summary>
        /// Begin giving the student rewards
        /// </summary>
        public void DoRewardPresentation(List<BoosterBitAwardSet> awardSets)
        {
            // Does nothing while the state manager reports State.Begin.
            if (_stateManager.State == State.Begin)
            {
                return;
            }

            // _awardSets refers to the caller's list, so the RemoveAt calls here and in
            // ConcludeRewards change that list. The list must hold at least one set, or two when
            // the first has no booster bits, because it is indexed at 0 directly.
            _awardSets = awardSets;
            _currentAwardSet = awardSets[0];
            awardSets.RemoveAt(0);

            // A first set with null or empty BoosterBits is skipped in favour of the next one;
            // only one set is skipped this way.
            var count = _currentAwardSet.BoosterBits?.Count ?? 0;
            if (count < 1)
            {
                _currentAwardSet = awardSets[0];
                awardSets.RemoveAt(0);
            }

            _stateManager.GoToState((int)RewardScreenStates.StartScreen);
        }

        /// <summary>
        /// Marks rewards as presented and, unless the state is Begin, jumps straight to
        /// TransitionToMuseum, skipping the award steps.
        /// </summary>
        public void ShowMuseumMenu()
        {
            RewardsPresented = true;
            if (_stateManager.State != State.Begin)
            {
                _stateManager.GoToState((int) RewardScreenStates.StartScreen, (int) RewardScreenInteractions.TransitionToMuseum);
            }
        }

        /// <summary>
        /// Any earlier timer is disposed first, so only one 3000 ms countdown to ForceCollection is
        /// pending at a time.
        /// </summary>
        private void StartForceCollectionTimer()
        {
            _logger.Debug("Starting ");
            if (_forceCollectionTimer != null)
            {
                _forceCollectionTimer.Dispose();
            }

            _forceCollectionTimer = _timerFactory.Create(3000, ForceCollection, false);
            _forceCollectionTimer.Start();
        }

        private void ForceCollection(object sender, ActivityTimerEventArgs e)
        {
            _stateManager.GoToInteraction((int)RewardScreenInteractions.ForceCollectRemainingBoosterBits);
        }
        #endregion

        #region Events
        /// <summary>
        /// Advancing the index is what lets the repeating AppearBooster step reveal the next bit;
        /// the appearance sound plays at volume 0.5.
        /// </summary>
        private void BoosterBitAppeared(object sender, EventArgs e)
        {
            _boosterBitsAppearedIndex++;

            _audioManager.PlaySfx(_boosterBitAppearance, 0.5f, false, false);
            _logger.Debug("Next BoosterBit");
        }

        /// <summary>
        /// The meter slides up to y 128 over 750 ms, every bit becomes collectable, and a 50 ms
        /// timer starts stepping the fill through UpdateMeterFill.
        /// </summary>
        private void CollectBoosterBits()
        {
            _meter.MoveTo(new Point(210, 128), 750);

            foreach (var boosterBit in _currentAwardSet.BoosterBits)
            {
                boosterBit.EnableCollection();
            }
            _updateMeterTimer = _timerFactory.Create(50, UpdateMeterFill, true);
            _updateMeterTimer.Start();
        }

        /// <summary>
        /// Adds the bit's value to the student's total and plays the purple or normal sound unless
        /// collection was forced. It then refreshes the readout and meter target and counts the
        /// bit.
        /// </summary>
        private void BoosterBitCollected(object sender, BoosterBitCollectedEventArgs e)
        {
            _studentData.AddNewBoosterBits(e.BoosterBit.Value);

            if (!_forcedCollection)
            {
                if (e.BoosterBit.CollectionColor == BoosterBitColor.Purple)
                {
                    _audioManager.Play(_boosterBitPurpleCollection, false);
                }
                else
                {
                    _audioManager.Play(_boosterBitCollection, false);
                }
            }

            
            SetBoosterBitTextReadout();
            SetMeterFillTarget();
            _boosterBitsCollected++;

            // Restarting keeps the 3-second window measured from the latest collection, and once
            // the last bit is counted the timer is disposed so no forced collection follows. The
            // jump to CollectRewardCoin comes after the count, so that step sees the new total.
            StartForceCollectionTimer();
            if (_allBitsCollected && _forceCollectionTimer != null)
            {
                _forceCollectionTimer.Dispose();
            }
            
            _stateManager.GoToInteraction((int)RewardScreenInteractions.CollectRewardCoin);
        }

        private void SetBoosterBitTextReadout()
        {
            _logger.Debug("setting booster bit text readout");

            // preventively clamp booster bits
            if (_studentData.BoosterBits > 999999)
            {
                _logger.Debug(string.Format("Booster Bits too high! Bringing down from {0} to 999999.", _studentData.BoosterBits));
                _studentData.OverwriteBoosterBitsAndXP(999999, _studentData.XP);
            } if (_studentData.BoosterBits < 0)
            {
                _logger.Debug(string.Format("Booster Bits too low! Bringing up from {0} to 0.", _studentData.BoosterBits));
                _studentData.OverwriteBoosterBitsAndXP(0, _studentData.XP);
            }

            // The font shrinks as digits grow: six digits use 29, five use 37, and fewer use 45,
            // each with its own y offset. For example, 12345 is drawn at size 37 at y 36.
            if (_studentData.BoosterBits > 99999)
            {
                _boosterBitValueText.Location = new Point(-70, 42);
                _boosterBitValueText.FontSize = 29;
            }
            else if (_studentData.BoosterBits > 9999)
            {
                _boosterBitValueText.Location = new Point(-70, 36);

                _boosterBitValueText.FontSize = 37;
            }
            else
            {
                _boosterBitValueText.Location = new Point(-70, 30);

                _boosterBitValueText.FontSize = 45;
            }

            _boosterBitValueText.SetText("" + _studentData.BoosterBits);
        }

        private void SetMeterFillTarget()
        {
            // A NaturalWidth of 0 means the fill has no usable size, so the target stays
            // unchanged.
            if (_meterFill.NaturalWidth == 0)
            {
                return;
            }

            var reducedPercent = 0.95f;

            // With NaturalWidth 200 and a completion value of 0.5, the amount is (int)(200 * 0.5 *
            // 0.95) + 1 = 96 pixels.
            var meterAmount = (int)(_meterFill.NaturalWidth * _studentData.PercentageOfMuseumVisitCompleted * reducedPercent) + 1;

            // A target below the current width is logged and ignored, so the meter never shrinks.
            if (meterAmount < _meterFill.Width)
            {
                _logger.Error("The booster bit meter was told to go backwards.");
                return;
            }
            // Caps the target at 95% of the natural width plus one pixel.
            if (meterAmount / _meterFill.NaturalWidth > reducedPercent)
            {
                _meterFillTarget = (int)(_meterFill.NaturalWidth * reducedPercent) + 1;
                return;
            }
            _meterFillTarget = meterAmount;
        }

        /// <summary>
        /// Grows the fill by at most 2 pixels per 50 ms tick, so width 90 with target 96 becomes
        /// 92, 94 and then 96. The timer is disposed only when all bits are collected and the
        /// target is reached, because later collections can raise the target.
        /// </summary>
        private void UpdateMeterFill(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            if (_meterFill.Width < _meterFillTarget)
            {
                var adjustment = Math.Min((int) (_meterFillTarget - _meterFill.Width), 2);
                AdjustMeterFill(_meterFill.Width + adjustment);
            }

            if (_allBitsCollected && _meterFill.Width >= _meterFillTarget)
            {
                _updateMeterTimer.Dispose();
            }
        }

        private void AdjustMeterFill(double newFillWidth)
        {
            _meterFill.Width = newFillWidth;
            // Keeps the right cap at the fill's right edge, one pixel in from its end.
            _meterFillRightCap.Location = new Point(_meterFill.Location.X + (_meterFill.Width - 1), _meterFill.Location.Y);
        }

        /// <summary>
        /// Swaps the meter's museum icon for the button and moves the button to the top level with
        /// a z-index above the background and panel. It grows to 95% over 180 ms, and a 180 ms
        /// timer then shrinks it to 62% and enables it.
        /// </summary>
        private void EnableMuseumButton()
        {
            _museumIcon.Visible = false;

            _museumButton.Visible = true;
            _museumButton.ChangeParentTo(null);
            _museumButton.ZIndex = _background.ZIndex + _boosterBitPanel.ZIndex + 50;

            Resize(_museumButton, .95f, 180, 0);
            _museumButtonScaleTimer = _timerFactory.Create(180, ScaleDownMuseumButton, false);
            _museumButtonScaleTimer.Start();
        }

        private void ScaleDownMuseumButton(object sender, ActivityTimerEventArgs e)
        {
            // The timer is disposed on its first tick, so the scale-down runs once.
            _museumButtonScaleTimer.Dispose();
            Resize(_museumButton, .62f, 200, 180);

            _museumButton.Enable();
        }

        #endregion

        #region Layout
        /// <summary>
        /// Hooks each bit's Appeared and Collected events, sizes it to 49 by 49 and puts it in the
        /// container.
        /// </summary>
        private void LayoutRewards()
        {
            _logger.Debug("laying out rewards");
            double buttonWidth = 0;
            double buttonHeight = 0;
            var buttons = new List<ISprite>();

            foreach (var boosterBit in _currentAwardSet.BoosterBits)
            {
                boosterBit.Appeared += BoosterBitAppeared;
                boosterBit.Collected += BoosterBitCollected;

                var button = boosterBit.Sprite;

                button.Width = 49;
                button.Height = 49;

                button.ChangeParentTo(_boosterBitContainer);

                buttons.Add(button);

                buttonWidth = button.Width;
                buttonHeight = button.Height;
            }

            var totalBits = _boosterBitCount;


                // Uses two rows when the bits need more than twice the container width. With a
                // width of 330 that means 14 or more bits, since 14 * 49 = 686 > 660. With 15
                // bits, (15 + 1) / 2 = 8 go on the top row and 7 on a row 69 pixels lower, each
                // spread across 270 pixels.
                if (totalBits * buttonWidth > _boosterBitContainer.Width * 2)
                {
                    buttons.Take((totalBits+1) / 2).ToList().EvenlyDistribute(Point.Origin, new Point(270, 0));
                    buttons.Skip((totalBits+1) / 2).ToList().EvenlyDistribute(new Point(0, YPadding + buttonHeight), new Point(270, YPadding + buttonHeight));
                }
                else
                {
                    // Otherwise uses a grid with 330 / (49 + 5) = 6.1 cells, truncated to 6 per
                    // row.
                    var cellsPerRow = _boosterBitContainer.Width / (buttonWidth + XPadding);
                    buttons.ExplicitGrid(Point.Origin, new Point(XPadding, YPadding), (int)cellsPerRow);
                }

            foreach (var boosterBit in _currentAwardSet.BoosterBits)
            {
                // Each bit is prepared for display only after every bit has been positioned.
                boosterBit.PrepForDisplay();
            }
        }

        /// <summary>
        /// An earned visit sends two events, the earned flag and whether the student chose rewards;
        /// otherwise only an earned flag of no is sent.
        /// </summary>
        private void SendRewardScreenAnalytics(object sender, LetsGoButtonPressedEventArgs letsGoButtonPressedEventArgs)
        {
            if (_studentData.EarnedRewardVisit)
            {
                _analytics.Event(_rewardScreenEventCategory,
                RewardScreenEventAction.EarnedRewardVisit.ToString(), "yes", 0, true);
                _analytics.Event(_rewardScreenEventCategory,
                RewardScreenEventAction.DidStudentChooseRewards.ToString(), _rewardInterceptor.DidStudentChooseRewards ? "yes" : "no", 0, true);
                return;
            }
            _analytics.Event(_rewardScreenEventCategory,
                RewardScreenEventAction.EarnedRewardVisit.ToString(), "no", 0, true);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Each member is null-checked because TransitionToMuseum can call this when Initialize
        /// never ran and the assets were never created.
        /// </summary>
        public void Dispose()
        {
            if (_museumButtonScaleTimer != null)
            {
                _museumButtonScaleTimer.Dispose();
            }
            if (_updateMeterTimer != null)
            {
                _updateMeterTimer.Dispose();
            }

            if (_currentAwardSet != null)
            {
                Dispose(_currentAwardSet);
            }

            if (_background != null)
            {
                _background.Dispose();
            }

            if (_boosterBitContainer != null)
            {
                _boosterBitContainer.Dispose();
            }

            if (_boosterBitValueText != null)
            {
                _boosterBitValueText.Dispose();
            }

            if (_activityName != null)
            {
                _activityName.Dispose();
            }

            if (_goodWorkOn != null)
            {
                _goodWorkOn.Dispose();
            }
        }

        /// <summary>
        /// Disposes every booster bit of the given set; ConcludeRewards uses it before moving to
        /// the next set.
        /// </summary>
        private void Dispose(BoosterBitAwardSet awardSet)
        {
            for (int i = 0; i < awardSet.BoosterBits.Count; i++)
            {
                awardSet.BoosterBits[i].Dispose();
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Scales from the graphic's natural size, not its current size, about its centre over ms
        /// milliseconds after delayMS, with EaseInOutBack by default.
        /// </summary>
        private void Resize(IGraphic graphic, float scale, int ms, int delayMS = 0, EaseType easeType = EaseType.EaseInOutBack)
        {
            graphic.ResizeToAroundCenter(graphic.NaturalWidth * scale, graphic.NaturalHeight * scale, ms, easeType, delayMS);
        }
        #endregion
    }
}
