using ValneRex.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using SelvoVel.ActivityTemplates.AssessmentTemplate;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.AssessmentTemplate
{
    /// <summary>
    /// Runs the quiz as a state machine: Intro, then Play once per question, then Review, Reward
    /// and EndActivity. Component events choose the instruction segment to play, and the
    /// instruction completed handler moves the state forward.
    /// </summary>
    public class AssessmentTemplate : ActivityTemplates.ActivityTemplate
    {
        protected const int IntroState = 1;
        protected const int PlayState = 2;
        protected const int ReviewState = 3;
        protected const int RewardState = 4;
        protected const int EndActivityState = 5;

        private readonly ICommonTemplateItemsFactory _commonTemplateItemsFactory;
        private readonly IMultipleChoiceComponentFactory _multipleChoiceComponentFactory;
        private readonly IDragAndDropComponentFactory _dragAndDropComponentFactory;
        private readonly ISentenceBuilderComponentFactory _sentenceBuilderComponentFactory;
        private readonly IReviewComponentFactory _reviewComponentFactory;

        private IAssessmentComponent _assessmentComponent;
        protected IDragAndDropComponent Test_dragAndDropComponent { get { return _assessmentComponent as IDragAndDropComponent; } }

        private IGraphic _background;
        
        private AssessmentActivityData _activityData;

        private AssessmentDatasetData _datasetData;
        
        /// <summary>
        /// Stays at -1 until Play picks the first question. Play treats index 0 as the first
        /// question, but that only holds if the question manager starts at 0.
        /// </summary>
        private int _currentQuestionIndex = -1;

        /// <summary>
        /// Set once in the constructor from the dataset list that matches the assessment type. Any
        /// other type leaves it at 0, so the quiz has no questions.
        /// </summary>
        private readonly int _numQuestions;
		/// <summary>
		/// Set to true when the component enters force-correct mode. Nothing in this class ever
		/// clears it again.
		/// </summary>
		private bool _automationIncorrect;
		protected bool Test_automationIncorrect
		{
			get { return _automationIncorrect; }
			set { _automationIncorrect = value; }
		}

        /// <summary>
        /// Read by DefaultInstructionComponentCompleted. When true and not in review, a finished
        /// instruction set moves to PlayState to load the next question.
        /// </summary>
        private bool _startNewQuestion;

        /// <summary>
        /// When true, a finished instruction set moves to RewardState, and new instruction
        /// components are built as review instruction components. It must be set before
        /// InitializeInstructionComponent is called.
        /// </summary>
        private bool _review;
        private bool _useReview;

        private bool _useReward;

        private IAudio _letsGoAudio;
        
        private List<IAssessmentItem> _reviewItems;
        private List<IAssessmentItem> _correctReviewItems;
        private List<IAssessmentItem> _incorrectReviewItems;

        private IQuestionManager _questionManager;

        private int _correctCount = 0;
        private List<int> _incorrectQuestions = new List<int>();

        private IReviewComponent _reviewComponent;

        /// <summary>
        /// Keyed by skill name. Each entry counts how many times the skill was scored and how many
        /// of those were correct, and GetActivityPercentage averages across the entries.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _percentScoresData = new Dictionary<string, ActivityPercentageData>();
        private ActivityPercentageData _percentData;
        private EventHandler _userInputEnabled;
        private EventHandler _userInputDisabled;
        
        public event EventHandler UserInputEnabled
        {
            add { _userInputEnabled += value; }
            remove { _userInputEnabled -= value; }
        }

        public event EventHandler UserInputDisabled
        {
            add { _userInputDisabled += value; }
            remove { _userInputDisabled -= value; }
        }

        public AssessmentTemplate(ActivityDependencies dependencies,
            ICommonTemplateItemsFactory commonTemplateItemsFactory
            , IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory
            , IMultipleChoiceComponentFactory multipleChoiceComponentFactory
            , IDragAndDropComponentDataFactory dragAndDropComponentDataFactory
            , IDragAndDropComponentFactory dragAndDropComponentFactory
            , ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory
            , IReviewComponentDataFactory reviewComponentDataFactory  
            , ISentenceBuilderComponentFactory sentenceBuilderComponentFactory
            , IReviewComponentFactory reviewComponentFactory
            , IProgressComponentFactory progressFactory) 
            : base(dependencies)
        {
            _commonTemplateItemsFactory = commonTemplateItemsFactory;
            _multipleChoiceComponentFactory = multipleChoiceComponentFactory;
            _dragAndDropComponentFactory = dragAndDropComponentFactory;
            _sentenceBuilderComponentFactory = sentenceBuilderComponentFactory;
            _reviewComponentFactory = reviewComponentFactory;

            AssessmentDataProvider assessmentDataProvider = new AssessmentDataProvider(DynamicDataProvider,reviewComponentDataFactory, multipleChoiceComponentDataFactory, dragAndDropComponentDataFactory
                , sentenceBuilderComponentDataFactory, DataSet);

            _activityData = assessmentDataProvider.GetActivityData();
            _datasetData = assessmentDataProvider.GetDatasetData();
            switch (_activityData.AssessmentType)
            {
                case AssessmentType.DragAndDrop:
                    _numQuestions = _datasetData.DragAndDropData.Count;
                    break;
                case AssessmentType.MultipleChoice:
                    _numQuestions = _datasetData.MultipleChoiceData.Count;
                    break;
                case AssessmentType.SentenceBuilder:
                    _numQuestions = _datasetData.SentenceBuilderData.Count;
                    break;
            }

            _reviewItems = new List<IAssessmentItem>();
            _correctReviewItems = new List<IAssessmentItem>();
            _incorrectReviewItems = new List<IAssessmentItem>();

            // The question manager decides question order and when to stop, based on the running
            // correct count and the question options.
            _questionManager = new QuestionManager(_numQuestions, _activityData.CommonTemplateActivityData.QuestionOptions);
            
            // Review runs if either a review component or a review instruction set is configured.
            // With neither, Review jumps straight to Reward.
            _useReview = _activityData.ReviewComponentData != null || _activityData.ReviewInstructionSet != null;

            _useReward = _activityData.RewardInstructionSet != null;
        }

        /// <summary>
        /// Sets up the static assets for the intro screen and then loads the first question.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!string.IsNullOrEmpty(_activityData.Background))
                    {
                        // The background stays hidden until case 2. By then the instruction media
                        // has downloaded, so everything appears at once.
                        _background = InitializeGraphic(_activityData.Background,null,false,true);
                        _background.Location = Point.Origin;
                        _background.Visible = false;
                    }
                    
                    InitializeInstructionComponent(_activityData.IntroInstructionSet);
                    
                    StateManager.WaitFor(this.InstructionComponent.DownloadMedia());
                    break;
                // Interaction 1 kicks in once the introScreen dependencies are downloaded. 
                // Responsibility for graphic size is left to the client, so we must wait for them to download so everything appreas in the correct spot. 
                case 1:
                    break;
                case 2:
                    // Set so that when the intro instructions finish, the completed handler moves
                    // into PlayState.
                    _startNewQuestion = true;
                    if (_background != null)
                    {
                        _background.Visible = true;
                    }
                    PlayInstructionSet();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state is the primary loop of the activity. Each set of data provided in the activity's dataset will constitute
        /// a unique gameplay scenario. After all scenarios have been exhausted, the review screen is shown.
        /// </summary>
        [State(PlayState)]
        public void Play()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    
                    // Destroy current game state architecture
                    var nextQuestionExists = _questionManager.NextQuestionExists(_correctCount);

                    // Moved the nextQuestionExists check first as disposing/pooling the component was very slow and blocking on lower spec devices
                     
                    if (_assessmentComponent != null)
                    {
                        // Answers are detached from their parent before disposal, so review items
                        // that still refer to them stay usable.
                        foreach (IAssessmentItem answer in _assessmentComponent.GetAllAnswers())
                        {
                            answer.Container.ChangeParentTo(null);
                        }

                        // clean up the Assessment Component unless this was the last question and neither review nor reward follows
                        if (nextQuestionExists || _useReview || _useReward)
                        {
                            // can't get pooling to work right now, so just dispose for now
                            _assessmentComponent.Dispose();
                        }
                    }
                    
                    _startNewQuestion = true;
                    if (nextQuestionExists)
                    {
                        // The index is taken from the correct count, so the order can depend on
                        // how the student has done so far.
                        _currentQuestionIndex = _questionManager.NextQuestionNumber(_correctCount);
                    }
                    else
                    {
                        StateManager.GoToState(ReviewState);
                    }
                    break;
                case 1:
                    // Only do this the first time we go through, we don't want to play this audio on subsequent questions.
                    if(_currentQuestionIndex == 0)
                    {
                        InitializeInstructionComponent(_activityData.AssessmentInstructionSet, _activityData.AssessmentType);
                        StateManager.WaitFor(this.InstructionComponent.DownloadMedia());
                    }
                    break;
                // Once the new question has been created and we have waited for an instruction to download
                // it's time to set up the next question.
                case 2:
                    // This needs an IAssessmentInstructionComponent to already exist.
                    // InitializeAssessmentComponent casts InstructionComponent and assigns to it
                    // without a null check.
                    InitializeAssessmentComponent();
                    StateManager.WaitFor(_assessmentComponent.LayoutFinished());
                    break;
                case 3:
                    // Cleared so that finishing the question prompt does not start the next
                    // question. Only the component's Finished event sets it again.
                    _startNewQuestion = false;
                    PlayInstructionSet();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// This state presents a set of tiles consisting of each unique question-answer pair
        /// This demonstrates to the student what knowledge they struggled with.
        /// </summary>
        [State(ReviewState)]
        public void Review()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _startNewQuestion = false;
                    if (!_useReview)
                    {
                        StateManager.GoToState(RewardState);
                    }
                    else
                    {
                        // Set before InitializeInstructionComponent so that a review instruction
                        // component is created, and so that finishing its set leads to
                        // RewardState.
                        _review = true;

                        InitializeInstructionComponent(_activityData.ReviewInstructionSet);
                        StateManager.WaitFor(InstructionComponent.DownloadMedia());
                    }
                    break;
                case 1:
                    // Playing with no component is fine, we are just going to use the review instruction set
                    if (_activityData.ReviewComponentData != null)
                    {
                        Dictionary<string, List<IAssessmentItem>> reviewItems = new Dictionary<string, List<IAssessmentItem>>();
                        Dictionary<string, string> text = new Dictionary<string, string>();

                        switch (_activityData.DisplayReviewType)
                        {
                            case DisplayReviewType.All:
                            {
                                reviewItems["correct"] = _correctReviewItems;
                                reviewItems["incorrect"] = _incorrectReviewItems;
                                break;
                            }
                            case DisplayReviewType.Correct:
                            {
                                reviewItems["correct"] = _correctReviewItems;
                               break;
                            }
                            case DisplayReviewType.Incorrect:
                            {
                               reviewItems["incorrect"] = _incorrectReviewItems;
                               break;
                            }
                            case DisplayReviewType.TargetId:
                            {
                                // TargetId mode groups answers under each target's ID. It reads
                                // the last question's component, which Play keeps whenever review
                                // is enabled.
                                var targets = _assessmentComponent.GetAllTargets();
                                foreach (var t in targets)
                                {
                                   reviewItems[t.ID] = _assessmentComponent.GetAllAnswers(t.ID);
                                   if (t.Text != null)
                                   {
                                        text[t.ID] = t.Text.GetText();
                                   }
                                }
                                break;
                            }
                        }

                        // The review component is built only when review component data exists.
                        // Otherwise only the review instruction set plays.
                        _reviewComponent = _reviewComponentFactory.Create(_activityData.ReviewComponentData, reviewItems, text);
                       
                    }
                    // The review component is handed to the instruction component only if that
                    // component is review aware. If it is not, the review component is still
                    // created and laid out but not linked.
                    var reviewInst = InstructionComponent as IReviewInstructionComponent;
                    if (reviewInst != null)
                    {
                        reviewInst.ReviewComponent = _reviewComponent;
                    }
                    break;
                case 2:
                    if (_reviewComponent != null)
                    {
                        StateManager.WaitFor(_reviewComponent.LayoutFinished());
                    }
                    break;
                case 3:
                    PlayInstructionSet();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state displays a reward.
        /// </summary>
        [State(RewardState)]
        public void Reward()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Cleared so that later instruction completions no longer send the flow back
                    // to RewardState.
                    _review = false;
                    StateManager.GoToState(EndActivityState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state controls the end of the activity. It plays the user out and displays the navBar. The
        /// orchestration is then returned to the game.
        /// </summary>
        [State(EndActivityState)]
        public void EndActivity()
        {
            switch (StateManager.Interaction)
            {
                // Disable all user input and turn off overridetimeout
                case 0:
                    // Scores are reported before the closing audio, once per run of this state.
                    SetPercentageScoresData(_percentScoresData);
                    DisableUserInput(true);
                    OverrideTimeOut = false;
                    // The closing audio is optional. Without it, EndActivity skips the download
                    // wait and the playback and goes straight to enabling input.
                    if (_activityData.LetsGoAudio != null)
					{
	                    _letsGoAudio = InitializeAudio(_activityData.LetsGoAudio, AudioType.Foreground, AudioRequirement.NotRequired);
	                    
	                    // The Let's Go button flashes while the closing audio plays and stops
	                    // flashing when the audio stops.
	                    _letsGoAudio.Started += delegate{ NavBar.StartFlashing(NavBarButton.LetsGo); };
	                    _letsGoAudio.Stopped += delegate{ NavBar.StopFlashing(NavBarButton.LetsGo); };
                    }
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    
                    if (_letsGoAudio != null)
                    {
                        StateManager.WaitFor(_letsGoAudio.Download());
                    }
                    
                    break;
                // Play the end of activity instructions;
                case 1:
                    if (_letsGoAudio != null)
					{
						AudioManager.PlayInstruction(_letsGoAudio);
					}
                    
                    break;                // Unblock student input and time the user out
                case 2:
                    // Input comes back with a timeout value of 15000, the same value the
                    // instruction components pass.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Compiles this activity's scores and adjusts the counter for correct answers. The
        /// submitted items are kept for the review, each item once per list.
        /// </summary>
        /// <param name="args"></param>
        private void ScoreActivity(AssessmentAnswerSubmittedEventArgs args, bool adjustScoreData, bool awardBoosterBits)
        {
            _correctReviewItems.AddRange((args.CorrectItems ?? Enumerable.Empty<IAssessmentItem>()).Except(_correctReviewItems));
            _incorrectReviewItems.AddRange((args.IncorrectItems ?? Enumerable.Empty<IAssessmentItem>()).Except(_incorrectReviewItems));

            // For compatibility reasons, DynamicActivityTemplate replaces null scoring options with something functionally identical to an empty ScoringOptions object.
            if (this._activityData.CommonTemplateActivityData.ScoringOptions == null || !this._activityData.CommonTemplateActivityData.ScoringOptions.Scores)
            {
                return;
            }

            // Note that awardBoosterBits is false when the component entered forced correct mode because it will fill all the empty slots at the end,
            //  and we don't want to award more boosterbits than the number of cog slots.
            if (awardBoosterBits && this._activityData.CommonTemplateActivityData.ScoringOptions.AwardsBoosterBits)
            {
                RewardManager.AddBoosterBit(GetBoosterBitColor(args.IncorrectAttempts));
            }

            // While error recovery/forced-correct mode answers are "correct", we don't subtract from the number of skills because
            // we don't want the progress bar to grow when the student is in forced-correct mode.
            // Because of this, we always add a skill to each missed level's number of skill possible
            if (adjustScoreData)
            {
                InsertPercentageData(args.CorrectSkills,true);
                InsertPercentageData(args.IncorrectSkills,false);
            }
        }

        /// <summary>
        /// Inserts an entry in this instance's percentage data object or updates a value if it already exists.
        /// </summary>
        /// <param name="activityskills">A list of skills correlated with this activity instance.</param>
        /// <param name="correct">Indicates if a student answered it correctly or not.</param>
        private void InsertPercentageData(List<string> activityskills, bool correct)
        {
            if (activityskills == null)
            {
                return;
            }
            foreach (string skill in activityskills)
            {
                if (skill == null)
                {
                    continue;
                }

                if (!_percentScoresData.ContainsKey(skill))
                {
                    // A skill seen for the first time starts with 1 possible, and 1 or 0 correct.
                    _percentData = new ActivityPercentageData { NumPossible = 1, NumCorrect = (short)(correct ? 1 : 0) };
                    _percentScoresData.Add(skill, _percentData);
                }
                else
                {
                    //Add them to the Dictionary instead of replacing, since skills can't be duplicated.    
                    _percentScoresData[skill].NumPossible += 1;
                    // NumCorrect is a short, so each increment is cast. Counts stay small here
                    // because there is one step per scored submission.
                    _percentScoresData[skill].NumCorrect += (short)(correct ? 1 : 0);
                }
            }
            if (InstructionComponent != null)
            {
                // The instruction component's percentage is kept current after every scored
                // answer.
                InstructionComponent.PercentCorrect = GetActivityPercentage();
            }
        }

        /// <summary>
        /// Calculates the percentage of successful answers as a whole number with regard to every skill present
        /// in this activity instance.
        /// </summary>
        /// <returns>Whole number percentage of successful answers.</returns>
        private int GetActivityPercentage()
        {
            if (_percentScoresData.Count == 0)
            {
                return 0;
            }
            double total = 0;
            foreach (KeyValuePair<string, ActivityPercentageData> entry in _percentScoresData)
            {
                total += (double)entry.Value.NumCorrect / entry.Value.NumPossible;
            }
            // Each skill counts equally, however many times it was scored. For example, skill A at
            // 1 of 2 and skill B at 2 of 2 gives (0.5 + 1.0) × 100 / 2 = 75. Convert.ToInt32
            // rounds, and halves go to the even number.
            return Convert.ToInt32((total * 100) / _percentScoresData.Count);
        }


        /// <summary>
        /// Retireves a boosterbit color according to how many attempts were initially used in this activity instance.
        /// </summary>
        /// <param name="attempts">Number of attempts for the activity instance.</param>
        /// <returns>An integer representing the color of student progress.</returns>
        private BoosterBitColor GetBoosterBitColor(int attempts)
        {
            // Zero attempts gives green. Fewer than RedBoosterBitOnAttempt gives yellow. Anything
            // at or above it gives red. For example, with a threshold of 3, one or two attempts
            // give yellow and three give red.
            return attempts == 0 ? BoosterBitColor.Green : attempts < _activityData.CommonTemplateActivityData.ScoringOptions.RedBoosterBitOnAttempt ? BoosterBitColor.Yellow : BoosterBitColor.Red;
        }

        private void InitializeAssessmentComponent()
        {
            switch (_activityData.AssessmentType)
            {
                case AssessmentType.MultipleChoice:
                    var multipleChoiceComponentDataDynamic = _activityData.AssessmentComponentData as IMultipleChoiceComponentData;
                    // The current index must be a valid index into the list that matches the
                    // assessment type.
                    var multipleChoiceDataDynamic = _datasetData.MultipleChoiceData[_currentQuestionIndex];
                    _assessmentComponent = _multipleChoiceComponentFactory.Create(multipleChoiceDataDynamic.Question, multipleChoiceDataDynamic.Answers, multipleChoiceDataDynamic.Skill, multipleChoiceComponentDataDynamic);
                    break;

                case AssessmentType.DragAndDrop:
                    var dragAndDropComponentDataDynamic = _activityData.AssessmentComponentData as IDragAndDropComponentData;
                    var dragAndDropDataDynamic = _datasetData.DragAndDropData[_currentQuestionIndex];
                    var dragAndDropComponent = _dragAndDropComponentFactory.Create(dragAndDropDataDynamic.Targets, dragAndDropDataDynamic.Options, dragAndDropDataDynamic.Skill, dragAndDropComponentDataDynamic);
                    _assessmentComponent = dragAndDropComponent;
                    break;
                case AssessmentType.SentenceBuilder:
                    var sentenceComponentDataDynamic = _activityData.AssessmentComponentData as ISentenceBuilderComponentData;
                    var sentenceBuilderDataDynamic = _datasetData.SentenceBuilderData[_currentQuestionIndex];
                    var sentenceComponent = _sentenceBuilderComponentFactory.Create(sentenceBuilderDataDynamic.SentenceBuilderSegments, sentenceBuilderDataDynamic.Skill, sentenceComponentDataDynamic);
                    // Only the sentence builder raises segment-started, so only it gets this
                    // handler.
                    sentenceComponent.SentenceSegmentStarted += SentenceBuilderComponentOnSentenceSegmentStarted;
                    _assessmentComponent = sentenceComponent;
                    break;
            }
            if (_assessmentComponent != null)
            {
                _assessmentComponent.ComponentFinished += AssessmentComponentOnFinished;
                _assessmentComponent.AnswerSelected += AssessmentComponentOnAnswerSelected;
                _assessmentComponent.IncorrectSubmitted += AssessmentComponentOnIncorrectSubmitted;
                _assessmentComponent.CorrectSubmitted += AssessmentComponentOnCorrectSubmitted;
                _assessmentComponent.CompleteAnswerSelected += AssessmentComponentCompleteAnswerSelected;
                _assessmentComponent.BeginForceCorrect += AssessmentComponentBeginForceCorrectMode;
                _assessmentComponent.EndForceCorrect += AssessmentComponentEndForceCorrectMode;
                // This cast assumes the assessment instruction component was created on the first
                // Play pass. A plain instruction component would make the assignment fail.
                var assessmentInstructionComponent = InstructionComponent as IAssessmentInstructionComponent;
                assessmentInstructionComponent.AssessmentComponent = _assessmentComponent;
            }
        }
        
        private void InitializeInstructionComponent(InstructionSet instructionSet, AssessmentType? assessmentType = null)
        {
            if (InstructionComponent != null)
            {
                // The previous instruction component is disposed before a new one replaces it. Its
                // handlers leave with it, so they are attached again below.
                InstructionComponent.Dispose();
            }

            if (_review)
            {
                InstructionComponent = _commonTemplateItemsFactory.CreateReviewInstructionComponent(MediaSet, instructionSet, GetActivityPercentage()) as IReviewInstructionComponent;
            }
            else
            {
                switch (assessmentType)
                {
                    case AssessmentType.MultipleChoice:
                    case AssessmentType.DragAndDrop:
                        InstructionComponent = _commonTemplateItemsFactory.CreateAssessmentInstructionComponent(MediaSet, instructionSet, GetActivityPercentage()) as IAssessmentInstructionComponent;
                        break;
                    case AssessmentType.SentenceBuilder:
                        InstructionComponent = _commonTemplateItemsFactory.CreateSentenceBuilderInstructionComponent(MediaSet, instructionSet, GetActivityPercentage()) as ISentenceBuilderInstructionComponent;
                        break;
                    default:
                        InstructionComponent = _commonTemplateItemsFactory.CreateInstructionComponent(MediaSet, instructionSet, GetActivityPercentage()) as IInstructionComponent;
                        break;
                }
            }

            // Every new instruction component starts at its Intro segment.
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.Intro;
            
            // Attach an instruction completed handler to all instruction components that pops the statemanager to PlayState if necessary.
            InstructionComponent.CompletedActionEventHandler += DefaultInstructionComponentCompleted;
            InstructionComponent.EnableUserInputEventHandler += delegate (object sender, EventArgs args)
            {
                EnableUserInput(15000);
                if (_userInputEnabled != null)
                {
                    _userInputEnabled.RaiseEvent(null,EventArgs.Empty);
                }
            };
            InstructionComponent.DisableUserInputEventHandler += delegate (object sender, EventArgs args)
            {
                DisableUserInput(true);
                if (_userInputDisabled != null)
                {
                    _userInputDisabled.RaiseEvent(null, EventArgs.Empty);
                }
            };
        }
        
        private void AssessmentComponentOnFinished(object sender, AssessmentAnswerSubmittedEventArgs eventArgs)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.Congratulate;

            // Player's answer was correct.
            _correctCount++;
            _startNewQuestion = true;
            // _startNewQuestion is set before the instructions play, so their completion advances
            // to the next question.
            PlayInstructionSet();

            ScoreActivity(eventArgs, true, true);
        }

        /// <summary>
        /// Shared by all instruction components, pops the activity out of free-play or moves on to the appropriate state.
        /// </summary>
        private void DefaultInstructionComponentCompleted(object sender, EventArgs eventArgs)
        {
            StateManager.UnRegisterInterruptible(InstructionComponent);

            // While in force-correct mode, keep playing the instruction set.
            if (InstructionComponent.InstructionSetSegment == InstructionSetSegment.ForceCorrectDemo)
            {
                // While the force-correct demo runs, the instruction set is replayed instead of
                // advancing.
                PlayInstructionSet();
                return;
            }

            InstructionComponent.InstructionSetSegment = InstructionSetSegment.None;
            if(_review)
            {
                StateManager.GoToState(RewardState);
            }
            else if (_startNewQuestion)
            {
                StateManager.GoToState(PlayState);
            }
        }

        private void AssessmentComponentOnIncorrectSubmitted(object sender, AssessmentAnswerSubmittedEventArgs eventArgs)
        {
                // The index is added again on every wrong try, so the list can hold duplicates.
                _incorrectQuestions.Add(_currentQuestionIndex);

            // The first wrong answer plays Feedback. Later wrong answers play Try.
            InstructionComponent.InstructionSetSegment = _assessmentComponent.IncorrectAttempts > 1 ? InstructionSetSegment.Try : InstructionSetSegment.Feedback;

            PlayInstructionSet();
            // A wrong submission is scored for skills but never earns a booster bit.
            ScoreActivity(eventArgs, true, false);
        }

        private void AssessmentComponentOnCorrectSubmitted(object sender, AssessmentAnswerSubmittedEventArgs eventArgs)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.Done;
                
            PlayInstructionSet();
            ScoreActivity(eventArgs, true, true);
        }


        private void AssessmentComponentOnAnswerSelected(object sender, PressEventArgs e)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.OptionSelected;
            PlayInstructionSet();
        }

        private void SentenceBuilderComponentOnSentenceSegmentStarted(object sender, EventArgs eventArgs)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.SentenceSegmentStarted;
            //start instructions
            PlayInstructionSet();
        }

        private void AssessmentComponentCompleteAnswerSelected(object sender, EventArgs e)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.CompleteAnswerSelected;

            //Play the instructions for the instruction segment.
            PlayInstructionSet();
        }

        private void AssessmentComponentBeginForceCorrectMode(object sender, EventArgs e)
        {
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.ForceCorrectDemo;
            // mark that the automation is answering after incorrect attempts
            _automationIncorrect = true;
            //Play the instructions for the start of error recovery mode.
            PlayInstructionSet();
        }

        private void AssessmentComponentEndForceCorrectMode(object sender, AssessmentAnswerSubmittedEventArgs eventArgs)
        {
            if (eventArgs.FinishComponent)
            {
                // When force-correct ends by finishing the component, it is handled as a normal
                // finish, which awards a booster bit.
                AssessmentComponentOnFinished(sender, eventArgs);
                return;
            }
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.CorrectFeedback;

            PlayInstructionSet();
            // Skill data is not changed here, so answers filled in by force-correct do not raise
            // the percentage.
            ScoreActivity(eventArgs, false, true);
        }
    }
}
