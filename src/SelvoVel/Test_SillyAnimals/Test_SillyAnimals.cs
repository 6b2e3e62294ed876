/*
 * Drives the SillyAnimals activity through an automated test run by subclassing it and hiding each
 * state handler with one that first calls the base handler and then acts on particular interaction
 * numbers. The constructor registers the expected state flow for the chosen test mode.
 * Introduction sets mode flags that WaitForAnswer reads to decide whether to drag a correct card
 * or a distractor into the next empty slot. CorrectAnswer and IncorrectAnswer then check that the
 * state reached matches the drag, and advance the indices that WaitForAnswer uses next. The end
 * states verify the whole flow and post one pass/fail result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.SillyAnimals;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.UI;
using UnityEngine;

namespace SelvoVel.Test_SillyAnimals
{
    /// <summary>
    /// Each AutomationMode attribute lists a mode this test can run in; the constructor and
    /// Introduction branch on the same four modes to set up the expected flow and the answering
    /// behaviour.
    /// </summary>
    [AutomationMode(TestModes.RandomCorrect)]
    [AutomationMode(TestModes.RandomIncorrect)]
    [AutomationMode(TestModes.RandomSpecialCase1)]
    [AutomationMode(TestModes.RandomSpecialCase2)]
    [AutomationActivityTest]
    public class Test_SillyAnimals : SillyAnimals.SillyAnimals
    {
        #region Automation test variables

        /// <summary>
        /// Indices into test_optionBoxes whose Correct flag is set, rebuilt at interaction 0 of
        /// every WaitForAnswer; _targetChoiceIndex walks through it.
        /// </summary>
        private List<int> _targetChoices;
        /// <summary>
        /// Indices into test_optionBoxes whose Correct flag is clear, rebuilt alongside
        /// _targetChoices; _distractorChoiceIndex walks through it.
        /// </summary>
        private List<int> _distractorChoices;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IAutomationDetector _automationDetector;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Current pointer position during a drag; WalkToPoint moves it by ref toward _EndPoint on
        /// each WaitForAnswer interaction-1 call.
        /// </summary>
        private Point _BeginPoint;
        /// <summary>
        /// Drag target: the centre of the empty box at _dropLocationIndex, set when the drag
        /// starts.
        /// </summary>
        private Point _EndPoint;

        #endregion

        #region protected Properties

        /// <summary>
        /// Starts at -1 so no switch case matches before the first state records
        /// StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Advanced in CorrectAnswer and reset to 0 in AskQuestion, so each question picks targets
        /// in list order.
        /// </summary>
        private int _targetChoiceIndex = 0;
        /// <summary>
        /// Advanced in IncorrectAnswer and reset in AskQuestion; WaitForAnswer stops choosing
        /// distractors once it reaches 2.
        /// </summary>
        private int _distractorChoiceIndex = 0;
        /// <summary>
        /// Advanced with _targetChoiceIndex on each correct placement, so correct cards fill the
        /// empty boxes in order.
        /// </summary>
        private int _dropLocationIndex = 0;
        private int _animalToChoose = 0;
        /// <summary>
        /// Starts true and is only ever set to false by a failed check, so one failure marks the
        /// whole run failed.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Makes sure PostFinalResult is called once; later calls to the end states call
        /// AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Records which kind of card the last drag used, so the answer states can check that the
        /// state the activity reached matches it.
        /// </summary>
        private bool correctAnswerExpected = true;
        /// <summary>
        /// Defaults to true, so the special-case modes leave it true and rely on their own flags to
        /// force wrong answers.
        /// </summary>
        private bool answerCorrect = true;
        private bool specialCase1 = false;
        private bool specialCase2 = false;

        #endregion
        

        #region ctor

        public Test_SillyAnimals(ActivityDependencies dependencies,
                                 IAutomation auto,
                                 IAutomationDetector automationDetector,
                                 IDateTime dateTime,
                                 IProgressDotsFactory progressDotsFactory)
            : base(dependencies, progressDotsFactory)
        {
            // SetupAutomation receives this instance, so the controller and flow are in place
            // before the Flow entries below are added.
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _automation.SetupAutomation(this);
            _automationDetector = automationDetector;

            // Each entry is keyed "<state number>.0" (state number, interaction 0) and added with
            // false; the states call VerifyFlow at interaction 0 with the same state and
            // interaction, and VerifyFlowAtEnd checks the collected entries at the end.
            _automation.Flow.Add(string.Format("{0}.0", (int)IntroductionStateNum), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)AskQuestionStateNum), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)WaitForAnswerState), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)CorrectStateNum), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ChooseAnimalStateNum), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)PlaceAnimalStateNum), false);

            // SomeCorrectState is expected whenever at least one answer can be correct, which
            // covers every mode except RandomIncorrect.
            if (_automation.TestMode == TestModes.RandomCorrect
                || _automation.TestMode == TestModes.RandomSpecialCase1
                || _automation.TestMode == TestModes.RandomSpecialCase2)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)SomeCorrectStateNum), false);
            }

            // The incorrect state is expected in every mode that drags distractors:
            // RandomIncorrect and both special cases.
            if (_automation.TestMode == TestModes.RandomIncorrect
                 || _automation.TestMode == TestModes.RandomSpecialCase1
                 || _automation.TestMode == TestModes.RandomSpecialCase2)
            {
               _automation.Flow.Add(string.Format("{0}.0", (int)IncorrectStateNum), false);
            }

            // Only RandomIncorrect answers wrongly at the start of each question, so it alone
            // registers the zero-correct ending.
            if (_automation.TestMode == TestModes.RandomIncorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)ZeroCorrectStateNum), false);
            }            
        }

        #endregion

        [State((int) IntroductionStateNum)]
        public new void Introduction()
        {
            // Every state handler begins with the same steps: end the activity if automation asks,
            // otherwise record the interaction, run the base state, and then act on the
            // interaction.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // Errors from the activity's own state are logged apart from errors in the
                        // test logic, so the switch below still runs when the base state throws.
                        base.Introduction();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            //adding to automation test fix where this NavBar gets stuck, always keep it disabled.
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!", false);
                                UtilBar.Disable();
                            }
                            
                            //override introduction only for automation tests; allow a much quicker test given the density of this activity                            
                            if(_automation.TestMode == TestModes.RandomCorrect) answerCorrect = true;
                            else if (_automation.TestMode == TestModes.RandomIncorrect) answerCorrect = false;
                            else if (_automation.TestMode == TestModes.RandomSpecialCase1) specialCase1 = true;
                            else if (_automation.TestMode == TestModes.RandomSpecialCase2) specialCase2 = true;
                            _logger.Info("               ##############   TestMode = (" + _automation.TestMode.ToString() + ")  #############", false);
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) AskQuestionStateNum)]
        public new void AskQuestion()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.AskQuestion();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            //Verify the Flow of this state
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Resetting all three cursors at the start of each question makes the
                            // target, distractor and drop-slot lists restart at their first
                            // entries.
                            _targetChoiceIndex = 0;
                            _distractorChoiceIndex = 0;
                            _dropLocationIndex = 0;
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) WaitForAnswerState)]
        public new void WaitForAnswer()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.WaitForAnswer();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        // The split into target and distractor lists is made once per question, at
                        // interaction 0, before any drag at interaction 1 uses it.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            //set up the List that contains the indices of correct and incorrect cards
                            _targetChoices = new List<int>();
                            _distractorChoices = new List<int>();
                            for (int i = 0; i < test_optionBoxes.Count; i++)
                            {
                                if (test_optionBoxes[i].Correct) _targetChoices.Add(i);
                                else _distractorChoices.Add(i);
                            }
                            break;

                        case 1:
                            // Interaction 1 runs in two phases. When no click is in progress, it
                            // presses on a card and records the drag start and end. Once a click
                            // is in progress, it walks the pointer toward the end point and
                            // releases the mouse when it gets there.
                            if (!_automation.Controller.IsProcessingClick)
                            {                                
                                // A distractor is chosen only if a wrong answer is wanted and
                                // fewer than two distractors have been tried. SpecialCase1 also
                                // needs at least one question answered correctly, and SpecialCase2
                                // needs two. For example, in SpecialCase2 with
                                // test_totalQuestionsCorrect at 1, the last clause fails and a
                                // target is dragged; at 2, distractors are dragged until
                                // _distractorChoiceIndex reaches 2.
                                if ((!answerCorrect || specialCase1 || specialCase2)
                                    && _distractorChoiceIndex != 2
                                    && (!specialCase1 || test_totalQuestionsCorrect != 0)
                                    && (!specialCase2 || test_totalQuestionsCorrect >= 2))
                                {
                                    //if answer incorrect, click on a distractor
                                    _BeginPoint.X = test_optionBoxes[_distractorChoices[_distractorChoiceIndex]].Location.X
                                    + test_optionBoxes[_distractorChoices[_distractorChoiceIndex]].test_Graphic.Width * 0.5;
                                    _BeginPoint.Y = test_optionBoxes[_distractorChoices[_distractorChoiceIndex]].Location.Y
                                    + test_optionBoxes[_distractorChoices[_distractorChoiceIndex]].test_Graphic.Height * 0.5;

                                    // ClickPic presses on the card because no click is in progress
                                    // here; the drag then continues on later calls through the
                                    // else branch.
                                    ClickPic(test_optionBoxes[_distractorChoices[_distractorChoiceIndex]].test_Graphic);
                                    correctAnswerExpected = false;
                                }
                                else
                                {
                                    //if answer correct, click on a target                                    
                                    _BeginPoint.X = test_optionBoxes[_targetChoices[_targetChoiceIndex]].Location.X
                                    + test_optionBoxes[_targetChoices[_targetChoiceIndex]].test_Graphic.Width * 0.5;
                                    _BeginPoint.Y = test_optionBoxes[_targetChoices[_targetChoiceIndex]].Location.Y
                                    + test_optionBoxes[_targetChoices[_targetChoiceIndex]].test_Graphic.Height * 0.5;

                                    //then, click on the correct option
                                    ClickPic(test_optionBoxes[_targetChoices[_targetChoiceIndex]].test_Graphic);
                                    correctAnswerExpected = true;
                                }

                                //determine the end point in either case
                                _EndPoint.X = test_emptyOptionBoxes[_dropLocationIndex].Location.X
                                    + test_emptyOptionBoxes[_dropLocationIndex].NaturalWidth * 0.5;
                                _EndPoint.Y = test_emptyOptionBoxes[_dropLocationIndex].Location.Y
                                    + test_emptyOptionBoxes[_dropLocationIndex].Height * 0.5;
                            }
                            else
                            {
                                // WalkToPoint is passed 5 and true; the release happens only on
                                // the call where it returns true.
                                if (_automation.Controller.WalkToPoint(ref _BeginPoint, _EndPoint, 5, true))
                                {
                                    _logger.Info("@@@@ DEBUG @@@@ - MOUSE Release after WalkToPoint " + _EndPoint, false);
                                    _automation.Controller.ReleaseMouseButton();
                                }
                            }
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) CorrectStateNum)]
        public new void CorrectAnswer()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.CorrectAnswer();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Moving both cursors together sends the next correct card to the next
                            // empty box.
                            _targetChoiceIndex++;
                            _dropLocationIndex++;
                            break;
                        case 1:
                            // Interaction 1 checks that reaching the correct state matches the
                            // card that was dragged.
                            if (!correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Correct State when trying to place the wrong IGraphic.");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) IncorrectStateNum)]
        public new void IncorrectAnswer()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.IncorrectAnswer();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Only the distractor cursor moves on a wrong answer, so the same drop
                            // slot is used again for the next attempt.
                            _distractorChoiceIndex++;
                            break;
                        case 1:
                            if (correctAnswerExpected)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Incorrect State when trying to place the correct IGraphic.");
                                _passed = false;
                            }
                            break;
                        case 2:
                            // After a wrong placement, interaction 2 expects the picked option to
                            // be grayed out; if it is not, the run is failed.
                            if (!test_pickedOption.test_IsGrayed)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - The currently selected wrong graphis is NOT grayed out and should be!");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) ChooseAnimalStateNum)]
        public new void ChooseAnimal()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.ChooseAnimal();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // Maps DataSet to an animal index that cycles 0, 1, 2. DataSet 1 to 3
                            // give 0 to 2; DataSet 6 gives 2 (divisible by 3); DataSet 7 gives 7 %
                            // 3 - 1 = 0.
                            if (DataSet <= 3) _animalToChoose = DataSet - 1;
                            else if (DataSet % 3 == 0) _animalToChoose = 2;
                            else _animalToChoose = (DataSet % 3) - 1;
                            // Falls back to the first animal when the computed index is past the
                            // end of the available list.
                            if (_animalToChoose >= test_animalsToChooseFrom.Count) _animalToChoose = 0;
                            _logger.Info("                ############  _animalToChoose = (" + _animalToChoose + "), TotalToChooseFrom = (" + test_animalsToChooseFrom.Count + ")  ############");
                            break;
                        case 5:

                            // Interaction 5 either releases a click that is in progress or presses
                            // on the chosen animal, depending on the controller's click state.
                            if (_automation.Controller.IsProcessingClick)
                            {                                
                                _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                ClickPic(test_animalsToChooseFrom[_animalToChoose]);
                            }
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) PlaceAnimalStateNum)]
        public new void PlaceAnimal()
        {
            // PlaceAnimal needs no test-specific checks, so it hands the base state and the
            // current state and interaction to EmptyAutomationState.
            _automation.EmptyAutomationState(base.PlaceAnimal, StateManager.State, StateManager.Interaction);
        }

        [State((int) SomeCorrectStateNum)]
        public new void SomeCorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.SomeCorrectState();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Runs before VerifyFlow so the graphics and audio used by later
                            // screens are already initialized when the test continues.
                            MockDownloadAllAnimalsAndRewards();

                            //Verify the Flow of this state
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Every interaction after 0 reaches this branch: the first one verifies
                        // the flow and posts the result, and each later one calls
                        // AutomationLetsGo.
                        default:
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd receives the current pass flag and its return
                                // value replaces it, so a flow problem can still fail a run that
                                // passed every other check.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State((int) ZeroCorrectStateNum)]
        public new void ZeroCorrectState()
        {
             if (_automation.CheckToEndActivity())
             {
                LetsGo();
             }
             else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.ZeroCorrectState();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            MockDownloadAllAnimalsAndRewards();

                            //Verify the Flow of this state
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Unlike SomeCorrectState, the result is posted only at interaction 4, and
                        // AutomationLetsGo is called only when interaction 4 comes round again
                        // after posting.
                        case 4:
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// The state number -9999 is fixed here rather than taken from the base class constants.
        /// </summary>
        [State(-9999)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception err)
                    {
                        _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        // The reward screen is left through AutomationLetsGo only when interaction
                        // 53 is reached.
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception err)
                {
                    _automation.LogAutomationError(err, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #region Support Functions

        /// <summary>
        /// Returns false when it starts a click on the sprite and true when it releases a click
        /// already in progress, so alternate calls press and release.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ClickOnSprite(IGraphic, centered);
                return false;
            }
            _automation.Controller.ReleaseMouseButton();
            return true;
        }

        /// <summary>
        ///     Populates the DataStores "Downloading" all of the graphics/audio so that _automation doesn't attempt to Download.
        /// </summary>
        private void MockDownloadAllAnimalsAndRewards()
        {
            // Skipped in GUI mode, where the assets are not pre-initialized.
            if (!_automationDetector.IsGUIMode)
            {
                //Download Animals
                for (int a = 0; a < 10; a++)
                {
                    // Ten animal values cast from 0 to 9, each with media numbers 1 to 3, give 30
                    // graphics.
                    for (int m = 1; m < 4; m++)
                    {
                        InitializeGraphic(AnimalMediaName((Animal)a, m));
                    }
                }

                //Download Scene Backgrounds
                for (int a = 1; a < 5; a++)
                {
                    // Scene backgrounds numbered 1 to 4.
                    InitializeGraphic(AnimalSceneBackgroundName(a));
                }

                //Download Audio
                for (int i = 1; i < 7; i++)
                {
                    // Six audio initializations; each name comes from RandomFeedbackAudioName
                    // using RandomFactory, so which clips get initialized depends on that factory.
                    InitializeAudio(RandomFeedbackAudioName(RandomFactory));
                }
            }
        }

        #endregion
    }
}
