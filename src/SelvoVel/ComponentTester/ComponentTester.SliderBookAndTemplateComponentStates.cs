/*
 * Each [State(n)] method runs one component test as a series of steps chosen by
 * StateManager.Interaction, and a case that passes a wait to StateManager.WaitFor is followed by a
 * case that uses what was waited on. Most states look up a named media set into the shared
 * _mediaSetWaitEvent, copy selected graphics and audio from it into the shared _mediaRecords list,
 * and merge that list into the activity's MediaSet. They then load templated activity JSON, build
 * the component through injected factories, and end by enabling input and calling ShowLetsGo. The
 * event handlers only set boolean flags, and the test_ properties expose the built components, so
 * test code can check what happened after a run.
 */
namespace SelvoVel.ComponentTester
{
    using System;
    using QuaviTix;
    using QuaviTix.Extensions;
    using ValneRex.Attributes;
    using ValneRex.Components;
    using ValneRex.Components.DragAndDropComponent;
    using ValneRex.Components.MovingClickableObjectsComponent;
    using ValneRex.Components.MultipleChoiceComponent;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Framework;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using static ValneRex.Framework.CommonTemplateActivityData;
    using SelvoVel;

    public partial class ComponentTester : Activity
    {
        #region BlurSlider

        /// <summary>
        /// Case 0 builds the slider from the activity MediaSet using the four sprite names for
        /// image, handle, bar and bar background, then waits on its download. Case 1 lays the
        /// slider out only after that wait, and case 2 shows the go prompt.
        /// </summary>
        [State(15)]
        public void BlurSlider()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The trailing comments label the arguments: the slider is centred at (125,
                    // 425), its handle is 30 by 48, and 0 is passed as the stage.
                    _blurSlider = _blurSliderFactory.CreateWithMediaset(
                        MediaSet,
                        "BlurSliderImage", //                                                                          graphicSpriteName
                        Common.Point.Origin, //                                                                        offset
                        "BlurSliderSlider", //                                                                         handleColorSpriteName,
                        "BlurSliderBar", //                                                                            barColorSpriteName,
                        "BlurSliderBackground", //                                                                     barBackgroundColorSpriteName,
                        new Common.Point(125, 425), //                                                                       centerLocation  
                        new Common.Point(30, 48), //                                                                         handleSize
                        0, // stage
                        9);

                    StateManager.WaitFor(_blurSlider.Download());
                    break;

                case 1:
                    // Layout runs in the interaction after the Download wait was registered, never
                    // in the same one.
                    _blurSlider.Layout();
                    break;

                case 2:
                    ShowLetsGo();
                    break;
                default:
                    // Any interaction index past the handled cases lands here; every state in this
                    // file ends with this same default.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion BlurSlider
        #region BookComponent

        /// <summary>
        /// All the work happens in case 0. The book is created with id 2026, the BookComponentState
        /// field cast to BookOperations, default page visibility, the header segment, true, and the
        /// "Books/DecodableBooks" path; then the state waits on CreateBook.
        /// </summary>
        [State(16)]
        public void BookComponent()
        {
			switch (StateManager.Interaction)
			{
				case 0:
					Book = _bookFactory.Create(2026, // BookId,
                        (BookOperations)BookComponentState,
                        PageVisibilityOptions.Default,
                        Common.BookSegment.Header,
                        true,
					    "Books/DecodableBooks");
                    
					StateManager.WaitFor(Book.CreateBook());
                // Unlike the other states, input is enabled and the go prompt shown in the same
                // interaction that registers the wait, not in a later case.
                EnableUserInput(15000, false);
				ShowLetsGo();

					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
        #endregion
       

        #region InstructionComponent

        /// <summary>
        /// The add and remove accessors go straight to the _userInputEnabled delegate. That
        /// delegate is raised from the instruction component's enable hook attached in case 4 of
        /// InstructionComponent.
        /// </summary>
        public event EventHandler UserInputEnabled
        {
            add { _userInputEnabled += value; }
            remove { _userInputEnabled -= value; }
        }

        /// <summary>
        /// This mirrors UserInputEnabled, backed by _userInputDisabled and raised from the
        /// instruction component's disable hook.
        /// </summary>
        public event EventHandler UserInputDisabled
        {
            add { _userInputDisabled += value; }
            remove { _userInputDisabled -= value; }
        }

		/// <summary>
		/// The as-cast yields null when _instructionComponent is null or does not implement
		/// IInstructionComponentForTest.
		/// </summary>
		protected IInstructionComponentForTest test_instructionComponent
		{
			get { return _instructionComponent as IInstructionComponentForTest; }
		}

        /// <summary>
        /// For the Instruction component, the sprite named "example" on the mediaset is used
        /// </summary>
        [State(17)]
		public void InstructionComponent()
		{
			// Case 0 merges the SoundTrain set into the activity and queues a lookup of it. Case 1
			// copies its graphics and English audio into MediaSet. Case 2 builds the instruction
			// component from the Sound Train template data. Case 3 waits for that component's
			// media, and case 4 attaches the input hooks and starts it.
			switch (StateManager.Interaction)
			{
				case 0:

				    #region Joint setup

                    StateManager.WaitFor(AddMediaFromAnotherMediaSet("SoundTrain", true));

                    // The lookup task is wrapped so case 1 can read the resolved set back as
                    // _mediaSetWaitEvent.Value once the wait is over.
                    _mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("SoundTrain"));

					StateManager.WaitFor(_mediaSetWaitEvent);

					break;
				case 1:
					_mediaSet = _mediaSetWaitEvent.Value;
					// Records are fetched by name from the looked-up set, not from the activity's
					// MediaSet, which receives them only through AddMediaRecords at the end of
					// this case.
					_mediaRecords.Add(_mediaSet.Graphics["background"]);
					_mediaRecords.Add(_mediaSet.Graphics["distractor1"]);
					_mediaRecords.Add(_mediaSet.Graphics["distractor2"]);
					_mediaRecords.Add(_mediaSet.Graphics["example"]);
					_mediaRecords.Add(_mediaSet.Graphics["target1"]);
					_mediaRecords.Add(_mediaSet.Graphics["target2"]);
					_mediaRecords.Add(_mediaSet.Graphics["target3"]);

					_mediaRecords.Add(_mediaSet.Graphics["target1"]);
					_mediaRecords.Add(_mediaSet.Graphics["target2"]);
					_mediaRecords.Add(_mediaSet.Graphics["target3"]);

					_mediaRecords.Add(_mediaSet.Graphics["trainCart"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainCartBlue"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainCartBlue2"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainCartBlue3"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainEngine"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainkid"]);		
			

					// Each clip is requested in English with AudioRequirement.Optional.
					_mediaRecords.Add(_mediaSet.LookupAudio("example_audio", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add(_mediaSet.LookupAudio("TargetLetter", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add(_mediaSet.LookupAudio("target1_audio", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add(_mediaSet.LookupAudio("target2_audio", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add(_mediaSet.LookupAudio("target3_audio", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add(_mediaSet.LookupAudio("InstructThisIsA_example", Language.English, AudioRequirement.Optional));

				    IGraphic graphic = InitializeGraphic("background");
				    graphic.Location = Common.Point.Origin;

                    // sprites usually need to be added to the media set.
					// When in doubt on an unfamiliar template, just add the sprites to the activities.
					MediaSet.AddMediaRecords(_mediaRecords);
					break;

				case 2:

				    #endregion  Joint setup

				    // load activity
				    DynamicDataProvider.LoadTemplatedActivityJson(SoundTrainData.ActivityData);

				    // The Sound Train JSON just loaded into DynamicDataProvider is read through
				    // the moving clickable objects data provider, but only its common data is used
				    // here, to get the backup instructions.
				    var dataProvider = new global::SelvoVel.MovingClickableObjectTemplate.MovingClickableObjectDataProvider(DynamicDataProvider, _movingClickableObjectsComponentDataFactory);
					var data = dataProvider.GetActivityData();

                    // This is a common template item
                    // all frameworks have some common template items
					var instructions = data.CommonData.GetActivityInstructions(InstructionType.Backup);

                    // The percentage is the correct share as a whole number, with 0 when nothing
                    // has been counted so the division never sees zero. For example, 3 correct and
                    // 1 incorrect gives 3 * 100 / 4 = 75, and 2 correct and 1 incorrect gives 200
                    // / 3 = 66, because integer division truncates.
                    int percentage = _correctCount + _incorrectCount;
                    percentage = percentage <= 0
                                     ? 0
                                     : _correctCount * 100 / percentage;

					// The factory result is narrowed with as to IInstructionComponent, the type
					// that the later cases subscribe to and start.
					_instructionComponent 
						= _commonTemplateItemsFactory.CreateInstructionComponent(MediaSet, instructions, percentage) as IInstructionComponent;

					// This completion handler is the only place in this state that calls
					// ShowLetsGo.
					_instructionComponent.CompletedActionEventHandler += (sender, args) =>
						{
							ShowLetsGo();
						};
					break;
				case 3:
					// The media download is waited on before case 4 attaches the input hooks and
					// calls Start.
					StateManager.WaitFor(_instructionComponent.DownloadMedia());
					break;
				case 4:
					//extending the listeners on the instruction component
					_instructionComponent.EnableUserInputEventHandler += (sender, args) =>
						{
							// Input is enabled with the same 15000 and false arguments the other
							// states use, and then subscribers of UserInputEnabled are notified
							// with a null sender and empty args.
							EnableUserInput(15000, false);
							// The null check skips raising the event when nothing has subscribed
							// to UserInputEnabled.
							if (_userInputEnabled != null)
								_userInputEnabled.RaiseEvent(null, EventArgs.Empty);
						};
					//extending the listeners on the instruction component
					_instructionComponent.DisableUserInputEventHandler += (sender, args) =>
						{
							// DisableUserInput(true) runs first, and only then are
							// UserInputDisabled subscribers notified, in the same order as the
							// enable hook.
							DisableUserInput(true);

						    if (_userInputDisabled != null)
						        _userInputDisabled.RaiseEvent(null, EventArgs.Empty);
						};
					// Both hooks are attached before Start, so any enable or disable request
					// raised once the component runs is forwarded.
					_instructionComponent.Start();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion InstructionComponent
		#region MovingClickableObjectsComponent

		/// <summary>
		/// This returns the field directly, without the as-cast the instruction accessor uses.
		/// </summary>
		protected IMovingClickableObjectsComponent test_movingClickableObjectsComponent
		{
			get { return _movingClickableObjectsComponent; }
		}

		/// <summary>
		///     For the MovingClickableObjectsComponent, the sprites with names starting with "target" and "distractor"
        ///     are used as sprites for the targets/clickable objects. "background" is used for the background sprite
		/// </summary>
		[State(18)]
		public void MovingClickableObjectsComponent()
		{
			// Case 0 looks up SoundTrain, and case 1 copies ten graphics into MediaSet and places
			// the background. Case 2 loads the activity data, and case 3 builds the targets and
			// distractors from the seed. Case 4 creates the component, waits on Delay(1000) and
			// subscribes to its events, and case 5 enables input and starts it.
			switch (StateManager.Interaction)
			{
				case 0:
					_mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("SoundTrain"));
					StateManager.WaitFor(_mediaSetWaitEvent);
					break;
				case 1:
					_mediaSet = _mediaSetWaitEvent.Value;
					_mediaRecords.Add(_mediaSet.Graphics["background"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainEngine"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainCartBlue"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainCartBlue2"]);
					_mediaRecords.Add(_mediaSet.Graphics["trainCartBlue3"]);
					_mediaRecords.Add(_mediaSet.Graphics["target1"]);
					_mediaRecords.Add(_mediaSet.Graphics["target2"]);
					_mediaRecords.Add(_mediaSet.Graphics["target3"]);
					_mediaRecords.Add(_mediaSet.Graphics["distractor1"]);
					_mediaRecords.Add(_mediaSet.Graphics["distractor2"]);

                    // Sprites usually need to be added to the media set
                    // In particular if they are referred to by name in the component/data instances
					MediaSet.AddMediaRecords(_mediaRecords);

				    IGraphic graphic = InitializeGraphic("background");
				    graphic.Location = Common.Point.Origin;

					break;
				case 2:
					// This is the same Sound Train JSON as InstructionComponent, but the provider
					// and parsed data are kept in fields because cases 3 and 4 read them in later
					// interactions.
					DynamicDataProvider.LoadTemplatedActivityJson(SoundTrainData.ActivityData);

					_movingClickableObjectDataProvider
						= new global::SelvoVel.MovingClickableObjectTemplate.MovingClickableObjectDataProvider(DynamicDataProvider, _movingClickableObjectsComponentDataFactory);

					_movingClickableObjectActivityData = _movingClickableObjectDataProvider.GetActivityData();

					break;
				case 3:
					// The seed supplies the settings every object shares: background graphic name,
					// animation name, highlight suffix and whether the foreground is text.
					IMovingClickableObjectSeed seed = _movingClickableObjectActivityData.ComponentData.SeedObject;

				    // There will be at least three targets in any moving clickable objects component 
					for (int i = 1; i < 4; i++)
					{
					    // i runs from 1 to 3, giving target1, target2 and target3, which match
					    // graphics added in case 1. The name is passed in both the fourth and
					    // eighth argument positions. With a suffix such as "Glow" the highlight
					    // name would be target1Glow, while a null or empty suffix passes null. The
					    // first argument is true here and false for the distractors.
					    string name = "target" + i;

                        IMovingClickableObject target =
                            _movingClickableObjectFactory.Create
						        (true,
                                seed,
                                MediaSet,
                                name, 
                                seed.BackgroundGraphicName,
                                seed.AnimationName, 
								name,
								string.IsNullOrEmpty(seed.ForegroundHighlightSpriteSuffix)
									? null 
									: name + seed.ForegroundHighlightSpriteSuffix,
						        _movingClickableObjectActivityData.ComponentData.SeedObject.IsForegroundText);

                        // Targets go into _objectCollection first, and the distractors are
                        // appended after them.
                        _objectCollection.Add(target);
                    }

					// At least two distractors = incorrect targets
					for (int i = 1; i < 3; i++)
					{
					    // i runs from 1 to 2, giving distractor1 and distractor2, built with the
					    // same seed-derived arguments as the targets.
					    string name = "distractor" + i;

                        IMovingClickableObject distractor =
                            _movingClickableObjectFactory.Create
						        (false, 
                                seed,
                                MediaSet,
                                name,
                                seed.BackgroundGraphicName,
                                seed.AnimationName,
                                name,
                                string.IsNullOrEmpty(seed.ForegroundHighlightSpriteSuffix)
                                    ? null 
                                    : name +  seed.ForegroundHighlightSpriteSuffix,
                                _movingClickableObjectActivityData.ComponentData.SeedObject.IsForegroundText);

                        _objectCollection.Add(distractor);
                    }
					break;
				case 4:
					// The component gets the ComponentData, the activity MediaSet, the objects
					// collected in case 3, the data's distribution behavior and its launch pad
					// data.
					var distributionBehavior = _movingClickableObjectActivityData.ComponentData.DistributionBehavior;

					_movingClickableObjectsComponent = _movingClickableObjectsComponentFactory.Create
						(_movingClickableObjectActivityData.ComponentData,
                        MediaSet,
                        _objectCollection, 
                        distributionBehavior,
						_movingClickableObjectActivityData.LaunchPadDatas
						);
					// The handlers below are attached in this same interaction, so they are in
					// place before case 5 calls Start.
					StateManager.WaitFor(Delay(1000));
					
					//listening for objects to be clicked
					_movingClickableObjectsComponent.ObjectClicked += MovingClickableObjectsComponentObjectClicked;
					_movingClickableObjectsComponent.Stopped += MovingClickableObjectsComponentStopped;
					_movingClickableObjectsComponent.ActionsCompleted += MovingClickableObjectsComponentOnActionsCompleted;
					break;
				case 5:
					// Enabling input, starting the objects and showing the go prompt all happen in
					// this one interaction.
					EnableUserInput(15000, false);

				    // should have target sprites flying through the air
					_movingClickableObjectsComponent.Start();
					ShowLetsGo();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// The sender is kept as the last clicked object, or null if it is not an
		/// IMovingClickableObject. A later click overwrites it, and the flag is not reset anywhere
		/// in this file.
		/// </summary>
		void MovingClickableObjectsComponentObjectClicked(object sender, EventArgs eventArgs)
		{
			_movingClickableObjectClicked = sender as IMovingClickableObject;
			_movingClickableObjectsComponentOnObjectClicked = true;
		}

		/// <summary>
		/// The Stopped event sets the _movingClickableObjectsComponentOnCompleted flag and does
		/// nothing else.
		/// </summary>
		void MovingClickableObjectsComponentStopped(object sender, EventArgs eventArgs)
		{
			_movingClickableObjectsComponentOnCompleted = true;
		}

		/// <summary>
		/// The ActionsCompleted event sets its own flag and does nothing else.
		/// </summary>
		void MovingClickableObjectsComponentOnActionsCompleted(object sender, EventArgs eventArgs)
		{
			_movingClickableObjectsComponentOnActionsCompleted = true;
		}
		#endregion MovingClickableObjectsComponent
		#region MultipleChoiceComponent
      
        /// <summary>
        /// _currentAssessmentComponent is shared with DragAndDropComponent, so after that state
        /// this returns null unless the drag-and-drop component also implements
        /// IMultipleChoiceComponent.
        /// </summary>
        public IMultipleChoiceComponent test_multipleChoiceComponentForTest
		{
			get { return _currentAssessmentComponent as IMultipleChoiceComponent; }
		}

		[State(19)]
		public void MultipleChoiceComponent()
		{
			// Case 0 looks up InstructionTemplateTest, and case 1 copies the splash screen, the
			// checkmark graphics and the question and option audio into MediaSet. Case 2 builds
			// the component from screen builder data and waits for its layout, and case 3 enables
			// input and shows the go prompt.
			switch (StateManager.Interaction)
			{
				case 0:
					_mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("InstructionTemplateTest"));
					StateManager.WaitFor(_mediaSetWaitEvent);
					break;
				case 1:
					_mediaSet = _mediaSetWaitEvent.Value;
					_mediaRecords.Add( _mediaSet.Graphics["SplashScreen"]);
					_mediaRecords.Add( _mediaSet.Graphics["checkmark"]);
					_mediaRecords.Add( _mediaSet.Graphics["checkmark_hi"]);
					_mediaRecords.Add( _mediaSet.Graphics["checkmark_down"]);
					
					_mediaRecords.Add( _mediaSet.LookupAudio("WhatIsAnAirplane", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add( _mediaSet.LookupAudio("mc_option1", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add( _mediaSet.LookupAudio("mc_option2", Language.English, AudioRequirement.Optional));
					_mediaRecords.Add( _mediaSet.LookupAudio("mc_option3", Language.English, AudioRequirement.Optional));

					MediaSet.AddMediaRecords(_mediaRecords);

                    IGraphic graphic = InitializeGraphic("SplashScreen");
				    graphic.Location = Common.Point.Origin;

					break;
				case 2:
				    // This is the "netowrk" level of the activity description
					DynamicDataProvider.LoadTemplatedActivityJson(ScreenBuilderData.ActivityData);

                    // This is the dataset of the activity description
                    DynamicDataProvider.LoadJson(ScreenBuilderData.DatasetData);

                    // this is a data provider given that this is the screen builder
                    // there are common activities that combine three components
                    var dataProvider = new global::SelvoVel.ScreenBuilderTemplate.ScreenDataProvider(DynamicDataProvider, _multipleChoiceComponentDataFactory, _dragAndDropComponentDataFactory, _sentenceBuilderComponentDataFactory, 1);
					// The template JSON is loaded first and the dataset JSON second. The provider
					// is built with the three component data factories and a final 1.
					// GetActivityData supplies the instruction screens, and GetDatasetData
					// supplies the question, answers and skill per screen.
					var data = dataProvider.GetActivityData();
				    var datasetData = dataProvider.GetDatasetData();

					// Find returns null when no entry has this screen id, and the Create call
					// below would then dereference that null.
					var multipleChoiceActivityScreen
						= datasetData.MultipleChoiceData.Find(MultipleChoiceComponentDataPredicate);
                
					// The screen picked by MultipleChoiceInstructionScreenPredicate carries the
					// assessment component data, and the as-cast below yields null if that data is
					// of another kind.
					var instructionScreen
						= data.InstructionScreens.Find(MultipleChoiceInstructionScreenPredicate);

                    // These will be multiple choice componentdata
					var componentData = instructionScreen.AssessmentComponentData as IMultipleChoiceComponentData;

                    // multiple choice things are all going to be with answers
					_currentAssessmentComponent 
						= _multipleChoiceComponentFactory.Create(
							multipleChoiceActivityScreen.Question, 
							multipleChoiceActivityScreen.Answers, 
							multipleChoiceActivityScreen.Skill, 
							componentData
						);

					// All three handlers are attached in this case, before the layout wait is
					// registered.
					_currentAssessmentComponent.AnswerSelected += CurrentAssessmentComponentOnAnswerSelected;
					_currentAssessmentComponent.ComponentFinished += CurrentAssessmentComponentOnComponentFinished;
					_currentAssessmentComponent.AnswersSubmitted += CurrentAssessmentComponentOnAnswersSubmitted;

                    //but we need to wait until it finishes it's own layout
                    StateManager.WaitFor(_currentAssessmentComponent.LayoutFinished());

					break;
				case 3:
					EnableUserInput(15000, false);
					ShowLetsGo();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Each of these three handlers only sets the matching multiple choice flag.
		/// </summary>
		void CurrentAssessmentComponentOnAnswerSelected(object sender, PressEventArgs pressEventArgs)
		{
			_multipleChoiceAnswerSelected = true;
		}

		void CurrentAssessmentComponentOnComponentFinished(object sender, EventArgs eventArgs)
		{
			_multipleChoiceComponentFinished = true;
		}

		void CurrentAssessmentComponentOnAnswersSubmitted(object sender, AnswersSelectedEventArgs answersSelectedEventArgs)
		{
			var answers = answersSelectedEventArgs.SelectedAnswers;
			_multipleChoiceAnswersSubmitted = true;
		}
		#endregion MultipleChoiceComponent
        #region DragAndDropComponent

        /// <summary>
        /// _dragAndDropComponent is assigned in case 2 of DragAndDropComponent by casting
        /// _currentAssessmentComponent.
        /// </summary>
        protected IDragAndDropComponent test_dragAndDropComponent
        {
			get { return  _dragAndDropComponent; }
        }

        /// <summary>
        /// For this component, the textures named:
        /// background, dd_target, apple, jungle, boy, circus, star and king are required. 
        /// </summary>
        [State(20)]
        public void DragAndDropComponent()
        {
            // Case 0 looks up InstructionTemplateTest, and case 1 copies the eight named graphics
            // into MediaSet and places the background. Case 2 builds the component from screen
            // builder data, and case 3 enables input and shows the go prompt.
            switch (StateManager.Interaction)
            {
                case 0:
                    _mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("InstructionTemplateTest"));
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;
                case 1:
                    _mediaSet = _mediaSetWaitEvent.Value;
                    _mediaRecords.Add(_mediaSet.Graphics["background"]);
                    _mediaRecords.Add(_mediaSet.Graphics["dd_target"]);
                    _mediaRecords.Add(_mediaSet.Graphics["apple"]);
                    _mediaRecords.Add(_mediaSet.Graphics["jungle"]);
                    _mediaRecords.Add(_mediaSet.Graphics["boy"]);
                    _mediaRecords.Add(_mediaSet.Graphics["circus"]);
                    _mediaRecords.Add(_mediaSet.Graphics["star"]);
                    _mediaRecords.Add(_mediaSet.Graphics["king"]);

                    MediaSet.AddMediaRecords(_mediaRecords);

                    IGraphic graphic = InitializeGraphic("background");
                    graphic.Location = Common.Point.Origin;

                    break;
                case 2:
                    // This is the "netowrk" level of the activity description
                    DynamicDataProvider.LoadTemplatedActivityJson(ScreenBuilderData.ActivityData);

                    // This is the dataset of the activity description
                    DynamicDataProvider.LoadJson(ScreenBuilderData.DatasetData);

                    // this is a data provider given that this is the screen builder
                    // there are common activities that combine three components
                    var dataProvider = new global::SelvoVel.ScreenBuilderTemplate.ScreenDataProvider(DynamicDataProvider, _multipleChoiceComponentDataFactory, _dragAndDropComponentDataFactory, _sentenceBuilderComponentDataFactory, 1);

                    // The JSON and provider setup are the same as in MultipleChoiceComponent. Here
                    // the dataset's DragAndDropData supplies targets, options and skill.
                    var data = dataProvider.GetActivityData();
                    var datasetData = dataProvider.GetDatasetData();

                    // As in the multiple choice lookup, Find yields null when no entry matches
                    // DragAndDropComponentDataPredicate.
                    var dragAndDropActivityScreen
                        = datasetData.DragAndDropData.Find(DragAndDropComponentDataPredicate);

                    var instructionScreen
                        = data.InstructionScreens.Find(DragAndDropInstructionScreenPredicate);

                    var componentData = instructionScreen.AssessmentComponentData as IDragAndDropComponentData;

                    _currentAssessmentComponent
                        = _dragAndDropComponentFactory.Create(
                            dragAndDropActivityScreen.Targets,
                            dragAndDropActivityScreen.Options,
                            dragAndDropActivityScreen.Skill,
                            componentData
                        );

                    // These handlers set drag-and-drop flags, so results stay apart from the
                    // multiple choice flags even though both states assign
                    // _currentAssessmentComponent.
                    _currentAssessmentComponent.AnswerSelected += DragAndDropComponentOnAnswerSelected;
                    _currentAssessmentComponent.ComponentFinished += DragAndDropComponentOnComponentFinished;
                    _currentAssessmentComponent.AnswersSubmitted += DragAndDropComponentOnAnswersSubmitted;
                    //but we need to wait until it finishes it's own layout
                    StateManager.WaitFor(_currentAssessmentComponent.LayoutFinished());
                    // This keeps a typed reference for test_dragAndDropComponent. It is null if
                    // the created component does not implement IDragAndDropComponent.
                    _dragAndDropComponent = _currentAssessmentComponent as IDragAndDropComponent;

                    break;
                case 3:
                    EnableUserInput(15000, false);
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Each of these three handlers only sets the matching drag-and-drop flag.
        /// </summary>
        void DragAndDropComponentOnAnswerSelected(object sender, PressEventArgs pressEventArgs)
        {
            _dragAndDropAnswerSelected = true;
        }

        void DragAndDropComponentOnComponentFinished(object sender, EventArgs eventArgs)
        {
            _dragAndDropComponentFinished = true;
        }

        /// <summary>
        /// These records are currently part of the IAnswer interface
        /// </summary>
        /// <param name="answersSelectedEventArgs"></param>
        void DragAndDropComponentOnAnswersSubmitted(object sender, AnswersSelectedEventArgs answersSelectedEventArgs)
        {
            var answers = answersSelectedEventArgs.SelectedAnswers;
            _dragAndDropAnswersSubmitted = true;
        }

        #endregion DragAndDropComponent
    }
}
