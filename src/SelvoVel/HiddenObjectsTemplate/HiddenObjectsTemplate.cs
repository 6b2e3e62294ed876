/*
 * Runs a hidden-objects activity as a chain of numbered states. Each state is a method whose
 * switch on StateManager.Interaction performs one step per interaction and hands long work to
 * StateManager.WaitFor. Play goes Initialize, instructions, Intro and instructions again, then for
 * each screen FindObjects; object presses, timers and the hint button route into Correct,
 * Incorrect, Reward, HintButton, TimesUp and ForceCorrect. SceneTransition then returns to
 * FindObjects or moves on to outro instructions and Outro. A detector graphic follows the pointer,
 * objects sit between a bottom and a top screen layer, and shared counters and dictionaries carry
 * answer state, per-skill scores and progress-dot status between states.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelvoVel.ActivityTemplates;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.HiddenObjectsTemplate
{
    public class HiddenObjectsTemplate : ActivityTemplate
    {
        /// <summary>
        /// State ids used by the [State] attributes and by every GoToState call; the numbers do not
        /// follow the order of the methods below, e.g. Reward is 9 but sits after ForceCorrect
        /// (10).
        /// </summary>
        protected const int STATE_INITIALIZE = 1;
        protected const int STATE_PLAY_INSTRUCTIONS = 2;
        protected const int STATE_INTRO = 3;
        protected const int STATE_FIND_OBJECTS = 4;
        protected const int STATE_HINT_BTN = 5;
        protected const int STATE_TIMES_UP = 6;
        protected const int STATE_CORRECT = 7;
        protected const int STATE_INCORRECT = 8;
        protected const int STATE_REWARD = 9;
        protected const int STATE_FORCE_CORRECT = 10;
        protected const int STATE_SCENE_TRANSITION = 11;
        protected const int STATE_POST_FEEDBACK = 12;
        protected const int STATE_OUTRO = 13;

        /// <summary>
        /// Draw order: bottom screen (10) &lt; hidden objects (20) &lt; top screen (30) &lt;
        /// detector (40) &lt; UI (50), so the top screen covers the objects until it is faded, and
        /// the detector and UI always stay above both.
        /// </summary>
        protected const int Z_UI = 50;
        protected const int Z_DETECTOR = 40;
        protected const int Z_HOBJ = 20;
        protected const int Z_HSCREEN_TOP = 30;
        protected const int Z_HSCREEN_BTM = 10;

        /// <summary>
        /// Opacity that MarkIncorrect gives a wrongly chosen object, leaving it dimmed but visible.
        /// </summary>
        protected const double INCORRECT_FADE = 0.25;
        /// <summary>
        /// Duration passed to MoveTo when a found object slides to one of the FoundObjectLocations.
        /// </summary>
        protected const int OBJ_SLIDE_TIME = 750;

        #region Variable Declarations
        /// <summary>
        /// Activity-wide settings and the per-screen dataset, both read once in the constructor and
        /// only read afterwards.
        /// </summary>
        private HiddenObjectsActivityData _activityData;
        private HiddenObjectDatasetData _datasetData;

        private IHiddenObjectDetectorFactory _hiddenObjectDetectorFactory;
        private IHiddenObjectFactory _hiddenObjectFactory;
        private IHiddenObjectScreenFactory _hiddenObjectScreenFactory;
        private readonly ICommonTemplateItemsFactory _commonTemplateItemsFactory;
      

        /// <summary>
        /// Created in IntroState; stays null before that, which is why InputManagerOnMoved checks
        /// it.
        /// </summary>
        private IHiddenObjectDetector _detector;
        private IHiddenObjectScreen _screen;

        /// <summary>
        /// Objects of the current screen only: filled in FindObjectsState step 0 and disposed and
        /// cleared in SceneTransitionState step 1.
        /// </summary>
        private List<IHiddenObject> _hiddenObjects;
        /// <summary>
        /// Sprite of each object marked correct in the dataset; the value is true when created and
        /// is set to false by ForceCorrectState for objects still unfound. Handed to the
        /// instruction component for its review.
        /// </summary>
        private Dictionary<ISprite, bool> _reviewObjects;
        /// <summary>
        /// Objects with an IsCorrect value mapped to it; a found correct object is removed in
        /// CorrectState, so a true entry means a correct object still hidden and a false entry a
        /// wrong choice.
        /// </summary>
        private Dictionary<IHiddenObject, bool> _correctObjects;
        /// <summary>
        /// Optional hint overlay per object, created only when HintSpriteMediaName is set.
        /// </summary>
        private Dictionary<IHiddenObject, ISprite> _hintSprites;

        /// <summary>
        /// Object from the latest accepted press, set by HObjOnObjectPressed and used by
        /// CorrectState and IncorrectState.
        /// </summary>
        private IHiddenObject _selectedObj;

        private IText _questionText;
        private IGraphic _hintButton;

        /// <summary>
        /// Holds the question time-limit timer during play, then is reused in TimesUpState for the
        /// force-correct timer.
        /// </summary>
        private IActivityTimer _questionTimer;
        /// <summary>
        /// Periodic timer that opens the hint state; restarted on each accepted press and disposed
        /// when time runs out.
        /// </summary>
        private IActivityTimer _hintTimer;

        /// <summary>
        /// Played before the first screen only; later screens use _preQuestionAudioSequence.
        /// </summary>
        private AudioSequence _firstTimePreQuestionAudioSequence;
        private AudioSequence _preQuestionAudioSequence;
        private AudioSequence _correctAudioSequence;
        private AudioSequence _incorrectAudioSequence;
        private AudioSequence _incorrectTUAudioSequence;
        private AudioSequence _timesUpAudioSequence;
        private AudioSequence _forceCorrectSequence;
        private AudioSequence _transitionAudioSequence;
        private AudioSequence _outroAudioSequence;
        private AudioSequence _letsGoAudioSequence;

        //preQuestionAudio Lists and variables
        private List<IAudio> _preQuestionAudios;
        /// <summary>
        /// Per-screen extras for the pre-question audio, one per distinct skill name or target
        /// audio, chosen according to _preQuestionSupplimentMatchOn.
        /// </summary>
        private List<IAudio> _preQuestionSupplimentalAudios;
        private CommonTemplateActivityData.ResolveAudioTo _preQuestionSupplimentMatchOn;
        /// <summary>
        /// Where PlayInstructionsState goes when the instructions finish; it is set together with
        /// _instructionType before each jump to that state.
        /// </summary>
        private int _stateToFollowInstructions;
        private IAudio _letsGoAudio;
        private CommonTemplateActivityData.InstructionType _instructionType = default(CommonTemplateActivityData.InstructionType);
        private InstructionSet _instructionSet;

        /// <summary>
        /// Progress dots, created in the constructor and may be null, which every use checks.
        /// </summary>
        private readonly IProgressComponent _progress;

        /// <summary>
        /// _timesUp picks the times-up variant of the incorrect audio; _forceCorrect is set in
        /// ForceCorrectState and cleared for each screen.
        /// </summary>
        private bool _timesUp, _forceCorrect;
        private int _sceneNum;
        /// <summary>
        /// Per-screen counts: _correctNum counts correct finds and _attemptNum counts all judged
        /// presses, correct and incorrect; both reset in FindObjectsState.
        /// </summary>
        private short _correctNum, _attemptNum;
        /// <summary>
        /// _objNum indexes the object being sought across all screens and is never reset between
        /// screens; _objAttempts counts wrong presses since the last correct find.
        /// </summary>
        private int _objNum, _objAttempts;
        /// <summary>
        /// Activity-wide totals of first-try and later finds, used for the percentage shown by the
        /// instruction component.
        /// </summary>
        private int _totalCorrect, _totalIncorrect;
        /// <summary>
        /// Play method and loaded audio list per bundle id; a bundle missing from the activity data
        /// gets no entry here, so its sequence resolves to null.
        /// </summary>
        private Dictionary<string, ValneRex.Framework.CommonTemplateActivityData.AudioPlayMethod>
           _audioPlayMethods;
        private Dictionary<string, List<IAudio>> _audioBundleLists;

        /// <summary>
        /// Activity-specific bundle ids; their ToString names are the keys looked up in
        /// AudioInstructionBundles alongside the known Correct and Incorrect ids.
        /// </summary>
        private enum HOT_AudioBundleIDs
        {
            FirstTimePreQuestionAudio,
            TimesUp,
            Transition,
            IncorrectTimesUp,
            ForceCorrect,
            Outro,
            LetsGo,
        }

        #endregion

        #region constructors

        /// <summary>
        /// Stores the factories, loads activity and dataset data through HiddenObjectsDataProvider,
        /// prepares empty per-screen collections and builds the progress component sized to the dot
        /// count.
        /// </summary>
        public HiddenObjectsTemplate(ActivityDependencies dependencies,
            IHiddenObjectDetectorFactory hiddenObjectDetectorFactory,
            IHiddenObjectFactory hiddenObjectFactory,
            IHiddenObjectScreenFactory hiddenObjectScreenFactory, IProgressComponentFactory progressFactory,
            ICommonTemplateItemsFactory commonTemplateItemsFactory)
            : base(dependencies)
        {
            if (hiddenObjectDetectorFactory == null) throw new ArgumentNullException("hiddenObjectDetectorFactory");
            if (hiddenObjectFactory == null) throw new ArgumentNullException("hiddenObjectFactory");
            if (hiddenObjectScreenFactory == null) throw new ArgumentNullException("hiddenObjectScreenFactory");

            _hiddenObjectDetectorFactory = hiddenObjectDetectorFactory;
            _hiddenObjectFactory = hiddenObjectFactory;
            _hiddenObjectScreenFactory = hiddenObjectScreenFactory;
            _commonTemplateItemsFactory = commonTemplateItemsFactory;

            HiddenObjectsDataProvider hdp = new HiddenObjectsDataProvider(DynamicDataProvider) { Logger = LoggingManager };
            _activityData = hdp.GetActivityData();
            _datasetData = hdp.GetDatasetData(DataSet);

            _hiddenObjects = new List<IHiddenObject>();
            _reviewObjects = new Dictionary<ISprite, bool>();
            _correctObjects = new Dictionary<IHiddenObject, bool>();
            _hintSprites = new Dictionary<IHiddenObject, ISprite>();
            
            _scores = new Dictionary<string, short[]>();

            _sceneNum = 0;
            _objNum = 0;
            _totalCorrect = 0;
            _totalIncorrect = 0;

            // One dot per screen, or one per object whose IsCorrect is true over all screens; e.g.
            // screens with 2, 3 and 1 correct objects give 3 dots or 6 dots.
            int dots = _activityData.OneDotPerScreen
                ? _datasetData.HiddenObjectScreenData.Count
                : _datasetData.HiddenObjectScreenData.SelectMany(data => data.HiddenObjectData).Count(o => o.IsCorrect.GetValueOrDefault());
            _progress = progressFactory.CreateProgressComponent(dots, _activityData.CommonTemplateActivityData.ProgressOptions);
        }

        #endregion

        #region States

        #region State 1: Initialize

        /// <summary>
        /// Loads all audio bundles and the progress media, hides progress, then goes to the intro
        /// instructions, which lead to IntroState.
        /// </summary>
        [State(STATE_INITIALIZE)]
        public void Initial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _audioPlayMethods = new Dictionary<string, CommonTemplateActivityData.AudioPlayMethod>();
                    _audioBundleLists = new Dictionary<string, List<IAudio>>();

                    // Detector tracking starts here and is unsubscribed in LetsGo.
                    InputManager.InputMoved += InputManagerOnMoved;

                    #region Configure Pre Question Audio List

                    // When no bundle has this key, SingleOrDefault returns a default pair whose
                    // Value is null, which the check below relies on.
                    KeyValuePair<string, AudioInstructionBundle> preQuestNode =
                        _activityData.CommonTemplateActivityData.AudioInstructionBundles.SingleOrDefault(
                            a =>
                                a.Key ==
                                CommonTemplateActivityData.KnownAudioBundleIDs.PreQuestion.ToString());
                    if ((preQuestNode.Value != null) && (preQuestNode.Value.AudioItems.Count > 0))
                    {
                        _preQuestionAudios = new List<IAudio>();
                        // Items resolved by media name are loaded directly; any other item only
                        // records what to match on, and each such item recreates the supplemental
                        // list, so the last one decides the match mode.
                        foreach (AudioMedia instructionItem in preQuestNode.Value.AudioItems)
                        {
                            if (instructionItem.ResolveNameTo == CommonTemplateActivityData.ResolveAudioTo.MediaName)
                                _preQuestionAudios.Add(InitializeAudio(instructionItem.Name, instructionItem.AudioType,
                                    instructionItem.AudioRequirement, true));
                            else
                            {
                                _preQuestionSupplimentMatchOn = instructionItem.ResolveNameTo;
                                _preQuestionSupplimentalAudios = new List<IAudio>();
                            }
                        }
                        // Preloads one optional audio per distinct non-empty skill name or target
                        // audio across all screens, so ConfigureQuestionAudio can later pick the
                        // one for the current screen by name.
                        switch (_preQuestionSupplimentMatchOn)
                        {
                            case CommonTemplateActivityData.ResolveAudioTo.SkillName:
                                foreach (var x in _datasetData.HiddenObjectScreenData)
                                {
                                    string audioName = x.SkillName;
                                    if ((String.IsNullOrEmpty(audioName)) ||
                                        _preQuestionSupplimentalAudios.Any(a => a.AudioName == audioName))
                                        continue;
                                    _preQuestionSupplimentalAudios.Add(InitializeAudio(audioName, AudioType.SpeakingPart,
                                        AudioRequirement.Optional, true));
                                }
                                break;

                            case CommonTemplateActivityData.ResolveAudioTo.TargetAudio:
                                foreach (var x in _datasetData.HiddenObjectScreenData)
                                {
                                    string audioName = x.TargetAudio;
                                    if ((String.IsNullOrEmpty(audioName)) ||
                                        _preQuestionSupplimentalAudios.Any(a => a.AudioName == audioName))
                                        continue;
                                    _preQuestionSupplimentalAudios.Add(InitializeAudio(audioName, AudioType.SpeakingPart,
                                        AudioRequirement.Optional, true));
                                }
                                break;
                        }
                    }

                    #endregion

                    #region Configure PreQuestion, Correct, Incorrect Audio Lists

                    List<string> _questionFeedbackBundles = new List<string>
                    {
                        CommonTemplateActivityData.KnownAudioBundleIDs.Correct.ToString(),
                        CommonTemplateActivityData.KnownAudioBundleIDs.Incorrect.ToString(),
                        HOT_AudioBundleIDs.FirstTimePreQuestionAudio.ToString(),
                        HOT_AudioBundleIDs.TimesUp.ToString(),
                        HOT_AudioBundleIDs.Transition.ToString(),
                        HOT_AudioBundleIDs.IncorrectTimesUp.ToString(),
                        HOT_AudioBundleIDs.ForceCorrect.ToString(),
                        HOT_AudioBundleIDs.Outro.ToString(),
                        HOT_AudioBundleIDs.LetsGo.ToString()
                    };

                    // For each bundle present, records its play method and loads all of its items
                    // as optional audio; ConfigureQuestionAudio and OutroState later turn these
                    // lists into sequences.
                    foreach (string bundle in _questionFeedbackBundles)
                    {
                        KeyValuePair<string, AudioInstructionBundle> bundleNode =
                            _activityData.CommonTemplateActivityData.AudioInstructionBundles
                                .SingleOrDefault(a => a.Key == bundle);
                        if (bundleNode.Value != null)
                        {
                            _audioPlayMethods[bundle] = bundleNode.Value.PlayMethod;
                            _audioBundleLists[bundle] = new List<IAudio>();
                            foreach (AudioMedia instructionItem in bundleNode.Value.AudioItems)
                            {
                                _audioBundleLists[bundle].Add(InitializeAudio(instructionItem.Name,
                                    instructionItem.AudioType, AudioRequirement.Optional, true));
                            }
                        }
                    }

                    #endregion

                    // Only a progress component that is also IDownloadable has media to fetch
                    // before it can be used.
                    if ((_progress != null) && (_progress is IDownloadable))
                    {
                        StateManager.WaitFor(((IDownloadable) _progress).Download());
                    }
                    break;

                // Progress stays hidden through the intro instructions; IntroState initializes and
                // shows it.
                case 1:
                    if (_progress != null)
                    {
                        _progress.Hide();
                    }
                    _instructionType = CommonTemplateActivityData.InstructionType.Intro;
                    _stateToFollowInstructions = STATE_INTRO;
                    break;

                case 2:
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;

                // Past its last step a state only repeats its interaction, so it stays put until a
                // handler or callback calls GoToState.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 2: Instructions

        /// <summary>
        /// Shared by intro, introduction and outro: callers set _instructionType and
        /// _stateToFollowInstructions first, and this state goes to that follow-up state when the
        /// instructions complete, or at once when none are configured.
        /// </summary>
        [State(STATE_PLAY_INSTRUCTIONS)]
        public void PlayInstructionsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _instructionSet = _activityData.CommonTemplateActivityData.GetActivityInstructions(_instructionType);
                    if (_instructionSet != null)
                    {
                        if (InstructionComponent != null)
                        {
                            // Disposes the component from the previous instruction run before a
                            // new one replaces it.
                            InstructionComponent.Dispose();
                        }

                        // Integer percentage of first-try finds; e.g. 7 correct and 3 incorrect
                        // give 7*100/10 = 70, and with no finds yet it stays 0 rather than
                        // dividing by zero.
                        int PercentCorrect = _totalCorrect + _totalIncorrect;
                        PercentCorrect = PercentCorrect <= 0 ? 0 : _totalCorrect*100/PercentCorrect;

                        InstructionComponent =
                            _commonTemplateItemsFactory.CreateHiddenObjectsInstructionComponent(MediaSet, _instructionSet,
                                PercentCorrect, _reviewObjects) as IInstructionComponent;
                        ICommonTemplateItem itemInstructionComponent = (ICommonTemplateItem) InstructionComponent;
                        // On completion the component is unregistered as interruptible and play
                        // moves on to the follow-up state.
                        itemInstructionComponent.CompletedActionEventHandler += (sender, args) =>
                        {
                            StateManager.UnRegisterInterruptible((global::IInterruptible) InstructionComponent);
                            StateManager.GoToState(_stateToFollowInstructions);
                        };
                    }
                    else
                    {
                        // With no instruction set of this type the instruction steps are skipped.
                        StateManager.GoToState(_stateToFollowInstructions);
                    }
                    break;

                case 1:
                    // Waits for the instruction media to download before step 2 plays it.
                    StateManager.WaitFor(((ICommonTemplateItem) InstructionComponent).DownloadMedia());
                    break;

                case 2:
                    // Play Instruction Here
                    PlayInstructionSet();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 3: Intro

        /// <summary>
        /// Shows progress and builds the parts that last the whole activity: the detector, the two
        /// screen layers and the optional hint button, then plays the introduction instructions
        /// before FindObjectsState.
        /// </summary>
        [State(STATE_INTRO)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_progress != null)
                    {
                        _progress.Initialize();
                        if (_activityData.CommonTemplateActivityData.ProgressOptions.CenterProgressComponent)
                        {
                            _progress.CenterOnOrientation(
                                _activityData.CommonTemplateActivityData.ProgressOptions.CenterAt);
                        }
                        _progress.Show();
                    }

                    // The detector graphic is placed at the origin; InputManagerOnMoved then moves
                    // the detector with the pointer.
                    IGraphic detector = InitializeGraphic(_activityData.HiddenObjectDetectorData.MediaName);
                    detector.Location = Point.Origin;
                    detector.ZIndex = Z_DETECTOR;

                    _detector = _hiddenObjectDetectorFactory.Create(detector,
                        _activityData.HiddenObjectDetectorData.DetectorArea, _activityData.HiddenObjectDetectorData.MaskArea,
                        LoggingManager, false);
                    _detector.LocationOffset = _activityData.HiddenObjectDetectorData.LocationOffset;
                    _detector.ShowDebugRect = _activityData.HiddenObjectDetectorData.ShowDebugRect;

                    // The top layer covers the objects; ObjectsRevealed is true whenever its
                    // opacity drops below 1.
                    IGraphic top = InitializeGraphic(_activityData.TopScreenMediaName);
                    top.Location = Point.Origin;
                    top.ZIndex = Z_HSCREEN_TOP;

                    IGraphic btm = InitializeGraphic(_activityData.BtmScreenMediaName);
                    btm.Location = Point.Origin;
                    btm.ZIndex = Z_HSCREEN_BTM;

                    _screen = _hiddenObjectScreenFactory.Create(top, btm);
                    _screen.Detector = _detector;

                    // The hint button exists only when a media name is configured; pressing it
                    // opens HintButtonState.
                    if (!String.IsNullOrEmpty(_activityData.HintBtnMediaName))
                    {
                        _hintButton = InitializeGraphic(_activityData.HintBtnMediaName);
                        _hintButton.Location = _activityData.HintBtnLocation;
                        _hintButton.ZIndex = Z_UI;
                        _hintButton.Visible = true;
                        _hintButton.Pressed += HintButtonOnPressed;
                        _hintButton.Enable();
                    }
                    break;

                case 1:
                    // The introduction instructions run next and hand over to FindObjectsState.
                    _instructionType = CommonTemplateActivityData.InstructionType.Introduction;
                    _stateToFollowInstructions = STATE_FIND_OBJECTS;
                    break;

                case 2:
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 4: FindObjects

        /// <summary>
        /// Sets up one screen from the dataset at _sceneNum: question text, audio sequences,
        /// positioned hidden objects and hint sprites; then plays the pre-question audio, registers
        /// the objects with the detector and starts the timers.
        /// </summary>
        [State(STATE_FIND_OBJECTS)]
        public void FindObjectsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    HiddenObjectScreenData screen = _datasetData.HiddenObjectScreenData[_sceneNum];
                    if (!String.IsNullOrEmpty(screen.QuestionText))
                    {
                        // A negative font size means the default size of InitializeText.
                        _questionText = _activityData.QuestionFontSize < 0
                            ? InitializeText(screen.QuestionText)
                            : InitializeText(screen.QuestionText, _activityData.QuestionFontSize);
                        _questionText.SetColor(_activityData.QuestionColor);
                        _questionText.Location = _activityData.QuestionLocation;
                        _questionText.ZIndex = Z_UI;
                    }

                    // Preload Question Feedback Audio
                    _preQuestionAudioSequence = null;
                    // Rebuilds every feedback sequence for this screen, since PlayOneItem bundles
                    // pick their item by screen index.
                    ConfigureQuestionAudio();

                    // Create set of object locations
                    Stack<Point> locations = new Stack<Point>();
                    // Copied so shuffling does not reorder the configured list across screens.
                    List<Point> hiddenObjLocations = new List<Point>(_activityData.HiddenObjectLocations);
                    if (_activityData.RandomizeLocations) hiddenObjLocations.Shuffle(RandomFactory);
                    // With no configured locations every object is placed at (0,0).
                    if (!hiddenObjLocations.Any()) hiddenObjLocations.Add(default(Point)); // add default (0,0)

                    // The whole list is pushed repeatedly until there are enough entries; e.g.
                    // locations [A, B] and 3 objects push A, B, A, B and pop B, A, B, so locations
                    // are reused when objects outnumber them.
                    while (locations.Count < screen.HiddenObjectData.Count)
                    {
                        foreach (Point location in hiddenObjLocations) locations.Push(location);
                    }

                    foreach (HiddenObjectData data in screen.HiddenObjectData)
                    {
                        // Objects without an audio name get no audio; CorrectState then plays only
                        // the shared correct sequence.
                        IAudio audio = String.IsNullOrEmpty(data.AudioName)
                            ? null
                            : InitializeAudio(data.AudioName, AudioType.SpeakingPart, AudioRequirement.Optional, true);
                        IHiddenObject hobj;
                        switch (data.Type)
                        {
                            case HiddenObjectType.Animated:
                                IAnimation animation = InitializeAnimation(data.MediaName);
                                animation.Location = locations.Pop();
                                animation.ZIndex = Z_HOBJ;
                                hobj = _hiddenObjectFactory.CreateHiddenAnimatedObject(animation, null, audio);
                                break;

                            case HiddenObjectType.Text:
                                IText txt = _activityData.ObjectFontSize < 0
                                    ? InitializeText(data.Text)
                                    : InitializeText(data.Text, _activityData.ObjectFontSize);
                                txt.Location = locations.Pop();
                                txt.ZIndex = Z_HOBJ;
                                txt.SetColor(_activityData.ObjectTextColor);
                                hobj = _hiddenObjectFactory.CreateHiddenTextObject(txt, null, audio);
                                break;

                            case HiddenObjectType.Normal:
                                IGraphic graphic = InitializeGraphic(data.MediaName);
                                graphic.Location = locations.Pop();
                                graphic.ZIndex = Z_HOBJ;
                                hobj = _hiddenObjectFactory.CreateHiddenObject(graphic, null, audio);
                                break;

                            default:
                                LoggingManager.WarnFormat("Unknown HiddenObjectType ({0}); HiddenObject not initialized.",
                                    data.Type);
                                // An unknown type takes no location and is left out of every
                                // collection.
                                continue;
                        }

                        _hiddenObjects.Add(hobj);

                        // An object with no IsCorrect value enters neither dictionary, so pressing
                        // it leads to RewardState.
                        if (data.IsCorrect.HasValue)
                        {
                            _correctObjects[hobj] = data.IsCorrect.Value;
                            if (data.IsCorrect.Value) _reviewObjects[hobj.ObjectSprite] = true;
                        }

                        // Hint sprites start fully transparent at the object's location;
                        // HintButtonState fades them in and out.
                        if (String.IsNullOrEmpty(_activityData.HintSpriteMediaName)) continue;
                        _hintSprites[hobj] = InitializeGraphic(_activityData.HintSpriteMediaName);
                        _hintSprites[hobj].Location = hobj.ObjectSprite.Location;
                        _hintSprites[hobj].ZIndex = Z_UI;
                        _hintSprites[hobj].Visible = true;
                        _hintSprites[hobj].Opacity = 0;
                    }

                    // Per-screen counters start again; _objNum and the totals carry over.
                    _correctNum = 0;
                    _attemptNum = 0;
                    _objAttempts = 0;

                    _timesUp = false;
                    _forceCorrect = false;

                    break;

                case 1:
                    // Screen 0 uses the first-time sequence only, so its regular pre-question
                    // sequence never plays there.
                    AudioSequence preAudio = _sceneNum == 0 ? _firstTimePreQuestionAudioSequence : _preQuestionAudioSequence;
                    if (preAudio != null) StateManager.WaitFor(AudioManager.PlayInstruction(preAudio));

                    // Objects become pressable only now, after the pre-question audio has been
                    // queued.
                    foreach (IHiddenObject hobj in _hiddenObjects)
                    {
                        _detector.AddHiddenObject(hobj);
                        hobj.IsEnabled = true;
                        hobj.ObjectPressed += HObjOnObjectPressed;
                    }

                    // A time limit or hint interval of 0 or less leaves that timer null, and every
                    // later use checks for this.
                    if (_activityData.QuestionTimeLimit > 0)
                        _questionTimer = InitializeActivityTimer(_activityData.QuestionTimeLimit,
                            QuestionTimerEventHandler, false);
                    if (_activityData.HintInterval > 0)
                        _hintTimer = InitializeActivityTimer(_activityData.HintInterval, HintTimerEventHandler, true);
                    break;

                // Input and timers start only in this step, after the earlier steps' waits.
                case 2:
                    _detector.Enable();
                    EnableUserInput();

                    if (_questionTimer != null) _questionTimer.Start();
                    if (_hintTimer != null) _hintTimer.Start();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 5: HintButton

        /// <summary>
        /// Shows a timed hint: dims the top screen or fades in the hint sprites of objects still
        /// enabled, waits HintTime, restores the view and then re-enables input.
        /// </summary>
        [State(STATE_HINT_BTN)]
        public void HintButtonState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The question clock is paused while the hint shows and resumed in step 3.
                    _questionTimer.Pause();
                    switch (_activityData.HintType)
                    {
                        // Fading the top layer lets objects show through; while it is below full
                        // opacity ObjectsRevealed is true, so presses on hidden objects are
                        // accepted.
                        case HintType.Fade:
                            StateManager.WaitFor(_screen.TopScreen.FadeTo((float) _activityData.FadeTime,
                                _activityData.HintOpacity));

                            break;

                        case HintType.Sprite:
                            // Only objects still enabled are hinted, so found and wrongly chosen
                            // objects are skipped.
                            foreach (IHiddenObject hobj in _hiddenObjects.Where(o => o.IsEnabled))
                            {
                                StateManager.WaitFor(_hintSprites[hobj].FadeTo((float) _activityData.FadeTime,
                                    _activityData.HintOpacity));
                            }

                            break;
                    }
                    break;

                case 1:
                    // Keeps the hint visible for HintTime before step 2 hides it.
                    StateManager.WaitFor(Delay(_activityData.HintTime, true));
                    break;

                case 2:
                    switch (_activityData.HintType)
                    {
                        case HintType.Fade:
                            StateManager.WaitFor(_screen.TopScreen.FadeIn((float) _activityData.FadeTime));
                            break;

                        case HintType.Sprite:
                            foreach (IHiddenObject hobj in _hiddenObjects.Where(o => o.IsEnabled))
                            {
                                StateManager.WaitFor(_hintSprites[hobj].FadeOut((float) _activityData.FadeTime));
                            }

                            break;
                    }
                    break;

                case 3:
                    EnableUserInput();
                    _questionTimer.Resume();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 6: TimesUp

        /// <summary>
        /// Ends the question time: stops hints, plays times-up audio and fades out the top screen
        /// and detector so every object shows, then optionally starts the force-correct timer.
        /// </summary>
        [State(STATE_TIMES_UP)]
        public void TimesUpState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _timesUp = true;
                    _hintTimer.SafeDispose();

                    // Play TimesUp Audio
                    if (_timesUpAudioSequence != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_timesUpAudioSequence));
                    }

                    // With the top layer faded out ObjectsRevealed becomes true, so any object can
                    // be pressed and object audio joins the correct feedback.
                    StateManager.WaitFor(_screen.TopScreen.FadeOut((float) _activityData.FadeTime));

                    StateManager.WaitFor(_detector.DetectorGraphic.FadeOut((float) _activityData.FadeTime));
                    break;

                case 1:
                    // The question timer is disposed and its field reused for the force-correct
                    // timer, created only when ForceCorrectTime is above 0; at expiry it opens
                    // ForceCorrectState.
                    _hintTimer.SafeDispose();
                    _questionTimer.SafeDispose();

                    // display correct objects
                    if (_activityData.ForceCorrectTime > 0)
                        _questionTimer = InitializeActivityTimer(_activityData.ForceCorrectTime,
                            ForceCorrectTimerEventHandler, false);
                    break;

                case 2:
                    // Null when ForceCorrectTime is 0 or less, leaving play in this state until
                    // the remaining objects are found.
                    if (_questionTimer != null) _questionTimer.Start();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 7: Correct

        /// <summary>
        /// Handles a press on a correct object: updates dots, scores and totals, shows the answer
        /// text, plays feedback, moves or hides the object and, once no correct object is left,
        /// goes to SceneTransitionState.
        /// </summary>
        [State(STATE_CORRECT)]
        public void CorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input and timers stay off while feedback plays; step 2 turns them back on.
                    DisableAllInput();
                    SetProgressDots(true);
                    // A find counts as correct only with no wrong press since the previous find;
                    // e.g. one wrong press then this find adds to _totalIncorrect and scores the
                    // skill as not correct.
                    SetScores(_objAttempts == 0);
                    if (_objAttempts == 0) _totalCorrect++;
                    else _totalIncorrect++;

                    // Update Question Text
                    string txt = _datasetData.HiddenObjectScreenData[_sceneNum].AnswerText;
                    if (!String.IsNullOrEmpty(txt) && _questionText != null) _questionText.SetText(txt);

                    // Find and Move Object
                    _selectedObj.IsEnabled = false;
                    // Clears the highlight that ForceCorrectState puts on unfound correct objects.
                    if (_selectedObj.ObjectSprite is IHighlightable)
                        ((IHighlightable) _selectedObj.ObjectSprite).Unhighlight();

                    break;

                case 1:
                    // Play Correct Audio
                    AudioSequence correctAudio = null;

                    // Once objects are revealed, the object's own audio is placed first, in a new
                    // sequence so the shared correct sequence is left as it is.
                    if (ObjectsRevealed && _selectedObj.ObjectAudio != null)
                    {
                        correctAudio = _correctAudioSequence == null
                            ? new AudioSequence()
                            : new AudioSequence(_correctAudioSequence.Audios.ToArray());
                        correctAudio.Audios.Insert(0, _selectedObj.ObjectAudio);
                    }
                    else
                    {
                        correctAudio = _correctAudioSequence;
                    }
                    if (correctAudio != null) StateManager.WaitFor(AudioManager.Play(correctAudio));

                    // Removed so the all-found check and ForceCorrectState see only objects still
                    // hidden.
                    _correctObjects.Remove(_selectedObj);

                    if (_activityData.FoundObjectLocations.Any())
                    {
                        _selectedObj.ObjectSprite.ZIndex = Z_UI;
                        // Found objects take found-object locations in turn; e.g. with 3 locations
                        // the 4th find (_correctNum 3) uses index 3 % 3 = 0.
                        Point availablePoint = _activityData.FoundObjectLocations[_correctNum %
                                                                                  _activityData.FoundObjectLocations.Count()];
                        StateManager.WaitFor(_selectedObj.ObjectSprite.MoveTo(availablePoint, OBJ_SLIDE_TIME));
                    }
                    else
                    {
                        // With no found-object locations the object just becomes invisible.
                        _selectedObj.ObjectSprite.Opacity = 0;
                    }

                    break;

                case 2:
                    // Counters move forward only after the feedback; SetProgressDots in step 0
                    // used the values from before this find.
                    _attemptNum++;
                    _correctNum++;
                    _objNum++;
                    _objAttempts = 0;
                    EnableAllInput();

                    // Done when every remaining entry is false, i.e. only wrong-choice objects are
                    // left in the dictionary.
                    if (!_correctObjects.Any(kv => kv.Value)) // all correct objects found
                    {
                        if (_questionTimer != null) _questionTimer.Pause();
                        if (_hintTimer != null) _hintTimer.Pause();
                        StateManager.GoToState(STATE_SCENE_TRANSITION);
                    }

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 8: Incorrect

        /// <summary>
        /// Handles a press on a wrong object: counts the attempt, marks the progress dot, dims and
        /// disables the object and plays incorrect feedback.
        /// </summary>
        [State(STATE_INCORRECT)]
        public void IncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _attemptNum++;
                    _objAttempts++;
                    SetProgressDots(false);
                    MarkIncorrect(_selectedObj);
                    break;

                case 1:
                    DisableAllInput();

                    // After time is up the times-up variant is used when it exists; otherwise the
                    // regular incorrect sequence.
                    AudioSequence toUse = _timesUp && _incorrectTUAudioSequence != null
                        ? _incorrectTUAudioSequence
                        : _incorrectAudioSequence;
                    StateManager.WaitFor(AudioManager.Play(toUse));
                    break;

                case 2:
                    EnableAllInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 10: ForceCorrect

        /// <summary>
        /// After the force-correct delay, highlights every correct object still unfound, flags it
        /// as missed for the review, dims the wrong ones and plays the force-correct audio.
        /// </summary>
        [State(STATE_FORCE_CORRECT)]
        public void ForceCorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _forceCorrect = true;
                    DisableAllInput();

                    // Only objects left in _correctObjects are visited, so objects already found
                    // are skipped.
                    foreach (IHiddenObject hobj in _hiddenObjects.Where(hobj => _correctObjects.ContainsKey(hobj)))
                    {
                        if (_correctObjects[hobj])
                        {
                            // False marks an object the learner never found; this map is what the
                            // outro instruction component receives.
                            _reviewObjects[hobj.ObjectSprite] = false;
                            IHighlightable h = hobj.ObjectSprite as IHighlightable;
                            if (h == null) continue;
                            h.Highlight();
                        }
                        else MarkIncorrect(hobj);
                    }

                    // Play ForceCorrect Audio
                    if (_forceCorrectSequence != null) StateManager.WaitFor(AudioManager.Play(_forceCorrectSequence));
                    break;

                case 1:
                    EnableAllInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 9: Reward

        /// <summary>
        /// Reached by pressing an object with no IsCorrect value; step 0 does nothing and the state
        /// then only repeats its interaction.
        /// </summary>
        [State(STATE_REWARD)]
        public void RewardState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 11: SceneTransition

        /// <summary>
        /// Plays transition audio, fades the top screen and detector back in, tears down the
        /// screen's objects and timers, then goes to the next screen or, after the last one, to the
        /// outro instructions.
        /// </summary>
        [State(STATE_SCENE_TRANSITION)]
        public void SceneTransitionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_transitionAudioSequence != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_transitionAudioSequence));
                    }

                    // Fading the top layer back in covers the next screen's objects before they
                    // are created.
                    StateManager.WaitFor(_screen.TopScreen.FadeIn((float) _activityData.FadeTime));

                    StateManager.WaitFor(_detector.DetectorGraphic.FadeIn((float) _activityData.FadeTime));
                    break;

                case 1:
                    // Everything per screen is released here so FindObjectsState can rebuild it
                    // for the next _sceneNum.
                    _questionTimer.SafeDispose();
                    _hintTimer.SafeDispose();
                    _questionText.SafeDispose();
                    _questionText = null;
                    _correctObjects.Clear();
                    foreach (IHiddenObject hobj in _hiddenObjects)
                    {
                        hobj.ObjectPressed -= HObjOnObjectPressed;
                        hobj.ObjectSprite.Visible = false;
                        // Handlers are detached before disposal so a disposed object cannot raise
                        // a press.
                        hobj.Dispose(false);
                    }
                    _hiddenObjects.Clear();
                    _detector.ClearHiddenObjects();
                    break;

                case 2:
                    // _sceneNum is incremented here; e.g. with 3 screens, finishing screen 2 makes
                    // it 3, no jump happens and steps 3 and 4 start the outro instructions.
                    if (++_sceneNum < _datasetData.HiddenObjectScreenData.Count)
                        StateManager.GoToState(STATE_FIND_OBJECTS);
                    break;

                case 3:
                    _instructionType = CommonTemplateActivityData.InstructionType.Outro;
                    _stateToFollowInstructions = STATE_OUTRO;
                    break;

                case 4:
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 12: PostFeedback

        /// <summary>
        /// Records the percentage scores, disables the menu button and plays the outro instructions
        /// followed by OutroState.
        /// </summary>
        [State(STATE_POST_FEEDBACK)]
        public void PostActivityFeedbackState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Scores per skill are handed over as {correct, attempts} pairs.
                    SetPercentageScoresData(_scores);
                    NavBar.EnableButton(NavBarButton.Menu, false);
                    break;

                case 1:
                    _instructionType = CommonTemplateActivityData.InstructionType.Outro;
                    _stateToFollowInstructions = STATE_OUTRO;
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 13: Outro

        /// <summary>
        /// Final state: records scores, hides the nav bar and plays the LetsGo bundle as an
        /// instruction.
        /// </summary>
        [State(STATE_OUTRO)]
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    OverrideTimeOut = false;
                    // Built without a screen index, so a PlayOneItem bundle returns its whole list
                    // here rather than one item.
                    _letsGoAudioSequence = CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                        HOT_AudioBundleIDs.LetsGo.ToString());
                    SetPercentageScoresData(_scores);
                    NavBar.EnableButton(NavBarButton.Menu, false);
                    break;

                case 1:
                    NavBar.LegacyShow(false, false);
                    if (_letsGoAudioSequence != null) StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudioSequence));
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Keeps the detector under the pointer; presses before IntroState has created it are
        /// ignored.
        /// </summary>
        private void InputManagerOnMoved(object sender, PressEventArgs pressEventArgs)
        {
            if (_detector == null) return;
            _detector.Location = InputManager.InputPoint;
        }

        /// <summary>
        /// Routes an object press to Correct, Incorrect or Reward after rejecting presses that come
        /// from a detector jump on touch screens and presses on objects still covered by the top
        /// screen.
        /// </summary>
        private void HObjOnObjectPressed(object sender, PressEventArgs pressEventArgs)
        {
            // On touch screens the press that made the detector jump is consumed here and the jump
            // ended, so the next press is judged.
            if (_detector.Jumped && IsTouchScreen)
            {
                LoggingManager.DebugFormat("Detector jumped to pressed object; aborting object press: {0}\nargs: {1}", sender,
                    pressEventArgs);
                _detector.EndJump();
                return;
            }

            var hobj = sender as IHiddenObject;
            if (hobj == null)
            {
                LoggingManager.WarnFormat("Invalid hidden object press: {0}\nargs: {1}", sender, pressEventArgs);
                return;
            }

            // A hidden object is accepted only while the top screen is below full opacity.
            if (hobj.IsHidden && (!ObjectsRevealed))
            {
                LoggingManager.WarnFormat("Invalid Object pressed while still hidden; aborting object press: {0}\nargs: {1}",
                    sender, pressEventArgs);
                return;
            }
            _selectedObj = hobj;
            // Any accepted press postpones the next automatic hint.
            if (_hintTimer != null) _hintTimer.Restart();
            // Missing key means the object had no IsCorrect value; otherwise the stored flag picks
            // the state.
            if (!_correctObjects.ContainsKey(hobj)) StateManager.GoToState(STATE_REWARD);
            else if (_correctObjects[hobj]) StateManager.GoToState(STATE_CORRECT);
            else StateManager.GoToState(STATE_INCORRECT);
        }

        private void HintButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(STATE_HINT_BTN);
        }

        /// <summary>
        /// At expiry of the question time limit play moves to TimesUpState.
        /// </summary>
        private void QuestionTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            StateManager.GoToState(STATE_TIMES_UP);
        }

        /// <summary>
        /// The hint timer opens the same hint state as the hint button.
        /// </summary>
        private void HintTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            StateManager.GoToState(STATE_HINT_BTN);
        }

        /// <summary>
        /// At expiry of the force-correct delay the unfound correct objects are shown.
        /// </summary>
        private void ForceCorrectTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            StateManager.GoToState(STATE_FORCE_CORRECT);
        }

        #endregion

        #region General Methods

        /// <summary>
        /// Releases the screen, hint button and timers and the pointer subscription before the base
        /// class finishes.
        /// </summary>
        public override void LetsGo()
        {
            if (_hintButton != null) _hintButton.Pressed -= HintButtonOnPressed;
            _screen.Dispose();
            _hintButton.SafeDispose();
            _questionTimer.SafeDispose();
            _hintTimer.SafeDispose();
            InputManager.InputMoved -= InputManagerOnMoved;
            base.LetsGo();
        }

        /// <summary>
        /// Dims the object to INCORRECT_FADE and disables it, so it takes no more presses and is
        /// skipped by hints.
        /// </summary>
        private void MarkIncorrect(IHiddenObject hobj)
        {
            hobj.ObjectSprite.Opacity = INCORRECT_FADE;
            hobj.IsEnabled = false;
        }

        /// <summary>
        /// Counterpart of DisableAllInput: detector, user input and whichever timers exist all
        /// resume together.
        /// </summary>
        private void EnableAllInput()
        {
            _detector.Enable();
            EnableUserInput();

            if (_questionTimer != null) _questionTimer.Resume();
            if (_hintTimer != null) _hintTimer.Resume();
        }

        /// <summary>
        /// Stops presses and freezes timers while feedback plays, so no time-up or hint fires
        /// during it.
        /// </summary>
        private void DisableAllInput()
        {
            _detector.Disable();
            DisableUserInput();

            if (_questionTimer != null) _questionTimer.Pause();
            if (_hintTimer != null) _hintTimer.Pause();
        }

        /// <summary>
        /// Per skill a two-element array: [0] first-try finds, [1] all finds; e.g. skill A found
        /// first time then after a wrong press gives [1, 2].
        /// </summary>
        private readonly Dictionary<string, short[]> _scores;
        /// <summary>
        /// Last non-empty skill name seen, so screens without a skill name count toward the
        /// previous screen's skill.
        /// </summary>
        private string _currSkill = null;

        /// <summary>
        /// Adds one find to the current skill's score, counting it as correct only when true is
        /// passed; with no skill name on this or any earlier screen nothing is recorded.
        /// </summary>
        private void SetScores(bool correct)
        {
            // Set score for current Skill.
            string curSkill = _datasetData.HiddenObjectScreenData[_sceneNum].SkillName;
            if (string.IsNullOrEmpty(curSkill))
                curSkill = _currSkill;
            else
                _currSkill = curSkill;

            if (string.IsNullOrEmpty(curSkill)) return;

            short correctNum, attemptNum;

            // An existing entry is updated in place; a new skill starts at [1, 1] or [0, 1].
            if (_scores.ContainsKey(curSkill))
            {   
                if (correct) _scores[curSkill][0]++;
                _scores[curSkill][1]++;
                correctNum = _scores[curSkill][0];
                attemptNum = _scores[curSkill][1];
            }
            else
            {
                correctNum = (short) (correct ? 1 : 0);
                attemptNum = 1;
                _scores[curSkill] = new[] {correctNum, attemptNum};
            }

            if (_correctNum > _attemptNum)
                LoggingManager.WarnFormat("Num correct ({0}) greater than num possible ({1}).", correctNum, attemptNum);
        }

        /// <param name="correct">True for correct, False for incorrect</param>
        private void SetProgressDots(bool correct)
        {
            // Colors the dot for the current screen or object; without a progress component
            // nothing happens.
            if (_progress == null) return;

            // A wrong press marks the dot Incorrect at once: the screen's dot or the object's dot,
            // per OneDotPerScreen.
            if (!correct)
            {
                _progress.SetStatus(ProgressStatus.Incorrect, _activityData.OneDotPerScreen ? _sceneNum : _objNum);
                return;
            }
            if (_activityData.OneDotPerScreen)
            {
                ProgressStatus progStatus = ProgressStatus.Pending;
                // Wrong presses on this screen so far; e.g. with QuestionCountForIncorrect 2, no
                // wrong presses give Pending, 1 gives NeedsImprovement and 2 or more give
                // Incorrect, overwriting the Incorrect set by a wrong press.
                int numberOfInCorrect = (_attemptNum - _correctNum);
                if (numberOfInCorrect >= _activityData.CommonTemplateActivityData.ProgressOptions.QuestionCountForIncorrect)
                {
                    progStatus = ProgressStatus.Incorrect;
                }
                else if (numberOfInCorrect > 0)
                {
                    progStatus = ProgressStatus.NeedsImprovement;
                }
                    // progress as per current screen
                _progress.SetStatus(progStatus, _sceneNum);

            }
            else
            {
                ProgressStatus progStatus = ProgressStatus.Pending;
                // Same thresholds but counting only wrong presses since the previous find, applied
                // to this object's dot.
                if (_objAttempts >= _activityData.CommonTemplateActivityData.ProgressOptions.QuestionCountForIncorrect)
                {
                    progStatus = ProgressStatus.Incorrect;
                }
                else if (_objAttempts > 0)
                {
                    progStatus = ProgressStatus.NeedsImprovement;
                }
                _progress.SetStatus(progStatus, _objNum);
            }
        }

        /// <summary>
        /// Rebuilds the feedback sequences for the current _sceneNum and, when fixed pre-question
        /// items exist, the pre-question sequence with this screen's supplemental audio appended.
        /// </summary>
        private void ConfigureQuestionAudio()
        {
            _firstTimePreQuestionAudioSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    HOT_AudioBundleIDs.FirstTimePreQuestionAudio.ToString(), _sceneNum);
            _correctAudioSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    CommonTemplateActivityData.KnownAudioBundleIDs.Correct.ToString(), _sceneNum);
            _incorrectAudioSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    CommonTemplateActivityData.KnownAudioBundleIDs.Incorrect.ToString(), _sceneNum);
            _incorrectTUAudioSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    HOT_AudioBundleIDs.IncorrectTimesUp.ToString(), _sceneNum);
            _forceCorrectSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    HOT_AudioBundleIDs.ForceCorrect.ToString(), _sceneNum);
            _timesUpAudioSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    HOT_AudioBundleIDs.TimesUp.ToString(), _sceneNum);
            _transitionAudioSequence =
                CongfigureQuestionFeedbackAudio(_audioBundleLists, _audioPlayMethods,
                    HOT_AudioBundleIDs.Transition.ToString(), _sceneNum);

            // With no fixed pre-question items _preQuestionAudioSequence stays as it is;
            // FindObjectsState sets it to null before calling this.
            if (_preQuestionAudios == null || !_preQuestionAudios.Any()) return;
            List<IAudio> audioSequence = new List<IAudio>(_preQuestionAudios);
            
            string audioName = null;
            // Picks the name to match from this screen's data according to the mode recorded in
            // Initial_State; other modes add nothing.
            switch (_preQuestionSupplimentMatchOn)
            {
                case CommonTemplateActivityData.ResolveAudioTo.SkillName:
                    audioName = _datasetData.HiddenObjectScreenData[_sceneNum].SkillName;
                    break;

                case CommonTemplateActivityData.ResolveAudioTo.TargetAudio:
                    audioName = _datasetData.HiddenObjectScreenData[_sceneNum].TargetAudio;
                    break;
            }
            if (audioName != null)
            {
                // The supplemental list holds each name once, so at most one audio matches; an
                // empty name matches none because empty names were never loaded.
                IAudio audio = _preQuestionSupplimentalAudios.SingleOrDefault(a => a.AudioName == audioName);
                if (audio != null)
                {
                    audioSequence.Add(audio);
                }
            }
            _preQuestionAudioSequence = new AudioSequence(audioSequence.ToArray());
        }
        /// <summary>
        /// Matches the provided Audio Key with an existing Question Feedback Bundle
        /// </summary>
        /// <param name="questionFeedbAudiosDict">Audio Bundle - containing Audio Lists</param>
        /// <param name="questionFeedbackAudioPlayMethodDict">Audio Bundle - containing AudioPlayMethod Dictionary</param>
        /// <param name="key">To search in Audio Bundle</param>
        /// <param name="questionIndex">-1: All the Audio Matching the Key, else particular Audio with Matching Key and index</param>
        /// <returns></returns>
        private AudioSequence CongfigureQuestionFeedbackAudio(
            Dictionary<string, List<IAudio>> questionFeedbAudiosDict,
            Dictionary<string, CommonTemplateActivityData.AudioPlayMethod> questionFeedbackAudioPlayMethodDict,
            string key, int questionIndex = -1)
        {
            // A key with no bundle gives a null list, and the method then returns null.
            List<IAudio> _dictAudioList = questionFeedbAudiosDict.ContainsKey(key) ?  questionFeedbAudiosDict[key] : null;

            CommonTemplateActivityData.AudioPlayMethod questionFeedBackPlayMethod = questionFeedbackAudioPlayMethodDict.ContainsKey(key)
                ?  questionFeedbackAudioPlayMethodDict[key]
                : default(CommonTemplateActivityData.AudioPlayMethod);

            // A missing play method falls back to the enum default; play methods other than the
            // two handled return null.
            if (_dictAudioList != null && _dictAudioList.Any())
            {
                switch (questionFeedBackPlayMethod)
                {
                    // PlayOneItem picks the item at the screen index, e.g. 3 items and screen 4
                    // (index 3) give null; without an index it returns all items.
                    case CommonTemplateActivityData.AudioPlayMethod.PlayOneItem:
                        if (questionIndex < 0)
                        {
                            return new AudioSequence(_dictAudioList.ToArray());
                        }
                        if (_dictAudioList.Count() > questionIndex)
                        {
                            return new AudioSequence(_dictAudioList[questionIndex]);
                        }
                        break;
                    
                    // StopInterruptions always plays the whole bundle, whatever the screen.
                    case CommonTemplateActivityData.AudioPlayMethod.StopInterruptions:
                        return new AudioSequence(_dictAudioList.ToArray());
                }
            }
            return null;
        } 

        #endregion
        /// <summary>
        /// True while the top screen is partly or fully faded, as during a Fade hint or after time
        /// is up; it unlocks presses on hidden objects and object audio in CorrectState.
        /// </summary>
        private bool ObjectsRevealed {
            get { return _screen.TopScreen.Opacity < 1; }
        }
    }
}
