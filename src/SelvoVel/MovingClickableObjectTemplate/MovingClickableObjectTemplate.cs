/*
 * Runs an activity that presents a set of moving clickable objects, some of them targets of the
 * current question and the rest distractors, and scores the learner's clicks. A state machine
 * drives it. InitialState loads graphics, music and feedback audio and sets up the first question.
 * Each pass through PlayInstructionsState plays the instruction set named by _instructionType and
 * then enters _stateToFollowInstructions, which gives the chain background, activity instructions,
 * play, and, once the moving component stops, time-out instructions followed by EndActivityState.
 * During play, click handlers update counters shared with the question manager, the progress
 * component and each question's AskedCount and CorrectCount, and ScoreActivity totals these per
 * skill at the end.
 */
using SelvoVel.ActivityTemplates;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using static ValneRex.Framework.CommonTemplateActivityData;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.MovingClickableObjectTemplate
{
    /// <summary>
    /// Each state method switches on StateManager.Interaction and does one step per interaction
    /// value. Any value past the last step calls RepeatInteraction.
    /// </summary>
    public class MovingClickableObjectTemplate : ActivityTemplate
    {
        /// <summary>
        /// State ids used by the State attributes and by GoToState. PlayInstructionsState is
        /// entered several times, each time after _instructionType and _stateToFollowInstructions
        /// have been set.
        /// </summary>
        protected const int InitialState = 1;
        protected const int ShowBackgroundState = 2;
        protected const int PlayInstructionsState = 3;
        protected const int PlayGameState = 4;
        protected const int EndActivityState = 5;

        private readonly IMovingClickableObjectFactory _movingClickableObjectFactory;
        private readonly IMovingClickableObjectsComponentFactory _movingClickableObjectsComponentFactory;
        private readonly ICommonTemplateItemsFactory _commonTemplateItemsFactory;
        private readonly IProgressComponent _progress;

        private readonly ILogger _logger;
        private readonly MovingClickableObjectActivityData _movingClickableObjectActivityData;
        private readonly MovingClickableObjectDatasetData _movingClickableObjectDatasetData;
        /// <summary>
        /// Created on the first ChangeQuestion and reused for later questions; LetsGo disposes it
        /// and sets it to null.
        /// </summary>
        private IMovingClickableObjectsComponent _movingClickableObjectsComponent;
        private IGraphic _background;
        private IAudio _backgroundMusic;
        /// <summary>
        /// Rebuilt by ConfigureQuestionAudio from the current question's targets and played at most
        /// once per question change by PlayPreQuestionAudio.
        /// </summary>
        private AudioSequence _preQuestionAudioSequence;
        private List<IAudio> _preQuestionAudios;
        /// <summary>
        /// Created only when a pre-question bundle item has a ResolveNameTo other than None. It
        /// holds one audio per distinct name and is searched by AudioName.
        /// </summary>
        private List<IAudio> _preQuestionSupplimentalAudios;
        /// <summary>
        /// Feedback sequences keyed by the bundle key with the QuestionCorrect prefix and one
        /// leading underscore removed.
        /// </summary>
        private Dictionary<string, AudioSequence> _questionCorrectAudios;
        private Dictionary<string, AudioSequence> _questionIncorrectAudios;
        private CommonTemplateActivityData.ResolveAudioTo _preQuestionSupplimentMatchOn;
        /// <summary>
        /// Hand-off between states: code that sends the machine to PlayInstructionsState first sets
        /// which instructions to play and which state to enter when they complete.
        /// </summary>
        private InstructionType _instructionType = 0;
        private int _stateToFollowInstructions = 0;
        /// <summary>
        /// Set by ChangeQuestion and cleared once the pre-question audio has played, so that audio
        /// plays at most once per question change.
        /// </summary>
        private bool _isStartingNewQuestion = false;

        private IAudio _letsGoAudio;

        private int _currentQuestion = 0;
        private int _currentQuestionIncorrectCount = 0;
        /// <summary>
        /// Counts correct clicks. It is also the input from which the question manager picks the
        /// next question, and ScoreActivity advances it to walk through the remaining questions.
        /// </summary>
        private int _correctCount = 0;
        /// <summary>
        /// Read together with _correctCount only to compute the percentage passed to instruction
        /// components.
        /// </summary>
        private int _incorrectCount = 0;
        /// <summary>
        /// _progressIndex is the next progress slot to fill; _progressStatus is the status that
        /// slot will receive. Wrong clicks raise the status and each correct click resets it to
        /// Focus.
        /// </summary>
        private int _progressIndex = 0;
        private ProgressStatus _progressStatus = ProgressStatus.Focus;
        private InstructionSet _instructionSet;
        private QuestionManager _questionManager;

        /// <summary>
        /// Exposed to subclasses for testing.
        /// </summary>
        protected InstructionSet test_instructionSet => _instructionSet;

        protected IMovingClickableObjectsComponent test_movingClickableObjectsComponent => _movingClickableObjectsComponent;

        protected IInstructionComponentForTest test_instructionComponent => InstructionComponent as IInstructionComponentForTest;

        public MovingClickableObjectTemplate(ActivityDependencies dependencies,
            IMovingClickableObjectFactory movingClickableObjectFactory,
            IMovingClickableObjectsComponentFactory movingClickableObjectsComponentFactory,
            IMovingClickableObjectsComponentDataFactory movingClickableObjectsComponentDataFactory,
            IProgressComponentFactory progressFactory,
            ILogger logger,
            ICommonTemplateItemsFactory commonTemplateItemsFactory)
            : base(dependencies)
        {
            if (movingClickableObjectFactory == null) throw new ArgumentNullException(nameof(movingClickableObjectFactory));
            if (movingClickableObjectsComponentFactory == null) throw new ArgumentNullException(nameof(movingClickableObjectsComponentFactory));
            if (movingClickableObjectsComponentDataFactory == null) throw new ArgumentNullException(nameof(movingClickableObjectsComponentDataFactory));
            if (commonTemplateItemsFactory == null) throw new ArgumentNullException(nameof(commonTemplateItemsFactory));
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            _movingClickableObjectFactory = movingClickableObjectFactory;
            _movingClickableObjectsComponentFactory = movingClickableObjectsComponentFactory;
            _commonTemplateItemsFactory = commonTemplateItemsFactory;
            _logger = logger;

            // Dataset and activity data are read once, at construction. The question count sizes
            // the question manager, and the manager's estimate of expected questions sizes the
            // progress component.
            var dataProvider = new MovingClickableObjectDataProvider(DynamicDataProvider, movingClickableObjectsComponentDataFactory);
            _movingClickableObjectDatasetData = dataProvider.GetDatasetData(DataSet);
            _movingClickableObjectActivityData = dataProvider.GetActivityData();

            _questionManager = new QuestionManager(_movingClickableObjectDatasetData.Questions.Count, _movingClickableObjectActivityData.CommonData.QuestionOptions);
            _progress = progressFactory.CreateProgressComponent(_questionManager.EstimateOfExpectedQuestions, _movingClickableObjectActivityData.CommonData.ProgressOptions);
        }

        [State(InitialState)]
        public void Initial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _background = InitializeGraphic("background");

                    // When no bundle has this key, SingleOrDefault yields a default pair whose
                    // Value is null, which the check below skips. Only the first audio item is
                    // used as background music.
                    var backgroundInstructions = _movingClickableObjectActivityData.CommonData.AudioInstructionBundles.SingleOrDefault(a => a.Key == KnownAudioBundleIDs.BackgroundMusic.ToString());
                    var backgroundInstructionBundle = backgroundInstructions.Value;
                    if (backgroundInstructionBundle != null && backgroundInstructionBundle.AudioItems.Count > 0)
                    {
                        _backgroundMusic = InitializeAudio(backgroundInstructionBundle.AudioItems[0].Name, AudioType.AudioSegment);
                    }

                    var preQuestionAudioInstructions = _movingClickableObjectActivityData.CommonData.AudioInstructionBundles.SingleOrDefault(a => a.Key == KnownAudioBundleIDs.PreQuestion.ToString());
                    var preQuestionAudioInstructionBundle = preQuestionAudioInstructions.Value;
                    if (preQuestionAudioInstructionBundle != null && preQuestionAudioInstructionBundle.AudioItems.Count > 0)
                    {
                        _preQuestionAudios = new List<IAudio>();
                        // Items whose ResolveNameTo is not None are not loaded. They only set the
                        // match mode, with the last such item winning, and create the supplemental
                        // list that is filled below.
                        foreach (AudioMedia audioData in preQuestionAudioInstructionBundle.AudioItems)
                        {
                            if (audioData.ResolveNameTo != CommonTemplateActivityData.ResolveAudioTo.None)
                            {
                                _preQuestionSupplimentMatchOn = audioData.ResolveNameTo;
                                _preQuestionSupplimentalAudios = new List<IAudio>();
                                continue;
                            }
                            _preQuestionAudios.Add(InitializeAudio(audioData.Name, audioData.AudioType, audioData.AudioRequirement));
                        }

                        switch (_preQuestionSupplimentMatchOn)
                        {
                            // Loads one tutorial audio per distinct skill audio name, falling back
                            // to the skill name. For example, three questions whose skills resolve
                            // to a, a and b load two audios, a and b.
                            case CommonTemplateActivityData.ResolveAudioTo.SkillName:
                                
                                foreach (TemplateQuestion question in _movingClickableObjectDatasetData.Questions)
                                {
                                    var audioName = question.Skill.AudioName ?? question.Skill.SkillName;
                                    if (_preQuestionSupplimentalAudios.Any(a => a.AudioName == audioName))
                                    {
                                        continue;
                                    }
                                    _preQuestionSupplimentalAudios.Add(InitializeAudio(audioName, AudioType.TutorialSegment));
                                }
                                break;

                            // Loads one tutorial audio per distinct, non-empty target AudioName
                            // across the targets of every question.
                            case CommonTemplateActivityData.ResolveAudioTo.TargetAudio:
                                foreach (TemplateQuestion question in _movingClickableObjectDatasetData.Questions)
                                {
                                    foreach (var target in question.Targets)
                                    {
                                        if (string.IsNullOrEmpty(target.AudioName) || _preQuestionSupplimentalAudios.Any(a => a.AudioName == target.AudioName))
                                        {
                                            continue;
                                        }
                                        _preQuestionSupplimentalAudios.Add(InitializeAudio(target.AudioName, AudioType.TutorialSegment));
                                    }
                                }
                                break;
                        }
                    }

                    // Collects every bundle whose key starts with the QuestionCorrect name, so
                    // feedback can be given per item or per question, as chosen in
                    // CongfigureQuestionFeedbackAudio.
                    var questionCorrectFeedbackInstructions = _movingClickableObjectActivityData.CommonData.AudioInstructionBundles.Where(a => a.Key.StartsWith(KnownAudioBundleIDs.QuestionCorrect.ToString()));
                    _questionCorrectAudios = new Dictionary<string, AudioSequence>();
                    var questionCorrectIndex = KnownAudioBundleIDs.QuestionCorrect.ToString().Length;
                    foreach (var groupedFeedback in questionCorrectFeedbackInstructions)
                    {
                        var feedbackBundle = groupedFeedback;
                        var itemNameList = new List<IAudio>();
                        foreach (AudioMedia audioData in feedbackBundle.Value.AudioItems)
                        {
                            itemNameList.Add(InitializeAudio(audioData.Name, audioData.AudioType));
                        }

                        // Cuts off the prefix and then one leading underscore, so
                        // QuestionCorrect_apple becomes apple, while a key equal to the prefix is
                        // kept whole. Keys that reduce to the same text overwrite each other, and
                        // the later bundle wins.
                        var key = feedbackBundle.Key.Length <= questionCorrectIndex ? feedbackBundle.Key : feedbackBundle.Key.Substring(questionCorrectIndex);
                        if (key[0] == '_')
                        {
                            key = key.Substring(1);
                        }

                        _questionCorrectAudios[key] = new AudioSequence(itemNameList.ToArray());
                    }

                    var questionIncorrectFeedbackInstructions = _movingClickableObjectActivityData.CommonData.AudioInstructionBundles.Where(a => a.Key.StartsWith(KnownAudioBundleIDs.QuestionIncorrect.ToString()));
                    _questionIncorrectAudios = new Dictionary<string, AudioSequence>();
                    var questionIncorrectIndex = KnownAudioBundleIDs.QuestionIncorrect.ToString().Length;
                    foreach (var groupedFeedback in questionIncorrectFeedbackInstructions)
                    {
                        var feedbackBundle = groupedFeedback;
                        var itemNameList = new List<IAudio>();
                        foreach (AudioMedia audioData in feedbackBundle.Value.AudioItems)
                        {
                            itemNameList.Add(InitializeAudio(audioData.Name, audioData.AudioType));
                        }

                        // Like the correct bundles, incorrect bundles are stored under the key
                        // suffix after the QuestionIncorrect prefix and its separator.
                        var key = feedbackBundle.Key.Length <= questionIncorrectIndex ? feedbackBundle.Key : feedbackBundle.Key.Substring(questionIncorrectIndex);
                        if (key[0] == '_')
                        {
                            key = key.Substring(1);
                        }
                        _questionIncorrectAudios[key] = new AudioSequence(itemNameList.ToArray());
                    }

                    // When the progress component has media to fetch, the state waits for that
                    // download before its next interaction.
                    if (_progress != null && _progress is IDownloadable)
                    {
                        StateManager.WaitFor(((IDownloadable)_progress).Download());
                    }
                    break;

                case 1:
                    // Picks the first question while no answer has been correct yet, marks it as
                    // asked and builds its moving objects. The background instructions then play
                    // before ShowBackgroundState.
                    _progress?.Hide();
                    _currentQuestion = _questionManager.NextQuestionNumber(_correctCount);
                    // AskedCount grows each time a question is presented; ScoreActivity uses it as
                    // the possible total.
                    _movingClickableObjectDatasetData.Questions[_currentQuestion].AskedCount++;
                    ChangeQuestion(_movingClickableObjectDatasetData.Questions, _currentQuestion);
                    _instructionType = InstructionType.Background;
                    _stateToFollowInstructions = ShowBackgroundState;
                    break;

                case 2:
                    StateManager.GoToState(PlayInstructionsState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ShowBackgroundState)]
        public void ShowBackgound()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stretches the background to a fixed 800 by 600 area at the origin.
                    _background.Width = 800;
                    _background.Height = 600;
                    _background.Location = QuaviTix.Point.Origin;
                    break;

                case 1:
                    // The next pass through PlayInstructionsState plays the activity instructions
                    // and then starts play.
                    _instructionType = InstructionType.ActivityInstructions;
                    _stateToFollowInstructions = PlayGameState;
                    break;

                case 2:
                    StateManager.GoToState(PlayInstructionsState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayInstructionsState)]
        public void PlayInstructions()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The instruction set depends on _instructionType; when none is configured,
                    // the state jumps straight to its follow-up state.
                    _instructionSet = _movingClickableObjectActivityData.CommonData.GetActivityInstructions(_instructionType);
                    if (_instructionSet != null)
                    {
                        // A component left from an earlier instruction pass is disposed before the
                        // new one replaces it.
                        InstructionComponent?.Dispose();
                        // Integer percentage of correct clicks, 0 before any click. For example, 3
                        // correct and 1 incorrect give 300 / 4 = 75.
                        var correctRatio = (_correctCount + _incorrectCount) > 0 ? _correctCount * 100 / (_correctCount + _incorrectCount) : 0;
                        InstructionComponent = _commonTemplateItemsFactory.CreateInstructionComponent(MediaSet, _instructionSet, correctRatio) as IInstructionComponent;
                        _logger.Debug("Created the InstructionComponent " + InstructionComponent);
                        ((ICommonTemplateItem)InstructionComponent).CompletedActionEventHandler += (sender, args) =>
                        {
                            // On completion the component stops being interruptible, and control
                            // moves to whatever state the caller chose before entering this state.
                            StateManager.UnRegisterInterruptible((IInterruptible)InstructionComponent);
                            StateManager.GoToState(_stateToFollowInstructions);
                        };
                        ((ICommonTemplateItem)InstructionComponent).EnableUserInputEventHandler += (sender, args) =>
                        {
                            EnableUserInput(15000, false);
                        };
                        ((ICommonTemplateItem)InstructionComponent).DisableUserInputEventHandler += (sender, args) =>
                        {
                            DisableUserInput();
                        };
                    }
                    else
                    {
                        StateManager.GoToState(_stateToFollowInstructions);
                    }
                    break;

                case 1:
                    // Waits for the instruction media to download before PlayInstructionSet runs
                    // in the next step.
                    StateManager.WaitFor(((ICommonTemplateItem)InstructionComponent).DownloadMedia());
                    EnableUserInput(15000, false);
                    break;

                case 2:
                    PlayInstructionSet();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayGameState)]
        public void PlayGame()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Progress is set up and shown only here, after the instructions; InitialState
                    // hid it.
                    if (_progress != null)
                    {
                        _progress.Initialize();
                        if (_movingClickableObjectActivityData.CommonData.ProgressOptions.CenterProgressComponent)
                        {
                            _progress.CenterOnOrientation(_movingClickableObjectActivityData.CommonData.ProgressOptions.CenterAt);
                        }
                        _progress.Show();
                    }
                    if (_backgroundMusic != null)
                    {
                        // Background music plays through PlaySfx, and only if a BackgroundMusic
                        // bundle supplied an item.
                        AudioManager.PlaySfx(_backgroundMusic);
                    }
                    // Plays the first question's pre-question audio before the objects start
                    // moving, because ChangeQuestion has already set _isStartingNewQuestion.
                    PlayPreQuestionAudio();
                    _movingClickableObjectsComponent.Start();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndActivityState)]
        public void EndActivity()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    OverrideTimeOut = false;
                    // Scoring runs before the Lets Go prompt, so questions that were never reached
                    // are counted first.
                    ScoreActivity(_movingClickableObjectDatasetData.Questions);
                    if (_progress != null)
                    {
                        _progress.Hide();
                    }
                    _letsGoAudio = InitializeAudio("letsgo");
                    // The Lets Go button flashes while the prompt audio plays.
                    _letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                    _letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
                    StateManager.WaitFor(Delay(100));
                    break;
                case 1:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    // The state waits for the Lets Go prompt, played as an instruction, to finish.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void ScoreActivity(List<TemplateQuestion> questions)
        {
            // No scores are reported when scoring options are absent or turned off.
            if (_movingClickableObjectActivityData.CommonData.ScoringOptions == null || !_movingClickableObjectActivityData.CommonData.ScoringOptions.Scores)
            {
                return;
            }

            // Remaining questions are drawn from the question manager and marked as asked but not
            // correct, so they lower the percentage. _correctCount is bumped only to move the
            // manager forward, and the loop ends when the manager reports no next question.
            if (_movingClickableObjectActivityData.CommonData.ScoringOptions.MissedQuestionsAreIncorrect)
            {
                while (_questionManager.NextQuestionExists(_correctCount))
                {
                    var missedQuestionNumber = _questionManager.NextQuestionNumber(_correctCount);
                    questions[missedQuestionNumber].AskedCount++;
                    _correctCount++;
                }
            }

            // Totals per skill name: NumPossible sums AskedCount and NumCorrect sums CorrectCount.
            // For example, two questions of skill x asked 2 and 1 times and credited 1 and 1 give
            // 2 of 3. Questions without a skill name are left out.
            var activityPercentageDataArray = new Dictionary<string, ActivityPercentageData>();
            foreach (var question in questions)
            {
                if (question.Skill == null || string.IsNullOrEmpty(question.Skill.SkillName))
                {
                    continue;
                }

                if (!activityPercentageDataArray.ContainsKey(question.Skill.SkillName))
                {
                    activityPercentageDataArray[question.Skill.SkillName] = new ActivityPercentageData { NumCorrect = 0, NumPossible = 0 };
                }

                activityPercentageDataArray[question.Skill.SkillName].NumPossible += question.AskedCount;
                activityPercentageDataArray[question.Skill.SkillName].NumCorrect += question.CorrectCount;
            }

            SetPercentageScoresData(activityPercentageDataArray);
        }

        private void ChangeQuestion(List<TemplateQuestion> questions, int questionNumber)
        {
            // Marks the pre-question audio as pending, so the next PlayPreQuestionAudio plays it.
            _isStartingNewQuestion = true;
            var seed = _movingClickableObjectActivityData.ComponentData.SeedObject;
            var movingObjects = new List<IMovingClickableObject>();
            // Targets, created with true as the first argument, are added before distractors,
            // created with false. All objects share the seed's background graphic and animation.
            // The highlight sprite name is the item name plus the seed's suffix, or null when the
            // suffix is empty.
            foreach (var target in questions[questionNumber].Targets)
            {
                IList<AudioSequence> audios = ConfigureQuestionAudio(questionNumber, target);
                var movingClickableObject = _movingClickableObjectFactory.Create(true,
                    seed,
                    MediaSet,
                    target.Name,
                    seed.BackgroundGraphicName,
                    seed.AnimationName,
                    target.Name,
                    string.IsNullOrEmpty(seed.ForegroundHighlightSpriteSuffix) ? null : (target.Name + seed.ForegroundHighlightSpriteSuffix),
                    _movingClickableObjectActivityData.ComponentData.SeedObject.IsForegroundText,
                    audios);
                movingObjects.Add(movingClickableObject);
            }
            foreach (var distractor in questions[questionNumber].Distractors)
            {
                IList<AudioSequence> audios = ConfigureQuestionAudio(questionNumber, distractor);
                var movingClickableObject = _movingClickableObjectFactory.Create(false,
                    seed,
                    MediaSet,
                    distractor.Name,
                    seed.BackgroundGraphicName,
                    seed.AnimationName,
                    distractor.Name,
                    string.IsNullOrEmpty(seed.ForegroundHighlightSpriteSuffix) ? null : distractor.Name + seed.ForegroundHighlightSpriteSuffix,
                    _movingClickableObjectActivityData.ComponentData.SeedObject.IsForegroundText,
                    audios);
                movingObjects.Add(movingClickableObject);
            }

            var distributionBehavior = _movingClickableObjectActivityData.ComponentData.DistributionBehavior;

            // The component is built and its events subscribed only once; later questions swap its
            // objects, so the handlers are attached a single time.
            if (_movingClickableObjectsComponent == null)
            {
                var movingClickableObjectsComponent = _movingClickableObjectsComponentFactory.Create(_movingClickableObjectActivityData.ComponentData, MediaSet, movingObjects, distributionBehavior, _movingClickableObjectActivityData.LaunchPadDatas);
                movingClickableObjectsComponent.ObjectClicked += HandleObjectClicked;
                movingClickableObjectsComponent.Stopped += MovingClickableObjectsComponentStopped;
                movingClickableObjectsComponent.ActionsCompleted += HandleComponentActionsCompleted;
                _movingClickableObjectsComponent = movingClickableObjectsComponent;
            }
            else
            {
                _movingClickableObjectsComponent.ChangeMovingObjects(movingObjects);
            }
        }

        /// <summary>
        /// Builds the per-item feedback list in fixed order, correct sequence first and incorrect
        /// second; the moving object receives them in that order. As a side effect it rebuilds the
        /// pre-question sequence for targets only, so after the loop in ChangeQuestion it reflects
        /// the last target processed.
        /// </summary>
        private IList<AudioSequence> ConfigureQuestionAudio(int questionIndex, SelectableItem selectableItem)
        {
            IList<AudioSequence> audios = new List<AudioSequence>();
            audios.Add(CongfigureQuestionFeedbackAudio(questionIndex, _questionCorrectAudios, selectableItem));
            audios.Add(CongfigureQuestionFeedbackAudio(questionIndex, _questionIncorrectAudios, selectableItem));

            // Only a target of this question, matched by reference, rebuilds the pre-question
            // sequence. The sequence is the shared pre-question audios followed by at most one
            // supplemental audio whose AudioName equals the skill audio name or the target's
            // AudioName, depending on the match mode.
            if (_preQuestionAudios != null && _preQuestionAudios.Any()
                && _movingClickableObjectDatasetData.Questions[questionIndex].Targets.Any(t => ReferenceEquals(t, selectableItem)))
            {
                var completePreQuestionAudios = new List<IAudio>(_preQuestionAudios);
                string audioName = null;
                switch (_preQuestionSupplimentMatchOn)
                {
                    case CommonTemplateActivityData.ResolveAudioTo.SkillName:
                        var question = _movingClickableObjectDatasetData.Questions[questionIndex];
                        audioName = question.Skill.AudioName ?? question.Skill.SkillName;
                        break;

                    case CommonTemplateActivityData.ResolveAudioTo.TargetAudio:
                        if (selectableItem != null && !string.IsNullOrEmpty(selectableItem.AudioName))
                        {
                            audioName = selectableItem.AudioName;
                        }
                        break;
                }
                if (audioName != null)
                {
                    var preQuestionSupplimentalAudio = _preQuestionSupplimentalAudios.SingleOrDefault(a => a.AudioName == audioName);
                    if (preQuestionSupplimentalAudio != null)
                    {
                        completePreQuestionAudios.Add(preQuestionSupplimentalAudio);
                    }
                }

                _preQuestionAudioSequence = new AudioSequence(completePreQuestionAudios.ToArray());
            }

            return audios;
        }

        private AudioSequence CongfigureQuestionFeedbackAudio(int questionIndex, Dictionary<string, AudioSequence> questionFeedbAudios, SelectableItem selectableItem)
        {
            if (questionFeedbAudios != null && questionFeedbAudios.Any())
            {
                // Chooses feedback first by item name, then by question position when there is
                // exactly one bundle per question, and otherwise falls back to the first bundle.
                // For example, with 3 questions and 3 bundles, an item on question index 2 with no
                // matching name gets the third value. Returns null when there are no bundles.
                if (questionFeedbAudios.ContainsKey(selectableItem.Name))
                {
                    return questionFeedbAudios[selectableItem.Name];
                }
                else if (questionFeedbAudios.Count() == _movingClickableObjectDatasetData.Questions.Count && questionFeedbAudios.Count() > questionIndex)
                {
                    return questionFeedbAudios.Values.ElementAt(questionIndex);
                }
                else
                {
                    return questionFeedbAudios.Values.ElementAt(0);
                }
            }
            return null;
        }

        private void MovingClickableObjectsComponentStopped(object sender, EventArgs eventArgs)
        {
            // When the component stops, play ends: the time-out instructions play and then the
            // activity ends.
            _stateToFollowInstructions = EndActivityState;
            _instructionType = InstructionType.TimeOut;
            StateManager.GoToState(PlayInstructionsState);
        }

        private void HandleObjectClicked(object sender, EventArgs args)
        {
            var movingClickableObject = sender as IMovingClickableObject;
            if (movingClickableObject == null)
            {
                return;
            }

            // Every correct click adds to _correctCount, but the question itself is credited only
            // if no wrong click came first on it.
            if (movingClickableObject.IsCorrect)
            {
                _correctCount++;
                if (_currentQuestionIncorrectCount <= 0)
                {
                    _movingClickableObjectDatasetData.Questions[_currentQuestion].CorrectCount++;
                }

                // Writes the status earned on this question into the next progress slot, then
                // resets the tracking for the next question.
                _progress?.SetStatus(_progressStatus, _progressIndex++);
                _currentQuestionIncorrectCount = 0;
                _progressStatus = ProgressStatus.Focus;

                // When no question follows, the component is stopped gracefully and the current
                // question is left in place.
                if (!_questionManager.NextQuestionExists(_correctCount))
                {
                    _movingClickableObjectsComponent.GracefulStop();
                    return;
                }

                var nextQuestion = _questionManager.NextQuestionNumber(_correctCount);
                // When the manager returns the same question, its objects are kept and no new
                // pre-question audio is queued, but the question is still counted as asked again.
                if (nextQuestion != _currentQuestion)
                {
                    _currentQuestion = nextQuestion;
                    ChangeQuestion(_movingClickableObjectDatasetData.Questions, _currentQuestion);
                }
                _movingClickableObjectDatasetData.Questions[_currentQuestion].AskedCount++;
            }
            else
            {
                _currentQuestionIncorrectCount++;
                _incorrectCount++;
                // Status escalates from Focus to IncorrectSingle on the first miss, then to
                // IncorrectMultiple once misses on this question reach QuestionCountForIncorrect.
                // With a threshold of 2, the second miss moves it to IncorrectMultiple. The status
                // is written to a progress slot on the next correct click.
                if (_progressStatus == ProgressStatus.Focus)
                {
                    _progressStatus = ProgressStatus.IncorrectSingle;
                }
                else if (_progressStatus == ProgressStatus.IncorrectSingle)
                {
                    if (_currentQuestionIncorrectCount >= _movingClickableObjectActivityData.CommonData.ProgressOptions.QuestionCountForIncorrect)
                    {
                        _progressStatus = ProgressStatus.IncorrectMultiple;
                    }
                }
            }
        }

        private void HandleComponentActionsCompleted(object sender, EventArgs e)
        {
            // Gives a changed question's pre-question audio its chance to play once the component
            // reports its actions completed.
            PlayPreQuestionAudio();
        }

        private void PlayPreQuestionAudio()
        {
            // Plays at most once per question change. The sequence is built only when
            // _preQuestionAudios is non-empty, so Last() below always finds an element.
            if (!_isStartingNewQuestion)
            {
                return;
            }

            if (_preQuestionAudioSequence == null)
            {
                return;
            }

            AudioManager.Play(_preQuestionAudioSequence, false);
            AudioManager.SetLastInstruction(_preQuestionAudioSequence.Audios.Last());
            _isStartingNewQuestion = false;
        }

        public override void LetsGo()
        {
            // Both components are disposed ahead of the base LetsGo. Setting them to null keeps a
            // later call from disposing them again.
            if (InstructionComponent != null)
            {
                InstructionComponent.Dispose();
                InstructionComponent = null;
            }
            if (_movingClickableObjectsComponent != null)
            {
                _movingClickableObjectsComponent.Dispose();
                _movingClickableObjectsComponent = null;
            }
            base.LetsGo();
        }
    }
}
