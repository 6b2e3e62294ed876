/*
 * Runs a slingshot quiz activity as a state machine: each [State] method is a switch on
 * StateManager.Interaction, and each case is one step. Setup loads the audio bundles and plays the
 * first-time instructions. Each question then builds its targets. The player drags from the
 * projectile to aim a row of tracers, and the last tracer picks a target. Releasing launches the
 * shot, which is scored and followed by correct, incorrect or force-correct feedback, until the
 * questions run out and the outro plays. Instruction playback is shared: a state sets
 * _instructionType and _stateToFollowInstructions and then jumps to STATE_PLAY_INSTRUCTIONS, which
 * returns to the chosen state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SelvoVel.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Manager;
using AudioType = ValneRex.Enum.AudioType;
using TextAlignment = QuaviTix.TextAlignment;

namespace SelvoVel.SlingshotTemplate
{
    /// <summary>
    /// Reads its settings from SlingshotActivityData and its questions from SlingshotDatasetData.
    /// It tracks per-skill first-attempt scores in _scores and hands them over in LetsGo.
    /// </summary>
    public class SlingshotTemplate : Activity
    {
        #region ---Constants---

        /// <summary>
        /// State ids used by the [State] attributes and StateManager.GoToState. The flow runs
        /// Initialize, instructions, Intro, SetupGame, then NewQuestion and PlayGame. From there it
        /// goes to HitTarget and then Correct, Incorrect or ForceCorrect, looping back until Outro.
        /// </summary>
        protected const int STATE_INITIALIZE = 1,
                                STATE_PLAY_INSTRUCTIONS = 2,
                                STATE_INTRO = 3,
                                STATE_SETUPGAME = 4,
                                STATE_NEWQUESTION = 5,
                                STATE_PLAYGAME = 6,
                                STATE_HITTARGET = 7,
                                STATE_CORRECT = 8,
                                STATE_INCORRECT = 9,
                                STATE_FORCECORRECT = 10,
                                STATE_OUTRO = 11;

        /// <summary>
        /// Draw order from back to front: background 10, hint 15, targets 20, falling projectile
        /// 30, projectile in flight 40, UI 50.
        /// </summary>
        protected const int Z_UI = 50,
                            Z_PROJECTILE_FG = Z_UI - 10,
                            Z_PROJECTILE_BG = Z_UI - 20,
                            Z_TARGETS = Z_UI - 30,
                            Z_HINT = Z_UI - 35,
                            Z_BACKGROUND = Z_UI - 40;

        /// <summary>
        /// Bundle ids specific to this activity, looked up by their ToString() names together with
        /// the common Correct, Incorrect and PreQuestion bundles in Initial_State.
        /// </summary>
        private enum HOT_AudioBundleIDs {
            FirstTimePreQuestionAudio,
            TimesUp,
            Transition,
            IncorrectTimesUp,
            ForceCorrect,
            Outro,
            LetsGo
        }
        /// <summary>
        /// Saved-data key holding the skin index to use on the next run; LetsGo writes the next
        /// skin in rotation under it.
        /// </summary>
        protected const string KEY_SKIN = "skinNum";
        /// <summary>
        /// Placeholder in asset names that GetSkinName replaces with the current skin name.
        /// </summary>
        private const string VAR_SKIN = "%SKIN%";

        #endregion

        #region ---Fields---

        private readonly ICommonTemplateItemsFactory _commonTemplateItemsFactory;
        private readonly SlingshotActivityData _activityData;
        private readonly SlingshotDatasetData _datasetData;

        /// <summary>
        /// Recreated each time STATE_PLAY_INSTRUCTIONS finds an instruction set; the previous one
        /// is disposed first.
        /// </summary>
        private IInstructionComponent _instructionComponent;
        private AudioSequence _firstTimePreQuestionAudioSequence;
        private AudioSequence _preQuestionAudioSequence;
        private AudioSequence _correctAudioSequence;
        private AudioSequence _incorrectAudioSequence;
        private AudioSequence _forceCorrectSequence;
        private AudioSequence _transitionAudioSequence;
        private AudioSequence _outroAudioSequence;
        private AudioSequence _letsGoAudioSequence;

        private CommonTemplateActivityData.InstructionType _instructionType = CommonTemplateActivityData.InstructionType.Normal;
        /// <summary>
        /// Target of the jump made when the instruction component completes, or made at once when
        /// no instruction set exists for _instructionType.
        /// </summary>
        private int _stateToFollowInstructions;
        private InstructionSet _instructionSet;
        private readonly IProgressComponent _progress;
        /// <summary>
        /// Play method per bundle key, filled only for bundles that have at least one audio item.
        /// </summary>
        private Dictionary<string, CommonTemplateActivityData.AudioPlayMethod> _audioPlayMethods;
        /// <summary>
        /// Per bundle key, the resolved clips in bundle order; CongfigureQuestionFeedbackAudio
        /// indexes each entry by question number.
        /// </summary>
        private Dictionary<string, List<ResolvedAudio>> _audioBundleLists;

        private ISprite _projectile;
        private IAnimation _slingshotBack,
                            _slingshotRelease;
        /// <summary>
        /// Wait event of the release animation, started in HitTargetState step 0 and awaited in
        /// step 3, so the animation runs while the projectile flies.
        /// </summary>
        private WaitEvent _slingshotWaitEvent;
        private List<SlingshotTarget> _targets;
        /// <summary>
        /// Target under the last tracer while aiming, set by PressMoved; it is null when no enabled
        /// target overlaps, and a release then does nothing.
        /// </summary>
        private SlingshotTarget _selectedTarget;
        private List<IGraphic> _tracers; 
        private ISprite _background;
        private IText _questionText;
        private ISprite _questionSprite;
        private readonly List<IGraphic> _decorationGraphics;

        /// <summary>
        /// True between a press on the projectile and the next PressEnded; PressMoved and
        /// PressEnded act only while it is set.
        /// </summary>
        private bool _aiming;
        /// <summary>
        /// Index into SkinNames, or -1 when the activity has no skins, in which case asset names
        /// are used unchanged.
        /// </summary>
        private readonly int _skin;
        /// <summary>
        /// _totalIncorrect counts misses on the current question only and is reset in
        /// NewQuestionState. _questionNum starts at -1 so the first increment selects question 0.
        /// </summary>
        private int _totalCorrect,
                    _totalIncorrect,
                    _questionNum,
                    _maxIncorrect;
        /// <summary>
        /// Keyed by skill name; each entry is created the first time a question with that skill
        /// comes up.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _scores;

        #endregion

        /// <summary>
        /// Reads activity and dataset data, sizes the progress component to the question count, and
        /// picks the skin. The skin comes from the saved KEY_SKIN value: a non-numeric value or one
        /// outside 0..SkinNames.Length-1 is logged and replaced by 0. With three skins a saved "5"
        /// becomes 0.
        /// </summary>
        public SlingshotTemplate(ActivityDependencies dependencies, IProgressComponentFactory progressFactory, ICommonTemplateItemsFactory commonTemplateItemsFactory) : base(dependencies)
        {
            _commonTemplateItemsFactory = commonTemplateItemsFactory;
            var myData = new SlingshotDataProvider(DynamicDataProvider) { Logger = LoggingManager };
            _activityData = myData.GetActivityData();
            _datasetData = myData.GetDatasetData(DataSet);
            // One progress step per question in the dataset.
            _progress = progressFactory.CreateProgressComponent(_datasetData.QuestionData.Count, _activityData.CommonTemplateActivityData.ProgressOptions);

            //Initialize optional objects
            _decorationGraphics = new List<IGraphic>();

            _aiming = false;
            _scores = new Dictionary<string, ActivityPercentageData>();

            // Skins apply only when at least one skin name is configured; otherwise _skin stays -1
            // and no skin is saved in LetsGo.
            if (_activityData.SkinNames != null && _activityData.SkinNames.Length > 0)
            {
                try
                {
                    // A value that is not an integer throws FormatException and is mapped to -1,
                    // which the range check below turns into 0.
                    _skin = Convert.ToInt32(GetActivitySpecific(KEY_SKIN));
                }
                catch (FormatException)
                {
                    _skin = -1;
                }

                if (_skin < 0 || _skin >= _activityData.SkinNames.Length)
                {
                    LoggingManager.WarnFormat(
                        @"Invalid skin number: ""{0}""  Must be between 0 (inclusive) and number of available skins (exclusive). Defaulting to 0.", _skin);
                    _skin = 0;
                }
            }
            else
            {
                _skin = -1;
            }
        }

        #region ---States---

        /// <summary>
        /// Step 0 loads every audio bundle and the progress component's media. Step 1 hides the
        /// progress bar and queues the first-time instructions, to be followed by the intro. Step 2
        /// starts them.
        /// </summary>
        [State(STATE_INITIALIZE)]
        public void Initial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: //---Load audio for instructions---
                    _audioPlayMethods = new Dictionary<string, CommonTemplateActivityData.AudioPlayMethod>();
                    _audioBundleLists = new Dictionary<string, List<ResolvedAudio>>();

                    // Every bundle key this activity can play. A key that has no bundle, or whose
                    // bundle has no items, gets no entry in either dictionary, and its sequences
                    // come out null later.
                    List<string> keys = new List<string>() {
                        CommonTemplateActivityData.KnownAudioBundleIDs.Correct.ToString(),
                        CommonTemplateActivityData.KnownAudioBundleIDs.Incorrect.ToString(),
                        CommonTemplateActivityData.KnownAudioBundleIDs.PreQuestion.ToString(),
                        HOT_AudioBundleIDs.FirstTimePreQuestionAudio.ToString(),
                        HOT_AudioBundleIDs.TimesUp.ToString(),
                        HOT_AudioBundleIDs.Transition.ToString(),
                        HOT_AudioBundleIDs.IncorrectTimesUp.ToString(),
                        HOT_AudioBundleIDs.ForceCorrect.ToString(),
                        HOT_AudioBundleIDs.Outro.ToString(),
                        HOT_AudioBundleIDs.LetsGo.ToString()
                    };

                    // Cache of per-question clip arrays keyed by resolve type, so that bundles
                    // sharing a resolve type load each question's clip only once.
                    Dictionary<CommonTemplateActivityData.ResolveAudioTo, List<IAudio>> loadedQuestionAudios =
                        new Dictionary<CommonTemplateActivityData.ResolveAudioTo, List<IAudio>>();

                    foreach(var bundle in keys)
                    {
                        // SingleOrDefault throws if two bundles share the same key; when none
                        // matches, the default pair has a null Value and the key is skipped.
                        var data = _activityData.CommonTemplateActivityData.AudioInstructionBundles.SingleOrDefault(a => a.Key == bundle);
                        if (data.Value == null || !data.Value.AudioItems.Any()) continue;

                        _audioPlayMethods[bundle] = data.Value.PlayMethod;
                        _audioBundleLists[bundle] = new List<ResolvedAudio>();

                        foreach (var audio in data.Value.AudioItems)
                        {
                            if(audio.ResolveNameTo == CommonTemplateActivityData.ResolveAudioTo.MediaName)
                            {
                                // One clip, the same for every question (and for the setup, index -1).
                                _audioBundleLists[bundle].Add(new ResolvedAudio(CommonTemplateActivityData.ResolveAudioTo.One, InitializeAudio(audio.Name, audio.AudioType, AudioRequirement.Low, true)));
                                continue;
                            }

                            // Builds one clip per question in QuestionData order, so that array
                            // index i is question i. GetResolvedAudioName throws for resolve types
                            // other than SkillName and CorrectAnswerAudio.
                            if(!loadedQuestionAudios.ContainsKey(audio.ResolveNameTo))
                            {
                                loadedQuestionAudios[audio.ResolveNameTo] = new List<IAudio>();

                                foreach (SlingshotQuestionData scene in _datasetData.QuestionData)
                                {
                                    loadedQuestionAudios[audio.ResolveNameTo].Add(InitializeAudio(GetResolvedAudioName(audio.ResolveNameTo, scene), AudioType.SFX, AudioRequirement.Low, true));
                                }
                            }

                            // The same cached array is shared by every bundle entry that uses this
                            // resolve type.
                            _audioBundleLists[bundle].Add(new ResolvedAudio(audio.ResolveNameTo, loadedQuestionAudios[audio.ResolveNameTo].ToArray()));
                        }
                    }

                    // Only a progress component that implements IDownloadable is waited on.
                    if (_progress != null && _progress is IDownloadable)
                    {
                        StateManager.WaitFor((_progress as IDownloadable).Download());
                    }

                    break;
                case 1: //---Hide Progress Bar---
                    if (_progress != null) _progress.Hide();
                    // These two fields are the parameters read by PlayInstructionsState.
                    _instructionType = CommonTemplateActivityData.InstructionType.FirstTime;
                    _stateToFollowInstructions = STATE_INTRO;
                    break;
                case 2: //--Play Instructions--
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the instructions of type _instructionType and then goes to
        /// _stateToFollowInstructions. The instructions can receive the correct percentage as
        /// feedback. Steps 1 and 2 download the media and start the component, registered as
        /// interruptible until its completion handler runs.
        /// </summary>
        [State(STATE_PLAY_INSTRUCTIONS)]
        public void PlayInstructionsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //---Create Instructions---
                    _instructionSet = _activityData.CommonTemplateActivityData.GetActivityInstructions(_instructionType);
                    if (_instructionSet != null)
                    {
                        if (_instructionComponent != null) _instructionComponent.Dispose();
                        //compute correct percentage so we can use it for instructional feedback
                        var totalResponded = _totalCorrect + _totalIncorrect;
                        // Integer percentage of correct answers among all answers: 3 correct and 1
                        // incorrect give 3*100/4 = 75. With no answers it is 0 and nothing is
                        // divided.
                        totalResponded = totalResponded <= 0 ? 0 : _totalCorrect * 100 / totalResponded;

                        _instructionComponent = _commonTemplateItemsFactory.CreateInstructionComponent(MediaSet, _instructionSet, totalResponded) as IInstructionComponent;

                        // The handler unregisters the component before leaving, so the interrupt
                        // registration made in step 2 does not outlive the instructions.
                        _instructionComponent.CompletedActionEventHandler += (sender, args) =>
                        {
                            StateManager.UnRegisterInterruptible(_instructionComponent);
                            StateManager.GoToState(_stateToFollowInstructions);
                        };
                    }
                    else
                    {
                        // No instructions of this type: continue straight to the follow-up state,
                        // and steps 1 and 2 are not reached.
                        StateManager.GoToState(_stateToFollowInstructions);
                    }
                    break;

                case 1: //---Wait for instruction media to be downloaded---
                    StateManager.WaitFor(_instructionComponent.DownloadMedia());
                    break;

                case 2:
                    // Play Common Template Activity Instructions
                    StateManager.RegisterInterruptible(_instructionComponent);
                    _instructionComponent.Start();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Resets the question counter and the miss limit, shows and optionally centres the
        /// progress component, and then plays the get-ready instructions before setup.
        /// </summary>
        [State(STATE_INTRO)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // NewQuestionState pre-increments this, so the first question shown is index
                    // 0.
                    _questionNum = -1;
                    _maxIncorrect = _activityData.MaxIncorrects;

                    if (_progress != null)
                    {
                        _progress.Initialize();
                        if (_activityData.CommonTemplateActivityData.ProgressOptions.CenterProgressComponent)
                        {
                            _progress.CenterOnOrientation(_activityData.CommonTemplateActivityData.ProgressOptions.CenterAt);
                        }
                        _progress.Show();
                    }
                    break;
                case 1:
                    _instructionType = CommonTemplateActivityData.InstructionType.GetReady;
                    _stateToFollowInstructions = STATE_SETUPGAME;
                    break;
                case 2:
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 creates the background, projectile, slingshot animations, tracers and
        /// decorations, using skin-resolved names. Step 1 places and layers them and hooks the
        /// projectile press. Step 2 plays the first-time pre-question audio before the first
        /// question.
        /// </summary>
        [State(STATE_SETUPGAME)]
        public void SetupGameState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Called without a question index, so it resolves with -1.
                    _firstTimePreQuestionAudioSequence = CongfigureQuestionFeedbackAudio(HOT_AudioBundleIDs.FirstTimePreQuestionAudio.ToString());

                    _background = InitializeGraphic(GetSkinName(_activityData.BackgroundName));

                    _targets = new List<SlingshotTarget>();
                    _projectile = InitializeGraphic(GetSkinName(_activityData.ProjectileSprite));
                    _slingshotBack = InitializeAnimation(GetSkinName(_activityData.SlingshotBackName));
                    _slingshotRelease = InitializeAnimation(GetSkinName(_activityData.SlingshotReleaseName));

                    _tracers = new List<IGraphic>();
                    // TracerNum tracers are created; AimTracers spaces them evenly from the
                    // projectile to the press point.
                    for (var i = 0; i < _activityData.TracerNum; ++i)
                    {
                        _tracers.Add(InitializeGraphic(GetSkinName(_activityData.TracerSprite)));
                    }

                    //optional decorations
                    foreach (var data in _activityData.DecorationGraphicData)
                    {
                        _decorationGraphics.Add(InitializeGraphic(GetSkinName(data.Name)));
                    }
                    break;
                case 1:
                    //position main sprites
                    _background.Location = Point.Origin;
                    _background.ZIndex = Z_BACKGROUND;

                    //position tracers
                    for (var i = 0; i < _tracers.Count; ++i)
                    {
                        var tracer = _tracers[i];
                        tracer.CenterRegPoint();
                        // Scale goes linearly from 1 towards TracerShrink: with 4 tracers and
                        // TracerShrink 0.5 the scales are 1, 0.875, 0.75 and 0.625, so the last
                        // tracer never reaches TracerShrink itself.
                        tracer.Resize(1 + ((double)i/(double)_tracers.Count)*(_activityData.TracerShrink - 1));
                        tracer.ZIndex = Z_UI;
                    }

                    _projectile.ZIndex = Z_PROJECTILE_FG;
                    _projectile.CenterRegPoint();
                    _projectile.Visible = true;
                    _projectile.Location = _activityData.ProjectileStartLoc;
                    // A press on the projectile starts aiming; see Projectile_PressBegan.
                    _projectile.PressBegan += Projectile_PressBegan;
                    _projectile.Enable();

                    // Back and release animations share one location and are swapped by visibility
                    // during a shot.
                    _slingshotBack.Location = _activityData.SlingshotLocation;
                    _slingshotBack.ZIndex = Z_UI;
                    _slingshotBack.Visible = true;

                    _slingshotRelease.Location = _activityData.SlingshotLocation;
                    _slingshotRelease.ZIndex = Z_UI;
                    _slingshotRelease.Visible = false;

                    //Add decorations if there are any
                    for (int i = 0; i < _decorationGraphics.Count; i++)
                    {
                        var graphic = _decorationGraphics[i];
                        // Decoration graphics were created in DecorationGraphicData order, so
                        // index i pairs each graphic with its data.
                        var data = _activityData.DecorationGraphicData[i];

                        graphic.Location = data.Location;
                        graphic.ZIndex = data.ZIndex;
                        graphic.Visible = true;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_firstTimePreQuestionAudioSequence));
                    break;
                case 3:
                    StateManager.GoToState(STATE_NEWQUESTION);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Advances to the next question or, past the last one, plays the outro instructions and
        /// then the outro. Step 1 rebuilds the targets and question text or graphic. Step 2 lays
        /// them out, step 3 plays the pre-question audio, and step 4 starts play.
        /// </summary>
        [State(STATE_NEWQUESTION)]
        public void NewQuestionState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _selectedTarget = null;
                    // Misses are counted per question, so first-attempt scoring and the
                    // force-correct limit start fresh.
                    _totalIncorrect = 0;

                    ResetProjectile();

                    // With 5 questions, _questionNum goes 0..4; the sixth increment gives 5 and
                    // leads to the outro.
                    if ((++_questionNum) >= _datasetData.QuestionData.Count)
                    {
                        _instructionType = CommonTemplateActivityData.InstructionType.Outro;
                        _stateToFollowInstructions = STATE_OUTRO;
                        StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    }
                    else if(_transitionAudioSequence != null)
                    {
                        // The transition sequence was built by ConfigureQuestionAudio for the
                        // previous question, so none plays before the first question.
                        StateManager.WaitFor(AudioManager.PlayInstruction(_transitionAudioSequence));
                    }

                    break;

                case 1:
                    var skillName = _datasetData.QuestionData[_questionNum].SkillName;
                    // The score entry is created before any answer so ScoreQuestion can index it
                    // directly.
                    if (!_scores.ContainsKey(skillName))
                    {
                        _scores[skillName] = new ActivityPercentageData() { NumCorrect = 0, NumPossible = 0 };
                    }
                    // Rebuilds the pre-question, correct, incorrect, force-correct and transition
                    // sequences for this question.
                    ConfigureQuestionAudio(_questionNum);

                    //---Cleanup old question---
                    foreach (var target in _targets)
                    {
                        var sprite = target;
                        sprite.SafeDispose();
                    }

                    _targets.Clear();
                    _questionSprite.SafeDispose();

                    //---Setup new question---
                    var indices = new List<int>();
                    // When randomised, display slot i shows the data at a shuffled index; the
                    // sprites, text, graphic and audio of one data entry stay together.
                    var randomize = _activityData.RandomizeTargets;
                    if (randomize)
                    {
                        for (var i = 0; i < _datasetData.QuestionData[_questionNum].TargetData.Count; i++)
                        {
                            indices.Add(i);
                        }
                        indices.Shuffle(RandomFactory);

                    }

                    for (var i = 0; i < _datasetData.QuestionData[_questionNum].TargetData.Count; ++i)
                    {
                        var index = randomize ? indices[i] : i;
                        var data = _datasetData.QuestionData[_questionNum].TargetData[index];

                        // Skin sprites are chosen by display slot i, not by data index, so the
                        // look of each position is the same every question. An after-hit sprite is
                        // an animation when AnimatedHit is set, and is omitted when no after-hit
                        // sprites are configured. Word box, text, graphic and audio are each null
                        // when their source is empty.
                        var target = new SlingshotTarget(
                            InitializeGraphic(GetSkinName(_activityData.BeforeHitSprites.GetMod(i)), null, true ),
                            _activityData.AfterHitSprites != null && _activityData.AfterHitSprites.Any()
                                ? (_activityData.AnimatedHit 
                                    ? InitializeAnimation(GetSkinName(_activityData.AfterHitSprites.GetMod(i))) 
                                    : (ISprite)InitializeGraphic(GetSkinName(_activityData.AfterHitSprites.GetMod(i))))
                                : null,
                            _activityData.WordBoxSprites == null || !_activityData.WordBoxSprites.Any()?null:InitializeGraphic(GetSkinName(_activityData.WordBoxSprites.GetMod(i))),
                            string.IsNullOrEmpty(data.Text) ? null:InitializeText(data.Text)  ,
                            string.IsNullOrEmpty(data.GraphicName) ? null : InitializeGraphic(data.GraphicName),
                            string.IsNullOrEmpty(data.AudioName) ? null : InitializeAudio(data.AudioName, AudioType.SFX, AudioRequirement.Low, true),
                            Factory.RectangleFactory )
                            {
                                // ResponseNum is recorded in the scored responses; IsCorrect
                                // decides hit or miss and the next state.
                                IsCorrect = data.IsCorrect,
                                ResponseNum = data.Response
                            };
                        _targets.Add(target);
                    }

                    var question = _datasetData.QuestionData[_questionNum].QuestionText;
                    if (!string.IsNullOrEmpty(question))
                    {
                        // The question text object is created once and reused with SetText on
                        // later questions, keeping its style and placement.
                        if (_questionText == null)
                        {
                            _questionText = InitializeText(question, _activityData.QuestionFontSize);
                            _questionText.SetColor(_activityData.QuestionColor);
                            _questionText.Width = _activityData.QuestionWidth;
                            _questionText.Location = _activityData.QuestionLocation;
                            _questionText.ZIndex = Z_UI;
                        }
                        else
                        {
                            _questionText.SetText(question);
                        }
                    }

                    _questionSprite.SafeDispose();
                    _questionSprite = null;
                    // The question graphic is replaced every question and stays null when the
                    // question has none.
                    var imageName = _datasetData.QuestionData[_questionNum].QuestionGraphicName;
                    if (!string.IsNullOrEmpty(imageName))
                    {
                        _questionSprite = InitializeGraphic(imageName);
                    }
                    break;
                case 2:

                    //---Position new question---
                    foreach (var target in _targets)
                    {
                        target.ZIndex = Z_TARGETS;
                        // Each target is placed at the location matching its position in _targets,
                        // so TargetLocs needs at least as many entries as targets.
                        target.Location = _activityData.TargetLocs[_targets.IndexOf(target)];

                        if (target.IconGraphic != null) target.IconGraphic.Location = _activityData.IconOffset;
                        if (target.WordBox != null) target.WordBox.Location = _activityData.WordBoxOffset;
                        // HitPoint and MissPoints are offsets from the target location used to
                        // pick the landing point in HitTargetState.
                        target.HitPoint = _activityData.HitPoint;
                        target.MissPoints = _activityData.MissPoints;

                        if (target.Text != null)
                        {
                            // A TextWidth of 0 or less keeps the text's own width; the text is
                            // centred and then shifted by TextOffset.
                            if(_activityData.TextWidth > 0) target.Text.Width = _activityData.TextWidth;
                            target.Text.TextAlignment = TextAlignment.Center;
                            target.CenterText();
                            target.Text.Location += _activityData.TextOffset;
                        }

                        // Only enabled targets can be selected while aiming.
                        target.IsEnabled = true;
                    }

                    if (_questionSprite != null)
                    {
                        _questionSprite.ZIndex = Z_HINT;
                        _questionSprite.Location = _activityData.QuestionGraphicLocation;
                    }

                    break;

                case 3:
                    if (_preQuestionAudioSequence != null)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_preQuestionAudioSequence));
                    }
                    break;

                case 4:
                    StateManager.GoToState(STATE_PLAYGAME);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Resets the projectile, plays the slingshot pull-back while the projectile moves down by
        /// PullDistance and grows to ProjectileGrow over PullTime, swaps in the release animation,
        /// and then enables input for aiming.
        /// </summary>
        [State(STATE_PLAYGAME)]
        public void PlayGameState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _selectedTarget = null;
                    ResetProjectile();
                    break;

                case 1:
                    // The three waits are set in the same step, so the pull animation, the move
                    // and the resize run together.
                    StateManager.WaitFor(_slingshotBack.Play());
                    StateManager.WaitFor(_projectile.MoveTo(new Point(_projectile.X, _projectile.Y + _activityData.PullDistance), (float)_activityData.PullTime));
                    StateManager.WaitFor(_projectile.ResizeTo(_activityData.ProjectileGrow, _activityData.PullTime));
                    break;

                case 2:
                    // The release sprite is shown in its first frame, ready to play when a shot is
                    // fired; the back animation is rewound for the next pull.
                    _slingshotBack.Visible = false;
                    _slingshotRelease.Visible = true;
                    _slingshotBack.Rewind();
                    break;

                case 3:
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs the shot for _selectedTarget. Step 0 disables input, unhighlights the target, waits
        /// for any release delay and starts the release animation. Step 1 flies to the landing
        /// point. Steps 2 and 3 let the projectile fall and restore the slingshot. Step 4 goes to
        /// the correct or incorrect state.
        /// </summary>
        [State(STATE_HITTARGET)]
        public void HitTargetState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off until PlayGameState or OutroState enables it again.
                    DisableUserInput();

                    //unhighlight currently highlighted target so that it's hit-state doesn't appear highlighted
                    var highlightable = _selectedTarget.BeforeHitSprite as IHighlightable;
                    if (highlightable != null) highlightable.Unhighlight();

                    //---Delay before release---
                    if (_activityData.ReleaseDelayTime > 0)
                    {
                        StateManager.WaitFor(Delay(_activityData.ReleaseDelayTime));
                    }
                    _slingshotWaitEvent = _slingshotRelease.Play();

                    
                    break;

                // A correct target is hit at its HitPoint; a wrong one is missed at a random
                // MissPoints entry, so MissPoints needs at least one entry.
                case 1:
                    //---Pick destination point---
                    var dest = _selectedTarget.IsCorrect
                                ? _selectedTarget.Location + _selectedTarget.HitPoint
                                : _selectedTarget.Location + _selectedTarget.MissPoints[RandomFactory.Next(_selectedTarget.MissPoints.Length)];

                    StateManager.WaitFor(_projectile.MoveTo(dest, (float)_activityData.AirTime));
                    StateManager.WaitFor(_projectile.ResizeTo(_activityData.ProjectileShrink, _activityData.AirTime));
                    break;

                case 2:
                    // When the projectile does not fall, this step ends here and the target is not
                    // marked as hit.
                    if (!_activityData.ProjectileFalls) return;

                    if (_selectedTarget.IsCorrect) _selectedTarget.IsHit = true;

                    //deal with projectile rotating in front of characters
                    _projectile.ZIndex = Z_PROJECTILE_BG;

                    //---Fall off screen---
                    StateManager.WaitFor(_projectile.MoveTo(new Point(_projectile.X, 800 + _projectile.Height), (float)_activityData.FallTime, EaseType.In));
                    // The projectile turns 180 degrees around its registration point over the same
                    // FallTime as the drop, both easing in.
                    StateManager.WaitFor(_projectile.RotateToAroundPoint(180, (float)_activityData.FallTime, _projectile.RegPoint, EaseType.In,0, Axis.Z));
                    
                    break;

                case 3:
                    if (_activityData.ProjectileDisappears)
                    {
                        _projectile.Visible = false;
                    }
                    //---Ending---
                    StateManager.WaitFor(Delay(1000));
                    // Also waits for the release animation started in step 0 before swapping the
                    // slingshot back.
                    StateManager.WaitFor(_slingshotWaitEvent);

                    _slingshotBack.Visible = true;
                    _slingshotRelease.Visible = false;
                    _slingshotRelease.Rewind();
                    break;

                case 4:
                    // Chosen by the selected target, not by any score.
                    var state = _selectedTarget.IsCorrect ? STATE_CORRECT : STATE_INCORRECT;
                    StateManager.GoToState(state);
                    break;
            }
        }

        /// <summary>
        /// Scores the answer, plays the correct feedback, and then plays the progress instructions
        /// before moving on to the next question.
        /// </summary>
        [State(STATE_CORRECT)]
        public void CorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    ScoreQuestion(true);
                    break;

                case 1:
                    //GiveFeedback Correct
                    if (_correctAudioSequence != null) StateManager.WaitFor(AudioManager.Play(_correctAudioSequence));
                    break;
                case 2:
                    _instructionType = CommonTemplateActivityData.InstructionType.ProgressNormal;
                    _stateToFollowInstructions = STATE_NEWQUESTION;
                    StateManager.GoToState(STATE_PLAY_INSTRUCTIONS);
                    break;
            }
        }

        /// <summary>
        /// Scores the miss, grays and disables the missed target so it cannot be chosen again,
        /// plays the incorrect feedback, and then either lets the player aim again or forces the
        /// correct answer.
        /// </summary>
        [State(STATE_INCORRECT)]
        public void IncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    ScoreQuestion(false);
                    _selectedTarget.Gray();
                    _selectedTarget.Disable();
                    break;
                case 1:
                    //give feedback for incorrect
                    if (_incorrectAudioSequence != null) StateManager.WaitFor(AudioManager.Play(_incorrectAudioSequence));
                    break;
                case 2:
                    // ScoreQuestion has already counted this miss: with MaxIncorrects 2, the first
                    // miss gives 1 and returns to play, while the second gives 2 and forces the
                    // answer.
                    StateManager.GoToState(_totalIncorrect >= _maxIncorrect ? STATE_FORCECORRECT : STATE_PLAYGAME);
                    break;
            }
        }

        /// <summary>
        /// Grays and disables every wrong target, so only correct targets remain selectable, plays
        /// the force-correct feedback, and returns to play for another shot.
        /// </summary>
        [State(STATE_FORCECORRECT)]
        public void ForceCorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    foreach (var target in _targets.Where(t => !t.IsCorrect))
                    {
                        target.Gray();
                        target.Disable();
                    }
                    break;
                case 1:
                    //give feedback for force correct
                    if (_forceCorrectSequence != null) StateManager.WaitFor(AudioManager.Play(_forceCorrectSequence));
                    break;
                case 2:
                    StateManager.GoToState(STATE_PLAYGAME);
                    break;
            }
        }

        /// <summary>
        /// Builds the outro and let's-go sequences with no question index, plays the outro, changes
        /// the navigation bar, plays the let's-go audio, and enables input.
        /// </summary>
        [State(STATE_OUTRO)]
        public void OutroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _outroAudioSequence = CongfigureQuestionFeedbackAudio(HOT_AudioBundleIDs.Outro.ToString());
                    break;
                case 1:
                    _letsGoAudioSequence = CongfigureQuestionFeedbackAudio(HOT_AudioBundleIDs.LetsGo.ToString());
                    if (_outroAudioSequence != null) StateManager.WaitFor(AudioManager.PlayInstruction(_outroAudioSequence));
                    break;
                case 2:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;
                case 3:
                    NavBar.LegacyShow(false, false);
                    if (_letsGoAudioSequence != null) StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudioSequence));
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region ---Event Handlers---

        /// <summary>
        /// Ends aiming and hides the tracers. If a target was under the last tracer the shot fires;
        /// otherwise the player can press the projectile again.
        /// </summary>
        public override void PressEnded(Point pressPoint, ISprite sprite)
        {
            if (_aiming)
            {
                _aiming = false;

                if (_tracers != null)
                {
                    foreach (var tracer in _tracers)
                    {
                        tracer.Visible = false;
                    }
                }

                if(_selectedTarget != null) StateManager.GoToState(STATE_HITTARGET);
            }
            base.PressEnded(pressPoint, sprite);
        }

        /// <summary>
        /// While aiming, lays out the tracers towards the press point and selects the first enabled
        /// target overlapping the last tracer. Highlights are refreshed and the target's audio is
        /// played only when the selection changes, so moving over the same target does not replay
        /// it.
        /// </summary>
        public override void PressMoved(Point pressPoint, ISprite sprite)
        {
            if (_aiming)
            {
                AimTracers(pressPoint);

                //find target w/in range of strongest tracer
                var oldTarget = _selectedTarget;
                _selectedTarget = _targets.FirstOrDefault(t => t.IsEnabled && t.IsOverlapping(_tracers.Last().Location));

                //if a new target is found, highlight it and all others unhighlighted
                if (oldTarget != _selectedTarget)
                {
                    UpdateTargetHighlights();

                    if (_selectedTarget != null) PlayTargetAudio();
                }
            }
            base.PressMoved(pressPoint, sprite);
        }

        #endregion

        #region ---OtherEvent Handlers---

        /// <summary>
        /// Starts aiming and immediately runs PressMoved with the press point, so tracers and
        /// selection are placed before the first move.
        /// </summary>
        private void Projectile_PressBegan(object sender, PressEventArgs e)
        {
            _aiming = true;
            if (_tracers == null) return;
            foreach (var tracer in _tracers)
            {
                tracer.Visible = true;
            }
            PressMoved(e.Point, sender as ISprite);
        }

        #endregion

        #region ---Public Methods---

        /// <summary>
        /// Hands the per-skill scores over before finishing. With skins it saves the next skin
        /// index, wrapping around: with 3 skins, skin 2 saves "0".
        /// </summary>
        public override void LetsGo()
        {
            SetPercentageScoresData(_scores);
            if (_skin >= 0)
            {
                SetSavedData(new Dictionary<string, string>() {{KEY_SKIN, ((_skin + 1) % _activityData.SkinNames.Length).ToString()}});
            }
            base.LetsGo();
        }

        #endregion

        #region ---Private Methods---

        /// <summary>
        /// Replaces VAR_SKIN with the current skin name; for example, "bg_%SKIN%" with skin names
        /// {"forest","beach"} and skin 1 gives "bg_beach". Without skins the name is returned
        /// unchanged.
        /// </summary>
        private string GetSkinName(string str)
        {
            if (_skin < 0) return str;
            return str.Replace(VAR_SKIN, _activityData.SkinNames[_skin]);
        }

        /// <summary>
        /// Only a first attempt counts towards NumPossible and NumCorrect. Every attempt is added
        /// to Responses with its attempt number: after two misses a correct answer is attempt 3,
        /// and the first miss is recorded as attempt 1 because the counter is incremented first.
        /// The question number recorded is 1-based.
        /// </summary>
        private void ScoreQuestion(bool correct)
        {
            var skillName = _datasetData.QuestionData[_questionNum].SkillName;

            if (_totalIncorrect == 0)
            {
                _scores[skillName].NumPossible++;
                if (correct) _scores[skillName].NumCorrect++;
            }

            if (!correct) _totalIncorrect++;

            _scores[skillName].Responses.Add(new ActivityQuestionInfo(
                (short)(correct ? _totalIncorrect + 1 : _totalIncorrect),
                (short)(_questionNum + 1),
                _selectedTarget.ResponseNum));
        }

        /// <summary>
        /// Puts the projectile back at its start, unrotated, at scale 1, visible and in front,
        /// undoing the pull, flight and fall.
        /// </summary>
        private void ResetProjectile()
        {
            _projectile.Visible = true;
            _projectile.Location = _activityData.ProjectileStartLoc;
            _projectile.Rotation = 0;
            _projectile.Resize(1);

            _projectile.ZIndex = Z_PROJECTILE_FG; //bring to front
        }

        /// <summary>
        /// Clamps the press point into AimArea and mirrors X as XMax minus X, then spaces the
        /// tracers evenly from the projectile's start offset to that point. With start (0,0),
        /// target (300,400) and 4 tracers the step is (75,100), and the tracers land at (75,100),
        /// (150,200), (225,300) and (300,400).
        /// </summary>
        private void AimTracers(Point pressPoint)
        {
            //clamp point within aim area
            var aimArea = _activityData.AimArea;
            var clamped = new Point(pressPoint.X.Clamp(aimArea.XMin, aimArea.XMax),
                pressPoint.Y.Clamp(aimArea.YMin, aimArea.YMax));
            // With XMin 100 and XMax 500, a press at X 200 gives 500 - 200 = 300.
            clamped.X = aimArea.XMax - clamped.X; //flip in x-axis

            //start position
            var start = _projectile.Location + _activityData.TracerStartOffset;
            var size = clamped - start;
            //divide into equal segments
            size = size.Scale(1.0 / _tracers.Count);

            //position tracers accordingly
            _tracers.First().Location = start + size;
            // Each tracer is one step past the previous one, so the last tracer sits on the
            // mirrored point that PressMoved tests against.
            for (var i = 1; i < _tracers.Count; ++i)
            {
                _tracers[i].Location = _tracers[i - 1].Location + size;
            }
        }

        /// <summary>
        /// Highlights only the selected target and clears the rest; targets whose before-hit sprite
        /// is not IHighlightable are skipped.
        /// </summary>
        private void UpdateTargetHighlights()
        {
            foreach (var target in _targets)
            {
                var highlightable = target.BeforeHitSprite as IHighlightable;
                if (highlightable == null) continue;

                if (target == _selectedTarget) highlightable.Highlight();
                else highlightable.Unhighlight();
            }
        }

        /// <summary>
        /// Plays the selected target's clip, which is null when the target data had no audio name.
        /// </summary>
        private void PlayTargetAudio()
        {
            AudioManager.Play(_selectedTarget.TargetAudio);
        }

        /// <summary>
        /// Gives the clip name for one question: its skill name, or the audio name of its first
        /// correct target. CorrectAnswerAudio throws if the question has no correct target, and any
        /// other resolve type throws ArgumentException.
        /// </summary>
        private static string GetResolvedAudioName(CommonTemplateActivityData.ResolveAudioTo resolveTo, SlingshotQuestionData scene)
        {
            switch(resolveTo)
            {
                case CommonTemplateActivityData.ResolveAudioTo.SkillName:
                    return scene.SkillName;
                case CommonTemplateActivityData.ResolveAudioTo.CorrectAnswerAudio:
                    return scene.TargetData.First(d => d.IsCorrect).AudioName;
                default: throw new ArgumentException(string.Format("Unsupported ResolveTo type: {0}", resolveTo));
            }
        }

        /// <summary>
        /// Rebuilds every per-question sequence for question qnum; a bundle that is missing or has
        /// no matching entry leaves its sequence null, and the states skip null sequences.
        /// </summary>
        private void ConfigureQuestionAudio(int qnum)
        {
            _preQuestionAudioSequence = CongfigureQuestionFeedbackAudio(CommonTemplateActivityData.KnownAudioBundleIDs.PreQuestion.ToString(), qnum);
            _correctAudioSequence = CongfigureQuestionFeedbackAudio(CommonTemplateActivityData.KnownAudioBundleIDs.Correct.ToString(), qnum);
            _incorrectAudioSequence = CongfigureQuestionFeedbackAudio(CommonTemplateActivityData.KnownAudioBundleIDs.Incorrect.ToString(), qnum);
            _forceCorrectSequence = CongfigureQuestionFeedbackAudio(HOT_AudioBundleIDs.ForceCorrect.ToString(), qnum);
            _transitionAudioSequence = CongfigureQuestionFeedbackAudio(HOT_AudioBundleIDs.Transition.ToString(), qnum);
        }

        /// <summary>
        /// Builds the sequence for a bundle key and question index. PlayAllSequentially takes every
        /// entry's clip for that question in bundle order. Any other play method, including the
        /// PlayOneRandomly default used when the key has no entry, returns null. It also returns
        /// null when the key has no clips.
        /// </summary>
        private AudioSequence CongfigureQuestionFeedbackAudio(string key, int questionIndex = -1)
        {

            List<ResolvedAudio> resolvedAudioList = _audioBundleLists.ContainsKey(key) ? _audioBundleLists[key] : null;
            CommonTemplateActivityData.AudioPlayMethod playMethod = _audioPlayMethods.ContainsKey(key) ? _audioPlayMethods[key] : CommonTemplateActivityData.AudioPlayMethod.PlayOneRandomly;
            if (resolvedAudioList != null && resolvedAudioList.Any())
            {
                switch (playMethod)
                {
                    case CommonTemplateActivityData.AudioPlayMethod.PlayAllSequentially:
                        return new AudioSequence(resolvedAudioList.Select(a => a[questionIndex]).ToArray());
                    case CommonTemplateActivityData.AudioPlayMethod.PlayOnePerSceneInOrder:
                        // Picks the bundle entry matching the question number and then that
                        // entry's audio for the same question. With 3 entries and question 4
                        // (index 3), nothing plays. A negative index also plays nothing.
                        if (questionIndex >= 0 && resolvedAudioList.Count() > questionIndex)
                        {
                            return new AudioSequence(resolvedAudioList[questionIndex][questionIndex]);
                        }
                        break;
                }
            }

            return null;
        }

        #endregion
    }
}
