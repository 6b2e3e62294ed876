/*
 * Runs two test states of the component tester. Each is a switch on StateManager.Interaction that
 * does one step per interaction: look up a media set and wait for it, register its graphics, build
 * the component from templated activity and dataset JSON, then turn on input and the nav bar. The
 * sentence builder state finds its data by screen id and records its component's events in flags.
 * The hidden objects state builds a detector and a screen, places each object at a location popped
 * from a stack, and wires presses and pointer movement to them. Both states share the
 * _mediaSetWaitEvent, _mediaSet and _mediaRecords fields. The host's move-on button steps the
 * Spanish reward state through its interactions using two correct-answer counters.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using SelvoVel.HiddenObjectsTemplate;
using SelvoVel.ScreenBuilderTemplate;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

#endregion

namespace SelvoVel.ComponentTester
{
    public partial class ComponentTester : Activity
    {
        #region State SentenceBuilderComponent

        /// <summary>
        /// Test state 21. Each interaction runs one case. Interactions past 3 fall to the default
        /// case, which repeats the current interaction.
        /// </summary>
        [State(21)]
        public void SentenceBuilderComponent()
        {
            switch (StateManager.Interaction)
            {
                // Starts the media lookup and hands its wait event to the state manager, so case 1
                // can read the loaded set from _mediaSetWaitEvent.Value.
                case 0:
                    _mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("InstructionTemplateTest", 1, true));
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;

                case 1:
                    _mediaSet = _mediaSetWaitEvent.Value;

                    #region LoadingMedia
                    // Each graphic is fetched by key from the loaded set and appended to the
                    // shared _mediaRecords list. The list is then registered with MediaSet in a
                    // single call.
                    _mediaRecords.Add(_mediaSet.Graphics["background"]);
                    _mediaRecords.Add(_mediaSet.Graphics["checkmark"]);
                    _mediaRecords.Add(_mediaSet.Graphics["checkmark_hi"]);
                    _mediaRecords.Add(_mediaSet.Graphics["checkmark_down"]);
                    _mediaRecords.Add(_mediaSet.Graphics["princess"]);
                    _mediaRecords.Add(_mediaSet.Graphics["runner"]);
                    _mediaRecords.Add(_mediaSet.Graphics["ballerina"]);
                    _mediaRecords.Add(_mediaSet.Graphics["fireman"]);
                    _mediaRecords.Add(_mediaSet.Graphics["school"]);
                    _mediaRecords.Add(_mediaSet.Graphics["park"]);
                    _mediaRecords.Add(_mediaSet.Graphics["store"]);
                    _mediaRecords.Add(_mediaSet.Graphics["ocean"]);
                    _mediaRecords.Add(_mediaSet.Graphics["kite"]);
                    _mediaRecords.Add(_mediaSet.Graphics["dinosaur"]);
                    _mediaRecords.Add(_mediaSet.Graphics["train"]);
                    _mediaRecords.Add(_mediaSet.Graphics["monkey"]);

                    MediaSet.AddMediaRecords(_mediaRecords);
                    // The background is created after the records are registered. It is pinned to
                    // the origin.
                    var background = InitializeGraphic("background");
                    background.Location = Point.Origin;
                    #endregion

                    break;

                case 2:
                    #region CreateShell
                    //Script data
                    DynamicDataProvider.LoadTemplatedActivityJson(ScreenBuilderData.ActivityData);
                    // Activity JSON is loaded through the templated loader and dataset JSON
                    // through the plain loader. The ScreenDataProvider then reads both, together
                    // with the three component data factories and the value 1.
                    DynamicDataProvider.LoadJson(ScreenBuilderData.DatasetData);
                    var screenDataProvider = new ScreenDataProvider(DynamicDataProvider, _multipleChoiceComponentDataFactory, _dragAndDropComponentDataFactory, _sentenceBuilderComponentDataFactory, 1);
                    ScreenActivityData activityData = screenDataProvider.GetActivityData();
                    ScreenDatasetData datasetData = screenDataProvider.GetDatasetData();

                    // List.Find returns null when no entry has ScreenId "sentenceBuilder", so the
                    // segments and skill read below need a matching dataset entry.
                    SentenceBuilderData currentSenBuildData = datasetData.SentenceBuilderData.Find(SentenceBuilderDataPredicate);

                    ScreenActivityData.InstructionScreen currentInstructionScreen = activityData.InstructionScreens.Find(InstructionScreenPredicate);

                    // The 'as' cast yields null if the instruction screen holds component data of
                    // another kind. In that case the factory receives null component data.
                    var sentenceBuilderComponentData = currentInstructionScreen.AssessmentComponentData as ISentenceBuilderComponentData;

                    _currentAssessmentComponent = _sentenceBuilderComponentFactory.Create(currentSenBuildData.SentenceBuilderSegments, currentSenBuildData.Skill, sentenceBuilderComponentData);

                    //Events
                    _currentAssessmentComponent.AnswerSelected += SentenceBuilderComponentOnAnswerSelected;
                    // The three handlers only set flags or store values. No step in this state
                    // reads them.
                    _currentAssessmentComponent.ComponentFinished += SentenceBuilderComponentOnComponentFinished;
                    _currentAssessmentComponent.AnswersSubmitted += SentenceBuilderComponentOnAnswersSubmitted;

                    // The state waits for the component's layout to finish before case 3 turns on
                    // input.
                    StateManager.WaitFor(_currentAssessmentComponent.LayoutFinished());
                    #endregion

                    break;

                case 3:
                    // Turns on input with the same arguments that ShowLetsGo passes again on the
                    // next line.
                    EnableUserInput(15000, false);
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void SentenceBuilderComponentOnAnswerSelected(object sender, PressEventArgs pressEventArgs)
        {
            // Set on any answer press; it is never cleared here.
            _sentenceBuilderAnswerSelected = true;
        }

        private void SentenceBuilderComponentOnComponentFinished(object sender, EventArgs eventArgs)
        {
            _sentenceBuilderComponentFinished = true;
        }

        private void SentenceBuilderComponentOnAnswersSubmitted(object sender, AnswersSelectedEventArgs answersSelectedEventArgs)
        {
            // The submitted answers are read into a local, but only the flag is kept.
            IList<SelectedAnswer> answers = answersSelectedEventArgs.SelectedAnswers;
            _sentenceBuilderAnswersSubmitted = true;
        }

        private static bool MultipleChoiceComponentDataPredicate(MultipleChoiceData dd)
        {
            // Each predicate matches one fixed screen id. The data predicates compare with Equals
            // on ScreenId, and the instruction-screen predicates compare with ==.
            return dd.ScreenId.Equals("multipleChoice");
        }

        private static bool MultipleChoiceInstructionScreenPredicate(ScreenActivityData.InstructionScreen instructionScreen)
        {
            return instructionScreen.ScreenId == "multipleChoice";
        }

        private static bool DragAndDropComponentDataPredicate(DragAndDropData dd)
        {
            return dd.ScreenId.Equals("dragAndDrop");
        }

        private static bool DragAndDropInstructionScreenPredicate(ScreenActivityData.InstructionScreen instructionScreen)
        {
            return instructionScreen.ScreenId == "dragAndDrop";
        }

        private static bool SentenceBuilderDataPredicate(SentenceBuilderData dd)
        {
            return dd.ScreenId.Equals("sentenceBuilder");
        }

        private static bool InstructionScreenPredicate(ScreenActivityData.InstructionScreen instructionScreen)
        {
            return instructionScreen.ScreenId == "sentenceBuilder";
        }
        #endregion

        #region State HiddenObjectsComponent

        /// <summary>
        /// Test state 22. It uses six steps: load media, register graphics, build the detector and
        /// screen, create the hidden objects, hook them to the detector, then start input.
        /// </summary>
        [State(22)]
        public void HiddenObjectsComponent()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("GramaticaPrueba", 1, true));
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;

                case 1:
                    _mediaSet = _mediaSetWaitEvent.Value;

                    #region LoadingMedia
                    // These five graphics from the set are registered together below.
                    _mediaRecords.Add(_mediaSet.Graphics["bg_jungle"]);
                    _mediaRecords.Add(_mediaSet.Graphics["bg_jungleLight"]);
					_mediaRecords.Add(_mediaSet.Graphics["glasses"]);
					_mediaRecords.Add(_mediaSet.Graphics["icon_bee"]);
					_mediaRecords.Add(_mediaSet.Graphics["icon_boot"]);
                    #endregion

                    MediaSet.AddMediaRecords(_mediaRecords);

                    break;

                case 2:
                    #region CreateShell
                    //Script data
                    DynamicDataProvider.LoadTemplatedActivityJson(HiddenObjectsData.ActivityData);
                    DynamicDataProvider.LoadJson(HiddenObjectsData.DatasetData);
                    _hiddenObjectsDataProvider = new HiddenObjectsDataProvider(DynamicDataProvider);

                    _hiddenObjectsActivityData = _hiddenObjectsDataProvider.GetActivityData();
                    // The dataset is requested with index 1. Case 3 then uses only its first
                    // screen's data.
                    _hiddenObjectDatasetData = _hiddenObjectsDataProvider.GetDatasetData(1);

                    // The detector image covers the screen from the origin at Z_DETECTOR. The
                    // detector gets that image plus the detector and mask areas from the activity
                    // data.
                    var detectorImage = InitializeGraphic(_hiddenObjectsActivityData.HiddenObjectDetectorData.MediaName);
                    detectorImage.Location = Point.Origin;
                    detectorImage.ZIndex = Z_DETECTOR;
                    _detector = _hiddenObjectDetectorFactory.Create(
                        detectorImage,
                        _hiddenObjectsActivityData.HiddenObjectDetectorData.DetectorArea,
                        _hiddenObjectsActivityData.HiddenObjectDetectorData.MaskArea, LoggingManager);

                    // The offset and the debug-rectangle flag are copied from the same activity
                    // data.
                    _detector.LocationOffset = _hiddenObjectsActivityData.HiddenObjectDetectorData.LocationOffset;
                    _detector.ShowDebugRect = _hiddenObjectsActivityData.HiddenObjectDetectorData.ShowDebugRect;

                    var topScreenMediaName = InitializeGraphic(_hiddenObjectsActivityData.TopScreenMediaName);
                    topScreenMediaName.Location = Point.Origin;
                    topScreenMediaName.ZIndex = Z_HSCREEN_TOP;

                    var btmScreenMediaName = InitializeGraphic(_hiddenObjectsActivityData.BtmScreenMediaName);
                    btmScreenMediaName.Location = Point.Origin;
                    // The bottom screen uses the literal z-index 10, while the top screen uses
                    // Z_HSCREEN_TOP.
                    btmScreenMediaName.ZIndex = 10;

                    _screen = _hiddenObjectScreenFactory.Create(topScreenMediaName, btmScreenMediaName);
                    // The screen holds the detector created above, so this step must follow the
                    // detector's creation.
                    _screen.Detector = _detector;
                    #endregion

                    break;

                case 3:

                    HiddenObjectScreenData hiddenObjectScreenData = _hiddenObjectDatasetData.HiddenObjectScreenData[0];

                    var locationsStack = new Stack<Point>();
                    // Copied into a new list so that the shuffle below reorders only the copy, not
                    // the activity data's location list.
                    var randomizedHiddenObjectLocations = new List<Point>(_hiddenObjectsActivityData.HiddenObjectLocations);

                    if (_hiddenObjectsActivityData.RandomizeLocations) randomizedHiddenObjectLocations.Shuffle(RandomFactory);
                    // With no locations, one default Point is added. Otherwise the while loop
                    // below would push nothing and never end.
                    if (!randomizedHiddenObjectLocations.Any()) randomizedHiddenObjectLocations.Add(new Point());

                    // The whole location list is pushed again on each pass until there is at least
                    // one location per object. For example, with locations A, B, C and five
                    // objects, two passes leave A B C A B C with C on top. The pops then yield C,
                    // B, A, C, B, so locations are reused once the objects outnumber them.
                    while (locationsStack.Count < hiddenObjectScreenData.HiddenObjectData.Count)
                    {
                        foreach (Point point in randomizedHiddenObjectLocations) locationsStack.Push(point);
                    }

                    foreach (HiddenObjectData hiddenObjectData in hiddenObjectScreenData.HiddenObjectData)
                    {
                        IHiddenObject hiddenObject;

                        // Each known type pops one location. An unknown type is logged and skipped
                        // through continue, before any pop. That means it uses no location and is
                        // not added to _hiddenObjects or _correctObjects.
                        switch (hiddenObjectData.Type)
                        {
                            case HiddenObjectType.Animated:
                                var animation = InitializeAnimation(hiddenObjectData.MediaName);
                                animation.Loop = true;
                                animation.Location = locationsStack.Pop();
                                animation.ZIndex = Z_HOBJ;

                                hiddenObject = _hiddenObjectFactory.CreateHiddenAnimatedObject(animation);
                                break;
                            case HiddenObjectType.Text:
                                // A negative ObjectFontSize selects the InitializeText overload
                                // without a size. Zero or any positive value is passed as the
                                // size.
                                IText text = _hiddenObjectsActivityData.ObjectFontSize < 0 ? InitializeText(hiddenObjectData.Text) : InitializeText(hiddenObjectData.Text, _hiddenObjectsActivityData.ObjectFontSize);
                                text.Location = locationsStack.Pop();
                                text.ZIndex = Z_HOBJ;
                                text.SetColor(_hiddenObjectsActivityData.ObjectTextColor);

                                hiddenObject = _hiddenObjectFactory.CreateHiddenTextObject(text);
                                break;
                            case HiddenObjectType.Normal:
                                var graphic = InitializeGraphic(hiddenObjectData.MediaName);
                                graphic.Location = locationsStack.Pop();
                                graphic.ZIndex = Z_HOBJ;

                                hiddenObject = _hiddenObjectFactory.CreateHiddenObject(graphic);
                                break;
                            default:
                                LoggingManager.WarnFormat("Unknown HiddenObjectType ({0}); HiddenObject not initialized.",
                                    hiddenObjectData.Type);
                                continue;
                        }

                        _hiddenObjects.Add(hiddenObject);

                        // Only objects whose data gives IsCorrect get an entry. Objects with null
                        // IsCorrect stay out of the map, so pressing them never reveals them.
                        if (hiddenObjectData.IsCorrect != null) _correctObjects[hiddenObject] = (bool) hiddenObjectData.IsCorrect;
                    }

                    break;

                case 4:
                    // Each object is registered with the detector, enabled and subscribed to
                    // presses. This needs the _hiddenObjects list that case 3 filled.
                    foreach (IHiddenObject hiddenObject in _hiddenObjects)
                    {
                        _detector.AddHiddenObject(hiddenObject);
                        hiddenObject.IsEnabled = true;
                        hiddenObject.ObjectPressed += HiddenObjectOnObjectPressed;
                    }
                    break;

                case 5:
                    // From here on, every input move drags the detector to the input point.
                    InputManager.InputMoved += HiddenObjectsComponentInputManagerOnInputMoved;
                    _detector.Enable();
                    EnableUserInput(15000, false);
                    ShowLetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void HiddenObjectsComponentInputManagerOnInputMoved(object sender, PressEventArgs pressEventArgs)
        {
            // Guards moves that arrive before case 2 has created the detector. The new location
            // comes from InputManager.InputPoint, not from the event arguments.
            if (_detector == null) return;
            _detector.Location = InputManager.InputPoint;
        }

        /// <summary>
        /// A press on an object that the data marks correct finds it: it is no longer hidden.
        /// Presses on other objects are only logged.
        /// </summary>
        private void HiddenObjectOnObjectPressed(object sender, PressEventArgs pressEventArgs)
        {
            var hiddenObject = sender as IHiddenObject;
            // Presses whose sender is not an IHiddenObject are ignored.
            if (hiddenObject == null) return;
            bool isCorrect;
            // When the object has no map entry, TryGetValue sets isCorrect to false, so the log
            // line reports false for it.
            if (_correctObjects.TryGetValue(hiddenObject, out isCorrect) && isCorrect) hiddenObject.IsHidden = false;
            LoggingManager.DebugFormat("Hidden object pressed: {0}, correct: {1}", hiddenObject.ObjectText, isCorrect);
        }
        #endregion
        
        /// <summary>
        ///     When the host calls MoveOn, check the state we are on and proceed appropriately.
        ///     This has to happen after we return from the press method on the nav bar button that
        ///     triggers this activity.
        /// </summary>
        public override void OnMoveOnButton()
        {
            #region State 4
            // Two counters drive this state. Part 1 goes up by one per press and restarts
            // interaction 0 until it equals 10. After that, part 2 goes up by 3 per press and
            // restarts interaction 3. Once both equal 10, the state goes to interaction 6.
            if (StateManager.State == SpanishRewardScreenState)
            {
                if (_spanishRewardNumCorrectPart1 == 10)
                {
                    // The test is for exactly 10. For example, a part 2 count starting at 1 goes
                    // to 4, then 7, then 10, and the fourth press goes to interaction 6.
                    if (_spanishRewardNumCorrectPart2 == 10)
                    {
                        // In each branch the state manager is resumed before the jump to the
                        // chosen interaction.
                        StateManager.Resume();

                        StateManager.GoToInteraction(6);
                    }
                    else
                    {
                        _spanishRewardNumCorrectPart2 += 3;
                        StateManager.Resume();

                        StateManager.GoToInteraction(3);
                    }
                }
                else
                {
                    _spanishRewardNumCorrectPart1++;

                    StateManager.Resume();
                    StateManager.GoToInteraction(0);
                }
            }
            #endregion

            // In the drag-to-order state, the button only resumes the state manager and does not
            // change the interaction.
            if (StateManager.State == DragToOrderState)
            {
                StateManager.Resume();
            }
        }

        /// <summary>
        /// Shows the nav bar and enables its Let's Go button while user input is turned on
        /// for the exercise.
        /// </summary>
        private void ShowLetsGo()
        {
            // The Let's Go button is enabled with a false second argument, and the nav bar is
            // shown through the legacy call. User input is then turned on with the same 15000 and
            // false arguments the states use.
            NavBar.EnableButton(NavBarButton.LetsGo, false);
            NavBar.LegacyShow(false, false);
            EnableUserInput(15000, false);
        }

        /// <summary>
        /// Timeouts are ignored in this activity, whatever the count.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {

        }

        private void MultipleChoiceOnAnswerSelected(object sender, AnswerSelectedEventArgs args)
        {
            // Only the most recent selection is kept, and each new event overwrites it.
            _selectedAnswer = args.AnswerSelected;
        }

        private void WordInputSelector_SeparatorEntered(object sender, SeparatorMoveEventArgs args)
        {
            // The separator is highlighted only when the split index equals _correctSplitIndex.
            // Any other index clears the highlight.
            if (args.CharacterSplitIndex == _correctSplitIndex)
                _wordSplitter.HighlightSeparator();
            else
                _wordSplitter.UnhighlightSeparator();
        }

        private void WordInputSelector_SeparatorEnteredOnInvalid(object sender, SeparatorMoveEventArgs args)
        {
            // Entering a separator at an invalid position highlights it, whatever the index.
            _wordSplitter.HighlightSeparator();
        }

        private void WordInputSelector_SeparatorExited(object sender, SeparatorMoveEventArgs args)
        {
            _wordSplitter.UnhighlightSeparator();
        }

        private void VocabComponentOnClickToStart(object sender, EventArgs args)
        {
            // Starting the vocab component shows the nav bar and turns on input through the shared
            // helper.
            ShowLetsGo();
        }

        private void VocabComponentOnSetPaused(object sender, EventArgs args)
        {
            // On pause, user input is turned on and _userInputEnabled is raised, if it is set.
            EnableUserInput(15000, false);
            if (_userInputEnabled != null) _userInputEnabled.RaiseEvent(null, EventArgs.Empty);
        }

        private void VocabComponentOnSetResumed(object sender, EventArgs args)
        {
            // On resume, user input is turned off and _userInputDisabled is raised, if it is set.
            DisableUserInput(true);
            if (_userInputDisabled != null) _userInputDisabled.RaiseEvent(null, EventArgs.Empty);
        }
    }
}
